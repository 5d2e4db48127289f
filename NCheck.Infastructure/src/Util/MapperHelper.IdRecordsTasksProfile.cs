/*
 * Registers two-way AutoMapper maps on the given profile between the core IdentificationRecord and
 * Task types and their SQL Server entity types. CreateMaps is the entry point and adds both pairs
 * of maps. The identification maps copy fields one for one, casting the type enum to and from
 * long. The task maps store the restriction settings in generic LongField and StringField columns,
 * with -1 standing for a missing number.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        // ReSharper disable once FunctionComplexityOverflow
        public static void CreateMaps(Profile profile)
        {
            CreateTaskMap(profile);
            CreateIdRecordMaps(profile);
        }

        /// <summary>
        /// Builds both directions of the identification record map, keeping the two field lists in
        /// step so a record survives a round trip.
        /// </summary>
        private static void CreateIdRecordMaps(Profile profile)
        {
            var recordToSqlServer = profile.CreateMap<IdentificationRecord, IdentificationRecordSqlServer>();
            // Every destination member is ignored first, so a destination property not named in
            // the chain below gets no value from the source; a new column needs its own ForMember
            // here.
            recordToSqlServer.ForAllMembers(ex => ex.Ignore());
            // IdType is stored as its numeric enum value, so an enum member with value 3 is
            // written as 3L.
            recordToSqlServer
                .ForMember(destination => destination.IdentificationRecordId, ex => ex.MapFrom(a => a.Id))
                .ForMember(destination => destination.UserId, ex => ex.MapFrom(a => a.UserId))
                .ForMember(destination => destination.IdType, ex => ex.MapFrom(a => (long)a.IdType))
                .ForMember(destination => destination.IdentificationValue,
                    ex => ex.MapFrom(a => a.IdentificationValue))
                .ForMember(destination => destination.Image, ex => ex.MapFrom(a => a.Image));

            var sqlServerToRecord = profile.CreateMap<IdentificationRecordSqlServer, IdentificationRecord>();
            sqlServerToRecord.ForAllMembers(ex => ex.Ignore());
            // The long column is cast back to IdentificationRecordType without a range check, so a
            // stored number with no matching member still becomes an enum value.
            sqlServerToRecord
                .ForMember(destination => destination.Id, ex => ex.MapFrom(a => a.IdentificationRecordId))
                .ForMember(destination => destination.UserId, ex => ex.MapFrom(a => a.UserId))
                .ForMember(destination => destination.IdType, ex => ex.MapFrom(a => (IdentificationRecordType)a.IdType))
                .ForMember(destination => destination.IdentificationValue,
                    ex => ex.MapFrom(a => a.IdentificationValue))
                .ForMember(destination => destination.Image, ex => ex.MapFrom(a => a.Image));
        }

        private static void CreateTaskMap(Profile profile)
        {
            // Members not listed here are still mapped by AutoMapper's usual name matching. The
            // nullable seconds fields are written as -1 when they are null, so a null
            // RestrictedOutStartSeconds lands in LongField3 as -1. RestrictOut becomes 1 or 0 in
            // LongField2.
            profile.CreateMap<Task, TaskSqlServer>()
                .ForMember(i => i.LongField1, opt => opt.MapFrom(t => t.RestrictedInEndSeconds == null ? -1 : t.RestrictedInEndSeconds))
                .ForMember(i => i.LongField2, opt => opt.MapFrom(t => t.RestrictOut ? 1 : 0))
                .ForMember(i => i.LongField3, opt => opt.MapFrom(t => t.RestrictedOutStartSeconds == null ? -1 : t.RestrictedOutStartSeconds))
                .ForMember(i => i.LongField4, opt => opt.MapFrom(t => t.RestrictedOutEndSeconds == null ? -1 : t.RestrictedOutEndSeconds))
                .ForMember(i => i.LongField5, opt => opt.MapFrom(t => t.ReceivingTaskConfigIntervalSeconds == -1 ? -1 : t.ReceivingTaskConfigIntervalSeconds))
                .ForMember(i => i.StringField1, opt => opt.MapFrom(t => t.DateRestrictIn))
                .ForMember(i => i.StringField2, opt => opt.MapFrom(t => t.YearRestrictOut))
                .ForMember(i => i.StringField3, opt => opt.MapFrom(t => t.MonthRestrictOut))
                .ForMember(i => i.StringField4, opt => opt.MapFrom(t => t.RestrictedOutStart))
                .ForMember(i => i.StringField5, opt => opt.MapFrom(t => t.RestrictedOutEnd));

            // Null long columns are read back as -1, matching the write side. RestrictOut is true
            // only when LongField2 is exactly 1, so a null or 0 gives false. Task's own LongField1
            // to LongField4 properties also receive the raw column values, with null again mapped
            // to -1.
            profile.CreateMap<TaskSqlServer, Task>()
                .ForMember(t => t.RestrictedInEndSeconds, opt => opt.MapFrom(i => i.LongField1 ?? -1))
                .ForMember(t => t.RestrictOut, opt => opt.MapFrom(i => i.LongField2 == 1))
                .ForMember(t => t.RestrictedOutStartSeconds,
                    opt => opt.MapFrom(i => i.LongField3 ?? -1))
                .ForMember(t => t.RestrictedOutEndSeconds,
                    opt => opt.MapFrom(i => i.LongField4 ?? -1))
                .ForMember(t => t.DateRestrictIn, opt => opt.MapFrom(i => i.StringField1))
                .ForMember(t => t.YearRestrictOut, opt => opt.MapFrom(i => i.StringField2))
                .ForMember(t => t.MonthRestrictOut, opt => opt.MapFrom(i => i.StringField3))
                .ForMember(t => t.RestrictedOutStart, opt => opt.MapFrom(i => i.StringField4))
                .ForMember(t => t.RestrictedOutEnd, opt => opt.MapFrom(i => i.StringField5))
                .ForMember(t => t.LongField1, opt => opt.MapFrom(i => i.LongField1 ?? -1))
                .ForMember(t => t.LongField2, opt => opt.MapFrom(i => i.LongField2 ?? -1))
                .ForMember(t => t.LongField3, opt => opt.MapFrom(i => i.LongField3 ?? -1))
                .ForMember(t => t.LongField4, opt => opt.MapFrom(i => i.LongField4 ?? -1))
                .ForMember(t => t.ReceivingTaskConfigIntervalSeconds, opt => opt.MapFrom(i => i.LongField5 ?? -1));
        }
    }
}
