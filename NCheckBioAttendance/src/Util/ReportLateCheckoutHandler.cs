/*
 * Fetches a late check-out report from the administrator service and keeps the rows in ReportData.
 * GetReportData clears the list and reloads it in one request for the whole date range. Any
 * exception from that load is stored in lastLoadError and then rethrown, wrapped, by
 * GetReportData. An empty result is not an error. GetTotalPages asks the service separately for a
 * row count and divides it by PageSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using System.Globalization;

namespace NCheckBioAttendance.Util
{
    public class ReportLateCheckoutHandler : ReportHandler
    {
        /// <summary>
        /// Holds any late check Out report data
        /// </summary>
        private List<ReportLateCheckoutView> reportData;

        /// <summary>
        /// Holds the error of the last failed load, if any
        /// </summary>
        private Exception lastLoadError;

        public List<ReportLateCheckoutView> ReportData
        {
            get { return reportData; }
            set { reportData = value; }
        }

        /// <summary>
        /// Work details grouping by defined here
        /// </summary>
        private WorkingDetailsGroupBy groupBy;

        public WorkingDetailsGroupBy GroupBy
        {
            get { return groupBy; }
            set { groupBy = value; }
        }

        /// <summary>
        /// CurrentPageIndex starts at 0, and this class never advances it.
        /// </summary>
        public ReportLateCheckoutHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize, WorkingDetailsGroupBy wGroupby)
        {
            ReportData = new List<ReportLateCheckoutView>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.UserShift = shift;
            this.FirstDate = firstDate;
            this.EndDate = endDate;
            this.PageSize = pageSize;
            this.GroupBy = wGroupby;
            this.CurrentPageIndex = 0;
        }

        /// <summary>
        /// This method reloads and sends back all the report data
        /// </summary>
        public override object GetReportData()
        {
            // Clearing before the reload means repeated calls do not duplicate rows.
            this.LoadDataFromServer(deleteCurrentData: true);
            // A load that returned false because of an empty result leaves this null, so an empty
            // list is returned rather than an exception.
            if (this.lastLoadError != null)
            {
                throw new InvalidOperationException("The late check-out report could not be loaded.", this.lastLoadError);
            }
            return this.ReportData;
        }

        /// <summary>
        /// This method sends back the count of the loaded records
        /// </summary>
        public override Int32 GetRecodeCount()
        {
            return this.ReportData.Count;
        }

        /// <summary>
        /// This method actually load data from server.
        /// If deleteData is passed true, it clears previous data
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            // Cleared first so that an earlier failure cannot make a later successful load look
            // failed.
            this.lastLoadError = null;
            try
            {
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }
                // The ids are formatted with the invariant culture. The whole range is requested
                // in a single call, with -1 and -1 passed as the last two arguments.
                var reportDataResult = ServiceManager.AdministratorService.GetLateCheckoutReport(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);                

                //Check the result
                if (reportDataResult == null || reportDataResult.ReturnValue.Count == 0)
                {
                    // If the caller did not ask for a clear, rows from earlier loads are kept when
                    // the result is null or empty.
                    this.isAllDataLoaded = true;
                    return false;
                }                
                else
                {
                    foreach (var rowItem in reportDataResult.ReturnValue)
                    {                        
                        this.ReportData.Add(rowItem);
                    }
                }
                // Everything comes back in one call, so a successful load also marks all data as
                // loaded.
                this.isAllDataLoaded = true;
                return true;
            }
            catch (Exception e)
            {
                // The exception is swallowed here and only surfaced later, through GetReportData.
                this.lastLoadError = e;
                return false;
            }


        }

        /// <summary>
        /// This method returns total existing page count
        /// </summary>
        public override int GetTotalPages()
        {
            try
            {
              // Pages are the row count divided by PageSize, rounded up. For example, 45 rows with
              // PageSize 20 gives 2.25, which becomes 3.
              return (int)Math.Ceiling(NCheck.Infastructure.Util.ServiceManager.AdministratorService.GetLateCheckoutReportRowCount(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate).ReturnValue / (double)PageSize);
            }
            catch (Exception)
            {
               // On failure this falls back to CurrentPageIndex, which is 0 for this handler.
               return CurrentPageIndex;
            }
        }
    }
}
