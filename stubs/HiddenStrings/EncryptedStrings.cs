// Stand-in for the class that hides NCheck.Infastructure's web-page strings (StringProtection.EncryptedStrings.Get, called by
// NCheck.Infastructure.Service.LocalWebHostingService: the resource keys of the pages, images and fonts, the
// request field names, content types, header names and XML element names of those replies, and the account
// prefix of their sessions). It decodes nothing: the getter returns an empty string, so the
// text it hides stays hidden.
namespace StringProtection
{
    public static class EncryptedStrings
    {
        public static string Get(int index)
        {
            return string.Empty;
        }
    }
}
