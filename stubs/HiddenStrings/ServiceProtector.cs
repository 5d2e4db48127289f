// Stand-in for the class that hides NCheck.Infastructure's string names (ServiceProtector, called as SN("3502") by the
// SQLite SettingsRepository for the id that marks a new report schedule). It decodes nothing:
// the getter returns an empty string, so the text it hides stays hidden.
namespace ServiceProtector
{
    public static class StringNames
    {
        public static string SN(string key)
        {
            return string.Empty;
        }
    }
}
