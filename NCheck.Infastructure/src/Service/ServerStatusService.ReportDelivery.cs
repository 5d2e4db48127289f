/*
 * Builds scheduled attendance and employee reports as CSV bytes and delivers them by email, to a
 * local folder, or to an FTP server. A timer tick only starts a background task, and the report
 * work runs elsewhere. SendReportSummaryEmail asks eventLoggingRepository for attendance rows over
 * the schedule's adjusted date range, turns each row into one or two ReportDailySummary lines,
 * sorts them and exports them. SendReportUserDetail collects the active users of the chosen user
 * groups through userGroupRepository in the same way. Both senders share one delivery path: email
 * attachment, direct file write, or write-to-temp, upload, then delete. CheckReportSchedules moves
 * a schedule to its next run and saves it, and GetDayStartsAt reads the start-of-day setting that
 * shapes every date range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Timers;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using ServiceUtil;
using System.Configuration;
using Module.Utility;
using Module.Utility.Shared;
using Module.Utility.Util;

namespace NCheck.Infastructure.Service
{
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// Timer callback that hands CustomerTimerTickHandler to a new task and returns at once, so
        /// the timer thread is not held for the length of a report run. The catch only sees errors
        /// raised while the task is being started. Exceptions thrown inside
        /// CustomerTimerTickHandler end up on the returned task, which is not kept, so they are not
        /// logged here.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                 "There are places where a specic instance is not available and a static method is created in order to have a availbility of a particular method"
        )]
        [Code("Start Finding Reports For The Day", "")]
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(CustomerTimerTickHandler);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error OnTimed Event");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Copies one attendance view into a ReportWorkingDetail, keeping regular and overtime
        /// hours together on a single record. Other reports split them into two rows. StringField1
        /// of the view becomes the employee code.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        private ReportWorkingDetail ConvertUserWorkingDetailsViewToWorkingDetail(UserWorkingDetailsView work)
        {
            var reportWorkingDetail = new ReportWorkingDetail
            {
                Name = work.Name,
                UserId = work.UserId,
                EmployeeCode = work.StringField1,
                WorkedHours = work.WorkingHours,
                WorkedHoursDecimal = work.WorkingHoursDecimal,
                WorkedHoursOverTime = work.WorkingHoursOverTime,
                WorkedHoursOverTimeDecimal = work.WorkingHoursOverTimeDecimal,
                StartDate = work.StartDate,
                EndDate = work.EndDate
            };
            return reportWorkingDetail;
        }

        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
                "There are places where a specic instance is not available and a static method is created in order to have a availbility of a particular method"
        )]
        [Code("CheckReportSchedules", @"Replace с('[\w\.\r\n \(\)\,\+-=&<>\[\]""\;|#_@*%?\$:\\/]*'[\w\.\r\n \(\)\,\+-=&<>\[\]""\;|#_@*%?\$:\\/]*')|(с""[\w\.\r\n \(\)\,\+-=&<>\[\]""\;|#_@*%?\$:\\/]*"";)с""""
Replace с(Logger.GetLogger(ModuleName.Service))с""
ReplaceMatch с(.*\.LogError\()(.*)(\);) с"""" без ((EmailMessage)mail)")]
        [Code("Route EMail To File Perform Task For Sending Email", "")]
        private void SendReportSummaryEmail(ReportSheduleView reportSchedule, SmtpClient smtp, ReportExportType reportType)
        {
            try
            {
                List<ReportDailySummary> workDetailForDay = new List<ReportDailySummary>();

                #region Variables

                DateTime fromDate;
                DateTime endDate;
                #endregion
                // The setting is read for application id "1", which GetDayStartsAt parses to a
                // long. If that fails or finds no setting, it returns its fixed midnight fallback
                // instead.
                var dayStartsAt = GetDayStartsAt("1");
                // Reading .Value throws InvalidOperationException when FromDate or ToDate is null,
                // and the outer catch then logs it and sends nothing. The adjusted fromDate and
                // endDate are what every repository query below receives, not the raw schedule
                // dates.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(reportSchedule.FromDate.Value, reportSchedule.ToDate.Value, dayStartsAt, out fromDate, out endDate);
                // A CalcBy value matching no case leaves workDetailForDay empty, so an empty CSV
                // is still exported and delivered.
                switch (reportSchedule.CalcBy)
                {
                    case ReportRange.Daily:
                        // Only an explicit UserId of -1 selects the all-users query. A null UserId
                        // still takes this per-user branch but passes -1 as the user id. So UserId
                        // = 42 queries user 42, null queries with -1, and -1 goes to the else
                        // branch.
                        if (reportSchedule.UserId == null || (long)reportSchedule.UserId != -1)
                        {
                            // Only this branch checks settingsRepository for null. When it is null, users
                            // stays null and the daily report is built from an empty list.
                            IList<UserWorkingDetailsView> users = settingsRepository == null ? null : eventLoggingRepository.GetDailyAttendanceReportForUser(1,
                                 reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1,
                                 reportSchedule.UserId != null ? (long)reportSchedule.UserId : -1,
                                 reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                 fromDate, endDate, -1, -1);

                            // A null result from the repository adds no rows, leaving the list
                            // empty rather than failing.
                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    // Each view always yields a regular-hours row. When IsWorkOnly
                                    // is true it yields a second row carrying the overtime hours,
                                    // so 3 users give 6 rows. A null IsWorkOnly counts the same as
                                    // false.
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // The all-users query takes UserGroupId before ShiftId, while the
                            // per-user query takes ShiftId, UserId, then UserGroupId. Keep that
                            // order when changing either call.
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetDailyAttendanceReportForAllUsers(1,
                                   reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                  reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1, fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Weekly reports use the same user and all-users split and the same row
                    // expansion as the daily case, with the weekly repository queries.
                    case ReportRange.Weekly:
                        if (reportSchedule.UserId == null || (long)reportSchedule.UserId != -1)
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetWeeklyAttendanceReportForUser(1,
                                 reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1,
                                 reportSchedule.UserId != null ? (long)reportSchedule.UserId : -1,
                                 reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                 fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetWeeklyAttendanceReportForAllUsers(1,
                                   reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                  reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1, fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Monthly reports follow the same pattern, with the monthly repository
                    // queries.
                    case ReportRange.Monthly:
                        if (reportSchedule.UserId == null || (long)reportSchedule.UserId != -1)
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetMonthlyAttendanceReportForUser(1,
                                 reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1,
                                 reportSchedule.UserId != null ? (long)reportSchedule.UserId : -1,
                                 reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                 fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetMonthlyAttendanceReportForAllUsers(1,
                                   reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                  reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1, fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Custom reports follow the same pattern. The per-user custom query, unlike
                    // the other three, is called without the two trailing -1 arguments.
                    case ReportRange.Custom:
                        if (reportSchedule.UserId == null || (long)reportSchedule.UserId != -1)
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetCustomAttendanceReportForUser(1,
                                 reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1,
                                 reportSchedule.UserId != null ? (long)reportSchedule.UserId : -1,
                                 reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                 fromDate, endDate);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            IList<UserWorkingDetailsView> users = eventLoggingRepository.GetCustomAttendanceReportForAllUsers(1,
                                   reportSchedule.UserGroupId != null ? (long)reportSchedule.UserGroupId : -1,
                                  reportSchedule.ShiftId != null ? (long)reportSchedule.ShiftId : -1, fromDate, endDate, -1, -1);

                            if (users != null)
                            {
                                foreach (var userWorkingDetailsView in users)
                                {
                                    workDetailForDay.Add(ConvertUserWorkingDetailsView(userWorkingDetailsView));
                                    if (reportSchedule.IsWorkOnly != null)
                                    {
                                        if (reportSchedule.IsWorkOnly.Value)
                                        {
                                            workDetailForDay.Add(ConvertUserWorkingDetailsViewOverTime(userWorkingDetailsView));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }

                // OrderBy is a stable sort, so a regular-hours row and its overtime row share a
                // StartDate and keep their work-then-overtime order after sorting.
                workDetailForDay = workDetailForDay.OrderBy(wdc => wdc.StartDate).ToList();

                // A null byte array from the exporter skips delivery entirely and nothing is
                // logged.
                var fileData = new CsvExport<ReportDailySummary>(workDetailForDay).ExportToBytes();
                if (fileData != null)
                {
                    using (var stream = new MemoryStream(fileData))
                    {
                        // The schedule-derived name is used as the email subject, the attachment
                        // name, and the base name of every written or uploaded .csv file.
                        var fileDesc = getScheduleNameFromType(reportSchedule, ReportType.UserWorkSheet);
                        if (reportType == ReportExportType.EMail)
                        {
                            // The sender address comes from the application 1 notification
                            // setting, and the recipients come from the schedule's EmailList.
                            var mail = new EmailMessage
                            {
                                From = settingsRepository.GetEmailNotificationFromAddress(1),
                                To = reportSchedule.EmailList,
                                Subject = fileDesc
                            };
                            // No recipient is given here: each one is added once, from the stored
                            // semicolon-separated list below.
                            var mm = new MailMessage
                            {
                                From = new MailAddress(mail.From),
                                Subject = mail.Subject,
                                Priority = MailPriority.High,
                                Body = mail.Message,
                            };
                            foreach (var mailId in mail.To.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                mm.To.Add(mailId);
                            }
                            // The attachment reads straight from the MemoryStream, so Send must
                            // happen inside the using block before the stream is disposed.
                            var attachment = new Attachment(stream, new ContentType("text/csv")) { Name = fileDesc };
                            attachment.ContentDisposition.FileName = string.Format("{0}.csv", fileDesc);
                            mm.Attachments.Add(attachment);
                            // The SmtpClient belongs to the caller and is neither configured nor
                            // disposed here.
                            smtp.Send(mm);
                        }
                        else if (reportType == ReportExportType.LocalFolder)
                        {
                            // ExportPath is treated as a local directory. Any existing file with
                            // the same name is replaced, because RouteEmailToFile deletes it
                            // first.
                            string path = Path.Combine(reportSchedule.ExportPath, string.Format("{0}{1}", fileDesc, ".csv"));
                            RouteEmailToFile(path, stream);
                        }
                        else if (reportType == ReportExportType.Ftp)
                        {

                            // Temp file location: the common application data folder, then
                            // TempFolderLocation, then ServerTempFolderLocation, then "/" and the
                            // file name, joined by string concatenation rather than Path.Combine.
                            string gmpath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                       ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation) + @"/" + fileDesc + ".csv";
                            // Order matters here: clear any leftover temp file, write the CSV,
                            // upload it, then delete it. UploadFileToServer logs its own failures
                            // instead of throwing, so the final delete still runs after a failed
                            // upload.
                            DeleteTempFile(gmpath);
                            RouteEmailToFile(gmpath, stream);
                            // For FTP, ExportPath is the base server URL and the file name is
                            // appended after a "/".
                            UploadFileToServer(reportSchedule.FtpUserName, reportSchedule.FtpPassword, reportSchedule.ExportPath, string.Format("{0}{1}", fileDesc, ".csv"), gmpath);
                            DeleteTempFile(gmpath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged but not rethrown, so the caller cannot tell whether the
                // report was delivered.
                NLogger.GetLogger(ModuleName.Service).LogError("Error in Sending Email Summary From Service");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

        }

        /// <summary>
        /// Removes the file if it exists. Errors are logged at info level and swallowed, so callers
        /// can run it before and after use without guarding against failures.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
            "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method"
        )]
        [Code("Delete Temp File", "")]
        private void DeleteTempFile(string path)
        {
            //delete local file after use;
            try
            {
                if (File.Exists(path))
                {
                    var fi2 = new FileInfo(path);
                    fi2.Delete();
                }
            }
            catch (Exception ex)
            {

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Deleting Temp File");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

        }

        /// <summary>
        /// Uploads a local file to ftpUrl + "/" + fileName using WebClient with the FTP STOR
        /// method. Both credentials are Unicode-normalized first. A null user name or password
        /// throws NullReferenceException inside the try, and any failure is only logged, so the
        /// caller carries on.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
                "There are places where a specic instance is not available and a static method is created in order to have a availbility of a particular method")]
        [Code("Upload File To Server", "")]
        private void UploadFileToServer(string ftpUserName, string ftpPassword, string ftpUrl, string fileName, string filePath)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Credentials = new NetworkCredential(ftpUserName.Normalize(), ftpPassword.Normalize());
                    client.UploadFile(ftpUrl + "/" + fileName, "STOR", filePath);

                }
            }
            catch (Exception ex)
            {

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Uploading file to server");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }



        }

        /// <summary>
        /// Writes the stream's bytes to path behind a fixed three-byte preamble, creating the
        /// parent directory when needed. The caller's stream is closed afterwards, so it cannot be
        /// reused once this returns. Errors are logged and swallowed.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Route Mail To A File","")]
        private void RouteEmailToFile(string path, MemoryStream stream)
        {
            try
            {
                // Deletes any existing file first. FileMode.Create below would truncate it anyway.
                DeleteTempFile(path);
                if (!Directory.Exists(new FileInfo(path).Directory.FullName))
                {
                    Directory.CreateDirectory(new FileInfo(path).Directory.FullName);
                }
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    var preamble = new byte[] { 0xEF, 0xBB, 0xBF };

                    fileStream.Write(preamble, 0, preamble.Length);

                    // The whole stream is read from its current position in one call. Both callers
                    // pass a freshly built MemoryStream at position 0, which holds every byte. The
                    // int cast limits the content to about 2 GB.
                    var fileLength = (int)stream.Length;
                    var bytes = new Byte[fileLength];
                    stream.Read(bytes, 0, (int)stream.Length);
                    fileStream.Write(bytes, 0, bytes.Length);
                    // Closing here is why callers invoke this as the last use of their stream.
                    // Their own using block disposes it again, which a MemoryStream tolerates.
                    stream.Close();

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("RouteMailToAFile");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

        }

        /// <summary>
        /// Maps an attendance view to the regular-hours CSV row, with IsWorkDetails set to true.
        /// Date holds only the day of the month. DispalyDate is the start date as two-digit day,
        /// two-digit month, four-digit year and the abbreviated weekday, with the weekday name
        /// taken from the current culture.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Create User Report", "")]
        [Code("Convert User Work Details View",
            @"ReplaceMatch с(.*=)(.*)(;) с(""$1$2$3"")")]
        private ReportDailySummary ConvertUserWorkingDetailsView(UserWorkingDetailsView work)
        {
            var reportUserDetail = new ReportDailySummary
            {
                IsWorkDetails = true,
                Name = work.Name,
                EmployeeCode = work.StringField1,
                UserId = work.UserId,
                Hours = work.WorkingHours,
                HoursDecimal = work.WorkingHoursDecimal,
                EndDate = work.EndDate,
                StartDate = work.StartDate,
                Date = work.StartDate.Day,
                DispalyDate = work.StartDate.ToString(@"dd-MM-yyyy ddd", CultureInfo.CurrentCulture)
            };
            return reportUserDetail;
        }

        /// <summary>
        /// Overtime counterpart of ConvertUserWorkingDetailsView. The fields and date formatting
        /// are the same, but Hours and HoursDecimal come from the overtime values. IsWorkDetails is
        /// false, which is the only flag telling this row apart from the regular row for the same
        /// day.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Convert User Working Details View", @"ReplaceMatch с(.*=)(.*)(;) с(""$1$2$3"")")]
        private ReportDailySummary ConvertUserWorkingDetailsViewOverTime(UserWorkingDetailsView work)
        {
            var reportUserDetail = new ReportDailySummary
            {
                IsWorkDetails = false,
                Name = work.Name,
                EmployeeCode = work.StringField1,
                UserId = work.UserId,
                Hours = work.WorkingHoursOverTime,
                HoursDecimal = work.WorkingHoursOverTimeDecimal,
                EndDate = work.EndDate,
                StartDate = work.StartDate,
                Date = work.StartDate.Day,
                DispalyDate = work.StartDate.ToString(@"dd-MM-yyyy ddd", CultureInfo.CurrentCulture)
            };
            return reportUserDetail;
        }

        /// <summary>
        /// Maps a worksheet view to ReportUserWorkSheetDetail, keeping regular and overtime hours
        /// and the check-in and check-out times on one record.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Converts User Work", @"ReplaceMatch с(.*=)(.*)(;) с(""$1$2$3"")")]
        private ReportUserWorkSheetDetail ConvertUserWorkSheetDetailsView(UserWorkSheetDetailsView work)
        {
            var reportUserDetail = new ReportUserWorkSheetDetail
            {
                Name = work.Name,
                UserId = work.UserId,
                EmployeeCode = work.StringField1,
                WorkedHours = work.WorkingHours,
                WorkedHoursDecimal = work.WorkingHoursDecimal,
                WorkedHoursOverTime = work.WorkingHoursOverTime,
                WorkedHoursOverTimeDecimal = work.WorkingHoursOverTimeDecimal,
                StartDate = work.StartDate,
                EndDate = work.EndDate,
                CheckInTime = work.CheckInTime,
                CheckOutTime = work.CheckOutTime
            };
            return reportUserDetail;
        }

        /// <summary>
        /// Exports the active users of the schedule's user group, or of the Common-role group, as a
        /// CSV employee list. It uses the same three delivery routes and temp-file order as
        /// SendReportSummaryEmail. All failures are logged and swallowed.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
                "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Send Report User Detail", "")]
        private void SendReportUserDetail(ReportSheduleView reportSchedule, SmtpClient smtp, ReportExportType reportType)
        {
            try
            {
                var userReports = new List<ReportUserDetail>();
                var hasSuperUser = false;
                #region Has Superuser
                // Reads the HasSuperUser setting for application 1. The value is passed to
                // GetAttachedUsers and changes which users it returns.
                IList<DbSetting> hasSuperUserSettings = settingsRepository.GetSettingByKeys(
                                                     1,
                                                    -1,
                                                    string.Empty,
                                                    SettingsEnum.HasSuperUser.ToString());
                 if (hasSuperUserSettings != null)
                {
                    if (hasSuperUserSettings.Count > 0)
                    {
                        
                        // A missing, empty or unparsable setting leaves hasSuperUser false,
                        // because TryParse writes false when it fails.
                        bool.TryParse(hasSuperUserSettings[0].SettingsValue, out hasSuperUser);

                    }
                }
                #endregion
                var userGroupIds = string.Empty;
                // A null or -1 group means "no specific group", so the Common-role group's id is
                // used instead. If that lookup returns null, the resulting exception is logged by
                // the outer catch.
                if (reportSchedule.UserGroupId == null || (long)reportSchedule.UserGroupId == -1)
                {
                    userGroupIds = userGroupRepository.GetUserGroupByRole(UserGroupRole.Common).UserGroupId.ToString();
                }
                else
                {
                    userGroupIds = reportSchedule.UserGroupId.ToString();
                }

                // Splits the id text on commas and parses each part. A single id such as "7"
                // becomes a one-item list. A non-numeric part throws FormatException, which is
                // caught and logged.
                var userGroups = Array.ConvertAll(userGroupIds.Split(new[] { ',' }), long.Parse).ToList();

                // Only users with StatusMasters.ActiveStatus are requested.
                var users = userGroupRepository.GetAttachedUsers(userGroups, DateTime.MinValue, -1, -1, StatusMasters.ActiveStatus, false, false, true, true, hasSuperUser).ToList();


                foreach (var user in users)
                {

                    // The display name is first and last name joined by one space. UserId is
                    // formatted with the invariant culture so the CSV value does not vary with the
                    // server locale.
                    var reportUserDetail = new ReportUserDetail
                    {
                        Name = user.FirstName + " " + user.LastName,
                        UserId = user.UserId.ToString(CultureInfo.InvariantCulture),
                        EmployeeCode = user.StringField1,
                        Status = user.Status.ToString(),
                        Email = user.EmailAddress,
                        CreatedDate = user.CreatedDate
                    };
                    userReports.Add(reportUserDetail);
                }
                var fileData = new CsvExport<ReportUserDetail>(userReports).ExportToBytes();
                if (fileData != null)
                {
                    using (var stream = new MemoryStream(fileData))
                    {
                        // Delivery below mirrors SendReportSummaryEmail: the same recipient
                        // splitting, attachment naming, local write, and FTP temp-file sequence.
                        var fileDesc = getScheduleNameFromType(reportSchedule, ReportType.EmployeeDetail);
                        if (reportType == ReportExportType.EMail)
                        {
                            var mail = new EmailMessage
                            {
                                From = settingsRepository.GetEmailNotificationFromAddress(1),
                                To = reportSchedule.EmailList,
                                Subject = fileDesc
                            };
                            var mm = new MailMessage
                            {
                                From = new MailAddress(mail.From),
                                Subject = mail.Subject,
                                Priority = MailPriority.High,
                                Body = mail.Message,
                            };
                            foreach (var mailId in mail.To.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                mm.To.Add(mailId);
                            }

                            var attachment = new Attachment(stream, new ContentType("text/csv")) { Name = fileDesc };
                            attachment.ContentDisposition.FileName = string.Format("{0}.csv", fileDesc);
                            mm.Attachments.Add(attachment);
                            smtp.Send(mm);
                        }
                        else if (reportType == ReportExportType.LocalFolder)
                        {
                            string path = Path.Combine(reportSchedule.ExportPath, string.Format("{0}{1}", fileDesc, ".csv"));
                            RouteEmailToFile(path, stream);
                        }
                        else if (reportType == ReportExportType.Ftp)
                        {

                            // Uses the same temp location as the summary report. Two reports with
                            // the same file name would use the same temp file.
                            string gmpath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                       ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation) + @"/" + fileDesc + ".csv";
                            DeleteTempFile(gmpath);
                            RouteEmailToFile(gmpath, stream);
                            UploadFileToServer(reportSchedule.FtpUserName, reportSchedule.FtpPassword, reportSchedule.ExportPath, string.Format("{0}{1}", fileDesc, ".csv"), gmpath);
                            DeleteTempFile(gmpath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error in Sending Email Summary From Service");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

        }

        /// <summary>
        /// Advances the schedule to its next run, then saves it under its id. The update must come
        /// first so the stored record reflects the new schedule. Nothing is caught here, so
        /// repository errors reach the caller.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", 
            "CA1811", 
            Justification =
                    "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Update Report SchedulesForNext", "")]
        private void CheckReportSchedules(ReportSheduleView reportSchedule)
        {
            reportSchedule.UpdateForNextSchedule();
            settingsRepository.PutReportSchedule(reportSchedule.Id.ToString(), reportSchedule);
        }

        /// <summary>
        /// Looks up the STARTTIMEOFDAY setting for the given application id and parses its first
        /// value with the current culture. It never throws: a non-numeric appId, a missing or empty
        /// setting list, or an unparsable value all fall back to the fixed midnight value at the
        /// end. Errors are logged, and a missing setting is not.
        /// </summary>
        [SuppressMessage("Microsoft.Performance",
            "CA1811",
            Justification =
                    "There are places where a call is not avaible pass around and a static is created in order to have a availbility of a particular method")]
        [Code("Get Day Starts", "Replace с([\"][\\w\\.\\r\\n \\(\\)\\,\\+-=&<>\\[\\]\\\"\\;\\|#_@*%?\\$:\\\\/]*[\"]);с(Convert.ToInt64($1));")]
        private DateTime GetDayStartsAt(String appId)
        {
            try
            {
                IList<DbSetting> dayStartsAt = settingsRepository.GetSettingByKeys(Convert.ToInt64(appId),
                    -1, string.Empty,
                    SettingsEnum.STARTTIMEOFDAY.ToString());

                if (dayStartsAt != null)
                {
                    if (dayStartsAt.Count > 0)
                    {
                        // Only the first matching setting is used if the repository returns
                        // several.
                        return DateTime.Parse(dayStartsAt[0].SettingsValue);
                    }
                }


            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error in getting Day Starts At Settings");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            // Fallback start of day at midnight. Only its time of day is meaningful to the
            // date-range adjustment that receives it.
            return new DateTime(2001, 1, 1, 0, 0, 0);


        }


    }
}
