/*
 * Converts domain Device and PeripheralPair objects into their SQL Server entity types through
 * extension methods built on AutoMapper's static Mapper. Each method registers its map
 * configuration on that shared static Mapper and then maps straight away, so the configuration is
 * registered again on every call rather than once at startup.
 */
using System;
using AutoMapper;
using TalreRel.Core.Model;
using TalreRel.Infastructure.Repositories.Ef.SqlServer;

namespace TalreRel.Infastructure.Util
{
    public static class MapperHelper
    {
        public static DeviceSqlServer ToSqlServer(this Device value)
        {
            // The Device navigation property is left unset, and the Status and DeviceType enums
            // are cast to long to fit the entity's numeric columns.
            Mapper.CreateMap<Device, DeviceSqlServer>()
                .ForMember(opt => opt.Device, o => o.Ignore())
                .ForMember(opt => opt.DeviceId, o => o.MapFrom(src => src.DeviceId))
                .ForMember(opt => opt.CustomerId, o => o.MapFrom(src => src.CustomerId))
                .ForMember(opt => opt.SystemId, o => o.MapFrom(src => src.SystemId))
                .ForMember(opt => opt.DeviceCode, o => o.MapFrom(src => src.DeviceCode))
                .ForMember(opt => opt.Status, o => o.MapFrom(src => (long)src.Status))
                .ForMember(opt => opt.Description, o => o.MapFrom(src => src.Description))
                .ForMember(opt => opt.CreatedDate, o => o.MapFrom(src => src.CreatedDate))
                .ForMember(opt => opt.DeviceType, o => o.MapFrom(src => (long)src.DeviceType))
                .ForMember(opt => opt.ModifiedDate, o => o.MapFrom(src => src.ModifiedDate))
                .ForMember(opt => opt.StringField1, o => o.MapFrom(src => src.StringField1));
          
            var p = Mapper.Map<Device, DeviceSqlServer>(value);

            return p;
        }


        public static PeripheralMappingSqlServer ToSqlServer(this PeripheralPair value)
        {
            // FromDeviceId and ToDeviceId are renamed to FromId and ToId, and the PairDirection
            // enum is stored as long.
            Mapper.CreateMap<PeripheralPair, PeripheralMappingSqlServer>()
                .ForMember(opt => opt.DeviceId, o => o.MapFrom(src => src.DeviceId))
                .ForMember(opt => opt.FromId, o => o.MapFrom(src => src.FromDeviceId))
                .ForMember(opt => opt.ToId, o => o.MapFrom(src => src.ToDeviceId))
                .ForMember(opt => opt.Direction, o => o.MapFrom(src => (long)src.Direction));



            // Registers the entity-to-domain direction on the shared Mapper. A null ModifiedDate
            // becomes DateTime.MinValue, a null DeviceId becomes -1, and the stored long is cast
            // back to PairDirection.
            Mapper.CreateMap<PeripheralMappingSqlServer, PeripheralPair>()
             .ForMember(opt => opt.Device, o => o.Ignore())
             .ForMember(opt => opt.CreatedDate, o => o.MapFrom(src => src.CreatedDate))
             .ForMember(opt => opt.ModifiedDate, o => o.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
             .ForMember(opt => opt.Id, o => o.MapFrom(src => src.MappingId))
             .ForMember(opt => opt.DeviceId, o => o.MapFrom(src => src.DeviceId ?? -1))
             .ForMember(opt => opt.FromDeviceId, o => o.MapFrom(src => src.FromId ))
             .ForMember(opt => opt.ToDeviceId, o => o.MapFrom(src => src.ToId))
             .ForMember(opt => opt.Direction, o => o.MapFrom(src => (PairDirection)src.Direction));

            // Only the domain-to-entity map registered above is applied here, giving a new
            // PeripheralMappingSqlServer.
            var p = Mapper.Map<PeripheralPair, PeripheralMappingSqlServer>(value);

            return p;
        }
    }
}
