/*
 * Turns a record's minutiae into line segments. Consecutive minutiae are paired, first with second
 * and third with fourth, and each pair becomes one LineGeometry. The result is null when fewer
 * than two values are given, when the first or second is null, or when any exception is thrown.
 */
using Neurotec.Biometrics;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace Module.Utility.UI
{
	public class SpiningTreeConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
				{
					return null;
				}
				NFRecord record = (NFRecord)values[0];

				NFMatchingDetails matchingDetails = (NFMatchingDetails)values[1];

				int originalCount = 0;

				if (values.Length > 2 && values[2] != null)
				{
					originalCount = (int)values[2];
				}

				List<LineGeometry> lineGeometries = new List<LineGeometry>();

				LineGeometry currentLine = null;
				// With an odd count, the last minutia only starts a line and is dropped. For
				// example, 5 minutiae give 2 lines.
				foreach (var minutia in record.Minutiae)
				{
					if (currentLine == null)
					{
						currentLine = new LineGeometry();
						currentLine.StartPoint = new System.Windows.Point(minutia.X, minutia.Y);
					}
					else
					{
						currentLine.EndPoint = new System.Windows.Point(minutia.X, minutia.Y);
						lineGeometries.Add(currentLine);
						currentLine = null;
					}
				}

				return lineGeometries;
			}
			catch (Exception)
			{

			}

			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
