/*
 * Turns a bound device id into a bool for a WPF binding. It returns true when the id differs from
 * StaticData.Device.DeviceId and false when they are equal; ConvertBack throws.
 */
using Module.Utility.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NCheckBioAttendance.Util
{
    public class CheckCurrentDeviceIDConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var deviceID = StaticData.Device.DeviceId;
            // The unboxing cast needs a boxed long, so null or a boxed int throws here.
            if ((long)value != deviceID)
            {

                return true; //activate button
            }
            else
            {
                return false;//dactivate button
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
