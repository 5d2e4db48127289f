// Stand-in for the vendor SDK's image class (Neurotec.Images.NImage): an image held as a
// System.Drawing bitmap, with only the members the project calls.
using System;
using System.Drawing;

namespace Neurotec.Images
{
    public class NImage : IDisposable, ICloneable
    {
        private readonly Bitmap bitmap;

        private NImage(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public uint Width
        {
            get { return (uint)bitmap.Width; }
        }

        public uint Height
        {
            get { return (uint)bitmap.Height; }
        }

        public static NImage FromBitmap(Bitmap source)
        {
            return new NImage(new Bitmap(source));
        }

        public Bitmap ToBitmap()
        {
            return new Bitmap(bitmap);
        }

        public object Clone()
        {
            return FromBitmap(bitmap);
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }
}
