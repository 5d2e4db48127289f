/*
 * Passes the bound value through unchanged in both directions, so a binding behaves as if no
 * converter were set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Module.Utility.UI
{
    public class TestConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        
    }
}
