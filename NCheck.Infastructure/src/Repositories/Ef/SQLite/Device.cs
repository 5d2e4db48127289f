/*
 * Holds one device record as a plain entity: scalar properties for its columns plus navigation
 * properties to a Customer and to twelve collections of related rows. The constructor is the only
 * logic, and it fills every collection with an empty HashSet. Nothing here checks values; any rule
 * on status, type or coordinates is left to the code that reads or writes these objects.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    
    public class Device
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Device()
        {
            // Starting each collection empty rather than null lets callers add or enumerate on a
            // new Device at once; the public setters can still replace any collection, including
            // with null.
            DeviceLogs = new HashSet<DeviceLog>();
            DeviceToIdPolicies = new HashSet<DeviceToIdPolicy>();
            DeviceToPeripherals = new HashSet<DeviceToPeripheral>();
            DeviceToUserGroups = new HashSet<DeviceToUserGroup>();
            EventToDevices = new HashSet<EventToDevice>();
            OfflineDataTables = new HashSet<OfflineDataTable>();
            PeripheralMappings = new HashSet<PeripheralMapping>();
            Sessions = new HashSet<Session>();
            Settings = new HashSet<Setting>();
            TaskToDevices = new HashSet<TaskToDevice>();
            UserToDevices = new HashSet<UserToDevice>();
            GeoLocationToDevices = new HashSet<GeoLocationToDevice>();
        }

        public long CustomerId { get ; set ; }

        public long DeviceId { get ; set ; }

        public string SystemId { get ; set ; }

        public string DeviceCode { get ; set ; }

        public string Description { get ; set ; }

        /// <summary>
        /// Nullable&lt;long&gt; maps to a column that may hold no value; HasValue false means no
        /// department is set.
        /// </summary>
        public Nullable<long> DepartmentId { get ; set ; }

        /// <summary>
        /// CreatedDate is not nullable, so an unassigned one holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public System.DateTime CreatedDate { get ; set ; }

        public Nullable<System.DateTime> ModifiedDate { get ; set ; }

        public long Status { get ; set ; }

        /// <summary>
        /// These generic string and long fields have no meaning fixed by this class; declaration
        /// order, with StringField5 before StringField4, has no effect since properties are matched
        /// by name.
        /// </summary>
        public string StringField1 { get ; set ; }

        public string StringField2 { get ; set ; }

        public string StringField3 { get ; set ; }

        public string StringField5 { get ; set ; }

        public string StringField4 { get ; set ; }

        public Nullable<long> LongField1 { get ; set ; }

        public Nullable<long> LongField2 { get ; set ; }

        public Nullable<long> LongField3 { get ; set ; }

        public Nullable<long> LongField4 { get ; set ; }

        public Nullable<long> LongField5 { get ; set ; }

        public bool IsConnected { get ; set ; }

        public long DeviceType { get ; set ; }

        /// <summary>
        /// Latitude, longitude and altitude are kept as strings, so any numeric parsing or range
        /// check falls to callers.
        /// </summary>
        public string Lat { get ; set ; }

        public string Lon { get ; set ; }

        public string Alt { get ; set ; }

        /// <summary>
        /// The constructor leaves Customer null; it is set by assignment or loading, while
        /// CustomerId holds the key value.
        /// </summary>
        public virtual Customer Customer { get ; set ; }

        /// <summary>
        /// Navigation properties are virtual so Entity Framework can override them, for example in
        /// lazy-loading proxies.
        /// </summary>
        public virtual ICollection<DeviceLog> DeviceLogs { get ; set ; }

        public virtual ICollection<DeviceToIdPolicy> DeviceToIdPolicies { get ; set ; }

        public virtual ICollection<DeviceToPeripheral> DeviceToPeripherals { get ; set ; }

        public virtual ICollection<DeviceToUserGroup> DeviceToUserGroups { get ; set ; }

        public virtual ICollection<EventToDevice> EventToDevices { get ; set ; }

        public virtual ICollection<OfflineDataTable> OfflineDataTables { get ; set ; }

        public virtual ICollection<PeripheralMapping> PeripheralMappings { get ; set ; }

        public virtual ICollection<Session> Sessions { get ; set ; }

        public virtual ICollection<Setting> Settings { get ; set ; }

        public virtual ICollection<TaskToDevice> TaskToDevices { get ; set ; }

        public virtual ICollection<UserToDevice> UserToDevices { get ; set ; }

        public virtual ICollection<GeoLocationToDevice> GeoLocationToDevices { get ; set ; }

    }
}
