using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        /// <summary>
        /// Gets the first event log for a specific task of a specific customer.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="taskId">The task id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public EventLog GetFirstEventLogForTask(long customerId, long taskId, long userId)
        {
            EventLog result = null;
            using (NCheckDbContextSqlServer context = CreateDBDbContext())
            {
                var logs = context.EventLogSqlServers.Where(e => e.CustomerId == customerId && e.TaskId == taskId).OrderBy(c => c.TimeStamp).FirstOrDefault();
                if (logs != null)
                {
                    result = Mapper.Map<EventLog>(logs);
                }
            }

            return result;
        }

        // The state BatchImportEventLog carries from one row to the next (declared nowhere in the
        // given code): the user of the previous row, whether this row starts a new user, the tracked
        // start-event row and the id the last added row gets.
        private long previewsUserId = -1;
        private bool newUser;
        private EventLogSqlServer takenUserLastEventLog;
        private long eventLogIndex;

        /// <summary>
        /// Inserts an array of event logs to the database.
        /// NOTE: As the next two rows will be used, this method assumes that the EventLogs list is ordered by the UserId (first) and the EvId (second).
        ///	Caller must ensure this predefined order, otherwise some integrity problems will occur in how-previous and how-next chains.
        /// </summary>
        /// <param name="eventlogs">The eventlogs.</param>
        /// <param name="startEventId">The start event id.</param>
        /// <param name="inertedId">The inserted identifier.</param>
        /// <returns></returns>
        public bool BatchImportEventLog(IList<EventLog> eventlogs, long startEventId, out long inertedId)
        {
            bool result = false;
            inertedId = -1;

            using (NCheckDbContextSqlServer context = CreateDBDbContext())
            {
                // Change detection is off so that adding many rows does not rescan tracked
                // entities on each Add. This works because the only entity changed after Add is
                // the start-event row whose nextIndex is set, and that change still has to reach
                // SaveChanges.
                context.Configuration.AutoDetectChangesEnabled = false;
                // The ids the rows will get follow the highest id in the table.
                this.eventLogIndex = context.EventLogSqlServers.Select(e => (long?)e.EventLogId).Max() ?? 0;
                foreach (EventLog item in eventlogs)
                {
                    //Do not forget, This method assumes that the EventLogs list is ordered by the UserId (first) and the EvId (second).
                    if (previewsUserId != item.UserId)
                    {
                        newUser = true;
                        previewsUserId = item.UserId;
                    }
                    else
                    {
                        newUser = false;
                    }

                    EventLogSqlServer log = Mapper.Map<EventLogSqlServer>(item);
             
                    if (item.EventId != startEventId)
                    {
                        if (newUser)
                        {
                            // A user's first event that is not a start event has no predecessor in
                            // this batch.
                            log.previousIndex = -1;
                            this.takenUserLastEventLog = null;
                        }
                        else
                        {
                            // Example: if eventLogIndex is 10 and a start event was just added as
                            // 11, the next event of the same user gets previousIndex 11. The start
                            // row gets nextIndex 12, and this row becomes 12.
                            log.previousIndex = this.eventLogIndex;

                            if (this.takenUserLastEventLog != null)
                                this.takenUserLastEventLog.nextIndex = this.eventLogIndex + 1;
                        }

                        // eventLogIndex is assumed to equal the identity the database will give
                        // this row. previousIndex holds the value from before the increment, which
                        // is the id of the row added just before it.
                        inertedId = ++this.eventLogIndex;
                        context.EventLogSqlServers.Add(log);
                        // Only the row straight after a start event gets linked forward. Later
                        // rows of the same user keep their default nextIndex.
                        this.takenUserLastEventLog = null;
                    }
                    else
                    {
                        inertedId = ++this.eventLogIndex;
                        log.previousIndex = -1;
                        log.nextIndex = -1;
                        // The tracked start-event entity is kept so the following entry of the
                        // same user can set its nextIndex. Both links start at -1, meaning no
                        // neighbour.
                        this.takenUserLastEventLog = context.EventLogSqlServers.Add(log);
                    }

                }

                // result is set before SaveChanges, so a failing save throws instead of returning
                // false. All rows are written in one SaveChanges call.
                result = true;
                context.SaveChanges();
            }
            return result;
        }

        /// <summary>
        /// Rearranges the  next ids.
        /// </summary>
        public void RearrangeNextIds()
        {
            using (NCheckDbContextSqlServer context = CreateDBDbContext())
            {
                // Each event with id 2 that has a predecessor writes its own id into that
                // predecessor's nextIndex. First throws if the row named by previousIndex does not
                // exist.
                foreach (var outLog in context.EventLogSqlServers.Where(e => e.EventId == 2 && e.previousIndex != -1))
                {
                    context.EventLogSqlServers.First(e => e.EventLogId == outLog.previousIndex).nextIndex = outLog.EventLogId;
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Gets the event log data.
        /// </summary>
        /// <param name="eventLogId">The event log id.</param>
        /// <returns></returns>
        public IList<EventLogDataModel> GetEventLogData(long eventLogId)
        {
            List<EventLogDataModel> result = new List<EventLogDataModel>();
            using (NCheckDbContextSqlServer context = CreateDBDbContext())
            {
               // Read-only query, so entities are not tracked.
               var dbQuery= context.EventLogDataSqlServers.AsNoTracking();
                result = Mapper.Map<List<EventLogDataSqlServer>, List<EventLogDataModel>>(dbQuery.Where(e => e.EventLogId == eventLogId).ToList());
            }

            return result;
        }

        /// <summary>
        /// Gets the event log.
        /// </summary>
        /// <param name="id">The event log identifier.</param>
        /// <returns></returns>
        public EventLog GetEventLog(long id)
        {
            using (NCheckDbContextSqlServer context = CreateDBDbContext())
            {
                return Mapper.Map<EventLog>(context.EventLogSqlServers.Find(id));
            }
        }

        /// <summary>
        /// Get checkin checkouts only rows.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="usergroupId"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="dayBeginTime"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<EventLogViewWithFirstAndMatchingLastEvents> GetEventLogViewRange(long customerId, long taskId, long userId, long usergroupId, bool loadOnlyErrors, DateTime from, DateTime to,
                                                            DateTime dayBeginTime, int startIndex, int count)
        {
            IList<EventLogViewWithFirstAndMatchingLastEvents> result = new List<EventLogViewWithFirstAndMatchingLastEvents>();
            List<CheckInCheckOutHelperView> helper = null;

            if (loadOnlyErrors)
            {
                long taskStartSeconds = (long)dayBeginTime.TimeOfDay.TotalSeconds;
                // 23:59:59 equals 86399 seconds, so a task day spans the whole day less one
                // second.
                long taskSpanSeconds = 23 * 60 * 60 + 59 * 60 + 59;                                                                    //23:59:59:Default dayspan

                // 1 and 2 are passed as the check-in and check-out event ids, the same pair used
                // by ExecuteSelect and the count query.
                helper = CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, 1, 2, userId, usergroupId, customerId, taskId, from, to, taskStartSeconds, taskSpanSeconds, count, startIndex);
            }
            else
            {
                helper = CheckInCheckOutQrySqlServer.ExecuteSelect(_connectionString, 1, 2, userId, usergroupId, customerId, taskId, from, to, count, startIndex);
            }

            // The time is taken once so that every row in this page is compared against the same
            // moment.
            DateTime nowTimeStamp = DateTime.Now;
            //From the temporarily select object, create the view object
            foreach (CheckInCheckOutHelperView item in helper)
            {
                // Rows with both timestamps present stay Completed.
                TaskInstanceStatus statusForCheckInRow = TaskInstanceStatus.Valid;

                //First compute status
                EventLogViewWithFirstAndMatchingLastEvents viewItem;

                // A null or MinValue check-in means only a check-out was found. FirstEventId is
                // filled in so the view row still names a check-in event.
                if (item.CheckInTS == null || item.CheckInTS == DateTime.MinValue)
                {
                    statusForCheckInRow = TaskInstanceStatus.DoesNotStartFromFirst;
                    item.FirstEventId = 1;
                }
                else if (item.CheckOutTS == null || item.CheckOutTS == DateTime.MinValue)
                {
                    DateTime taskStartTime = item.TaskStartSeconds;
                    long taskStartSeconds = (long)taskStartTime.TimeOfDay.TotalSeconds;
                    long taskSpanSeconds = item.TaskSpanSeconds;
                    // An open check-in is Running while now is still in the same task instance as
                    // the check-in. Otherwise it is Ignored.
                    if (TaskHelper.IsSameInstance(taskStartSeconds, taskSpanSeconds, item.CheckInTS.Value, nowTimeStamp))
                    {
                        statusForCheckInRow = TaskInstanceStatus.CheckedIn;
                    }
                    else
                    {
                        statusForCheckInRow = TaskInstanceStatus.SameEventRepeat;
                    }
                    item.LastEventId = 2;
                }

                viewItem = new EventLogViewWithFirstAndMatchingLastEvents();
                ModelConvertionHelper.CopyToEventLogView(viewItem, item, statusForCheckInRow);

                result.Add(viewItem);
            }
            return result;
        }

        /// <summary>
        /// Get count of checkin checkouts only rows..
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="usergroupId"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public int GetEventLogViewRangeCount(long customerId, long taskId, long userId, long usergroupId, DateTime from, DateTime to)
        {
            // This count does not take loadOnlyErrors into account, so it counts all pairs in the
            // range.
            return CheckInCheckOutQrySqlServer.ExecuteSelectCount(_connectionString, 1, 2, userId, usergroupId, customerId, taskId, from, to);
        }
    }
}
