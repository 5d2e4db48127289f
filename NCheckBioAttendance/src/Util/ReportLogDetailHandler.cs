/*
 * Builds a log-detail report from the raw event report for a user, group and shift over a date
 * range. Each service row becomes a ReportLogDetail carrying check-in and check-out text, an
 * employee id, a padded user id and a name. GetReportData clears the list and reloads it. It
 * throws only when loading fails with an exception, because an empty result still marks the data
 * as loaded. GetTotalPages gets a separate row count and divides it by PageSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System.Globalization;
using NCheck.Infastructure.Util;

namespace NCheckBioAttendance.Util
{
    class ReportLogDetailHandler : ReportHandler
    {
        /// <summary>
        /// Holds the actual report data
        /// </summary>
        private List<ReportLogDetail> reportData;

        public List<ReportLogDetail> ReportData
        {
            get { return reportData; }
            set { reportData = value; }
        }

        public ReportLogDetailHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize)
        {
            // The list must exist before any load, because LoadDataFromServer clears it and adds
            // to it.
            ReportData = new List<ReportLogDetail>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            this.UserShift = shift;
            this.CurrentPageIndex = 0;
            this.DataSourceNeme = "DataSetLogDetail";
        }

        /// <summary>
        /// Loads the report data from server and returns it
        /// </summary>
        public override object GetReportData()
        {
            //Load the report data
            if (!this.LoadDataFromServer(deleteCurrentData: true) && !this.isAllDataLoaded)
                throw new InvalidOperationException("Log detail report could not be loaded.");
            // Reached on success or on an empty result. Only an exception leaves isAllDataLoaded
            // false and triggers the throw above.
            return this.ReportData;
        }

        /// <summary>
        /// Gets the Report Record Count
        /// </summary>
        public override int GetRecodeCount()
        {
            return this.ReportData.Count;
        }

        /// <summary>
        /// Loads the actual data from server
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                // A reload resets the list, the page index and the loaded flag together, so the
                // count and the pages start again from zero.
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }
                //Load the report Data
                var reportDataResult = ServiceManager.AdministratorService.GetRawEventReportForUser(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
                // Check the result
                if (reportDataResult == null || reportDataResult.ReturnValue.Count == 0)
                {
                    // Without a clear, rows loaded earlier are kept and the method still returns
                    // false.
                    this.isAllDataLoaded = true;
                    return false;
                }

                foreach (var item in reportDataResult.ReturnValue)
                {
                    ReportLogDetail report = new ReportLogDetail();
                    // A null timestamp or DateTime.MinValue is shown as the text Missing. Any
                    // other value is formatted with the machine's current culture, so the output
                    // changes with the locale.
                    report.CheckOut = item.LastEventTimeStamp != null && item.LastEventTimeStamp.Value != DateTime.MinValue ? item.LastEventTimeStamp.Value.ToString(CultureInfo.CurrentCulture) : "Missing";
                    report.CheckIn = item.FirstEventTimeStamp != null && item.FirstEventTimeStamp.Value != DateTime.MinValue ? item.FirstEventTimeStamp.Value.ToString(CultureInfo.CurrentCulture) : "Missing";
                    report.EmployeeId = item.EmployeeId;
                    // The "00" format pads to at least two digits: 7 becomes 07, while 123 stays
                    // 123.
                    report.UserId = item.UserId.ToString("00");
                    report.Name = item.UserName;
                    this.ReportData.Add(report);
                }
                // Counts one page per successful load. The loaded flag is not set here, so
                // GetReportData depends on the true return value.
                this.CurrentPageIndex++;
                return true;
            }
            catch (Exception e)
            {
                // Swallows the error and returns false. Rows already added before the failure stay
                // in the list.
                return false;
            }


        }

        /// <summary>
        /// Gets the total page count
        /// </summary>
        public override int GetTotalPages()
        {
            try
            {
                // Pages are the row count divided by PageSize, rounded up. For example, 10 rows
                // with PageSize 4 gives 2.5, which becomes 3.
                return (int)Math.Ceiling(NCheck.Infastructure.Util.ServiceManager.AdministratorService.GetRawEventReportRowCountForUser(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate).ReturnValue / (double)PageSize);
           }
            catch (Exception)
            {
                // Any failure while counting reports zero pages.
                return 0;
            }
        }
    }
}
