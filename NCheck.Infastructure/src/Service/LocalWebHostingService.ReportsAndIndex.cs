/*
 * Exposes HTTP-style endpoints that read a URL-encoded form body, check the caller's session where
 * needed, and return an indented XML document as the response stream. The two report methods parse
 * a date range, department, report type and real-data flag, then hand a prepared XmlDocument and
 * its root element to BuildAttendanceReport or BuildEventLogReport. Logout closes a session, Index
 * returns the login page, and DetailsPage returns either a guest or a named details page. Every
 * endpoint marks failure with the same element: its FileType attribute is PageKeys.True when the
 * session has expired and PageKeys.False for any other exception, so clients can tell the two
 * apart.
 */
namespace NCheck.Infastructure.Service
{
    #region reference

    using Module.Utility.Util;
    using NCheck.Core.Services;
    using System;
    using System.Collections.Specialized;
    using System.Data.Entity;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Xml;
    using Resources = Module.Utility.Resources.Resources;

    #endregion reference

    public partial class LocalWebHostingService : IWebHostingService
    {
        /// <summary>
        /// Builds an attendance report for one person over a date range; a login-type request must
        /// carry a valid session, while any other request resolves the person from a user name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetAttendanceReport(Stream input)
        {
            // The document and root are created before the try so the catch block can always
            // append an error element to them.
            var xmlOutput = new XmlDocument();
            var rootElement = xmlOutput.CreateElement(HttpResponse.RootElement);
            xmlOutput.AppendChild(rootElement);
            var output = new StringBuilder();

            try
            {
                // The whole body is read as text and parsed like a query string, so parameters
                // arrive as key=value pairs joined by '&'.
                var streamReader = new StreamReader(input);
                var inputRequest = streamReader.ReadToEnd();
                streamReader.Close();

                NameValueCollection inputParameters = HttpUtility.ParseQueryString(inputRequest);

                string userId = inputParameters[WebServiceParams.PersonId],
                    sessionid = inputParameters[WebServiceParams.SessionId];
                // Convert.ToInt32 and Convert.ToBoolean turn a missing (null) parameter into 0 and
                // false rather than throwing.
                int culture = Convert.ToInt32(inputParameters[WebServiceParams.Culture]);
                bool isLoggedInUser = inputParameters[WebServiceParams.RequestType] == PageKeys.True;
                var isReal = Convert.ToBoolean(inputParameters[WebServiceParams.IsReal]);
                var inputCalculationType = inputParameters[WebServiceParams.ReportType];

                // Requests whose user id equals PageKeys.Employee are treated as mobile requests
                // by the report builder.
                var isMobileRequest = userId == PageKeys.Employee;

                var inputDate = inputParameters[WebServiceParams.Date];
                // The date must be three colon-separated integers read as year, month and day; any
                // other shape leaves the default DateTime, and a missing parameter makes Split
                // throw, which ends in the error response.
                var startDate = inputDate.Split(new char[] { ':' });
                var slctdDate = new DateTime();
                if (startDate.Length == 3)
                {
                    slctdDate = new DateTime(Convert.ToInt32(startDate[0]),
                        Convert.ToInt32(startDate[1]), Convert.ToInt32(startDate[2]));
                }

                var inputEndDate = inputParameters[WebServiceParams.EndDate];
                var endDateArr = inputEndDate.Split(new char[] { ':' });
                var slctdEndDate = new DateTime();
                if (endDateArr.Length == 3)
                {
                    slctdEndDate = new DateTime(Convert.ToInt32(endDateArr[0]),
                        Convert.ToInt32(endDateArr[1]), Convert.ToInt32(endDateArr[2]));
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(Messages.SelectedDateFormat, inputDate, inputEndDate));

                var portalURL = inputParameters[WebServiceParams.PortalURL];
                this.AssignWebPageURL(portalURL);

                // When start and end are the same day, the end moves to 23:59:59 of that day so
                // the whole day is covered; two unparsed dates both stay at the default value and
                // also take this path.
                if (slctdDate == slctdEndDate)
                {
                    slctdEndDate = slctdEndDate.AddHours(23).AddMinutes(59).AddSeconds(59);
                }

                var orgId = Convert.ToInt32(inputParameters[WebServiceParams.OrgId]);
                var inputDepartment = Convert.ToInt64(inputParameters[WebServiceParams.Facility]);
                // A department of 0 (including a missing parameter) becomes -1, the value passed
                // on to the builder in that case.
                if (inputDepartment == 0)
                {
                    inputDepartment = -1;
                }

                // Only login-type requests have their session checked, under the key
                // PageKeys.Guest + sessionid; other requests go straight to the report.
                if (isLoggedInUser && !IsSessionAuthenticated(PageKeys.Guest + sessionid, sessionid))
                {
                    // Session-expired reply: FileType is PageKeys.True, and a QueryBase element
                    // carries the mobile login page so the client can redirect.
                    var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                    var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                    exceptionAttribute.InnerText = PageKeys.True;
                    exceptionElement.Attributes.Append(exceptionAttribute);
                    rootElement.AppendChild(exceptionElement);
                    exceptionElement.InnerText = Resources.SessionExpired;

                    var queryBase = xmlOutput.CreateElement(HttpResponse.QueryBase);
                    queryBase.InnerText = this.GetLoginPage(PageKeys.Mobile);
                    rootElement.AppendChild(queryBase);
                }
                else
                {
                    // An empty FileExtension element without a FileType attribute is appended
                    // first, ahead of whatever the builder adds.
                    var outputStream = xmlOutput.CreateElement(HttpResponse.FileExtension);
                    rootElement.AppendChild(outputStream);
                    var personId = -1L;
                    if (!isLoggedInUser)
                    {
                        // Non-login requests carry a user name, which is resolved to a numeric
                        // user id through HostProxy; login requests carry the numeric id itself.
                        personId = HostProxy.GetUserByUserName(userId, PageKeys.Employee, PageKeys.Default).ReturnValue.UserId;
                    }
                    else
                    {
                        personId = Convert.ToInt64(userId);
                    }

                    // The builder receives both the document and the root and its return value
                    // replaces xmlOutput, so the serialized result is whatever document it
                    // returns.
                    xmlOutput = this.BuildAttendanceReport(isMobileRequest, culture, 1L.ToString(), personId, 
                        orgId, inputDepartment, slctdDate, slctdEndDate, 
                        isReal, inputCalculationType, xmlOutput, rootElement);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including bad numbers or dates in the input, yields a FileType of
                // PageKeys.False with a generic error text and is logged.
                var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                exceptionAttribute.InnerText = PageKeys.False;
                exceptionElement.Attributes.Append(exceptionAttribute);
                rootElement.AppendChild(exceptionElement);
                exceptionElement.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.ErrorHandling, ex);
            }

            // The XmlWriter is disposed before the StringWriter is read, which flushes the
            // indented XML into it; reading earlier could give incomplete text.
            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xmlOutput.WriteTo(xw);
                }
                output.Append(sw);
            }

