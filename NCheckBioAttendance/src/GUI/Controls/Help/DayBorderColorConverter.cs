/*
 * Maps a day's TaskStatus to a top-to-bottom gradient brush for its border: red shades for
 * NoError, green for HasTask, and null, meaning no brush, for any other status.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Module.Utility;
using System.Windows;

namespace NCheckBioAttendance.GUI.Controls.Help
{
    public class DayBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or not a TaskStatus.
            TaskStatus taskStatus = (TaskStatus)value;

            if (taskStatus == TaskStatus.NoError)
            {
                return new LinearGradientBrush(Color.FromRgb(220, 74, 56), Color.FromRgb(198, 56, 40), new Point(0.5, 0), new Point(0.5, 1));
            }
            else if (taskStatus == TaskStatus.HasTask)
            {
                return new LinearGradientBrush(Colors.Green, Colors.DarkGreen, new Point(0.5, 0), new Point(0.5, 1));
            }

          
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way, so bindings using this converter must not write back.
            throw new NotImplementedException();
        }
    }
}
