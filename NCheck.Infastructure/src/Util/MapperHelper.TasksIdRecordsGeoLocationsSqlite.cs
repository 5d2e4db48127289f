/*
 * Registers AutoMapper maps between the core model types and the SQLite entity types for tasks,
 * identification records and geo locations. All registration happens in one static constructor, so
 * it runs once, before the first use of any MapperHelper member. The maps go into the global
 * static Mapper configuration, where Mapper.Map calls elsewhere pick them up.
 */
using System.Threading.Tasks;
using AutoMapper;
namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// C# allows only one static constructor per type, even across partial files, so any other
        /// MapperHelper part must not declare its own. The task map leaves TaskId unset and copies
        /// the core Id into LongField1.
        /// </summary>
        static MapperHelper()
        {
            //SQLite
            //任务
            Mapper.CreateMap<Core.Model.Task, Repositories.Ef.SQLite.Task>().ForMember(dest => dest.TaskId,
                      opt => opt.Ignore()).ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.Id));
            // Each nullable LongField2 to LongField5 falls back to -1 when the column is null. For
            // example, a row whose LongField4 is null yields a core Task with LongField4 equal to
            // -1.
            Mapper.CreateMap<Repositories.Ef.SQLite.Task, Core.Model.Task>()
                                          .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                                          .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                                          .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                                          .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5 ?? -1));


            //身份识别记录
            Mapper.CreateMap<Core.Model.IdentificationRecord, Repositories.Ef.SQLite.IdentificationRecord>().ForMember(dest => dest.IdentificationRecordId,
          opt => opt.Ignore()).ForMember(dest => dest.IdentificationRecordId, opt => opt.MapFrom(src => src.Id))
                              .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => src.UserId))
                              .ForMember(dest => dest.IdentificationType, opt => opt.MapFrom(src => (long)src.IdType))
                              .ForMember(dest => dest.IdentificationValue, opt => opt.MapFrom(src => src.IdentificationValue))
                              .ForMember(dest => dest.Image, opt => opt.MapFrom(src => src.Image));
            // IdType is rebuilt by casting the stored long back to the enum, which reverses the
            // (long) cast in the forward map. The GeoLocation map below narrows Lat, Lon and Alt
            // with (float) casts, so stored coordinates keep only single-precision accuracy.
            Mapper.CreateMap<Repositories.Ef.SQLite.IdentificationRecord, Core.Model.IdentificationRecord>().ForMember(dest => dest.IdType,
     opt => opt.Ignore()).ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.IdentificationRecordId))
                         .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => src.UserId))
                         .ForMember(dest => dest.IdType, opt => opt.MapFrom(src => (Core.Model.IdentificationType)src.IdentificationType))
                         .ForMember(dest => dest.IdentificationValue, opt => opt.MapFrom(src => src.IdentificationValue))
                         .ForMember(dest => dest.Image, opt => opt.MapFrom(src => src.Image));
            //GeoLocation
            Mapper.CreateMap<Core.Model.GeoLocation, Repositories.Ef.SQLite.GeoLocation>().ForMember(dest => dest.GeoLocationId,
    opt => opt.Ignore()).ForMember(dest => dest.GeoLocationId, opt => opt.MapFrom(src => src.LocationId))
                         .ForMember(dest => dest.Address, opt => opt.MapFrom(src => src.Address))
                         .ForMember(dest => dest.Lat, opt => opt.MapFrom(src => (float)src.Lat))
                         .ForMember(dest => dest.Lon, opt => opt.MapFrom(src => (float)src.Lon))
                         .ForMember(dest => dest.Alt, opt => opt.MapFrom(src => (float)src.Alt))
                         .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
                         .ForMember(dest => dest.RestrictedRadius, opt => opt.MapFrom(src => src.RestrictedRadius));
        }
    }
}
