/*
 * Builds AutoMapper's static configuration in the static constructor of MapperHelper, which runs
 * once, before the class is first used. Both directions between the core EventLog and the SQLite
 * EventLog entity are registered there.
 */
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Class to initialize automapper between core model and sqlite only once
    /// </summary>
    public static partial class MapperHelper
    {
        /// <summary>
        /// Do the work only when using
        /// </summary>
        static MapperHelper()
        {
            // A class can have only one static constructor across all its partial files, so any
            // other MapperHelper mappings must be added inside this Initialize call.
            Mapper.Initialize(cfg =>
            {
                // Core-to-entity map for the status, timing, overtime and location members, each
                // named explicitly; other destination members fall back to AutoMapper's same-name
                // convention.
                cfg.CreateMap<EventLog, Repositories.Ef.SQLite.EventLog>()
                    .ForMember(s => s.IsDeleted, opt => opt.MapFrom(d => d.IsDeleted))
                    .ForMember(s => s.ModifiedDate, opt => opt.MapFrom(d => d.ModifiedDate))
                    .ForMember(s => s.ChangedFrom, opt => opt.MapFrom(d => d.ChangedFrom))
                    .ForMember(s => s.Status, opt => opt.MapFrom(d => d.Status))
                    .ForMember(s => s.PreviousEventLogId, opt => opt.MapFrom(d => d.PreviousEventLogId))
                    .ForMember(s => s.NextEventLogId, opt => opt.MapFrom(d => d.NextEventLogId))
                    .ForMember(s => s.WorkTimeInSeconds, opt => opt.MapFrom(d => d.WorkTimeInSeconds))
                    .ForMember(s => s.TaskStart, opt => opt.MapFrom(d => d.TaskStart))
                    .ForMember(s => s.TaskEndInSeconds, opt => opt.MapFrom(d => d.TaskEndInSeconds))
                    .ForMember(s => s.OTStartInSeconds, opt => opt.MapFrom(d => d.OTStartInSeconds))
                    .ForMember(s => s.OTEndInSeconds, opt => opt.MapFrom(d => d.OTEndInSeconds))
                    .ForMember(s => s.Lat, opt => opt.MapFrom(d => d.Lat))
                    .ForMember(s => s.Lon, opt => opt.MapFrom(d => d.Lon))
                    .ForMember(s => s.Alt, opt => opt.MapFrom(d => d.Alt))
                    .ForMember(s => s.Address, opt => opt.MapFrom(d => d.Address));

                // Entity-to-core map in which every member without its own configuration is
                // ignored rather than matched by name.
                cfg.CreateMap<Repositories.Ef.SQLite.EventLog, EventLog>()
                    .ForAllOtherMembers(opt => opt.Ignore());

                // Entity-to-core map for the identifier and description members only, so status,
                // timing and location values are not named for copying back into the core model.
                cfg.CreateMap<Repositories.Ef.SQLite.EventLog, EventLog>()
                    .ForMember(s => s.EventLogId, opt => opt.MapFrom(d => d.EventLogId))
                    .ForMember(s => s.EventId, opt => opt.MapFrom(d => d.EventId))
                    .ForMember(s => s.DeviceId, opt => opt.MapFrom(d => d.DeviceId))
                    .ForMember(s => s.UserId, opt => opt.MapFrom(d => d.UserId))
                    .ForMember(s => s.AttendantId, opt => opt.MapFrom(d => d.AttendantId))
                    .ForMember(s => s.CustomerId, opt => opt.MapFrom(d => d.CustomerId))
                    .ForMember(s => s.SystemId, opt => opt.MapFrom(d => d.SystemId))
                    .ForMember(s => s.Description, opt => opt.MapFrom(d => d.Description));
            });
        }
    }
}
