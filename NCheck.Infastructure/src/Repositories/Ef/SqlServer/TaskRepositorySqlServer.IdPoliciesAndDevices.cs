/*
 * Reads the event logs of one task instance and manages a task's links to id policies and devices,
 * using Entity Framework. Every method creates its own context with CreateDBDbContext and disposes
 * it before returning, so no tracked state carries over between calls. The three log methods build
 * the same instance window from the task's StartTimeSeconds and SpanTimeSeconds and filter on it
 * the same way, so the count method returns the total that the paged method slices. The attach and
 * detach methods queue all their changes and write them with a single SaveChanges.
 */
#region Using statements

using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System.Data.Entity;
using System.Runtime.CompilerServices;

#endregion

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
	public partial class TaskRepositorySqlServer : ITaskRepository
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
		public IList<EventLog> GetLogsForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp)
		{
			IList<EventLog> ret = new List<EventLog>();

			using (var ctx = CreateDBDbContext())
			{
				// TaskHelper derives the instance window around timeStamp, and the query keeps
				// rows whose TaskStart lies within it, with both bounds inclusive.
				DateTime beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
				DateTime endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);

				// Rows with IsDeleted set are excluded, and results are ordered by TimeStamp
				// rather than by TaskStart.
				IOrderedQueryable<EventLogSqlServer> logs = ctx.EventLogSqlServers.Where(p => p.CustomerId == customerId &&
																							  p.IsDeleted == false &&
																							  p.TaskId == task.TaskId &&
																							  p.UserId == userId &&
																							  p.TaskStart >= beginTime &&
																							  p.TaskStart <= endTime).OrderBy(p => p.TimeStamp);

				// ToList runs the query while the context is still open, so mapping works on
				// already loaded entities.
				foreach (EventLogSqlServer log in logs.ToList())
				{
					ret.Add(Mapper.Map<EventLog>(log));
				}
			}
			
			return ret;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public IList<EventLog> GetLogsRangeForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp, int startIndex,
			int count)
		{
			IList<EventLog> ret = new List<EventLog>();

			using (var ctx = CreateDBDbContext())
			{
				DateTime beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
				DateTime endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);

				IOrderedQueryable<EventLogSqlServer> logs = ctx.EventLogSqlServers.Where(p => p.CustomerId == customerId &&
					p.IsDeleted == false &&
					p.TaskId == task.TaskId &&
					p.UserId == userId &&
					p.TaskStart >= beginTime &&
					p.TaskStart <= endTime).OrderBy(p => p.TimeStamp);

				// Paging comes after the TimeStamp ordering, so pages stay in a consistent order;
				// startIndex 20 with count 10 returns the 21st through 30th matching rows.
				foreach (EventLogSqlServer log in logs.Skip(startIndex).Take(count).ToList())
				{
					ret.Add(Mapper.Map<EventLog>(log));
				}
			}

			return ret;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public int GetLogsRangeCountForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp)
		{
			int ret = 0;

			using (var ctx = CreateDBDbContext())
			{
				DateTime beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
				DateTime endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);

				// Uses the same predicate as the paged query but no ordering, and Count is
				// evaluated by the database.
				int cnt = ctx.EventLogSqlServers.Where(p => p.CustomerId == customerId &&
					p.IsDeleted == false &&
					p.TaskId == task.TaskId &&
					p.UserId == userId &&
					p.TaskStart >= beginTime &&
					p.TaskStart <= endTime).Count();

				ret = cnt;
			}

			return ret;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool AttachIdPolicies(long taskId, IList<string> idPolicyNames)
		{
			using (var ctx = CreateDBDbContext())
			{
				// Each name, repeated ones included, becomes its own link row; an empty list adds
				// nothing and the method still returns true.
				foreach (string name in idPolicyNames)
				{
					var toPolicy = new TaskToIdPolicySqlServer()
					{
						TaskId = taskId,
						IdPolicyName = name
					};

					ctx.TaskToIdPolicySqlServers.Add(toPolicy);
				}

				// All queued rows are written in one call; if SaveChanges throws, the method does
				// not return true.
				ctx.SaveChanges();

				return true;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool DetachIdPolicies(long taskId, IList<string> idPolicyNames)
		{
			using (var ctx = CreateDBDbContext())
			{
				foreach (string name in idPolicyNames)
				{
					// Single throws when no link, or more than one link, matches the name, and
					// nothing is saved in that case.
					TaskToIdPolicySqlServer toPolicy = ctx.TaskToIdPolicySqlServers.Where(p=>p.TaskId == taskId && p.IdPolicyName == name).Single();
					ctx.TaskToIdPolicySqlServers.Remove(toPolicy);
				}

				ctx.SaveChanges();

				return true;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IdPolicy> GetIdPolicies(long taskId)
		{
			using (var ctx = CreateDBDbContext())
			{
				var idPolicies = new List<IdPolicy>();

				// The links are loaded first, so the per-link queries below run against a closed
				// reader.
				var toPolicies = ctx.TaskToIdPolicySqlServers.Where(p=>p.TaskId == taskId).ToList();

				foreach (TaskToIdPolicySqlServer toPolicy in toPolicies)
				{
					// A policy is stored as several rows sharing one Name, each row holding one
					// identification type; for example, rows P/1 and P/3 become one policy P with
					// IdTypes [1, 3].
					var dbPolicies = ctx.IdPolicySqlServers.Where(p => p.Name == toPolicy.IdPolicyName).ToList();

					// A link whose name matches no policy rows adds nothing to the result.
					if (dbPolicies.Count > 0)
					{
						var idPolicy = new IdPolicy
						{
							Name = dbPolicies.First().Name
						};

						var idTypes = new List<IdentificationType>(dbPolicies.Count);
						foreach (IdPolicySqlServer p in dbPolicies)
						{
							idTypes.Add((IdentificationType)p.IdentificationType);
						}

						idPolicy.IdTypes = idTypes;
						idPolicies.Add(idPolicy);
					}
				}

				return idPolicies;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool AttachDevices(long taskId, IList<long> deviceIds)
		{
			using (var ctx = CreateDBDbContext())
			{
				// Each id, repeated ones included, adds one link row, and an empty list still
				// saves and returns true.
				foreach(long deviceId in deviceIds)
				{
					var td = new TaskToDeviceSqlServer
						         {
							         TaskId = taskId,
							         DeviceId = deviceId
						         };
					ctx.TaskToDeviceSqlServers.Add(td);
				}

				ctx.SaveChanges();

				return true;
			}
		}
	}
}
