/*
 * Retrieves a user's attendance data for the schedule calendar from the administrator service,
 * with the customer id always taken from application settings. GetUserEvents gathers every raw
 * event log for one day by asking GetEventLogs for successive fixed-size pages. GetDayEventsStatus
 * reduces a month of task instances from GetTaskInstance to one Error or NoError status per day.
 * The helpers log exceptions and return null whenever the service reports anything but Ok, and
 * both public methods return null on failure, so callers must handle a null result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.Shcedule
{
    public static class UserTask
    {
        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<EventLogView> GetUserEvents(long userId, long userGroupId, long taskId, DateTime date, bool loadOnlyErrors, bool showDeleted,bool retrieveAll)
        {
            try
            {
                // Both bounds of the range are midnight of the given date.
                var temp = date.Date;
                var endDate = temp;

                var eventLogs = new List<EventLogView>();
                var  flag = true;
                var index = 0;
                while(flag)
                {
                    var records = GetEventLogs(Settings.Default.CustomerId, taskId, userId, userGroupId, loadOnlyErrors,
                        showDeleted, temp, endDate, index);
                    eventLogs.AddRange(records);
                    // A full page means more rows may follow, so the offset moves on by one page;
                    // a shorter or empty page ends the loop. With a page size of 50 and 120
                    // matching logs, offsets 0, 50 and 100 return 50, 50 and 20 rows. If
                    // GetEventLogs returns null, AddRange throws and the catch below returns null
                    // instead of the logs gathered so far.
                    if (records != null && records.Count == MetaData.GridRowsPerPage)
                        index = index + MetaData.GridRowsPerPage;
                    else
                        flag = false;
                }

                return eventLogs;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error while retrieving event logs");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);

                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<DateTime, TaskStatus> GetDayEventsStatus(long userId, long userGroupId, long taskId, DateTime date, bool onlyErrors)
        {
            try
            {
                // Moves back to the first of the month and ends on its last day, keeping the time
                // of day: for 17 March the range is 1 to 31 March, and in a leap-year February it
                // ends on the 29th.
                var tempStartDate = date.AddDays(1 - date.Day);
                var startDate = tempStartDate;
                var endDate = tempStartDate.AddMonths(1).AddDays(-1);

                var daysEventStatus = new Dictionary<DateTime, TaskStatus>();

                var taskInstances = GetTaskInstance(userId, userGroupId, taskId, startDate, endDate, onlyErrors);

                if (taskInstances != null && taskInstances.Count > 0)
                    foreach (var taskInstance in taskInstances)
                    {
                        var key = taskInstance.DayBegin.Date;

                        // Only the first status of an instance counts: SequenceNotFollowed maps to
                        // Error, any other value to NoError, and an instance with no status adds
                        // nothing for its day.
                        if (!daysEventStatus.Keys.Contains(key))
                        {
                            if (taskInstance.StatusList.Count > 0)
                                daysEventStatus.Add(key.Date, taskInstance.StatusList[0] == TaskInstanceStatus.SequenceNotFollowed ? TaskStatus.Error : TaskStatus.NoError);
                        }
                        else
                        {
                            // A later instance changes a day only while it is not NoError, so once
                            // any instance gives NoError the day keeps it; Error then NoError ends
                            // NoError, and NoError then Error stays NoError.
                            if (daysEventStatus[key] != TaskStatus.NoError && taskInstance.StatusList.Count > 0)
                                daysEventStatus[key] = taskInstance.StatusList[0] == TaskInstanceStatus.SequenceNotFollowed ? TaskStatus.Error : TaskStatus.NoError;
                        }
                    }

                return daysEventStatus;
            }
            catch (Exception)
            {
                // Unlike the helpers, this method returns null without logging the exception.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<TaskInstanceCalenderDayView> GetTaskInstance(long userId, long userGroupId, long taskId, DateTime startDate, DateTime endDate, bool onlyErrors)
        {
            try
            {
                var callResult = new NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>>();

                // Wrapping in DateTimeOffset and reading DateTime back yields the same clock time
                // with an unspecified kind.
                var startDateTemp = new DateTimeOffset(startDate);
                var endDateTemp = new DateTimeOffset(endDate);


                // This service call takes the ids as strings, whereas GetRawEventLogViewRange
                // takes them as numbers.
                callResult = ServiceManager.AdministratorService.GetTaskInstanceViewRangeAllForPeriod(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), taskId.ToString(CultureInfo.InvariantCulture), userId.ToString(CultureInfo.InvariantCulture), userGroupId.ToString(), onlyErrors, startDateTemp.DateTime, endDateTemp.DateTime);

                if (callResult.Code == ReturnCode.Ok)
                    return callResult.ReturnValue.ToList();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<EventLogView> GetEventLogs(long customerId, long taskId, long userId, long userGroupId, bool loadOnlyErrors, bool showDeleted, DateTime from, DateTime to, int index)
        {
            try
            {
                // Requests one page of GridRowsPerPage rows starting at offset index; a code other
                // than Ok or an exception yields null.
                var callResult = ServiceManager.AdministratorService.GetRawEventLogViewRange(customerId, taskId, userId, userGroupId, loadOnlyErrors, showDeleted, from, to, index, MetaData.GridRowsPerPage);

                if (callResult.Code == ReturnCode.Ok)
                    return callResult.ReturnValue.ToList();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return null;
        }
        #endregion Methods
    }
}
