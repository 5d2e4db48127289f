/*
 * Repository that reads, creates, updates and deletes user group rows through an Entity Framework
 * SQL Server context and maps them to and from the core UserGroup model with AutoMapper. Every
 * method opens its own short-lived context from Context() and disposes it before returning, so no
 * entity tracking is shared between calls. Reads that include task links copy the linked task ids
 * into UserGroupWithTasks. Deleting a group also removes its link rows and schedule items, stamps
 * the affected users and tasks as modified and writes a delete log, all in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {
        /// <summary>
        /// When null or empty, Context() falls back to the context's parameterless constructor.
        /// </summary>
        private string ConnectionString;

        /// <summary>
        /// Has entity framework set connection string?
        /// </summary>
        private NCheckDbContextSqlServer Context()
        {
            // A new context is built on every call, and callers dispose it with using.
            return string.IsNullOrEmpty(ConnectionString) ? new NCheckDbContextSqlServer() : new NCheckDbContextSqlServer(ConnectionString);
        }

        public UserGroupRepositorySqlServer(string connectionString)
        {
            // Each repository instance keeps its own connection string.
            ConnectionString = connectionString;
            // Runs on every construction, before any Mapper.Map call in this class.
            MapperHelper.MapInit();
        }

        #region Read by Id

        public long GetFirstUserGroupId()
        {
            using (var context = Context())
            {
                // Loads every group into memory and returns the id of whichever row the query
                // yields first; throws InvalidOperationException when the table is empty.
                return context.UserGroupSqlServers.ToList().First().UserGroupId;
            }
        }

        public long GetLastUserGroupId()
        {
            using (var context = Context())
            {
                // Same as GetFirstUserGroupId but takes the last row loaded, and also throws on an
                // empty table.
                return context.UserGroupSqlServers.ToList().Last().UserGroupId;
            }
        }

        public long GetFirstUserGroupIdByCustomer(long customerId)
        {
            using (var context = Context())
            {
                // The customer filter runs in the database; throws InvalidOperationException when
                // the customer has no groups.
                return context.UserGroupSqlServers.Where(x => x.CustomerId == customerId).ToList().First().UserGroupId;
            }
        }

        public long GetLastUserGroupIdByCustomer(long customerId)
        {
            using (var context = Context())
            {
                return context.UserGroupSqlServers.Where(x => x.CustomerId == customerId).ToList().Last().UserGroupId;
            }
        }

        public IList<UserGroupWithTasks> GetUserGroupsForCustomer(long customerId, UserGroupRole role)
        {
            IList<UserGroupWithTasks> groups = new List<UserGroupWithTasks>();
            using (NCheckDbContextSqlServer context = Context())
            {
                // Include loads the task links with each group so the inner loop can read them
                // before the context is disposed; the role enum is cast to long to match the
                // stored column.
                foreach (var group in context.UserGroupSqlServers.Include("TaskToUserGroupSqlServers").Where(x => x.CustomerId == customerId && x.UserGroupRole == (long)role))
                {
                    // TaskIds gets one entry per link row, for example links to tasks 5 and 9 give
                    // [5, 9].
                    var wTasks = new UserGroupWithTasks(Mapper.Map<UserGroup>(group));

                    foreach (var task in @group.TaskToUserGroupSqlServers)
                    {
                        wTasks.TaskIds.Add(task.TaskId);
                    }

                    groups.Add(wTasks);
                }
            }

            return groups;
        }

        #endregion

        #region Create

        /// <summary>
        /// Adds user group
        /// </summary>
        /// <returns>true if successfuly added user group</returns>
        public bool AddUserGroup(UserGroup uGroup, out long inertedId)
        {
            using (var context = Context())
            {
                var newUserGroup = Mapper.Map<UserGroupSqlServer>(uGroup);
                // Two separate DateTime.Now calls, so CreatedDate may differ from ModifiedDate by
                // a few ticks.
                newUserGroup.ModifiedDate = DateTime.Now;
                newUserGroup.CreatedDate = DateTime.Now;
                context.UserGroupSqlServers.Add(newUserGroup);
                context.SaveChanges();
                // Read only after SaveChanges, so a key generated by the store has been written
                // back to the entity.
                inertedId = newUserGroup.UserGroupId;
                // Always true here; a failed save surfaces as an exception instead.
                return true;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates user group
        /// </summary>
        /// <returns>true if successfuly updated user group</returns>
        public bool UpdateUserGroup(UserGroup uGroup)
        {
            using (var context = Context())
            {
                var group = Mapper.Map<UserGroupSqlServer>(uGroup);
                group.ModifiedDate = DateTime.Now;
                // Attaching the mapped entity and marking it Modified issues an UPDATE of every
                // mapped column, CreatedDate included, without loading the row first.
                context.UserGroupSqlServers.Attach(group);
                context.Entry(group).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// removes user group
        /// </summary>
        /// <returns>true if successfuly removed user group</returns>
        public bool RemoveUserGroup(long id)
        {
            using (var context = Context())
            {
                // The transaction makes the group delete, link cleanup and delete log succeed or
                // fail together.
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var group = context.UserGroupSqlServers.Find(id);
                        // An unknown id skips all work; the transaction is then disposed
                        // uncommitted and the method returns false.
                        if (group != null)
                        {
                            context.UserGroupSqlServers.Remove(group);
                            // RemoveRange returns the link rows it was given, so the loop visits
                            // each removed membership and stamps that user's ModifiedDate.
                            foreach (var userToUserGroup in context.UserToUserGroupSqlServers.RemoveRange(context.UserToUserGroupSqlServers.Where(x => x.UserGroupId == id)))
                            {
                                var user = context.UserSqlServers.FirstOrDefault(x => x.UserId == userToUserGroup.UserId);
                                if (user != null) user.ModifiedDate = DateTime.Now;
                            }
                            // Likewise stamps the ModifiedDate of every task that was linked to
                            // the group.
                            foreach (var taskToUserGroup in context.TaskToUserGroupSqlServers.RemoveRange(context.TaskToUserGroupSqlServers.Where(x => x.UserGroupId == id)))
                            {
                                var task = context.TaskSqlServers.FirstOrDefault(x => x.TaskId == taskToUserGroup.TaskId);
                                if (task != null) task.ModifiedDate = DateTime.Now;
                            }
                            context.ScheduleItemSqlServers.RemoveRange(context.ScheduleItemSqlServers.Where(x => x.UserGroupId == id));
                            context.GeoLocationToUserGroupSqlServers.RemoveRange(context.GeoLocationToUserGroupSqlServers.Where(x => x.UserGroupId == id));
                            // All device links of the group are removed here.
                            context.DeviceToUserGroupSqlServers.RemoveRange(context.DeviceToUserGroupSqlServers.Where(x => x.UserGroupId == id));
                            // The removed group entity is still in memory, so its CustomerId and
                            // UserGroupId can be copied into the log.
                            var deleteLog = new DeleteLogSqlServer()
                            {
                                CustomerId = group.CustomerId,
                                EntityId = group.UserGroupId,
                                EntityType = (int)EntityTypeEnum.UserGroup,
                                DeletedDate = DateTime.Now
                            };
                            context.DeleteLogSqlServers.Add(deleteLog);
                            // One SaveChanges writes all removals, user and task updates and the
                            // log entry; Commit follows only if it succeeds.
                            context.SaveChanges();
                            transaction.Commit();
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // Rolls back, then rethrows with the original stack trace.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            // Reached only when no group has the given id.
            return false;
        }

        #endregion

        #region Extra options

        public UserGroup GetUserGroup(long id)
        {
            using (var context = Context())
            {
                // Throws InvalidOperationException when the id does not exist, unlike the name
                // lookup below, which returns null.
                return Mapper.Map<UserGroup>(context.UserGroupSqlServers.First(x => x.UserGroupId == id));
            }
        }

        public UserGroup GetUserGroupByName(string name)
        {
            using (var context = Context())
            {
                // If several groups share the name, whichever one the query yields first is
                // returned.
                var user = context.UserGroupSqlServers.FirstOrDefault(x => x.Name == name);
                if (user != null)
                {
                    return Mapper.Map<UserGroup>(user);
                }
                return null;
            }
        }

        public UserGroupWithTasks GetUserGroupByRole(UserGroupRole role)
        {
            using (var context = Context())
            {
                // Returns the first group with the role, with its task ids, or null when none has
                // it.
                var group = context.UserGroupSqlServers.Include("TaskToUserGroupSqlServers").FirstOrDefault(x => x.UserGroupRole == (long)role);
                if (group != null)
                {
                    var wTasks = new UserGroupWithTasks(Mapper.Map<UserGroup>(group));

                    foreach (var task in group.TaskToUserGroupSqlServers)
                    {
                        wTasks.TaskIds.Add(task.TaskId);
                    }
                    return wTasks;
                }
            }
            return null;
        }

        [Obsolete("Use GetRangeWithRoleById")]
        public IList<UserGroup> GetRangeById(int startIndex, int count)
        {
            var retList = new List<UserGroup>();

            using (var context = Context())
            {
                // A negative start index is clamped to zero.
                if (startIndex < 0) startIndex = 0;
                // Returns an empty list when startIndex is past the end; for example with 10
                // groups, startIndex 8 and count 5 return the two groups at positions 8 and 9 in
                // id order.
                if (context.UserGroupSqlServers.Count() > startIndex)
                {
                    retList = Mapper.Map<List<UserGroupSqlServer>, List<UserGroup>>(context.UserGroupSqlServers.OrderBy(x => x.UserGroupId).Skip(startIndex).Take(count).ToList());
                }
            }
            return retList;
        }
        #endregion
    }
}
