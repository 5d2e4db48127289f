/*
 * Declares a web contract in which GET routes serve pages, images, photos, fonts and downloadable
 * files, and the remaining routes accept a posted body and answer with data. Every operation
 * returns a Stream, so the implementation writes the raw response bytes and must set its own
 * content type. Posted operations take the body as an unparsed Stream, leaving each implementation
 * to read and decode it. WebInvoke without a Method defaults to POST, so every WebInvoke route
 * here accepts POST only.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NCheck.Core.Services
{
    [ServiceContract(Namespace = "NCheck.Core.Services")]
    public interface IWebHostingService
    {
        /// <summary>
        /// This variable template matches any single top-level segment, so a name such as
        /// index.html arrives here as filename; a literal template matching the same request, such
        /// as indexPage, is chosen over it.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "{filename}")]
        Stream MainPages(string filename);

        [OperationContract]
        [WebGet(UriTemplate = "images/{id}")]
        Stream Images(string id);

        [OperationContract]
        [WebGet(UriTemplate = "unidentifiedimages/{id}")]
        Stream UnidentifiedImages(string id);

        [OperationContract]
        [WebGet(UriTemplate = "userphoto/{id}")]
        Stream UserPhoto(string id);

        [OperationContract]
        [WebGet(UriTemplate = "attachedfaces/{id}")]
        Stream AttachedFaceImages(string id);

        /// <summary>
        /// Fonts sit under their own path segment, so a font name never collides with a top-level
        /// page name.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "fonts/{fileName}")]
        Stream GetFont(string fileName);

        [OperationContract]
        [WebInvoke(UriTemplate = "adminlogin")]
        Stream AdminLogin(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "userlogin")]
        Stream UserLogin(Stream input);

        /// <summary>
        /// The two path segments fill userName and userLang in order, both unescaped from the URI
        /// as strings.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "user/{userName}/{userLang}")]
        Stream UserPage(string userName, string userLang);

        [OperationContract]
        [WebGet(UriTemplate = "indexPage")]
        Stream IndexPage();

        [OperationContract]
        [WebInvoke(UriTemplate = "getusersactivites")]
        Stream GetUsersActivites(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetDateFormat", Method = "POST")]
        Stream GetDateFormat(Stream input);

        /// <summary>
        /// Takes no input but is declared POST, so a client must POST even with an empty body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetServerInfo", Method = "POST")]
        Stream GetServerInfo();

        [OperationContract]
        [WebInvoke(UriTemplate = "getshift", Method = "POST")]
        Stream GetShift(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetAttendanceGroups", Method = "POST")]
        Stream GetAttendanceGroups(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetFirstDayofWeek", Method = "POST")]
        Stream GetFirstDayofWeek();

        [OperationContract]
        [WebInvoke(UriTemplate = "getusers")]
        Stream GetUsers(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "getusersbyname")]
        Stream GetUsersByName(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "getloginNames")]
        Stream GetLoginNames(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "getunidentifiedtemplates")]
        Stream GetUnidentifiedTemplates(Stream input);

        /// <summary>
        /// The route name differs from the method: clients call getassignedtemplates, which maps to
        /// GetUserTemplates.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "getassignedtemplates")]
        Stream GetUserTemplates(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "geteventdates", Method = "POST")]
        Stream GetEventDates(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "getworkedhours", Method = "POST")]
        Stream GetWorkedHours(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "getevents", Method = "POST")]
        Stream GetEvents(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "deleteEventData", Method = "POST")]
        Stream DeleteEventData(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "saveEventdata", Method = "POST")]
        Stream SaveEventData(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "saveneweventdata", Method = "POST")]
        Stream SaveNewEventData(Stream input);

        /// <summary>
        /// The route autofixevents maps to the shorter method name AutoFix.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "autofixevents", Method = "POST")]
        Stream AutoFix(Stream input);

        /// <summary>
        /// Clients must send the route text reevalauateday exactly as spelled here for this call to
        /// match.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "reevalauateday", Method = "POST")]
        Stream ReevaluateDay(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "edituser", Method = "POST")]
        Stream EditUser(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "deleteuser", Method = "POST")]
        Stream DeleteUser(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "assignnewtemplates", Method = "POST")]
        Stream AssignNewTemplates(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "assignPhoto", Method = "POST")]
        Stream AssignPhoto(Stream input);

        /// <summary>
        /// The route deletefacetemplates maps to DetachFaces, so trace client calls by route text
        /// rather than method name.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "deletefacetemplates", Method = "POST")]
        Stream DetachFaces(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "setuserstatus", Method = "POST")]
        Stream SetUserStatus(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetAttendanceReport", Method = "POST")]
        Stream GetAttendanceReport(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetMonthlySummaryReport", Method = "POST")]
        Stream GetMonthlySummaryReport(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetEventLogReport", Method = "POST")]
        Stream GetEventLogReport(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "savepassword", Method = "POST")]
        Stream SavePassword(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "saveEmail", Method = "POST")]
        Stream SaveEmail(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "logout", Method = "POST")]
        Stream Logout(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "index", Method = "POST")]
        Stream Index(Stream input);

        [OperationContract]
        [WebInvoke(UriTemplate = "details", Method = "POST")]
        Stream DetailsPage(Stream input);

        /// <summary>
        /// The file name comes from the segment after File/ and is not checked by the contract
        /// itself.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "File/{fileName}")]
        Stream Download(string fileName);

        /// <summary>
        /// The uploaded content arrives as the raw POST body stream, so any format parsing happens
        /// in the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "userListUpload", Method = "POST")]
        Stream UploadUserList(Stream input);
    }
}
