/*
 * Works out, for a user's new log entry at a given time, which task it belongs to, when that task
 * started and which of the supplied events to record. ResolveTaskAndEvent first tries to continue
 * the task of the user's previous log, using GetTask, IsAfterCheckOut and the task's restriction
 * window. If that fails, it falls back to the shifts a query returns for that time. The other
 * helpers filter task-to-group rows by schedule, compute seconds to a task's end and look up group
 * names. Each database helper opens its own short-lived context and reads its results before
 * disposing it.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// eventList must hold at least one event, because its first and last entries are read. The
        /// outputs keep their defaults (no task, no event, DateTime.MaxValue) only when neither the
        /// previous log nor the shift query yields a match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ResolveTaskAndEvent(long userId, User user, DateTime timeStamp, List<Event> eventList, out TaskSqlServer taskSqlServer, out Event evnt, out DateTime startOfTask, out EventLogSqlServer prevEvent)
        {
            taskSqlServer = null;
            evnt = null;
            // MaxValue marks that no start was found; the caller gets it back when no shift is
            // selected.
            startOfTask = DateTime.MaxValue;
            bool isInsideOrBehindTask = false;
            bool isBeforeTaskStart = false;
            // prevEvent is also an out value, so the caller receives the same log that drives the
            // decisions below.
            prevEvent
                = GetPreviousLogForUserSqlServer(userId, user.UserId, timeStamp);
            bool isOutsideRestrictedTime = false;
            if (prevEvent != null)
            {
                var refereedTaskSqlServer = GetTask(prevEvent.TaskId);
                // The previous log counts as an open task only if its task still exists and it was
                // written with the first event of the list; otherwise resolution falls through to
                // the shift lookup.
                if (refereedTaskSqlServer != null
                    && prevEvent.EventId == eventList.First().EventId)
                {
                    // When the Strict setting is on, the previous task is continued without a time
                    // check, and the RestrictOut window below is skipped.
                    var isAfterCheckOut = IsAfterCheckOut();
                    isInsideOrBehindTask = TaskHelper.IsInsideOrBehindTaskInstance(prevEvent.TaskStart, prevEvent.TaskSpanSeconds.Value, timeStamp);
                    if (isAfterCheckOut || isInsideOrBehindTask)
                    {
                        if (!isAfterCheckOut)
                        {
                            if (refereedTaskSqlServer.RestrictOut)
                            {
                                // The window is anchored on the day the task ends: TaskStart
                                // Monday 22:00 with SpanSeconds 28800 gives Tuesday.
                                // RestrictedOutStartSeconds 21600 and RestrictedOutEndSeconds 7200
                                // then give Tuesday 06:00 to 08:00, since the end is the start
                                // plus that second value.
                                DateTime day = prevEvent.TaskStart.AddSeconds(refereedTaskSqlServer.SpanSeconds ?? 0).Date;

                                DateTime restrictedStartTime = day.Date.AddSeconds((long)refereedTaskSqlServer.RestrictedOutStartSeconds);
                                DateTime restrictedEndTime = restrictedStartTime.AddSeconds((long)refereedTaskSqlServer.RestrictedOutEndSeconds);
                                // Both bounds are inclusive. A stamp at 09:00 in that example
                                // lands here, so the task is not continued, and isBeforeTaskStart
                                // later keeps the first event.
                                if (timeStamp > restrictedEndTime || timeStamp < restrictedStartTime)
                                {
                                    isOutsideRestrictedTime = true;
                                    isBeforeTaskStart = true;
                                }
                            }
                        }
                        if (!isOutsideRestrictedTime)
                        {
                            // Continuing the previous task keeps its original start and returns
                            // before any shift lookup.
                            taskSqlServer = refereedTaskSqlServer;
                            evnt = eventList.Last();
                            startOfTask = prevEvent.TaskStart;
                            return;
                        }
                    }
                }
            }
            evnt = eventList.First(); //if checkin not set checkin.
            // Fallback path: the shifts the query returns for the user at this time.
            var selections = CheckInCheckOutQrySqlServer.ExecuteSelectInShift(_connectionString, user.UserId, timeStamp);

            ShiftSelectionQryResult selected = null;
            if (selections.Count > 0)
            {
                // A shift whose start and end enclose the stamp is preferred. If none does, the
                // first row returned is taken, so the query's row order decides.
                selected = selections?.FirstOrDefault(i =>
                IsBetweenRestrictedTimeInClause(i.ShiftStart, i.ShiftEnd, timeStamp));
            }
            if (selected == null)
            {
                selected = selections?.FirstOrDefault();
            }

            if (selected != null)
            {
                startOfTask = selected.ShiftStart;
                // The task is read by the shift's id; if no row matches, taskSqlServer stays null
                // while startOfTask is already set.
                using (var db = new NCheckDbContextSqlServer())
                {
                    db.Configuration.AutoDetectChangesEnabled = false;
                    taskSqlServer = (from tk in db.TaskSqlServers
                              where tk.TaskId == selected.ShiftId
                        select tk).FirstOrDefault();
                }
                // The last event is used only when the previous log was the first event for this
                // same shift start and was not just rejected by the restriction window; otherwise
                // the first event stays.
                if (prevEvent != null
                     && prevEvent.TaskStart == startOfTask
                      && prevEvent.EventId == eventList.First().EventId
                     && !isBeforeTaskStart)
                {
                    evnt = eventList.Last();
                }
            }
        }

        // The form the shift selection calls it in (a shift row has its start and end, not a task):
        // the time stamp lies within the shift, both bounds inclusive.
        static bool IsBetweenRestrictedTimeInClause(DateTime shitstart, DateTime shiftEnd, DateTime timeStamp)
        {
            return timeStamp >= shitstart && timeStamp <= shiftEnd;
        }

        /// <summary>
        /// The stamp's own date anchors the window: RestrictedInStartSeconds 28800 and
        /// RestrictedInEndSeconds 3600 give 08:00 to 09:00 that day. The result is true only when
        /// shitstart falls within it, both ends inclusive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool IsBetweenRestrictedTimeInClause(DateTime shitstart, TaskSqlServer task, DateTime timeStamp)
        {
            var ret = true;
            var restrictInStart = timeStamp.Date.AddSeconds((long)task.RestrictedInStartSeconds);
            var restrictInEnd = restrictInStart.AddSeconds((long)task.RestrictedInEndSeconds);
            if (shitstart < restrictInStart || shitstart > restrictInEnd)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the STARTTIMEOFDAY setting row for customer 1 exists and its
        /// value equals Strict, ignoring case; a missing row gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool IsAfterCheckOut()
        {
            using (var db = new NCheckDbContextSqlServer())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                var startDayString = SettingsEnum.STARTTIMEOFDAY.ToString();
                var setting = (from settings in db.SettingsSqlServers
                                 where settings.CustomerId == 1 &&
                                 settings.SettingsKey == startDayString
                              select settings)
                                        . FirstOrDefault();
                if (setting != null)
                {
                    if (setting.SettingsValue.Equals(ShiftSelectionEnum.Strict.ToString(), System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new list, in input order, of the rows whose schedule permits the given date; a
        /// null SheduleFlag is treated as 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IList<TaskToUserGroupSqlServer> FilterUsingSheduleSessions(DateTime dateTime, IList<TaskToUserGroupSqlServer> list)
        {
            var returnList = new List<TaskToUserGroupSqlServer>();
            foreach (var item in list)
            {
                var ttug = new TaskToUserGroupShedule();
                ttug.SheduleFlag = item.SheduleFlag ?? 0;
                ttug.SheduleString = item.SheduleString;
                if (ttug.IsDayPermitted(dateTime))
                {
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Counts the seconds from timeStamp to the task's end. The start is StartSeconds into the
        /// stamp's date, moved by addDays, and the end is that plus SpanSeconds; taskRealDate
        /// returns the moved start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        long CalculateTimeSpan(TaskToUserGroupSqlServer taussql, DateTime timeStamp, int addDays, bool isContinueLogFromPreviousDayShift, out DateTime taskRealDate)
        {
            var taskstart = timeStamp.Date.AddSeconds(taussql.TaskSqlServer.StartSeconds);
            taskRealDate = taskstart.AddDays(addDays);
            var timespan = (long)(taskRealDate.AddSeconds((long)taussql.TaskSqlServer.SpanSeconds) - timeStamp).TotalSeconds;

            // A negative span means the end has passed. With StartSeconds 28800, SpanSeconds 3600,
            // a stamp at 10:00 and addDays 0, the span is -3600. When continuing from the previous
            // day's shift this becomes 3600; otherwise a week minus addDays days is added, giving
            // 601200.
            if (timespan < 0)
            {
                if (addDays == 0 && isContinueLogFromPreviousDayShift)
                {
                    timespan = Math.Abs(timespan);
                }
                else
                {
                    timespan = timespan + (86400 * (7 - addDays));
                }
            }
            return timespan;
        }

        /// <summary>
        /// Keeps the task links of every group the user belongs to, when they are not
        /// time-restricted or when applicableTime lies between startTime and endTime inclusive.
        /// TaskSqlServer is included and the list materialized inside the context, so
        /// CalculateTimeSpan can read taussql.TaskSqlServer afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IList<TaskToUserGroupSqlServer> GetAllTasksForTheUser(long userId, DateTime applicableTime)
        {
            using (var db = new NCheckDbContextSqlServer())
            {
                db.Configuration.AutoDetectChangesEnabled = false;

                // Left unexecuted so Contains below folds it into the main query as a subquery.
                var queryUserGroup = (from userGroupIds in db.UserToUserGroupSqlServers
                                      where userGroupIds.UserId == userId
                                      select userGroupIds.UserGroupId);


                return (from tasksShiftId in db.TaskToUserGroupSqlServers.Include("TaskSqlServer")
                        where queryUserGroup.Contains(tasksShiftId.UserGroupId)
                        where tasksShiftId.timeRestricted == false ||
                              (tasksShiftId.startTime <= (DateTime?)applicableTime && tasksShiftId.endTime >= (DateTime?)applicableTime)
                        select tasksShiftId).ToList();
            }
        }

        /// <summary>
        /// Returns the names of groups that both link to the task and contain the user. Any
        /// exception is logged and turned into null, so callers must tell null apart from an empty
        /// list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IList<string> GetUserGroupNamesForUser(long taskId, long userId)
        {
            try
            {
                using (var db = new NCheckDbContextSqlServer())
                {
                    db.Configuration.AutoDetectChangesEnabled = false;

                    var queryUserGroup = (from task in db.TaskToUserGroupSqlServers
                                          where task.TaskId == taskId
                                          select task.UserGroupId);

                    return (from userGroupProjectId in
                                db.UserToUserGroupSqlServers.Include("UserGroupSqlServer")
                            where queryUserGroup.Contains(userGroupProjectId.UserGroupId) && userGroupProjectId.UserId == userId
                            select userGroupProjectId.UserGroupSqlServer.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null when no task has that id; FirstOrDefault runs the query before the context
        /// is disposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        TaskSqlServer GetTask(long taskId)
        {
            using (var db = new NCheckDbContextSqlServer())
            {
                return (from shift in db.TaskSqlServers
                        where shift.TaskId == taskId
                        select shift).FirstOrDefault();
            }
        }
    }
}
