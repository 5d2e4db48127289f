/*
 * Registers AutoMapper maps between SQL Server entity classes and the core model types, so
 * repositories can convert rows to domain objects and back. Everything goes into AutoMapper's
 * single static configuration through one lambda. Media formats map both ways, peripherals only
 * from entity to model, and peripheral pairs are read from one mapping type and written to
 * another.
 */
using System;
using AutoMapper;
using Module.Utility;
using Neurotec.Biometrics;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using Neurotec.Media;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        /// <summary>
        /// The maps live only in AutoMapper's static configuration, so static Mapper.Map calls for
        /// these types need this method to have run first.
        /// </summary>
        public static void InstallMappers()
        {
            Mapper.Initialize(cfg =>
            {
            // The key is renamed here (MediaFormatId becomes Id), and the reverse map below
            // renames it back so a round trip keeps the identity.
            cfg.CreateMap<MediaFormatSqlServer, MediaFormat>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.MediaFormatId))
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.Code))
                ;

            cfg.CreateMap<MediaFormat, MediaFormatSqlServer>()
                .ForMember(dst => dst.MediaFormatId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.Code))
                ;
            // Both Id and PeripheralId take the entity's PeripheralId. Integer columns are cast
            // straight to enums, and a cast does not check range, so an unknown stored value
            // becomes an undefined enum value. Null dates become DateTime.MinValue, and a null
            // CurrentMediaFormatId becomes -1, so the model never sees null there.
            cfg.CreateMap<PeripheralSqlServer, Peripheral>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.PeripheralId))
                .ForMember(dst => dst.PeripheralId, opt => opt.MapFrom(src => src.PeripheralId))
                .ForMember(dst => dst.PeripheralName, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.PeripheralCode, opt => opt.MapFrom(src => src.Code))
                .ForMember(dst => dst.PeripheralType, opt => opt.MapFrom(src => src.PeripheralType))
                .ForMember(dst => dst.IdentificationType, opt => opt.MapFrom(src => (IdentificationType)src.Capability))
                .ForMember(dst => dst.Disabled, opt => opt.MapFrom(src => src.Disabled))
                .ForMember(dst => dst.ConnectedDate, opt => opt.MapFrom(src => src.ConnectedDate))
                .ForMember(dst => dst.RegisteredDate, opt => opt.MapFrom(src => src.RegisteredDate ?? DateTime.MinValue))
                .ForMember(dst => dst.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                .ForMember(dst => dst.IsMirrored, opt => opt.MapFrom(src => src.IsMirrored))
                .ForMember(dst => dst.CommunicationType, opt => opt.MapFrom(src => (CommunicationType)src.CommInterface))
                .ForMember(dst => dst.BaudRate, opt => opt.MapFrom(src => (long)src.BaudRate))
                .ForMember(dst => dst.Parity, opt => opt.MapFrom(src => (System.IO.Ports.Parity)src.Parity))
                .ForMember(dst => dst.DataBits, opt => opt.MapFrom(src => (long)src.DataBits))
                .ForMember(dst => dst.StopBits, opt => opt.MapFrom(src => (System.IO.Ports.StopBits)src.StopBits))
                .ForMember(dst => dst.CurrentMediaFormatId, opt => opt.MapFrom(src => src.CurrentMediaFormatId ?? -1))
                .ForMember(dst => dst.SystemId, opt => opt.MapFrom(src => src.SystemId))
                .ForMember(dst => dst.HardwareId, opt => opt.MapFrom(src => src.HardwareId))
                .ForMember(dst => dst.PeripheralType, opt => opt.MapFrom(src => src.PeripheralType))
                .ForMember(dst => dst.Status, opt => opt.MapFrom(src => (PeripheralStatus)src.Status))
                ;

            // No member rules are given, so only members with the same name on both types are
            // copied.
            cfg.CreateMap<PeripheralMapping, PeripheralPair>();

            // PeripheralPairId is written to the PeripheralPair_ID column. The Peripheral member
            // is ignored, so mapping never fills it and it keeps whatever value the destination
            // already has.
            cfg.CreateMap<PeripheralPair, PeripheralMappingSqlServer>()
                .ForMember(dst => dst.PeripheralPair_ID, opt => opt.MapFrom(src => src.PeripheralPairId))
                .ForMember(dst => dst.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                .ForMember(dst => dst.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
                .ForMember("Peripheral", opt => opt.Ignore());
            });

        }
    }
}
