/*
 * A WPF settings panel that serves as its own binding source and tracks unsaved edits with one
 * flag per settings section. Each section's flag setter also switches that section's save button
 * on or off, so setting a flag to false disables its button. The constructor shows only the
 * quality and confidence panels for enabled identification types and fills the liveness,
 * image-size, language, week-start and month-start selectors. It attaches the report change
 * handlers only after their initial values are set. Several string properties raise
 * PropertyChanged, and some move keyboard focus back to their text box when given an empty or
 * rejected value.
 */
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheckBioAttendance.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        private bool hasExistingWebPass = false;
        private bool useEmptyAdminPass = false;

        private bool _isLoading;
        private bool _miscValueChanged;
        private bool _advacnedValueChanged;
        private bool _notificationValueChanged;
        private bool _devicesSettingsChanged;
        private bool _adminPasswordValueChanged;
        private bool _webPasswordValueChanged;
        private bool notificationLoaded;
        private bool miscLoaded;
        private bool advancedLoaded;
        private bool _enableSslMail;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;
        private string _address;
        private string _serverLoginName;
        private string _emailAddrees;
        private string _emailSubject;
        private string _emailAddreesCopyTo;
        private string _adminEmailAddrees;
        private string _errorText;
        private string _logingName;
        private bool _emailCheckboxChange;
        /// <summary>
        /// Maps each identification type to an auto-connect flag; it starts empty, so a lookup for
        /// a type that was never added fails until an entry is stored.
        /// </summary>
        private Dictionary<IdentificationType, bool> _devicesAutoConnectList = new Dictionary<IdentificationType, bool>();
        private string _passwdText;

        public ObservableCollection<CultureInfo> CultureInfos { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private long _routineJobId = -1;
        /// <summary>
        /// An auto-property with no side effect, so the report handlers below have to enable
        /// btnReportSettings themselves.
        /// </summary>
        public bool ReportSettingsChanged { get; set; }
        /// <summary>
        /// The setter keeps btnSavePassword enabled exactly while the flag is true; the other
        /// section flags below follow the same pattern with their own buttons.
        /// </summary>
        public bool AdminPasswordValueChanged
        {
            get
            {
                return _adminPasswordValueChanged;
            }
            set
            {
                _adminPasswordValueChanged = value;
                btnSavePassword.IsEnabled = value;
            }
        }
        public bool WebPasswordValueChanged
        {
            get
            {
                return _webPasswordValueChanged;
            }
            set
            {
                _webPasswordValueChanged = value;
                BtnSaveWebPassword.IsEnabled = value;
            }
        }
        /// <summary>
        /// Unlike its siblings, this setter checks its button for null, so it can be assigned while
        /// btnNotificationSave is not yet created without throwing.
        /// </summary>
        public bool NotificationValueChanged {
            get
            {
                return _notificationValueChanged;
            }
            set
            {
                _notificationValueChanged = value;
                if (btnNotificationSave != null)
                    btnNotificationSave.IsEnabled = value;
            } }
        public bool MiscValueChanged {
            get { return _miscValueChanged; }
            set
            {
                _miscValueChanged = value;
                btnMiscsSave.IsEnabled = value;
            }
        }
        public bool AdvacnedValueChanged {
            get { return _advacnedValueChanged; }
            set
            {
                _advacnedValueChanged = value;
                btnAdvancedSave.IsEnabled = value;
            }
        }
        public bool DevicesSettingsChanged
        {
            get { return _devicesSettingsChanged; }
            set
            {
                _devicesSettingsChanged = value;
                btnDevicesSave.IsEnabled = value;
            }
        }
        /// <summary>
        /// After notifying bindings, an empty or null value moves focus to ServerAddressText, so
        /// the user is returned to the required field.
        /// </summary>
        public string ServerAddress
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("ServerAddress");
                if (string.IsNullOrEmpty(value))
                    ServerAddressText.Focus();
            }
        }
        public string ServerLoginName
        {
            get { return _serverLoginName; }
            set
            {
                _serverLoginName = value;
                OnPropertyChanged("ServerLoginName");
                if (string.IsNullOrEmpty(value))
                    ServerLoginNameText.Focus();
            }
        }
        /// <summary>
        /// Raises no PropertyChanged, so bound controls do not refresh when this is set from code.
        /// </summary>
        public string EmailSubject
        {
            get { return _emailSubject; }
            set { _emailSubject = value; }
        }
        public bool EnableSslMail
        {
            get { return _enableSslMail; }
            set
            {
                _enableSslMail = value;
                OnPropertyChanged("EnableSslMail");
            }
        }
        /// <summary>
        /// Focus goes to EmailFromText whenever isValidEmail rejects the new value;
        /// AdminEmailAddress and EmailAddressCopyTo repeat this with their own text boxes.
        /// </summary>
        public string FromEmailAddress
        {
            get { return _emailAddrees; }
            set
            {
                _emailAddrees = value;
                OnPropertyChanged("FromEmailAddress");
                if (!isValidEmail(value))
                    EmailFromText.Focus();
            }
        }
        public string AdminEmailAddress
        {
            get { return _adminEmailAddrees; }
            set
            {
                _adminEmailAddrees = value;
                OnPropertyChanged("AdminEmailAddress");
                if (!isValidEmail(value))
                    AdminEmailText.Focus();
            }
        }
        public string PasswdText
        {
            get { return _passwdText; }
            set
            {
                _passwdText = value;
                OnPropertyChanged("PasswdText");
            }
        }
        public string EmailAddressCopyTo
        {
            get { return _emailAddreesCopyTo; }
            set
            {
                _emailAddreesCopyTo = value;
                OnPropertyChanged("EmailAddressCopyTo");
                if (!isValidEmail(value))
                    EmailCopyText.Focus();
            }
        }
        /// <summary>
        /// These three password properties raise no change notification; they only hold values.
        /// </summary>
        public string currentPassword
        {
            get { return _currentPassword; }
            set { _currentPassword = value; }
        }
        public string newPassword
        {
            get { return _newPassword; }
            set { _newPassword = value; }
        }
        public string confirmPassword
        {
            get { return _confirmPassword; }
            set { _confirmPassword = value; }
        }
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public SettingsPanel()
        {
            _isLoading = true;
            InitializeComponent();
            ThirdPartyDevicesPanel.Visibility = Visibility.Visible;



            // Face enables two panels, quality and confidence, while Fp and Iris each enable one
            // quality panel; any type missing from EnabledTypes has its panels collapsed so they
            // take no layout space.
            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
            {
                FaceQualityPanel.Visibility = Visibility.Visible;
                FaceConfidencePanel.Visibility = Visibility.Visible;
            }
            else
            {
                FaceQualityPanel.Visibility = Visibility.Collapsed;
                FaceConfidencePanel.Visibility = Visibility.Collapsed;

            }


            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
            {
                FingerQualityPanel.Visibility = Visibility.Visible;
            }
            else
            {
                FingerQualityPanel.Visibility = Visibility.Collapsed;
            }


            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris))
            {
                IrisQualityPanel.Visibility = Visibility.Visible;
            }
            else
            {
                IrisQualityPanel.Visibility = Visibility.Collapsed;
            }
            InitComboBoxLivenessMode();
            InitComboBoxFaceImageSize();
            DataContext = this;
            CultureInfos = new ObservableCollection<CultureInfo>(Helper.GetAvailableCultures());
            // Selects the culture whose Name equals the saved GuiLanguage. If none matches,
            // nothing is selected; if several match, the last one wins.
            foreach (var cultureInfo in CultureInfos)
            {
                if (cultureInfo.Name == NCheckBioAttendance.Properties.Settings.Default.GuiLanguage)
                {
                    LanguagesComboBox.SelectedItem = cultureInfo;
                }
            }
            // The week, month and start-time values are assigned before the change handlers below
            // are attached, so filling them here does not mark report settings as changed.
            SetStartDayOfWeek();
            SetStartDayOfmonth();
            StartTimeCntrl.Value = StaticData.TaskStartTime;
            weekStartComboBox.SelectionChanged += weekStartComboBox_SelectionChanged;
            MonthStartComboBox.SelectionChanged += MonthStartComboBox_SelectionChanged;
            StartTimeCntrl.ValueChanged += StartTimeCntrl_ValueChanged;
            ModalityTimeControl.ValueChanged += UpDown_ValueChanged;
            ModalityCountUpDown.ValueChanged += UpDown_ValueChanged;
            LogImagesTimeControl.ValueChanged += LogImagesTimeControl_ValueChanged;
            // The advanced save button is wired here in code, and a click runs SaveAdvanced.
            btnAdvancedSave.Click += (sender, e) => SaveAdvanced();
            Loaded += SettingsPanel_Loaded;
            // Assigning false through the setters disables each section's save button at startup.
            AdminPasswordValueChanged = false;
            WebPasswordValueChanged = false;
            NotificationValueChanged = false;
            MiscValueChanged = false;
            ReportSettingsChanged = false;

            ServerAddressText.Focus();
           
        }

        /// <summary>
        /// Adds one localized string per LivenessMode value in enum order, so an item's index
        /// matches the enum value's position. ResourceManager.GetString returns null for a missing
        /// key. An exception is logged, and the combo box may then be left partly filled.
        /// </summary>
        private void InitComboBoxLivenessMode()
        {
            try
            {
                ComboBoxLivenessMode.Items.Clear();
                foreach (LivenessMode item in Enum.GetValues(typeof(LivenessMode)).Cast<LivenessMode>().ToList())
                {
                    ComboBoxLivenessMode.Items.Add(Module.Utility.Resources.Resources.ResourceManager.GetString(item.ToString()));
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        
        /// <summary>
        /// Adds three fixed entries, so index 0 is Small (224×224), index 1 is Medium (512×512) and
        /// index 2 is Large (1024×1024); each localized size name is followed by its pixel
        /// dimensions in brackets.
        /// </summary>
        public void InitComboBoxFaceImageSize()
        {
            try
            {
                ProfileImageSizeCombobox.Items.Clear();
                ProfileImageSizeCombobox.Items.Add(Module.Utility.Resources.Resources.Small + "[224*224]");
                ProfileImageSizeCombobox.Items.Add(Module.Utility.Resources.Resources.Medium + "[512*512]");
                ProfileImageSizeCombobox.Items.Add(Module.Utility.Resources.Resources.Large + "[1024*1024]");
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        /// <summary>
        /// Offers only days 1 to 28, which exist in every month. Each entry uses a zero-based key
        /// with a two-digit label. For example, i = 8 gives key 8 with label "09", and i = 9 gives
        /// key 9 with label "10".
        /// </summary>
        private void SetStartDayOfmonth()
        {
            try
            {
                MonthStartComboBox.DisplayMemberPath = "Value";
                MonthStartComboBox.SelectedValuePath = "Key";
                var days = new List<KeyValuePair<int, string>>();
                var day = string.Empty;
                for (int i = 0; i < 28; i++)
                {
                    if (i < 9)
                    {
                        day = "0" + (i + 1);
                    }
                    else
                    {
                        day = (i + 1).ToString();
                    }
                    days.Add(new KeyValuePair<int, string>(i, day));
                }
                MonthStartComboBox.ItemsSource = days;
                // The stored day is one-based, so MonthStartDate 5 selects index 4, the entry
                // labelled "05". A value outside 1 to 28 gives an index outside the list.
                MonthStartComboBox.SelectedIndex = (StaticData.MonthStartDate - 1);

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        /// <summary>
        /// Builds one entry per non-empty name in the current culture's DayNames, which lists
        /// Sunday first. Keys count only the names that were added, so with seven names Sunday is
        /// key 0 and Saturday is key 6.
        /// </summary>
        private void SetStartDayOfWeek()
        {
            try
            {
                weekStartComboBox.DisplayMemberPath = "Value";
                weekStartComboBox.SelectedValuePath = "Key";
                var days = new List<KeyValuePair<int, string>>();
                var shortDayNames =  DateTimeFormatInfo.CurrentInfo.DayNames;
                var index = 0;
                foreach (var dayName in shortDayNames)
                {
                    if (!string.IsNullOrEmpty(dayName))
                    {
                        days.Add(new KeyValuePair<int, string>(index, dayName));
                        index++;
                    }                   
                }
                weekStartComboBox.ItemsSource = days;
                // Selects by the integer value of FirstDayOfWeek; for example, 1 selects the
                // second entry, Monday in DayNames order.
                weekStartComboBox.SelectedIndex = (int)StaticData.FirstDayOfWeek;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        /// <summary>
        /// Each report control handler below does the same thing: it marks report settings as
        /// changed and enables btnReportSettings. Because these handlers never clear the flag, the
        /// button stays enabled until code elsewhere disables it.
        /// </summary>
        private void weekStartComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReportSettingsChanged = true;
            btnReportSettings.IsEnabled = true;
        }

        private void MonthStartComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReportSettingsChanged = true;
            btnReportSettings.IsEnabled = true;

        }

        private void StartTimeCntrl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ReportSettingsChanged = true;
            btnReportSettings.IsEnabled = true;
        }

        private void NotCheckedOut_Checked(object sender, RoutedEventArgs e)
        {
            ReportSettingsChanged = true;
            btnReportSettings.IsEnabled = true;
        }

        /// <summary>
        /// Report settings are saved through BtnSaveNotificationSettings, so this button and the
        /// notification save share one routine.
        /// </summary>
        private void btnReportSettings_Click(object sender, RoutedEventArgs e)
        {
            BtnSaveNotificationSettings();
        }
    }
}
