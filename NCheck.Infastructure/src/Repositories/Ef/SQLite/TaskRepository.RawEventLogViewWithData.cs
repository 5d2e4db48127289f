/*
 * Builds one page of event-log rows for a customer whose task start falls in a time window, adding
 * user names, attached image data and a computed task instance status. The Entity Framework query
 * is narrowed step by step: by deletion flag, then by users with error events or by one user, then
 * by task and user group. It is then ordered and paged. Each row is mapped with AutoMapper and
 * classified, and some rows trigger a further query on the same context to find the user's latest
 * matching event.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<EventLogViewWithData> GetRawEventLogViewWithDataRange(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors, bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            List<long> usergroups = null;
            List<EventLogViewWithData> items = new List<EventLogViewWithData>();
            using (NCheckDbContext cxt = CreateContext())
            {
                // Together with AsNoTracking, entities are only read and never tracked for
                // changes, so nothing here can be saved back through this context.
                cxt.Configuration.AutoDetectChangesEnabled = false;
                // Eager loading of User and EventLogDatas lets the name and image copying below
                // work from data loaded with each row.
                IQueryable<EventLog> query = cxt.EventLogs.AsNoTracking().Include("User").Include("EventLogDatas");
                // Both window ends are inclusive, and rows with a null Status are kept.
                query = query.Where(x => x.TaskStart >= from && x.TaskStart <= to && x.CustomerId == customerId && (x.Status == null || x.Status != 2));

                if (!showDeleted)
                {
                    query = query.Where(x => x.IsDeleted == false);
                }

                // With loadOnlyErrors set, userId is not applied directly but only passed to the
                // error query. Rows are limited to users who have any error event, not to the
                // error events themselves.
                if (loadOnlyErrors)
                {
                    List<long> userIds = new List<long>();

                    // The day start goes in as seconds since midnight (06:30 gives 23400), and the
                    // span as 24 hours minus one second, which is 86399.
                    var errors = CheckInCheckOutQry.ExecuteGetErrorEvents(
                        connectionStr, 
                        1L,
                        2L, 
                        userId, 
                        userGroupId, 
                        customerId, 
                        taskId, 
                        from, 
                        to,
                        (long)dayBeginTime.TimeOfDay.TotalSeconds,
                        (long)TimeSpan.FromHours(24).Subtract(TimeSpan.FromSeconds(1)).TotalSeconds,
                        -1,
                        -1);
                    // Each user id is collected once. If there are no errors the list stays empty
                    // and the query returns no rows.
                    foreach (var err in errors)
                    {
                        if(!userIds.Contains(err.UserId))
                        {
                            userIds.Add(err.UserId);
                        }
                    }
                    query = query.Where(x => userIds.Contains(x.UserId));
                }
                else if (userId != -1)
                {
                    query = query.Where(x => x.UserId == userId);
                }
                // A value of -1 for task, user or group means no filter on that field.
                if (taskId != -1)
                {
                    query = query.Where(x => x.TaskId == taskId);
                }
                // A group with no members gives an empty list, so no rows match.
                if (userGroupId != -1)
                {
                    var perms = cxt.UserToUserGroups.Where(x => x.UserGroupId == userGroupId);
                    usergroups = perms.Select(x => x.UserId).ToList();
                    query = query.Where(x => usergroups.Contains(x.UserId));
                }
                // The query must be ordered before Skip and Take. With startIndex 20 and count 10
                // it returns rows 21 to 30.
                query = query.OrderBy(x => x.UserId)
                    .ThenBy(x => x.TimeStamp)
                    .Skip(startIndex).Take(count);
                // Every row is checked against the same captured time.
                DateTime now = DateTime.Now;
                foreach (var item in query)
                {
                    var currentEvent = item;
                    NCheck.Core.Model.EventLog currentEventModel = Mapper.Map<NCheck.Core.Model.EventLog>(currentEvent);
                    EventLogViewWithData currentLogView = new EventLogViewWithData(currentEventModel);

                    // This default stays unless a branch below replaces it.
                    currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFinished;
                    // An event 2 with no previous linked event is treated as Deleted.
                    if (currentLogView.EventId == 2 && currentLogView.PreviousEventLogId == -1)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Deleted;
                    }
                    else if (currentLogView.EventId == 1 && currentLogView.NextEventLogId == -1)
                    {
                        // An event 1 with no next event is still CheckedIn only while TaskHelper
                        // says it belongs to the current instance and no later event 1 exists.
                        if (TaskHelper.IsSameInstance((long)currentLogView.TaskStart.TimeOfDay.TotalSeconds,
                            currentLogView.TaskEndInSeconds, currentLogView.TimeStamp, now))
                        {
                            // Finds the user's latest non-deleted event 1 at or after this row,
                            // with ties broken by the highest EventLogId.
                            EventLog maxEvent = cxt.EventLogs
                                .Where(x => x.UserId == currentLogView.UserId && x.TimeStamp >= currentLogView.TimeStamp && x.IsDeleted == false && x.EventId == 1)
                                .OrderByDescending(x => x.TimeStamp)
                                .ThenByDescending(x => x.EventLogId)
                                .FirstOrDefault();
                            if (maxEvent == null || maxEvent.EventLogId == currentLogView.EventLogId)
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
                            // Once the instance has passed, an unanswered event 1 counts as Valid.
                            currentLogView.TaskInstanceStatus = TaskInstanceStatus.Valid;
                        }
                    }
                    // The deleted flag overrides whichever status was set above.
                    if (currentLogView.IsDeleted)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Deleted;
                    }
                    currentLogView.UserName = string.Format("{0} {1}", currentEvent.User.FirstName, currentEvent.User.LastName);
                    // Only the ids and image are copied. LoginData is always set, as an empty list
                    // when there is no data.
                    List<EventLogDataModel> eventLogDatas = new List<EventLogDataModel>();
                    if (currentEvent.EventLogDatas != null && currentEvent.EventLogDatas.Count > 0)
                    {
                        foreach (var data in currentEvent.EventLogDatas)
                        {
                            EventLogDataModel item2 = new EventLogDataModel();
                            item2.EventLogDataId = data.EventLogDataId;
                            item2.EventLogId = data.EventLogId;
                            item2.Image = data.Image;
                            eventLogDatas.Add(item2);
                        }
                    }
                    currentLogView.LoginData = eventLogDatas;
                    items.Add(currentLogView);
                }
            }
            // An empty list is returned when nothing matches.
            return items;
        }
    }
}
