/*
 * Entity row storing image bytes with a timestamp for an event log entry.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventLogDataSqlServer
    {
        public long EventLogDataId { get; set; }

        /// <summary>
        /// Nullable, so a row may exist without a parent event log.
        /// </summary>
        public System.Nullable<long> EventLogId { get; set; }

        public byte[] Image { get; set; }

        public System.DateTime TimeStamp { get; set; }

        public virtual EventLogSqlServer EventLogSqlServer { get; set; }
    }
}
