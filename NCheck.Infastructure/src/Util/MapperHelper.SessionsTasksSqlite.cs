/*
 * Registers AutoMapper maps between the core Session and Task models and their SQLite entity
 * counterparts in the global static Mapper, so later Mapper.Map calls can convert in either
 * direction. Registration happens once, when the static constructor first runs.
 */
namespace NCheck.Infastructure.Util
{
    using AutoMapper;
    using Model;
    using Repositories.Ef.SQLite;

    using TaskStatus = Repositories.Ef.SQLite.TaskStatus;

    public static partial class MapperHelper
    {


        /// <summary>
        /// A partial class may have only one static constructor across all its parts, so map
        /// registrations for other types must go inside this constructor.
        /// </summary>
        static MapperHelper()
        {
            // The Device navigation property is ignored, so only the DeviceId key is set on the
            // entity, along with the listed scalar fields.
            Mapper.CreateMap<Core.Model.Session, Repositories.Ef.SQLite.Session>()
                .ForMember(dest => dest.Device, src => src.Ignore())
                .ForMember(dest => dest.DeviceId, src => src.MapFrom(o => o.DeviceId))
                .ForMember(dest => dest.StartTime, src => src.MapFrom(o => o.StartTime))
                .ForMember(dest => dest.CustomerId, src => src.MapFrom(o => o.CustomerId))
                .ForMember(dest => dest.TimeStamp, src => src.MapFrom(o => o.TimeStamp))
                .ForMember(dest => dest.IsActive, src => src.MapFrom(o =>o.IsActive));

            // Every member of the entity-to-model map is ignored first, and the same pair is then
            // configured again below; members not named there stay ignored, so CustomerId is not
            // copied back.
            Mapper.CreateMap<Repositories.Ef.SQLite.Session, Core.Model.Session>()
                .ForAllMembers(opt => opt.Ignore());
            // The entity's SessionId is mapped to the model's Id.
            Mapper.CreateMap<Repositories.Ef.SQLite.Session, Core.Model.Session>()
                .ForMember(dest => dest.Id, src => src.MapFrom(o => o.SessionId))
                .ForMember(dest => dest.DeviceId, src => src.MapFrom(o => o.DeviceId))
                .ForMember(dest => dest.StartTime, src => src.MapFrom(o => o.StartTime))
                .ForMember(dest => dest.TimeStamp, src => src.MapFrom(o => o.TimeStamp))
                .ForMember(dest => dest.IsActive, src => src.MapFrom(o =>o.IsActive));


            // Same ignore-all-then-list order as the Session read map: only the members named in
            // the next block are written to the entity.
            Mapper.CreateMap<Core.Model.Task, Repositories.Ef.SQLite.Task>()
                .ForAllMembers(opt => opt.Ignore());
            // Occurrence and EventPolicy are cast to long, EventInterval comes from
            // TaskEditableLongResolver, and WorkingHours receives WorkTmeInSeconds unchanged, with
            // no unit conversion.
            Mapper.CreateMap<Core.Model.Task, Repositories.Ef.SQLite.Task>()
                .ForMember(dest => dest.TaskId, src => src.MapFrom(o => o.TaskId))
                .ForMember(dest => dest.Description, src => src.MapFrom(o => o.Description))
                .ForMember(dest => dest.CreatedDate, src => src.MapFrom(x => x.CreatedDate))
                .ForMember(dest => dest.StartTimeSeconds, src => src.MapFrom(o => o.StartTimeSeconds))
                .ForMember(dest => dest.SpanTimeSeconds, src => src.MapFrom(o => o.SpanTimeSeconds))
                .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(o => (long)o.Occurrence))
                .ForMember(dest => dest.EventPolicy, opt => opt.MapFrom(o => (long)o.EventPolicy))
                .ForMember(dest => dest.EventInterval, opt => opt.ResolveUsing<TaskEditableLongResolver>())
                .ForMember(dest => dest.ModifiedDate, src => src.MapFrom(x => x.ModifiedDate))
                .ForMember(dest => dest.DefaultUserGroupId, opt => opt.MapFrom(o => o.DefaultUserGroupId))
                .ForMember(dest => dest.IsAttenadantEnabled, src => src.MapFrom(o => o.IsAttanedantEnabled))
                .ForMember(dest => dest.SystemId, src => src.MapFrom(o => o.SystemId))
                .ForMember(dest => dest.WorkingHours, src => src.MapFrom(o => o.WorkTmeInSeconds))
                .ForMember(dest => dest.EnableOT, src => src.MapFrom(o => o.EnableOT))
                ;


        }
    }
}
