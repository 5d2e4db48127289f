/*
 * Represents one device row as an Entity Framework entity, with scalar columns for the device, a
 * reference to its customer and twelve collections of related rows. The constructor sets every
 * collection to an empty HashSet, so code can add related rows to a newly built device without a
 * null check. The navigation properties are virtual, which lets Entity Framework proxies override
 * them for lazy loading and change tracking.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    
    public class DeviceSqlServer
    {
        /// <summary>
        /// The constructor assigns virtual properties, which calls overridable setters and triggers
        /// rule CA2214; this attribute only silences that warning.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public DeviceSqlServer()
        {
            // Each collection starts empty rather than null; assigning a collection through its
            // setter later replaces this set.
            this.DeviceLogSqlServers = new HashSet<DeviceLogSqlServer>();
            this.DeviceToIdPolicySqlServers = new HashSet<DeviceToIdPolicySqlServer>();
            this.DeviceToPeripheralSqlServers = new HashSet<DeviceToPeripheralSqlServer>();
            this.DeviceToUserGroupSqlServers = new HashSet<DeviceToUserGroupSqlServer>();
            this.EventToDeviceSqlServers = new HashSet<EventToDeviceSqlServer>();
            this.GeoLocationToDeviceSqlServers = new HashSet<GeoLocationToDeviceSqlServer>();
            this.OfflineDataTableSqlServers = new HashSet<OfflineDataTableSqlServer>();
            this.PeripheralMappingSqlServers = new HashSet<PeripheralMappingSqlServer>();
            this.SessionSqlServers = new HashSet<SessionSqlServer>();
            this.SettingsSqlServers = new HashSet<SettingsSqlServer>();
            this.TaskToDeviceSqlServers = new HashSet<TaskToDeviceSqlServer>();
            this.UserToDeviceSqlServers = new HashSet<UserToDeviceSqlServer>();
        }
    
        /// <summary>
        /// CustomerId and the CustomerSqlServer reference are separate properties, and nothing in
        /// this class keeps them in step when one changes.
        /// </summary>
        public long CustomerId { get; set; }
        public long DeviceId { get; set; }
        public string SystemId { get; set; }
        public string DeviceCode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// DepartmentId and ModifiedDate may be null, but CreatedDate cannot; if it is never set it
        /// keeps DateTime.MinValue.
        /// </summary>
        public Nullable<long> DepartmentId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long Status { get; set; }
        public string StringField1 { get; set; }
        public string StringField2 { get; set; }
        public string StringField3 { get; set; }
        /// <summary>
        /// StringField5 is declared before StringField4, which does not affect access by name.
        /// </summary>
        public string StringField5 { get; set; }
        public string StringField4 { get; set; }
        public Nullable<long> LongField1 { get; set; }
        public Nullable<long> LongField2 { get; set; }
        public Nullable<long> LongField3 { get; set; }
        public Nullable<long> LongField4 { get; set; }
        public Nullable<long> LongField5 { get; set; }
        public bool IsConnected { get; set; }
        public long DeviceType { get; set; }
        /// <summary>
        /// Latitude, longitude and altitude are stored as text, so callers must parse them before
        /// numeric use and handle empty or malformed values.
        /// </summary>
        public string Lat { get; set; }
        public string Lon { get; set; }
        public string Alt { get; set; }
    
        /// <summary>
        /// This single reference is not set in the constructor, so it stays null until it is
        /// assigned or loaded.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<DeviceLogSqlServer> DeviceLogSqlServers { get; set; }
        public virtual ICollection<DeviceToIdPolicySqlServer> DeviceToIdPolicySqlServers { get; set; }
        public virtual ICollection<DeviceToPeripheralSqlServer> DeviceToPeripheralSqlServers { get; set; }
        public virtual ICollection<DeviceToUserGroupSqlServer> DeviceToUserGroupSqlServers { get; set; }
        public virtual ICollection<EventToDeviceSqlServer> EventToDeviceSqlServers { get; set; }
        public virtual ICollection<GeoLocationToDeviceSqlServer> GeoLocationToDeviceSqlServers { get; set; }
        public virtual ICollection<OfflineDataTableSqlServer> OfflineDataTableSqlServers { get; set; }
        public virtual ICollection<PeripheralMappingSqlServer> PeripheralMappingSqlServers { get; set; }
        public virtual ICollection<SessionSqlServer> SessionSqlServers { get; set; }
        public virtual ICollection<SettingsSqlServer> SettingsSqlServers { get; set; }
        public virtual ICollection<TaskToDeviceSqlServer> TaskToDeviceSqlServers { get; set; }
        public virtual ICollection<UserToDeviceSqlServer> UserToDeviceSqlServers { get; set; }
    }
}
