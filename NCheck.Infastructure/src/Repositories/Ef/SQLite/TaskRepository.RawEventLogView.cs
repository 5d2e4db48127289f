/*
 * Reads a page of raw event-log rows for a customer and time range, and turns each row into an
 * EventLogView with a task-instance status and user details. The Entity Framework query is built
 * up step by step from optional filters, where -1 means "no filter" for user, task, group and
 * paging. When only errors are wanted, an error-event query first supplies the set of users to
 * keep. The rows are then ordered, optionally paged, mapped and classified, and an open check-in
 * may cause one extra query per row.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NCheck.Infastructure.Util;
using AutoMapper;
using System.Collections;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// Both from and to are inclusive bounds on TimeStamp. Only the time of day of dayBeginTime
        /// is used, and it goes to the error query.
        /// </summary>
        public IList<EventLogView> GetRawEventLogViewRange(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors, bool showDeleted, DateTime from, DateTime to, DateTime dayBeginTime, int startIndex, int count)
        {
            List<EventLogView> resultList = new List<EventLogView>();
            using (var ctx = CreateContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Including User is required, because the loop reads the name, employee id and
                // login from item.User.
                IQueryable<EventLog> qryData = ctx.EventLogs.AsNoTracking().Include("User");
                qryData = qryData.Where(x => x.CustomerId == customerId && x.TimeStamp >= from && x.TimeStamp <= to);
                // With showDeleted, deleted rows are kept except those marked as replaced by a
                // newer log. Otherwise only non-deleted rows remain.
                if (showDeleted)
                    qryData = qryData.Where(x => !(x.IsDeleted == true && x.Status == (int)EventLogStatus.ReplacedByNewLog));
                else
                    qryData = qryData.Where(x => x.IsDeleted == false);

                if (loadOnlyErrors)
                {
                    // The day start is passed as seconds since midnight, so 06:30 gives 23400.
                    var qryError = CheckInCheckOutQry.ExecuteGetErrorEvents(connectionStr, 1, 2, userId, userGroupId, customerId, taskId, from, to, (long)dayBeginTime.TimeOfDay.TotalSeconds, 86399, -1, -1);
                    // Only users are taken from the error results, so every matching row of an
                    // affected user is returned, not just the erroneous ones.
                    List<long> userIds = new List<long>();
                    foreach (var item in qryError)
                    {
                        if (!userIds.Contains(item.UserId))
                            userIds.Add(item.UserId);
                    }
                    qryData = qryData.Where(x => userIds.Contains(x.UserId));
                }
                else
                {
                    // Here userId filters the rows directly. In the error branch it only narrows
                    // the error query.
                    if (userId != -1)
                        qryData = qryData.Where(x => x.UserId == userId);
                }
                if (taskId != -1)
                    qryData = qryData.Where(x => x.TaskId == taskId);
                if (userGroupId != -1)
                {
                    var userToUserGroup = ctx.UserToUserGroups.Where(x => x.UserGroupId == userGroupId);
                    var users = userToUserGroup.Select(x => x.UserId).ToList();
                    qryData = qryData.Where(x => users.Contains(x.UserId));
                }

                // The sort gives Skip/Take a stable order. Paging applies only when both
                // startIndex and count are set.
                qryData = qryData.OrderBy(x => x.UserId).ThenBy(x => x.TimeStamp);
                if (startIndex != -1 && count != -1)
                    qryData = qryData.Skip(startIndex).Take(count);

                // Captured once, so every row is compared against the same instant.
                var now = DateTime.Now;
                foreach (var item in qryData)
                {
                    NCheck.Core.Model.EventLog eventLogDB = Mapper.Map<NCheck.Core.Model.EventLog>(item);
                    EventLogView currentLogView = new EventLogView(eventLogDB);
                    // CheckedIn is the default. Only check-outs without a previous log and
                    // check-ins without a next log are reclassified.
                    currentLogView.TaskInstanceStatus = TaskInstanceStatus.CheckedIn;
                    if (currentLogView.EventId == (long)NCheckDefaultEvents.CheckOut && currentLogView.PreviousEventLogId == -1)
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Valid;
                    else if (currentLogView.EventId == (long)NCheckDefaultEvents.CheckIn && currentLogView.NextEventLogId == -1)
                    {
                        // An unmatched check-in inside the still-current instance is compared with
                        // later check-ins. One from an older instance counts as a broken sequence.
                        if (TaskHelper.IsSameInstance(
                                                        (long)currentLogView.TaskStart.TimeOfDay.TotalSeconds,
                                                        currentLogView.TaskEndInSeconds,
                                                        currentLogView.TimeStamp,
                                                        now))
                        {
                            // This separate query runs once for each such row. It orders newest
                            // first, and EventLogId breaks ties between equal timestamps.
                            var qryLatest = ctx.EventLogs.Where(x => x.UserId == currentLogView.UserId && x.TimeStamp >= currentLogView.TimeStamp && x.IsDeleted == false && x.EventId == (long)NCheckDefaultEvents.CheckIn).OrderByDescending(x => x.TimeStamp).ThenByDescending(x => x.EventLogId);
                            var latest = qryLatest.FirstOrDefault();
                            if (latest == null || latest.EventLogId == currentLogView.EventLogId) // this is the only task START event
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.NotValidated; // Doesn’t apply
                            else
                                currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFollowed; // Missing
                        }
                        else
                            currentLogView.TaskInstanceStatus = TaskInstanceStatus.SequenceNotFollowed;
                    }

                    // Deleted overrides any status set above.
                    if (currentLogView.IsDeleted)
                    {
                        currentLogView.TaskInstanceStatus = TaskInstanceStatus.Deleted;
                    }

                    currentLogView.UserName = string.Format("{0} {1}", item.User.FirstName, item.User.LastName);
                    currentLogView.EmployeeId = item.User.StringField1;
                    currentLogView.LoginName = item.User.LoginName;
                    resultList.Add(currentLogView);
                }
            }
            return resultList;
        }
    }
}
