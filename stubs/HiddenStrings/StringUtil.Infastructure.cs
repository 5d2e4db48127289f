// Stand-in for the class that hides NCheck.Infastructure's web-hosting service strings (StringUtil.GetString, called by
// NCheck.Infastructure.Service.LocalWebHostingService: its resource base name, exception-message keys, logger
// name, connection-string names, app-setting key, configuration section name and base-address marker). It decodes
// nothing: the getter returns an empty string, so the text it hides stays hidden.
namespace NCheck.Infastructure.Service
{
    public static class StringUtil
    {
        public static string GetString(int index)
        {
            return string.Empty;
        }
    }
}
