/*
 * Registers AutoMapper conversions in both directions between the core model types and their SQL
 * Server database entity types for user-group geo-locations, device geo-locations and report
 * schedules. The maps are stored in AutoMapper's static configuration, so CreateMap must run
 * before any Mapper.Map call between these pairs. Each type pair is set up by repeated CreateMap
 * calls, each chained to one ForMember rule. Navigation and config members are ignored, and when
 * report schedules are read back, stored values are cast to the model's enum types.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using System.Linq;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Holds no state of its own; its single method acts only on AutoMapper's static mapper.
    /// </summary>
    public static class MapperHelper
    {
        /// <summary>
        /// The function to create Map between entity object (NCheck.Core.Model) 
        /// and Database entity object (NCheck.Infastructure.Repositories.Ef.SqlServer)
        /// </summary>
        public static void CreateMap()
        {
            // Mapping between Entity object and Database Entity object for User Geo-location mapping
            AutoMapper.Mapper.CreateMap<GeoLocationToUserGroupSqlServer, GeoLocationToUserGroup>();
            // Going from model to database entity, the UserGroup navigation is ignored, so it is
            // left at its default value instead of being filled from a same-named member of the
            // model.
            AutoMapper.Mapper.CreateMap<GeoLocationToUserGroup, GeoLocationToUserGroupSqlServer>()
          .ForMember(dst => dst.UserGroup, opt => opt.Ignore());
            // Ties GeoLocId on the database entity to GeoLocId on the model, the same member
            // AutoMapper's name matching would choose.
            AutoMapper.Mapper.CreateMap<GeoLocationToUserGroupSqlServer, GeoLocationToUserGroup>().
                ForMember(dst => dst.GeoLocId, opt => opt.MapFrom(src => src.GeoLocId));

            // Mapping between Entity object and Database Entity object for Device Geo-location mapping
            AutoMapper.Mapper.CreateMap<GeoLocationToDevice, GeoLocationToDeviceSqlServer>()
               .ForMember(dst => dst.Device, opt => opt.Ignore());
            // Id, DeviceId and GeoLocId are each taken from the source member of the same name,
            // while the Device navigation, ignored just above, is left unset on the database
            // entity.
            AutoMapper.Mapper.CreateMap<GeoLocationToDevice, GeoLocationToDeviceSqlServer>().
                ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.Id));
            AutoMapper.Mapper.CreateMap<GeoLocationToDevice, GeoLocationToDeviceSqlServer>().
                ForMember(dst => dst.DeviceId, opt => opt.MapFrom(src => src.DeviceId));
            AutoMapper.Mapper.CreateMap<GeoLocationToDevice, GeoLocationToDeviceSqlServer>().
                ForMember(dst => dst.GeoLocId, opt => opt.MapFrom(src => src.GeoLocId));
            // The reverse direction repeats the same rules. A round trip from model to entity and
            // back therefore keeps Id, DeviceId and GeoLocId, while Device ends at its default
            // value.
            AutoMapper.Mapper.CreateMap<GeoLocationToDeviceSqlServer, GeoLocationToDevice>()
               .ForMember(dst => dst.Device, opt => opt.Ignore());
            AutoMapper.Mapper.CreateMap<GeoLocationToDeviceSqlServer, GeoLocationToDevice>().
                 ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.Id));
            AutoMapper.Mapper.CreateMap<GeoLocationToDeviceSqlServer, GeoLocationToDevice>().
                ForMember(dst => dst.DeviceId, opt => opt.MapFrom(src => src.DeviceId));
            AutoMapper.Mapper.CreateMap<GeoLocationToDeviceSqlServer, GeoLocationToDevice>().
                 ForMember(dst => dst.GeoLocId, opt => opt.MapFrom(src => src.GeoLocId));

            // Mapping between Entity object and Database Entity object for Report Shedule
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.ReportSheduleConfig, opt => opt.Ignore());
            // Each report schedule member is listed with a same-named MapFrom.
            // ReportSheduleConfig, ignored just above, is not copied into the database entity.
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.Id));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.ReportType, opt => opt.MapFrom(src => src.ReportType));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.UserLoginName, opt => opt.MapFrom(src => src.UserLoginName));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.UserGroupName, opt => opt.MapFrom(src => src.UserGroupName));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.ShiftName, opt => opt.MapFrom(src => src.ShiftName));
            // CalcBy, GroupBy, Schedule and ReportFormat are passed here without the casts used in
            // the reverse direction. Converting them into the database entity's member types is
            // left to AutoMapper.
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.CalcBy, opt => opt.MapFrom(src => src.CalcBy));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.FromDate, opt => opt.MapFrom(src => src.FromDate));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.ToDate, opt => opt.MapFrom(src => src.ToDate));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.GroupBy, opt => opt.MapFrom(src => src.GroupBy));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.Schedule, opt => opt.MapFrom(src => src.Schedule));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.SendTime, opt => opt.MapFrom(src => src.SendTime));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.ReportFormat, opt => opt.MapFrom(src => src.ReportFormat));
            AutoMapper.Mapper.CreateMap<ReportSheduleView, ReportSheduleSqlServer>().ForMember(dst => dst.UserId, opt => opt.MapFrom(src => src.UserId));

            // Reading back, ReportSheduleConfig is ignored again, so a view built from a database
            // row leaves it at its default value.
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.ReportSheduleConfig, opt => opt.Ignore());
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.Id));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.ReportType, opt => opt.MapFrom(src => src.ReportType));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.UserLoginName, opt => opt.MapFrom(src => src.UserLoginName));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.UserGroupName, opt => opt.MapFrom(src => src.UserGroupName));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.ShiftName, opt => opt.MapFrom(src => src.ShiftName));
            // The explicit cast turns the stored CalcBy into the nullable ReportRange the view
            // exposes. For example, a stored 2 becomes the ReportRange member whose underlying
            // value is 2. A C# enum cast succeeds even when no member has that value, and a
            // nullable source that is null stays null.
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.CalcBy, opt => opt.MapFrom(src => (ReportRange?)src.CalcBy));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.FromDate, opt => opt.MapFrom(src => src.FromDate));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.ToDate, opt => opt.MapFrom(src => src.ToDate));
            // GroupBy is cast the same way, to the nullable WorkingDetailsGroupBy.
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.GroupBy, opt => opt.MapFrom(src => (WorkingDetailsGroupBy?)src.GroupBy));
            // Unlike the CalcBy and GroupBy casts, this cast and the ReportFormat one target
            // non-nullable enums, so their result is never null.
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.Schedule, opt => opt.MapFrom(src => (ReportExportSchedule)src.Schedule));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.SendTime, opt => opt.MapFrom(src => src.SendTime));
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.ReportFormat, opt => opt.MapFrom(src => (ReportFormat)src.ReportFormat));
            // UserId is copied as stored; it is the last explicit rule for this pair.
            AutoMapper.Mapper.CreateMap<ReportSheduleSqlServer, ReportSheduleView>().ForMember(dst => dst.UserId, opt => opt.MapFrom(src => src.UserId));
           
        }
    }
}
