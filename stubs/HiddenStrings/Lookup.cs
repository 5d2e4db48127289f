// Stand-in for the class that hides LicenseManager's strings (Strings.Lookup: the WMI queries, registry paths,
// file name and extension of the licence tool, and the trial message). It decodes nothing:
// every getter returns an empty string, so the text it hides stays hidden.
namespace Strings
{
    public static class Lookup
    {
        public static string bHuXj1eZwj(int index)
        {
            return string.Empty;
        }

        public static string Get(int index)
        {
            return string.Empty;
        }
    }
}
