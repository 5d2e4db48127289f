/*
 * Holds one event log record as a plain data object: scalar properties for identifiers,
 * timestamps, task timing and location text, plus virtual navigation properties to a related
 * customer, event, task and user and to collections of attached data rows and peripheral links.
 * The constructor fills both collections with empty sets, so code can add to or enumerate them on
 * a new instance without a null check.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    
    public partial class EventLog
    {
        public EventLog()
        {
            // Both collections start empty rather than null, and the public setters still let a
            // caller or data framework replace them later.
            this.EventLogDatas = new HashSet<EventLogData>();
            this.EventLogToPeripherals = new HashSet<EventLogToPeripheral>();
        }

        public long EventLogId { get; set; }
        public string SystemId { get; set; }
        public long AttendantId { get; set; }
        public long UserId { get; set; }
        public long EventId { get; set; }
        public long DeviceId { get; set; }
        public string Description { get; set; }
        public long CustomerId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long TaskId { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public long LogType { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<long> ChangedFrom { get; set; }
        public Nullable<int> Status { get; set; }
        public long previousIndex { get; set; }
        public Nullable<long> WorkTimeSeconds { get; set; }
        public System.DateTime TaskStart { get; set; }
        public Nullable<long> TaskSpanSeconds { get; set; }
        public Nullable<long> OTSartSeconds { get; set; }
        public Nullable<long> OTEndSeconds { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
        public string Alt { get; set; }
        public long nextIndex { get; set; }
        public string Address { get; set; }
    
        /// <summary>
        /// These are virtual so Entity Framework can override them in proxy types for lazy loading,
        /// and a related object may be null until it is loaded.
        /// </summary>
        public virtual Customer Customer { get; set; }
        public virtual Event Event { get; set; }
        public virtual Task Task { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<EventLogData> EventLogDatas { get; set; }
        public virtual ICollection<EventLogToPeripheral> EventLogToPeripherals { get; set; }
    }
}
