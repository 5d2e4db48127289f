/*
 * A WPF panel for editing the scheduled database backup: whether it is on, a weekday or every day,
 * a start time, and either a local folder or an FTP location with credentials. The constructor
 * reads the stored settings through ServerConfig into a working copy and takes a separate snapshot
 * built from it, then fills the controls. Each change handler writes its control's value into the
 * working copy and enables the OK/Cancel panel only while the copy differs from the snapshot by
 * Equals. Apply reads and checks the controls, writes the copy back and takes a new snapshot;
 * Cancel reloads the stored values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ServiceUtil;
using Xceed.Wpf.Toolkit;
using Module.Utility.Util;
using Module.Utility.Resources;
using System.Windows.Forms;

namespace NCheckTray
{
    /// <summary>
    /// Interaction logic for AdvancedSettings.xaml
    /// </summary>
    public partial class AdvancedSettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Working copy that the change handlers and AreDbSettingsValid write into, and that
        /// ApplyDbChanges writes back to ServerConfig.
        /// </summary>
        private BackupSettings _newDbBackupSettings;

        /// <summary>
        /// Snapshot of the last loaded or applied settings; comparing it with the working copy
        /// decides whether OK/Cancel is enabled.
        /// </summary>
        private BackupSettings _oldDbBackupSettings;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public AdvancedSettings()
        {
            // Must exist before LoadDatabaseBackupValues passes it by ref to be filled.
            _newDbBackupSettings = new BackupSettings();
            InitializeComponent();
            // The combo box must hold its items before loading sets SelectedIndex from the stored
            // Day.
            AddDaysInComboBox();
            LoadDatabaseBackupValues();
            // Handlers are attached only after the initial load, so filling the controls here does
            // not run them or mark the settings as changed.
            CheckBoxBackUpDatabase.Checked += backupButtonChecked;
            CheckBoxBackUpDatabase.Unchecked += backupButtonChecked;
            weekStartComboBox.SelectionChanged += selectedDayChanged;
            StartTimeCntrl.ValueChanged += selectedStartTimeChanged;
            RadioButtonLocalFolder.Checked += SelectedFolderChanged;
            RadioButtonLocalFolder.Unchecked += SelectedFolderChanged;
            RadioButtonNetworkLocation.Checked += SelectedFolderChanged;
            RadioButtonNetworkLocation.Unchecked += SelectedFolderChanged;
            TextBoxLocalBackupPath.TextChanged += localPathChanged;
            TextBoxFtpBackupPath.TextChanged += pathChanged;
            TextBoxFtpBackupUserName.TextChanged += username_TextChanged;
            TextBoxFtpBackupPassword.PasswordChanged += password_TextChanged;
        }

        private void LoadDatabaseBackupValues()
        {
            // Fills the working copy in place; the snapshot is then a second object built from it,
            // so later edits to the copy leave the snapshot unchanged.
            ServerConfig.GetDbBackupSettings(ref _newDbBackupSettings);
            _oldDbBackupSettings = new BackupSettings(_newDbBackupSettings);
            // When ResetDbChanges calls this, the handlers are already attached, so filling the
            // controls also runs them; ResetDbChanges disables OK/Cancel afterward.
            UpdateBackupSettingSection();
        }

        private void UpdateBackupSettingSection()
        {
            if (_newDbBackupSettings.BackupEnabled)
            {
                // Day is used directly as the combo index: 0 to 6 follow DayNames order, and 7 is
                // the Everyday entry.
                weekStartComboBox.SelectedIndex = _newDbBackupSettings.Day;
                // The stored time is seconds after midnight, added to a fixed base date so that
                // only the time of day matters; for example 3600 shows as 01:00.
                StartTimeCntrl.Value = new DateTime(2001, 1, 1).AddSeconds(_newDbBackupSettings.TimeInSeconds);
                if (_newDbBackupSettings.BackupToFtp)
                {
                    StackPanelFtpBackup.Visibility = Visibility.Visible;
                    StackPanelLocalBackup.Visibility = Visibility.Collapsed;
                    RadioButtonNetworkLocation.IsChecked = true;
                    TextBoxFtpBackupPath.Text = _newDbBackupSettings.BackupPath;
                    TextBoxFtpBackupUserName.Text = _newDbBackupSettings.Username;
                    TextBoxFtpBackupPassword.Password = _newDbBackupSettings.Password;
                }
                else
                {
                    StackPanelFtpBackup.Visibility = Visibility.Collapsed;
                    StackPanelLocalBackup.Visibility = Visibility.Visible;
                    RadioButtonNetworkLocation.IsChecked = false;
                    RadioButtonLocalFolder.IsChecked = true;
                    TextBoxLocalBackupPath.Text = _newDbBackupSettings.BackupPath;
                }
                CheckBoxBackUpDatabase.IsChecked = true;
            }
            else
            {
                // With backup off, the panel is greyed out and the day, time and path controls
                // keep whatever they already held.
                StackPanelbackup.IsEnabled = false;
                CheckBoxBackUpDatabase.IsChecked = false;
            }
        }

        private void AddDaysInComboBox()
        {
            try
            {
                // Each item is a KeyValuePair, so the list shows the day name and the selected
                // value is its integer key.
                weekStartComboBox.DisplayMemberPath = "Value";
                weekStartComboBox.SelectedValuePath = "Key";
                var weekDay = new List<KeyValuePair<int, string>>();
                string[] dayList = DateTimeFormatInfo.CurrentInfo.DayNames;
                int i = 0;
                foreach (string day in dayList)
                {
                    // Empty names are skipped and i counts only the added ones, so the keys stay
                    // consecutive from 0.
                    if (string.IsNullOrEmpty(day)) continue;
                    weekDay.Add(new KeyValuePair<int, string>(i, day));
                    i++;
                }
                // With all seven day names present, this entry sits at index 7, matching its key
                // and the Day value saved from SelectedIndex.
                weekDay.Add(new KeyValuePair<int, string>(7, Module.Utility.Resources.Resources.Everyday));
                weekStartComboBox.ItemsSource = weekDay;
                weekStartComboBox.SelectedIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves only if validation passes; on success a new snapshot is taken so later edits are
        /// compared against what was saved. Any exception while saving is logged and reported with
        /// the privileges message.
        /// </summary>
        private void ApplyDbChanges(object source, RoutedEventArgs e)
        {
            try
            {
                if (AreDbSettingsValid())
                {
                    ServerConfig.SetDbBackupSettings(_newDbBackupSettings);
                    _oldDbBackupSettings = new BackupSettings(_newDbBackupSettings);
                    StackPanelOkCancel.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("An Error occured while Applying settings");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
                ShowMessage(Module.Utility.Resources.Resources.CheckPreviledges);
            }
        }

        /// <summary>
        /// Copies the controls into the working copy and checks them in order. On the first bad
        /// field it shows a message, focuses that field and returns false; values read before that
        /// point stay in the working copy. On success it clears the message.
        /// </summary>
        private bool AreDbSettingsValid()
        {
            _newDbBackupSettings.BackupEnabled = CheckBoxBackUpDatabase.IsChecked != null && CheckBoxBackUpDatabase.IsChecked.Value;
            if (!_newDbBackupSettings.BackupEnabled)
            {
                _newDbBackupSettings.Day = 0;
                // int.MinValue marks "no time", the same marker selectedStartTimeChanged stores
                // when the time control is cleared.
                _newDbBackupSettings.TimeInSeconds = int.MinValue;
                _newDbBackupSettings.BackupToFtp = false;
                _newDbBackupSettings.BackupPath = string.Empty;
                _newDbBackupSettings.Username = string.Empty;
                _newDbBackupSettings.Password = string.Empty;
            }
            if (_newDbBackupSettings.BackupEnabled)
            {
                if (weekStartComboBox.SelectedIndex == -1)
                {
                    ShowMessage(Module.Utility.Resources.Resources.SelectBackupPeriod);
                    weekStartComboBox.Focus();
                    return false;
                }
                _newDbBackupSettings.Day = weekStartComboBox.SelectedIndex;
                // DateTime.MinValue is treated the same as an empty time.
                if (StartTimeCntrl.Value == null || StartTimeCntrl.Value.Value == DateTime.MinValue)
                {
                    ShowMessage(Module.Utility.Resources.Resources.SetTime);
                    StartTimeCntrl.Focus();
                    return false;
                }
                // Only the time of day is kept; for example 14:30 becomes 52200 seconds.
                _newDbBackupSettings.TimeInSeconds = (int)StartTimeCntrl.Value.Value.TimeOfDay.TotalSeconds;
                // Any state other than a checked local button, including null, selects the FTP
                // branch.
                if (RadioButtonLocalFolder.IsChecked != null && RadioButtonLocalFolder.IsChecked.Value)
                {
                    _newDbBackupSettings.BackupToFtp = false;
                    if (string.IsNullOrEmpty(TextBoxLocalBackupPath.Text))
                    {
                        ShowMessage(Module.Utility.Resources.Resources.BackupPath);
                        TextBoxLocalBackupPath.Focus();
                        return false;
                    }
                    _newDbBackupSettings.BackupPath = TextBoxLocalBackupPath.Text;
                }
                else
                {
                    _newDbBackupSettings.BackupToFtp = true;
                    if (string.IsNullOrEmpty(TextBoxFtpBackupPath.Text))
                    {
                        ShowMessage(Module.Utility.Resources.Resources.FtpBackupFullPath);
                        TextBoxFtpBackupPath.Focus();
                        return false;
                    }
                    _newDbBackupSettings.BackupPath = TextBoxFtpBackupPath.Text;
                    // This check makes a network request, so Apply waits until the FTP server
                    // answers or the request fails.
                    if (!IsFilePathOk())
                    {
                        ShowMessage(Module.Utility.Resources.Resources.LocationAccess);
                        TextBoxFtpBackupPath.Focus();
                        return false;
                    }
                    // Normalize applies Unicode normalization form C, the same form IsFilePathOk
                    // used when it tested these credentials.
                    _newDbBackupSettings.Username = TextBoxFtpBackupUserName.Text.Normalize();
                    _newDbBackupSettings.Password = TextBoxFtpBackupPassword.Password.Normalize();
                }
            }
            ShowMessage(string.Empty);
            return true;
        }

        /// <summary>
        /// Tests the FTP location by listing the directory with the typed credentials and reading
        /// the whole reply. Any exception, whether from a bad address, a refused login or a network
        /// error, is logged and turns into false.
        /// </summary>
        private Boolean IsFilePathOk()
        {
            FtpWebResponse response = null;
            try
            {
                // new Uri throws on malformed text. A URI with a scheme other than ftp does not
                // yield an FtpWebRequest, so the cast throws. Both cases end in the catch below.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(TextBoxFtpBackupPath.Text));
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                request.Credentials = new NetworkCredential(TextBoxFtpBackupUserName.Text.Normalize(), TextBoxFtpBackupPassword.Password.Normalize());
                response = (FtpWebResponse)request.GetResponse();
                StreamReader responseStream = new StreamReader(response.GetResponseStream());
                responseStream.ReadToEnd();
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage(string.Format("Ftp BackupPath Status: {0} ", response.StatusDescription));
                responseStream.Close();
                response.Close();
                return true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Ftp BackupPath Status: Access denied or invalid details");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(exception);
                return false;
            }
        }

        /// <summary>
        /// Throws away unsaved edits by reloading the stored settings and taking a new snapshot.
        /// </summary>
        private void ResetDbChanges(object source, RoutedEventArgs e)
        {
            LoadDatabaseBackupValues();
            ShowMessage(String.Empty);
            StackPanelOkCancel.IsEnabled = false;
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it re-invokes itself through the Dispatcher.
        /// An empty message hides the label, and the colour defaults to red.
        /// </summary>
        public void ShowMessage(string message, Brush forgroundColor = null)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<string, Brush>(ShowMessage), message, forgroundColor);
                return;
            }
            if (!string.IsNullOrEmpty(message))
            {
                lblMessage.Visibility = Visibility.Visible;
            }
            else
            {
                lblMessage.Visibility = Visibility.Collapsed;
            }
            lblMessage.Foreground = forgroundColor ?? Brushes.Red;
            lblMessage.Text = message;
        }

        /// <summary>
        /// Runs for both Checked and Unchecked, and reads the current IsChecked value rather than
        /// the event.
        /// </summary>
        private void backupButtonChecked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxBackUpDatabase.IsChecked != null && CheckBoxBackUpDatabase.IsChecked.Value)
            {
                _newDbBackupSettings.BackupEnabled = true;
                // Gives an empty time control midnight, so turning backup on does not leave the
                // time check in AreDbSettingsValid to fail.
                if (!StartTimeCntrl.Value.HasValue)
                    StartTimeCntrl.Value = new DateTime(2001, 1, 1, 0, 0, 0);
                StackPanelbackup.IsEnabled = true;
            }
            else
            {
                _newDbBackupSettings.BackupEnabled = false;
                StackPanelbackup.IsEnabled = false;
            }
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void password_TextChanged(object sender, RoutedEventArgs e)
        {
            // Stores the raw password; it is normalized only when AreDbSettingsValid reads it at
            // apply time.
            _newDbBackupSettings.Password = TextBoxFtpBackupPassword.Password;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void username_TextChanged(object sender, TextChangedEventArgs e)
        {
            _newDbBackupSettings.Username = TextBoxFtpBackupUserName.Text;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void pathChanged(object sender, TextChangedEventArgs e)
        {
            _newDbBackupSettings.BackupPath = TextBoxFtpBackupPath.Text;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }
        private void localPathChanged(object sender, TextChangedEventArgs e)
        {
            _newDbBackupSettings.BackupPath = TextBoxLocalBackupPath.Text;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void SelectedFolderChanged(object sender, RoutedEventArgs e)
        {
            ToggleFolders();
        }
        /// <summary>
        /// Runs for Checked and Unchecked on both radio buttons, so one switch calls it twice. Both
        /// calls reach the same result because it reads the current IsChecked state.
        /// </summary>
        private void ToggleFolders()
        {
            if (RadioButtonLocalFolder.IsChecked != null && RadioButtonLocalFolder.IsChecked.Value)
            {
                _newDbBackupSettings.BackupToFtp = false;
                StackPanelLocalBackup.Visibility = Visibility.Visible;
                StackPanelFtpBackup.Visibility = Visibility.Collapsed;
                btnBrowse.Visibility = Visibility.Visible;
            }
            else
            {
                _newDbBackupSettings.BackupToFtp = true;
                StackPanelLocalBackup.Visibility = Visibility.Collapsed;
                StackPanelFtpBackup.Visibility = Visibility.Visible;
                btnBrowse.Visibility = Visibility.Collapsed;
            }
            // Clears any earlier validation message, which may have been about the location that
            // is now hidden.
            ShowMessage(string.Empty);
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void selectedStartTimeChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared control stores int.MinValue, matching the value used when backup is
            // disabled.
            if (StartTimeCntrl.Value.HasValue)
                _newDbBackupSettings.TimeInSeconds = (int)StartTimeCntrl.Value.Value.TimeOfDay.TotalSeconds;
            else
                _newDbBackupSettings.TimeInSeconds = int.MinValue;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void selectedDayChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; AreDbSettingsValid rejects that on
            // apply.
            _newDbBackupSettings.Day = weekStartComboBox.SelectedIndex;
            StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms folder picker; cancelling the dialog changes nothing.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // Setting Text also raises localPathChanged, which stores the same path.
                TextBoxLocalBackupPath.Text = fbd.SelectedPath;
                _newDbBackupSettings.BackupPath = fbd.SelectedPath;
                StackPanelOkCancel.IsEnabled = !_oldDbBackupSettings.Equals(_newDbBackupSettings);
            }
        }
    }
}
