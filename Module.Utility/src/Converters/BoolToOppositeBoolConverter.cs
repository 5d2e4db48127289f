/*
 * Negates a boolean in both binding directions, so a two-way binding round-trips: true becomes
 * false for the target and false turns back into true for the source.
 */
namespace Module.Utility.Converters
{
    using System;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;

    /// <summary>
    /// Returns the opposite of a bool value.
    /// </summary>
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only bool or bool? targets are accepted; any other target type throws instead of
            // producing a value.
            if (targetType != typeof(bool)
                && targetType != typeof(bool?))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            // The unboxing cast throws for a non-bool value and for null, so the bound source must
            // always hold a bool.
            return !((bool)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool)
                && targetType != typeof(bool?))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !((bool)value);
        }
    }
}
