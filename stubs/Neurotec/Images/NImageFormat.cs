// Stand-in for the vendor SDK's image file formats (Neurotec.Images.NImageFormat, NPixelFormat,
// NImageRotateFlipType): only the members the project calls.
using System.Drawing;
using System.Drawing.Imaging;

namespace Neurotec.Images
{
    public sealed class NImageFormat
    {
        public static readonly NImageFormat Jpeg = new NImageFormat(ImageFormat.Jpeg);
        public static readonly NImageFormat Png = new NImageFormat(ImageFormat.Png);

        private NImageFormat(ImageFormat format)
        {
            Format = format;
        }

        internal ImageFormat Format { get; private set; }
    }

    public sealed class NPixelFormat
    {
        public static readonly NPixelFormat Grayscale1U = new NPixelFormat(1);

        private NPixelFormat(int bitsPerPixel)
        {
            BitsPerPixel = bitsPerPixel;
        }

        public int BitsPerPixel { get; private set; }
    }

    /// <summary>The same turns and flips as System.Drawing.RotateFlipType, with its values.</summary>
    public enum NImageRotateFlipType
    {
        None = RotateFlipType.RotateNoneFlipNone,
        Rotate90FlipNone = RotateFlipType.Rotate90FlipNone,
        Rotate180FlipNone = RotateFlipType.Rotate180FlipNone,
        Rotate270FlipNone = RotateFlipType.Rotate270FlipNone,
        RotateNoneFlipX = RotateFlipType.RotateNoneFlipX,
        Rotate90FlipX = RotateFlipType.Rotate90FlipX,
        Rotate180FlipX = RotateFlipType.Rotate180FlipX,
        Rotate270FlipX = RotateFlipType.Rotate270FlipX
    }
}
