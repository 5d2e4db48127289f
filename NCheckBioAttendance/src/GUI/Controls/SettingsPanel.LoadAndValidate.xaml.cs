#region Using Directives

using Module.Utility.Resources;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Module.Utility.Model;
using System.Windows.Data;
using Module.Utility;
using Task = System.Threading.Tasks.Task;

#endregion Using Directives

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel
    {
        /// <summary>
        /// Loads the Reports tab setting that decides how staff who never checked out are treated,
        /// and only then subscribes the radio-button handlers. The subscription runs each time the
        /// tab is selected, so every visit adds one more copy of each handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadReportSettings()
        {
            try
            {
              // ShiftEndTime is the fallback when no setting row exists or the stored text does
              // not parse. Enum.TryParse writes the default enum value on failure, not this
              // initial value.
              MissingWorkedEndTimeCalculationMehtod missingWorkedEndTimeCalculationMehtod = MissingWorkedEndTimeCalculationMehtod.UseShiftEnd;

              // "-1" and the empty string are passed as the other two keys of the lookup. The
              // setting is read under the key BtnSaveNotificationSettings saves it under and the
              // reports read.
              var returnValue = ServiceManager.AdministratorService.GetSettingByKeys(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty, SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString());
              // An empty or failed result leaves the ShiftEndTime default in place. Only the first
              // row is used when several come back.
              if (returnValue.Code == ReturnCode.Ok && returnValue.ReturnValue != null && returnValue.ReturnValue.Count > 0)
              {
                  Enum.TryParse(returnValue.ReturnValue[0].SettingsValue, out missingWorkedEndTimeCalculationMehtod);
              }

              // Ignore is the only value that selects the ignore option. Every other value,
              // including one TryParse produced on a parse failure, selects the shift-end option.
              if (missingWorkedEndTimeCalculationMehtod == MissingWorkedEndTimeCalculationMehtod.Ignore)
              {
                  rdbIgnoreNotCheckedOut.IsChecked = true;
                  
              }
              else
              {
                  rdbUseShiftEndForNotCheckedOut.IsChecked = true;
              }

              // The handlers are attached after IsChecked is set, so loading the stored value does
              // not itself raise NotCheckedOut_Checked.
              rdbIgnoreNotCheckedOut.Checked += NotCheckedOut_Checked;
              rdbIgnoreNotCheckedOut.Unchecked += NotCheckedOut_Checked;
              rdbUseShiftEndForNotCheckedOut.Checked += NotCheckedOut_Checked;
              rdbUseShiftEndForNotCheckedOut.Unchecked += NotCheckedOut_Checked;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Enables or disables the notification settings panel to match the checkbox, and marks the
        /// notification data as changed. IsChecked.Value throws if the checkbox is ever in its
        /// indeterminate state.
        /// </summary>
        // Repeats EmailNotifEnableCheckBox_Click of SettingsPanel.EmailAndMiscSave (the fuller copy): kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EmailNotifEnableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // _emailCheckboxChange records that the enable flag itself was toggled, apart from any
            // text edits.
            _emailCheckboxChange = true;
            NotificationValueChanged = true;
            if (EmailNotifEnableCheckBox.IsChecked.Value)
            {
                StackpanelSettings.IsEnabled = true;
                ServerAddressText.Focus();
            }
            else
            {
                StackpanelSettings.IsEnabled = false;
            }
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Textbox_KeyUp(object sender, KeyEventArgs e)
        {
            NotificationValueChanged = true;
        }

        /// <summary>
        /// Saves only when something changed. The Save button is disabled afterwards even when
        /// nothing was saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonSaveNotifcation_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (NotificationValueChanged)
                {
                    EmailNotifEnableCheckBox_Click(sender, e);
                }
                btnNotificationSave.IsEnabled = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which sets focus on the
        /// offending field and shows one message. Required-field checks come first, then the server
        /// address, the send time, the port, and finally the address formats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateNotifactionData()
        {
            if (string.IsNullOrEmpty(ServerAddressText.Text))
            {
                ServerAddressText.Focus();
                ShowError(Module.Utility.Resources.Resources.EnterValidServerAddress);
                return false;
            }
            if (string.IsNullOrEmpty(ServerLoginNameText.Text))
            {
                ServerLoginNameText.Focus();
                ShowError(Module.Utility.Resources.Resources.EnterValidLoginName);
                return false;
            }
            if (string.IsNullOrEmpty(EmailFromText.Text))
            {
                EmailFromText.Focus();
                ShowError(Module.Utility.Resources.Resources.EnterValidEmail);
                return false;
            }
            if (string.IsNullOrEmpty(AdminEmailText.Text))
            {
                AdminEmailText.Focus();
                ShowError(Module.Utility.Resources.Resources.EnterValidAdminEmail);
                return false;
            }

            // The server address, after trimming, must be a valid IP address or host name. The
            // binding is then pushed so that any binding validation on the box also runs.
            if (!NetworkManager.IsValidIpAddress(ServerAddressText.Text.Trim()) &&
                Uri.CheckHostName(ServerAddressText.Text.Trim()) == UriHostNameType.Unknown)
            {
                ShowError(Module.Utility.Resources.Resources.EnterValidServerAddress);
                ServerAddressText.SelectAll();
                ServerAddressText.Focus();
                ServerAddressText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                return false;
            }


            // The send time is required only while notifications are enabled. A null IsChecked
            // skips the check entirely.
            if (EmailNotifEnableCheckBox.IsChecked != null)
            {
                if (EmailNotifEnableCheckBox.IsChecked.Value)
                {
                    if (EmailNoficationTimeControl.Value.ToString().Equals(string.Empty))
                    {
                        ShowError(Module.Utility.Resources.Resources.SelectMailSendingTime);

                        EmailNoficationTimeControl.Focus();
                        return false;
                    }
                }
            }


            // ServerPortControl.Value.Value throws if the numeric control holds no value. An
            // invalid port is reset to 0 before focus is returned to the control.
            if (!NetworkManager.IsValidPortNumber(ServerPortControl.Value.Value))
            {
                ShowError(Module.Utility.Resources.Resources.EnterValidSmtpPort);
                ServerPortControl.Value = 0;
                ServerPortControl.Focus();
                return false;
            }
            // MailAddress is constructed only for its format check; its constructor throws on a
            // malformed address. Input that fails is cleared so the user starts over. The copy-to
            // address is optional and is checked only when non-blank.
            try
            {
                if (!string.IsNullOrEmpty(EmailFromText.Text.Trim()))
                {
                    MailAddress m = new MailAddress(EmailFromText.Text.Trim());
                }
            }
            catch
            {
                ShowError(Module.Utility.Resources.Resources.EmailfromAddress + " " + Module.Utility.Resources.Resources.NotInCorrectFormat);
                EmailFromText.Text = string.Empty;
                EmailFromText.Focus();
                return false;
            }
            try
            {
                if (!string.IsNullOrEmpty(EmailCopyText.Text.Trim()))
                {
                    MailAddress n = new MailAddress(EmailCopyText.Text.Trim());
                }
            }
            catch
            {
                ShowError(Module.Utility.Resources.Resources.EmailNotificationCopyTo + " " + Module.Utility.Resources.Resources.NotInCorrectFormat);
                EmailCopyText.Text = string.Empty;
                EmailCopyText.Focus();
                return false;

            }
            try
            {
                if (!string.IsNullOrEmpty(AdminEmailText.Text.Trim()))
                {
                    MailAddress to = new MailAddress(AdminEmailText.Text.Trim());
                }
            }
            catch
            {
                ShowError(Module.Utility.Resources.Resources.SystemAdministratorEmailAddress + " " + Module.Utility.Resources.Resources.NotInCorrectFormat);
                AdminEmailText.Text = string.Empty;
                AdminEmailText.Focus();
                return false;

            }
            return true;
        }

        /// <summary>
        /// Returns the document's plain text. A TextRange over a FlowDocument usually ends with a
        /// trailing newline, so callers comparing against an empty string should trim.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string StringFromRichTextBox(RichTextBox rtb)
        {
            TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            return textRange.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateWorkedHoursCheckBox_Click(object sender, RoutedEventArgs e)
        {
            MiscValueChanged = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LivenessThershold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AdvacnedValueChanged = true;
        }

        /// <summary>
        /// Selection index 0 disables the threshold controls, and any other index enables them. The
        /// change flag is set even for selection changes made while settings load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboBoxLivenessMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AdvacnedValueChanged = true;
            if (ComboBoxLivenessMode.SelectedIndex == 0)
            {
                LivenessThreshouldLabel.IsEnabled = false;
                LivenessThershold.IsEnabled = false;
            }
            else
            {
                LivenessThreshouldLabel.IsEnabled = true;
                LivenessThershold.IsEnabled = true;

            }
        }

        /// <summary>
        /// Shows the face threshold only when the stored EnableFace value equals "True". Any other
        /// value, including null, collapses it. This is async void, so callers cannot await it, and
        /// its exceptions are handled only by the catch here.
        /// </summary>
        // Calls the async GetSettingValue, ServiceManager.DeviceService, NCheck.Device.Privilege.Licensing and Constants members, which the solution does not have: kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LoadFaceThresholds()
        {
            try
            {


                if ((await ServiceManager.AdministratorService.GetSettingValue(SettingsEnum.EnableFace.ToString(),
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                    "-1", string.Empty)).ReturnValue == Boolean.TrueString)
                {
                    lblFaceThreshold.Visibility = Visibility.Visible;
                    CmbFarFaceThreshold.Visibility = Visibility.Visible;
                }
                else
                {
                    lblFaceThreshold.Visibility = Visibility.Collapsed;
                    CmbFarFaceThreshold.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        /// <summary>
        /// Finger thresholds are also gated by the license. Without a fingerprint license, the
        /// visibility is left exactly as the XAML declares it.
        /// </summary>
        // Calls the async GetSettingValue, ServiceManager.DeviceService, NCheck.Device.Privilege.Licensing and Constants members, which the solution does not have: kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LoadFingerThresholds()
        {
            try
            {
                if (NCheck.Device.Privilege.Licensing.GetLicensingResults().Contains(DevicesType.Fingerprint.ToString()))
                {
                    if ((await ServiceManager.AdministratorService.GetSettingValue(SettingsEnum.EnableFinger.ToString(),
                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        "-1", string.Empty)).ReturnValue == Boolean.TrueString)
                    {
                        lblFingerThreshold.Visibility = Visibility.Visible;
                        CmbFarFingerThreshold.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lblFingerThreshold.Visibility = Visibility.Collapsed;
                        CmbFarFingerThreshold.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        // Calls the async GetSettingValue, ServiceManager.DeviceService, NCheck.Device.Privilege.Licensing and Constants members, which the solution does not have: kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LoadIrisThresholds()
        {
            try
            {
                if ((await ServiceManager.AdministratorService.GetSettingValue(SettingsEnum.EnableIris.ToString(),
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                    "-1", string.Empty)).ReturnValue == Boolean.TrueString)
                {
                    lblIrisThresold.Visibility = Visibility.Visible;
                    CmbFarIrisThreshold.Visibility = Visibility.Visible;
                }
                else
                {
                    lblIrisThresold.Visibility = Visibility.Collapsed;
                    CmbFarIrisThreshold.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        /// <summary>
        /// Reloads the admin password options each time the Admin tab is selected. The change flags
        /// are cleared at the end, so values set here do not count as user edits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAdminDetails()
        {
            try
            {
                _logingName = StaticData.AdminUser.LoginName;
                var emptyAdminPasswordRv = ServiceManager.AdministratorService.GetUseEmptyAdminPassword(Properties.Settings.Default.CustomerId.ToString());
                // A null result, a failed call, or a false value all mean the admin password is
                // not empty.
                useEmptyAdminPass = emptyAdminPasswordRv != null && emptyAdminPasswordRv.Code == ReturnCode.Ok && emptyAdminPasswordRv.ReturnValue;
                checkEmptyPass.IsChecked = useEmptyAdminPass;

                NCheckServiceReturnValueBool useEmptyWebAdminPasswordRv = ServiceManager.AdministratorService.GetUseSeperatePasswordForWebUi(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (useEmptyWebAdminPasswordRv.Code == ReturnCode.Ok)
                {
                    var hasSeperatePass = ServiceManager.AdministratorService.GetHasSeperatePasswordForWebUi(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                    if (hasSeperatePass.Code == ReturnCode.Ok)
                    {
                        hasExistingWebPass = hasSeperatePass.ReturnValue;
                    }

                    // The service reports whether a separate web-interface password is in use. The
                    // checkbox shows the inverse, "use the admin password for web", so true here
                    // hides the separate-password panel.
                    var useWebPassword = !useEmptyWebAdminPasswordRv.ReturnValue;
                    UseAdminPasswordForWebCheckBox.IsChecked = useWebPassword;
                    if (!useWebPassword)
                    {
                        UseSepereatePassPanel.Visibility = Visibility.Visible;

                        // The prompt text tells the user whether typing will replace an existing
                        // web password or create one.
                        if (hasExistingWebPass)
                        {
                            PasswdText = Module.Utility.Resources.Resources.TypeToChange;
                            TxtConfirmNewWebUiPass.Text = Module.Utility.Resources.Resources.TypeToConfirm;
                        }
                        else
                        {
                            PasswdText = Module.Utility.Resources.Resources.TypeToCreate;
                            TxtConfirmNewWebUiPass.Text = Module.Utility.Resources.Resources.TypeToConfirm;
                        }
                    }
                    else
                    {
                        UseSepereatePassPanel.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // If the setting cannot be read, the UI falls back to sharing the admin
                    // password and hides the separate-password panel.
                    UseAdminPasswordForWebCheckBox.IsChecked = true;
                    UseSepereatePassPanel.Visibility = Visibility.Collapsed;
                }
                AdminPasswordValueChanged = false;
                WebPasswordValueChanged = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveErrorModalitesCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            MiscValueChanged = true;
            if (SaveErrorModalitesCheckBox.IsChecked != null && SaveErrorModalitesCheckBox.IsChecked.Value)
            {
                ModalityCountUpDown.IsEnabled = true;
                ModalityTimeControl.IsEnabled = true;
            }
            else
            {
                ModalityCountUpDown.IsEnabled = false;
                ModalityTimeControl.IsEnabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoCheckOutUsersChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            MiscValueChanged = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogStatisticsChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            MiscValueChanged = true;
        }

        /// <summary>
        /// Reloads the attendance-capture devices and the timeout each time the Device tab is
        /// selected. Task.Delay(50) yields control so the Wait cursor can render before the service
        /// calls start. If an exception occurs, the cursor is not restored.
        /// </summary>
        // Calls the async GetSettingValue, ServiceManager.DeviceService, NCheck.Device.Privilege.Licensing and Constants members, which the solution does not have: kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LoadDevicesDetails()
        {

            try
            {
                Cursor = Cursors.Wait;
                await Task.Delay(50);
                DevicesSettingsChanged = false;
                var rv = await ServiceManager.DeviceService.GetDeviceList(Constants.AllDevicesId, string.Empty,
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                    (int)DeviceStatus.Active, (int)DeviceDefaultFunctionType.AttendanceCapture,
                    string.Empty, string.Empty, 0, 0, null);
                // On an empty or failed result, any earlier ItemsSource is kept.
                if (rv.Code == ReturnCode.Ok && rv.ReturnValue != null && rv.ReturnValue.Count > 0)
                {
                    DevicesListView.ItemsSource = rv.ReturnValue;
                }

                DeviceTimeoutValue = (await ServiceManager.AdministratorService.GetSettingValue(
                    SettingsEnum.IDLETIMEOUT.ToString(),
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                    Constants.DefaultSettingsId,
                    string.Empty)).ReturnValue.ToUInt32();

                // A timeout of 0 means always on. The numeric box then shows
                // Constants.DefaultDeviceTimeout so that a sensible value is ready if the user
                // switches to timeout mode. The change flag is cleared again because setting the
                // controls can raise change handlers.
                if (DeviceTimeoutValue == 0)
                {
                    DevicesAlwaysOnRadioButton.IsChecked = true;
                    TimeOutNumericControl.Value = (int)Constants.DefaultDeviceTimeout;
                    DevicesSettingsChanged = false;
                }
                else if (DeviceTimeoutValue > 0)
                {
                    DevicesTimeOutRadioButton.IsChecked = true;
                    TimeOutNumericControl.Value = (int)DeviceTimeoutValue;
                    DevicesSettingsChanged = false;
                }
                // A Name ascending sort is added on every load, so repeated visits stack duplicate
                // SortDescriptions on the same view.
                var viewFacial = CollectionViewSource.GetDefaultView(DevicesListView.Items);
                viewFacial.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isValidEmail(string email)
        {
            if (!string.IsNullOrEmpty(email))
            {
                return System.Text.RegularExpressions.Regex.IsMatch(email, @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$");
            }

            return false;
        }

        /// <summary>
        /// Notification, Misc and Advanced tabs load once and then keep the user's unsaved edits
        /// across tab switches. Admin, Device and Reports reload on every selection. The change
        /// flag is reset after each load because the loaders fire change handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes and inner tab
            // controls. Only events raised by MainTab itself are handled here.
            TabControl tc = e.Source as TabControl;
            if (tc!=null && tc.Equals(MainTab))
            {
                if (MainTab.SelectedItem.Equals(NotificationTab))
                {
                    if (!notificationLoaded)
                    {
                        GetServerEmailSettings();
                        NotificationValueChanged = false;
                        notificationLoaded = true;


                    }
                }
                else if (MainTab.SelectedItem.Equals(MiscTab))
                {
                    if (!miscLoaded)
                    {
                        loadmisc();
                        MiscValueChanged = false;
                        miscLoaded = true;
                    }
                }
                else if (MainTab.SelectedItem.Equals(AdvancedTab))
                {
                    if (!advancedLoaded)
                    {
                        LoadSettings();
                        AdvacnedValueChanged = false;
                        advancedLoaded = true;

                    }
                }
                else if (MainTab.SelectedItem.Equals(AdminTab))
                {
                    LoadAdminDetails();
                }
                else if (MainTab.SelectedItem.Equals(DeviceTab))
                {
                    // LoadDevicesDetails (above) is out of the build.
#if false
                    LoadDevicesDetails();
#endif
                }
                else if (MainTab.SelectedItem.Equals(ReportsTab))
                {
                    LoadReportSettings();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvancedRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            AdvacnedValueChanged = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DevicesRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Any timeout value entry is disabled while always-on is selected.
            DevicesSettingsChanged = true;
            if (DevicesAlwaysOnRadioButton.IsChecked != null)
                DevicesControlPanel.IsEnabled = !DevicesAlwaysOnRadioButton.IsChecked.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimeOutNumericControl_OnKeyDown(object sender, KeyEventArgs e)
        {
            DevicesSettingsChanged = true;
        }
    }
}
