/*
 * Converts a bound DeviceData into a bool for a WPF binding. It returns true when its DeviceId
 * differs from StaticData.Device.DeviceId, and false for null or a match; ConvertBack throws.
 */
using Module.Utility.Model;
using System;
using System.Windows.Data;

namespace NCheckBioAttendance.Util
{
    public class CheckCurrentDeviceDataIDConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var deviceID = StaticData.Device.DeviceId;
            DeviceData deviceData = value as DeviceData;
            // The as cast also turns any value that is not a DeviceData into null, so such values
            // give false instead of throwing.
            if (deviceData == null || deviceData.DeviceId == deviceID)
            {
                return false;//dactivate button
            }
            else
            {

                return true; //activate button
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
