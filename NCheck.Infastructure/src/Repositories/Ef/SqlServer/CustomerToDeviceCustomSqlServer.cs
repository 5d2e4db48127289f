/*
 * Holds a field name, value type and display text linked to a customer through a nullable
 * CustomerId and a CustomerSqlServer reference.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    
    public class CustomerToDeviceCustomSqlServer
    {
        public string FieldName { get; set; }
        public Nullable<long> CustomerId { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
    }
}
