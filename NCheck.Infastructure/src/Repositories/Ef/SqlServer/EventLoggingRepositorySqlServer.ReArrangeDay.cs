/*
 * Recomputes shift data for a task's event logs on the SQL Server store and rebuilds the
 * previousIndex/nextIndex links that pair check-outs with check-ins. CalculateTaskReturns stamps
 * each event in a time range with a TaskStart, chosen as the smallest remaining span found over
 * eight days around the event. It also copies the task's span, work-time and overtime settings
 * onto the event, then, unless singleAuth is set, relinks events. ReArrangeDay runs
 * ReArrangeWorkTimes for every task of a customer inside one transaction. ReArrangeWorkTimes
 * relinks events per shift start and user, then forces them into alternating check-in/check-out
 * order. Relinking groups events by TaskStart, so it depends on the values stamped in the first
 * half of CalculateTaskReturns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.Entity;
using Module.Utility.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// start is inclusive and end exclusive for the events stamped here, but the relinking pass
        /// reloads events by TaskStart alone, so it can reach events outside the range; singleAuth
        /// stops after stamping.
        /// </summary>
        private void CalculateTaskReturns(TaskSqlServer task, NCheckDbContextSqlServer dbcontext, DateTime start, DateTime end, bool singleAuth)
        {
            //get all the events that starting time  is between start and end and not deleted
            List<EventLogSqlServer> evs = dbcontext.EventLogSqlServers.Where(x => x.TaskId == task.TaskId
                && x.TimeStamp >= start && x.TimeStamp < end && x.IsDeleted == false).ToList();

            foreach (EventLogSqlServer log in evs)
            {
                // An exception while handling one log moves on to the next log; the remaining logs
                // are still processed and saved.
                try
                {
                    // Both begin at their maximum so the first candidate always wins; if no group
                    // yields a span on any of the eight days, TaskStart is stored as
                    // DateTime.MaxValue.
                    DateTime calculatedStartDate = DateTime.MaxValue;
                    long calculatedRemainsInSeconds = long.MaxValue;

                    List<TaskToUserGroupSqlServer> tasktoUserGroups = GetApplicableTaskGroups(log.TaskId, log.UserId, log.TimeStamp);
                    // When no group applies to this user at this time, every group of the task is
                    // tried instead.
                    if (tasktoUserGroups == null || tasktoUserGroups.Count==0)
                    {
                        tasktoUserGroups = GetTaskGroups(log.TaskId);
                    }
                    // i runs from -1 to 6, so the day before the event and the six days after it
                    // are tried along with its own day.
                    for (int i = -1; i < 7; i++)
                    {
                        DateTime currentDayStart = log.TimeStamp;
                       
                        // Groups are filtered for the shifted date, while CalculateTimeSpan
                        // receives the original timestamp plus the offset i and whether the event
                        // is an exit.
                        IList<TaskToUserGroupSqlServer> taskForUserGroups = FilterUsingSheduleSessions(currentDayStart.AddDays(i), tasktoUserGroups);
                        foreach (TaskToUserGroupSqlServer taskToUserGroup in taskForUserGroups)
                        {
                            DateTime currentDayEnd;
                            // EventId 2 is the exit type (the same value is compared with
                            // NCheckDefaultEvents.CheckOut below).
                            long remainsInSeconds = CalculateTimeSpan(taskToUserGroup, log.TimeStamp,i, log.EventId==2, out currentDayEnd); 
                            // Strictly smaller wins, so on a tie the earliest day offset, then the
                            // earlier group, is kept; the out value currentDayEnd is what becomes
                            // TaskStart.
                            if (remainsInSeconds < calculatedRemainsInSeconds)
                            {
                                calculatedRemainsInSeconds = remainsInSeconds;
                                calculatedStartDate = currentDayEnd;
                            }
                        }
                        
                    }

                    log.TaskStart = calculatedStartDate;
                    log.TaskSpanSeconds = task.SpanSeconds;
                    log.WorkTimeSeconds = task.WorkTimeSeconds;
                    log.OTSartSeconds = task.OTStartSeconds;
                    log.OTEndSeconds = task.OTEndSeconds;
                    log.ModifiedDate = DateTime.Now;                   
                }
                catch (Exception ex)
                {
                    
                }
            }

            // Saved before relinking because the queries below read from the database and must see
            // the new TaskStart values.
            dbcontext.SaveChanges();

            if (singleAuth)
            {
                return;
            }

            //manage different users with shifts 
            List<DateTime> relatedEvents=dbcontext.EventLogSqlServers.Where(x => x.TaskId == task.TaskId
                && x.TimeStamp >= start && x.TimeStamp < end && x.IsDeleted == false).Select(x => x.TaskStart).Distinct().ToList();
            // Each shift start is reloaded without the time-range filter, so every event of the
            // task sharing that TaskStart is relinked.
            foreach (DateTime startTime in relatedEvents)
            {
                // get all events witthin  same task start 
                List<IGrouping<long, EventLogSqlServer>> events = dbcontext.EventLogSqlServers.Where(x => x.TaskStart == startTime 
                    && x.TaskId == task.TaskId && x.IsDeleted == false).ToList().GroupBy(x => x.UserId).ToList();

                foreach (IGrouping<long, EventLogSqlServer> logList in events)
                {
                    // Only the user's earliest calendar date under this shift start is walked, in
                    // time order; events on later dates keep their links.
                    IOrderedEnumerable<EventLogSqlServer> eventList = logList.GroupBy(x => x.TimeStamp.Date).OrderBy(x => x.Key).First().OrderBy(x => x.TimeStamp);

                    EventLogSqlServer prev = null;

                    foreach (EventLogSqlServer shiftLog in eventList)
                    {
                        // A check-in starts a new pair with no links, and any log whose
                        // previousIndex points at it is cleared; the lookup filters on stored
                        // values, so links changed earlier in this loop but not yet saved are not
                        // matched.
                        if (shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
                        {
                            shiftLog.nextIndex = -1;
                            shiftLog.previousIndex = -1;
                            EventLogSqlServer prevLog = dbcontext.EventLogSqlServers.FirstOrDefault(x => x.previousIndex ==
                                                                                          shiftLog.EventLogId);

                            if (prevLog != null)
                            {
                                prevLog.previousIndex = -1;
                            }
                        }
                        else if (shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
                        {
                            // A check-out loses its forward link, and any log whose nextIndex
                            // points at it is cleared, before it is paired again.
                            shiftLog.nextIndex = -1;
                            EventLogSqlServer nextLog = dbcontext.EventLogSqlServers.FirstOrDefault(x => x.nextIndex ==
                                                                                          shiftLog.EventLogId);
                            if (nextLog != null)
                            {
                                nextLog.nextIndex = -1;
                            }
                            
                            // Paired with prev only when prev is not itself a check-out; example:
                            // In(5), Out(6), Out(7) gives 6.previousIndex = 5, 5.nextIndex = 6,
                            // 7.previousIndex = -1.
                            if (prev == null || prev.EventId==2)
                            {
                                shiftLog.previousIndex = -1;
                            }
                            else
                            {
                                shiftLog.previousIndex = prev.EventLogId;
                                prev.nextIndex = shiftLog.EventLogId;
                            }
                           
                        }                        
                        // prev advances on every event type, so an event that is neither check-in
                        // nor check-out can still become the partner of the next check-out.
                        prev = shiftLog;
                    }

                    
                }
            }

            dbcontext.SaveChanges();
        }
        


        /// <summary>
        /// userId of -1 rearranges every user's events, otherwise only that user's; returns false
        /// when any task throws, and then the whole transaction is rolled back.
        /// </summary>
        public bool ReArrangeDay(long customerId, long userId, DateTime dayBegin, DateTime dayEnd)
        {
            bool successfull = true;
            
            // Tasks are read before the transaction begins.
            List<TaskSqlServer> tasks = GetTasksOfCustomer(customerId);
            using (NCheckDbContextSqlServer nDbcontext = CreateNcheckDbContext())
            {
                // Every SaveChanges made through nDbcontext inside ReArrangeWorkTimes joins this
                // transaction, so nothing is kept unless all tasks succeed.
                using (DbContextTransaction trans = nDbcontext.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (TaskSqlServer task in tasks)
                        {
                            ReArrangeWorkTimes(task.TaskId, userId, nDbcontext, dayBegin, dayEnd);
                        }
                    }
                    catch (Exception ex)
                    {
                        successfull = false;
                    }
                    finally
                    {
                        if (successfull)
                        {
                            trans.Commit();
                        }
                        else
                        {
                            trans.Rollback();
                        }
                    }
                }
            }
            return successfull;
        }

        private void ReArrangeWorkTimes(long shiftId, long userId, NCheckDbContextSqlServer dbContext, DateTime start, DateTime end)
        {
            IQueryable<EventLogSqlServer> eventLogs = dbContext.EventLogSqlServers.Where(x => x.TaskId == shiftId &&
                        x.TimeStamp >= start && x.TimeStamp < end && x.IsDeleted == false);
            // -1 means all users.
            if (userId != -1)
            {
                eventLogs = eventLogs.Where(x => x.UserId == userId);
            }

            IQueryable<EventLogSqlServer> upateEvents = eventLogs;

            // Distinct shift starts of events in the range; each is then reloaded in full, so
            // events outside start..end with the same TaskStart are rearranged too.
            List<DateTime> eventDates = eventLogs.Select(x => x.TaskStart).Distinct().ToList();
            foreach (DateTime startTime in eventDates)
            {

                upateEvents = dbContext.EventLogSqlServers.Where(x => x.TaskStart == startTime && x.TaskId == shiftId && x.IsDeleted == false);
                if (userId != -1)
                {
                    upateEvents = upateEvents.Where(x => x.UserId == userId);
                }
                // Ordering happens in the database before the in-memory GroupBy, which keeps each
                // user's events in timestamp order within its group; the alternating pass below
                // depends on that order.
                List<IGrouping<long, EventLogSqlServer>> events = upateEvents.OrderBy(x => x.TimeStamp).ToList().GroupBy(x => x.UserId).ToList();

                foreach (IGrouping<long, EventLogSqlServer> logList in events)
                {
                    // Only the user's earliest date under this shift start is relinked here; the
                    // alternating pass later covers every date.
                    IOrderedEnumerable<EventLogSqlServer> eventList = logList.GroupBy(x => x.TimeStamp.Date).OrderBy(x => x.Key).First().OrderBy(x => x.TimeStamp);

                    EventLogSqlServer prev = null;

                    foreach (EventLogSqlServer shiftLog in eventList)
                    {
                        // Same clearing as in CalculateTaskReturns, again filtered on stored
                        // values.
                        if (shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
                        {
                            EventLogSqlServer errorEvent = dbContext.EventLogSqlServers.FirstOrDefault(x => x.previousIndex ==
                                                                                          shiftLog.EventLogId);
                            if (errorEvent != null)
                            {
                                errorEvent.previousIndex = -1;
                            }

                            shiftLog.nextIndex = -1;
                            shiftLog.previousIndex = -1;

                        }
                        else if (shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
                        {
                            EventLogSqlServer errorEvent = dbContext.EventLogSqlServers.FirstOrDefault(x => x.nextIndex ==
                                                                          shiftLog.EventLogId);
                            if (errorEvent != null)
                            {
                                errorEvent.nextIndex = -1;
                            }

                            // Unlike CalculateTaskReturns, prev.nextIndex is not set here; the
                            // alternating pass sets forward links.
                            if (prev == null || prev.EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
                            {
                                shiftLog.previousIndex = -1;
                            }
                            else
                            {
                                shiftLog.previousIndex = prev.EventLogId;
                            }
                        }
                        prev = shiftLog;
                    }

                    // Walks all of the user's events for this shift start across every date,
                    // forcing positions 0, 2, 4… to check-ins and 1, 3, 5… to check-outs; example:
                    // In(A), In(B), Out(C) becomes A In, B Out with B.previousIndex = A and
                    // A.nextIndex = B, then C In with previousIndex -1.
                    int index = 0;

                    foreach (EventLogSqlServer shiftLog in logList)
                    {
                        // Each type change is saved at once, inside the caller's transaction, and
                        // logged with the event id and its new type.
                        if (index == 0 && shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
                        {
                            shiftLog.EventId = (long)SQLite.NCheckDefaultEvents.CheckIn;
                            shiftLog.previousIndex = -1;
                            dbContext.SaveChanges();

                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("#{0}: Log Type Changed : {1}", shiftLog.EventLogId, "Entry"));
                        }

                        if (index == 1 && shiftLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
                        {
                            shiftLog.EventId = (long)SQLite.NCheckDefaultEvents.CheckOut;
                            // prev is the event at the preceding even position, always set because
                            // index 0 runs first.
                            shiftLog.previousIndex = prev.EventLogId;
                            shiftLog.nextIndex = -1;
                            dbContext.SaveChanges();

                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("#{0}: Log type changed: {1}", shiftLog.EventLogId, "Exit"));
                        }

                        if (index == 0)
                        {
                            prev = shiftLog;
                        }
                        if (index == 1)
                        {
                            // An odd-position event is forward-linked from its even partner even
                            // when its type was already correct.
                            prev.nextIndex = shiftLog.EventLogId;
                        }
                        index = index == 0 ? 1 : 0;
                    }
                }
            }
            // Persists the nextIndex links set at odd positions and any first-pass changes not yet
            // saved.
            dbContext.SaveChanges();
        }

    }
}
