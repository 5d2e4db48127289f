/*
 * Reads and repairs event logs for the task repository. It back-links check-out logs to their
 * predecessor, loads log detail rows and single logs through AutoMapper, and builds paged
 * check-in/check-out views with a computed status. Each method opens its own context from
 * CreateContext and disposes it before returning. The view methods run queries from
 * CheckInCheckOutQry against connectionStr rather than through the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        #region ITaskRepository Members

        public void RearrangeNextIds()
        {
            using (var context = CreateContext())
            {
                // Only check-outs whose previousIndex is not -1 are walked. The query runs lazily
                // when the loop starts.
                var logs = context.EventLogs.Where(e => e.EventId == (long)NCheckDefaultEvents.CheckOut && e.previousIndex != -1);

                foreach (var outLog in logs)
                {
                    // First throws if no log has that id. Setting the predecessor's nextIndex
                    // makes the link go both ways, and the tracked changes are written in one
                    // SaveChanges.
                    context.EventLogs.First(e => e.EventLogId == outLog.previousIndex).nextIndex = outLog.EventLogId;
                }
                context.SaveChanges();
            }
        }

        public IList<EventLogDataModel> GetEventLogData(long eventLogId)
        {
            var models = new List<EventLogDataModel>();
            using (var context = CreateContext())
            {
                // The rows are only read and mapped, so the context does not track them.
                var logs = context.EventLogDatas.AsNoTracking().Where(e => e.EventLogId == eventLogId).ToList();
                models = Mapper.Map<List<EventLogData>, List<EventLogDataModel>>(logs);
            }
            return models;
        }

        public NCheck.Core.Model.EventLog GetEventLog(long id)
        {
            using (var context = CreateContext())
            {
                // Find looks up the entity by its key, and the result is mapped to the core model
                // before the context is disposed.
                var log = context.EventLogs.Find(id);
                return Mapper.Map<NCheck.Core.Model.EventLog>(log);
            }
        }

        public IList<EventLogViewWithFirstAndMatchingLastEvents> GetEventLogViewRange(long customerId, long taskId, long userId, long usergroupId, bool loadOnlyErrors, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            var ls = new List<EventLogViewWithFirstAndMatchingLastEvents>();
            List<CheckInCheckOutHelperView> result = null;
            // In error mode the query also gets the day window in seconds since midnight. For
            // example, a dayBeginTime of 06:30 gives 23400, and the end is fixed at 86399, the
            // last second of a day.
            if (loadOnlyErrors)
            {
                long dayBeginTimeSeconds = (long)dayBeginTime.TimeOfDay.TotalSeconds;
                const long dayEndTimeSeconds = 24 * 3600 - 1;
                result = CheckInCheckOutQry.ExecuteGetErrorEvents(connectionStr, (long)NCheckDefaultEvents.CheckIn, (long)NCheckDefaultEvents.CheckOut,
                    userId, usergroupId, customerId, taskId, from, to, dayBeginTimeSeconds, dayEndTimeSeconds, count,
                    startIndex);
            }
            else
            {
                result = CheckInCheckOutQry.ExecuteSelect(connectionStr, (long)NCheckDefaultEvents.CheckIn, (long)NCheckDefaultEvents.CheckOut,
                    userId, usergroupId, customerId, taskId, from, to, count,
                    startIndex);
            }

            // Read once so every row is judged against the same instant.
            DateTime now = DateTime.Now;
            foreach (var item in result)
            {
                var status = TaskInstanceStatus.Valid;
                // A row with no check-in gets DoesNotStartFromFirst, and a row with a check-in but
                // no check-out gets one of the two statuses below. Rows with both timestamps stay
                // Valid.
                if (item.CheckInTS == null || item.CheckInTS == DateTime.MinValue)
                {
                    status = TaskInstanceStatus.DoesNotStartFromFirst;
                    item.FirstEventId = 1;
                }
                else if (item.CheckOutTS == null || item.CheckOutTS == DateTime.MinValue)
                {
                    // Only the time-of-day part of TaskStartSeconds is used.
                    long taskStartSec = (long)item.TaskStartSeconds.TimeOfDay.TotalSeconds;
                    // An open check-in inside the current task instance counts as still checked
                    // in. Otherwise the sequence is unfinished.
                    if (TaskHelper.IsSameInstance(taskStartSec, item.TaskSpanSeconds, item.CheckInTS.Value, now))
                    {
                        status = TaskInstanceStatus.CheckedIn;
                    }
                    else
                    {
                        status = TaskInstanceStatus.SequenceNotFinished;
                    }
                    item.LastEventId = 2;
                }
                var v = new EventLogViewWithFirstAndMatchingLastEvents();
                ModelConvertionHelper.CopyToEventLogView(v, item, status);
                ls.Add(v);
            }
            return ls;
        }

        /// <summary>
        /// Uses the same filters as the plain range query, without error mode or paging.
        /// </summary>
        public int GetEventLogViewRangeCount(long customerId, long taskId, long userId, long usergroupId, DateTime @from, DateTime to)
        {
            return CheckInCheckOutQry.ExecuteSelectCount(connectionStr, (long) NCheckDefaultEvents.CheckIn,
                (long) NCheckDefaultEvents.CheckOut,
                userId, usergroupId, customerId, taskId, from, to);
        }
        #endregion
    }
}
