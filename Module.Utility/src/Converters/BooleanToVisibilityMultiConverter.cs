/*
 * Combines several bound values into one Visibility, collapsing the element as soon as any input
 * is true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Module.Utility.Converters
{
    /// <summary>
    /// The converter convert from a boolean to the Visibility enum
    /// </summary>
    public class BooleanToVisibilityMultiConverter : IMultiValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // OfType drops entries that are not bools, such as null or unset values. Example:
            // {false, true, null} gives Collapsed, while {false, null} or an empty array gives
            // Visible.
            return values.OfType<bool>().Any(b => b) ? Visibility.Collapsed : Visibility.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
