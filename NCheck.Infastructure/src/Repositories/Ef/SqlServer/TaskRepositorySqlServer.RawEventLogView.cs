/*
 * Reads one customer's event log rows for a time window from SQL Server and returns them as
 * EventLogView objects with a status and user details attached. Filters are added to one EF query
 * step by step: deletion rules, then either the users found by the error-event query or a single
 * user, then task and user group. The rows are ordered, optionally paged, then mapped one by one.
 * The status of a trailing EventId 1 row may need a second query against the same context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Task = NCheck.Core.Model.Task;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        public IList<EventLogView> GetRawEventLogViewRange(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors,
            bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            var result = new List<EventLogView>();

            using (var ctx = CreateDBDbContext())
            {
                // Together with AsNoTracking below, this keeps the context read-only, so mapped
                // entities are not tracked or change-scanned.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                
                // Including the user row makes entry.UserSqlServer available when the name fields
                // are copied at the end of the loop.
                IQueryable<EventLogSqlServer> query = ctx.EventLogSqlServers.AsNoTracking().Include(s=>s.UserSqlServer)
                    .Where(x => x.CustomerId == customerId && x.TimeStamp >= from && x.TimeStamp <= to);

                // With showDeleted, only rows that are both deleted and have Status 2 are hidden;
                // other deleted rows stay in.
                if (showDeleted) query = query.Where(x => !(x.IsDeleted && x.Status == 2));
                else query = query.Where(x => x.IsDeleted == false);

                if (loadOnlyErrors)
                {
                    var userIds = new List<long>();
                    // The day start is passed as seconds after midnight, so 06:30 becomes 23400.
                    var checkInCheckOuts = CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, 1, 2, userId, userGroupId,
                        customerId, taskId, from, to, (long) dayBeginTime.TimeOfDay.TotalSeconds, 86399, -1, -1);

                    // The distinct user ids become an IN list in SQL; if the error query returns
                    // nothing, the list is empty and no row matches.
                    foreach (var checkInCheckOutHelperView in checkInCheckOuts)
                    {
                        if (!userIds.Contains(checkInCheckOutHelperView.UserId))
                        {
                            userIds.Add(checkInCheckOutHelperView.UserId);
                        }
                    }
                    
                    query = query.Where(x => userIds.Contains(x.UserId));
                }
                else if (userId != -1)
                {
                    query = query.Where(x => x.UserId == userId);
                }

                if (taskId != -1)
                {
                    query = query.Where(x => x.TaskId == taskId);
                }

                if (userGroupId != -1)
                {
                    // Group members are loaded into memory first and then sent back as an IN list.
                    var usergroups = ctx.UserToUserGroupSqlServers.Where(x => x.UserGroupId == userGroupId).Select(s=>s.UserId).ToList();
                    query = query.Where(x=> usergroups.Contains(x.UserId));
                }

                // LINQ to Entities needs an OrderBy before Skip, so this must stay ahead of
                // paging.
                query = query.OrderBy(x => x.UserId).ThenBy(x => x.TimeStamp);

                // Paging needs both values set; startIndex 20 with count 10 returns rows 21 to 30
                // of the ordered set.
                if (startIndex != -1 && count != -1)
                {
                    query = query.Skip(startIndex).Take(count);
                }

                // Each row in this call is compared against this same moment.
                var now = DateTime.Now;

                foreach (var entry in query)
                {
                    var eventLog = Mapper.Map<EventLog>(entry);

                    var currentLogView = new EventLogView(eventLog);
                    currentLogView.TaskInstanceStatus = TaskInstanceStatus.NotValidated;
                    // Rows default to NotValidated; EventId 2 with no previous link becomes
                    // CheckedIn; EventId 1 with no next link is checked further.
                    if (currentLogView.EventId == 2 && currentLogView.PreviousEventLogId == -1)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.CheckedIn;
                    }
                    else if (currentLogView.EventId == 1 && currentLogView.NextEventLogId == -1)
                    {
                        if (TaskHelper.IsSameInstance((long) currentLogView.TaskStart.TimeOfDay.TotalSeconds,
                            currentLogView.TaskEndInSeconds, currentLogView.TimeStamp, now))
                        {
                            // Finds the user's newest non-deleted EventId 1 row at or after this
                            // one; ties on time go to the highest id.
                            var checkout = ctx.EventLogSqlServers.Where(x => x.UserId == currentLogView.UserId &&
                                                                             x.TimeStamp >= currentLogView.TimeStamp && !x.IsDeleted &&
                                                                             x.EventId == 1)
                                .OrderByDescending(x => x.TimeStamp)
                                .ThenByDescending(x => x.EventLogId).FirstOrDefault();

                            // If that newest row is this row itself, or none is found, the status
                            // stays NotValidated.
                            if (checkout == null || checkout.EventLogId == currentLogView.EventLogId)
                            {
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.NotValidated;
                            }
                            else
                            {
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFinished;
                            }
                        }
                        else
                        {
                            currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFinished;
                        }
                    }

                    // Deletion overrides any status set above.
                    if (currentLogView.IsDeleted)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Deleted;
                    }

                    // The display name is written as "FirstName, LastName".
                    currentLogView.UserName = string.Format("{0}, {1}", entry.UserSqlServer.FirstName,
                        entry.UserSqlServer.LastName);
                    currentLogView.EmployeeId = entry.UserSqlServer.StringField1;
                    currentLogView.LoginName = entry.UserSqlServer.LoginName;

                    result.Add(currentLogView);
                }
            }

            return result;
        }
    }
}
