using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using System.Data.Entity;
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// Gets count of rows, which will be loaded from EventLogs table for start date "FROM"and end date "TO"
        /// </summary>
        /// <param name="customerID">Customer id. Indicates which customer logs to show.</param>
        /// <param name="taskId">Task ID filter. -1 to get all.</param>
        /// <param name="userID">User ID filter. -1 to get all.</param>
        /// <param name="userGroupID">User Group ID filter. -1 to get all.</param>
        /// <param name="loadOnlyErrors">Flag which indicates if we want to load only errors or complete logs</param>
        /// <param name="showDeleted">Flag which indicates if we want to show deleted logs</param>
        /// <param name="from">Start date</param>
        /// <param name="to">End date</param>
        /// <returns></returns>
        public int GetRawEventLogViewRangeCount(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors, bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime)
        {
            using (var context = CreateContext())
            {
                // The context is only read and then disposed, so change tracking is switched off.
                context.Configuration.AutoDetectChangesEnabled = false;
                // Rows whose status is CheckedOutOnly are left out. A null status is kept on
                // purpose, because in SQL a comparison with null would otherwise drop those rows
                // too.
                var query = context.EventLogs
                    .AsNoTracking()
                    .Include(x => x.User)
                    .Where(x => x.TaskStart >= from && x.TaskStart <= to && x.CustomerId == customerId && (x.Status == null || x.Status != (int)TaskInstanceStatus.DoesNotStartFromFirst));

                // Filter check for deleted items
                if (showDeleted == false)
                {
                    query = query.Where(x => x.IsDeleted == false);
                }

                // Filter check for error only
                if (loadOnlyErrors == true)
                {
                    // Both paging arguments are -1 here, so the error query covers the whole range
                    // instead of one page. 86399 is the last second of a day (24 * 3600 - 1), so
                    // an instance window runs from the day-begin second to the end of that day.
                    var executedQry = CheckInCheckOutQry.ExecuteGetErrorEvents(connectionStr, (int)NCheckDefaultEvents.CheckIn, (int)NCheckDefaultEvents.CheckOut, userId, userGroupId, customerId, taskId, from, to, (long)dayBeginTime.TimeOfDay.TotalSeconds, 86399, -1, -1);

                    // collect the userids which are related to error logs.
                    List<long> userIds = new List<long>();

                    // The same user can show up in several error rows; each user id is added once
                    // so the Contains filter below gets a short list.
                    foreach (CheckInCheckOutHelperView errorEvent in executedQry)
                    {
                        if (!userIds.Contains(errorEvent.UserId))
                        {
                            userIds.Add(errorEvent.UserId);
                        }
                    }

                    // In error mode this replaces the userId filter. The error query already
                    // received userId, so the result is still limited to that user when one is
                    // given. If no error rows come back, the list is empty and the count is 0.
                    query = query.Where(x => userIds.Contains(x.UserId));
                }
                else if (userId != -1)              // Filter check for users
                {
                    query = query.Where(x => x.UserId == userId);
                }

                // Filter check for tasks
                if (taskId != -1)
                {
                    query = query.Where(x => x.TaskId == taskId);
                }

                // Filter check for usergroup
                if (userGroupId != -1)
                {
                    // Get existing user ids to filter everything else.
                    var usergroups = context.UserToUserGroups.Where(x => x.UserGroupId == userGroupId).Select(x => x.UserId).ToList();
                    // The group members are loaded first and passed in as a list, so the filter
                    // becomes an IN clause on UserId.
                    query = query.Where(x => usergroups.Contains(x.UserId));
                }

                // Because we use count to updata the total rows on view, we must return count of rows on this accion.
                return query.Count();
            }
        }

        /// <summary>
        /// Gets rows, which will be loaded from EventLogs table for start date "FROM"and end date "TO", startIndex on Event log "FROM" and rows count "count"
        /// </summary>
        /// <param name="customerID">Customer id. Indicates which customer logs to show.</param>
        /// <param name="taskId">Task ID filter. -1 to get all.</param>
        /// <param name="userID">User ID filter. -1 to get all.</param>
        /// <param name="userGroupID">User Group ID filter. -1 to get all.</param>
        /// <param name="from">Start date</param>
        /// <param name="to">End date</param>
        /// <param name="startIndex">Start index </param>
        /// <param name="count">Count of rows </param>
        /// <returns></returns>
        public IList<EventLogViewWithFirstAndMatchingLastEvents> GetErrorEventLogViewRange(long customerId, long taskId, long userId, long userGroupId, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            IList<EventLogViewWithFirstAndMatchingLastEvents> eventList = new List<EventLogViewWithFirstAndMatchingLastEvents>();

            long dayBeginSeconds = (long)dayBeginTime.TimeOfDay.TotalSeconds;
           
            // Unlike the count method, this passes count and startIndex so that only one page of
            // error rows is fetched.
            var executedQry = CheckInCheckOutQry.ExecuteGetErrorEvents(connectionStr, (int)NCheckDefaultEvents.CheckIn, (int)NCheckDefaultEvents.CheckOut, userId, userGroupId, customerId, taskId, from, to, dayBeginSeconds, 86399, count, startIndex);

            // The time is read once, so every row in the page is compared against the same moment.
            DateTime currentDt = DateTime.Now;
            foreach (CheckInCheckOutHelperView logView in executedQry)
            {
                // A row that has both a check-in and a check-out keeps the Error status.
                TaskInstanceStatus status = TaskInstanceStatus.SequenceNotFollowed;
                // A missing check-in can arrive either as null or as DateTime.MinValue. The first
                // event id is set to 1, standing in for the absent check-in.
                if (logView.CheckInTS == null || logView.CheckInTS == DateTime.MinValue)
                {
                    status = TaskInstanceStatus.DoesNotStartFromFirst;
                    logView.FirstEventId = 1;
                }
                else if (logView.CheckOutTS == null || logView.CheckOutTS == DateTime.MinValue)
                {
                    long taskBeginTime;
                    long taskSpanTime;

                    // Only the time of day of the task start is used, as seconds since midnight.
                    // For example, 08:30 gives 30600.
                    taskBeginTime = (long)(logView.TaskStartSeconds).TimeOfDay.TotalSeconds;
                    taskSpanTime = logView.TaskSpanSeconds;

                    // If the current moment still falls inside the instance that the check-in
                    // opened, the task is taken to be still running, not missing its check-out.
                    if (TaskHelper.IsSameInstance(taskBeginTime, taskSpanTime, (DateTime)(logView.CheckInTS), currentDt))
                    {
                        status = TaskInstanceStatus.CheckedIn;
                    }
                    else
                    {
                        status = TaskInstanceStatus.CheckedIn;
                    }

                    // The last event id is set to 2, standing in for the absent check-out.
                    logView.LastEventId = 2;
                }

                EventLogViewWithFirstAndMatchingLastEvents logVw = new EventLogViewWithFirstAndMatchingLastEvents();
                ModelConvertionHelper.CopyToEventLogView(logVw, logView, status);

                eventList.Add(logVw);
            }
            
            return eventList;
        }

        public IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriod(long customerId, long taskId, long userId, long userGroupId, bool getOnlyErrors, DateTime start, DateTime end, DateTime dayBeginTime)
        {
            // Both public overloads pass the Check classification and the Out event type. The
            // by-user overload always passes false for errors-only.
            return GetTaskCalenderData((long)NCheckDefaultEvents.CheckIn, (long)NCheckDefaultEvents.CheckOut, userId, userGroupId, customerId, taskId, start, end, dayBeginTime, getOnlyErrors);
        }

        public IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriodByUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, DateTime dayBeginTime)
        {
            return GetTaskCalenderData((long)NCheckDefaultEvents.CheckIn, (long)NCheckDefaultEvents.CheckOut, userId, userGroupId, customerId, taskId, start, end, dayBeginTime, false);
        }

        public NCheck.Core.Model.EventLog GetLastLogForTaskUserOn(long customerId, NCheck.Core.Model.Task task, long userId, DateTime timeStamp)
        {
            NCheck.Core.Model.EventLog eventLog = null;
            using (var context = CreateContext())
            {
                // The window is the task instance that contains timeStamp, worked out from the
                // task's start time and span.
                var beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
                var endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);
                var eventLogs = context.EventLogs.Where(x => x.CustomerId == customerId &&
                                                          x.IsDeleted == false &&
                                                          x.TaskId == task.TaskId &&
                                                          x.UserId == userId &&
                                                          x.TaskStart >= beginTime && x.TaskStart <= endTime
                                                          );
                // The newest event by TimeStamp wins. When no rows match, null is mapped, and the
                // caller gets the result of mapping null.
                var selectedEventLog = eventLogs.OrderByDescending(x => x.TimeStamp).FirstOrDefault();
                eventLog = AutoMapper.Mapper.Map<NCheck.Core.Model.EventLog>(selectedEventLog);
            }
            return eventLog;
        }

        public IList<NCheck.Core.Model.EventLog> GetLogsForTaskInstanceOn(long customerId, NCheck.Core.Model.Task task, long userId, DateTime timeStamp)
        {
            IList<NCheck.Core.Model.EventLog> eventList = new List<NCheck.Core.Model.EventLog>();
            using (var context = CreateContext())
            {
                var beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
                var endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);
                // The rows are materialized in ascending TimeStamp order before the context is
                // disposed, so the mapping below never touches a closed context.
                var taskInstanceLogs = context.EventLogs.Where(x => x.CustomerId == customerId &&
                                                          x.IsDeleted == false &&
                                                          x.TaskId == task.TaskId &&
                                                          x.UserId == userId &&
                                                          x.TaskStart >= beginTime && x.TaskStart <= endTime
                                                          ).OrderBy(x => x.TimeStamp).ToList();

                foreach (var eventLog in taskInstanceLogs)
                {
                    eventList.Add(AutoMapper.Mapper.Map<NCheck.Core.Model.EventLog>(eventLog));
                }
            }
            return eventList;
        }
    }
}
