// Constant holders of the web hosting service (LocalWebHostingService): the request field names, reply
// element names, page keys, log texts and error codes the service uses. The values are the names themselves
// where nothing else tells them.
namespace NCheck.Infastructure.Service
{
    /// <summary>
    /// Shared constants; partial so the other services add the members they use in their own file.
    /// </summary>
    public static partial class Constants
    {
        public const string LogErrorTitle = "Web hosting service error";
        public const string SortExpressionUserId = "UserId";
        public const string AdminUserName = "Administrator";
        public const string SessionName = "Session: ";

        public static class CIdentifyIBankService
        {
            public const string ServerFullVersion = "ServerFullVersion";
        }
    }

    /// <summary>
    /// Constants of the web replies; partial so the administrator service adds the members it uses.
    /// </summary>
    public static partial class NCheckConstants
    {
        public const string ERROR_CODE_SUCCESS = "0";
        public const string ERROR_CODE_SESSION_EXPIRED = "2";
        public const string SUCCESS_MESSAGE = "Success";
        public const string GENERIC_ERROR_MESSAGE = "Web hosting service error";
        public const string USER_ID_LABEL = "User id: ";
        public const string XML_CONTENT_TYPE = "application/xml";
        public const string ASSIGN_NEW_TEMPLATE_ERROR_MESSAGE = "Assigning new templates failed";
        public const string ASSIGN_PHOTO_REC_ERROR_MESSAGE = "Assigning the photo failed";
        public const string DETACH_FACES_ERROR_MESSAGE = "Detaching faces failed";
    }

    /// <summary>
    /// Field names of the form-encoded web requests.
    /// </summary>
    public static class WebServiceParams
    {
        public const string PersonId = "PersonId";
        public const string UserId = "UserId";
        public const string SessionId = "SessionId";
        public const string Culture = "Culture";
        public const string RequestType = "RequestType";
        public const string IsReal = "IsReal";
        public const string ReportType = "ReportType";
        public const string Date = "Date";
        public const string EndDate = "EndDate";
        public const string PortalURL = "PortalURL";
        public const string OrgId = "OrgId";
        public const string Facility = "Facility";
        public const string FirstInLastOut = "FirstInLastOut";
        public const string ColumnType = "Name";
        public const string EmployeeCodeColumn = "EmployeeCode";
        public const string CheckInColumn = "CheckIn";
        public const string CheckOutColumn = "CheckOut";
        public const string ShiftStartColumn = "ShiftStart";
    }

    /// <summary>
    /// Element and attribute names and the content type of the web replies.
    /// </summary>
    public static class HttpResponse
    {
        public const string RootElement = "Response";
        public const string FileExtension = "Result";
        public const string FileType = "Err";
        public const string QueryBase = "LoginPage";
        public const string Details = "Details";
        public const string Columns = "Columns";
        public const string ColumnName = "Name";
        public const string PageTree = "Page";
        public const string LogoutInfo = "LoggedOut";
        public const string ContentType = "application/xml";
    }

    /// <summary>
    /// Values of the page keys the web requests carry.
    /// </summary>
    public static class PageKeys
    {
        public const string True = "true";
        public const string False = "false";
        public const string Guest = "Guest";
        public const string Employee = "Employee";
        public const string Mobile = "Mobile";
        public const string Default = "Default";
    }

    /// <summary>
    /// Log texts of the web hosting service.
    /// </summary>
    public static class Messages
    {
        public const string SelectedDateFormat = "Report requested from {0} to {1}";
        public const string ErrorHandling = "Building the report failed";
        public const string LogOutWs = "Logout failed";
        public const string PageError = "Building the page failed";
        public const string Design = "Page design error";
    }
}

namespace NCheck.Infastructure.Service
{
    /// <summary>
    /// Device code the web pages use when they check a modality for a user not yet stored.
    /// </summary>
    public static class AllConstants
    {
        public const string UNATTACHED_USER_ID = "-1";
    }
}
