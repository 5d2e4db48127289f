/*
 * Same shape as CustomerToDeviceCustom: a custom field's name, value type and display text with an
 * optional Customer link.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class CustomerToDeviceGroupCustom
    {
        public Nullable<long> CustomerId { get; set; }

        public string FieldName { get; set; }

        public string ValueType { get; set; }

        public string DisplayText { get; set; }

        public virtual Customer Customer { get; set; }
    }
}
