// The local Resources class of the web user report (LocalWebHostingService.CustomReport.cs): the element and
// attribute names of the report XML, the photo link format and the reply content type.
// The report's display texts come from Module.Utility.Resources.Resources, which that file names in full.
namespace NCheck.Infastructure.Service.WebHosting
{
    internal static class Resources
    {
        internal const string Empty = "Users";
        internal const string Number = "Number";
        internal const string Headers = "Headers";
        internal const string Fields = "Field";
        internal const string Name = "Name";
        internal const string FirstName = "FirstName";
        internal const string LastName = "LastName";
        internal const string LoginName = "LoginName";
        internal const string IsAssigned = "IsAssigned";
        internal const string Isassigned = "IsAssigned";
        internal const string StringField1 = "StringField1";
        internal const string StringField2 = "StringField2";
        internal const string UserId = "UserId";
        internal const string UserIdNoSpace = "UserId";
        internal const string Status = "Status";
        internal const string CreatedDate = "CreatedDate";
        internal const string PasswdLoginEnabled = "PasswdLoginEnabled";
        internal const string IsPasswdLoginDisabled = "IsPasswdLoginDisabled";
        internal const string HasCardPhoto = "HasCardPhoto";
        internal const string CardPhoto = "userphoto/{0}?{1:yyyyMMddHHmmss}";
        internal const string Result = "Result";
        internal const string UserView = "UserView";
        internal const string Space = " ";
        internal const string Yes = "Yes";
        internal const string No = "No";
        internal const string ContentTypeXml = "application/xml";
    }
}
