// Stand-in for the Extended WPF Toolkit's IntegerUpDown: an up-down holding a whole number (Value) that steps by one.
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase<int>
    {
        protected override int Increment(int value)
        {
            return value == int.MaxValue ? value : value + 1;
        }

        protected override int Decrement(int value)
        {
            return value == int.MinValue ? value : value - 1;
        }

        protected override string ConvertValueToText(int value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        protected override bool TryConvertTextToValue(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }
}
