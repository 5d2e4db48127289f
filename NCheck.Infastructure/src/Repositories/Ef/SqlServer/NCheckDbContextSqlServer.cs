/*
 * Exposes a SQL Server database through an Entity Framework 6 context whose model comes from
 * mapping metadata in the connection string rather than from code. OnModelCreating throws, so the
 * context only works when it is given an EntityClient connection whose metadata describes every
 * entity type listed here. Callers either use the parameterless constructor, which reads a named
 * config entry, or pass their own string. Each DbSet property is the entry point for querying and
 * changing one table, and all of them share the context's single connection and change tracker.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	using System.Data.Entity;
	using System.Data.Entity.Infrastructure;
	using System.ComponentModel.DataAnnotations.Schema;
	using log4net;

	/// <summary>
	/// One instance tracks every entity it loads or adds until disposed, so changes made through
	/// any of the sets below are written together by a single SaveChanges call.
	/// </summary>
	public class NCheckDbContextSqlServer : DbContext
    {
	    /// <summary>
	    /// EF6 calls this only when it has to build the model by Code First conventions, which
	    /// happens when the connection string carries no model metadata.
	    /// </summary>
	    protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing stops EF from inventing a schema from the entity classes and talking to a
            // database it does not match. For example, passing a plain ADO.NET SQL Server string
            // to the second constructor reaches this line on first use instead of running queries.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// EF assigns every public DbSet property when the context is constructed, so these setters
        /// are not meant for callers; the properties are virtual so a derived class or test double
        /// can replace them.
        /// </summary>
        public virtual DbSet<CustomerSqlServer> CustomerSqlServers { get; set; } // Customer
        public virtual DbSet<CustomerToEventSqlServer> CustomerToEventSqlServers { get; set; } // CustomerToEvent
        public virtual DbSet<CustomerToTaskSqlServer> CustomerToTaskSqlServers { get; set; } // CustomerToTask
        public virtual DbSet<DeleteLogSqlServer> DeleteLogSqlServers { get; set; } // DeleteLog
        public virtual DbSet<DeviceGroupSqlServer> DeviceGroupSqlServers { get; set; } // DeviceGroup
        public virtual DbSet<DeviceGroupToIdPolicySqlServer> DeviceGroupToIdPolicySqlServers { get; set; } // DeviceGroupToIdPolicy
        /// <summary>
        /// The comment after each property names the entity it maps; a new entity needs both a
        /// property here and a matching entry in the model metadata.
        /// </summary>
        public virtual DbSet<DeviceLogSqlServer> DeviceLogSqlServers { get; set; } // DeviceLog
        public virtual DbSet<DeviceSqlServer> DeviceSqlServers { get; set; } // Device
        public virtual DbSet<DeviceToIdPolicySqlServer> DeviceToIdPolicySqlServers { get; set; } // DeviceToIdPolicy
        public virtual DbSet<DeviceToPeripheralSqlServer> DeviceToPeripheralSqlServers { get; set; } // DeviceToPeripheral
        public virtual DbSet<DeviceToUserGroupSqlServer> DeviceToUserGroupSqlServers { get; set; } // DeviceToUserGroup
        public virtual DbSet<ErrorModalitiesSqlServer> ErrorModalitiesSqlServers { get; set; } // ErrorModalities
        public virtual DbSet<ErrorTaskLogSqlServer> ErrorTaskLogSqlServers { get; set; } // ErrorTaskLog
        public virtual DbSet<EventLogDataSqlServer> EventLogDataSqlServers { get; set; } // EventLogData
        public virtual DbSet<EventLogSqlServer> EventLogSqlServers { get; set; } // EventLog
        public virtual DbSet<EventLogToPeripheralSqlServer> EventLogToPeripheralSqlServers { get; set; } // EventLogToPeripheral
        public virtual DbSet<EventSqlServer> EventSqlServers { get; set; } // Event
        public virtual DbSet<EventToAttendantGroupSqlServer> EventToAttendantGroupSqlServers { get; set; } // EventToAttendantGroup
        public virtual DbSet<EventToDeviceSqlServer> EventToDeviceSqlServers { get; set; } // EventToDevice
        public virtual DbSet<EventToIdPolicySqlServer> EventToIdPolicySqlServers { get; set; } // EventToIdPolicy
        public virtual DbSet<EventToPeripheralSqlServer> EventToPeripheralSqlServers { get; set; } // EventToPeripheral
        public virtual DbSet<EventToUserGroupSqlServer> EventToUserGroupSqlServers { get; set; } // EventToUserGroup
        public virtual DbSet<ExternalExecutableSqlServer> ExternalExecutableSqlServers { get; set; } // ExternalExecutable

        /// <summary>
        /// The blank line is only spacing; these sets are initialized and mapped the same way as
        /// those above.
        /// </summary>
        public virtual DbSet<GeoLocationHistorySqlServer> GeoLocationHistorySqlServers { get; set; } // GeoLocationHistory
        public virtual DbSet<GeoLocationSqlServer> GeoLocationSqlServers { get; set; } // GeoLocation
        public virtual DbSet<GeoLocationToDeviceSqlServer> GeoLocationToDeviceSqlServers { get; set; } // GeoLocationToDevice
        public virtual DbSet<GeoLocationToUserGroupSqlServer> GeoLocationToUserGroupSqlServers { get; set; } // GeoLocationToUserGroup
        public virtual DbSet<GeoLocationToUserSqlServer> GeoLocationToUserSqlServers { get; set; } // GeoLocationToUser
        public virtual DbSet<IdentificationRecordSqlServer> IdentificationRecordSqlServers { get; set; } // IdentificationRecord
        public virtual DbSet<IdPolicySqlServer> IdPolicySqlServers { get; set; } // IdPolicy
        public virtual DbSet<MediaFormatSqlServer> MediaFormatSqlServers { get; set; } // MediaFormat
        /// <summary>
        /// The property name is the entity type name plus a trailing "s", so even names that
        /// already end in a plural (Settings, ErrorModalities) get one more "s".
        /// </summary>
        public virtual DbSet<OfflineDataTableSqlServer> OfflineDataTableSqlServers { get; set; } // OfflineDataTable
        public virtual DbSet<PeripheralMappingSqlServer> PeripheralMappingSqlServers { get; set; } // PeripheralMapping
        public virtual DbSet<PeripheralSqlServer> PeripheralSqlServers { get; set; } // Peripheral
        public virtual DbSet<ReportSheduleSqlServer> ReportSheduleSqlServers { get; set; } // ReportShedule
        public virtual DbSet<RoutineJobSqlServer> RoutineJobSqlServers { get; set; } // RoutineJob
        public virtual DbSet<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; } // ScheduleItem
        public virtual DbSet<ScheduleSqlServer> ScheduleSqlServers { get; set; } // Schedule
        public virtual DbSet<SessionSqlServer> SessionSqlServers { get; set; } // Session
        public virtual DbSet<SettingsSqlServer> SettingsSqlServers { get; set; } // Settings
        /// <summary>
        /// The element type is TaskSqlServer, an entity class, not System.Threading.Tasks.Task.
        /// </summary>
        public virtual DbSet<TaskSqlServer> TaskSqlServers { get; set; } // Task
        public virtual DbSet<TaskToAttendantGroupSqlServer> TaskToAttendantGroupSqlServers { get; set; } // TaskToAttendantGroup
        public virtual DbSet<TaskToDeviceSqlServer> TaskToDeviceSqlServers { get; set; } // TaskToDevice
        public virtual DbSet<TaskToEventSqlServer> TaskToEventSqlServers { get; set; } // TaskToEvent
        public virtual DbSet<TaskToIdPolicySqlServer> TaskToIdPolicySqlServers { get; set; } // TaskToIdPolicy
        public virtual DbSet<TaskToUserGroupSqlServer> TaskToUserGroupSqlServers { get; set; } // TaskToUserGroup
        public virtual DbSet<UiSettingsSqlServer> UiSettingsSqlServers { get; set; } // UiSettings
        public virtual DbSet<UserGroupSqlServer> UserGroupSqlServers { get; set; } // UserGroup
        public virtual DbSet<UserGroupToIdPolicySqlServer> UserGroupToIdPolicySqlServers { get; set; } // UserGroupToIdPolicy
        public virtual DbSet<UserSqlServer> UserSqlServers { get; set; } // User
        public virtual DbSet<UserToDeviceSqlServer> UserToDeviceSqlServers { get; set; } // UserToDevice
        public virtual DbSet<UserToUserGroupSqlServer> UserToUserGroupSqlServers { get; set; } // UserToUserGroup

        // Custom
	    public virtual DbSet<CustomerToDeviceCustomSqlServer> CustomerToDeviceCustomSqlServers { get; set; } // CustomerToDeviceCustom
	    /// <summary>
	    /// The sets whose entity names end in "Custom" follow the same rules as the rest; EF
	    /// reports an error when one of them is used if its type is absent from the metadata.
	    /// </summary>
	    public virtual DbSet<CustomerToDeviceGroupCustomSqlServer> CustomerToDeviceGroupCustomSqlServers { get; set; } // CustomerToDeviceGroupCustom
	    public virtual DbSet<CustomerToEventCustomSqlServer> CustomerToEventCustomSqlServers { get; set; } // CustomerToEventCustom
	    public virtual DbSet<CustomerToLocationCustomSqlServer> CustomerToLocationCustomSqlServers { get; set; } // CustomerToLocationCustom
	    public virtual DbSet<CustomerToTaskCustomSqlServer> CustomerToTaskCustomSqlServers { get; set; } // CustomerToTaskCustom
	    public virtual DbSet<CustomerToUserCustomSqlServer> CustomerToUserCustomSqlServers { get; set; } // CustomerToUserCustom
	    public virtual DbSet<CustomerToUserGroupCustomSqlServer> CustomerToUserGroupCustomSqlServers { get; set; } // CustomerToUserGroupCustom
	    
		/// <summary>
		/// Reads the "NCheckDbConnection" entry of the application config (the name the user-name
		/// validator checks before it uses this context): an EntityClient string whose metadata names
		/// the NCheckModelSqlServer.csdl/.ssdl/.msl resources of this assembly.
		/// </summary>
		public NCheckDbContextSqlServer() : base("name=NCheckDbConnection")
		{
		}

		/// <summary>
		/// EF6 accepts either "name=..." or a full connection string here. It must resolve to an
		/// EntityClient string with metadata, otherwise the first use of the context reaches the
		/// exception in OnModelCreating.
		/// </summary>
		public NCheckDbContextSqlServer(string connectionString)
               : base(connectionString)
		{
		}
    }
}