            // The content type is set only when a WCF web operation context exists, so the method
            // can also be called outside a hosted request.
            if (System.ServiceModel.Web.WebOperationContext.Current != null)
            {
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = HttpResponse.ContentType;
            }
            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Builds an event log report for a date range and department, first laying out the column
        /// headers the client shows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetEventLogReport(Stream input)
        {
            var xmlOutput = new XmlDocument();
            var rootElement = xmlOutput.CreateElement(HttpResponse.RootElement);
            xmlOutput.AppendChild(rootElement);
            var output = new StringBuilder();

            try
            {
                var streamReader = new StreamReader(input);
                var inputRequest = streamReader.ReadToEnd();
                streamReader.Close();

                NameValueCollection inputParameters = HttpUtility.ParseQueryString(inputRequest);

                // Unlike the attendance report, the user is read from the UserId parameter and
                // passed on as a string, with no lookup or conversion to a numeric id.
                string userId = inputParameters[WebServiceParams.UserId],
                    sessionid = inputParameters[WebServiceParams.SessionId];
                bool isLoggedInUser = inputParameters[WebServiceParams.RequestType] == PageKeys.True;
                bool isMobileRequest = userId == PageKeys.Employee;
                var isReal = Convert.ToBoolean(inputParameters[WebServiceParams.IsReal]);
                var inputCalculationType = inputParameters[WebServiceParams.ReportType];

                var inputDate = inputParameters[WebServiceParams.Date];
                var startDate = inputDate.Split(new char[] { ':' });
                var slctdDate = new DateTime();
                if (startDate.Length == 3)
                {
                    slctdDate = new DateTime(Convert.ToInt32(startDate[0]),
                        Convert.ToInt32(startDate[1]), Convert.ToInt32(startDate[2]));
                }

                var inputEndDate = inputParameters[WebServiceParams.EndDate];
                // Dates are parsed the same way as in the attendance report, but equal start and
                // end dates are not widened to the end of the day here.
                var endDateArr = inputEndDate.Split(new char[] { ':' });
                var slctdEndDate = new DateTime();
                if (endDateArr.Length == 3)
                {
                    slctdEndDate = new DateTime(Convert.ToInt32(endDateArr[0]),
                        Convert.ToInt32(endDateArr[1]), Convert.ToInt32(endDateArr[2]));
                }

                // Kept as a string and converted with Convert.ToInt64 when the builder is called,
                // so a missing value becomes 0 and a non-numeric one raises the error response.
                var isFirstInLastOut = inputParameters[WebServiceParams.FirstInLastOut];

                var portalURL = inputParameters[WebServiceParams.PortalURL];
                this.AssignWebPageURL(portalURL);

                var inputDepartment = Convert.ToInt64(inputParameters[WebServiceParams.Facility]);
                if (inputDepartment == 0)
                {
                    inputDepartment = -1;
                }

                if (isLoggedInUser && !IsSessionAuthenticated(PageKeys.Guest + sessionid, sessionid))
                {
                    var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                    var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                    exceptionAttribute.InnerText = PageKeys.True;
                    exceptionElement.Attributes.Append(exceptionAttribute);
                    rootElement.AppendChild(exceptionElement);
                    exceptionElement.InnerText = Resources.SessionExpired;

                    var queryBase = xmlOutput.CreateElement(HttpResponse.QueryBase);
                    queryBase.InnerText = this.GetLoginPage(PageKeys.Mobile);
                    rootElement.AppendChild(queryBase);
                }
                else
                {
                    var outputStream = xmlOutput.CreateElement(HttpResponse.FileExtension);
                    rootElement.AppendChild(outputStream);

                    // Details and Columns are appended to the root after the FileExtension
                    // element, in this order.
                    var childOutputStream = xmlOutput.CreateElement(HttpResponse.Details);
                    rootElement.AppendChild(childOutputStream);
                    var nameStream = xmlOutput.CreateElement(HttpResponse.Columns);
                    rootElement.AppendChild(nameStream);

                    // Each column header is an element whose ColumnName attribute holds the
                    // localized title; the columns are added in the order Name, employee code,
                    // check-in, check-out, shift start.
                    var tempElement = xmlOutput.CreateElement(WebServiceParams.ColumnType);
                    var nameAttribute = xmlOutput.CreateAttribute(HttpResponse.ColumnName);
                    nameAttribute.InnerText = Resources.Name;
                    tempElement.Attributes.Append(nameAttribute);
                    nameStream.AppendChild(tempElement);

                    var employeeCodeElement = xmlOutput.CreateElement(WebServiceParams.EmployeeCodeColumn);
                    var employeeCodeAttr = xmlOutput.CreateAttribute(HttpResponse.ColumnName);
                    employeeCodeAttr.InnerText = Resources.EmployeeCode;
                    employeeCodeElement.Attributes.Append(employeeCodeAttr);
                    nameStream.AppendChild(employeeCodeElement);

                    var checkInElement = xmlOutput.CreateElement(WebServiceParams.CheckInColumn);
                    var checkIntAttr = xmlOutput.CreateAttribute(HttpResponse.ColumnName);
                    checkIntAttr.InnerText = Resources.CheckIn;
                    checkInElement.Attributes.Append(checkIntAttr);
                    nameStream.AppendChild(checkInElement);

                    var checkOutElement = xmlOutput.CreateElement(WebServiceParams.CheckOutColumn);
                    var checkOutAttr = xmlOutput.CreateAttribute(HttpResponse.ColumnName);
                    checkOutAttr.InnerText = Resources.CheckOut;
                    checkOutElement.Attributes.Append(checkOutAttr);
                    nameStream.AppendChild(checkOutElement);

                    var shiftStartElement = xmlOutput.CreateElement(WebServiceParams.ShiftStartColumn);
                    var shiftStartAttr = xmlOutput.CreateAttribute(HttpResponse.ColumnName);
                    shiftStartAttr.InnerText = Resources.ShiftStart;
                    shiftStartElement.Attributes.Append(shiftStartAttr);
                    nameStream.AppendChild(shiftStartElement);

                    xmlOutput = this.BuildEventLogReport(isMobileRequest, userId, 
                        inputDepartment, 
                        Convert.ToInt64(isFirstInLastOut), slctdDate, slctdEndDate, 
                        isReal, inputCalculationType, xmlOutput, rootElement);
                }
            }
            catch (Exception ex)
            {
                var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                exceptionAttribute.InnerText = PageKeys.False;
                exceptionElement.Attributes.Append(exceptionAttribute);
                rootElement.AppendChild(exceptionElement);
                exceptionElement.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.ErrorHandling, ex);
            }

            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xmlOutput.WriteTo(xw);
                }
                output.Append(sw);
            }

            if (System.ServiceModel.Web.WebOperationContext.Current != null)
            {
                System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType = HttpResponse.ContentType;
            }
            return PrepareResponse(output.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream Logout(Stream input)
        {
            // Ends the user's session and answers with a PageTree root that holds a LogoutInfo
            // element when a user id was supplied.
            var output = new StringBuilder();
            var xmlOutput = new XmlDocument();
            var rootElement = xmlOutput.CreateElement(HttpResponse.PageTree);
            xmlOutput.AppendChild(rootElement);
            try
            {
                // Stored proxy credentials are reset to empty strings before the body is read, so
                // they are cleared even if parsing later fails.
                HostProxy.ResetCredentials(string.Empty, string.Empty);
                var streamReader = new StreamReader(input);
                var inputRequest = streamReader.ReadToEnd();
                streamReader.Close();

                NameValueCollection inputParameters = HttpUtility.ParseQueryString(inputRequest);

                string userId = inputParameters[WebServiceParams.PersonId],
                    sessionid = inputParameters[WebServiceParams.SessionId];

                var portalURL = inputParameters[WebServiceParams.PortalURL];
                this.AssignWebPageURL(portalURL);

                // With no user id nothing is closed and the reply is an empty PageTree root, not
                // an error.
                if (userId != null && !string.IsNullOrEmpty(userId))
                {
                    this.CloseSession(userId, sessionid);

                    var childOutputStream = xmlOutput.CreateElement(HttpResponse.LogoutInfo);
                    rootElement.AppendChild(childOutputStream);
                    childOutputStream.InnerText = HttpResponse.LogoutInfo;
                }
            }
            catch (Exception ex)
            {
                var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                exceptionAttribute.InnerText = PageKeys.False;
                exceptionElement.Attributes.Append(exceptionAttribute);
                rootElement.AppendChild(exceptionElement);
                exceptionElement.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.LogOutWs, ex);
            }

            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xmlOutput.WriteTo(xw);
                }
                output.Append(sw);
            }

            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Parameterless entry point that serves the login page with no request body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream IndexPage()
        {
            return this.Index(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream Index(Stream input)
        {
            var xmlOutput = new XmlDocument();
            var rootElement = xmlOutput.CreateElement(HttpResponse.RootElement);
            xmlOutput.AppendChild(rootElement);
            var output = new StringBuilder();

            try
            {
                var inputRequest = string.Empty;
                // A null stream leaves the request empty, so parsing yields no parameters and the
                // portal URL falls back to PageKeys.Mobile.
                if (input != null)
                {
                    var streamReader = new StreamReader(input);
                    inputRequest = streamReader.ReadToEnd();
                    streamReader.Close();
                }

                NameValueCollection inputParameters = HttpUtility.ParseQueryString(inputRequest);

                var portalURL = inputParameters[WebServiceParams.PortalURL];
                // The web page URL is reassigned only for a non-empty portal value; the mobile
                // fallback is passed to GetLoginPage without being assigned.
                if (!string.IsNullOrEmpty(portalURL))
                {
                    this.AssignWebPageURL(portalURL);
                }
                else
                {
                    portalURL = PageKeys.Mobile;
                }

                var outputStream = xmlOutput.CreateElement(HttpResponse.PageTree);
                rootElement.AppendChild(outputStream);
                outputStream.InnerText = this.GetLoginPage(portalURL);
            }
            catch (Exception ex)
            {
                var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                exceptionAttribute.InnerText = PageKeys.False;
                exceptionElement.Attributes.Append(exceptionAttribute);
                rootElement.AppendChild(exceptionElement);
                exceptionElement.InnerText = Resources.ErrorOccurred;
                // The exception is logged twice, once after each of the two messages.
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.PageError);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.Design);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xmlOutput.WriteTo(xw);
                }
                output.Append(sw);
            }

            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Fills the format string with the total hours, computed as Days * 24 + Hours so spans
        /// past a day are not wrapped (1 day 3 hours gives 27), followed by minutes and seconds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatTimeSpan(TimeSpan span)
        {
            return string.Format("8i1uMX5uG3>#)&w(@]z2py]v^]3"
                , (span.Days * 24 + span.Hours).ToString("Hix0MG{}")
                , span.Minutes.ToString("Hix0MG{}")
                , span.Seconds.ToString("Hix0MG{}"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream DetailsPage(Stream input)
        {
            var xmlOutput = new XmlDocument();
            var rootElement = xmlOutput.CreateElement(HttpResponse.RootElement);
            xmlOutput.AppendChild(rootElement);
            var output = new StringBuilder();

            try
            {
                var streamReader = new StreamReader(input);
                var inputRequest = streamReader.ReadToEnd();
                streamReader.Close();

                NameValueCollection inputParameters = HttpUtility.ParseQueryString(inputRequest);

                string slctdPage = inputParameters["slctdPage"],
                    content = inputParameters["content"],
                    sessionid = inputParameters[WebServiceParams.SessionId];

                var portalURL = inputParameters[WebServiceParams.PortalURL];
                this.AssignWebPageURL(portalURL);

                // A missing slctdPage makes Equals throw, which ends in the error response.
                var isGuestUser = slctdPage.Equals(PageKeys.Guest);
                // Because && binds tighter than ||, a guest request passes when its guest-prefixed
                // session is valid, and any request, guest or not, also passes when
                // IsSessionAuthenticated(slctdPage, sessionid) holds.
                if (isGuestUser && IsSessionAuthenticated(PageKeys.Guest + sessionid, sessionid) || IsSessionAuthenticated(slctdPage, sessionid))
                {
                    var outputStream = xmlOutput.CreateElement(HttpResponse.PageTree);
                    rootElement.AppendChild(outputStream);
                    if (isGuestUser)
                    {
                        // Guest requests build their page from the session id and the free-form
                        // content value, not from a page name.
                        outputStream.InnerText = this.GetGuestDetailsPage(sessionid, content, portalURL);
                    }
                    else
                    {
                        outputStream.InnerText = this.GetDetailsPage(slctdPage, true, portalURL);
                    }
                }
                else
                {
                    // On failed authentication the reply matches the report endpoints: FileType
                    // PageKeys.True, the session-expired text and the mobile login page in
                    // QueryBase.
                    var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                    var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                    exceptionAttribute.InnerText = PageKeys.True;
                    exceptionElement.Attributes.Append(exceptionAttribute);
                    rootElement.AppendChild(exceptionElement);
                    exceptionElement.InnerText = Resources.SessionExpired;

                    var queryBase = xmlOutput.CreateElement(HttpResponse.QueryBase);
                    queryBase.InnerText = this.GetLoginPage(PageKeys.Mobile);
                    rootElement.AppendChild(queryBase);
                }
            }
            catch (Exception ex)
            {
                var exceptionElement = xmlOutput.CreateElement(HttpResponse.FileExtension);
                var exceptionAttribute = xmlOutput.CreateAttribute(HttpResponse.FileType);
                exceptionAttribute.InnerText = PageKeys.False;
                exceptionElement.Attributes.Append(exceptionAttribute);
                rootElement.AppendChild(exceptionElement);
                exceptionElement.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.PageError);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                NLogger.GetLogger(ModuleName.Service).LogError(Messages.Design);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Indent = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xmlOutput.WriteTo(xw);
                }
                output.Append(sw);
            }

            return PrepareResponse(output.ToString());
        }
    }
}
