/*
 * Turns a byte array bound from a view model into a decoded WPF image frame, one way only. Null,
 * non-array, empty or undecodable input gives null rather than an exception, and ConvertBack
 * leaves the binding source untouched.
 */
namespace Module.Utility.Converters
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Converter that convers binary data to actual Image
    /// </summary>
    public class BinaryImageConverter : IValueConverter
    {
        /// <summary>
        /// Implemented explicitly, so both methods are reachable only through the IValueConverter
        /// interface, which is how WPF bindings call them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null && value is byte[])
                {
                    var d = value as byte[];

                    if (d == null || d.Length == 0)
                        return null;

                    // With BitmapCacheOption.None the frame reads from the stream as needed, so
                    // the MemoryStream is not disposed here and stays with the returned frame.
                    return BitmapFrame.Create(new MemoryStream(d), BitmapCreateOptions.None, BitmapCacheOption.None);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
