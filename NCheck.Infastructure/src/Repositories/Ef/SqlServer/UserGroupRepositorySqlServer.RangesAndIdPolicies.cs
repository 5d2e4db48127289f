/*
 * Serves paged reads of a customer's user groups, group counts, links between groups and ID
 * policies by name, policy lookup, and adding users to a named group. Each method opens its own
 * context from Context() and disposes it before returning, so calls share no state. The paged
 * reads set a negative start to zero and a count of -1 to no limit, order by UserGroupId, and map
 * entity rows to model types through AutoMapper's static Mapper. AttachUsers works inside a
 * transaction and commits only when it reports a change.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Runtime.CompilerServices;
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {
        /// <summary>
        /// Returns one page of a customer's groups; a role of NotDefined applies no role filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserGroup> GetRangeWithRoleById(long customerId, int startIndex, int count, UserGroupRole role)
        {
            List<UserGroup> ret = new List<UserGroup>();
            using (var ctx = Context())
            {
                if (startIndex < 0) startIndex = 0;
                // Only -1 is widened to int.MaxValue; other negative counts pass through
                // unchanged.
                if (count == -1) count = int.MaxValue;
                // The guard compares startIndex with the number of groups of all customers, not
                // just this one. Example: with 10 groups in total and startIndex 10, the empty
                // list is returned without running the page query.
                if (ctx.UserGroupSqlServers.Count() > startIndex)
                {
                    var tmp = ctx.UserGroupSqlServers.Where(x => x.CustomerId == customerId);
                    if (role != UserGroupRole.NotDefined)
                    {
                        // The role is stored as a long column, so the enum is cast to long for the
                        // comparison.
                        tmp = tmp.Where(x => x.UserGroupRole == (long)role);
                    }
                    // Ordering before Skip and Take keeps pages stable from call to call.
                    tmp = tmp.OrderBy(x => x.UserGroupId).Skip(startIndex).Take(count);
                    ret = Mapper.Map<List<UserGroupSqlServer>, List<UserGroup>>(tmp.ToList<UserGroupSqlServer>());
                }
            }
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserGroupWithTasks> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            List<UserGroupWithTasks> ret = new List<UserGroupWithTasks>();
            using (var ctx = Context())
            {
                if (startIndex < 0) startIndex = 0;
                if (count == -1) count = int.MaxValue;
                if (ctx.UserGroupSqlServers.Count() > startIndex)
                {
                    // Include loads each group's task links in the same query, so the loop below
                    // reads TaskToUserGroupSqlServers without further loading; each group becomes
                    // a UserGroupWithTasks that carries its task IDs.
                    var tmp4 = ctx.UserGroupSqlServers.Include("TaskToUserGroupSqlServers").OrderBy(x => x.UserGroupId).Where(x => x.CustomerId == customerId).Skip(startIndex).Take(count).ToList();
                    foreach (var item in tmp4)
                    {
                        UserGroupWithTasks groups = new UserGroupWithTasks(Mapper.Map<UserGroup>(item));
                        foreach (var taskId in item.TaskToUserGroupSqlServers)
                            groups.TaskIds.Add(taskId.TaskId);
                        ret.Add(groups);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Counts the groups of every customer, the same total the paging guards compare startIndex
        /// against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUserGroupCount()
        {
            using (var ctx = Context())
            {
                return ctx.UserGroupSqlServers.Count();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUserGroupCountByCustomerId(long customerId)
        {
            using (var ctx = Context())
            {
                return ctx.UserGroupSqlServers.Count(x => x.CustomerId == customerId);
            }
        }

        /// <summary>
        /// Adds one link row per name and stores them all with a single SaveChanges; true is
        /// returned whenever SaveChanges does not throw. Names are not checked against existing
        /// links or each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttachIdPolicies(long userGroupId, IList<string> idPolicyNames)
        {
            using (NCheckDbContextSqlServer ctx = Context())
            {
                foreach (var idPolicyName in idPolicyNames)
                {
                    UserGroupToIdPolicySqlServer groupToIdPolicySql = new UserGroupToIdPolicySqlServer()
                    {
                        UserGroupId = userGroupId,
                        IdPolicyName = idPolicyName
                    };
                    ctx.UserGroupToIdPolicySqlServers.Add(groupToIdPolicySql);
                }
                ctx.SaveChanges();
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DetachIdPolicies(long userGroupId, IList<string> idPolicyNames)
        {
            using (NCheckDbContextSqlServer ctx = Context())
            {
                foreach (var name in idPolicyNames)
                {
                    // Single throws when no link, or more than one, matches the name, which ends
                    // the method before SaveChanges, so none of the removals are stored.
                    var policyToRemove = ctx.UserGroupToIdPolicySqlServers.Single(x =>
                        x.UserGroupId == userGroupId &&
                        x.IdPolicyName == name);
                    ctx.UserGroupToIdPolicySqlServers.Remove(policyToRemove);
                }
                ctx.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Each linked policy name is looked up in IdPolicySqlServers, where several rows can share
        /// a name, one per identification type; those rows become one IdPolicy holding all their
        /// types. Names with no matching row are left out, and one query runs per link.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IdPolicy> GetIdPolicies(long userGroupId)
        {
            using (NCheckDbContextSqlServer ctx = Context())
            {
                var idPolicies = new List<IdPolicy>();
                var policyCopies = ctx.UserGroupToIdPolicySqlServers.Where(x => x.UserGroupId == userGroupId)
                    .ToList();

                foreach (var policyCopy in policyCopies)
                {
                    var policyList = ctx.IdPolicySqlServers.Where(x => x.Name == policyCopy.IdPolicyName).ToList();
                    if (policyList.Count > 0)
                    {
                        var policy = new IdPolicy
                        {
                            Name = policyList.First().Name,
                        };
                        var idTypes = new List<IdentificationType>(policyList.Count);
                        foreach (var idPolicy in policyList)
                        {
                            // The stored value is cast directly to the enum, so it must match an
                            // IdentificationType value.
                            idTypes.Add((IdentificationType)idPolicy.IdentificationType);
                        }
                        policy.IdTypes = idTypes;
                        idPolicies.Add(policy);
                    }
                }
                return idPolicies;
            }
        }
        /// <summary>
        /// Adds users, by login name, to the group with the given name. With restrictToOne the
        /// user's other memberships are removed, except the one in the AllCommonUsers group. An
        /// unknown group name or login name is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttachUsers(string userGroupName, IList<string> userNames, bool restrictToOne)
        {
            var result = false;

            // Looked up before the context opens; its UserGroupId marks the membership that
            // restrictToOne keeps.
            var allUserGroup = GetUserGroupByRole(UserGroupRole.AllCommonUsers);

            using (var ctx = Context())
            using (var transaction = ctx.Database.BeginTransaction())
            {
                try
                {
                    var group = ctx.UserGroupSqlServers.FirstOrDefault(x => x.Name == userGroupName);
                    if (group != null)
                    {
                        foreach (var userName in userNames)
                        {
                            var user = ctx.UserSqlServers.Where(x => x.LoginName == userName).FirstOrDefault();
                            {
                                if (user != null)
                                {
                                    if (restrictToOne)
                                    {
                                        var relationsForUserToRemove = ctx.UserToUserGroupSqlServers.Where(x => x.UserId == user.UserId && x.UserGroupId != group.UserGroupId).ToList();
                                        // The AllCommonUsers membership is taken out of the
                                        // removal list so every user stays in it.
                                        var allUserGroupRelations = relationsForUserToRemove.FirstOrDefault(x => x.UserGroupId == allUserGroup.UserGroupId);
                                        {
                                            if (allUserGroupRelations != null)
                                                relationsForUserToRemove.Remove(allUserGroupRelations);
                                        }
                                        ctx.UserToUserGroupSqlServers.RemoveRange(relationsForUserToRemove);

                                        // Set whenever restrictToOne runs for a found user, even
                                        // if the list was empty, so the transaction still commits.
                                        result = true;
                                    }

                                    // Queries stored rows, so an existing membership in this group
                                    // is not added a second time.
                                    var needAdd = ctx.UserToUserGroupSqlServers
                                        .FirstOrDefault(x => x.UserId == user.UserId && x.UserGroupId == group.UserGroupId) == null;

                                    if (needAdd)
                                    {
                                        ctx.UserToUserGroupSqlServers.Add(new UserToUserGroupSqlServer()
                                        {
                                            UserGroupId = group.UserGroupId,
                                            UserId = user.UserId
                                        });
                                        result = true;
                                    }
                                    // Set on every found user, but stored only if result ends up
                                    // true.
                                    user.ModifiedDate = DateTime.Now;
                                }
                            }
                        }
                    }

                    // Commits when a membership was added or restrictToOne ran; otherwise
                    // everything, including the modified dates, is rolled back and false is
                    // returned.
                    if (result)
                    {
                        ctx.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    else
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception also returns false, so callers get the same result for a
                    // failure as for a call that changed nothing.
                    transaction.Rollback();
                    return false;
                }
            }
        }
    }
}
