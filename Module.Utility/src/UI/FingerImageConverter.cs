/*
 * Converts an NImage and a color string into a WPF bitmap. The image is copied into a one-bit
 * grayscale buffer, which is wrapped as an Indexed1 BitmapSource whose two palette entries are the
 * given color and transparent. A null image, or an exception at any step, yields null.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Neurotec.Images;
using Neurotec.IO;

namespace Module.Utility.UI
{
	public class FingerImageConverter : IMultiValueConverter
	{
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				NImage img = (NImage)values[0];
				if (img == null)
				{
					return null;
				}
				Color backgroundColor = (Color)ColorConverter.ConvertFromString((string)values[1]);

				// Rounds the row size down to whole bytes, then adds one spare byte. For example,
				// width 500 gives 500*1/8 = 62, plus 1 = 63 bytes, which holds 500 bits.
				int stride = (int)img.Width * NPixelFormat.Grayscale1U.BitsPerPixel / 8 + 1;
				NBuffer rowBuffer = new NBuffer(stride * img.Height);

				img.CopyTo(NPixelFormat.Grayscale1U, img.Width, img.Height, stride, rowBuffer, 0, 0);

				// Palette index 0 maps to the background color and index 1 to transparent, so each
				// bit of the copied buffer picks one of the two.
				BitmapPalette colorMap = new System.Windows.Media.Imaging.BitmapPalette(new System.Collections.Generic.List<Color>() { backgroundColor, Colors.Transparent });

				PixelFormat pixelFormat = PixelFormats.Indexed1;
				return BitmapSource.Create((int)img.Width, (int)img.Height, 96, 96, pixelFormat, colorMap, rowBuffer.ToArray(), stride);
			}
			catch (Exception)
			{
			}

			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
