using Module.Utility.Util;
using TalreRel.Core.Models;
using TalreRel.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TalreRel.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UpdateTaskEventLogs(TalreRel.Core.Task task, TalreRelDbContext dbContext, DateTime start, DateTime end, bool onlyUpdateEvents)
        {
            foreach (var evt in dbContext.EventLogs.Where(i => i.TaskId == task.TaskId && i.TimeStamp >= start && i.TimeStamp < end).ToList())
            {
                try
                {
                    // If no schedule entry is found on any of the eight days, TaskStart is saved
                    // as DateTime.MaxValue.
                    var closestBegin = DateTime.MaxValue;
                    long difference = long.MaxValue;
                    var taskToUserGroups = GetTaskToUserGroups(evt.TaskId, evt.UserId, evt.TimeStamp);
                    // Falls back to the groups that apply to everyone when the user has no groups
                    // of their own at this time.
                    if (taskToUserGroups == null || taskToUserGroups.Count == 0)
                    {
                        taskToUserGroups = GetTaskToUserGroupsToAll(evt.TaskId);
                    }

                    // Searches from the day before the event through six days after it, so a late
                    // end event can still match the shift it started on. Distances tie-break on
                    // strict "<", so the first candidate found, on the earliest day offset, is
                    // kept.
                    for (int dayOffset = -1; dayOffset < 7; dayOffset++)
                    {
                        var day = evt.TimeStamp.AddDays(dayOffset);
                        var taskStims = GetTaskStimes(day, taskToUserGroups);
                        foreach (var tsm in taskStims)
                        {
                            DateTime curBegin;
                            // EventId 2 marks an end event. GetDifference is told which kind it is
                            // measuring for.
                            var distance = GetDifference(tsm, evt.TimeStamp, dayOffset, evt.EventId == 2, out curBegin);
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
                // This matches on TaskStart alone, not on task or range. Events of any task that
                // share this start are relinked here too.
                var tmpLogs2 = dbContext.EventLogs.Where(i => i.TaskStart == startTime && i.IsDeleted == false);

                var usersLogs = tmpLogs2.GroupBy(i => i.UserId).ToList();
                foreach (var userLog in usersLogs)
                {
                    var byDate = userLog.GroupBy(i => i.TimeStamp.Date);
                    foreach (var dateGroup in byDate)
                    {
                        var orderByDateLogs = dateGroup.OrderBy(i => i.TimeStamp);
                        EventLog fistLog = null;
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
                                if (fistLog == null || fistLog.EventId == 2)
                                {
                                    shiftLog.previousIndex = -1;

                                }
                                else
                                {
                                    shiftLog.previousIndex = fistLog.EventLogId;
                                    fistLog.nextIndex = shiftLog.EventLogId;
                                }
                            }

                            // This tracks the immediately preceding event of either kind, not the
                            // last start.
                            fistLog = shiftLog;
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

            using (var dbContext = GetUserDatabase())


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
        void ReArrangeDay(long shiftId, long userId, TalreRelDbContext dbContext, DateTime start, DateTime end)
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
                var tmpLogs2 = dbContext.EventLogs.Where(i => i.TaskStart == startTime && i.IsDeleted == false);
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
        List<TalreRel.Core.Task> GetTasksOfCustomer(Int64 customerId)
        {
            using (TalreRelDbContext dbContext = GetUserDatabase())
            {
                // Include loads the Task navigation, and ToList materialises the tasks before the
                // context is disposed.
                return dbContext.CustomerToTasks.Include("Task").Where(i => i.CustomerId == customerId).Select(i => i.Task).ToList();
            }
        }
    }
}
