/*
 * Static helpers move image data between raw bytes, WPF image sources, GDI+ bitmaps and Base64
 * text. The two byte-decoding paths return null on null or failing input. The camera path loads
 * all pixels at once and freezes the result, while the plain path keeps reading from its stream.
 * Conversion to GDI+ goes through a BMP encoding held in memory.
 */
namespace Module.Utility.Converters
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class ByteImageConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap BitmapImageToBitmap(CachedBitmap bitmapImage)
        {
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

            using (var outStream = new MemoryStream())
            {
                encoder.Save(outStream);
                // GDI+ needs the source stream open for the life of a Bitmap built from it, so a
                // copy is returned that no longer depends on outStream, which the using block
                // disposes.
                var bitmap = new Bitmap(outStream);
                return new Bitmap(bitmap);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource ByteToImage(byte[] imageData)
        {
            try
            {
                var biImg = new BitmapImage();
                if (imageData == null)
                    return null;

                // The stream is not disposed; it stays as the image's StreamSource because the
                // default cache option can read from it after EndInit.
                var ms = new MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();
                return biImg;
            }
            catch (Exception)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapImage ByteToImageForCamera(byte[] imageData)
        {
            try
            {
                if (imageData == null)
                    return null;

                var bitmap = new BitmapImage();
                // OnLoad reads the entire image during EndInit, which lets the using blocks
                // dispose both streams right after. Freeze then makes the bitmap read-only and
                // usable from other threads.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;

                using (var ms = new MemoryStream(imageData, false))
                using (var wrappingStream = new WrappingStream(ms))
                {
                    bitmap.BeginInit();
                    bitmap.StreamSource = wrappingStream;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ImageToByte(FileStream fs)
        {
            var imgbyte = new byte[fs.Length];
            fs.Read(imgbyte, 0, Convert.ToInt32(fs.Length));
            // The array is sized to the whole file and encoded with a line break every 76
            // characters; for example, a 100-byte file gives 136 characters, split into lines of
            // 76 and 60.
            return Convert.ToBase64String(imgbyte, Base64FormattingOptions.InsertLineBreaks);
        }
    }
}
