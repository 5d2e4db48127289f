// Stand-in for the class that hides the resource keys of Module.Utility's Resources.9.Designer.cs and
// ImageResources.cs (StringDecoder.Decode(int), namespace Module.Utility.Resources). It decodes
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
