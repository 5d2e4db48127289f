/*
 * Reads one page of event log rows for a customer and time window, narrowed by optional filters,
 * and turns each row into a view with a task instance status, the user's full name and its
 * attached image data. The filters are added step by step to one deferred query. In error-only
 * mode, a separate error-event query runs first and only its users are kept. For some rows the
 * status depends on a second query against the same context. The context is disposed before the
 * list is returned.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper.QueryableExtensions;
using System;
using AutoMapper;
using NCheck.Core.Model.Custom;
using System.Data.SqlClient;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : Interfaces.Repositories.ITaskRepository
    {
        /// <summary>
        /// Passing -1 for userId, taskId or userGroupId turns that filter off. startIndex and count
        /// select the page after the user-then-timestamp ordering.
        /// </summary>
        public IList<EventLogViewWithData> GetRawEventLogViewWithDataRange(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors, bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            List<EventLogViewWithData> EventLogViewsWithData = new List<EventLogViewWithData>();
            using (var dbContext = CreateDBDbContext())
            {
                // The rows are only read, so change detection and tracking are turned off.
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                #region "Query"
                // Base filter: TaskStart between from and to (both ends included), the given
                // customer, and a Status that is null or not 2. The Include calls load the user
                // and the data rows together with each event.
                var query = dbContext.EventLogSqlServers.AsNoTracking().Include(x => x.UserSqlServer).Include(o => o.EventLogDataSqlServers)
                .Where(o =>
                    ((o.TaskStart >= from && o.TaskStart <= to)
                    && o.CustomerId == customerId) && (o.Status == null || o.Status != 2));
                if (!showDeleted)
                {
                    query = query.Where(o => o.IsDeleted == false);
                }
                if (loadOnlyErrors)
                {
                    // Time of day in seconds, e.g. 06:30 gives 23400. It is passed with 86399 (the
                    // last second of a day) as the bounds for the error query.
                    var dayBeginTimeInSecond = (long)dayBeginTime.TimeOfDay.TotalSeconds;
                    var eventData = CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, 1, 2, userId, userGroupId, customerId, taskId, from, to, dayBeginTimeInSecond, 86399, -1, -1);
                    // Each user with error events is added once. If there are no error events the
                    // list is empty, so no rows match.
                    var userIds = new List<long>();
                    foreach (var item in eventData)
                    {
                        if (!userIds.Contains(item.UserId))
                        {
                            userIds.Add(item.UserId);
                        }
                    }
                    query = query.Where(o => userIds.Contains(o.UserId));
                }
                else
                {
                    // userId is applied directly only here. In error-only mode it reaches the
                    // error query instead.
                    if (userId != -1)
                    {
                        query = query.Where(o => o.UserId == userId);
                    }
                }
                if (taskId != -1)
                {
                    query = query.Where(o => o.TaskId == taskId);
                }
                if (userGroupId != -1)
                {
                    // The group's user ids are read into a list first, so the following filter
                    // compares against a fixed set.
                    var usergroups = dbContext.UserToUserGroupSqlServers.Where(x => x.UserGroupId == userGroupId).Select(x => x.UserId).ToList();
                    query = query.Where(o => usergroups.Contains(o.UserId));
                }
                // Ordering comes before Skip and Take so that pages follow a stable order after
                // all filters.
                query = query.OrderBy(o => o.UserId).ThenBy(o => o.TimeStamp).Skip(startIndex).Take(count);
                #endregion "Query"
                // Read once so every row is compared with the same moment.
                var rightNow = DateTime.Now;
                foreach (var evt in query)
                {
                    var currentLog = Mapper.Map<EventLog>(evt);
                    var currentLogView = new EventLogViewWithData(currentLog);
                    // The default status applies unless one of the cases below matches.
                    currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFinished;
                    if (currentLogView.EventId == 2 && currentLogView.PreviousEventLogId == -1)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.DoesNotStartFromFirst;
                    }
                    else if (currentLogView.EventId == 1 && currentLogView.NextEventLogId == -1)
                    {
                        var sameInstance = TaskHelper.IsSameInstance((long)currentLogView.TaskStart.TimeOfDay.TotalSeconds, currentLogView.TaskEndInSeconds, currentLogView.TimeStamp, rightNow);
                        if (sameInstance)
                        {
                            // Finds this user's latest non-deleted event with id 1 at or after
                            // this timestamp; on equal timestamps the higher id wins. If that
                            // event is this row, or none is found, this row counts as the latest
                            // and gets CheckedIn. Otherwise it gets Valid.
                            var lastEventLogInSameInstance = dbContext.EventLogSqlServers.Where(x => x.UserId == currentLogView.UserId && x.TimeStamp >= currentLogView.TimeStamp && x.IsDeleted == false && x.EventId == 1).OrderByDescending(x => x.TimeStamp).ThenByDescending(x => x.EventLogId).FirstOrDefault();
                            if (lastEventLogInSameInstance == null || lastEventLogInSameInstance.EventLogId == currentLogView.EventLogId)
                            {
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.CheckedIn;
                            }
                            else
                            {
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.Valid;
                            }
                        }
                        else
                        {
                            currentLogView.TaskInstanceStatus = TaskInstanceStatus.Valid;
                        }
                    }
                    // A deleted row gets Deleted, replacing any status set above.
                    if (currentLogView.IsDeleted)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Deleted;
                    }
                    currentLogView.UserName = string.Format("{0} {1}", evt.UserSqlServer.FirstName, evt.UserSqlServer.LastName);
                    // LoginData is always assigned a list, which stays empty when the event has no
                    // data rows.
                    var eventLogDataModel = new List<EventLogDataModel>();
                    if (evt.EventLogDataSqlServers != null && evt.EventLogDataSqlServers.Count > 0)
                    {
                        foreach (var eventLogDataSqlServer in evt.EventLogDataSqlServers)
                        {
                            var eventDataModel = new EventLogDataModel()
                            {
                                EventLogDataId = eventLogDataSqlServer.EventLogDataId,
                                EventLogId = eventLogDataSqlServer.EventLogId,
                                Image = eventLogDataSqlServer.Image
                            };
                            eventLogDataModel.Add(eventDataModel);
                        }
                    }
                    currentLogView.LoginData = eventLogDataModel;
                    EventLogViewsWithData.Add(currentLogView);
                }
            }
            // Returns an empty list when no rows match.
            return EventLogViewsWithData;
        }
    }
}
