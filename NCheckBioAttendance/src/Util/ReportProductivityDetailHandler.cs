/*
 * Loads productivity figures for a user or group over a date range with one administrator-service
 * call and copies each result into a ReportProductivityDetail row. The early and late limits, the
 * flexible-hours flag and the report range are all passed to the service. No filtering or grouping
 * happens here. GetReportData always clears and reloads before returning the list, and any error
 * from the service goes straight to the caller.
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
    class ReportProductivityDetailHandler : ReportHandler
    {
        #region Propertis

        /// <summary>
        /// list of report data
        /// </summary>
        public List<ReportProductivityDetail> ReportData { get; set; }

        /// <summary>
        /// report range(to check daily,weekly or monthly)
        /// </summary>
        public ReportRange RptRange { get; set; }

        /// <summary>
        /// EarlyMax, LateMax and IsFlexibleHours are set only by the constructor or callers and are
        /// sent to the service unchanged on each load.
        /// </summary>
        public int EarlyMax { get; set; }
        public int LateMax { get; set; }
        public bool IsFlexibleHours { get; set; }

        #endregion
        #region Contructor

        /// <summary>
        /// default contructor
        /// </summary>
        /// <param name="reportType">type of the report</param>
        /// <param name="userid">selected user</param>
        /// <param name="userGroupId">selected group</param>
        /// <param name="shift">selected shift</param>
        /// <param name="range">selected report range</param>
        /// <param name="firstDate">first date</param>
        /// <param name="endDate">last date</param>
        /// <param name="pageSize">page size</param>
        public ReportProductivityDetailHandler(ReportType reportType, long userid, long userGroupId, NCheck.Core.Model.Custom.TaskWithGroups shift,
           ReportRange range, DateTime firstDate, DateTime endDate, int pageSize,int earlyMax,int lateMax,bool isFlexibleHour)
        {
            ReportData = new List<ReportProductivityDetail>();
            ReportType = reportType;
            UserId = userid;
            UserGroupId = userGroupId;
            UserShift = shift;
            RptRange = range;
            FirstDate = firstDate;
            EndDate = endDate;
            PageSize = pageSize;
            CurrentPageIndex = 0;
            EarlyMax = earlyMax;
            LateMax = lateMax;
            IsFlexibleHours = isFlexibleHour;
            
        }
        #endregion
        /// <summary>
        /// get data for the report
        /// </summary>
        /// <returns>list of report data</returns>
        public override object GetReportData()
        {
            // The boolean result is ignored; a failed load surfaces as the exception
            // LoadDataFromServer rethrows, not as a return value.
            LoadDataFromServer(true);
            return ReportData;
        }
        /// <summary>
        /// gets the all record count
        /// </summary>
        /// <returns>no of records</returns>
        public override int GetRecodeCount()
        {
            // One row per service record, since no extra rows are built.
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
                // Clearing before the call means a failed reload cannot leave stale rows from an
                // earlier load mixed with new ones.
                if (deleteCurrentData)
                {
                    ReportData.Clear();
                    CurrentPageIndex = 0;
                    isAllDataLoaded = false;
                }
                // The report range goes to the service as its integer enum value, so daily, weekly
                // or monthly handling happens there rather than in a switch here.
                var userDetilsList = ServiceManager.AdministratorService.GetProductivityReport(
                   Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                   UserShift.TaskId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1, EarlyMax, LateMax, IsFlexibleHours, (int)RptRange);
                // No reply or an empty result is treated as a completed load with no rows.
                if (userDetilsList == null || userDetilsList.ReturnValue.Count == 0)
                {
                    isAllDataLoaded = true;
                    return false;
                }
                // Each field is copied as-is; the record's StringField1 becomes EmployeeCode.
                foreach (var userproductvityDetails in userDetilsList.ReturnValue)
                {
                    ReportProductivityDetail userProductivityDetail = new ReportProductivityDetail();
                    userProductivityDetail.Name = userproductvityDetails.Name;
                    userProductivityDetail.UserId = userproductvityDetails.UserId;
                    userProductivityDetail.EmployeeCode = userproductvityDetails.StringField1;
                    userProductivityDetail.BreakHours = userproductvityDetails.BreakHours;
                    userProductivityDetail.WorkedHours = userproductvityDetails.WorkingHours;
                    userProductivityDetail.LateArrivalHours = userproductvityDetails.LateArrivalHours;
                    userProductivityDetail.LateDepatureHours = userproductvityDetails.LateDepatureHours;
                    userProductivityDetail.WorkedHoursOverTime = userproductvityDetails.WorkingHoursOverTime;
                    userProductivityDetail.UnproductiveHours = userproductvityDetails.UnproductiveHours;
                    userProductivityDetail.StartDate = userproductvityDetails.StartDate;
                    userProductivityDetail.EndDate = userproductvityDetails.EndDate;
                    userProductivityDetail.ProductiveHours = userproductvityDetails.ProductiveHours;
                    userProductivityDetail.Efficiency = userproductvityDetails.Efficiency;
                    userProductivityDetail.EarlyArrivalHours = userproductvityDetails.EarlyArrivalHours;
                    userProductivityDetail.EarlyDepatureHours = userproductvityDetails.EarlyDepatureHours;
                    ReportData.Add(userProductivityDetail);
                }
                isAllDataLoaded = true;
                // False is returned on success as well; isAllDataLoaded is what marks the load as
                // done.
                return false;
            }
            catch (Exception)
            {
                // Failures are passed on to the caller, and any rows already added are kept.
                throw;
            }
        }
        /// <summary>
        /// gets total pages of the session
        /// </summary>
        /// <returns>total no of pages</returns>
        public override int GetTotalPages()
        {
            // Returns CurrentPageIndex instead of computing a total. This class only ever sets it
            // to 0, in the constructor and on reload.
            return CurrentPageIndex;
        }
    }
}
