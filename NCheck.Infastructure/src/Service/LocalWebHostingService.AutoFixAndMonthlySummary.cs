/*
 * Handles three form-encoded web requests. Each one reads the whole request body as a query
 * string, passes systemId to HandleSystemId and checks the session. It then either calls HostProxy
 * or builds report data, and answers with an indented XML document. AutoFix turns user, shift,
 * group, a date range and in/out fix choices into an AutoFixOptions for HostProxy.AutoFixEventLog.
 * ReevaluateDay passes one parsed date to HostProxy.ReEvaluateDay. GetMonthlySummaryReport builds
 * a grid of per-user worked hours with one column and two cells per day of a month. Failures
 * inside the try blocks are written into the XML as a status element and logged instead of being
 * thrown.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Utility;

using Newtonsoft.Json;

using Biometrics = Neurotec.Biometrics;
using Client = Neurotec.Biometrics.Client;
using Module.Utility.Util;
#endregion

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region Auto Fix

        /// <summary>
        /// Reads a form-encoded body with user, shift, group, date range and fix options, and
        /// returns an XML reply whose root holds one status element. A session-expired reply also
        /// holds a url element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream AutoFix(Stream input)
        {
            // Receives the serialized XML once the document is complete; nothing else is appended
            // to it.
            StringBuilder returnvalue = new StringBuilder();

            XmlDocument xmlDoc = new XmlDocument();
            // The root element is created before any parsing, so every catch branch below has a
            // parent to append its status element to.
            XmlElement root = xmlDoc.CreateElement(nameof(root));
            xmlDoc.AppendChild(root);
            // This outer try covers reading and parsing the body. The inner try covers the session
            // check, option building and the proxy call, and both catches produce the same
            // ErrorOccurred reply.
            try
            {
                StreamReader read = new StreamReader(input);
                String stream = read.ReadToEnd();
                read.Close();
                // ParseQueryString decodes the body as name=value pairs. A missing key reads as
                // null, and a repeated key comes back as its values joined with commas.
                NameValueCollection nv = HttpUtility.ParseQueryString(stream);

                String userId = nv["userId"];
                String shiftId = nv["shiftId"];
                String userGroupId = nv["userGroup"];
                String fromDate = nv["fromDate"];
                String toDate = nv["toDate"];
                String inFixOption = nv["inFixOption"];
                String outFixOption = nv["outFixOption"];
                String customInTime = nv["customInTime"];
                String customOutTime = nv["customOutTime"];
                String sessionId = nv["sessionId"];
                String systemId = nv["systemId"];
                // HandleSystemId runs before the session check, so it is reached even for requests
                // whose session has expired.
                HandleSystemId(systemId);
                try
                {
                    // The session name is Constants.SessionName with the sessionId appended. The
                    // same sessionId is also passed on its own.
                    if (IsSessionAuthenticated(Constants.SessionName + sessionId, sessionId))
                    {
                        AutoFixOptions options = new AutoFixOptions();
                        // Convert.ToInt64 returns 0 for a missing (null) field and throws
                        // FormatException for non-numeric text, which the inner catch turns into
                        // ErrorOccurred.
                        options.UserId = Convert.ToInt64(userId);
                        options.ShiftId = Convert.ToInt64(shiftId);
                        options.UserGroupId = Convert.ToInt64(userGroupId);
                        // Dates arrive as year:month:day separated by colons and become midnight
                        // of that day. A missing fromDate makes Split throw on null, which is
                        // caught below.
                        String[] inTime = fromDate.Split(new char[] { ':' });
                        if (inTime.Length == 3)
                        {
                            options.From = new DateTime(Convert.ToInt32(inTime[0]), Convert.ToInt32(inTime[1]), Convert.ToInt32(inTime[2]));
                        }
                        else
                        {
                            // Any part count other than three, for example "5:10", falls back to
                            // the current moment including its time of day, unlike the parsed
                            // branch, which is always midnight.
                            options.From = DateTime.Now;
                        }
                        String[] outTime = toDate.Split(new char[] { ':' });
                        if (outTime.Length == 3)
                        {
                            options.To = new DateTime(Convert.ToInt32(outTime[0]), Convert.ToInt32(outTime[1]), Convert.ToInt32(outTime[2]));
                        }
                        else
                        {
                            options.To = DateTime.Now;
                        }

                        // The comparisons are exact and case-sensitive, so "True" or a missing
                        // field takes the final branch rather than Ignore or Custom.
                        if (inFixOption == "true")
                        {
                            options.InFixOption = EventFixOption.Ignore;
                        }
                        else if (inFixOption == "custom")
                        {
                            options.InFixOption = EventFixOption.Custom;
                        }
                        else
                        {
                            options.InFixOption = EventFixOption.ShiftStart;
                            options.InFixCustomDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd") + " " + customInTime);
                        }

                        if (outFixOption == "true")
                        {
                            options.OutFixOption = EventFixOption.Ignore;
                        }
                        else if (outFixOption == "custom")
                        {
                            options.OutFixOption = EventFixOption.Custom;
                        }
                        else
                        {
                            options.OutFixOption = EventFixOption.ShiftEnd;
                            options.OutFixCustomDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd") + " " + customOutTime);
                        }

                        // The literal "1" is passed as the first argument. A null result and a
                        // non-Ok code both lead to the OperationFailed branch.
                        NCheckServiceReturnValueBool result = HostProxy.AutoFixEventLog(1.ToString(), options);
                        if (result != null && result.Code == ReturnCode.Ok)
                        {
                            XmlElement status = xmlDoc.CreateElement(nameof(status));
                            XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                            statusError.InnerText = "false";
                            status.Attributes.Append(statusError);
                            root.AppendChild(status);

                            status.InnerText = "Success";
                        }
                        else
                        {
                            XmlElement status = xmlDoc.CreateElement(nameof(status));
                            XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                            statusError.InnerText = "false";
                            status.Attributes.Append(statusError);
                            root.AppendChild(status);
                            status.InnerText = Module.Utility.Resources.Resources.OperationFailed;
                        }
                    }
                    else
                    {
                        // Only this branch sets error="true", and it is the only one that adds a
                        // url element pointing at the login page.
                        XmlElement status = xmlDoc.CreateElement(nameof(status));
                        XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                        statusError.InnerText = "true";
                        status.Attributes.Append(statusError);
                        root.AppendChild(status);

                        status.InnerText = Module.Utility.Resources.Resources.SessionExpired;

                        XmlElement url = xmlDoc.CreateElement(nameof(url));
                        url.InnerText = GetLoginUrl(HttpContext.Current);
                        root.AppendChild(url);
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures after HandleSystemId, such as bad numbers, bad dates or an
                    // exception from the proxy. The exception is logged and the client receives
                    // only the generic ErrorOccurred text.
                    XmlElement status = xmlDoc.CreateElement(nameof(status));
                    XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                    statusError.InnerText = "false";
                    status.Attributes.Append(statusError);
                    root.AppendChild(status);
                    status.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;

                    NLogger.GetLogger(ModuleName.Service).LogError("AutoFix Webservice", ex);
                }
            }
            catch (Exception ex)
            {
                // Covers failures before the session check, such as an unreadable input stream.
                XmlElement status = xmlDoc.CreateElement(nameof(status));
                XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                statusError.InnerText = "false";
                status.Attributes.Append(statusError);
                root.AppendChild(status);
                status.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;

                NLogger.GetLogger(ModuleName.Service).LogError("AutoFix Webservice", ex);
            }

            // Serialization happens outside both try blocks, so it runs for the success, failure
            // and expired-session paths alike.
            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings() { Indent = true };
            // Disposing the XmlWriter flushes it into the StringWriter. The Append below must come
            // after this block or the text could be incomplete.
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
            {
                xmlDoc.WriteTo(xmlWriter);
            }

            // StringBuilder.Append(object) takes the StringWriter's ToString, which is the
            // accumulated XML text.
            returnvalue.Append(stringWriter);

            // WebOperationContext.Current is null when the method runs outside a WCF web
            // operation, and then the content type is left unset.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            // The XML string is handed to PrepareResponse, which produces the Stream returned to
            // the caller.
            return PrepareResponse(returnvalue.ToString());
        }

        #endregion

        #region ReevaluateDay

        /// <summary>
        /// Reads a selectedDate, sessionId and systemId from the form body, asks the host to
        /// re-evaluate that single day, and answers with the same status/url XML shape as AutoFix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream ReevaluateDay(Stream input)
        {
            StringBuilder returnvalue = new StringBuilder();

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement(nameof(root));
            xmlDoc.AppendChild(root);
            try
            {
                StreamReader read = new StreamReader(input);
                String stream = read.ReadToEnd();
                read.Close();
                NameValueCollection nv = HttpUtility.ParseQueryString(stream);

                // selectedDate uses the same colon-separated year:month:day format as AutoFix. A
                // missing value makes Split throw, which the inner catch reports as ErrorOccurred.
                String reevaluateDate = nv["selectedDate"];
                String sessionId = nv["sessionId"];
                String systemId = nv["systemId"];
                HandleSystemId(systemId);
                try
                {
                    if (IsSessionAuthenticated(Constants.SessionName + sessionId, sessionId))
                    {
                        // Starts as the current moment and is replaced only when the value splits
                        // into exactly three parts. A value such as "7:2" therefore re-evaluates
                        // today, time of day included.
                        DateTime fromDate = DateTime.Now;
                        String[] fromTime = reevaluateDate.Split(new char[] { ':' });
                        if (fromTime.Length == 3)
                        {
                            fromDate = new DateTime(Convert.ToInt32(fromTime[0]), Convert.ToInt32(fromTime[1]), Convert.ToInt32(fromTime[2]));
                        }

                        // As in AutoFix, the literal "1" is the first argument, and null and
                        // non-Ok results share the OperationFailed branch.
                        NCheckServiceReturnValueBool result = HostProxy.ReEvaluateDay(1.ToString(), fromDate);
                        if (result != null && result.Code == ReturnCode.Ok)
                        {
                            XmlElement status = xmlDoc.CreateElement(nameof(status));
                            XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                            statusError.InnerText = "false";
                            status.Attributes.Append(statusError);
                            root.AppendChild(status);

                            status.InnerText = "Success";
                        }
                        else
                        {
                            XmlElement status = xmlDoc.CreateElement(nameof(status));
                            XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                            statusError.InnerText = "false";
                            status.Attributes.Append(statusError);
                            root.AppendChild(status);
                            status.InnerText = Module.Utility.Resources.Resources.OperationFailed;
                        }
                    }
                    else
                    {
                        // The expired-session reply matches AutoFix's: error="true", the
                        // SessionExpired text and a login url element.
                        XmlElement status = xmlDoc.CreateElement(nameof(status));
                        XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                        statusError.InnerText = "true";
                        status.Attributes.Append(statusError);
                        root.AppendChild(status);

                        status.InnerText = Module.Utility.Resources.Resources.SessionExpired;

                        XmlElement url = xmlDoc.CreateElement(nameof(url));
                        url.InnerText = GetLoginUrl(HttpContext.Current);
                        root.AppendChild(url);
                    }
                }
                catch (Exception ex)
                {
                    XmlElement status = xmlDoc.CreateElement(nameof(status));
                    XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                    statusError.InnerText = "false";
                    status.Attributes.Append(statusError);
                    root.AppendChild(status);
                    status.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;

                    NLogger.GetLogger(ModuleName.Service).LogError("AutoFix Webservice", ex);
                }
            }
            catch (Exception ex)
            {
                XmlElement status = xmlDoc.CreateElement(nameof(status));
                XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                statusError.InnerText = "false";
                status.Attributes.Append(statusError);
                root.AppendChild(status);
                status.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;

                NLogger.GetLogger(ModuleName.Service).LogError("AutoFix Webservice", ex);
            }

            // Serialization and content-type handling follow the same order as in AutoFix: the
            // writer is disposed before the text is appended.
            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings() { Indent = true };
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
            {
                xmlDoc.WriteTo(xmlWriter);
            }

            returnvalue.Append(stringWriter);

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            return PrepareResponse(returnvalue.ToString());
        }

        #endregion

        #region GetMonthlySummaryReport

        /// <summary>
        /// Builds a month report for a search value or user group, and answers with a report
        /// element. That element holds status, totalCount, total, columns, labels and rows, or only
        /// status and url when the session check fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetMonthlySummaryReport(Stream input)
        {
            // Unlike the other two methods, all parsing here happens before the session check.
            // Malformed input therefore yields ErrorOccurred even when the session has expired.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement report = xmlDoc.CreateElement("report");
            xmlDoc.AppendChild(report);
            StringBuilder returnvalue = new StringBuilder();
            try
            {
                StreamReader read = new StreamReader(input);
                String stream = read.ReadToEnd();
                read.Close();
                NameValueCollection nv = HttpUtility.ParseQueryString(stream);

                // The userId field doubles as the search text. The value "today" also switches on
                // overtime through isToday.
                String search = nv["userId"];
                String actionType = nv["actionType"];
                String sessionId = nv["sessionId"];
                bool showComplete = "true" == nv["showComplete"];
                Convert.ToInt32(actionType);
                // Only the exact lowercase text "today" sets isToday.
                var isToday = search == "today";
                // Convert.ToBoolean returns false for a missing field and throws FormatException
                // for text other than true or false (case-insensitive).
                bool isCurrentmonth = Convert.ToBoolean(nv["isCurrentMonth"]);
                string userGrou = nv["userGroup"];
                // fromDate is required here. When it is absent, Split on null throws before the
                // session check and the reply is ErrorOccurred.
                String[] inTime = nv["fromDate"].Split(new char[] { ':' });
                // If fromDate does not split into three parts, it stays at DateTime.MinValue and
                // the report still covers one month from that value.
                DateTime fromDate = default(DateTime);
                if (inTime.Length == 3)
                {
                    fromDate = new DateTime(Convert.ToInt32(inTime[0]), Convert.ToInt32(inTime[1]), Convert.ToInt32(inTime[2]));
                }
                DateTime toDate = default(DateTime);
                // toDate is exactly one calendar month after fromDate. A month starting on day 1
                // yields the following month's first day, so the loop below runs once per day of
                // that month.
                toDate = fromDate.AddMonths(1);

                // showMinutes is passed through as count. A missing value converts to 0, and
                // non-numeric text throws.
                Int32 count = Convert.ToInt32(nv["showMinutes"]);
                String systemId = nv["systemId"];
                HandleSystemId(systemId);

                // A failed check produces error="true", the SessionExpired text and a login url.
                // No report data is fetched.
                if (!IsSessionAuthenticated(Constants.SessionName + sessionId, sessionId))
                {
                    XmlElement status = xmlDoc.CreateElement(nameof(status));
                    XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                    statusError.InnerText = "true";
                    status.Attributes.Append(statusError);
                    report.AppendChild(status);

                    status.InnerText = Module.Utility.Resources.Resources.SessionExpired;

                    XmlElement url = xmlDoc.CreateElement(nameof(url));
                    url.InnerText = GetLoginUrl(HttpContext.Current);
                    report.AppendChild(url);
                }
                else
                {
                    Boolean showOvertime = isToday;
                    // The literal "1" is passed alongside the search text, count, month bounds,
                    // current-month flag and user group; the returned records drive both the
                    // totals and the rows.
                    var res = GetWorkingSummaryDataForMonth(showOvertime, 1.ToString(), search, count, fromDate, toDate, isCurrentmonth, userGrou);
                    // Counts distinct UserId values, so a user with several summary records is
                    // counted once. The count then replaces search and is written to both
                    // totalCount and labels.
                    var groupCount = res.GroupBy(x => x.UserId).Count();
                    search = groupCount.ToString();

                    // On success the status element is left empty and carries no error attribute.
                    XmlElement status = xmlDoc.CreateElement(nameof(status));
                    report.AppendChild(status);

                    // total and columns are created here. total is never filled, and columns
                    // receives the Name column followed by one column per day.
                    XmlElement totalCount = xmlDoc.CreateElement(nameof(totalCount));
                    totalCount.InnerText = search;
                    report.AppendChild(totalCount);

                    XmlElement total = xmlDoc.CreateElement(nameof(total));
                    report.AppendChild(total);

                    XmlElement columns = xmlDoc.CreateElement(nameof(columns));
                    report.AppendChild(columns);

                    // labels repeats the distinct-user count from totalCount, formatted with the
                    // current culture.
                    XmlElement labels = xmlDoc.CreateElement(nameof(labels));
                    labels.InnerText = search.ToString(CultureInfo.CurrentCulture);
                    report.AppendChild(labels);

                    // rows receives one row element per summary record, followed by two cell
                    // elements per day. The cells sit directly under rows, not inside any row.
                    XmlElement rows = xmlDoc.CreateElement(nameof(rows));
                    report.AppendChild(rows);

                    // The first column holds user names and matches the name attribute carried by
                    // each row.
                    XmlElement column1 = xmlDoc.CreateElement("column");
                    XmlAttribute columnName1 = xmlDoc.CreateAttribute("name");
                    columnName1.InnerText = Module.Utility.Resources.Resources.Name;
                    column1.Attributes.Append(columnName1);
                    columns.AppendChild(column1);

                    // One row is written per record in res, so a user with two records gets two
                    // rows, even though totalCount counts that user once.
                    foreach (var summary in res)
                    {
                        XmlElement row = xmlDoc.CreateElement(nameof(row));
                        // The attribute is named "row" (from nameof(row)) and holds the user's name; the
                        // text is the user's worked hours of the month.
                        XmlAttribute id = xmlDoc.CreateAttribute(nameof(row));
                        id.InnerText = summary.Name;
                        row.Attributes.Append(id);
                        // FormatTimeSpan converts the record's WorkingHours into the row's text.
                        row.InnerText = FormatTimeSpan(summary.WorkingHours);

                        rows.AppendChild(row);
                    }

                    int day = 1;
                    // TotalDays is exactly the month length in whole days because both ends are at
                    // midnight. The condition "day <=" includes the last day, so a 30-day month
                    // produces columns 1 through 30.
                    while (day <= (toDate - fromDate).TotalDays)
                    {
                        // Adds a column named by the day number, so a 31-day month produces
                        // columns named 1 to 31 after the Name column.
                        XmlElement column21 = xmlDoc.CreateElement("column");
                        XmlAttribute columnName21 = xmlDoc.CreateAttribute("name");
                        columnName21.InnerText = day.ToString();
                        column21.Attributes.Append(columnName21);
                        columns.AppendChild(column21);

                        // Each day contributes an "in" cell followed by an "out" cell. A 30-day
                        // month therefore appends 60 cell elements to rows.
                        XmlElement column22 = xmlDoc.CreateElement("cell");
                        XmlAttribute columnName22 = xmlDoc.CreateAttribute("cell");
                        columnName22.InnerText = "in";
                        column22.Attributes.Append(columnName22);
                        rows.AppendChild(column22);

                        XmlElement column23 = xmlDoc.CreateElement("cell");
                        XmlAttribute columnName23 = xmlDoc.CreateAttribute("cell");
                        columnName23.InnerText = "out";
                        column23.Attributes.Append(columnName23);
                        rows.AppendChild(column23);

                        day++;
                    }
                }
            }
            catch (Exception ex)
            {
                // This is the only catch in this method. It covers parsing, the session check and
                // report building, and like the other methods it logs the exception and replies
                // with ErrorOccurred.
                XmlElement status = xmlDoc.CreateElement(nameof(status));
                XmlAttribute statusError = xmlDoc.CreateAttribute("error");
                statusError.InnerText = "false";
                status.Attributes.Append(statusError);
                report.AppendChild(status);
                status.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;

                NLogger.GetLogger(ModuleName.Service).LogError("MonthlySummaryReport Webservice", ex);
            }

            // The report is serialized outside the try, so a partly built report left by an
            // exception is still written, with the error status appended after whatever elements
            // already exist.
            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings() { Indent = true };
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
            {
                xmlDoc.WriteTo(xmlWriter);
            }

            returnvalue.Append(stringWriter);

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            // As in the other two methods, PrepareResponse turns the indented XML text into the
            // returned stream.
            return PrepareResponse(returnvalue.ToString());
        }

        #endregion
    }
}
