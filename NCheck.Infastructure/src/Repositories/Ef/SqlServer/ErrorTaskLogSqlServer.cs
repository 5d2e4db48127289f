/*
 * Entity row recording an error description for a task, tied to a customer through CustomerId and
 * its virtual navigation property.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Stands for Error Logs for each task
    /// </summary>
    public class ErrorTaskLogSqlServer
    {
        public long ErrorTaskLogId { get; set; }

        public string SystemId { get; set; }

        public long TaskId { get; set; }

        public string Description { get; set; }

        public long CustomerId { get; set; }

        public System.DateTime CreatedDate { get; set; }

        /// <summary>
        /// Nullable, so a row that was never modified can leave it empty.
        /// </summary>
        public System.Nullable<System.DateTime> ModifiedDate { get; set; }

        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
    }
}
