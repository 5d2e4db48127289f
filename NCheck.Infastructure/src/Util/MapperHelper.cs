/*
 * Builds the one process-wide AutoMapper configuration. It has converters that read the first
 * column of a SqlDataReader row into a scalar, and Core model to entity maps for both the SQLite
 * and the SQL Server EF layers. MapInit runs Mapper.Initialize once under a lock and, inside that
 * single lambda, registers the reader converters and then calls MapSQLiteEntities and
 * MapSqlServerEntities. Each of those finds its entity classes by reflection and pairs them by
 * name with Core classes for convention maps, then adds explicit maps where member names or types
 * differ. MapEnumAsNumber supplies long to enum conversions, and IsNavigation lets the
 * configuration skip virtual entity properties. The static Mapper calls elsewhere depend on
 * MapInit having completed first.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using AutoMapper;
using Entity = NCheck.Infastructure.Repositories.Ef.SQLite;
using SqlServerEntity = NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Set to true only after Mapper.Initialize returns. If the configuration lambda throws,
        /// the flag stays false and the next MapInit call tries the whole initialization again.
        /// </summary>
        private static bool _invited;
        /// <summary>
        /// Private lock object that serializes MapInit callers. Nothing outside this class can lock
        /// on it.
        /// </summary>
        private static readonly object _initLock = new object();
        /// <summary>
        /// Can be called any number of times. Only the first successful call builds the
        /// configuration, and later calls return at once.
        /// </summary>
        public static void MapInit()
        {
          // Repositories are constructed on several threads; Mapper.Initialize may run only once.
          lock (_initLock)
          {
            // The flag is checked inside the lock, so a second thread that waited on the lock sees
            // true and returns instead of initializing again.
            if (_invited) return;

            // All maps go into this one Initialize call, because the static Mapper keeps only the
            // configuration from its last initialization. Any new map must be added inside this
            // lambda or in one of the two methods it calls.
            Mapper.Initialize(m =>
            {
                // The reader converters all look only at column 0 of the reader's current row.
                // They suit single-value query results, and the caller must already have advanced
                // the reader onto a row. For DateTime?, a null or DBNull column gives null.
                m.CreateMap<SqlDataReader, DateTime?>()
                    .ConvertUsing((x, d) =>
                    {
                        // The check tests both a null reference and DBNull, since ADO.NET returns
                        // DBNull.Value for SQL NULL.
                        if (x[0] == null || x[0] is DBNull)
                            return null;
                        // GetDateTime does no conversion, so the column must already hold a
                        // datetime value.
                        return (DateTime?)x.GetDateTime(0);
                    });

                // For a non-nullable DateTime, a NULL column is replaced by DateTime.Now, the
                // local clock at the moment of mapping. Mapping the same NULL row twice can
                // therefore give two different times.
                m.CreateMap<SqlDataReader, DateTime>()
                    .ConvertUsing((x, d) =>
                    {
                        // Same null and DBNull test as the nullable map above, but the result type
                        // cannot be null.
                        if (x[0] == null || x[0] is DBNull)
                            return DateTime.Now;
                        return (DateTime) x.GetDateTime(0);
                    });

                // For a non-nullable decimal, a NULL column becomes 0, so a NULL result and a real
                // zero look the same to the caller.
                m.CreateMap<SqlDataReader, decimal>()
                    .ConvertUsing((x, d) =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return 0;
                        // GetDecimal expects a decimal column. An integer or float column is not
                        // converted here.
                        return (decimal)x.GetDecimal(0);
                    });

                m.CreateMap<SqlDataReader, decimal?>()
                    .ConvertUsing((x, d) =>
                    {
                        // Like the DateTime? map, a null column gives null, so callers can tell
                        // "no value" from zero.
                        if (x[0] == null || x[0] is DBNull)
                            return null;
                        // A non-null column is returned through GetDecimal, wrapped in decimal?.
                        return (decimal?)x.GetDecimal(0);
                    });

                // For string, a NULL column gives a null string, so an empty string in the
                // database and NULL stay distinct.
                m.CreateMap<SqlDataReader, string>()
                    .ConvertUsing((x, d) =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return null;
                        // GetString expects a character column.
                        return x.GetString(0);
                    });

                // For int, a NULL column gives 0. GetInt32 expects a 32-bit integer column, so a
                // bigint column fails here and is not narrowed.
                m.CreateMap<SqlDataReader, int>()
                    .ConvertUsing((x, d) =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return 0;
                        return x.GetInt32(0);
                    });

                // SQLite maps are registered first and SQL Server maps second. The
                // navigation-ignore rule registered at the end of the SQLite method checks both
                // entity namespaces.
                MapSQLiteEntities(m);
                MapSqlServerEntities(m);
            });

            // Reached only when Initialize finished without an exception, which marks the
            // configuration as built.
            _invited = true;
          }
        }

        /// <summary>
        /// Core model &lt;-&gt; SQLite entity maps, both ways, for every entity whose Core twin has the same
        /// name, plus the pairs named otherwise. Navigation properties are not mapped into an entity, so a
        /// Core object handed in never adds related rows; read the other way, a navigation fills the Core
        /// member of its name (the repositories map while their context is open). Members named differently on the two sides come from the drafts (the other MapperHelper.*.cs files).
        /// </summary>
        private static void MapSQLiteEntities(IMapperConfigurationExpression m)
        {
            // Discovery picks public classes in the SQLite entity namespace that have a
            // parameterless constructor. It leaves out the DbContext subclasses and any class
            // whose name ends in "Repository", so a class named like "EventRepository" is never
            // treated as an entity.
            var entityTypes = typeof(Entity.NCheckDbContext).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(Entity.NCheckDbContext).Namespace && t.IsClass && t.IsPublic
                            && !typeof(System.Data.Entity.DbContext).IsAssignableFrom(t)
                            && !t.Name.EndsWith("Repository") && t.GetConstructor(Type.EmptyTypes) != null);
            // Event, Task, IdentificationRecord, User, UserGroup, Schedule, ScheduleItem, EventLog, ExternalExecutable, GeoLocation and DeleteLog are mapped below, member by member.
            var mappedBelow = new[] { "Event", "Task", "IdentificationRecord", "User", "UserGroup", "Schedule", "ScheduleItem", "EventLog", "ExternalExecutable", "GeoLocation", "DeleteLog" };
            // Names in mappedBelow are skipped here because each gets an explicit map with member
            // renames further down. A convention map for them as well would be registered twice.
            foreach (var entityType in entityTypes.Where(t => !mappedBelow.Contains(t.Name)))
            {
                // The Core type is looked up by the identical simple name, so an entity named
                // "Customer" pairs with "NCheck.Core.Model.Customer". GetType returns null when no
                // such class exists, and that entity is then skipped.
                var coreType = typeof(Core.Model.Customer).Assembly.GetType("NCheck.Core.Model." + entityType.Name);
                // Interfaces, enums, structs and abstract classes are skipped because AutoMapper
                // has to create the destination instance in both directions.
                if (coreType == null || !coreType.IsClass || coreType.IsAbstract)
                    continue;
                // Both directions use pure convention, so only members with the same name and
                // compatible types are copied. The rest keep their defaults unless a converter,
                // such as the enum ones below, applies.
                m.CreateMap(entityType, coreType);
                // The reverse map is what lets a Core object be written back into a new or
                // existing entity of this type.
                m.CreateMap(coreType, entityType);
            }

            // The entities keep enum values as numbers (long), which AutoMapper converts only to and
            // from the enum's own underlying type.
            var enumTypes = typeof(Core.Model.Customer).Assembly.GetTypes()
                .Where(t => t.IsClass && t.Namespace == "NCheck.Core.Model")
                .SelectMany(t => t.GetProperties()).Select(p => Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)
                .Where(t => t.IsEnum).Distinct();
            // The converter method is found by its string name, so renaming MapEnumAsNumber makes
            // GetMethod return null and the Invoke below throws.
            var mapEnum = typeof(MapperHelper).GetMethod("MapEnumAsNumber", BindingFlags.NonPublic | BindingFlags.Static);
            // The enum set is collected from the public properties of every Core model class, with
            // Nullable wrappers removed and duplicates dropped. Each distinct enum is registered
            // once, and gets all four number conversions.
            foreach (var enumType in enumTypes)
                mapEnum.MakeGenericMethod(enumType).Invoke(null, new object[] { m });
            // On reading, a null LastUpdatedTime becomes DateTime.MinValue, so the Core setting
            // always carries a date.
            m.CreateMap<Entity.Setting, Core.Model.DbSetting>()
                .ForMember(d => d.SettingId, o => o.MapFrom(s => s.SettingsId))
                .ForMember(d => d.LastUpdatedDate, o => o.MapFrom(s => s.LastUpdatedTime ?? DateTime.MinValue));
            // On writing, the Core date is copied as it is, so a MinValue read back from NULL is
            // stored as MinValue and not as NULL.
            m.CreateMap<Core.Model.DbSetting, Entity.Setting>()
                .ForMember(d => d.SettingsId, o => o.MapFrom(s => s.SettingId))
                .ForMember(d => d.LastUpdatedTime, o => o.MapFrom(s => s.LastUpdatedDate));
            // The history pair has no renamed members, so convention maps suffice. It is listed by
            // hand because the Core class name differs from the entity name.
            m.CreateMap<Entity.GeoLocationHistory, Core.Model.GeoLocationHistoryImpl>();
            m.CreateMap<Core.Model.GeoLocationHistoryImpl, Entity.GeoLocationHistory>();
            // A null stored export type is cast from 0, giving the enum member whose value is 0.
            m.CreateMap<Entity.ReportShedule, Core.Model.ReportSheduleView>()
                .ForMember(d => d.ExportType, o => o.MapFrom(s => (Core.Model.ReportExportType)(s.ReportExportType ?? 0)));
            // The export type is written as its int value.
            m.CreateMap<Core.Model.ReportSheduleView, Entity.ReportShedule>()
                .ForMember(d => d.ReportExportType, o => o.MapFrom(s => (int)s.ExportType));
            // Only the read direction exists for this pair, so a Core EventLogDataModel cannot be
            // mapped into an entity with this configuration.
            m.CreateMap<Entity.EventLogData, Core.Model.EventLogDataModel>();

            // MapperHelper.SharedConfigExpression/.IdRecordsGeoLocationsSqlServer/.SettingsDeleteLogsExecutables/
            // .PeripheralsSqlite: the program's id, flag and peripheral text, the location's radius, the
            // deletion's id and time and the pair's ids are named otherwise in the Core model.
            m.CreateMap<Core.Model.ExternalExecutable, Entity.ExternalExecutable>()
                .ForMember(dest => dest.ExternalExecutableId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Args, opt => opt.MapFrom(src => src.EventArgs))
                .ForMember(dest => dest.PeripheralDesc, opt => opt.MapFrom(src => src.PeripheralDescription));
            // A null Args column reads back as false, so the Core flag is never null.
            m.CreateMap<Entity.ExternalExecutable, Core.Model.ExternalExecutable>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ExternalExecutableId))
                .ForMember(dest => dest.EventArgs, opt => opt.MapFrom(src => src.Args ?? false))
                .ForMember(dest => dest.PeripheralDescription, opt => opt.MapFrom(src => src.PeripheralDesc));
            // Radius and RestrictedRadius are one value under two names, copied unchanged both
            // ways.
            m.CreateMap<Core.Model.GeoLocation, Entity.GeoLocation>()
                .ForMember(dest => dest.Radius, opt => opt.MapFrom(src => src.RestrictedRadius));
            m.CreateMap<Entity.GeoLocation, Core.Model.GeoLocation>()
                .ForMember(dest => dest.RestrictedRadius, opt => opt.MapFrom(src => src.Radius));
            // The Core Id and DeletedTime become the entity's DeleteLogId and DeletedDate.
            m.CreateMap<Core.Model.DeleteLog, Entity.DeleteLog>()
                .ForMember(dest => dest.DeleteLogId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.DeletedDate, opt => opt.MapFrom(src => src.DeletedTime));
            // Reverse of the rename above, with no null substitution.
            m.CreateMap<Entity.DeleteLog, Core.Model.DeleteLog>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.DeleteLogId))
                .ForMember(dest => dest.DeletedTime, opt => opt.MapFrom(src => src.DeletedDate));
            // The pair's own id and both device ids are renamed. Every other member maps by
            // convention.
            m.CreateMap<Core.Model.PeripheralPair, Entity.PeripheralMapping>()
                .ForMember(dest => dest.MappingId, opt => opt.MapFrom(src => src.PeripheralPairId))
                .ForMember(dest => dest.FromId, opt => opt.MapFrom(src => src.FromDeviceId))
                .ForMember(dest => dest.ToId, opt => opt.MapFrom(src => src.ToDeviceId));
            // Reverse of the rename above, so a pair can round-trip without losing its ids.
            m.CreateMap<Entity.PeripheralMapping, Core.Model.PeripheralPair>()
                .ForMember(dest => dest.PeripheralPairId, opt => opt.MapFrom(src => src.MappingId))
                .ForMember(dest => dest.FromDeviceId, opt => opt.MapFrom(src => src.FromId))
                .ForMember(dest => dest.ToDeviceId, opt => opt.MapFrom(src => src.ToId));

            // MapperHelper.TasksIdRecordsGeoLocationsSqlite/.IdRecordsTasksProfile: the record id and the id type are named otherwise in the Core model.
            m.CreateMap<Core.Model.IdentificationRecord, Entity.IdentificationRecord>()
                .ForMember(dest => dest.IdentificationRecordId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.IdentificationType, opt => opt.MapFrom(src => (long)src.IdType));
            // The stored number is cast straight to the enum with no range check. A value with no
            // defined member still maps, as an unnamed enum value.
            m.CreateMap<Entity.IdentificationRecord, Core.Model.IdentificationRecord>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.IdentificationRecordId))
                .ForMember(dest => dest.IdType, opt => opt.MapFrom(src => (Core.Model.IdentificationType)src.IdentificationType));

            // MapperHelper.EventsUserGroupsSqlite/.EventsMediaFormatsSqlite: the event's times are named otherwise, Editable is a flag stored as 0/1.
            m.CreateMap<Core.Model.Event, Entity.Event>()
                .ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
                .ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<Repositories.Ef.SQLite.Events.EventValueResolver>());
            // On reading, a null End or ModifiedDate becomes DateTime.MinValue and a null
            // Occurrence becomes 0. Editable comes from a separate resolver class instead of a
            // member expression.
            m.CreateMap<Entity.Event, Core.Model.Event>()
                .ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
                .ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End ?? DateTime.MinValue))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (int)(src.Occurrence ?? 0)))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<Repositories.Ef.SQLite.Events.EventValueResolver2>());

            // MapperHelper.SessionsTasksSqlite/.TasksSqlite/.TaskReadSqlite/.TasksIdRecordsGeoLocationsSqlite: the shift's times and flags are named otherwise, Editable is stored as 0/1.
            m.CreateMap<Core.Model.Task, Entity.Task>()
                .ForMember(dest => dest.StartSeconds, opt => opt.MapFrom(src => src.StartTimeSeconds))
                .ForMember(dest => dest.SpanSeconds, opt => opt.MapFrom(src => src.SpanTimeSeconds))
                .ForMember(dest => dest.EventExecutionPolicy, opt => opt.MapFrom(src => (long)src.EventPolicy))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (long)src.Occurrence))
                .ForMember(dest => dest.AttendantEnabled, opt => opt.MapFrom(src => src.IsAttanedantEnabled))
                .ForMember(dest => dest.WorkTimeSeconds, opt => opt.MapFrom(src => src.WorkTmeInSeconds))
                .ForMember(dest => dest.OTStartSeconds, opt => opt.MapFrom(src => src.OTStartInSeconds))
                .ForMember(dest => dest.OTEndSeconds, opt => opt.MapFrom(src => src.OTEndInSeconds))
                .ForMember(dest => dest.RestrictIn, opt => opt.MapFrom(src => src.RestrictedIn))
                .ForMember(dest => dest.RestrictedInStartSeconds, opt => opt.MapFrom(src => src.RestrictedInStartInSeconds))
                .ForMember(dest => dest.RestrictedInEndSeconds, opt => opt.MapFrom(src => src.RestrictedInEndInSeconds))
                .ForMember(dest => dest.RestrictOut, opt => opt.MapFrom(src => src.RestrictedOut))
                .ForMember(dest => dest.RestrictedOutStartSeconds, opt => opt.MapFrom(src => src.RestrictedOutStartInSeconds))
                .ForMember(dest => dest.RestrictedOutEndSeconds, opt => opt.MapFrom(src => src.RestrictedOutEndInSeconds))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<TaskEditableLongResolver>());
            // On reading, a null SpanSeconds becomes 0, while every other nullable seconds field
            // and each LongField becomes -1. For example, a null WorkTimeSeconds reads as -1 and
            // 3600 stays 3600. Writing back copies -1 as -1, so a NULL that was read and saved is
            // stored as -1.
            m.CreateMap<Entity.Task, Core.Model.Task>()
                .ForMember(dest => dest.StartTimeSeconds, opt => opt.MapFrom(src => src.StartSeconds))
                .ForMember(dest => dest.SpanTimeSeconds, opt => opt.MapFrom(src => src.SpanSeconds ?? 0))
                .ForMember(dest => dest.EventPolicy, opt => opt.MapFrom(src => (Core.Model.EventExecutionPolicy)src.EventExecutionPolicy))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (Core.Model.OccurenceType)src.Occurrence))
                .ForMember(dest => dest.IsAttanedantEnabled, opt => opt.MapFrom(src => src.AttendantEnabled))
                .ForMember(dest => dest.WorkTmeInSeconds, opt => opt.MapFrom(src => src.WorkTimeSeconds ?? -1))
                .ForMember(dest => dest.OTStartInSeconds, opt => opt.MapFrom(src => src.OTStartSeconds ?? -1))
                .ForMember(dest => dest.OTEndInSeconds, opt => opt.MapFrom(src => src.OTEndSeconds ?? -1))
                .ForMember(dest => dest.RestrictedIn, opt => opt.MapFrom(src => src.RestrictIn))
                .ForMember(dest => dest.RestrictedInStartInSeconds, opt => opt.MapFrom(src => src.RestrictedInStartSeconds ?? -1))
                .ForMember(dest => dest.RestrictedInEndInSeconds, opt => opt.MapFrom(src => src.RestrictedInEndSeconds ?? -1))
                .ForMember(dest => dest.RestrictedOut, opt => opt.MapFrom(src => src.RestrictOut))
                .ForMember(dest => dest.RestrictedOutStartInSeconds, opt => opt.MapFrom(src => src.RestrictedOutStartSeconds ?? -1))
                .ForMember(dest => dest.RestrictedOutEndInSeconds, opt => opt.MapFrom(src => src.RestrictedOutEndSeconds ?? -1))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<TaskEditableLongResolverReverse>());

            // MapperHelper.UsersSqlite/.UsersSqlServer: the mail address is named otherwise; unset numbers read back as -1.
            m.CreateMap<Core.Model.User, Entity.User>()
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.EmailAddress))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (long)src.Status));
            // A null Status reads as the UserStatus member with value 0, and a null
            // DisablePassword reads as false. Unset LongField values read as -1 and are written
            // back as they stand.
            m.CreateMap<Entity.User, Core.Model.User>()
                .ForMember(dest => dest.EmailAddress, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (Core.Model.UserStatus)(src.Status ?? 0)))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.DisablePassword, opt => opt.MapFrom(src => src.DisablePassword ?? false))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1));

            // MapperHelper.UserGroupsSqlite/.UserGroupsSqlServer: the group's role is named otherwise; unset numbers read back as -1.
            m.CreateMap<Core.Model.UserGroup, Entity.UserGroup>()
                .ForMember(dest => dest.UserGroupRole, opt => opt.MapFrom(src => (long)src.Role));
            // The role number is cast to UserGroupRole with no range check. Null LongField values
            // read as -1.
            m.CreateMap<Entity.UserGroup, Core.Model.UserGroup>()
                .ForMember(dest => dest.Role, opt => opt.MapFrom(src => (Core.Model.UserGroupRole)src.UserGroupRole))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1));

            // MapperHelper.ProcessesPermissionsReportsSqlServer/.SchedulesSqlServer: the roster's repetition and the item's shift are named otherwise.
            m.CreateMap<Core.Model.Schedule, Entity.Schedule>()
                .ForMember(dest => dest.Repetition, opt => opt.MapFrom(src => src.Repeatition));
            // Only the repetition member is renamed, in both directions. The rest, navigations
            // included on reading, map by name.
            m.CreateMap<Entity.Schedule, Core.Model.Schedule>()
                .ForMember(dest => dest.Repeatition, opt => opt.MapFrom(src => src.Repetition));
            // The Core item derives its ids from its Schedule, User, UserGroup and Shift.
            m.CreateMap<Core.Model.ScheduleItem, Entity.ScheduleItem>()
                .ForMember(dest => dest.ScheduleId, opt => opt.MapFrom(src => src.Schedule.ScheduleId))
                .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => src.User == null ? (long?)null : src.User.UserId))
                .ForMember(dest => dest.UserGroupId, opt => opt.MapFrom(src => src.UserGroup == null ? (long?)null : src.UserGroup.UserGroupId))
                .ForMember(dest => dest.Shift, opt => opt.MapFrom(src => src.Shift == null ? (long?)null : src.Shift.TaskId));
            // Only Shift is named here, taken from the entity's Task navigation. Schedule, User
            // and UserGroup fill the Core members of the same names by convention. The navigations
            // must already be loaded, which is why the repositories map while their context is
            // open.
            m.CreateMap<Entity.ScheduleItem, Core.Model.ScheduleItem>()
                .ForMember(dest => dest.Shift, opt => opt.MapFrom(src => src.Task));

            // MapperHelper.DevicesEventLogsSqlite/.EventLogsSqlServer: the chain links and the shift's times are named otherwise.
            m.CreateMap<Core.Model.EventLog, Entity.EventLog>()
                .ForMember(dest => dest.previousIndex, opt => opt.MapFrom(src => src.PreviousEventLogId))
                .ForMember(dest => dest.nextIndex, opt => opt.MapFrom(src => src.NextEventLogId))
                .ForMember(dest => dest.WorkTimeSeconds, opt => opt.MapFrom(src => src.WorkTimeInSeconds))
                .ForMember(dest => dest.TaskSpanSeconds, opt => opt.MapFrom(src => src.TaskEndInSeconds))
                .ForMember(dest => dest.OTSartSeconds, opt => opt.MapFrom(src => src.OTStartInSeconds))
                .ForMember(dest => dest.OTEndSeconds, opt => opt.MapFrom(src => src.OTEndInSeconds))
                .ForMember(dest => dest.LogType, opt => opt.MapFrom(src => (long)src.LogType));
            // The chain links are copied from previousIndex and nextIndex. Null seconds fields
            // read as -1, a null ModifiedDate reads as MinValue, and LogType is cast to
            // EventLogType.
            m.CreateMap<Entity.EventLog, Core.Model.EventLog>()
                .ForMember(dest => dest.PreviousEventLogId, opt => opt.MapFrom(src => src.previousIndex))
                .ForMember(dest => dest.NextEventLogId, opt => opt.MapFrom(src => src.nextIndex))
                .ForMember(dest => dest.WorkTimeInSeconds, opt => opt.MapFrom(src => src.WorkTimeSeconds ?? -1))
                .ForMember(dest => dest.TaskEndInSeconds, opt => opt.MapFrom(src => src.TaskSpanSeconds ?? -1))
                .ForMember(dest => dest.OTStartInSeconds, opt => opt.MapFrom(src => src.OTSartSeconds ?? -1))
                .ForMember(dest => dest.OTEndInSeconds, opt => opt.MapFrom(src => src.OTEndSeconds ?? -1))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.LogType, opt => opt.MapFrom(src => (Core.Model.EventLogType)src.LogType));

            // For every property map, IsNavigation decides whether to ignore it. Virtual
            // properties on SQLite or SQL Server entity destinations are never assigned, so
            // mapping Core to entity leaves navigation properties untouched. Maps whose
            // destination is a Core type are unaffected.
            m.ForAllPropertyMaps(IsNavigation, (map, opt) => opt.Ignore());
        }

        /// <summary>
        /// Core model &lt;-&gt; SQL Server entity maps, the same as the SQLite ones above: the SQL Server entities carry
        /// the SQLite entities' member names under the type name + "SqlServer" (their navigations are named so too, so
        /// they fill no Core member).
        /// </summary>
        private static void MapSqlServerEntities(IMapperConfigurationExpression m)
        {
            // The SQL Server filter also requires the "SqlServer" suffix and leaves out names
            // ending in "RepositorySqlServer". The suffix test is what lets the name stripping
            // below assume every picked name carries that suffix.
            var entityTypes = typeof(SqlServerEntity.NCheckDbContextSqlServer).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(SqlServerEntity.NCheckDbContextSqlServer).Namespace && t.IsClass && t.IsPublic
                            && !typeof(System.Data.Entity.DbContext).IsAssignableFrom(t) && t.Name.EndsWith("SqlServer")
                            && !t.Name.EndsWith("RepositorySqlServer") && t.GetConstructor(Type.EmptyTypes) != null);
            // This list has only the eight names that get explicit SQL Server maps below.
            // ExternalExecutable, GeoLocation and DeleteLog are not in it, so their SQL Server
            // types fall to the convention map here if a Core type of the same name exists.
            var mappedBelow = new[] { "Event", "Task", "IdentificationRecord", "User", "UserGroup", "Schedule", "ScheduleItem", "EventLog" };
            foreach (var entityType in entityTypes)
            {
                // Strips the suffix to find the Core name, so "UserSqlServer" becomes "User" and
                // "ScheduleItemSqlServer" becomes "ScheduleItem".
                var name = entityType.Name.Substring(0, entityType.Name.Length - "SqlServer".Length);
                if (mappedBelow.Contains(name))
                    continue;
                // The lookup and the skip rules are the same as on the SQLite side. An entity with
                // no Core twin of the stripped name is left unmapped.
                var coreType = typeof(Core.Model.Customer).Assembly.GetType("NCheck.Core.Model." + name);
                if (coreType == null || !coreType.IsClass || coreType.IsAbstract)
                    continue;
                // Convention maps both ways, exactly as for SQLite.
                m.CreateMap(entityType, coreType);
                m.CreateMap(coreType, entityType);
            }

            // The settings maps match the SQLite ones, including MinValue for a null
            // LastUpdatedTime.
            m.CreateMap<SqlServerEntity.SettingsSqlServer, Core.Model.DbSetting>()
                .ForMember(d => d.SettingId, o => o.MapFrom(s => s.SettingsId))
                .ForMember(d => d.LastUpdatedDate, o => o.MapFrom(s => s.LastUpdatedTime ?? DateTime.MinValue));
            m.CreateMap<Core.Model.DbSetting, SqlServerEntity.SettingsSqlServer>()
                .ForMember(d => d.SettingsId, o => o.MapFrom(s => s.SettingId))
                .ForMember(d => d.LastUpdatedTime, o => o.MapFrom(s => s.LastUpdatedDate));
            // Convention maps, registered by hand because the Core name differs from the stripped
            // entity name.
            m.CreateMap<SqlServerEntity.GeoLocationHistorySqlServer, Core.Model.GeoLocationHistoryImpl>();
            m.CreateMap<Core.Model.GeoLocationHistoryImpl, SqlServerEntity.GeoLocationHistorySqlServer>();
            // Unlike the SQLite entity, this one keeps the export schedule as a number in
            // ScheduleSqlServer, which is cast to ReportExportSchedule on reading. A null export
            // type reads as the enum member with value 0.
            m.CreateMap<SqlServerEntity.ReportSheduleSqlServer, Core.Model.ReportSheduleView>()
                .ForMember(d => d.Schedule, o => o.MapFrom(s => (Core.Model.ReportExportSchedule)s.ScheduleSqlServer))
                .ForMember(d => d.ExportType, o => o.MapFrom(s => (Core.Model.ReportExportType)(s.ReportExportType ?? 0)));
            // Both enums are written back as their int values.
            m.CreateMap<Core.Model.ReportSheduleView, SqlServerEntity.ReportSheduleSqlServer>()
                .ForMember(d => d.ScheduleSqlServer, o => o.MapFrom(s => (int)s.Schedule))
                .ForMember(d => d.ReportExportType, o => o.MapFrom(s => (int)s.ExportType));
            // Read direction only, as on the SQLite side.
            m.CreateMap<SqlServerEntity.EventLogDataSqlServer, Core.Model.EventLogDataModel>();
            // Error modalities have maps in both directions. The plural entity name cannot be
            // paired by the stripped-name convention.
            m.CreateMap<SqlServerEntity.ErrorModalitiesSqlServer, Core.Model.ErrorModality>();
            m.CreateMap<Core.Model.ErrorModality, SqlServerEntity.ErrorModalitiesSqlServer>();

            // The id and id type renames are the same as for the SQLite IdentificationRecord.
            m.CreateMap<Core.Model.IdentificationRecord, SqlServerEntity.IdentificationRecordSqlServer>()
                .ForMember(dest => dest.IdentificationRecordId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.IdentificationType, opt => opt.MapFrom(src => (long)src.IdType));
            // The stored number is cast to IdentificationType with no range check.
            m.CreateMap<SqlServerEntity.IdentificationRecordSqlServer, Core.Model.IdentificationRecord>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.IdentificationRecordId))
                .ForMember(dest => dest.IdType, opt => opt.MapFrom(src => (Core.Model.IdentificationType)src.IdentificationType));

            // The SQL Server event maps use their own Editable resolver classes, separate from the
            // SQLite ones.
            m.CreateMap<Core.Model.Event, SqlServerEntity.EventSqlServer>()
                .ForMember(dest => dest.Start, opt => opt.MapFrom(src => src.StartTime))
                .ForMember(dest => dest.End, opt => opt.MapFrom(src => src.EndTime))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<Repositories.Ef.SqlServer.Events.EventSqlServerValueResolver>());
            // The null substitutions are the same as on the SQLite side: MinValue for End and
            // ModifiedDate, and 0 for Occurrence.
            m.CreateMap<SqlServerEntity.EventSqlServer, Core.Model.Event>()
                .ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => src.Start))
                .ForMember(dest => dest.EndTime, opt => opt.MapFrom(src => src.End ?? DateTime.MinValue))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (int)(src.Occurrence ?? 0)))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<Repositories.Ef.SqlServer.Events.EventSqlServerValueResolver2>());

            // Same member renames as the SQLite Task map. Only the Editable resolver class
            // differs.
            m.CreateMap<Core.Model.Task, SqlServerEntity.TaskSqlServer>()
                .ForMember(dest => dest.StartSeconds, opt => opt.MapFrom(src => src.StartTimeSeconds))
                .ForMember(dest => dest.SpanSeconds, opt => opt.MapFrom(src => src.SpanTimeSeconds))
                .ForMember(dest => dest.EventExecutionPolicy, opt => opt.MapFrom(src => (long)src.EventPolicy))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (long)src.Occurrence))
                .ForMember(dest => dest.AttendantEnabled, opt => opt.MapFrom(src => src.IsAttanedantEnabled))
                .ForMember(dest => dest.WorkTimeSeconds, opt => opt.MapFrom(src => src.WorkTmeInSeconds))
                .ForMember(dest => dest.OTStartSeconds, opt => opt.MapFrom(src => src.OTStartInSeconds))
                .ForMember(dest => dest.OTEndSeconds, opt => opt.MapFrom(src => src.OTEndInSeconds))
                .ForMember(dest => dest.RestrictIn, opt => opt.MapFrom(src => src.RestrictedIn))
                .ForMember(dest => dest.RestrictedInStartSeconds, opt => opt.MapFrom(src => src.RestrictedInStartInSeconds))
                .ForMember(dest => dest.RestrictedInEndSeconds, opt => opt.MapFrom(src => src.RestrictedInEndInSeconds))
                .ForMember(dest => dest.RestrictOut, opt => opt.MapFrom(src => src.RestrictedOut))
                .ForMember(dest => dest.RestrictedOutStartSeconds, opt => opt.MapFrom(src => src.RestrictedOutStartInSeconds))
                .ForMember(dest => dest.RestrictedOutEndSeconds, opt => opt.MapFrom(src => src.RestrictedOutEndInSeconds))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<TaskEditableLongResolverSqlServer>());
            // On reading, null SpanSeconds becomes 0 and the other nullable seconds and LongField
            // values become -1, as on the SQLite side.
            m.CreateMap<SqlServerEntity.TaskSqlServer, Core.Model.Task>()
                .ForMember(dest => dest.StartTimeSeconds, opt => opt.MapFrom(src => src.StartSeconds))
                .ForMember(dest => dest.SpanTimeSeconds, opt => opt.MapFrom(src => src.SpanSeconds ?? 0))
                .ForMember(dest => dest.EventPolicy, opt => opt.MapFrom(src => (Core.Model.EventExecutionPolicy)src.EventExecutionPolicy))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (Core.Model.OccurenceType)src.Occurrence))
                .ForMember(dest => dest.IsAttanedantEnabled, opt => opt.MapFrom(src => src.AttendantEnabled))
                .ForMember(dest => dest.WorkTmeInSeconds, opt => opt.MapFrom(src => src.WorkTimeSeconds ?? -1))
                .ForMember(dest => dest.OTStartInSeconds, opt => opt.MapFrom(src => src.OTStartSeconds ?? -1))
                .ForMember(dest => dest.OTEndInSeconds, opt => opt.MapFrom(src => src.OTEndSeconds ?? -1))
                .ForMember(dest => dest.RestrictedIn, opt => opt.MapFrom(src => src.RestrictIn))
                .ForMember(dest => dest.RestrictedInStartInSeconds, opt => opt.MapFrom(src => src.RestrictedInStartSeconds ?? -1))
                .ForMember(dest => dest.RestrictedInEndInSeconds, opt => opt.MapFrom(src => src.RestrictedInEndSeconds ?? -1))
                .ForMember(dest => dest.RestrictedOut, opt => opt.MapFrom(src => src.RestrictOut))
                .ForMember(dest => dest.RestrictedOutStartInSeconds, opt => opt.MapFrom(src => src.RestrictedOutStartSeconds ?? -1))
                .ForMember(dest => dest.RestrictedOutEndInSeconds, opt => opt.MapFrom(src => src.RestrictedOutEndSeconds ?? -1))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1))
                .ForMember(dest => dest.Editable, opt => opt.MapFrom<TaskEditableLongResolverSqlServerReverse>());

            // The mail address is renamed and Status is written as a long.
            m.CreateMap<Core.Model.User, SqlServerEntity.UserSqlServer>()
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.EmailAddress))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (long)src.Status));
            // A null Status reads as the member with value 0, a null DisablePassword reads as
            // false, and unset LongField values read as -1.
            m.CreateMap<SqlServerEntity.UserSqlServer, Core.Model.User>()
                .ForMember(dest => dest.EmailAddress, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (Core.Model.UserStatus)(src.Status ?? 0)))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.DisablePassword, opt => opt.MapFrom(src => src.DisablePassword ?? false))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1));

            // The role is written as a long.
            m.CreateMap<Core.Model.UserGroup, SqlServerEntity.UserGroupSqlServer>()
                .ForMember(dest => dest.UserGroupRole, opt => opt.MapFrom(src => (long)src.Role));
            // The role is cast back with no range check. Null LongField values read as -1.
            m.CreateMap<SqlServerEntity.UserGroupSqlServer, Core.Model.UserGroup>()
                .ForMember(dest => dest.Role, opt => opt.MapFrom(src => (Core.Model.UserGroupRole)src.UserGroupRole))
                .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1));

            // Only the repetition member is renamed.
            m.CreateMap<Core.Model.Schedule, SqlServerEntity.ScheduleSqlServer>()
                .ForMember(dest => dest.Repetition, opt => opt.MapFrom(src => src.Repeatition));
            // Reverse of the repetition rename.
            m.CreateMap<SqlServerEntity.ScheduleSqlServer, Core.Model.Schedule>()
                .ForMember(dest => dest.Repeatition, opt => opt.MapFrom(src => src.Repetition));
            // The foreign-key values are taken from the Core item's related objects. A missing
            // User, UserGroup or Shift gives a null key, as the expressions show.
            m.CreateMap<Core.Model.ScheduleItem, SqlServerEntity.ScheduleItemSqlServer>()
                .ForMember(dest => dest.ScheduleId, opt => opt.MapFrom(src => src.Schedule.ScheduleId))
                .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => src.User == null ? (long?)null : src.User.UserId))
                .ForMember(dest => dest.UserGroupId, opt => opt.MapFrom(src => src.UserGroup == null ? (long?)null : src.UserGroup.UserGroupId))
                .ForMember(dest => dest.Shift, opt => opt.MapFrom(src => src.Shift == null ? (long?)null : src.Shift.TaskId));
            // The SQL Server navigations carry the "SqlServer" suffix, so all four must be named
            // here. Without that they would not fill the Core Shift, Schedule, User and UserGroup
            // members.
            m.CreateMap<SqlServerEntity.ScheduleItemSqlServer, Core.Model.ScheduleItem>()
                .ForMember(dest => dest.Shift, opt => opt.MapFrom(src => src.TaskSqlServer))
                .ForMember(dest => dest.Schedule, opt => opt.MapFrom(src => src.ScheduleSqlServer))
                .ForMember(dest => dest.User, opt => opt.MapFrom(src => src.UserSqlServer))
                .ForMember(dest => dest.UserGroup, opt => opt.MapFrom(src => src.UserGroupSqlServer));

            // The chain links, seconds and LogType are renamed and converted as on the SQLite
            // side.
            m.CreateMap<Core.Model.EventLog, SqlServerEntity.EventLogSqlServer>()
                .ForMember(dest => dest.previousIndex, opt => opt.MapFrom(src => src.PreviousEventLogId))
                .ForMember(dest => dest.nextIndex, opt => opt.MapFrom(src => src.NextEventLogId))
                .ForMember(dest => dest.WorkTimeSeconds, opt => opt.MapFrom(src => src.WorkTimeInSeconds))
                .ForMember(dest => dest.TaskSpanSeconds, opt => opt.MapFrom(src => src.TaskEndInSeconds))
                .ForMember(dest => dest.OTSartSeconds, opt => opt.MapFrom(src => src.OTStartInSeconds))
                .ForMember(dest => dest.OTEndSeconds, opt => opt.MapFrom(src => src.OTEndInSeconds))
                .ForMember(dest => dest.LogType, opt => opt.MapFrom(src => (long)src.LogType));
            // Null seconds read as -1 and a null ModifiedDate reads as MinValue, as for SQLite.
            m.CreateMap<SqlServerEntity.EventLogSqlServer, Core.Model.EventLog>()
                .ForMember(dest => dest.PreviousEventLogId, opt => opt.MapFrom(src => src.previousIndex))
                .ForMember(dest => dest.NextEventLogId, opt => opt.MapFrom(src => src.nextIndex))
                .ForMember(dest => dest.WorkTimeInSeconds, opt => opt.MapFrom(src => src.WorkTimeSeconds ?? -1))
                .ForMember(dest => dest.TaskEndInSeconds, opt => opt.MapFrom(src => src.TaskSpanSeconds ?? -1))
                .ForMember(dest => dest.OTStartInSeconds, opt => opt.MapFrom(src => src.OTSartSeconds ?? -1))
                .ForMember(dest => dest.OTEndInSeconds, opt => opt.MapFrom(src => src.OTEndSeconds ?? -1))
                .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dest => dest.LogType, opt => opt.MapFrom(src => (Core.Model.EventLogType)src.LogType));
        }

        /// <summary>
        /// Called once per Core enum through reflection. The struct constraint is enough for
        /// Enum.ToObject and Convert.ToInt64 here.
        /// </summary>
        private static void MapEnumAsNumber<TEnum>(IMapperConfigurationExpression m) where TEnum : struct
        {
            // Enum.ToObject accepts any long, including one with no defined member. For example, 3
            // maps to the member whose value is 3, or to an unnamed value 3.
            m.CreateMap<long, TEnum>().ConvertUsing((v, d) => (TEnum)Enum.ToObject(typeof(TEnum), v));
            // A null number maps to the enum value 0.
            m.CreateMap<long?, TEnum>().ConvertUsing((v, d) => (TEnum)Enum.ToObject(typeof(TEnum), v ?? 0));
            // Convert.ToInt64 widens through the enum's underlying type, so a member with value 3
            // is stored as 3L.
            m.CreateMap<TEnum, long>().ConvertUsing((v, d) => Convert.ToInt64(v));
            // The nullable target always receives a value, never null.
            m.CreateMap<TEnum, long?>().ConvertUsing((v, d) => Convert.ToInt64(v));
        }

        /// <summary>
        /// Returns true only for a destination property on a SQLite or SQL Server entity type whose
        /// getter is virtual, which in these entities marks a navigation.
        /// </summary>
        private static bool IsNavigation(AutoMapper.PropertyMap map)
        {
            var entityNamespace = typeof(Entity.NCheckDbContext).Namespace;
            var destinationNamespace = map.TypeMap.DestinationType.Namespace;
            // For maps into Core types the member is set to null, so those maps always return
            // false and keep all their properties.
            var member = destinationNamespace == entityNamespace || destinationNamespace == typeof(SqlServerEntity.NCheckDbContextSqlServer).Namespace ? map.DestinationMember : null;
            var property = member as PropertyInfo;
            // A property with no public getter, or one with a non-virtual getter, is mapped
            // normally.
            return property != null && property.GetGetMethod() != null && property.GetGetMethod().IsVirtual;
        }
    }
}
