/*
 * Builds the rows of a monthly summary report from daily attendance records fetched from the
 * administrator service, for one user or for a whole user group over a date range. The data is
 * loaded by LoadDataFromServer. It turns each daily record into a work-hours row and, unless the
 * handler is in work-only mode, an overtime row. GetReportData always reloads from scratch and
 * throws if that load failed. GetTotalPages works out a page count from the number of users,
 * separately from the loaded rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Services;
using System.Globalization;
using NCheck.Infastructure.Util;
using NCheck.Core.Model.Custom;
namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Report handler whose ReportData holds ReportMonthlySummary rows, with work rows flagged by
    /// IsWorkDetails and overtime rows not.
    /// </summary>
    class ReportMonthlySummaryDetailHandler : ReportHandler
    {
        
        #region Propertis

        /// <summary>
        /// list of report data
        /// </summary>
        public List<ReportMonthlySummary> ReportData { get; set; }

        /// <summary>
        /// report range(to check daily,weekly or monthly)
        /// </summary>
        public ReportRange RptRange { get; set; }

        /// <summary>
        /// When true, only work rows are produced and the overtime row for each daily record is
        /// left out, so the row count equals the record count.
        /// </summary>
        bool _isWorkOnly;
        #endregion

        #region Contructor
        /// <summary>
        /// default contructor
        /// </summary>
        /// <param name="reportType">type of the report</param>
        /// <param name="userid">selected user</param>
        /// <param name="userGroupId">selected group</param>
        /// <param name="shift">selected shift</param>
        /// <param name="reportRange">selected report range</param>
        /// <param name="firstDate">first date</param>
        /// <param name="endDate">last date</param>
        /// <param name="pageSize">page size</param>
        public ReportMonthlySummaryDetailHandler(ReportType reportType, long userid, long userGroupId, NCheck.Core.Model.Custom.TaskWithGroups shift,
             ReportRange reportRange, DateTime firstDate, DateTime endDate, int pageSize,bool isWorkOnly)
        {
            ReportData = new List<ReportMonthlySummary>();
            ReportType = reportType;
            UserId = userid;
            UserGroupId = userGroupId;
            UserShift = shift;
            RptRange = reportRange;
            FirstDate = firstDate;
            EndDate = endDate;
            PageSize = pageSize;
            CurrentPageIndex = 0;
            // Name under which the report consumer looks up the data set for these rows.
            DataSourceNeme = "DataSetMonthlySummaryDetails";
            _isWorkOnly = isWorkOnly;
        }
        #endregion
        /// <summary>
        /// get data for the report
        /// </summary>
        /// <returns>list of report data</returns>
        public override object GetReportData()
        {
            // LoadDataFromServer returns false on every path, so the real signal is
            // isAllDataLoaded. It is true after any completed load, empty results included, and
            // false only when an exception was caught, which is the one case that throws here.
            if (!LoadDataFromServer(true) && !isAllDataLoaded)
                throw new InvalidOperationException("Monthly summary report could not be loaded.");
            return ReportData;
        }
        /// <summary>
        /// gets the all record count
        /// </summary>
        /// <returns>no of records</returns>
        public override int GetRecodeCount()
        {
            // Counts rows, not daily records: with work-only mode off each record gives two rows,
            // so 10 records count as 20.
            return ReportData.Count;
        }
        /// <summary>
        /// get daly report details from server
        /// </summary>
        /// <param name="deleteCurrentData"></param>
        /// <returns></returns>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                // A reload drops old rows and the loaded flag first, so a later failure is seen by
                // GetReportData as not loaded.
                if (deleteCurrentData)
                {
                    ReportData.Clear();
                    CurrentPageIndex = 0;
                    isAllDataLoaded = false;
                }
                switch (RptRange)
                {
                    // Only the Custom range is handled; any other range leaves the list empty or
                    // as it was, and still marks everything loaded.
                    case ReportRange.Custom:
                        {
                            // A UserId of -1 selects every user in the group; any other value asks
                            // for that one user.
                            if (UserId != -1)
                            {
                                // Arguments go as customer, task, user, group, then the date
                                // range; the two trailing -1 values are passed unchanged.
                                var userDetilsList = ServiceManager.AdministratorService.GetDailyAttendanceReportForUser(
                                   Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                   UserShift.TaskId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture),
                                   UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
                                // No reply or no records counts as a finished, empty load rather
                                // than an error.
                                if (userDetilsList == null || userDetilsList.ReturnValue.Count == 0)
                                {
                                    isAllDataLoaded = true;
                                    return false;
                                }
                                else
                                {
                                    foreach (var details in userDetilsList.ReturnValue)
                                    {
                                        // Work and overtime rows are added as a pair for each
                                        // record, so with overtime on the list alternates work,
                                        // overtime, work, overtime.
                                        ReportData.Add(getWorkDetails(details));
                                        if (!_isWorkOnly)
                                        {
                                            ReportData.Add(getOTDetails(details));

                                        }
                                    }
                                }
                                // This single-user path returns before the sort below, so its rows
                                // keep the order the service returned them in.
                                isAllDataLoaded = true;
                                return false;
                            }
                            else
                            {
                                
                                 // The group-wide call takes the group id before the task id, in
                                 // the opposite order to the single-user call.
                                 var userDetilsList = ServiceManager.AdministratorService.GetDailyAttendanceReportForAllUsers(
                                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                                    UserGroupId.ToString(CultureInfo.InvariantCulture),
                                    UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
                                if (userDetilsList == null || userDetilsList.ReturnValue.Count == 0)
                                {
                                    isAllDataLoaded = true;
                                    return false;
                                }
                                else
                                {

                                    foreach (var details in userDetilsList.ReturnValue)
                                    {
                                        ReportData.Add(getWorkDetails(details));
                                        if (!_isWorkOnly)
                                        {
                                            ReportData.Add(getOTDetails(details));

                                        }
                                    }
                                }

                               
                            }
                        }
                        break;


                }
                // OrderBy is a stable sort, so a work row and its overtime row share a StartDate
                // and stay together with the work row first.
                ReportData = ReportData.OrderBy(x => x.StartDate).ToList();
                isAllDataLoaded = true;
                // Returning false is normal success here; callers check isAllDataLoaded instead.
                return false;
            }
            catch (Exception)
            {

                // Any failure, including from the server call, keeps whatever rows were added
                // before it and leaves isAllDataLoaded false, so GetReportData reports the error.
                return false;
            }
        }
        /// <summary>
        /// gets total pages of the session
        /// </summary>
        /// <returns>total no of pages</returns>
        public override int GetTotalPages()
        {
            int count = 0;
             try
            {
                // Pages are counted per user, not per row. For all users the count comes from the
                // common-role groups attached to the selected task.
                if (UserId == -1)
                {

                    List<String> groupIds = new List<String>();


                    // The task comes from StaticData.SelectedTask, not from UserShift, so it can
                    // differ from the task used to load the rows.
                    List<UserGroup> groups = ServiceManager.AdministratorService.GetAttachedUserGroupsToTask(StaticData.SelectedTask.TaskId.ToString(CultureInfo.InvariantCulture))
                        .ReturnValue.ToList();

                    // Returning early when there are no groups, or no common-role groups below,
                    // also keeps Aggregate from running on an empty list, which would throw.
                    if (groups.Count == 0) return 0;

                    List<UserGroup> userGroups = groups.Where(userGroup => userGroup.Role == UserGroupRole.Common).ToList();
                    if (userGroups.Count == 0) return 0;
                    userGroups.ForEach(item => groupIds.Add(item.UserGroupId.ToString()));
                    // Group ids are joined with commas, so groups 3 and 7 are sent as "3,7"; the
                    // flag is passed as the string "False".
                    count += ServiceManager.AdministratorService.GetAttachedUsersCountToUserGroups(Properties.Settings.Default.CustomerId.ToString(), groupIds.Aggregate((i, j) => i + "," + j), "False").ReturnValue;
                }
                else
                {
                    // A single user always counts as one, which gives one page for any PageSize of
                    // at least 1.
                    count = 1;
                }
                // Rounds up, so 45 users with a PageSize of 20 gives 2.25, which becomes 3 pages.
                return (int)Math.Ceiling((double)count / (double)PageSize);
            }
            catch (Exception)
            {
                // On any failure the current page index is returned in place of a computed total.
                return CurrentPageIndex;

            }

        }

        #region Helper Methods
        /// <summary>
        /// Maps a daily record to a work row: Date is the day of the month of StartDate, and
        /// DispalyDate formats it with the current culture, for example Mar-05 in an English
        /// culture.
        /// </summary>
        private ReportMonthlySummary getWorkDetails(UserWorkingDetailsView userworkingDetails)
        {
            return new ReportMonthlySummary()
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
        /// Same mapping as the work row, but Hours and HoursDecimal take the overtime values and
        /// IsWorkDetails is false.
        /// </summary>
        private ReportMonthlySummary getOTDetails(UserWorkingDetailsView userworkingDetails)
        {
            return new ReportMonthlySummary()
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
        /// Folds whole days into the hour field, so 1 day 2 hours 5 minutes 9 seconds becomes
        /// "26:05:09".
        /// </summary>
        private string TimeSpanToString(TimeSpan timeSpan)
        {
            return string.Format("{0}:{1}:{2}", ((timeSpan.Days * 24) + timeSpan.Hours).ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
        }
        #endregion
    }
}
