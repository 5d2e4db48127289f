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
  /// Late check-in report. It mirrors the absentee handler, calling only different service methods.
  /// </summary>
  public class ReportLateCheckinHandler : ReportHandler
  {
    List<ReportLateCheckinView> _reportData;
    public List<ReportLateCheckinView> ReportData { get { return _reportData; } set { _reportData = value; } }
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
    public ReportLateCheckinHandler(ReportType reportType, long userid, long userGroupId, TaskWithGroups shift, DateTime firstDate, DateTime endDate, int pageSize, WorkingDetailsGroupBy wGroupby)
    {
      _reportData = new List<ReportLateCheckinView>();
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
      // Reloads from scratch so repeated calls do not duplicate rows.
      if (!LoadDataFromServer(true) && !isAllDataLoaded)
      {
        throw new InvalidOperationException("Failed to load late check-in report data.");
      }
      return _reportData;
    }



    public override int GetRecodeCount()
    {
      return _reportData.Count;
    }

    /// <summary>
    /// Without deleteCurrentData, rows are appended again on every call.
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
        // The -1 arguments request no paging from the server. A null UserShift throws and returns
        // false.
        var result = ServiceManager.AdministratorService.GetLateCheckinReport(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate, -1, -1);
        if (result == null || result.ReturnValue.Count == 0)
        {
          // Null or empty results count as fully loaded, with nothing added.
          isAllDataLoaded = true;
          return false;
        }

        foreach (var item in result.ReturnValue)
        {
          _reportData.Add(item);
        }
        isAllDataLoaded = true;
        return true;

      }
      catch (Exception)
      {

        // Errors are swallowed, and isAllDataLoaded is left unchanged.
        return false;
      }
    }

    public override int GetTotalPages()
    {

      try
      {
        var total = ServiceManager.AdministratorService.GetLateCheckinReportRowCount(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), UserId.ToString(CultureInfo.InvariantCulture), UserGroupId.ToString(CultureInfo.InvariantCulture), UserShift.TaskId.ToString(CultureInfo.InvariantCulture), FirstDate, EndDate);
        // Rounds up, for example 41 rows at a page size of 10 gives 5 pages. A PageSize of 0 must
        // be avoided.
        return (int)Math.Ceiling((double)total.ReturnValue / (double)PageSize);
      }
      catch (Exception)
      {
        return CurrentPageIndex;
      }
    }

  }
}
