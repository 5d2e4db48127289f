/*
 * Builds daily work-sheet reports from check-in/check-out events. For each user and each day in
 * the range, it groups that day's events by task, fills in a missing check-in or check-out
 * according to a per-customer setting, and works out worked time and overtime for each shift. A
 * shift the user has on a day without events still gets a zero-hour row. Each user's rows are
 * gathered into a wrapper with totals, and the public overloads build the whole report before any
 * Skip/Take paging.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Returns one wrapper per user that has at least one row. The event rows are changed in
        /// place as missing times are filled, so later steps in the same call see the filled
        /// values.
        /// </summary>
        private List<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Events for the whole range and all matching users are read once, then filtered per
            // user and per day in memory.
            List<CheckInCheckOutHelperView> checkInCheckOutViews = CheckInCheckOutQry.ExecuteSelect(_connectionString, 1L, 2L, userId, userGroupId, customerId, taskId, start, end, -1, -1);
            // Used when the customer has no stored setting for how a missing end time is
            // calculated.
            MissingWorkedEndTimeCalculationMehtod missingCaculationMethodSetting = MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan;

            List<User> users = new List<User>();
            using (NCheckDbContext dbContext = GetDbContext())
            {
                users = GetUsers(userGroupId, userId);

                string settingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString();
                Setting setting = dbContext.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey.Equals(settingsKey));
                if (setting != null)
                {
                    // Parsing ignores case. If the stored text does not parse, TryParse sets the
                    // out value to the enum's default value, not to the TaskTimeSpan preset.
                    Enum.TryParse(setting.SettingsValue, true, out missingCaculationMethodSetting);
                }
            }
            // Read once, so every open shift in this call is closed against the same instant.
            DateTime currentTime = DateTime.Now;
            List<UserWorkSheetDetailsViewDataWrapper> userWorkSheetDetailsViewDataWrappers = new List<UserWorkSheetDetailsViewDataWrapper>();
            foreach (User user1 in users)
            {
                TimeSpan totalWorked = new TimeSpan(0, 0, 0);
                TimeSpan totalOvertime = new TimeSpan(0, 0, 0);
                UserWorkSheetDetailsViewDataWrapper userWorkSheetDetailsViewDataWrapper = new UserWorkSheetDetailsViewDataWrapper();
                List<UserWorkSheetDetailsView> userWorkSheetDetailsViewCollection = new List<UserWorkSheetDetailsView>();
                // This is a deferred query, so it is evaluated again over the shared event list on
                // every day of the loop below.
                IOrderedEnumerable<CheckInCheckOutHelperView> shiftGroups = checkInCheckOutViews.Where(x => x.UserId == user1.UserId).OrderBy(x => x.CheckInTS);
                DateTime currentStart = start;
                // The loop includes the end day. Each step adds one day and keeps the start's time
                // of day, while event matching compares only the dates.
                while (currentStart <= end)
                {
                    DateTime nextDayStart = currentStart.AddDays(1);
                    // Events are assigned to a day by check-in date, or by check-out date when the
                    // check-in is missing, then grouped per shift (TaskId).
                    IEnumerable<IGrouping<long, CheckInCheckOutHelperView>> shifts = shiftGroups.Where(x => (x.CheckInTS ?? x.CheckOutTS)?.Date == currentStart.Date).GroupBy(x => x.TaskId);
                    UserWorkSheetDetailsView userWorkSheetDetailsView = new UserWorkSheetDetailsView();
                    // This shift list holds the user's shifts for the day. Each shift is removed
                    // once it matches an event group, and those still left afterwards become
                    // zero-hour rows.
                    var shiftList = CheckInCheckOutQry.ExecuteSelectInShift(_connectionString, user1.UserId, currentStart);
                    var shiftListCopy = shiftList?.Where(x => x != null).ToList();
                    // we are listing only a specific shift, remove every shift else from list
                    if (taskId != -1)
                    {
                        shiftListCopy = shiftListCopy?.Where(x => x.ShiftId == taskId).ToList();
                    }
                    foreach (var shiftGrp in shifts)
                    {
                        //remove the already processed shift,which available in sqllite database
                        ShiftSelectionQryResult existShift = shiftListCopy?.FirstOrDefault(x => x.ShiftId == shiftGrp.Key);
                        // The shift is removed before the time checks, so a group later skipped
                        // for non-positive time yields no row at all, not even a zero row.
                        if (existShift != null)
                        {
                            shiftListCopy.Remove(existShift);
                        }

                        UserWorkSheetDetailsView userWorkSheetDetailsView1 = new UserWorkSheetDetailsView();
                        foreach (CheckInCheckOutHelperView checkInCheckOutView in shiftGrp)
                        {
                            // A check-in counts as missing when it is null or DateTime.MinValue.
                            // It is filled only under the TaskTimeSpan method and only when a
                            // check-out exists.
                            if (checkInCheckOutView.CheckInTS == null || checkInCheckOutView.CheckInTS == DateTime.MinValue)
                            {
                                if ((checkInCheckOutView.CheckOutTS != null && checkInCheckOutView.CheckOutTS != DateTime.MinValue) && missingCaculationMethodSetting == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                                {
                                    CheckInCheckOutHelperView views = shiftGrp.Where(x => x.CheckOutTS != null).OrderBy(x => x.CheckOutTS).ThenBy(x => x.LastEventLogId).FirstOrDefault();
                                    CheckInCheckOutHelperView views1 = shiftGrp.OrderBy(x => x.CheckInTS).FirstOrDefault();

                                    // The check-in is filled only when this row holds the group's
                                    // earliest check-out (ties broken by LastEventLogId) and the
                                    // group's first row by check-in starts after this check-out.
                                    // In every other case the row is left unchanged.
                                    if ((views != null && !(views.CheckOutTS == checkInCheckOutView.CheckOutTS && views.LastEventLogId == checkInCheckOutView.LastEventLogId)) || (views1 != null && !(views1.CheckInTS > checkInCheckOutView.CheckOutTS)))
                                    {
                                    }
                                    else
                                    {
                                        // The check-out's date plus the task start's time of day.
                                        // For example, a check-out at 17:30 with a task start at
                                        // 08:00 gives a check-in at 08:00 on that same date.
                                        checkInCheckOutView.CheckInTS = checkInCheckOutView.CheckOutTS.Value.Date.AddSeconds(checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds);
                                    }

                                }
                            }
                            // A missing check-out is filled only for the group's latest check-in
                            // (ties broken by FirstEventLogId), and only when no recorded
                            // check-out is at or after that check-in.
                            if (checkInCheckOutView.CheckOutTS == null || checkInCheckOutView.CheckOutTS == DateTime.MinValue)
                            {
                                if (checkInCheckOutView.CheckInTS != null && checkInCheckOutView.CheckInTS != DateTime.MinValue)
                                {
                                    CheckInCheckOutHelperView views = shiftGrp.Where(x => x.CheckInTS != null).OrderByDescending(x => x.CheckInTS).ThenByDescending(x => x.FirstEventLogId).FirstOrDefault();
                                    CheckInCheckOutHelperView views1 = shiftGrp.Where(x => x.CheckOutTS != null).OrderByDescending(x => x.CheckOutTS).FirstOrDefault();

                                    if ((views != null && !(views.CheckInTS == checkInCheckOutView.CheckInTS && views.FirstEventLogId == checkInCheckOutView.FirstEventLogId)) || (views1 != null && !(views1.CheckOutTS < checkInCheckOutView.CheckInTS)))
                                    {
                                        // This only skips filling for this row. The row still
                                        // counts in the group's earliest check-in and latest
                                        // check-out below.
                                        continue;
                                    }

                                    long totalSeconds = (long)checkInCheckOutView.TaskStartSeconds.TimeOfDay.TotalSeconds;
                                    long taskSpanSeconds = checkInCheckOutView.TaskSpanSeconds;

                                    // When TaskHelper.IsSameInstance returns true for the task
                                    // start seconds, task span, check-in and current time, the
                                    // check-out is capped at the current time. Otherwise it is set
                                    // only under the TaskTimeSpan method.
                                    if (TaskHelper.IsSameInstance(totalSeconds, taskSpanSeconds, checkInCheckOutView.CheckInTS.Value, currentTime))
                                    {
                                        DateTime totalTime =
                                            checkInCheckOutView.TaskStartSeconds.AddSeconds(
                                                checkInCheckOutView.TaskSpanSeconds);
                                        // Uses the earlier of the task end and now. For a task
                                        // from 08:00 lasting 8 hours checked at 14:10, the
                                        // check-out becomes 14:10.
                                        if (totalTime > currentTime)
                                        {
                                            checkInCheckOutView.CheckOutTS = currentTime;
                                        }
                                        else
                                        {
                                            checkInCheckOutView.CheckOutTS = totalTime;
                                        }

                                    }
                                    else
                                    {
                                        if (missingCaculationMethodSetting == MissingWorkedEndTimeCalculationMehtod.TaskTimeSpan)
                                        {
                                            checkInCheckOutView.CheckOutTS = checkInCheckOutView.TaskStartSeconds.AddSeconds(checkInCheckOutView.TaskSpanSeconds);
                                        }

                                    }
                                }
                            }
                        }

                        // Nulls sort first in OrderBy, and Convert.ToDateTime turns a null into
                        // DateTime.MinValue. Check-outs use descending order, so nulls come last
                        // there.
                        DateTime checkIn = Convert.ToDateTime(shiftGrp.OrderBy(x => x.CheckInTS).First().CheckInTS);
                        DateTime checkOut = Convert.ToDateTime(shiftGrp.OrderByDescending(x => x.CheckOutTS).First().CheckOutTS);
                        // The earliest task start and the smallest span are taken separately, so
                        // they may come from different rows of the group.
                        DateTime taskStartTime = Convert.ToDateTime(shiftGrp.OrderBy(x => x.TaskStartSeconds).First().TaskStartSeconds);
                        DateTime taskEndTime = taskStartTime.AddSeconds(shiftGrp.OrderBy(x => x.TaskSpanSeconds).First().TaskSpanSeconds);

                        TimeSpan t = checkOut - checkIn;
                        TimeSpan overTime = new TimeSpan(0, 0, 0);
                        // A group whose latest check-out is not after its earliest check-in is
                        // dropped, with no row and nothing added to the totals.
                        if (t.TotalHours <= 0)
                        {
                            t = new TimeSpan(0, 0, 0);
                            continue;
                        }
                        else
                        {
                            long taskSpanSeconds = shiftGrp.FirstOrDefault().TaskSpanSeconds;
                            long totalOverTimeSeconds = 0;
                            var checkInCheckOutHelperView = shiftGrp.FirstOrDefault();
                            // The threshold for overtime is the first row's minimum work time.
                            // When that is 0 or less, the task span is used instead.
                            long minWorkSeconds = checkInCheckOutHelperView.MinWorkTimeSeconds > 0 ? checkInCheckOutHelperView.MinWorkTimeSeconds : checkInCheckOutHelperView.TaskSpanSeconds;
                            if (t.TotalSeconds <= minWorkSeconds)
                            {
                                totalOverTimeSeconds = 0;
                            }
                            else
                            {
                                // With no overtime window set, everything above the threshold
                                // counts as overtime. For example, 11 hours worked against an
                                // 8-hour threshold gives 3 hours.
                                if (checkInCheckOutHelperView.OTStartSeconds == 0)
                                {
                                    totalOverTimeSeconds = (long)(t.TotalSeconds - minWorkSeconds);

                                }
                                else
                                {
                                    // The window starts on the report day at OTStartSeconds and
                                    // lasts OTEndSeconds, which is a length, not an end time.
                                    // Overtime is the overlap of that window with check-in to
                                    // check-out. For example, 61200 and 7200 give 17:00–19:00, so
                                    // a shift from 08:00 to 19:00 gets 2 hours.
                                    DateTime otStartTime =
                                       currentStart.Date.AddSeconds(checkInCheckOutHelperView.OTStartSeconds);
                                    DateTime otEndTime = otStartTime.AddSeconds(checkInCheckOutHelperView.OTEndSeconds);

                                    if (checkOut > otStartTime)
                                    {
                                        DateTime intersectEnd = (otEndTime < checkOut) ? otEndTime : checkOut;
                                        DateTime intersectStart = (otStartTime > checkIn) ? otStartTime : checkIn;
                                        if (intersectEnd > intersectStart)
                                        {
                                            totalOverTimeSeconds = (long)(intersectEnd - intersectStart).TotalSeconds;
                                        }
                                    }
                                }
                            }
                            // Time after the task end is trimmed. For example, a task from 09:00
                            // lasting 8 hours ends at 17:00, so a shift from 08:00 to 19:00 loses
                            // 2 hours and drops from 11 to 9 hours.
                            if (checkOut > taskEndTime)
                            {
                                DateTime exceedStartTime = checkIn > taskEndTime
                                    ? checkIn
                                    : taskEndTime;
                                TimeSpan exceedTime = checkOut - exceedStartTime;
                                // The TimeSpan is rebuilt from days, hours, minutes and seconds,
                                // so fractions of a second are not subtracted.
                                t -= new TimeSpan(exceedTime.Days, exceedTime.Hours, exceedTime.Minutes,
                                    exceedTime.Seconds);
                            }
                            // Time before the task start is trimmed, up to the check-out if that
                            // comes first. In the example, 08:00–09:00 removes 1 more hour,
                            // leaving 8 hours.
                            if (checkIn < taskStartTime)
                            {
                                DateTime intersectEnd2 = (checkOut > taskStartTime ? taskStartTime : checkOut);
                                TimeSpan checkInTimeDiff = intersectEnd2 - checkIn;
                                t -= new TimeSpan(checkInTimeDiff.Days, checkInTimeDiff.Hours, checkInTimeDiff.Minutes,
                                    checkInTimeDiff.Seconds);
                            }
                            // When a minimum work time is set, worked time is capped at it. With a
                            // 7-hour minimum, the 8 hours above become 7.
                            if (checkInCheckOutHelperView.MinWorkTimeSeconds > 0 && t.TotalSeconds > checkInCheckOutHelperView.MinWorkTimeSeconds)
                            {
                                t -= new TimeSpan(0, 0, (int)(t.TotalSeconds - checkInCheckOutHelperView.MinWorkTimeSeconds));
                            }
                            totalOverTimeSeconds = totalOverTimeSeconds > 0 ? totalOverTimeSeconds : 0;
                            overTime = TimeSpan.FromSeconds(totalOverTimeSeconds);
                        }

                        userWorkSheetDetailsView1.CheckInTime = checkIn.TimeOfDay;
                        userWorkSheetDetailsView1.CheckOutTime = checkOut.TimeOfDay;
                        userWorkSheetDetailsView1.StartDate = currentStart;
                        // The row covers the whole report day, ending one second before the next
                        // day's start.
                        userWorkSheetDetailsView1.EndDate = nextDayStart.AddSeconds(-1);
                        userWorkSheetDetailsView1.WorkingHours = t;
                        userWorkSheetDetailsView1.WorkingHoursOverTime = overTime;
                        totalWorked += t;
                        totalOvertime += userWorkSheetDetailsView1.WorkingHoursOverTime;
                        // Each row is a new view, so each of these dictionaries holds exactly one
                        // entry, keyed by the group's TaskId.
                        userWorkSheetDetailsView1.WorkTimeByShift.Add(shiftGrp.Key, userWorkSheetDetailsView1.WorkingHours);
                        userWorkSheetDetailsView1.OtByShift.Add(shiftGrp.Key, userWorkSheetDetailsView1.WorkingHoursOverTime);

                        ModelConvertionHelper.CopyToWorkSheetDetailView(userWorkSheetDetailsView1, user1);
                        userWorkSheetDetailsViewCollection.Add(userWorkSheetDetailsView1);
                    }

                    // Shifts with no events on this day still appear as rows with zero worked time
                    // and zero overtime, but without check-in or check-out times.
                    if (shiftListCopy != null && shiftListCopy.Count > 0)
                    {
                        for (int i = 0; i < shiftListCopy.Count; i++)
                        {
                            UserWorkSheetDetailsView userWorkSheetDetailsView1 = new UserWorkSheetDetailsView();
                            userWorkSheetDetailsView1.StartDate = currentStart;
                            userWorkSheetDetailsView1.EndDate = nextDayStart.AddSeconds(-1);
                            userWorkSheetDetailsView1.WorkingHours = new TimeSpan(0, 0, 0);
                            userWorkSheetDetailsView1.WorkingHoursOverTime = new TimeSpan(0, 0, 0);
                            ModelConvertionHelper.CopyToWorkSheetDetailView(userWorkSheetDetailsView1, user1);
                            userWorkSheetDetailsViewCollection.Add(userWorkSheetDetailsView1);
                        }
                    }
                    currentStart = nextDayStart;
                }

                // A user with no rows over the whole range gets no wrapper at all.
                if (userWorkSheetDetailsViewCollection != null && userWorkSheetDetailsViewCollection.Count > 0)
                {
                    userWorkSheetDetailsViewDataWrapper.UserWorkSheetDetailsViewCollection.AddRange(userWorkSheetDetailsViewCollection);
                    userWorkSheetDetailsViewDataWrapper.TotalWorkedHours = totalWorked;
                    userWorkSheetDetailsViewDataWrapper.TotalOverTimeWorkedHours = totalOvertime;
                    // The wrapper's name is taken from the first row, after
                    // CopyToWorkSheetDetailView has been applied to it with the user.
                    userWorkSheetDetailsViewDataWrapper.Name = userWorkSheetDetailsViewDataWrapper.UserWorkSheetDetailsViewCollection.FirstOrDefault().Name;
                    userWorkSheetDetailsViewDataWrappers.Add(userWorkSheetDetailsViewDataWrapper);
                }
            }


            return userWorkSheetDetailsViewDataWrappers;
        }

        /// <summary>
        /// Passes a user id of -1 to CalculateUsersWorkingDetails. Note that this method's
        /// parameter order (userGroupId before taskId) differs from the call it makes.
        /// </summary>
        private IList<UserWorkingDetailsView> GetDailyAttendanceReportForUserGroup(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            List<UserWorkingDetailsView> userWorkingDetailsViews = new List<UserWorkingDetailsView>();
            userWorkingDetailsViews.AddRange(CalculateUsersWorkingDetails(customerId, taskId, -1, userGroupId, start, end));
            return userWorkingDetailsViews;
        }

        /// <summary>
        /// Uses the per-user worksheet path with a user id of -1, passing the arguments in that
        /// method's order (taskId before userGroupId).
        /// </summary>
        private IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForUserGroup(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            List<UserWorkSheetDetailsViewDataWrapper> userWorkSheetDetailsViewDataWrappers = new List<UserWorkSheetDetailsViewDataWrapper>();
            userWorkSheetDetailsViewDataWrappers.AddRange(GetDailyWorkSheetReportForUser(customerId, taskId, -1, userGroupId, start, end));
            return userWorkSheetDetailsViewDataWrappers;
        }

        public IList<UserWorkingDetailsView> GetDailyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkingDetailsView> inOutView = CalculateUsersWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);
            // Paging is skipped only when both values are -1. Otherwise LINQ applies them: a
            // negative skip skips nothing and a negative count returns nothing.
            if (startIndex == -1 && count == -1)
            {
                return inOutView;
            }
            else
            {
                return inOutView.Skip(startIndex).Take(count).ToList();
            }
        }

        /// <summary>
        /// Builds the full worksheet for every matching user before paging, so the page counts user
        /// wrappers, not daily rows. A -1 for both startIndex and count returns everything.
        /// </summary>
        public IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkSheetDetailsViewDataWrapper> inOutView = GetDailyWorkSheetReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);
            if (startIndex == -1 && count == -1)
            {
                return inOutView;
            }
            else
            {
                return inOutView.Skip(startIndex).Take(count).ToList();
            }

        }
    }
}
