/*
 * Builds the rows of an attendance summary report over a daily, weekly, monthly or custom date
 * range, for one user or for all users of a group and shift. The constructor only stores the
 * filters. GetReportData reloads everything through LoadDataFromServer, which picks one of eight
 * AdministratorService calls by RptRange and by whether UserId is -1. Each returned row becomes a
 * work entry in ReportData and, unless work-only was requested, an overtime entry as well. The
 * isAllDataLoaded flag inherited from ReportHandler is how GetReportData tells a finished load
 * from a failed one, and GetTotalPages separately asks the service for a user count to derive a
 * page count.
 */
namespace NCheckBioAttendance.Util
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Infastructure.Util;

    /// <summary>
    /// Report summary over range handler
    /// </summary>
    public class ReportSummaryOverRangeHandler : ReportHandler
    {
        #region Public properties

        /// <summary>
        /// Report Data 
        /// </summary>
        public List<ReportDailySummary> ReportData { get; set; }

        /// <summary>
        /// Report range
        /// </summary>
        public ReportRange RptRange { get; set; } 

        #endregion

        #region Private Properties

        /// <summary>
        /// Is set to true then only work is added into the list
        /// </summary>
        private bool _isWorkOnly; 

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSummaryOverRangeHandler" /> class.
        /// </summary>
        /// <param name="userid">The user id.</param>
        /// <param name="reportRange">The report range.</param>
        /// <param name="firstDate">The first date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="isWorkOnly">Is set to true then only work, work and ovetime is added </param>
        public ReportSummaryOverRangeHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, ReportRange reportRange, DateTime firstDate, DateTime endDate, int pageSize, bool isWorkOnly) : base()
        {
            // Starts empty so GetRecodeCount returns 0 and GetReportData has a list to clear
            // before the first load.
            this.ReportData = new List<ReportDailySummary>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.UserShift = shift;
            // RptRange picks which service call LoadDataFromServer makes; a value outside the four
            // handled ranges loads nothing but still marks the data as loaded.
            this.RptRange = reportRange;
            // Both dates are passed unchanged to whichever range call is made, so the service
            // decides how the range is bounded.
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            // GetTotalPages also falls back to this index when its service calls throw.
            this.CurrentPageIndex = 0;
            this.DataSourceNeme = "DataSet1"; // Use my dataset
            // When false, each service row yields two report entries (work then overtime), so the
            // report count doubles.
            this._isWorkOnly = isWorkOnly;
        }

        /// <summary>
        /// Gets the report data data set.
        /// </summary>
        /// <returns></returns>
        public override object GetReportData()
        {
            // LoadDataFromServer returns false on all of its paths, so the throw depends only on
            // isAllDataLoaded. Passing true resets that flag first, and it stays false only when
            // the load ended in the catch block; an empty result or a normal finish both set it to
            // true and the list is returned.
            if (!this.LoadDataFromServer(true) && !this.isAllDataLoaded)
                throw new InvalidOperationException("Summary over range report could not be loaded.");
            // Returns the current ReportData reference; LoadDataFromServer replaces the list when
            // it sorts, so callers should not keep an earlier reference.
            return this.ReportData;
        }

        /// <summary>
        /// Gets the recode count.
        /// </summary>
        /// <returns></returns>
        public override int GetRecodeCount()
        {
            // Counts report entries, not service rows: 4 service rows with work-only off give 8.
            return this.ReportData.Count;
        }

        /// <summary>
        /// Loads the data from server.
        /// </summary>
        /// <param name="deleteCurrentData">if set to <c>true</c> [delete current data].</param>
        /// <returns></returns>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                // Clearing the list and resetting isAllDataLoaded is what lets GetReportData
                // detect a failed load; without the reset, a flag left true by an earlier load
                // would hide an exception.
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }

                // Every case follows the same pattern: call the range-specific report for one user
                // or for all users, stop on an empty result, otherwise append entries built by
                // getWorkDetails and getOTDetails.
                switch (this.RptRange)
                {
                    case ReportRange.Daily:
                        // A UserId of -1 selects the all-users report for the group; any other
                        // value requests the report for that single user.
                        if (this.UserId != -1)
                        {
                            // Single user
                            var workingDateDetails = ServiceManager.AdministratorService.GetDailyAttendanceReportForUser(
                                Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), this.UserId.ToString(CultureInfo.InvariantCulture), this.UserGroupId.ToString(CultureInfo.InvariantCulture),
                                this.FirstDate, this.EndDate, -1, -1);
                            // An empty or missing result is treated as a complete load with no
                            // rows, not as an error.
                            if (workingDateDetails == null || workingDateDetails.ReturnValue.Count == 0)
                            {
                                this.isAllDataLoaded = true;
                                return false;
                            }

                            // Rows are appended to whatever ReportData already holds, so without
                            // deleteCurrentData a second load adds duplicates.
                            foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                            {
                                this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                if (!this._isWorkOnly)
                                {
                                    this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                }
                            }

                            // The single-user branches return here before the StartDate ordering
                            // at the end of the method, so their entries keep the order the
                            // service returned.
                            this.isAllDataLoaded = true;
                            return false;
                        }
                        else
                        {
                            // All Users
                            var workingDateDetails = ServiceManager.AdministratorService.GetDailyAttendanceReportForAllUsers(
                                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                    this.UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                                    this.FirstDate, this.EndDate, -1, -1);
                            // Unlike the single-user call, the all-users call takes the group id
                            // before the task id and no user id.
                            if (workingDateDetails == null || workingDateDetails.ReturnValue.Count == 0)
                            {
                                this.isAllDataLoaded = true;
                                return false;
                            }

                            // With work-only off, a row for a user produces a work entry
                            // immediately followed by its overtime entry.
                            foreach (var userworkingDetails in workingDateDetails.ReturnValue)
                            {
                                this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                if (!this._isWorkOnly)
                                {
                                    this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                }
                            }
                        }
                        // The all-users branches break out of the switch instead of returning, so
                        // their entries are sorted below.
                        break;
                    case ReportRange.Weekly:
                        {
                            if (this.UserId != -1)
                            {
                                var workingDateDetails = ServiceManager.AdministratorService.GetWeeklyAttendanceReportForUser(
                                       Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                       this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), this.UserId.ToString(CultureInfo.InvariantCulture), this.UserGroupId.ToString(CultureInfo.InvariantCulture),
                                       this.FirstDate, this.EndDate, -1, -1);
                                // From this range on, a null ReturnValue is checked as well as a
                                // null response.
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }

                                this.isAllDataLoaded = true;
                                return false;
                            }
                            else
                            {
                                // Returns every user of the group and shift for the week, one row
                                // per service result.
                                var workingDateDetails = ServiceManager.AdministratorService.GetWeeklyAttendanceReportForAllUsers(
                                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                        this.UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                                        this.FirstDate, this.EndDate, -1, -1);
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }
                            }
                        }
                        break;
                    case ReportRange.Monthly:
                        {
                            if (this.UserId != -1)
                            {
                                // Same flow as the weekly single-user branch, with the monthly
                                // report call.
                                var workingDateDetails = ServiceManager.AdministratorService.GetMonthlyAttendanceReportForUser(
                                       Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                       this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), this.UserId.ToString(CultureInfo.InvariantCulture), this.UserGroupId.ToString(CultureInfo.InvariantCulture),
                                       this.FirstDate, this.EndDate, -1, -1);
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }

                                this.isAllDataLoaded = true;
                                return false;
                            }
                            else
                            {
                                // Same flow as the weekly all-users branch, with the monthly
                                // report call.
                                var workingDateDetails = ServiceManager.AdministratorService.GetMonthlyAttendanceReportForAllUsers(
                                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                        this.UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                                        this.FirstDate, this.EndDate, -1, -1);
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }
                            }
                        }
                        break;
                    case ReportRange.Custom:
                        {
                            if (this.UserId != -1)
                            {
                                // The custom range relies entirely on FirstDate and EndDate as
                                // given by the caller.
                                var workingDateDetails = ServiceManager.AdministratorService.GetCustomAttendanceReportForUser(
                                       Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                       this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), this.UserId.ToString(CultureInfo.InvariantCulture), this.UserGroupId.ToString(CultureInfo.InvariantCulture),
                                       this.FirstDate, this.EndDate, -1, -1);
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }

                                this.isAllDataLoaded = true;
                                return false;
                            }
                            else
                            {
                                // Same all-users flow as the other ranges, with the custom report
                                // call.
                                var workingDateDetails = ServiceManager.AdministratorService.GetCustomAttendanceReportForAllUsers(
                                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                        this.UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                                        this.FirstDate, this.EndDate, -1, -1);
                                if (workingDateDetails == null || workingDateDetails.ReturnValue == null || workingDateDetails.ReturnValue.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }

                                foreach (UserWorkingDetailsView userworkingDetails in workingDateDetails.ReturnValue)
                                {
                                    this.ReportData.Add(this.getWorkDetails(userworkingDetails));
                                    if (!this._isWorkOnly)
                                    {
                                        this.ReportData.Add(this.getOTDetails(userworkingDetails));
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                // OrderBy is stable, so entries with equal StartDate keep their order and each
                // work entry stays ahead of its overtime entry; the result is a new list assigned
                // back to ReportData.
                this.ReportData = this.ReportData.OrderBy(x => x.StartDate).ToList();
                // Reached for the all-users branches and for an unhandled range, both of which end
                // as a complete load.
                this.isAllDataLoaded = true;
            }
            catch (Exception)
            {
                // Any exception from the service or the mapping ends the load here, leaving
                // isAllDataLoaded as reset above so GetReportData throws.
                return false;
            }
            // Reached after every normal all-users load; the return value never signals success,
            // only isAllDataLoaded does.
            return false;
        }

        /// <summary>
        /// Gets the total pages.
        /// </summary>
        /// <returns></returns>
        public override int GetTotalPages()
        {
            // Pages are counted in users, not in report entries, so PageSize is users per page.
            int totalUserCount = 0;
            try
            {
                // Mirrors the -1 convention of LoadDataFromServer: -1 means all users, anything
                // else one user.
                if (this.UserId == -1)
                {
                    var groupIds = new List<string>();
                    // Uses the task in StaticData.SelectedTask, not UserShift, to find the groups
                    // whose users are counted.
                    var allGroups = ServiceManager.AdministratorService.GetAttachedUserGroupsToTask(StaticData.SelectedTask.TaskId.ToString(CultureInfo.InvariantCulture)).ReturnValue.ToList();
                    // No attached groups means no users, so zero pages.
                    if (allGroups.Count == 0)
                    {
                        return 0;
                    }

                    // Only groups with the Common role are counted; if none are left the page
                    // count is zero, which also keeps Aggregate below from running on an empty
                    // list.
                    var userGroups = allGroups.Where(userGroup => userGroup.Role == UserGroupRole.Common).ToList();
                    if (userGroups.Count == 0)
                    {
                        return 0;
                    }

                    userGroups.ForEach(item =>
                    {
                        groupIds.Add(item.UserGroupId.ToString());
                    });

                    // The group ids are joined into one comma-separated string, for example groups
                    // 3 and 7 give "3,7", and a single count of users across those groups is
                    // requested.
                    totalUserCount += ServiceManager.AdministratorService.GetAttachedUsersCountToUserGroups(Properties.Settings.Default.CustomerId.ToString(), groupIds.Aggregate((i, j) => i + "," + j), "False").ReturnValue;
                }
                else
                {
                    // Only for one user
                    totalUserCount = 1;
                }

                // Rounds up so a partial page still counts: 45 users with a PageSize of 20 gives
                // 45 / 20.0 = 2.25, rounded up to 3 pages; one user gives 1 page for any PageSize
                // of 1 or more.
                return (int)Math.Ceiling(totalUserCount / (double)this.PageSize);
            }
            catch (Exception)
            {
                // Any failure in the service calls yields the current page index instead of a page
                // count.
                return this.CurrentPageIndex;
            }
        }

        #endregion

        #region Private Methots

        /// <summary>
        /// Gets the work details.
        /// </summary>
        /// <param name="userworkingDetails">The userworking details.</param>
        /// <returns></returns>
        private ReportDailySummary getWorkDetails(UserWorkingDetailsView userworkingDetails)
        {
            // Builds the work-hours entry for one service row; EmployeeCode comes from
            // StringField1, and Date and DispalyDate both come from StartDate, so a row starting
            // on 5 March gives Date 5 and, in an English culture, DispalyDate "Mar-05".
            return new ReportDailySummary()
            {
                IsWorkDetails = true,
                Name = userworkingDetails.Name,
                EmployeeCode = userworkingDetails.StringField1,
                UserId = userworkingDetails.UserId,
                Hours = userworkingDetails.WorkingHours,
                HoursDecimal = userworkingDetails.WorkingHoursDecimal,
                EndDate = userworkingDetails.EndDate,
                StartDate = userworkingDetails.StartDate,
                Date = userworkingDetails.StartDate.Day, 
                DispalyDate = userworkingDetails.StartDate.ToString("MMM-dd", CultureInfo.CurrentCulture)
            };
        }

        /// <summary>
        /// Gets the OT details.
        /// </summary>
        /// <param name="userworkingDetails">The userworking details.</param>
        /// <returns></returns>
        private ReportDailySummary getOTDetails(UserWorkingDetailsView userworkingDetails)
        {
            // Same mapping as getWorkDetails except that the hours come from the overtime fields
            // and IsWorkDetails is false, which is how a consumer tells the two entries of one row
            // apart.
            return new ReportDailySummary()
            {
                IsWorkDetails = false,
                Name = userworkingDetails.Name,
                EmployeeCode = userworkingDetails.StringField1,
                UserId = userworkingDetails.UserId,
                Hours = userworkingDetails.WorkingHoursOverTime,
                HoursDecimal = userworkingDetails.WorkingHoursOverTimeDecimal,
                EndDate = userworkingDetails.EndDate,
                StartDate = userworkingDetails.StartDate,
                Date = userworkingDetails.StartDate.Day,
                DispalyDate = userworkingDetails.StartDate.ToString("MMM-dd", CultureInfo.CurrentCulture)
            };
        }

        /// <summary>
        /// Times the span to string.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        /// <returns></returns>
        private string TimeSpanToString(TimeSpan timeSpan)
        {
            // Uses the current culture's time separator and falls back to a colon when the culture
            // defines none.
            var timeSep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            if (string.IsNullOrEmpty(timeSep))
            {
                timeSep = ":";
            }
            // Days are folded into the hour field so the result never wraps at 24 hours: 1 day, 2
            // hours, 3 minutes and 4 seconds formats as "26:03:04" with a colon separator.
            return string.Format("{0}{3}{1}{3}{2}", (timeSpan.Days * 24 + timeSpan.Hours).ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"), timeSep);
        }

        #endregion


    }
}
