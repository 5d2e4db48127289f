using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Registers the AutoMapper map from the SQL Server event log record to the core EventLog;
        /// it must be called on the configuration before the mapper is built.
        /// </summary>
        internal static void AddEventLogToEventLogRemote(IMapperConfigurationExpression cfg)
        {

            var ca = cfg.CreateMap<EventLogSqlServer, EventLog>();
            ca.ForMember(opt => opt.CustomerId, x => x.MapFrom(s => s.CustomerId));

            ca.ForMember(opt => opt.SystemId, x => x.MapFrom(s => s.SystemId)); 
            ca.ForMember(opt => opt.Description, x => x.MapFrom(s => s.Description));
            ca.ForMember(opt => opt.CreatedDate, x => x.MapFrom(s => s.CreatedDate));
            ca.ForMember(opt => opt.TaskId, x => x.MapFrom(s => s.TaskId));
            ca.ForMember(opt => opt.TimeStamp, x => x.MapFrom(s => s.TimeStamp));
            // The stored integer is cast straight to EventLogType, so a value outside the enum's
            // defined members still maps and is not rejected here.
            ca.ForMember(opt => opt.LogType, x => x.MapFrom(s => (EventLogType)s.LogType));
            ca.ForMember(opt => opt.IsDeleted, x => x.MapFrom(s => s.IsDeleted));
            ca.ForMember(opt => opt.ModifiedDate, x => x.MapFrom(s => s.ModifiedDate));
            // A null stored value becomes -1 here and in the lines below, so readers must treat -1
            // as "no value" rather than a real count or duration.
            ca.ForMember(opt => opt.ChangedFrom, x => x.MapFrom(s => s.ChangedFrom??-1));
            ca.ForMember(opt => opt.Status, x => x.MapFrom(s => s.Status?? -1));

            ca.ForMember(opt => opt.previousIndex, x => x.MapFrom(s => s.previousIndex));
            ca.ForMember(opt => opt.nextIndex, x => x.MapFrom(s => s.nextIndex));
            ca.ForMember(opt => opt.WorkTimeSeconds, x => x.MapFrom(s => s.WorkTimeSeconds??-1));
            ca.ForMember(opt => opt.TaskStart, x => x.MapFrom(s => s.TaskStart));
            ca.ForMember(opt => opt.TaskSpanSeconds, x => x.MapFrom(s => s.TaskSpanSeconds??-1));
            ca.ForMember(opt => opt.OTSartSeconds, x => x.MapFrom(s => s.OTSartSeconds??-1));
            ca.ForMember(opt => opt.OTEndSeconds, x => x.MapFrom(s => s.OTEndSeconds??-1));

            ca.ForMember(opt => opt.Lat, x => x.MapFrom(s => s.Lat));
            ca.ForMember(opt => opt.Lon, x => x.MapFrom(s => s.Lon));
            ca.ForMember(opt => opt.Alt, x => x.MapFrom(s => s.Alt));
        }
    }
}
