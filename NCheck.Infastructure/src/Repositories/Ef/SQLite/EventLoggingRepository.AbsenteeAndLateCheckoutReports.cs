/*
 * Builds two attendance reports on the event logging repository: absentees and late checkouts.
 * GetAbsenteeReport walks each matching user day by day, asks CheckInCheckOutQry for that day's
 * scheduled shifts, and adds a row for each shift with no non-deleted event log starting that day.
 * GetLateCheckoutReport fetches each user's check-in/check-out rows once for the whole range,
 * splits them by day and task, and keeps the latest checkout when it falls at or after the shift
 * end. Both lists are sorted by date before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using System.Data;
using System.Data.SqlClient;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
	public partial class EventLoggingRepository : IEventLoggingRepository
	{
		#region Report 15 - Absentee Report

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<ReportAbsenteeView> GetAbsenteeReport(long customerId, long userId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
		{
			string connectionString = _connectionString;
			var result = new List<ReportAbsenteeView>();

			using (var ctx = GetDbContext())
			{
				// All tasks are loaded once so shift names can be looked up in memory for every
				// absent row.
				var tasks = ctx.Tasks.ToList();

				ctx.Configuration.AutoDetectChangesEnabled = false;

				var users = new List<User>();
				IQueryable<User> query = ctx.Users.Include("UserToUserGroups");
				// The user with id 1 is always left out of the report.
				query = query.Where(p => p.UserId != 1);
				// A value of -1 means no filter, here and for userGroupId and taskId.
				if (userId != -1)
				{
					query = query.Where(p => p.UserId == userId);
				}

				if (userGroupId != -1)
				{
					query = query.Where(p => p.UserToUserGroups.Any(e => e.UserGroupId == userGroupId));
				}

				// The query runs here, and each user is copied into a new User holding only the
				// fields the report rows need.
				var query2 = query.AsEnumerable().Select(p => new User { UserId = p.UserId, LoginName = p.LoginName, FirstName = p.FirstName, LastName = p.LastName, StringField1 = p.StringField1 }).ToList();
				foreach (var user in query2)
				{
					var currentBeginDay = start;

					while (currentBeginDay <= end)
					{
						// The window closes one second before the next day begins: 00:00 gives
						// 23:59:59, and a start of 08:00 gives 07:59:59 the next day.
						var currentEndDay = currentBeginDay.AddDays(1).AddSeconds(-1);
						// find shifts based on user and date
						var data = CheckInCheckOutQry.ExecuteSelectInShift(connectionString, user.UserId, currentBeginDay)?.Where(s => s.ShiftId > 1);

						if (taskId != -1)
							data = data?.Where(s => s.ShiftId == taskId);

						// absent users will not return any shift information here
						if (data != null)
							foreach (var s in data)
							{
								// find eventlog in specified date
								var countEventLogsNotNull = ctx.EventLogs.AsNoTracking().
									Count(e => e.UserId == user.UserId
										&& e.TaskId == s.ShiftId
										&& e.TaskStart >= (currentBeginDay)
										&& e.TaskStart <= (currentEndDay)
										&& e.IsDeleted == false);

								// No matching event log for this shift in the window means the
								// user counts as absent for it.
								if (countEventLogsNotNull < 1)
								{
									// user is absent
									var r = new ReportAbsenteeView
									{
										AbsentDate = currentBeginDay,
										EmployeeCode = user.StringField1,
										UserId = user.UserId,
										FullName = string.Format("{0} {1}", user.FirstName, user.LastName),
										LoginName = user.LoginName,
										ShiftId = s.ShiftId,
										ShiftName = tasks.FirstOrDefault(t => t.TaskId == s.ShiftId)?.Description
									};
									result.Add(r);
								}
							}

						currentBeginDay = currentBeginDay.AddDays(1);
					}

				}

			}

			// OrderBy is stable, so rows on the same date keep their per-user order.
			result = result.OrderBy(r => r.AbsentDate).ToList();

			return result;
		}

		#endregion

		#region Report 16 - Late Checkout Report

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<ReportLateCheckoutView> GetLateCheckoutReport(long customerId, long userId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
		{
			var returnVal = new List<ReportLateCheckoutView>();
			var users = GetUsers(userGroupId, userId);
			var tasks = GetAllDayTasks();

			string connectionString = _connectionString;
			// assume all customer has checkout workflow

			if (start != end || start == start.Date)
			{
				// When the range spans several days, or is a single day given as the same midnight
				// date, end is pushed to 23:59:59 of its last day so that day's check-ins are
				// included; any other single-instant range (start == end) is left as is.
				end = end.AddDays(1);
				// Example: an end of midnight becomes 23:59:59 of that same day.
				end = end.AddSeconds(-1);
			}

			foreach (var u in users)
			{
				// One query per user covers the whole range; the rows are split by day in memory
				// below.
				var data = CheckInCheckOutQry.ExecuteSelect(connectionString, 1, 2, u.UserId, userGroupId, customerId, taskId, start, end, -1, -1);

				var currentBeginDay = start;

                while (currentBeginDay <= end)
				{
					DateTime nextDayStart = currentBeginDay.AddDays(1);
					// The day window is half-open, and rows with a null CheckOutTS fail both
					// comparisons, so they drop out.
					foreach (var x in data.Where(p => p.CheckOutTS >= currentBeginDay && p.CheckOutTS < nextDayStart).GroupBy(p => p.TaskId))
					{
						// The latest checkout per shift and day is the one measured.
						var last = x.OrderBy(p => p.CheckOutTS).LastOrDefault();

						if (last != null)
						{
							// The task must be in the list from GetAllDayTasks, or First throws
							// InvalidOperationException.
							var ent = tasks.First(p => p.TaskId == last.TaskId);
							var tmp = new ReportLateCheckoutView();
							tmp.InstanceDate = currentBeginDay;
							tmp.EmployeeCode = u.StringField1;
							tmp.UserId = u.UserId;
							tmp.FullName = string.Format("{0} {1}", u.FirstName, u.LastName);
							tmp.LoginName = u.LoginName;
                            tmp.ShiftId = ent.TaskId;
                            tmp.ShiftName = ent.Description;
                            // Example: a shift starting at 09:00 with a span of 28800 seconds and
                            // 3600 overtime seconds ends at 18:00.
                            tmp.ShiftEndTime = last.TaskStartSeconds.AddSeconds(last.TaskSpanSeconds + last.OTEndSeconds);
							tmp.CheckOutTime = last.CheckOutTS;
							// DateTime.MinValue is treated the same as a missing checkout.
							if (tmp.CheckOutTime == null || tmp.CheckOutTime == DateTime.MinValue)
							{
								tmp.CheckOutTime = null;
							}

							tmp.LateHours = null;

							if ((last.CheckOutTS != null) && (last.CheckOutTS != DateTime.MinValue))
							{
								tmp.LateHours = last.CheckOutTS.Value - (last.TaskStartSeconds.AddSeconds(last.TaskSpanSeconds + last.OTEndSeconds));
								// A checkout at 18:30 against an 18:00 end gives 0:30 and is kept;
								// an exact on-time checkout gives zero and is also kept.
								if (tmp.LateHours >= new TimeSpan(0,0,0))
								{
									returnVal.Add(tmp);
								}
							}
						}
					}

					currentBeginDay = currentBeginDay.AddDays(1);
				}
			}

			// Within a date, the largest lateness comes first.
			returnVal = returnVal.OrderBy(p => p.InstanceDate).ThenByDescending(p => p.LateHours).ToList();

			return returnVal;
		}

		#endregion

	}
}
