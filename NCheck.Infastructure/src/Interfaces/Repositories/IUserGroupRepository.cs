/*
 * Declares the storage contract for user groups. It covers lookup and paging by customer and role,
 * and links to ID policies, users and devices. It also covers per-task schedule rows and
 * uniqueness checks for user names, a string field, RFID and barcode values. Many queries take a
 * list of group ids, so one call can span several groups. Writes return a bool, and AddUserGroup
 * hands back the new id through an out parameter.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    public interface IUserGroupRepository
    {
        long GetFirstUserGroupId();
        long GetLastUserGroupId();
        long GetFirstUserGroupIdByCustomer(long customerId);
        long GetLastUserGroupIdByCustomer(long customerId);
        IList<UserGroupWithTasks> GetUserGroupsForCustomer(long customerId, UserGroupRole role);

        bool AddUserGroup(UserGroup uGroup, out long inertedId);
        bool UpdateUserGroup(UserGroup uGroup);
        bool RemoveUserGroup(long id);
        UserGroup GetUserGroup(long id);
        UserGroupWithTasks GetUserGroupByRole(UserGroupRole role);
        /// <summary>
        /// Obsolete in favour of GetRangeWithRoleById, which adds a customer id and a role filter.
        /// </summary>
        [Obsolete("Use GetRangeWithRoleById")]
        IList<UserGroup> GetRangeById(int startIndex, int count);
        IList<UserGroup> GetRangeWithRoleById(long customerId, int startIndex, int count, UserGroupRole role);
        IList<UserGroupWithTasks> GetRangeByCustomerId(long customerId, int startIndex, int count);
        int GetUserGroupCount();
        int GetUserGroupCountByCustomerId(long customerId);

        bool AttachIdPolicies(long userGroupId, IList<string> idPolicyNames);
        bool DetachIdPolicies(long userGroupId, IList<string> idPolicyNames);
        IList<IdPolicy> GetIdPolicies(long userGroupId);

        /// <summary>
        /// restrictToOne travels with the user id list. The name-based overload further down takes
        /// the same flag.
        /// </summary>
        bool AttachUsers(long userGroupId, IList<long> userIds, bool restrictToOne);
        bool DetachUsers(long userGroupId, IList<long> userIds);
        /// <summary>
        /// Combines an updatedAfter cutoff, paging, a sort property name with direction, and flags
        /// for images, status, blocked users and auto check-out.
        /// </summary>
        IList<ActiveUserView> GetAttachedUsers(
            List<long> userGroupIds,
            DateTime updatedAfter,
            int startIndex,
            int count,
            string sortPorperty,
            bool isDescending,
            bool loadImage,
            bool calculateStatus,
            bool loadBlockedUsers,
            bool isAutoCheckOutEnabled);

        /// <summary>
        /// Takes the same parameters as GetAttachedUsers except loadBlockedUsers.
        /// </summary>
        IList<ActiveUserView> GetAttachedUsersByEventLogUpdates(
            List<long> userGroupIds,
            DateTime updatedAfter,
            int startIndex,
            int count,
            string sortPorperty,
            bool isDescending,
            bool loadImage,
            bool calculateStatus,
            bool isAutoCheckOutEnabled);

        IList<User> GetUsersByUserName(string userName, IList<long> userGroupIds, bool loadImage=false);
        bool IsUniqueUserName(long customerId, string userName);
        /// <summary>
        /// Checks uniqueness only within the given user groups, not per customer.
        /// </summary>
        bool IsUniqueStringField1Value(string stringValue, IList<long> userGroupIds);
        IList<CustomerToUserGroupCustom> GetCustomerToUserGroupCustomFields(long customerId);
        int GetAttachedUsersCount(IList<long> list, bool loadImage = false);
        IList<User> GetAttachedUsersToUserGroupByFilter(List<long> list, string filterField, string value);

        /// <summary>
        /// Takes two ids and returns the schedule rows that SetUserGroupToTaskShedule writes back
        /// as a list.
        /// </summary>
        IList<TaskToUserGroupShedule> GetUserGroupToTaskShedule(long id, long tid);
        bool SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule);

        List<long> GetUserGroupUserIds(List<long> userGroupIdList);
        /// <summary>
        /// RFID and barcode checks take the value as raw bytes in the password parameter, scoped by
        /// customer and user id.
        /// </summary>
        bool IsUniqueRfid(long customerId, long userId, byte[] password);
        bool IsUniqueBarcode(long customerId, long userId, byte[] password);

        /// <summary>
        /// Name-based overload of AttachUsers, taking a group name and user names instead of ids.
        /// </summary>
        bool AttachUsers(string userGroupName, IList<string> userNames, bool restrictToOne);
        UserGroup GetUserGroupByName(string name);
        List<Device> GetEnabledDevices(long userGroupId);

        bool AttachDevicesToUserGroup(long userGroupId, IList<long> deviceGroupIds);
        bool DettachDevicesFromUserGroup(long userGroupId, IList<long> deviceGroupIds);
    }
}
