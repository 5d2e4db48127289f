/*
 * Serves file downloads and builds attendance and task-calendar report data for the hosting
 * service. Download streams a packaged app file from the Resources folder next to the assembly.
 * GetDayStartTime reads the configured day start, and GetTaskInstanceDayViews uses it to shift
 * each page's date range before querying the task repository. GetTaskColourStatusForMonth walks a
 * whole month page by page through GetTaskInstanceDayViews and reduces the results to one status
 * per day. CreateReportDetailXml picks a daily, weekly, monthly or custom attendance query on
 * HostProxy and writes the rows into a caller-supplied XML document.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Service;
using NCheck.Infastructure.Util;
using Module.Utility.Util;
using Task = NCheck.Core.Model.Task;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel.Activation;
using System.ServiceModel.Syndication;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml;
using TaskStatus = Module.Utility.TaskStatus;
using NLogger = Module.Utility.Util.NLogger;
using MetaData = Module.Utility.Util.MetaData;

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region IReportingService


        /// <summary>
        /// Downloads the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream Download(string fileName)
        {
            // Every failure path ends in a null return: an unknown file name, a missing file, a
            // null assembly directory, or any exception, which is swallowed here.
            try
            {
                // Only the exact, case-sensitive values "IOSApp" and "AndroidApp" are served; any
                // other name falls through to the final null.
                if (fileName == "IOSApp")
                {
                    // The file is looked up relative to the executing assembly's folder, not the
                    // process working directory, so the Resources folder must be deployed beside
                    // the service binaries.
                    var applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (applicationPath != null)
                    {
                        var ipaFilePath = Path.Combine(applicationPath, "Resources", "NCheck.ipa");
                        // WebOperationContext.Current is null when the method runs outside a WCF
                        // web request, so the header is only set when there is a live HTTP
                        // response to carry it.
                        if (WebOperationContext.Current != null) WebOperationContext.Current.OutgoingResponse.ContentType = "application/iphone";
                        // Content-Disposition makes the client save the stream as NCheck.ipa
                        // rather than display it.
                        if (WebOperationContext.Current != null) WebOperationContext.Current.OutgoingResponse.Headers["Content-Disposition"] = "attachment; filename=NCheck.ipa";

                        // The opened FileStream is handed back to the caller or the WCF stack,
                        // which owns and disposes it.
                        return File.Exists(ipaFilePath) ? File.OpenRead(ipaFilePath) : null;
                    }
                }
                else if (fileName == "AndroidApp")
                {
                    var applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (applicationPath != null)
                    {
                        var apkFilePath = Path.Combine(applicationPath, "Resources", "NCheck.apk");
                        // The headers must be set before the stream is returned, because the WCF
                        // stack starts writing the response once it has the stream.
                        if (WebOperationContext.Current != null) WebOperationContext.Current.OutgoingResponse.ContentType = "application/iphone";
                        if (WebOperationContext.Current != null) WebOperationContext.Current.OutgoingResponse.Headers["Content-Disposition"] = "attachment; filename=NCheck.apk";

                        // As with the iOS branch, a missing file yields null rather than an
                        // exception.
                        return File.Exists(apkFilePath) ? File.OpenRead(apkFilePath) : null;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Gets the day start time.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetDayStartTime(string customerId)
        {
            // Returns DateTime.MinValue, whose time of day is 00:00:00, whenever the setting is
            // absent, ambiguous or unparsable, so callers can treat midnight as the default day
            // start.
            try
            {
                // The lookup uses fixed arguments 1 and -1 and an empty string with the
                // STARTTIMEOFDAY key; the customerId parameter is not passed in.
                var settingList = settingsRepository.GetSettingByKeys(1, -1, string.Empty, SettingsEnum.STARTTIMEOFDAY.ToString());

                // Exactly one matching row is required; zero or several rows skip parsing and fall
                // through to the MinValue default.
                if (settingList != null && settingList.Count == 1)
                    return DateTime.Parse(settingList[0].SettingsValue);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Default day start time (00:00:00) has been applied.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            // Reached both after a logged exception and when no single setting row exists; only
            // the first case writes a log entry.
            return DateTime.MinValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UserWorkingDetailsView> GetUserWorkingDetails(bool adminEnginar, string StrUserId, string CustomerId, int strDepartmentId, DateTime strStartDate, DateTime strEndDate, bool ascending, string sortColumn)
        {
            // The initial empty list is always replaced by one of the two repository results
            // below.
            var userList = new List<UserWorkingDetailsView>();

            // With adminEnginar set, the query covers every user in the department, using fixed
            // arguments 1 and -1 in place of the customer and user filters; otherwise it is scoped
            // to the given customer, department and user.
            if (adminEnginar)
            {
                userList = eventLogRepository.GetDailyAttendanceReportForAllUsers(Convert.ToInt64(1), -1, Convert.ToInt64(strDepartmentId), strStartDate, strEndDate, -1, -1).ToList();
            }
            else
            {
                userList = eventLogRepository.GetDailyAttendanceReportForUser(Convert.ToInt64(CustomerId), Convert.ToInt64(strDepartmentId), Convert.ToInt64(StrUserId), -1, strStartDate, strEndDate, -1, -1).ToList();
            }

            // Rows are always ordered by Name, whichever column sortColumn names; ascending only
            // chooses the direction.
            userList = ascending ? userList.OrderBy(p => p.Name).ToList() : userList.OrderByDescending(p => p.Name).ToList();

            return userList;
        }
        #endregion IReportingService

        #region IReportingManager SOAP Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlDocument CreateReportDetailXml(bool adminEnginar, int businessObjSearchId, string strCustomerId, long StrUserId, int strDepartmentId, long strShiftId, DateTime strStartDate, DateTime strEndDate, bool ascending, string sortColumn, XmlDocument xmlDoc, XmlElement reportDetailList)
        {
            try
            {
                // UserDetails is appended before ReportCount, so in the output ReportCount follows
                // the UserDetails container even though the rows are added to it later.
                var childElement = xmlDoc.CreateElement("UserDetails");
                reportDetailList.AppendChild(childElement);

                var totalCount = 0;
                var tempUserList = new List<UserWorkingDetailsView>();
                // Values 1 to 4 select daily, weekly, monthly or custom queries. Any other value
                // leaves tempUserList empty, which yields a ReportCount of 0 and no UserDetail
                // rows.
                switch (businessObjSearchId)
                {
                    #region Daily

                    case 1:
                        if (adminEnginar)
                        {
                            // Each HostProxy call passes -1, -1 as its last two arguments and
                            // takes ReturnValue; a null ReturnValue makes ToList throw, which is
                            // caught and logged below.
                            tempUserList = HostProxy.GetDailyAttendanceReportForAllUsers(strCustomerId.ToString(), strShiftId.ToString(), strDepartmentId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        else
                        {
                            // The per-user variants take department before user and shift, while
                            // the all-users variants take shift before department; the argument
                            // order differs between the two families.
                            tempUserList = HostProxy.GetDailyAttendanceReportForUser(strCustomerId.ToString(), strDepartmentId.ToString(), StrUserId.ToString(), strShiftId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        break;

                    #endregion Daily

                    #region Weekly

                    case 2:
                        if (adminEnginar)
                        {
                            tempUserList = HostProxy.GetWeeklyAttendanceReportForAllUsers(strCustomerId.ToString(), strShiftId.ToString(), strDepartmentId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        else
                        {
                            tempUserList = HostProxy.GetWeeklyAttendanceReportForUser(strCustomerId.ToString(), strDepartmentId.ToString(), StrUserId.ToString(), strShiftId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        break;

                    #endregion Weekly

                    #region Monthly

                    case 3:
                        if (adminEnginar)
                        {
                            tempUserList = HostProxy.GetMonthlyAttendanceReportForAllUsers(strCustomerId.ToString(), strShiftId.ToString(), strDepartmentId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        else
                        {
                            tempUserList = HostProxy.GetMonthlyAttendanceReportForUser(strCustomerId.ToString(), strDepartmentId.ToString(), StrUserId.ToString(), strShiftId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        break;

                    #endregion Monthly

                    #region Custom

                    case 4:
                        if (adminEnginar)
                        {
                            tempUserList = HostProxy.GetCustomAttendanceReportForAllUsers(strCustomerId.ToString(), strShiftId.ToString(), strDepartmentId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        else
                        {
                            tempUserList = HostProxy.GetCustomAttendanceReportForUser(strCustomerId.ToString(), strDepartmentId.ToString(), StrUserId.ToString(), strShiftId.ToString(), strStartDate, strEndDate, -1, -1).ReturnValue.ToList();
                        }
                        break;

                        #endregion  
                }

                // The count is taken from the fetched list, so it always equals the number of
                // UserDetail elements written below.
                totalCount = tempUserList.Count;
                var reportCount = xmlDoc.CreateElement("ReportCount");
                // Formatting uses the current culture, so the text can differ between servers with
                // different regional settings.
                reportCount.InnerText = totalCount.ToString(CultureInfo.CurrentCulture);
                reportDetailList.AppendChild(reportCount);

                #region Xml Preparation

                // Each row becomes one UserDetail holding Name, UserId, StartDate, EndDate and
                // four working-hours values, in that element order.
                foreach (var userWorkingDetails in tempUserList)
                {
                    var userDetailNode = xmlDoc.CreateElement("UserDetail");
                    childElement.AppendChild(userDetailNode);

                    var userNode = xmlDoc.CreateElement("Name");
                    userDetailNode.AppendChild(userNode);

                    var userIdNode = xmlDoc.CreateElement("UserId");
                    userDetailNode.AppendChild(userIdNode);

                    userNode.InnerText = userWorkingDetails.Name;
                    userIdNode.InnerText = Convert.ToString(userWorkingDetails.UserId);

                    var startDateNode = xmlDoc.CreateElement("StartDate");
                    userDetailNode.AppendChild(startDateNode);
                    // ToShortDateString is culture-dependent, so consumers must parse these dates
                    // with the same culture the server uses.
                    startDateNode.InnerText = userWorkingDetails.StartDate.ToShortDateString();

                    var endDateNode = xmlDoc.CreateElement("EndDate");
                    userDetailNode.AppendChild(endDateNode);
                    endDateNode.InnerText = userWorkingDetails.EndDate.ToShortDateString();

                    var workingHoursNode = xmlDoc.CreateElement("WorkingHours");
                    userDetailNode.AppendChild(workingHoursNode);
                    // Each duration is written twice: once as text from FormatTimeSpan and once as
                    // its decimal-hours value.
                    workingHoursNode.InnerText = FormatTimeSpan(userWorkingDetails.WorkingHours);

                    var workingHoursDecimalNode = xmlDoc.CreateElement("DecimalWorkingHours");
                    userDetailNode.AppendChild(workingHoursDecimalNode);
                    workingHoursDecimalNode.InnerText = Convert.ToString(userWorkingDetails.WorkingHoursDecimal);

                    var totalTimeWorkingHoursNode = xmlDoc.CreateElement("TotalTimeWorkingHours");
                    userDetailNode.AppendChild(totalTimeWorkingHoursNode);
                    totalTimeWorkingHoursNode.InnerText = FormatTimeSpan(userWorkingDetails.WorkingHoursOverTime);

                    var totalTimeWorkingHoursDecimalNode = xmlDoc.CreateElement("DecimalTotalTimeWorkingHours");
                    userDetailNode.AppendChild(totalTimeWorkingHoursDecimalNode);
                    totalTimeWorkingHoursDecimalNode.InnerText = Convert.ToString(userWorkingDetails.WorkingHoursOverTimeDecimal);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // On failure the partly built document is still returned; elements appended before
                // the exception remain in it.
                NLogger.GetLogger(ModuleName.Service).LogError("Error in reportDetailXML Creation ", ex);

            }

            return xmlDoc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<DateTime, TaskStatus> GetTaskColourStatusForMonth(string customerId, long userRoleId, long departmentId, long userId, DateTime userSelectedMonthDate)
        {
            try
            {
                // Moves back to day 1 of the month: for day 17, AddDays(1 - 17) subtracts 16 days.
                // The time of day is kept.
                var firstDayMonth = userSelectedMonthDate.AddDays(1 - userSelectedMonthDate.Day);
                // First day of the next month minus one day gives the month's last day, so month
                // length and leap years need no special handling.
                var lastDayMonth = firstDayMonth.AddMonths(1).AddDays(-1);
                var offset = 0;
                var isDone = true;
                var taskColourStatusDictioney = new Dictionary<DateTime, TaskStatus>();
                // Pages are requested by day offset from the first of the month. The loop stops at
                // the first page that comes back null, or once the offset passes the end of the month.
                while (isDone)
                {
                    // Each call asks for a window starting offset days after the first of the
                    // month, RecordsPerPage days long, capped at month end.
                    var taskInstanceDayViewList = GetTaskInstanceDayViews(customerId, userRoleId, departmentId, userId, firstDayMonth, lastDayMonth, offset, MetaData.RecordsPerPage, true);
                    if (taskInstanceDayViewList != null && taskInstanceDayViewList.Count > 0)
                    {
                        foreach (var dayTaskView in taskInstanceDayViewList)
                        {
                            var taskDayDate = dayTaskView.DayBegin;
                            // The first view seen for a date sets its status. A view with an empty
                            // StatusList adds nothing, so that date stays absent unless a later
                            // view has a status.
                            if (!taskColourStatusDictioney.Keys.Contains(taskDayDate.Date))
                            {
                                // Only the first status in the list is examined: NotValidated maps
                                // to HasTask and any other status maps to Error.
                                if (dayTaskView.StatusList.Count > 0)
                                    taskColourStatusDictioney.Add(taskDayDate.Date, (dayTaskView.StatusList[0] == TaskInstanceStatus.NotValidated) ? TaskStatus.HasTask : TaskStatus.Error);
                            }
                            else if (taskColourStatusDictioney[taskDayDate.Date] != TaskStatus.Error && dayTaskView.StatusList.Count > 0)
                            {
                                taskColourStatusDictioney[taskDayDate.Date] = (dayTaskView.StatusList[0] == TaskInstanceStatus.NotValidated) ? TaskStatus.HasTask : TaskStatus.Error;
                            }

                        }
                    }
                    if (taskInstanceDayViewList != null)
                    {
                        // The step is RecordsPerPage + 1 so windows do not overlap: if
                        // RecordsPerPage were 10, the first page starts at day 0 and ends at day
                        // 10, and the next page starts at offset 11.
                        offset = offset + (MetaData.RecordsPerPage + 1);
                        // An empty list still advances the offset; only a null result, meaning the
                        // page query failed, ends the loop early.
                        isDone = firstDayMonth.AddDays(offset) <= lastDayMonth;
                    }
                    else
                    {
                        isDone = false;
                    }
                }
                return taskColourStatusDictioney;
            }
            catch (Exception)
            {
                // Any exception discards the partial dictionary and returns null, so callers must
                // handle null separately from an empty month.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TaskInstanceCalenderDayView> GetTaskInstanceDayViews(string customerId, long userRoleId, long departmentId, long userId, DateTime startDate, DateTime endDate, int offSet, int pageSize, bool isAscending = true)
        {
            try
            {
                // The administrator argument is always 1, whatever the caller's role id.
                var isAdministrator = Convert.ToInt64(1);
                // The page window begins offSet days after startDate, and endDate is narrowed only
                // when the page ends first. The final page is therefore clipped to the month end.
                startDate = startDate.AddDays(offSet);
                var pageEndDate = startDate.AddDays(pageSize);
                if (pageEndDate < endDate)
                    endDate = pageEndDate;

                // The configured day start, or midnight by default, feeds the boundary adjustment
                // below. Each page triggers a fresh settings lookup.
                var customerDayStartTime = GetDayStartTime(customerId);
                DateTime businesslogicStartDate;
                DateTime businesslogicEndDate;

                // The repository is queried with the adjusted dates from DateTimeUtil, not the raw
                // calendar dates computed above.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(startDate, endDate, customerDayStartTime, out businesslogicStartDate, out businesslogicEndDate);

                // The adjusted start date is passed twice, as the range start and as the last
                // argument. If the repository returns a type other than a List, the cast throws
                // and the method returns null.
                var tasktInstanceFdView =
                    (List<TaskInstanceCalenderDayView>)
                        taskRepository.GetTaskInstancesRangeForPeriod(isAdministrator, userRoleId, departmentId,
                            userId, false, businesslogicStartDate, businesslogicEndDate, businesslogicStartDate);

                return tasktInstanceFdView;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            // A null return tells GetTaskColourStatusForMonth to stop paging, so any exception
            // here also ends the month scan.
            return null;
        }

        #endregion IReportingManager
    }
}
