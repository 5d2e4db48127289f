/*
 * Builds per-user productivity rows (working, break, overtime, early/late arrival and departure,
 * productive and unproductive time, efficiency) from check-in/check-out log rows. The query rows,
 * the reporting users, the customer's missing-end-time setting and all tasks are loaded first,
 * then each user is walked day by day from the (possibly realigned) start up to `to`. For each
 * day, the user's rows are grouped by task, incomplete check-in/check-out pairs are filled in
 * place, and complete pairs are summed into one per-task stat that is added into a day row. Day
 * rows are returned as they are when groupBy is 0, and otherwise folded into one row per week,
 * month or whole range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data;
using System.Data.Entity;


namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        #region CalcualtedFields

        /// <summary>
        /// Times are computed against a single `presentDateTime` captured before the user loop, and
        /// the log rows are changed in place while missing times are filled. groupBy picks the
        /// output: 0 daily rows, 1 weekly, 2 monthly, 3 one row for the whole range. The
        /// early-arrival and late-departure limits are given in seconds and used only as caps.
        /// </summary>
        private List<UserProductivityDetailsView> calcualteUserProductivityDetails(Int64 customerId, Int64 currentUserId, Int64 userId, Int64 managerId, Int64 maxEarlyArrivalSeconds, Int64 maxLateDepartureSeconds, DateTime from, DateTime to, bool isHiddenWorkingTime, Int32 groupBy)
        {
            // One query fetches every log row for the user/manager/customer filters between from
            // and to. Rows are then split per user in memory instead of being queried once per
            // user.
            List<CheckInCheckOutHelperView> eventLogs = CheckInCheckOutQry.ExecuteSelect(_connectionString, 1L, 2L, userId, managerId, customerId, currentUserId, from, to, -1, -1);

            List<UserProductivityDetailsView> checkInOutStatsPerUser = new List<UserProductivityDetailsView>();
            // Both limits are cast to int seconds before building the caps that clamp
            // EarlyArrivalHours and LateDepatureHours further down.
            TimeSpan maxEarlyArrivalHours = new TimeSpan(0, 0, (int)maxEarlyArrivalSeconds);
            TimeSpan maxLateDepartureHours = new TimeSpan(0, 0, (int)maxLateDepartureSeconds);
            // Starts at the enum default and keeps it when no setting row exists or its value does
            // not parse, because TryParse writes default to the out value on failure.
            MissingWorkedEndTimeCalculationMehtod missingWorkedEndTimeCalculationMehtod = default(MissingWorkedEndTimeCalculationMehtod);


            List<User> reportingUsers = new List<User>();

            List<Task> tasksList = new List<Task>();



            using (var ctx = GetDbContext())
            {
                // The context is only read from here, so change tracking is switched off to skip
                // detection scans while the settings and task lists are loaded.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                reportingUsers = GetUsers(managerId, userId);
                var settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                // The missing-end-time method is a per-customer setting, found by the customer id
                // and the enum name used as the key.
                Setting settings = ctx.Settings.FirstOrDefault(sett => sett.CustomerId == customerId && sett.SettingsKey.Equals(settingsKey));
                if (settings != null)
                {
                    Enum.TryParse<MissingWorkedEndTimeCalculationMehtod>(settings.SettingsValue, true, out missingWorkedEndTimeCalculationMehtod);
                }
                // All tasks are loaded once so each task group can look up its task in memory
                // without another query per day.
                tasksList = ctx.Tasks.ToList();
            }

            #region for all logs sort by shifts
            // A single snapshot of the current time, so every still-open check-in in this call is
            // closed against the same moment.
            DateTime presentDateTime = DateTime.Now;
            // for each user calculate checking/checkout time for 
            foreach (User currentUser in reportingUsers)
            {
                // here create shift sets based on the event logs in the order of date

                var eventLogsForCurrentUser = eventLogs.Where(log => log.UserId == currentUser.UserId).OrderBy(log => log.CheckInTS);
                // can have three types of groupings 1 for weekly, 2 for monthly and 3 for everything clubbed together and zero for no grouping
                if (groupBy == 1)
                {
                    // GetStartWeek is compared with the DayOfWeek number (Sunday = 0). Example
                    // with Monday (1) as week start: a Wednesday `from` (3) takes the first branch
                    // and moves back 2 days, while a Sunday `from` (0) takes the second branch, (0
                    // - 1 + 7) % 7 = 6, and moves back 6 days to the previous Monday.
                    var dayOfWeekStart = GetStartWeek(customerId, currentUserId);
                    var currentDayOfWeek = (int)from.DayOfWeek;
                    if (dayOfWeekStart < currentDayOfWeek)
                    {
                        // go back
                        from = from.AddDays(dayOfWeekStart - currentDayOfWeek);
                    }
                    else
                    {
                        // go back to the first weekday before it, or stay on it
                        from = from.AddDays(-(((int)from.DayOfWeek - dayOfWeekStart + 7) % 7));
                    }
                }
                else if (groupBy == 2)
                {
                    // For monthly grouping the start is moved by DateTimeUtil.MoveToMonthBegin,
                    // using the value GetCheckOut returns for the customer. Periods then advance
                    // by whole months from that point.
                    from = DateTimeUtil.MoveToMonthBegin(GetCheckOut(customerId), from);
                }


                // `from` is assigned again for every user. After the first alignment it already
                // sits on the period boundary, so the weekly branch moves it by zero days on later
                // users.
                var currentStart = from;
                // for every reporting period date range calculate hours worked
                while (currentStart < to)
                {
                    // The period end follows groupBy: one day by default, seven days for weekly,
                    // one month for monthly, and `to` for the whole-range grouping. The inner loop
                    // fills the period one day at a time.
                    var currentEnd = currentStart.AddDays(1);
                    if (groupBy == 1)
                    {
                        currentEnd = currentStart.AddDays(7);
                    }
                    if (groupBy == 2)
                    {
                        currentEnd = currentStart.AddMonths(1);
                    }
                    if (groupBy == 3)
                    {
                        currentEnd = to;
                    }
                    List<UserProductivityDetailsView> currentUserStat = new List<UserProductivityDetailsView>();
                    while (currentStart < currentEnd)
                    {
                        // The inner loop always steps one day at a time. Each day row is built
                        // from the user's shift logs whose shift instance starts that day.
                        var shifts = eventLogsForCurrentUser.Where(t => (t.FirstEventId == (long)NCheckDefaultEvents.CheckIn || t.LastEventId == (long)NCheckDefaultEvents.CheckOut)
                            && t.TaskStartSeconds >= currentStart && t.TaskStartSeconds < currentStart.AddDays(1)).GroupBy(t => t.TaskId);
                        // A day row is created even when the day has no shifts, so grouping 0
                        // returns one row per day with zero totals for days without logs.
                        var userProductivity = new UserProductivityDetailsView();
                        // for each user go in shift sets and calculate total hours
                        foreach (var shiftGrp in shifts)
                        {
                            // Every grouped TaskId must exist in the loaded task list, since First
                            // throws when nothing matches.
                            var currentTask = tasksList.First(tsk => tsk.TaskId == shiftGrp.Key);
                            // The per-task totals below start from zero or MinValue for each task
                            // group. MinValue marks "not set yet" for the earliest check-in and
                            // the latest check-out.
                            UserProductivityDetailsView userShiftStat = new UserProductivityDetailsView();
                            CheckInCheckOutHelperView prvCheckInCheckOutView = null;
                            DateTime mainTaskCheckIn = DateTime.MinValue;
                            DateTime mainTaskCheckOut = DateTime.MinValue;
                            DateTime taskStartTime = DateTime.MinValue;
                            DateTime taskEndTime = DateTime.MinValue;
                            TimeSpan totalBreakHours = new TimeSpan(0, 0, 0);
                            long minWorkTime = 0;
                            foreach (var checkInCheckOutView in shiftGrp)
                            {
                                #region to calc no chkin log
                                // This is the first pass over the group: it fills a missing
                                // check-in in place. It acts only for rows that have a check-out
                                // but no check-in, and only with the TaskTimeSpan method. Changes
                                // land on the shared row objects, so the second pass sees them.
                                if (checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue)
                                {
                                    if (checkInCheckOutView.CheckInTS == null || checkInCheckOutView.CheckInTS == DateTime.MinValue)
                                    {
                                        if (missingWorkedEndTimeCalculationMehtod == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                                        {
                                            // The earliest row in this group whose check-out time
                                            // of day falls after the task start, with its check-in
                                            // inside the current period. Note that currentEnd is
                                            // the period end, not the end of the day.
                                            var firstLogInTheShiftForCurrentDate = shiftGrp
                                                .Where(log => TimeSpan.Compare(log.CheckOutTS.Value.TimeOfDay, checkInCheckOutView.TaskStartSeconds.TimeOfDay) == 1
                                                        && log.CheckInTS.Value < currentEnd && log.CheckInTS.Value >= currentStart)
                                                .OrderBy(log => log.CheckOutTS)
                                                .ThenBy(log => log.MinWorkTimeSeconds)
                                                .FirstOrDefault();
                                            // A row whose check-in time lies clearly outside the
                                            // task window, meaning more than half an hour past the
                                            // task end or earlier than half an hour before it,
                                            // measured on the time of day.
                                            var firstLogOutsideTheShiftForCurrentDate = shiftGrp
                                                .Where(log => ((log.CheckInTS.Value.TimeOfDay.TotalSeconds > checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds) &&
                                                               (log.CheckInTS.Value.TimeOfDay.TotalSeconds > (checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds).TimeOfDay.TotalSeconds + _HalfHourSeconds))) || 
                                                              ((log.CheckInTS.Value.TimeOfDay.TotalSeconds < checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds) &&
                                                               (log.CheckInTS.Value.TimeOfDay.TotalSeconds < (checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds).TimeOfDay.TotalSeconds - _HalfHourSeconds))))
                                                .OrderBy(log => log.CheckOutTS)
                                                .FirstOrDefault();
                                            // The check-in is filled only when this row is itself
                                            // the first in-shift row, or there is none, and no
                                            // out-of-shift check-in comes before this check-out.
                                            if (firstLogInTheShiftForCurrentDate == null 
                                                || (firstLogInTheShiftForCurrentDate.CheckOutTS == checkInCheckOutView.CheckOutTS
                                                    && firstLogInTheShiftForCurrentDate.LastEventLogId == checkInCheckOutView.LastEventLogId))
                                            {
                                                if (firstLogOutsideTheShiftForCurrentDate == null
                                                    || firstLogOutsideTheShiftForCurrentDate.CheckInTS > checkInCheckOutView.CheckOutTS)
                                                {
                                                    var currentTaksStartTime = 
                                                        checkInCheckOutView.TaskStartSeconds;

                                                    // The check-in is set to the task start time on the
                                                    // check-out's date. Example: a task starting at
                                                    // 09:00 with a check-out at 17:30 gets a check-in of
                                                    // 09:00 on that same date.
                                                    checkInCheckOutView.CheckInTS =
                                                        checkInCheckOutView.CheckOutTS.Value.Date.AddSeconds(
                                                            currentTaksStartTime.TimeOfDay.TotalSeconds);
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion

                                #region to calc no chkout log
                                // This block fills a missing check-out in place, for rows that
                                // have a check-in but no check-out.
                                if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                                {
                                    if (checkInCheckOutView.CheckOutTS == null || checkInCheckOutView.CheckOutTS == DateTime.MinValue)
                                    {
                                        // The latest row in this group that checked in before the
                                        // task end time of day and checked out inside the current
                                        // period.
                                        var lastLogInTheShiftForCurrentDate = shiftGrp
                                            .Where(log => TimeSpan.Compare(log.CheckInTS.Value.TimeOfDay, checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds).TimeOfDay) == -1
                                                   && log.CheckOutTS.Value < currentEnd && log.CheckOutTS.Value > currentStart)
                                            .OrderByDescending(log => log.CheckInTS)
                                            .ThenByDescending(log => log.MinWorkTimeSeconds)
                                            .FirstOrDefault();
                                        var lastLogOutsideTheShiftForCurrentDate = shiftGrp
                                            .Where(log => ((log.CheckOutTS.Value.TimeOfDay.TotalSeconds > checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds).TimeOfDay.TotalSeconds) &&
                                                           (log.CheckOutTS.Value.TimeOfDay.TotalSeconds > (checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds + _HalfHourSeconds))) ||
                                                          ((log.CheckOutTS.Value.TimeOfDay.TotalSeconds < checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds).TimeOfDay.TotalSeconds) &&
                                                           (log.CheckOutTS.Value.TimeOfDay.TotalSeconds < (checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds - _HalfHourSeconds))))
                                            .OrderByDescending(log => log.CheckInTS)
                                            .FirstOrDefault();
                                        // If a different row is the last in-shift row, this row is
                                        // not the end of the shift, so its check-out stays empty.
                                        // That leaves it out of the second pass.
                                        if (lastLogInTheShiftForCurrentDate != null
                                            && (lastLogInTheShiftForCurrentDate.CheckInTS != checkInCheckOutView.CheckInTS
                                                || lastLogInTheShiftForCurrentDate.FirstEventLogId != checkInCheckOutView.FirstEventLogId))
                                        {
                                            continue;
                                        }
                                        if (lastLogOutsideTheShiftForCurrentDate != null)
                                        {
                                            // Filling is also skipped when an out-of-shift row
                                            // checked out at or after this row's check-in.
                                            if (!(lastLogOutsideTheShiftForCurrentDate.CheckOutTS < checkInCheckOutView.CheckInTS))
                                            {
                                                continue;
                                            }
                                        }

                                        long secInDay = (long)checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds;
                                        long taskSpan = checkInCheckOutView.TaskSpanSeconds;

                                        // When TaskHelper.IsSameInstance puts the check-in and now
                                        // in the same task instance, the shift counts as running.
                                        // Its check-out becomes the earlier of the task end and
                                        // now. Example: a task starting at 22:00 with an 8-hour
                                        // span ends at 06:00; at 03:00 the check-out is set to
                                        // 03:00.
                                        if (TaskHelper.IsSameInstance(secInDay, taskSpan, checkInCheckOutView.CheckInTS.Value, presentDateTime))
                                        {
                                            var currentTaskRunningTimeEnd =
                                                checkInCheckOutView.TaskStartSeconds.AddSeconds(
                                                        checkInCheckOutView.TaskSpanSeconds);
                                            if (currentTaskRunningTimeEnd > presentDateTime)
                                            {
                                                checkInCheckOutView.CheckOutTS = presentDateTime;
                                            }
                                            else
                                            {
                                                checkInCheckOutView.CheckOutTS = currentTaskRunningTimeEnd;
                                            }
                                        }
                                        else
                                        {
                                            // this is same as start stop span time
                                            // in here will just mare the checkout time same as the task span
                                            if (missingWorkedEndTimeCalculationMehtod == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                                            {
                                                // For a task instance that has already passed, the
                                                // check-out is set to the scheduled task end, and
                                                // only with the TaskTimeSpan method. With other
                                                // methods the row stays incomplete and is ignored
                                                // below.
                                                checkInCheckOutView.CheckOutTS = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }

                            // The second pass sums only complete pairs, in the group's order,
                            // which comes from the CheckInTS ordering of the user's rows. The
                            // previous-row break calculation depends on that order.
                            foreach (var checkInCheckOutView in shiftGrp)
                            {
                                if (checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue
                                    && checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                                {
                                    DateTime checkInTime = (DateTime)checkInCheckOutView.CheckInTS;
                                    taskStartTime = checkInCheckOutView.TaskStartSeconds;
                                    taskEndTime = taskStartTime.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                    DateTime checkOutTime = (DateTime)checkInCheckOutView.CheckOutTS;

                                    if (!isHiddenWorkingTime)
                                    {
                                        // The allowed break is the task span minus the minimum
                                        // work time. Example: a 9-hour span with an 8-hour minimum
                                        // gives 1 hour, which is later subtracted from
                                        // unproductive time.
                                        totalBreakHours = taskEndTime - taskStartTime - new TimeSpan(0, 0, (int)checkInCheckOutView.MinWorkTimeSeconds);
                                    }
                                    minWorkTime = checkInCheckOutView.MinWorkTimeSeconds;

                                    // mainTaskCheckIn and mainTaskCheckOut track the earliest
                                    // check-in and the latest check-out across all pairs of this
                                    // task, and are used for the arrival and departure figures.
                                    if (mainTaskCheckIn == DateTime.MinValue || mainTaskCheckIn > checkInCheckOutView.CheckInTS)
                                        mainTaskCheckIn = (DateTime)checkInCheckOutView.CheckInTS;
                                    if (mainTaskCheckOut == DateTime.MinValue || mainTaskCheckOut < checkInCheckOutView.CheckOutTS)
                                        mainTaskCheckOut = (DateTime)checkInCheckOutView.CheckOutTS;

                                    TimeSpan workSpan = checkOutTime - checkInTime;

                                    TimeSpan breakSpan = new TimeSpan(0, 0, 0);
                                    // The break is the gap between the previous complete pair's
                                    // check-out and this check-in. It is zero for the first pair
                                    // or when the two overlap.
                                    if (prvCheckInCheckOutView != null)
                                    {
                                        if (prvCheckInCheckOutView.CheckOutTS != null)
                                        {
                                            if (checkInCheckOutView.CheckInTS > prvCheckInCheckOutView.CheckOutTS)
                                            {
                                                var timeDiff = (DateTime) checkInCheckOutView.CheckInTS -
                                                               (DateTime) prvCheckInCheckOutView.CheckOutTS;
                                                breakSpan = new TimeSpan(timeDiff.Hours, timeDiff.Minutes,
                                                    timeDiff.Seconds);
                                            }
                                        }
                                    }
                                    if (workSpan.TotalSeconds > 0)
                                    {
                                        // Only the hours, minutes and seconds components are
                                        // added, so fractions of a second are dropped from each
                                        // pair's span.
                                        userShiftStat.WorkingHours += new TimeSpan(workSpan.Hours, workSpan.Minutes, workSpan.Seconds);
                                        userShiftStat.BreakHours += new TimeSpan(breakSpan.Hours, breakSpan.Minutes, breakSpan.Seconds); 
                                        long overTimeWorkedSeconds = 0;
                                        // The overtime threshold is the minimum work time, or the
                                        // full task span when no minimum is set.
                                        long workTimeSec = checkInCheckOutView.MinWorkTimeSeconds > 0 ? checkInCheckOutView.MinWorkTimeSeconds : 
                                            checkInCheckOutView.TaskSpanSeconds;
                                        if (checkInCheckOutView.OTStartSeconds == 0)
                                        {
                                            // With no overtime window, overtime is recomputed from
                                            // the cumulative working time each time, so the last
                                            // pair leaves the total. Example: 9h30 worked against
                                            // an 8h threshold gives 1h30, and less than 8h gives
                                            // 0.
                                            overTimeWorkedSeconds = (long) (userShiftStat.WorkingHours.TotalSeconds - workTimeSec);
                                            overTimeWorkedSeconds = overTimeWorkedSeconds > 0 ? overTimeWorkedSeconds : 0;
                                            userShiftStat.WorkingHoursOverTime = TimeSpan.FromSeconds(overTimeWorkedSeconds);
                                        }
                                        else
                                        {
                                            if (userShiftStat.WorkingHours.TotalSeconds > workTimeSec)
                                            {
                                                // The overtime window starts OTStartSeconds after
                                                // the day's midnight and lasts OTEndSeconds. The
                                                // part of this pair that overlaps the window is
                                                // added. Example: a window from 18:00 lasting 7200 s
                                                // covers 18:00–20:00, and a pair from 13:00 to 19:00
                                                // adds 1 hour.
                                                DateTime otStart = currentStart.Date.AddSeconds(checkInCheckOutView.OTStartSeconds);
                                                DateTime otEnd = otStart.AddSeconds(checkInCheckOutView.OTEndSeconds);
                                                if (checkOutTime > otStart)
                                                {
                                                    DateTime otMaxTime = (otEnd < checkOutTime) ? otEnd : checkOutTime;
                                                    DateTime otMinTime = (otStart > checkInTime) ? otStart : checkInTime;
                                                    if (otMaxTime > otMinTime)
                                                    {
                                                        overTimeWorkedSeconds = (long)(otMaxTime - otMinTime).TotalSeconds;
                                                        overTimeWorkedSeconds = overTimeWorkedSeconds > 0 ? overTimeWorkedSeconds : 0;
                                                        userShiftStat.WorkingHoursOverTime += TimeSpan.FromSeconds(overTimeWorkedSeconds);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        userShiftStat.WorkingHours += new TimeSpan(0, 0, 0);
                                    }

                                    prvCheckInCheckOutView = checkInCheckOutView;
                                }
                            }
                            // taskStartTime and taskEndTime come from the last complete pair.
                            // Early arrival is how far the first check-in precedes the task start,
                            // clamped at zero.
                            TimeSpan startSpan = taskStartTime - mainTaskCheckIn;
                            if (startSpan.TotalSeconds < 0)
                                startSpan = new TimeSpan(0, 0, 0);

                            if (!isHiddenWorkingTime)
                            {
                                // A first check-in after the task start counts as late arrival,
                                // with no cap. An earlier one counts as early arrival, capped.
                                // Example: a 09:00 start, a check-in at 08:20 and a 30-minute cap
                                // give 30 minutes, not 40.
                                if (taskStartTime < mainTaskCheckIn)
                                {
                                    userShiftStat.LateArrivalHours = mainTaskCheckIn - taskStartTime;
                                }
                                else
                                {
                                    userShiftStat.EarlyArrivalHours = startSpan;
                                    if (userShiftStat.EarlyArrivalHours > maxEarlyArrivalHours)
                                    {
                                        userShiftStat.EarlyArrivalHours = maxEarlyArrivalHours;
                                    }
                                }
                            }
                            if (!isHiddenWorkingTime)
                            {
                                // A last check-out after the task end counts as capped late
                                // departure. An earlier one counts as early departure.
                                if (taskEndTime < mainTaskCheckOut)
                                {
                                    userShiftStat.LateDepatureHours = mainTaskCheckOut - taskEndTime;
                                    if (userShiftStat.LateDepatureHours > maxLateDepartureHours)
                                    {
                                        userShiftStat.LateDepatureHours = maxLateDepartureHours;
                                    }
                                }
                                else
                                {
                                    userShiftStat.EarlyDepatureHours = taskEndTime - mainTaskCheckOut;
                                }
                            }
                            else
                            {
                                // With hidden working time, departure is measured against the
                                // minimum work time. Example: an 8h minimum with 8h45 worked gives
                                // -45 minutes, which becomes 45 minutes of late departure and zero
                                // early departure.
                                userShiftStat.EarlyDepatureHours = new TimeSpan(0, 0, (int)minWorkTime) - userShiftStat.WorkingHours;
                                if (userShiftStat.EarlyDepatureHours.TotalSeconds < 0)
                                {
                                    userShiftStat.LateDepatureHours = new TimeSpan(0, 0, (int)userShiftStat.EarlyDepatureHours.TotalSeconds * -1);
                                    userShiftStat.EarlyDepatureHours = new TimeSpan(0, 0, 0);
                                }
                            }

                            // by default here I am not deducting the late arrival break from the productive hours
                            if (!isHiddenWorkingTime)
                            {
                                // Unproductive time is late arrival plus early departure plus
                                // breaks, minus the allowed break, and is kept only when positive.
                                // Example: 10m + 0 + 1h20 - 1h = 30m.
                                TimeSpan breakTime = userShiftStat.LateArrivalHours + userShiftStat.EarlyDepatureHours + userShiftStat.BreakHours - totalBreakHours;
                                if (breakTime.TotalSeconds > 0)
                                {
                                    userShiftStat.UnproductiveHours = breakTime;
                                }
                                // Productive time removes the early arrival and late departure
                                // that fall outside the schedule from working time, clamped at
                                // zero.
                                userShiftStat.ProductiveHours = userShiftStat.WorkingHours - userShiftStat.EarlyArrivalHours - userShiftStat.LateDepatureHours;
                                if (userShiftStat.ProductiveHours.TotalSeconds < 0)
                                {
                                    userShiftStat.ProductiveHours = new TimeSpan(0, 0, 0);
                                }
                            }
                            else
                            {
                                userShiftStat.ProductiveHours = userShiftStat.WorkingHours;
                            }
                            if (minWorkTime != 0)
                            {
                                // Efficiency is productive time as a percentage of the minimum
                                // work time. Example: 25920 s against 28800 s gives 90. It is left
                                // at zero when no minimum is set.
                                userShiftStat.Efficiency = (float)(userShiftStat.ProductiveHours.TotalSeconds / minWorkTime) * 100f;
                            }

                            // Task totals are added into the day row. When a day has several
                            // tasks, their efficiencies are added up, not averaged.
                            userProductivity.BreakHours += userShiftStat.BreakHours;
                            userProductivity.WorkingHours += userShiftStat.WorkingHours;
                            userProductivity.WorkingHoursOverTime += userShiftStat.WorkingHoursOverTime;
                            userProductivity.LateArrivalHours += userShiftStat.LateArrivalHours;
                            userProductivity.EarlyArrivalHours += userShiftStat.EarlyArrivalHours;
                            userProductivity.LateDepatureHours += userShiftStat.LateDepatureHours;
                            userProductivity.EarlyDepatureHours += userShiftStat.EarlyDepatureHours;
                            userProductivity.UnproductiveHours += userShiftStat.UnproductiveHours;
                            userProductivity.ProductiveHours += userShiftStat.ProductiveHours;
                            userProductivity.Efficiency += userShiftStat.Efficiency;
                        }

                        userProductivity.StartDate = currentStart;
                        // currentEnd is the period end, not the day end, so in grouped modes every
                        // day row carries the period end minus one second.
                        userProductivity.EndDate = currentEnd.AddSeconds(-1);

                        // we will also set the user name/id to supress unpopulated data and minimalize data traffic
                        ModelConvertionHelper.CopyToProductivityDetailsView(userProductivity, currentUser);
                        currentUserStat.Add(userProductivity);
                        // move to next
                        currentStart = currentStart.AddDays(1);
                    }
                    // With no grouping, the day rows are returned as they are. Otherwise they are
                    // folded into a single row for the period.
                    if (groupBy == 0)
                    {
                        checkInOutStatsPerUser.AddRange(currentUserStat);
                    }
                    else
                    {
                        UserProductivityDetailsView shiftStatus = new UserProductivityDetailsView();
                        int nzDaysCounter = 0;
                        foreach (UserProductivityDetailsView individualStat in currentUserStat)
                        {
                            // Only days with working time count. The period efficiency is the
                            // average over those days. Example: 90, 100 and 80 give 90.
                            if (individualStat.WorkingHours.TotalSeconds > 0)
                            {
                                nzDaysCounter++;
                                shiftStatus.WorkingHours += individualStat.WorkingHours;
                                shiftStatus.WorkingHoursOverTime += individualStat.WorkingHoursOverTime;
                                shiftStatus.BreakHours += individualStat.BreakHours;
                                shiftStatus.LateArrivalHours += individualStat.LateArrivalHours;
                                shiftStatus.LateDepatureHours += individualStat.LateDepatureHours;
                                shiftStatus.UnproductiveHours += individualStat.UnproductiveHours;
                                shiftStatus.ProductiveHours += individualStat.ProductiveHours;
                                shiftStatus.EarlyArrivalHours += individualStat.EarlyArrivalHours;
                                shiftStatus.EarlyDepatureHours += individualStat.EarlyDepatureHours;
                                shiftStatus.Efficiency += individualStat.Efficiency;

                            }
                        }
                        if (currentUserStat.Count > 0)
                        {
                            // The first day row already holds the period start, and its end date
                            // is the period end minus one second, so it dates the whole period.
                            shiftStatus.StartDate = currentUserStat.First().StartDate;
                            shiftStatus.EndDate = currentUserStat.First().EndDate;
                            ModelConvertionHelper.CopyToProductivityDetailsView(shiftStatus, currentUser);
                        }
                        if (nzDaysCounter > 0)
                        {
                            shiftStatus.Efficiency = shiftStatus.Efficiency / nzDaysCounter;
                        }
                        checkInOutStatsPerUser.Add(shiftStatus);
                    }
                    // After the inner loop, currentStart has stepped past the period end in whole
                    // days. Resetting it to currentEnd stops the loop exactly at `to` for the
                    // whole-range grouping, even when `to` is not a whole number of days away.
                    currentStart = currentEnd;
                }

            }
            #endregion

            // The result holds rows for every reporting user in the order of the user list, and
            // within each user in period order.
            return checkInOutStatsPerUser;
        }
        #endregion
    }
}
