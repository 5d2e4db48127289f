/*
 * Link row that joins one customer to one event under its own long key; either side's id may be
 * null.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	public class CustomerToEventSqlServer
	{
		public Nullable<long> CustomerId { get; set; }
		public Nullable<long> EventId { get; set; }
		public long CustomerToEventId { get; set; }
		public virtual CustomerSqlServer CustomerSqlServer { get; set; }
		public virtual EventSqlServer EventSqlServer { get; set; }
	}
}
