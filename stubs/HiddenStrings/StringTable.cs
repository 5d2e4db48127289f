// Stand-in for the class that hides the resource keys of Module.Utility's Resources.3.Designer.cs
// (StringTable.Get(int)). It decodes nothing: every key is an empty string, so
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
