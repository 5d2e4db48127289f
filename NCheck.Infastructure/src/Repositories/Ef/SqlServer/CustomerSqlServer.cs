/*
 * Represents one customer as a plain data object: five scalar values plus twenty-five collections
 * of related entity types, which Entity Framework can fill from the database. The constructor puts
 * an empty HashSet in every collection, so code that builds a new customer can add related rows
 * straight away. The public setters let the framework or callers swap in other collections later.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System.Collections.Generic;
    
    public class CustomerSqlServer
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this constructor into its callers; it has no
        /// effect on what the constructor sets up.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CustomerSqlServer()
        {
   
            // Each collection starts empty rather than null, so Add and enumeration work on a
            // fresh instance; because the setters are public, this holds only until a caller
            // assigns null. HashSet drops an item that equals one already present under the
            // element type's Equals. CustomerToDeviceCustomSqlServer has no override, so adding
            // the same instance twice keeps one copy, while two distinct instances with equal
            // fields are both kept.
            this.CustomerToDeviceCustomSqlServers = new HashSet<CustomerToDeviceCustomSqlServer>();
            this.CustomerToDeviceGroupCustomSqlServers = new HashSet<CustomerToDeviceGroupCustomSqlServer>();
            this.CustomerToEventSqlServers = new HashSet<CustomerToEventSqlServer>();
            this.CustomerToEventCustomSqlServers = new HashSet<CustomerToEventCustomSqlServer>();
            this.CustomerToLocationCustomSqlServers = new HashSet<CustomerToLocationCustomSqlServer>();
            this.CustomerToTaskSqlServers = new HashSet<CustomerToTaskSqlServer>();
            this.CustomerToTaskCustomSqlServers = new HashSet<CustomerToTaskCustomSqlServer>();
            this.CustomerToUserCustomSqlServers = new HashSet<CustomerToUserCustomSqlServer>();
            this.CustomerToUserGroupCustomSqlServers = new HashSet<CustomerToUserGroupCustomSqlServer>();
            this.DeviceGroupSqlServers = new HashSet<DeviceGroupSqlServer>();
            this.DeviceLogSqlServers = new HashSet<DeviceLogSqlServer>();
            this.DeviceSqlServers = new HashSet<DeviceSqlServer>();
            this.ErrorModalitiesSqlServers = new HashSet<ErrorModalitiesSqlServer>();
            this.ErrorTaskLogSqlServers = new HashSet<ErrorTaskLogSqlServer>();
            this.EventLogSqlServers = new HashSet<EventLogSqlServer>();
            this.EventSqlServers = new HashSet<EventSqlServer>();
            this.ExternalExecutableSqlServers = new HashSet<ExternalExecutableSqlServer>();
            this.RoutineJobSqlServers = new HashSet<RoutineJobSqlServer>();
            this.ScheduleItemSqlServers = new HashSet<ScheduleItemSqlServer>();
            this.ScheduleSqlServers = new HashSet<ScheduleSqlServer>();
            this.SessionSqlServers = new HashSet<SessionSqlServer>();
            this.SettingsSqlServers = new HashSet<SettingsSqlServer>();
            this.UiSettingsSqlServers = new HashSet<UiSettingsSqlServer>();
            this.UserGroupSqlServers = new HashSet<UserGroupSqlServer>();
            this.UserSqlServers = new HashSet<UserSqlServer>();
        }
        /// <summary>
        /// No defaults are set for the scalar values: CustomerId starts at 0, and the strings and
        /// Logo start as null until they are assigned or loaded.
        /// </summary>
        public long CustomerId { get; set; }
        public string SystemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Logo holds raw bytes with no format or size check here, so readers of it must handle any
        /// content, including null.
        /// </summary>
        public byte[] Logo { get; set; }
    
        /// <summary>
        /// The collection properties are virtual, which lets Entity Framework override them in
        /// generated proxy types when those are in use. Each is typed as ICollection, so any
        /// collection, not only the HashSet from the constructor, can be assigned.
        /// </summary>
        public virtual ICollection<CustomerToDeviceCustomSqlServer> CustomerToDeviceCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToDeviceGroupCustomSqlServer> CustomerToDeviceGroupCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToEventSqlServer> CustomerToEventSqlServers { get; set; }
        public virtual ICollection<CustomerToEventCustomSqlServer> CustomerToEventCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToLocationCustomSqlServer> CustomerToLocationCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToTaskSqlServer> CustomerToTaskSqlServers { get; set; }
        public virtual ICollection<CustomerToTaskCustomSqlServer> CustomerToTaskCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToUserCustomSqlServer> CustomerToUserCustomSqlServers { get; set; }
        public virtual ICollection<CustomerToUserGroupCustomSqlServer> CustomerToUserGroupCustomSqlServers { get; set; }
        public virtual ICollection<DeviceGroupSqlServer> DeviceGroupSqlServers { get; set; }
        public virtual ICollection<DeviceLogSqlServer> DeviceLogSqlServers { get; set; }
        public virtual ICollection<DeviceSqlServer> DeviceSqlServers { get; set; }
        public virtual ICollection<ErrorModalitiesSqlServer> ErrorModalitiesSqlServers { get; set; }
        public virtual ICollection<ErrorTaskLogSqlServer> ErrorTaskLogSqlServers { get; set; }
        public virtual ICollection<EventLogSqlServer> EventLogSqlServers { get; set; }
        public virtual ICollection<EventSqlServer> EventSqlServers { get; set; }
        public virtual ICollection<ExternalExecutableSqlServer> ExternalExecutableSqlServers { get; set; }
        public virtual ICollection<RoutineJobSqlServer> RoutineJobSqlServers { get; set; }
        public virtual ICollection<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; }
        public virtual ICollection<ScheduleSqlServer> ScheduleSqlServers { get; set; }
        public virtual ICollection<SessionSqlServer> SessionSqlServers { get; set; }
        public virtual ICollection<SettingsSqlServer> SettingsSqlServers { get; set; }
        public virtual ICollection<UiSettingsSqlServer> UiSettingsSqlServers { get; set; }
        public virtual ICollection<UserGroupSqlServer> UserGroupSqlServers { get; set; }
        public virtual ICollection<UserSqlServer> UserSqlServers { get; set; }
    }
}
