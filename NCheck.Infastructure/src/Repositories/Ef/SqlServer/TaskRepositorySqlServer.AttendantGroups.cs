/*
 * Reads and writes the links between tasks, user groups and attendant groups, plus a customer's
 * custom task fields and a user's event-log activity. Each method opens its own context through
 * CreateDBDbContext, runs its queries and disposes the context before returning. Results are
 * turned from storage entities into core model types by the static AutoMapper Mapper.
 * AttachAttendantGroups and DetachAttendantGroups write the same link table that
 * GetAttachedAttendantGroups and GetAttendantIdsForTask read. GetAttachedUserGroups reads a
 * separate task-to-user-group table.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        /// <summary>
        /// Walks the task's rows in the task-to-user-group link table and loads each group by key
        /// with Find, one lookup per link. A task with no links gives an empty list.
        /// </summary>
        public IList<UserGroup> GetAttachedUserGroups(long taskId)
        {
            IList<UserGroup> userGroups = new List<UserGroup>();

            using (var context = CreateDBDbContext())
            {
                foreach (var userGroupFromDb in context.TaskToUserGroupSqlServers.Where(x => x.TaskId == taskId))
                {
                    var userGroup = Mapper.Map<UserGroup>(context.UserGroupSqlServers.Find(userGroupFromDb.UserGroupId));

                    userGroups.Add(userGroup);
                }
            }

            return userGroups;
        }

        /// <summary>
        /// For each task linked to the customer, collects the groups attached to that task whose
        /// UserGroupRole is 0. Nothing removes duplicates, so a group attached to two of the
        /// customer's tasks appears twice.
        /// </summary>
        public IList<UserGroup> GetAllAttachedNonAdminUserGroups(long customerId)
        {
            IList<UserGroup> userGroups = new List<UserGroup>();

            using (var context = CreateDBDbContext())
            {
                foreach (var customerToTask in context.CustomerToTaskSqlServers.Where(x => x.CustomerId == customerId))
                {
                    foreach (
                        var taskToUserGroupSqlServer in
                        context.TaskToUserGroupSqlServers.Include(x => x.UserGroupSqlServer)
                            .Where(
                                x =>
                                    x.TaskId == customerToTask.TaskId &&
                                    x.UserGroupSqlServer.UserGroupRole == 0))
                    {
                        if (taskToUserGroupSqlServer != null)
                        {
                            var userGroupSqlServer = taskToUserGroupSqlServer.UserGroupSqlServer;
                            var userGroup = Mapper.Map<UserGroup>(userGroupSqlServer);

                            userGroups.Add(userGroup);
                        }
                    }
                }
            }

            return userGroups;
        }

        /// <summary>
        /// Adds one link row per id and stores them all with a single SaveChanges. No check for
        /// existing links is made here. An empty id list saves nothing and still returns true.
        /// </summary>
        public bool AttachAttendantGroups(long taskId, IList<long> userGroupIds)
        {
            using (var context = CreateDBDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    context.TaskToAttendantGroupSqlServers.Add(new TaskToAttendantGroupSqlServer
                    {
                        TaskId = taskId,
                        UserGroupId = userGroupId,
                    });
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Single throws if there is no link for an id, or more than one. The throw happens before
        /// SaveChanges, so no removal from that call is saved.
        /// </summary>
        public bool DetachAttendantGroups(long taskId, IList<long> userGroupIds)
        {
            using (var context = CreateDBDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    var taskToAttendantGroup =
                        context.TaskToAttendantGroupSqlServers.Single(
                            x => x.UserGroupId == userGroupId && x.TaskId == taskId);
                    context.TaskToAttendantGroupSqlServers.Remove(taskToAttendantGroup);
                }

                // All removals are saved together once every id has been matched.
                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Reads the attendant-group link table, the one written by AttachAttendantGroups, and
        /// loads each group by key with Find.
        /// </summary>
        public IList<UserGroup> GetAttachedAttendantGroups(long taskId)
        {
            IList<UserGroup> userGroups = new List<UserGroup>();

            using (var context = CreateDBDbContext())
            {
                foreach (var taskToAttendantGroupSqlServer in context.TaskToAttendantGroupSqlServers.Where(x => x.TaskId == taskId))
                {
                    var userGroup =
                        Mapper.Map<UserGroup>(context.UserGroupSqlServers.Find(taskToAttendantGroupSqlServer.UserGroupId));

                    userGroups.Add(userGroup);
                }
            }

            return userGroups;
        }

        /// <summary>
        /// Expands the task's attendant groups into their members in three steps: links to group
        /// ids, groups to user memberships, memberships to user ids.
        /// </summary>
        public IList<long> GetAttendantIdsForTask(long taskId)
        {
           
            var attendantIdsForTask = new List<long>();
            using (var context = CreateDBDbContext())
            {
                foreach (var tmpGrp in context.TaskToAttendantGroupSqlServers.Where(x=>x.TaskId==taskId))
                {
                    foreach (
                        var userInCurrentGroup in
                        context.UserGroupSqlServers.Where(x => x.UserGroupId == tmpGrp.UserGroupId))
                    {
                        foreach (
                            var userIdInCurrentGroup in
                            context.UserToUserGroupSqlServers.Where(x => x.UserGroupId == userInCurrentGroup.UserGroupId)
                            )
                        {
                            // The Contains check keeps each user once, in order of first
                            // appearance. For groups A {1,2} and B {2,3} the result is [1,2,3].
                            if (!attendantIdsForTask.Contains(userIdInCurrentGroup.UserId))
                            {
                                attendantIdsForTask.Add(userIdInCurrentGroup.UserId);
                            }
                        }
                    }
                }
            }

            return attendantIdsForTask;
        }

        public IList<CustomerToTaskCustom> GetCustomerToTaskCustomFields(long customerId)
        {
            using (var context = CreateDBDbContext())
            {
                // ToList runs the query while the context is still open. The materialized list is
                // then mapped to the core type.
                return
                    Mapper.Map<List<CustomerToTaskCustomSqlServer>, List<CustomerToTaskCustom>>(
                        context.CustomerToTaskCustomSqlServers.Where(x => x.CustomerId == customerId)
                            .ToList());
            }
        }

        /// <summary>
        /// Always returns exactly one entry. If the user has no non-deleted events, that entry has
        /// Online false and every other field left at its default.
        /// </summary>
        public IList<UserOnlineStatus> GetUsersOnlineStatus(long customerId, long userId)
        {
            var userOnlineStatus = new List<UserOnlineStatus>();
            using (var context = CreateDBDbContext())
            {
                var temp = new UserOnlineStatus();
                temp.Online = false;
                // Sorting by TimeStamp and then EventLogId, both descending, picks one latest
                // event even when timestamps are equal.
                var lastEvent =
                    context.EventLogSqlServers.Include(x => x.EventSqlServer)
                        .Where(
                            x =>
                                x.CustomerId == customerId && x.UserId == userId &&
                                x.IsDeleted == false)
                        .OrderByDescending(x => x.TimeStamp)
                        .ThenByDescending(x => x.EventLogId)
                        .FirstOrDefault();
            
                if (lastEvent != null)
                {
               
                    // Online is set only by the latest event's EventId, so any later event with a
                    // different id makes the user offline.
                    if (lastEvent.EventId == 1)
                    {
                        temp.Online = true;
                    }

                    // A null ModifiedDate becomes DateTime.MinValue.
                    temp.LastModifiedDate = lastEvent.ModifiedDate ?? DateTime.MinValue;
                    temp.LastTimeStamp = lastEvent.TimeStamp;
                    temp.UserId = userId;
                }

                userOnlineStatus.Add(temp);
            }

            return userOnlineStatus;
        }


        public int GetTaskInstanceCountForUser(long customerId, long userId)
        {
            using (var context = CreateDBDbContext())
            {
                // Grouping by EventLogId and counting the groups gives the number of distinct
                // event-log ids for this customer and user. Unlike GetUsersOnlineStatus, this
                // count does not filter out rows marked IsDeleted.
                return
                    context.EventLogSqlServers.Where(x => x.CustomerId == customerId && x.UserId == userId)
                        .GroupBy(x => x.EventLogId)
                        .Select(x => x)
                        .Count();
            }
        }
    }
}
