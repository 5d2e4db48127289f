/*
 * Represents one customer and everything linked to it, shaped as an Entity Framework entity: a few
 * scalar columns plus one navigation collection per related entity type. The constructor gives
 * each collection an empty HashSet, so related entities can be added to a new Customer before it
 * is saved, and loaded data can fill the same collections later.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System.Collections.Generic;
    
    public class Customer
    {
        /// <summary>
        /// Each navigation collection starts as an empty HashSet rather than null, so callers can
        /// Add or enumerate straight away. The public setters can still swap a collection out,
        /// including for null, and after that the empty-not-null rule no longer holds for it.
        /// </summary>
        public Customer()
        {
            this.CustomerToDeviceCustoms = new HashSet<CustomerToDeviceCustom>();
            this.CustomerToDeviceGroupCustoms = new HashSet<CustomerToDeviceGroupCustom>();
            this.CustomerToEvents = new HashSet<CustomerToEvent>();
            this.CustomerToEventCustoms = new HashSet<CustomerToEventCustom>();
            this.CustomerToLocationCustoms = new HashSet<CustomerToLocationCustom>();
            this.CustomerToTasks = new HashSet<CustomerToTask>();
            this.CustomerToTaskCustoms = new HashSet<CustomerToTaskCustom>();
            this.CustomerToUserCustoms = new HashSet<CustomerToUserCustom>();
            this.CustomerToUserGroupCustoms = new HashSet<CustomerToUserGroupCustom>();
            this.Devices = new HashSet<Device>();
            this.DeviceLogs = new HashSet<DeviceLog>();
            this.ErrorModalities = new HashSet<ErrorModality>();
            this.ErrorTaskLogs = new HashSet<ErrorTaskLog>();
            this.Events = new HashSet<Event>();
            this.EventLogs = new HashSet<EventLog>();
            this.ExternalExecutables = new HashSet<ExternalExecutable>();
            this.RoutineJobs = new HashSet<RoutineJob>();
            this.Sessions = new HashSet<Session>();
            this.Settings = new HashSet<Setting>();
            this.UiSettings = new HashSet<UiSetting>();
            this.Users = new HashSet<User>();
            this.UserGroups = new HashSet<UserGroup>();
            this.Schedules = new HashSet<Schedule>();
            this.ScheduleItems = new HashSet<ScheduleItem>();
        }
    
        /// <summary>
        /// By Entity Framework convention, a property named after the class plus Id is taken as the
        /// primary key. On a newly constructed object it is zero.
        /// </summary>
        public long CustomerId { get; set; }
        public string SystemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Raw image bytes kept as a single binary column. It is null unless set, since the
        /// constructor leaves it alone.
        /// </summary>
        public byte[] Logo { get; set; }
    
        /// <summary>
        /// These are virtual so Entity Framework can override them in runtime proxies for lazy
        /// loading or change tracking. Making one non-virtual stops that for the property.
        /// </summary>
        public virtual ICollection<CustomerToDeviceCustom> CustomerToDeviceCustoms { get; set; }
        public virtual ICollection<CustomerToDeviceGroupCustom> CustomerToDeviceGroupCustoms { get; set; }
        public virtual ICollection<CustomerToEvent> CustomerToEvents { get; set; }
        public virtual ICollection<CustomerToEventCustom> CustomerToEventCustoms { get; set; }
        public virtual ICollection<CustomerToLocationCustom> CustomerToLocationCustoms { get; set; }
        public virtual ICollection<CustomerToTask> CustomerToTasks { get; set; }
        public virtual ICollection<CustomerToTaskCustom> CustomerToTaskCustoms { get; set; }
        public virtual ICollection<CustomerToUserCustom> CustomerToUserCustoms { get; set; }
        public virtual ICollection<CustomerToUserGroupCustom> CustomerToUserGroupCustoms { get; set; }
        public virtual ICollection<Device> Devices { get; set; }
        public virtual ICollection<DeviceLog> DeviceLogs { get; set; }
        public virtual ICollection<ErrorModality> ErrorModalities { get; set; }
        public virtual ICollection<ErrorTaskLog> ErrorTaskLogs { get; set; }
        public virtual ICollection<Event> Events { get; set; }
        public virtual ICollection<EventLog> EventLogs { get; set; }
        public virtual ICollection<ExternalExecutable> ExternalExecutables { get; set; }
        public virtual ICollection<RoutineJob> RoutineJobs { get; set; }
        public virtual ICollection<Session> Sessions { get; set; }
        public virtual ICollection<Setting> Settings { get; set; }
        public virtual ICollection<UiSetting> UiSettings { get; set; }
        public virtual ICollection<User> Users { get; set; }
        public virtual ICollection<UserGroup> UserGroups { get; set; }
        /// <summary>
        /// A new collection property needs a matching initialisation line in the constructor, or it
        /// starts as null while the others start empty.
        /// </summary>
        public virtual ICollection<Schedule> Schedules { get; set; }
        public virtual ICollection<ScheduleItem> ScheduleItems { get; set; }
    }
}
