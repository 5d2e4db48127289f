/*
 * Holds one user group's scalar values and its links to a customer and to related link and
 * schedule objects, each in a private field exposed by a plain get/set property. The constructor
 * gives every collection an empty HashSet, so callers can add links straight away. The Customer
 * reference is not set and starts null. The properties do no validation or syncing: whatever is
 * assigned, including null or a replacement collection, is stored and returned as is.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public  class UserGroup
    {
        
        /// <summary>
        /// CustomerId and the Customer reference are stored separately, and setting one never
        /// updates the other, so code that changes the owning customer must keep both consistent
        /// itself.
        /// </summary>
        private long _customerId;
        private long _userGroupId;
        private string _systemId;
        private string _name;
        private string _description;
        /// <summary>
        /// Nullable, so "no tag" (null) is distinct from a tag of 0.
        /// </summary>
        private long? _tag;
        /// <summary>
        /// Not nullable, so an instance whose creation date is never assigned reports
        /// default(DateTime), i.e. DateTime.MinValue, rather than "unknown".
        /// </summary>
        private System.DateTime _createdDate;
        /// <summary>
        /// Stays null until something assigns it, which lets callers tell a never-modified group
        /// from one with a recorded change.
        /// </summary>
        private System.Nullable<System.DateTime> _modifiedDate;
        /// <summary>
        /// A bare long with no range or enum check, so any value, including negatives, is accepted.
        /// </summary>
        private long _userGroupRole;
        /// <summary>
        /// Five general-purpose string slots and five nullable long slots follow; nothing in this
        /// class gives them a meaning, and all start null.
        /// </summary>
        private string _stringField1;
        private string _stringField2;
        private string _stringField3;
        private string _stringField4;
        private string _stringField5;
        private long? _longField1;
        private long? _longField2;
        private long? _longField3;
        private long? _longField4;
        private long? _longField5;

        private Customer _customer;
        /// <summary>
        /// These collection fields are filled by the constructor through their properties, so they
        /// are non-null after construction unless a caller later assigns null.
        /// </summary>
        private System.Collections.Generic.ICollection<DeviceToUserGroup> _deviceToUserGroups;
        private System.Collections.Generic.ICollection<EventToAttendantGroup> _eventToAttendantGroups;
        private System.Collections.Generic.ICollection<EventToUserGroup> _eventToUserGroups;
        private System.Collections.Generic.ICollection<Task> _tasks;
        private System.Collections.Generic.ICollection<TaskToAttendantGroup> _taskToAttendantGroups;
        private System.Collections.Generic.ICollection<TaskToUserGroup> _taskToUserGroups;
        private System.Collections.Generic.ICollection<UserGroupToIdPolicy> _userGroupToIdPolicies;
        private System.Collections.Generic.ICollection<UserToUserGroup> _userToUserGroups;
        private System.Collections.Generic.ICollection<GeoLocationToUserGroup> _geoLocationToUserGroups;
        private System.Collections.Generic.ICollection<ReportShedule> _reportShedules;
        private System.Collections.Generic.ICollection<ScheduleItem> _scheduleItems;
    
        /// <summary>
        /// The attribute tells the runtime never to inline this constructor into its callers; it
        /// has no effect on what the constructor sets up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserGroup()
        {
            // Each collection is assigned through its virtual property rather than its field, so a
            // derived type that overrides a setter will have that override run during
            // construction. HashSet keeps one copy when the same instance is added twice. Whether
            // two separate link objects count as duplicates depends on how their types define
            // Equals and GetHashCode.
            this.DeviceToUserGroups = new System.Collections.Generic.HashSet<DeviceToUserGroup>();
            this.EventToAttendantGroups = new System.Collections.Generic.HashSet<EventToAttendantGroup>();
            this.EventToUserGroups = new System.Collections.Generic.HashSet<EventToUserGroup>();
            this.Tasks = new System.Collections.Generic.HashSet<Task>();
            this.TaskToAttendantGroups = new System.Collections.Generic.HashSet<TaskToAttendantGroup>();
            this.TaskToUserGroups = new System.Collections.Generic.HashSet<TaskToUserGroup>();
            this.UserGroupToIdPolicies = new System.Collections.Generic.HashSet<UserGroupToIdPolicy>();
            this.UserToUserGroups = new System.Collections.Generic.HashSet<UserToUserGroup>();
            this.GeoLocationToUserGroups = new System.Collections.Generic.HashSet<GeoLocationToUserGroup>();
            this.ReportShedules = new System.Collections.Generic.HashSet<ReportShedule>();
            this.ScheduleItems = new System.Collections.Generic.HashSet<ScheduleItem>();
        }
    
        /// <summary>
        /// Like the other scalar properties, a straight pass-through to its backing field with no
        /// checks or side effects.
        /// </summary>
        public long CustomerId
        {
             get { return _customerId; }
             set { _customerId = value; }
        }

        public long UserGroupId
        {
             get { return _userGroupId; }
             set { _userGroupId = value; }
        }

        public string SystemId
        {
             get { return _systemId; }
             set { _systemId = value; }
        }

        public string Name
        {
             get { return _name; }
             set { _name = value; }
        }

        public string Description
        {
             get { return _description; }
             set { _description = value; }
        }

        public long? Tag
        {
             get { return _tag; }
             set { _tag = value; }
        }

        public System.DateTime CreatedDate
        {
             get { return _createdDate; }
             set { _createdDate = value; }
        }

        public System.Nullable<System.DateTime> ModifiedDate
        {
             get { return _modifiedDate; }
             set { _modifiedDate = value; }
        }

        public long UserGroupRole
        {
             get { return _userGroupRole; }
             set { _userGroupRole = value; }
        }

        public string StringField1
        {
             get { return _stringField1; }
             set { _stringField1 = value; }
        }

        public string StringField2
        {
             get { return _stringField2; }
             set { _stringField2 = value; }
        }

        public string StringField3
        {
             get { return _stringField3; }
             set { _stringField3 = value; }
        }

        public string StringField4
        {
             get { return _stringField4; }
             set { _stringField4 = value; }
        }

        public string StringField5
        {
             get { return _stringField5; }
             set { _stringField5 = value; }
        }

        public long? LongField1
        {
             get { return _longField1; }
             set { _longField1 = value; }
        }

        public long? LongField2
        {
             get { return _longField2; }
             set { _longField2 = value; }
        }

        public long? LongField3
        {
             get { return _longField3; }
             set { _longField3 = value; }
        }

        public long? LongField4
        {
             get { return _longField4; }
             set { _longField4 = value; }
        }

        public long? LongField5
        {
             get { return _longField5; }
             set { _longField5 = value; }
        }

        /// <summary>
        /// Virtual so a derived type can override access. Without an override, it returns whatever
        /// was last assigned, or null if nothing was.
        /// </summary>
        public virtual Customer Customer
        {
             get { return _customer; }
             set { _customer = value; }
        }

        /// <summary>
        /// The setter replaces the whole collection instead of merging into it, and assigning null
        /// makes later reads return null, so code that adds items must not assume the constructor's
        /// set is still in place.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<DeviceToUserGroup> DeviceToUserGroups
        {
             get { return _deviceToUserGroups; }
             set { _deviceToUserGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<EventToAttendantGroup> EventToAttendantGroups
        {
             get { return _eventToAttendantGroups; }
             set { _eventToAttendantGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<EventToUserGroup> EventToUserGroups
        {
             get { return _eventToUserGroups; }
             set { _eventToUserGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<Task> Tasks
        {
             get { return _tasks; }
             set { _tasks = value; }
        }

        public virtual System.Collections.Generic.ICollection<TaskToAttendantGroup> TaskToAttendantGroups
        {
             get { return _taskToAttendantGroups; }
             set { _taskToAttendantGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<TaskToUserGroup> TaskToUserGroups
        {
             get { return _taskToUserGroups; }
             set { _taskToUserGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<UserGroupToIdPolicy> UserGroupToIdPolicies
        {
             get { return _userGroupToIdPolicies; }
             set { _userGroupToIdPolicies = value; }
        }

        public virtual System.Collections.Generic.ICollection<UserToUserGroup> UserToUserGroups
        {
             get { return _userToUserGroups; }
             set { _userToUserGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<GeoLocationToUserGroup> GeoLocationToUserGroups
        {
             get { return _geoLocationToUserGroups; }
             set { _geoLocationToUserGroups = value; }
        }

        public virtual System.Collections.Generic.ICollection<ReportShedule> ReportShedules
        {
             get { return _reportShedules; }
             set { _reportShedules = value; }
        }

        /// <summary>
        /// Same pattern as the other collections: initialised to an empty HashSet by the
        /// constructor and freely replaceable through this setter.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<ScheduleItem> ScheduleItems
        {
             get { return _scheduleItems; }
             set { _scheduleItems = value; }
        }
    }
}
