/*
 * Shows the application's stored settings in a settings dialog and writes changes back only after
 * an administrator password login against the server succeeds. The constructor copies values from
 * Properties.Settings.Default into check boxes, combo boxes, the display timeout and the
 * connection fields. Apply compares the form with the stored values and validates the user name,
 * banner and connection fields. For a changed connection it builds a temporary service proxy, then
 * runs the login on a background task. The result is handled back on the UI thread, where success
 * saves every setting, the autorun entry, language, rotation and offline mode, then raises
 * CloseDialog. The beacon search fills the host and port from the first server found, and the
 * fields _imgString, connectionChanged and idType carry state between these steps.
 */
using ControlzEx;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Module.Utility;
using Module.Utility.Converters;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Beacon;
using BeaconLocation = BeaconLib.BeaconLocation;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;
using Neurotec.Images;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using ServiceUtil;
using System.Windows.Threading;
using System.Text;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for SettingsForm.xaml
    /// </summary>
    public partial class SettingsForm : CustomDialog
    {
        #region Constructor

        /// <summary>
        /// Fills every control from the stored settings. The radio button handlers are attached
        /// before LoadNetworkSettings, so setting IsChecked there runs RadioButton_Checked, which
        /// sets up the host fields and the connection label for the stored mode.
        /// </summary>
        public SettingsForm()
        {
            InitializeComponent();
            SelectCurruntLanguage();
            SelectRotation();
            SelectOfflineMode();
            BtnApply.Content = Module.Utility.Resources.Resources.OK;

            if (Properties.Settings.Default.ConsoleMode)
            {
                CheckBoxConsoleMode.IsChecked = true;
            }
            else
            {
                CheckBoxConsoleMode.IsChecked = false;
            }

            if (Properties.Settings.Default.ShowUserList)
            {
                CheckBoxShowUserList.IsChecked = true;
            }
            else
            {
                CheckBoxShowUserList.IsChecked = false;
            }

            if (Properties.Settings.Default.BeepOnFaceDetect)
            {
                CheckBoxPlayBeep.IsChecked = true;
            }
            else
            {
                CheckBoxPlayBeep.IsChecked = false;
            }

            if (Properties.Settings.Default.BeepOnResults)
            {
                CheckBoxPlayBeepOnResults.IsChecked = true;
            }
            else
            {
                CheckBoxPlayBeepOnResults.IsChecked = false;
            }

            if (Properties.Settings.Default.ActivateFaceDetectionOnDeviceEvent)
            {
                CheckBoxActivateFaceTrackingOnEvent.IsChecked = true;
            }
            else
            {
                CheckBoxActivateFaceTrackingOnEvent.IsChecked = false;
            }

            if (Properties.Settings.Default.ActivateFaceDetectionOnButton)
            {
                CheckBoxActivatCameraOnButtonClick.IsChecked = true;
            }
            else
            {
                CheckBoxActivatCameraOnButtonClick.IsChecked = false;
            }

            if (Properties.Settings.Default.ShowServerMsg)
            {
                CheckBoxShowServerMsg.IsChecked = true;
            }
            else
            {
                CheckBoxShowServerMsg.IsChecked = false;
            }

            if (Properties.Settings.Default.RunClientAtStart)
            {
                chkRunAtStart.IsChecked = true;
            }
            else
            {
                chkRunAtStart.IsChecked = false;
            }


            if (Properties.Settings.Default.SubscribeToHidEvents)
            {
                chkHidSubscribe.IsChecked = true;
            }
            else
            {
                chkHidSubscribe.IsChecked = false;
            }

            // On save, an empty up-down value falls back to 4 (see the success branch of
            // RoleBasedLogin).
            UpDownInOutTime.Value = Properties.Settings.Default.DisplayTimeout;

            // Both radio buttons share one handler, which reads RadioButtonLocal's state rather
            // than the sender, so it behaves the same whichever button raised it.
            RadioButtonLocal.Checked += RadioButton_Checked;
            RadioButtonRemote.Checked += RadioButton_Checked;
            LoadNetworkSettings();

            // LoadCustomerLogo returns true only when a stored logo exists and could be encoded
            // into the preview, so the banner box mirrors whether a logo is actually on file.
            if (LoadCustomerLogo())
            {
                CheckBoxShowBanner.IsChecked = true;
            }
            else
            {
                CheckBoxShowBanner.IsChecked = false;
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Parameterless callback. ApplyOfflineMode raises OfflineModeChanged only after it has
        /// saved a different offline flag, so subscribers can read the new value from the settings.
        /// </summary>
        public delegate void OnOfflienModeChanged();

        public event OnOfflienModeChanged OfflineModeChanged;
        #endregion

        #region Private Method
        /// <summary>
        /// Mirrors the stored offline flag into its check box. On an exception the box keeps
        /// whatever state it had, and the failure is only logged.
        /// </summary>
        private void SelectOfflineMode()
        {
            try
            {
                if (Properties.Settings.Default.EnableOfflineMode)
                {
                    EnableOfflineCheckBox.IsChecked = true;
                }
                else
                {
                    EnableOfflineCheckBox.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Select curent offline mode failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the orientation list from a fixed set of four angles. Each item's Tag holds the
        /// angle as an int, which ApplyRotation casts back. A stored value outside the set, for
        /// example 45, matches no item, so the first item (0) is selected instead.
        /// </summary>
        private void SelectRotation()
        {
            try
            {
                int currentRotation = Properties.Settings.Default.CameraRotation;

                Dictionary<int, string> supportedRotations = new Dictionary<int, string>();
                supportedRotations.Add(0, "0");
                supportedRotations.Add(90, "90");
                supportedRotations.Add(180, "180");
                supportedRotations.Add(270, "270");

                // Clearing first keeps repeated calls from appending duplicate entries.
                ComboBoxOrientation.Items.Clear();

                ComboBoxItem selectedComboBoxItem = null;

                foreach (var rotation in supportedRotations)
                {
                    ComboBoxItem rotationItem = new ComboBoxItem();
                    rotationItem.Content = rotation.Value;
                    rotationItem.Tag = rotation.Key;

                    if (currentRotation.Equals(rotation.Key))
                    {
                        selectedComboBoxItem = rotationItem;
                    }

                    ComboBoxOrientation.Items.Add(rotationItem);
                }

                if (selectedComboBoxItem != null)
                {
                    ComboBoxOrientation.SelectedItem = selectedComboBoxItem;
                }
                else
                {
                    ComboBoxOrientation.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Select curent rotation failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the language list from LocaleHelper. Each dictionary key becomes the visible
        /// item text, and each value goes into Tag and is compared with the current UI culture
        /// string. When nothing matches, the first entry is selected.
        /// </summary>
        private void SelectCurruntLanguage()
        {
            try
            {
                Dictionary<string, string> supportedLanguages = LocaleHelper.GetSupportedLanguages();
                string currentLanguage = LocaleHelper.GetCurrentUiCulture();

                ComboBoxLanguage.Items.Clear();

                ComboBoxItem selectedComboBoxItem = null;

                foreach (var language in supportedLanguages)
                {
                    ComboBoxItem languageItem = new ComboBoxItem();
                    languageItem.Content = language.Key;
                    languageItem.Tag = language.Value;

                    if (currentLanguage.Equals(language.Value))
                    {
                        selectedComboBoxItem = languageItem;
                    }

                    ComboBoxLanguage.Items.Add(languageItem);
                }

                if (selectedComboBoxItem != null)
                {
                    ComboBoxLanguage.SelectedItem = selectedComboBoxItem;
                }
                else
                {
                    ComboBoxLanguage.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Select curent language  failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Passes the selected item's Tag, which holds the dictionary value stored by
        /// SelectCurruntLanguage, to LocaleHelper. With no selection nothing changes.
        /// </summary>
        private void ApplyLanguage()
        {
            try
            {
                var selectedComboBoxtItem = ComboBoxLanguage.SelectedItem as ComboBoxItem;

                if (selectedComboBoxtItem != null)
                {
                    LocaleHelper.SetCurrentUiCulture((string)selectedComboBoxtItem.Tag);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Apply language  failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Persists the selected angle right away. The cast to int depends on SelectRotation having
        /// stored int Tags.
        /// </summary>
        private void ApplyRotation()
        {
            try
            {
                var selectedComboBoxtItem = ComboBoxOrientation.SelectedItem as ComboBoxItem;

                if (selectedComboBoxtItem != null)
                {
                    Properties.Settings.Default.CameraRotation = (int)selectedComboBoxtItem.Tag;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Apply language  failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Acts only when the check box has a definite value that differs from the stored flag. It
        /// then saves and raises OfflineModeChanged, so an unchanged flag never notifies
        /// subscribers.
        /// </summary>
        private void ApplyOfflineMode()
        {
            try
            {
                if (EnableOfflineCheckBox.IsChecked.HasValue)
                {
                    if (Properties.Settings.Default.EnableOfflineMode != EnableOfflineCheckBox.IsChecked.Value)
                    {
                        Properties.Settings.Default.EnableOfflineMode = EnableOfflineCheckBox.IsChecked.Value;
                        Properties.Settings.Default.Save();
                        OfflineModeChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Apply language  failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Only an exact match with the Standalone enum name selects the local button. Any other
        /// stored string, including an unknown one, selects remote.
        /// </summary>
        private void LoadNetworkSettings()
        {
            if (Properties.Settings.Default.ApplicationMode.Equals(ExecutionMode.Standalone.ToString()))
            {
                RadioButtonLocal.IsChecked = true;
            }
            else
            {
                RadioButtonRemote.IsChecked = true;
            }
        }

        /// <summary>
        /// Local mode hides the host and port inputs and the search controls, then asks the local
        /// Windows service whether it is present. If it is, its own network settings decide the
        /// label: "local server found" when it reports Standalone, otherwise its host and port.
        /// Remote mode shows the inputs, pre-filled from the stored address and HTTPS port.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (RadioButtonLocal.IsChecked.HasValue && RadioButtonLocal.IsChecked.Value)
            {
                HostNameTextBox.Visibility = Visibility.Hidden;
                HostNameLabel.Visibility = Visibility.Hidden;
                HostPortTextBox.Visibility = Visibility.Hidden;
                HostPortLabel.Visibility = Visibility.Hidden;
                if (NCheckWindowsServiceUtility.IsServiceAvailable())
                {
                    ExecutionMode mode = ExecutionMode.Standalone;
                    string hostName = null;
                    int port = 0;
                    bool encryptionEnabled = false;
                    int httpsPort = 0;
                    bool httpsEnabled = false;
                    // Fills the local variables through ref parameters with the service's
                    // configured mode, host and ports. Only the mode, host and plain port are used
                    // for the label.
                    ServerConfig.GetNetworkSettings(ref mode, ref hostName, ref port, ref encryptionEnabled,
                        ref httpsPort, ref httpsEnabled);
                    if (mode == ExecutionMode.Standalone)
                    {
                        LabelConnectionInfo.Text = Module.Utility.Resources.Resources.LocalServerFound;
                    }
                    else
                    {
                        LabelConnectionInfo.Text = string.Format("{0}: {1} {2}: {3}", Module.Utility.Resources.Resources.Host, hostName, Module.Utility.Resources.Resources.Port, port);
                    }
                }
                else
                {
                    LabelConnectionInfo.Text = Module.Utility.Resources.Resources.LocalServerNotFound;
                }
                ButtonSearchServer.Visibility = Visibility.Hidden;
                SearchProgressText.Visibility = Visibility.Hidden;
            }
            else
            {
                // With no stored address, the inputs get localhost and 8010 as defaults. With a
                // stored address, the stored HTTPS port is used, e.g. a stored value of 8443 shows
                // as "8443".
                if (string.IsNullOrEmpty(NCheckBioAttendance.Properties.Settings.Default.ServerIpAddress))
                {
                    HostNameTextBox.Text = "localhost";
                    HostPortTextBox.Text = "8010";
                }
                else
                {
                    HostNameTextBox.Text = NCheckBioAttendance.Properties.Settings.Default.ServerIpAddress;
                    HostPortTextBox.Text = NCheckBioAttendance.Properties.Settings.Default.ServerPortHttps.ToString();
                }
                // Makes sure the remote button ends up selected whenever this branch runs.
                RadioButtonRemote.IsChecked = true;
                HostNameTextBox.Visibility = Visibility.Visible;
                HostNameLabel.Visibility = Visibility.Visible;
                HostPortTextBox.Visibility = Visibility.Visible;
                HostPortLabel.Visibility = Visibility.Visible;
                ButtonSearchServer.Visibility = Visibility.Visible;
                SearchProgressText.Visibility = Visibility.Visible;
            }
            // Clears any earlier search result text and hides the ring on every mode switch.
            SearchProgressText.Text = string.Empty;
            SearchProgressRing.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Validates the form and starts the login. If nothing differs from the stored settings,
        /// the dialog closes without contacting the server. Every validation failure shows a
        /// message, focuses the offending control and returns, so the background login only starts
        /// once all checks pass.
        /// </summary>
        private void ButtonApply_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChangeFormData also returns true when a user name or password has been typed,
                // so typing credentials alone forces the login path.
                if (!IsChangeFormData())
                {
                    CloseDialog(this, null);
                    return;
                }

                // Reset before validation so that a value left from an earlier attempt cannot make
                // the login use the temporary proxy.
                connectionChanged = false;
                NotifyMessage("", MessageType.None);

                // The text box only has to be non-empty. The login below always sends the fixed
                // login name "admin".
                if (UsernameTextBox.Text.Trim().Equals(string.Empty))
                {
                    NotifyMessage(Module.Utility.Resources.Resources.PleaseEnterLoginName, MessageType.Error);
                    UsernameTextBox.Focus();

                    return;
                }

                // With the banner enabled, a loaded image is required. It is decoded from
                // _imgString and saved through ConfigurationMetaData. This happens before, and
                // whatever the outcome of, the login.
                if (CheckBoxShowBanner.IsChecked.HasValue && CheckBoxShowBanner.IsChecked.Value)
                {
                    if (_imgString == null)
                    {
                        NotifyMessage(Module.Utility.Resources.Resources.ProvideBanner, MessageType.Error);
                        BtnBrowse.Focus();
                        return;
                    }

                    using (var img = NImage.FromMemory(_imgString))
                    {
                        ConfigurationMetaData.SaveCustomerLogo(img);
                    }
                }
                else
                {
                    // Disabling the banner removes the stored logo and clears both the preview and
                    // the buffer, so a later Apply with the box re-checked asks for a new image.
                    ConfigurationMetaData.RemoveCustomerLogo();
                    ImageCustomerBanner.Source = null;
                    _imgString = null;
                }

                // A changed connection is tried through a temporary proxy. The login can then run
                // against the new server without replacing the services in use;
                // SaveConnectionSettings makes the switch permanent only after success.
                if (ConnectionSettingsChanged())
                {
                    if (RadioButtonLocal.IsChecked.HasValue && RadioButtonLocal.IsChecked.Value)
                    {

                        // Local mode needs the local Windows service. Its configured host, port
                        // and mode, not the text boxes, feed the temporary proxy.
                        if (NCheckWindowsServiceUtility.IsServiceAvailable())
                        {
                            ExecutionMode mode = ExecutionMode.Standalone;
                            string hostName = null;
                            int port = 0;
                            bool encryptionEnabled = false;
                            int httpsPort = 0;
                            bool httpsEnabled = false;
                            ServerConfig.GetNetworkSettings(ref mode, ref hostName, ref port, ref encryptionEnabled,
                                ref httpsPort, ref httpsEnabled);
                            ServiceManager.InitializeServicesTempProxy(hostName, port, mode);
                            connectionChanged = true;
                        }
                        else
                        {
                            NotifyMessage(Module.Utility.Resources.Resources.LocalServerNotFound, MessageType.Error);
                            return;
                        }
                    }
                    else
                    {
                        // Remote mode checks the host first and then the port, focusing whichever
                        // one failed.
                        if (string.IsNullOrEmpty(HostNameTextBox.Text) || !NetworkUtil.IsValidIpAddressOrHostName(HostNameTextBox.Text))
                        {
                            NotifyMessage(Module.Utility.Resources.Resources.InvalidServerIP, MessageType.Error);
                            HostNameTextBox.Focus();
                            return;
                        }

                        if (string.IsNullOrEmpty(HostPortTextBox.Text) || !NetworkUtil.IsValidPortNumber(HostPortTextBox.Text))
                        {
                            NotifyMessage(Module.Utility.Resources.Resources.InvallidHttpsPort, MessageType.Error);
                            HostPortTextBox.Focus();
                            return;
                        }
                        // int.Parse relies on IsValidPortNumber having accepted the text.
                        ServiceManager.InitializeServicesTempProxy(HostNameTextBox.Text, int.Parse(HostPortTextBox.Text), ExecutionMode.Networked);
                        connectionChanged = true;
                    }

                }



                // Builds a password identity: the trimmed password goes through
                // Helper.GetEncodedPassword and then into UTF-8 bytes. idType is kept in a field
                // so that the success handler can copy those bytes into StaticData.AdminPassword.
                User user = new User { LoginName = "admin" };
                idType = new IdentificationTypeValuePair();
                idType.IdType = IdentificationType.Password;
                idType.IdentificationValue = Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(PasswordBox.Password.Trim()));
                var identities = new List<IdentificationTypeValuePair> { idType };
                // Shows the progress indicator while the background login runs. Every later
                // outcome replaces this message.
                NotifyMessage(Module.Utility.Resources.Resources.Connecting, MessageType.Indefinite);
                // The service call runs off the UI thread so the dialog stays responsive. The
                // lambda reads the connectionChanged field when the task runs, and RoleBasedLogin
                // marshals the result back to the dispatcher.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    RoleBasedLogin(connectionChanged, Properties.Settings.Default.CustomerId.ToString(), Properties.Settings.Default.HardwareId,
                        UserGroupRole.ClientAdmin, DateTime.Now.ToLocalTime(), user, identities.ToArray());
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Runs on a background thread. It uses the temporary administrator service when the
        /// connection changed, and the current one otherwise. All control updates go through
        /// Dispatcher.BeginInvoke. An exception from the service call itself is logged and reported
        /// as "cannot connect".
        /// </summary>
        private void RoleBasedLogin(bool connectionChanged, string cusId, string deviceCode,
                                     UserGroupRole role, DateTime timeStamp, User knownData,
                                     IList<IdentificationTypeValuePair> idValues)
        {
            try
            {
                NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> response = null;
                if (connectionChanged)
                {
                    response = ServiceManager.TempAdministratorService.UserGroupRoleBasedLogin(cusId, deviceCode, role, timeStamp, knownData, idValues);
                }
                else
                {
                    response = ServiceManager.AdministratorService.UserGroupRoleBasedLogin(cusId, deviceCode, role, timeStamp, knownData, idValues);
                }


                // BeginInvoke queues the handling without waiting, so the background task ends
                // right after the call.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // A missing ReturnValue is treated as no server reply.
                            if (response.ReturnValue != null)
                            {
                                // Any role other than ClientAdmin is reported as an
                                // authentication failure. The settings are written only when the
                                // status is Success.
                                if (response.Code != ReturnCode.Ok && string.IsNullOrEmpty((response.ReturnValue.Status).ToString()))
                                {
                                    NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
                                    KeyboardNavigationEx.Focus(PasswordBox);
                                }
                                else if (response.ReturnValue.Role != UserGroupRole.ClientAdmin)
                                {
                                    NotifyMessage(Module.Utility.Resources.Resources.AuthenticationFailed, MessageType.Error);
                                    KeyboardNavigationEx.Focus(PasswordBox);
                                }
                                else
                                {
                                    // Only AuthenticationSuccess saves anything and closes the
                                    // dialog. Every other status shows an error and returns focus
                                    // to the password box for another try.
                                    switch (response.ReturnValue.Status)
                                    {
                                        // Order matters here. The connection is saved first, and
                                        // only if it changed, which swaps in the permanent
                                        // services. The check-box flags, autorun, admin password
                                        // and timeout are written, then Save and Reload run.
                                        // Language, rotation and offline mode are applied after
                                        // that, and each saves or acts on its own.
                                        case UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess:
                                            NotifyMessage("", MessageType.None);
                                            if (connectionChanged)
                                            {
                                                SaveConnectionSettings();
                                            }

                                            if (CheckBoxConsoleMode.IsChecked.HasValue && CheckBoxConsoleMode.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.ConsoleMode = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.ConsoleMode = false;
                                            }

                                            if (CheckBoxShowUserList.IsChecked.HasValue && CheckBoxShowUserList.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.ShowUserList = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.ShowUserList = false;
                                            }

                                            if (CheckBoxPlayBeep.IsChecked.HasValue && CheckBoxPlayBeep.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.BeepOnFaceDetect = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.BeepOnFaceDetect = false;
                                            }

                                            if (CheckBoxPlayBeepOnResults.IsChecked.HasValue && CheckBoxPlayBeepOnResults.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.BeepOnResults = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.BeepOnResults = false;
                                            }

                                            if (CheckBoxActivateFaceTrackingOnEvent.IsChecked.HasValue && CheckBoxActivateFaceTrackingOnEvent.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.ActivateFaceDetectionOnDeviceEvent = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.ActivateFaceDetectionOnDeviceEvent = false;
                                            }

                                            if (CheckBoxActivatCameraOnButtonClick.IsChecked.HasValue && CheckBoxActivatCameraOnButtonClick.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.ActivateFaceDetectionOnButton = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.ActivateFaceDetectionOnButton = false;
                                            }

                                            if (CheckBoxShowServerMsg.IsChecked.HasValue && CheckBoxShowServerMsg.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.ShowServerMsg = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.ShowServerMsg = false;
                                            }


                                            if (chkHidSubscribe.IsChecked.HasValue && chkHidSubscribe.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.SubscribeToHidEvents = true;
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.SubscribeToHidEvents = false;
                                            }

                                            // Keeps the stored flag and the registry Run entry in
                                            // step by writing both together.
                                            if (chkRunAtStart.IsChecked.HasValue && chkRunAtStart.IsChecked.Value)
                                            {
                                                Properties.Settings.Default.RunClientAtStart = true;
                                                ConfigureAutoRun(true);
                                            }
                                            else
                                            {
                                                Properties.Settings.Default.RunClientAtStart = false;
                                                ConfigureAutoRun(false);
                                            }

                                            StaticData.AdminPassword = idType.IdentificationValue;

                                            // The up-down can be empty (null), in which case 4 is
                                            // stored.
                                            Properties.Settings.Default.DisplayTimeout = UpDownInOutTime.Value ?? 4;
                                            Properties.Settings.Default.Save();
                                            // Reload re-reads the values just saved, so
                                            // ApplyOfflineMode compares the check box against the
                                            // persisted flag.
                                            Properties.Settings.Default.Reload();
                                            ApplyLanguage();
                                            ApplyRotation();
                                            ApplyOfflineMode();

                                            CloseDialog(this, null);
                                            break;
                                        case UserGroupRoleBasedLoginStatusCode.MultipleUsersFound:
                                            // The resource text holds literal backslash-n
                                            // sequences, which are turned into real line breaks
                                            // for display.
                                            NotifyMessage(Module.Utility.Resources.Resources.MulitpleUsersFound.Replace("\\n", "\n"), MessageType.Error);
                                            KeyboardNavigationEx.Focus(PasswordBox);
                                            break;
                                        case UserGroupRoleBasedLoginStatusCode.Error:
                                            NotifyMessage(Module.Utility.Resources.Resources.ErrorOccurred, MessageType.Error);
                                            KeyboardNavigationEx.Focus(PasswordBox);
                                            break;
                                        case UserGroupRoleBasedLoginStatusCode.UserNotFound:
                                            NotifyMessage(Module.Utility.Resources.Resources.AuthenticationFailed, MessageType.Error);
                                            KeyboardNavigationEx.Focus(PasswordBox);
                                            break;
                                        // Any other status shows its enum name as the message.
                                        default:
                                            NotifyMessage(response.ReturnValue.Status.ToString(), MessageType.Error);
                                            KeyboardNavigationEx.Focus(PasswordBox);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
                                KeyboardNavigationEx.Focus(PasswordBox);
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                            KeyboardNavigationEx.Focus(PasswordBox);
                        }
                    }));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
            }
        }

        /// <summary>
        /// Adds or removes a value named after the executable under the current user's Windows Run
        /// key, so the client starts at user logon. The value holds the quoted path to the
        /// executable in the application's base directory; the quotes keep paths with spaces
        /// intact. DeleteValue with false does not throw when the value is already missing.
        /// </summary>
        private void ConfigureAutoRun(bool execute)
        {
            try
            {
                try
                {
                    RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    if (execute)
                    {
                        rk.SetValue("NCheckBioAttendance", "\"" + AppDomain.CurrentDomain.BaseDirectory + "NCheckBioAttendance.exe\"");
                    }
                    else
                    {
                        rk.DeleteValue("NCheckBioAttendance", false);
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error setting client as startup");
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

        }

        /// <summary>
        /// Reports a change when the selected mode's name, the host text or the port text differs
        /// from the stored values. The port is compared as text, so a stored 8010 against a typed
        /// "08010" counts as a change. If anything throws, for example on a null stored address,
        /// the failure is logged and true is returned, so the caller goes through the reconnect
        /// path.
        /// </summary>
        private bool ConnectionSettingsChanged()
        {
            try
            {

                ExecutionMode executionMode = ExecutionMode.Networked;
                if (RadioButtonLocal.IsChecked.HasValue && RadioButtonLocal.IsChecked.Value)
                {
                    executionMode = ExecutionMode.Standalone;
                }

                if (!Properties.Settings.Default.ApplicationMode.Equals(executionMode.ToString())
                     || !Properties.Settings.Default.ServerIpAddress.Equals(HostNameTextBox.Text)
                     || !Properties.Settings.Default.ServerPortHttps.ToString().Equals(HostPortTextBox.Text))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only after a successful login with a changed connection. Local mode stores
        /// Standalone as the application mode. When the local service is present, its configured
        /// mode, address and port replace the text-box values, and that reported mode goes into
        /// ActualServerMode. Remote mode stores the typed host and port; unparsable port text
        /// leaves the port at 0.
        /// </summary>
        private void SaveConnectionSettings()
        {
            ExecutionMode mode = ExecutionMode.Networked;
            string ipAddress = HostNameTextBox.Text;
            int.TryParse(HostPortTextBox.Text, out int port);

            if (RadioButtonLocal.IsChecked.HasValue && RadioButtonLocal.IsChecked.Value)
            {
                mode = ExecutionMode.Standalone;
                if (NCheckWindowsServiceUtility.IsServiceAvailable())
                {
                    int httpsPort = 0;
                    bool httpsEnabled = false;
                    bool encryptionEnabled = false;
                    ServerConfig.GetNetworkSettings(ref mode, ref ipAddress, ref port, ref encryptionEnabled,
                        ref httpsPort, ref httpsEnabled);
                }


                Properties.Settings.Default.ApplicationMode = ExecutionMode.Standalone.ToString();
                Properties.Settings.Default.ActualServerMode = mode.ToString();
            }
            else
            {
                Properties.Settings.Default.ApplicationMode = ExecutionMode.Networked.ToString();
            }

            Properties.Settings.Default.ServerIpAddress = ipAddress;
            Properties.Settings.Default.ServerPortHttps = port;
            // Rebuilds the permanent services with the values just stored, before they are saved
            // to disk.
            ServiceManager.InitializeServices(Properties.Settings.Default.ServerIpAddress, port, mode);
            Properties.Settings.Default.Save();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Uses Dispatcher.Invoke, so it works from background threads and waits until the UI has
        /// updated. Error shows the status icon, Indefinite shows the progress indicator, and any
        /// other type hides both. MessageType.None with an empty string clears the status area.
        /// </summary>
        public void NotifyMessage(string message, MessageType msgType)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    switch (msgType)
                    {
                        case MessageType.Error:
                            StatusIcon.Visibility = System.Windows.Visibility.Visible;
                            ReconnectingProgress.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        case MessageType.Indefinite:
                            StatusIcon.Visibility = System.Windows.Visibility.Hidden;
                            ReconnectingProgress.Visibility = System.Windows.Visibility.Visible;
                            break;
                        default:
                            StatusIcon.Visibility = System.Windows.Visibility.Hidden;
                            ReconnectingProgress.Visibility = System.Windows.Visibility.Hidden;
                            break;
                    }
                    StatusMessage.Text = message;
                });

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        /// <summary>
        /// Closes without saving anything.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog(this, null);
        }
        /// <summary>
        /// Counts as changed only the connection fields, seven behaviour check boxes, any typed
        /// user name or password, and the banner toggle. A check box whose IsChecked is null
        /// compares unequal to its stored bool, so it also counts as a change.
        /// </summary>
        private bool IsChangeFormData()
        {
            if (ConnectionSettingsChanged())
            {
                return true;
            }

            if (Properties.Settings.Default.ConsoleMode != CheckBoxConsoleMode.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.ShowUserList != CheckBoxShowUserList.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.BeepOnFaceDetect != CheckBoxPlayBeep.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.BeepOnResults != CheckBoxPlayBeepOnResults.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.ActivateFaceDetectionOnDeviceEvent != CheckBoxActivateFaceTrackingOnEvent.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.ActivateFaceDetectionOnButton != CheckBoxActivatCameraOnButtonClick.IsChecked)
            {
                return true;
            }

            if (Properties.Settings.Default.ShowServerMsg != CheckBoxShowServerMsg.IsChecked)
            {
                return true;
            }

            if (!UsernameTextBox.Text.Trim().Equals(string.Empty))
            {
                return true;
            }

            if (!PasswordBox.Password.Trim().Equals(string.Empty))
            {
                return true;
            }

            if (_logoChanged)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Local Properties

        /// <summary>
        /// Raised with this dialog as sender and null arguments, both on successful apply and on
        /// cancel.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog;
        /// <summary>
        /// Set by ButtonApply_OnClick once a temporary proxy has been built, and passed into
        /// RoleBasedLogin to choose which administrator service to call.
        /// </summary>
        private bool connectionChanged;
        private IdentificationTypeValuePair idType;
        /// <summary>
        /// Encoded banner image bytes: PNG when picked through Browse, JPEG when loaded from the
        /// stored logo. A null value means no banner is available, which blocks Apply while the
        /// banner box is checked.
        /// </summary>
        private byte[] _imgString;
        #endregion

        /// <summary>
        /// Enter runs Apply and Escape closes. The key is marked handled so it does not also reach
        /// other controls. Both handlers ignore their sender and arguments, so passing null is
        /// fine.
        /// </summary>
        private void CustomDialog_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    ButtonApply_OnClick(null, null);
                }
                else if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    ButtonClose_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            UsernameTextBox.Focus();
        }

        /// <summary>
        /// Lets the user pick an image file and decodes it with the imaging library. The image is
        /// re-encoded as PNG into _imgString and shown in the preview. Any exception is logged and
        /// then reported to the user after the catch.
        /// </summary>
        private void BtnBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            bool errorOccured = false;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = ".jpg, .png, .gif, .bmp)|*.jpg;*.png;*.gif;*.bmp" };
                var openFileResult = openFileDialog.ShowDialog();
                // A cancelled dialog or an empty file name leaves the current banner untouched.
                if (openFileResult.HasValue && openFileResult.Value && !string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    using (var nImage = NImage.FromFile(openFileDialog.FileName))
                    {
                        if (nImage != null)
                        {
                            var buffer = nImage.Save(NImageFormat.Png);
                            if (buffer != null)
                            {
                                // The array is sized to the encoded buffer, so the fixed-size
                                // MemoryStream over it is filled exactly by WriteTo.
                                _imgString = new byte[buffer.LongSize];
                                var stream = new MemoryStream(_imgString);
                                buffer.WriteTo(stream);

                                ImageCustomerBanner.Source = ByteImageConverter.ByteToImage(_imgString);

                                buffer.Dispose();
                                stream.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                errorOccured = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }

            if (errorOccured)
            {
                NotifyMessage(Module.Utility.Resources.Resources.ErrorOccurred, MessageType.Error);
            }
        }

        /// <summary>
        /// Set whenever the banner box is toggled and read by IsChangeFormData, so toggling alone
        /// is enough to make Apply go through the login.
        /// </summary>
        private bool _logoChanged;

        /// <summary>
        /// Loads the stored logo into the preview and _imgString, re-encoded as JPEG. It returns
        /// false when there is no stored logo, when encoding yields no buffer, or when an exception
        /// occurs; the exception is logged.
        /// </summary>
        private bool LoadCustomerLogo()
        {
            try
            {
                using (var nImage = ConfigurationMetaData.GetCustomerLogo())
                {
                    if (nImage == null)
                    {
                        return false;
                    }

                    var buffer = nImage.Save(NImageFormat.Jpeg);
                    if (buffer != null)
                    {
                        _imgString = new byte[buffer.LongSize];
                        var stream = new MemoryStream(_imgString);
                        buffer.WriteTo(stream);

                        ImageCustomerBanner.Source = ByteImageConverter.ByteToImage(_imgString);

                        buffer.Dispose();
                        stream.Dispose();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Shows or hides the logo panel to match the box's current state and records that the
        /// banner setting was touched, whichever way it went.
        /// </summary>
        private void CheckBoxShowBanner_OnChecked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxShowBanner.IsChecked.HasValue && CheckBoxShowBanner.IsChecked.Value)
            {
                CustomerLogoPanel.Visibility = Visibility.Visible;
            }
            else
            {
                CustomerLogoPanel.Visibility = Visibility.Hidden;
            }
            _logoChanged = true;
        }

        private DateTime SearchStart = DateTime.MinValue;
        /// <summary>
        /// Holds the probe from the most recent search so that Probe_BeaconsUpdated can stop it
        /// once a server is found.
        /// </summary>
        private Probe probe;
        /// <summary>
        /// Starts the beacon search on a background task. The button and the connection panel stay
        /// disabled until Probe_OnStopped re-enables them.
        /// </summary>
        private void ButtonSearchServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchProgressRing.Visibility = Visibility.Visible;
                SearchProgressText.Text = string.Empty;
                System.Threading.Tasks.Task.Factory.StartNew(() => { SearchNetwork(); });
                ButtonSearchServer.IsEnabled = false;
                ConnectionSettingPanel.IsEnabled = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void SearchNetwork()
        {
            try
            {
                SearchStart = DateTime.Now;
                // Probes for beacons of the "NCheck-LocalAdmin" type. Each search creates and subscribes a
                // new probe.
                probe = new Probe("NCheck-LocalAdmin");
                probe.BeaconsUpdated += Probe_BeaconsUpdated;
                probe.OnStopped += Probe_OnStopped;
                probe.Start();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so it re-invokes itself through the dispatcher before
        /// touching controls. It hides the ring, re-enables the search controls and selects the
        /// host text for easy editing.
        /// </summary>
        private void Probe_OnStopped()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(Probe_OnStopped));
                return;
            }
            SearchProgressRing.Visibility = Visibility.Hidden;
            ButtonSearchServer.IsEnabled = true;
            ConnectionSettingPanel.IsEnabled = true;
            HostNameTextBox.Focus();
            HostNameTextBox.SelectAll();
        }

        /// <summary>
        /// Marshals itself onto the UI thread first. The first non-null beacon fills the host and
        /// port, and the probe is stopped. If the list is empty or holds only nulls, "not detected"
        /// is shown and the probe is not stopped here.
        /// </summary>
        private void Probe_BeaconsUpdated(IEnumerable<BeaconLocation> beacons)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<IEnumerable<BeaconLocation>>(Probe_BeaconsUpdated), beacons);
                return;
            }

            foreach (var server in beacons)
            {
                if (server != null)
                {
                    var hostName = string.Empty;
                    try
                    {
                        // Tries a reverse DNS lookup of the beacon's IP address. If the lookup
                        // throws, the plain address text is used instead.
                        hostName = Dns.GetHostEntry(server.Address.Address.ToString()).HostName;
                    }
                    catch (Exception)
                    {
                        hostName = server.Address.Address.ToString();
                    }
                    HostNameTextBox.Text = hostName;
                    HostPortTextBox.Text = server.Address.Port.ToString();
                    probe?.Stop();
                    return;
                }
            }
            SearchProgressText.Text = Module.Utility.Resources.Resources.NotDetected;
        }
    }
}
