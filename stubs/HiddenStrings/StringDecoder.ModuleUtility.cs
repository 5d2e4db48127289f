// Stand-in for the class that hides the resource keys of Module.Utility's ImageResources and of the
// Resources getters that call it (StringDecoder.Decode(int), namespace Module.Utility.Resources). It decodes
// nothing: every key is an empty string, so those getters find no text or image.
namespace Module.Utility.Resources
{
    public static class StringDecoder
    {
        public static string Decode(int id)
        {
            return string.Empty;
        }
    }
}
