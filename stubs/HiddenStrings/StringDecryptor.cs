// Stand-in for the class that hides the resource keys of Module.Utility's Resources.10.Designer.cs
// (StringDecryptor.Get(int)). It decodes nothing: every key is an empty string,
// so those getters find no text.
namespace Module.Utility.Resources
{
    public static class StringDecryptor
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
