/*
 * A WPF user control that edits the scheduled database backup: whether it runs, on which day and
 * time of day, and whether it goes to a local folder or to a network/FTP location with
 * credentials. The settings are read on a background task through ServiceUtil.ServerConfig into
 * _backupSettings. They are copied into _originalBackupSettings as a baseline and pushed into the
 * controls on the dispatcher thread. Each control's change handler writes its value into
 * _backupSettings and enables Apply and Cancel only while that object differs from the baseline by
 * Equals. Apply validates, starts the config service, saves on a BackgroundWorker, then reloads
 * and closes; Cancel just reloads and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Module.Utility.Resources;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for AdvancedSettings.xaml
    /// </summary>
    public partial class AdvancedSettings : UserControl, INotifyPropertyChanged
    {
        #region constractor
        /// <summary>
        /// FillWeekSelection must run before LoadSettings so the combo box already has items when
        /// PopulateUi sets SelectedIndex from the stored day. PopulateUi is marshalled to the
        /// dispatcher and this constructor runs on it, so PopulateUi cannot run until the
        /// constructor returns. The change handlers attached below are therefore in place when the
        /// loaded values are written into the controls.
        /// </summary>
        public AdvancedSettings()
        {
            // This instance is filled in place by GetDbBackupSettings through a ref argument, so
            // it has to exist before LoadSettings runs. The snapshot starts as a copy of it, so the
            // change handlers have a baseline even when reading the settings fails.
            _backupSettings = new Module.Utility.Util.BackupSettings();
            _originalBackupSettings = new Module.Utility.Util.BackupSettings(_backupSettings);
            InitializeComponent();
            this.DataContext = this;
            ServerNotConnected = true;
            FillWeekSelection();
            LoadSettings(false);
           
            CheckBoxBackUpDatabase.Checked += CheckBoxBackUpDatabase_OnChecked;
            CheckBoxBackUpDatabase.Unchecked += CheckBoxBackUpDatabase_OnChecked;
            weekStartComboBox.SelectionChanged += weekStartComboBox_SelectionChanged;
            StartTimeCntrl.ValueChanged += StartTimeCntrl_ValueChanged;
            RadioButtonLocalFolder.Checked += RadioButtonLocalFolder_Checked;
            RadioButtonLocalFolder.Unchecked += RadioButtonLocalFolder_Checked;
            RadioButtonNetworkLocation.Checked += RadioButtonNetworkLocation_Checked;
            RadioButtonNetworkLocation.Unchecked += RadioButtonNetworkLocation_Checked;
            TextBoxLocalBackupPath.TextChanged += TextBoxLocalBackupPath_TextChanged;
            TextBoxFtpBackupPath.TextChanged += TextBoxFtpBackupPath_TextChanged;
            TextBoxFtpBackupUserName.TextChanged += TextBoxFtpBackupUserName_TextChanged;
            TextBoxFtpBackupPassword.PasswordChanged += TextBoxFtpBackupPassword_PasswordChanged;
        }
        #endregion

        #region events

        /// <summary>
        /// Raised by CloseForm after a reload that was asked to close (after Apply or Cancel), and
        /// when the folder browser is dismissed without OK.
        /// </summary>
        public event Action CloseEvent;
        /// <summary>
        /// Raised before the apply work starts and after a folder is picked, both times before the
        /// control goes on with the edit.
        /// </summary>
        public event Action StayOpenEvent;

        #endregion

        #region propertychanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region public properties

        /// <summary>
        /// Bound busy flag; SetBusy sets it during loads and the apply path sets it while the save
        /// worker runs.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Bound flag that the constructor sets to true; nothing in this control sets it again.
        /// </summary>
        public bool ServerNotConnected
        {
            get { return _serverNotConnected; }
            set
            {
                _serverNotConnected = value;
                RaisePropertyChanged("ServerNotConnected");
            }
        }

        #endregion

        #region private methods

        #region load/apply/cancel

        /// <summary>
        /// Runs LoadSettingsTask on a thread-pool task and chains two continuations. With default
        /// options they run whether or not the load threw, so the busy flag is always cleared. The
        /// continuations run on the default scheduler, so CloseEvent subscribers are called from a
        /// pool thread, not the UI thread.
        /// </summary>
        private void LoadSettings(bool close)
        {
            SetBusy(true);
            Task.Factory
                .StartNew(() => { LoadSettingsTask(); })
                .ContinueWith(antecendent => { SetBusy(false); })
                .ContinueWith(antecendent => { CloseForm(close); });
        }

        private void CloseForm(bool close)
        {
            if (close)
            {
                CloseEvent();
            }
        }

        /// <summary>
        /// The read overwrites _backupSettings in place, and the new baseline copy makes the two
        /// equal. After every successful load, Apply and Cancel start disabled until a control
        /// changes.
        /// </summary>
        private void LoadSettingsTask()
        {
            ServiceUtil.ServerConfig.GetDbBackupSettings(ref _backupSettings);
            _originalBackupSettings = new Module.Utility.Util.BackupSettings(_backupSettings);
            PopulateUi();
        }

        /// <summary>
        /// Besides setting IsBusy, this recomputes the Apply and Cancel state from the current copy
        /// against the baseline. It re-invokes itself on the dispatcher when called from the load
        /// continuation.
        /// </summary>
        private void SetBusy(bool busyStatus)
        {
             if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.Invoke(new Action<bool>(SetBusy), busyStatus);
                return;
            }
            IsBusy = busyStatus;
            if(_originalBackupSettings !=null && _backupSettings !=null)
            {
                btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
                btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
            }
        }

        /// <summary>
        /// Only an enabled backup pushes values into the controls. When disabled, the panel is
        /// disabled and the other controls keep whatever they held. Day is used directly as the
        /// combo index: 0 to 6 for the culture's day names, 7 for Everyday.
        /// </summary>
        private void PopulateUi()
        {
            if (!Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.Invoke(new Action(PopulateUi));
                return;
            }
            if (_backupSettings.BackupEnabled == true)
            {
                weekStartComboBox.SelectedIndex = _backupSettings.Day;
                // The stored seconds are turned into a time of day on a fixed date; for example
                // 37800 seconds gives 10:30:00, and only the time part is read back.
                StartTimeCntrl.Value = new DateTime (2001, 1, 1).AddSeconds(_backupSettings.TimeInSeconds);
                
                if(_backupSettings.BackupToFtp == true)
                {
                    StackPanelFtpBackup.Visibility = Visibility.Visible;
                    StackPanelLocalBackup.Visibility = Visibility.Collapsed;
                    RadioButtonNetworkLocation.IsChecked = true;
                    RadioButtonLocalFolder.IsChecked = false;
                    TextBoxFtpBackupPath.Text = _backupSettings.BackupPath;
                    TextBoxFtpBackupUserName.Text = _backupSettings.Username;
                    TextBoxFtpBackupPassword.Password = _backupSettings.Password;
                }
                else
                {
                    StackPanelFtpBackup.Visibility = Visibility.Collapsed;
                    StackPanelLocalBackup.Visibility = Visibility.Visible;
                    RadioButtonNetworkLocation.IsChecked = false;
                    RadioButtonLocalFolder.IsChecked = true;
                    TextBoxLocalBackupPath.Text = _backupSettings.BackupPath;
                }
                
                CheckBoxBackUpDatabase.IsChecked = true;
            }
            else
            {
                StackPanelbackup.IsEnabled = false;
                CheckBoxBackUpDatabase.IsChecked = false;
            }
        }

        /// <summary>
        /// Builds key/value items, keys counting up from 0 in DayNames order (Sunday first),
        /// skipping empty names, with Everyday appended as key 7. Day is later stored as
        /// SelectedIndex, so index and key match only while no name is skipped. Any exception is
        /// swallowed and the combo box keeps whatever it had.
        /// </summary>
        private void FillWeekSelection()
        {
            try
            {
                weekStartComboBox.DisplayMemberPath = "Value";
                weekStartComboBox.SelectedValuePath = "Key";
                List<KeyValuePair<int, string>> weekKeyValuePair = new List<KeyValuePair<int, string>>();
                string[] daysArray = DateTimeFormatInfo.CurrentInfo.DayNames;
                int keyValue = 0;
                foreach (string day in daysArray)
                {
                    if (string.IsNullOrEmpty(day) == false)
                    {
                        weekKeyValuePair.Add(new KeyValuePair<int, string>(keyValue, day));
                        keyValue++;
                    }
                }
                
                weekKeyValuePair.Add(new KeyValuePair<int, string>(7, Module.Utility.Resources.Resources.Everyday));
                weekStartComboBox.ItemsSource = weekKeyValuePair;
                weekStartComboBox.SelectedIndex = 0;

            }
            catch (Exception)
            {
            }
        }


        #endregion

        #region database config

        /// <summary>
        /// Validate copies the controls into _backupSettings before anything else happens. If
        /// validation fails, nothing is started and the message shown by Validate stays visible.
        /// Exceptions from validation, the service start or starting the worker are logged and
        /// reported as a privileges message.
        /// </summary>
        private void btnApplyDbSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Validate() == true)
                {
                    StayOpenEvent();
                    Module.Utility.Util.ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath, NCheck.Core.Util.ExecutionFlag.ConfigService, true, true);
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += Worker_DoWork;
                    worker.WorkerSupportsCancellation = true;
                    worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                    worker.RunWorkerAsync();
                    IsBusy = true;
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogInfoMessage("Error saving database backup settings");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
                ShowMessage(Module.Utility.Resources.Resources.CheckPreviledges);
            }
        }

        /// <summary>
        /// The worker was created on the UI thread, so this runs there. Reloading with close=true
        /// replaces the edited copy with what the server now reports, then raises CloseEvent.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;
            LoadSettings(true);
        }

        /// <summary>
        /// A failed save is only logged, so the worker still completes normally and the form
        /// reloads and closes. The reload then shows the stored settings rather than the rejected
        /// edits.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ServiceUtil.ServerConfig.SetDbBackupSettings(_backupSettings);
                _originalBackupSettings = new Module.Utility.Util.BackupSettings(_backupSettings);
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Copies the control values into _backupSettings, stopping at the first missing value with
        /// a message and focus on that control. When backup is off, every field is reset so the
        /// saved record carries no stale schedule or target. FTP credentials are copied only after
        /// CanLoginToFtp succeeds with them.
        /// </summary>
        private bool Validate()
        {
            if (CheckBoxBackUpDatabase.IsChecked.HasValue && CheckBoxBackUpDatabase.IsChecked.Value == true)
            {
                _backupSettings.BackupEnabled = true;
            }
            else
            {
                _backupSettings.BackupEnabled = false;
                _backupSettings.Day = 0;
                // int.MinValue is the same "no time" marker StartTimeCntrl_ValueChanged writes
                // when the time picker is empty.
                _backupSettings.TimeInSeconds = int.MinValue;
                _backupSettings.BackupToFtp = false;
                _backupSettings.BackupPath = string.Empty;
                _backupSettings.Username = string.Empty;
                _backupSettings.Password = string.Empty;
            }
            if (_backupSettings.BackupEnabled == true)
            {
                if (weekStartComboBox.SelectedIndex == -1)
                {
                    ShowMessage("Please select day to perform the backup");
                    weekStartComboBox.Focus();
                    return false;
                }
                // Stored as the combo index; after the check above it is 0 to 7.
                _backupSettings.Day = weekStartComboBox.SelectedIndex;
                if (StartTimeCntrl.Value == null || StartTimeCntrl.Value == DateTime.MinValue)
                {
                    ShowMessage("Please select time to perform the backup");
                    StartTimeCntrl.Focus();
                    return false;
                }
                // Only the time of day counts; for example 14:45:30 gives 14*3600 + 45*60 + 30 =
                // 53130.
                _backupSettings.TimeInSeconds = (int)((DateTime)StartTimeCntrl.Value).TimeOfDay.TotalSeconds;

                if (RadioButtonLocalFolder.IsChecked.HasValue && RadioButtonLocalFolder.IsChecked.Value == true)
                {
                    _backupSettings.BackupToFtp = false;
                    if (string.IsNullOrEmpty(TextBoxLocalBackupPath.Text))
                    {
                        ShowMessage("Please select backup path");
                        TextBoxLocalBackupPath.Focus();
                        return false;
                    }
                    _backupSettings.BackupPath = TextBoxLocalBackupPath.Text;
                }
                else
                {
                    _backupSettings.BackupToFtp = true;
                    if (string.IsNullOrEmpty(TextBoxFtpBackupPath.Text))
                    {
                        ShowMessage("Please select FTP backup path");
                        TextBoxFtpBackupPath.Focus();
                        return false;
                    }
                    _backupSettings.BackupPath = TextBoxFtpBackupPath.Text;

                    //if login not successfull
                    if (CanLoginToFtp() == false)
                    {
                        ShowMessage("FTP folder unreacheable");
                        TextBoxFtpBackupPath.Focus();
                        return false;
                    }

                    _backupSettings.Username = TextBoxFtpBackupUserName.Text;
                    _backupSettings.Password = TextBoxFtpBackupPassword.Password;
                }

                
            }
            ShowMessage(string.Empty);
            return true;
        }

        /// <summary>
        /// Tests the target from the text boxes' current values, not from _backupSettings. A
        /// file-scheme URI (local or UNC path) is checked as a folder and then through a file
        /// upload request. Any other URI goes through an FTP directory listing. Every exception,
        /// including an unparsable path or a scheme whose request is not an FtpWebRequest, is
        /// logged and yields false.
        /// </summary>
        private bool CanLoginToFtp()
        {
            try
            {
                Uri serverUri = new Uri(TextBoxFtpBackupPath.Text);
                if (serverUri.ToString().StartsWith("file"))
                {
                    // An upload request never opens its target before data is written, so the
                    // folder itself is checked.
                    if (!Directory.Exists(serverUri.LocalPath))
                    {
                        return false;
                    }
                    FileWebRequest reqFtp = (FileWebRequest)WebRequest.Create(serverUri);                    
                    reqFtp.Method = WebRequestMethods.File.UploadFile;
                    // Normalize applies Unicode normalization form C to the user name and password
                    // before they are sent.
                    reqFtp.Credentials = new NetworkCredential(TextBoxFtpBackupUserName.Text.Normalize(), TextBoxFtpBackupPassword.Password.Normalize());
                    FileWebResponse response = (FileWebResponse)reqFtp.GetResponse();
                    StreamReader ftpstream = new StreamReader(response.GetResponseStream());
                    // The response is read to the end before its status is logged.
                    ftpstream.ReadToEnd();
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogInfoMessage(string.Format("CanLoginToFtp, status {0}", response.ToString()));
                    ftpstream.Close();  
                    response.Close();
                    return true;
                }

                // Listing directory details makes the server accept the credentials and open the
                // folder, so a bad login or path throws and reaches the catch.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(serverUri);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                request.Credentials = new NetworkCredential(TextBoxFtpBackupUserName.Text.Normalize(), TextBoxFtpBackupPassword.Password.Normalize());
                FtpWebResponse response1 = (FtpWebResponse)request.GetResponse();
                StreamReader ftpStream = new StreamReader(response1.GetResponseStream());
                ftpStream.ReadToEnd();
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogInfoMessage(string.Format("CanLoginToFtp, status {0}", response1.StatusDescription));
                ftpStream.Close();
                response1.Close();
                return true;

            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogInfoMessage("Can login to ftp failed");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);

            }
            return false;

        }

        /// <summary>
        /// Reloading from the server discards every edit and closes once the load finishes; the
        /// message line is cleared at once.
        /// </summary>
        private void btnDbChangeCancel_Click(object sender, RoutedEventArgs e)
        {
            LoadSettings(true);
            ShowMessage(string.Empty);
        }

        /// <summary>
        /// An empty or null message collapses the label. The colour defaults to red, so callers
        /// pass a brush only for non-error text.
        /// </summary>
        public void ShowMessage(string message, System.Windows.Media.Brush forgroundColor = null)
        {
            if (! Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                Dispatcher.Invoke(new Action<string, Brush>(ShowMessage), message, forgroundColor);
                return;
            }
            if (string.IsNullOrEmpty(message) == false)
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
        /// Turning backup on with no time chosen sets midnight, so the picker is never empty while
        /// the panel is enabled. Turning it off only flips the flag; the other fields are cleared
        /// later by Validate.
        /// </summary>
        private void CheckBoxBackUpDatabase_OnChecked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxBackUpDatabase.IsChecked.HasValue && CheckBoxBackUpDatabase.IsChecked.Value == true)
            {
                _backupSettings.BackupEnabled = true;
                if (!StartTimeCntrl.Value.HasValue)
                {
                    StartTimeCntrl.Value = new DateTime(2001, 1, 1, 0, 0, 0);
                }

                StackPanelbackup.IsEnabled = true;
            }
            else
            {
                _backupSettings.BackupEnabled = false;
                StackPanelbackup.IsEnabled = false;
            }
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;

        }

        /// <summary>
        /// Each of these handlers mirrors one control into the working copy and recomputes Apply
        /// and Cancel from it against the baseline.
        /// </summary>
        private void TextBoxFtpBackupPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _backupSettings.Password = TextBoxFtpBackupPassword.Password;
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }
        private void TextBoxFtpBackupUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            _backupSettings.Username = TextBoxFtpBackupUserName.Text;
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }

        /// <summary>
        /// The local and FTP path boxes both write BackupPath, so the last one edited wins here.
        /// Validate re-reads the box that matches the selected target.
        /// </summary>
        private void TextBoxFtpBackupPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            _backupSettings.BackupPath = TextBoxFtpBackupPath.Text;
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }
        private void TextBoxLocalBackupPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            _backupSettings.BackupPath = TextBoxLocalBackupPath.Text;
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }
        private void RadioButtonNetworkLocation_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Checked();
        }

        private void RadioButtonLocalFolder_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Checked();
        }
        /// <summary>
        /// Checked and Unchecked of both radio buttons route here, so one switch can run this
        /// twice. The result depends only on the local button: anything other than local checked
        /// means FTP, and the browse button is shown only for local.
        /// </summary>
        private void RadioButton_Checked()
        {
            if (RadioButtonLocalFolder.IsChecked.HasValue && RadioButtonLocalFolder.IsChecked.Value)
            {
                _backupSettings.BackupToFtp = false;
                StackPanelLocalBackup.Visibility = System.Windows.Visibility.Visible;
                StackPanelFtpBackup.Visibility = System.Windows.Visibility.Collapsed;
                btnBrowse.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _backupSettings.BackupToFtp = true;
                StackPanelLocalBackup.Visibility = System.Windows.Visibility.Collapsed;
                StackPanelFtpBackup.Visibility = System.Windows.Visibility.Visible;
                btnBrowse.Visibility = System.Windows.Visibility.Collapsed;

            }
            ShowMessage(string.Empty);
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }

        /// <summary>
        /// An empty picker stores int.MinValue, the same "no time" marker Validate uses for a
        /// disabled backup.
        /// </summary>
        private void StartTimeCntrl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (StartTimeCntrl.Value.HasValue)
            {
                _backupSettings.TimeInSeconds = (int)StartTimeCntrl.Value.Value.TimeOfDay.TotalSeconds;
            }
            else
            {
                _backupSettings.TimeInSeconds = int.MinValue;
            }

            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }


        /// <summary>
        /// SelectedIndex is -1 when nothing is selected; Validate rejects that value before saving.
        /// </summary>
        private void weekStartComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _backupSettings.Day = weekStartComboBox.SelectedIndex;
            btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
            btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
        }
        #endregion


        /// <summary>
        /// On OK, the chosen folder fills the local path box and the working copy, and focus moves
        /// to Apply. Any other result raises CloseEvent.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                StayOpenEvent();
                ShowMessage(string.Empty);
                TextBoxLocalBackupPath.Text = folderBrowserDialog.SelectedPath;
                _backupSettings.BackupPath = folderBrowserDialog.SelectedPath;
                btnApplyDbSettings.IsEnabled = !_originalBackupSettings.Equals(_backupSettings);
                btnDbChangeCancel.IsEnabled = btnApplyDbSettings.IsEnabled;
                ControlzEx.KeyboardNavigationEx.Focus(btnApplyDbSettings);
            }
            else
            {
                CloseEvent();
            }
        }
        #endregion

        #region private fields

        /// <summary>
        /// Working copy edited by the handlers and sent by the save worker; it is replaced in place
        /// on each load.
        /// </summary>
        private Module.Utility.Util.BackupSettings _backupSettings;
        /// <summary>
        /// Snapshot of the last loaded or saved settings; the Apply and Cancel buttons stay enabled
        /// only while the working copy differs from it.
        /// </summary>
        private Module.Utility.Util.BackupSettings _originalBackupSettings;
        private bool _isBusy;
        private bool _serverNotConnected;
        private bool _workerResultSuccess;

        #endregion


    }
}
