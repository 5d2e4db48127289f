/*
 * Registers two AutoMapper maps in the static Mapper configuration: one reads SQL Server device
 * rows into Device, and one writes EventLog objects into EventLogSqlServer rows. CreateDevice must
 * run before any Mapper.Map call between these types, because neither map exists until then.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        public static void CreateDevice()
        {
            Mapper.CreateMap<DeviceSqlServer, Device>()
           .ForMember(opt => opt.Lat, opt => opt.MapFrom(src => src.StringField2))
           .ForMember(opt => opt.Lon, opt => opt.MapFrom(src => src.StringField3))
           .ForMember(opt => opt.ChannelCode, opt => opt.MapFrom(src => src.StringField4))
           .ForMember(opt => opt.RegionId, opt => opt.MapFrom(src => src.StringField5))
           .ForMember(opt => opt.Id, opt => opt.MapFrom(src => src.LongField1 ?? -1))
           .ForMember(opt => opt.AttendantId, opt => opt.MapFrom(src => src.LongField2 ?? -1))
           .ForMember(opt => opt.WorkingTeamId, opt => opt.MapFrom(src => src.LongField3 ?? -1))
           .ForMember(opt => opt.UserId, opt => opt.MapFrom(src => src.LongField4 ?? -1))
           .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(src => src.LongField5 ?? -1))
           .ForMember(opt => opt.IsConnected, opt => opt.MapFrom(src => src.IsConnected))
           .ForMember(opt => opt.Lat, opt => opt.MapFrom(src => src.Lat))
           .ForMember(opt => opt.Lon, opt => opt.MapFrom(src => src.Lon));

            // The reverse direction maps the domain EventLog onto its database row, renaming
            // several members, such as SystemId into GateId and Description into Note.
            Mapper.CreateMap<EventLog, EventLogSqlServer>()
                    .ForMember("Latitude", opt => opt.Ignore())
            .ForMember(opt => opt.Id, opt => opt.MapFrom(src => src.EventLogId))
                .ForMember(opt => opt.EvenId, opt => opt.MapFrom(src => src.EventId))
                .ForMember(opt => opt.DeviceId, opt => opt.MapFrom(src => src.DeviceId))
                    .ForMember(opt => opt.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(opt => opt.AttendantId, opt => opt.MapFrom(src => src.AttendantId))
                .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.GateId, opt => opt.MapFrom(src => src.SystemId))
                .ForMember(opt => opt.Note, opt => opt.MapFrom(src => src.Description))
                .ForMember(opt => opt.CreateDate, opt => opt.MapFrom(src => src.CreatedDate))
                    .ForMember(opt => opt.TaskId, opt => opt.MapFrom(src => src.TaskId))
                    ; 
        }
    }
}
