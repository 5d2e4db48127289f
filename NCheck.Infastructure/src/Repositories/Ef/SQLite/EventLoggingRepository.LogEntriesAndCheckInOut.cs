/*
 * Writes, soft-deletes and re-links EventLog rows, and picks the task, event and task start for a
 * new check-in or check-out entry. Logs of one user, task and customer are chained through
 * previousIndex and nextIndex, where an event-2 log points back to the log before it, and -1 means
 * no link. AddLogEntryRepeat and DeleteLog change single rows and can then call UpdateEventIndexes
 * to rebuild the chain around the changed log. GetCheckInOrOut decides from the user's last log, a
 * customer setting and a shift query, and the other helpers do schedule and time arithmetic for
 * callers.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Adds a mapped copy of log to the context and returns true on every path that completes.
        /// SaveChanges is called in stages because newLog.EventLogId is only read after the first
        /// save and is then written into other rows' nextIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean AddLogEntryRepeat(NCheckDbContext context, EventLog log, out long newLogId, EventLog previousLog, Boolean isTaskCheck, Boolean nextVerified)
        {
            EventLog previousLogLocalInstance = null;

            EventLog newLog = Mapper.Map<EventLog>(log);
            context.EventLogs.Add(newLog);

            if (log.EventId == 2)
            {
                if (previousLog != null)
                {
                    if (previousLog.EventId != 2)
                    {
                        // Only one log that points back at previousLog is cleared, so that the new
                        // log can take over that link.
                        previousLogLocalInstance = context.EventLogs.FirstOrDefault(a => a.previousIndex == previousLog.EventLogId);
                        if (previousLogLocalInstance != null)
                        {
                            previousLogLocalInstance.previousIndex = -1;
                        }

                        newLog.previousIndex = previousLog.EventLogId;
                    }
                }
            }

            // newLogId is read after this save, so the later steps that store it in nextIndex get
            // the saved id.
            context.SaveChanges();
            newLogId = newLog.EventLogId;

            if (log.EventId == 2)
            {
                if (previousLog != null)
                {
                    // With nextVerified, previousLog is soft-deleted and the log whose nextIndex
                    // pointed at it is re-pointed to the new log. This replaces any previousIndex
                    // set before the first save.
                    if (nextVerified)
                    {
                        // possibly found new next log to merge with
                        EventLog connectionLog = context.EventLogs.First(a => a.EventLogId == previousLog.EventLogId);

                        connectionLog.IsDeleted = true;
                        var nextLog = context.EventLogs.FirstOrDefault(a => a.nextIndex == connectionLog.EventLogId);
                        if (nextLog != null)
                        {
                            nextLog.nextIndex = newLogId;
                            newLog.previousIndex = nextLog.EventLogId;
                        }
                    }
                    else if (previousLog.EventId != 2)
                    {
                        var connectionLog = context.EventLogs.First(a => a.EventLogId == previousLog.EventLogId);
                        connectionLog.nextIndex = newLogId;

                        newLog.previousIndex = connectionLog.EventLogId;
                    }

                    context.SaveChanges();
                }
            }

            if (log.EventId == 1)
            {
                if (previousLog != null)
                {
                    if (nextVerified)
                    {
                        // The replaced log is soft-deleted and its forward link, when set, moves
                        // to the new log.
                        var connectionLog = context.EventLogs.First(a => a.EventLogId == previousLog.EventLogId);
                        connectionLog.IsDeleted = true;
                        if(connectionLog.nextIndex != -1L)
                        {
                           newLog.nextIndex = connectionLog.nextIndex;
                        }
                        context.SaveChanges();

                    }
                }
            }

            // Rebuilds the indexes of all logs near newLog, which can override the links set
            // above.
            if (isTaskCheck)
            {
                UpdateEventIndexes(context, newLog);
            }

            // A ChangedFrom of null or -1 means no data rows are moved.
            if (log.ChangedFrom != null)
            {
                if (log.ChangedFrom != -1)
                {
                    UpdateEventLogDataId(context, (long)log.ChangedFrom, newLogId);
                }
            }

            return true;
        }

        /// <summary>
        /// Moves every EventLogData row from oldId to newId. It does not call SaveChanges, so the
        /// change stays pending in the context until that context is saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEventLogDataId(NCheckDbContext context, long oldId, long newId)
        {
            var toUpdate = context.EventLogDatas.Where(a => a.EventLogId == oldId);

            foreach (EventLogData log in toUpdate)
            {
                log.EventLogId = newId;
            }
        }

        /// <summary>
        /// Soft-deletes one log. When eventLogId is not found it returns false, with userId -1 and
        /// date set to the current time. Otherwise date is the log's CreatedDate, and the result is
        /// true or whatever the chain rebuild returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean DeleteLog(NCheckDbContext context, long eventLogId, Boolean updateEventChain, Boolean keepIndeletedWithStatus, out long userId, out DateTime date)
        {
            Boolean result = false;
            date = DateTime.Now;
            userId = -1;

            var toUpdate = context.EventLogs.Find(eventLogId);
            if (toUpdate != null)
            {
                userId = toUpdate.UserId;
                toUpdate.IsDeleted = true;
                if (keepIndeletedWithStatus)
                {
                    // The row is kept with a status that marks it as replaced instead of only
                    // being flagged deleted.
                    toUpdate.Status = (int)EventLogStatus.ReplacedByNewLog;
                }
                context.SaveChanges();
                date = toUpdate.CreatedDate;
                result = true;

                // Runs after the save, so the deleted log is already left out of the rebuilt
                // chain.
                if (updateEventChain)
                {
                    // update log IDs,so that the switching works nicely
                    result = UpdateEventIndexes(context, toUpdate);
                }
            }
            return result;
        }

        /// <summary>
        /// Relinks the non-deleted logs of the same user, task and customer within a window around
        /// logToUpdate.TaskStart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean UpdateEventIndexes(NCheckDbContext context, EventLog logToUpdate)
        {
            // determine range to fetch user logs in
            var dayStart = logToUpdate.TaskStart.Date;
            // The window spans two calendar days ending at the next midnight. For TaskStart 10 Mar
            // 22:00, dayStart is 10 Mar 00:00, end is 11 Mar 00:00 and start is 9 Mar 00:00, and
            // both ends are inclusive.
            var end = dayStart.AddDays(1);
            var start = end.AddDays(-2);

            // load all logs
            IQueryable<EventLog> allLogs = context.EventLogs.Where(a => a.TaskStart >= start && a.TaskStart <= end && a.UserId == logToUpdate.UserId && a.IsDeleted == false && a.TaskId == logToUpdate.TaskId && a.CustomerId == logToUpdate.CustomerId)
                .OrderBy(a => a.TimeStamp).ThenBy(a => a.EventLogId);

            var task = context.Tasks.First(a => a.TaskId == logToUpdate.TaskId);

            // set previous and next indexes accordingly
            EventLog previousLog = null;
            // Logs are visited by TimeStamp and then by id, so each log is compared only with the
            // one just before it.
            foreach (EventLog log in allLogs)
            {
                // Event-1 logs lose both links here and only gain a nextIndex when an event-2 log
                // after them links back.
                if (log.EventId == 1)
                {
                    log.nextIndex = -1;
                    log.previousIndex = -1;
                }
                else
                {
                    if (log.EventId == 2)
                    {
                        log.nextIndex = -1;
                        if (previousLog == null)
                        {
                            log.previousIndex = -1;
                        }
                        else if (previousLog.EventId == 2)
                        {
                            log.previousIndex = -1;
                        }
                        else
                        {
                            // An event-2 log links to a preceding non-event-2 log only when both
                            // time stamps fall in the same task instance, and it then takes over
                            // that log's TaskStart. Logs with other event ids keep their indexes
                            // but still act as previousLog for the next one.
                            if (TaskHelper.IsSameInstance(task.StartSeconds, task.SpanSeconds.Value, previousLog.TimeStamp, log.TimeStamp))
                            {
                                log.previousIndex = previousLog.EventLogId;
                                previousLog.nextIndex = log.EventLogId;
                                log.TaskStart = previousLog.TaskStart;
                            }
                            else
                            {
                                log.previousIndex = -1;
                            }
                        }
                    }
                }

                previousLog = log;
            }

            context.SaveChanges();

            return true;
        }

        /// <summary>
        /// Builds an unsaved EventLog from the task and the inputs. Null task times become -1, both
        /// chain indexes and AttendantId start at -1, and TimeStamp and CreatedDate both equal
        /// logTime, while ModifiedDate is the current time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static EventLog GetPrefilledEventLog(long customerId, DateTime logTime, string lat, string lon, string address, long userId, long deviceId, Task task, Core.Model.Event e, DateTime taskStart, string description, string alt)
        {
            long taskId = task.TaskId;
            return new EventLog()
            {
            CustomerId =customerId,
            TaskId= taskId,
			EventId = e.EventId,
			DeviceId = deviceId,
			UserId = userId,
			AttendantId = -1,
			TimeStamp = logTime,
			CreatedDate = logTime,
			IsDeleted = false,
			ModifiedDate = DateTime.Now,
			LogType = 2,
			WorkTimeSeconds = (task.WorkTimeSeconds == null) ? -1 : (long)task.WorkTimeSeconds,
			TaskStart = taskStart,
			TaskSpanSeconds = (task.SpanSeconds == null) ? -1 : (long)(task.SpanSeconds),
			OTSartSeconds = (task.OTStartSeconds == null) ? -1 : (long)task.OTStartSeconds,
			OTEndSeconds = (task.OTEndSeconds == null) ? -1 : (long)task.OTEndSeconds,
			nextIndex = -1,
			previousIndex = -1,
			Lat = lat,
			Lon = lon,
			Alt = alt,
			Address=address,
			Description=description
            };
        }

        /// <summary>
        /// Chooses the task, event and task start for a log at timeStamp. preferedTask must have at
        /// least one entry. Its first entry is the default event and its last entry is used when
        /// the user's last log already holds the first event. If nothing is found, taskToUse stays
        /// null and taskStart stays DateTime.MaxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetCheckInOrOut(long tenantId, Core.Model.User user, DateTime timeStamp, List<Core.Model.Event> preferedTask, out Task taskToUse, out NCheck.Core.Model.Event evtToUse, out DateTime taskStart, out EventLog lastLog)
        {
            taskToUse = null;
            evtToUse = null;
            taskStart = DateTime.MaxValue;
            Boolean useRestriction = false;
            Boolean overRuleByRestriction = false;

            // check for this user, is there alreay a log entry today
            lastLog = GetPreviousLogForEmpl(tenantId, user.UserId, timeStamp);
            Boolean sameInstance = false;
            
            if (lastLog != null)
            {
                Task lastLoggedTask = GetTask(lastLog.TaskId);
                if (lastLoggedTask != null)
                {

                    if (lastLog.EventId == preferedTask.First().EventId)
                    {
                        // if user wants to check in or out into a task that is logged as just as his shuld be ...
                        Boolean isCoRestrictedSetting = IsCheckOutRestricted();
                        // The shortcut below is only tried when the last log has the first
                        // preferred event, and either the shift selection setting forces it or
                        // timeStamp is inside or after that log's task instance.
                        sameInstance = TaskHelper.IsInsideOrBehindTaskInstance(lastLog.TaskStart, (long)lastLog.TaskSpanSeconds, timeStamp);
                        if (isCoRestrictedSetting || sameInstance)
                        {
                            if (!isCoRestrictedSetting && lastLoggedTask.RestrictOut)
                            {
                                // apply restriction
                                DateTime restrictStart = (lastLog.TaskStart.AddSeconds(lastLoggedTask.SpanSeconds ?? 0).Date).Date.AddSeconds((long)lastLoggedTask.RestrictedOutStartSeconds);
                                DateTime restrictEnd = restrictStart.AddSeconds((long)lastLoggedTask.RestrictedOutEndSeconds);

                                if (timeStamp > restrictEnd || timeStamp < restrictStart)
                                {
                                    useRestriction = true;
                                    overRuleByRestriction = true;
                                }
                            }

                            if (!useRestriction)
                            {
                                taskToUse = lastLoggedTask;
                                evtToUse = preferedTask.Last();
                                taskStart = lastLog.TaskStart;
                                return;
                            }
                        }
                    }
                }
            }

            evtToUse = preferedTask.First();

            // Falls through to here when there is no usable last log or the shortcut was refused.
            // The first preferred event becomes the default.
            var selections = CheckInCheckOutQry.ExecuteSelectInShift(_connectionString, user.UserId, timeStamp);
            ShiftSelectionQryResult selected = null;

            // Selections that satisfy the filter are preferred; otherwise the first returned shift
            // is used. If none are returned, taskToUse stays null and taskStart stays
            // DateTime.MaxValue.
            // The filter: a shift that has already started at the time stamp.
            Func<ShiftSelectionQryResult, bool> fns = sel => sel.ShiftStart <= timeStamp;
            if(selections.Count > 0)
            {
                selected = selections?.FirstOrDefault(sel => fns(sel));
            }

            if (selected == null)
            {
                selected = selections?.FirstOrDefault();
            }

            if (selected != null)
            {
                taskStart = selected.ShiftStart;

                // A separate context with change detection off is used only to read the task.
                using (var innerContext = GetDbContext())
                {
                    innerContext.Configuration.AutoDetectChangesEnabled = false;
                    taskToUse = innerContext.Tasks.FirstOrDefault(a => a.TaskId == selected.ShiftId);
                }

                if (lastLog != null)
                {
                    // When the chosen shift is the one the last log belongs to, the last preferred
                    // event is used, unless the out restriction refused the shortcut.
                    if (lastLog.TaskStart == taskStart && lastLog.EventId == preferedTask.First().EventId && !overRuleByRestriction)
                    {
                        evtToUse = preferedTask.Last();
                    }
                }    
            }
        }

        /// <summary>
        /// Returns true when timeStamp lies inclusively between someDate's midnight plus
        /// RestrictedInStartSeconds and that start plus RestrictedInEndSeconds. The end value is a
        /// length measured from the start, not from midnight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Boolean IsRestrictedInForBehind(DateTime timeStamp, Task taskToUse, DateTime someDate)
        {
            Boolean retVal = true;
            var startDate = someDate.Date.AddSeconds((long)taskToUse.RestrictedInStartSeconds);
            var endDate = startDate.AddSeconds((long)taskToUse.RestrictedInEndSeconds);

            if (timeStamp < startDate || timeStamp > endDate)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when the SHIFTSELECTION setting exists for CustomerId 1 and equals
        /// Current, ignoring case. A missing setting gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsCheckOutRestricted()
        {
            using (var innerContext = GetDbContext())
            {
                innerContext.Configuration.AutoDetectChangesEnabled = false;
                var startDayString = SettingsEnum.SHIFTSELECTION.ToString();
                Setting setting = innerContext.Settings.FirstOrDefault(a => a.CustomerId == 1 && a.SettingsKey == startDayString);

                if (setting != null)
                {
                    if (setting.SettingsValue.Equals(ShiftSelectionEnum.Current.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Keeps the entries whose schedule permits day, in their input order, and leaves the input
        /// list unchanged. A null SheduleFlag is treated as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<TaskToUserGroup> PreSelectForDay(DateTime day, IList<TaskToUserGroup> tasks)
        {
            List<TaskToUserGroup> retVal = new List<TaskToUserGroup>();

            foreach (TaskToUserGroup entry in tasks)
            {
                TaskToUserGroupShedule shedule = new TaskToUserGroupShedule();
                shedule.SheduleFlag = (long)(entry.SheduleFlag == null ? 0 : entry.SheduleFlag);
                shedule.SheduleString = entry.SheduleString;

                if (shedule.IsDayPermitted(day))
                {
                    retVal.Add(entry);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the seconds from lastTime to the end of the task instance that starts
        /// daysFutureOffset days after lastTime's midnight. startTime is set to that instance's
        /// start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long GetDurationToNextStartFill(TaskToUserGroup preSelectedTask, DateTime lastTime, int daysFutureOffset, bool negativeToAbs, out DateTime startTime)
        {
            long returnValue;
            startTime = lastTime.Date.AddSeconds(preSelectedTask.Task.StartSeconds).AddDays(daysFutureOffset);

            // always get the remainder regardless of status
            returnValue = (long)(((startTime.AddSeconds((double)preSelectedTask.Task.SpanSeconds)) - lastTime).TotalSeconds);

            // For an instance that has already ended, a zero offset with negativeToAbs gives the
            // absolute gap. Otherwise a week minus the offset is added in days. Example: lastTime
            // 20:00, start 08:00 and a span of 3600 give -39600, which becomes 565200 when the
            // offset is 0 and negativeToAbs is false.
            if (returnValue < 0)
            {
                if (daysFutureOffset == 0 && negativeToAbs)
                {
                    returnValue = Math.Abs(returnValue);
                }
                else
                {
                    returnValue = returnValue + (86400 * (7 - daysFutureOffset));
                }
            }
            return returnValue;
        }
    }
}
