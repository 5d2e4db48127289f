/*
 * Registers AutoMapper maps between the core Task model and the TaskSqlServer entity, in both
 * directions. RegisterMaps configures the static Mapper, so it has to run before any Mapper.Map
 * call between these two types.
 */
using System;
using AutoMapper;
using TalreRel.Core.Model;
using TalreRel.Infastructure.Repositories.Ef.SqlServer;
using TalreRel.Infastructure.Util;

namespace TalreRel.Infastructure.Util
{
	public static class MapperHelper
	{
		public static void RegisterMaps()
		{
			Mapper.Initialize(cfg =>
			{
			#region Task to TaskSqlServer
			// Only LongField2 to LongField5 are named here; every other TaskSqlServer member is
			// filled by AutoMapper's same-name matching.
			cfg.CreateMap<Task, TaskSqlServer>()
				.ForMember(x=>x.LongField2, opt=>opt.MapFrom(x=>x.LongField2))
				.ForMember(x=>x.LongField3, opt=>opt.MapFrom(x=>x.LongField3))
				.ForMember(x=>x.LongField4, opt=>opt.MapFrom(x=>x.LongField4))
				.ForMember(x=>x.LongField5, opt=>opt.MapFrom(x=>x.LongField5));
			#endregion

			#region TaskSqlServer to Task
			// Channel is ignored and keeps its default. Null seconds columns become -1, so a null
			// SpanSeconds gives SpanSeconds = -1, and a null ModifiedDate becomes
			// DateTime.MinValue. The stored Occurrence and EventExecutionPolicy values are cast to
			// their enums, and EditableLongField2 comes from
			// TaskEditableLongResolverSqlServerReverse.
			cfg.CreateMap<TaskSqlServer, Task>()
				.ForMember(x=>x.Channel, opt=>opt.Ignore())
				.ForMember(x=>x.TaskId, opt=>opt.MapFrom(x=>x.TaskId))
				.ForMember(x=>x.Description, opt=>opt.MapFrom(x=>x.Description))						
				.ForMember(x=>x.StartSeconds, opt=>opt.MapFrom(x=>x.StartSeconds))
				.ForMember(x=>x.SpanSeconds, opt=>opt.MapFrom(x=>x.SpanSeconds ?? -1))
				.ForMember(x=>x.Occurrence, opt=>opt.MapFrom(x=>(OccurenceType)x.Occurrence))				
				.ForMember(x=>x.EventExecutionPolicy, opt=>opt.MapFrom(x=>(EventExecutionPolicy)x.EventExecutionPolicy))
				.ForMember(x=>x.EditableLongField2, opt=>opt.ResolveUsing<TaskEditableLongResolverSqlServerReverse>())
				.ForMember(x=>x.CreatedDate, opt=>opt.MapFrom(x=>x.CreatedDate))
				.ForMember(x=>x.ModifiedDate, opt=>opt.MapFrom(x=>x.ModifiedDate ?? DateTime.MinValue))						
				.ForMember(x=>x.DefaultUserGroupId, opt=>opt.MapFrom(x=>x.DefaultUserGroupId))
				.ForMember(x=>x.AttendantEnabled, opt=>opt.MapFrom(x=>x.AttendantEnabled))
				.ForMember(x=>x.SystemId, opt=>opt.MapFrom(x=>x.SystemId))
				.ForMember(x=>x.WorkTimeSeconds, opt=>opt.MapFrom(x=>x.WorkTimeSeconds ?? -1))
				.ForMember(x=>x.EnableOT, opt=>opt.MapFrom(x=>x.EnableOT))
				.ForMember(x=>x.OTStartSeconds, opt=>opt.MapFrom(x=>x.OTStartSeconds ?? -1))
				.ForMember(x=>x.OTEndSeconds, opt=>opt.MapFrom(x=>x.OTEndSeconds ?? -1))
				.ForMember(x=>x.RestrictIn, opt=>opt.MapFrom(x=>x.RestrictIn))
				.ForMember(x=>x.RestrictedInStartSeconds, opt=>opt.MapFrom(x=>x.RestrictedInStartSeconds ?? -1));
			#endregion
			});
		}
	}
}
