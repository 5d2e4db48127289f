/*
 * Reads and writes user groups and the rows that link them to users, tasks, devices and id
 * policies. It does this through an Entity Framework context that each public method creates and
 * disposes on its own via dbContext(). The connection string that context uses lives in a static
 * field set by the constructor. GetAttachedUsers and GetAttachedUsersByEventLogUpdates pass the
 * same string to CheckInCheckOutQry to get their user views. Entity rows are converted to and from
 * the NCheck.Core.Model types with AutoMapper. Multi-step writes either open an explicit database
 * transaction or stage every change for a single SaveChanges call.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using NCheck.Core.Model;
using System.Data.Entity.Infrastructure;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class UserGroupRepository : NCheck.Infastructure.Interfaces.Repositories.IUserGroupRepository
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process: constructing any
        /// UserGroupRepository replaces the value that every instance, and the CheckInCheckOutQry
        /// calls below, then use. It is empty until the first construction.
        /// </summary>
        private static string m_ConnectionString = String.Empty;

        /// <summary>
        /// Builds a fresh context for one call. With an empty stored string the parameterless
        /// NCheckDbContext constructor is used; otherwise the stored string is passed through.
        /// Callers wrap the result in using, so the context is disposed when the method returns.
        /// </summary>
        private static NCheckDbContext dbContext()
        {
            if (String.IsNullOrEmpty(m_ConnectionString))
            {
                return new NCheckDbContext();
            }

            return new NCheckDbContext(m_ConnectionString);
        }

        /// <summary>
        /// Stores the string in the shared static field first, so later dbContext() and
        /// CheckInCheckOutQry calls pick it up. It then runs MapperHelper.MapInit ahead of any
        /// AutoMapper.Mapper.Map call made by the methods below.
        /// </summary>
        public UserGroupRepository(string connectionString)
        {
            m_ConnectionString = connectionString;

            // init mapping
            Util.MapperHelper.MapInit();
        }

        #region UserGroup

        /// <summary>
        /// UserGroup Logic following
        /// </summary>
        /// <returns></returns>
        public long GetFirstUserGroupId()
        {
            using (NCheckDbContext context = dbContext())
            {
                // ToList loads every user group row into memory, and First takes the first row in
                // the order the database returned them, since the query has no OrderBy. An empty
                // table makes First throw InvalidOperationException.
                return context.UserGroups.ToList().First().UserGroupId;
            }
        }

        /// <summary>
        /// Works like GetFirstUserGroupId but takes the last loaded row. The whole table is still
        /// read, and an empty table makes Last throw InvalidOperationException.
        /// </summary>
        public long GetLastUserGroupId()
        {
            using (NCheckDbContext context = dbContext())
            {
                return context.UserGroups.ToList().Last().UserGroupId;
            }
        }

        /// <summary>
        /// Filters by customer in the database, then loads that customer's groups and takes the
        /// first one returned, with no ordering. A customer with no groups makes First throw
        /// InvalidOperationException. GetLastUserGroupIdByCustomer below takes the last one the
        /// same way.
        /// </summary>
        public long GetFirstUserGroupIdByCustomer(long customerId)
        {
            using (NCheckDbContext context = dbContext())
            {
                return context.UserGroups.Where(u => u.CustomerId == customerId).ToList().First().UserGroupId;
            }
        }

        public long GetLastUserGroupIdByCustomer(long customerId)
        {
            using (NCheckDbContext context = dbContext())
            {
                return context.UserGroups.Where(u => u.CustomerId == customerId).ToList().Last().UserGroupId;
            }
        }

        /// <summary>
        /// Returns every group of the customer whose stored role equals role. Each is wrapped in
        /// UserGroupWithTasks, carrying the TaskId of every task link of that group. A customer
        /// with no such group yields an empty list, never null.
        /// </summary>
        public IList<UserGroupWithTasks> GetUserGroupsForCustomer(long customerId, UserGroupRole role)
        {
            IList<UserGroupWithTasks> userGroups = new List<UserGroupWithTasks>();

            using (NCheckDbContext context = dbContext())
            {
                // Include loads the TaskToUserGroups links in the same query, so the inner loop
                // can read them while the context is still open. The role enum is cast to long to
                // compare with the UserGroupRole column.
                foreach (UserGroup ugroup in context.UserGroups.Include(t => t.TaskToUserGroups).Where(u => u.CustomerId == customerId && u.UserGroupRole == (long)role))
                {
                    UserGroupWithTasks userGroup = new UserGroupWithTasks(AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(ugroup));
                    foreach (var tugroup in ugroup.TaskToUserGroups)
                        userGroup.TaskIds.Add(tugroup.TaskId);

                    userGroups.Add(userGroup);
                }
            }

            return userGroups;
        }

        /// <summary>
        /// Maps the model to a new entity, stamps CreatedDate and ModifiedDate with the current
        /// local time and inserts it, so any dates in uGroup are overwritten. It returns true
        /// whenever SaveChanges succeeds; a failure surfaces as an exception, not as false.
        /// </summary>
        public bool AddUserGroup(NCheck.Core.Model.UserGroup uGroup, out long inertedId)
        {
            using (NCheckDbContext context = dbContext())
            {
                UserGroup dbUGroup = AutoMapper.Mapper.Map<UserGroup>(uGroup);
                dbUGroup.ModifiedDate = DateTime.Now;
                dbUGroup.CreatedDate = DateTime.Now;
                context.UserGroups.Add(dbUGroup);
                context.SaveChanges();
                // SaveChanges fills in the key the database generated for the new row, so
                // UserGroupId is only meaningful after the save above.
                inertedId = dbUGroup.UserGroupId;
                return true;
            }
        }

        /// <summary>
        /// Writes the model back as a full update. The mapped entity is attached without being
        /// loaded first, its ModifiedDate is set to now and it is marked Modified. The row is
        /// chosen by the UserGroupId carried in uGroup.
        /// </summary>
        public bool UpdateUserGroup(NCheck.Core.Model.UserGroup uGroup)
        {
            using (NCheckDbContext context= dbContext())
            {
                UserGroup dbUGroup = AutoMapper.Mapper.Map<UserGroup>(uGroup);
                dbUGroup.ModifiedDate = DateTime.Now;
                context.UserGroups.Attach(dbUGroup);
                // Marking the entry Modified makes SaveChanges write every mapped column, not only
                // the changed ones, so a field left empty in uGroup replaces the stored value. If
                // no row has that key, SaveChanges throws instead of returning false.
                context.Entry(dbUGroup).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Deletes a group and every row in the link and schedule tables that refers to it, and
        /// records the deletion in DeleteLogs. Returns false when no group has that id. A failing
        /// save rolls back and rethrows instead of returning false.
        /// </summary>
        public bool RemoveUserGroup(long id)
        {
            using (NCheckDbContext context = dbContext())
            {
                // Find and the removals below are all staged in the context and saved by one
                // SaveChanges inside this transaction, so the group and its links disappear
                // together.
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        UserGroup userGroup = context.UserGroups.Find(id);
                        if (userGroup != null)
                        {
                            // Removing the group only stages it. The link tables are cleared next
                            // by UserGroupId, and each user and task that loses a link gets its
                            // ModifiedDate set to now.
                            context.UserGroups.Remove(userGroup);

                            // update user modify table (even to delete member if any)
                            foreach (var userToUserGroup in context.UserToUserGroups.RemoveRange(context.UserToUserGroups.Where(u => u.UserGroupId == id)))
                            {
                                // RemoveRange hands back the link rows it removed, so this loop
                                // visits each former member. A user whose row no longer exists is
                                // skipped.
                                var user = context.Users.FirstOrDefault(u => u.UserId == userToUserGroup.UserId);
                                if(user != null)
                                user.ModifiedDate = DateTime.Now;
                            }

                            // update task modify table (even to delete member if any)
                            foreach (var taskToUserGroup in context.TaskToUserGroups.RemoveRange(context.TaskToUserGroups.Where(u => u.UserGroupId == id)))
                            {
                                var task = context.Tasks.FirstOrDefault(u => u.TaskId == taskToUserGroup.TaskId);
                                if (task != null)
                                    task.ModifiedDate = DateTime.Now;
                            }

                            // Schedule items, geolocation links and device links tied to the group
                            // are removed the same way, and no timestamps on the other side are
                            // touched.
                            context.ScheduleItems.RemoveRange(context.ScheduleItems.Where(u => u.UserGroupId == id));

                            // GeoLocation
                            context.GeoLocationToUserGroups.RemoveRange(context.GeoLocationToUserGroups.Where(u => u.UserGroupId == id));

                            // All device links of the group are removed here.
                            context.DeviceToUserGroups.RemoveRange(context.DeviceToUserGroups.Where(u => u.UserGroupId == id));

                            // The log entry copies the group's customer and id before the save.
                            // Description holds the id as text; for example, group 42 is logged
                            // with EntityId 42 and Description "42".
                            DeleteLog log = new DeleteLog
                            {
                                CustomerId = userGroup.CustomerId,
                                EntityId = userGroup.UserGroupId,
                                EntityType = (int)EntityTypeEnum.UserGroup,
                                Description = userGroup.UserGroupId.ToString(),
                                DeletedDate = DateTime.Now
                            };

                            context.DeleteLogs.Add(log);
                            // Commit runs only after SaveChanges succeeds; if SaveChanges throws,
                            // control goes to the catch below.
                            context.SaveChanges();
                            transaction.Commit();
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // Rolls back and rethrows the original exception, so callers see the
                        // failure itself rather than a false result.
                        transaction.Rollback();
                        throw;
                    }
                }
            }

            // Reached only when Find returned null. The transaction is disposed without a commit,
            // and nothing has been staged, so the database is unchanged.
            return false;
        }

        public NCheck.Core.Model.UserGroup GetUserGroup(long id)
        {
            using (NCheckDbContext context = dbContext())
            {
                // First throws InvalidOperationException when no group has the id, unlike
                // GetUserGroupByName, which returns null for a miss.
                return AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(context.UserGroups.First(u => u.UserGroupId == id));
            }
        }

        public NCheck.Core.Model.UserGroup GetUserGroupByName(string name)
        {
            using (NCheckDbContext context = dbContext())
            {
                // Matches the name as the database compares strings and takes the first match if
                // several groups share it; null means no match.
                UserGroup dbMatch = context.UserGroups.FirstOrDefault(u => u.Name == name);
                if (dbMatch != null)
                {
                    return AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(dbMatch);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first group with the given role, with its task ids, or null when no group
        /// has it. Both AttachUsers overloads call this with AllCommonUsers to find the group whose
        /// membership survives restrictToOne.
        /// </summary>
        public UserGroupWithTasks GetUserGroupByRole(UserGroupRole role)
        {
            using (NCheckDbContext context = dbContext())
            {
                var dbMatch = context.UserGroups.Include(t => t.TaskToUserGroups).FirstOrDefault(u => u.UserGroupRole == (long)role);
                if (dbMatch != null)
                {
                    UserGroupWithTasks userGroup = new UserGroupWithTasks(AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(dbMatch));
                    foreach (var tugroup in dbMatch.TaskToUserGroups)
                        userGroup.TaskIds.Add(tugroup.TaskId);

                    return userGroup;
                }
            }

            return null;
        }

        /// <summary>
        /// Pages through the user groups of every customer, ordered by UserGroupId; a negative
        /// startIndex is treated as 0. With 10 groups, startIndex 3 and count 4 returns the 4th to
        /// 7th groups by id, while startIndex 10 or more returns an empty list.
        /// </summary>
        [Obsolete("Use GetRangeWithRoleById")]
        public IList<NCheck.Core.Model.UserGroup> GetRangeById(int startIndex, int count)
        {
            List<NCheck.Core.Model.UserGroup> userGroups = new List<Core.Model.UserGroup>();

            using (NCheckDbContext context = dbContext())
            {
                if (startIndex < 0)
                    startIndex = 0;

                // The count check skips the paging query when startIndex is past the end, leaving
                // the list empty.
                if (context.UserGroups.Count() > startIndex)
                {
                    userGroups = AutoMapper.Mapper.Map<List<UserGroup>, List<NCheck.Core.Model.UserGroup>>(context.UserGroups.OrderBy(u => u.UserGroupId).Skip(startIndex).Take(count).ToList());
                }

                return userGroups;
            }
        }

        /// <summary>
        /// Pages the customer's groups ordered by UserGroupId, limited to one role unless role is
        /// ClientAdmin. A negative startIndex becomes 0, and count -1 is widened to Int32.MaxValue
        /// so that Take keeps every remaining row.
        /// </summary>
        public IList<NCheck.Core.Model.UserGroup> GetRangeWithRoleById(long customerId, int startIndex, int count, UserGroupRole role)
        {
            List<NCheck.Core.Model.UserGroup> userGroups = new List<NCheck.Core.Model.UserGroup>();

            using (NCheckDbContext context = dbContext())
            {
                if (startIndex < 0)
                    startIndex = 0;

                if (count == -1)      // return all
                    count = Int32.MaxValue;

                // This guard counts the groups of every customer, while the paging below runs on
                // this customer's groups only. A startIndex past the customer's rows but within
                // the total still gives an empty list through Skip.
                if (context.UserGroups.Count() > startIndex)
                {
                    var userGroupQuery = context.UserGroups.Where(u => u.CustomerId == customerId);

                    // ClientAdmin is the one role that adds no role filter, so it returns the
                    // customer's groups of every role. Any other role keeps only the groups whose
                    // stored role equals it.
                    if (role != UserGroupRole.ClientAdmin)
                    {
                        userGroupQuery = userGroupQuery.Where(u => u.UserGroupRole == (long)role);
                    }

                    // For example, if the customer has groups 4, 9, 12 and 20 of the role,
                    // startIndex 1 and count 2 yields groups 9 and 12.
                    userGroups = AutoMapper.Mapper.Map<List<UserGroup>, List<NCheck.Core.Model.UserGroup>>(userGroupQuery.OrderBy(u => u.UserGroupId).Skip(startIndex).Take(count).ToList());
                }

                return userGroups;
            }
        }

        /// <summary>
        /// Works like GetRangeWithRoleById with no role filter, but each group also carries its
        /// task ids. Ordering by id comes before the customer filter, which gives the same order.
        /// The Count guard again uses the total over every customer.
        /// </summary>
        public IList<UserGroupWithTasks> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            List<UserGroupWithTasks> userGroups = new List<UserGroupWithTasks>();
            using (NCheckDbContext context = dbContext())
            {
                if (startIndex < 0)
                    startIndex = 0;

                if (count == -1)      // return all
                    count = Int32.MaxValue;

                if (context.UserGroups.Count() > startIndex)
                {
                    // ToList loads the page, with its task links brought in by Include, before the
                    // mapping loop starts.
                    foreach (UserGroup ugroup in context.UserGroups.Include(t => t.TaskToUserGroups).OrderBy(u => u.UserGroupId).Where(u => u.CustomerId == customerId).Skip(startIndex).Take(count).ToList())
                    {
                        UserGroupWithTasks userGroup = new UserGroupWithTasks(AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(ugroup));
                        foreach (var tugroup in ugroup.TaskToUserGroups)
                            userGroup.TaskIds.Add(tugroup.TaskId);

                        userGroups.Add(userGroup);
                    }
                }
            }

            return userGroups;
        }

        #endregion

        /// <summary>
        /// Counts the groups of every customer; GetUserGroupCountByCustomerId below restricts the
        /// count to one customer.
        /// </summary>
        public int GetUserGroupCount()
        {
            using (NCheckDbContext context = dbContext())
            {
                return context.UserGroups.Count();
            }
        }

        public int GetUserGroupCountByCustomerId(long customerId)
        {
            using (NCheckDbContext context = dbContext())
            {
                return context.UserGroups.Count(u => u.CustomerId == customerId);
            }
        }

        /// <summary>
        /// attach same id policy with user group
        /// </summary>
        /// <param name="userGroupId"></param>
        /// <param name="idPolicyNames"></param>
        /// <returns></returns>
        public bool AttachIdPolicies(long userGroupId, IList<string> idPolicyNames)
        {
            using (NCheckDbContext context = dbContext())
            {
                // Adds one link row per name without checking whether the group or the policy name
                // exists, or whether the link is already there. An empty list saves nothing and
                // still returns true.
                foreach (string name in idPolicyNames)
                {
                    UserGroupToIdPolicy policy = new UserGroupToIdPolicy()
                    {
                        UserGroupId = userGroupId,
                        IdPolicyName = name
                    };

                    context.UserGroupToIdPolicies.Add(policy);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Removes the link for each name, and everything is saved at once after the loop.
        /// </summary>
        public bool DetachIdPolicies(long userGroupId, IList<string> idPolicyNames)
        {
            using (NCheckDbContext context = dbContext())
            {
                foreach (string name in idPolicyNames)
                {
                    // Single throws when a name has no link to the group or has more than one.
                    // Nothing is then removed, because SaveChanges is never reached.
                    UserGroupToIdPolicy policy = context.UserGroupToIdPolicies.
                        Where(u => u.UserGroupId == userGroupId && u.IdPolicyName == name).Single();

                    context.UserGroupToIdPolicies.Remove(policy);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Builds one IdPolicy per policy name linked to the group. The IdPolicies rows that share
        /// the linked name are folded into one object whose IdTypes lists each row's
        /// IdentificationType. A linked name with no IdPolicies rows is left out.
        /// </summary>
        public IList<NCheck.Core.Model.IdPolicy> GetIdPolicies(long userGroupId)
        {
            using (NCheckDbContext context = dbContext())
            {
                List<NCheck.Core.Model.IdPolicy> policyCopies = new List<NCheck.Core.Model.IdPolicy>();
                foreach (UserGroupToIdPolicy policyCopy in context.UserGroupToIdPolicies.Where(u => u.UserGroupId == userGroupId).ToList())
                {
                    // Runs one query per linked name. For example, a name with three rows gives
                    // one IdPolicy whose IdTypes has three entries, in the order the rows were
                    // returned.
                    ICollection<IdPolicy> policies = context.IdPolicies.Where(p => p.Name == policyCopy.IdPolicyName).ToList();
                    if (policies.Count > 0)
                    {
                        NCheck.Core.Model.IdPolicy idPolicy = new NCheck.Core.Model.IdPolicy();
                        idPolicy.Name = policies.First().Name;
                        List<IdentificationType> idTypes = new List<IdentificationType>(policies.Count);
                        foreach (IdPolicy policy in policies)
                        {
                            idTypes.Add((IdentificationType)policy.IdentificationType);
                        }

                        idPolicy.IdTypes = idTypes;
                        policyCopies.Add(idPolicy);
                    }
                }

                return policyCopies;
            }
        }

        /// <summary>
        /// If restrict to one is true then each user can be attached to only one user group. When a user is added to group, he or she is removed from all user groups other than this user group.
        /// If restrict to one is false, then user may have multiple user groups. This method will assign users to user group. If same user is attached to same user group, this method will not attach him again.
        /// </summary>
        /// <param name="userGroupName"></param>
        /// <param name="userNames"></param>
        /// <param name="restrictToOne"></param>
        /// <returns></returns>
        public bool AttachUsers(string userGroupName, IList<string> userNames, bool restrictToOne)
        {
            // isDirty records whether any link was staged for removal or addition. Only then is
            // the transaction saved and committed and true returned.
            var isDirty = false;
            // Read through its own context before the transaction opens. Its UserGroupId decides
            // which existing membership restrictToOne leaves in place.
            var allUsersGroup = GetUserGroupByRole(UserGroupRole.AllCommonUsers);
            using (NCheckDbContext context = dbContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        // The target group is looked up by name. When it is missing, no user is
                        // touched, isDirty stays false and the method returns false.
                        var group = context.UserGroups.FirstOrDefault(x => x.Name == userGroupName);
                        if (group != null)
                        {
                            foreach (var userName in userNames)
                            {
                                // Login names that match no user are skipped without failing the
                                // call.
                                var user = context.Users.Where(u => u.LoginName == userName).FirstOrDefault();
                                if (user != null)
                                {
                                    if (restrictToOne)
                                    {
                                        // Collects the user's links to every other group, then
                                        // takes the all-users link out of that list so that only
                                        // the rest are deleted. For example, a user in groups 2, 5
                                        // and all-users group 9 who is attached to group 7 keeps
                                        // 9, loses 2 and 5, and gains 7.
                                        var currentUserToUserGroups =
                                            context.UserToUserGroups.Where(u => u.UserId == user.UserId && u.UserGroupId != group.UserGroupId)
                                                .ToList();

                                        // membership in the all users group is kept
                                        var isAllUsersConnected = currentUserToUserGroups.FirstOrDefault(x => x.UserGroupId == allUsersGroup.UserGroupId);
                                        if (isAllUsersConnected != null)
                                        {
                                            currentUserToUserGroups.Remove(isAllUsersConnected);
                                        }

                                        context.UserToUserGroups.RemoveRange(currentUserToUserGroups);
                                        // isDirty is set even when the list was empty, so with
                                        // restrictToOne the call saves and returns true as soon as
                                        // one user is found.
                                        isDirty = true;
                                    }

                                    // The existing-link check asks the database, so a user already
                                    // in the group is not linked again and adds no change by
                                    // itself.
                                    if (context.UserToUserGroups.Where(u => u.UserId == user.UserId && u.UserGroupId == group.UserGroupId).FirstOrDefault() == null)
                                    {
                                        context.UserToUserGroups.Add(new UserToUserGroup
                                        {
                                            UserGroupId = group.UserGroupId,
                                            UserId = user.UserId
                                        });
                                        isDirty = true;
                                    }

                                    // The timestamp changes on every found user, but it reaches
                                    // the database only when isDirty leads to SaveChanges.
                                    user.ModifiedDate = DateTime.Now;
                                }
                            }
                        }

                        if (isDirty)
                        {
                            context.SaveChanges();
                            transaction.Commit();
                            return true;
                        }

                        // With nothing to save, the transaction is rolled back and false tells the
                        // caller that no membership changed.
                        transaction.Rollback();
                        return false;

                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one from SaveChanges, is caught here; the
                        // transaction is rolled back and the caller only sees false.
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the name-based overload, but users are given by id. Links are
        /// added by id without first loading the user, and the group's ModifiedDate is also
        /// updated.
        /// </summary>
        public bool AttachUsers(long userGroupId, IList<long> userIds, bool restrictToOne)
        {
            bool isDirty = false;
            var allUsersGroup = GetUserGroupByRole(UserGroupRole.AllCommonUsers);
            using (NCheckDbContext context = dbContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var group = context.UserGroups.FirstOrDefault(u => u.UserGroupId == userGroupId);

                        if (group != null)
                        {
                            foreach (var userId in userIds)
                            {
                                // With restrictToOne, each id loses its links to other groups
                                // except the all-users one, as in the name-based overload, and
                                // isDirty is set for every listed id.
                                if (restrictToOne)
                                {
                                    var currentUserToUserGroups =
                                        context.UserToUserGroups.Where(u => u.UserId == userId && u.UserGroupId != group.UserGroupId).ToList();
                                    // membership in the all users group is kept
                                    var isAllUsersConnected = currentUserToUserGroups.FirstOrDefault(x => x.UserGroupId == allUsersGroup.UserGroupId);
                                    if (isAllUsersConnected != null)
                                    {
                                        currentUserToUserGroups.Remove(isAllUsersConnected);
                                    }

                                    context.UserToUserGroups.RemoveRange(currentUserToUserGroups);
                                    isDirty = true;
                                }

                                // Checks the database for an existing link; if there is none, a
                                // new link is staged and isDirty is set.
                                if (context.UserToUserGroups.FirstOrDefault(u => u.UserId == userId && u.UserGroupId == group.UserGroupId) == null)
                                {
                                    context.UserToUserGroups.Add(new UserToUserGroup
                                    {
                                        UserGroupId = group.UserGroupId,
                                        UserId = userId
                                    });
                                    isDirty = true;
                                }
                                // The user row is loaded only to update its ModifiedDate; a
                                // missing user still leaves the new link staged.
                                var user = context.Users.FirstOrDefault(u => u.UserId == userId);
                                if (user != null)
                                {
                                    user.ModifiedDate = DateTime.Now;
                                }

                            }

                            // Set once the loop ends, whether or not any link changed. Without
                            // isDirty this change is discarded along with the rollback.
                            group.ModifiedDate = DateTime.Now;
                        }

                        if (isDirty)
                        {
                            context.SaveChanges();
                            transaction.Commit();
                            return true;
                        }

                        transaction.Rollback();
                        return false;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Removes the group's link to each listed user and writes one DeleteLog entry per removed
        /// link, all saved by one SaveChanges. Returns false only when the group does not exist;
        /// ids with no link are skipped and the call still returns true.
        /// </summary>
        public bool DetachUsers(long userGroupId, IList<long> userIds)
        {
            using (NCheckDbContext context = dbContext())
            {
                UserGroup userGroup = context.UserGroups.FirstOrDefault(u => u.UserGroupId == userGroupId);
                if (userGroup != null)
                {
                    foreach (long userId in userIds)
                    {
                        // Only the link to this group is removed; the user's other memberships
                        // stay.
                        UserToUserGroup groupCopy = context.UserToUserGroups.
                            FirstOrDefault(u => u.UserId == userId && u.UserGroupId == userGroupId);
                        if (groupCopy != null)
                        {
                            context.UserToUserGroups.Remove(groupCopy);
                            User user = context.Users.FirstOrDefault(u => u.UserId == userId);
                            if (user != null)
                            {
                                user.ModifiedDate = DateTime.Now;

                                // The log is filed under the user: EntityId is the user's id and
                                // Description is the group id as text. For example, user 15
                                // leaving group 3 logs EntityId 15 with Description "3". No log is
                                // written when the user row is missing.
                                DeleteLog log = new DeleteLog();
                                log.CustomerId = user.CustomerId;
                                log.EntityId = user.UserId;
                                log.EntityType = (int)EntityTypeEnum.User;
                                log.Description = groupCopy.UserGroupId.ToString();
                                log.DeletedDate = DateTime.Now;
                                context.DeleteLogs.Add(log);
                            }
                        }

                        // Runs once per listed id, even when that id had no link, so the group's
                        // ModifiedDate changes whenever the list is not empty.
                        userGroup.ModifiedDate = DateTime.Now;
                    }

                    context.SaveChanges();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the user views from CheckInCheckOutQry, then adds to each view its shift names and
        /// its group ids and names from two more lookups keyed by user id. A null or empty first
        /// result is returned as it is.
        /// </summary>
        public IList<ActiveUserView> GetAttachedUsers(List<long> userGroupId, System.DateTime updatedAfter, int startIndex,
                int count, string sortPorperty,bool isDescending, bool loadImage, bool calculateStatus = false, bool loadBlockedUsers = true, bool isAutoCheckOutEnabled = false)
        {
            // Selection, sorting, paging and status calculation all run inside CheckInCheckOutQry
            // against the shared connection string.
            var resultView = CheckInCheckOutQry.ExecuteSelectUsersWithStatusForGroup(m_ConnectionString, userGroupId, updatedAfter, sortPorperty, loadImage,loadBlockedUsers, count, startIndex, calculateStatus, isAutoCheckOutEnabled, isDescending);
            if (resultView != null && resultView.Any())
            {

                // The map pairs a user id with a comma-separated string of shift names; for
                // example, "Early,Late" adds two entries to ShiftNames. Users absent from the map,
                // or mapped to an empty string, get none.
                var modifiedUserShiftMap = CheckInCheckOutQry.GetUserShiftMapForGroup(m_ConnectionString);
                if(modifiedUserShiftMap != null)
                {
                    foreach (var activeUserView in resultView)
                    {
                        var shifts = string.Empty;
                        if (modifiedUserShiftMap.TryGetValue(activeUserView.UserId, out shifts))
                        {
                            if (!string.IsNullOrEmpty(shifts))
                            {
                                foreach (var shift in shifts.Split(','))
                                {
                                    activeUserView.ShiftNames.Add(shift);
                                }
                            }
                        }
                    }
                }

                // Each entry holds strings per user: index 0 is a comma-separated list of group
                // ids and index 1 the matching group names. Entries with fewer than two strings
                // are ignored.
                var resultViewUserGroup = CheckInCheckOutQry.ExecuteSelectUsersUserGroupFields(m_ConnectionString);
                if (resultViewUserGroup != null)
                {
                    foreach (var activeUserView in resultView)
                    {
                        List<string> list = null;
                        if (resultViewUserGroup.TryGetValue(activeUserView.UserId, out list))
                        {
                            if (list != null && list.Count > 1)
                            {
                                if (!string.IsNullOrEmpty(list[0]))
                                    foreach (var id in list[0].Split(','))
                                    {
                                        // For example, "3,8" adds 3 and 8; a piece that is not a
                                        // number makes Convert.ToInt64 throw FormatException.
                                        activeUserView.UserGroupIds.Add(Convert.ToInt64(id));
                                    }
                                if (!string.IsNullOrEmpty(list[1]))
                                    foreach (var id in list[1].Split(','))
                                    {
                                        activeUserView.UserGroupNames.Add(Convert.ToString(id));
                                    }
                            }

                        }
                    }
                }
            }

            return resultView;

        }

        /// <summary>
        /// Gets the views of users whose event logs changed, then corrects IsOnline for views whose
        /// LastLogTime lies after the moment captured below, using the latest event log at or
        /// before that moment.
        /// </summary>
        public IList<ActiveUserView> GetAttachedUsersByEventLogUpdates(List<long> userGroupIds, System.DateTime updatedAfter, int startIndex,
            int count, string sortPorperty, bool isDescending, bool loadImage, bool calculateStatus, bool isAutoCheckOutEnabled)
        {
            var resultView = CheckInCheckOutQry.ExecuteSelectUsersWithUpdatedEventLogForGroup(m_ConnectionString, userGroupIds, updatedAfter, sortPorperty, loadImage, count, startIndex, calculateStatus, isAutoCheckOutEnabled, isDescending);
            if (resultView != null && resultView.Any())
            {
                // Captured once, so every view is compared with the same instant.
                var dateTime = DateTime.Now;
                using (NCheckDbContext context = dbContext())
                {
                    foreach (var activeUserView in resultView)
                    {
                        // For example, a view whose LastLogTime is later today is rechecked, while
                        // one from an hour ago keeps the status the query produced.
                        if (activeUserView.LastLogTime > dateTime)
                        {
                            // Finds the latest event for the user not later than dateTime, with
                            // one query per rechecked view.
                            var eventLog =
                                context.EventLogs.Where(u => u.UserId == activeUserView.UserId && u.TimeStamp <= dateTime)
                                    .OrderByDescending(u => u.TimeStamp)
                                    .FirstOrDefault();
                            if (eventLog != null)
                            {
                                // A CheckIn event marks the user online and any other event marks
                                // them offline. When no earlier event exists, the value from the
                                // query is kept.
                                if (eventLog.EventId == (int)NCheckDefaultEvents.CheckIn)
                                {
                                    activeUserView.IsOnline = true;
                                }
                                else
                                {
                                    activeUserView.IsOnline = false;
                                }
                            }
                        }
                    }
                }
            }

            return resultView;
        }

        //usergroup agnostic
        public IList<NCheck.Core.Model.User> GetUsersByUserName(string userName, IList<long> userGroupIds, bool loadImage=false)
        {
            // Returns at most one user, matched on login name ignoring case, inside a list that is
            // empty when nothing matches. With loadImage the full entity is loaded and mapped;
            // without it, only the columns projected below are read.
            IList<NCheck.Core.Model.User> resultUsers = new List<NCheck.Core.Model.User>();
            using (NCheckDbContext context = dbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                if (loadImage)
                {
                    // This method is used in Login and check in. May have End-User.
                    NCheck.Core.Model.User resultUser = null;

                    // try to find by loginname
                    User user = context.Users.Where(x => x.LoginName.ToUpper() == userName.ToUpper()).FirstOrDefault();
                    if (user != null)
                    {
                        // The query compares upper-cased names in the database. This second,
                        // invariant-culture, case-insensitive comparison in memory must also pass
                        // before the user is mapped; otherwise the list stays empty.
                        if (user.LoginName.Equals(userName, StringComparison.InvariantCultureIgnoreCase) == true)
                            resultUser = AutoMapper.Mapper.Map<Core.Model.User>(user);
                    }

                    if (resultUser != null)
                    {
                        resultUsers.Add(resultUser);
                    }

                    return resultUsers;
                }
                else
                {
                    // This method is used from commandcenter. All field but image will be retrived.
                    var users = context.Users.Where(x => x.LoginName.ToUpper() == userName.ToUpper());

                    // Projects only the listed columns, so other columns of the row are not read
                    // from the database; FirstOrDefault takes the first match.
                    var resultUser =
                        users.Select(
                            u =>
                                new
                                {
                                    u.CreatedDate, u.CustomerId, u.Email, u.FirstName, u.LastName, u.UserId, u.LoginName, u.ModifiedDate, u.Status, u.SystemId, u.StringField1,
                                    u.StringField2, u.StringField3, u.StringField4, u.StringField5, u.LongField1, u.LongField2, u.LongField3, u.LongField4, u.LongField5
                                }).FirstOrDefault();

                    NCheck.Core.Model.User mapResult = null;
                    if (resultUser != null)
                    {
                        // The projection is copied into a new detached User entity so that the
                        // usual AutoMapper map can build the model; fields not projected keep
                        // their defaults.
                        mapResult = AutoMapper.Mapper.Map<Core.Model.User>(new User
                        {
                            CreatedDate = resultUser.CreatedDate, CustomerId = resultUser.CustomerId, Email = resultUser.Email, FirstName = resultUser.FirstName, LastName = resultUser.LastName, UserId = resultUser.UserId,
                            LoginName = resultUser.LoginName, ModifiedDate = resultUser.ModifiedDate, Status = resultUser.Status, SystemId = resultUser.SystemId,
                            StringField1 = resultUser.StringField1, StringField2 = resultUser.StringField2, StringField3 = resultUser.StringField3, StringField4 = resultUser.StringField4, StringField5 = resultUser.StringField5,
                            LongField1 = resultUser.LongField1, LongField2= resultUser.LongField2, LongField3 = resultUser.LongField3, LongField4 = resultUser.LongField4, LongField5 = resultUser.LongField5
                        });
                    }

                    if (mapResult != null)
                    {
                        resultUsers.Add(mapResult);
                    }
                    
                    return resultUsers;
                }
            }
        }

        public bool IsUniqueUserName(long customerId, string userName)
        {
            using (NCheckDbContext context = dbContext())
            {
                // Case-insensitive match on login name within one customer, so the same login name
                // under another customer does not count. True means no such user exists.
                return context.Users.FirstOrDefault(x => x.CustomerId == customerId && x.LoginName.ToUpper() == userName.ToUpper()) == null;
            }
        }

        // user groups are agnostic of login customer.
        public  bool IsUniqueStringField1Value(string stringValue, IList<long> userGroupIds)
        {
            using (NCheckDbContext context = dbContext())
            {
                // Gathers member ids with no date filter, then loads each member with Find, one
                // lookup per id, and returns false at the first member whose StringField1 equals
                // stringValue. An empty group list, or groups with no members, give true.
                var userIds = GetUserGroupUserIds(context, userGroupIds, DateTime.MinValue);
                foreach (var id in userIds)
                {
                    var user = context.Users.Find(id);
                    // A member with a null StringField1 does not match. The comparison ignores case.
                    if (user != null && user.StringField1 != null && user.StringField1.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Returns the distinct member ids of the given groups in first-seen order;
        /// DateTime.MinValue turns off the ModifiedDate filter in the private helper.
        /// </summary>
        public List<long> GetUserGroupUserIds(List<long> userGroupIds)
        {
            using (NCheckDbContext context = dbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                return GetUserGroupUserIds(context, userGroupIds, DateTime.MinValue).ToList();
            }
        }

        /// <summary>
        /// Looks for an RFID identification record holding exactly these bytes. The value counts as
        /// unique when no record has it, or when the first record found belongs to userId, so a
        /// user's own existing tag is accepted.
        /// </summary>
        public bool IsUniqueRfid(long customerId, long userId, byte[] password)
        {
            using (NCheckDbContext context = dbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                var rfidIdentification = context.IdentificationRecords.FirstOrDefault(u => u.IdentificationType == (long)IdentificationType.RfidTag
                                                        && u.IdentificationValue == password);
                if (rfidIdentification == null)
                    return true;
                else
                    return rfidIdentification.UserId == userId;
            }
        }

        /// <summary>
        /// Applies the same rule as IsUniqueRfid to Barcode records: true when no record holds the
        /// bytes or when the first holder is userId.
        /// </summary>
        public bool IsUniqueBarcode(long customerId, long userId, byte[] password)
        {
            using (NCheckDbContext context = dbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                var rfidIdentification = context.IdentificationRecords.FirstOrDefault(u => u.IdentificationType == (long)IdentificationType.Barcode
                                                        && u.IdentificationValue == password);
                if (rfidIdentification == null)
                    return true;
                else
                    return rfidIdentification.UserId == userId;
            }
        }

        /// <summary>
        /// Returns the customer's CustomerToUserGroupCustom rows mapped to the model type; an
        /// unknown customer gives an empty list.
        /// </summary>
        public IList<NCheck.Core.Model.CustomerToUserGroupCustom> GetCustomerToUserGroupCustomFields(long customerId)
        {
            using (NCheckDbContext context = dbContext())
            {
                return AutoMapper.Mapper.Map<List<CustomerToUserGroupCustom>, List<NCheck.Core.Model.CustomerToUserGroupCustom>>(context.CustomerToUserGroupCustoms.Where(u => u.CustomerId == customerId).ToList());
            }
        }

        /// <summary>
        /// Counts distinct users across the given groups, so a user in several groups counts once.
        /// For example, group 1 holding users 5 and 6 and group 2 holding 6 and 7 give 3.
        /// </summary>
        public int GetAttachedUsersCount(IList<long> userGroupIds, bool loadImage = false)
        {
            List<long> uniqueUsers = new List<long>();
            using (NCheckDbContext context = dbContext())
            {
                foreach (var id in userGroupIds)
                {
                    // Runs one query per group id; each link row is streamed and its UserId
                    // checked against the list gathered so far.
                    var users = context.UserToUserGroups.Where(u => u.UserGroupId == id);

                    foreach (var user in users)
                    {
                        if (!uniqueUsers.Contains(user.UserId))
                        {
                            uniqueUsers.Add(user.UserId);
                        }
                    }
                }
            }

            return uniqueUsers.Count;
        }

        /// <summary>
        /// Loads every member of the groups, builds a model User for each from selected columns,
        /// then filters that list in memory by one field. An empty or unknown filterField returns
        /// every member unfiltered.
        /// </summary>
        public IList<NCheck.Core.Model.User> GetAttachedUsersToUserGroupByFilter(List<long> userGroupIds, string filterField, string value)
        {
            IList<NCheck.Core.Model.User> users = new List<NCheck.Core.Model.User>();
            using (NCheckDbContext context = dbContext())
            {

                // Gathers distinct ids across the groups; each id is then queried on its own, so
                // the work grows with the number of members.
                var userIds = GetUserGroupUserIds(context, userGroupIds, DateTime.MinValue);
                foreach (long id in userIds)
                {
                    // The projection reads only these columns; the nullable ones are replaced with
                    // defaults when the model is built below.
                    var userQuery =
                                    from j in context.Users
                                    where j.UserId == id
                                    select new
                                    {
                                        j.CreatedDate, j.CustomerId, j.Email, j.FirstName,  j.LastName, j.UserId, j.LoginName, j.ModifiedDate, j.Status, j.SystemId,
                                        j.StringField1, j.StringField2, j.StringField3, j.StringField4, j.StringField5, j.LongField1, j.LongField2, j.LongField3,
                                        j.LongField4, j.LongField5, j.DisablePassword };

                    var resultUser = userQuery.FirstOrDefault();

                    if (resultUser != null)
                    {
                        // Nulls become fixed values: ModifiedDate becomes DateTime.MinValue,
                        // Status 0, each LongField -1 and DisablePassword false. These defaults
                        // are what the filters below see, so a null LongField1 matches only the
                        // value -1.
                        Core.Model.User resUser = new NCheck.Core.Model.User { CreatedDate = resultUser.CreatedDate, CustomerId = resultUser.CustomerId, EmailAddress = resultUser.Email, FirstName = resultUser.FirstName,
                            LastName = resultUser.LastName, UserId = resultUser.UserId, LoginName = resultUser.LoginName, ModifiedDate = resultUser.ModifiedDate ?? DateTime.MinValue,
                            Status = (UserStatus)(resultUser.Status ?? 0),
                            SystemId = resultUser.SystemId,
                            StringField1 = resultUser.StringField1, StringField2 = resultUser.StringField2, StringField3 = resultUser.StringField3, StringField4 = resultUser.StringField4,
                            StringField5 = resultUser.StringField5,
                            LongField1 = resultUser.LongField1 ?? -1, LongField2 = resultUser.LongField2 ?? -1, LongField3 = resultUser.LongField3 ?? -1, LongField4 = resultUser.LongField4 ?? -1, LongField5 = resultUser.LongField5 ?? -1,
                            DisablePassword = resultUser.DisablePassword ?? false};

                        users.Add(resUser);
                    }
                }

                users = users.ToList();
                // The numeric, date, status and boolean filters parse value first. A value that
                // fails to parse leaves the default (0, DateTime.MinValue, Active or false), and
                // the filter then compares against that default.
                if (!String.IsNullOrEmpty(filterField))
                    switch (filterField)
                    {
                        case TrxDbTable.CreatedDate:
                            DateTime date = new DateTime();
                            try
                            {
                                date = Convert.ToDateTime(value);
                            }
                            catch (Exception)
                            {
                            }
                            // This is an exact match on the whole timestamp, so a value without a
                            // time of day matches only users created exactly at midnight.
                            users = users.Where(e => e.CreatedDate == date).ToList();
                            break;
                        case TrxDbTable.CustomerId:
                            long custid = 0;
                            try
                            {
                                custid = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            // An unparsable value leaves custid at 0, which then keeps only users
                            // whose CustomerId is 0.
                            users = users.Where(e => e.CustomerId == custid).ToList();
                            break;
                        case TrxDbTable.Email:
                            // The e-mail, login name, system id and string field matches are
                            // case-sensitive substring tests, while the name filters ignore case.
                            // A null e-mail, name, system id or string field does not match.
                            users = users.Where(e => e.EmailAddress != null && e.EmailAddress.Contains(value)).ToList();
                            break;
                        case TrxDbTable.Name:
                            // Name keeps users whose first or last name contains value, with both
                            // sides upper-cased before comparing.
                            users = users.Where(e => (e.FirstName != null && e.FirstName.ToUpper().Contains(value.ToUpper()))
                            || (e.LastName != null && e.LastName.ToUpper().Contains(value.ToUpper()))).ToList();
                            break;
                        case TrxDbTable.FirstName:
                            users = users.Where(e => e.FirstName != null && e.FirstName.ToUpper().Contains(value.ToUpper())).ToList();
                            break;
                        case TrxDbTable.LastName:
                            users = users.Where(e => e.LastName != null && e.LastName.ToUpper().Contains(value.ToUpper())).ToList();
                            break;
                        case TrxDbTable.UserId:
                            long userid = 0;
                            try
                            {
                                userid = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.UserId == userid).ToList();
                            break;
                        case TrxDbTable.LoginName:
                            users = users.Where(e => e.LoginName.Contains(value)).ToList();
                            break;
                        case TrxDbTable.ModifiedDate:
                            DateTime moddate = new DateTime();
                            try
                            {
                                moddate = Convert.ToDateTime(value);
                            }
                            catch (Exception)
                            {
                            }
                            // Null ModifiedDate values were mapped to DateTime.MinValue. An
                            // unparsable value also leaves DateTime.MinValue, so it keeps exactly
                            // the users whose ModifiedDate was null.
                            users = users.Where(e => e.ModifiedDate == moddate).ToList();
                            break;
                        case TrxDbTable.Status:
                            UserStatus status = UserStatus.Active;
                            try
                            {
                                // Enum.Parse accepts a member name, compared case-sensitively, or
                                // a number. Anything else leaves Active, so a misspelt status
                                // filters to active users.
                                status = (UserStatus)Enum.Parse(typeof(UserStatus), value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.Status == status).ToList();
                            break;
                        case TrxDbTable.SystemId:
                            users = users.Where(e => e.SystemId != null && e.SystemId.Contains(value)).ToList();
                            break;
                        case TrxDbTable.StringField1:
                            users = users.Where(e => e.StringField1 != null && e.StringField1.Contains(value)).ToList();
                            break;
                        case TrxDbTable.StringField2:
                            users = users.Where(e => e.StringField2 != null && e.StringField2.Contains(value)).ToList();
                            break;
                        case TrxDbTable.StringField3:
                            users = users.Where(e => e.StringField3 != null && e.StringField3.Contains(value)).ToList();
                            break;
                        case TrxDbTable.StringField4:
                            users = users.Where(e => e.StringField4 != null && e.StringField4.Contains(value)).ToList();
                            break;
                        case TrxDbTable.StringField5:
                            users = users.Where(e => e.StringField5 != null && e.StringField5.Contains(value)).ToList();
                            break;
                        case TrxDbTable.DisablePassword:
                            bool disablePass = false;
                            try
                            {
                                // Boolean.Parse accepts "true" or "false" in any letter case.
                                // Other text leaves false, which also matches users whose
                                // DisablePassword was null.
                                disablePass = Boolean.Parse(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.DisablePassword == disablePass).ToList();
                            break;
                        case TrxDbTable.LongField1:
                            long long1 = 0;
                            try
                            {
                                long1 = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            // For example, value "12" keeps users with LongField1 12. Value "abc"
                            // keeps users with 0, and users whose LongField1 was null now hold -1
                            // and drop out. LongField2 to LongField5 below follow the same
                            // pattern.
                            users = users.Where(e => e.LongField1 == long1).ToList();
                            break;
                        case TrxDbTable.LongField2:
                            long long2 = 0;
                            try
                            {
                                long2 = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.LongField2 == long2).ToList();
                            break;
                        case TrxDbTable.LongField3:
                            long long3 = 0;
                            try
                            {
                                long3 = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.LongField3 == long3).ToList();
                            break;
                        case TrxDbTable.LongField4:
                            long long4 = 0;
                            try
                            {
                                long4 = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.LongField4 == long4).ToList();
                            break;
                        case TrxDbTable.LongField5:
                            long long5 = 0;
                            try
                            {
                                long5 = Convert.ToInt64(value);
                            }
                            catch (Exception)
                            {
                            }
                            users = users.Where(e => e.LongField5 == long5).ToList();
                            break;
                    }

                return users;
            }
        }

        /// <summary>
        /// Returns one schedule entry for each link of task tid to a group, across every group that
        /// has such a link. The linked task and group are loaded by Include and mapped to model
        /// types.
        /// </summary>
        public IList<TaskToUserGroupShedule> GetUserGroupToTaskShedule(long id, long tid)
        {
            IList<TaskToUserGroupShedule> schedule = new List<TaskToUserGroupShedule>();
            using (NCheckDbContext context = dbContext())
            {
                foreach (TaskToUserGroup taskToUserGroup in context.TaskToUserGroups.Include(s => s.UserGroup).Include(t => t.Task).
                    Where(u => u.TaskId == tid))
                {
                    TaskToUserGroupShedule sheduleItem = new TaskToUserGroupShedule();
                    sheduleItem.Task = AutoMapper.Mapper.Map<NCheck.Core.Model.Task>(taskToUserGroup.Task);
                    sheduleItem.UserGroup = AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(taskToUserGroup.UserGroup);
                    // Stored nulls become defaults: a null flag reads as 0, and null start or end
                    // times read as the current local time, so two calls can return different
                    // times for the same row.
                    sheduleItem.SheduleFlag = taskToUserGroup.SheduleFlag ?? 0;
                    sheduleItem.SheduleString = taskToUserGroup.SheduleString;
                    sheduleItem.TimeRestricted = taskToUserGroup.timeRestricted;
                    sheduleItem.Start = taskToUserGroup.startTime ?? DateTime.Now;
                    sheduleItem.End = taskToUserGroup.endTime ?? DateTime.Now;

                    schedule.Add(sheduleItem);
                }
            }

            return schedule;
        }

        /// <summary>
        /// Updates the schedule fields of existing task-to-group links, matched by the group and
        /// task ids in each entry; entries with no matching link are skipped. All updates are saved
        /// in one transaction, and any exception rolls them back and makes the method return false.
        /// </summary>
        public bool SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule)
        {
            bool result = true;
            using (NCheckDbContext context = dbContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (TaskToUserGroupShedule taskShedule in shedule)
                        {
                            TaskToUserGroup taskToUserGroup = context.TaskToUserGroups.
                                FirstOrDefault(u => u.UserGroupId == taskShedule.UserGroup.UserGroupId &&
                                    u.TaskId == taskShedule.Task.TaskId);
                            if (taskToUserGroup != null)
                            {
                                taskToUserGroup.SheduleFlag = taskShedule.SheduleFlag;
                                taskToUserGroup.SheduleString = taskShedule.SheduleString;
                                taskToUserGroup.timeRestricted = taskShedule.TimeRestricted;
                                // Start and End are written only for time-restricted entries.
                                // Otherwise the stored times stay as they were, while
                                // timeRestricted is set to false.
                                if (taskShedule.TimeRestricted)
                                {
                                    taskToUserGroup.startTime = taskShedule.Start;
                                    taskToUserGroup.endTime = taskShedule.End;
                                }
                            }
                        }

                        context.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// usergroup agnostic
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userGroupIds"></param>
        /// <param name="updatedAfter"></param>
        /// <returns></returns>
        private IEnumerable<long> GetUserGroupUserIds(NCheckDbContext context, IEnumerable<long> userGroupIds, DateTime updatedAfter)
        {            
            // Collects distinct member ids across the groups in first-seen order. It uses a List,
            // so each membership check scans the ids gathered so far. For example, groups 1 {5,6}
            // and 2 {6,7} give 5, 6, 7.
            List<long> retunedUserGroupUserIds = new List<long>();
            foreach (long id in userGroupIds)
            {
                var userGroupUsers = context.UserToUserGroups.Where(u => u.UserGroupId == id);

                // DateTime.MinValue means no date filter. Any other value keeps only the links
                // whose user, reached through the User navigation, was modified at or after it.
                if (updatedAfter != DateTime.MinValue)
                {
                    userGroupUsers = userGroupUsers.Where(u => u.User.ModifiedDate >= updatedAfter);
                }

                foreach (var user in userGroupUsers)
                {
                    if (!retunedUserGroupUserIds.Contains(user.UserId))
                    {
                        retunedUserGroupUserIds.Add(user.UserId);
                    }
                }
            }

            return retunedUserGroupUserIds;
        }

        /// <summary>
        /// Returns the devices linked to the group, one per link row, loaded together with the
        /// links by Include; a group with no links gives an empty list.
        /// </summary>
        public List<NCheck.Core.Model.Device> GetEnabledDevices(long userGroupId)
        {
            List<NCheck.Core.Model.Device> devices = new List<NCheck.Core.Model.Device>();
            using (NCheckDbContext context = dbContext())
            {
                foreach (DeviceToUserGroup dugroup in context.DeviceToUserGroups.Include(u => u.Device).Where(u => u.UserGroupId == userGroupId).ToList())
                {
                    devices.Add(AutoMapper.Mapper.Map<NCheck.Core.Model.Device>(dugroup.Device));
                }
            }
            return devices;
        }

        /// <summary>
        /// Moves each listed device to this group. The device's links to every group, this one
        /// included, are removed, and one fresh link to userGroupId is added, so afterwards each
        /// listed device belongs to this group only. For example, device 4 in groups 1 and 2,
        /// attached to 3, ends up only in 3.
        /// </summary>
        public bool AttachDevicesToUserGroup(long userGroupId, IList<long> deviceGroupIds)
        {
            using (NCheckDbContext context = dbContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (long devId in deviceGroupIds)
                        {
                            context.DeviceToUserGroups.RemoveRange(context.DeviceToUserGroups.Where(u => u.DeviceId == devId));
                            context.DeviceToUserGroups.Add(new DeviceToUserGroup
                            {
                                UserGroupId = userGroupId,
                                DeviceId = devId
                            });
                        }

                        // One SaveChanges writes every removal and addition together; any failure
                        // rolls back every device's changes and returns false.
                        context.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the links between this group and each listed device; devices not linked to
        /// the group are ignored. Everything is saved in one transaction, and false is returned
        /// after a rollback on any exception.
        /// </summary>
        public bool DettachDevicesFromUserGroup(long userGroupId, IList<long> deviceGroupIds)
        {
            using (NCheckDbContext context = dbContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (long devId in deviceGroupIds)
                        {
                            DeviceToUserGroup groupCopy = context.DeviceToUserGroups.
                                FirstOrDefault(u => u.UserGroupId == userGroupId && u.DeviceId == devId);
                            if (groupCopy != null)
                            {
                                context.DeviceToUserGroups.Remove(groupCopy);
                            }
                        }

                        context.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }
    }
}
