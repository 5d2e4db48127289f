/*
 * Holds one event log record as an entity class, with scalar columns, id values referring to
 * related rows, and virtual navigation properties to customer, event, task, user and two child
 * collections. The constructor fills both collections with empty sets, so a newly built instance
 * can take child items before any loading happens.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    
    public class EventLogSqlServer
    {
        public EventLogSqlServer()
        {
            // Empty sets keep both collections non-null on new instances, and a HashSet ignores a
            // second add of the same object.
            this.EventLogDataSqlServers = new HashSet<EventLogDataSqlServer>();
            this.EventLogToPeripheralSqlServers = new HashSet<EventLogToPeripheralSqlServer>();
        }
    
        public long EventLogId { get; set; }
        public string SystemId { get; set; }
        public long AttendantId { get; set; }
        public long UserId { get; set; }
        public long EventId { get; set; }
        public long DeviceId { get; set; }
        public string Description { get; set; }
        public long CustomerId { get; set; }
        /// <summary>
        /// A non-nullable DateTime left unset stays at DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long TaskId { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public long LogType { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Nullable columns such as this one read as null when no value is stored.
        /// </summary>
        public Nullable<long> ChangedFrom { get; set; }
        public Nullable<int> Status { get; set; }
        public long previousIndex { get; set; }
        public Nullable<long> WorkTimeSeconds { get; set; }
        public System.DateTime TaskStart { get; set; }
        public Nullable<long> TaskSpanSeconds { get; set; }
        public Nullable<long> OTSartSeconds { get; set; }
        public Nullable<long> OTEndSeconds { get; set; }
        /// <summary>
        /// Coordinates are kept as text, so numeric use needs parsing first.
        /// </summary>
        public string Lat { get; set; }
        public string Lon { get; set; }
        public long nextIndex { get; set; }
        public string Address { get; set; }
        public string Alt { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<EventLogDataSqlServer> EventLogDataSqlServers { get; set; }
        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual TaskSqlServer TaskSqlServer { get; set; }
        public virtual UserSqlServer UserSqlServer { get; set; }
        public virtual ICollection<EventLogToPeripheralSqlServer> EventLogToPeripheralSqlServers { get; set; }
    }
}
