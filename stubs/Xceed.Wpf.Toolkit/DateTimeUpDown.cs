// Stand-in for the Extended WPF Toolkit's DateTimeUpDown: an up-down holding a date/time (Value) shown in
// Format (or FormatString when Format is Custom). A step changes the smallest unit the pattern shows (second,
// minute, hour, day, month or year); text typed for a time-only pattern keeps the date of the current value.
using System;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimeUpDown : UpDownBase<DateTime>
    {
        /// <summary>
        /// Format defaults to ShortDate in this stub, whereas the toolkit's DateTimeUpDown defaults
        /// to FullDateTime.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimeUpDown),
                new PropertyMetadata(DateTimeFormat.ShortDate, OnFormatChanged));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimeUpDown),
                new PropertyMetadata(null, OnFormatChanged));

        public DateTimeFormat Format
        {
            get { return (DateTimeFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        protected override DateTime DefaultValue
        {
            get { return DateTime.Now; }
        }

        private string Pattern
        {
            get
            {
                DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
                switch (Format)
                {
                    case DateTimeFormat.ShortTime:
                        return info.ShortTimePattern;
                    case DateTimeFormat.LongTime:
                        return info.LongTimePattern;
                    case DateTimeFormat.Custom:
                        return string.IsNullOrEmpty(FormatString) ? info.FullDateTimePattern : FormatString;
                    default:
                        return info.ShortDatePattern;
                }
            }
        }

        protected override DateTime Increment(DateTime value)
        {
            return Add(value, 1);
        }

        protected override DateTime Decrement(DateTime value)
        {
            return Add(value, -1);
        }

        protected override string ConvertValueToText(DateTime value)
        {
            return value.ToString(Pattern, CultureInfo.CurrentCulture);
        }

        protected override bool TryConvertTextToValue(string text, out DateTime value)
        {
            string pattern = Pattern;
            if (!DateTime.TryParseExact(text, pattern, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value)
                && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value))
            {
                return false;
            }
            if (pattern.IndexOfAny(new[] { 'd', 'M', 'y' }) < 0 && Value.HasValue)
            {
                value = Value.Value.Date + value.TimeOfDay;
            }
            return true;
        }

        /// <summary>
        /// This stub steps the smallest unit the pattern shows, whereas the toolkit's control steps
        /// the date or time part under the caret.
        /// </summary>
        private DateTime Add(DateTime value, int step)
        {
            string pattern = Pattern;
            if (pattern.IndexOf('s') >= 0)
            {
                return value.AddSeconds(step);
            }
            if (pattern.IndexOf('m') >= 0)
            {
                return value.AddMinutes(step);
            }
            if (pattern.IndexOfAny(new[] { 'h', 'H' }) >= 0)
            {
                return value.AddHours(step);
            }
            if (pattern.IndexOf('d') >= 0)
            {
                return value.AddDays(step);
            }
            if (pattern.IndexOf('M') >= 0)
            {
                return value.AddMonths(step);
            }
            return value.AddYears(step);
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeUpDown)d).UpdateText();
        }
    }
}
