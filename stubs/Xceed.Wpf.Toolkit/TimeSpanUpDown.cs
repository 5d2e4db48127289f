// Stand-in for the Extended WPF Toolkit's TimeSpanUpDown: an up-down holding a duration (Value), shown as
// [d.]hh:mm:ss, that steps by one minute.
using System;
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class TimeSpanUpDown : UpDownBase<TimeSpan>
    {
        protected override TimeSpan Increment(TimeSpan value)
        {
            return value + TimeSpan.FromMinutes(1);
        }

        protected override TimeSpan Decrement(TimeSpan value)
        {
            return value - TimeSpan.FromMinutes(1);
        }

        protected override string ConvertValueToText(TimeSpan value)
        {
            return value.ToString("c", CultureInfo.InvariantCulture);
        }

        protected override bool TryConvertTextToValue(string text, out TimeSpan value)
        {
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out value);
        }
    }
}
