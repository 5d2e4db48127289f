using System;
using System.Collections.Generic;
using System.Globalization;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Module.Utility.Util;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Absentee report that fetches the whole result in one call, so paging only clears and
    /// refetches.
    /// </summary>
    public class ReportAbsenteeHandler : ReportHandler
    {
        List<ReportAbsenteeView> _reportData;
        public List<ReportAbsenteeView> ReportData { get { return _reportData; } set { _reportData = value; } }
        public WorkingDetailsGroupBy GroupBy { get; set; }
        /// <summary>
        /// This is to use when report where it could possible big when return data
        /// </summary>
        /// <param name="reportType">attendance report</param>
        /// <param name="userid"> who is requested the report</param>
        /// <param name="firstDate">start date</param>
        /// <param name="endDate">end date</param>
        /// <param name="pageSize">number of items per page</param>
        /// <param name="wGroupby">group by the report</param>
        public ReportAbsenteeHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize, WorkingDetailsGroupBy wGroupby)
        {
            // Starts with an empty list so GetRecodeCount returns 0 before the first load.
            _reportData = new List<ReportAbsenteeView>();
            ReportType = reportType;
            UserId = userid;
            UserGroupId = userGroupId;
            UserShift = shift;
            FirstDate = firstDate;
            EndDate = endDate;
            PageSize = pageSize;
            GroupBy = wGroupby;
            CurrentPageIndex = 0;

        }

        /// <summary>
        /// This is to use when it dose not matter how many items it will return able to store in onece.
        /// Example. Download report to cvs
        /// </summary>
        /// <returns></returns>
        public override object GetReportData()
        {
            // Clears first, so repeated calls do not duplicate rows.
            if (!LoadDataFromServer(true) && !isAllDataLoaded)
                throw new InvalidOperationException("Absentee report could not be loaded.");
            return _reportData;
        }



        public override int GetRecodeCount()
        {
            return _reportData.Count;
        }

        /// <summary>
        /// Returns true only when rows were appended. Without deleteCurrentData, each call appends
        /// the full result again; NextPage therefore stops once everything is loaded.
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                if (deleteCurrentData)
                {
                    _reportData.Clear();
                    CurrentPageIndex = 0;
                    isAllDataLoaded = false;
                }
                // The -1 arguments request no paging from the server, so PageSize does not limit
                // this call. A null UserShift throws here and returns false.
                var result = ServiceManager.AdministratorService.GetAbsenteeReport(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
                // A null result or an empty list both mark the report as fully loaded with nothing
                // added.
                if (result == null || result.ReturnValue.Count == 0)
                {
                    isAllDataLoaded = true;
                    return false;
                }

                foreach (var item in result.ReturnValue)
                {
                    _reportData.Add(item);
                }
                // After one fetch everything is loaded, so callers should stop requesting pages.
                isAllDataLoaded = true;
                return true;

            }
            catch (Exception)
            {

                // Exceptions are swallowed, and isAllDataLoaded keeps its earlier value.
                return false;
            }
        }

        /// <summary>
        /// Rounds up, for example 45 rows at a page size of 20 gives 3 pages. A PageSize of 0 gives
        /// Infinity, and the int cast of that is undefined.
        /// </summary>
        public override int GetTotalPages()
        {

            try
            {
                var total = ServiceManager.AdministratorService.GetAbsenteeReportRowCount(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate);
                return (int)Math.Ceiling((double)total.ReturnValue / (double)PageSize);
            }
            catch (Exception)
            {
                // On failure, returns the current page index, 0 after construction, as a fallback.
                return CurrentPageIndex;
            }
        }

    }
}
