/*
 * Registers the AutoMapper conversions between the core model types and their SQL Server entity
 * counterparts in the static Mapper, so the repositories can turn rows into domain objects and
 * back. Process, permission and report-format types map both ways through explicit construction,
 * requisition details map both ways by member name, report schedules map only from entity to view,
 * and schedules only from domain to entity. Initialize must run before any Mapper.Map call that
 * relies on these maps.
 */
using NCheck.Core.Model;
using AutoMapper;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        /// <summary>
        /// Builds one static configuration for the whole process; everything is declared inside a
        /// single Initialize call.
        /// </summary>
        public static void Initialize()
        {
            Mapper.Initialize(cfg =>
            {
                // The lambda builds the StructureProcess through its two-argument constructor
                // instead of a parameterless one.
                cfg.CreateMap<StructureProcessSqlServer, StructureProcess>().ConstructUsing(
                    s => new StructureProcess(s.ProcessId, s.ProcessName));
                cfg.CreateMap<StructureProcess, StructureProcessSqlServer>().ConstructUsing(
                    s => new StructureProcessSqlServer { ProcessId = s.ProcessId, ProcessName = s.ProcessName });

                // Id is ignored in this direction, so mapping a domain detail never writes the
                // entity's Id; the entity keeps whatever value it already had.
                cfg.CreateMap<RequisitionDetail, RequisitionDetailSqlServer>().ForMember(x => x.Id, x => x.Ignore());
                cfg.CreateMap<RequisitionDetailSqlServer, RequisitionDetail>();

                // Both directions carry Id and Name, so a permission keeps the same Id across a
                // round trip.
                cfg.CreateMap<PermissionSqlServer, Permission>().ConstructUsing(
                    s => new Permission(s.Id, s.Name));
                cfg.CreateMap<Permission, PermissionSqlServer>().ConstructUsing(
                    s => new PermissionSqlServer { Id = s.Id, Name = s.Name });


                cfg.CreateMap<ReportFormatSqlServer, ReportFormat>().ConstructUsing(
                    s => new ReportFormat(s.Id, s.FormatName, s.FormatExtension));
                cfg.CreateMap<ReportFormat, ReportFormatSqlServer>().ConstructUsing(
                    s => new ReportFormatSqlServer { Id = s.Id, FormatName = s.FormatName, FormatExtension = s.FormatExtension });

                // SendType and ReportExportType are cast to enums, and the casts do not check that
                // the value is a defined member.
                cfg.CreateMap<ReportSheduleSqlServer, ReportSheduleView>()
                    .ForMember(ys => ys.Schedule,
                        opt => opt.MapFrom(src => src.ScheduleSqlServer)
                    ).ForMember(ys => ys.SendType, opt => opt.MapFrom(src => (ReportScheduleSendType)(src.SendType)))
                    .ForMember(ys => ys.ReportExportType,
                        opt => opt.MapFrom(src => (ReportExportType)src.ReportExportType))
                    .ForMember(ys => ys.ExportPath, opt => opt.MapFrom(src => src.ExportPath))
                    .ForMember(ys => ys.FtpUserName, opt => opt.MapFrom(src => src.FtpUserName))
                    .ForMember(ys => ys.FtpPassword, opt => opt.MapFrom(src => src.FtpPassword))
                    .ForMember(ys => ys.ReportFormat, opt => opt.MapFrom(src => src.ReportFormat))
                    .ForMember(ys => ys.SendTime, opt => opt.MapFrom(src => src.SendTime))
                    .ForMember(ys => ys.UserId, opt => opt.MapFrom(src => src.UserId))
                    .ForMember(ys => ys.UserGroupId, opt => opt.MapFrom(src => src.UserGroupId))
                    .ForMember(ys => ys.ShiftId, opt => opt.MapFrom(src => src.ShiftId))
                    .ForMember(ys => ys.EmailList, opt => opt.MapFrom(src => src.EmailList))
                    .ForMember(ys => ys.IsWorkOnly, opt => opt.MapFrom(src => src.IsWorkOnly))
                    .ForMember(ys => ys.maxIn, opt => opt.MapFrom(src => src.maxIn))
                    .ForMember(ys => ys.maxOut, opt => opt.MapFrom(src => src.maxOut))
                    .ForMember(ys => ys.flexibleWorkHours, opt => opt.MapFrom(src => src.flexibleWorkHours));

                // Customer is ignored, so the schedule is linked only through CustomerId, and
                // ScheduleType is stored as its integer value.
                cfg.CreateMap<Schedule, ScheduleSqlServer>().ForMember(x => x.Customer, x => x.Ignore())
                    .ForMember(x => x.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                    .ForMember(x => x.ScheduleId, opt => opt.MapFrom(src => src.ScheduleId))
                    .ForMember(x => x.Repeatition, opt => opt.MapFrom(src => src.Repeatition))
                    .ForMember(x => x.ScheduleName, opt => opt.MapFrom(src => src.ScheduleName))
                    .ForMember(x => x.ScheduleType, opt => opt.MapFrom(src => (int)src.ScheduleType));
            });
        }
    }
}
