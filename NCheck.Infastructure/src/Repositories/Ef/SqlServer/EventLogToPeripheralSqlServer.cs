/*
 * Join entity linking one event log to one peripheral by their ids, with navigation references to
 * both ends.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventLogToPeripheralSqlServer
    {
        public long EventLogToPeripheralId { get; set; }
        public long EventLogId { get; set; }
        public long PeripheralId { get; set; }
    
        public virtual EventLogSqlServer EventLogSqlServer { get; set; }
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
    }
}
