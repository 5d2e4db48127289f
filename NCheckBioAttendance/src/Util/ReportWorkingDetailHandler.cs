/*
 * Loads the rows of a working-hours report from the administrator service and hands them to the
 * report viewer as a list of ReportWorkingDetail. The constructor stores the filter: user, user
 * group, shift, range, dates and page size. GetReportData then calls LoadDataFromServer with a
 * reset, which picks one of eight service calls by range and by whether UserId is -1, converts
 * each returned view with GetDetails and appends it to ReportData. GetTotalPages asks the matching
 * row-count call and divides by PageSize, and GetRecodeCount reports how many rows are held.
 */
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Every method reads base ReportHandler members (UserId, UserGroupId, UserShift, FirstDate,
    /// EndDate, PageSize, CurrentPageIndex, isAllDataLoaded), and the constructor fills all of them
    /// except isAllDataLoaded.
    /// </summary>
    class ReportWorkingDetailHandler : ReportHandler
    {
        /// <summary>
        /// A userid of -1 selects the all-users calls for the user group, and any other value
        /// narrows the report to that user. A null shift makes every load and count fail, because
        /// each branch reads its TaskId inside a try.
        /// </summary>
        public ReportWorkingDetailHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift,
           ReportRange reportRange, DateTime firstDate, DateTime endDate, int pageSize,
           WorkingDetailsGroupBy wGroupby)
        {
            // Starts empty, so GetRecodeCount returns 0 before the first load.
            ReportData = new List<ReportWorkingDetail>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.UserShift = shift;
            this.RptRange = reportRange;
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            this.GroupBy = wGroupby;
            // Paging starts at the first page, and this class only ever sets the index to 0.
            this.CurrentPageIndex = 0;
            // Fixed data source name that goes with the rows this handler returns.
            this.DataSourceNeme = "DataSetWorkingDetails";
        }


        /// <summary>
        /// This class never replaces the list; it only clears and refills it, so GetReportData
        /// always hands out the same instance.
        /// </summary>
        public List<ReportWorkingDetail> ReportData { get; set; }

        /// <summary>
        /// Chooses which family of service calls LoadDataFromServer and GetTotalPages use.
        /// </summary>
        public ReportRange RptRange { get; set; }

        public WorkingDetailsGroupBy GroupBy { get; set; }

        /// <summary>
        /// Every call reloads from scratch, so the list holds one fresh result set and never keeps
        /// rows from an earlier call. An empty result, or a range outside the four handled cases,
        /// returns an empty list rather than throwing. Only an exception during the load leads to
        /// the InvalidOperationException.
        /// </summary>
        public override object GetReportData()
        {
            if (!LoadDataFromServer(true) && !isAllDataLoaded)
                throw new InvalidOperationException("Working detail report could not be loaded.");
            return ReportData;
        }

        /// <summary>
        /// Counts the rows already loaded, not the server's total; GetTotalPages gives the paged
        /// total.
        /// </summary>
        public override int GetRecodeCount()
        {
            return ReportData.Count;
        }

        /// <summary>
        /// Fetches the whole range in one call. The two -1 arguments are passed in every branch
        /// instead of a page index and size, and isAllDataLoaded ends up true on every path except
        /// an exception. The method returns false on every path, so only isAllDataLoaded staying
        /// false tells a failure, which GetReportData checks. Any exception is swallowed here, and
        /// ReportData keeps whatever was added before the failure.
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                // The reset is what lets GetReportData detect a failure: isAllDataLoaded goes back
                // to false before the fetch, so an exception leaves it false.
                if (deleteCurrentData)
                {
                    ReportData.Clear();
                    CurrentPageIndex = 0;
                    isAllDataLoaded = false;
                }
                // Each range has a per-user and an all-users call, and the four cases repeat the
                // same shape with only the service method changing.
                switch (RptRange)
                {
                    case ReportRange.Daily:
                        // -1 stands for all users in UserGroupId; any other id sends that user
                        // together with the group.
                        if (UserId != -1)
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            // Invariant culture keeps the formatting of the ids independent of the
                            // machine's regional settings.
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            string userId = UserId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            // The argument order here is shift, then user, then group; the
                            // all-users call below takes the group before the shift.
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetDailyAttendanceReportForUser(
                              customerId, shiftId, userId, userGroupId, FirstDate, EndDate, -1, -1);
                            // A null wrapper, a null list and an empty list all count as no data.
                            // The load is marked complete, so GetReportData returns the empty list
                            // without throwing.
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            // Rows are appended in the order the service returns them.
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }
                            isAllDataLoaded = true;

                        }
                        else
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            // The group id comes before the shift id in this call, unlike in the
                            // per-user call.
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetDailyAttendanceReportForAllUsers(
                              customerId, userGroupId, shiftId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }

                        }

                        // The all-users branches set isAllDataLoaded only through the assignment
                        // after the switch.
                        break;

                    // Same shape as Daily, using the weekly service calls.
                    case ReportRange.Weekly:
                        if (UserId != -1)
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            string userId = UserId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetWeeklyAttendanceReportForUser(
                              customerId, shiftId, userId, userGroupId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);

                            }
                            isAllDataLoaded = true;
                        }
                        else
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetWeeklyAttendanceReportForAllUsers(
                              customerId, userGroupId, shiftId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }

                        }

                        break;


                    // Same shape as Daily, using the monthly service calls.
                    case ReportRange.Monthly:
                        if (UserId != -1)
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            string userId = UserId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetMonthlyAttendanceReportForUser(
                              customerId, shiftId, userId, userGroupId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);

                            }
                            isAllDataLoaded = true;

                        }
                        else
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetMonthlyAttendanceReportForAllUsers(
                              customerId, userGroupId, shiftId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }

                        }

                        break;

                    // Custom is fetched here, but GetTotalPages has no Custom case.
                    case ReportRange.Custom:
                        if (UserId != -1)
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            string userId = UserId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetCustomAttendanceReportForUser(
                              customerId, shiftId, userId, userGroupId, FirstDate, EndDate, -1, -1);
                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }
                            isAllDataLoaded = true;

                        }
                        else
                        {
                            IAdministratorService obj = ServiceManager.AdministratorService;
                            string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                            string userGroupId = UserGroupId.ToString(CultureInfo.InvariantCulture);
                            string shiftId = UserShift.TaskId.ToString(CultureInfo.InvariantCulture);
                            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> reportData = obj.GetCustomAttendanceReportForAllUsers(
                              customerId, userGroupId, shiftId, FirstDate, EndDate, -1, -1);

                            if (reportData == null || reportData.ReturnValue == null || reportData.ReturnValue.Count == 0)
                            {
                                isAllDataLoaded = true;
                                return false;
                            }
                            foreach (var ud in reportData.ReturnValue)
                            {
                                ReportWorkingDetail reportUser = GetDetails(ud);

                                ReportData.Add(reportUser);
                            }
                        }

                        break;
                }


                // Reached after any successful case. It is also reached when RptRange matches none
                // of the four cases; then nothing is fetched and ReportData stays empty.
                isAllDataLoaded = true;
                return false;

            }
            catch (Exception)
            {
                // Returns without touching isAllDataLoaded, so after a reset it stays false and
                // GetReportData throws.
                return false;
            }
        }

        /// <summary>
        /// Copies one service view into a report row, field by field. EmployeeCode comes from
        /// StringField1, and both the formatted and the decimal forms of worked and overtime hours
        /// are carried over.
        /// </summary>
        private ReportWorkingDetail GetDetails(UserWorkingDetailsView workingDetail)
        {
            return new ReportWorkingDetail
            {
                Name = workingDetail.Name,
                UserId = workingDetail.UserId,
                EmployeeCode = workingDetail.StringField1,
                WorkedHours = workingDetail.WorkingHours,
                WorkedHoursDecimal = workingDetail.WorkingHoursDecimal,
                WorkedHoursOverTime = workingDetail.WorkingHoursOverTime,
                WorkedHoursOverTimeDecimal = workingDetail.WorkingHoursOverTimeDecimal,
                StartDate = workingDetail.StartDate,
                EndDate = workingDetail.EndDate,
            };

        }

        /// <summary>
        /// Asks the service for the row count under the same range and filter that
        /// LoadDataFromServer uses, then rounds up to whole pages. Custom has no case here, so for
        /// it, and for any other unhandled range, the count stays 0 and the result is 0 pages.
        /// </summary>
        public override int GetTotalPages()
        {
            int totalRowCount = 0;
            try
            {
                switch (RptRange)
                {
                    case ReportRange.Daily:
                        if (UserId != -1)
                        {
                            // ReturnValue is read straight off the result, so a null wrapper
                            // raises an exception inside the try and ends in the catch.
                            totalRowCount = ServiceManager.AdministratorService.GetDailyAttendanceReportRowCountForUser(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              UserId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        else
                        {
                            totalRowCount = ServiceManager.AdministratorService.GetDailyAttendanceReportRowCountForAllUsers(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        break;

                    case ReportRange.Weekly:
                        if (UserId != -1)
                        {
                            totalRowCount = ServiceManager.AdministratorService.GetWeeklyAttendanceReportRowCountForUser(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              UserId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        else
                        {
                            totalRowCount = ServiceManager.AdministratorService.GetWeeklyAttendanceReportRowCountForAllUsers(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        break;

                    case ReportRange.Monthly:
                        if (UserId != -1)
                        {
                            totalRowCount = ServiceManager.AdministratorService.GetMonthlyAttendanceReportRowCountForUser(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              UserId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        else
                        {
                            totalRowCount = ServiceManager.AdministratorService.GetMonthlyAttendanceReportRowCountForAllUsers(
                              Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                              UserGroupId.ToString(CultureInfo.InvariantCulture),
                              UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                              FirstDate, EndDate).ReturnValue;
                        }
                        break;
                }

                // Example: 45 rows with a PageSize of 20 gives 2.25, rounded up to 3 pages; 40
                // rows gives exactly 2.
                return (int)Math.Ceiling((double)totalRowCount / (double)PageSize);
            }
            catch (Exception)
            {
                // On any failure this returns CurrentPageIndex, which this class sets only to 0,
                // so callers see zero pages instead of an exception.
                return this.CurrentPageIndex;
            }

        }

    }
}
