/*
 * Sets up the two-way AutoMapper mapping between the report schedule view model and its SQL Server
 * entity. The forward map picks out the view fields that are persisted. ReverseMap then yields the
 * entity-to-view map, which is narrowed and extended so that loading a record fills only the
 * listed view fields. Both directions live on one registration inside the shared mapper
 * configuration.
 */
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using NCheck.Core;
using NCheck.Core.Infastructure.Repositories;
using NCheck.Core.Model;
using NCheck.Core.Report;
using NCheck.Core.Report.Models;
using NCheck.Core.Report.Models.Detail;
using NCheck.Core.Report.Models.Info;
using NCheck.Core.Report.Models.Summary;
using NCheck.Core.Report.Models.UserAttendance;
using NCheck.Core.Repositories;
using NCheck.Core.WorkShedule;
using NCheck.Core.WorkShedule.Models;
using NCheck.Infastructure.Repositories.Ef;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using Biometric = NCheck.Core.Biometric;
using BiometricSqlServer = NCheck.Infastructure.Repositories.Ef.SqlServer.Biometric;
using Device = NCheck.Core.Device;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Must run against the configuration expression before the mapper is built, since
        /// AutoMapper maps cannot be added afterwards.
        /// </summary>
        private static void ConfigureReportShedule(IMapperConfigurationExpression cfg)
        {
            // The view's ClientId becomes the entity's Id. SendType and ExportType are cast to
            // int, so the entity stores each enum by its numeric value; for example, an enum
            // member with underlying value 2 is saved as 2. All other entity members are left to
            // AutoMapper's name matching.
            var reverseMap = cfg.CreateMap<ReportSheduleView, ReportSheduleSqlServer>()
                .ForMember(opt => opt.Id, f => f.MapFrom(p => p.ClientId))
                .ForMember(opt => opt.UserGroupId, f => f.MapFrom(p => p.UserGroupId))
                .ForMember(opt => opt.ShiftId, f => f.MapFrom(p => p.ShiftId))
                .ForMember(opt => opt.EmailList, f => f.MapFrom(p => p.EmailList))
                .ForMember(opt => opt.IsWorkOnly, f => f.MapFrom(p => p.IsWorkOnly))
                .ForMember(opt => opt.MaxIn, f => f.MapFrom(p => p.MaxIn))
                .ForMember(opt => opt.MaxOut, f => f.MapFrom(p => p.MaxOut))
                .ForMember(opt => opt.FlexibleWorkHours, f => f.MapFrom(p => p.FlexibleWorkHours))
                .ForMember(opt => opt.SendType, f => f.MapFrom(p => (int)p.SendType))
                .ForMember(opt => opt.ExportType, f => f.MapFrom(p => (int)p.ExportType))
                .ForMember(opt => opt.ExportPath, f => f.MapFrom(p => p.ExportPath))
                .ForMember(opt => opt.FtpUserName, f => f.MapFrom(p => p.FtpUserName))
                .ForMember(opt => opt.FtpPassword, f => f.MapFrom(p => p.FtpPassword))
                .ReverseMap();
            // The reverse map marks every view member not yet configured as ignored, so view
            // properties without an explicit mapping below are not filled by matching names from
            // the entity.
            reverseMap.ForAllOtherMembers(opt => opt.Ignore());
            // These read-side fields are set when loading a record, so a schedule loaded into the
            // view and saved back keeps its stored values.
            reverseMap
                .ForMember(opt => opt.ClientId, f => f.MapFrom(p => p.Id))
                .ForMember(opt => opt.ReportType, f => f.MapFrom(p => p.ReportType))
                .ForMember(opt => opt.UserLoginName, f => f.MapFrom(p => p.UserLoginName))
                .ForMember(opt => opt.UserGroupName, f => f.MapFrom(p => p.UserGroupName))
                .ForMember(opt => opt.ShiftName, f => f.MapFrom(p => p.ShiftName))
                .ForMember(opt => opt.CalcBy, f => f.MapFrom(p => p.CalcBy))
                .ForMember(opt => opt.FromDate, f => f.MapFrom(p => p.FromDate))
                .ForMember(opt => opt.ToDate, f => f.MapFrom(p => p.ToDate))
                .ForMember(opt => opt.GroupBy, f => f.MapFrom(p => p.GroupBy))
                .ForMember(opt => opt.Schedule, f => f.MapFrom(p => p.Schedule))
                .ForMember(opt => opt.SendTime, f => f.MapFrom(p => p.SendTime))
                .ForMember(opt => opt.ReportFormat, f => f.MapFrom(p => p.ReportFormat))
                .ForMember(opt => opt.UserId, f => f.MapFrom(p => p.UserId))
                .ForMember(opt => opt.SendType, f => f.MapFrom(p => p.SendType))
                .ForMember(opt => opt.ExportType, f => f.MapFrom(p => p.ExportType));
        }
    }
}
