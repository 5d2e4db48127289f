/*
 * Holds one event row as plain properties: its column values, a single customer reference and nine
 * collections of linked rows such as device, user-group, policy, log and task links. The class
 * itself never reads or writes data; whatever maps it to the database fills and tracks it.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    
    public class EventSqlServer
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so links can be added to a new event at
        /// once without null checks. A setter can still replace a collection or set it to null
        /// later.
        /// </summary>
        public EventSqlServer()
        {
            this.CustomerToEventSqlServers = new HashSet<CustomerToEventSqlServer>();
            this.EventLogSqlServers = new HashSet<EventLogSqlServer>();
            this.EventToAttendantGroupSqlServers = new HashSet<EventToAttendantGroupSqlServer>();
            this.EventToDeviceSqlServers = new HashSet<EventToDeviceSqlServer>();
            this.EventToIdPolicySqlServers = new HashSet<EventToIdPolicySqlServer>();
            this.EventToPeripheralSqlServers = new HashSet<EventToPeripheralSqlServer>();
            this.EventToUserGroupSqlServers = new HashSet<EventToUserGroupSqlServer>();
            this.ExternalExecutableSqlServers = new HashSet<ExternalExecutableSqlServer>();
            this.TaskToEventSqlServers = new HashSet<TaskToEventSqlServer>();
        }
    
        public long EventId { get; set; }
        public string SystemId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Start and CreatedDate are not nullable, so an unset value is DateTime.MinValue rather
        /// than null. End and ModifiedDate may be null.
        /// </summary>
        public System.DateTime Start { get; set; }
        public Nullable<System.DateTime> End { get; set; }
        public Nullable<long> Occurrence { get; set; }
        public long Editable { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        /// <summary>
        /// The numbered StringField and LongField columns carry no meaning inside this class, and
        /// any of them may be null.
        /// </summary>
        public string StringField1 { get; set; }
        public string StringField2 { get; set; }
        public string StringField3 { get; set; }
        public string StringField4 { get; set; }
        public string StringField5 { get; set; }
        public Nullable<long> LongField1 { get; set; }
        public Nullable<long> LongField2 { get; set; }
        public Nullable<long> LongField3 { get; set; }
        public Nullable<long> LongField4 { get; set; }
        public Nullable<long> LongField5 { get; set; }
        public Nullable<long> CustomerId { get; set; }
    
        /// <summary>
        /// Navigation properties are virtual so that a runtime subclass can override them, for
        /// example to load related rows on first access.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<CustomerToEventSqlServer> CustomerToEventSqlServers { get; set; }
        public virtual ICollection<EventLogSqlServer> EventLogSqlServers { get; set; }
        public virtual ICollection<EventToAttendantGroupSqlServer> EventToAttendantGroupSqlServers { get; set; }
        public virtual ICollection<EventToDeviceSqlServer> EventToDeviceSqlServers { get; set; }
        public virtual ICollection<EventToIdPolicySqlServer> EventToIdPolicySqlServers { get; set; }
        public virtual ICollection<EventToPeripheralSqlServer> EventToPeripheralSqlServers { get; set; }
        public virtual ICollection<EventToUserGroupSqlServer> EventToUserGroupSqlServers { get; set; }
        public virtual ICollection<ExternalExecutableSqlServer> ExternalExecutableSqlServers { get; set; }
        public virtual ICollection<TaskToEventSqlServer> TaskToEventSqlServers { get; set; }
    }
}
