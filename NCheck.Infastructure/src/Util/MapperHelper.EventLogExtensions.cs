/*
 * Extension methods that set up AutoMapper member rules between the domain EventLog and the SQL
 * Server entity EventLogSqlServer, one per direction. Each takes the expression returned by
 * CreateMap, adds ForMember rules and hands the same expression back. Members without a rule fall
 * back to AutoMapper's same-name matching.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Extension methods must sit in a non-nested static class, so this class is static.
    /// </summary>
    public static class MapperHelper
    {
        /// <summary>
        /// EventLog 到 EventLog_Sqlserver 转换规则
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IMappingExpression<EventLog, EventLogSqlServer> EL2ELS(this IMappingExpression<EventLog, EventLogSqlServer> config)
        {
            // Rules whose names differ are the ones that matter: LogType is cast to long for Flag,
            // Status goes to Valid, TaskStart to Start, Lat/Lon/Alt to
            // Latitude/Longitude/Altitude, and Address to OpAddress.
            config
            .ForMember(o => o.TimeStamp, opt => opt.MapFrom(o => o.TimeStamp))
            .ForMember(o => o.Flag, opt => opt.MapFrom(o => (long)o.LogType))
            .ForMember(o => o.IsDeleted, opt => opt.MapFrom(o => o.IsDeleted))
            .ForMember(o => o.ModifyDate, opt => opt.MapFrom(o => o.ModifiedDate))
            .ForMember(o => o.ChangedFrom, opt => opt.MapFrom(o => o.ChangedFrom))
            .ForMember(o => o.Valid, opt => opt.MapFrom(o => o.Status))
            .ForMember(o => o.PreviousEventLogId, opt => opt.MapFrom(o => o.PreviousEventLogId))
            .ForMember(o => o.NextEventLogId, opt => opt.MapFrom(o => o.NextEventLogId))
            .ForMember(o => o.WorkTimeInSeconds, opt => opt.MapFrom(o => o.WorkTimeInSeconds))
            .ForMember(o => o.Start, opt => opt.MapFrom(o => o.TaskStart))
            .ForMember(o => o.EndInSeconds, opt => opt.MapFrom(o => o.TaskEndInSeconds))
            .ForMember(o => o.OTStartInSeconds, opt => opt.MapFrom(o => o.OTStartInSeconds))
            .ForMember(o => o.OTEndInSeconds, opt => opt.MapFrom(o => o.OTEndInSeconds))
            .ForMember(o => o.Latitude, opt => opt.MapFrom(o => o.Lat))
            .ForMember(o => o.Longitude, opt => opt.MapFrom(o => o.Lon))
            .ForMember(o => o.Altitude, opt => opt.MapFrom(o => o.Alt))
            .ForMember(o => o.OpAddress, opt => opt.MapFrom(o => o.Address));

            // Returning the same expression lets callers chain more rules after
            // CreateMap<EventLog, EventLogSqlServer>().EL2ELS().
            return config;
        }

        /// <summary>
        /// EventLog_Sqlserver 到 EventLog 转换规则
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IMappingExpression<EventLogSqlServer, EventLog> ELS2EL(this IMappingExpression<EventLogSqlServer, EventLog> config)
        {
            // Id is ignored so the entity's key is not copied into the domain Id. Only id members
            // get rules in this direction; the renamed members above are not mapped back here.
            config
                .ForMember(o => o.Id, opt => opt.Ignore())
                .ForMember(o => o.EventLogId, opt => opt.MapFrom(o => o.EventLogId))
                .ForMember(o => o.EventId, opt => opt.MapFrom(o => o.EventId))
                .ForMember(o => o.DeviceId, opt => opt.MapFrom(o => o.DeviceId))
                .ForMember(o => o.UserId, opt => opt.MapFrom(o => o.UserId))
                .ForMember(o => o.AttendantId, opt => opt.MapFrom(o => o.AttendantId));

            // Returned for chaining, as in EL2ELS.
            return config;
        }
    }
}
