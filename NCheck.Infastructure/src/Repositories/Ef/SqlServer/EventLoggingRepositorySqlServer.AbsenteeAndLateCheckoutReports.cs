/*
 * Builds two per-user, per-day reports. The absentee report walks each selected user through each
 * day from start to end and asks the schedule query which shifts that user had that day. It then
 * counts the non-deleted event log rows for that shift within the day, and a shift with none
 * becomes an absentee row. The late-checkout report loads each user's check rows for the whole
 * range in one query. It then splits them by day and keeps the day's latest checkout when it is at
 * or after the shift end plus overtime. Both reports are sorted by date before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using log4net;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Issues one schedule query per user per day and one count query per scheduled shift, so
        /// the cost grows with users × days × shifts.
        /// </summary>
        public IList<ReportAbsenteeView> GetAbsenteeReport(long customerId, long userId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            List<ReportAbsenteeView> reportAbsenteeView = new List<ReportAbsenteeView>();
            using (var ctx = CreateNcheckDbContext())
            {
                // All tasks are loaded once, so a shift name is looked up in memory rather than
                // with a query per absentee row.
                var shiftList = ctx.TaskSqlServers.ToList();
                // The context is only read from here, so change detection is switched off to save
                // work.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // User 1 is always excluded; for userId and userGroupId, -1 means no filter.
                var ef = ctx.UserSqlServers.Include(x => x.UserToUserGroupSqlServers).Where(x => x.UserId != 1L);
                if (userId != -1)
                    ef = ef.Where(x => x.UserId == userId);
                if (userGroupId != -1)
                    ef = ef.Where(x => x.UserToUserGroupSqlServers.Any(y => y.UserGroupId == userGroupId));
                // Projects to User so that only these columns are fetched, and materialises the
                // list before the loop opens further queries on the same context.
                var userLookup = ef.Select(x =>
                                           new User
                                               {
                                                   UserId = x.UserId,
                                                   LoginName = x.LoginName,
                                                   FirstName = x.FirstName,
                                                   LastName = x.LastName,
                                                   StringField1 = x.StringField1
                                               }).ToList();
                
                foreach (var user in userLookup)
                {
                    var beginDay = start;
                    // The days are walked inclusively and keep start's time of day, so a start of
                    // 08:00 gives windows from 08:00 to 07:59:59 the next day.
                    while (beginDay <= end)
                    {
                        // The window ends one second before the next day begins; for example, 2
                        // Jan 00:00 gives 2 Jan 23:59:59.
                        var endDay = beginDay.AddDays(1).AddSeconds(-1);
                        var qv = CheckInCheckOutQrySqlServer.ExecuteSelectInShift(_connectionString, user.UserId, beginDay);
                        // Rows with UserId -1 (no user on the schedule row) are skipped. qv may be null, in which case the day
                        // adds nothing.
                        var list = qv?.Where(x => x.UserId != -1);
                        // A taskId of -1 keeps every scheduled shift.
                        if (taskId != -1)
                            list = list?.Where(x => x.ShiftId == taskId);

                        if (list != null)
                            foreach (var s in list)
                            {
                                var count1 = ctx.EventLogSqlServers
                                    .AsNoTracking()
                                    .Count(x =>
                                            x.UserId == user.UserId 
                                            && x.TaskId == s.ShiftId 
                                            && x.TaskStart >= beginDay 
                                            && x.TaskStart <= endDay
                                            && x.IsDeleted == false
                                            );
                                // No matching event in the window marks the user absent for that
                                // shift. ShiftName stays null if the task is missing from
                                // shiftList.
                                if (count1 < 1)
                                {
                                    var View = new ReportAbsenteeView
                                               {
                                                   EmployeeCode = user.StringField1,
                                                   UserId = user.UserId,
                                                   FullName = $"{user.FirstName} {user.LastName}",
                                                   LoginName = user.LoginName,
                                                   ShiftId = s.ShiftId,
                                                   AbsentDate = beginDay,
                                                   ShiftName =
                                                       shiftList.FirstOrDefault(x => x.TaskId == s.ShiftId)?
                                                           .Description
                                               };
                                    reportAbsenteeView.Add(View);
                                }
                            }
                        beginDay = beginDay.AddDays(1);
                    }
                }
            }
            // Sorts by date only. Rows with the same date keep the user-loop order, because LINQ
            // OrderBy is stable.
            reportAbsenteeView = reportAbsenteeView.OrderBy(x => x.AbsentDate).ToList();
            return reportAbsenteeView;
        }

        public IList<ReportLateCheckoutView> GetLateCheckoutReport(long customerId, long userId, long userGroupId,
            long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            var list = new List<ReportLateCheckoutView>();
            // The user and task lookups are loaded once, before the per-user loop.
            var userLookup = GetUsers(userGroupId, userId);
            var lookupTask = getAllTasks();

            // When start equals end at a time other than midnight, end is not stretched to the end
            // of the day, so the range is that single instant and only one day is walked.
            if (start != end || start == start.Date)
            {
                // Stretches end to the last second of its day; for example, 5 Jan 00:00 becomes 5
                // Jan 23:59:59, so the final day is fully included.
                end = end.AddDays(1).AddSeconds(-1);
            }

            foreach (var user in userLookup)
            {
                // Runs one query per user across the whole range, and the day-by-day split then
                // happens in memory.
                var query = CheckInCheckOutQrySqlServer.ExecuteSelect(_connectionString, 1, 2, user.UserId,
                    userGroupId, customerId, taskId, start, end, -1, -1);
                var beginDay = start;
                while (beginDay <= end)
                {
                    var nextDayStart = beginDay.AddDays(1);
                    // Each window is half-open, from beginDay up to but not including
                    // nextDayStart, so each row falls into exactly one day.
                    foreach (var userChecks in query.Where(x => x.TaskStartSeconds >= beginDay && x.TaskStartSeconds < nextDayStart)
                        .GroupBy(x => x.UserId))
                    {
                        // Ordering by checkout time and taking the last element selects the latest
                        // non-null checkout of the day.
                        var last = userChecks.Where(x => x.CheckOutTS != null).OrderBy(x => x.CheckOutTS)
                            .LastOrDefault();
                        if (last != null)
                        {
                            // The task must exist in lookupTask, because First throws
                            // InvalidOperationException otherwise.
                            var shiftView = lookupTask.First(x => x.TaskId == last.TaskId);
                            var view = new ReportLateCheckoutView
                            {
                                InstanceDate = beginDay,
                                EmployeeCode = user.StringField1,
                                UserId = user.UserId,
                                FullName = $"{user.FirstName} {user.LastName}",
                                LoginName = user.LoginName,
                                ShiftId = shiftView.TaskId,
                                ShiftName = shiftView.Description,
                                ShiftEndTime = last.TaskStartSeconds.AddSeconds(last.TaskSpanSeconds + last.OTEndSeconds),
                                CheckOutTime = last.CheckOutTS,
                            };
                            // DateTime.MinValue is treated as "no checkout" and is shown as null.
                            if (view.CheckOutTime == DateTime.MinValue)
                                view.CheckOutTime = null;
                            view.LateHours = null;
                            if (last.CheckOutTS != null && last.CheckOutTS != DateTime.MinValue)
                            {
                                // Lateness is the checkout time minus the task start plus span
                                // plus overtime seconds. For example, a 09:00 start with a span of
                                // 28800 and overtime of 1800 ends at 17:30, and a checkout at
                                // 18:15 gives 0:45.
                                view.LateHours = last.CheckOutTS.Value -
                                                 last.TaskStartSeconds.AddSeconds(last.TaskSpanSeconds +
                                                                                  last.OTEndSeconds);
                                // A checkout exactly at the shift end counts, with zero lateness;
                                // earlier checkouts are dropped.
                                if (view.LateHours >= new TimeSpan(0, 0, 0))
                                {
                                    list.Add(view);
                                }
                            }
                        }
                    }

                    beginDay = beginDay.AddDays(1);
                }
            }
            // Orders the rows by date, and within each date puts the latest checkouts first.
            list = list.OrderBy(x => x.InstanceDate).ThenByDescending(x => x.LateHours).ToList();
            return list;
        }
    }
}
