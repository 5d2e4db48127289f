using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// The members of IEventLoggingRepository that come from the TalreRel edition, written against
    /// this class's context factory, entities and return type.
    /// </summary>
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateTaskEventLogs(Task task, NCheckDbContext dbContext, DateTime start, DateTime end, bool onlyUpdateEvents)
        {
            foreach (var evt in dbContext.EventLogs.Where(i => i.TaskId == task.TaskId && i.TimeStamp >= start && i.TimeStamp < end).ToList())
            {
                try
                {
                    // If no schedule entry is found on any of the eight days, TaskStart is saved
                    // as DateTime.MaxValue.
                    var closestBegin = DateTime.MaxValue;
                    long difference = long.MaxValue;
                    var taskToUserGroups = FindLockedUserTaskUserGroup(evt.TaskId, evt.UserId, evt.TimeStamp);
                    // Falls back to the groups that apply to everyone when the user has no groups
                    // of their own at this time.
                    if (taskToUserGroups == null || taskToUserGroups.Count == 0)
                    {
                        taskToUserGroups = FindTaskUserGroup(evt.TaskId);
                    }

                    // Searches from the day before the event through six days after it, so a late
                    // end event can still match the shift it started on. Distances tie-break on
                    // strict "<", so the first candidate found, on the earliest day offset, is
                    // kept.
                    for (int dayOffset = -1; dayOffset < 7; dayOffset++)
                    {
                        var day = evt.TimeStamp.AddDays(dayOffset);
                        var taskStims = PreSelectForDay(day, taskToUserGroups);
                        foreach (var tsm in taskStims)
                        {
                            DateTime curBegin;
                            // EventId 2 marks an end event. GetDifference is told which kind it is
                            // measuring for.
                            var distance = GetDurationToNextStartFill(tsm, evt.TimeStamp, dayOffset, evt.EventId == 2, out curBegin);
                            if (distance < difference)
                            {
                                difference = distance;
                                closestBegin = curBegin;
                            }

                        }
                    }

                    evt.TaskStart = closestBegin;
                    evt.TaskSpanSeconds =  task.SpanSeconds ;
                    evt.WorkTimeSeconds =  task.WorkTimeSeconds;
                    evt.OTSartSeconds =  task.OTStartSeconds ;
                    evt.OTEndSeconds = task.OTEndSeconds ;
                    evt.ModifiedDate = DateTime.Now;
                }
                catch (Exception ex)
                {

                }
            }

            // This save must come first, because the relinking below queries TaskStart from the
            // database.
            dbContext.SaveChanges();

            if (onlyUpdateEvents)
                return;

            var logs = dbContext.EventLogs.Where(i => i.TaskId == task.TaskId && i.TimeStamp >= start && i.TimeStamp < end && i.IsDeleted == false);

            var tmpStartTimes = logs.Select(i => i.TaskStart).Distinct().ToList();

            foreach (var startTime in tmpStartTimes)
            {
                // This matches on TaskStart and task, not on range.
                var tmpLogs2 = dbContext.EventLogs.Where(i => i.TaskStart == startTime && i.TaskId == task.TaskId && i.IsDeleted == false);

                var usersLogs = tmpLogs2.GroupBy(i => i.UserId).ToList();
                foreach (var userLog in usersLogs)
                {
                    var byDate = userLog.GroupBy(i => i.TimeStamp.Date);
                    foreach (var dateGroup in byDate)
                    {
                        var orderByDateLogs = dateGroup.OrderBy(i => i.TimeStamp);
                        EventLog previousLog = null;
                        foreach (var shiftLog in orderByDateLogs)
                        {
                            // A start event is unlinked on both sides, and any event that still
                            // points back to it is detached. That way a stale pair from an earlier
                            // run does not survive.
                            if (shiftLog.EventId == 1)
                            {
                                shiftLog.nextIndex = -1;
                                shiftLog.previousIndex = -1;
                                var nextBegin = dbContext.EventLogs.FirstOrDefault(i => i.previousIndex == shiftLog.EventLogId);
                                if (nextBegin != null)
                                {
                                    nextBegin.previousIndex = -1;
                                }
                            }
                            else if (shiftLog.EventId == 2)
                            {
                                shiftLog.nextIndex = -1;
                                var nextEnd = dbContext.EventLogs.FirstOrDefault(i => i.nextIndex == shiftLog.EventLogId);
                                if (nextEnd != null)
                                {
                                    nextEnd.nextIndex = -1;
                                }

                                // An end event links only to the event immediately before it, and
                                // only if that event is a start. For start, end, end, the second
                                // end is left with previousIndex -1.
                                if (previousLog == null || previousLog.EventId == 2)
                                {
                                    shiftLog.previousIndex = -1;

                                }
                                else
                                {
                                    shiftLog.previousIndex = previousLog.EventLogId;
                                    previousLog.nextIndex = shiftLog.EventLogId;
                                }
                            }

                            // This tracks the immediately preceding event of either kind, not the
                            // last start.
                            previousLog = shiftLog;
                        }
                    }
                }
            }

            dbContext.SaveChanges();

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ReArrangeDay(Int64 customerId, Int64 userId, DateTime dayBegin, DateTime dayEnd)
        {
            bool success = true;
            // The tasks are read through a separate context before the transaction begins, so they
            // are not part of it.
            var tasks = GetTasksOfCustomer(customerId);

            using (var dbContext = GetDbContext())


                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        {
                            foreach (var task in tasks)
                            {
                                ReArrangeDay(task.TaskId, userId, dbContext, dayBegin, dayEnd);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        success = false;
                    }
                    finally
                    {
                        if (success)
                        {
                            // Commit or rollback is chosen in finally from the single success
                            // flag. If any task fails, every task's changes are rolled back
                            // together.
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                }
            return success;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ReArrangeDay(long shiftId, long userId, NCheckDbContext dbContext, DateTime start, DateTime end)
        {
            IQueryable<EventLog> logs;
            logs = dbContext.EventLogs.Where(i => i.TaskId == shiftId && i.TimeStamp >= start && i.TimeStamp < end && i.IsDeleted == false);

            // A userId of -1 means all users.
            if (userId != -1)
            {
                logs = logs.Where(i => i.UserId == userId);
            }

            var tmpStartTimes = logs.Select(i => i.TaskStart).Distinct().ToList();

            foreach (var startTime in tmpStartTimes)
            {
                var tmpLogs2 = dbContext.EventLogs.Where(i => i.TaskStart == startTime && i.TaskId == shiftId && i.IsDeleted == false);
                if (userId != -1)
                {
                    tmpLogs2 = tmpLogs2.Where(i => i.UserId == userId);
                }

                // Events are ordered by time before grouping. GroupBy over the list keeps that
                // order inside each user's group, and the alternation below depends on it.
                var users = tmpLogs2.OrderBy(i => i.TimeStamp).ToList();
                EventLog pre = null;
                var tmpGrps = users.GroupBy(i => i.UserId).ToList();
                foreach (var usr in tmpGrps)
                {
                    // Each user's events are forced to alternate start, end, start, end by
                    // position. For example, S, S, E, E becomes S, E, S, E: the second event
                    // becomes an end and the third becomes a start.
                    int index = 0;
                    foreach (var evt in usr)
                    {
                        if (index == 0)
                        {
                            if (evt.EventId == 2)
                            {
                                evt.EventId = 1;
                                evt.previousIndex = -1;
                                // Each conversion is saved at once, inside the caller's
                                // transaction, so it is still undone on rollback.
                                dbContext.SaveChanges();
                                NLogger.GetLogger(ModuleName.Service)
                                    .LogInfoMessage($"Event Id {evt.EventLogId} is converted to Start shift");
                            }
                            pre = evt;
                        }

                        if (index == 1)
                        {
                            if (evt.EventId == 1)
                            {
                                evt.EventId = 2;
                                evt.previousIndex = pre.EventLogId;
                                evt.nextIndex = -1;
                                dbContext.SaveChanges();
                                NLogger.GetLogger(ModuleName.Service)
                                    .LogInfoMessage($"Event Id {evt.EventLogId} is converted to End shift");
                            }
                            // The end at an odd position is linked to the start just before it,
                            // whether or not it was converted.
                            pre.nextIndex = evt.EventLogId;
                        }

                        index = (index == 0) ? 1 : 0;
                    }
                }
            }
            dbContext.SaveChanges();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<Task> GetTasksOfCustomer(Int64 customerId)
        {
            using (NCheckDbContext dbContext = GetDbContext())
            {
                // Include loads the Task navigation, and ToList materialises the tasks before the
                // context is disposed.
                return dbContext.CustomerToTasks.Include("Task").Where(i => i.CustomerId == customerId).Select(i => i.Task).ToList();
            }
        }


        public int GetLogReportWithLocationCount(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Equal bounds mean a whole day. A start at midnight becomes start through 23:59:59 of
            // the same day.
            if (start == end)
                end = start.AddDays(1).AddSeconds(-1);

            using (NCheckDbContext context = GetDbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Null Status is tested explicitly so that rows without a status are counted. Only
                // Status 2 is excluded.
                IQueryable<EventLog> events = context.EventLogs.AsNoTracking().Include(nameof(EventLog.User)).Where(x => x.TaskStart >= start && x.TaskStart <= end && x.CustomerId == customerId && x.IsDeleted == false && (x.Status == null || x.Status != 2));

                // -1 in any id filter means no filtering on that field.
                if (userId != -1)
                    events = events.Where(x => x.UserId == userId);

                if (taskId != -1)
                    events = events.Where(x => x.TaskId == taskId);

                if (userGroupId != -1)
                {
                    // The group's user ids are loaded first, so the Contains below becomes an IN
                    // list in the count query.
                    var usergroups = context.UserToUserGroups.Where(x => x.UserGroupId == userGroupId).Select(x => x.UserId)
                        .ToList();
                    events = events.Where(x => usergroups.Contains(x.UserId));
                }

                return events.Count();
            }
        }
        
        public void TryAddUserEvent(UserEventData eventData, ref NCheckServiceReturnValue<TaskEnrollEventData> retVal, bool filterDuplicates)
        {

            Core.Model.Event nextEvent = null;
            Task task = null;
            DateTime tstampvalue;
            EventLog lastEventLog = null;

            // Only an exact timestamp match for the same user counts as a duplicate. An event one
            // second apart is not filtered here.
            if (filterDuplicates && DoTimespanExists(eventData.EventUser.UserId, eventData.TimeStamp))
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.DuplicateRecord;
                return;
            }

            GetCheckInOrOut(eventData.CustomerId, eventData.EventUser, eventData.TimeStamp, eventData.AllEvents, out task, out nextEvent, out tstampvalue, out lastEventLog);

          

            if (task == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.EventNotFound;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("No task found for owner");
                return;
            }

            // A found task with no next event is still reported as EventRegistered, although
            // nothing is stored.
            if (nextEvent == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("No next event found");
                return; 
            }

            if (nextEvent.EventId == 1 && task.RestrictIn)
            {
                // The in window opens RestrictedInStartSeconds after midnight of tstampvalue's day
                // and lasts RestrictedInEndSeconds. For example, 28800 and 3600 accept 08:00
                // through 09:00 inclusive.
                if (eventData.TimeStamp < tstampvalue.Date.AddSeconds((long) task.RestrictedInStartSeconds) ||
                    eventData.TimeStamp > tstampvalue.Date.AddSeconds((long) task.RestrictedInStartSeconds)
                        .AddSeconds((long) task.RestrictedInEndSeconds))
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }
            else if (nextEvent.EventId == 2 && task.RestrictOut)
            {
                // The out window is anchored on the calendar day of tstampvalue plus SpanSeconds.
                // For example, a task starting at 22:00 with SpanSeconds 28800 ends the next day,
                // so the window is measured from that next day's midnight.
                if (eventData.TimeStamp < tstampvalue.AddSeconds(task.SpanSeconds.HasValue ? task.SpanSeconds.Value : 0).Date
                    .AddSeconds((long) task.RestrictedOutStartSeconds) ||
                    eventData.TimeStamp > tstampvalue.AddSeconds(task.SpanSeconds ?? 0).Date
                        .AddSeconds((long) task.RestrictedOutStartSeconds)
                        .AddSeconds((long) task.RestrictedOutEndSeconds))
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }


            bool isFake = false;
            if (IsValidEvent(eventData, nextEvent, out isFake))
            {
                long eventid = -1;


                //Add event
                EventLog eventLog = GetPrefilledEventLog(eventData.CustomerId, eventData.TimeStamp, eventData.LocLat, eventData.LocLon, eventData.Address, eventData.EventUser.UserId,
                    eventData.EventDevice == null ? -1 : eventData.EventDevice.DeviceId, task, nextEvent, tstampvalue, eventData.Description, eventData.LocAlt);

                // With a DbGuid, the other AddEvent overload stores the event. Only the status is
                // set on that path; Tasks, Events and InsertedId are left unset.
                if (!string.IsNullOrEmpty(eventData.DbGuid))
                {
                    if (LogEventCore(eventLog, eventData.IdData, eventData.DbGuid, out eventid, lastEventLog, isFake, eventData.OfflineId))
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                    else
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                }
                else
                {
                    using (var context = GetDbContext())
                    {
                        using (DbContextTransaction transaction = context.Database.BeginTransaction())
                        {
                            bool success = false;
                            try
                            {
                                success = AddLogEntryRepeat(context, eventLog, out eventid, lastEventLog, false, isFake);

                                if (success && IsSaveImages(context, eventData.CustomerId, eventLog.TaskId))
                                {
                                    if (eventData.IdData != null)
                                    {
                                        foreach (var idData in eventData.IdData)
                                        {
                                            if (idData.IdType == IdentificationType.Face ||
                                                idData.IdType == IdentificationType.Fp ||
                                                idData.IdType == IdentificationType.Iris ||
                                                idData.IdType == IdentificationType.Palm)
                                            {
                                                // Only biometric identification images are queued,
                                                // keyed by the new event log id. They are queued
                                                // before SaveChanges and Commit run in the finally
                                                // block.
                                                _addEventLogQueue.Enqueue(new EventLogImageProperty()
                                                {
                                                    EventLogId = eventid,
                                                    Image = idData.ImageValue
                                                });
                                            }

                                            // A PeripheralId of -1 means the identification came
                                            // from no peripheral, so no link row is added.
                                            if (idData.PeripheralId != -1)
                                                SaveEventPeriphneralRef(context, eventid, idData.PeripheralId);
                                        }
                                    }
                                }

                                // This return leaves the try block, but the finally block still
                                // runs, so commit or rollback and the result fields are always set
                                // there.
                                return;
                            }
                            catch (Exception e)
                            {
                                success = false;
                            }
                            finally
                            {
                                // success is false only if AddEvent failed or an exception was
                                // thrown. A false FromDatabaseSettings just skips the image and
                                // peripheral step; the event itself is still committed.
                                if (success)
                                {
                                    context.SaveChanges();

                                    transaction.Commit();



                                    GenDailyMonthlyWeeklyWorkingHours(eventData.CustomerId, eventData.TimeStamp, task, eventData.EventUser.UserId, retVal);

                                    retVal.ReturnValue.Tasks = new[] {Mapper.Map<Core.Model.Task>(task)};
                                    retVal.ReturnValue.Events = new[] {nextEvent};
                                    retVal.ReturnValue.InsertedId = eventid;

                                    IList<string> newGroups = GetTask(task.TaskId, eventData.EventUser.UserId);
                                    if (newGroups != null && newGroups.Count > 0)
                                        retVal.ReturnValue.ShiftGrops = newGroups;

                                    retVal.Code = ReturnCode.Ok;
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                                }
                                else
                                {
                                    transaction.Rollback();
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                                }

                                // This runs after both commit and rollback.
                                ClearAmbientTransaction();
                            }
                        }
                    }
                }



            }
            else
            {
                // A rejected event reports the direction that was already taken. If the EventId is
                // neither 1 nor 2, the status is left unchanged.
                if(nextEvent.EventId == 1)
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedIn;
                if (nextEvent.EventId == 2)
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedOut;
            }
        }

        /// <summary>
        /// Drops the ambient System.Transactions transaction, if any, once the event's own transaction is done.
        /// </summary>
        private static void ClearAmbientTransaction()
        {
            System.Transactions.Transaction.Current = null;
        }

        private bool DoTimespanExists(long userId, DateTime timeStamp)
        {
            using (var context = GetDbContext())
            {
                return context.EventLogs.Where(x => x.UserId == userId && x.TimeStamp == timeStamp && x.IsDeleted == false).Count() > 0;
            }
        }

        public Core.Model.EventLog GetEventLogByTime(long id, DateTime ts)
        {
            using (var context = GetDbContext())
            {
                var eventlog =
                    context.EventLogs.FirstOrDefault(x => x.UserId == id && x.TimeStamp == ts && x.IsDeleted == false);
                if (eventlog != null)
                {
                    return Mapper.Map<Core.Model.EventLog>(eventlog);
                }
            }
            return null;
        }

        private bool IsValidEvent(UserEventData eventdata, Core.Model.Event nextEvent, out bool isFake)
        {
            isFake = false;
            // A device event that is the expected event is valid at once.
            if (eventdata.DeviceEvents.FirstOrDefault(x => x.EventId == nextEvent.EventId) != null)
                return true;

            //Way2check
            if (eventdata.DeviceEvents.First().EventId == 1)
            {
                // The fallback setting is always read for customer id 1, whatever
                // eventData.CustomerId is.
                string settingAction = GetSettingsValue(1, SettingsEnum.CHECKINONLYACTION.ToString());
                
                if (settingAction.Equals(InOutActionEnum.AllowfirstIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return false;

                // This changes the EventId of the nextEvent passed in. CreateDbEventLog runs after
                // this method, so the stored event follows the fallback direction rather than the
                // one FindTaskAndNextEvent chose.
                nextEvent.EventId = 1; 

                if (settingAction.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return true;

                if (settingAction.Equals(InOutActionEnum.AllowLastIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    isFake = true;
                    return true;
                }
            }
            else if (eventdata.DeviceEvents.First().EventId == 2)
            {
                string settingAction = GetSettingsValue(1, SettingsEnum.CHECKOUTONLYACTION.ToString());
                if (settingAction.Equals(InOutActionEnum.AllowfirstOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return false;

                nextEvent.EventId = 2;

                if (settingAction.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return true;

                if (settingAction.Equals(InOutActionEnum.AllowLastOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    isFake = true;
                    return true;
                }
            }

            // A setting value matching none of the known actions rejects the event.
            return false;
        }

        private string GetSettingsValue(long id, string action)
        {
            using (var context = GetDbContext())
            {
                // A missing setting counts as Always, so the fallback then accepts the event.
                string returnstring = InOutActionEnum.AllowMultiple.ToString();
                var setting =
                    context.Settings.FirstOrDefault(x => x.CustomerId == id && x.SettingsKey == action);
                if (setting != null)
                {
                    returnstring = setting.SettingsValue;
                }

                return returnstring;
            }
        }
    }
}
