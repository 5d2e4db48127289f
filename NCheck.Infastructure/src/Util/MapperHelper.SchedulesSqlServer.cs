/*
 * Registers AutoMapper maps that convert schedule and schedule-item domain models to and from
 * their SQL Server entity types, in both directions. Each map copies the scalar fields one-to-one
 * and ignores navigation properties, so only foreign-key ids cross the boundary. The configuration
 * goes into AutoMapper's static Mapper, so SetMapper has to run before any Mapper.Map call for
 * these types.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        public static void SetMapper()
        {
            // The static Initialize replaces any configuration set by an earlier Initialize call,
            // so every map these types need has to be registered inside this one lambda.
            Mapper.Initialize(cfg =>
            {
                // Customer is ignored, so the entity gets only CustomerId and its Customer
                // reference stays unset by the mapping.
                cfg.CreateMap<Schedule, ScheduleSqlServer>()
                    .ForMember(opt => opt.ScheduleId, opt => opt.MapFrom(s => s.ScheduleId))
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(s => s.CustomerId))
                    .ForMember(opt => opt.StartDate, opt => opt.MapFrom(s => s.StartDate))
                    .ForMember(opt => opt.EndDate, opt => opt.MapFrom(s => s.EndDate))
                    .ForMember(opt => opt.Repetition, opt => opt.MapFrom(s => s.Repetition))
                    .ForMember(opt => opt.ScheduleName, opt => opt.MapFrom(s => s.ScheduleName))
                    .ForMember(opt => opt.ScheduleType, opt => opt.MapFrom(s => s.ScheduleType))
                    .ForMember(opt => opt.Customer, opt => opt.Ignore());
                // ScheduleItems is named by string and ignored, so a schedule loaded this way
                // comes back without its items. HasEndDate is derived: default(DateTime?) is null,
                // so a null EndDate gives false and any stored date, even DateTime.MinValue, gives
                // true.
                cfg.CreateMap<ScheduleSqlServer, Schedule>()
                    .ForMember("ScheduleItems", opt => opt.Ignore())
                    .ForMember(opt => opt.ScheduleId, opt => opt.MapFrom(s => s.ScheduleId))
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(s => s.CustomerId))
                    .ForMember(opt => opt.StartDate, opt => opt.MapFrom(s => s.StartDate))
                    .ForMember(opt => opt.EndDate, opt => opt.MapFrom(s => s.EndDate))
                    .ForMember(opt => opt.Repetition, opt => opt.MapFrom(s => s.Repetition))
                    .ForMember(opt => opt.ScheduleName, opt => opt.MapFrom(s => s.ScheduleName))
                    .ForMember(opt => opt.ScheduleType, opt => opt.MapFrom(s => s.ScheduleType))
                    .ForMember(s => s.HasEndDate, opt => opt.MapFrom(s => s.EndDate != default(System.DateTime?)));
                // The Schedule back-reference is ignored, so a mapped item entity is linked to its
                // schedule only through ScheduleId.
                cfg.CreateMap<ScheduleItem, ScheduleItemSqlServer>()
                    .ForMember("Schedule", opt => opt.Ignore())
                    .ForMember(opt => opt.ScheduleItemId, opt => opt.MapFrom(s => s.ScheduleItemId))
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(s => s.CustomerId))
                    .ForMember(opt => opt.ScheduleId, opt => opt.MapFrom(s => s.ScheduleId))
                    .ForMember(opt => opt.ShiftId, opt => opt.MapFrom(s => s.ShiftId))
                    .ForMember(opt => opt.UserId, opt => opt.MapFrom(s => s.UserId))
                    .ForMember(opt => opt.UserGroupId, opt => opt.MapFrom(s => s.UserGroupId))
                    .ForMember(opt => opt.CycleNumber, opt => opt.MapFrom(s => s.CycleNumber))
                    .ForMember(opt => opt.DayNumber, opt => opt.MapFrom(s => s.DayNumber));
                // Schedule, Shift, UserGroup and User are ignored, so a mapped domain item carries
                // only the ShiftId, UserId and UserGroupId values and its related objects remain
                // unset.
                cfg.CreateMap<ScheduleItemSqlServer, ScheduleItem>()
                    .ForMember("Schedule", opt => opt.Ignore())
                    .ForMember(opt => opt.ScheduleItemId, opt => opt.MapFrom(s => s.ScheduleItemId))
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(s => s.CustomerId))
                    .ForMember(opt => opt.ScheduleId, opt => opt.MapFrom(s => s.ScheduleId))
                    .ForMember(opt => opt.ShiftId, opt => opt.MapFrom(s => s.ShiftId))
                    .ForMember(opt => opt.UserId, opt => opt.MapFrom(s => s.UserId))
                    .ForMember(opt => opt.UserGroupId, opt => opt.MapFrom(s => s.UserGroupId))
                    .ForMember(opt => opt.CycleNumber, opt => opt.MapFrom(s => s.CycleNumber))
                    .ForMember(opt => opt.DayNumber, opt => opt.MapFrom(s => s.DayNumber))
                    .ForMember(opt => opt.Shift, opt => opt.Ignore())
                    .ForMember(opt => opt.UserGroup, opt => opt.Ignore())
                    .ForMember(opt => opt.User, opt => opt.Ignore());
            });
        }
    }
}
