/*
 * Entity class that holds one task row: its scalar columns (schedule values in seconds, overtime
 * and in/out restriction settings, and generic string and long fields) and its related rows. The
 * constructor starts every related collection as an empty HashSet, so callers can add related
 * entities at once without a null check. The collection properties are virtual, so Entity
 * Framework can override them with proxies that load related rows on demand.
 */
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class TaskSqlServer
    {
        /// <summary>
        /// Related rows can be added to a new task before it is saved, because none of the eight
        /// collections starts as null.
        /// </summary>
        public TaskSqlServer()
        {
            CustomerToTaskSqlServers = new HashSet<CustomerToTaskSqlServer>();
            EventLogSqlServers = new HashSet<EventLogSqlServer>();
            ExternalExecutableSqlServers = new HashSet<ExternalExecutableSqlServer>();
            ScheduleItemSqlServers = new HashSet<ScheduleItemSqlServer>();
            TaskToDeviceSqlServers = new HashSet<TaskToDeviceSqlServer>();
            TaskToEventSqlServers = new HashSet<TaskToEventSqlServer>();
            TaskToIdPolicySqlServers = new HashSet<TaskToIdPolicySqlServer>();
            TaskToUserGroupSqlServers = new HashSet<TaskToUserGroupSqlServer>();
        }
    
        public long TaskId { get; set; }
        public string SystemId { get; set; }
        public string Description { get; set; }
        public long Occurrence { get; set; }
        public long StartSeconds { get; set; }
        /// <summary>
        /// SpanSeconds is nullable while StartSeconds is not, so a task can hold a start value with
        /// no span.
        /// </summary>
        public Nullable<long> SpanSeconds { get; set; }
        public long EventExecutionPolicy { get; set; }
        /// <summary>
        /// Editable is stored as a long, not a bool, so readers must compare it to a number.
        /// </summary>
        public long Editable { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public Nullable<long> DefaultUserGroupId { get; set; }
        public bool AttendantEnabled { get; set; }
        public Nullable<long> WorkTimeSeconds { get; set; }
        /// <summary>
        /// Each flag (EnableOT, RestrictIn, RestrictOut) is set on its own, apart from its nullable
        /// start/end pair; nothing here requires bounds when the flag is true.
        /// </summary>
        public bool EnableOT { get; set; }
        public Nullable<long> OTStartSeconds { get; set; }
        public Nullable<long> OTEndSeconds { get; set; }
        public bool RestrictIn { get; set; }
        public Nullable<long> RestrictedInStartSeconds { get; set; }
        public Nullable<long> RestrictedInEndSeconds { get; set; }
        public bool RestrictOut { get; set; }
        public Nullable<long> RestrictedOutStartSeconds { get; set; }
        public Nullable<long> RestrictedOutEndSeconds { get; set; }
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
    
        /// <summary>
        /// The setters allow a collection to be replaced outright, including with null.
        /// </summary>
        public virtual ICollection<CustomerToTaskSqlServer> CustomerToTaskSqlServers { get; set; }
        public virtual ICollection<EventLogSqlServer> EventLogSqlServers { get; set; }
        public virtual ICollection<ExternalExecutableSqlServer> ExternalExecutableSqlServers { get; set; }
        public virtual ICollection<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; }
        public virtual ICollection<TaskToDeviceSqlServer> TaskToDeviceSqlServers { get; set; }
        public virtual ICollection<TaskToEventSqlServer> TaskToEventSqlServers { get; set; }
        public virtual ICollection<TaskToIdPolicySqlServer> TaskToIdPolicySqlServers { get; set; }
        public virtual ICollection<TaskToUserGroupSqlServer> TaskToUserGroupSqlServers { get; set; }
    }
}
