/*
 * Four request handlers that each read a URL-encoded form body from the input stream, check the
 * session named by its Identifier field, query the repositories and build an XML document with a
 * "Response" root. The document is written out as indented text and passed to PrepareResponse as
 * the returned stream. GetUsersByName lists the users of the Common-role group, and GetLoginNames
 * lists login names from the Common groups attached to the first task. GetWorkedHours reports one
 * user's working time for one day, and GetEventDates sorts the days of a month into task and
 * non-task dates. Failures are logged through NLogger and become a Status element with an Err
 * attribute. In most paths a response is still returned, but GetLoginNames returns null when the
 * task has no Common group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region Methods Webhosting
        /// <summary>
        /// Delegate  to process "GetUsersByName" control.
        /// </summary>
        /// <param name="input">Parameters</param>
        /// <returns>Users of the touchless verification group</returns>
        public Stream GetUsersByName(Stream input)
        {
            // The document and root are created before the try, so both catch blocks can add their
            // status element to the same root and the same document can still be written out.
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootElement = xmlDocument.CreateElement("Response");
            xmlDocument.AppendChild(xmlRootElement);
            StringBuilder sb = new StringBuilder();
            try
            {
                // The Status element is added first and stays empty on success. The inner catch
                // only sets its text, with no Err attribute.
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                xmlRootElement.AppendChild(xmlStatus);
                StringBuilder strReturnStr = new StringBuilder();
                try
                {
                    // The whole body is read at once. Closing the reader also closes the input
                    // stream.
                    StreamReader sReader = new StreamReader(input);
                    string response = sReader.ReadToEnd();
                    sReader.Close();

                    // The body is parsed like a query string, so "Identifier=abc" gives
                    // values["Identifier"] == "abc". A missing key gives null.
                    NameValueCollection values = HttpUtility.ParseQueryString(response);

                    var identifier = values["Identifier"];
                    // The identifier is passed as both arguments. The exception thrown here is
                    // caught by the inner catch, so an expired session is reported with the
                    // generic ErrorOccurred text.
                    if (!IsSessionAuthenticated(identifier, identifier)) throw new UnauthorizedAccessException(Resources.SessionExpired);

                    var group = userGroupRepository.GetUserGroupByRole(UserGroupRole.Common);
                    var hasVerificationRights = false;
                    // Only the first returned setting is parsed. A value that bool.TryParse
                    // rejects leaves hasVerificationRights false, as does a missing setting.
                    var attachedSetting = settingsRepository.GetSettingByKeys(1, -1, String.Empty,
                        SettingsEnum.AttachVerifyRights.ToString());
                    if ((attachedSetting != null) && (attachedSetting.Count > 0))
                        bool.TryParse(attachedSetting[0].SettingsValue, out hasVerificationRights);
                    // The query is scoped to one group: the group found for the Common role.
                    var groupIds = new List<long>();
                    groupIds.Add(group.UserGroupId);
                    // The results are sorted by user id, and hasVerificationRights is passed as
                    // the last argument.
                    var users = userGroupRepository.GetAttachedUsers(groupIds, DateTime.MinValue, -1, -1, Constants.SortExpressionUserId, false, false, true, true,hasVerificationRights).ToList();
                    // UserCount is written before the Users list and equals the number of User
                    // elements that follow.
                    XmlElement xmlTaskCount = xmlDocument.CreateElement("UserCount");
                     xmlTaskCount.InnerText = users.Count.ToString(CultureInfo.CurrentCulture);
                    xmlRootElement.AppendChild(xmlTaskCount);
                    XmlElement xmlUsers = xmlDocument.CreateElement("Users");
                    xmlRootElement.AppendChild(xmlUsers);
                    foreach (var user in users)
                    {
                        XmlElement xmlUser = xmlDocument.CreateElement("User");
                        xmlUsers.AppendChild(xmlUser);
                        XmlAttribute xmlUserID = xmlDocument.CreateAttribute("ID");
                        xmlUserID.InnerText = user.UserId.ToString(CultureInfo.CurrentCulture);
                        xmlUser.Attributes.Append(xmlUserID);
                        // The element text is first name, one space, then last name. A null part
                        // is concatenated as an empty string.
                        xmlUser.InnerText = user.FirstName + " " + user.LastName;
                    }
                }
                catch (Exception faultEx)
                {
                    xmlStatus.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                    NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
                }
                // On success the response is serialized and returned from inside the outer try.
                // The serialization after the outer catch therefore runs only when that catch has
                // run.
                using (var stringWriter = new StringWriter())
                {
                    var settings = new XmlWriterSettings {Indent = true};
                    using (var xmlTxtWriter = XmlWriter.Create(stringWriter, settings))
                    {
                        xmlDocument.WriteTo(xmlTxtWriter);
                    }
                    // Appending the StringWriter adds its ToString() text, which is the whole
                    // indented document.
                    strReturnStr.Append(stringWriter);
                }
                if (WebOperationContext.Current != null)
                {
                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
                }
                // sb is still empty here, so afterwards it holds just the serialized document.
                sb = sb.Append(strReturnStr);

                return PrepareResponse(sb.ToString());
            }
            catch (Exception faultEx)
            {
                // This runs only for failures outside the inner try. It appends a further Status
                // element carrying Err="1", and any earlier Status element stays in the document.
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                xmlstat.InnerText = "1";
                xmlStatus.Attributes.Append(xmlstat);
                xmlRootElement.AppendChild(xmlStatus);

                xmlStatus.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
            }
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings {Indent = true};
                using (var xmlTxtWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDocument.WriteTo(xmlTxtWriter);
                }
                sb.Append(stringWriter);
            }
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
            }
            return PrepareResponse(sb.ToString());
        }

        /// <summary>
        /// Delegate  to process "GetLoginNames" control.
        /// </summary>
        /// <param name="input">Parameters</param>
        /// <returns>List of users loginname</returns>
        public Stream GetLoginNames(Stream input)
        {
            // The root is created outside the try so the catch block can append an error Status
            // element to it.
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootElement = xmlDocument.CreateElement("Response");
            xmlDocument.AppendChild(xmlRootElement);
            StringBuilder sb = new StringBuilder();
            try
            {
                StreamReader sReader = new StreamReader(input);
                string response = sReader.ReadToEnd();
                sReader.Close();

                NameValueCollection values = HttpUtility.ParseQueryString(response);

                var identifier = values["Identifier"];
                if (!IsSessionAuthenticated(identifier, identifier)) throw new UnauthorizedAccessException(Resources.SessionExpired);

                var users = new List<ActiveUserView>();

                // firstTaskId is a field, and -1 means it is not loaded yet. The first call
                // fetches one task from offset 0 and caches its id for all later calls. If there
                // are no tasks, task[0] throws and the catch reports Err="1".
                if (firstTaskId == -1)
                {
                    var task = taskRepository.GetRangeById(0, 1).ToList();
                    firstTaskId = task[0].TaskId;
                }

                // If the task has no attached groups, users stays empty and the response holds an
                // empty Logins element.
                var userGroups = taskRepository.GetAttachedUserGroups(firstTaskId).ToList();
                if (userGroups.Count > 0)
                {
                    // Only Common-role groups count. If there are none, the method returns null
                    // before anything is serialized, so no content type is set and PrepareResponse
                    // is not called.
                    var groupFilter = userGroups.Where(usergroup => usergroup.Role == UserGroupRole.Common).ToList();
                    if (groupFilter.Count == 0)
                    {
                        return null;
                    }
                    var groupIds = new List<long>();
                    groupFilter.ForEach(usergroup => groupIds.Add(usergroup.UserGroupId));
                    var count = userGroupRepository.GetAttachedUsersCount(groupIds, false);
                    users = userGroupRepository.GetAttachedUsers(groupIds, DateTime.MinValue, -1, -1, Constants.SortExpressionUserId, false, false, false, true, false).ToList();
                }

                userRepository.GetUserByUserName(Constants.AdminUserName);

                XmlElement xmlLogins = xmlDocument.CreateElement("Logins");
                xmlRootElement.AppendChild(xmlLogins);
                foreach (var user in users)
                {
                    // Users with a null or empty login name are skipped, so the number of Login
                    // elements can be smaller than the number of users.
                    if (!String.IsNullOrEmpty(user.LoginName))
                    {
                        XmlElement xmlLogin = xmlDocument.CreateElement("Login");
                        xmlLogin.InnerText = user.LoginName;
                        xmlLogins.AppendChild(xmlLogin);
                    }
                }
            }
            catch (Exception faultEx)
            {
                // The error Status element is appended after any Logins element already built, so
                // a partial list can appear before it.
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                xmlstat.InnerText = "1";
                xmlStatus.Attributes.Append(xmlstat);
                xmlRootElement.AppendChild(xmlStatus);

                xmlStatus.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
            }
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings {Indent = true};
                using (var xmlTxtWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDocument.WriteTo(xmlTxtWriter);
                }
                sb.Append(stringWriter);
            }
            // The content type is set only after the document has been serialized, and only when a
            // WCF web operation context exists.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
            }
            return PrepareResponse(sb.ToString());
        }

        /// <summary>
        /// Delegate  to process GetWorkedHours control.
        /// </summary>
        /// <param name="input">User LogingName , Date Detail</param>
        /// <returns>Return number of hours by the user for the input date</returns>
        public Stream GetWorkedHours(Stream input)
        {
            StringBuilder sb = new StringBuilder();
            XmlDocument xmlDocument = new XmlDocument();

            XmlElement xmlRootElement = xmlDocument.CreateElement("Response");
            xmlDocument.AppendChild(xmlRootElement);
            try
            {
                StreamReader sReader = new StreamReader(input);
                string response = sReader.ReadToEnd();
                sReader.Close();

                NameValueCollection values = HttpUtility.ParseQueryString(response);

                var login = values["LoginName"];
                var strDay = values["Day"];
                var strMonth = values["Month"];
                var strYear = values["Year"];
                var strFilterType = values["FilterType"];
                var identifier = values["Identifier"];
                // In this method the session check sits in the outer try. Its exception therefore
                // produces the outer "no record found" message, not a session message.
                if (!IsSessionAuthenticated(identifier, identifier)) throw new UnauthorizedAccessException(Resources.SessionExpired);
                // The content type is set before any data is read, so it applies to both the
                // success and the error responses.
                if (WebOperationContext.Current != null)
                {
                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
                }

                // A missing field converts to 0, and DateTime then throws. Non-numeric text throws
                // FormatException, and an impossible day such as Day=31 with Month=4 throws as
                // well. All of these go to the outer catch.
                var date = new DateTime(Convert.ToInt32(strYear), Convert.ToInt32(strMonth), Convert.ToInt32(strDay));
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                xmlRootElement.AppendChild(xmlStatus);
                // WorkedHours is added but never filled. The time value goes into a Time element
                // under Status.
                XmlElement xmlHours = xmlDocument.CreateElement("WorkedHours");
                xmlRootElement.AppendChild(xmlHours);
                try
                {
                    // Any failure looking up the login or running the report is caught by the
                    // inner catch, which leaves the empty Status and WorkedHours elements in
                    // place.
                    long userId = userRepository.GetUserByUserName(login).UserId; ;
                    var unassignedusers = new List<string>();
                    var assignedusers = new List<string>();
                    // The range runs from the requested date to one day later, so the report
                    // covers that single day.
                    var reportResult = eventLogRepository.GetDailyAttendanceReportForUser(1, -1, userId, -1, date
                        , date.AddDays(1)
                        , -1
                        , -1);
                    // Only the first report row is used. With no rows, Status stays empty and no
                    // Time element is written, so the caller sees no error.
                    if (reportResult != null && reportResult.Count > 0)
                    {
                        XmlElement xmlTime = xmlDocument.CreateElement("Time");
                        xmlStatus.AppendChild(xmlTime);
                        xmlTime.InnerText = FormatTimeSpan(reportResult[0].WorkingHours);
                    }
                }
                catch (Exception faultEx)
                {
                    // A second Status element with Err="1" is appended. The first, empty Status
                    // element is kept ahead of it.
                    XmlElement xmlStatusErr = xmlDocument.CreateElement("Status");
                    XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                    xmlstat.InnerText = "1";
                    xmlStatusErr.Attributes.Append(xmlstat);
                    xmlRootElement.AppendChild(xmlStatusErr);

                    xmlStatusErr.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                    NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
                }
            }
            catch (Exception Ex)
            {
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                xmlstat.InnerText = "1";
                xmlStatus.Attributes.Append(xmlstat);
                xmlRootElement.AppendChild(xmlStatus);
                xmlStatus.InnerText = "error occured no record found for this date.";

                NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                NLogger.GetLogger(ModuleName.Service).LogException(Ex);
            }
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter xmlTxtWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDocument.WriteTo(xmlTxtWriter);
                }
                sb.Append(stringWriter);
            }
            return PrepareResponse(sb.ToString());
        }

        /// <summary>
        /// Delegate  to process "GetEventDates" control.
        /// </summary>
        /// <param name="input">User LogingName , Date Detail</param>
        /// <returns>Task dates and unassigned dates</returns>
        public Stream GetEventDates(Stream input)
        {
            StringBuilder sb = new StringBuilder();
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootElement = xmlDocument.CreateElement("Response");
            xmlDocument.AppendChild(xmlRootElement);
            try
            {
                StreamReader sReader = new StreamReader(input);
                string response = sReader.ReadToEnd();
                sReader.Close();

                NameValueCollection values = HttpUtility.ParseQueryString(response);

                var login = values["LoginName"];
                var strDay = values["Day"];
                var strMonth = values["Month"];
                var strYear = values["Year"];
                // Convert.ToBoolean gives false for a missing value and accepts "true" or "false"
                // in any case. Other text throws into the outer catch.
                var isUniqueIdPresent = Convert.ToBoolean(values["IsUniqueIdPresent"]);
                var searchType = Convert.ToInt32(values["SearchType"]);
                // SearchType 2 marks a calendar request, which leaves the task dates out of the
                // Status element further down. A missing SearchType converts to 0.
                var isCalendarReq = searchType == 2;
                var tagName = values["TagName"];
                var strFilterType = values["FilterType"];
                var identifier = values["Identifier"];
                if (!IsSessionAuthenticated(identifier, identifier)) throw new UnauthorizedAccessException(Resources.SessionExpired);
                var initialTaskUserId = Convert.ToInt64(values["TaskUserId"]);
                // A TaskUserId of 0, including a missing field, becomes -1 before it is passed to
                // the month query.
                if (initialTaskUserId == 0) initialTaskUserId = -1;
                if (WebOperationContext.Current != null)
                {
                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
                }
                // This date is used only for the FirstDayofMonth output. The month query below
                // builds its own date on day 1 of the same month.
                var date = new DateTime(Convert.ToInt32(strYear), Convert.ToInt32(strMonth), Convert.ToInt32(strDay));
                // When a unique id is present, a second session check runs on a prefixed form of
                // TagName. If it fails, the response carries Err="50", the SessionExpired text and
                // the server version, and no dates.
                if (isUniqueIdPresent && !IsSessionAuthenticated("e-ssentials#" + tagName,tagName))
                {
                    XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                    XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                    xmlstat.InnerText = "50";
                    xmlStatus.Attributes.Append(xmlstat);
                    xmlRootElement.AppendChild(xmlStatus);
                    xmlStatus.InnerText = Resources.SessionExpired;
                    XmlElement xmlVersion = xmlDocument.CreateElement("Version");
                    xmlVersion.InnerText = GetAssemblyVersion(Constants.CIdentifyIBankService.ServerFullVersion);
                    xmlRootElement.AppendChild(xmlVersion);
                }
                else
                {
                    XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                    xmlRootElement.AppendChild(xmlStatus);
                    XmlElement xmlTaskStatus = xmlDocument.CreateElement("TaskStatus");
                    xmlRootElement.AppendChild(xmlTaskStatus);
                    try
                    {
                        // userId stays -1 for the "anonymous" login. When a unique id is present,
                        // LoginName is taken as the numeric user id itself, and non-numeric text
                        // throws into the inner catch.
                        long userId = -1;
                        if (!isUniqueIdPresent)
                        {
                            if (login != "anonymous")
                            {
                                userId = userRepository.GetUserByUserName(login).UserId;
                                ;
                            }
                        }
                        else
                        {
                            userId = Convert.ToInt64(login);
                        }

                        var unassignedusers = new List<string>();
                        var assignedusers = new List<string>();

                        // The month query is called with "1", FilterType as a long, both user ids
                        // and day 1 of the requested month. It yields pairs whose key is a date
                        // and whose value is a TaskStatus.
                        foreach (var taskEvent in GetTaskColourStatusForMonth("1", Convert.ToInt64(strFilterType), userId,
                            initialTaskUserId,
                            new DateTime(Convert.ToInt32(strYear), Convert.ToInt32(strMonth), 1)))
                        {
                            // Key.Date drops the time of day. The "{0}" format then renders the
                            // date with the current culture, midnight time included. The Contains
                            // checks on that text list each day at most once per list, but one day
                            // can appear in both lists.
                            var keyDate = taskEvent.Key.Date;
                            if (taskEvent.Value == TaskStatus.HasTask)
                            {
                                if (!assignedusers.Contains(string.Format("{0}", keyDate)))
                                {
                                    assignedusers.Add(string.Format("{0}", keyDate));
                                }
                            }
                            else
                            {
                                if (!unassignedusers.Contains(string.Format("{0}", keyDate)))
                                {
                                    unassignedusers.Add(string.Format("{0}", keyDate));
                                }
                            }
                        }

                        // Only non-calendar requests list the HasTask days, and they go under
                        // Status. The element name "DsiplayDate" is used as spelled.
                        if (isCalendarReq == false)
                        {
                            foreach (var str in assignedusers)
                            {
                                XmlElement xmlUnAdmin = xmlDocument.CreateElement("DsiplayDate");
                                xmlStatus.AppendChild(xmlUnAdmin);
                                xmlUnAdmin.InnerText = str;
                            }
                        }

                        // Days with any status other than HasTask are always listed, under
                        // TaskStatus, whatever the SearchType.
                        foreach (var str in unassignedusers)
                        {
                            XmlElement xmlAdmin = xmlDocument.CreateElement("DsiplayDate");
                            xmlTaskStatus.AppendChild(xmlAdmin);
                            xmlAdmin.InnerText = str;
                        }

                        // FirstDayofMonth holds the requested date with its own Day value,
                        // formatted with the current culture.
                        XmlElement xmlFirstDayofMonth = xmlDocument.CreateElement("FirstDayofMonth");
                        xmlRootElement.AppendChild(xmlFirstDayofMonth);
                        xmlFirstDayofMonth.InnerText = string.Format("{0}", date);
                    }
                    catch (Exception faultEx)
                    {
                        // The Err="1" element is added after the Status and TaskStatus elements,
                        // which may already hold some dates.
                        XmlElement xmlStatusErr = xmlDocument.CreateElement("Status");
                        XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                        xmlstat.InnerText = "1";
                        xmlStatusErr.Attributes.Append(xmlstat);
                        xmlRootElement.AppendChild(xmlStatusErr);

                        xmlStatusErr.InnerText = Resources.ErrorOccurred;
                        NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                        NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
                    }
                }
            }
            catch (Exception faultEx)
            {
                // Every outer failure gets this fixed text, including bad Year, Month or Day
                // values, a malformed IsUniqueIdPresent or SearchType, and a failed Identifier
                // check.
                XmlElement xmlStatus = xmlDocument.CreateElement("Status");
                XmlAttribute xmlstat = xmlDocument.CreateAttribute("Err");
                xmlstat.InnerText = "1";
                xmlStatus.Attributes.Append(xmlstat);
                xmlRootElement.AppendChild(xmlStatus);

                xmlStatus.InnerText = "The System could not find the details for specified user.";

                NLogger.GetLogger(ModuleName.Service).LogError(Constants.LogErrorTitle);
                NLogger.GetLogger(ModuleName.Service).LogException(faultEx);
            }
            // Unlike GetUsersByName, this method always reaches this point, so success and error
            // responses share one serialization path.
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter xmlTxtWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDocument.WriteTo(xmlTxtWriter);
                }
                sb.Append(stringWriter);
            }
            return PrepareResponse(sb.ToString());
        }
        #endregion
    }
}
