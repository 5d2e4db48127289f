using System;
using System.Collections.Generic;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Data-access contract for error task logs, error modality logs, device logs and event logs,
    /// plus the attendance, productivity, lateness and absentee reports and the location
    /// restrictions built on them.
    /// </summary>
    public interface IEventLoggingRepository
    {
        /// <summary>
        /// Gets the first error task log id.
        /// </summary>
        /// <returns></returns>
        long GetFirstErrorTaskLogId();
        /// <summary>
        /// Gets the last error task log id.
        /// </summary>
        /// <returns></returns>
        long GetLastErrorTaskLogId();
        /// <summary>
        /// Gets the first error task log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetFirstErrorTaskLogIdByCustomer(long customerId);
        /// <summary>
        /// Gets the last error task log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetLastErrorTaskLogIdByCustomer(long customerId);

        /// <summary>
        /// Adds the error task log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddErrorTaskLog(ErrorTaskLog log, out long inertedId);
        /// <summary>
        /// Updates the error task log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        bool UpdateErrorTaskLog(ErrorTaskLog log);
        /// <summary>
        /// Removes the error task log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool RemoveErrorTaskLog(long id);
        /// <summary>
        /// Gets the error task log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        ErrorTaskLog GetErrorTaskLog(long id);
        /// <summary>
        /// Gets the error task log count.
        /// </summary>
        /// <returns></returns>
        int GetErrorTaskLogCount();
        /// <summary>
        /// Gets the error task log count by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetErrorTaskLogCountByCustomerId(long customerId);
        /// <summary>
        /// Gets the error task log range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<ErrorTaskLog> GetErrorTaskLogRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the error task log range by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<ErrorTaskLog> GetErrorTaskLogRangeByCustomerId(long customerId, int startIndex, int count);

        /// <summary>
        /// Gets the first error modalities log id.
        /// </summary>
        /// <returns></returns>
        long GetFirstErrorModalitiesLogId();
        /// <summary>
        /// Gets the last error modalities log id.
        /// </summary>
        /// <returns></returns>
        long GetLastErrorModalitiesLogId();
        /// <summary>
        /// Gets the first error modalities log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetFirstErrorModalitiesLogIdByCustomer(long customerId);
        /// <summary>
        /// Gets the last error modalities log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetLastErrorModalitiesLogIdByCustomer(long customerId);

        /// <summary>
        /// Adds the error modalities log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddErrorModalitiesLog(ErrorModality log, out long inertedId);
        /// <summary>
        /// Updates the error modalities log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        bool UpdateErrorModalitiesLog(ErrorModality log);

        /// <summary>
        /// Removes the error modalities log.
        /// </summary>
        /// <param name="idList">The identifier.</param>
        /// <returns></returns>
        bool RemoveErrorModalitiesLog(IList<long> idList);

        /// <summary>
        /// Removes all error modalities logs.
        /// </summary>
        /// <returns></returns>
        bool RemoveAllErrorModalitiesLogs();
        /// <summary>
        /// Gets the error modalities log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        ErrorModality GetErrorModalitiesLog(long id);
        /// <summary>
        /// Gets the error modality count.
        /// </summary>
        /// <returns></returns>
        int GetErrorModalityCount();
        /// <summary>
        /// Gets the error modality count by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetErrorModalityCountByCustomerId(long customerId);
        /// <summary>
        /// Gets the error modality log range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<ErrorModality> GetErrorModalityLogRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the error modality log range by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="idType">Type of the identifier.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<ErrorModality> GetErrorModalityLogRangeByCustomerId(long customerId, IdentificationType idType, int startIndex, int count);

        /// <summary>
        /// Gets the error modality log all by customer identifier and ID type.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="idType"></param>
        /// <returns>Error modalities log collections with the customer ID and ID type</returns>
        IList<ErrorModality> GetErrorModalityLogAllByCustomerId(long customerId, IdentificationType idType);
        /// <summary>
        /// Gets the first device log id.
        /// </summary>
        /// <returns></returns>
        long GetFirstDeviceLogId();
        /// <summary>
        /// Gets the last device log id.
        /// </summary>
        /// <returns></returns>
        long GetLastDeviceLogId();
        /// <summary>
        /// Gets the first device log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetFirstDeviceLogIdByCustomer(long customerId);
        /// <summary>
        /// Gets the last device log identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetLastDeviceLogIdByCustomer(long customerId);

        /// <summary>
        /// Adds the device log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddDeviceLog(DeviceLog log, out long inertedId);
        /// <summary>
        /// Updates the device log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        bool UpdateDeviceLog(DeviceLog log);
        /// <summary>
        /// Removes the device log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool RemoveDeviceLog(long id);
        /// <summary>
        /// Gets the device log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        DeviceLog GetDeviceLog(long id);

        /// <summary>
        /// Gets the device log count.
        /// </summary>
        /// <returns></returns>
        int GetDeviceLogCount();
        /// <summary>
        /// Gets the device log count by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetDeviceLogCountByCustomerId(long customerId);
        /// <summary>
        /// Gets the device log range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<DeviceLog> GetDeviceLogRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the device log range by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<DeviceLog> GetDeviceLogRangeByCustomerId(long customerId, int startIndex, int count);

        /// <summary>
        /// Clears the historical log images.
        /// </summary>
        void ClearLogImages();

        /// <summary>
        /// Gets the event log.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="logId">The log identifier.</param>
        /// <returns></returns>
        EventLog GetEventLog(long customerId, long logId);

        /// <summary>
        /// Gets the previous log for user.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="timeStamp">The time stamp.</param>
        /// <returns></returns>
        EventLog GetPreviousLogForUser(long customerId, long userId, DateTime timeStamp);

        /// <summary>
        /// Adds a user event and writes the outcome into the caller's return value, which is passed
        /// by reference so results build up across calls. When filterDuplicates is true, repeated
        /// events may be left out.
        /// </summary>
        void TryAddUserEvent(UserEventData eventData, ref NCheckServiceReturnValue<TaskEnrollEventData> retVal, bool filterDuplicates);

        /// <summary>
        /// Puts the event log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="idData">The identifier data.</param>
        /// <param name="shiftNotFound">if set to <c>true</c> [shift not found].</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <param name="isDuplicate"></param>
        /// <param name="validate">if set to <c>true</c> [validate].</param>
        /// <param name="filterDuplicates"></param>
        /// <returns></returns>
        bool PutEventLog(EventLog log, IList<IdentificationTypeValuePair> idData, out bool shiftNotFound, out long inertedId, out bool isDuplicate, bool validate, bool filterDuplicates = false);

        /// <summary>
        /// Removes the event log.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        bool RemoveEventLog(long id, out long userId);

        /// <summary>
        /// Deletes an event log that was recorded offline, identified by its id.
        /// </summary>
        bool DeleteOfflineEventLog(long id);


        /// <summary>
        /// Moves the start time of tasks on the given date. The start is given as seconds,
        /// presumably counted from the start of the day; for example, 32400 seconds is 09:00.
        /// </summary>
        bool ReArrangeTaskStartTime(DateTime startDate, long taskStartSeconds, long shiftId);

        /// <summary>
        /// Evaluates every event of the customer again within the given day bounds. Both ends are
        /// passed in, so the day window does not have to be midnight to midnight.
        /// </summary>
        bool ReEvaluateDay(long customerId, DateTime dayBegin, DateTime dayEnd);

        /// <summary>
        /// Like ReEvaluateDay, but limited to one user within the given day bounds.
        /// </summary>
        bool ReArrangeDay(long customerId, long userId, DateTime dayBegin, DateTime dayEnd);

        /// <summary>
        /// Reads the id recorded for an entity created offline on a device, keyed by customer,
        /// device, database guid and entity type.
        /// </summary>
        long GetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType);

        /// <summary>
        /// Records an id for the same key used by GetOfflineId and returns it, so entities created
        /// offline can be matched on later syncs.
        /// </summary>
        long SetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType);

        /// <summary>
        /// Gets the log report with location.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="userGroupId"></param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<EventLogView> GetLogReportWithLocation(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// Gets the location report row count.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="userGroupId">The user group identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        int GetLogReportWithLocationCount(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// Paged daily attendance rows for one user. The matching row-count method takes the same
        /// filters, so a pager can compute the number of pages.
        /// </summary>
        IList<UserWorkingDetailsView> GetDailyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Paged daily worksheet rows for one user, filtered the same way as the daily attendance
        /// report.
        /// </summary>
        IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex,
            int count);
        /// <summary>
        /// Total row count behind GetDailyAttendanceReportForUser for the same filters; used with
        /// startIndex and count to page the report.
        /// </summary>
        int GetDailyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);
        /// <summary>
        /// Total row count behind GetDailyWorkSheetReportForUser for the same filters.
        /// </summary>
        int GetDailyWorkSheetReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);

        /// <summary>
        /// Gets the daily report for all users.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="userGroupId"></param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<UserWorkingDetailsView> GetDailyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Paged daily worksheet rows for all users. The group id comes before the task id here,
        /// the reverse of the per-user methods.
        /// </summary>
        IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// Gets the daily report row count for all users.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="userGroupId"></param>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        int GetDailyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end);
        /// <summary>
        /// Total row count behind GetDailyWorkSheetReportForAllUsers for the same filters.
        /// </summary>
        int GetDailyWorkSheetReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end);

        /// <summary>
        /// Weekly attendance rows for one user, paged by startIndex and count. The argument order
        /// matches the daily per-user report.
        /// </summary>
        IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Total row count behind GetWeeklyAttendanceReportForUser.
        /// </summary>
        int GetWeeklyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);
        /// <summary>
        /// Weekly attendance rows for all users, paged. The group id comes before the task id.
        /// </summary>
        IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Total row count behind GetWeeklyAttendanceReportForAllUsers.
        /// </summary>
        int GetWeeklyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end);

        /// <summary>
        /// Monthly attendance rows for one user, paged by startIndex and count.
        /// </summary>
        IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex,
            int count);
        /// <summary>
        /// Total row count behind GetMonthlyAttendanceReportForUser.
        /// </summary>
        int GetMonthlyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);
        /// <summary>
        /// Monthly attendance rows for all users, paged. The group id comes before the task id.
        /// </summary>
        IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Total row count behind GetMonthlyAttendanceReportForAllUsers.
        /// </summary>
        int GetMonthlyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end);

        /// <summary>
        /// Custom-range attendance for one user. Unlike the other reports it takes no paging
        /// arguments and returns every row in the range.
        /// </summary>
        IList<UserWorkingDetailsView> GetCustomAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);
        /// <summary>
        /// Row count for the custom-range per-user report, for the same filters.
        /// </summary>
        int GetCustomAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end);
        /// <summary>
        /// Custom-range attendance for all users. This variant is paged, unlike the per-user one.
        /// </summary>
        IList<UserWorkingDetailsView> GetCustomAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count);
        /// <summary>
        /// Total row count behind GetCustomAttendanceReportForAllUsers.
        /// </summary>
        int GetCustomAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end);

        /// <summary>
        /// Removes every error modality log; the result tells whether the removal succeeded.
        /// </summary>
        bool ClearModalitiesLog();

        /// <summary>
        /// Removes every event log record; the result tells whether the removal succeeded.
        /// </summary>
        bool ClearAllEvents();

        /// <summary>
        /// Applies the given automatic correction options to the customer's user records, using
        /// dayBeginTime as the day boundary.
        /// </summary>
        void AutoFixUserRecords(long customerId, AutoFixOptions log, DateTime dayBeginTime);

        /// <summary>
        /// Appends one location entry to the location history.
        /// </summary>
        void AddLocationInToHistory(GeoLocationHistoryImpl loc);

        /// <summary>
        /// Restricted locations attached to a user group, returned as a concrete List.
        /// </summary>
        List<GeoLocation> GetRestrictedLocationsForUserGroup(long userGroupId);

        /// <summary>
        /// Restricted locations attached directly to one user, separate from those inherited
        /// through groups.
        /// </summary>
        List<GeoLocation> GetRestrictedLocationsForUser(long userId);

        /// <summary>
        /// Returns the full location history with no filter or paging.
        /// </summary>
        List<GeoLocationHistoryImpl> GetLocationHistory();

        /// <summary>
        /// Attaches location restrictions to a user group. The parameter holds whole GeoLocation
        /// objects even though it is named locationIds.
        /// </summary>
        void AttachLocationRestrictionForUserGroup(long userGroupId, IList<GeoLocation> locationIds);

        /// <summary>
        /// Attaches location restrictions to one user. The parameter holds whole GeoLocation
        /// objects.
        /// </summary>
        void AttachLocationRestrictionForUser(long userId, IList<GeoLocation> locationIds);
        /// <summary>
        /// Detaches one location from a user group by location id; only one location is removed per
        /// call.
        /// </summary>
        void DetachLocationRestrictionForUserGroup(long userGroupId, long locationId);

        /// <summary>
        /// Detaches one location from a user by location id.
        /// </summary>
        void DetachLocationRestrictionForUser(long userId, long locationId);
        /// <summary>
        /// Paged productivity rows for one user. earlyArrivalMax and lateDepartureMax cap the early
        /// and late time that is counted, isFlexibleHour switches the flexible-hours calculation,
        /// and averageBy selects how values are averaged.
        /// </summary>
        IList<UserProductivityDetailsView> GetProductivityReportForUser(long customerId, long taskId, long userId,
            long userGroupId, long earlyArrivalMax,
            long lateDepartureMax, DateTime start, DateTime end, bool isFlexibleHour, int startIndex, int count, int averageBy);

        /// <summary>
        /// Paged absentee rows. The user id comes before the group id and the task id, an order
        /// that differs from the attendance reports.
        /// </summary>
        IList<ReportAbsenteeView> GetAbsenteeReport(long customerId, long userId, long userGroupId, long taskId,
            DateTime start,
            DateTime end, int startIndex, int count);

        /// <summary>
        /// Paged rows of late checkouts, taking the same argument order as the absentee report.
        /// </summary>
        IList<ReportLateCheckoutView> GetLateCheckoutReport(long customerId, long userId, long userGroupId,
            long taskId, DateTime start,
            DateTime end, int startIndex, int count);
        /// <summary>
        /// Paged event log images for one user and shift within the given time range.
        /// </summary>
        IList<EventLogImage> GetEventLogImages(long userId, long shiftId, DateTime from, DateTime to, int startIndex, int count);

        /// <summary>
        /// Paged rows of late check-ins, taking the same argument order as the absentee report.
        /// </summary>
        IList<ReportLateCheckinView> GetLateCheckinReport(long customerId, long userId, long userGroupId,
            long taskId, DateTime start, DateTime end, int startIndex, int count);

        /// <summary>
        /// Returns the most recent event log of each user.
        /// </summary>
        IList<EventLog> GetLatestEventLogForUsers();

        /// <summary>
        /// Returns event logs of the given type that were added after the given time.
        /// </summary>
        IList<EventLogView> GetEventLogsByLogType(DateTime addedAfter, EventLogType logType);

       /// <summary>
       /// Looks up an event log by id together with a timestamp.
       /// </summary>
       EventLog GetEventLogByTime(long id, DateTime ts);
    }
}
