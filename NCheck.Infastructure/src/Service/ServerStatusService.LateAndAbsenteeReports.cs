/*
 * Builds three scheduled CSV reports (late checkout, late check-in and absentee rows) for one
 * schedule entry and delivers each one by e-mail, to a local folder or to an FTP server. Each
 * method follows the same path. It turns the schedule's dates into adjusted bounds using the
 * working-day start time, queries the event logging repository with the schedule's user, group and
 * shift filters, and optionally sorts the rows by user. It then serialises the rows to CSV bytes
 * and picks a delivery branch by export type. The methods share only the class's repositories and
 * helpers, and each keeps all of its work inside one try so that failures are logged rather than
 * thrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using AutoMapper;
using Module.Utility;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;


namespace NCheck.Infastructure.Service
{
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// The attribute stops the JIT from inlining this method, so it keeps its own frame in the
        /// stack traces that the catch below logs. The method returns nothing, so the caller never
        /// learns whether delivery worked.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void SendLateCheckoutReport(ReportSheduleView reportSheduleView, SmtpClient sendMailClient, ReportExportType exportType)
        {
            // Declared outside the try and filled only through the out parameters of the range
            // adjustment below.
            DateTime startDate;
            DateTime endDate;
            try
            {
                // The returned start time is passed to the range adjustment together with the
                // schedule's dates. The query uses the adjusted bounds, not FromDate and ToDate
                // themselves.
                DateTime workingDayStrtTime = GetDayStartsAt("1");
                // FromDate and ToDate are read with .Value, so a schedule missing either one
                // throws InvalidOperationException here, the catch logs it, and nothing is
                // delivered.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(reportSheduleView.FromDate.Value, reportSheduleView.ToDate.Value, workingDayStrtTime, out startDate, out endDate);
                List<ReportLateCheckoutView> logCollection = new List<ReportLateCheckoutView>();

                // Each nullable filter is passed as its value or, when unset, as -1. For example,
                // UserId null, UserGroupId 4 and ShiftId null are sent as -1, 4, -1.
                IList<ReportLateCheckoutView> events = eventLoggingRepository.GetLateCheckoutReport(1,
                    reportSheduleView.UserId.HasValue ? reportSheduleView.UserId.Value : -1,
                    reportSheduleView.UserGroupId.HasValue ? reportSheduleView.UserGroupId.Value : -1,
                    reportSheduleView.ShiftId.HasValue ? reportSheduleView.ShiftId.Value : -1, startDate, endDate,
                    -1, -1);

                // Copying into a local list means a null result from the repository leads to a CSV
                // built from an empty list instead of an exception.
                if (events != null)
                {
                    foreach (var logChkEvt in events)
                    {
                        logCollection.Add(logChkEvt);
                    }
                }

                // LINQ OrderBy is a stable sort, so rows that share a UserId keep the order the
                // repository returned. For any other GroupBy value the repository order is kept
                // unchanged.
                if (reportSheduleView.GroupBy == WorkingDetailsGroupBy.User)
                {
                    logCollection = logCollection.OrderBy(c => c.UserId).ToList();
                }

                var allLogsData = new CsvExport<ReportLateCheckoutView>(logCollection);
                byte[] data = allLogsData.ExportToBytes();

                // When the exporter yields null, nothing is delivered and nothing is logged.
                if (data != null)
                {
                    // A stream created over the array starts at position 0, so whichever branch
                    // consumes it reads the whole CSV. The using block keeps the stream open until
                    // sending or writing has finished.
                    using (var stream = new MemoryStream(data))
                    {
                        // The same name becomes the mail subject, the attachment name and the file
                        // name, so this one value decides all three.
                        string reportName = getScheduleNameFromType(reportSheduleView, ReportType.LateCheckout);
                        // Only EMail, LocalFolder and Ftp are handled; any other export type
                        // builds the CSV and then does nothing with it.
                        if (exportType == ReportExportType.EMail)
                        {
                            // Message is never assigned here, so the mail body is whatever
                            // EmailMessage holds by default.
                            EmailMessage msg = new EmailMessage();
                            msg.From = settingsRepository.GetEmailNotificationFromAddress(1);
                            msg.To = reportSheduleView.EmailList;
                            msg.Subject = reportName;

                            // new MailAddress throws when the configured sender is null, empty or
                            // malformed, which ends the method through the catch.
                            MailMessage message = new MailMessage
                            {
                                From = new MailAddress(msg.From),
                                Subject = msg.Subject,
                                Priority = MailPriority.High,
                                Body = msg.Message
                            };
                            string[] emailIds = msg.To.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var item in emailIds)
                            {
                                message.To.Add(item);
                            }

                            // The attachment reads from the still-open stream only when Send runs,
                            // which is why the send stays inside the using block.
                            Attachment att = new Attachment(stream, new System.Net.Mime.ContentType("application/csv"));
                            att.Name = reportName;
                            // Setting FileName gives receiving clients a name with the .csv
                            // extension, which Name alone lacks.
                            att.ContentDisposition.FileName = string.Format("{0}.csv", reportName);
                            message.Attachments.Add(att);

                            sendMailClient.Send(message);
                        }
                        else if (exportType == ReportExportType.LocalFolder)
                        {
                            // The file goes straight into ExportPath; for example, ExportPath
                            // D:\Reports and name Weekly give D:\Reports\Weekly.csv.
                            string filePath = Path.Combine(reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"));
                            RouteEmailToFile(filePath, stream);
                        }
                        else if (exportType == ReportExportType.Ftp)
                        {
                            // The temp folder is the machine-wide application data folder plus two
                            // configured subfolders. The file name is then appended with a literal
                            // backslash, so this path form assumes Windows separators.
                            var localTempFolderPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation);
                            var localFilePath = localTempFolderPath + "\\" + reportName + ".csv";

                            //Create a temporary folder to save the file temporarily in local path. Once Complete the operation the file will be deleted
                            CreateLocalFolderStructure(localFilePath);

                            RouteEmailToFile(localFilePath, stream);
                            // The remote name is passed separately from the local path, so the
                            // upload is named reportName.csv whatever the temp folder is. In this
                            // branch ExportPath is the remote target rather than a local folder.
                            UploadFileToServer(reportSheduleView.FtpUserName, reportSheduleView.FtpPassword, reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"), localFilePath);

                            //Delete the temporarily created local Temp file
                            DeleteTempFile(localFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the date lookup, the query, the CSV build, the mail, the file
                // write or the upload all land here. The same fixed mail-settings hint is logged
                // whichever step failed, so the exception logged next is what shows the cause, and
                // nothing is rethrown.
                NLogger.GetLogger(ModuleName.Service).LogError("Error: Before Testing, Please check the SMTP server name and Port in Email setting tab.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Same flow as the checkout report, but it queries late check-in rows and names its output
        /// from ReportType.LateCheckin. The three delivery branches behave identically.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void SendLateCheckinReport(ReportSheduleView reportSheduleView, SmtpClient sendMailClient, ReportExportType exportType)
        {
            DateTime startDate;
            DateTime endDate;
            try
            {
                DateTime workingDayStrtTime = GetDayStartsAt("1");
                // As above, a missing FromDate or ToDate throws here and ends in the catch with
                // nothing sent.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(reportSheduleView.FromDate.Value, reportSheduleView.ToDate.Value, workingDayStrtTime, out startDate, out endDate);

                List<ReportLateCheckinView> logCollection = new List<ReportLateCheckinView>();

                // Unset user, group and shift filters become -1, the same mapping as the checkout
                // query, and the trailing arguments are passed unchanged.
                IList<ReportLateCheckinView> events = eventLoggingRepository.GetLateCheckinReport(1,
                    reportSheduleView.UserId.HasValue ? reportSheduleView.UserId.Value : -1,
                    reportSheduleView.UserGroupId.HasValue ? reportSheduleView.UserGroupId.Value : -1,
                    reportSheduleView.ShiftId.HasValue ? reportSheduleView.ShiftId.Value : -1, startDate, endDate,
                    -1, -1);

                // A null result again yields a CSV built from an empty list.
                if (events != null)
                {
                    foreach (var logChkEvt in events)
                    {
                        logCollection.Add(logChkEvt);
                    }
                }

                // Ties on UserId keep repository order because OrderBy is stable.
                if (reportSheduleView.GroupBy == WorkingDetailsGroupBy.User)
                {
                    logCollection = logCollection.OrderBy(c => c.UserId).ToList();
                }

                var allLogsData = new CsvExport<ReportLateCheckinView>(logCollection);
                byte[] data = allLogsData.ExportToBytes();

                if (data != null)
                {
                    // The stream begins at position 0 and stays open until the chosen branch has
                    // consumed it.
                    using (var stream = new MemoryStream(data))
                    {
                        string reportName = getScheduleNameFromType(reportSheduleView, ReportType.LateCheckin);
                        if (exportType == ReportExportType.EMail)
                        {
                            EmailMessage msg = new EmailMessage();
                            msg.From = settingsRepository.GetEmailNotificationFromAddress(1);
                            msg.To = reportSheduleView.EmailList;
                            msg.Subject = reportName;

                            MailMessage message = new MailMessage
                            {
                                From = new MailAddress(msg.From),
                                Subject = msg.Subject,
                                Priority = MailPriority.High,
                                Body = msg.Message
                            };
                            // Same recipient rules as above: empty entries between semicolons are
                            // dropped, and a malformed address throws into the catch.
                            string[] emailIds = msg.To.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var item in emailIds)
                            {
                                message.To.Add(item);
                            }

                            // The attachment is read during Send, while the stream is still open.
                            Attachment att = new Attachment(stream, new System.Net.Mime.ContentType("application/csv"));
                            att.Name = reportName;
                            att.ContentDisposition.FileName = string.Format("{0}.csv", reportName);
                            message.Attachments.Add(att);

                            sendMailClient.Send(message);
                        }
                        else if (exportType == ReportExportType.LocalFolder)
                        {
                            string filePath = Path.Combine(reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"));
                            RouteEmailToFile(filePath, stream);
                        }
                        else if (exportType == ReportExportType.Ftp)
                        {
                            // The temp file path is built the same way as in the checkout report,
                            // so both reports write into the same temp folder.
                            var localTempFolderPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation);
                            var localFilePath = localTempFolderPath + "\\" + reportName + ".csv";

                            //Create a temporary folder to save the file temporarily in local path. Once Complete the operation the file will be deleted
                            CreateLocalFolderStructure(localFilePath);

                            RouteEmailToFile(localFilePath, stream);
                            // The upload takes the remote name reportName.csv separately from the
                            // local temp path.
                            UploadFileToServer(reportSheduleView.FtpUserName, reportSheduleView.FtpPassword, reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"), localFilePath);

                            //Delete the temporarily created local Temp file
                            DeleteTempFile(localFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged with the same fixed hint and then the exception, and
                // nothing is rethrown.
                NLogger.GetLogger(ModuleName.Service).LogError("Error: Before Testing, Please check the SMTP server name and Port in Email setting tab.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Same flow again for absentee rows named from ReportType.AbsenteeDetails. Its mail leaves
        /// MailMessage at its default Normal priority instead of High, and its FTP branch ends
        /// after the upload.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void SendAbsenteeReport(ReportSheduleView reportSheduleView, SmtpClient sendMailClient, ReportExportType exportType)
        {
            DateTime startDate;
            DateTime endDate;
            try
            {
                DateTime workingDayStrtTime = GetDayStartsAt("1");
                // A missing FromDate or ToDate throws here and is caught below.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(reportSheduleView.FromDate.Value, reportSheduleView.ToDate.Value, workingDayStrtTime, out startDate, out endDate);
                List<ReportAbsenteeView> logCollection = new List<ReportAbsenteeView>();

                // Unset filters are sent as -1, exactly as in the two queries above.
                IList<ReportAbsenteeView> events = eventLoggingRepository.GetAbsenteeReport(1,
                    reportSheduleView.UserId.HasValue ? reportSheduleView.UserId.Value : -1,
                    reportSheduleView.UserGroupId.HasValue ? reportSheduleView.UserGroupId.Value : -1,
                    reportSheduleView.ShiftId.HasValue ? reportSheduleView.ShiftId.Value : -1, startDate, endDate,
                    -1, -1);

                // A null result produces a CSV built from an empty list.
                if (events != null)
                {
                    foreach (var logChkEvt in events)
                    {
                        logCollection.Add(logChkEvt);
                    }
                }

                // A stable sort by UserId applies only when grouping by user.
                if (reportSheduleView.GroupBy == WorkingDetailsGroupBy.User)
                {
                    logCollection = logCollection.OrderBy(c => c.UserId).ToList();
                }

                var allLogsData = new CsvExport<ReportAbsenteeView>(logCollection);
                byte[] data = allLogsData.ExportToBytes();

                if (data != null)
                {
                    using (var stream = new MemoryStream(data))
                    {
                        // The absentee schedule name becomes the subject and the file name.
                        string reportName = getScheduleNameFromType(reportSheduleView, ReportType.AbsenteeDetails);
                        if (exportType == ReportExportType.EMail)
                        {
                            EmailMessage msg = new EmailMessage();
                            msg.From = settingsRepository.GetEmailNotificationFromAddress(1);
                            msg.To = reportSheduleView.EmailList;
                            msg.Subject = reportName;

                            // Recipients are added below from the split EmailList, so a malformed
                            // entry throws there, before any attachment is built.
                            MailMessage message = new MailMessage
                            {
                                From = new MailAddress(msg.From),
                                Subject = msg.Subject,
                                Body = msg.Message
                            };

                            string[] emailIds = msg.To.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var item in emailIds)
                            {
                                message.To.Add(item);
                            }

                            // The attachment reads the open stream when Send runs.
                            Attachment att = new Attachment(stream, new System.Net.Mime.ContentType("application/csv"));
                            att.Name = reportName;
                            att.ContentDisposition.FileName = string.Format("{0}.csv", reportName);
                            message.Attachments.Add(att);

                            sendMailClient.Send(message);
                        }
                        else if (exportType == ReportExportType.LocalFolder)
                        {
                            // The local file lands in ExportPath as reportName.csv.
                            string filePath = Path.Combine(reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"));
                            RouteEmailToFile(filePath, stream);
                        }
                        else if (exportType == ReportExportType.Ftp)
                        {
                            // The same temp folder and backslash-joined file name are used as in
                            // the other two reports.
                            var localTempFolderPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), ConfigurationMetaData.ServerTempFolderLocation);
                            var localFilePath = localTempFolderPath + "\\" + reportName + ".csv";

                            //Create a temporary folder to save the file temporarily in local path
                            CreateLocalFolderStructure(localFilePath);

                            RouteEmailToFile(localFilePath, stream);
                            // The remote file is named reportName.csv under ExportPath,
                            // independent of the local temp path.
                            UploadFileToServer(reportSheduleView.FtpUserName, reportSheduleView.FtpPassword, reportSheduleView.ExportPath, string.Format("{0}.{1}", reportName, "csv"), localFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure above is logged with the fixed mail-settings hint followed by the
                // exception, and the method returns normally.
                NLogger.GetLogger(ModuleName.Service).LogError("Error: Before Testing, Please check the SMTP server name and Port in Email setting tab.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }
    }
}
