/*
 * Registers AutoMapper maps between the core model types and their SQL Server row types: media
 * formats and peripherals in both directions. Enum-typed model members are stored on the row side
 * as long and cast back when read, so a value survives a round trip by its number, not its name.
 * Everything goes through the static Mapper, so Initilize must run before any static Mapper.Map
 * call that needs these pairs.
 */
using AutoMapper;
using NCheck.Core.Consts;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

#pragma warning disable 1591

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        /// <summary>
        /// Builds every map in one configuration call; the members listed explicitly are mapped by
        /// hand, and any destination member left unlisted falls back to AutoMapper's matching by
        /// name.
        /// </summary>
        public static void Initilize()
        {
            Mapper.Initialize(cfg =>
            {
                // Only reading from row to model is shaped here; MediaFormatIndex and Description
                // are copied as they are.
                cfg.CreateMap<MediaFormatSqlServer, MediaFormat>()
                    .ForMember(r => r.MediaFormatIndex, opt => opt.MapFrom(r => r.MediaFormatIndex))
                    .ForMember(r => r.Description, opt => opt.MapFrom(r => r.Description));

                // Converting a model to a row: PeripheralMediaFormats is ignored by its string
                // name, so mapping never fills the row's link collection, and whoever saves the
                // row must handle that collection separately. Each enum is widened with a (long)
                // cast, so an enum member whose underlying value is 3 is stored as 3.
                // CurrentMediaFormatId is copied straight across, so this direction never yields a
                // null id on its own.
                cfg.CreateMap<Peripheral, PeripheralSqlServer>()
                    .ForMember("PeripheralMediaFormats", opt => opt.Ignore())
                    .ForMember(r => r.PeripheralId, opt => opt.MapFrom(r => r.PeripheralId))
                    .ForMember(r => r.Name, opt => opt.MapFrom(r => r.Name))
                    .ForMember(r => r.Code, opt => opt.MapFrom(r => r.Code))
                    .ForMember(r => r.HardwareId, opt => opt.MapFrom(r => r.HardwareId))
                    .ForMember(r => r.Capability, opt => opt.MapFrom(r => (long) r.Capability))
                    .ForMember(r => r.Disabled, opt => opt.MapFrom(r => r.Disabled))
                    .ForMember(r => r.Status, opt => opt.MapFrom(r => (long) r.Status))
                    .ForMember(r => r.CurrentMediaFormatId, opt => opt.MapFrom(r => r.CurrentMediaFormatId))
                    .ForMember(r => r.SystemId, opt => opt.MapFrom(r => r.SystemId))
                    .ForMember(r => r.ConnectedDate, opt => opt.MapFrom(r => r.ConnectedDate))
                    .ForMember(r => r.RegisteredDate, opt => opt.MapFrom(r => r.RegisteredDate))
                    .ForMember(r => r.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
                    .ForMember(r => r.IsMirrored, opt => opt.MapFrom(r => r.IsMirrored))
                    .ForMember(r => r.CommInterface, opt => opt.MapFrom(r => (long) r.CommInterface))
                    .ForMember(r => r.BaudRate, opt => opt.MapFrom(r => (long) r.BaudRate))
                    .ForMember(r => r.Parity, opt => opt.MapFrom(r => (long) r.Parity))
                    .ForMember(r => r.DataBits, opt => opt.MapFrom(r => (long) r.DataBits))
                    .ForMember(r => r.StopBits, opt => opt.MapFrom(r => (long) r.StopBits));

                // Enum columns are cast back without range checks, so a stored number with no
                // matching member still becomes that enum value. CurrentMediaFormatId is read
                // through GetValueOrDefault, so the row side is nullable while the model side takes
                // the plain value, and a null becomes the default. MediaFormats is named by string
                // and ignored, so the model's list is not
                // filled by this map.
                cfg.CreateMap<PeripheralSqlServer, Peripheral>()
                    .ForMember("MediaFormats", opt => opt.Ignore())
                    .ForMember(r => r.PeripheralId, opt => opt.MapFrom(r => r.PeripheralId))
                    .ForMember(r => r.Name, opt => opt.MapFrom(r => r.Name))
                    .ForMember(r => r.Code, opt => opt.MapFrom(r => r.Code))
                    .ForMember(r => r.HardwareId, opt => opt.MapFrom(r => r.HardwareId))
                    .ForMember(r => r.Capability, opt => opt.MapFrom(r => (PeripheralType) r.Capability))
                    .ForMember(r => r.Disabled, opt => opt.MapFrom(r => r.Disabled))
                    .ForMember(r => r.Status, opt => opt.MapFrom(r => (PeripheralStatus) r.Status))
                    .ForMember(r => r.CurrentMediaFormatId, opt => opt.MapFrom(r => r.CurrentMediaFormatId.GetValueOrDefault()))
                    .ForMember(r => r.SystemId, opt => opt.MapFrom(r => r.SystemId))
                    .ForMember(r => r.ConnectedDate, opt => opt.MapFrom(r => r.ConnectedDate))
                    .ForMember(r => r.RegisteredDate, opt => opt.MapFrom(r => r.RegisteredDate))
                    .ForMember(r => r.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
                    .ForMember(r => r.IsMirrored, opt => opt.MapFrom(r => r.IsMirrored))
                    .ForMember(r => r.CommInterface, opt => opt.MapFrom(r => (PeripheralCommInterface) r.CommInterface))
                    .ForMember(r => r.BaudRate, opt => opt.MapFrom(r => (PeripheralBaudRate) r.BaudRate))
                    .ForMember(r => r.Parity, opt => opt.MapFrom(r => (PeripheralParity) r.Parity))
                    .ForMember(r => r.DataBits, opt => opt.MapFrom(r => (PeripheralDataBits) r.DataBits))
                    .ForMember(r => r.StopBits, opt => opt.MapFrom(r => (PeripheralStopBits) r.StopBits));

                // MediaFormatId is ignored, so the row's key is never taken from the model; a
                // newly created row keeps its default, while a row that is mapped onto keeps the
                // key it already holds. Only MediaFormatIndex and Description are written from the
                // model.
                cfg.CreateMap<MediaFormat, MediaFormatSqlServer>()
                    .ForMember(r => r.MediaFormatId, opt => opt.Ignore())
                    .ForMember(r => r.MediaFormatIndex, opt => opt.MapFrom(r => r.MediaFormatIndex))
                    .ForMember(r => r.Description, opt => opt.MapFrom(r => r.Description));
            });
        }
    }
}
