/*
 * Sets up AutoMapper's static mapper with a single map that turns a ReportShedule into a
 * ReportSheduleView. Each listed member is copied straight across, and the send type and export
 * type values are cast to enum types.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SQLite;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Call this once before any Mapper.Map between these types, or the static mapper has no
        /// configuration to use.
        /// </summary>
        public static void MapperInit()
        {
            // Initialize builds the whole static configuration in one call, so any other maps must
            // be declared inside this same lambda.
            Mapper.Initialize(cfg =>
            {
                // Each member reads from the source property of the same name. SendType and
                // ReportExportType use C# enum casts, which do not check that the value names a
                // defined member.
                cfg.CreateMap<ReportShedule, ReportSheduleView>()
                    .ForMember(opt => opt.Id, m => m.MapFrom(y => y.Id))
                    .ForMember(opt => opt.ReportType, m => m.MapFrom(y => y.ReportType))
                    .ForMember(opt => opt.UserLoginName, m => m.MapFrom(y => y.UserLoginName))
                    .ForMember(opt => opt.UserGroupName, m => m.MapFrom(y => y.UserGroupName))
                    .ForMember(opt => opt.ShiftName, m => m.MapFrom(y => y.ShiftName))
                    .ForMember(opt => opt.CalcBy, m => m.MapFrom(y => y.CalcBy))
                    .ForMember(opt => opt.FromDate, m => m.MapFrom(y => y.FromDate))
                    .ForMember(opt => opt.ToDate, m => m.MapFrom(y => y.ToDate))
                    .ForMember(opt => opt.GroupBy, m => m.MapFrom(y => y.GroupBy))
                    .ForMember(opt => opt.Schedule, m => m.MapFrom(y => y.Schedule))
                    .ForMember(opt => opt.SendTime, m => m.MapFrom(y => y.SendTime))
                    .ForMember(opt => opt.ReportFormat, m => m.MapFrom(y => y.ReportFormat))
                    .ForMember(opt => opt.UserId, m => m.MapFrom(y => y.UserId))
                    .ForMember(opt => opt.UserGroupId, m => m.MapFrom(y => y.UserGroupId))
                    .ForMember(opt => opt.ShiftId, m => m.MapFrom(y => y.ShiftId))
                    .ForMember(opt => opt.EmailList, m => m.MapFrom(y => y.EmailList))
                    .ForMember(opt => opt.IsWorkOnly, m => m.MapFrom(y => y.IsWorkOnly))
                    .ForMember(opt => opt.maxIn, m => m.MapFrom(y => y.maxIn))
                    .ForMember(opt => opt.maxOut, m => m.MapFrom(y => y.maxOut))
                    .ForMember(opt => opt.flexibleWorkHours, m => m.MapFrom(y => y.flexibleWorkHours))
                    .ForMember(opt => opt.SendType, m => m.MapFrom(y => (ReportScheduleSendType) y.SendType))
                    .ForMember(opt => opt.ReportExportType, m => m.MapFrom(y => (ReportExportType) y.ReportExportType));
            });
        }
    }
}
