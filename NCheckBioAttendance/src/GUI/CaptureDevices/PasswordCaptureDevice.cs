/*
 * A WPF control that takes attendance logins from three sources: a typed user name and password,
 * keyboard-wedge barcode or RFID scanners read through raw input, and serial-port scanners.
 * InitDevices loads the peripheral registry from the server. Its callback starts a one-second
 * timer that waits until the control's Initialized handler has attached raw input to the main
 * window, then reconciles each registered peripheral once: it raises plugged or unplugged events,
 * starts serial readers and sets per-capability disabled flags, which drive the title and which
 * inputs are shown. Raw keystrokes are buffered per device until Enter or LeftShift, then routed
 * by the peripheral's capability into barcode or RFID events, while the Login button raises the
 * keyboard event. The host answers through SetResults and SetCancellResult, which show a result
 * panel or a self-hiding error, and most UI-touching methods first re-invoke themselves on the
 * dispatcher thread.
 */
namespace NCheckBioAttendance.GUI.CaptureDevices
{
    using Module.Utility.Data;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheckBioAttendance.Util;
    using RawInputProcessor;
    using ServiceUtil;
    using System;
    using System.Collections.Generic;
    using System.Device.Location;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    public partial class PasswordCaptureDevice : UserControl
    {
        #region Event Handling

        /// <summary>
        /// Shared signature for the capture events; the concrete argument type (NKeyboardEventArgs,
        /// NBarcodeEventArgs or NRfidEventArgs) arrives as plain EventArgs, so subscribers must
        /// cast.
        /// </summary>
        public delegate void CaptureCompletedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised by LoginButton_Click with the typed login name and password, only after the
        /// PinPad flag and the empty-name checks pass.
        /// </summary>
        public event CaptureCompletedEventHandler KeyboardCaptureCompleted;

        /// <summary>
        /// Raised by SendLoginNameChangedEvent each time the user name text changes, loses focus or
        /// is set through SetLoginName; the args also carry the current password.
        /// </summary>
        public event CaptureCompletedEventHandler LoginNameChanged;

        /// <summary>
        /// Raised right after BarcodeCaptureCompleted with the same args, and only when
        /// BarcodeCaptureCompleted has a subscriber.
        /// </summary>
        public event CaptureCompletedEventHandler BarcodeChanged;

        /// <summary>
        /// Raised from OnBarcodeScannerInput for both keyboard-wedge scanners (raw input) and
        /// serial scanners (Reader_OnScanCompleted).
        /// </summary>
        public event CaptureCompletedEventHandler BarcodeCaptureCompleted;

        /// <summary>
        /// Raised right after RfidCaptureCompleted with the same args, and only when
        /// RfidCaptureCompleted has a subscriber.
        /// </summary>
        public event CaptureCompletedEventHandler RfidChanged;

        /// <summary>
        /// Raised from OnRfidScannerInput for both keyboard-wedge and serial RFID readers.
        /// </summary>
        public event CaptureCompletedEventHandler RfidCaptureCompleted;

        public delegate void CancelEventLogEventHandler(object sender, NCancelEventLogArgs e);

        /// <summary>
        /// Raised by CancelButton_Click with the InsertedId of the last results passed to
        /// SetResults; the host reports the outcome back through SetCancellResult.
        /// </summary>
        public event CancelEventLogEventHandler CancelEventLog;
        #endregion Event Handling

        #region OnDevicePlugged
        /// <summary>
        /// Raised during the reconciliation in InitTimer_Elapsed for USB peripherals found in the
        /// raw keyboard list with Connected status, and for every serial peripheral whatever its
        /// status.
        /// </summary>
        public event Action<Peripheral> OnDevicePlugged;
        #endregion OnDevicePlugged

        #region OnDeviceUnPlugged
        /// <summary>
        /// Raised for USB peripherals that are absent from the raw keyboard list, have Disconnected
        /// status and are not PinPad devices.
        /// </summary>
        public event Action<Peripheral> OnDeviceUnPlugged;
        #endregion OnDeviceUnPlugged

        #region Property Bindings

        #region PasswordResultEvent

        /// <summary>
        /// Result line for the last successful login: check-in, check-out, the offline "event
        /// recorded" text, or the authentication-success text, as chosen in
        /// AddResultsToResultsPanel.
        /// </summary>
        public static readonly DependencyProperty PasswordResultEventProperty =
            DependencyProperty.Register("PasswordResultEvent", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultEvent
        {
            get { return (string)GetValue(PasswordResultEventProperty); }
            set { SetValue(PasswordResultEventProperty, value); }
        }

        #endregion PasswordResultEvent

        #region PasswordResultUserName

        /// <summary>
        /// User name copied from the successful response in AddResultsToResultsPanel.
        /// </summary>
        public static readonly DependencyProperty PasswordResultUserNameProperty =
            DependencyProperty.Register("PasswordResultUserName", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultUserName
        {
            get { return (string)GetValue(PasswordResultUserNameProperty); }
            set { SetValue(PasswordResultUserNameProperty, value); }
        }

        #endregion PasswordResultUserName

        #region PasswordResultEventTime

        /// <summary>
        /// Response timestamp formatted with the current culture, or the local time now when no
        /// response object is given.
        /// </summary>
        public static readonly DependencyProperty PasswordResultEventTimeProperty =
            DependencyProperty.Register("PasswordResultEventTime", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultEventTime
        {
            get { return (string)GetValue(PasswordResultEventTimeProperty); }
            set { SetValue(PasswordResultEventTimeProperty, value); }
        }

        #endregion PasswordResultEventTime

        #region PasswordResultDay

        /// <summary>
        /// Today's worked total, formatted in AddResultsToResultsPanel with whole days folded into
        /// the hour count.
        /// </summary>
        public static readonly DependencyProperty PasswordResultDayProperty =
            DependencyProperty.Register("PasswordResultDay", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultDay
        {
            get { return (string)GetValue(PasswordResultDayProperty); }
            set { SetValue(PasswordResultDayProperty, value); }
        }

        #endregion PasswordResultDay

        #region PasswordResultWeek

        /// <summary>
        /// This week's worked total, in the same hours/minutes/seconds format as the daily one.
        /// </summary>
        public static readonly DependencyProperty PasswordResultWeekProperty =
            DependencyProperty.Register("PasswordResultWeek", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultWeek
        {
            get { return (string)GetValue(PasswordResultWeekProperty); }
            set { SetValue(PasswordResultWeekProperty, value); }
        }

        #endregion PasswordResultWeek

        #region PasswordResultMonth

        /// <summary>
        /// This month's worked total, in the same format as the daily one.
        /// </summary>
        public static readonly DependencyProperty PasswordResultMonthProperty =
            DependencyProperty.Register("PasswordResultMonth", typeof(string), typeof(PasswordCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string PasswordResultMonth
        {
            get { return (string)GetValue(PasswordResultMonthProperty); }
            set { SetValue(PasswordResultMonthProperty, value); }
        }

        #endregion PasswordResultMonth

        #region PasswordDeviceTitle

        /// <summary>
        /// The field name differs from the registered name; XAML bindings must use
        /// "PasswordDeviceTitle", the name passed to Register.
        /// </summary>
        public static readonly DependencyProperty PasswordDeviceNameProperty = DependencyProperty.Register(
            "PasswordDeviceTitle",
            typeof(string),
            typeof(PasswordCaptureDevice),
            new UIPropertyMetadata(string.Empty));

        public string PasswordDeviceTitle
        {
            get { return (string)GetValue(PasswordDeviceNameProperty); }
            set { SetValue(PasswordDeviceNameProperty, value); }
        }

        #endregion PasswordDeviceTitle

        #region PasswordStatusText

        /// <summary>
        /// The field name differs from the registered name; bindings must use "PasswordStatusText".
        /// </summary>
        public static readonly DependencyProperty PasswordDeviceStatusProperty = DependencyProperty.Register(
            "PasswordStatusText",
            typeof(string),
            typeof(PasswordCaptureDevice),
            new UIPropertyMetadata(string.Empty));

        public string PasswordStatusText
        {
            get { return (string)GetValue(PasswordDeviceStatusProperty); }
            set { SetValue(PasswordDeviceStatusProperty, value); }
        }

        #endregion PasswordStatusText

        #region PasswordErrorText

        /// <summary>
        /// Set by ShowErrorText and cleared three seconds later by HideErrorText;
        /// RefreshScanningLabel hides the scanning label while this text is non-empty.
        /// </summary>
        public static readonly DependencyProperty PasswordErrorTextProperty = DependencyProperty.Register(
            "PasswordErrorText",
            typeof(string),
            typeof(PasswordCaptureDevice),
            new UIPropertyMetadata(string.Empty));

        public string PasswordErrorText
        {
            get { return (string)GetValue(PasswordErrorTextProperty); }
            set { SetValue(PasswordErrorTextProperty, value); }
        }

        #endregion PasswordErrorText

        #region TitleText

        /// <summary>
        /// Built by RefreshTitle from the enabled capabilities, for example "Keyboard / RFID" when
        /// barcode is disabled.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register(
            "TitleText",
            typeof(string),
            typeof(PasswordCaptureDevice),
            new UIPropertyMetadata(string.Empty));

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        #endregion TitleText
        #endregion Property Bindings

        #region Private Variables
        /// <summary>
        /// Lower bound, inclusive, of the virtual-key range OnKeyPressed buffers as scan
        /// characters.
        /// </summary>
        private const int ASCII_CODE_SPACE = 32;
        /// <summary>
        /// Upper bound, exclusive, so keys 32 through 126 are buffered.
        /// </summary>
        private const int ASCII_CODE_DELETE = 127;
        /// <summary>
        /// A device buffer longer than this (151 characters or more) is restarted with the next key
        /// instead of growing.
        /// </summary>
        private const int MAX_USER_NAME_LENGHT = 150;
        /// <summary>
        /// Map type passed to MapVirtualKey; the Win32 value 2 translates a virtual-key code into
        /// its unshifted character.
        /// </summary>
        private const uint MAPV_KEY_CHARACTER_ANSI = 2;

        /// <summary>
        /// Device identity handed in by the constructor and exposed through DeviceId.
        /// </summary>
        private string _deviceId;
        private long _dbId;
        /// <summary>
        /// Idle timer ticking every six seconds; dispatcherTimer_Tick clears the login name once
        /// _invalidateInterval has passed since _lastUpdatedTime.
        /// </summary>
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// One serial reader per peripheral, keyed by the peripheral's HardwareId;
        /// StartSerialReader reuses an entry and StopSerialDevice(s) remove them.
        /// </summary>
        private Dictionary<string, SerialPortReader> _serialReaders = new Dictionary<string, SerialPortReader>();
        /// <summary>
        /// Peripheral registry loaded from the server in InitDevices; it is looked up by
        /// base64-encoded hardware ids.
        /// </summary>
        private HidAndSerialDevices _hidAndSerialdevices;
        /// <summary>
        /// View model taken from DataContext; supplies the user list for profile photos and the
        /// offline-mode flag, and may be null.
        /// </summary>
        private BaseWindowViewModel _ctx;
        /// <summary>
        /// Set when the control unloads or is finalized; tells the init timer to stop without
        /// reconciling.
        /// </summary>
        private bool _unloading;
        /// <summary>
        /// Set once raw input is attached; the init timer reconciles peripherals only after this is
        /// true.
        /// </summary>
        private bool _rowInputInitialized;
        private System.Timers.Timer InitTimer;
        /// <summary>
        /// Seven-second idle limit; with the six-second tick, the name is cleared between about 7
        /// and 13 seconds after the last update, depending on when that update fell relative to the
        /// ticks.
        /// </summary>
        private TimeSpan _invalidateInterval = new TimeSpan(0, 0, 0, 7);
        /// <summary>
        /// Starts at MinValue, so the first idle tick after the timer starts calls SetLoginName,
        /// which does nothing while the name box is already empty.
        /// </summary>
        private DateTime _lastUpdatedTime = DateTime.MinValue;
        /// <summary>
        /// Last results passed to SetResults; CancelButton_Click reads its InsertedId.
        /// </summary>
        private TaskEnrollEventData _data;
        /// <summary>
        /// Per raw-input device buffer of characters typed so far, keyed by the device name;
        /// entries are removed when Enter or LeftShift ends a scan.
        /// </summary>
        private Dictionary<string, string> data = new Dictionary<string, string>();
        private bool _isPasswordFieldFocussed;
        private RawPresentationInput _rawInput;
        /// <summary>
        /// Win32 key-code translation used to turn raw virtual keys into buffered characters.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int MapVirtualKey(int uCode, uint uMapType);

        private Dictionary<string, string> _peripheralCache = new Dictionary<string, string>();
        /// <summary>
        /// The three flags start true so every input is treated as disabled until SetStatusFlags
        /// sees an enabled peripheral of that capability.
        /// </summary>
        private bool _passwdDisabled = true;
        private bool _barcodeDisabled = true;
        private bool _rfidDisabled = true;
        private bool _delayTimer = false;
        #endregion

        #region Public Kayboard Device Properties

        /// <summary>
        /// Keyboard id and database id as given to the constructor.
        /// </summary>
        public string DeviceId { get => _deviceId; set => _deviceId = value; }
        public long DbId { get => _dbId; set => _dbId = value; }
        #endregion Public Kayboard Device Properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keyboardId"></param>
        /// <param name="dbId"></param>
        public PasswordCaptureDevice(string keyboardId, long dbId)
        {
            this.InitializeComponent();
            // Keeps _ctx in step with whatever DataContext is assigned later.
            this.DataContextChanged += this.OnDataContextChanged;
            this.DeviceId = keyboardId;
            this.DbId = dbId;

            // Idle timer is created here but not started; StartPriview or StartCapture start it
            // and StopPriview stops it.
            this._dispatcherTimer = new DispatcherTimer();
            this._dispatcherTimer.Tick += this.dispatcherTimer_Tick;
            this._dispatcherTimer.Interval = new TimeSpan(0, 0, 6);
        }

        /// <summary>
        /// OnDataContextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The "as" cast leaves _ctx null for any other data context type; every use of _ctx
            // checks for null.
            this._ctx = this.DataContext as BaseWindowViewModel;
        }

        /// <summary>
        /// _hidAndSerialdevices_OnInitialized
        /// </summary>
        private void _hidAndSerialdevices_OnInitialized()
        {
            // Called when the registry has loaded; the System.Timers.Timer raises Elapsed on a
            // thread-pool thread every second until InitTimer_Elapsed stops it.
            InitTimer = new System.Timers.Timer(1000);
            InitTimer.Elapsed += InitTimer_Elapsed;
            InitTimer.AutoReset = true;
            InitTimer.Enabled = true;
        }

        private void InitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped in the same tick in which raw input is found ready, so the
                // reconciliation below runs once; when unloading it is stopped and nothing else
                // happens.
                if (_unloading || _rowInputInitialized)
                {
                    if (InitTimer != null)
                        InitTimer.Stop();
                }
                if (_unloading)
                    return;

                if (this._rowInputInitialized)
                {
                    // Walks every registered peripheral and handles it by its communication
                    // interface.
                    foreach (var item in _hidAndSerialdevices.GetAll())
                    {
                        if (item.CommInterface == CommunicationType.Usb)
                        {
                            bool _found = false;
                            // Registry hardware ids are stored base64-encoded, while raw input
                            // reports plain device names, so the id is decoded before comparing.
                            string _hardwareId = DeviceHelper.GetBase64DecodedDeviceId(item.HardwareId);
                            foreach (var kvItem in _rawInput.KeyboardDriver.DeviceList)
                            {
                                if (kvItem.Value.Name.Equals(_hardwareId))
                                {
                                    _found = true;
                                    if (item.Status == PeripheralStatus.Connected)
                                    {
                                        this.OnDevicePlugged(item);
                                    }
                                    break;
                                }
                            }
                            // PinPad peripherals are never reported as unplugged, even when absent
                            // and marked Disconnected.
                            if (!_found && item.Status == PeripheralStatus.Disconnected && item.Capability != IdentificationType.PinPad)
                            {
                                this.OnDeviceUnPlugged(item);
                            }
                        }
                        else if (item.CommInterface == CommunicationType.Serial)
                        {
                            // Serial peripherals are reported as plugged without any presence
                            // check; a reader is started only for enabled ones.
                            this.OnDevicePlugged(item);
                            if (!item.Disabled)
                            {
                                StartSerialReader(item);
                            }
                        }

                        // Flags are updated for each peripheral in turn, so when several
                        // peripherals share a capability, the last one in GetAll order decides
                        // that capability's flag.
                        this.SetStatusFlags(item);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// StartSerialReader
        /// </summary>
        /// <param name="knownDevice"></param>
        private void StartSerialReader(Peripheral knownDevice)
        {
            // An existing reader for this hardware id is restarted rather than replaced, so its
            // scan handler is not subscribed twice.
            if (_serialReaders.ContainsKey(knownDevice.HardwareId) == true)
            {
                var reader = _serialReaders[knownDevice.HardwareId];
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"Starting existing serial reader on COM{reader.AttachedPeripheral.CurrentMediaFormatId}"
                    + $"stop bits{reader.AttachedPeripheral.StopBits}");
                reader.StartDevice();
            }
            else
            {
                // A new reader has its scan handler and peripheral set, and is stored before it
                // starts so StopSerialDevice can find it later.
                var serialPort = new SerialPortReader();
                serialPort.OnScanCompleted += this.Reader_OnScanCompleted;
                serialPort.AttachedPeripheral = knownDevice;
                this._serialReaders.Add(knownDevice.HardwareId, serialPort);
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"Starting new serial reader on COM{serialPort.AttachedPeripheral.CurrentMediaFormatId}"
                    + $"stop bits{serialPort.AttachedPeripheral.StopBits}");
                serialPort.StartDevice();
            }
        }

        /// <summary>
        /// StopSerialDevice
        /// </summary>
        /// <param name="knownDevice"></param>
        private void StopSerialDevice(Peripheral knownDevice)
        {
            // Stops and forgets one peripheral's reader; does nothing when no reader is stored for
            // that id.
            if (_serialReaders.ContainsKey(knownDevice.HardwareId) == true)
            {
                _serialReaders[knownDevice.HardwareId].StopDevice();
                _serialReaders.Remove(knownDevice.HardwareId);
            }
        }

        /// <summary>
        /// StopSerialDevices
        /// </summary>
        private void StopSerialDevices()
        {
            // Stops every reader and empties the dictionary, so the next StartSerialReader call
            // builds fresh readers.
            foreach (SerialPortReader reader in _serialReaders.Values)
            {
                reader.StopDevice();
            }
            _serialReaders.Clear();
        }

        /// <summary>
        /// _this_Initialized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _this_Initialized(object sender, EventArgs e)
        {
            // Raw input is attached when the control is initialized; this sets the flag the init
            // timer waits for.
            this.StartWndProcHandler();
        }

        /// <summary>
        /// InitDevices
        /// </summary>
        public void InitDevices()
        {
            // The OnInitialized handler is attached before InitializeFromServer runs, so the
            // callback is in place when the load completes.
            _hidAndSerialdevices = new HidAndSerialDevices();
            _hidAndSerialdevices.OnInitialized += this._hidAndSerialdevices_OnInitialized;
            _hidAndSerialdevices.InitializeFromServer();
        }

        /// <summary>
        /// _this_Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _this_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // _unloading is set first so a pending init-timer tick stops and returns; the key
                // handler is detached before raw input is disposed.
                this._unloading = true;
                this._rawInput.KeyPressed -= this.OnKeyPressed;
                this._rawInput.Dispose();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// StartWndProcHandler
        /// </summary>
        private void StartWndProcHandler()
        {
            // get the window handle of the current
            Window activeWindow = Application.Current.MainWindow;

            // Attach the current window and capture keypressed event.
            this._rawInput = new RawPresentationInput(activeWindow, RawInputCaptureMode.ForegroundAndBackground);
            // The capture mode delivers keys from all keyboards to OnKeyPressed even while the
            // main window is in the background.
            this._rawInput.KeyPressed += this.OnKeyPressed;
            // Set only after the handler is hooked, so the init timer never reconciles against
            // unattached raw input.
            this._rowInputInitialized = true;
        }

        /// <summary>
        /// dispatcherTimer_Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // After the idle limit, the name is reset through SetLoginName with an offline
                // empty user, which also switches the button to the check-in text and raises
                // LoginNameChanged.
                if (DateTime.Now - this._lastUpdatedTime > this._invalidateInterval)
                {
                    this.SetLoginName(new ActiveUserView { IsOnline = false, LoginName = string.Empty });
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// PasswordCaptureDevice
        /// </summary>
        ~PasswordCaptureDevice()
        {
            // The finalizer stops the idle timer and all serial readers, then marks the control as
            // unloading for the init timer.
            try
            {
                this._dispatcherTimer.Stop();
                StopSerialDevices();
                _unloading = true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// SetLoginName
        /// </summary>
        /// <param name="userInfo"></param>
        public void SetLoginName(ActiveUserView userInfo)
        {
            // Callers may be on any thread; the call is re-run synchronously on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<ActiveUserView>(this.SetLoginName), userInfo);
                return;
            }

            // An unchanged name returns early, so focus, the idle timestamp and the button text
            // stay as they are and no LoginNameChanged event is raised.
            if (this.UserNameTextBox.Text.Equals(userInfo.LoginName))
            {
                return;
            }

            this.UserNameTextBox.Text = userInfo.LoginName;
            // The password box takes focus so the user can type the password right after the name
            // is filled in.
            this.PasswordTextBox.Focus();         
            // Refreshes the idle clock so the name stays for at least seven seconds.
            this._lastUpdatedTime = DateTime.Now;            

            // An online user is offered check-out, anyone else check-in.
            if (userInfo.IsOnline)
            {
                this.SetLoginButtonText(Module.Utility.Resources.Resources.CheckOut);
            }
            else
            {
                this.SetLoginButtonText(Module.Utility.Resources.Resources.CheckIn);
            }
            this.SendLoginNameChangedEvent();
        }

        /// <summary>
        /// SetLoginButtonText
        /// </summary>
        /// <param name="loginText"></param>
        public void SetLoginButtonText(string loginText)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(SetLoginButtonText), loginText);
                return;
            }
            this.LoginButton.Content = loginText;
        }

        /// <summary>
        /// SetResults
        /// </summary>
        /// <param name="taskEnrollEventData"></param>
        public void SetResults(TaskEnrollEventData taskEnrollEventData)
        {
            // Kept for CancelButton_Click, which needs the inserted event log id.
            this._data = taskEnrollEventData;
            var userStatus = string.Empty;

            // Each failure status maps to a message shown through ShowErrorText; only
            // VerificationFailed and WaitingForPair also clear the password, and statuses not
            // listed fall back to the generic incorrect-credentials text.
            switch (taskEnrollEventData.Status)
            {
                case TaskEnrollmentStatusCode.VerificationFailed:
                    userStatus = Module.Utility.Resources.Resources.InvalidCredentials;
                    this.ClearPassword();
                    break;
                case TaskEnrollmentStatusCode.TasksNotFound:
                    userStatus = Module.Utility.Resources.Resources.NoShiftForUser;
                    break;
                case TaskEnrollmentStatusCode.DeviceNotActivated:
                    userStatus = Module.Utility.Resources.Resources.DeviceDisabled;
                    break;
                case TaskEnrollmentStatusCode.LocationRestricted:
                    userStatus = Module.Utility.Resources.Resources.LocRestricted;
                    break;
                case TaskEnrollmentStatusCode.RestrictedTimestamp:
                    userStatus = Module.Utility.Resources.Resources.TimeIsRestrictedForUser;
                    break;
                case TaskEnrollmentStatusCode.UserBlocked:
                    userStatus = Module.Utility.Resources.Resources.UserBlocked;
                    break;
                case TaskEnrollmentStatusCode.CheckInRestricted:
                    userStatus = Module.Utility.Resources.Resources.CheckInRestricted;
                    break;
                case TaskEnrollmentStatusCode.CheckOutRestricted:
                    userStatus = Module.Utility.Resources.Resources.CheckOutRestricted;
                    break;
                case TaskEnrollmentStatusCode.PasswordLoginDisabled:
                    userStatus = Module.Utility.Resources.Resources.PasswdLoginDisabled;
                    break;
                case TaskEnrollmentStatusCode.WaitingForPair:
                    userStatus = Module.Utility.Resources.Resources.WatingForPair;
                    this.ClearPassword();
                    break;
                case TaskEnrollmentStatusCode.UserBlockedFromDevice:
                    userStatus = Module.Utility.Resources.Resources.UsrBlockedFromDevice;
                    break;
                case TaskEnrollmentStatusCode.Success:
                    this.AddResultsToResultsPanel(taskEnrollEventData);
                    this.ShowResult();
                    // Each success gets its own one-shot timer; after DisplayTimeout seconds
                    // DisplayComplated hides the panel, stops this timer and re-enables login.
                    var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Properties.Settings.Default.DisplayTimeout) };
                    dispatcherTimer.Tick += this.DisplayComplated;
                    dispatcherTimer.Start();
                    break;
                default:
                    userStatus = Module.Utility.Resources.Resources.UsernameorPasswordisIncorrect;
                    break;
            }

            // Success leaves userStatus empty, so this branch is skipped and the login button is
            // re-enabled later by DisplayComplated instead.
            if (!string.IsNullOrEmpty(userStatus))
            {
                this.EnableLoginButton();
                this.ShowErrorText(userStatus);
            }
        }

        /// <summary>
        /// EnableLoginButton
        /// </summary>
        private void EnableLoginButton()
        {
            // Re-runs on the UI thread when called from another thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(EnableLoginButton));
                return;
            }
            this.LoginButton.IsEnabled = true;
        }

        /// <summary>
        /// ClearPassword
        /// </summary>
        private void ClearPassword()
        {
            // Re-runs on the UI thread when called from another thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(this.ClearPassword));
                return;
            }

            this.PasswordTextBox.Password = string.Empty;
        }

        /// <summary>
        /// AddResultsToResultsPanel
        /// </summary>
        /// <param name="response"></param>
        private void AddResultsToResultsPanel(TaskEnrollEventData response)
        {
            // The whole update runs synchronously on the UI thread through Dispatcher.Invoke, so
            // the caller's thread does not matter.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Plays the system asterisk sound only when the BeepOnResults setting is on.
                if (Properties.Settings.Default.BeepOnResults)
                {
                    System.Media.SystemSounds.Asterisk.Play();
                }

                // Resets the form for the next person: clears the error, name and password,
                // focuses the name box and restores the Login caption.
                this.PasswordErrorText = string.Empty;
                this.UserNameTextBox.Text = string.Empty;
                this.PasswordTextBox.Password = string.Empty;
                this.UserNameTextBox.Focus();
                this.SetLoginButtonText(Module.Utility.Resources.Resources.Login);

                // The photo comes from the user in _ctx.UserList with the response's UserId; with
                // no context, no matching user or no photo, the default image is shown instead.
                ImageSource profileImage = null;
                if (this._ctx != null)
                {
                    var user = this._ctx.UserList.FirstOrDefault(x => x.UserId == response.UserId);
                    if (user != null && user.Photo != null)
                    {
                        profileImage = Module.Utility.Converters.ByteImageConverter.ByteToImage(user.Photo);
                    }
                }
                if (profileImage != null)
                {
                    this.imgProfile.Visibility = Visibility.Visible;
                    this.imgDefaultProfile.Visibility = Visibility.Hidden;
                    this.imgProfile.Source = profileImage;
                }
                else
                {
                    this.imgProfile.Visibility = Visibility.Hidden;
                    this.imgDefaultProfile.Visibility = Visibility.Visible;
                }

                if (response != null)
                {
                    this.PasswordResultEventTime = response.TimeStamp.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    this.PasswordResultUserName = response.UserName;
                    // Offline mode shows "event recorded" whatever the first event is; online,
                    // EventId 1 shows check-in and 2 check-out, and any other id leaves the
                    // previous text in place.
                    if (response.Events != null && response.Events.Count > 0)
                    {
                        if (this._ctx != null && this._ctx.IsOfflineMode)
                        {
                            this.PasswordResultEvent = Module.Utility.Resources.Resources.EventRecorded;
                        }
                        else if (response.Events[0].EventId == 1)
                        {
                            this.PasswordResultEvent = Module.Utility.Resources.Resources.CheckIn;
                        }
                        else if (response.Events[0].EventId == 2)
                        {
                            this.PasswordResultEvent = Module.Utility.Resources.Resources.CheckOut;
                        }
                    }
                    else
                    {
                        // With no events the line is the authentication-success text followed by a
                        // space.
                        this.PasswordResultEvent = Module.Utility.Resources.Resources.AuthenticationSuccessTo + " ";
                    }

                }
                else
                {
                    // Without a response only the time is set, to the local time now.
                    this.PasswordResultEventTime = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

                // Time Separator Beginning
                string sTimeseParator1 = ":";
                try
                {
                    // Uses the current culture's time separator, keeping ":" if reading it throws.
                    sTimeseParator1 = System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }
                // Time Separator Ending

                if (response.DailyWork != null)
                {
                    // The work-details title and all three totals are shown only when DailyWork
                    // has a value, and hidden together otherwise.
                    this.txtWorkDetailsTitle.Visibility = Visibility.Visible;
                    this.lblDay.Visibility = Visibility.Visible;
                    this.lblWeek.Visibility = Visibility.Visible;
                    this.lblMonth.Visibility = Visibility.Visible;

                    var daily = (TimeSpan)response.DailyWork;
                    var weekly = (TimeSpan)response.WeeklyWork;
                    var monthly = (TimeSpan)response.MonthlyWork;
                    // Days are folded into hours: a daily total of 1 day, 2 h, 5 min, 9 s with ":"
                    // as separator gives "Today : 26h: 5min: 9s", where "Today" is the localized
                    // resource text.
                    this.PasswordResultDay = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Module.Utility.Resources.Resources.Today, daily.Days * 24 + daily.Hours, sTimeseParator1, daily.Minutes, sTimeseParator1, daily.Seconds);
                    this.PasswordResultWeek = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Module.Utility.Resources.Resources.ThisWeek, weekly.Days * 24 + weekly.Hours, sTimeseParator1, weekly.Minutes, sTimeseParator1, weekly.Seconds);
                    this.PasswordResultMonth = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Module.Utility.Resources.Resources.ThisMonth, monthly.Days * 24 + monthly.Hours, sTimeseParator1, monthly.Minutes, sTimeseParator1, monthly.Seconds);
                }
                else
                {
                    this.txtWorkDetailsTitle.Visibility = Visibility.Hidden;
                    this.lblDay.Visibility = Visibility.Hidden;
                    this.lblWeek.Visibility = Visibility.Hidden;
                    this.lblMonth.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// ShowResult
        /// </summary>
        private void ShowResult()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Swaps the preview for the result grid until HideResult reverses it.
                this.InfoGrid.Visibility = Visibility.Visible;
                this.PriviewBox.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// DisplayComplated()
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayComplated(object sender, EventArgs e)
        {
            // Runs on the UI thread as a DispatcherTimer tick; the timer is detached and stopped
            // so it fires only once.
            var senderDispatcherTimerTimer = (DispatcherTimer)sender;
            senderDispatcherTimerTimer.Tick -= this.DisplayComplated;
            senderDispatcherTimerTimer.Stop();
            this.HideResult();
            // Login is re-enabled only after the result display time has passed.
            this.LoginButton.IsEnabled = true;
        }

        /// <summary>
        /// HideResult
        /// </summary>
        private void HideResult()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Restores the preview and resets the cancel button, whose caption and enabled
                // state SetCancellResult may have changed, then puts focus in the password box.
                this.InfoGrid.Visibility = Visibility.Hidden;
                this.CancelButton.Content = Module.Utility.Resources.Resources.CancelNoUnderscore;
                this.CancelButton.IsEnabled = true;
                this.PriviewBox.Visibility = Visibility.Visible;
                this.PasswordTextBox.Focus();
            }));
        }

        /// <summary>
        /// StopPriview
        /// </summary>
        public void StopPriview()
        {
            try
            {
                // Re-runs on the UI thread when called from another thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(this.StopPriview));
                    return;
                }
                // Clears both fields, stops the idle timer and stops and discards all serial
                // readers; raw input stays attached.
                this.PasswordTextBox.Password = string.Empty;
                this.UserNameTextBox.Text = string.Empty;
                this._dispatcherTimer.Stop();
                StopSerialDevices();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// StartPriview
        /// </summary>
        public void StartPriview()
        {
            try
            {
                // Re-runs on the UI thread when called from another thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(this.StartPriview));
                    return;
                }
                // Only the idle timer is started; serial readers stopped by StopPriview are not
                // restarted here.
                this._dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// StartCapture
        /// </summary>
        public void StartCapture()
        {
            try
            {
                // Re-runs on the UI thread when called from another thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(this.StartCapture));
                    return;
                }
                // Same effect as StartPriview: starts only the idle-name timer.
                this._dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// HideErrorText
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideErrorText(object sender, EventArgs e)
        {
            // Clearing the error lets RefreshScanningLabel show the scanning label again when
            // password login is disabled.
            this.PasswordErrorText = string.Empty;
            this.RefreshScanningLabel();

            // The sender is the one-shot timer made by ShowErrorText; it is stopped and detached
            // so it fires once.
            var senderDispatcherTimer = (DispatcherTimer)sender;
            senderDispatcherTimer.Stop();
            senderDispatcherTimer.Tick -= this.HideErrorText;
        }

        /// <summary>
        /// ShowErrorText
        /// </summary>
        /// <param name="errorText"></param>
        private void ShowErrorText(string errorText)
        {
            // Re-runs on the UI thread when called from another thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(ShowErrorText), errorText);
                return;
            }
            this.PasswordErrorText = errorText;
            LoginButton.IsEnabled = true;

            // Each call starts its own three-second timer, so with two errors shown less than
            // three seconds apart, the first timer's tick clears whatever text is showing at that
            // moment.
            var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            dispatcherTimer.Tick += this.HideErrorText;
            dispatcherTimer.Start();
            this.RefreshScanningLabel();
        }
        #endregion Public Methods
        #region Ui Event Handling

        /// <summary>
        /// UserNameTextBox_LostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the name box reports the name and restarts the idle clock.
            this.SendLoginNameChangedEvent();
            this._lastUpdatedTime = DateTime.Now;
        }

        /// <summary>
        /// SendLoginNameChangedEvent
        /// </summary>
        private void SendLoginNameChangedEvent()
        {
            try
            {
                // The event carries the password as currently typed along with the name.
                var keyboardLogin = new NKeyboardLoginInformation { LoginName = this.UserNameTextBox.Text, Password = this.PasswordTextBox.Password };
                var keyboardEventArgs = new NKeyboardEventArgs { KeyboardLogin = keyboardLogin };
                if (this.LoginNameChanged != null)
                {
                    this.LoginNameChanged(this, keyboardEventArgs);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// UserNameTextBox_OnTextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserNameTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit drops the check-in or check-out caption back to Login and restarts the idle
            // clock, so the name is not cleared while it is being typed.
            this.SetLoginButtonText(Module.Utility.Resources.Resources.Login);
            this._lastUpdatedTime = DateTime.Now;
            this.SendLoginNameChangedEvent();
        }

        /// <summary>
        /// LoginButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Password login is refused while no enabled PinPad peripheral has been seen.
            if (this._passwdDisabled)
            {
                this.ShowErrorText(Module.Utility.Resources.Resources.DeviceDisabled);
                return;
            }
            // An empty name shows an error and returns focus to the name box; an empty password is
            // passed through.
            if (string.IsNullOrEmpty(this.UserNameTextBox.Text))
            {
                this.ShowErrorText(Module.Utility.Resources.Resources.PleaseEnterLoginName);
                this.UserNameTextBox.Focus();
                return;
            }

            var keyboardLogin = new NKeyboardLoginInformation { LoginName = this.UserNameTextBox.Text, Password = this.PasswordTextBox.Password };
            var keyboardEventArgs = new NKeyboardEventArgs { KeyboardLogin = keyboardLogin };

            this.KeyboardCaptureCompleted(this, keyboardEventArgs);
        }
        /// <summary>
        /// OnKeyPressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            try
            {
                // Raw input reports the plain device name, while the registry is keyed by its
                // base64 form.
                string _hardwareId = DeviceHelper.GetBase64EncodedDeviceId(e.Device.Name);                
                bool _deviceIsRegisteresd = _hidAndSerialdevices.HasKey(_hardwareId);

                if (e.KeyPressState == KeyPressState.Down)
                {
                    string sofar;
                    // Enter or LeftShift ends a scan; for LeftShift the last buffered character is
                    // dropped, so a buffer of "AB12" ends as "AB1".
                    if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.LeftShift)
                    {
                        // A buffer entry always holds at least one character, so removing the last
                        // one never goes below an empty string; an empty result is discarded
                        // without being dispatched.
                        if (this.data.TryGetValue(e.Device.Name, out sofar))
                        {
                            this.data.Remove(e.Device.Name);
                            if (e.Key == System.Windows.Input.Key.LeftShift)
                                sofar = sofar.Remove(sofar.Length - 1, 1);
                            if (!string.IsNullOrEmpty(sofar))
                            {
                                // The key is swallowed only when the buffered text came from a
                                // registered peripheral.
                                if (this.OnDeviceCaptureComplete(sofar, e.Device))
                                {
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                    else if (e.VirtualKey >= ASCII_CODE_SPACE && e.VirtualKey < ASCII_CODE_DELETE)
                    {
                        // Printable virtual keys 32 to 126 are translated to their unshifted
                        // character and appended to that device's buffer; every keyboard is
                        // buffered this way, registered or not.
                        if (this.data.TryGetValue(e.Device.Name, out sofar))
                        {
                            // A buffer that has grown past 150 characters restarts with the new
                            // character, so 151 buffered characters plus one key give a
                            // one-character buffer.
                            if (this.data[e.Device.Name].Length > MAX_USER_NAME_LENGHT)
                            {
                                this.data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, MAPV_KEY_CHARACTER_ANSI)).ToString();
                            }
                            else
                            {
                                this.data[e.Device.Name] += ((char)MapVirtualKey(e.VirtualKey, MAPV_KEY_CHARACTER_ANSI)).ToString();
                            }
                        }
                        else
                        {
                            this.data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, MAPV_KEY_CHARACTER_ANSI)).ToString();
                        }
                    }
                }
                // Every key event from a registered peripheral is marked handled, key-ups and
                // non-printables included, so scanner input does not reach the focused text boxes.
                if (_deviceIsRegisteresd)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// OnDeviceCaptureComplete
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        private bool OnDeviceCaptureComplete(string value, RawKeyboardDevice device)
        {
            try
            {
                // Returns true for any registered peripheral, even a disabled one or one whose
                // capability is neither RFID nor barcode, and false for unknown devices or when
                // the lookup throws.
                string _hardwareId = DeviceHelper.GetBase64EncodedDeviceId(device.Name);
                var knownDevice = this._hidAndSerialdevices.GetPeripheralByHardwareId(_hardwareId);

                if (knownDevice != null)
                {
                    if (!knownDevice.Disabled)
                    {
                        switch (knownDevice.Capability)
                        {
                            case IdentificationType.RfidTag:
                                this.OnRfidScannerInput(value, knownDevice);
                                break;
                            case IdentificationType.Barcode:
                                this.OnBarcodeScannerInput(value, knownDevice);
                                break;
                        }
                    }
                    else
                    {
                        // A disabled scanner's input is dropped and reported as a disabled device.
                        this.ShowErrorText(Module.Utility.Resources.Resources.DeviceDisabled);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Reader_OnScanCompleted
        /// </summary>
        /// <param name="peripheral"></param>
        /// <param name="scanCode"></param>
        private void Reader_OnScanCompleted(Peripheral peripheral, string scanCode)
        {
            try
            {
                // Serial scans go to the same RFID and barcode handlers as keyboard-wedge scans;
                // other capabilities are ignored.
                if (peripheral.Capability == IdentificationType.RfidTag)
                {
                    this.OnRfidScannerInput(scanCode, peripheral);
                }
                else if (peripheral.Capability == IdentificationType.Barcode)
                {
                    this.OnBarcodeScannerInput(scanCode, peripheral);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// OnBarcodeScannerInput
        /// </summary>
        /// <param name="value"></param>
        private void OnBarcodeScannerInput(string value, Peripheral p)
        {
            try
            {
                // Nothing is raised when BarcodeCaptureCompleted has no subscriber, not even
                // BarcodeChanged.
                if (this.BarcodeCaptureCompleted != null)
                {
                    // The args carry the scanned text, the peripheral's database id and its stored
                    // hardware id.
                    var barcodeLogin = new NBarcodeLoginInformation { Id = value, DbId = p.PeripheralId, HardwareId = p.HardwareId };
                    var barcodeEventArgs = new NBarcodeEventArgs { BarcodeLogin = barcodeLogin };
                    this.BarcodeCaptureCompleted(this, barcodeEventArgs);
                    this.SendBarcodeChangedEvent(barcodeEventArgs);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// SendBarcodeChangedEvent
        /// </summary>
        /// <param name="args"></param>
        private void SendBarcodeChangedEvent(NBarcodeEventArgs args)
        {
            try
            {
                if (this.BarcodeChanged != null)
                {
                    this.BarcodeChanged(this, args);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// OnRfidScannerInput
        /// </summary>
        /// <param name="value"></param>
        private void OnRfidScannerInput(string value, Peripheral p)
        {
            try
            {
                // Nothing is raised when RfidCaptureCompleted has no subscriber, not even
                // RfidChanged.
                if (this.RfidCaptureCompleted != null)
                {
                    // The args carry the scanned tag text, the peripheral's database id and its
                    // stored hardware id.
                    var rfidLogin = new RfidLoginInformation { Id = value, DbId = p.PeripheralId, HardwareId = p.HardwareId };
                    var rfidEventArgs = new NRfidEventArgs { RfidLogin = rfidLogin };
                    this.RfidCaptureCompleted(this, rfidEventArgs);
                    this.SendRfidChangedEvent(rfidEventArgs);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// SendRfidChangedEvent
        /// </summary>
        /// <param name="args"></param>
        private void SendRfidChangedEvent(NRfidEventArgs args)
        {
            try
            {
                if (this.RfidChanged != null)
                {
                    this.RfidChanged(this, args);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// PasswordTextBox_GotFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Tracks whether the password box currently has focus.
            this._isPasswordFieldFocussed = true;
        }

        /// <summary>
        /// PasswordTextBox_LostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this._isPasswordFieldFocussed = false;
        }

        /// <summary>
        /// UpdatePeripheral
        /// </summary>
        /// <param name="value"></param>
        internal void UpdatePeripheral(Peripheral value)
        {
            try
            {
                // Stores the changed peripheral in the registry, then starts or stops its serial
                // reader according to its Disabled state.
                _hidAndSerialdevices.PutPeripheral(value);
                if (value.CommInterface == CommunicationType.Serial)
                {
                    if (value.Disabled)
                    {
                        StopSerialDevice(value);
                    }
                    else
                    {
                        StartSerialReader(value);
                    }
                }
                // The control is hidden only when password, barcode and RFID are all disabled;
                // with, say, just barcode enabled it stays visible and shows the scanning label.
                this.SetStatusFlags(value);
                if (_passwdDisabled && _barcodeDisabled && _rfidDisabled)
                {
                    this.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// SetStatusFlags
        /// </summary>
        /// <param name="value"></param>
        private void SetStatusFlags(Peripheral value)
        {
            // Sets the flag of this peripheral's capability to match its Disabled state; other
            // capabilities leave all flags unchanged but still refresh the title and the inputs.
            if (value.Disabled)
            {
                switch (value.Capability)
                {
                    case IdentificationType.RfidTag:
                        this._rfidDisabled = true;
                        break;
                    case IdentificationType.PinPad:
                        this._passwdDisabled = true;
                        break;
                    case IdentificationType.Barcode:
                        this._barcodeDisabled = true;
                        break;
                }
            }
            else
            {
                switch (value.Capability)
                {
                    case IdentificationType.RfidTag:
                        this._rfidDisabled = false;
                        break;
                    case IdentificationType.PinPad:
                        this._passwdDisabled = false;
                        break;
                    case IdentificationType.Barcode:
                        this._barcodeDisabled = false;
                        break;
                }
            }
            this.RefreshTitle();
            this.RefreshScanningLabel();
        }

        /// <summary>
        /// RefreshScanningLabel
        /// </summary>
        private void RefreshScanningLabel()
        {
            // Re-runs on the UI thread when called from another thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(RefreshScanningLabel));
                return;
            }
            try
            {
                // With password login disabled the form is hidden and the scanning label is shown,
                // unless an error text is visible, in which case the error takes its place.
                if (_passwdDisabled)
                {
                    this.UserNameTextBox.Visibility = Visibility.Hidden;
                    this.PasswordTextBox.Visibility = Visibility.Hidden;
                    this.LoginButton.Visibility = Visibility.Hidden;
                    if (string.IsNullOrEmpty(this.PasswordErrorText))
                    {
                        this.ScanningLabel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.ScanningLabel.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    this.UserNameTextBox.Visibility = Visibility.Visible;
                    this.PasswordTextBox.Visibility = Visibility.Visible;
                    this.LoginButton.Visibility = Visibility.Visible;
                    this.ScanningLabel.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling needs stored results and a subscriber; the host answers through
                // SetCancellResult.
                if (this._data != null && this.CancelEventLog != null)
                {
                    this._delayTimer = true;
                    this.CancelEventLog(this, new NCancelEventLogArgs { EventLogId = this._data.InsertedId });
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        public void SetCancellResult(bool isCancelled)
        {
            // From another thread the call is re-run on the UI thread with a two-second dispatcher
            // timeout.
            if (!this.Dispatcher.CheckAccess())
            {
                TimeSpan time = new TimeSpan(0, 0, 2);
                this.Dispatcher.Invoke(new Action<bool>(this.SetCancellResult), time, new object[] { isCancelled });
                return;
            }
            try
            {                
                // A successful cancel shows "Deleted" and disables the button; a failure shows the
                // failure text and leaves the button enabled for another try, and HideResult
                // resets both later.
                if (isCancelled)
                {
                    this.CancelButton.Content = Module.Utility.Resources.Resources.Deleted;
                    this.CancelButton.IsEnabled = false;
                }
                else
                {
                    this.CancelButton.Content = Module.Utility.Resources.Resources.OperationFailed;
                }
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            
        }

        #endregion UI  Event Handling

        /// <summary>
        /// RefreshTitle
        /// </summary>
        private void RefreshTitle()
        {
            try
            {
                // Re-runs on the UI thread when called from another thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(RefreshTitle));
                    return;
                }

                // Joins the enabled capabilities with " / " in a fixed order: keyboard, barcode,
                // RFID; with all three enabled the title is "Keyboard / Barcode / RFID", with none
                // it is empty.
                var deviceTitleText = string.Empty;
                if (!_passwdDisabled)
                {
                    deviceTitleText += Module.Utility.Resources.Resources.Keyboard;
                }
                if (!_barcodeDisabled)
                {
                    if (deviceTitleText.Length > 0)
                    {
                        deviceTitleText += " / ";
                    }
                    deviceTitleText += Module.Utility.Resources.Resources.Barcode;
                }
                if (!_rfidDisabled)
                {
                    if (deviceTitleText.Length > 0)
                    {
                        deviceTitleText += " / ";
                    }
                    deviceTitleText += Module.Utility.Resources.Resources.RFID;
                }
                this.TitleText = deviceTitleText;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
