/*
 * Builds working-time summaries, one per day window from startTime to endTime, for each user that
 * GetUsers returns for the role and location. All check-in/check-out rows for the range are loaded
 * once. The customer's missing-end-time setting decides whether absent timestamps are filled from
 * the scheduled shift. Each day's rows are grouped into shifts. A first pass fills open ends on
 * the rows, and a second pass totals worked time, overtime and time outside the schedule; that
 * outside time is subtracted before the shift is capped, and shift totals are summed into the
 * day's view.
 */
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// The JIT never inlines this method, so it keeps its own frame in stack traces and
        /// profiles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UserWorkingDetailsView> CalculateUsersWorkingDetails(long customerId, long userId, long locationId, 
            long roleID, DateTime startTime, DateTime endTime)
        {
            // One query fetches the rows for the customer, user, location, role and range; all
            // per-user and per-day filtering below runs in memory on this result.
            var allCheckIn = CheckInCheckOutQry.ExecuteSelect(EventLoggingRepository._connectionString, (long)NCheckDefaultEvents.CheckIn, (long)NCheckDefaultEvents.CheckOut, locationId, roleID, customerId, userId, startTime, endTime, -1, -1);
            var usersWorkingDetails = new List<UserWorkingDetailsView>();
            // UseShiftEnd applies unless the customer has a setting for this key, whose value is
            // parsed ignoring case.
            MissingWorkedEndTimeCalculationMehtod missingWorkedEndTimeCalculationMethod = Core.Model.MissingWorkedEndTimeCalculationMehtod.UseShiftEnd;
            List<User> users = new List<User>();
            using (var dbCtx = GetDbContext())
            {
                users = this.GetUsers(roleID, locationId);
                var settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                // If several settings match the customer and key, the first one returned is used.
                var setting = dbCtx.Settings.FirstOrDefault(f => f.CustomerId == customerId && f.SettingsKey.Equals(settingsKey));
                if (setting != null)
                    Enum.TryParse(setting.SettingsValue, true, out missingWorkedEndTimeCalculationMethod);
            }

            // Read once, so every open interval closed in this call is capped at the same moment.
            var updateTime = DateTime.Now;

            // CALCULATE WORKING HOURS FOR EACH USER IN THIS DATE RANGE
            foreach (var user in users)
            {
                // Deferred query, so it is re-filtered and re-sorted for each day of the loop
                // below.
                var filteredCheckIn = allCheckIn.Where(f => f.UserId == user.UserId).OrderBy(c => c.CheckInTS);
                var currentStart = startTime;
                // Inclusive of endTime and stepping whole days from startTime's time of day, so a
                // user gets an entry for every window, with zero totals when no row falls in it.
                while (currentStart <= endTime)
                {
                    var nextDayStart = currentStart.AddDays(1);
                    // An event belongs to a day if either its check-in or its check-out falls
                    // inside it. A shift crossing midnight can therefore appear on both days. Rows
                    // are grouped by TaskId, and each group is one shift.
                    var query = filteredCheckIn.Where(h => (h.CheckInTS >= currentStart && h.CheckInTS < nextDayStart) || (h.CheckOutTS >= currentStart && h.CheckOutTS < nextDayStart)).GroupBy(g => g.TaskId);
                    // dailyDetails sums all shifts of the day; day holds the totals of one shift.
                    var dailyDetails = new UserWorkingDetailsView();
                    foreach (var shift in query)
                    {
                        var day = new UserWorkingDetailsView();
                        foreach (var cci in shift)
                        {
                            // First pass fills missing timestamps by setting them on the rows
                            // themselves, so later lookups in the same shift see the filled
                            // values.
                            if (cci.CheckInTS == null || cci.CheckInTS == DateTime.MinValue)
                            {
                                if (cci.CheckOutTS != null && cci.CheckOutTS != DateTime.MinValue && missingWorkedEndTimeCalculationMethod == MissingWorkedEndTimeCalculationMehtod.UseShiftEnd)
                                {
                                    // prevCheckIn is the earliest check-in row with the lowest
                                    // LastEventLogId on ties; nextCheckIn is also the earliest,
                                    // without the tie break.
                                    var prevCheckIn = shift.Where(s => s.CheckInTS != null && s.CheckInTS != DateTime.MinValue).OrderBy(s => s.CheckInTS).ThenBy(s => s.LastEventLogId).FirstOrDefault();
                                    var nextCheckIn = shift.Where(s => s.CheckInTS != null && s.CheckInTS != DateTime.MinValue).OrderBy(s => s.CheckInTS).FirstOrDefault();
                                    // True when no row has a check-in, or the earliest one carries
                                    // this same check-out time and LastEventLogId; the next line
                                    // also needs that earliest check-in to be later than this
                                    // check-out.
                                    var isFirstCheckOut = prevCheckIn == null || (prevCheckIn.CheckOutTS == cci.CheckOutTS && prevCheckIn.LastEventLogId == cci.LastEventLogId);
                                    var isBeforeNextCheckIn = nextCheckIn == null || nextCheckIn.CheckInTS > cci.CheckOutTS;
                                    // The synthetic check-in is the check-out's date at the task
                                    // start's time of day; e.g. a check-out at 17:30 with
                                    // TaskStartSeconds at 09:00 gets a check-in at 09:00 that day.
                                    if (isFirstCheckOut && isBeforeNextCheckIn)
                                        cci.CheckInTS = cci.CheckOutTS.Value.Date.AddSeconds(cci.TaskStartSeconds.TimeOfDay.TotalSeconds);
                                }
                            }

                            // Rows that already have a check-out need nothing more; from here only
                            // open check-ins are handled.
                            if (cci.CheckOutTS != null && cci.CheckOutTS != DateTime.MinValue)
                                continue;
                            if (cci.CheckInTS != null && cci.CheckInTS != DateTime.MinValue)
                            {
                                var prevCheckOut = shift.Where(s => s.CheckOutTS != null && s.CheckOutTS != DateTime.MinValue).OrderByDescending(s => s.CheckOutTS).FirstOrDefault();
                                var nextCheckIn = shift.Where(s => s.CheckInTS != null && s.CheckInTS != DateTime.MinValue).OrderByDescending(s => s.CheckInTS).ThenByDescending(s => s.FirstEventLogId).FirstOrDefault();
                                // Only the shift's latest check-in (highest FirstEventLogId on
                                // ties) is closed, and only if every check-out in the shift is
                                // earlier; other open rows stay open and the totals ignore them.
                                if (nextCheckIn != null && (nextCheckIn.CheckInTS != cci.CheckInTS || nextCheckIn.FirstEventLogId != cci.FirstEventLogId))
                                    continue;
                                else if (prevCheckOut != null && !(prevCheckOut.CheckOutTS < cci.CheckInTS))
                                    continue;

                                // When TaskHelper.IsSameInstance returns true, the check-out is
                                // the scheduled end (TaskStartSeconds plus TaskSpanSeconds) capped
                                // at updateTime, e.g. a 09:00 start with an 8 hour span read at
                                // 14:00 closes at 14:00; otherwise UseShiftEnd uses the scheduled
                                // end uncapped and any other method leaves the row open.
                                if (TaskHelper.IsSameInstance((long)cci.TaskStartSeconds.TimeOfDay.TotalSeconds, cci.TaskSpanSeconds, cci.CheckInTS.Value, updateTime))
                                {
                                    var checkOut = cci.TaskStartSeconds.AddSeconds(cci.TaskSpanSeconds);
                                    if (checkOut > updateTime)
                                        cci.CheckOutTS = updateTime;
                                    else
                                        cci.CheckOutTS = checkOut;
                                }
                                else if (missingWorkedEndTimeCalculationMethod == MissingWorkedEndTimeCalculationMehtod.UseShiftEnd)
                                    cci.CheckOutTS = cci.TaskStartSeconds.AddSeconds(cci.TaskSpanSeconds);
                            }
                        }

                        // Second pass; totalBreakTime collects time worked outside the schedule,
                        // and minusFourHour ends as the cap from the last row with positive work.
                        var totalBreakTime = new TimeSpan(0, 0, 0);
                        var minusFourHour = (long)0;
                        foreach (var cci in shift)
                        {
                            if (cci.CheckInTS != null && cci.CheckInTS != DateTime.MinValue && cci.CheckOutTS != null && cci.CheckOutTS != DateTime.MinValue)
                            {
                                var checkInOverlap = cci.CheckInTS.Value;
                                var checkOutOverlap = cci.CheckOutTS.Value;

                                // taskStart and taskEnd both hold the scheduled end; taskStartEnd
                                // holds the scheduled start.
                                var taskStart = cci.TaskStartSeconds.AddSeconds(cci.TaskSpanSeconds);
                                var taskEnd = taskStart;
                                var taskStartEnd = cci.TaskStartSeconds;

                                var actualWork = checkOutOverlap - checkInOverlap;

                                if (actualWork.TotalSeconds > 0)
                                {
                                    // Rebuilding the TimeSpan from Days, Hours, Minutes and
                                    // Seconds drops fractional seconds, so each interval adds
                                    // whole seconds only.
                                    day.WorkingHours += new TimeSpan(actualWork.Days, actualWork.Hours, actualWork.Minutes, actualWork.Seconds);

                                    var overTimeInSeconds = (long)0;
                                    // The cap is MinWorkTimeSeconds when positive, else the task
                                    // span, and is reassigned for each row.
                                    minusFourHour = cci.MinWorkTimeSeconds > 0 ? cci.MinWorkTimeSeconds : cci.TaskSpanSeconds;
                                    // With no overtime window (OTStartSeconds is 0), overtime is
                                    // the running total of the shift so far minus the cap and
                                    // minus the overtime already counted for the shift.
                                    // Otherwise it is the part of this interval that falls inside
                                    // the window. The window runs from OTStartSeconds past
                                    // midnight of the current day for OTEndSeconds seconds.
                                    if (cci.OTStartSeconds == 0)
                                    {
                                        // E.g. with a cap of 28800, rows of 6h then 3h give 21600
                                        // - 28800 - 0, clamped to 0, then 32400 - 28800 - 0 =
                                        // 3600; these totals are taken before breaks are removed.
                                        overTimeInSeconds = (long)(day.WorkingHours.TotalSeconds - minusFourHour - day.WorkingHoursOverTime.TotalSeconds);
                                    }
                                    else
                                    {
                                        // E.g. OTStartSeconds 64800 and OTEndSeconds 7200 give a
                                        // window from 18:00 to 20:00; an interval from 16:00 to
                                        // 19:00 overlaps it for 3600 seconds. OTEndSeconds is a
                                        // length, not an end time.
                                        var otStart = currentStart.Date.AddSeconds(cci.OTStartSeconds);
                                        var otEnd = otStart.AddSeconds(cci.OTEndSeconds);
                                        if (checkOutOverlap > otStart)
                                        {
                                            var checkOutOTOverlap = otEnd < checkOutOverlap ? otEnd : checkOutOverlap;
                                            var checkInOTOverlap = otStart > checkInOverlap ? otStart : checkInOverlap;
                                            if (checkOutOTOverlap > checkInOTOverlap)
                                            {
                                                overTimeInSeconds = (long)(checkOutOTOverlap - checkInOTOverlap).TotalSeconds;
                                            }
                                        }
                                    }

                                    // Time after the scheduled end, and below time before the
                                    // scheduled start, counts as break; e.g. schedule 09:00 to
                                    // 17:00 with work 08:30 to 17:45 gives 9h15 worked, 1h15
                                    // break, 8h left.
                                    if (checkOutOverlap > taskEnd)
                                    {
                                        var breakStart = checkInOverlap > taskEnd ? checkInOverlap : taskEnd;
                                        var actualBreakTime = checkOutOverlap - breakStart;
                                        totalBreakTime += new TimeSpan(actualBreakTime.Days, actualBreakTime.Hours, actualBreakTime.Minutes, actualBreakTime.Seconds);
                                    }

                                    if (taskStartEnd > checkInOverlap)
                                    {
                                        var lunchStart = taskStartEnd > checkOutOverlap ? checkOutOverlap : taskStartEnd;
                                        var actualLunchTime = lunchStart - checkInOverlap;
                                        totalBreakTime += new TimeSpan(actualLunchTime.Days, actualLunchTime.Hours, actualLunchTime.Minutes, actualLunchTime.Seconds);
                                    }

                                    // Negative overtime, from the running-total formula or from no
                                    // overlap, is clamped to zero before it is added.
                                    overTimeInSeconds = overTimeInSeconds > 0 ? overTimeInSeconds : 0;
                                    day.WorkingHoursOverTime += TimeSpan.FromSeconds(overTimeInSeconds);
                                }
                                else
                                {
                                    // A zero or negative interval adds no work, overtime or break.
                                    day.WorkingHours += new TimeSpan(0, 0, 0);
                                    day.WorkingHoursOverTime += new TimeSpan(0, 0, 0);
                                }
                            }
                        }

                        if (totalBreakTime.TotalSeconds > 0)
                        {
                            // Breaks come off only after all rows are summed, so the overtime
                            // above was computed on the unreduced totals.
                            day.WorkingHours -= totalBreakTime;
                        }

                        // E.g. 9h left after breaks with a cap of 28800 loses 3600 seconds and
                        // ends at 8h; a shift with no positive interval keeps a cap of 0 and is
                        // not capped. Overtime is not reduced here.
                        if (minusFourHour > 0)
                        {
                            if(day.WorkingHours.TotalSeconds > minusFourHour)
                            {
                                day.WorkingHours -= new TimeSpan(0, 0, (int)(day.WorkingHours.TotalSeconds - minusFourHour));
                            }
                        }

                        dailyDetails.WorkingHours += day.WorkingHours;
                        dailyDetails.WorkingHoursOverTime += day.WorkingHoursOverTime;
                        // GroupBy yields each TaskId once and dailyDetails is new for each day, so
                        // these Add calls get each key once.
                        dailyDetails.WorkTimeByShift.Add(shift.Key, day.WorkingHours);
                        dailyDetails.OtByShift.Add(shift.Key, day.WorkingHoursOverTime);
                    }

                    // The window runs from currentStart to one second before the next window
                    // starts.
                    dailyDetails.StartDate = currentStart;
                    dailyDetails.EndDate = nextDayStart.AddSeconds(-1);
                    // Hours as a number rounded to two places; e.g. 8h 15m 36s gives 8 + 936/3600
                    // = 8.26.
                    dailyDetails.WorkingHoursDecimal = Math.Round(dailyDetails.WorkingHours.Days * 24 + dailyDetails.WorkingHours.Hours + (dailyDetails.WorkingHours.Minutes * 60 + dailyDetails.WorkingHours.Seconds) / 3600.0, 2);
                    dailyDetails.WorkingHoursOverTimeDecimal = Math.Round(dailyDetails.WorkingHoursOverTime.Days * 24 + dailyDetails.WorkingHoursOverTime.Hours + (dailyDetails.WorkingHoursOverTime.Minutes * 60 + dailyDetails.WorkingHoursOverTime.Seconds) / 3600.0, 2);

                    // The finished day view and the user go to
                    // ModelConvertionHelper.CopyToWorkingHoursDetailView before the view is
                    // stored.
                    ModelConvertionHelper.CopyToWorkingHoursDetailView(dailyDetails, user);
                    usersWorkingDetails.Add(dailyDetails);
                    currentStart = nextDayStart;
                }
            }
            // Entries come per user in GetUsers order, and within a user in day order.
            return usersWorkingDetails;
        }
    }
}
