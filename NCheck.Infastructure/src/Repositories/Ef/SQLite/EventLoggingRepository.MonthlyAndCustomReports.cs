using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Implements <see cref="IEventLoggingRepository"/>
    /// This class contains methods for Working with  EventLogging Objects using Entity Framework For SQLite database .
    /// </summary>
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Gets Monthly Atendance Work Details for Specific User.
        /// </summary>
        /// <remarks>
        /// Gets a list of monthly working details of specific user (reguled and flixible).
        /// </remarks>
        /// <param name="customerId">User CustomerId .</param>
        /// <param name="taskId">Task Id for User Flixiblity.</param>
        /// <param name="userId">user Identity for determining Working Time.</param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details.</param>
        /// <param name="start">Start date for  Monthly Attendance.</param>
        /// <param name="end">End Date for  Monthly Attendance.</param>
        /// <param name="startIndex">Paging Setting:Start index of the requested result.</param>
        /// <param name="count">Count Paging Setting:the total number of the request result.</param>
        /// <returns> Returns an IList of<see cref="UserWorkingDetailsView"/>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForUser(long customerId, long taskId, long userId,
            long userGroupId,
            DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkingDetailsView> workDetailsModelsList = new List<UserWorkingDetailsView>();
            var endDay = GetCheckOut(customerId);
            // The start date is moved to the month beginning using the customer's end-of-day
            // setting, so month rows follow that boundary and not midnight. The row-count method
            // uses the same alignment.
            start = DateTimeUtil.MoveToMonthBegin(endDay, start);

            var monthEnd = start.AddMonths(1);
            // At least one full month is always reported, even when end is earlier than the
            // aligned month end.
            if (end < monthEnd) end = monthEnd; //Min Duration .

            var workTasks = GetAllDayTasks();
            var workCalcDetailsModels = CalculateUsersWorkingDetails(customerId, taskId, userId, userGroupId, start, end);
            // With no detail records at all, the list stays empty and no zero rows are produced.
            if (workCalcDetailsModels != null && workCalcDetailsModels.Count > 0)
            {
                while (start < end)
                {
                    var currentEnd = start.AddMonths(1);

                    var currentDetailsModel = new UserWorkingDetailsView
                    {
                        StartDate = start,
                        EndDate = currentEnd
                    };

                    // The per-shift totals are rebuilt for each month, so nothing carries over
                    // from one month to the next.
                    Dictionary<long, TimeSpan> workingHoursByShift = new Dictionary<long, TimeSpan>();
                    Dictionary<long, TimeSpan> workingHoursOverTimeByShift = new Dictionary<long, TimeSpan>();
                    // Only detail records that lie completely inside [start, currentEnd) are
                    // counted. A record that crosses a month boundary lands in neither month.
                    IEnumerable<UserWorkingDetailsView> currentCalcDetalis =
                        workCalcDetailsModels.Where(w => w.StartDate >= start && w.EndDate <= currentEnd);
                    foreach (var calcDetails in currentCalcDetalis)
                    {
                        foreach (var workAndShift in calcDetails.WorkTimeByShift)
                        {
                            if (!workingHoursByShift.ContainsKey(workAndShift.Key))
                                workingHoursByShift.Add(workAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursByShift[workAndShift.Key] = workingHoursByShift[workAndShift.Key] +
                                                                    workAndShift.Value;
                        }

                        foreach (var otAndShift in calcDetails.OtByShift)
                        {
                            if (!workingHoursOverTimeByShift.ContainsKey(otAndShift.Key))
                                workingHoursOverTimeByShift.Add(otAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursOverTimeByShift[otAndShift.Key] =
                                workingHoursOverTimeByShift[otAndShift.Key] + otAndShift.Value;
                        }
                    }

                    foreach (var workAndShift in workingHoursByShift)
                    {
                        // First throws if a shift key has no matching task in the customer's
                        // default tasks. Every shift that appears in WorkTimeByShift must
                        // therefore exist there.
                        var workTask = workTasks.First(t => t.TaskId == workAndShift.Key);

                        // A positive LongField2 is read as a minimum number of hours per month for
                        // this shift. Worked time plus recorded overtime is pooled first, and only
                        // the part above that minimum counts as overtime. Example: LongField2 =
                        // 160 with 150 h worked and 20 h overtime pools to 170 h. That gives 10 h
                        // overtime and leaves 160 h of working hours.
                        if (workTask.LongField2 != null && workTask.LongField2 > 0)
                        {
                            // The pooled seconds are cast to int, so fractions of a second are
                            // dropped. The overtime lookup throws KeyNotFoundException if a shift
                            // has work time but no entry in OtByShift.
                            currentDetailsModel.WorkingHours += new TimeSpan(0, 0, 0,
                                                                             (int)
                                                                             (workAndShift.Value.TotalSeconds +
                                                                              workingHoursOverTimeByShift[
                                                                                  workAndShift.Key].TotalSeconds));
                            // This reads the pooled time of this shift only, so the order in which
                            // shifts are visited does not change how much time is moved to overtime.
                            var currentWorkingHoursInSeconds = workAndShift.Value.TotalSeconds +
                                                               workingHoursOverTimeByShift[workAndShift.Key].TotalSeconds;
                            var currentMinWorkingHoursInSeconds = workTask.LongField2*60*60;
                            var currentOverTimeInSeconds = currentWorkingHoursInSeconds - currentMinWorkingHoursInSeconds;
                            if (currentOverTimeInSeconds > 0)
                            {
                                currentDetailsModel.WorkingHoursOverTime += new TimeSpan(0, 0,
                                                                                         (int) currentOverTimeInSeconds);
                                currentDetailsModel.WorkingHours -= new TimeSpan(0, 0, (int) currentOverTimeInSeconds);
                            }
                        }
                        else
                        {
                            // Without a positive minimum, both the worked time and the recorded
                            // overtime are taken as they are. Here too the overtime lookup needs a
                            // key for this shift.
                            currentDetailsModel.WorkingHours += workAndShift.Value;
                            currentDetailsModel.WorkingHoursOverTime +=
                                workingHoursOverTimeByShift[workAndShift.Key];
                        }
                    }

                    // Only days, hours and minutes go into the decimal value, so seconds are
                    // ignored. Example: 1 day 2 h 30 min gives 24 + 2 + 0.5 = 26.5.
                    currentDetailsModel.WorkingHoursDecimal =
                        Math.Round(
                            currentDetailsModel.WorkingHours.Days*24 + currentDetailsModel.WorkingHours.Hours +
                            (currentDetailsModel.WorkingHours.Minutes/60.0), 2);
                    currentDetailsModel.WorkingHoursOverTimeDecimal =
                        Math.Round(
                            currentDetailsModel.WorkingHoursOverTime.Days*24 +
                            currentDetailsModel.WorkingHoursOverTime.Hours +
                            (currentDetailsModel.WorkingHoursOverTime.Minutes/60.0), 2);
                    // If the month has no detail records, FirstOrDefault passes null to CopyUser.
                    ModelConvertionHelper.CopyUser(currentDetailsModel, currentCalcDetalis.FirstOrDefault());
                    workDetailsModelsList.Add(currentDetailsModel);
                    start = currentEnd;
                }
            }

            // Passing -1 for both startIndex and count returns every row without paging.
            if (startIndex == -1 && count == -1)
            {
                return workDetailsModelsList;
            }
            return workDetailsModelsList.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Gets Monthly Attendance's rows Count for Spcefic User with related Task .
        /// </summary>
        /// <remarks>
        /// Gets a list of monthly working details for spceific User .
        /// </remarks>
        /// <param name="customerId">User CustomerId .</param>
        /// <param name="taskId">Task Id for User Flixiblity .</param>
        /// <param name="userId">user Identity for determining Working Time.</param>
        /// <param name="userGroupId">Group Id for Group-Tasks work Details.</param>
        /// <param name="start">start date for Monthly Attendance.</param>
        /// <param name="end">End Date for  Monthly Attendance.</param>
        /// <returns> Returns count of Data Rows.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMonthlyAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId,
            DateTime start, DateTime end)
        {
            int rowCount = 0;

            var endDay = GetCheckOut(customerId);
            start = DateTimeUtil.MoveToMonthBegin(endDay, start);
            // This counts months from the aligned start up to end but does not apply the one-month
            // minimum used by the report. When end is before the first month end after start, the
            // count can differ from the number of report rows.
            while (start < end)
            {
                rowCount++;
                start = start.AddMonths(1);
            }
            return rowCount;
        }

        /// <summary>
        /// Gets  Monthly Attendance for all User with User Group .
        /// </summary>
        /// <remarks>
        /// Gets a list of monthly working details for all User With Group .
        /// </remarks>
        /// <param name="customerId">User CustomerId .</param>
        /// <param name="userGroupId">Group Id for Group-Tasks work Details.</param>
        /// <param name="taskId">Task Id for User Flixiblity. </param>
        /// <param name="start">Start Date for  Monthly Attendance. </param>
        /// <param name="end">End Date for  Monthly Attendance.</param>
        /// <param name="startIndex">Paging Setting:Start index of the requested result.</param>
        /// <param name="count">Count Paging Setting:the total number of the request result.</param>
        /// <returns> Returns an IList <see cref="UserWorkingDetailsView"/> .</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetMonthlyAttendanceReportForAllUsers(long customerId, long userGroupId,
            long taskId, DateTime start, DateTime end,
            int startIndex, int count)
        {
            List<UserWorkingDetailsView> workDetailsModelsList = new List<UserWorkingDetailsView>();

            var endDay = GetCheckOut(customerId);
            start = DateTimeUtil.MoveToMonthBegin(endDay, start);

            var monthEnd = start.AddMonths(1);
            if (end < monthEnd) end = monthEnd; //Min Duration .

            var workTasks = GetAllDayTasks();
            var workCalcDetailsModels = new List<UserWorkingDetailsView>();
            // The users list is fetched once and used both to load the records and to build the
            // output. The row order is therefore grouped by user, and months run in order within
            // each user.
            var usersList = GetUserIds(userGroupId, -1);
            foreach (var user in usersList)
            {
                // All users' records are collected into one list and then filtered per user by
                // UserGuid in each month. That filter assumes each user value matches the UserGuid
                // on that user's records.
                workCalcDetailsModels.AddRange(CalculateUsersWorkingDetails(customerId, taskId, user, userGroupId, start, end));
            }
            foreach (var taskUser in usersList)
            {
                var currentStart = start;
                // Unlike the single-user report, every user gets one row per month even when they
                // have no records. That makes the row count users times months.
                while (currentStart < end)
                {
                    var currentEnd = currentStart.AddMonths(1);

                    var currentDetailsModel = new UserWorkingDetailsView
                        {
                            StartDate = currentStart,
                            EndDate = currentEnd
                        };

                    Dictionary<long, TimeSpan> workingHoursByShift = new Dictionary<long, TimeSpan>();
                    Dictionary<long, TimeSpan> workingHoursOverTimeByShift = new Dictionary<long, TimeSpan>();
                    IEnumerable<UserWorkingDetailsView> currentCalcDetalis =
                        workCalcDetailsModels.Where(w => w.UserId == taskUser && w.StartDate >= currentStart && w.EndDate <= currentEnd);
                    foreach (var calcDetails in currentCalcDetalis)
                    {
                        foreach (var workAndShift in calcDetails.WorkTimeByShift)
                        {
                            if (!workingHoursByShift.ContainsKey(workAndShift.Key))
                                workingHoursByShift.Add(workAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursByShift[workAndShift.Key] = workingHoursByShift[workAndShift.Key] +
                                                                    workAndShift.Value;
                        }

                        foreach (var otAndShift in calcDetails.OtByShift)
                        {
                            if (!workingHoursOverTimeByShift.ContainsKey(otAndShift.Key))
                                workingHoursOverTimeByShift.Add(otAndShift.Key, new TimeSpan(0, 0, 0, 0));
                            workingHoursOverTimeByShift[otAndShift.Key] =
                                workingHoursOverTimeByShift[otAndShift.Key] + otAndShift.Value;
                        }
                    }

                    foreach (var workAndShift in workingHoursByShift)
                    {
                        var workTask = workTasks.First(t => t.TaskId == workAndShift.Key);

                        // The same pooled minimum-hours rule as the single-user report applies
                        // here. Each shift's pooled time is compared with its own minimum, so
                        // the shift order does not affect the overtime split.
                        if (workTask.LongField2 != null && workTask.LongField2 > 0)
                        {
                            currentDetailsModel.WorkingHours += new TimeSpan(0, 0, 0,
                                                                             (int)
                                                                             (workAndShift.Value.TotalSeconds +
                                                                              workingHoursOverTimeByShift[
                                                                                  workAndShift.Key].TotalSeconds));
                            var currentWorkingHoursInSeconds = workAndShift.Value.TotalSeconds +
                                                               workingHoursOverTimeByShift[workAndShift.Key].TotalSeconds;
                            var currentMinWorkingHoursInSeconds = workTask.LongField2*60*60;
                            var currentOverTimeInSeconds = currentWorkingHoursInSeconds - currentMinWorkingHoursInSeconds;
                            if (currentOverTimeInSeconds > 0)
                            {
                                currentDetailsModel.WorkingHoursOverTime += new TimeSpan(0, 0,
                                                                                         (int) currentOverTimeInSeconds);
                                currentDetailsModel.WorkingHours -= new TimeSpan(0, 0, (int) currentOverTimeInSeconds);
                            }
                        }
                        else
                        {
                            currentDetailsModel.WorkingHours += workAndShift.Value;
                            currentDetailsModel.WorkingHoursOverTime +=
                                workingHoursOverTimeByShift[workAndShift.Key];
                        }
                    }

                    currentDetailsModel.WorkingHoursDecimal =
                        Math.Round(
                            currentDetailsModel.WorkingHours.Days*24 + currentDetailsModel.WorkingHours.Hours +
                            (currentDetailsModel.WorkingHours.Minutes/60.0), 2);
                    currentDetailsModel.WorkingHoursOverTimeDecimal =
                        Math.Round(
                            currentDetailsModel.WorkingHoursOverTime.Days*24 +
                            currentDetailsModel.WorkingHoursOverTime.Hours +
                            (currentDetailsModel.WorkingHoursOverTime.Minutes/60.0), 2);
                    // A user with no records in a month passes null to CopyUser.
                    ModelConvertionHelper.CopyUser(currentDetailsModel, currentCalcDetalis.FirstOrDefault());
                    workDetailsModelsList.Add(currentDetailsModel);
                    currentStart = currentEnd;
                }
            }
            if (startIndex == -1 && count == -1)
            {
                return workDetailsModelsList;
            }
            return workDetailsModelsList.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Gets Monthly Attendance rows count For all Users. With Group .
        /// </summary>
        /// <remarks>
        /// gets a list of monthly working details for all users By Group .
        /// </remarks>
        /// <param name="customerId">User CustomerId.Rep. </param>
        /// <param name="userGroupId">Group Id for Group-Tasks work Details. </param>
        /// <param name="taskId">Task Id for User Flixiblity .</param>
        /// <param name="start">start date for Monthly Attendance.</param>
        /// <param name="end">End Date for  Monthly Attendance.</param>
        /// <returns> Returns count of Data Rows .</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMonthlyAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start,
            DateTime end)
        {
            int rowCount = 0;
            var endDay = GetCheckOut(customerId);
            start = DateTimeUtil.MoveToMonthBegin(endDay, start);
            while (start < end)
            {
                rowCount++;
                start = start.AddMonths(1);
            }
            var usersList = GetUserIds(userGroupId, -1);
            // This is the number of months times the number of users in the group, matching the
            // full per-user, per-month layout of the all-users monthly report. Like the
            // single-user count, it does not apply the one-month minimum.
            return rowCount*usersList.Count;
        }

        /// <summary>
        /// Gets Custom Duration Attendance Report for Specific User .
        /// </summary>
        /// <remarks>
        /// Gets a list of custom duration working details for specific user (wheter it is regular or flixible )
        /// </remarks>
        /// <param name="customerId">User CustomerId </param>
        /// <param name="taskId">Task Id for User Flixiblity  </param>
        /// <param name="userId">user Identity for determining Working Time.</param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details.</param>
        /// <param name="start">Start Date for Custom Duration Attendance. </param>
        /// <param name="end">End Date for Custom Duration Attendance.</param>
        /// <returns> Returns an IList of <see cref="UserWorkingDetailsView"/>  .</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetCustomAttendanceReportForUser(long customerId, long taskId, long userId,
            long userGroupId,
            DateTime start, DateTime end)
        {
            List<UserWorkingDetailsView> workDetailsModelsList = new List<UserWorkingDetailsView>();

            // Unlike the monthly reports, the dates here are used as given. There is no alignment
            // to a month start and no minimum duration.
            var workCalcDetailsModels = CalculateUsersWorkingDetails(customerId, Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId, start, end);

            UserWorkingDetailsView currentDetailsModel = new UserWorkingDetailsView
                {
                    StartDate = start,
                    EndDate = end
                };
            // Each record's stored hours and decimals are simply added up. The minimum-hours
            // overtime split is not recalculated for the combined period.
            foreach (var calcDetails in workCalcDetailsModels)
            {
                currentDetailsModel.WorkingHours += calcDetails.WorkingHours;
                // Adding per-record decimals that were already rounded can differ slightly from
                // converting the summed TimeSpan.
                currentDetailsModel.WorkingHoursDecimal += calcDetails.WorkingHoursDecimal;
                currentDetailsModel.WorkingHoursOverTime += calcDetails.WorkingHoursOverTime;
                currentDetailsModel.WorkingHoursOverTimeDecimal += calcDetails.WorkingHoursOverTimeDecimal;
                // Each pass overwrites the user fields, so the last record's user data is what
                // remains. With no records, a single empty row is still returned.
                ModelConvertionHelper.CopyUser(currentDetailsModel, calcDetails);
            }
            workDetailsModelsList.Add(currentDetailsModel);
            return workDetailsModelsList;
        }

        /// <summary>
        /// Gets Count Rows for  Custom Duration Attendance Report for Specific User  .
        /// </summary>
        /// <remarks>
        /// Gets a list of custom duration working details for specific user (wheter it is regular or flixible )
        /// </remarks>
        /// <param name="customerId">User CustomerID   </param>
        /// <param name="taskId">Task Id for User Flixiblity    </param>
        /// <param name="userId">user Identity for determining Working Time. </param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details.</param>
        /// <param name="start">Start Date for  Duration Attendance.</param>
        /// <param name="end">End Date for  Duration Attendance.</param>
        /// <returns> Returns Rows count  .</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCustomAttendanceReportRowCountForUser(long customerId, long taskId, long userId, long userGroupId,
            DateTime start, DateTime end)
        {
            // The single-user custom report always returns exactly one row, so this count is fixed
            // at 1.
            return 1;
        }

        /// <summary>
        /// Gets Custom Duration Attendance Report for All User With Group .
        /// </summary>
        /// <remarks>
        /// Gets a list of custom duration working details for all user by group( whether it is regular or flixible)
        /// </remarks>
        /// <param name="customerId">User CustomerId  </param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details.</param>
        /// <param name="taskId">Task Id for User Flixiblity.</param>
        /// <param name="start">Start Date for  Custom Duration Attendance.</param>
        /// <param name="end">End Date for  Custom Duration Attendance.</param>
        /// <param name="startIndex">Paging Setting:Start index of the requested result.</param>
        /// <param name="count">Count Paging Setting:the total number of the request result.</param>
        /// <returns>Returns IList<UserWorkingDetailsView>  - A list of  custom duration working details for all users of group.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserWorkingDetailsView> GetCustomAttendanceReportForAllUsers(long customerId, long userGroupId,
            long taskId,
            DateTime start, DateTime end, int startIndex, int count)
        {
            List<UserWorkingDetailsView> workDetailsModelsList = new List<UserWorkingDetailsView>();

            var workCalcDetailsModels = new List<UserWorkingDetailsView>();
            var usersList = GetUserIds(userGroupId, -1);
            foreach (var user in usersList)
            {
                workCalcDetailsModels.AddRange(CalculateUsersWorkingDetails(customerId, taskId, user, userGroupId, start, end));
            }
            foreach (var taskUser in usersList)
            {
                // Every group member gets one row, even one with no records in the period.
                UserWorkingDetailsView currentDetailsModel = new UserWorkingDetailsView
                    {
                        StartDate = start,
                        EndDate = end
                    };
                foreach (var calcDetails in workCalcDetailsModels.Where(w => w.UserId == taskUser))
                {
                    currentDetailsModel.WorkingHours += calcDetails.WorkingHours;
                    currentDetailsModel.WorkingHoursDecimal += calcDetails.WorkingHoursDecimal;
                    currentDetailsModel.WorkingHoursOverTime += calcDetails.WorkingHoursOverTime;
                    currentDetailsModel.WorkingHoursOverTimeDecimal += calcDetails.WorkingHoursOverTimeDecimal;
                    ModelConvertionHelper.CopyUser(currentDetailsModel, calcDetails);
                }
                workDetailsModelsList.Add(currentDetailsModel);
            }
            if (startIndex == -1 && count == -1)
            {
                return workDetailsModelsList;
            }
            return workDetailsModelsList.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Gets Custom Duration Count Rows Attendance Report for All User With Group .
        /// </summary>
        /// <remarks>
        /// Gets a list of custom Duration working details for all user by group.
        /// </remarks>
        /// <param name="customerId">User CustomerId.</param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details.</param>
        /// <param name="taskId">Task Id for User Flixiblity.</param>
        /// <param name="start">Start Date for Duration Attendance.</param>
        /// <param name="end">End Date for Duration Attendance.</param>
        /// <returns> Returns Count Of Rows.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCustomAttendanceReportRowCountForAllUsers(long customerId, long userGroupId, long taskId, DateTime start,
            DateTime end)
        {
            var usersList = GetUserIds(userGroupId, -1);
            // There is one row per user in the group, matching the all-users custom report.
            return usersList.Count;
        }

        /// <summary>
        /// Gets Daily Productivity Report for Specific User .
        /// </summary>
        /// <remarks>
        /// Represents productivity details for a spcefic User (whether it is regular or flixible ) .
        /// </remarks>
        /// <param name="customerId">User CustomerId  .</param>
        /// <param name="taskId">Task Identity for User Flixiblity  .</param>
        /// <param name="userId">user Identity for determining Working Time. </param>
        /// <param name="userGroupId">Group Id for Group-Tasks Work Details. </param>
        /// <param name="earlyArrivalMax">Allowed Devation for early Arrival .</param>
        /// <param name="lateDepartureMax">Allowed Devation for Late Departure .</param>
        /// <param name="start">Start Date for Daily Productivity report .</param>
        /// <param name="end">End Date for Daily Productivity report .</param>
        /// <param name="isFlexibleHour">is Flixible Hour Task Setting .</param>
        /// <param name="startIndex">Paging Setting:Start index of the requested result.</param>
        /// <param name="count">Paging Setting:the total number of the request result.</param>
        /// <param name="averageBy">Average Settings for Specific User (1-given day,2-user weekly,3-user monthly,4-user yearly,5-user overall)</param>
        /// <returns>Returns IList of<see cref="UserProductivityDetailsView"/>  .</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UserProductivityDetailsView> GetProductivityReportForUser(long customerId, long taskId, long userId,
            long userGroupId, long earlyArrivalMax, long lateDepartureMax,
            DateTime start, DateTime end, bool isFlexibleHour, int startIndex, int count, int averageBy)
        {
            // Paging is applied after the full productivity list has been built.
            var calcDetailsList = calcualteUserProductivityDetails(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), userGroupId,
                earlyArrivalMax, lateDepartureMax, start, end, isFlexibleHour, averageBy);
            if (startIndex == -1 && count == -1)
            {
                return calcDetailsList;
            }
            return calcDetailsList.Skip(startIndex).Take(count).ToList();
        }
    }
}
