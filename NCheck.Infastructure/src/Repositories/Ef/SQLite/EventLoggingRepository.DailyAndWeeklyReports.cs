/*
 * Builds paged daily and weekly attendance report rows, and their row counts, for one user or for
 * every user of a group. Daily rows come from group-level methods and are sliced in memory with
 * Skip/Take, while daily counts are days in the range times users. Weekly rows first move the
 * start back onto the customer's StartWeek day and load working-detail entries for the whole
 * range. They then sum work and overtime per shift into seven-day buckets, moving time beyond a
 * shift's LongField1 * 3600 seconds into overtime. The weekly count methods repeat the same start
 * alignment, so their counts follow the same week boundaries. Each settings or task read opens and
 * disposes its own context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Module.Utility;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Runtime.CompilerServices;
using Neurotec.Media;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        #region DailyAttendance Report Methods


        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it stays its own stack frame;
        /// every method in this part carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId,
            DateTime start, DateTime end)
        {
            // The count depends only on start and end; the other parameters are not read. One is
            // added before the truncating cast, so an end six and a half days after start gives
            // (int)7.5 = 7 rows, and an end equal to start gives 1.
            return (int)((end - start).TotalDays + 1);
        }

        /// <summary>
        /// Work-sheet rows are counted one per day, by the same formula as the attendance count
        /// above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyWorkSheetReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId,
            DateTime start, DateTime end)
        {
            

            return (int)((end - start).TotalDays + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetDailyAttendanceReportForAllUsers(long customerId, long userGroupId,
            long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            // The whole group report is built first and paged in memory afterwards, so every page
            // request costs a full build.
            var results = GetDailyAttendanceReportForUserGroup(customerId, userGroupId, taskId, start, end);
                
            // Only the exact pair -1, -1 means unpaged and returns the built list itself. Any
            // other pair is sliced: LINQ's Skip treats a negative index as zero, and Take with a
            // count of zero or less yields an empty list.
            if(startIndex ==-1  && count == -1)
                return results;
            
            return results.Skip(startIndex).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkSheetDetailsViewDataWrapper> GetDailyWorkSheetReportForAllUsers(long customerId,
            long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {

            // Same build-then-page flow as the attendance version, on work-sheet wrappers.
            var results = GetDailyWorkSheetReportForUserGroup(customerId, userGroupId, taskId, start, end);
            if (startIndex == -1 && count == -1)
                return results;

            return results.Skip(startIndex).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId,
            DateTime start, DateTime end)
        {
            // The user list comes from GetUserIds with the group and -1L. The count is users times
            // days, so 3 users over a range six days long give 3 * 7 = 21.
            var userIdList = GetUserIds(userGroupId, -1L);
            
            return userIdList.Count*((int)((end - start).TotalDays + 1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDailyWorkSheetReportRowCountForAllUsers(long customerId, long userGroupId, long taskId,
            DateTime start, DateTime end)
        {
            var userIdList = GetUserIds(userGroupId, -1L);
            return userIdList.Count*((int)((end - start).TotalDays + 1));
        }

        #endregion


        #region Weekly Attendance Report Methods

        /// <summary>
        /// Produces one row per seven-day week for a single user. Each row sums that week's entries
        /// per shift, then turns the sums into WorkingHours, WorkingHoursOverTime and their
        /// decimal-hour forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForUser(long customerId, long taskId, long userId,
            long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            var workingDetailsViews = new List<UserWorkingDetailsView>();
            var startWeek = GetStartWeek(customerId, taskId);
            // Moves start onto the configured first weekday, which defaults to 1 when no
            // "StartWeek" setting exists. DayOfWeek counts Sunday as 0, so with startWeek 1 a
            // Wednesday start (3) moves back two days to Monday. When startWeek is not below the
            // start's weekday, start moves back to the previous such weekday, or stays if it
            // already falls on it.
            if (startWeek < Convert.ToInt32(start.DayOfWeek))
                start = start.AddDays(startWeek - Convert.ToInt32(start.DayOfWeek));
            else
                start = start.AddDays(-((Convert.ToInt32(start.DayOfWeek) - startWeek + 7) % 7));

            var currentStart = start;

            // Raising end to at least one week after the aligned start makes the loop below emit
            // one row even when end falls before or inside the first week.
            var currentEnd = start.AddDays(7);
            if (end < currentEnd)
                end = currentEnd;

            // Every task is loaded once and reused for all weeks, so each shift key in the sums
            // can be matched to its task row.
            var shifts = GetAllDayTasks();

            // Entries are fetched once for the whole aligned range and filtered per week in memory
            // afterwards.
            var userWorkingDetailsViews = CalculateUsersWorkingDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, currentStart, end);

            while (currentStart < end)
            {
                // Weeks are half-open. An entry belongs to a week when its StartDate is at or
                // after currentStart and before currentEnd, so an entry exactly on a boundary goes
                // to the later week.
                currentEnd = currentStart.AddDays(7);
                var workingDetailsView = new UserWorkingDetailsView();
                workingDetailsView.StartDate = currentStart;
                workingDetailsView.EndDate = currentEnd;

                var workByShift = new Dictionary<long, TimeSpan>();
                var otByShift = new Dictionary<long, TimeSpan>();

                // The filter is deferred, so it is evaluated again by the foreach below and by
                // FirstOrDefault when the user fields are copied.
                var usersWorkingDetailsViews = userWorkingDetailsViews.Where(x => x.StartDate >= currentStart && x.StartDate < currentEnd);
               
                foreach (var userWorkingDetailsView in usersWorkingDetailsViews)
                {
                    foreach (var shiftAndTimeSpan in userWorkingDetailsView.WorkTimeByShift)
                    {
                        // Sums per shift key across all of the week's entries, and a key seen for
                        // the first time starts at zero. For example, two entries with 8 h each on
                        // shift 5 give workByShift[5] = 16 h.
                        if (!workByShift.ContainsKey(shiftAndTimeSpan.Key))
                            workByShift.Add(shiftAndTimeSpan.Key, new TimeSpan(0,0,0,0));
                       
                           workByShift[shiftAndTimeSpan.Key] =  workByShift[shiftAndTimeSpan.Key] + shiftAndTimeSpan.Value;
                    }

                    foreach (var shiftAndTimeSpan in userWorkingDetailsView.OtByShift)
                    {
                        if (!otByShift.ContainsKey(shiftAndTimeSpan.Key))
                            otByShift.Add(shiftAndTimeSpan.Key, new TimeSpan(0, 0, 0, 0));

                        otByShift[shiftAndTimeSpan.Key] = otByShift[shiftAndTimeSpan.Key] + shiftAndTimeSpan.Value;
                    }
                }
            
                foreach (var workAndShift in workByShift)
                {
                    // First throws InvalidOperationException when no task has this TaskId, so
                    // every shift key in the entries must exist in the task list.
                    var shift = shifts.First(z => z.TaskId == workAndShift.Key);
                    if (shift.LongField1 > 0)
                    {
                        // The shift's work and overtime are pooled into WorkingHours first; the
                        // int cast drops fractional seconds.
                        workingDetailsView.WorkingHours += new TimeSpan(0, 0,
                            (int)(workAndShift.Value.TotalSeconds + otByShift[workAndShift.Key].TotalSeconds));

                        // The comparison uses this shift's own pooled total, not the running
                        // WorkingHours of the row. For example, with a 40-hour limit and 45 hours
                        // pooled, 5 hours (18000 s) move from WorkingHours to WorkingHoursOverTime.
                        double totalTime = workAndShift.Value.TotalSeconds + otByShift[workAndShift.Key].TotalSeconds;
                        // Holds the limit in seconds, whatever its name says: LongField1 * 60 *
                        // 60.
                        long? totalTimeInMinutes = ((shift.LongField1*60))*60;
                        double? diffrence = totalTime - totalTimeInMinutes;
                        if (diffrence > 0)
                        {

                            workingDetailsView.WorkingHoursOverTime += new TimeSpan(0, 0, (int)diffrence.Value);
                            workingDetailsView.WorkingHours -= new TimeSpan(0, 0, (int)diffrence.Value);

                        }
                    }
                    else
                    {
                        // Without a positive LongField1 there is no pooling: the shift's own work
                        // and overtime totals are added as they are.
                        workingDetailsView.WorkingHours += workAndShift.Value;
                        workingDetailsView.WorkingHoursOverTime += otByShift[workAndShift.Key];
                    }                    
                }

                // Decimal hours are built from Days, Hours and Minutes only, so seconds are
                // dropped before rounding to two places. 1 day 2 h 45 min gives 24 + 2 + 0.75 =
                // 26.75, and 10 min gives 0.17.
                workingDetailsView.WorkingHoursDecimal = Math.Round(((workingDetailsView.WorkingHours.Days * 24) +
                                                                  workingDetailsView.WorkingHours.Hours) +
                                                                 (workingDetailsView.WorkingHours.Minutes/60.00), 2);

                workingDetailsView.WorkingHoursOverTimeDecimal =
                    Math.Round(((workingDetailsView.WorkingHoursOverTime.Days*24) +
                                workingDetailsView.WorkingHoursOverTime.Hours) +
                               (workingDetailsView.WorkingHoursOverTime.Minutes/60.00), 2);

                // User fields come from the week's first entry; for a week without entries
                // FirstOrDefault passes null.
                ModelConvertionHelper.CopyUser(workingDetailsView, usersWorkingDetailsViews.FirstOrDefault());
                workingDetailsViews.Add(workingDetailsView);
                // The next week starts where this one ended, so weeks neither overlap nor leave
                // gaps.
                currentStart = currentEnd;
            }

            // Paging works on the finished week rows, after all of them are built.
            if (startIndex == -1 && count == -1)
                return workingDetailsViews;
            
            return workingDetailsViews.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Loads every row of Tasks with change detection off, since the entities are only read.
        /// ToList runs inside the using block, so the list is complete before the context is
        /// disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Task> GetAllDayTasks()
        {
            using (var context = GetDbContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                return context.Tasks.ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWeeklyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId,
            DateTime start, DateTime end)
        {
            // Counts the weeks by stepping seven days from the aligned start while the step is
            // still before end. With a Monday-aligned start and an end ten days later, steps at
            // day 0 and day 7 give 2.
            int rowCount = 0;
            var startWeek = GetStartWeek(customerId, taskId);
            if (startWeek < Convert.ToInt32(start.DayOfWeek))
                start = start.AddDays(startWeek - Convert.ToInt32(start.DayOfWeek));
            else
                start = start.AddDays(-((Convert.ToInt32(start.DayOfWeek) - startWeek + 7) % 7));

            for (var stTime = start; stTime < end; stTime = stTime.AddDays(7))
            {
                rowCount++;
            }
            return rowCount;
        }

        /// <summary>
        /// Produces weekly rows for every user in the group, ordered user by user: all weeks of the
        /// first user, then all weeks of the next. Paging slices across that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetWeeklyAttendanceReportForAllUsers(long customerId, long userGroupId,
            long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            var workingDetailsViews = new List<UserWorkingDetailsView>();
            var startWeek = GetStartWeek(customerId, taskId);
            if (startWeek < Convert.ToInt32(start.DayOfWeek))
                start = start.AddDays(startWeek - Convert.ToInt32(start.DayOfWeek));
            else
                start = start.AddDays(-((Convert.ToInt32(start.DayOfWeek) - startWeek + 7) % 7));

            var currentStart = start;

            var currentEnd = start.AddDays(7);
            if (end < currentEnd)
                end = currentEnd;

           // The count method for all users makes the same GetUserIds call, which keeps its row
           // count in step with the rows built here.
           var userIdList = GetUserIds(userGroupId, -1L);

            //Adding list of all working details 
            var userWorkingDetailsViews = new List<UserWorkingDetailsView>();
            // Entries for all users are gathered into one list once, and the per-user loop below
            // picks each user's share by UserId. A user ID listed twice would add that user's
            // entries twice and emit that user's weeks twice.
            foreach (var userId in userIdList)
            {
                userWorkingDetailsViews.AddRange(CalculateUsersWorkingDetails(Convert.ToInt64(customerId),
                    Convert.ToInt64(taskId), userId, userGroupId, start, end));
            }

           var shifts = GetAllDayTasks();

            foreach (var taskUser in userIdList)
            {
                // currentStart is reset for each user so every user gets the full run of weeks
                // from the aligned start.
                currentStart = start;
                while (currentStart < end)
                {
                    currentEnd = currentStart.AddDays(7);
                    var workingDetailsView = new UserWorkingDetailsView();
                    workingDetailsView.StartDate = currentStart;
                    workingDetailsView.EndDate = currentEnd;

                    var workByShift = new Dictionary<long, TimeSpan>();
                    var otByShift = new Dictionary<long, TimeSpan>();

                    // The filter checks the user as well as the week, since the list holds every
                    // user's entries.
                    var usersWorkingDetailsViews = userWorkingDetailsViews.Where(x => x.UserId == taskUser &&
                                                                                      x.StartDate >= currentStart &&
                                                                                      x.StartDate < currentEnd);

                    foreach (var userWorkingDetailsView in usersWorkingDetailsViews)
                    {
                        foreach (var shiftAndTimeSpan in userWorkingDetailsView.WorkTimeByShift)
                        {
                            if (!workByShift.ContainsKey(shiftAndTimeSpan.Key))
                                workByShift.Add(shiftAndTimeSpan.Key, new TimeSpan(0, 0, 0, 0));

                            workByShift[shiftAndTimeSpan.Key] = workByShift[shiftAndTimeSpan.Key] + shiftAndTimeSpan.Value;
                        }

                        foreach (var shiftAndTimeSpan in userWorkingDetailsView.OtByShift)
                        {
                            if (!otByShift.ContainsKey(shiftAndTimeSpan.Key))
                                otByShift.Add(shiftAndTimeSpan.Key, new TimeSpan(0, 0, 0, 0));

                            otByShift[shiftAndTimeSpan.Key] = otByShift[shiftAndTimeSpan.Key] + shiftAndTimeSpan.Value;
                        }
                    }

                    // Same pooling and limit rule as the single-user report: work plus overtime
                    // beyond LongField1 * 3600 seconds moves to overtime.
                    foreach (var workAndShift in workByShift)
                    {
                        var shift = shifts.First(z => z.TaskId == workAndShift.Key);
                        if (shift.LongField1 > 0)
                        {
                            workingDetailsView.WorkingHours += new TimeSpan(0, 0,
                                (int) (workAndShift.Value.TotalSeconds + otByShift[workAndShift.Key].TotalSeconds));

                            double totalTime = workAndShift.Value.TotalSeconds + otByShift[workAndShift.Key].TotalSeconds;
                            long? totalTimeInMinutes = ((shift.LongField1*60))*60;
                            double? diffrence = totalTime - totalTimeInMinutes;
                            if (diffrence > 0)
                            {

                                workingDetailsView.WorkingHoursOverTime += new TimeSpan(0, 0, (int) diffrence.Value);
                                workingDetailsView.WorkingHours -= new TimeSpan(0, 0, (int) diffrence.Value);

                            }
                        }
                        else
                        {
                            workingDetailsView.WorkingHours += workAndShift.Value;
                            workingDetailsView.WorkingHoursOverTime += otByShift[workAndShift.Key];
                        }
                    }


                    workingDetailsView.WorkingHoursDecimal = Math.Round(((workingDetailsView.WorkingHours.Days*24) +
                                                                         workingDetailsView.WorkingHours.Hours) +
                                                                        (workingDetailsView.WorkingHours.Minutes/60.00),
                        2);

                    workingDetailsView.WorkingHoursOverTimeDecimal = Math.Round(
                        ((workingDetailsView.WorkingHoursOverTime.Days*24) +
                         workingDetailsView.WorkingHoursOverTime.Hours) +
                        (workingDetailsView.WorkingHoursOverTime.Minutes/60.00), 2);

                    // A user with no entries in a week still gets a row with zero hours;
                    // FirstOrDefault then passes null.
                    ModelConvertionHelper.CopyUser(workingDetailsView,
                        usersWorkingDetailsViews.FirstOrDefault());
                    workingDetailsViews.Add(workingDetailsView);
                    currentStart = currentEnd;
                }
            }

            if (startIndex == -1 && count == -1)
                return workingDetailsViews;

            return workingDetailsViews.Skip(startIndex).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWeeklyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId,
            DateTime start, DateTime end)
        {            
            // The weeks counted from the aligned start are multiplied by the number of users,
            // matching the user-major layout of the all-users report; for example, 4 weeks and 5
            // users give 20.
            int rowCount = 0;
            var startWeek = GetStartWeek(customerId,taskId);
            if (startWeek < Convert.ToInt32(start.DayOfWeek))
                start = start.AddDays(startWeek - Convert.ToInt32(start.DayOfWeek));
            else
                start = start.AddDays(-((Convert.ToInt32(start.DayOfWeek) - startWeek + 7) % 7));

            for (var stTime = start; stTime < end; stTime = stTime.AddDays(7))
            {
                rowCount++;
            }

            var userIdList = GetUserIds(userGroupId, -1L);
            return rowCount*userIdList.Count;
        }

        #endregion


        #region Method to get Parameter 

        /// <summary>
        /// Reads the customer's Check-Out_Required setting as an int and falls back to 1 when the
        /// customer has no such row. FirstOrDefault takes a single row if several match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetCheckOut(long customerId)
        {
            int checkOut = 1;

            using (var context = GetDbContext())
            {
                var settings = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "Check-Out_Required");
                if (settings != null)
                {
                    checkOut = Convert.ToInt32(settings.SettingsValue);
                }
            }
            return checkOut;
        }

        /// <summary>
        /// Reads the StartWeek setting per customer. taskId is not part of the query, so all tasks
        /// of a customer share one week start. The value is compared against DayOfWeek numbers,
        /// where Sunday is 0, and 1 is used when no row exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetStartWeek(long customerId, long taskId)
        {
            int startWeek = 1;

            using (var context = GetDbContext())
            {
                var settings = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "StartWeek");
                if (settings != null)
                {
                    startWeek = Convert.ToInt32(settings.SettingsValue);
                }
            }
            return startWeek;
        }
     #endregion
    }
}
