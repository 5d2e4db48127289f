/*
 * Builds per-user daily worksheets from check-in/check-out rows. GetHistoryData loads the rows and
 * the customer's missing-end-time setting, then walks each user one day at a time. For each day it
 * groups the rows by TaskId, fills in a missing check-in or check-out where the rules allow, and
 * works out worked and overtime hours for each group. Scheduled shifts that have no rows that day
 * become zero-hour entries, and every user with at least one entry gets a wrapper holding the
 * entries and their totals. The other methods delegate to GetHistoryData or
 * BuildUserWorkingDetails, and GetDailyAttendanceReportForUser adds paging.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Infastructure.Interfaces.Repositories;
    using NCheck.Infastructure.Util;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Returns one wrapper per user who has entries in the range. The row objects are changed
        /// in place, so a time filled in for one row is seen by every later lookup over the same
        /// group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UserWorkSheetDetailsViewDataWrapper> GetHistoryData(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // All rows for the range are loaded once here. After that they are filtered in memory
            // by user and by day.
            List<CheckInCheckOutHelperView> ecView = CheckInCheckOutQrySqlServer.ExecuteSelect(_connectionString, 1, 2, userId, userGroupId, customerId, taskId, start, end, -1, -1);
            // MarkAsMidnight applies when the customer has no setting row. If a setting row exists
            // but fails to parse, Enum.TryParse writes the enum's default value over this one.
            MissingWorkedEndTimeCalculationMehtod missingWorkedEndTimeCalcutationMethond = MissingWorkedEndTimeCalculationMehtod.MarkAsMidnight;
            List<UserSqlServer> users = new List<UserSqlServer>();
            using (var context = CreateNcheckDbContext())
            {
                users = GetUsers(userGroupId, userId);
                var settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                var fromDb = context.SettingsSqlServers.FirstOrDefault(sa => sa.CustomerId == customerId && sa.SettingsKey.Equals(settingsKey));
                if (fromDb != null)
                {
                    // The parse ignores case, so the stored value may use any casing of an enum
                    // member name.
                    Enum.TryParse<MissingWorkedEndTimeCalculationMehtod>(fromDb.SettingsValue, true, out missingWorkedEndTimeCalcutationMethond);
                }
            }

            // The current time is captured once, so every open row in this call is clipped against
            // the same moment.
            var currentTimeStamp = DateTime.Now;
            List<UserWorkSheetDetailsViewDataWrapper> dataWrapperList = new List<UserWorkSheetDetailsViewDataWrapper>();
            foreach (var userInfo in users)
            {
                TimeSpan totalWorkHour = new TimeSpan(0, 0, 0);
                TimeSpan totalOTHour = new TimeSpan(0, 0, 0);
                UserWorkSheetDetailsViewDataWrapper userWorkSheetDetailsViewDataWrapper = new UserWorkSheetDetailsViewDataWrapper();
                List<UserWorkSheetDetailsView> userWorkSheetDetailsViewList = new List<UserWorkSheetDetailsView>();
                // Rows are sorted by check-in, and GroupBy keeps that order inside each group.
                // This matters later, where the first row of a group supplies the shift settings.
                IOrderedEnumerable<CheckInCheckOutHelperView> timeStampGrouped = ecView.Where(data => data.UserId == userInfo.UserId).OrderBy(data => data.CheckInTS);

                //Iterate throught each day
                DateTime currentStart = start;
                // The end date is inclusive. Each pass covers [currentStart, currentStart + 1
                // day). For example, a start at 00:00 on day 1 and an end at 00:00 on day 3 gives
                // three passes.
                while (currentStart <= end)
                {
                    DateTime nextDayStart = currentStart.AddDays(1);
                    var shiftGroup = timeStampGrouped.Where(data => data.CheckInTS >= currentStart && data.CheckInTS < nextDayStart).GroupBy(data => data.TaskId);
                    // These are the shifts scheduled for this user on this day. Any shift still
                    // left in the list after the groups are processed is reported with zero hours.
                    var shiftData = CheckInCheckOutQrySqlServer.ExecuteSelectInShift(_connectionString, userInfo.UserId, currentStart);
                    List<ShiftSelectionQryResult> shifts = shiftData != null ? shiftData.Where(data => data != null)?.ToList() : null;

                    // With taskId -1 every scheduled shift is kept; otherwise only that shift.
                    if (taskId != -1)
                    {
                        shifts = shifts != null ? shifts.Where(shift => shift.ShiftId == taskId).ToList() : null;
                    }

                    foreach (var shiftGrp in shiftGroup)
                    {
                        // Removing a shift that has rows leaves only the scheduled shifts without
                        // any rows in the list. Remove is reached only when shifts is non-null,
                        // because tempShift is non-null.
                        var tempShift = shifts?.FirstOrDefault(s => s.ShiftId == shiftGrp.Key);
                        if (tempShift != null)
                            shifts.Remove(tempShift);

                        UserWorkSheetDetailsView userWorkSheetDetailsView = new UserWorkSheetDetailsView();
                        //Modify the CheckInTS if missing; and find the CheckInTS & CheckOutTS
                        foreach (var checkInCheckOutView in shiftGrp)
                        {
                            // A check-in is only filled in under MarkAsMidnight, and only for a
                            // row that already has a check-out.
                            if (checkInCheckOutView.CheckInTS == null || checkInCheckOutView.CheckInTS == DateTime.MinValue)
                            {
                                if (checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue && missingWorkedEndTimeCalcutationMethond == MissingWorkedEndTimeCalculationMehtod.MarkAsMidnight)
                                {
                                    // Despite their names, both lookups take the row with the
                                    // earliest check-in. The fill happens only when this row is
                                    // that earliest row and its check-out comes before any later
                                    // check-in. The check-in then becomes the check-out's date at
                                    // the time of day of TaskStartSeconds. For example, a
                                    // check-out at 17:30 with a task start of 09:00 gives a
                                    // check-in at 09:00 on the same day.
                                    var lastEvent = shiftGrp.Where(s => s.CheckInTS != null).OrderBy(data => data.CheckInTS).ThenBy(data => data.LastEventLogId).FirstOrDefault();
                                    var firstEvent = shiftGrp.Where(s => s.CheckOutTS != null).OrderBy(data => data.CheckInTS).FirstOrDefault();

                                    bool isLastEvent = lastEvent == null || (lastEvent.CheckOutTS == checkInCheckOutView.CheckOutTS && lastEvent.LastEventLogId == checkInCheckOutView.LastEventLogId);
                                    bool isBeforeFirstEvent = firstEvent == null || firstEvent.CheckInTS > checkInCheckOutView.CheckOutTS;
                                    if (isLastEvent && isBeforeFirstEvent)
                                        checkInCheckOutView.CheckInTS = ((DateTime)checkInCheckOutView.CheckOutTS).Date.AddSeconds(checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds);
                                }
                            }
                            //Modify the CheckOutTS if missing ; and find the CheckInTS & CheckOutTS
                            if (checkInCheckOutView.CheckOutTS == null || checkInCheckOutView.CheckOutTS == DateTime.MinValue)
                            {
                                if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                                {
                                    var firstEvent = shiftGrp.Where(s => s.CheckOutTS != null).OrderByDescending(data => data.CheckOutTS).ThenByDescending(data => data.LastEventLogId).FirstOrDefault();
                                    var lastEvent = shiftGrp.Where(s => s.CheckInTS != null).OrderByDescending(data => data.CheckInTS).FirstOrDefault();
                                    // Only the row with the latest check-in in the group gets a
                                    // check-out, and only if no recorded check-out falls on or
                                    // after that check-in. Any other row is skipped, and its
                                    // check-out stays missing.
                                    if (lastEvent != null && (lastEvent.CheckInTS != checkInCheckOutView.CheckInTS || lastEvent.FirstEventLogId != checkInCheckOutView.FirstEventLogId))
                                        continue;
                                    if (firstEvent != null && !(firstEvent.CheckOutTS < checkInCheckOutView.CheckInTS))
                                        continue;
                                    long checkInSeconds = (long)checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds;
                                    // When IsSameInstance returns true, the check-out becomes the
                                    // task end or the captured current time, whichever is earlier.
                                    // For example, a start of 09:00 with a span of 28800 ends at
                                    // 17:00, so a current time of 15:00 gives a check-out of
                                    // 15:00.
                                    if (TaskHelper.IsSameInstance(checkInSeconds, checkInCheckOutView.TaskSpanSeconds, (DateTime)checkInCheckOutView.CheckInTS, currentTimeStamp))
                                    {
                                        DateTime endTime = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                        if (endTime > currentTimeStamp)
                                        {
                                            checkInCheckOutView.CheckOutTS = currentTimeStamp;
                                        }
                                        else
                                        {
                                            checkInCheckOutView.CheckOutTS = endTime;
                                        }
                                    }
                                    else
                                    {
                                        // Under any other setting, an open row outside the current
                                        // instance keeps its missing check-out.
                                        if (missingWorkedEndTimeCalcutationMethond == MissingWorkedEndTimeCalculationMehtod.MarkAsMidnight)
                                        {
                                            checkInCheckOutView.CheckOutTS = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                        }
                                    }
                                }
                            }
                        }

                        // CheckInTS is non-null here, because the day filter only admits rows
                        // whose check-in falls within the day.
                        DateTime minCheckIn = shiftGrp.OrderBy(s => s.CheckInTS).First().CheckInTS.Value;
                        // Nulls sort last in descending order, so this picks the latest recorded
                        // check-out. If no row in the group has a check-out, .Value throws
                        // InvalidOperationException.
                        DateTime maxCheckOut = shiftGrp.OrderByDescending(s => s.CheckOutTS).First().CheckOutTS.Value;
                        // The scheduled window comes from the row with the earliest
                        // TaskStartSeconds, extended by that row's TaskSpanSeconds.
                        DateTime userCheckStart = shiftGrp.OrderBy(s => s.TaskStartSeconds).First().TaskStartSeconds;
                        DateTime userTaskEndTime = userCheckStart.AddSeconds(shiftGrp.OrderBy(s => s.TaskStartSeconds).First().TaskSpanSeconds);
                        // The raw span from the first check-in to the last check-out. If it is
                        // zero or negative, no entry is added for this group. Because its shift
                        // was already removed from shifts, no zero-hour entry is added either.
                        TimeSpan workingHours = maxCheckOut - minCheckIn;
                        TimeSpan workingHoursOT = new TimeSpan(0, 0, 0);
                        //Calculate OverTime
                        if (workingHours.TotalHours > 0)
                        {

                            long overTimeSeconds = 0;
                            var shift = shiftGrp.FirstOrDefault();
                            // The overtime threshold is MinWorkTimeSeconds when that is positive,
                            // and otherwise the task span.
                            var minWT = shift.MinWorkTimeSeconds > 0 ? shift.MinWorkTimeSeconds : shift.TaskSpanSeconds;

                            if (workingHours.TotalSeconds > minWT)
                            {
                                // An OTStartSeconds of 0 makes all time beyond the threshold
                                // overtime. For example, 32400 seconds worked against 28800 gives
                                // 3600.
                                if (shift.OTStartSeconds == 0)
                                {
                                    overTimeSeconds = (long)(workingHours.TotalSeconds - minWT);
                                }
                                else
                                {
                                    // Otherwise overtime is the overlap of the worked interval
                                    // with a window that opens at OTStartSeconds into the day and
                                    // lasts OTEndSeconds. For example, a window of 64800 and 7200
                                    // runs 18:00–20:00, and working 08:00–19:30 gives 5400
                                    // seconds.
                                    DateTime otstart = currentStart.Date.AddSeconds(shift.OTStartSeconds);
                                    DateTime otEnd = otstart.AddSeconds(shift.OTEndSeconds);
                                    //checkout time shuld be greter than ot start time
                                    if (maxCheckOut > otstart)
                                    {
                                        DateTime end1 = otEnd < maxCheckOut ? otEnd : maxCheckOut;
                                        DateTime start1 = otstart > minCheckIn ? otstart : minCheckIn;
                                        start1 = otstart > start1 ? otstart : start1;
                                        if (end1 > start1)
                                        {
                                            overTimeSeconds = (long)(end1 - start1).TotalSeconds;
                                        }
                                    }
                                }
                            }
                            // Overtime has already been taken from the raw span. The trims that
                            // follow only change the reported working hours. They rebuild each
                            // TimeSpan from days, hours, minutes and seconds, which drops
                            // milliseconds. For example, with a task of 09:00–17:00 and work from
                            // 08:30–18:00, the span of 9.5h loses 1h after the end and 0.5h before
                            // the start, leaving 8h.
                            if (maxCheckOut > userTaskEndTime)
                            {
                                DateTime st = minCheckIn > userTaskEndTime ? minCheckIn : userTaskEndTime;
                                var structdiff = maxCheckOut - st;
                                workingHours -= new TimeSpan(structdiff.Days, structdiff.Hours, structdiff.Minutes, structdiff.Seconds);
                            }
                            // When the whole interval falls before the task start, the subtraction
                            // equals the full span, so the result is zero.
                            if (minCheckIn < userCheckStart)
                            {
                                DateTime et = (maxCheckOut > userCheckStart) ? userCheckStart : maxCheckOut;
                                var data = et - minCheckIn;
                                workingHours -= new TimeSpan(data.Days, data.Hours, data.Minutes, data.Seconds);
                            }
                            //if min work time is present && working hour is greater than min work time, then cap working hours at min work time
                            if (shift.MinWorkTimeSeconds > 0 && workingHours.TotalSeconds > shift.MinWorkTimeSeconds)
                            {
                                // Working hours are capped at MinWorkTimeSeconds. The int cast
                                // drops fractional seconds. For example, 8h with a minimum of
                                // 25200 becomes 7h.
                                workingHours -= new TimeSpan(0, 0, (int)(workingHours.TotalSeconds - shift.MinWorkTimeSeconds));
                            }
                            overTimeSeconds = overTimeSeconds > 0 ? overTimeSeconds : 0;
                            workingHoursOT = TimeSpan.FromSeconds(overTimeSeconds);

                            userWorkSheetDetailsView.CheckInTime = minCheckIn.TimeOfDay;
                            userWorkSheetDetailsView.CheckOutTime = maxCheckOut.TimeOfDay;
                            userWorkSheetDetailsView.StartDate = currentStart;
                            // EndDate is the last second of the day, so a day starting at 00:00
                            // ends at 23:59:59.
                            userWorkSheetDetailsView.EndDate = nextDayStart.AddSeconds(-1);
                            userWorkSheetDetailsView.WorkingHours = workingHours;
                            userWorkSheetDetailsView.WorkingHoursOverTime = workingHoursOT;
                            totalWorkHour += workingHours;
                            totalOTHour += workingHoursOT;
                            // Each view is new, so the dictionaries hold only this group's TaskId
                            // key and Add cannot hit a duplicate.
                            userWorkSheetDetailsView.WorkTimeByShift.Add(shiftGrp.Key, userWorkSheetDetailsView.WorkingHours);
                            userWorkSheetDetailsView.OtByShift.Add(shiftGrp.Key, userWorkSheetDetailsView.WorkingHoursOverTime);
                            ModelConvertionHelperSql.CopyUser(userWorkSheetDetailsView, userInfo);
                            userWorkSheetDetailsViewList.Add(userWorkSheetDetailsView);
                        }
                    }

                    // Each scheduled shift without rows gets an entry with zero hours and no
                    // check-in or check-out times. Its shift id is not recorded in the entry.
                    if (shifts != null && shifts.Count > 0)
                    {
                        for (int i = 0; i < shifts.Count; i++)
                        {
                            UserWorkSheetDetailsView userWorkSheetDetailsView1 = new UserWorkSheetDetailsView();

                            userWorkSheetDetailsView1.StartDate = currentStart;
                            userWorkSheetDetailsView1.EndDate = nextDayStart.AddSeconds(-1);
                            userWorkSheetDetailsView1.WorkingHours = new TimeSpan(0, 0, 0); ;
                            userWorkSheetDetailsView1.WorkingHoursOverTime = new TimeSpan(0, 0, 0); ;
                            ModelConvertionHelperSql.CopyUser(userWorkSheetDetailsView1, userInfo);
                            userWorkSheetDetailsViewList.Add(userWorkSheetDetailsView1);
                        }
                    }

                    //processing done for a day
                    currentStart = nextDayStart;
                }

                // Users with no entries in the range are left out of the result entirely.
                if (userWorkSheetDetailsViewList != null && userWorkSheetDetailsViewList.Count > 0)
                {
                    userWorkSheetDetailsViewDataWrapper.UserWorkSheetDetailsViewCollection.AddRange(userWorkSheetDetailsViewList);
                    userWorkSheetDetailsViewDataWrapper.TotalWorkedHours = totalWorkHour;
                    userWorkSheetDetailsViewDataWrapper.TotalOverTimeWorkedHours = totalOTHour;
                    // The wrapper's Name is copied from the first entry, which CopyUser filled
                    // from the same user.
                    userWorkSheetDetailsViewDataWrapper.Name = userWorkSheetDetailsViewDataWrapper.UserWorkSheetDetailsViewCollection.FirstOrDefault().Name;
                    dataWrapperList.Add(userWorkSheetDetailsViewDataWrapper);
                }
            }
            return dataWrapperList;
        }

        /// <summary>
        /// Passes -1 as the userId and returns the rows from BuildUserWorkingDetails in a new list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<UserWorkingDetailsView> GetHistoryDataCollection(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            List<UserWorkingDetailsView> resultCollection = new List<UserWorkingDetailsView>();
            resultCollection.AddRange(BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), -1, userGroupId, start, end));
            return resultCollection;
        }

        /// <summary>
        /// Reorders the arguments into the parameter order of GetHistoryData, passes -1 as the
        /// userId, and copies the result into a new list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<UserWorkSheetDetailsViewDataWrapper> GetHistoryDataDetailsCollection(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            List<UserWorkSheetDetailsViewDataWrapper> resultCollection = new List<UserWorkSheetDetailsViewDataWrapper>();
            resultCollection.AddRange(GetHistoryData(Convert.ToInt64(customerId), Convert.ToInt64(taskId), -1, userGroupId, start, end));
            return resultCollection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetDailyAttendanceReportForUser(
            long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            var result = BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), userId, userGroupId, start, end);

            // Paging is skipped only when both values are -1, and then the list from
            // BuildUserWorkingDetails is returned as it is.
            if (startIndex == -1 && count == -1)
                return result;

            // Paging is zero-based, so a startIndex of 20 and a count of 10 give items 20–29. Skip
            // treats a negative index as 0, while a negative count makes Take return nothing.
            return result.Skip(startIndex).Take(count).ToList();
        }
    }
}
