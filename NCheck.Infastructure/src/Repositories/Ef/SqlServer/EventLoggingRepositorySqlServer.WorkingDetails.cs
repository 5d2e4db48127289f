/*
 * Computes each user's worked time and overtime, day by day, from check-in and check-out rows for
 * one customer, shift, location and date range. The rows are loaded once, together with the
 * customer's setting for how a missing end time is filled, and are then filtered in memory per
 * user and per day and grouped by task id. Each task group goes through two passes over the same
 * row objects. The first pass fills a missing check-in or check-out in place. The second pass sums
 * the worked spans, takes off time outside the task window, caps the total at the minimum work
 * time and adds overtime. The result has one entry per user per day, including days with no
 * matching rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {

        /// <summary>
        /// Returns one UserWorkingDetailsView per user per day in the range currStart to end. The
        /// last day included is the one that starts at or before end.
        /// </summary>
        List<UserWorkingDetailsView> BuildUserWorkingDetails(long customerId, long shiftId, long userId, long locationId, DateTime currStart, DateTime end)
        {
            // Check-in and check-out rows of the default event types come back as one list. All
            // further per-user and per-day filtering happens in memory.
            var events = CheckInCheckOutQrySqlServer.ExecuteSelect(_connectionString, (long)SQLite.NCheckDefaultEvents.CheckIn, (long)SQLite.NCheckDefaultEvents.CheckOut, userId, locationId, customerId, shiftId, currStart, end, -1, -1);
            var workingDetailsList = new List<UserWorkingDetailsView>();
            // TaskTimeSpan is used when the customer has no MISSINGWORKENDCALCULATIONMETHOD
            // setting row. It decides whether a missing end (or start) is filled from the task's
            // scheduled span.
            var missingWorkedOnEndTimeCalcMethod = MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan;
            var users = new List<UserSqlServer>();
            using (var ctx = CreateNcheckDbContext())
            {
                users = GetUsers(locationId, userId);
                var settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                var setting = ctx.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey.Equals(settingsKey));
                if (setting != null)
                {
                    // The stored value is parsed case-insensitively against the enum names.
                    Enum.TryParse(setting.SettingsValue, true, out missingWorkedOnEndTimeCalcMethod);
                }
            }

            // Taken once, so every open instance in this call is clipped against the same clock
            // value.
            var now = DateTime.Now;
            foreach (var user in users)
            {
                // The query is deferred and re-runs for each day. Ordering by check-in, or by
                // check-out when there is no check-in, keeps rows in time order inside each task
                // group.
                var checkInandOuts =
                    events.Where(x => x.UserId == user.UserId).OrderBy(x => x.CheckInTS ?? x.CheckOutTS);
                var surrentStart = currStart;

                // For example, currStart at midnight and end at midnight two days later gives
                // three daily entries.
                while (surrentStart <= end)
                {
                    // Each day is the half-open interval [surrentStart, nextDayStart).
                    var nextDayStart = surrentStart.AddDays(1);

                    // The day is half-open, so a task starting exactly at nextDayStart is
                    // counted in the next day only. Rows with zero task span are dropped.
                    var groupedCheckInCheckOutViewsByShiftDay =
                        checkInandOuts.Where(
                                x =>
                                    x.TaskStartSeconds >= surrentStart && x.TaskStartSeconds < nextDayStart &&
                                    ((x.CheckInTS.HasValue || x.CheckOutTS.HasValue) && x.TaskSpanSeconds != 0))
                            .GroupBy(x => x.TaskId);

                    // The day's totals across all task groups. It stays at zero hours when no
                    // group exists for that day.
                    var userWorkingDetails = new UserWorkingDetailsView();
                    foreach (var group in groupedCheckInCheckOutViewsByShiftDay)
                    {
                        // Totals for a single task id on this day. They are capped and then folded
                        // into userWorkingDetails.
                        var userWorkingDetailsByDayAndShift = new UserWorkingDetailsView();


                        #region page load correction

                        foreach (var checkInCheckOutView in group)
                        {
                            // A row with a check-out but no check-in gets a check-in only under
                            // the TaskTimeSpan method. Its changes stay on the row object and are
                            // seen by the calculation loop below.
                            if ((checkInCheckOutView.CheckInTS == null || checkInCheckOutView.CheckInTS == DateTime.MinValue) && 
                                checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue && missingWorkedOnEndTimeCalcMethod == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                            {
                                // Earliest check-in-only row that starts at or after this
                                // check-out. Despite its name, it is used to detect an equal
                                // timestamp.
                                var nextSameCheckOutView = group.Where(
                                        x =>
                                            x.CheckInTS.HasValue && !x.CheckOutTS.HasValue &&
                                            x.CheckInTS.Value >= checkInCheckOutView.CheckOutTS).OrderBy(
                                        x => x.CheckInTS).FirstOrDefault();

                                // Earliest check-out-only row at or after this check-out, with
                                // ties broken by LastEventLogId. The current row is a candidate
                                // itself when its CheckInTS is null.
                                var nextSameCheckInView = group.Where(
                                        x =>
                                            !x.CheckInTS.HasValue && x.CheckOutTS.HasValue &&
                                            x.CheckOutTS.Value >= checkInCheckOutView.CheckOutTS).OrderBy(
                                        x => x.CheckOutTS).ThenBy(x => x.LastEventLogId).FirstOrDefault();

                                // The row is corrected only if it is that first candidate itself.
                                // Of several rows sharing one check-out timestamp, only the one
                                // with the lowest LastEventLogId goes on; the others stay without
                                // a check-in and are ignored by the calculation.
                                if (nextSameCheckInView != null)
                                {
                                    if (nextSameCheckInView.CheckOutTS != checkInCheckOutView.CheckOutTS || nextSameCheckInView.LastEventLogId != checkInCheckOutView.LastEventLogId)
                                    {
                                        //exists checkin and check out with the same timestamp -> zero hours
                                        continue;
                                    }
                                }
                                if (nextSameCheckOutView != null)
                                {
                                    // Because the candidate's check-in is >= this check-out, "not
                                    // greater" means equal.
                                    if (!(nextSameCheckOutView.CheckInTS > checkInCheckOutView.CheckOutTS))
                                    {
                                        //exists checkin and check out with the same timestamp -> zero hours
                                        continue;
                                    }
                                }

                                // The check-in becomes the task's start time of day on the
                                // check-out's date. For example, a task starting at 08:00 with a
                                // check-out at 16:30 gets a check-in at 08:00 that same day.
                                var correctedTaskStarttime = checkInCheckOutView.TaskStartSeconds;
                                checkInCheckOutView.CheckInTS = checkInCheckOutView.CheckOutTS.Value.Date.AddSeconds(correctedTaskStarttime.TimeOfDay.TotalSeconds);
                            }

                            // A row with a check-in but no check-out is handled regardless of the
                            // setting. Only the fallback in the else branch depends on it.
                            if ((checkInCheckOutView.CheckOutTS == null || checkInCheckOutView.CheckOutTS == DateTime.MinValue) && 
                                checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                            {
                                // Latest check-out-only row at or before this check-in. If it sits
                                // at exactly the same instant, the row is left open.
                                var lastSameCheckOutView = group.Where(
                                        x =>
                                            !x.CheckInTS.HasValue && x.CheckOutTS.HasValue &&
                                            x.CheckOutTS.Value <= checkInCheckOutView.CheckInTS).OrderByDescending(
                                        x => x.CheckOutTS).FirstOrDefault();

                                // Latest check-in-only row at or before this check-in, with ties
                                // broken by the highest FirstEventLogId. Of rows sharing one
                                // check-in timestamp, only that one is closed.
                                var lastSameCheckInView = group.Where(
                                        x =>
                                            x.CheckInTS.HasValue && !x.CheckOutTS.HasValue &&
                                            x.CheckInTS.Value <= checkInCheckOutView.CheckInTS).OrderByDescending(
                                        x => x.CheckInTS).ThenByDescending(x => x.FirstEventLogId).FirstOrDefault();

                                if (lastSameCheckOutView != null)
                                {
                                    if (!(lastSameCheckOutView.CheckOutTS < checkInCheckOutView.CheckInTS))
                                    {
                                        //exists checkin and check out with the same timestamp -> zero hours
                                        continue;
                                    }
                                }
                                if (lastSameCheckInView != null)
                                {
                                    if (lastSameCheckInView.CheckInTS != checkInCheckOutView.CheckInTS || lastSameCheckInView.FirstEventLogId != checkInCheckOutView.FirstEventLogId)
                                    {
                                        //exists checkin and check out with the same timestamp -> zero hours
                                        continue;
                                    }
                                }

                                // Seconds since midnight of the task start, passed to TaskHelper
                                // along with the span.
                                var timefromTs = (long)checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds;

                                if (TaskHelper.IsSameInstance(timefromTs,
                                    checkInCheckOutView.TaskSpanSeconds, checkInCheckOutView.CheckInTS.Value, now))
                                {
                                    //calculate time diff for open instaqnces with tshelper
                                    var taskEndTime = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                    // The check-out is the earlier of the scheduled task end and
                                    // now. For example, a task from 08:00 lasting 8 hours, seen at
                                    // 11:00, is closed at 11:00.
                                    if (taskEndTime > now)
                                    {
                                        checkInCheckOutView.CheckOutTS = now;
                                    }
                                    else
                                    {
                                        checkInCheckOutView.CheckOutTS = taskEndTime;
                                    }
                                }
                                else
                                {
                                    // For any other method the check-out stays missing, so the row
                                    // adds nothing in the calculation loop.
                                    if (missingWorkedOnEndTimeCalcMethod == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                                    {
                                        checkInCheckOutView.CheckOutTS = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                    }
                                }



                            }
                        }

                        #endregion

                        #region calculation

                        // Time worked before the task start or after the task end. It is taken off
                        // the group's worked time after all rows are summed.
                        var nonWorkingHours = new TimeSpan();
                        // Overwritten by every row with a positive span, so the cap below uses the
                        // last such row's value.
                        var minWorkedTimeSeconds = 0L;
                        foreach (var checkInCheckOutView in group)
                        {
                            if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue &&
                                checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue)
                            {
                                // Holds the check-in instant, not a decimal.
                                var workingHoursDecimal = checkInCheckOutView.CheckInTS.Value;
                                var taskEndSeconds = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);

                                var workingTs = checkInCheckOutView.CheckOutTS.Value - workingHoursDecimal;
                                
                                if (workingTs.TotalSeconds > 0)
                                {
                                    // Rebuilding the TimeSpan from days, hours, minutes and
                                    // seconds drops the milliseconds.
                                    userWorkingDetailsByDayAndShift.WorkingHours += new TimeSpan(workingTs.Days, workingTs.Hours, workingTs.Minutes, workingTs.Seconds);

                                    //calculate overtime
                                    var overtimeWorkingHours = 0L;

                                    // MinWorkTimeSeconds wins when it is positive; otherwise the
                                    // task span is the minimum.
                                    minWorkedTimeSeconds = checkInCheckOutView.MinWorkTimeSeconds > 0 ? checkInCheckOutView.MinWorkTimeSeconds : checkInCheckOutView.TaskSpanSeconds;

                                    // With no overtime window, overtime is the running worked
                                    // total minus the minimum and minus the overtime already
                                    // counted. For example, with a minimum of 8h, a running total
                                    // of 9h gives 1h; a later row bringing the total to 10h adds
                                    // 1h more.
                                    if (checkInCheckOutView.OTStartSeconds == 0)
                                    {
                                        //currnew OT = current Worked ours - assigned task time - OT already counted
                                        overtimeWorkingHours = (long)(userWorkingDetailsByDayAndShift.WorkingHours.TotalSeconds - minWorkedTimeSeconds - userWorkingDetailsByDayAndShift.WorkingHoursOverTime.TotalSeconds);

                                    }
                                    else
                                    {
                                        // The window is anchored at midnight of the day being
                                        // processed. OTEndSeconds is added to the window start, so
                                        // it acts as the window's length.
                                        var otTimeStart = surrentStart.Date.AddSeconds(checkInCheckOutView.OTStartSeconds);
                                        var otTimeEnd = otTimeStart.AddSeconds(checkInCheckOutView.OTEndSeconds);
                                        if (checkInCheckOutView.CheckOutTS > otTimeStart)
                                        {
                                            // Overtime is the overlap of the check-in to check-out
                                            // span with the window. For example, with a window of
                                            // 18:00 to 20:00 and work from 09:00 to 19:30, the
                                            // overtime is 1h30.
                                            var otTimeEndCalc = otTimeEnd < checkInCheckOutView.CheckOutTS.Value
                                                ? otTimeEnd
                                                : checkInCheckOutView.CheckOutTS.Value;
                                            var otTimeStartCalc = otTimeStart > workingHoursDecimal
                                                ? otTimeStart
                                                : workingHoursDecimal;
                                            if (otTimeEndCalc > otTimeStartCalc)
                                            {
                                                overtimeWorkingHours = (long) (otTimeEndCalc - otTimeStartCalc).TotalSeconds;
                                            }
                                        }
                                    }

                                    // Time after the task end, counted from the later of check-in
                                    // and task end.
                                    if (checkInCheckOutView.CheckOutTS > taskEndSeconds)
                                    {
                                        var extraWorkStart = workingHoursDecimal > taskEndSeconds
                                            ? workingHoursDecimal
                                            : taskEndSeconds;
                                        var workTS = checkInCheckOutView.CheckOutTS.Value - extraWorkStart;
                                        nonWorkingHours += new TimeSpan(workTS.Days, workTS.Hours, workTS.Minutes, workTS.Seconds);
                                    }

                                    // Time before the task start, counted up to the earlier of
                                    // task start and check-out. For example, a task from 08:00 to
                                    // 16:00 worked from 07:30 to 16:45 gives 30m plus 45m, so 75m
                                    // of non-working time.
                                    if (checkInCheckOutView.TaskStartSeconds > workingHoursDecimal)
                                    {
                                        var corectionOnStartStart = checkInCheckOutView.TaskStartSeconds >
                                                                    checkInCheckOutView.CheckOutTS.Value
                                            ? checkInCheckOutView.CheckOutTS.Value
                                            : checkInCheckOutView.TaskStartSeconds;
                                        var minTsTime = corectionOnStartStart - workingHoursDecimal;
                                        nonWorkingHours += new TimeSpan(minTsTime.Days, minTsTime.Hours, minTsTime.Minutes, minTsTime.Seconds);
                                    }

                                    // Overtime is clamped at zero, since the running-total formula
                                    // turns negative while worked time is below the minimum.
                                    overtimeWorkingHours = overtimeWorkingHours > 0 ? overtimeWorkingHours : 0;
                                    userWorkingDetailsByDayAndShift.WorkingHoursOverTime += TimeSpan.FromSeconds(overtimeWorkingHours);
                                }
                                else
                                {
                                    userWorkingDetailsByDayAndShift.WorkingHours += new TimeSpan(0, 0, 0);
                                    userWorkingDetailsByDayAndShift.WorkingHoursOverTime += new TimeSpan(0, 0, 0);
                                }

                            }
                        }
                        
                        if (nonWorkingHours.TotalSeconds > 0)
                        {
                            userWorkingDetailsByDayAndShift.WorkingHours -= nonWorkingHours;

                        }


                        // The group's worked time is capped at the minimum work time. For example,
                        // 8h30 with a minimum of 8h becomes 8h. Overtime is tracked separately and
                        // is not reduced.
                        if (minWorkedTimeSeconds > 0)
                        {
                            if (userWorkingDetailsByDayAndShift.WorkingHours.TotalSeconds > minWorkedTimeSeconds)
                            {
                                userWorkingDetailsByDayAndShift.WorkingHours -= new TimeSpan(0, 0, (int)(userWorkingDetailsByDayAndShift.WorkingHours.TotalSeconds - minWorkedTimeSeconds));
                            }
                        }

                        userWorkingDetails.WorkingHours += userWorkingDetailsByDayAndShift.WorkingHours;
                        userWorkingDetails.WorkingHoursOverTime += userWorkingDetailsByDayAndShift.WorkingHoursOverTime;
                        // Keyed by the group's task id. GroupBy yields each key once, so no key
                        // repeats within a day.
                        userWorkingDetails.WorkTimeByShift.Add(group.Key, userWorkingDetailsByDayAndShift.WorkingHours);
                        userWorkingDetails.OtByShift.Add(group.Key, userWorkingDetailsByDayAndShift.WorkingHoursOverTime);
                        #endregion
                    }
                    userWorkingDetails.StartDate = surrentStart;
                    // An inclusive end one second before the next day's start, for example
                    // 23:59:59 for a day that starts at midnight.
                    userWorkingDetails.EndDate = nextDayStart.AddSeconds(-1);
                    // Converts the total to decimal hours rounded to two places. For example, 7h
                    // 45m 30s gives 7 + 2730/3600 = 7.76.
                    userWorkingDetails.WorkingHoursDecimal = Math.Round(userWorkingDetails.WorkingHours.Days * 24 +
                                userWorkingDetails.WorkingHours.Hours +
                                (userWorkingDetails.WorkingHours.Minutes * 60 + userWorkingDetails.WorkingHours.Seconds) / 3600.0, 2);

                    userWorkingDetails.WorkingHoursOverTimeDecimal = Math.Round(userWorkingDetails.WorkingHoursOverTime.Days * 24 +
                                userWorkingDetails.WorkingHoursOverTime.Hours +
                                (userWorkingDetails.WorkingHoursOverTime.Minutes * 60 + userWorkingDetails.WorkingHoursOverTime.Seconds) / 3600.0, 2);

                    ModelConvertionHelperSql.CopyUser(userWorkingDetails, user);
                    workingDetailsList.Add(userWorkingDetails);
                    // Moves to the next day. The loop stops once the day start passes end.
                    surrentStart = nextDayStart;
                }
            }

            return workingDetailsList;
        }
    }
}
