/*
 * Exposes the Entity Framework 6 context for the NCheck database, built database-first: the model
 * comes from the compiled .csdl/.ssdl/.msl metadata named in the connection string, not from the
 * entity classes. Callers pick either the config entry or an explicit connection string, then
 * query and save through the typed DbSet properties. Because that metadata fixes the model, schema
 * changes have to go through the mapping files and the entity classes together.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class NCheckDbContext : DbContext
    {
        /// <summary>
        /// Reads the "NCheckDbContext" entry of the application config (an EntityClient string whose
        /// metadata names the NCheckModel.csdl/.ssdl/.msl resources of this assembly).
        /// </summary>
        public NCheckDbContext() : base("name=NCheckDbContext")
        {
        }

        /// <summary>
        /// Accepts either a "name=..." key or a full connection string. To keep the database-first
        /// model, the string must be an EntityClient string that carries metadata. A plain provider
        /// string makes EF fall back to Code First, and OnModelCreating then throws on the first
        /// use of the context.
        /// </summary>
        public NCheckDbContext(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// EF calls this only when it has to build the model itself from the classes. It does so
        /// once per context type per app domain, because the built model is cached.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops EF from inferring its own schema from the classes and silently
            // using it against a database that the mapped model describes differently.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// DbContext initializes every public settable DbSet property like these when the context
        /// is constructed, so none of them is null. They are virtual so a subclass or a mocking
        /// library can override them. Each entity type must exist in the conceptual model, or the
        /// first use of its set fails with an InvalidOperationException.
        /// </summary>
        public virtual DbSet<Customer> Customers { get; set; }
        public virtual DbSet<CustomerToDeviceCustom> CustomerToDeviceCustoms { get; set; }
        public virtual DbSet<CustomerToDeviceGroupCustom> CustomerToDeviceGroupCustoms { get; set; }
        public virtual DbSet<CustomerToEvent> CustomerToEvents { get; set; }
        public virtual DbSet<CustomerToEventCustom> CustomerToEventCustoms { get; set; }
        public virtual DbSet<CustomerToLocationCustom> CustomerToLocationCustoms { get; set; }
        public virtual DbSet<CustomerToTask> CustomerToTasks { get; set; }
        public virtual DbSet<CustomerToTaskCustom> CustomerToTaskCustoms { get; set; }
        public virtual DbSet<CustomerToUserCustom> CustomerToUserCustoms { get; set; }
        public virtual DbSet<CustomerToUserGroupCustom> CustomerToUserGroupCustoms { get; set; }
        public virtual DbSet<DeleteLog> DeleteLogs { get; set; }
        public virtual DbSet<Device> Devices { get; set; }
        public virtual DbSet<DeviceGroupToIdPolicy> DeviceGroupToIdPolicies { get; set; }
        public virtual DbSet<DeviceLog> DeviceLogs { get; set; }
        public virtual DbSet<DeviceToIdPolicy> DeviceToIdPolicies { get; set; }
        public virtual DbSet<DeviceToPeripheral> DeviceToPeripherals { get; set; }
        public virtual DbSet<DeviceToUserGroup> DeviceToUserGroups { get; set; }
        public virtual DbSet<ErrorModality> ErrorModalities { get; set; }
        public virtual DbSet<ErrorTaskLog> ErrorTaskLogs { get; set; }
        public virtual DbSet<Event> Events { get; set; }
        public virtual DbSet<EventLog> EventLogs { get; set; }
        public virtual DbSet<EventLogData> EventLogDatas { get; set; }
        public virtual DbSet<EventLogToPeripheral> EventLogToPeripherals { get; set; }
        public virtual DbSet<EventToAttendantGroup> EventToAttendantGroups { get; set; }
        public virtual DbSet<EventToDependantEvent> EventToDependantEvents { get; set; }
        public virtual DbSet<EventToDevice> EventToDevices { get; set; }
        public virtual DbSet<EventToIdPolicy> EventToIdPolicies { get; set; }
        public virtual DbSet<EventToPeripheral> EventToPeripherals { get; set; }
        public virtual DbSet<EventToUserGroup> EventToUserGroups { get; set; }
        public virtual DbSet<ExternalExecutable> ExternalExecutables { get; set; }
        public virtual DbSet<IdentificationRecord> IdentificationRecords { get; set; }
        public virtual DbSet<IdPolicy> IdPolicies { get; set; }
        public virtual DbSet<MediaFormat> MediaFormats { get; set; }
        public virtual DbSet<OfflineDataTable> OfflineDataTables { get; set; }
        public virtual DbSet<Peripheral> Peripherals { get; set; }
        public virtual DbSet<PeripheralMapping> PeripheralMappings { get; set; }
        public virtual DbSet<RoutineJob> RoutineJobs { get; set; }
        public virtual DbSet<Session> Sessions { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<Task> Tasks { get; set; }
        public virtual DbSet<TaskToAttendantGroup> TaskToAttendantGroups { get; set; }
        public virtual DbSet<TaskToDevice> TaskToDevices { get; set; }
        public virtual DbSet<TaskToEvent> TaskToEvents { get; set; }
        public virtual DbSet<TaskToIdPolicy> TaskToIdPolicies { get; set; }
        public virtual DbSet<TaskToUserGroup> TaskToUserGroups { get; set; }
        public virtual DbSet<UiSetting> UiSettings { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<UserGroup> UserGroups { get; set; }
        public virtual DbSet<UserGroupToIdPolicy> UserGroupToIdPolicies { get; set; }
        public virtual DbSet<UserToDevice> UserToDevices { get; set; }
        public virtual DbSet<UserToUserGroup> UserToUserGroups { get; set; }
        public virtual DbSet<GeoLocation> GeoLocations { get; set; }
        public virtual DbSet<GeoLocationToDevice> GeoLocationToDevices { get; set; }
        public virtual DbSet<GeoLocationToUser> GeoLocationToUsers { get; set; }
        public virtual DbSet<GeoLocationHistory> GeoLocationHistories { get; set; }
        public virtual DbSet<GeoLocationToUserGroup> GeoLocationToUserGroups { get; set; }
        /// <summary>
        /// The CLR classes are matched to conceptual entity types by name, so names such as
        /// ReportShedule must stay identical in the class and the model. Renaming only one side
        /// breaks the mapping.
        /// </summary>
        public virtual DbSet<ReportShedule> ReportShedules { get; set; }
        public virtual DbSet<Schedule> Schedules { get; set; }
        public virtual DbSet<ScheduleItem> ScheduleItems { get; set; }
    }
}
