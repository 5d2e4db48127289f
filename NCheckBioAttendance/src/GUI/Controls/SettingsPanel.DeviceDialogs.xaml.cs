/*
 * Opens a MahApps Metro dialog in the parent window when either device checkbox is clicked: a HID
 * detector in serial mode or a third-party device control. Each handler waits until its dialog
 * unloads, and both dialogs close through one shared handler that hides whichever dialog raised
 * CloseDialog.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using ServiceUtil;
using System;
using System.Windows;
using System.Windows.Controls;


namespace NCheckBioAttendance.GUI.Controls
{
    public partial class SettingsPanel : UserControl
    {
        private async void TeleModeDevice_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HidDeviceDetector usbDetector = new HidDeviceDetector();
                usbDetector.SerialMode = true;
                usbDetector.CloseDialog += CloseUsbDetectorDialog;
                await this.TryFindParent<MetroWindow>().ShowMetroDialogAsync(usbDetector);
                // The show call finishes once the dialog is displayed, so this wait holds the
                // handler open until CloseUsbDetectorDialog hides it.
                await usbDetector.WaitUntilUnloadedAsync();
            }
            catch (Exception ex)
            {
                // An async void handler has no caller to receive exceptions, so they are logged
                // here.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async void CloseUsbDetectorDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender must be the dialog itself, because the cast turns it into the dialog
                // to hide.
                await this.TryFindParent<MetroWindow>().HideMetroDialogAsync((BaseMetroDialog)sender);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async void ThirdPartyDevice_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            ThirdPartyDeviceControl ctrlThirdPartyDevice = new ThirdPartyDeviceControl();
            ctrlThirdPartyDevice.CloseDialog += CloseUsbDetectorDialog;
            await this.TryFindParent<MetroWindow>().ShowMetroDialogAsync(ctrlThirdPartyDevice);
            await ctrlThirdPartyDevice.WaitUntilUnloadedAsync();
        }
    }
}
