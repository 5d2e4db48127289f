/*
 * Entity class that holds one user group's columns, together with references to its customer and
 * to each related set of rows. The scalar properties carry the row's values. The virtual
 * navigation properties let Entity Framework proxies override them for lazy loading. The
 * constructor gives every collection an empty set so callers can add related rows at once.
 */
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class UserGroupSqlServer
    {
        /// <summary>
        /// Each collection starts as an empty HashSet rather than null, so a new group can take
        /// related rows before it is saved. A HashSet keeps one entry for objects it treats as
        /// equal.
        /// </summary>
        public UserGroupSqlServer()
        {
            this.DeviceToUserGroupSqlServers = new HashSet<DeviceToUserGroupSqlServer>();
            this.EventToAttendantGroupSqlServers = new HashSet<EventToAttendantGroupSqlServer>();
            this.EventToUserGroupSqlServers = new HashSet<EventToUserGroupSqlServer>();
            this.GeoLocationToUserGroupSqlServers = new HashSet<GeoLocationToUserGroupSqlServer>();
            this.ScheduleItemSqlServers = new HashSet<ScheduleItemSqlServer>();
            this.TaskToAttendantGroupSqlServers = new HashSet<TaskToAttendantGroupSqlServer>();
            this.TaskToUserGroupSqlServers = new HashSet<TaskToUserGroupSqlServer>();
            this.UserGroupToIdPolicySqlServers = new HashSet<UserGroupToIdPolicySqlServer>();
            this.UserToUserGroupSqlServers = new HashSet<UserToUserGroupSqlServer>();
        }
    
        public long CustomerId { get; set; }
        public long UserGroupId { get; set; }
        public string SystemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Nullable<long> Tag { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime CreatedDate { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedDate, so it may be absent.
        /// </summary>
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long UserGroupRole { get; set; }
        /// <summary>
        /// Numbered string and long slots; nothing in this class gives them a meaning.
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
    
        /// <summary>
        /// Single reference rather than a collection: each group links to one customer object.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<DeviceToUserGroupSqlServer> DeviceToUserGroupSqlServers { get; set; }
        public virtual ICollection<EventToAttendantGroupSqlServer> EventToAttendantGroupSqlServers { get; set; }
        public virtual ICollection<EventToUserGroupSqlServer> EventToUserGroupSqlServers { get; set; }
        public virtual ICollection<GeoLocationToUserGroupSqlServer> GeoLocationToUserGroupSqlServers { get; set; }
        public virtual ICollection<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; }
        public virtual ICollection<TaskToAttendantGroupSqlServer> TaskToAttendantGroupSqlServers { get; set; }
        public virtual ICollection<TaskToUserGroupSqlServer> TaskToUserGroupSqlServers { get; set; }
        public virtual ICollection<UserGroupToIdPolicySqlServer> UserGroupToIdPolicySqlServers { get; set; }
        public virtual ICollection<UserToUserGroupSqlServer> UserToUserGroupSqlServers { get; set; }
    }
}
