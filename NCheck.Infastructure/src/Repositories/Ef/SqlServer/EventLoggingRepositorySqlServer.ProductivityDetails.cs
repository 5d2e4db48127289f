/*
 * Computes per-user productivity figures from check-in and check-out rows over a time range,
 * either per day or rolled up per week, month or whole range. Rows for all users are loaded once;
 * then, for each user, the range is walked one period at a time and, inside each period, one day
 * at a time. Each day's rows are grouped per task instance. A first pass fills in missing check-in
 * or check-out times from the customer's missing-work-end setting and the current time, and a
 * second pass sums worked time, gaps, overtime and arrival and departure deviations. Day results
 * are returned as they are or folded into one view per period, and the fill-in pass writes into
 * the shared row objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// For days view use startDateTime, endDateTime parameter as time is included means timeTrackingType == 0, for weeks view timeTrackingType == 1 and for month view timeTrackingType == 2
        /// for other activities in the time range timeTrackingType == 3
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UserProductivityDetailsView> GetUserProductivityForTimeRange
            (long customerId, long languageId, long organizationGroupId, long organizationEntityId,
                long earlyArrivalLimitSeconds, long lateDepartureLimitSeconds,
                DateTime startDateTime, DateTime endDateTime, bool productiveFlag, int timeTrackingType)
        {
            // Rows for every user of the group and entity are read once here and filtered per user
            // below; the literal arguments are passed on as they stand.
            var checkQry = CheckInCheckOutQrySqlServer.ExecuteSelect(_connectionString, 1L, 2L, organizationGroupId,
                organizationEntityId, customerId, languageId, startDateTime, endDateTime, -1, -1);
            var productivityViewList = new List<UserProductivityDetailsView>();
            // These two TimeSpans later cap the credited early arrival and late departure.
            var workingStartTime = new TimeSpan(0, 0, (int)earlyArrivalLimitSeconds);
            var workingEndTime = new TimeSpan(0, 0, (int)lateDepartureLimitSeconds);
            // Stays at the enum's zero value when the customer has no setting, and Enum.TryParse
            // also leaves the default when the stored text, matched case-insensitively, does not
            // parse.
            var missingWorkedEndTimeCalculationMehtod = (MissingWorkedEndTimeCalculationMehtod)0;
            var userList = GetUsers(organizationEntityId, organizationGroupId);
            using (var ctx = CreateNcheckDbContext())
            {
                // The lookup matches the customer and the enum name used as the settings key;
                // FirstOrDefault takes one row if several match.
                var settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                var setting = ctx.SettingsSqlServers.FirstOrDefault(f => f.CustomerId == customerId && f.SettingsKey.Equals(settingsKey));
                if (setting != null)
                {
                    Enum.TryParse(setting.SettingsValue, true, out missingWorkedEndTimeCalculationMehtod);
                }
            }

            // Taken once, so every user and every row is compared against the same current time
            // when open check-outs are capped.
            var currentDateTime = DateTime.Now;
            foreach (var user in userList)
            {
                // GroupBy keeps this check-in order within each group, so lastView in the second
                // pass is the previous complete row by check-in time.
                var checkInoutOrderedData = checkQry.Where(w => w.UserId == user.UserId).OrderBy(o => o.CheckInTS);
                if (timeTrackingType == 1)
                {
                    // In week mode startDateTime is moved onto the corporate first day of week.
                    // startDateTime is a parameter that is reassigned here, so the shift is
                    // applied again for every user in the list; once it is on that day the
                    // shift is zero.
                    long corpLang = getFirstDayOfWeek(customerId, languageId);
                    // The start only ever moves back, to the latest corporate first day on or
                    // before it. For example, with corpLang 1 and a Wednesday (3) the start moves
                    // back 2 days, and with corpLang 5 it moves back 5 days to the Friday before.
                    if (corpLang < (long)startDateTime.DayOfWeek)
                        startDateTime = startDateTime.AddDays(corpLang - (long)startDateTime.DayOfWeek);
                    else
                        startDateTime = startDateTime.AddDays(-(((long)startDateTime.DayOfWeek - corpLang + 7) % 7));
                }
                else if (timeTrackingType == 2)
                {
                    // Month mode replaces startDateTime with what DateTimeUtil.MoveToMonthBegin
                    // returns for the customer's shift start period setting; like the week shift,
                    // this is repeated for each user on the already moved value.
                    startDateTime = DateTimeUtil.MoveToMonthBegin(getShiftStartPeriodDateSetting(customerId), startDateTime);
                }
                // Day mode (0) and range mode (3) start from startDateTime unchanged.
                var currentStart = startDateTime;
                while (currentStart < endDateTime)
                {
                    // walkEnd is the exclusive end of the current period: one day by default,
                    // seven days in week mode, one calendar month in month mode, and the whole
                    // remaining range in mode 3, which gives a single period.
                    var walkEnd = currentStart.AddDays(1);
                    if (timeTrackingType == 1)
                        walkEnd = currentStart.AddDays(7);
                    if (timeTrackingType == 2)
                        walkEnd = currentStart.AddMonths(1);
                    if (timeTrackingType == 3)
                        walkEnd = endDateTime;

                    // Collects one view per day of the current period; in day mode the inner loop
                    // runs once, so this list holds a single view.
                    var productivityViewListPerWeek = new List<UserProductivityDetailsView>();

                    // Walks day by day up to walkEnd even when that lies past endDateTime, so the
                    // last week or month is always walked in full.
                    while (currentStart < walkEnd)
                    {
                        // The rows of the task instances that start on this day (TaskStartSeconds holds the instance
                        // start), one group per instance (task and start).
                        var checkInoutPerDay =
                            checkInoutOrderedData.Where(
                                w => w.TaskStartSeconds.Date == currentStart.Date)
                                .GroupBy(g => new { g.TaskId, g.TaskStartSeconds });
                        // Day total for the user; every group's figures, efficiency included, are
                        // added into it, so a day with two task instances at 90 and 80 percent
                        // shows 170.
                        var userProductivityView = new UserProductivityDetailsView();
                        foreach (var checkInCheckOutGrpData in checkInoutPerDay)
                        {
                            // Per task-instance figures. The plan times, allowed break and minimum
                            // work time come from the last complete row seen in the second pass,
                            // while startTime and endTime become the earliest check-in and the
                            // latest check-out.
                            var userProductivityPerDayView = new UserProductivityDetailsView();
                            CheckInCheckOutHelperView lastView = null;
                            var startTime = DateTime.MinValue;
                            var endTime = DateTime.MinValue;
                            var planStartTime = DateTime.MinValue;
                            var planEndTime = DateTime.MinValue;
                            TimeSpan breakTime = new TimeSpan(0, 0, 0);
                            long workingTimeSeconds = 0;
                            // First pass: fills missing timestamps in place on the shared row
                            // objects, so later lookups in this group and the second pass see the
                            // filled values.
                            foreach (var checkInCheckOutView in checkInCheckOutGrpData)
                            {
                                // A missing check-in is filled only under the UseShiftEnd setting
                                // and only when the row has a check-out.
                                if (checkInCheckOutView.CheckInTS == null || checkInCheckOutView.CheckInTS == DateTime.MinValue)
                                {
                                    if (checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue
                                        && missingWorkedEndTimeCalculationMehtod == MissingWorkedEndTimeCalculationMehtod.UseShiftEnd)
                                    {
                                        // prevView is the earliest check-out among rows sharing
                                        // this row's LastEventLogId, and nextView is the earliest
                                        // check-in in the group.
                                        var prevView = checkInCheckOutGrpData.Where(w => w.CheckOutTS != null && w.LastEventLogId == checkInCheckOutView.LastEventLogId).OrderBy(o => o.CheckOutTS).ThenBy(o => o.LastEventLogId).FirstOrDefault();
                                        var nextView = checkInCheckOutGrpData.Where(w => w.CheckInTS != null).OrderBy(o => o.CheckInTS).FirstOrDefault();
                                        // Fills only when this row is the first check-out for its
                                        // LastEventLogId and the group's earliest check-in is
                                        // later than this check-out, or the group has none.
                                        if ((prevView == null || (prevView.CheckOutTS == checkInCheckOutView.CheckOutTS && prevView.LastEventLogId == checkInCheckOutView.LastEventLogId))
                                            && (nextView == null || nextView.CheckInTS > checkInCheckOutView.CheckOutTS))
                                        {
                                            var tna = checkInCheckOutView.TaskStartSeconds;
                                            // The check-in becomes the planned start time of day
                                            // on the check-out's date; for example, a 17:10
                                            // check-out on a task planned at 09:00 gets a 09:00
                                            // check-in on that same date.
                                            checkInCheckOutView.CheckInTS = ((DateTime)checkInCheckOutView.CheckOutTS).Date.AddSeconds(tna.TimeOfDay.TotalSeconds);
                                        }
                                    }

                                }
                                // A missing check-out is filled only for a row that has a
                                // check-in; rows still lacking either timestamp are ignored by the
                                // second pass.
                                if (checkInCheckOutView.CheckOutTS == null || checkInCheckOutView.CheckOutTS == DateTime.MinValue)
                                {
                                    if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                                    {
                                        // prevView is the group's row with the latest check-in;
                                        // nextView is, among rows sharing this FirstEventLogId,
                                        // the one with the latest check-out, with ties broken by
                                        // the highest LastEventLogId.
                                        var prevView = checkInCheckOutGrpData.Where(w => w.CheckInTS != null).OrderByDescending(o => o.CheckInTS).FirstOrDefault();
                                        var nextView = checkInCheckOutGrpData.Where(w => w.CheckInTS != null && w.FirstEventLogId == checkInCheckOutView.FirstEventLogId).OrderByDescending(o => o.CheckOutTS).ThenByDescending(o => o.LastEventLogId).FirstOrDefault();
                                        // The row is left unfilled when nextView differs from it
                                        // in check-in or FirstEventLogId, or when the
                                        // latest-check-in row does not have a check-out strictly
                                        // before this check-in.
                                        if ((nextView != null && (nextView.CheckInTS != checkInCheckOutView.CheckInTS || nextView.FirstEventLogId != checkInCheckOutView.FirstEventLogId)) || (prevView != null && !(prevView.CheckOutTS < checkInCheckOutView.CheckInTS)))
                                        {
                                            continue;
                                        }
                                        // Seconds since midnight of the planned instance start,
                                        // the form TaskHelper.IsSameInstance is given.
                                        var taskStartTime = (long)checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds;
                                        // When IsSameInstance holds for this check-in and the
                                        // current time, the check-out becomes the planned end
                                        // capped at now; a task planned at 08:00 for 28800 seconds
                                        // gets a 14:30 check-out when run at 14:30, and 16:00 when
                                        // run at 17:00.
                                        if (TaskHelper.IsSameInstance(taskStartTime,
                                                checkInCheckOutView.TaskSpanSeconds,
                                                (DateTime)checkInCheckOutView.CheckInTS, currentDateTime))
                                        {
                                            var calculatedCheckOutTime = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                            if (calculatedCheckOutTime > currentDateTime)
                                            {
                                                checkInCheckOutView.CheckOutTS = currentDateTime;
                                            }
                                            else
                                            {
                                                checkInCheckOutView.CheckOutTS = calculatedCheckOutTime;
                                            }
                                        }
                                        else if (missingWorkedEndTimeCalculationMehtod == MissingWorkedEndTimeCalculationMehtod.UseShiftEnd)
                                        {
                                            // Otherwise only the UseShiftEnd setting fills the
                                            // check-out, with the planned end and no cap at now;
                                            // under any other setting the row stays without a
                                            // check-out.
                                            checkInCheckOutView.CheckOutTS = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                        }
                                    }
                                }
                            }
                            // Second pass: only rows with both timestamps count, and they are
                            // visited in check-in order.
                            foreach (var checkInCheckOutView in checkInCheckOutGrpData)
                            {
                                if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue &&
                                    checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue)
                                {
                                    var checkInTime = (DateTime)checkInCheckOutView.CheckInTS;
                                    planStartTime = checkInCheckOutView.TaskStartSeconds;
                                    planEndTime = planStartTime.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                    var checkOutTime = (DateTime)checkInCheckOutView.CheckOutTS;
                                    if (!productiveFlag)
                                    {
                                        // In non-productive mode the allowed break is the planned
                                        // span minus the minimum work time; for example, 9 planned
                                        // hours with 8 required allow 1 hour, which is later
                                        // subtracted from the gaps.
                                        breakTime = planEndTime - planStartTime - new TimeSpan(0, 0, (int)checkInCheckOutView.MinWorkTimeSeconds);
                                    }
                                    // Taken from the last complete row; it is the base of the
                                    // efficiency and of the productive-mode departure figures.
                                    workingTimeSeconds = checkInCheckOutView.MinWorkTimeSeconds;
                                    // MinValue marks that no check-in or check-out has been seen
                                    // yet for this task instance.
                                    if ((startTime == DateTime.MinValue || startTime > (DateTime)checkInCheckOutView.CheckInTS))
                                        startTime = (DateTime)checkInCheckOutView.CheckInTS;
                                    if ((endTime == DateTime.MinValue || endTime < (DateTime)checkInCheckOutView.CheckOutTS))
                                        endTime = (DateTime)checkInCheckOutView.CheckOutTS;

                                    var timeSpan = checkOutTime - checkInTime;
                                    var timeDiff = new TimeSpan(0, 0, 0);
                                    // A gap counts as break only when this check-in is after the
                                    // previous complete row's check-out; overlapping or touching
                                    // rows add no break.
                                    if (lastView != null && lastView.CheckOutTS != null)
                                    {
                                        if (checkInTime > (DateTime)lastView.CheckOutTS)
                                        {
                                            timeDiff = (DateTime)checkInCheckOutView.CheckInTS - (DateTime)lastView.CheckOutTS;
                                        }
                                    }
                                    // Rows of zero or negative length add no work, break or
                                    // overtime.
                                    if (timeSpan.TotalSeconds > 0)
                                    {
                                        // The span is rebuilt from its hours, minutes and seconds
                                        // parts, so fractions of a second are dropped.
                                        userProductivityPerDayView.WorkingHours += new TimeSpan(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                                        userProductivityPerDayView.BreakHours += new TimeSpan(timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);

                                        //for consider over time 
                                        long overTimeSeconds = 0;
                                        // Required time is the minimum work time, or the planned
                                        // span when no minimum is set.
                                        var requiredWorkingHourSeconds = checkInCheckOutView.MinWorkTimeSeconds > 0
                                            ? checkInCheckOutView.MinWorkTimeSeconds
                                            : checkInCheckOutView.TaskSpanSeconds;
                                        // With no overtime window, overtime is the running worked
                                        // time of this task instance beyond the required time,
                                        // reassigned on each row rather than added; rows of 4 and
                                        // 5 hours against 8 required leave 1 hour.
                                        if (checkInCheckOutView.OTStartSeconds == 0)
                                        {
                                            overTimeSeconds =
                                                (long)(userProductivityPerDayView.WorkingHours.TotalSeconds -
                                                       requiredWorkingHourSeconds);
                                            overTimeSeconds = overTimeSeconds > 0 ? overTimeSeconds : 0;
                                            userProductivityPerDayView.WorkingHoursOverTime =
                                                TimeSpan.FromSeconds(overTimeSeconds);
                                        }
                                        else if (userProductivityPerDayView.WorkingHours.TotalSeconds >
                                                 requiredWorkingHourSeconds)
                                        {
                                            // With a window, overtime counts only once worked time
                                            // exceeds the required time. It is this row's overlap
                                            // with a window that starts OTStartSeconds after
                                            // midnight and lasts OTEndSeconds; a window at 64800
                                            // lasting 7200 (18:00 to 20:00) and a row from 13:00
                                            // to 19:30 add 1.5 hours.
                                            var otStartTime =
                                                currentStart.Date.AddSeconds(checkInCheckOutView.OTStartSeconds);
                                            var otEndTime =
                                                otStartTime.AddSeconds(checkInCheckOutView.OTEndSeconds);
                                            if (checkOutTime > otStartTime)
                                            {
                                                var otEndCalculationTime = (otEndTime < checkOutTime ? otEndTime : checkOutTime);
                                                var otStartCalculationTime = (otStartTime > checkInTime ? otStartTime : checkInTime);
                                                if (otEndCalculationTime > otStartCalculationTime)
                                                {
                                                    overTimeSeconds =
                                                        (long)
                                                        (otEndCalculationTime - otStartCalculationTime).TotalSeconds;
                                                    overTimeSeconds = overTimeSeconds > 0 ? overTimeSeconds : 0;
                                                    userProductivityPerDayView.WorkingHoursOverTime +=
                                                        TimeSpan.FromSeconds(overTimeSeconds);
                                                }
                                            }
                                        }
                                    }
                                    else
                                        userProductivityPerDayView.WorkingHours += new TimeSpan(0, 0, 0);
                                    // Only complete rows become lastView, so gaps are measured
                                    // between complete rows.
                                    lastView = checkInCheckOutView;
                                }
                            }
                            // Positive when the first check-in is before the plan start, floored
                            // at zero; in a group with no complete row all these times stay
                            // MinValue, so every deviation below comes out zero.
                            var earlyArrivalHours = planStartTime - startTime;
                            if (earlyArrivalHours.TotalSeconds < 0) earlyArrivalHours = new TimeSpan(0, 0, 0);

                            // Late and early arrival exclude each other, and the early part is
                            // capped at earlyArrivalLimitSeconds; 45 minutes early with an
                            // 1800-second limit counts as 30 minutes.
                            if (!productiveFlag)
                            {
                                if (planStartTime < startTime)
                                {
                                    userProductivityPerDayView.LateArrivalHours = startTime - planStartTime;
                                }
                                else
                                {
                                    userProductivityPerDayView.EarlyArrivalHours = earlyArrivalHours;

                                    if (userProductivityPerDayView.EarlyArrivalHours > workingStartTime)
                                        userProductivityPerDayView.EarlyArrivalHours = workingStartTime;
                                }
                            }
                            if (!productiveFlag)
                            {
                                // Late departure is capped at lateDepartureLimitSeconds, while an
                                // early departure counts the full time from the last check-out to
                                // the planned end.
                                if (planEndTime < endTime)
                                {
                                    userProductivityPerDayView.LateDepatureHours = endTime - planEndTime;
                                    if (userProductivityPerDayView.LateDepatureHours > workingEndTime)
                                        userProductivityPerDayView.LateDepatureHours = workingEndTime;
                                }
                                else
                                {
                                    userProductivityPerDayView.EarlyDepatureHours = planEndTime - endTime;
                                }
                            }
                            else
                            {
                                // Productive mode compares worked time with the minimum work time
                                // instead of the plan times: a shortfall is an early departure and
                                // an excess moves to late departure, so 8.5 worked hours against 8
                                // required give 30 minutes of late departure.
                                userProductivityPerDayView.EarlyDepatureHours =
                                    TimeSpan.FromSeconds(workingTimeSeconds) - userProductivityPerDayView.WorkingHours;
                                if (userProductivityPerDayView.EarlyDepatureHours.TotalSeconds < 0)
                                {
                                    userProductivityPerDayView.LateDepatureHours = TimeSpan.FromSeconds((long)(userProductivityPerDayView.EarlyDepatureHours.TotalSeconds * -1));
                                    userProductivityPerDayView.EarlyDepatureHours = TimeSpan.FromSeconds(0);
                                }
                            }
                            if (!productiveFlag)
                            {
                                // Unproductive time is late arrival plus early departure plus
                                // gaps, less the allowed break, and is kept only when positive; 10
                                // minutes late and 70 minutes of gaps with a 60-minute allowance
                                // give 20 minutes.
                                var unproductiveHours = userProductivityPerDayView.LateArrivalHours +
                                                        userProductivityPerDayView.EarlyDepatureHours +
                                                        userProductivityPerDayView.BreakHours - breakTime;
                                if (unproductiveHours.TotalSeconds > 0)
                                    userProductivityPerDayView.UnproductiveHours = unproductiveHours;
                                // Productive time leaves out the credited early arrival and late
                                // departure and is floored at zero.
                                userProductivityPerDayView.ProductiveHours = userProductivityPerDayView.WorkingHours
                                                                             - userProductivityPerDayView.EarlyArrivalHours -
                                                                             userProductivityPerDayView.LateDepatureHours;
                                if (userProductivityPerDayView.ProductiveHours.TotalSeconds < 0)
                                    userProductivityPerDayView.ProductiveHours = new TimeSpan(0, 0, 0);
                            }
                            else
                            {
                                // In productive mode all worked time counts as productive.
                                userProductivityPerDayView.ProductiveHours = userProductivityPerDayView.WorkingHours;
                            }

                            // Efficiency is a percentage of the minimum work time and stays zero
                            // when that is zero; 7.5 productive hours against 28800 seconds give
                            // 93.75.
                            if (workingTimeSeconds != 0)
                                userProductivityPerDayView.Efficiency = (float)(userProductivityPerDayView.ProductiveHours.TotalSeconds / workingTimeSeconds) * 100;

                            userProductivityView.BreakHours += userProductivityPerDayView.BreakHours;
                            userProductivityView.WorkingHours += userProductivityPerDayView.WorkingHours;
                            userProductivityView.WorkingHoursOverTime +=
                                userProductivityPerDayView.WorkingHoursOverTime;
                            userProductivityView.LateArrivalHours += userProductivityPerDayView.LateArrivalHours;
                            userProductivityView.EarlyArrivalHours += userProductivityPerDayView.EarlyArrivalHours;
                            userProductivityView.LateDepatureHours += userProductivityPerDayView.LateDepatureHours;
                            userProductivityView.EarlyDepatureHours += userProductivityPerDayView.EarlyDepatureHours;
                            userProductivityView.UnproductiveHours += userProductivityPerDayView.UnproductiveHours;
                            userProductivityView.ProductiveHours += userProductivityPerDayView.ProductiveHours;
                            userProductivityView.Efficiency += userProductivityPerDayView.Efficiency;
                        }
                        // A view is added for every day, including days without rows, which then
                        // hold zeros.
                        userProductivityView.StartDate = currentStart;
                        // EndDate is one second before walkEnd, so in week, month and range mode
                        // every day view carries the period's end rather than the day's end.
                        userProductivityView.EndDate = walkEnd.AddSeconds(-1);
                        ModelConvertionHelperSql.CopyUser(userProductivityView, user);
                        productivityViewListPerWeek.Add(userProductivityView);

                        currentStart = currentStart.AddDays(1);
                    }
                    // Day mode returns the day views directly; the other modes fold each period
                    // into one view.
                    if (timeTrackingType == 0)
                    {
                        productivityViewList.AddRange(productivityViewListPerWeek);
                    }
                    else
                    {
                        var usrproductivityParent = new UserProductivityDetailsView();
                        int count = 0;
                        foreach (var view in productivityViewListPerWeek)
                        {
                            // Only days with worked time are summed and counted, so empty days
                            // neither add to the totals nor lower the average efficiency.
                            if (view.WorkingHours.TotalSeconds > 0)
                            {
                                count++;
                                usrproductivityParent.WorkingHours += view.WorkingHours;
                                usrproductivityParent.WorkingHoursOverTime += view.WorkingHoursOverTime;
                                usrproductivityParent.BreakHours += view.BreakHours;
                                usrproductivityParent.LateArrivalHours += view.LateArrivalHours;
                                usrproductivityParent.LateDepatureHours += view.LateDepatureHours;
                                usrproductivityParent.UnproductiveHours += view.UnproductiveHours;
                                usrproductivityParent.ProductiveHours += view.ProductiveHours;
                                usrproductivityParent.EarlyArrivalHours += view.EarlyArrivalHours;
                                usrproductivityParent.EarlyDepatureHours += view.EarlyDepatureHours;
                                usrproductivityParent.Efficiency += view.Efficiency;
                            }
                        }
                        if (productivityViewListPerWeek.Count > 0)
                        {
                            // The parent takes its dates from the first day view, whose StartDate
                            // is the period start and whose EndDate is already the period end.
                            usrproductivityParent.StartDate = productivityViewListPerWeek.First().StartDate;
                            usrproductivityParent.EndDate = productivityViewListPerWeek.First().EndDate;
                            ModelConvertionHelperSql.CopyUser(usrproductivityParent, user);
                        }

                        // Efficiency is averaged over the counted days while every other figure
                        // stays a total; days at 90 and 80 percent plus an empty day give 85.
                        if (count > 0)//avoid dividing by 0
                            usrproductivityParent.Efficiency = usrproductivityParent.Efficiency / count;

                        // A parent view is added for each period even when no day in it has worked
                        // time.
                        productivityViewList.Add(usrproductivityParent);
                    }
                    // Realigns to the period end; in range mode walkEnd is endDateTime, so the
                    // outer loop stops after one period.
                    currentStart = walkEnd;
                }
            }
            // Holds, per user in GetUsers order, either one view per day or one view per period.
            return productivityViewList;
        }
    }
}
