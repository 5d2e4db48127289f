// Stand-in for the vendor SDK's media formats (namespace Neurotec.Media): a camera's format, as
// listed by NCamera.GetFormats(). No camera is ever found, so none is ever made.
namespace Neurotec.Media
{
    public sealed class NMediaType
    {
        private NMediaType()
        {
        }
    }
}
