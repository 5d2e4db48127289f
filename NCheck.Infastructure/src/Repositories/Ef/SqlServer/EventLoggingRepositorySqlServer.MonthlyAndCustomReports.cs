/*
 * Builds attendance and productivity report rows from the per-record working details that
 * BuildUserWorkingDetails returns for a customer, task, user group and date range. Monthly reports
 * align the start with the customer's shift start period setting, sum work and overtime per shift
 * for each month, and, where the shift's task has a positive LongField2, move the seconds above
 * that many hours from working time into overtime. Custom reports sum every record in the range
 * into one row per user, with no alignment and no per-shift limit. Each report method has a
 * row-count partner that works out its count from months and user ids without fetching working
 * details. The list methods return every row when startIndex and count are both -1, and otherwise
 * apply Skip and then Take.
 */
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : NCheck.Infastructure.Interfaces.Repositories.IEventLoggingRepository
    {
        /// <summary>
        /// Produces one row per month for a single user, from the aligned start up to end. Each row
        /// covers the half-open span from StartDate up to EndDate, and the last row may run past
        /// end. When the user has no records in the widened range, no rows are built and the list
        /// is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            var result = new List<UserWorkingDetailsView>();
            var defaultMonthStartDay = getShiftStartPeriodDateSetting(customerId);
            start = DateTimeUtil.MoveToMonthBegin(defaultMonthStartDay, start);
            // End is pushed to at least one month past the aligned start, so the loop yields at
            // least one row. Example: with start aligned to 1 Jan, an end of 10 Jan becomes 1 Feb
            // and gives one row. An end of 10 Mar is kept and gives rows for Jan, Feb and Mar,
            // because 1 Mar is still before 10 Mar.
            var monthEnd = start.AddMonths(1);    
            if (end < monthEnd)
            {
                end = monthEnd;
            }

            // Loaded once and searched for every shift key below, because the keys of
            // WorkTimeByShift are matched against TaskId.
            var taskSqlServerList = getAllTasks();
            
            // Fetched once for the whole widened range; each month is then cut out of this list by
            // StartDate.
            var taskManagerList = BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), userId, userGroupId, start, end);
            if (taskManagerList != null && taskManagerList.Count > 0)
            {
                while (start < end)
                {
                    var currentEnd = start.AddMonths(1);
                    var data = new UserWorkingDetailsView();
                    data.StartDate = start;
                    data.EndDate = currentEnd;
                    var workingHoursDictionayByShiftId = new Dictionary<long, TimeSpan>();
                    var otHoursDictionayByShiftId = new Dictionary<long, TimeSpan>();
                    // This is a deferred query, enumerated both by the loop below and by
                    // FirstOrDefault at the CopyUser call. It reads start and currentEnd when
                    // enumerated, so both uses must stay before start advances.
                    var currentMonthTaskManagers = taskManagerList.Where(manager => manager.StartDate >= start && manager.StartDate < currentEnd);
                    foreach (var taskmanager in currentMonthTaskManagers)
                    {
                        foreach (var workAndShift in taskmanager.WorkTimeByShift)
                        {
                            // Per-shift totals summed over every record whose StartDate falls in
                            // this month.
                            if (!workingHoursDictionayByShiftId.ContainsKey(workAndShift.Key)) workingHoursDictionayByShiftId.Add(workAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursDictionayByShiftId[workAndShift.Key] = workingHoursDictionayByShiftId[workAndShift.Key] + workAndShift.Value;
                        }
                        foreach (var otAndShift in taskmanager.OtByShift)
                        {
                            if (!otHoursDictionayByShiftId.ContainsKey(otAndShift.Key)) otHoursDictionayByShiftId.Add(otAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            otHoursDictionayByShiftId[otAndShift.Key] = otHoursDictionayByShiftId[otAndShift.Key] + otAndShift.Value;
                        }
                    }
                    // Only shifts with work time are visited, so overtime recorded for a shift
                    // with no work time this month is not added. The overtime dictionary is
                    // indexed with the same key, so this relies on each such shift also having an
                    // OtByShift entry; the indexer throws KeyNotFoundException otherwise.
                    foreach (var workAndShift in workingHoursDictionayByShiftId)
                    {
                        // First throws InvalidOperationException if no task has this shift's id.
                        var taskSqlServer = taskSqlServerList.First(x => x.TaskId == workAndShift.Key);
                        long? LongField2 = taskSqlServer.LongField2;
                        long num3 = 0;
                        // A positive LongField2 is used as an hour limit. Work plus overtime is
                        // added to WorkingHours as whole seconds, with fractions cut by the int
                        // cast, and the part above limit × 3600 seconds is moved to
                        // WorkingHoursOverTime. Example: limit 8, work 7 h and overtime 2 h give
                        // 32400 s, which is 3600 s over, so WorkingHours gains 8 h and overtime
                        // gains 1 h.
                        if (LongField2.GetValueOrDefault() > num3 && LongField2.HasValue)
                        {
                            data.WorkingHours += new TimeSpan(0, 0, (int)(workAndShift.Value.TotalSeconds + otHoursDictionayByShiftId[workAndShift.Key].TotalSeconds));
                            // This reads only this shift's own total, so the limit is compared
                            // against the hours of this shift alone.
                            double totalSeconds = (int)(workAndShift.Value.TotalSeconds + otHoursDictionayByShiftId[workAndShift.Key].TotalSeconds);
                            // LongField2 is nullable, so overTimeSeconds is a double?; the
                            // enclosing branch ensures it has a value, which lets .Value be read
                            // below.
                            var overTimeSeconds = totalSeconds - taskSqlServer.LongField2 * 60 * 60;
                            // At or under the limit nothing moves, and the shift's overtime stays
                            // counted inside WorkingHours.
                            if (overTimeSeconds > 0)
                            {
                                data.WorkingHoursOverTime += new TimeSpan(0, 0, (int)overTimeSeconds.Value);
                                data.WorkingHours -= new TimeSpan(0, 0, (int)overTimeSeconds.Value);
                            }
                        }
                        else
                        {
                            // Without a positive limit, work and overtime are kept apart exactly
                            // as recorded.
                            data.WorkingHours += workAndShift.Value;
                            data.WorkingHoursOverTime += otHoursDictionayByShiftId[workAndShift.Key];
                        }
                    }
                    // Decimal hours use only days, hours and minutes, so seconds are dropped
                    // before rounding: 8 h 45 min 30 s gives 8 + 45/60 = 8.75.
                    data.WorkingHoursDecimal = Math.Round(data.WorkingHours.Days * 24 + data.WorkingHours.Hours + (double)data.WorkingHours.Minutes / 60, 2);
                    data.WorkingHoursOverTimeDecimal = Math.Round(data.WorkingHoursOverTime.Days * 24 + data.WorkingHoursOverTime.Hours + (double)data.WorkingHoursOverTime.Minutes / 60, 2);
                    // Receives the month's first record, or null when the month has none.
                    ModelConvertionHelperSql.CopyUser(data, currentMonthTaskManagers.FirstOrDefault());
                    result.Add(data);
                    start = currentEnd;
                }
            }
            // When both are -1, paging is turned off; any other pair pages the rows with Skip and
            // then Take.
            if (startIndex == -1 && count == -1)
			{
				return result;
			}
			return result.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Counts months from the aligned start while start is before end, without widening end and
        /// without looking at records. With start aligned to 1 Jan and an end of 10 Mar it returns
        /// 3. With an end not after the aligned start it returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMonthlyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            var monthCount = 0;
            var defaultMonthStartDay = getShiftStartPeriodDateSetting(customerId);
            start = DateTimeUtil.MoveToMonthBegin(defaultMonthStartDay, start);
            while (start < end)
            {
                monthCount = monthCount + 1;
                start = start.AddMonths(1);
            }
            return monthCount;
        }

        /// <summary>
        /// Applies the single-user month logic to every user id from GetUserIds. Rows are ordered
        /// by user, then by month. Every user gets a row for every month, with zero totals where
        /// the user has no records.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            var result = new List<UserWorkingDetailsView>();
            var defaultMonthStartDay = getShiftStartPeriodDateSetting(customerId);
            start = DateTimeUtil.MoveToMonthBegin(defaultMonthStartDay, start);
            var monthEnd = start.AddMonths(1);
            if (end < monthEnd)
            {
                end = monthEnd;
            }

            var taskSqlServerList = getAllTasks();

            // Every user's records are fetched before any row is built, and the loops below then
            // filter them by user and month.
            var taskManagerList = new List<UserWorkingDetailsView>();
            // The -1 argument is passed unchanged to GetUserIds; the user ids it returns drive
            // both the fetch and the rows, one per user per month.
            var taskUsers = GetUserIds(userGroupId, -1L);
            foreach (var taskUser in taskUsers)
            {
                taskManagerList.AddRange(BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), taskUser, userGroupId, start, end));
            }

            foreach (var taskUser in taskUsers)
            {
                var currentStart = start;
                while (currentStart < end)
                {
                    var currentEnd = currentStart.AddMonths(1);
                    var data = new UserWorkingDetailsView();
                    data.StartDate = currentStart;
                    data.EndDate = currentEnd;
                    var workingHoursDictionayByShiftId = new Dictionary<long, TimeSpan>();
                    var otHoursDictionayByShiftId = new Dictionary<long, TimeSpan>();

                    // Filters on UserId as well as on the month, because taskManagerList holds the
                    // records of all users.
                    var currentMonthTaskManagers = taskManagerList.Where(manager => manager.UserId == taskUser && manager.StartDate >= currentStart && manager.StartDate < currentEnd);
                    foreach (var taskmanager in currentMonthTaskManagers)
                    {
                        foreach (var workAndShift in taskmanager.WorkTimeByShift)
                        {
                            if (!workingHoursDictionayByShiftId.ContainsKey(workAndShift.Key)) workingHoursDictionayByShiftId.Add(workAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursDictionayByShiftId[workAndShift.Key] = workingHoursDictionayByShiftId[workAndShift.Key] + workAndShift.Value;
                        }
                        foreach (var otAndShift in taskmanager.OtByShift)
                        {
                            if (!otHoursDictionayByShiftId.ContainsKey(otAndShift.Key)) otHoursDictionayByShiftId.Add(otAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            otHoursDictionayByShiftId[otAndShift.Key] = otHoursDictionayByShiftId[otAndShift.Key] + otAndShift.Value;
                        }
                    }

                    foreach (var workAndShift in workingHoursDictionayByShiftId)
                    {
                        // As in the single-user report, this throws if no task matches the shift
                        // key, and a positive LongField2 caps each shift's combined hours.
                        var taskSqlServer = taskSqlServerList.First(x => x.TaskId == workAndShift.Key);
                        long? LongField2 = taskSqlServer.LongField2;
                        long num3 = 0;
                        if (LongField2.GetValueOrDefault() > num3 && LongField2.HasValue)
                        {
                            data.WorkingHours += new TimeSpan(0, 0, (int)(workAndShift.Value.TotalSeconds + otHoursDictionayByShiftId[workAndShift.Key].TotalSeconds));
                            double totalSeconds = (int)(workAndShift.Value.TotalSeconds + otHoursDictionayByShiftId[workAndShift.Key].TotalSeconds);
                            var overTimeSeconds = totalSeconds - taskSqlServer.LongField2 * 60 * 60;
                            if (overTimeSeconds > 0)
                            {
                                data.WorkingHoursOverTime += new TimeSpan(0, 0, (int)overTimeSeconds.Value);
                                data.WorkingHours -= new TimeSpan(0, 0, (int)overTimeSeconds.Value);
                            }
                        }
                        else
                        {
                            data.WorkingHours += workAndShift.Value;
                            data.WorkingHoursOverTime += otHoursDictionayByShiftId[workAndShift.Key];
                        }
                    }
                    data.WorkingHoursDecimal = Math.Round(data.WorkingHours.Days * 24 + data.WorkingHours.Hours + (double)data.WorkingHours.Minutes / 60, 2);
                    data.WorkingHoursOverTimeDecimal = Math.Round(data.WorkingHoursOverTime.Days * 24 + data.WorkingHoursOverTime.Hours + (double)data.WorkingHoursOverTime.Minutes / 60, 2);
                    // Receives null for a user with no records in this month.
                    ModelConvertionHelperSql.CopyUser(data, currentMonthTaskManagers.FirstOrDefault());
                    result.Add(data);
                    currentStart = currentEnd;
                }
            }
            if (startIndex == -1 && count == -1)
			{
				return result;
			}
			return result.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Returns months × users, with months counted as in the single-user count and without
        /// widening end; for example, 3 months and 4 users give 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMonthlyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            var monthCount = 0;
            var defaultMonthStartDay = getShiftStartPeriodDateSetting(customerId);
            start = DateTimeUtil.MoveToMonthBegin(defaultMonthStartDay, start);
            while (start < end)
            {
                monthCount = monthCount + 1;
                start = start.AddMonths(1);
            }
            var taskUsers = GetUserIds(userGroupId, -1L);
            return monthCount * taskUsers.Count;
        }

        /// <summary>
        /// Builds one row spanning the exact start and end, with no month alignment and no
        /// widening. Totals and their decimal forms are summed from each record, so the decimals
        /// are sums of already-rounded values rather than being recomputed from the TimeSpan
        /// totals. No per-shift LongField2 limit is applied. With no records, the row keeps zero
        /// totals and CopyUser is never called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetCustomAttendanceReportForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            var result = new List<UserWorkingDetailsView>();
            var taskManagerList = BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);
            var data = new UserWorkingDetailsView();
            data.StartDate = start;
            data.EndDate = end;
            foreach (var taskManager in taskManagerList)
            {
                data.WorkingHours += taskManager.WorkingHours;
                data.WorkingHoursDecimal += taskManager.WorkingHoursDecimal;
                data.WorkingHoursOverTime += taskManager.WorkingHoursOverTime;
                data.WorkingHoursOverTimeDecimal += taskManager.WorkingHoursOverTimeDecimal;
                // Called once for each record, in order, with the same target row.
                ModelConvertionHelperSql.CopyUser(data, taskManager);
            }

            result.Add(data);
            
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCustomAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Always 1, matching the single row that GetCustomAttendanceReportForUser always
            // returns.
            return 1;
        }

        /// <summary>
        /// Builds one row per user id from GetUserIds, in that order. A user with no records still
        /// gets a row with zero totals, and its decimals are summed as in the single-user custom
        /// report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetCustomAttendanceReportForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            var result = new List<UserWorkingDetailsView>();
            var taskManagerList = new List<UserWorkingDetailsView>();
            var taskUsers = GetUserIds(userGroupId, -1L);
            foreach (var taskUser in taskUsers)
            {
                taskManagerList.AddRange(BuildUserWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), taskUser, userGroupId, start, end));
            }

            foreach (var taskUser in taskUsers)
            {
                var data = new UserWorkingDetailsView();
                data.StartDate = start;
                data.EndDate = end;
                var userTaskManagerList = taskManagerList.Where(manager => manager.UserId == taskUser);
                foreach (var taskManager in userTaskManagerList)
                {
                    data.WorkingHours += taskManager.WorkingHours;
                    data.WorkingHoursDecimal += taskManager.WorkingHoursDecimal;
                    data.WorkingHoursOverTime += taskManager.WorkingHoursOverTime;
                    data.WorkingHoursOverTimeDecimal += taskManager.WorkingHoursOverTimeDecimal;
                    ModelConvertionHelperSql.CopyUser(data, taskManager);
                }
                result.Add(data);
            }
            if (startIndex == -1 && count == -1)
			{
				return result;
			}
			return result.Skip(startIndex).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCustomAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start, DateTime end)
        {
            // Counts users with no records too, because the list method still builds a row for
            // each of them.
            var taskUsers = GetUserIds(userGroupId, -1L);
            return taskUsers.Count;
        }

        /// <summary>
        /// Rows come entirely from GetUserProductivityForTimeRange, and only paging is applied
        /// here. averageBy, isFlexibleHour and the early-arrival and late-departure limits are
        /// passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserProductivityDetailsView> GetProductivityReportForUser(long customerId, long taskId, long userId, long userGroupId, long earlyArrivalMax, long lateDepartureMax, DateTime start, DateTime end, bool isFlexibleHour, int startIndex, int count, int averageBy)
        {
            var result = GetUserProductivityForTimeRange(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, earlyArrivalMax, lateDepartureMax, start, end, isFlexibleHour, averageBy);
			if (startIndex == -1 && count == -1)
			{
				return result;
			}
			return result.Skip(startIndex).Take(count).ToList();
        }
    }
}
