/*
 * Multiplies two bound values and divides by 500 to give one double, so 250 and 4 give 2.0.
 * Conversion back always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Module.Utility.UI
{
    public class MinutiaXYConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(System.Convert.ToDouble(values[0]) * System.Convert.ToDouble(values[1]) / 500d);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
