/*
 * Loads individual check-in and check-out events with location data from the administrator service
 * and turns each one into a ReportLogDetailWithLocation row. GetReportData clears the list and
 * reloads it, and throws only when the load fails with an exception. While mapping, the event id
 * becomes a direction label, the coordinate strings are parsed to doubles, and the ShowLatLon
 * setting is copied onto every row as 1 or 0. GetTotalPages divides a separate row count by
 * PageSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System.Globalization;
using NCheck.Infastructure.Util;
using NCheckDefaultEvents = NCheck.Infastructure.Repositories.Ef.SQLite.NCheckDefaultEvents;

namespace NCheckBioAttendance.Util
{
    class ReportLogDetailWithAddressHandler : ReportHandler
    {
        /// <summary>
        /// Holds the report data , A list of LogDetail with  address
        /// </summary>
        private List<ReportLogDetailWithLocation> reportData;

        public List<ReportLogDetailWithLocation> ReportData
        {
            get { return reportData; }
            set { reportData = value; }
        }

        /// <summary>
        /// Whether latitude and longitude are shown in the report
        /// </summary>
        public Boolean ShowLatLon { get; set; }

        /// <summary>
        /// creates the report handler, this constructor is identical to all other handler 
        /// not having an address (Lat Lon)
        /// </summary>
        public ReportLogDetailWithAddressHandler(ReportType reportType, long userid, long userGroupId,TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize, bool showLatLon)
        {
            ReportData = new List<ReportLogDetailWithLocation>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            this.UserShift = shift;
            // The page index starts at 0 and rises by one for each successful load.
            this.CurrentPageIndex = 0;
            this.DataSourceNeme = "DataSetLogDetailsWithAddress";
            // Stored on the handler and copied onto each row when the data is loaded, so changing
            // it later affects only rows loaded afterwards.
            this.ShowLatLon = showLatLon;
        }

        /// <summary>
        /// Gets the ReportData
        /// </summary>
        public override object GetReportData()
        {
            // An empty result sets isAllDataLoaded before returning false, so only an exception
            // reaches the throw.
            if (!this.LoadDataFromServer(deleteCurrentData: true) && !this.isAllDataLoaded)
                throw new InvalidOperationException("Log report with location could not be loaded.");
            return this.ReportData;
        }

        /// <summary>
        /// Gets the total record count
        /// </summary>
        public override int GetRecodeCount()
        {
            return this.ReportData.Count;
        }
        /// <summary>
        /// Loads data from server
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                // A reload resets the list, the page index and the loaded flag together.
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }
                 // Requests the full range in one call, with -1 and -1 as the last two arguments.
                 var reportDataResult = ServiceManager.AdministratorService.GetLogReportWithLocation(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString() , UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
               
                // Without a clear, earlier rows are kept and the method returns false.
                if (reportDataResult == null || reportDataResult.ReturnValue.Count == 0)
                {
                    this.isAllDataLoaded = true;
                    return false;
                }

                foreach (var item in reportDataResult.ReturnValue)
                {
                    // Each row is built with the current time passed to its constructor.
                    ReportLogDetailWithLocation newReport = new ReportLogDetailWithLocation(DateTime.Now);
                    // Only the time of day of the task start is kept, and its date is dropped.
                    newReport.TaskStartTime = item.TaskStart.TimeOfDay;
                    newReport.TimeStamp = item.TimeStamp;
                    // Any event id other than CheckIn, including unknown ids, is labelled
                    // Check-out.
                    newReport.InOutDirection = item.EventId == (long)NCheckDefaultEvents.CheckIn ? "Check-in" : "Check-out";
                    newReport.EmployeeCode = item.EmployeeId;
                    newReport.UserId = item.UserId.ToString("00");
                    newReport.Name = item.UserName;
                    double lat = 0.0;
                    double lon = 0.0;
                    // The return value of TryParse is ignored. A null or unparsable string, such
                    // as "12,5" under the invariant culture, leaves the coordinate at 0.0.
                    double.TryParse(item.Lat, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                    double.TryParse(item.Lon, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                    newReport.Lat = lat;
                    newReport.Lon = lon;
                    newReport.Address = item.Address;
                    newReport.Description = item.Description;
                    // The report gets an integer flag rather than a bool: true becomes 1 and false
                    // becomes 0.
                    newReport.ShowLatLon = this.ShowLatLon ? 1 : 0;
                    newReport.DeviceDescription = item.DeviceDescription;
                    this.ReportData.Add(newReport);
                }
                // Counts one page per successful load. The loaded flag stays false on success, so
                // GetReportData depends on the true return value.
                this.CurrentPageIndex++;
                return true;
            }
            catch (Exception e)
            {
                // Swallows the error. Rows mapped before the failure remain in the list.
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
                // Pages are the row count divided by PageSize, rounded up. For example, 21 rows
                // with PageSize 10 gives 2.1, which becomes 3.
                return (int)Math.Ceiling(NCheck.Infastructure.Util.ServiceManager.AdministratorService.GetLogReportWithLocationCount(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate).ReturnValue / (double)PageSize);
           }
            catch (Exception)
            {
                // A failed count reports zero pages.
                return 0;
            }
        }

    }
}
