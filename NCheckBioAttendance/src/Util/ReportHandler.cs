using System;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using NCheck.Core.Model.Custom;

namespace NCheckBioAttendance.Util
{
  /// <summary>
  /// Base for paged server reports. Subclasses override the load, count and page methods.
  /// </summary>
  public class ReportHandler
  {
    public ReportType ReportType { get; set; }
    public int CurrentPageIndex { get; set; }
    public int PageSize { get; set; }
    public long UserId { get; set; }
    public long UserGroupId { get; set; }

    public DateTime FirstDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// Declared as Task, but the handlers assign a TaskWithGroups and read its TaskId.
    /// </summary>
    public Task UserShift { get; set; }
    public string DataSourceNeme { get; set; }
    public bool isAllDataLoaded { get; set; }
    public int TotalPages { get; set; }
    public ReportHandler()
    {
      isAllDataLoaded = false;
    }

    /// <summary>
    /// need to be ovveride call page index will indict if we need more data than what we need from this method
    /// </summary>
    /// <param name="deleteCurrentData"></param>
    /// <returns></returns>
    public virtual bool LoadDataFromServer(bool deleteCurrentData = false)
    {
     
      return false;
    }

    /// <summary>
    /// Forces the flag to true even when the load failed, so callers then stop requesting more
    /// data.
    /// </summary>
    public void LoadAllDataFromServer()
    {
      LoadDataFromServer();
      isAllDataLoaded = true;
    }

    public virtual object GetReportData()
    {
      return null;
    }

    public virtual int GetRecodeCount()
    {
      return 0;
    }

    public virtual int GetTotalPages()
    {
      return CurrentPageIndex;
    }

    /// <summary>
    /// Pages only through whatever LoadDataFromServer does, and does nothing once all data is
    /// loaded, so a handler that fetches everything in one call does not append it again.
    /// </summary>
    public void NextPage()
    {
      if (isAllDataLoaded)
        return;
      LoadDataFromServer();
    }
    /// <summary>
    /// Clears stored rows and resets the page index before reloading.
    /// </summary>
    public void RefreshReportData()
    {
      LoadDataFromServer(true);
    }

  }
}
