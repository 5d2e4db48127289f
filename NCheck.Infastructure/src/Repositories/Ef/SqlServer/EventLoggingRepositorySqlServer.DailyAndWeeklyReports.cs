/*
 * Builds daily and weekly attendance and worksheet reports for one user or for every user in a
 * group, plus matching row counts for paging. Daily reports get their rows from history helpers
 * and only page them, and daily counts come from the length of the date range rather than from the
 * data. Weekly reports move the start back to the customer's first day of week, load the logs
 * once, then step through 7-day windows. In each window they total work and overtime per shift and
 * move hours above a shift's LongField1 limit into overtime. Every report returns all rows when
 * startIndex and count are both -1, and otherwise uses Skip and Take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.ServiceModel;
using Module.Utility;
using NCheck.Core.Model.Custom;
using System.Runtime.CompilerServices;
using Neurotec.Media;
using Neurotec.Devices;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using NCheck.Core;
using System.ServiceModel.Description;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.Configuration;
using AutoMapper;
using StructureMap;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Repositories.Ef;


namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        #region DailySummaryReportUser

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            // All rows for the range are built before paging, so a small page still costs a full
            // build.
            List<UserWorkSheetDetailsViewDataWrapper> report = GetHistoryData(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);

            // Paging is turned off only when both values are -1. With startIndex -1 and count 10,
            // Skip(-1) skips nothing and the first 10 rows are returned. A negative count with any
            // other startIndex gives an empty list from Take.
            if (startIndex== -1 && count == -1)
            {
                return (report);
            }
            else
            {
                return (report.Skip(startIndex).Take(count).ToList());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Counts whole days with both ends included, and ignores the ids. Start Mon 00:00 and
            // end Wed 00:00 give 2 + 1 = 3. The cast drops fractions, so end Wed 12:00 gives 2.5 +
            // 1 = 3.5, which becomes 3.
            return (int)((end - start).TotalDays + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyWorkSheetReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Same inclusive day count as the attendance version, so both daily reports expect the
            // same number of rows for a user.
            return (int)((end - start).TotalDays + 1);
        }

        #endregion DailySummaryReportUser

        #region DailySummaryReportAllUsers

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetDailyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            // The collection comes from the helper already built for the group. This method only
            // pages it.
            IList<UserWorkingDetailsView> report = GetHistoryDataCollection(customerId, userGroupId, taskId, start, end);
            if (startIndex == -1 && count == -1)
            {
                return (report);
            }
            else
            {
                return (report.Skip(startIndex).Take(count).ToList());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            IList<UserWorkSheetDetailsViewDataWrapper> report = GetHistoryDataDetailsCollection(customerId, userGroupId, taskId, start, end);
            if (startIndex == -1 && count == -1)
            {
                return (report);
            }
            else
            {
                return (report.Skip(startIndex).Take(count).ToList());
            }
        }

        /// <summary>
        /// Expects one row per user per day: 4 users over 3 inclusive days give 12. The count comes
        /// from the group's user list and not from the rows the report returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            //Get all the users for the given user group
            return GetUserIds(userGroupId, -1).Count * (int)((end - start).TotalDays + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyWorkSheetReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            //Get all the users for the given user group
            return GetUserIds(userGroupId, -1).Count * (int)((end - start).TotalDays + 1);
        }

        #endregion DailySummaryReportAllUsers

        #region WeeklySummaryReportUser
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkingDetailsView> report = new List<UserWorkingDetailsView>();
            // The value is compared with DayOfWeek numbers, where Sunday is 0, so the default of 1
            // lines weeks up on Monday.
            var firstDayOfWeek = getFirstDayOfWeek(customerId, taskId);
            // Moves start back to the first day of its week and keeps the time of day. With first
            // day 1 and a Thursday start (4), AddDays(1 - 4) goes back 3 days to Monday.
            if (firstDayOfWeek < (int)start.DayOfWeek)
            {
                start = start.AddDays(firstDayOfWeek - (int)start.DayOfWeek);
            }
            else
            {
                // Covers a start on or before the first day's number. With first day 1 and a
                // Sunday start (0), (0 - 1 + 7) % 7 = 6 goes back to the previous Monday. When
                // they are equal, (d - d + 7) % 7 = 0 and start stays the same.
                start = start.AddDays(-(((int)start.DayOfWeek - firstDayOfWeek + 7) % 7));
            }

            var currentStart = start;
            // Stretching end to at least one full week after the aligned start makes sure the
            // report has at least one row, even when start and end fall in the same week.
            var min = currentStart.AddDays(7);

            if (end < min)
            {
                end = min;
            }

            // Every task row is loaded once and used below to look up each shift's LongField1 by
            // TaskId.
            var tasks = getAllTasks();

            // Logs for the whole aligned range are built once. Each week then filters this
            // in-memory list instead of querying again.
            var logs = BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);
            // The last week is not cut at end. With an aligned start of Mon 3rd and end Fri 14th,
            // the rows cover 3rd to 10th and 10th to 17th.
            while (currentStart < end)
            {
                var currentEnd = currentStart.AddDays(7);
                var data = new UserWorkingDetailsView();
                data.StartDate = currentStart;
                data.EndDate = currentEnd;

                //Work & shift wise hours
                Dictionary<long, TimeSpan> totalWorkTimeInWeek = new Dictionary<long, TimeSpan>();
                Dictionary<long, TimeSpan> totalOTTimeInWeek = new Dictionary<long, TimeSpan>();
                
                //Get all detailed view for the given week
                var logsForWeek = logs.Where(vs => (vs.StartDate >= currentStart && vs.StartDate < currentEnd));

                    //Collect all working hours & Overtime hours from all the records
                    foreach (var log1 in logsForWeek)
                    {
                        // Adds up each shift's work time across the week's logs, creating a zero
                        // entry the first time a shift key appears.
                        foreach (var item in log1.WorkTimeByShift)
                        {
                            if (!totalWorkTimeInWeek.ContainsKey(item.Key))
                            {
                                totalWorkTimeInWeek.Add(item.Key, new TimeSpan(0, 0, 0, 0));
                            }
                            var spennt = totalWorkTimeInWeek[item.Key];
                            totalWorkTimeInWeek[item.Key] = spennt + item.Value;
                        }

                        // Overtime is kept per shift in the same way, so each shift's cap below
                        // can be applied to its own work plus its own overtime.
                        foreach (var item in log1.OtByShift)
                        {
                            if (!totalOTTimeInWeek.ContainsKey(item.Key))
                            {
                                totalOTTimeInWeek.Add(item.Key, new TimeSpan(0, 0, 0, 0));
                            }
                            var spennt = totalOTTimeInWeek[item.Key];
                            totalOTTimeInWeek[item.Key] = spennt + item.Value;
                        }
                    }
                
                // Only shifts with work time are visited. Reading totalOTTimeInWeek[item.Key]
                // expects the same shift key to have an overtime entry, or the indexer throws
                // KeyNotFoundException.
                foreach (var item in totalWorkTimeInWeek)
                {
                    // First throws if no task row has this shift's TaskId.
                    var task =  tasks.First(value => value.TaskId == item.Key);
                    // A positive LongField1 turns on the weekly cap. Recorded overtime is first
                    // folded into working hours, and only the amount above the cap is counted as
                    // overtime.
                    if (task.LongField1 > 0)
                    {
                        // The (int) cast drops fractional seconds from the combined total.
                        data.WorkingHours += new TimeSpan(0, 0, (int)(item.Value.TotalSeconds + totalOTTimeInWeek[item.Key].TotalSeconds));

                        // This is this shift's own total for the week, so the other shifts' hours
                        // and the order of the dictionary do not affect the split.
                        var totalsec = item.Value.TotalSeconds + totalOTTimeInWeek[item.Key].TotalSeconds;
                        // Hours are converted to seconds so they can be compared with
                        // TotalSeconds. A null result would give 0 through GetValueOrDefault
                        // below, and nothing would then move to overtime.
                        double? total_seconds_for_shift = ((task.LongField1) * 60 * 60);
                        // Example: LongField1 40 with 38h of work and 5h of overtime gives 154800
                        // - 144000 = 10800 seconds. Working hours end at 40h and overtime at 3h.
                        // With 30h of work and 5h of overtime, value is negative, so 35h stays as
                        // working hours and overtime is 0.
                        double value = (totalsec - total_seconds_for_shift).GetValueOrDefault();
                        if (value > 0)
                        {
                            data.WorkingHoursOverTime += new TimeSpan(0, 0, (int)value);
                            data.WorkingHours -= new TimeSpan(0, 0, (int)value);
                        }
                    }
                    else
                    {
                        // With no cap, work time and recorded overtime are passed through
                        // unchanged.
                        data.WorkingHours += item.Value;
                        data.WorkingHoursOverTime += totalOTTimeInWeek[item.Key];
                    }
                }

                // Seconds are dropped before rounding. 40h30m is 1 day, 16h and 30m, giving 24 +
                // 16 + 0.5 = 40.5. 20 minutes gives 0.333, which rounds to 0.33.
                data.WorkingHoursDecimal = Math.Round(data.WorkingHours.Days * 24 + data.WorkingHours.Hours + ((double)data.WorkingHours.Minutes / 60), 2);
                data.WorkingHoursOverTimeDecimal = Math.Round(data.WorkingHoursOverTime.Days * 24 + data.WorkingHoursOverTime.Hours + ((double)data.WorkingHoursOverTime.Minutes / 60), 2);

                // User fields come from the week's first log. The deferred filter runs again here
                // over the in-memory list.
                ModelConvertionHelperSql.CopyUser(data, logsForWeek.FirstOrDefault());

                report.Add(data);
                // Windows are placed end to end with no gap, so each log falls into exactly one
                // week because the lower bound includes its date and the upper bound does not.
                currentStart = currentEnd;
            }
            // Paging is applied to week rows only after every week has been built.
            if (startIndex == -1 && count == -1)
            {
                return (report);
            }
            else
            {
                return (report.Skip(startIndex).Take(count).ToList());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        List<TaskSqlServer> getAllTasks()
        {
            // Each call opens its own context and disposes of it. ToList reads the rows before
            // disposal, because a deferred query would fail once the context is closed.
            using (NCheckDbContextSqlServer context = CreateNcheckDbContext())
            {
                // The rows are only read, so automatic change detection is turned off.
                context.Configuration.AutoDetectChangesEnabled = false;
                return context.TaskSqlServers.ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWeeklyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Counts 7-day steps from the aligned start while the step is still before end. With
            // an aligned start of Mon 3rd and end Fri 14th, the 3rd and 10th are counted and the
            // 17th stops the loop, giving 2, which matches the report's two rows. Here end is not
            // stretched to one week.
            int numberOfWeek = 0;
            var firstDayOfWeek = getFirstDayOfWeek(customerId, taskId);
            if (firstDayOfWeek < (int)start.DayOfWeek)
            {
                start = start.AddDays(firstDayOfWeek - (int)start.DayOfWeek);
            }
            else
            {
                start = start.AddDays(-(((int)start.DayOfWeek - firstDayOfWeek + 7) % 7));
            }


            DateTime currentStart = start;
            while (currentStart < end)
            {
                numberOfWeek++;
                currentStart = currentStart.AddDays(7);
            }
            return numberOfWeek;
        }

        #endregion WeeklySummaryReportUser

        #region WeeklySummaryReportAllUsers

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkingDetailsView> report = new List<UserWorkingDetailsView>();
            // The alignment and one-week minimum repeat the single-user report, so both share the
            // same week boundaries.
            var firstDayOfWeek = getFirstDayOfWeek(customerId, taskId);
            if (firstDayOfWeek < (int)start.DayOfWeek)
            {
                start = start.AddDays(firstDayOfWeek - (int)start.DayOfWeek);
            }
            else
            {
                start = start.AddDays(-(((int)start.DayOfWeek - firstDayOfWeek + 7) % 7));
            }

            DateTime currentStart = start;
            DateTime min = currentStart.AddDays(7);

            if (end < min)
            {
                end = min;
            }
            // The same user list feeds both loops below, so the rows follow its order.
            var taskUsers = GetUserIds(userGroupId, -1);
            var report2 = new List<UserWorkingDetailsView>();
            foreach (var user in taskUsers)
            {
                // Logs for all users go into one list. Each user's weeks below filter this list by
                // user and date.
                report2.AddRange(BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), user, userGroupId, start, end));
            }

            // Loaded after the logs and used for shift cap lookups across all users and weeks.
            var tasks = getAllTasks();

            // Emits one row per user per week, grouped by user and then by week. Paging therefore
            // cuts through this order, and a page may end partway through a user's weeks.
            foreach (var taskUser in taskUsers)
            {
                var currentDate = start;
                while (currentDate < end)
                {
                    var current = currentDate.AddDays(7);
                    var data = new UserWorkingDetailsView();
                    data.StartDate = currentDate;
                    data.EndDate = current;
                    //Work & shift wise hours
                    Dictionary<long, TimeSpan> totalWorkTimeInWeek = new Dictionary<long, TimeSpan>();
                    Dictionary<long, TimeSpan> totalOTTimeInWeek = new Dictionary<long, TimeSpan>();

                    // The UserId condition is needed because report2 holds every user's logs.
                    // Without it, the week's totals would mix users.
                    var logsForWeek = report2.Where(vs => (vs.UserId == taskUser && vs.StartDate >= currentDate && vs.StartDate < current));


                    //Collect all working hours & Overtime hours from all the records
                    foreach (var log1 in logsForWeek)
                    {
                        foreach (var item in log1.WorkTimeByShift)
                        {
                            if (!totalWorkTimeInWeek.ContainsKey(item.Key))
                            {
                                totalWorkTimeInWeek.Add(item.Key, new TimeSpan(0, 0, 0, 0));
                            }
                            var spennt = totalWorkTimeInWeek[item.Key];
                            totalWorkTimeInWeek[item.Key] = spennt + item.Value;
                        }

                        foreach (var item in log1.OtByShift)
                        {
                            if (!totalOTTimeInWeek.ContainsKey(item.Key))
                            {
                                totalOTTimeInWeek.Add(item.Key, new TimeSpan(0, 0, 0, 0));
                            }
                            var spennt = totalOTTimeInWeek[item.Key];
                            totalOTTimeInWeek[item.Key] = spennt + item.Value;
                        }
                    }

                    // The cap logic matches the single-user report, including the requirement that
                    // each shift key also appear in the overtime totals.
                    foreach (var item in totalWorkTimeInWeek)
                    {
                        var task = tasks.First(value => value.TaskId == item.Key);
                        if (task.LongField1 > 0)
                        {
                            data.WorkingHours += new TimeSpan(0, 0, (int)(item.Value.TotalSeconds + totalOTTimeInWeek[item.Key].TotalSeconds));

                            var totalsec = item.Value.TotalSeconds + totalOTTimeInWeek[item.Key].TotalSeconds;
                            double? total_seconds_for_shift = ((task.LongField1) * 60 * 60);
                            double value = (totalsec - total_seconds_for_shift).GetValueOrDefault();
                            if (value > 0)
                            {
                                data.WorkingHoursOverTime += new TimeSpan(0, 0, (int)value);
                                data.WorkingHours -= new TimeSpan(0, 0, (int)value);
                            }
                        }
                        else
                        {
                            data.WorkingHours += item.Value;
                            data.WorkingHoursOverTime += totalOTTimeInWeek[item.Key];
                        }
                    }
                    data.WorkingHoursDecimal = Math.Round(data.WorkingHours.Days * 24 + data.WorkingHours.Hours + ((double)data.WorkingHours.Minutes / 60), 2);
                    data.WorkingHoursOverTimeDecimal = Math.Round(data.WorkingHoursOverTime.Days * 24 + data.WorkingHoursOverTime.Hours + ((double)data.WorkingHoursOverTime.Minutes / 60), 2);

                    // When a user has no logs in a week, FirstOrDefault gives null, and that is
                    // passed on as is.
                    ModelConvertionHelperSql.CopyUser(data, logsForWeek.FirstOrDefault());

                    report.Add(data);
                    currentDate = current;
                }

            }
            if (startIndex == -1 && count == -1)
            {
                return report;
            }
            else
            {
                return report.Skip(startIndex).Take(count).ToList();
            }
        }

        /// <summary>
        /// Same week stepping as the single-user count, multiplied by the group size: 2 weeks and 5
        /// users give 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWeeklyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            int numberOfWeek = 0;
            var firstDayOfWeek = getFirstDayOfWeek(customerId, taskId);
            if (firstDayOfWeek < (int)start.DayOfWeek)
            {
                start = start.AddDays(firstDayOfWeek - (int)start.DayOfWeek);
            }
            else
            {
                start = start.AddDays(-(((int)start.DayOfWeek - firstDayOfWeek + 7) % 7));
            }

            DateTime currentStart = start;
            while (currentStart < end)
            {
                numberOfWeek++;
                currentStart = currentStart.AddDays(7);
            }

            //Get all the users for the given user group
            var taskusers = GetUserIds(userGroupId, -1);
           return numberOfWeek * taskusers.Count;
        }

        #endregion WeeklySummaryReportAllUsers

        /// <summary>
        /// Reads the customer's SHIFT_START_PERIOD_DATE setting and returns 1 when there is no row.
        /// A stored value that Convert.ToInt32 cannot read throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getShiftStartPeriodDateSetting(long customerId)
        {
            long q_customerId = customerId;
            int settingValue = 1;
            using (NCheckDbContextSqlServer context = CreateNcheckDbContext())
            {
                var setting = context.SettingsSqlServers.Where(t => t.CustomerId == q_customerId && t.SettingsKey == Constants.Setting.SHIFT_START_PERIOD_DATE).FirstOrDefault();
                if (setting != null)
                {
                    settingValue = Convert.ToInt32(setting.SettingsValue);
                }
            }
            return settingValue;
        }
        /// <summary>
        /// Looks up SHIFT_WEEK_FIRST by customer only, and the query does not use shiftId. It
        /// returns 1 when no row exists, and the weekly methods read the result as a DayOfWeek
        /// number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getFirstDayOfWeek(long customerId, long shiftId)
        {
            long q_customerId = customerId;
            int settingValue = 1;
            using (NCheckDbContextSqlServer context = CreateNcheckDbContext())
            {
                var setting = context.SettingsSqlServers.Where(t => t.CustomerId == q_customerId && t.SettingsKey == Constants.Setting.SHIFT_WEEK_FIRST).FirstOrDefault();
                if (setting != null)
                {
                    settingValue = Convert.ToInt32(setting.SettingsValue);
                }
            }
            return settingValue;
        }


    }
}
