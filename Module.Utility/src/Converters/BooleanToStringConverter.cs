/*
 * Maps a bound boolean to the localized yes or no string from the Resources class, for one-way
 * display.
 */
namespace Module.Utility.Converters
{
    using System;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using Resources;

    /// <summary>
    /// The converter convert from a boolean to a localized yes/no string
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a bool lands in the catch below and shows as no; a null
                // value unboxes with a NullReferenceException instead, which is not caught.
                return (bool)value ? Resources.Yes : Resources.No;
            }
            catch (InvalidCastException)
            {
                return Resources.No;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
