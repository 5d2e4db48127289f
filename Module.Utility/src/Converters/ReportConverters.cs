namespace Module.Utility.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    // The report converters that CsvExport and the report panel use.
    // Each formats one value for a report cell and gives an empty string for a value it cannot show.

    /// <summary>
    /// Shows a TimeSpan as hours, minutes and seconds with whole days folded into the hours, the
    /// same text as CsvExport gives: 1 day 2h 5m 7s gives "26h 05m 07s".
    /// </summary>
    public class TimespanToToTimeRangeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan))
            {
                return string.Empty;
            }

            TimeSpan timeValue = (TimeSpan)value;
            return string.Format("{0}h {1}m {2}s", (timeValue.Days * 24 + timeValue.Hours).ToString("D2"), timeValue.Minutes.ToString("D2"), timeValue.Seconds.ToString("D2"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a DateTime as the short date of the given culture.
    /// </summary>
    public class DateTimeToShortStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return string.Empty;
            }

            return ((DateTime)value).ToString("d", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a check-in time as the short date and time of the given culture (the report shows every
    /// DateTime of its rows through it); no time (null or the default DateTime) gives an empty string.
    /// </summary>
    public class CheckInTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime) || (DateTime)value == default(DateTime))
            {
                return string.Empty;
            }

            return ((DateTime)value).ToString("g", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a check-out time the same way as a check-in time (short date and time of the given culture;
    /// no time gives an empty string).
    /// </summary>
    public class CheckOutTimeToStringConverter : CheckInTimeToStringConverter
    {
    }

    /// <summary>
    /// Shows an efficiency, already a percentage (productive time * 100 / work time), with two
    /// decimals and a percent sign.
    /// </summary>
    public class EfficiencyToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is float))
            {
                return string.Empty;
            }

            return ((float)value).ToString("0.00", culture) + " %";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows hours kept as a decimal number (8.5 for eight and a half hours) with two decimals.
    /// </summary>
    public class DecimalHoursToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double))
            {
                return string.Empty;
            }

            return ((double)value).ToString("0.00", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Joins the values of several bound properties (for example first and last name) with a space,
    /// leaving out empty ones.
    /// </summary>
    public class NameMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return string.Empty;
            }

            return string.Join(" ", values.Where(v => v != null && v != DependencyProperty.UnsetValue)
                .Select(v => System.Convert.ToString(v, culture))
                .Where(s => !string.IsNullOrEmpty(s)));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
