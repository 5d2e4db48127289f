/*
 * Registers the AutoMapper maps that copy device records both ways between the core Device model
 * and the SQLite Entity Framework Device entity. The one method adds both maps to a configuration
 * expression supplied by the caller, so it has to run while that configuration is being set up,
 * before a mapper is created from it. Going out, only the extra fields, the connection flag and
 * the coordinates are set explicitly. Coming back in, the key, status, type and date members are
 * also set, with enum casts and a fallback for a missing modified date.
 */
using AutoMapper;
using AutoMapper.Configuration;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using System;

namespace NCheck.Infastructure.Util
{
   public static partial class MapperHelper
    {
       public static void MapCoreToEfDevice(IMapperConfigurationExpression cfg) 
       {
           // Core to entity: core members listed here are copied one to one, and any other entity
           // member is left to AutoMapper's same-name matching.
           cfg.CreateMap<Core.Model.Device, NCheck.Infastructure.Repositories.Ef.SQLite.Device>()
               .ForMember(opt => opt.StringField1, opt => opt.MapFrom(src => src.StringField1))
               .ForMember(opt => opt.StringField2, opt => opt.MapFrom(src => src.StringField2))
               .ForMember(opt => opt.StringField3, opt => opt.MapFrom(src => src.StringField3))
               .ForMember(opt => opt.StringField4, opt => opt.MapFrom(src => src.StringField4))
               .ForMember(opt => opt.StringField5, opt => opt.MapFrom(src => src.StringField5))
               .ForMember(opt => opt.LongField1, opt => opt.MapFrom(src => src.LongField1))
               .ForMember(opt => opt.LongField2, opt => opt.MapFrom(src => src.LongField2))
               .ForMember(opt => opt.LongField3, opt => opt.MapFrom(src => src.LongField3))
               .ForMember(opt => opt.LongField4, opt => opt.MapFrom(src => src.LongField4))
               .ForMember(opt => opt.LongField5, opt => opt.MapFrom(src => src.LongField5))
               .ForMember(opt => opt.IsConnected, opt => opt.MapFrom(src => src.IsConnected))
               .ForMember(opt => opt.Lat, opt => opt.MapFrom(src => src.Lat))
               .ForMember(opt => opt.Lon, opt => opt.MapFrom(src => src.Lon))
               .ForMember(opt => opt.Alt, opt => opt.MapFrom(src => src.Alt))
               ;
           // Entity to core: SecondaryKey is ignored by its string name, so it keeps whatever
           // value the new core object starts with. Status and DeviceType are cast to the core
           // enums, and a C# enum cast does not check that the value is a defined member. A null
           // ModifiedDate becomes DateTime.MinValue, so an entity read with no modified date gives
           // a core Device whose ModifiedDate equals DateTime.MinValue rather than null.
           cfg.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.Device, Core.Model.Device>()
                   .ForMember("SecondaryKey", opt => opt.Ignore())
                   .ForMember(opt => opt.DeviceId, opt => opt.MapFrom(src => src.DeviceId))
                   .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                   .ForMember(opt => opt.SystemId, opt => opt.MapFrom(src => src.SystemId))
                   .ForMember(opt => opt.DeviceCode, opt => opt.MapFrom(src => src.DeviceCode))
                   .ForMember(opt => opt.Status, opt => opt.MapFrom(src => (Core.Model.DeviceStatus)src.Status))
                   .ForMember(opt => opt.Description, opt => opt.MapFrom(src => src.Description))
                   .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                   .ForMember(opt => opt.DeviceType, opt => opt.MapFrom(src => (Core.Model.DeviceType)src.DeviceType))
                    .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate??DateTime.MinValue))
                    .ForMember(opt => opt.StringField1, opt => opt.MapFrom(src => src.StringField1))
                    .ForMember(opt => opt.StringField2, opt => opt.MapFrom(src => src.StringField2))
                    .ForMember(opt => opt.StringField3, opt => opt.MapFrom(src => src.StringField3))
                    .ForMember(opt => opt.StringField4, opt => opt.MapFrom(src => src.StringField4))
                    .ForMember(opt => opt.StringField5, opt => opt.MapFrom(src => src.StringField5))
                    .ForMember(opt => opt.LongField1, opt => opt.MapFrom(src => src.LongField1))
                    .ForMember(opt => opt.LongField2, opt => opt.MapFrom(src => src.LongField2))
                    .ForMember(opt => opt.LongField3, opt => opt.MapFrom(src => src.LongField3))
                    .ForMember(opt => opt.LongField4, opt => opt.MapFrom(src => src.LongField4))
                    .ForMember(opt => opt.LongField5, opt => opt.MapFrom(src => src.LongField5))
                    .ForMember(opt => opt.IsConnected, opt => opt.MapFrom(src => src.IsConnected))
                    .ForMember(opt => opt.Lat, opt => opt.MapFrom(src => src.Lat))
                    .ForMember(opt => opt.Lon, opt => opt.MapFrom(src => src.Lon))
                    .ForMember(opt => opt.Alt, opt => opt.MapFrom(src => src.Alt));
       }

       
    }
}
