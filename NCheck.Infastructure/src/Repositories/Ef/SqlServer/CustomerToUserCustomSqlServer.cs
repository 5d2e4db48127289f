/*
 * Keeps a string field name, value type and display text together with a nullable customer id and
 * its customer object.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	public class CustomerToUserCustomSqlServer
	{
		public Nullable<long> CustomerId { get; set; }
		public virtual CustomerSqlServer CustomerSqlServer { get; set; }
		public string FieldName { get; set; }
		public string ValueType { get; set; }

		public string DisplayText { get; set; }
	}
}
