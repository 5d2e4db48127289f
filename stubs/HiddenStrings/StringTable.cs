// Stand-in for the class that hides the resource keys of the Module.Utility Resources getters that
// call it (StringTable.Get(int)). It decodes nothing: every key is an empty string, so
// those getters find no text.
namespace Module.Utility.Resources
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
