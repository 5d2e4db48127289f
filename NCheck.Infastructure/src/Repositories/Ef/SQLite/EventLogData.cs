/*
 * Holds raw image bytes with a timestamp, optionally tied to one event log through a nullable id
 * and navigation property.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    
    public partial class EventLogData
    {
        public long EventLogDataId { get; set; }
        public Nullable<long> EventLogId { get; set; }
        public byte[] Image { get; set; }
        public System.DateTime TimeStamp { get; set; }
    
        public virtual EventLog EventLog { get; set; }
    }
}
