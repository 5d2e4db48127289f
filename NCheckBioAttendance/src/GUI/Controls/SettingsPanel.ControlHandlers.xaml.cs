#region Using directives
using System;
using System.Threading.Tasks;
using ControlzEx;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.VisualBasic;
using Module.Utility.Util;
using System.Management;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NCheckBioAttendance.GUI.Forms;
using System.Timers;
#endregion

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        #region EventHandlers

        private void DeivesOnPeriodCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
            // IsChecked is a nullable bool; a null (indeterminate) state leaves the period canvas
            // as it is.
            if (DeivesOnPeriodCheckBox.IsChecked != null) PeriodSetCanvas.IsEnabled = (bool)DeivesOnPeriodCheckBox.IsChecked;
        }

        #endregion

        #region CustomEventHandlers

        private void ButtonSaveDevicesSettings_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Devices settings are saved only when a devices control has set the changed flag;
                // clicking with nothing changed does nothing. Exceptions from saving are logged
                // and not shown to the user.
                if (DevicesSettingsChanged)
                {
                   
                    SaveButton_Click(sender, e);
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }


        }

        /// <summary>
        /// This only enables the panel; it does not mark the devices settings as changed.
        /// </summary>
        private void DeviceOnByUserRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            DevicesControlPanel.IsEnabled = true;
        }

        /// <summary>
        /// Unlike the click handler, checking this box enables the period canvas without marking
        /// the devices settings as changed.
        /// </summary>
        private void DeivesOnPeriodCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            PeriodSetCanvas.IsEnabled = true;
        }

        private void DeviceEnableRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        // No setting saves or loads this check box.
        private void BeginWithCheckinCheckBox_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void ShowError(string error)
        {
            errorText.Text = error;
        }
        private void UpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MiscValueChanged = true;
        }
        /// <summary>
        /// The panel's host window is cast to MetroWindow so the dialog can be shown on it.
        /// </summary>
        // Repeats ShowMessageBox of SettingsPanel.LanguageAndDevices (the fuller copy): kept out of the build.
#if false
        private async Task ShowMessageBox(string title, string message)
        {
            await ((MetroWindow)Window.GetWindow(this)).ShowMessageAsync(title, message);
        }
#endif
        private void ServerPortControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            NotificationValueChanged = true;
        }

        private void EnableSSLCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            NotificationValueChanged = true;
        }

        private void EnableSSLCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            NotificationValueChanged = true;
        }

        private void AdminTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            AdminPasswordValueChanged = true;
        }

        private void WebTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            WebPasswordValueChanged = true;
        }

        private void EmailNotifEnableCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // This handler covers both states of the box. Hiding the test button also clears any
            // error left from an earlier test email.
            if (EmailNotifEnableCheckBox.IsChecked == true)
            {
                SendTestEmailButton.Visibility = Visibility.Visible;
            }
            else
            {
                SendTestEmailButton.Visibility = Visibility.Collapsed;
                errorText.Text = String.Empty;
            }
        }

        private void AutoConnectClientCheckBox_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void LogImagesTimeControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MiscValueChanged = true;
        }

        private void IntervalUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MiscValueChanged = true;
        }

        private void KeepLogImagesCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // The retention-time control is enabled only while keeping log images is checked; an
            // unchecked or null state disables it.
            LogImagesTimeControl.IsEnabled = KeepLogImagesCheckBox.IsChecked == true;
            MiscValueChanged = true;
        }

        private void ButtonPluginManager_OnClick(object sender, RoutedEventArgs e)
        {
            // Any exception from creating or showing the plugin manager is logged, and the
            // settings panel stays open.
            try
            {
                var pluginManager = new Forms.PluginManager();
                pluginManager.ShowDialog();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        #endregion

        #region Private Methods

        private void UseAdminPasswordForWebCheckBox_Checked(object sender, RoutedEventArgs e)
        {

            // The web password counts as changed when the admin password is to be reused, or when
            // no web password exists yet and one has to be stored. Unchecking with a stored web
            // password clears the flag, so that password stays unless it is edited.
            if (UseAdminPasswordForWebCheckBox.IsChecked == true || !hasExistingWebPass)
            {
                WebPasswordValueChanged = true;
            }
            else
            {
                WebPasswordValueChanged = false;
            }

            // Reusing the admin password hides the separate-password panel and clears both of its
            // boxes, so text typed earlier cannot be saved along with the reused password.
            if (UseAdminPasswordForWebCheckBox.IsChecked == true)
            {
                UseSepereatePassPanel.Visibility = Visibility.Collapsed;
                SeperatePasswordBox.Password = String.Empty;
                ConfirmSeperatePassword.Password = String.Empty;
            }
            else
            {
                UseSepereatePassPanel.Visibility = Visibility.Visible;
            }
        }

        private void AllowFirstIn_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void AllowConsecutiveIn_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void AllowFirstOut_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void AllowConsecutiveOut_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void AllowLastIn_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }

        private void AllowLastOut_Click(object sender, RoutedEventArgs e)
        {
            DevicesSettingsChanged = true;
        }
        #endregion

        private void ProfileImageSizeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MiscValueChanged = true;
        }

        // Uses SDK.*, NAlertDialog, ViewModelBase, NCheckInfo, NAudioScanner or Ctrl, which the solution does not have: kept out of the build.
