/*
 * At type initialization, registers AutoMapper maps between the core Device and EventLog models
 * and their SQLite repository entities, then validates the whole configuration. The Device maps go
 * both ways, packing named properties into generic StringField and LongField columns and unpacking
 * them again. The EventLog map goes only from model to entity and copies just the scalar columns.
 * The maps are set on the static Mapper, so they are used by every caller of that static API.
 */
using AutoMapper;
using NCheck.Core.Interface;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// A static constructor runs once, before the first use of MapperHelper. If configuration
        /// or validation throws here, that use fails with a TypeInitializationException.
        /// </summary>
        static MapperHelper()
        {
            Mapper.Initialize(cfg =>
            {
                #region Devices
                // Null nullable numbers are stored as -1. For example, a null WorkerType becomes
                // LongField5 = -1.
                cfg.CreateMap<Device, Repositories.Ef.SQLite.Device>()
                  .ForMember(trg => trg.StringField5, opt => opt.MapFrom(src => src.ModelName))
                  .ForMember(trg => trg.StringField4, opt => opt.MapFrom(src => src.IPAddress))
                  .ForMember(trg => trg.LongField5, opt => opt.MapFrom(src => src.WorkerType ?? -1))
                  .ForMember(trg => trg.LongField4, opt => opt.MapFrom(src => src.SystemId ?? -1))
                  .ForMember(trg => trg.LongField2, opt => opt.MapFrom(src => src.TimeStamp ?? -1))
                  .ForMember(trg => trg.LongField1, opt => opt.MapFrom(src => src.CustomerId ?? -1))
                  .ForMember(trg => trg.LongField3, opt => opt.MapFrom(src => src.CalibrationDiffDays ?? -1))
                  .ForMember(trg => trg.IsConnected, opt => opt.MapFrom(src => src.Connected))
                  .ForMember(trg => trg.Lat, opt => opt.MapFrom(src => src.Latitude))
                  .ForMember(trg => trg.Lon, opt => opt.MapFrom(src => src.Longtitude))
                  .ForMember(trg => trg.Alt, opt => opt.MapFrom(src => src.Altitude));

                // Null long columns are read back as -1, so a null CustomerId that goes to the
                // entity and back returns as -1, not null.
                cfg.CreateMap<Repositories.Ef.SQLite.Device, Device>()
                    .ForMember(trg => trg.IPAddress, opt => opt.MapFrom(src => src.StringField4))
                    .ForMember(trg => trg.ModelName, opt => opt.MapFrom(src => src.StringField5))
                    .ForMember(trg => trg.CustomerId, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                    .ForMember(trg => trg.TimeStamp, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                    .ForMember(trg => trg.CalibrationDiffDays, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                    .ForMember(trg => trg.SystemId, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                    .ForMember(trg => trg.WorkerType, opt => opt.MapFrom(src => src.LongField5 ?? -1))
                    .ForMember(trg => trg.Connected, opt => opt.MapFrom(src => src.IsConnected))
                    .ForMember(trg => trg.Latitude, opt => opt.MapFrom(src => src.Lat))
                    .ForMember(trg => trg.Longtitude, opt => opt.MapFrom(src => src.Lon))
                    .ForMember(trg => trg.Altitude, opt => opt.MapFrom(src => src.Alt));
                #endregion

                #region Log Mapping
                // A map exists here only from model to entity.
                var eventLogMap = cfg.CreateMap<EventLog, Repositories.Ef.SQLite.EventLog>();
                // Target members with no explicit mapping are ignored, so new entity columns do
                // not fail validation.
                eventLogMap.ForAllOtherMembers(opt => opt.Ignore());
                eventLogMap
                    .ForMember(trg => trg.EventLogId, opt => opt.MapFrom(src => src.EventLogId))
                    .ForMember(trg => trg.EventId, opt => opt.MapFrom(src => src.EventId))
                    .ForMember(trg => trg.DeviceId, opt => opt.MapFrom(src => src.DeviceId))
                    .ForMember(trg => trg.UserId, opt => opt.MapFrom(src => src.UserId))
                    .ForMember(trg => trg.AttendantId, opt => opt.MapFrom(src => src.AttendantId))
                    .ForMember(trg => trg.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                    .ForMember(trg => trg.SystemId, opt => opt.MapFrom(src => src.SystemId))
                    .ForMember(trg => trg.Description, opt => opt.MapFrom(src => src.Description))
                    .ForMember(trg => trg.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                    .ForMember(trg => trg.TaskId, opt => opt.MapFrom(src => src.TaskId))
                    .ForMember(trg => trg.TimeStamp, opt => opt.MapFrom(src => src.TimeStamp))
                    .ForMember(trg => trg.LogType, opt => opt.MapFrom(src => (long)src.LogType))
                    .ForMember(trg => trg.Customer, opt => opt.Ignore())
                    .ForMember(trg => trg.Attendant, opt => opt.Ignore())
                    .ForMember(trg => trg.User, opt => opt.Ignore())
                    .ForMember(trg => trg.Device, opt => opt.Ignore())
                    ;
                #endregion
            });

            // Throws if any target member of a registered map is neither mapped nor ignored.
            Mapper.AssertConfigurationIsValid();
        }
    }
}
