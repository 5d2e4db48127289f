/*
 * Link row that joins a customer to a task; both ids are non-nullable longs, so each row carries a
 * value for both.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	public class CustomerToTaskSqlServer
	{
		public long CustomerToTaskId { get; set; }
		public long CustomerId { get; set; }
		public long TaskId { get; set; }
		public virtual CustomerSqlServer CustomerSqlServer { get; set; }
		public virtual TaskSqlServer TaskSqlServer { get; set; }
	}
}
