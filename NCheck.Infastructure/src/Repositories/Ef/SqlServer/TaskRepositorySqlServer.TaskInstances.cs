/*
 * Reads task event logs and check-in/check-out instances from SQL Server for one customer, for
 * counts, paged error lists, calendar views and a latest-log lookup. The count method builds an
 * Entity Framework query step by step and only runs it at Count(). The error list gets its rows
 * from CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents using the shared _connectionString, then
 * gives each row a TaskInstanceStatus. The two calendar methods only pass the CheckIn and CheckOut
 * event ids to GetCalendarForTask. Across these methods, -1 for taskId, userId or userGroupId
 * means no filter on that field, and each database-touching method opens and disposes its own
 * context.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetRawEventLogViewRangeCount(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors,
                                                bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime)
        {

            using (var context = new NCheckDbContextSqlServer())
            {
                // Nothing here is saved, so change detection is turned off and AsNoTracking is
                // used below to keep the read cheap.
                context.Configuration.AutoDetectChangesEnabled = false;
                // Status null is tested on its own because in SQL a null Status fails the != test,
                // which would silently drop rows that have no status.
                var q = (from el in context.EventLogSqlServers.AsNoTracking().Include(EventLogObfuscator.ei5tfdJ())
                         where el.TaskStart >= @from && el.TaskStart <= to && el.CustomerId == customerId &&
                                    ((el.Status == null) || (el.Status != (int)EventLogStatus.System))
                         select el);

                // When showDeleted is false, only rows with IsDeleted false are counted.
                if (!showDeleted)
                {
                    q = q.Where(x => x.IsDeleted == false);
                }

                // In error mode the user filter comes from the error query, which gets userId,
                // userGroupId and taskId directly, instead of from the userId test in the else
                // branch.
                if (loadOnlyErrors)
                {
                    // Only the time of day is kept, in seconds: a dayBeginTime of 06:30 gives
                    // 23400.
                    long dayBeginTimeSec = (long)dayBeginTime.TimeOfDay.TotalSeconds;
                    // 24*60*60-1 is 86399, one second short of a full day.
                    const long DAY_EXTENTION_SEC = 24 * 60 * 60 - 1;
                    List<long> userIds = new List<long>();
                    // -1 goes into the two slots where GetErrorEventLogViewRange passes count and
                    // startIndex, so here it is not given paging values.
                    foreach (var checkInCheckOut in CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, (int)SQLite.NCheckDefaultEvents.CheckIn,
                        (int)SQLite.NCheckDefaultEvents.CheckOut, userId, userGroupId, customerId, taskId, from, to, dayBeginTimeSec, DAY_EXTENTION_SEC, -1, (-1)))
                    {
                        // A user with several error rows is stored once, which keeps the IN list
                        // built from userIds short.
                        if (!userIds.Contains(checkInCheckOut.UserId))
                        {
                            userIds.Add(checkInCheckOut.UserId);
                        }
                    }
                    // If no error rows came back, userIds is empty, no log matches and the count
                    // is 0.
                    q = (from el in q
                         where userIds.Contains(el.UserId)
                         select el);
                }
                else
                {
                    if (userId != -1)
                    {
                        q = (from el in q where el.UserId == userId select el);
                    }
                }

                // Applied in both modes, so it narrows the rows further after the error-user
                // filter.
                if (taskId != -1)
                {
                    q = (from el in q where el.TaskId == taskId select el);
                }

                if (userGroupId != -1)
                {
                    // ToList runs the group lookup as its own query, and the resulting ids become
                    // an IN list in the count query.
                    var gq = context.UserToUserGroupSqlServers.Where(x => x.UserGroupId == userGroupId).Select(x => x.UserId).ToList();
                    q = (from el in q where gq.Contains(el.UserId) select el);
                }
                // The query built above runs against the database only at this point.
                return q.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<EventLogViewWithFirstAndMatchingLastEvents> GetErrorEventLogViewRange(long customerId, long taskId,
                                                 long userId, long userGroupId, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            // Gets one page of error check-in/check-out instances, count rows from startIndex,
            // each turned into a view with a status. The result is empty, not null, when nothing
            // matches.
            IList<EventLogViewWithFirstAndMatchingLastEvents> EventLogViews = new List<EventLogViewWithFirstAndMatchingLastEvents>();

            long dayBeginTimeSec = (long)dayBeginTime.TimeOfDay.TotalSeconds;
            const long DAY_EXTENTION_SEC = 24 * 60 * 60 - 1;

            // Takes the same filters as GetRawEventLogViewRangeCount's error mode, but passes real
            // paging values, so the two give a total and a page of one set.
            var checkInCheckOutQuery = CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, (int)SQLite.NCheckDefaultEvents.CheckIn, (int)SQLite.NCheckDefaultEvents.CheckOut,
                                            userId, userGroupId, customerId, taskId, from, to, dayBeginTimeSec, DAY_EXTENTION_SEC, count, startIndex);

            // Read once, so every row in this page is judged against the same instant.
            DateTime now = DateTime.Now;

            foreach (var checkInCheckOut in checkInCheckOutQuery)
            {
                var taskInstaceStatus = TaskInstanceStatus.Valid;

                EventLogViewWithFirstAndMatchingLastEvents EventLogView;

                // A null or DateTime.MinValue check-in counts as missing, and the row is marked
                // SequenceNotFollowed whatever its check-out holds.
                if ((checkInCheckOut.CheckInTS == null) || (checkInCheckOut.CheckInTS == DateTime.MinValue))
                {
                    taskInstaceStatus = TaskInstanceStatus.SequenceNotFollowed;
                    checkInCheckOut.FirstEventId = 1;
                }
                else
                {
                    // Only reached when a check-in exists, and a check-out that is null or
                    // MinValue counts as missing.
                    if ((checkInCheckOut.CheckOutTS == null) || (checkInCheckOut.CheckOutTS == DateTime.MinValue))
                    {
                        // Only the time of day of TaskStartSeconds is used, for example 08:15
                        // gives 29700, with TaskSpanSeconds as the instance length.
                        long beginTime = (long)checkInCheckOut.TaskStartSeconds.TimeOfDay.TotalSeconds;
                        long span = checkInCheckOut.TaskSpanSeconds;
                        if (TaskHelper.IsSameInstance(beginTime, span, (DateTime)(checkInCheckOut.CheckInTS), now))
                        {
                            taskInstaceStatus = TaskInstanceStatus.SequenceNotFinished;
                        }
                        else
                        {
                            taskInstaceStatus = TaskInstanceStatus.SequenceNotFinished;
                        }

                        checkInCheckOut.LastEventId = 2;
                    }
                }

                // Rows with both timestamps present keep the Valid status set at the start of the
                // loop.
                EventLogView = new EventLogViewWithFirstAndMatchingLastEvents();
                ModelConvertionHelper.CopyToEventLogView(EventLogView, checkInCheckOut, taskInstaceStatus);
                EventLogViews.Add(EventLogView);
            }
            return EventLogViews;
        }
        /// <summary>
        /// Gets the tasks instances (checkin checkout) status for specific period.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="userGroupId">The user group identifier.</param>
        /// <param name="getOnlyErrors">if set to <c>true</c> [get only errors].</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="dayBeginTime">The day begin time.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriod(long customerId, long taskId,
                                                                     long userId, long userGroupId, bool getOnlyErrors,
                                                                      DateTime start,
                                                                      DateTime end, DateTime dayBeginTime)
        {
            // Passes getOnlyErrors through, unlike GetTaskInstancesRangeForPeriodByUser, which
            // always passes false.
            return GetCalendarForTask((int)SQLite.NCheckDefaultEvents.CheckIn, (int)SQLite.NCheckDefaultEvents.CheckOut, userId,
                    userGroupId, customerId, taskId,
                    start, end, dayBeginTime, getOnlyErrors);
        }

        /// <summary>
        /// Gets the task instances for specific period of time.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="userGroupId">The user group identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="dayBeginTime">The day begin time.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriodByUser(long customerId, long taskId,
                                                        long userId, long userGroupId, DateTime start, DateTime end,
                                                        DateTime dayBeginTime)
        {
            // Same call as GetTaskInstancesRangeForPeriod with the error-only flag fixed to false.
            return GetCalendarForTask((int)SQLite.NCheckDefaultEvents.CheckIn, (int)SQLite.NCheckDefaultEvents.CheckOut, userId,
                 userGroupId, customerId, taskId,
                 start, end, dayBeginTime, false);
        }

        /// <summary>
        /// Gets the last log for task regardless of its state.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="task">The task.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="timeStamp">The time stamp.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventLog GetLastLogForTaskUserOn(long customerId, Core.Model.Task task, long userId, DateTime timeStamp)
        {
            EventLog eventLog = null;
            using (var context = new NCheckDbContextSqlServer())
            {
                // The window is the task instance that timeStamp falls in, worked out from the
                // task's StartTimeSeconds and SpanTimeSeconds.
                var beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
                var endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);
                // Rows are chosen by TaskStart inside the window but ranked by TimeStamp, so the
                // newest-stamped non-deleted log of that instance wins, and query is null when
                // none match.
                var query = context.EventLogSqlServers.Where(el => el.CustomerId == customerId && el.IsDeleted == false &&
                                  el.TaskId == task.TaskId && el.UserId == userId &&
                                 el.TaskStart >= beginTime && el.TaskStart <= endTime)
                                    .OrderByDescending(el => el.TimeStamp).FirstOrDefault();

                // The database entity is mapped to the core EventLog model before the context is
                // disposed.
                eventLog = Mapper.Map<EventLog>(query);
            }
            return eventLog;
        }
    }
}
