// Stand-in for the class that hides the resource keys of the Module.Utility Resources getters that
// call it (StringDecryptor.Get(int)). It decodes nothing: every key is an empty string,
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
