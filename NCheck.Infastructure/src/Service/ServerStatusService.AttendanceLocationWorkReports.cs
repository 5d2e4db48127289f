/*
 * Builds three kinds of scheduled report (daily attendance, location log and working details) from
 * the event logging repository and delivers each as one CSV file. Every runner follows the same
 * path: it turns the schedule's FromDate and ToDate into a range adjusted to the configured day
 * start, and queries the repository with the schedule's user, group and shift filters. It then
 * maps each returned row to a report row, serialises the list with CsvExport, wraps the bytes in a
 * MemoryStream and sends that stream by email, writes it to a folder or uploads it by FTP. The
 * runners share the repository fields and the SmtpClient passed in by the caller. Each runner
 * catches and logs its own exceptions, so one failing schedule does not stop the caller.
 */
using Module.Utility.Shared;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility;
using Module.Utility.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.ServiceModel;

namespace NCheck.Infastructure.Service
{
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// Produces the attendance summary, with one row per returned working-details record, plus
        /// an overtime row when IsWorkOnly is true. A null FromDate or ToDate makes .Value throw;
        /// that exception, like any other here, ends in the catch block and nothing is delivered.
        /// </summary>
        void RunDailyAttendanceReportShedule(ReportSheduleView item, SmtpClient smtpClient, Core.Model.ReportExportType reportExportType)
        {
            // Declared outside the try so the out parameters have definite values before the call
            // assigns them.
            DateTime endDate = default(DateTime), startDate = default(DateTime);
            try
            {
                var reportList = new List<ReportMonthlySummary>();
                var dayBeginTime = this.GetDayStartsAt("1");
                // The two out values are passed on to the repository in the same order they are
                // received here.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(item.FromDate.Value, item.ToDate.Value, dayBeginTime, out endDate, out startDate);
                // UserId is nullable, and a null UserId also compares unequal to -1, so it takes
                // this per-user branch and reaches the repository as -1 through the ?? fallback.
                if (item.UserId != -1)
                {
                    //starting point
                    var userWorkingDetails = this.eventLoggingRepository.GetDailyAttendanceReportForUser(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, endDate, startDate, -1, -1);
                    // A null result leaves reportList empty, and the empty list still goes through
                    // the CSV export below.
                    if (userWorkingDetails != null)
                    {
                        foreach (var itemDetail in userWorkingDetails)
                        {
                            //add details
                            var reportDetail = AddReportMonthlySummary(itemDetail);
                            reportList.Add(reportDetail);

                            // A null or false IsWorkOnly gives one row per record; true gives two,
                            // the worked-hours row followed directly by its overtime row.
                            if (item.IsWorkOnly.HasValue)
                            {
                                if (item.IsWorkOnly.Value)
                                {
                                    // The overtime row carries IsWorkDetails = false, which is the
                                    // only field that tells it apart from the worked-hours row for
                                    // the same record.
                                    reportDetail = AddMonthlyExtraSummary(itemDetail);
                                    reportList.Add(reportDetail);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The group and shift arguments come in the reverse order from the per-user
                    // call, matching the parameter order of this repository method.
                    var userWorkingDetails = this.eventLoggingRepository.GetDailyAttendanceReportForAllUsers(1, item.UserGroupId ?? -1, item.ShiftId ?? -1, endDate, startDate, -1, -1);
                    if (userWorkingDetails != null)
                    {
                        foreach (var itemDetail in userWorkingDetails)
                        {
                            //add details
                            var reportDetail = AddReportMonthlySummary(itemDetail);
                            reportList.Add(reportDetail);

                            if (item.IsWorkOnly.HasValue)
                            {
                                if (item.IsWorkOnly.Value)
                                {
                                    reportDetail = AddMonthlyExtraSummary(itemDetail);
                                    reportList.Add(reportDetail);
                                }
                            }
                        }
                    }
                }

                //workingDetails
                var csvExport = new CsvExport<ReportMonthlySummary>(reportList);
                // Every row, worked-hours and overtime alike, goes into one CSV; the file is only
                // produced when the exporter returns a byte array.
                var bytes = csvExport.ExportToBytes();
                if (bytes != null)
                {
                    // The stream is disposed when the using block ends, after Send or the file
                    // write has finished reading it, because both run synchronously inside the
                    // block.
                    using (var memoryStream = new MemoryStream(bytes))
                    {
                        // The schedule name serves as the email subject, as the attachment name
                        // and as the base of every file name below.
                        var workSheetName = getScheduleNameFromType(item, Core.Model.ReportType.MonthlySummary);
                        switch (reportExportType)
                        {
                            case Core.Model.ReportExportType.EMail:
                                //configure email message
                                var message = new EmailMessage();
                                // MailAddress throws when this value is null, empty or not a valid
                                // address; the exception is caught below, and no mail goes out.
                                message.From = settingsRepository.GetEmailNotificationFromAddress(1);
                                message.To = item.EmailList;
                                message.Subject = workSheetName;
                                // No recipient is given here: each one is added once, from the stored
                                // semicolon-separated list below.
                                var emailMessage = new MailMessage
                                {
                                    From = new MailAddress(message.From),
                                    Subject = message.Subject,
                                    Priority = MailPriority.High,
                                    Body = message.Message
                                };

                                // A null EmailList makes Split throw. Empty pieces are dropped, so
                                // "a@x;;b@x;" adds two recipients. Pieces are not trimmed before
                                // being added.
                                foreach (var address in message.To.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    emailMessage.To.Add(address);
                                }

                                // The attachment reads the same MemoryStream that was filled from
                                // the CSV bytes, so the stream must stay open until Send returns.
                                var attachment = new Attachment(memoryStream, new System.Net.Mime.ContentType("text/csv"));
                                attachment.Name = workSheetName;
                                // Name and the disposition file name are both set; only the file
                                // name gets the .csv extension.
                                attachment.ContentDisposition.FileName = string.Format("{0}.csv", workSheetName);
                                emailMessage.Attachments.Add(attachment);
                                // A send failure is not retried here; it is logged by the catch
                                // block and the report for this run is lost.
                                smtpClient.Send(emailMessage);
                                break;
                            case Core.Model.ReportExportType.LocalFolder:
                                // The file is written straight into the schedule's ExportPath
                                // under the schedule name, and no temporary copy is made.
                                var exportFilePath = Path.Combine(item.ExportPath, string.Format("{0}.csv", workSheetName));
                                RouteEmailToFile(exportFilePath, memoryStream);
                                break;
                            case Core.Model.ReportExportType.Ftp:
                                // The local path is built by appending "Report", the schedule name
                                // and "csv" directly to the server temp folder path, with no
                                // separator or dot in between.
                                var tempPath = string.Concat(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation), "Report", workSheetName, "csv");
                                // DeleteTempFile runs both before the write and after the upload,
                                // so the temp path is cleared at each end of the transfer.
                                this.DeleteTempFile(tempPath);
                                this.RouteEmailToFile(tempPath, memoryStream);

                                // The remote file name is formed separately, as the schedule name
                                // with a .csv extension, while the local file to upload is the
                                // temp path built above.
                                this.UploadFileToServer(item.FtpUserName, item.FtpPassword, item.ExportPath, string.Format("{0}.{1}", workSheetName, "csv"), tempPath);
                                this.DeleteTempFile(tempPath);
                                break;
                            // Export types without a case here build the CSV and then discard it
                            // without delivering anything.
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the caller sees a normal return whether
                // or not the report was delivered.
                NLogger.GetLogger(ModuleName.Service).LogError("Exception in Report Generation");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Formats a duration as total hours, minutes and seconds. Days are folded into the hour
        /// count, so hours are not capped at 24.
        /// </summary>
        string GetWorkingDetailsString(TimeSpan span)
        {
            // Example: 1 day 2 h 5 min 9 s gives (1*24)+2 = 26 hours, so the result is "26:05:09".
            // Any duration of 100 hours or more prints three hour digits.
            return string.Format("{0}:{1}:{2}", ((span.Days * 24) + span.Hours).ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
        }

        /// <summary>
        /// Maps one working-details record to a summary row holding its regular worked hours, both
        /// as text and as a decimal value.
        /// </summary>
        ReportMonthlySummary AddReportMonthlySummary(UserWorkingDetailsView item)
        {
            // Date keeps only the day of the month of StartDate, so rows from different months can
            // share the same Date value. DispalyDate spells out the weekday and month names in the
            // thread's current culture, so its text depends on the server locale.
            return new ReportMonthlySummary()
            {
                IsWorkDetails = true,
                Name = item.Name,
                EmployeeCode = item.StringField1,
                UserId = item.UserId,
                Hours = item.WorkingHours,
                HoursDecimal = item.WorkingHoursDecimal,
                EndDate = item.EndDate,
                StartDate = item.StartDate,
                Date = item.StartDate.Day,
                DispalyDate = item.StartDate.ToString("dddd, dd MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture)
            };
        }

        /// <summary>
        /// Builds the companion overtime row from the same record. It uses the overtime hours
        /// fields and sets IsWorkDetails to false, while the name, code, user and date fields are
        /// identical to the regular row.
        /// </summary>
        ReportMonthlySummary AddMonthlyExtraSummary(UserWorkingDetailsView item)
        {
            return new ReportMonthlySummary()
            {
                IsWorkDetails = false,
                Name = item.Name,
                EmployeeCode = item.StringField1,
                UserId = item.UserId,
                Hours = item.WorkingHoursOverTime,
                HoursDecimal = item.WorkingHoursOverTimeDecimal,
                EndDate = item.EndDate,
                StartDate = item.StartDate,
                Date = item.StartDate.Day,
                DispalyDate = item.StartDate.ToString("dddd, dd MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture)
            };
        }

        /// <summary>
        /// Produces one CSV row for each log entry that the location query returns, adding the
        /// parsed coordinates and the address. This runner receives the adjusted range as startDate
        /// first, then endDate, and passes it on in that order.
        /// </summary>
        void RunLocationReportShedule(ReportSheduleView item, SmtpClient smtpClient, Core.Model.ReportExportType reportExportType)
        {
            DateTime endDate = default(DateTime), startDate = default(DateTime);
            try
            {
                var dayBeginTime = this.GetDayStartsAt("1");
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(item.FromDate.Value, item.ToDate.Value, dayBeginTime, out startDate, out endDate);
                var reportWithLocationList = new List<ReportLogDetailWithLocation>();
                // The query result is enumerated directly, so a null result throws here and is
                // handled by the catch block.
                foreach (var logItem in this.eventLoggingRepository.GetLogReportWithLocation(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, startDate, endDate, -1, -1))
                {
                    // The constructor receives the current time; the fields set below then fill in
                    // the values from the log entry.
                    var reportItem = new ReportLogDetailWithLocation(DateTime.Now);
                    reportItem.TimeStamp = logItem.TimeStamp;
                    // Only the time-of-day part of TaskStart is kept, so the date part of the task
                    // start does not appear in the row.
                    reportItem.TaskStartTime = logItem.TaskStart.TimeOfDay;
                    // Only Events.In is written as "IN"; every other event id is written as "OUT".
                    reportItem.InOutDirection = logItem.EventId == Events.In ? "IN" : "OUT";
                    reportItem.EmployeeCode = logItem.EmployeeId;
                    // The numeric id is padded to at least two digits: 7 becomes "07", and 123
                    // stays "123".
                    reportItem.UserId = logItem.UserId.ToString("00");
                    reportItem.Name = logItem.UserName;
                    double latitude = 0, longitude = 0;
                    // TryParse sets the out value to 0 when parsing fails, so a null or malformed
                    // coordinate is written as 0. Parsing uses the invariant culture, as the
                    // terminals write the coordinates with a point.
                    Double.TryParse(logItem.Lat, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out latitude);
                    Double.TryParse(logItem.Lon, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out longitude);
                    reportItem.Lat = latitude;
                    reportItem.Lon = longitude;
                    reportItem.Address = logItem.Address;
                    reportItem.Description = logItem.Description;
                    // ShowLatLon is set to 1 for every row regardless of the values parsed above,
                    // so rows whose coordinates fell back to 0 also get it.
                    reportItem.ShowLatLon = 1;
                    reportItem.DeviceDescription = logItem.DeviceDescription;
                    reportWithLocationList.Add(reportItem);
                }

                // An empty query result still reaches the exporter with an empty list.
                var csvExport = new CsvExport<ReportLogDetailWithLocation>(reportWithLocationList);
                var bytes = csvExport.ExportToBytes();
                if (bytes != null)
                {
                    using (var memoryStream = new MemoryStream(bytes))
                    {
                        // Delivery below matches the attendance runner; only the report type used
                        // to name the file differs.
                        var workSheetName = getScheduleNameFromType(item, Core.Model.ReportType.LogDetailsWithLocation);
                        switch (reportExportType)
                        {
                            case Core.Model.ReportExportType.EMail:

                                //configure email message
                                var message = new EmailMessage();
                                message.From = settingsRepository.GetEmailNotificationFromAddress(1);
                                message.To = item.EmailList;
                                message.Subject = workSheetName;
                                var emailMessage = new MailMessage
                                {
                                    From = new MailAddress(message.From),
                                    Subject = message.Subject,
                                    Priority = MailPriority.High,
                                    Body = message.Message
                                };

                                // Recipients come only from the split list; empty pieces such as a
                                // trailing semicolon are skipped.
                                foreach (var address in message.To.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    emailMessage.To.Add(address);
                                }

                                var attachment = new Attachment(memoryStream, new System.Net.Mime.ContentType("text/csv"));
                                attachment.Name = workSheetName;
                                attachment.ContentDisposition.FileName = string.Format("{0}.csv", workSheetName);
                                emailMessage.Attachments.Add(attachment);
                                smtpClient.Send(emailMessage);


                                break;
                            case Core.Model.ReportExportType.LocalFolder:
                                var exportFilePath = Path.Combine(item.ExportPath, string.Format("{0}.csv", workSheetName));
                                RouteEmailToFile(exportFilePath, memoryStream);
                                break;
                            case Core.Model.ReportExportType.Ftp:
                                // The temp path is formed the same way as in the attendance
                                // runner, from the temp folder path with "Report", the name and
                                // "csv" appended directly.
                                var tempPath = string.Concat(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation), "Report", workSheetName, "csv");
                                this.DeleteTempFile(tempPath);
                                this.RouteEmailToFile(tempPath, memoryStream);

                                this.UploadFileToServer(item.FtpUserName, item.FtpPassword, item.ExportPath, string.Format("{0}.{1}", workSheetName, "csv"), tempPath);
                                this.DeleteTempFile(tempPath);
                                break;
                            // Other export types leave the generated CSV undelivered.
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged under the same message as the other runners, so the log
                // entry alone does not say which report type failed.
                NLogger.GetLogger(ModuleName.Service).LogError("Exception in Report Generation");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Produces working-detail rows from the daily, weekly, monthly or custom repository query
        /// chosen by CalcBy, then sorts them by user or by start date before export. A single user
        /// or all users are selected by the same UserId test as in the attendance runner.
        /// </summary>
        void RunWorkDetailsReportShedule(ReportSheduleView item, SmtpClient smtpClient, Core.Model.ReportExportType reportExportType)
        {
            DateTime endDate = default(DateTime), startDate = default(DateTime);
            try
            {
                var dayBeginTime = this.GetDayStartsAt("1");
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(item.FromDate.Value, item.ToDate.Value, dayBeginTime, out startDate, out endDate);
                var reportWorkingDetailList = new List<ReportWorkingDetail>();
                // When CalcBy is null, or holds a value without a case below, no query runs and an
                // empty list is still sorted and exported.
                if (item.CalcBy != null)
                {
                    switch (item.CalcBy)
                    {
                        case ReportRange.Daily:
                            // As in the attendance runner, a null UserId also enters this branch
                            // and is sent as -1.
                            if (item.UserId != -1)
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetDailyAttendanceReportForUser(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            else
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetDailyAttendanceReportForAllUsers(1, item.UserGroupId ?? -1, item.ShiftId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            break;
                        case ReportRange.Weekly:
                            if (item.UserId != -1)
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetWeeklyAttendanceReportForUser(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            else
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetWeeklyAttendanceReportForAllUsers(1, item.UserGroupId ?? -1, item.ShiftId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            break;
                        case ReportRange.Monthly:
                            if (item.UserId != -1)
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetMonthlyAttendanceReportForUser(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            else
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetMonthlyAttendanceReportForAllUsers(1, item.UserGroupId ?? -1, item.ShiftId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            break;
                        case ReportRange.Custom:
                            if (item.UserId != -1)
                            {
                                // The custom per-user query takes only the filters and the date
                                // range, with no trailing pair of -1 arguments, unlike every other
                                // query in this switch.
                                var userWorkingDetailsList = this.eventLoggingRepository.GetCustomAttendanceReportForUser(1, item.ShiftId ?? -1, item.UserId ?? -1, item.UserGroupId ?? -1, startDate, endDate);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            else
                            {
                                var userWorkingDetailsList = this.eventLoggingRepository.GetCustomAttendanceReportForAllUsers(1, item.UserGroupId ?? -1, item.ShiftId ?? -1, startDate, endDate, -1, -1);
                                if (userWorkingDetailsList != null)
                                {
                                    foreach (var userWorkingDetails in userWorkingDetailsList)
                                    {
                                        var reportWorkingDetail = ConvertUserWorkingDetailsViewToWorkingDetail(userWorkingDetails);
                                        reportWorkingDetailList.Add(reportWorkingDetail);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                {
                    // Any GroupBy value other than User, including null, falls through to sorting
                    // by start date.
                    if (item.GroupBy == WorkingDetailsGroupBy.User)
                    {
                        // OrderBy is a stable sort, so rows for the same user keep the order the
                        // repository returned them in.
                        reportWorkingDetailList = reportWorkingDetailList.OrderBy(i => i.UserId).ToList();
                    }
                    else
                    {
                        // Rows with the same start date keep their repository order, again because
                        // OrderBy is stable.
                        reportWorkingDetailList = reportWorkingDetailList.OrderBy(i => i.StartDate).ToList();
                    }

                    // The sorted list replaces the original one, so the CSV rows appear in the
                    // chosen order.
                    var csvExport = new CsvExport<ReportWorkingDetail>(reportWorkingDetailList);
                    var bytes = csvExport.ExportToBytes();
                    if (bytes != null)
                    {
                        using (var memoryStream = new MemoryStream(bytes))
                        {
                            // The working-details report type decides the schedule name that is
                            // used for the subject and the file names.
                            var workSheetName = getScheduleNameFromType(item, Core.Model.ReportType.EmployeeWorkingDetails);
                            switch (reportExportType)
                            {
                                case Core.Model.ReportExportType.EMail:
                                    //configure email message
                                    var message = new EmailMessage();
                                    message.From = settingsRepository.GetEmailNotificationFromAddress(1);
                                    message.To = item.EmailList;
                                    message.Subject = workSheetName;
                                    var emailMessage = new MailMessage
                                    {
                                        From = new MailAddress(message.From),
                                        Subject = message.Subject,
                                        Priority = MailPriority.High,
                                        Body = message.Message
                                    };

                                    // Each non-empty piece of the semicolon-separated list becomes
                                    // one To recipient, and no CC or BCC is set.
                                    foreach (var address in message.To.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        emailMessage.To.Add(address);
                                    }

                                    var attachment = new Attachment(memoryStream, new System.Net.Mime.ContentType("text/csv"));
                                    attachment.Name = workSheetName;
                                    attachment.ContentDisposition.FileName = string.Format("{0}.csv", workSheetName);
                                    emailMessage.Attachments.Add(attachment);
                                    // Send runs on the SmtpClient shared by the caller, so its
                                    // host and credential settings apply to all three runners.
                                    smtpClient.Send(emailMessage);
                                    break;
                                case Core.Model.ReportExportType.LocalFolder:
                                    var exportFilePath = Path.Combine(item.ExportPath, string.Format("{0}.csv", workSheetName));
                                    RouteEmailToFile(exportFilePath, memoryStream);
                                    break;
                                case Core.Model.ReportExportType.Ftp:
                                    // The temp file for the FTP upload is named as in the other
                                    // runners; DeleteTempFile then runs on that path before the
                                    // write and again after the upload.
                                    var tempPath = string.Concat(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation), "Report", workSheetName, "csv");
                                    this.DeleteTempFile(tempPath);
                                    this.RouteEmailToFile(tempPath, memoryStream);

                                    this.UploadFileToServer(item.FtpUserName, item.FtpPassword, item.ExportPath, string.Format("{0}.{1}", workSheetName, "csv"), tempPath);
                                    this.DeleteTempFile(tempPath);
                                    break;
                                // Unhandled export types end the run without output and without a
                                // log entry.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the queries, the sort, the export or the delivery all end here, and
                // the method returns normally.
                NLogger.GetLogger(ModuleName.Service).LogError("Exception in Report Generation");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

    }
}
