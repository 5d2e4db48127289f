/*
 * Builds daily worksheet rows (check-in, check-out, worked and overtime hours) for one user or for
 * all users of a group, over a shift and a date range. LoadDataFromServer asks the administrator
 * service for the whole range in one call. It keeps the raw wrappers in
 * UserWorkSheetDetailsViewDataList and flattens the details they hold into ReportData through
 * GetDetails. GetReportData reloads from scratch and throws when a load fails without being marked
 * complete. GetTotalPages asks separate row-count service methods and divides the count by
 * PageSize, while GetRecodeCount only counts the rows already loaded.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

using System.Printing;
using System.Windows.Xps;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Drawing.Printing;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Get user time return value like created date,checkin,checkout,worked hour ect
    /// </summary>
    class ReportUserWorkSheetHandler : ReportHandler
    {
        /// <summary>
        /// Flattened report rows. Each load appends to this list, and it is cleared only when a
        /// load is asked to delete current data.
        /// </summary>
        private List<ReportUserWorkSheetDetail> _reportData;

        public List<ReportUserWorkSheetDetail> ReportData
        {
            get { return _reportData; }
            set { _reportData = value; }
        }

        /// <summary>
        /// Raw response of the latest load. It is replaced rather than appended, so after repeated
        /// loads without clearing it can hold fewer rows than ReportData.
        /// </summary>
        private IList<UserWorkSheetDetailsViewDataWrapper> _userWorkSheetDetailsViewDataList;

        public IList<UserWorkSheetDetailsViewDataWrapper> UserWorkSheetDetailsViewDataList
        {
            get { return _userWorkSheetDetailsViewDataList; }
            set { _userWorkSheetDetailsViewDataList = value; }
        }
        private WorkingDetailsGroupBy _groupBy;

        public WorkingDetailsGroupBy GroupBy
        {
            get { return _groupBy; }
            set { _groupBy = value; }
        }
        /// <summary>
        /// check user one day status
        /// </summary>
        public ReportUserWorkSheetHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize, WorkingDetailsGroupBy wGroupby)
        {
            this.ReportData = new List<ReportUserWorkSheetDetail>();
           this. UserWorkSheetDetailsViewDataList = new List<UserWorkSheetDetailsViewDataWrapper>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.UserShift = shift;
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            this.GroupBy = wGroupby;
            this.CurrentPageIndex = 0;
            this.DataSourceNeme = "DataSetUserWorkSheet";
        }

        /// <summary>
        /// get user detail
        /// </summary>
        public override object GetReportData()
        {
            // Each false return in the load sets isAllDataLoaded, except the one from the catch,
            // and a clearing load first resets the flag to false. So this throws only after an
            // exception, such as one from a null UserShift or a null collection.
            if (!LoadDataFromServer(true) && !isAllDataLoaded)
                throw new InvalidOperationException("User worksheet report could not be loaded.");
            return ReportData;
        }

        public override int GetRecodeCount()
        {
            // Counts loaded rows only, so it stays 0 until a load has run, and it ignores the
            // server count that GetTotalPages uses.
            return ReportData.Count;
        }

        /// <summary>
        /// get user details from server
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }

                    // -1 means all users of UserGroupId; any other value reports on that one user.
                    if (this.UserId != -1)
                    {
                        // The argument order differs between the calls: here the task comes before
                        // the user and the group, while the all-users call below puts the group
                        // before the task.
                        var response =
                            ServiceManager.AdministratorService.GetDailyWorkSheetReportForUser(
                                Settings.Default.CustomerId.ToString(
                                    CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                                UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture),
                                this.FirstDate, this.EndDate, -1, -1);

                        // A null response or an empty list ends the load as complete with no rows.
                        // A null ReturnValue instead throws and lands in the catch.
                        if (response == null || response.ReturnValue.Count == 0)
                        {
                            this.isAllDataLoaded = true;
                            return false;
                        }

                        this.UserWorkSheetDetailsViewDataList = response.ReturnValue;
                            foreach (UserWorkSheetDetailsViewDataWrapper responseResult in response.ReturnValue)
                            {
                                // Unlike the all-users path, a null or empty wrapper here stops
                                // the load at once. Rows already added from earlier wrappers are
                                // kept.
                                if (responseResult==null || responseResult.UserWorkSheetDetailsViewCollection.Count == 0)
                                {
                                    this.isAllDataLoaded = true;
                                    return false;
                                }
                                foreach (UserWorkSheetDetailsView workingDetail in responseResult.UserWorkSheetDetailsViewCollection)
                                {
                                    ReportUserWorkSheetDetail rUWSD = GetDetails(workingDetail);
                                    this.ReportData.Add(rUWSD);
                                }
                            }

                        // This path returns false even after adding rows. The flag set to true
                        // here is what keeps GetReportData from throwing.
                        this.isAllDataLoaded = true;
                            return false;
                        
                    }
                    else
                    {
                        var response =
                            ServiceManager.AdministratorService.GetDailyWorkSheetReportForAllUsers(
                                Settings.Default.CustomerId.ToString(
                                    CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), this.FirstDate, this.EndDate, -1, -1);

                        if (response == null || response.ReturnValue.Count == 0)
                        {
                            this.isAllDataLoaded = true;
                            return false;
                        }

                        this.UserWorkSheetDetailsViewDataList = response.ReturnValue;

                        foreach (UserWorkSheetDetailsViewDataWrapper responseResult in response.ReturnValue)
                        {
                            // Null or empty wrappers are skipped, so one entry without details
                            // does not cut off the rest.
                            if (responseResult == null || responseResult.UserWorkSheetDetailsViewCollection.Count == 0)
                            {
                                continue;
                            }
                            foreach (UserWorkSheetDetailsView workingDetail in responseResult.UserWorkSheetDetailsViewCollection)
                            {
                                ReportUserWorkSheetDetail rUWSD = GetDetails(workingDetail);
                                this.ReportData.Add(rUWSD);
                            }                           
                            
                        }

                        this.isAllDataLoaded = true; ;
                            return true;
                        
                    }
            }
            catch (Exception ex)
            {
                // The exception is dropped and isAllDataLoaded keeps its earlier value, which is
                // false after a clearing load. GetReportData turns that state into an
                // InvalidOperationException.
                return false;
            }
        }

        /// <summary>
        /// get user details
        /// </summary>
        private ReportUserWorkSheetDetail GetDetails(UserWorkSheetDetailsView workingDetail)
        {
            // Copies the view field by field. StringField1 supplies EmployeeCode, and both the
            // text and the decimal forms of worked and overtime hours are kept.
            ReportUserWorkSheetDetail rUWSD = new ReportUserWorkSheetDetail()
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
                CheckInTime = workingDetail.CheckInTime,
                CheckOutTime = workingDetail.CheckOutTime,
                
            };
           return rUWSD;
        }

        public override int GetTotalPages()
        {
            int count = 0;
            try
            {
                // Uses the same branch choice and arguments as LoadDataFromServer, but calls the
                // row-count methods.
                if (this.UserId != -1)
                {
                    count =  ServiceManager.AdministratorService.GetDailyWorkSheetReportRowCountForUser(
                        Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture),
                        UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), this.FirstDate,
                        this.EndDate).ReturnValue;
                }
                else
                {
                    count = ServiceManager.AdministratorService.GetDailyWorkSheetReportRowCountForAllUsers(
                Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), 
                UserGroupId.ToString(CultureInfo.InvariantCulture), this.UserShift.TaskId.ToString(CultureInfo.InvariantCulture), 
                this.FirstDate, this.EndDate).ReturnValue;
                }

                // Pages round up: 45 rows with PageSize 20 give 2.25, so 3 pages.
                return (int)Math.Ceiling((double)count / (double)PageSize);
            }
            catch (Exception ex)
            {
                // On error the current page index is returned in place of a page count.
                return CurrentPageIndex;
            }
        }

    }
}
