// Stand-in for the vendor SDK's image class (Neurotec.Images.NImage): an image held as a
// System.Drawing bitmap, with only the members the project calls.
using System;
using System.Drawing;
using System.IO;
using Neurotec.IO;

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

        public float HorzResolution
        {
            get { return bitmap.HorizontalResolution; }
            set { bitmap.SetResolution(value, bitmap.VerticalResolution > 0 ? bitmap.VerticalResolution : value); }
        }

        public float VertResolution
        {
            get { return bitmap.VerticalResolution; }
            set { bitmap.SetResolution(bitmap.HorizontalResolution > 0 ? bitmap.HorizontalResolution : value, value); }
        }

        public static NImage FromBitmap(Bitmap source)
        {
            return new NImage(new Bitmap(source));
        }

        public static NImage FromMemory(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (Bitmap source = new Bitmap(stream))
            {
                return FromBitmap(source);
            }
        }

        public static NImage FromFile(string fileName)
        {
            return FromMemory(File.ReadAllBytes(fileName));
        }

        public Bitmap ToBitmap()
        {
            return new Bitmap(bitmap);
        }

        public NBuffer Save(NImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, format.Format);
                return new NBuffer(stream.ToArray());
            }
        }

        public void Save(string fileName, NImageFormat format)
        {
            bitmap.Save(fileName, format.Format);
        }

        /// <summary>Saves to a file in the format its extension names: PNG for ".png", else JPEG.</summary>
        public void Save(string fileName)
        {
            Save(fileName, string.Equals(Path.GetExtension(fileName), ".png", StringComparison.OrdinalIgnoreCase) ? NImageFormat.Png : NImageFormat.Jpeg);
        }

        public NImage RotateFlip(NImageRotateFlipType rotateFlipType)
        {
            Bitmap result = new Bitmap(bitmap);
            result.RotateFlip((RotateFlipType)rotateFlipType);
            return new NImage(result);
        }

        /// <summary>
        /// Copies the image into the buffer in the given pixel format, one row per stride. Only the
        /// one-bit grayscale format is called: a pixel whose brightness is at least half sets its
        /// bit, the first pixel of a row in the highest bit of the row's first byte.
        /// </summary>
        public void CopyTo(NPixelFormat pixelFormat, uint width, uint height, int stride, NBuffer buffer, int left, int top)
        {
            if (pixelFormat != NPixelFormat.Grayscale1U)
            {
                throw new NotSupportedException();
            }
            byte[] data = buffer.Data;
            Array.Clear(data, 0, data.Length);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (bitmap.GetPixel(left + x, top + y).GetBrightness() >= 0.5f)
                    {
                        data[y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }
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
