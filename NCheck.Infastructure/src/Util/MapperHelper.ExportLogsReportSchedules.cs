/*
 * Registers AutoMapper type maps in the static Mapper configuration, linking SQLite repository
 * types to the core entities and models, and linking report schedules to their view type. Most
 * pairs go through CreateMapBidirectional with default member matching. A few maps add per-member
 * rules: the export log sets its Id through SetId, the schedule map casts selected members, and
 * the report log builds its Final value from four time parts. The SQL Server Compact method only
 * collects two lists of related types.
 */
using AutoMapper;
using NCheck.Core.Entities;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Repositories.Ef.SqlServerCompact;
using NCheck.Utility.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Adds every SQLite-related map to the static Mapper, so it has to run before any
        /// Mapper.Map call for these types.
        /// </summary>
        public static void InitializeMapForSqlites()
        {
            // The plain CreateMap gives a one-way map from the SQLite export log to the core
            // ExportLog, and it keeps the returned expression so it can be configured further.
            var sqlExportLog = Mapper.CreateMap<SqliteExportLog, ExportLog>();
            // Before members are mapped, the source Id is copied into the destination through
            // SetId.
            sqlExportLog.BeforeMap((s, d) => d.SetId(s.Id));
            // Id is ignored so AutoMapper's own member copying does not also try to assign it
            // after SetId has set it.
            sqlExportLog.ForMember(x => x.Id, opt => opt.Ignore());

            Mapper.CreateMapBidirectional<SqliteImportLog, ImportLog>();


            Mapper.CreateMapBidirectional<SqliteEmployee, Employee>();
            Mapper.CreateMapBidirectional<SqliteEmployeeAlternativeCardNumber,
                EmployeeAlternativeCardNumberModel>();

            Mapper.CreateMapBidirectional<SqlEvent, Event>();
            Mapper.CreateMapBidirectional<SqliteEmployeeGroup, EmployeeGroup>();
            Mapper.CreateMapBidirectional<SqliteShift, Shift>();
            Mapper.CreateMapBidirectional<SqliteShiftWork, ShiftWork>();


            Mapper.CreateMapBidirectional<SqliteExportErrorLog, ExportErrorLog>();
            Mapper.CreateMapBidirectional<SqliteWorkTimeNotify, WorkTimeNotify>();


            Mapper.CreateMapBidirectional<SqliteEmployeeWorkDay, EmployeeWorkDay>();
            Mapper.CreateMapBidirectional<SqliteShiftWorkDay, ShiftWorkDay>();
            Mapper.CreateMapBidirectional<SqliteLeaveManagement, LeaveManagement>();
            Mapper.CreateMapBidirectional<SqliteEmployeeWorkDayBook, EmployeeWorkDayBook>();
            // Explicit member rules for the schedule view. SendType and ExportType are cast to
            // int, and the optional flags and ids are cast to bool?, int? or long?, so each
            // destination member receives its value in that type.
            Mapper.CreateMapBidirectional<ReportShedule, ReportSheduleView>()
                .ForMember(dest => dest.Schedule, opt => opt.MapFrom(src => src.Schedule))
                .ForMember(dest => dest.CalcBy, opt => opt.MapFrom(src => src.CalcBy))
                .ForMember(dest => dest.FromDate, opt => opt.MapFrom(src => src.FromDate))
                .ForMember(dest => dest.ToDate, opt => opt.MapFrom(src => src.ToDate))
                .ForMember(dest => dest.GroupBy, opt => opt.MapFrom(src => src.GroupBy))
                .ForMember(dest => dest.SendTime, opt => opt.MapFrom(src => src.SendTime))
                .ForMember(dest => dest.ReportFormat, opt => opt.MapFrom(src => src.ReportFormat))
                .ForMember(dest => dest.SendType, opt => opt.MapFrom(src => (int)src.SendType))
                .ForMember(dest => dest.ExportType, opt => opt.MapFrom(src => (int)src.ExportType))
                .ForMember(dest => dest.ExportPath, opt => opt.MapFrom(src => (string)src.ExportPath))
                .ForMember(dest => dest.EmailList, opt => opt.MapFrom(src => (string)src.EmailList))
                .ForMember(dest => dest.FtpUserName, opt => opt.MapFrom(src => (string)src.FtpUserName))
                .ForMember(dest => dest.FtpPassword, opt => opt.MapFrom(src => (string)src.FtpPassword))
                .ForMember(dest => dest.IsWorkOnly, opt => opt.MapFrom(src => (bool?)src.IsWorkOnly))
                .ForMember(dest => dest.MaxIn, opt => opt.MapFrom(src => (int?)src.MaxIn))
                .ForMember(dest => dest.MaxOut, opt => opt.MapFrom(src => (int?)src.MaxOut))
                .ForMember(dest => dest.FlexibleWorkHours, opt => opt.MapFrom(src => (bool?)src.FlexibleWorkHours))
                .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => (long?)src.UserId))
                .ForMember(dest => dest.UserGroupId, opt => opt.MapFrom(src => (long?)src.UserGroupId))
                .ForMember(dest => dest.ShiftId, opt => opt.MapFrom(src => (long?)src.ShiftId))
                .ForMember(dest => dest.ShiftName, opt => opt.MapFrom(src => src.ShiftName));

            Mapper.CreateMap<ReportShedule, ReportSheduleView>()
                .ForAllMembers(opt => opt.Ignore());

            // This overload takes a configuration callback, so the Final member can be set up
            // before the reverse map is added.
            Mapper.CreateMapBidirectional<SqliteReportLog, ReportLog>(p =>
            {
                p.ForMember(x => x.Final, o =>
                {
                    // Final is built from the source's four time fields. For example, FromHour 8,
                    // FromMinute 30, ToHour 17 and ToMinute 0 become new ReportExportTime(8, 30,
                    // 17, 0).
                    o.MapFrom(s => new ReportExportTime(s.FromHour, s.FromMinute, s.ToHour, s.ToMinute));
                });

                // ReverseMap adds the opposite direction, from ReportLog back to SqliteReportLog.
                p.ReverseMap();
            });

        }

        public static void InitializeMapForSqlServerCompacts()
        {
            // The two lists are paired by position: ReportLog matches CeReportLog and DeviceUser
            // matches CeDeviceUser.
            var originClassesMappingToCe = new List<Type>();
            originClassesMappingToCe.Add(typeof(ReportLog));
            originClassesMappingToCe.Add(typeof(DeviceUser));

            var convertClassesMappingToCe = new List<Type>();
            convertClassesMappingToCe.Add(typeof(CeReportLog));
            convertClassesMappingToCe.Add(typeof(CeDeviceUser));
        }
    }
}
