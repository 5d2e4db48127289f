/*
 * Holds two mirror-image converters from a boolean to Visibility for one-way bindings.
 * BooelanToVisibilityFalseConverter shows the element when the value is false, and
 * BooleanToVisibilityConverter shows it when the value is true. Both hide with Collapsed, so a
 * hidden element takes no layout space, and both treat a value that fails the bool cast as false.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Module.Utility.Converters
{
    /// <summary>
    /// The converter convert from a boolean to the Visibility enum
    /// </summary>
    public class BooelanToVisibilityFalseConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Example: true gives Collapsed, false gives Visible.
                return (bool)value ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (InvalidCastException)
            {
                // A non-bool value leaves the element visible, matching the false case.
                return Visibility.Visible;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any target-to-source update throws, so bindings using either converter must be
            // one-way.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The converter convert from a boolean to the Visibility enum
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (InvalidCastException)
            {
                // Mirrors the catch above, but here a non-bool value collapses the element.
                return Visibility.Collapsed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
