/*
 * Builds a scheduled productivity report, turns it into CSV bytes, and delivers it by email
 * attachment, by writing to a local export folder, or by uploading through FTP, as chosen by the
 * caller's export type. The title used for the email subject, attachment and file names comes from
 * getScheduleNameFromType. That method joins a localized label for each report type with the
 * schedule's filters, using groupByValue and reportCalcByValue to turn enum settings into
 * localized words. Failures are absorbed locally: the title builder falls back to the raw report
 * type string, and the report executor logs any exception and returns without delivering anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using NCheck.Core.Services;
using NCheck.Core.Model;
using System.Data.Entity;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Util;
using Module.Utility;
using System.Net.Mail;
using Module.Utility.Shared;
using Module.Utility.Resources;
using Module.Utility.Util;
using System.IO;

namespace NCheck.Infastructure.Service
{
    #region Class ServerStatusService

    public partial class ServerStatusService : IServerStatusService
    {
        #region Instance Methods

        /// <summary>
        /// Starts from a localized report label and appends the user, group, shift, option and date
        /// filters, each joined by Constants.ColonWithSpaces. Report types not listed return an
        /// empty string. Any exception, such as reading FromDate.Value or ToDate.Value when the
        /// date is null, is caught, and report.ReportType is returned instead.
        /// </summary>
        private string getScheduleNameFromType(ReportSheduleView report, ReportType reportType)
        {
            string subject = string.Empty;
            try
            {

                // A null user or group becomes the localized "all" label, while a null shift
                // becomes empty, which leaves two separators next to each other in the title.
                string userName = report.UserLoginName ?? Resources.Allusers;
                string usergroup = report.UserGroupName ?? Resources.AllGroups;
                string shiftName = report.ShiftName ?? string.Empty;

                switch (reportType)
                {
                    case ReportType.EmployeeDetail:
                        subject = Resources.EmployeeInfo;
                        subject += Constants.ColonWithSpaces + usergroup;
                        break;

                    case ReportType.LogDetailsWithLocation:
                        subject = Resources.LogDetailsWithLocation;
                        bool locationDetailsAvailableLicense = true;

                        string locationLicensestring = string.Empty;
                        if (locationDetailsAvailableLicense)
                        {
                            // The latitude/longitude suffix is joined with
                            // Constants.ColonSeparator rather than ColonWithSpaces, so it attaches
                            // directly after the shift name.
                            locationLicensestring = string.Format(Constants.ColonSeparator + Resources.Lat + Constants.SingleSpace + Resources.Lon);
                        }

                        // Dates are formatted with Constants.ToDateTimeFormat around the localized
                        // "to" word, giving roughly "start to end".
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + locationLicensestring + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat)) ;
                        break;

                    case ReportType.EmployeeWorkingDetails:
                        //report name
                        subject = Resources.EmployeeWorkingDetails;

                        //calc by
                        string calcString = reportCalcByValue(report.CalcBy);

                        // Adds the localized Date or User grouping, or AllGroups when no grouping
                        // is set, after the calculation-range word.
                        string specificGroupBy = groupByValue(report.GroupBy);

                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + Constants.ColonWithSpaces + calcString + Constants.ColonWithSpaces +  specificGroupBy + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.MonthlySummary:
                        subject = Resources.MonthlySummary;
                        // Only FromDate's year and month are used, and ToDate is ignored. A
                        // FromDate in March 2024 yields "...: 2024: 3", with the month written as
                        // a plain int with no leading zero.
                        int year = report.FromDate.Value.Year;
                        int month = report.FromDate.Value.Month;
                        string otColumnsString = string.Empty;
                        // The overtime label is added when IsWorkOnly is false or null.
                        if (!(report.IsWorkOnly ?? false)) { otColumnsString += Constants.ColonWithSpaces + Resources.Ot; }
                        subject += (Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + otColumnsString + Constants.ColonWithSpaces + year + Constants.ColonWithSpaces + month) ;
                        break;

                    case ReportType.DailySummaryForRange:
                        subject = Resources.DailySummaryForRange;
                        // Missing dates fall back to the current time here, so this case cannot
                        // throw on null dates the way the other date-using cases can.
                        DateTime daysFetchStart = report.FromDate ?? DateTime.Now;
                        DateTime daysfetchEnd = report.ToDate ?? DateTime.Now;
                        string otColumnsStringForDay = string.Empty;
                        // In this case the overtime label is added only when IsWorkOnly is true.
                        if (report.IsWorkOnly ?? false) { otColumnsStringForDay += Constants.ColonWithSpaces + Resources.Ot; }
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + otColumnsStringForDay + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", daysFetchStart.ToString(Constants.ToDateTimeFormat), Resources.To, daysfetchEnd.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.ProductivityDetails:
                        subject = Resources.ProductivityRpt;
                        // MaxIn and MaxOut are concatenated as nullable values, so a null value
                        // adds nothing after its label and space.
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + Constants.ColonWithSpaces + Resources.MaxIn + Constants.SingleSpace + report.MaxIn + Constants.ColonWithSpaces + Resources.MaxOut + Constants.SingleSpace + report.MaxOut + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.AbsenteeDetails:
                        subject = Resources.AbsenteeReport;
                        string groupByStringAbs = groupByValue(report.GroupBy);
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + Constants.ColonWithSpaces + groupByStringAbs + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.LateCheckin:
                        subject = Resources.LateCheckOutReport;
                        string groupByStringLateReport = groupByValue(report.GroupBy);
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + Constants.ColonWithSpaces + groupByStringLateReport + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.LateCheckout:
                        subject = Resources.LateCheckInReport;
                        string groupByStringEarlyReport = groupByValue(report.GroupBy);
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + shiftName + Constants.ColonWithSpaces + groupByStringEarlyReport + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    case ReportType.UserWorkSheet:
                        subject = Resources.UserWorksheet;
                        subject = subject + Constants.ColonWithSpaces + userName + Constants.ColonWithSpaces + usergroup + Constants.ColonWithSpaces + string.Format("{0} {1} {2}", report.FromDate.Value.ToString(Constants.ToDateTimeFormat), Resources.To, report.ToDate.Value.ToString(Constants.ToDateTimeFormat));
                        break;

                    // Returns directly, so an unsupported type yields an empty title rather than
                    // the ReportType fallback.
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                // The fallback is the schedule's stored report type string, so a title is still
                // produced for the subject and file names.
                subject = report.ReportType;
            }
            return subject;
        }

        /// <summary>
        /// Maps a nullable grouping to a localized word: null gives AllGroups, Date and User give
        /// their labels, and any other value gives an empty string.
        /// </summary>
        private string groupByValue(WorkingDetailsGroupBy? groupByEnum)
        {
            if (!groupByEnum.HasValue)
                return Resources.AllGroups;

            if (groupByEnum == WorkingDetailsGroupBy.Date)
                return Resources.Date;

            if (groupByEnum == WorkingDetailsGroupBy.User)
            {
                return Resources.User;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps a nullable calculation range to Daily, Weekly or Monthly labels. Null or any other
        /// value yields an empty string.
        /// </summary>
        private string reportCalcByValue(ReportRange? calcBy)
        {
            if (calcBy != null)
            {
                if (calcBy == ReportRange.Daily)
                {
                    return Resources.Daily;
                }

                if (calcBy == ReportRange.Weekly)
                {
                    return Resources.Weekly;
                }

                if (calcBy == ReportRange.Monthly)
                {
                    return Resources.Monthly;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Fetches productivity rows for the schedule's filters, copies them into export rows,
        /// serializes them to CSV, and sends them through the delivery channel in reportExportType.
        /// Any exception is logged and not rethrown, so callers are not told that delivery failed.
        /// </summary>
        private void executeProuductivityReport(ReportSheduleView report, SmtpClient smtpSession, ReportExportType reportExportType)
        {
            DateTime endDate = new DateTime(), startDate = new DateTime();
            try
            {
                DateTime globalStartShift = new DateTime();
                // The workday start constant is parsed with the invariant culture so that the
                // server's locale cannot change how it is read.
                globalStartShift = DateTime.Parse(Constants.StartWorkDaytimeStr, System.Globalization.CultureInfo.InvariantCulture);
                // The schedule's from/to dates are shifted relative to the workday start, and the
                // resulting startDate and endDate bound the repository query.
                NCheck.Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(report.FromDate.Value, report.ToDate.Value, globalStartShift, out startDate, out endDate);
                List<ReportProductivityDetail> exportProductivityData = new List<ReportProductivityDetail>();
                // Unset filters are passed as -1 ids, 0 for MaxIn/MaxOut and false for flexible
                // hours. A null CalcBy is sent as 0, and otherwise its enum integer is sent.
                IList<UserProductivityDetailsView> productivityReport = eventLoggingRepository.GetProductivityReportForUser(1, report.ShiftId ?? -1, 
                    report.UserId ?? -1, report.UserGroupId ?? -1, report.MaxIn ?? 0, report.MaxOut ?? 0, startDate, endDate, report.FlexibleWorkHours ?? false, -1, -1, report.CalcBy == null ? 0 : (int)report.CalcBy);

                if (productivityReport != null)
                {
                    foreach (UserProductivityDetailsView item in productivityReport)
                    {
                        ReportProductivityDetail userViewRpt = new ReportProductivityDetail();

                        userViewRpt.Name = item.Name;
                        userViewRpt.UserId = item.UserId;
                        // The employee code is taken from the view's StringField1.
                        userViewRpt.EmployeeCode = item.StringField1;
                        userViewRpt.BreakHours = item.BreakHours;
                        userViewRpt.WorkedHours = item.WorkingHours;
                        userViewRpt.LateArrivalHours = item.LateArrivalHours;
                        userViewRpt.LateDepatureHours = item.LateDepatureHours;
                        userViewRpt.WorkedHoursOverTime = item.WorkingHoursOverTime;
                        userViewRpt.UnproductiveHours = item.UnproductiveHours;
                        userViewRpt.Efficiency = item.Efficiency;

                       
                        userViewRpt.StartDate = item.StartDate;
                        userViewRpt.EndDate = item.EndDate;
                        exportProductivityData.Add(userViewRpt);
                    }
                }
                // The CSV is produced even when there are no rows, so an empty report is still
                // delivered unless the export returns null.
                byte[] data = new CsvExport<ReportProductivityDetail>(exportProductivityData).ExportToBytes();

                if (data != null)
                {
                    // The stream is disposed when this block ends, so each delivery branch must
                    // finish reading it inside the block.
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        // One title is computed and then reused for the subject, attachment name
                        // and file names.
                        string reportName = getScheduleNameFromType(report, ReportType.ProductivityDetails);

                        if (reportExportType == ReportExportType.EMail)
                        {
                            EmailMessage email = new EmailMessage();
                            // The sender address is read from settings with the fixed id 1.
                            email.From = settingsRepository.GetEmailNotificationFromAddress(1);
                            email.To = report.EmailList;
                            email.Subject = reportName;

                            // The constructor's recipient string has the single-quote constant
                            // replaced with the double-quote constant. The loop below then splits
                            // the original list on the single-quote constant, drops empty entries,
                            // and adds each address again.
                            MailMessage message = new MailMessage(email.From, email.To.Replace(Constants.ScheduleReportEmailSingleQuote, Constants.ScheduleReportEmailDoubleQuote)) { Subject = email.Subject, Priority = MailPriority.High, Body = email.Message };

                            foreach (string singleUserEmail in email.To.Split(new string[] { Constants.ScheduleReportEmailSingleQuote }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                message.To.Add(singleUserEmail);
                            }

                            // The attachment reads from the memory stream, so the Send call must
                            // happen before the using block disposes the stream.
                            Attachment attachmentStreamData = new System.Net.Mail.Attachment(stream, new System.Net.Mime.ContentType(Constants.ScheduleReportMIMEContentType));
                            attachmentStreamData.Name = reportName;
                            attachmentStreamData.ContentDisposition.FileName = string.Format(Constants.ScheduleReportFileName, reportName);

                            message.Attachments.Add(attachmentStreamData);
                            smtpSession.Send(message);
                        }
                        else if (reportExportType == ReportExportType.LocalFolder)
                        {
                            // The file is written directly into the schedule's ExportPath, named
                            // by formatting the title with the CSV extension.
                            string location = System.IO.Path.Combine(report.ExportPath, string.Format(Constants.ScheduleReportExportFilenameFormat, reportName, Constants.CSVExtension));
                            RouteEmailToFile(location, stream);
                        }
                        else if (reportExportType == ReportExportType.Ftp)
                        {
                            // The temporary file lives under CommonApplicationData plus the
                            // configured temp folders. ProductivityReportFileName, the title and
                            // the extension are concatenated straight onto that folder path with
                            // no separator added by this call.
                            string sourceFtpPath = string.Concat(System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation), Constants.ProductivityReportFileName, reportName, Constants.CSVExtension);
                            // Creates the temporary folder structure before the file is written
                            // there.
                            CreateLocalFolderStructure(sourceFtpPath);
                            RouteEmailToFile(sourceFtpPath, stream);

                            // The remote file name uses the same format as local-folder export,
                            // while the upload source is the temporary file.
                            UploadFileToServer(report.FtpUserName, report.FtpPassword, report.ExportPath, string.Format(Constants.ScheduleReportExportFilenameFormat, reportName, Constants.CSVExtension), sourceFtpPath);

                            // The temporary file is deleted only if the upload returns normally.
                            // An exception jumps to the catch block and leaves the file in place.
                            DeleteTempFile(sourceFtpPath);
                        }
                    }
                }
            }
            catch (Exception exception )
            {
                // The fixed message is logged first, and the exception details are logged on the
                // next call.
                NLogger.GetLogger(ModuleName.Service).LogError("Unable to get the productivity for the scheduled report ");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }
        #endregion Instance Methods
    }
    #endregion Class ServerStatusService
}
