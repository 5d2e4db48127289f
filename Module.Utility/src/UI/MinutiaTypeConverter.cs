/*
 * WPF converters driven by NFMinutiaType. One shows an element only for bifurcations. The other
 * two shift a bifurcation's angle down or up by 10, wrapping by 255.
 */
using Neurotec.Biometrics;
using System;
using System.Windows;
using System.Windows.Data;

namespace Module.Utility.UI
{
	public class MinutiaTypeToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any type other than Bifurcation gives Hidden, which keeps the element's layout
			// space.
			return (NFMinutiaType)value == NFMinutiaType.Bifurcation ? Visibility.Visible : Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ((Visibility)value) == Visibility.Visible;
		}
	}

	public class MinutiaAngleConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((NFMinutiaType)values[0] == NFMinutiaType.Bifurcation)
			{
				// Requires values[1] to be a boxed float. For example, angle 5 gives -5, then 250,
				// and angle 100 gives 90. Non-bifurcations keep their angle unchanged.
				float val = (float)values[1] - 10;
				if (val < 0)
				{
					val += 255;
				}
				return System.Convert.ToDouble(val);
			}
			return System.Convert.ToDouble(values[1]);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return new object[] { NFMinutiaType.End, value };
		}
	}

	public class MinutiaBifurcationAngleConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((NFMinutiaType)values[0] == NFMinutiaType.Bifurcation)
			{
				// For example, angle 250 gives 260, then 5. The result is a float here, while
				// non-bifurcations get the int 0.
				float val = (float)values[1] + 10;
				if (val > 255)
				{
					val -= 255;
				}
				return val;
			}
			return 0;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return new object[] { NFMinutiaType.Bifurcation, value };
		}
	}
}
