/*
 * Declares the storage contract for tasks and the data attached to them: event logs and their
 * views, task-instance calendar views, links to ID policies, devices, events, user groups and
 * attendant groups, and schedules with their items. Writes report their outcome as a bool, and new
 * ids or duplicate-name flags come back through out parameters. Most event-log queries share one
 * filter set of customer, task, user and user group ids plus a time window. Ranged variants take
 * an int startIndex and count, and several have a sibling count method.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    public interface ITaskRepository
    {
        /// <summary>
        /// The first and last task ids take no customer id, unlike the ByCustomer variants on the
        /// user and user group repositories.
        /// </summary>
        long GetFirstTaskId();
        long GetLastTaskId();
        /// <summary>
        /// Besides the bool result, the new task's id comes back through inertedId.
        /// </summary>
        bool AddTask(Task task, out long inertedId);
        bool UpdateTask(Task task);
        /// <summary>
        /// Removal takes a customer id along with the task id, while GetTask and UpdateTask take no
        /// customer.
        /// </summary>
        bool RemoveTask(long customerId, long id);
        Task GetTask(long id);
        IList<Task> GetRangeById(int startIndex, int count);
        int GetTaskCount();
        IList<Task> GetTasksForUserGroups(IList<long> userGroupIds);

        /// <summary>
        /// Takes a whole list of EventLog entries and a startEventId in one call, and hands back a
        /// single id through inertedId.
        /// </summary>
        bool BatchImportEventLog(IList<EventLog> log, long startEventId, out long inertedId);
        EventLog GetEventLog(long id);

        /// <summary>
        /// The matching GetEventLogViewRangeCount takes neither loadOnlyErrors nor dayBeginTime, so
        /// its filter set is narrower than this method's.
        /// </summary>
        IList<EventLogViewWithFirstAndMatchingLastEvents> GetEventLogViewRange(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool loadOnlyErrors,
            DateTime from,
            DateTime to,
            DateTime dayBeginTime,
            int startIndex,
            int count
        );

        int GetEventLogViewRangeCount(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            DateTime from,
            DateTime to);


        /// <summary>
        /// The raw variant adds showDeleted. GetRawEventLogViewRangeCount takes the same filters
        /// without startIndex and count.
        /// </summary>
        IList<EventLogView> GetRawEventLogViewRange(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool loadOnlyErrors,
            bool showDeleted,
            DateTime from,
            DateTime to,
            DateTime dayBeginTime,
            int startIndex,
            int count
        );

        /// <summary>
        /// Takes the same parameters as GetRawEventLogViewRange and differs only in returning
        /// EventLogViewWithData rows.
        /// </summary>
        IList<EventLogViewWithData> GetRawEventLogViewWithDataRange(
        long customerId,
        long taskId,
        long userId,
        long userGroupId,
        bool loadOnlyErrors,
        bool showDeleted,
        DateTime from,
        DateTime to,
        DateTime dayBeginTime,
        int startIndex,
        int count
         );

        int GetRawEventLogViewRangeCount(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool loadOnlyErrors,
            bool showDeleted,
            DateTime from,
            DateTime to,
            DateTime dayBeginTime
        );

        /// <summary>
        /// Has no loadOnlyErrors flag, unlike GetEventLogViewRange, though it returns the same
        /// element type.
        /// </summary>
        IList<EventLogViewWithFirstAndMatchingLastEvents> GetErrorEventLogViewRange(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            DateTime from,
            DateTime to,
            DateTime dayBeginTime,
            int startIndex,
            int count);

        IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriod(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool getOnlyErrors,
            DateTime start,
            DateTime end,
            DateTime dayBeginTime);

        /// <summary>
        /// The ByUser variant drops the getOnlyErrors flag. Otherwise it takes the same parameters
        /// as GetTaskInstancesRangeForPeriod.
        /// </summary>
        IList<TaskInstanceCalenderDayView> GetTaskInstancesRangeForPeriodByUser(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            DateTime start,
            DateTime end,
            DateTime dayBeginTime);

        /// <summary>
        /// These take a whole Task object rather than a task id, along with a user id and a single
        /// timestamp.
        /// </summary>
        EventLog GetLastLogForTaskUserOn(long customerId, Task task, long userId, DateTime timeStamp);
        IList<EventLog> GetLogsForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp);
        /// <summary>
        /// Pairs with GetLogsRangeCountForTaskInstanceOn, which takes the same arguments without
        /// startIndex and count.
        /// </summary>
        IList<EventLog> GetLogsRangeForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp, int startIndex, int count);
        int GetLogsRangeCountForTaskInstanceOn(long customerId, Task task, long userId, DateTime timeStamp);
        EventLog GetFirstEventLogForTask(long customerId, long taskId, long userId);

        /// <summary>
        /// ID policies are attached and detached by name strings, while devices, events and groups
        /// use long ids.
        /// </summary>
        bool AttachIdPolicies(long taskId, IList<string> idPolicyNames);
        bool DetachIdPolicies(long taskId, IList<string> idPolicyNames);
        IList<IdPolicy> GetIdPolicies(long taskId);

        bool AttachDevices(long taskId, IList<long> deviceIds);
        bool DetachDevices(long taskId, IList<long> deviceIds);
        IList<Device> GetAttachedDevices(long taskId);
        /// <summary>
        /// Narrows the attached devices by a modifyStartTime cutoff.
        /// </summary>
        IList<Device> GetModifiedDevicesAttachedToTask(long taskId, DateTime modifyStartTime);
        IList<Task> GetTasksForDevices(long deviceId);

        bool AttachEvents(long taskId, IList<long> eventIds);
        bool DetachEvents(long taskId, IList<long> eventIds);
        IList<Event> GetAttachedEvents(long taskId);
        IList<Event> GetAttachedFirstAndLastEvents(long taskId);

        bool AttachUserGroups(long taskId, IList<long> userGroupIds);
        bool DetachUserGroups(long taskId, IList<long> userGroupIds);
        IList<UserGroup> GetAttachedUserGroups(long taskId);

        /// <summary>
        /// Attendant groups use the same UserGroup type as user groups but have their own attach,
        /// detach and get methods.
        /// </summary>
        bool AttachAttendantGroups(long taskId, IList<long> userGroupIds);
        bool DetachAttendantGroups(long taskId, IList<long> userGroupIds);
        IList<UserGroup> GetAttachedAttendantGroups(long taskId);

        IList<UserGroup> GetAllAttachedNonAdminUserGroups(long id);

        IList<long> GetAttendantIdsForTask(long taskId);

        IList<CustomerToTaskCustom> GetCustomerToTaskCustomFields(long customerId);


        int GetTaskInstanceCountForUser(long customerId, long userId);

        IList<UserOnlineStatus> GetUsersOnlineStatus(long customerId, long userId);

        IList<EventLogDataModel> GetEventLogData(long eventLogId);

        Task GetTaskByName(string description);

        /// <summary>
        /// Links by names only: a task name, a user group name and a schedule string.
        /// </summary>
        bool AttachUserGroupsByName(string taskName, string userGroup, string sheduleString);
                

        /// <summary>
        /// Schedule reads take dayBegin and weekStart along with the lookup key.
        /// </summary>
        Schedule GetSchedule(long id, DateTime dayBegin, int weekStart);
        bool UpdateSchedule(Schedule entity, out bool duplicateName);
        Schedule GetScheduleByName(string scheduleName, DateTime dayBegin, int weekStart);
        /// <summary>
        /// Reports a clash on the schedule name through duplicateName, separately from the bool
        /// result.
        /// </summary>
        bool AddSchedule(Schedule entity, out long inertedId, out bool duplicateName);
        bool RemoveSchedule(long id);
        /// <summary>
        /// Pages schedules by int index. loadExpired decides whether expired schedules are
        /// included.
        /// </summary>
        IList<Schedule> GetScheduleRangeById(int startIndex, int count, DateTime dayBegin, int weekStart, bool loadExpired);
        bool AddScheduleItem(ScheduleItem entity, out long id);
        ScheduleItem GetScheduleItem(long id);
        bool UpdateScheduleItem(ScheduleItem entity);
        bool RemoveScheduleItem(long id);
        /// <summary>
        /// Filters items by schedule, cycleNumber, dayNumber, user, user group and shift, within
        /// the int paging pair.
        /// </summary>
        IList<ScheduleItem> GetScheduleItemsRangeById(int startIndex, int count, long scheduleId, int cycleNumber, int dayNumber, long userId, long userGrpId, long shiftId);
        IList<ExportableScheduleItem> GetExportRosterItems(long scheduleId);
        /// <summary>
        /// Takes a List of ExportableScheduleItem, the element type GetExportRosterItems returns,
        /// so exported rows can be passed back in.
        /// </summary>
        ScheduleImportResult ImportRosterItems(Schedule schedule, List<ExportableScheduleItem> scheduleItems);

    }
}
