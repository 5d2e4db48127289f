using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Xml;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

// The small helpers of the web hosting service: request address, page lookup and the like. The project
// ships no web pages (and their names and keys are hidden strings), so the page getters answer with the
// empty page store's nothing.
namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService
    {
        /// <summary>
        /// Address of the web portal the last request came from.
        /// </summary>
        private string webPageURL = string.Empty;

        /// <summary>
        /// Page category the last request named (see SetCategory).
        /// </summary>
        private string category = string.Empty;

        private void AssignWebPageURL(string portalURL)
        {
            webPageURL = portalURL ?? string.Empty;
        }

        private string GetApplicationURI(string page)
        {
            return webPageURL + page;
        }

        private string GetLoginUrl(HttpContext context)
        {
            return GetApplicationURI("Login");
        }

        /// <summary>
        /// The page of the given name from the page store (empty: the pages are absent).
        /// </summary>
        private string GetStoredPage(string name)
        {
            string page;
            return name != null && webPages.TryGetValue(name, out page) ? page : string.Empty;
        }

        private string GetLoginPage(string portalURL)
        {
            return GetStoredPage("index.html");
        }

        private string GetDetailsPage(string page, bool loggedIn, string portalURL)
        {
            return GetStoredPage(page);
        }

        private string GetGuestDetailsPage(string sessionId, string content, string portalURL)
        {
            return GetStoredPage(content);
        }

        private string PurgeHtmlContent(string culture)
        {
            return GetStoredPage("index.html");
        }

        private void SetCategory(string value)
        {
            category = value ?? string.Empty;
        }

        private string GetSessionStausString(string name)
        {
            return category;
        }

        /// <summary>
        /// The id of the WCF session this instance serves (empty outside a session).
        /// </summary>
        private string GetCurrentSessionID(string name)
        {
            return OperationContext.Current != null ? OperationContext.Current.SessionId ?? string.Empty : string.Empty;
        }

        private string GetRequestTime(string name)
        {
            return DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps the system id the page sends as this client's thumbprint id.
        /// </summary>
        private void HandleSystemId(string systemId)
        {
            long id;
            if (long.TryParse(systemId, out id))
            {
                _thumbPrintId = id;
            }
        }

        private string GetAssemblyVersion(string name)
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private string PtrToStringUni(string value)
        {
            return value;
        }

        private string GetBase64HashPublicKey(string key)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty)));
            }
        }

        /// <summary>
        /// Form decoding turns the '+' of a base64 template into spaces; this puts them back.
        /// </summary>
        private string GetScapedString(string value)
        {
            return value.Replace(' ', '+');
        }

        /// <summary>
        /// The image as PNG with a red circle drawn over it (marks a rejected capture).
        /// </summary>
        private byte[] convertToPNGWithRedCircle(byte[] imageData)
        {
            using (var input = new MemoryStream(imageData))
            using (var source = new Bitmap(input))
            using (var image = new Bitmap(source))
            using (var graphics = Graphics.FromImage(image))
            using (var pen = new Pen(Color.Red, 3))
            using (var output = new MemoryStream())
            {
                graphics.DrawEllipse(pen, 1, 1, image.Width - 3, image.Height - 3);
                image.Save(output, ImageFormat.Png);
                return output.ToArray();
            }
        }

        /// <summary>
        /// The attendance report of the web pages: one user (personId) or, with no user, everybody, for the
        /// calculation type the page asks for (1 daily, 2 weekly, 3 monthly, 4 custom), written by
        /// CreateReportDetailXml under the root element.
        /// </summary>
        private XmlDocument BuildAttendanceReport(bool isMobileRequest, int culture, string customerId, long personId, int orgId, long departmentId,
            DateTime startDate, DateTime endDate, bool isReal, string calculationType, XmlDocument xmlDoc, XmlElement rootElement)
        {
            int reportType;
            if (!int.TryParse(calculationType, out reportType))
            {
                reportType = 1;
            }
            return CreateReportDetailXml(personId < 0, reportType, customerId, personId, orgId, departmentId, startDate, endDate, true, string.Empty, xmlDoc, rootElement);
        }

        /// <summary>
        /// The event log report of the web pages: per user and day (GetUserWorkingDetails) the first check-in and
        /// last check-out of the user's punches that day, in the columns GetEventLogReport announces.
        /// </summary>
        private XmlDocument BuildEventLogReport(bool isMobileRequest, string userId, long departmentId, long firstInLastOut,
            DateTime startDate, DateTime endDate, bool isReal, string calculationType, XmlDocument xmlDoc, XmlElement rootElement)
        {
            long id;
            var allUsers = !long.TryParse(userId, out id) || id < 0;
            var rows = GetUserWorkingDetails(allUsers, userId, 1.ToString(), (int)departmentId, startDate, endDate, true, string.Empty);
            var details = rootElement[HttpResponse.Details] ?? rootElement;
            foreach (var row in rows)
            {
                var punches = eventLogRepository.GetLogReportWithLocation(1, -1, row.UserId, -1, row.StartDate, row.EndDate, -1, -1)
                    .Where(log => !log.IsDeleted).OrderBy(log => log.TimeStamp).ToList();
                var checkIn = punches.FirstOrDefault(log => log.EventId == Events.In);
                var checkOut = punches.LastOrDefault(log => log.EventId == Events.Out);
                var rowElement = xmlDoc.CreateElement("Row");
                details.AppendChild(rowElement);
                AppendCell(xmlDoc, rowElement, WebServiceParams.ColumnType, row.Name);
                AppendCell(xmlDoc, rowElement, WebServiceParams.EmployeeCodeColumn, row.StringField1);
                AppendCell(xmlDoc, rowElement, WebServiceParams.CheckInColumn, checkIn == null ? string.Empty : checkIn.TimeStamp.ToString(CultureInfo.CurrentCulture));
                AppendCell(xmlDoc, rowElement, WebServiceParams.CheckOutColumn, checkOut == null ? string.Empty : checkOut.TimeStamp.ToString(CultureInfo.CurrentCulture));
                AppendCell(xmlDoc, rowElement, WebServiceParams.ShiftStartColumn, row.StartDate.Date.Add(GetDayStartTime(1.ToString()).TimeOfDay).ToString(CultureInfo.CurrentCulture));
            }
            return xmlDoc;
        }

        private static void AppendCell(XmlDocument xmlDoc, XmlElement row, string name, string value)
        {
            var cell = xmlDoc.CreateElement(name);
            cell.InnerText = value ?? string.Empty;
            row.AppendChild(cell);
        }

        /// <summary>
        /// The monthly attendance rows of the month summary page: one user when the search is a user id,
        /// otherwise every user of the group (all groups when none is given).
        /// </summary>
        private List<UserWorkingDetailsView> GetWorkingSummaryDataForMonth(bool showOvertime, string customerId, string search, int count,
            DateTime fromDate, DateTime toDate, bool isCurrentMonth, string userGroupId)
        {
            long groupId;
            if (!long.TryParse(userGroupId, out groupId) || groupId == 0)
            {
                groupId = -1;
            }
            long userId;
            if (long.TryParse(search, out userId))
            {
                return eventLogRepository.GetMonthlyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userId, groupId, fromDate, toDate, -1, -1).ToList();
            }
            return eventLogRepository.GetMonthlyAttendanceReportForAllUsers(Convert.ToInt64(customerId), groupId, -1, fromDate, toDate, -1, -1).ToList();
        }
    }
}
