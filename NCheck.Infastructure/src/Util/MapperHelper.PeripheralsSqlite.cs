/*
 * Sets up AutoMapper's static mapper with two maps: SQLite peripheral rows into core peripheral
 * models, and core peripheral pairs into SQLite mapping rows. The setup lives in a static
 * constructor, so it runs before any static member of MapperHelper is first used.
 */
using AutoMapper;
using NCheck.Infastructure.Dto;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using System;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Runs once, before the first use of any static member of MapperHelper, so both maps exist
        /// before any conversion here.
        /// </summary>
        static MapperHelper()
        {
            Mapper.Initialize(cfg =>
            {
                // Nullable columns become fixed fallbacks: a null CurrentMediaFormatId becomes -1,
                // and null RegisteredDate or ModifiedDate becomes DateTime.MinValue. Numeric
                // columns are cast to enums, and C# does not check those casts, so a stored value
                // with no matching enum member passes through unchanged.
                cfg.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.Peripheral, NCheck.Core.Model.Peripheral>()
                    .ForMember(opt => opt.HardwareId, opt => opt.MapFrom(src => src.HardwareId))
                    .ForMember(opt => opt.Code, opt => opt.MapFrom(src => src.Code))
                    .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name))
                    .ForMember(opt => opt.Capability, opt => opt.MapFrom(src => (NCheck.Core.Model.IdentificationType)src.Capability))
                    .ForMember(opt => opt.Disabled, opt => opt.MapFrom(src => src.Disabled))
                    .ForMember(opt => opt.Status, opt => opt.MapFrom(src => (NCheck.Core.Model.PeripheralStatus)src.Status))
                    .ForMember(opt => opt.CurrentMediaFormatId, opt => opt.MapFrom(src => src.CurrentMediaFormatId ?? -1L))
                    .ForMember(opt => opt.SystemId, opt => opt.MapFrom(src => src.SystemId))
                    .ForMember(opt => opt.ConnectedDate, opt => opt.MapFrom(src => src.ConnectedDate))
                    .ForMember(opt => opt.RegisteredDate, opt => opt.MapFrom(src => src.RegisteredDate ?? DateTime.MinValue))
                    .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                    .ForMember(opt => opt.IsMirrored, opt => opt.MapFrom(src => src.IsMirrored))
                    .ForMember(opt => opt.CommInterface, opt => opt.MapFrom(src => (NCheck.Core.Model.CommunicationType)src.CommInterface))
                    .ForMember(opt => opt.BaudRate, opt => opt.MapFrom(src => (long)src.BaudRate))
                    .ForMember(opt => opt.Parity, opt => opt.MapFrom(src => (System.IO.Ports.Parity)src.Parity))
                    .ForMember(opt => opt.DataBits, opt => opt.MapFrom(src => (long)src.DataBits))
                    .ForMember(opt => opt.StopBits, opt => opt.MapFrom(src => (System.IO.Ports.StopBits)src.StopBits));

                // Only four members are mapped, with PeripheralPairId going to PeripheralMappingId
                // and DeviceId to FingerPrintDeviceId. Every other member of the SQLite row is
                // ignored, so it keeps its default or existing value.
                cfg.CreateMap<NCheck.Core.Model.PeripheralPair, PeripheralMapping>()
                    .ForMember(opt => opt.PeripheralMappingId, opt => opt.MapFrom(src => src.PeripheralPairId))
                    .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                    .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
                    .ForMember(opt => opt.FingerPrintDeviceId, opt => opt.MapFrom(src => src.DeviceId))
                    .ForAllOtherMembers(opt => opt.Ignore());
            });
        }
    }
}
