/*
 * Holds a field name, value type and display text as plain strings, tied to a customer id that may
 * be null.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	public class CustomerToEventCustomSqlServer
	{
		public Nullable<long> CustomerId { get; set; }
		public virtual CustomerSqlServer CustomerSqlServer { get; set; }
		public string FieldName { get; set; }
		public string ValueType { get; set; }
		
		public string DisplayText { get; set; }
	}
}