#if false
        private async void AddUsbScannerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The connection check comes first so that reading the removable drive is only
                // tried while a drive is present.
                if (!SDK.CaptureDevice.USBScanner.USBDrive.USBDrive.IsUsbDriveConnected())
                {
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Usb drive not plugged", "Please connect a valid USB");
                    return;
                }

                // A false return is reported to the user and logged, and no exception is raised
                // for it.
                if (SDK.CaptureDevice.USBScanner.USBDrive.USBDrive.ReadRemovable())
                {
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Success!", "External Reader added");
                    NCheckInfo.NLogger.LogInfo("External reader added");
                }
                else
                {
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Error", "Failed to Adding external reader");
                    NCheckInfo.NLogger.LogInfo("Error failed to add external reader");

                }


            }
            catch (Exception exception)
            {
                NCheckInfo.NLogger.LogException(exception);
            }
        }
#endif

        // Repeats CloseUsbDetectorDialog of SettingsPanel.DeviceDialogs (the copy that closes the detector dialog): kept out of the build.
#if false
        private async void CloseUsbDetectorDialog(object sender, RoutedEventArgs e)
        {
            // Closing is refused while no USB drive is connected, which keeps the dialog open
            // until one is plugged in.
            if (!SDK.CaptureDevice.USBScanner.USBDrive.USBDrive.IsUsbDriveConnected())
            {
                await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Usb drive not plugged", "Please connect a valid pendrive");
                return;
            }
            // A missing scanner only raises a warning; the dialog is still hidden after it.
            if (!SDK.CaptureDevice.USBScanner.USBDrive.USBDrive.CheckUsbScannerExists())
            {
                await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Key not found", "Connect a valid capture device");
            }
            await ((MetroWindow)Window.GetWindow(this)).HideMetroDialogAsync(Ctrl.Dialog);
        }
#endif
        // Uses SDK.*, NAlertDialog, ViewModelBase, NCheckInfo, NAudioScanner or Ctrl, which the solution does not have: kept out of the build.
#if false
        private async void AddSerialScannerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ComList.SelectedItem is read with an "as" cast, so an empty selection or an item
                // of another type both give null and stop here with a warning before any scanner
                // check runs.
                var selectedSerialPort = Ctrl.ComList.SelectedItem as SerialPortDetail;
                if (null == selectedSerialPort)
                {
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Warning", "Select a valid serial port", NMessageDialogStyle.Accent);
                    return;
                }

                // The scanner check does not use the selected port; the port only has to be chosen
                // for the flow to reach this point.
                if (NAudioScanner.IsPresent())
                {
                    // Closing the detector dialog first means the success messages that follow are
                    // shown on the window itself rather than on top of the open dialog.
                    Ctrl.Dialog.IsOpen = false;
                    await ((MetroWindow)Window.GetWindow(this)).ShowMessageAsync("Success!", "Scanner got added", style: MessageDialogStyle.Affirmative);
                    NCheckInfo.NLogger.LogInfo("Scanner added");
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "Success!", "Scanner got added", NMessageDialogStyle.Accent);

                }
                else
                {
                    await NAlertDialog.ShowMessage((ViewModelBase)DataContext, this.Window(), "No Reader Found", "No scanner was detected", NMessageDialogStyle.Accent);
                }
            }
            catch (Exception exception)
            {
                NCheckInfo.NLogger.LogException(exception);
            }
        }
#endif

        // Uses SDK.*, NAlertDialog, ViewModelBase, NCheckInfo, NAudioScanner or Ctrl, which the solution does not have: kept out of the build.
#if false
        private async void AddThirdpartyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception exception)
            {
                NCheckInfo.NLogger.LogException(exception);
            }
        }
#endif

        private void checkEmptyPass_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the empty-password box is a change only when an empty admin password is not
            // already in use; the old admin error text is cleared in both cases.
            AdminPasswordValueChanged = useEmptyAdminPass ? false : true;
            adminErrorText.Content = string.Empty;
        }

        private void checkEmptyPass_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking returns to a password. If the admin password was empty there is no
            // current one to confirm, so focus moves to the new-password box; otherwise the
            // current password is asked for first.
            if (useEmptyAdminPass)
            {
                AdminPasswordValueChanged = true;
                KeyboardNavigationEx.Focus(NewPasswordBox);
            }
            else
            {
                AdminPasswordValueChanged = false;
                KeyboardNavigationEx.Focus(CurrentPasswordBox);
            }
        }

        /// <summary>
        /// The Default, Mid and High enroll presets set the custom value to 48, 60 and 72. Setting
        /// the value also raises the up-down's value-changed handler, which sets the same flag.
        /// </summary>
        private void DefaultEnrollFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomEnrollFarUpDown.Value = 48;

        }

      

        private void MidEnrollFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomEnrollFarUpDown.Value = 60;

        }

        private void HighEnrollFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomEnrollFarUpDown.Value = 72;

        }

        /// <summary>
        /// Choosing Custom keeps whatever value the up-down already holds, which may be one left by
        /// an earlier preset.
        /// </summary>
        private void CustomEnrollFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;

        }

        private void CustomEnrollFarUpDown_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AdvacnedValueChanged = true;
        }

        private void CustomRecognitionFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;

        }

        /// <summary>
        /// The recognition presets use the same 48, 60 and 72 steps as the enroll presets, written
        /// into the recognition up-down.
        /// </summary>
        private void DefaultFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomRecognitionFarUpDown.Value = 48;

        }

        private void HighFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomRecognitionFarUpDown.Value = 60;

        }

        private void HighestFarRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
            CustomRecognitionFarUpDown.Value = 72;

        }
    }
}
