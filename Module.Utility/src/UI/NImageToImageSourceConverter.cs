/*
 * Converts an NImage into a WPF BitmapSource for binding, by way of a GDI+ Bitmap and a GDI bitmap
 * handle. A null value, anything that is not an NImage, and any exception along the way all yield
 * null. Conversion back is not supported.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Neurotec.Images;

namespace Module.Utility.UI
{
    public class NImageToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;
                NImage nImg = value as NImage;
                if (nImg == null)
                    return null;
                using (Bitmap bmp = nImg.ToBitmap())
                {
                    // GetHbitmap creates a new GDI object that the garbage collector does not
                    // free, so it is deleted through GDI32 once the BitmapSource has been built
                    // from it.
                    IntPtr hbitmap = bmp.GetHbitmap();
                    BitmapSource bSource = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    GDI32.DeleteObject(hbitmap);
                    return bSource;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
