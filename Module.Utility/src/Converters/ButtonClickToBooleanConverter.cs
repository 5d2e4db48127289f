/*
 * Ignores the bound value and asks the user, through a modal OK/Cancel message box on every
 * Convert call, whether to close the window.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Module.Utility.Converters
{
    public class ButtonClickToBooleanConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Show blocks the calling thread until the box is closed, so each binding
                // evaluation waits for the user.
                var mesResult = MessageBox.Show("Are you sure to close the window?", string.Empty, MessageBoxButton.OKCancel);
                // OK yields false; Cancel or any other result falls through to true.
                if (mesResult == MessageBoxResult.OK)
                    return false;
            }
            catch (InvalidCastException)
            {
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
