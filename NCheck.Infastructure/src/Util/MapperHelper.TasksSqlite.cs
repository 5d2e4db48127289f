/*
 * Sets up AutoMapper's static mapper to convert tasks between the domain Task model and the SQLite
 * entity Task. Initialize passes a single configuration lambda to Mapper.Initialize. That lambda
 * declares an explicit domain-to-row map, takes its reverse with EmployeeAttendanceLogs ignored,
 * and then adds a separate explicit row-to-domain map. Initialize has to run before any code maps
 * tasks through the static Mapper, because those calls only find the maps declared here.
 */
using AutoMapper;
using Neurotec.Biometrics;
using NCheck.Core.MediaManager;
using NCheck.Core.Model;
using NCheck.Core.Repositories;
using NCheck.Infastructure.Data;
using NCheck.Infastructure.Data.Ef;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Infastructure.Repositories.MockRepositories;
using StructureMap;
using System.Security.Cryptography;
using Task = NCheck.Infastructure.Repositories.Ef.SQLite.Task;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// The class holds no state of its own, and the maps it builds live in AutoMapper's static
    /// configuration.
    /// </summary>
    public static class MapperHelper
    {
        /// <summary>
        /// Each call rebuilds the static configuration from this one lambda, so maps that exist
        /// only in some other Initialize call are not kept.
        /// </summary>
        public static void Initialize()
        {
            AutoMapper.Mapper.Initialize(cfg =>
            {
                // The ForMember calls pair each InSeconds member on the domain side with a Seconds
                // column on the row side, so an OTStartInSeconds of 3600 is stored as
                // OTStartSeconds 3600. Members left unlisted are matched by identical names. The
                // ignored EmployeeAttendanceLogs is left unmapped when a row is mapped back into a
                // domain Task.
                cfg.CreateMap<Core.Model.Task, NCheck.Infastructure.Repositories.Ef.SQLite.Task>()
                    .ForMember(opt => opt.OTStartSeconds, opt2 => opt2.MapFrom(x => x.OTStartInSeconds))
                    .ForMember(opt => opt.OTEndSeconds, opt2 => opt2.MapFrom(x => x.OTEndInSeconds))
                    .ForMember(opt => opt.RestrictedIn, opt2 => opt2.MapFrom(x => x.RestrictedIn))
                    .ForMember(opt => opt.RestrictedInStartSeconds, opt2 => opt2.MapFrom(x => x.RestrictedInStartInSeconds))
                    .ForMember(opt => opt.RestrictedInEndSeconds, opt2 => opt2.MapFrom(x => x.RestrictedInEndInSeconds))
                    .ForMember(opt => opt.RestrictedOut, opt2 => opt2.MapFrom(x => x.RestrictedOut))
                    .ForMember(opt => opt.RestrictedOutStartSeconds, opt2 => opt2.MapFrom(x => x.RestrictedOutStartInSeconds))
                    .ForMember(opt => opt.RestrictedOutEndSeconds, opt2 => opt2.MapFrom(x => x.RestrictedOutEndInSeconds))
                    .ForMember(opt => opt.StringField1, opt2 => opt2.MapFrom(x => x.StringField1))
                    .ForMember(opt => opt.StringField2, opt2 => opt2.MapFrom(x => x.StringField2))
                    .ForMember(opt => opt.StringField3, opt2 => opt2.MapFrom(x => x.StringField3))
                    .ForMember(opt => opt.StringField4, opt2 => opt2.MapFrom(x => x.StringField4))
                    .ForMember(opt => opt.StringField5, opt2 => opt2.MapFrom(x => x.StringField5))
                    .ForMember(opt => opt.LongField1, opt2 => opt2.MapFrom(x => x.LongField1))
                    .ForMember(opt => opt.LongField2, opt2 => opt2.MapFrom(x => x.LongField2))
                    .ForMember(opt => opt.LongField3, opt2 => opt2.MapFrom(x => x.LongField3))
                    .ForMember(opt => opt.LongField4, opt2 => opt2.MapFrom(x => x.LongField4))
                    .ForMember(opt => opt.LongField5, opt2 => opt2.MapFrom(x => x.LongField5))
                    .ReverseMap()
                    .ForMember(opt => opt.EmployeeAttendanceLogs, opt2 => opt2.Ignore());

                // Declared after the reverse of the first map, so this explicit row-to-domain map
                // is the one used for that direction: it maps StartSeconds and SpanSeconds onto
                // the InSeconds names and casts Occurrence to OccurenceType. A null SpanSeconds
                // becomes -1, so a missing span reads as -1, never as 0. The domain-to-row
                // direction stays with the first, explicit map.
                cfg.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.Task, NCheck.Core.Model.Task>()    
                    .ForMember(opt => opt.TaskId, opt2 => opt2.MapFrom(x => x.TaskId))
                    .ForMember(opt => opt.Description, opt2 => opt2.MapFrom(x => x.Description))
                    .ForMember(opt => opt.StartInSeconds, opt2 => opt2.MapFrom(x => x.StartSeconds))
                    .ForMember(opt => opt.SpanInSeconds, opt2 => opt2.MapFrom(x => x.SpanSeconds ?? -1))
                    .ForMember(opt => opt.Occurrence, opt2 => opt2.MapFrom(x => (OccurenceType)x.Occurrence));
            });
        }
    }
}
