/*
 * Holds one task record as plain properties: scalar column values, plus navigation members that
 * link it to related records. The constructor gives each collection an empty set, so a new
 * instance can take related items at once. The single UserGroup reference stays null until
 * assigned. No code here checks any value.
 */
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class Task
    {
        /// <summary>
        /// All nine collections start as empty HashSets, so loops and Add calls on a fresh Task
        /// need no null check. Assigning a property later replaces that set.
        /// </summary>
        public Task()
        {
            this.CustomerToTasks = new HashSet<CustomerToTask>();
            this.EventLogs = new HashSet<EventLog>();
            this.ExternalExecutables = new HashSet<ExternalExecutable>();
            this.TaskToDevices = new HashSet<TaskToDevice>();
            this.TaskToEvents = new HashSet<TaskToEvent>();
            this.TaskToIdPolicies = new HashSet<TaskToIdPolicy>();
            this.TaskToUserGroups = new HashSet<TaskToUserGroup>();
            this.ReportShedules = new HashSet<ReportShedule>();
            this.ScheduleItems = new HashSet<ScheduleItem>();
        }

        public long TaskId { get; set; }
        public string SystemId { get; set; }
        public string Description { get; set; }
        public long Occurrence { get; set; }
        public long StartSeconds { get; set; }
        /// <summary>
        /// Unlike StartSeconds, this is nullable, so a task may hold no span at all, and readers
        /// must handle null.
        /// </summary>
        public Nullable<long> SpanSeconds { get; set; }
        public long EventExecutionPolicy { get; set; }
        /// <summary>
        /// This is stored as a long rather than a bool, so it can hold any value, not only zero or
        /// one.
        /// </summary>
        public long Editable { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long DefaultUserGroupId { get; set; }
        public bool AttendantEnabled { get; set; }
        public Nullable<long> WorkTimeSeconds { get; set; }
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
        /// These are declared virtual so a derived type can override their getters and setters.
        /// </summary>
        public virtual ICollection<CustomerToTask> CustomerToTasks { get; set; }
        public virtual ICollection<EventLog> EventLogs { get; set; }
        public virtual ICollection<ExternalExecutable> ExternalExecutables { get; set; }
        /// <summary>
        /// The constructor does not set this, so it is null on a new instance. Nothing in this
        /// class keeps DefaultUserGroupId in step with it.
        /// </summary>
        public virtual UserGroup UserGroup { get; set; }
        public virtual ICollection<TaskToDevice> TaskToDevices { get; set; }
        public virtual ICollection<TaskToEvent> TaskToEvents { get; set; }
        public virtual ICollection<TaskToIdPolicy> TaskToIdPolicies { get; set; }
        public virtual ICollection<TaskToUserGroup> TaskToUserGroups { get; set; }
        public virtual ICollection<ReportShedule> ReportShedules { get; set; }
        public virtual ICollection<ScheduleItem> ScheduleItems { get; set; }
    }
}
