/*
 * Changes which users belong to a user group and reads a group's members with their status, all
 * against SQL Server. AttachUsers and DetachUsers each open their own Entity Framework context,
 * add or remove user-to-group link rows, stamp ModifiedDate on the affected users and on the
 * group, and save. Only AttachUsers wraps its work in an explicit transaction. The two read
 * methods run queries through CheckInCheckOutQrySqlServer on ConnectionString and then fill in
 * each returned view: shift and group data split from comma-separated strings, or online state
 * taken from the event log.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {
        /// <summary>
        /// Returns true only when something changed: a new link was added, or restrictToOne was
        /// set, which counts as success even when nothing was removed. An unknown group id, or any
        /// exception, rolls back and returns false.
        /// </summary>
        public bool AttachUsers(long userGroupId, IList<long> userIds, bool restrictToOne)
        {
            bool isSuccess = false;
            var allUserGroup = this.GetUserGroupByRole(UserGroupRole.AllCommonUsers);
            using (var db = Context())
            {
                using (var dbTransaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        var allUsersGroup = db.UserGroupSqlServers.FirstOrDefault(x => x.UserGroupRole == (long)UserGroupRole.AllCommonUsers);
                        var fromUserGroup = db.UserGroupSqlServers.FirstOrDefault(x => x.UserGroupId == userGroupId);
                        if (fromUserGroup != null)
                        {
                            foreach (var userId in userIds)
                            {
                                if (restrictToOne)
                                {
                                    // With restrictToOne the user keeps only the target group plus
                                    // the all-common-users group. For example, a user in groups 3,
                                    // 5 and the common group 1 who is attached to 5 loses the link
                                    // to 3 and keeps 5 and 1.
                                    var allUserToUsrGroups =
                                        db.UserToUserGroupSqlServers.Where(
                                            x => x.UserId == userId && x.UserGroupId != allUsersGroup.UserGroupId).ToList();
                                    // The existing link to the target group is taken out of the
                                    // removal list, so it is kept rather than deleted and added
                                    // again.
                                    var removeUserToUserGroup =
                                        allUserToUsrGroups.Where(x => x.UserGroupId == userGroupId).FirstOrDefault();
                                    if (removeUserToUserGroup != null)
                                    {
                                        allUserToUsrGroups.Remove(removeUserToUserGroup);
                                    }
                                    db.UserToUserGroupSqlServers.RemoveRange(allUserToUsrGroups);
                                    isSuccess = true;
                                }
                                // This query reads the database, not additions still pending in
                                // the context, so a user id listed twice in userIds gets two link
                                // rows added.
                                var alreadyContain = db.UserToUserGroupSqlServers.FirstOrDefault(
                                    x => x.UserId == userId && x.UserGroupId == userGroupId);
                                if (alreadyContain == null)
                                {
                                    db.UserToUserGroupSqlServers.Add(new UserToUserGroupSqlServer()
                                    {
                                        UserGroupId = userGroupId,
                                        UserId = userId
                                    });
                                    isSuccess = true;
                                }
                                // A user id with no user row is not rejected; its link is still
                                // added, and only the timestamp is skipped.
                                var user = db.UserSqlServers.FirstOrDefault(x => x.UserId == userId);
                                if (user != null)
                                {
                                    user.ModifiedDate = DateTime.Now;
                                }
                            }
                            fromUserGroup.ModifiedDate = DateTime.Now;
                        }
                        // SaveChanges runs inside the transaction, so nothing is visible to others
                        // until Commit.
                        if (isSuccess)
                        {
                            db.SaveChanges();
                            dbTransaction.Commit();
                            return true;
                        }
                        // Reached when the group was not found, or when no link was added without
                        // restrictToOne.
                        dbTransaction.Rollback();
                        return false;
                    }
                    catch (Exception)
                    {
                        // Failures from queries or from SaveChanges are turned into false instead
                        // of being thrown.
                        dbTransaction.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs without an explicit transaction and relies on the single SaveChanges at the end to
        /// write all removals and log rows together. Returns true whenever the group exists, even
        /// if no link was removed.
        /// </summary>
        public bool DetachUsers(long userGroupId, IList<long> userIds)
        {
            using (var db = Context())
            {
                var fromUserGroup = db.UserGroupSqlServers.FirstOrDefault(x => x.UserGroupId == userGroupId);
                if (fromUserGroup != null)
                {
                    foreach (var userId in userIds)
                    {
                        var userToUserGroup = db.UserToUserGroupSqlServers.FirstOrDefault(x => x.UserId == userId && x.UserGroupId == userGroupId);
                        if (userToUserGroup != null)
                        {
                            db.UserToUserGroupSqlServers.Remove(userToUserGroup);
                            var user = db.UserSqlServers.FirstOrDefault(x => x.UserId == userId);
                            if (user != null)
                            {
                                user.ModifiedDate = DateTime.Now;

                                // Each removed link whose user exists is recorded as a deleted
                                // user entity for that user's customer.
                                DeleteLogSqlServer deleteLogSqlServer = new DeleteLogSqlServer();
                                deleteLogSqlServer.CustomerId = user.CustomerId;
                                deleteLogSqlServer.EntityId = user.UserId;
                                deleteLogSqlServer.EntityType = (int)EntityTypeEnum.User;
                                // Description holds the group id as text, for example "12", so the
                                // entry records which group the user left.
                                deleteLogSqlServer.Description = userGroupId.ToString();
                                deleteLogSqlServer.DeletedDate = DateTime.Now;

                                db.DeleteLogSqlServers.Add(deleteLogSqlServer);
                            }
                        }
                        // This is stamped inside the loop, so with an empty userIds the group is
                        // not stamped, yet SaveChanges still runs and true is returned.
                        fromUserGroup.ModifiedDate = DateTime.Now;
                    }
                    db.SaveChanges();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sorting, paging and status calculation happen in the query; the loops below only add
        /// shift and group data to the page of views it returns.
        /// </summary>
        public IList<ActiveUserView> GetAttachedUsers(List<long> userGroupId, DateTime updatedAfter, int startIndex, int count, string sortPorperty, bool isDescending, bool loadImage, bool calculateStatus = false, bool loadBlockedUsers = true, bool isAutoCheckOutEnabled = false)
        {
            var users = CheckInCheckOutQrySqlServer.ExecuteSelectUsersWithStatusForGroup(ConnectionString, userGroupId, updatedAfter, sortPorperty, loadImage, loadBlockedUsers, count, startIndex, calculateStatus, isAutoCheckOutEnabled, isDescending);

            if (users != null && users.Count > 0)
            {
                // Shifts are loaded for all users, keyed by user id, with a comma-separated value;
                // "Morning,Night" adds two shift names.
                var shifts = CheckInCheckOutQrySqlServer.LoadShifts(ConnectionString);

                if (shifts != null)
                {
                    foreach (var user in users)
                    {
                        var shiftName = string.Empty;
                        if (shifts.TryGetValue(user.UserId, out shiftName) && !string.IsNullOrEmpty(shiftName))
                        {
                            foreach (var shift in shiftName.Split(','))
                            {
                                user.ShiftNames.Add(shift);
                            }
                        }
                    }
                }

                // Each value is expected to hold ids at index 0 and names at index 1, both
                // comma-separated. For example, "4,7" and "Staff,Admins" give ids 4 and 7 and the
                // two names. Pieces are not trimmed, and a piece that is not numeric makes
                // Convert.ToInt64 throw out of this method.
                var userGroupNameAndIds = CheckInCheckOutQrySqlServer.LoadUserGroupIdsAndName(ConnectionString);

                if (userGroupNameAndIds != null)
                {
                    foreach (var user in users)
                    {
                        List<string> userGroupIdAndName = null;

                        if (userGroupNameAndIds.TryGetValue(user.UserId, out userGroupIdAndName) && userGroupIdAndName != null && userGroupIdAndName.Count > 1)
                        {
                            if (!string.IsNullOrEmpty(userGroupIdAndName[0]))
                            {
                                foreach (var userGroupIdStr in userGroupIdAndName[0].Split(','))
                                {
                                    user.UserGroupIds.Add(Convert.ToInt64(userGroupIdStr));
                                }
                            }

                            if (!string.IsNullOrEmpty(userGroupIdAndName[1]))
                            {
                                foreach (var userGroupNameStr in userGroupIdAndName[1].Split(','))
                                {
                                    user.UserGroupNames.Add(userGroupNameStr);
                                }
                            }
                        }
                    }
                }
            }

            // Returns whatever the query gave, which can be null or empty, without any enrichment.
            return users;
        }

        public IList<ActiveUserView> GetAttachedUsersByEventLogUpdates(List<long> userGroupIds, DateTime updatedAfter, int startIndex, int count, string sortPorperty, bool isDescending, bool loadImage, bool calculateStatus, bool isAutoCheckOutEnabled)
        {
            var users = CheckInCheckOutQrySqlServer.ExecuteSelectUsersWithUpdatedEventLogForGroup(ConnectionString, userGroupIds, updatedAfter, sortPorperty, loadImage, count, startIndex, calculateStatus, isAutoCheckOutEnabled, isDescending);

            if (users != null && users.Count > 0)
            {
                // The time is captured once, so every user is compared against the same instant.
                var current = DateTime.Now;

                using (var db = Context())
                {
                    foreach (var activeUserView in users)
                    {
                        // Only users whose last log time lies in the future are recalculated,
                        // using their newest event at or before now.
                        if (activeUserView.LastLogTime > current)
                        {
                            var eventLog = db.EventLogSqlServers.
                                Where(x => x.UserId == activeUserView.UserId && x.TimeStamp <= current).
                                OrderByDescending(x => x.TimeStamp).
                                FirstOrDefault();

                            if (eventLog != null)
                            {
                                // A check-in event means online and any other event means offline;
                                // with no earlier event, IsOnline keeps the value the query set.
                                if (eventLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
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

            return users;
        }
    }
}
