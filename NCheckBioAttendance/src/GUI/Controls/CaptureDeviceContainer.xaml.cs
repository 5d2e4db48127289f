using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Shared;
using Module.Utility.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Neurotec.Images;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheckBioAttendance.GUI.CaptureDevices;
using NCheckBioAttendance.Util;
using System.Text;
using NCheck.Core;
using NCheck.Core.Util;
using NCheckBioAttendance.Properties;
using NCheck.Infastructure.Util;
using Uri = System.Uri;
using UriKind = System.UriKind;
using System.Windows.Forms;
using Neurotec.IO;
using Timer = System.Windows.Forms.Timer;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for CaptureDeviceContainer.xaml
    /// </summary>
    public partial class CaptureDeviceContainer
    {
        #region Private Fields

        /// <summary>
        /// Mask built from a raw integer. GetDeviceCapability maps a device to Fp when its type
        /// shares any bit with this mask, but only after the camera and iris checks have failed,
        /// and UpdatePeripheralStatus counts devices sharing a bit with it as available finger
        /// devices.
        /// </summary>
        private const NDeviceType FingerDeviceTypes = (NDeviceType)14;

        /// <summary>
        /// View model taken from DataContext by OnDataContextChanged; it is null until a
        /// BaseWindowViewModel is assigned. It supplies AdminMode and LoadingDevices to the start
        /// guards, and the capture handlers read its IsOfflineMode when their submission task runs,
        /// not at the moment of capture.
        /// </summary>
        private BaseWindowViewModel _ctx;
        /// <summary>
        /// Start gate read by UpdateDevices and StartAllDevicesIfEnabled. Each idle timer tick sets
        /// it back to true, the idle shutdown sets it to false, and RefreshButton_OnClick sets it
        /// to true again before restarting.
        /// </summary>
        private bool canStartDevices = true;
        /// <summary>
        /// WMI watchers for creation and deletion of Win32_PnPEntity instances.
        /// ToggleHidSubscription creates each one only while it is null, and StopHidSubscriptions
        /// stops, disposes and nulls both, so null means not subscribed.
        /// </summary>
        private ManagementEventWatcher pluggedWatcher;
        private ManagementEventWatcher unPluggedWatcher;

        /// <summary>
        /// Shared SDK device manager captured from BaseWindow on load. Its Devices collection is
        /// the list of attached cameras and scanners: StartDevice refuses a biometric peripheral
        /// whose decoded id is not in it, and UpdatePeripheralStatus counts it for the labels. Code
        /// that touches it before UserControl_Loaded finds it null.
        /// </summary>
        private NDeviceManager _deviceManager;

        /// <summary>
        /// Live capture controls per kind, keyed by the peripheral's HardwareId string, which for
        /// SDK devices is the base64 form of the SDK device id. StartDevice adds an entry when it
        /// adds the control to ClientPanel, and StopDevice, CameraCaptureFinished, StartAll and
        /// DisconnectAllDevices remove entries, so a key here means a control was created for that
        /// peripheral. Third-party finger scanners have their own dictionary but share the
        /// FingerCaptureDevice type.
        /// </summary>
        private readonly Dictionary<string, FaceCaptureDevice> _faceCaptureDevices;
        private readonly Dictionary<string, FingerCaptureDevice> _fingerCaptureDevices;
        private readonly Dictionary<string, FingerCaptureDevice> _thirdPartyFingerCaptureDevices; 
        private readonly Dictionary<string, IrisCaptureDevice> _irisCaptureDevices;
        private readonly Dictionary<string, PasswordCaptureDevice> _passwordCaptureDevices;
        private readonly Dictionary<string, MobotixRfidCaptureDevice> _mobotixRfidCaptureDevices;

        /// <summary>
        /// Peripherals known to the terminal, keyed by HardwareId. UpdateDevicesCallback replaces
        /// values with the server's copies; Capability, Status and Disabled on these entries drive
        /// StartAll, the status labels, the WMI handlers and ExecuteExternalApp. DeleteDevice and
        /// DisconnectAllDevices with clearPeripherals are the only places that remove entries.
        /// </summary>
        private readonly Dictionary<string, Peripheral> _peripherals = new Dictionary<string, Peripheral>();
        /// <summary>
        /// Guards _executables, which LoadExeCallback rebuilds on a pool thread while
        /// ExecuteExternalApp filters it, so a reader sees either the whole old list or the whole
        /// new one and never a list half cleared or half filled.
        /// </summary>
        private readonly object _executableLock = new object();
        private readonly List<ExternalExecutable> _executables = new List<ExternalExecutable>();
        private readonly DateTime _lastExeLoadedTime = DateTime.MinValue;

        /// <summary>
        /// Name fragments read from the MultimodalDevices setting by PrepareMultiModelDevicesList.
        /// A pure camera whose DisplayName contains any fragment is registered as disabled by
        /// AddOrUpdatePeripheral.
        /// </summary>
        private List<string> _multimodelDevices = new List<string>(); 

        /// <summary>
        /// Idle clock for automatic shutdown. It is set on load, by the refresh button and at the
        /// start of every OnTemplateCaptured, and each idle timer tick compares it with
        /// DeviceShutdownInterval.
        /// </summary>
        private DateTime _lastDeviceCaptureTime = DateTime.MinValue;
        /// <summary>
        /// Re-entry flags for UpdateDevices and UpdatePeripheralMappings. Each is set before its
        /// pool task starts and cleared in that task's finally block, so a request made while one
        /// is running is dropped rather than queued.
        /// </summary>
        private bool _devicesUpdating;
        private bool _mappingsUpdating;
        /// <summary>
        /// Server state from the last DisconnectAllDevices or StartAllDevicesIfEnabled call. The
        /// idle timer and the refresh button reuse it, and while it is true
        /// StartAllDevicesIfEnabled starts nothing.
        /// </summary>
        private bool _serverNotConnected;

        /// <summary>
        /// Newest ModifiedDate seen among server peripherals, and on the next line among peripheral
        /// pairs; both start at DateTime.MinValue and only move forward.
        /// </summary>
        public DateTime LastPeripheralUpdatedTime { get; set; }
        public DateTime LastMappingUpdatedTime { get; set; }


        /// <summary>
        /// WinForms timers raise Tick on the thread that created them, here the UI thread in
        /// UserControl_Loaded, so the tick handlers may touch controls directly. The stop timer is
        /// stopped by DisconnectAllDevices and restarted by StartAllDevicesIfEnabled.
        /// </summary>
        private Timer _deviceStopTimer;
        private Timer _pairedKeyClearTimer;

        /// <summary>
        /// Pairings from an input peripheral id (FromDeviceId, such as a keyboard, barcode or RFID
        /// reader) to the biometric peripheral ids it is paired with. UpdateMappingCallback builds
        /// a new dictionary and swaps the reference, so readers see the old map or the new one.
        /// Example: pairs 10→3, 10→4 and 11→3 give {10: [3, 4], 11: [3]}.
        /// </summary>
        private ConcurrentDictionary<long, List<long>> _pairedPeripherals = new ConcurrentDictionary<long, List<long>>();
        /// <summary>
        /// Networked RFID device data parsed from the ini file by RefreshPeripherals; StartDevice
        /// looks up each device's Ip and Port here by decoded id.
        /// </summary>
        private List<NdmMobitixDeviceData> _mobotixList = new List<NdmMobitixDeviceData>();

        /// <summary>
        /// Pending first factor per input peripheral id: the last login name, barcode or RFID value
        /// entered on a paired input, waiting for a biometric capture on one of its paired
        /// peripherals. Entries leave through an empty-input event, a successful SetResult,
        /// ClearDeviceMappings or the expiry in _pairedKeyClearTimer_Tick.
        /// </summary>
        private readonly ConcurrentDictionary<long, IdentificationTypeValuePair> _keyboardInputForPairedDevices =
            new ConcurrentDictionary<long, IdentificationTypeValuePair>();

        /// <summary>
        /// Time at which each pending entry in _keyboardInputForPairedDevices was stored, under the
        /// same key, for keyboard, barcode and RFID input alike. The change handlers remove and
        /// re-add it on every new value, which restarts the expiry.
        /// </summary>
        private readonly ConcurrentDictionary<long, DateTime> _lastBarcodeScannedTime =
            new ConcurrentDictionary<long, DateTime>();

        /// <summary>
        /// Alarm number most recently reported by each networked RFID control, keyed by its DbId;
        /// StartDevice passes it to a control newly created for the same peripheral.
        /// </summary>
        private readonly ConcurrentDictionary<long, string> _rfidAlarms =
            new ConcurrentDictionary<long, string>();
        
        #endregion

        #region Event Handling

        public event Action<IList<UserOnlineStatus>> OnUserEvent;

        #endregion

        public bool IsOfflineMode { get; set; }

        /// <summary>
        /// Resolved on every access, so switching IsOfflineMode redirects every later call,
        /// including calls made by tasks already queued, to the other service.
        /// </summary>
        public IAdministratorService Service
        {
            get
            {
                return IsOfflineMode ? ServiceManager.OfflineService : ServiceManager.AdministratorService;
            }
        }


        #region COnstructor
        /// <summary>
        /// The readonly dictionaries can only be created in the constructor. Any exception is
        /// logged and swallowed, which can leave the control without some of them.
        /// </summary>
        public CaptureDeviceContainer()
        {
            try
            {
                InitializeComponent();

                _faceCaptureDevices = new Dictionary<string, FaceCaptureDevice>();
                _fingerCaptureDevices = new Dictionary<string, FingerCaptureDevice>();
                _thirdPartyFingerCaptureDevices = new Dictionary<string, FingerCaptureDevice>();
                _irisCaptureDevices = new Dictionary<string, IrisCaptureDevice>();
                _passwordCaptureDevices = new Dictionary<string, PasswordCaptureDevice>();
                _mobotixRfidCaptureDevices = new Dictionary<string, MobotixRfidCaptureDevice>();
                IsOfflineMode = false;
                DataContextChanged += OnDataContextChanged;
                LastPeripheralUpdatedTime = DateTime.MinValue;
                LastMappingUpdatedTime = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Issue initializing capture device container");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Runs once the control is in the visual tree. The multimodal list is read before any
        /// device can be registered, the device manager is captured before a timer tick can reach
        /// code that uses it, and the idle clock is set to now so the first tick does not measure
        /// from DateTime.MinValue and shut everything down at once. Exceptions are only logged, so
        /// a failure part way leaves later timers or watchers unstarted.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                NDeviceType multimedia = NDeviceType.None;
                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenFace))
                {
                    multimedia = NDeviceType.Camera;
                }
                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenFinger))
                {
                    if (multimedia == NDeviceType.None)
                        multimedia = NDeviceType.FingerScanner;
                    else
                        multimedia |= NDeviceType.FingerScanner;
                }
                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenIris))
                {
                    if (multimedia == NDeviceType.None)
                        multimedia = NDeviceType.IrisScanner;
                    else
                        multimedia |= NDeviceType.IrisScanner;
                }

                PrepareMultiModelDevicesList();

                _deviceManager = BaseWindow.BaseDeviceManager;
                _lastDeviceCaptureTime = DateTime.Now;
                _deviceStopTimer = new Timer { Interval = 5000 };
                _deviceStopTimer.Tick += _deviceStopTimer_Tick;
                _deviceStopTimer.Start();

                // An entry is removed by the first tick at which it is at least 5000 ms old, so
                // with this 5000 ms interval pending input lives between five and almost ten
                // seconds.
                _pairedKeyClearTimer = new Timer { Interval = 5000 };
                _pairedKeyClearTimer.Tick += _pairedKeyClearTimer_Tick;
                _pairedKeyClearTimer.Start();

                // Starts the WMI plug watchers when SubscribeToHidEvents is set, or stops them
                // when it is not.
                ToggleHidSubscription();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Issue loading capture device container");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            
        }

        /// <summary>
        /// Expires buffered first-factor input and its timestamps. Example: input stored at t = 0.0
        /// s is 4.9 s old at a tick at t = 4.9 s and stays; at the next tick at t = 9.9 s it is 9.9
        /// s old and both entries are removed.
        /// </summary>
        private void _pairedKeyClearTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Expired keys are collected first and removed in a second loop, so the removals
                // do not run inside the enumeration of the same dictionary.
                var removeList = new List<long>();

                foreach (var item in _lastBarcodeScannedTime)
                {
                    if ((DateTime.Now - item.Value).TotalMilliseconds >= 5000)
                        removeList.Add(item.Key);
                }

                foreach (var id in removeList)
                {
                    {
                        DateTime time;
                        _lastBarcodeScannedTime.TryRemove(id, out time);

                        IdentificationTypeValuePair val;
                        _keyboardInputForPairedDevices.TryRemove(id, out val);

                        // Cameras paired to the expired input are set back to waiting for a pair,
                        // the same state NotifyCanStartFaceDetectionForPairedDevices sets when the
                        // input is cleared by hand.
                        if (_pairedPeripherals.ContainsKey(id))
                        {
                            var peripheralIds = _pairedPeripherals[id];
                            foreach (var device in _faceCaptureDevices)
                            {
                                if (peripheralIds.Contains(device.Value.DbId))
                                    device.Value.SetWaitingForPair(true);
                            }
                        }

                    }
                }

            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

       /// <summary>
       /// Splits on commas without trimming: a setting of 'A, B' gives 'A' and ' B', and the
       /// leading space stays part of the fragment matched against DisplayName. An empty setting
       /// leaves the list as it was and is logged.
       /// </summary>
       private void PrepareMultiModelDevicesList()
        {
            try
            {
                if (!String.IsNullOrEmpty(Settings.Default.MultimodalDevices))
                    _multimodelDevices = Settings.Default.MultimodalDevices.Split(',').ToList();
                else
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Multiumodel device list is empty");
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Runs on a WMI event thread when a PnP entity disappears. It reads PNPDeviceID from the
        /// event's TargetInstance, lowercases it, splits it on backslashes and looks for a
        /// non-biometric peripheral whose decoded HardwareId, split on '#', has equal second and
        /// third parts. Example: 'usb\a\b' gives usb, a and b, and a decoded id 'x#A#B#y' matches
        /// on A and B after lowercasing. The first match is marked unplugged.
        /// </summary>
        private void watcher_EventArrived_unplugged(object sender, EventArrivedEventArgs e)
        {
            try
            {
                foreach (PropertyData pd in e.NewEvent.Properties)
                {
                    if (pd.Name.Equals("TargetInstance"))
                    {
                        foreach (PropertyData mobject in (pd.Value as ManagementBaseObject).Properties)
                        {
                            Console.WriteLine(mobject.Name + ":" + mobject.Value);
                            if (mobject.Name.Equals("PNPDeviceID"))
                            {
                                var vidpidArr = mobject.Value.ToString().ToLower().Split('\\');
                                // Fewer than three parts cannot be compared, so the handler ends
                                // without any change.
                                if (vidpidArr.Length > 2)
                                {
                                    foreach (var peripheral in _peripherals)
                                    {
                                        // Face, finger and iris peripherals are skipped here;
                                        // their presence is followed through
                                        // Devices_CollectionChanged.
                                        if (peripheral.Value.Capability != IdentificationType.Face &&
                                            peripheral.Value.Capability != IdentificationType.Fp &&
                                            peripheral.Value.Capability != IdentificationType.Iris)
                                        {
                                            var vidpid =
                                                DeviceHelper.GetBase64DecodedDeviceId(peripheral.Value.HardwareId)
                                                    .Split('#');
                                            // Only the second and third parts are compared, and
                                            // only the decoded side is lowercased here; the first
                                            // part and anything after the third are ignored.
                                            if (vidpid.Length > 2 && vidpid[1].ToLower().Equals(vidpidArr[1]) &&
                                                vidpid[2].ToLower().Equals(vidpidArr[2]))
                                            {
                                                PasswordDevice_OnDeviceUnPlugged(peripheral.Value);
                                                return;
                                            }
                                        }
                                    }
                                }
                                // Once PNPDeviceID has been seen the handler ends, matched or not,
                                // without reading the remaining properties.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Issue watcher_EventArrived_unplugged");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Counterpart of watcher_EventArrived_unplugged for newly created PnP entities, with the
        /// same PNPDeviceID matching; the first matching non-biometric peripheral is marked plugged
        /// in.
        /// </summary>
        private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                foreach (PropertyData pd in e.NewEvent.Properties)
                {
                    if (pd.Name.Equals("TargetInstance"))
                    {
                        foreach (PropertyData mobject in (pd.Value as ManagementBaseObject).Properties)
                        {
                            Console.WriteLine(mobject.Name + ":" + mobject.Value);
                            if (mobject.Name.Equals("PNPDeviceID"))
                            {
                                var vidpidArr = mobject.Value.ToString().ToLower().Split('\\');
                                if (vidpidArr.Length > 2)
                                {
                                    foreach (var peripheral in _peripherals)
                                    {
                                        if (peripheral.Value.Capability != IdentificationType.Face &&
                                            peripheral.Value.Capability != IdentificationType.Fp &&
                                            peripheral.Value.Capability != IdentificationType.Iris)
                                        {
                                            var vidpid =
                                                DeviceHelper.GetBase64DecodedDeviceId(peripheral.Value.HardwareId)
                                                    .Split('#');
                                            if (vidpid.Length > 2 && vidpid[1].ToLower().Equals(vidpidArr[1]) &&
                                                vidpid[2].ToLower().Equals(vidpidArr[2]))
                                            {
                                                PasswordDevice_OnDevicePlugged(peripheral.Value);
                                                return;
                                            }
                                        }
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Issue watcher_EventArrived_unplugged");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// A DataContext that is not a BaseWindowViewModel sets _ctx to null, which makes
        /// StartAllDevicesIfEnabled return early and UpdateDevices throw and log.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }

        /// <summary>
        /// Idle shutdown check every five seconds. With DevicesAlwaysOn nothing is shut down.
        /// Otherwise, when the always-on period is enabled, a time strictly between today's From
        /// and To keeps devices on; any other time, or no period at all, lets the idle check run.
        /// </summary>
        private void _deviceStopTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                canStartDevices = true;
                bool enabled = false;
                if (!Settings.Default.DevicesAlwaysOn)
                {
                    if (Settings.Default.DevicesAlwaysOnPeriodEnabled)
                    {
                        // Only the time of day of From and To is used, combined with today's date.
                        // Example: From 08:00 and To 18:00 keep devices on at 12:00 but not at
                        // 19:00. With From later than To no time passes the test below, so the
                        // idle check runs at every tick.
                        DateTime fromTime =
                            new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                Settings.Default.DevicesAlwaysOnFrom.Hour, Settings.Default.DevicesAlwaysOnFrom.Minute,
                                Settings.Default.DevicesAlwaysOnFrom.Second);
                        DateTime toTime =
                            new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                Settings.Default.DevicesAlwaysOnTo.Hour, Settings.Default.DevicesAlwaysOnTo.Minute,
                                Settings.Default.DevicesAlwaysOnTo.Second);

                        if (fromTime < DateTime.Now && DateTime.Now < toTime)
                        {
                            return;
                        }

                        enabled = true;
                    }
                    else
                    {
                        enabled = true;
                    }
                    
                }
              

                if (enabled)
                {
                    // The constructor arguments are days, hours, minutes and seconds, so
                    // DeviceShutdownInterval is in minutes. Example: with 10, a last capture 11
                    // minutes ago disconnects all devices and shows RefreshPanel, while one 9
                    // minutes ago does nothing.
                    TimeSpan duration = new TimeSpan(0, 0, Settings.Default.DeviceShutdownInterval, 0);
                    if (DateTime.Now - _lastDeviceCaptureTime > duration)
                    {
                        // The gate stays closed because DisconnectAllDevices stops this timer, so
                        // no tick reopens it until StartAllDevicesIfEnabled restarts the timer or
                        // the refresh button is pressed.
                        canStartDevices = false;
                        DisconnectAllDevices(_serverNotConnected);
                        RefreshPanel.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Manual restart after idle shutdown. The idle clock is reset first; otherwise the next
        /// tick would still see the old capture time and shut the devices down again. The last
        /// known server state is reused, so while the server is unreachable this only restarts the
        /// timer and hides the panel.
        /// </summary>
        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            _lastDeviceCaptureTime = DateTime.Now;
            canStartDevices = true;
            StartAllDevicesIfEnabled(_serverNotConnected);
            RefreshPanel.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Pushes a new quality threshold to face controls that already exist; controls created
        /// later read the setting in StartDevice. Exceptions are swallowed and end the loop at the
        /// failing control.
        /// </summary>
        internal void ChangeFaceQualityThreshold(byte to)
        {
            try
            {
                foreach (var device in _faceCaptureDevices)
                {
                    device.Value.QualityThreshold = to;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes only face controls that are already running; StartDevice sets the confidence
        /// threshold of new face controls itself.
        /// </summary>
        internal void ChangeFaceConfidenceThreshold(byte to)
        {
            try
            {
                foreach (var device in _faceCaptureDevices)
                {
                    device.Value.ConfidenceThreshold = to;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Covers both SDK and third-party finger controls; new ones take FingerQualityThreshold
        /// from settings when they are created.
        /// </summary>
        internal void ChangeFingerQualityThreshold(byte to)
        {
            try
            {
                foreach (var device in _fingerCaptureDevices)
                {
                    device.Value.FingerQualityThreshold = to;
                }

                foreach (KeyValuePair<string, FingerCaptureDevice> device in _thirdPartyFingerCaptureDevices)
                {
                    device.Value.FingerQualityThreshold = to;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// As with the other threshold setters, only running iris controls change; new ones read
        /// IrisQualityThreshold in StartDevice.
        /// </summary>
        internal void ChangeIrisQualityThreshold(byte to)
        {
            try
            {
                foreach (var device in _irisCaptureDevices)
                {
                    device.Value.IrisQualityThreshold = to;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the liveness settings into every running face control, assigning only when mode
        /// or threshold differs, then applies the current HID subscription setting. The setting
        /// values are cast to NLivenessMode and byte; an unchecked byte cast keeps only the low
        /// eight bits of the threshold.
        /// </summary>
        internal void ApplyParams()
        {
            try
            {
                    foreach (var device in _faceCaptureDevices)
                    {
                        if (device.Value.LivenessMode != (NLivenessMode) Settings.Default.LivenessMode ||
                            device.Value.LivenessThreshold != Settings.Default.LivenessThreshold)
                        {
                            device.Value.LivenessMode = (NLivenessMode)Settings.Default.LivenessMode;
                            device.Value.LivenessThreshold = (byte)Settings.Default.LivenessThreshold;
                        }
                    }

                ToggleHidSubscription();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings the WMI watchers in line with SubscribeToHidEvents; repeated calls create nothing
        /// new because each watcher is created only while null. WITHIN 2 asks WMI to poll for
        /// instance changes every two seconds, so plug events can arrive up to that late. Turning
        /// the setting off stops and disposes both watchers.
        /// </summary>
        private void ToggleHidSubscription()
        {
            try
            {
                if (Settings.Default.SubscribeToHidEvents)
                {
                    if (pluggedWatcher == null)
                    {
                        pluggedWatcher = new ManagementEventWatcher();
                        var q = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent " +
                         "WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
                        // The handler is attached before Start, so events from the first poll
                        // already reach it.
                        pluggedWatcher.EventArrived += watcher_EventArrived;
                        pluggedWatcher.Query = q;
                        pluggedWatcher.Start();
                    }
                 

                    if (unPluggedWatcher == null)
                    {
                        unPluggedWatcher = new ManagementEventWatcher();
                        var q2 = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent " +
                         "WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
                        unPluggedWatcher.EventArrived += watcher_EventArrived_unplugged;
                        unPluggedWatcher.Query = q2;
                        unPluggedWatcher.Start();
                    }
                        
                }
                else
                {
                    StopHidSubscriptions();
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Unplugs every SDK plugin through the static PluginManager, which affects every
        /// NDeviceManager user in the process, not only this control.
        /// </summary>
        public void UnloadAllPlugins()
        {
            NDeviceManager.PluginManager.UnplugAll();
        }
        
        /// <summary>
        /// Asks the server which peripherals are attached to this terminal and applies the answer
        /// on a pool thread. It returns at once while an update runs, after idle shutdown or in
        /// admin mode; a null _ctx throws here and is only logged. The terminal id is read when the
        /// task runs, not when it is queued.
        /// </summary>
        public void UpdateDevices()
        {
            try
            {
                if (_devicesUpdating || !canStartDevices || _ctx.AdminMode)
                    return;

                _devicesUpdating = true;
                Task.Factory.StartNew(
                    () => UpdateDevicesCallback(StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error updating devices");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Forgets a peripheral by HardwareId and stops its control. When offline mode is available
        /// but not active, the mirrored copy in the offline store, found by the offline terminal id
        /// and the same HardwareId, is removed too. StopDevice gets the peripheral without
        /// forceStopAll, so a keyboard control survives and only receives UpdatePeripheral.
        /// </summary>
        public void DeleteDevice(string hwId)
        {
            try
            {
                Peripheral removedPeripheral = null;
                if (_peripherals.TryGetValue(hwId, out removedPeripheral))
                {
                    if (Settings.Default.EnableOfflineMode && !IsOfflineMode)
                    {
                        var p = ServiceManager.OfflineService.GetPeripheralByDeviceAndHardwareId(
                            StaticData.OfflineDevice.DeviceId.ToString(), removedPeripheral.HardwareId);
                        if (p != null && p.Code == ReturnCode.Ok)
                        {
                            ServiceManager.OfflineService.RemovePeripheral(p.ReturnValue.PeripheralId.ToString());
                        }
                    }
                    // Removed before stopping, so a later StartAll no longer finds this peripheral
                    // to start.
                    _peripherals.Remove(hwId);
                    StopDevice(removedPeripheral.HardwareId, removedPeripheral.Capability, removedPeripheral);
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error deleting device form client");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Runs on a pool thread. Each server peripheral is mirrored into the offline store when
        /// offline mode is available, upserted into _peripherals, then stopped if disabled or
        /// started otherwise; StartDevice and StopDevice block on the UI thread, so peripherals are
        /// applied one at a time in server order. Local peripherals missing from the answer are
        /// then stopped and the labels refreshed. A null ReturnValue throws on ToList and is
        /// logged; the finally block always clears _devicesUpdating.
        /// </summary>
        private void UpdateDevicesCallback(string deviceId)
        {
            try
            {
                var peripheralResult = Service.GetAttachedPeripheralToDevice(deviceId);
                if (peripheralResult != null)
                {
                    List<Peripheral> peripherals = peripheralResult.ReturnValue.ToList();

                    foreach (Peripheral peripheral in peripherals)
                    {
                        if (Settings.Default.EnableOfflineMode && !IsOfflineMode)
                        {
                            try
                            {
                                // A failure to mirror one peripheral is logged and does not keep
                                // the remaining peripherals from being applied.
                                ServiceManager.OfflineService.PutOfflinePeripheral("-1",
                                    StaticData.OfflineDevice.DeviceId.ToString(), peripheral);
                            }
                            catch (Exception ex)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel)
                                    .LogInfoMessage("Error adding device to offline db");
                                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                            }
                        }
                        
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format("Got device from server Name: {0}, DeviceID: {1}", peripheral.Name, peripheral.PeripheralId));
                        // The server's object replaces the local one, so Status or Disabled
                        // changes made locally since the last fetch are overwritten.
                        if (_peripherals.ContainsKey(peripheral.HardwareId))
                        {
                            _peripherals[peripheral.HardwareId] = peripheral;

                        }
                        else
                        {
                           _peripherals.Add(peripheral.HardwareId, peripheral);
                            
                        }

                        // Disabled keyboards still go through StartDevice, which hands the
                        // peripheral to the keyboard control; only the other kinds are stopped
                        // when disabled.
                        if (peripheral.Disabled && peripheral.Capability != IdentificationType.PinPad)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel)
                                .LogInfoMessage(String.Format("device from server Name: {0}, DeviceID: {1} is disabled",
                                    peripheral.Name, peripheral.PeripheralId));
                            StopDevice(peripheral.HardwareId, peripheral.Capability, peripheral);
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format("starting device Name: {0}, DeviceID: {1}", peripheral.Name, peripheral.PeripheralId));
                            // The media format id is cast to int for StartDevice, which passes it
                            // to a face control as CurrentMediaFormatId.
                            StartDevice(peripheral.HardwareId, peripheral.PeripheralId, peripheral.Capability, peripheral, peripheral.IsMirrored, (int)peripheral.CurrentMediaFormatId);
                        }

                        // Example: peripherals modified at T1 and T3 with T1 < T3 leave
                        // LastPeripheralUpdatedTime at T3 whatever order they arrive in.
                        if (LastPeripheralUpdatedTime < peripheral.ModifiedDate)
                        {
                            LastPeripheralUpdatedTime = peripheral.ModifiedDate;
                        }
                       
                    }

                    // Peripherals the server no longer attaches, compared by PeripheralId, are
                    // stopped but stay in _peripherals.
                    foreach (var p in _peripherals)
                    {
                            if (peripherals.FirstOrDefault(x => x.PeripheralId == p.Value.PeripheralId) == null)
                            {
                                StopDevice(p.Value.HardwareId, p.Value.Capability, p.Value);
                            }
                    }

                    // Labels are refreshed once after the whole list has been applied, not per
                    // peripheral.
                    UpdatePeripheralStatus();
                    
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error updating devices");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
            finally
            {
                _devicesUpdating = false;
            }
        }

        /// <summary>
        /// Reloads peripheral pairings on a pool thread; a call made while a reload is running is
        /// dropped.
        /// </summary>
        public void UpdatePeripheralMappings()
        {
            try
            {
                if (_mappingsUpdating)
                    return;
                _mappingsUpdating = true;
                Task.Factory.StartNew(UpdateMappingCallback);
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error updating peripheral mappings");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Drops pairings and pending input at once; until the next UpdateMappingCallback,
        /// VerificatationMode finds no pair for any peripheral. Camera waiting states are left as
        /// they are.
        /// </summary>
        public void ClearDeviceMappings()
        {
            try
            {
                _keyboardInputForPairedDevices.Clear();
                _pairedPeripherals.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the pairing map from the server's pairs. Each pair is mirrored to the offline
        /// store when offline mode is available, duplicate targets under one source are kept once,
        /// and the newest ModifiedDate is tracked. Cameras that are a target of any source are set
        /// to wait for a pair; the rest are released unless ActivateFaceDetectionOnDeviceEvent is
        /// on, which leaves their state alone. A null or non-Ok response keeps the previous map; an
        /// empty list replaces it with an empty one.
        /// </summary>
        private void UpdateMappingCallback()
        {
            try
            {
                string deviceId =
                    StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture);
                var mappingResult = Service.GetPairedPeripherals(deviceId);
                if (mappingResult != null && mappingResult.Code == ReturnCode.Ok &&
                    mappingResult.ReturnValue != null)
                {
                    var pairedPeripheralTemp = new ConcurrentDictionary<long, List<long>>();

                    foreach (PeripheralPair peripheralPair in mappingResult.ReturnValue)
                    {
                        if (Settings.Default.EnableOfflineMode && !IsOfflineMode)
                        {
                            try
                            {
                                ServiceManager.OfflineService.PutPairedPeripheral(StaticData.Device.DeviceId.ToString(),
                                   peripheralPair);
                            }
                            catch (Exception ex)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel)
                                    .LogInfoMessage("Error adding device to offline db");
                                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                            }
                        }

                        // Example: pairs 10→3, 10→3 and 10→4 leave source 10 with [3, 4].
                        if (pairedPeripheralTemp.ContainsKey(peripheralPair.FromDeviceId))
                        {
                            if (!pairedPeripheralTemp[peripheralPair.FromDeviceId].Contains(peripheralPair.ToDeviceId))
                            {
                                pairedPeripheralTemp[peripheralPair.FromDeviceId].Add(peripheralPair.ToDeviceId);
                            }
                        }
                        else
                        {
                            pairedPeripheralTemp.TryAdd(peripheralPair.FromDeviceId,
                                new List<long>() {peripheralPair.ToDeviceId});
                        }

                        if (LastMappingUpdatedTime < peripheralPair.ModifiedDate)
                        {
                            LastMappingUpdatedTime = peripheralPair.ModifiedDate;
                        }
                    }

                    foreach (var cam in _faceCaptureDevices)
                    {
                        bool pairedWithKeyboard = false;
                        // A camera counts as paired when any source lists its DbId, whichever
                        // source that is.
                        foreach (var pair in pairedPeripheralTemp)
                        {
                            if (pair.Value.Contains(cam.Value.DbId))
                            {
                                pairedWithKeyboard = true;
                                break;
                            }
                        }

                        if (pairedWithKeyboard)
                        {
                            cam.Value.SetWaitingForPair(true);
                        }
                        else
                        {
                            if (!Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                            {
                                cam.Value.SetWaitingForPair(false);
                            }
                        }
                    }

                    // Swapped in last, after the cameras were updated, so no reader ever sees a
                    // half-built map.
                    _pairedPeripherals = pairedPeripheralTemp;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error updating mappings");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
            finally
            {
                _mappingsUpdating = false;
            }
        }

        internal void LoadExecutablesList(DateTime updatedTime)
        {
            if (updatedTime > _lastExeLoadedTime)
            {
                Task.Factory.StartNew(LoadExeCallback);
            }
        }

        /// <summary>
        /// Replaces the cached executable list with the server's list for this terminal's
        /// DeviceCode. A null response or null list keeps the old list, and the replacement happens
        /// under _executableLock so ExecuteExternalApp never sees it partly filled.
        /// </summary>
        private void LoadExeCallback()
        {
            var deviceExecutable = Service.GetExternalExecutables(StaticData.Device.DeviceCode, -1, -1);
            if (deviceExecutable != null && deviceExecutable.ReturnValue != null)
            {
                lock (_executableLock)
                {
                    _executables.Clear();
                    foreach (var executable in deviceExecutable.ReturnValue)
                    {
                        _executables.Add(executable);
                    }
                }
            }
        }

        /// <summary>
        /// Registers locally available devices with the service: each SDK camera, finger or iris
        /// device, then one keyboard peripheral when keyboard-based modes are enabled, then
        /// networked RFID readers from the ini file when RFID modes are enabled. It also subscribes
        /// to changes of the SDK device list so later arrivals and removals are registered.
        /// </summary>
        public void RefreshPeripherals()
        {
            try
            {
                // LoadingDevices blocks StartAllDevicesIfEnabled while registration runs. The
                // finally block clears it on every exit, including an early return or exception.
                _ctx.LoadingDevices = true;

                // Without a terminal record there is no id to register peripherals against.
                if (StaticData.Device == null)
                    return;

                // Removing before adding keeps exactly one subscription however often
                // RefreshPeripherals runs.
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("refreshing devices");
                foreach (var device in _deviceManager.Devices)
                {
                    // Devices with none of the three bits are skipped. A device with camera bits
                    // is registered as Face even if it also has finger bits, following the
                    // precedence in GetDeviceCapability.
                    if ((device.DeviceType & (NDeviceType.Camera | NDeviceType.FingerScanner | NDeviceType.IrisScanner)) != NDeviceType.None)
                    {
                        AddOrUpdatePeripheral(GetDeviceCapability(device.DeviceType), device);
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format("Found device with ID : {0}", device.Id));
                    }
                }
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("end refreshing devices");
                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.PinPad) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenFace) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenFinger) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.LoginNameThenIris))
                {
                    var keyboard = new NKeyboard();
                    // The keyboard id is generated once as DeviceCode plus 'Keyboard1' and saved,
                    // so the keyboard keeps the same HardwareId, and so the same server
                    // peripheral, across restarts. Reload re-reads the saved values.
                    if (Settings.Default.KeyboardId.Equals(string.Empty))
                    {
                        Settings.Default.KeyboardId = StaticData.Device.DeviceCode + "Keyboard1";
                        Settings.Default.Save();
                        Settings.Default.Reload();
                    }

                    keyboard.Id = Settings.Default.KeyboardId;
                    keyboard.Name = "Attendance Keyboard";
                    keyboard.Model = "Keyboard";
                    AddOrUpdatePeripheral(IdentificationType.PinPad, keyboard);
                }

                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidTag) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidThenFace) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidThenFinger) ||
                    ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidThenIris))
                {
                    // Each ini entry becomes a placeholder RFID device registered as networked;
                    // StartDevice later matches the same entries by id to find address and port.
                    _mobotixList = DeviceUtil.ParseMobotixIni();
                    foreach (var mobotixItem in _mobotixList)
                    {
                        var dev = new NRfidDevice();
                        dev.Id = mobotixItem.Id;
                        dev.Name = mobotixItem.Name;
                        dev.Model = mobotixItem.Model;
                        AddOrUpdatePeripheral(IdentificationType.RfidTag, dev, true);
                    }
                }

            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
            finally
            {
                // A null _ctx has already thrown above and is only logged; it is skipped here.
                if (_ctx != null)
                    _ctx.LoadingDevices = false;
            }
        }

        /// <summary>
        /// Stops every capture control and clears the per-kind dictionaries, marshalling onto the
        /// UI thread first. The idle timer is stopped so no shutdown check runs while devices are
        /// down. With clearPeripherals the peripheral list is forgotten too, leaving StartAll
        /// nothing to start until UpdateDevices refills it.
        /// </summary>
        public void DisconnectAllDevices(bool serverNotConnected, bool clearPeripherals = false)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool, bool>(DisconnectAllDevices), serverNotConnected, clearPeripherals);
                return;
            }
            _serverNotConnected = serverNotConnected;
            try
            {
                _deviceStopTimer.Stop();
                // Each loop walks a copy of the keys because StopDevice removes entries, and
                // removing from a Dictionary while enumerating it throws. forceStopAll makes
                // StopDevice remove keyboard controls instead of only updating them.
                List<string> faceList = _faceCaptureDevices.Keys.ToList();
                int count = 0;
                foreach (var peripheralId in faceList)
                {
                    StopDevice(peripheralId, IdentificationType.Face, null, true);
                    // Sleeps one second after stopping each camera from the second one on, on the
                    // UI thread. Example: three cameras add two seconds of blocking.
                    if (++count > 1)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                foreach (var peripheralId in _fingerCaptureDevices.Keys.ToList())
                {
                    StopDevice(peripheralId, IdentificationType.Fp, null, true);
                }

                foreach (var peripheralId in _thirdPartyFingerCaptureDevices.Keys.ToList())
                {
                    StopDevice(peripheralId, IdentificationType.ThirdPartyFpScanner, null, true);
                }

                foreach (var peripheralId in _irisCaptureDevices.Keys.ToList())
                {
                    StopDevice(peripheralId, IdentificationType.Iris, null, true);
                }

                foreach (var peripheralId in _passwordCaptureDevices.Keys.ToList())
                {
                    StopDevice(peripheralId, IdentificationType.PinPad, null, true);
                }

                foreach (var peripheralId in _mobotixRfidCaptureDevices.Keys.ToList())
                {
                    StopDevice(peripheralId, IdentificationType.RfidTag, null, true);
                }

                // Clearing the panel also removes any control left in it that the dictionaries did
                // not track.
                ClientPanel.Children.Clear();
                _faceCaptureDevices.Clear();
                _fingerCaptureDevices.Clear();
                _thirdPartyFingerCaptureDevices.Clear();
                _passwordCaptureDevices.Clear();
                _mobotixRfidCaptureDevices.Clear();

                // Only a full reset forgets the peripherals; a plain disconnect keeps them so
                // StartAll can bring the same set back.
                if (clearPeripherals)
                {
                    _peripherals.Clear();
                }

                UpdatePeripheralStatus();
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error disconnecting devices");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Synchronously on the UI thread: when no capture control is shown, registers local
        /// devices and requests the server's peripheral list; when any control is shown, does
        /// nothing. UpdateDevices still applies its own guards.
        /// </summary>
        internal void ForceStart()
        {
            Dispatcher.Invoke(
                new Action(() =>
                    {
                        try
                        {
                            if (ClientPanel.Children.Count == 0)
                            {
                                RefreshPeripherals();
                                UpdateDevices();
                            }
                        }
                        catch (Exception e)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("ForceStart failed");
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                        }
                    }
                    ));

        }

        /// <summary>
        /// Network connection available, start all capture devices from cache
        /// </summary>
        public void StartAllDevicesIfEnabled(bool serverNotConnected)
        {
            // The idle timer is restarted and the server state stored before any guard, so even a
            // call that starts nothing re-enables idle checks. Devices start only with a view
            // model, a reachable server, no device load or update running, the start gate open and
            // admin mode off.
            _deviceStopTimer.Start();
            _serverNotConnected = serverNotConnected;

            if (_ctx == null)
                return;

            if (_serverNotConnected)
            {
                return;
            }

            if (_ctx.LoadingDevices || _devicesUpdating || !canStartDevices || _ctx.AdminMode)
                return;

            StartAll();
        }

        /// <summary>
        /// Rebuilds all controls from _peripherals on the UI thread, blocking the caller until
        /// done. Panel and dictionaries are emptied first, so every start below creates a fresh
        /// control. Enabled peripherals, and keyboards even when disabled, start when Connected. A
        /// Disconnected third-party finger scanner is instead marked Connected and written to the
        /// server without being started in this pass.
        /// </summary>
        private void StartAll()
        {
            Dispatcher.Invoke(
               new Action(() =>
               {
                   try
                   {
                       ClientPanel.Children.Clear();
                       _faceCaptureDevices.Clear();
                       _fingerCaptureDevices.Clear();
                       _thirdPartyFingerCaptureDevices.Clear();
                       _irisCaptureDevices.Clear();
                       _passwordCaptureDevices.Clear();
                       _mobotixRfidCaptureDevices.Clear();
                       int count = 0;
                       foreach (var peripheral in _peripherals)
                       {
                           if (!peripheral.Value.Disabled || peripheral.Value.Capability == IdentificationType.PinPad)
                           {
                               if (peripheral.Value.Status == PeripheralStatus.Connected)
                               {
                                   // Only peripherals last reported Connected start here; other
                                   // statuses are left untouched apart from the third-party case
                                   // below.
                                   StartDevice(peripheral.Value.HardwareId, peripheral.Value.PeripheralId, peripheral.Value.Capability, peripheral.Value, peripheral.Value.IsMirrored, (int)peripheral.Value.CurrentMediaFormatId);
                               }
                               else if (peripheral.Value.Status == PeripheralStatus.Disconnected)
                               {
                                   if (peripheral.Value.Capability == IdentificationType.ThirdPartyFpScanner)
                                   {
                                       peripheral.Value.ModifiedDate = DateTime.Now;
                                       peripheral.Value.Status = PeripheralStatus.Connected;
                                       Service.PutPeripheral(peripheral.Value.PeripheralId.ToString(),
                                           StaticData.Device.DeviceId.ToString(), peripheral.Value);
                                   }
                               }

                               // Face peripherals that passed the enabled check are counted
                               // whether they started or not; from the second one on, each adds a
                               // one second pause on the UI thread. Example: three face
                               // peripherals pause for two seconds.
                               if (peripheral.Value.Capability == IdentificationType.Face)
                               {
                                   if (++count > 1)
                                   {
                                       System.Threading.Thread.Sleep(1000);
                                   }
                               }
                           }
                       }
                       UpdatePeripheralStatus();
                   }
                   catch (Exception e)
                   {
                       NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("StartAll failed");
                       NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                   }
               })
               );
        }

        /// <summary>
        /// Refreshes the camera and finger labels on the UI thread, synchronously. Each label reads
        /// 'attached / enabled', where attached counts SDK devices of the matching type and enabled
        /// counts non-disabled Connected peripherals of that capability. Example: two cameras
        /// attached and one enabled face peripheral show '2 / 1'. The tooltip formats receive the
        /// same two numbers in the reverse order.
        /// </summary>
        private void UpdatePeripheralStatus()
        {
            Dispatcher.Invoke(
               new Action(() =>
               {
                   try
                   {
                       int availableFaceCamsCount = _deviceManager.Devices.Count(
                           x => ((x.DeviceType & (NDeviceType.Camera | NDeviceType.MultimediaOther)) != NDeviceType.None));
                       int availableFingerDevicesCount = _deviceManager.Devices.Count(
                          x => ((x.DeviceType & FingerDeviceTypes) != NDeviceType.None));
                       int availableIrisCount = _deviceManager.Devices.Count(
                           x => ((x.DeviceType & NDeviceType.IrisScanner) != NDeviceType.None));
                       int enabledAppCams = _peripherals.Values.Count(x => !x.Disabled && x.Status == PeripheralStatus.Connected && x.Capability == IdentificationType.Face);
                       int enabledFingerApps = _peripherals.Values.Count(x => !x.Disabled && x.Status == PeripheralStatus.Connected && x.Capability == IdentificationType.Fp);
                       int enabledIrisApps = _peripherals.Values.Count(x => !x.Disabled && x.Status == PeripheralStatus.Connected && x.Capability == IdentificationType.Iris);
                       lblCameraCount.Content = String.Format("{0} / {1}", availableFaceCamsCount, enabledAppCams);
                       lblCameraCount.ToolTip = String.Format(Module.Utility.Resources.Resources.CameraStartedTooltip, enabledAppCams, availableFaceCamsCount);
                       lblFpCount.Content = String.Format("{0} / {1}", availableFingerDevicesCount, enabledFingerApps);
                       lblFpCount.ToolTip = String.Format(Module.Utility.Resources.Resources.FpStartedTooltip, enabledFingerApps, availableFingerDevicesCount);
                   }
                   catch (Exception e)
                   {
                       NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                   }
               }));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Follows the SDK device list after RefreshPeripherals subscribed: added devices are
        /// registered with the service and removed ones marked disconnected. Replace, Move and
        /// Reset actions change nothing, but the labels are refreshed for every action.
        /// </summary>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var item in e.NewItems)
                        {
                            AddOrUpdatePeripheral(GetDeviceCapability(((NDevice) item).DeviceType), item as NDevice);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in e.OldItems)
                        {
                            RemovePeripheral((NDevice) item);

                        }
                        break;

                }

                UpdatePeripheralStatus();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Marks a keyboard-like peripheral unplugged on the server and refreshes the labels; its
        /// capture control keeps running. When called from the WMI handler the object is the one
        /// held in _peripherals, so that entry changes too.
        /// </summary>
        private void PasswordDevice_OnDeviceUnPlugged(Peripheral peripheral)
        {
            try
            {
                peripheral.ModifiedDate = DateTime.Now;
                peripheral.Status = PeripheralStatus.Disconnected;
                Service.PutPeripheral("-1", StaticData.Device.DeviceId.ToString(), peripheral);
                UpdatePeripheralStatus();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Counterpart of PasswordDevice_OnDeviceUnPlugged that marks the peripheral Connected and
        /// writes it under its own PeripheralId.
        /// </summary>
        private void PasswordDevice_OnDevicePlugged(Peripheral peripheral)
        {
            try
            {
                peripheral.ModifiedDate = DateTime.Now;
                peripheral.Status = PeripheralStatus.Connected;
                Service.PutPeripheral(peripheral.PeripheralId.ToString(), StaticData.Device.DeviceId.ToString(), peripheral);
                UpdatePeripheralStatus();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Only devices with camera or finger bits are looked up; any other removed device, such as
        /// one that is only an iris scanner, changes nothing. The key is the same base64 form
        /// AddOrUpdatePeripheral registered.
        /// </summary>
        private void RemovePeripheral(NDevice nDevice)
        {
            try
            {
                if ((nDevice.DeviceType & (NDeviceType.Camera | NDeviceType.FingerScanner)) == NDeviceType.None)
                {
                    return;
                }
                RemovePeripheral(nDevice.Id.GetBase64EncodedDeviceId());
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Remove peripheral failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Marks the peripheral disconnected on the server without stopping its control; the next
        /// StartAll skips it because its Status is no longer Connected.
        /// </summary>
        private void RemovePeripheral(string hwId)
        {
            try
            {
                if (_peripherals.ContainsKey(hwId))
                {
                    Peripheral item = _peripherals[hwId];
                    item.Status = PeripheralStatus.Disconnected;
                    item.ModifiedDate = DateTime.Now;
                    Service.PutPeripheral(item.PeripheralId.ToString(), StaticData.Device.DeviceId.ToString(), item);
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Remove peripheral failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }
        
        /// <summary>
        /// Registers one device with the service and attaches it to this terminal. The object's
        /// type follows the capability: NDevice for Face, Fp and Iris, NKeyboard for PinPad,
        /// NRfidDevice for RfidTag. An existing server record is refreshed to Connected, and
        /// disabled when the device is multimodal; otherwise a new record is built. After a
        /// successful put the peripheral is attached, and a new Face peripheral also gets its media
        /// formats.
        /// </summary>
        private void AddOrUpdatePeripheral(IdentificationType type, object device, bool isNetworkedRfidScanner = false)
        {
            try
            {
                var hardwareId = String.Empty;
                String displayname = String.Empty;
                String displaycode = string.Empty;
                bool isMultimodal = false;
                switch (type)
                {
                    case IdentificationType.Face:
                    case IdentificationType.Fp:
                    case IdentificationType.Iris:
                        var deviceNDevice = (NDevice)device;
                        if ((deviceNDevice.DeviceType &
                            (NDeviceType.Camera | NDeviceType.FingerScanner | NDeviceType.IrisScanner)) ==
                            NDeviceType.None)
                        {
                            return;
                        }
                        displayname = deviceNDevice.DisplayName;
                        hardwareId = deviceNDevice.Id.GetBase64EncodedDeviceId();
                        // Code takes Model, or DisplayName when Model is the empty string.
                        displaycode = deviceNDevice.Model == string.Empty ? deviceNDevice.DisplayName : deviceNDevice.Model;
                        isMultimodal = IsMultimodalDevice(deviceNDevice);
                        break;
                    case IdentificationType.PinPad:
                        var deviceNKeyboard = (NKeyboard)device;
                        displayname = deviceNKeyboard.Name;
                        hardwareId = deviceNKeyboard.Id.GetBase64EncodedDeviceId();
                        displaycode = deviceNKeyboard.Model;
                        break;
                    case IdentificationType.RfidTag:
                        var deviceRfid = (NRfidDevice)device;
                        displayname = deviceRfid.Name;
                        hardwareId = deviceRfid.Id.GetBase64EncodedDeviceId();
                        displaycode = deviceRfid.Model;
                        break;
                }
                var exists = false;
                var peripheralResult = Service.GetPeripheralByDeviceAndHardwareId(
                    StaticData.Device.DeviceId.ToString(), hardwareId);

                // A non-Ok lookup registers nothing; a null result throws and is logged.
                if (peripheralResult.Code == ReturnCode.Ok)
                {
                    Peripheral peripheral;
                    if (peripheralResult.ReturnValue != null)
                    {
                        peripheral = peripheralResult.ReturnValue;
                        peripheral.ModifiedDate = DateTime.Now;
                        peripheral.Status = PeripheralStatus.Connected;
                        if (isMultimodal)
                            peripheral.Disabled = true;
                    }
                    else
                    {
                        // exists is set true exactly when the peripheral is new; below it decides
                        // whether media formats are sent.
                        exists = true;
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Introducing new device {0}", displayname));
                        peripheral = new Peripheral
                        {
                            Name = displayname,
                            HardwareId = hardwareId,
                            Capability = type,
                            Code = displaycode,
                            RegisteredDate = DateTime.Now.ToLocalTime(),
                            ModifiedDate = DateTime.Now,
                            Status = PeripheralStatus.Connected
                        };
                    }

                    if (isNetworkedRfidScanner)
                    {
                        peripheral.CommInterface = CommunicationType.Networked;
                    }


                    // '-1' is passed as the id for new and existing records alike; the stored
                    // peripheral's id comes back in ReturnValue and is used for attaching.
                    var putResult = Service.PutPeripheral("-1", StaticData.Device.DeviceId.ToString(), peripheral);
                    if (putResult.Code == ReturnCode.Ok)
                    {
                        if (type == IdentificationType.Face && exists)
                        {
                            // The new id is copied onto the peripheral before
                            // SendSupportedMediaFormats, which stamps it on every format.
                            peripheral.PeripheralId = putResult.ReturnValue;
                            var bdevice = device as NDevice;

                            if ((bdevice.DeviceType &
                                 (NDeviceType.Camera | NDeviceType.MultimediaOther)) !=
                                NDeviceType.None)
                                SendSupportedMediaFormats(bdevice, peripheral);

                        }
                           
                        // Attaching runs for new and existing peripherals alike after every
                        // successful put.
                        Service.AttachPeripheralToDevice(StaticData.Device.DeviceId.ToString(), putResult.ReturnValue.ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("AddOrUpdatePeripheral failed, New peripheral might not be attached to the device");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Requires DeviceType to equal Camera exactly, so a device with any further bit is never
        /// multimodal. Matching is a substring test: with fragment 'Cam X', a camera named 'Cam X
        /// 2' matches. An empty fragment, which a trailing comma in the setting produces, matches
        /// every pure camera because Contains of an empty string is true.
        /// </summary>
        private bool IsMultimodalDevice(NDevice device)
        {
            try
            {
                if (device.DeviceType == NDeviceType.Camera &&
                    _multimodelDevices.Any(multimodelDevice => device.DisplayName.Contains(multimodelDevice)))
                    return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Only cameras have formats, so any other device returns at once. Formats are sent in
        /// GetFormats order with MediaFormatIndex 0, 1, 2 and so on, each under the new peripheral
        /// id.
        /// </summary>
        private void SendSupportedMediaFormats(NDevice nDevice, Peripheral peripheral)
        {
            var c = nDevice as NCamera;
            if (c == null) return;
            var i = 0;
            foreach (var mediaFormat in c.GetFormats())
            {
                var mf = new MediaFormat();
                mf.Description = mediaFormat.ToString();
                mf.MediaFormatIndex = i++;
                mf.PeripheralId = peripheral.PeripheralId;
                Service.PutMediaFormat("-1", mf);
            }
        }

        /// <summary>
        /// Checks run in the order camera or other multimedia, iris, finger mask, and the first hit
        /// wins: a device with camera and finger bits is Face. A type matching none returns
        /// NotDefined.
        /// </summary>
        private IdentificationType GetDeviceCapability(NDeviceType nDeviceType)
        {
            if ((nDeviceType & (NDeviceType.Camera | NDeviceType.MultimediaOther)) != NDeviceType.None)
            {
                return IdentificationType.Face;
            }

            if ((nDeviceType & NDeviceType.IrisScanner) != NDeviceType.None)
            {
                return IdentificationType.Iris;
            }

            if ((nDeviceType & FingerDeviceTypes) != NDeviceType.None)
            {
                return IdentificationType.Fp;
            }

            return IdentificationType.NotDefined;
        }

        

        #region Device utilities

        /// <summary>
        /// Stops the devices
        /// </summary>
        /// <param name="peripheralId">Peripheral unique id</param>
        /// <param name="type">Type of the capture device</param>
        /// <param name="peripheral"></param>
        private void StopDevice(string peripheralId, IdentificationType type, Peripheral peripheral, bool forceStopAll = false)
        {
            // Removes a peripheral's capture control on the UI thread, blocking a caller on
            // another thread while it marshals. Face, finger and iris controls are cancelled,
            // stopped, removed from the panel and forgotten. Keyboards are removed only with
            // forceStopAll and otherwise just receive the peripheral. Networked RFID controls are
            // stopped and forgotten; other RFID and barcode peripherals go to the first keyboard
            // control. An unknown id changes nothing.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<string, IdentificationType, Peripheral, bool>(StopDevice), peripheralId,
                    type, peripheral, forceStopAll);
                return;
            }

            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Stop device called");
            switch (type)
            {
                case IdentificationType.Face:

                    // These locks pair with the same dictionary locks in StartDevice and
                    // CameraCaptureFinished.
                    lock (_faceCaptureDevices)
                    {
                        FaceCaptureDevice faceCapture;
                        if (_faceCaptureDevices.TryGetValue(peripheralId, out faceCapture))
                        {
                            faceCapture.CancelCapture();
                            faceCapture.StopPriview();
                            ClientPanel.Children.Remove(faceCapture);
                            _faceCaptureDevices.Remove(peripheralId);

                        }
                    }
                    break;
                case IdentificationType.Fp:
                    lock (_fingerCaptureDevices)
                    {
                        FingerCaptureDevice fingerCapture;
                        if (_fingerCaptureDevices.TryGetValue(peripheralId, out fingerCapture))
                        {
                            fingerCapture.CancelCapture();
                            fingerCapture.StopPriview();
                            ClientPanel.Children.Remove(fingerCapture);
                            _fingerCaptureDevices.Remove(peripheralId);
                        }
                    }
                    break;
                case IdentificationType.ThirdPartyFpScanner:
                    lock (_thirdPartyFingerCaptureDevices)
                    {
                        FingerCaptureDevice fingerCapture;
                        if (_thirdPartyFingerCaptureDevices.TryGetValue(peripheralId, out fingerCapture))
                        {
                            fingerCapture.CancelCapture();
                            fingerCapture.StopPriview();
                            ClientPanel.Children.Remove(fingerCapture);
                            _thirdPartyFingerCaptureDevices.Remove(peripheralId);
                        }
                    }
                    break;
                case IdentificationType.Iris:
                    lock (_irisCaptureDevices)
                    {
                        IrisCaptureDevice irisCapture;
                        if (_irisCaptureDevices.TryGetValue(peripheralId, out irisCapture))
                        {
                            irisCapture.CancelCapture();
                            irisCapture.StopPriview();
                            ClientPanel.Children.Remove(irisCapture);
                            _irisCaptureDevices.Remove(peripheralId);
                        }
                    }
                    break;
                case IdentificationType.PinPad:
                    PasswordCaptureDevice passwordCapture;
                    if (_passwordCaptureDevices.TryGetValue(peripheralId, out passwordCapture))
                    {
                        // Only a full shutdown removes the keyboard control; a plain stop, as for
                        // a disabled or deleted keyboard, passes the peripheral to the control
                        // instead.
                        if (forceStopAll)
                        {
                            passwordCapture.StopPriview();
                            ClientPanel.Children.Remove(passwordCapture);
                            _passwordCaptureDevices.Remove(peripheralId);
                            return;
                        }
                        passwordCapture.UpdatePeripheral(peripheral);
                    }

                    break;


                case IdentificationType.RfidTag:
                    lock (_mobotixRfidCaptureDevices)
                    {
                        MobotixRfidCaptureDevice mobotixRfidCapture;
                        if (_mobotixRfidCaptureDevices.TryGetValue(peripheralId, out mobotixRfidCapture))
                        {
                            // Networked RFID controls are never added to ClientPanel, so only the
                            // dictionary entry is removed.
                            mobotixRfidCapture.StopPriview();
                            _mobotixRfidCaptureDevices.Remove(peripheralId);
                        }
                        else
                        {
                            // An empty dictionary yields a default pair whose Value is null, hence
                            // the check.
                            var keyboard = _passwordCaptureDevices.FirstOrDefault();
                            if (keyboard.Value != null)
                            {
                                keyboard.Value.UpdatePeripheral(peripheral);
                            }
                        }
                    }
                    break;
                case IdentificationType.Barcode:
                    var keyboard1 = _passwordCaptureDevices.FirstOrDefault();
                    if (keyboard1.Value != null)
                    {
                        keyboard1.Value.UpdatePeripheral(peripheral);
                    }
                    break;

                case IdentificationType.NotDefined:
                    break;

            }
        }

        /// <summary>
        /// Starts the device
        /// </summary>
        /// <param name="peripheralId">Peripheral unique id</param>
        /// <param name="dbId">Database id</param>
        /// <param name="peripheral"></param>
        private void StartDevice(string peripheralId, long dbId, IdentificationType type, Peripheral peripheral, bool isMirrored = false, int mediaFormat = -1)
        {
            // Creates and starts the capture control for one peripheral, or refreshes the existing
            // one, on the UI thread. SDK-backed kinds first need their decoded id in the device
            // manager's list: an empty decoding returns, and an absent device stops any existing
            // control instead. Each kind also needs its identification type enabled, with
            // third-party finger scanners needing Fp. Exceptions while creating a control are
            // logged, rethrown and logged again by the outer catch.
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        new Action<string, long, IdentificationType, Peripheral, bool, int>(StartDevice), peripheralId,
                        dbId, type, peripheral, isMirrored, mediaFormat);
                    return;
                }

                if (type == IdentificationType.Face || type == IdentificationType.Fp || type == IdentificationType.Iris)
                {
                    String id;
                    try
                    {
                        id = DeviceHelper.GetBase64DecodedDeviceId(peripheralId);
                        if (String.IsNullOrEmpty(id))
                        {
                            return;
                        }

                        // The peripheral is known to the server but not attached now, so a
                        // leftover control for it is removed.
                        if (_deviceManager.Devices.FirstOrDefault(x => x.Id == id) == null)
                        {
                            StopDevice(peripheralId, type, null);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("base64 id for device: " + peripheralId);
                        throw;
                    }
                }

                switch (type)
                {
                    case IdentificationType.Face:
                        if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
                        {
                            return;
                        }
                        lock (_faceCaptureDevices)
                        {
                            // The control is added to the dictionary before its settings are
                            // applied and before preview starts; if a later step throws, the entry
                            // stays while the control may be missing from the panel.
                            if (!_faceCaptureDevices.TryGetValue(peripheralId, out FaceCaptureDevice faceCapture))
                            {
                                try
                                {
                                    faceCapture = new FaceCaptureDevice(DeviceHelper.GetBase64DecodedDeviceId(peripheralId),
                                        (int)dbId, CaptureMode.Identify)
                                    {
                                        IsMirrored = isMirrored,
                                        CurrentMediaFormatId = mediaFormat
                                    };
                                    _faceCaptureDevices.Add(peripheralId, faceCapture);

                                    faceCapture.QualityThreshold = (byte) Settings.Default.FaceQualityThreshold;
                                    faceCapture.ConfidenceThreshold = (byte) Settings.Default.FaceConfidenceThreshold;
                                    faceCapture.LivenessMode = (NLivenessMode)Settings.Default.LivenessMode;
                                    faceCapture.LivenessThreshold = (byte)Settings.Default.LivenessThreshold;
                                    faceCapture.ConfidenceThreshold = 50;
                                    faceCapture.MinimalInterOcularDistance = 70;

                                    // New cameras wait for a pair when face detection is event
                                    // driven or when any input peripheral is paired to this
                                    // camera.
                                    if (Settings.Default.ActivateFaceDetectionOnDeviceEvent || VerificatationMode(faceCapture.DbId, out _))
                                    {
                                        faceCapture.SetWaitingForPair(true);
                                    }

                                    // CaptureFinished lets the control remove itself through
                                    // CameraCaptureFinished when its capture ends.
                                    faceCapture.CaptureCompleted += faceDevice_CaptureCompleted;
                                    faceCapture.CancelEventLog += CaptureDevice_CancelEventLog;
                                    faceCapture.CaptureFinished += CameraCaptureFinished;

                                    ClientPanel.Children.Add(faceCapture);

                                    faceCapture.StartPriview();
                                    faceCapture.StartCapture();
                                }
                                catch (Exception e)
                                {
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("base64 id for face: " + peripheralId);
                                    throw;
                                }
                            }
                            else
                            {
                                // An existing face control keeps running; only its waiting state,
                                // media format and mirroring are refreshed. Its waiting state is
                                // never cleared here.
                                if (Settings.Default.ActivateFaceDetectionOnDeviceEvent ||
                                    VerificatationMode(faceCapture.DbId, out _))
                                {
                                    faceCapture.SetWaitingForPair(true);
                                }
                                faceCapture.CurrentMediaFormatId = mediaFormat;
                                faceCapture.IsMirrored = isMirrored;
                            }
                        }
                        break;
                    case IdentificationType.Fp:
                        if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
                        {
                            return;
                        }
                        lock (_fingerCaptureDevices)
                        {
                            try
                            {
                                if (!_fingerCaptureDevices.TryGetValue(peripheralId, out FingerCaptureDevice fingerCapture))
                                {
                                    // SDK scanners get the third-party flag false, empty name and
                                    // code, and the decoded device id.
                                    var th = false;
                                    var p = string.Empty;
                                    fingerCapture = new FingerCaptureDevice(DeviceHelper.GetBase64DecodedDeviceId(peripheralId),
                                       dbId, Settings.Default.FingerQualityThreshold, th, p, p);
                                    fingerCapture.CapturingMessage = Module.Utility.Resources.Resources.PlaceFingerOnScanner;
                                    _fingerCaptureDevices.Add(peripheralId, fingerCapture);
                                    fingerCapture.MaskFingerView = true;
                                    fingerCapture.CaptureCompleted += fingerDevice_CaptureCompleted;
                                    fingerCapture.CancelEventLog += CaptureDevice_CancelEventLog;

                                    ClientPanel.Children.Add(fingerCapture);

                                    fingerCapture.StartPriview();
                                    fingerCapture.StartCapture();
                                }
                            }
                            catch (Exception e)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("base64 id for FP: " + peripheralId);
                                throw;
                            }
                           

                        }
                        
                        break;
                    case IdentificationType.ThirdPartyFpScanner:
                        if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
                        {
                            return;
                        }
                        lock (_thirdPartyFingerCaptureDevices)
                        {
                            try
                            {
                                if (!_thirdPartyFingerCaptureDevices.TryGetValue(peripheralId, out FingerCaptureDevice fingerCapture))
                                {
                                    // Third-party scanners get the flag true, the peripheral's
                                    // Name and Code, and the undecoded HardwareId, since they are
                                    // not looked up in the SDK device list above.
                                    var th = true;
                                    var p = peripheral.Name;
                                    var p2 = peripheral.Code;
                                    fingerCapture = new FingerCaptureDevice(peripheralId,
                                       dbId, Settings.Default.FingerQualityThreshold, th, p, p2);
                                    fingerCapture.CapturingMessage = Module.Utility.Resources.Resources.PlaceFingerOnScanner;
                                    _thirdPartyFingerCaptureDevices.Add(peripheralId, fingerCapture);
                                    fingerCapture.MaskFingerView = true;
                                    fingerCapture.CaptureCompleted += fingerDevice_CaptureCompleted;
                                    fingerCapture.CancelEventLog += CaptureDevice_CancelEventLog;

                                    ClientPanel.Children.Add(fingerCapture);

                                    fingerCapture.StartPriview();
                                    fingerCapture.StartCapture();
                                }
                            }
                            catch (Exception e)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("base64 id for FP: " + peripheralId);
                                throw;
                            }


                        }

                        break;
                    case IdentificationType.Iris:
                        if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris))
                        {
                            return;
                        }
                        lock (_irisCaptureDevices)
                        {
                            if (!_irisCaptureDevices.TryGetValue(peripheralId, out IrisCaptureDevice irisCapture))
                            {
                                irisCapture = new IrisCaptureDevice(DeviceHelper.GetBase64DecodedDeviceId(peripheralId),
                                    dbId, Settings.Default.IrisQualityThreshold);
                                irisCapture.CapturingMessage = "Bring iris closer to scanner";
                                _irisCaptureDevices.Add(peripheralId, irisCapture);
                                irisCapture.MaskIrisView = true;
                                irisCapture.CaptureCompleted += irisDevice_CaptureCompleted;
                                irisCapture.CancelEventLog += CaptureDevice_CancelEventLog;

                                ClientPanel.Children.Add(irisCapture);

                                irisCapture.StartPriview();
                                irisCapture.StartCapture();
                            }
                        }
                        break;

                    case IdentificationType.PinPad:
                        if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.PinPad))
                        {
                            return;
                        }
                        // StartPasswordCaptureDevice keeps at most one keyboard control for the
                        // whole terminal.
                        StartPasswordCaptureDevice(peripheralId, dbId, peripheral);
                        break;


                    case IdentificationType.RfidTag:
                        {
                            if (!ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidTag))
                            {
                                return;
                            }
                            lock (_mobotixRfidCaptureDevices)
                            {
                                if (!_mobotixRfidCaptureDevices.TryGetValue(peripheralId, out var mobotixRfidCapture))
                                {
                                    // A networked control is created only when the ini file lists
                                    // this id; it is started but never added to ClientPanel.
                                    // Without an ini entry the RFID peripheral is handed to the
                                    // first keyboard control.
                                    var id = DeviceHelper.GetBase64DecodedDeviceId(peripheralId);
                                    var deviceData = _mobotixList.FirstOrDefault(x => x.Id == id);
                                    if (deviceData != null)
                                    {
                                        var alarmId = "-1";
                                        _rfidAlarms.TryGetValue(dbId, out alarmId);
                                        mobotixRfidCapture = new MobotixRfidCaptureDevice(id,
                                            dbId,
                                            deviceData.Ip, deviceData.Port, alarmId, true);
                                        mobotixRfidCapture.CaptureCompleted += MobotixRfidDevice_CaptureCompleted;
                                        mobotixRfidCapture.RfidChanged += mobotixRfidDevice_IdChanged;
                                        _mobotixRfidCaptureDevices.Add(peripheralId, mobotixRfidCapture);
                                        mobotixRfidCapture.StartCapture();
                                    }
                                    else
                                    {
                                        var keyboard = _passwordCaptureDevices.FirstOrDefault();
                                        if (keyboard.Value != null)
                                        {
                                            keyboard.Value.UpdatePeripheral(peripheral);
                                        }
                                    }
                                }
                            }
                            

                            break;
                        }


                    // Barcode peripherals get no control of their own; the first keyboard control
                    // receives them.
                    case IdentificationType.Barcode:
                        var keyboard1 = _passwordCaptureDevices.FirstOrDefault();
                        if (keyboard1.Value != null)
                        {
                            keyboard1.Value.UpdatePeripheral(peripheral);
                        }
                        break;

                    case IdentificationType.NotDefined:
                        break;
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Raised by a face control when its capture ends: the control is taken out of the panel
        /// and the dictionary. The key is recomputed by encoding its DeviceId, which has to give
        /// back the HardwareId StartDevice used as key; otherwise the entry stays.
        /// </summary>
        private void CameraCaptureFinished(object sender, EventArgs e)
        {
            try
            {
                lock (_faceCaptureDevices)
                {
                    if (sender is FaceCaptureDevice faceCapture)
                    {
                        ClientPanel.Children.Remove(faceCapture);
                        _faceCaptureDevices.Remove(faceCapture.DeviceId.GetBase64EncodedDeviceId());

                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Only one keyboard control exists: a new one is created when this id has no control and
        /// no other keyboard control exists. A known id is updated with the peripheral, and a
        /// different id while another keyboard control exists is only logged. Barcode, RFID and
        /// plug handlers are wired only when Barcode is enabled. The control is initialised,
        /// previewed and started before it receives the peripheral.
        /// </summary>
        private void StartPasswordCaptureDevice(string peripheralId, long dbId, Peripheral peripheral)
        {
            try
            {
                if (!_passwordCaptureDevices.TryGetValue(peripheralId, out var passwordCapture) &&
                    _passwordCaptureDevices.Count == 0)
                {
                    passwordCapture = new PasswordCaptureDevice(DeviceHelper.GetBase64DecodedDeviceId(peripheralId), dbId);

                    passwordCapture.KeyboardCaptureCompleted += passwordDevice_CaptureCompleted;
                    passwordCapture.LoginNameChanged += passwordDevice_LoginNameChanged;
                    passwordCapture.CancelEventLog += CaptureDevice_CancelEventLog;

                    if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Barcode))
                    {
                        passwordCapture.BarcodeCaptureCompleted += PasswordDevice_BarcodeCaptureCompleted;
                        passwordCapture.BarcodeChanged += PasswordDevice_BarcodeChanged;
                        passwordCapture.RfidCaptureCompleted += PasswordDevice_RfidCaptureCompleted;
                        passwordCapture.RfidChanged += PasswordDevice_RfidChanged;
                        passwordCapture.OnDevicePlugged += PasswordDevice_OnDevicePlugged;
                        passwordCapture.OnDeviceUnPlugged += PasswordDevice_OnDeviceUnPlugged;
                    }

                    

                    // Registered before InitDevices and the starts, so a failure there leaves the
                    // entry and makes later calls for this id update it instead of creating a new
                    // control.
                    _passwordCaptureDevices.Add(peripheralId, passwordCapture);

                    ClientPanel.Children.Add(passwordCapture);

                    passwordCapture.InitDevices();
                    passwordCapture.StartPriview();
                    passwordCapture.StartCapture();
                    passwordCapture.UpdatePeripheral(peripheral);
                }
                else if (passwordCapture != null)
                {
                    passwordCapture.UpdatePeripheral(peripheral);
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Password device is null");
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Deletes the event log on a pool thread so the control's event returns at once.
        /// </summary>
        private void CaptureDevice_CancelEventLog(object sender, NCancelEventLogArgs e)
        {
            Task.Factory.StartNew(() => CancelEventLog(sender, e.EventLogId));
        }
        /// <summary>
        /// Reports to the sending control whether the delete succeeded; the finally block answers
        /// even when the service throws. Only an Ok response counts as success. Senders of any
        /// other type, such as networked RFID controls, get no answer.
        /// </summary>
        private void CancelEventLog(object sender, long eventLogId)
        {
            var fail = true;
            try
            {
                var deletelog = Service.DeleteEventLog(eventLogId.ToString(CultureInfo.InvariantCulture));
                if (deletelog.Code == ReturnCode.Ok)
                    fail = false;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
            finally
            {
                if (sender is FaceCaptureDevice)
                {
                    (sender as FaceCaptureDevice).SetCancellResult(!fail);
                }
                else if (sender is FingerCaptureDevice)
                {
                    (sender as FingerCaptureDevice).SetCancellResult(!fail);
                }
                else if (sender is IrisCaptureDevice)
                {
                    (sender as IrisCaptureDevice).SetCancellResult(!fail);
                }
                else if (sender is PasswordCaptureDevice)
                {
                    (sender as PasswordCaptureDevice).SetCancellResult(!fail);
                }
            }
        }
        /// <summary>
        /// Builds the finger records from the first finger and its first object's template, shrinks
        /// the image to small size keeping the aspect ratio, and submits either the finger alone
        /// or, when the scanner is paired, the first usable pending input together with the finger.
        /// </summary>
        private void fingerDevice_CaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as FingerCaptureDevice;
                var eventArg = e as NSubjectEventArgs;

                if (capture != null)
                {
                    if (eventArg != null && eventArg.Subject.Fingers.Count > 0 &&
                        eventArg.Subject.Fingers[0].Objects[0].Template != null)
                    {
                        try
                        {
                            var finger = eventArg.Subject.Fingers[0];
                            using (NImage img = finger.GetImage())
                            using (NImage newIm = img.ResizeImage(ImageSize.Small, true))
                            // resize to avoid copying too big image
                            {
                                // Both byte arrays hold the JPEG of the resized image. The
                                // submitted record carries it only with SaveEventLogImages; the
                                // history record always does.
                                byte[] originalImage = GetOriginalByteBuffer(newIm);
                                using (NBuffer buffer = newIm.Save(NImageFormat.Jpeg))
                                {
                                    byte[] resizedImage = new byte[buffer.LongSize];
                                    using (var stream = new MemoryStream(resizedImage))
                                    {
                                        buffer.WriteTo(stream);
                                        using (NBuffer nbuffer = finger.Objects[0].Template.Save())
                                        {
                                            byte[] bytes = nbuffer.ToArray();
                                            var identifiedData = new List<IdentificationTypeValuePair>();
                                            var identifiedDataForHistory = new List<IdentificationTypeValuePair>();
                                            if (Settings.Default.LogStatistics)
                                            {
                                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Extracted finger template with size: {0} bytes", bytes.Length));
                                            }
                                            var typeValue = new IdentificationTypeValuePair
                                            {
                                                IdType = IdentificationType.Fp,
                                                IdentificationValue = bytes,
                                                PeripheralId = capture.DbId
                                            };
                                            if (Settings.Default.SaveEventLogImages)
                                                typeValue.ImageValue = resizedImage;

                                            var typeValueForHistory = new IdentificationTypeValuePair
                                            {
                                                IdType = IdentificationType.Fp,
                                                IdentificationValue = bytes,
                                                ImageValue = originalImage,
                                                PeripheralId = capture.DbId
                                            };
                                            List<long> ids = null;
                                            // Paired scanner: each input peripheral paired to it
                                            // is tried in order, and the first pending entry that
                                            // passes its check is used. Pending input is only read
                                            // here; SetResult removes it after a successful
                                            // check-in, or the expiry timer does.
                                            if (VerificatationMode(capture.DbId, out ids))
                                            {
                                                foreach (var id in ids)
                                                {
                                                    IdentificationTypeValuePair removed;
                                                    _keyboardInputForPairedDevices.TryGetValue(id, out removed);

                                                    if (removed != null)
                                                    {
                                                        var idType = IdentificationType.NotDefined;
                                                        var itemOk = true;
                                                        switch (removed.IdType)
                                                        {
                                                            // A keyboard entry needs a login name and an RFID
                                                            // entry needs a value; kinds without a case are
                                                            // rejected.
                                                            case IdentificationType.PinPad:
                                                                idType = IdentificationType.LoginNameThenFinger;
                                                                if (removed.KnownUserData == null ||
                                                                    string.IsNullOrEmpty(removed.KnownUserData.LoginName))
                                                                    itemOk = false;
                                                                break;
                                                            case IdentificationType.RfidTag:
                                                                idType = IdentificationType.RfidThenFinger;
                                                                if (removed.IdentificationValue == null)
                                                                    itemOk = false;
                                                                break;
                                                            case IdentificationType.Barcode:
                                                                idType = IdentificationType.BarcodeThenFace;
                                                                if (removed.IdentificationValue == null)
                                                                    itemOk = false;
                                                                break;
                                                            default:
                                                                itemOk = false;
                                                                break;
                                                        }
                                                        if (itemOk)
                                                        {
                                                            // Order matters: the finger record is last in
                                                            // identifiedData, which OnTemplateCaptured uses to
                                                            // route the result, and first in the history list,
                                                            // which the unidentified template upload reads.
                                                            identifiedData.Add(removed);
                                                            identifiedData.Add(typeValue);
                                                            identifiedDataForHistory.Add(typeValueForHistory);
                                                            identifiedDataForHistory.Add(removed);
                                                            // _ctx.IsOfflineMode is read when the task runs, so
                                                            // a mode change in between decides which service
                                                            // receives the capture.
                                                            Task.Factory.StartNew(
                                                        () => OnTemplateCaptured(sender, idType, identifiedData, identifiedDataForHistory, removed.KnownUserData, _ctx.IsOfflineMode));
                                                            return;
                                                        }
                                                        
                                                    }
                                                   
                                                    
                                                }
                                                // A paired scanner without usable pending input
                                                // reports Error without calling the service.
                                                capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                                                return;
                                            }
                                            else
                                            {
                                                // Unpaired scanner: the finger alone is submitted as
                                                // Fp.
                                                identifiedData.Add(typeValue);
                                                identifiedDataForHistory.Add(typeValueForHistory);
                                                Task.Factory.StartNew(
                                               () => OnTemplateCaptured(sender, IdentificationType.Fp, identifiedData, identifiedDataForHistory, null, _ctx.IsOfflineMode));
                                                return;
                                            }
                                           
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("fingerDevice_CaptureCompleted failed");
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                        }

                        // Reached only when building the records threw. A capture that lacks a
                        // subject, finger or template falls through without any result.
                        capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("fingerDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Same flow as fingerDevice_CaptureCompleted for irises, except that the image comes from
        /// the first iris and the submitted template is the subject's whole template rather than
        /// one record. A capture without usable data is reported as Error after logging the first
        /// missing piece.
        /// </summary>
        private void irisDevice_CaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as IrisCaptureDevice;
                var eventArg = e as NSubjectEventArgs;
                if (capture != null)
                {
                    if (eventArg != null &&
                        eventArg.Subject.Irises != null && eventArg.Subject.Irises.Count > 0 &&
                        eventArg.Subject.GetTemplate() != null &&
                        eventArg.Subject.GetTemplate().Irises.Records.Count > 0)
                    {
                        try
                        {
                            NSubject subject = eventArg.Subject;
                            using (NImage img = subject.Irises[0].GetImage())
                            using (NImage newIm = img.ResizeImage(ImageSize.Small, true))
                            {
                                byte[] originalImage = GetOriginalByteBuffer(newIm);
                                using (NBuffer buffer = newIm.Save(NImageFormat.Jpeg))
                                {
                                    byte[] resizedImage = new byte[buffer.LongSize];
                                    using (var stream = new MemoryStream(resizedImage))
                                    {
                                        buffer.WriteTo(stream);
                                        using (NBuffer nbuffer = subject.GetTemplate().Save())
                                        {
                                            byte[] bytes = nbuffer.ToArray();
                                            var identifiedData = new List<IdentificationTypeValuePair>();
                                            var identifiedDataForHistory = new List<IdentificationTypeValuePair>();
                                            if (Settings.Default.LogStatistics)
                                            {
                                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Extracted iris template with size: {0} bytes", bytes.Length));
                                            }
                                            var typeValue = new IdentificationTypeValuePair
                                            {
                                                IdType = IdentificationType.Iris,
                                                IdentificationValue = bytes,
                                                PeripheralId = capture.DbId
                                            };
                                            if (Settings.Default.SaveEventLogImages)
                                                typeValue.ImageValue = resizedImage;

                                            var typeValueForHistory = new IdentificationTypeValuePair
                                            {
                                                IdType = IdentificationType.Iris,
                                                IdentificationValue = bytes,
                                                ImageValue = originalImage,
                                                PeripheralId = capture.DbId
                                            };


                                            List<long> ids = null;
                                            // Paired scanner: the first usable pending input from
                                            // a paired source is submitted together with the iris
                                            // record; with none, Error is reported without a
                                            // service call.
                                            if (VerificatationMode(capture.DbId, out ids))
                                            {
                                                foreach (var id in ids)
                                                {
                                                    IdentificationTypeValuePair removed;
                                                    _keyboardInputForPairedDevices.TryGetValue(id, out removed);

                                                    if (removed != null)
                                                    {
                                                        var idType = IdentificationType.NotDefined;
                                                        var itemOk = true;
                                                        switch (removed.IdType)
                                                        {
                                                            case IdentificationType.PinPad:
                                                                idType = IdentificationType.LoginNameThenIris;
                                                                if (removed.KnownUserData == null ||
                                                                    string.IsNullOrEmpty(removed.KnownUserData.LoginName))
                                                                    itemOk = false;
                                                                break;
                                                            case IdentificationType.RfidTag:
                                                                idType = IdentificationType.RfidThenIris;
                                                                if (removed.IdentificationValue == null)
                                                                    itemOk = false;
                                                                break;
                                                            case IdentificationType.Barcode:
                                                                idType = IdentificationType.BarcodeThenFace;
                                                                if (removed.IdentificationValue == null)
                                                                    itemOk = false;
                                                                break;
                                                            default:
                                                                itemOk = false;
                                                                break;
                                                        }
                                                        if (itemOk)
                                                        {
                                                            // As for fingers, the iris record goes last in the
                                                            // submission for routing and first in the history
                                                            // for the unidentified upload.
                                                            identifiedData.Add(removed);
                                                            identifiedData.Add(typeValue);
                                                            identifiedDataForHistory.Add(typeValueForHistory);
                                                            identifiedDataForHistory.Add(removed);
                                                            Task.Factory.StartNew(
                                                        () =>
                                                                OnTemplateCaptured(sender, idType, identifiedData,
                                                                    identifiedDataForHistory,
                                                                    removed.KnownUserData, _ctx.IsOfflineMode));
                                                            return;
                                                        }
                                                           
                                                        
                                                    }
                                                   
                                                }
                                                capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                                                return;
                                            }
                                            else
                                            {
                                                // Unpaired scanner: the iris alone is submitted as
                                                // Iris.
                                                identifiedData.Add(typeValue);
                                                identifiedDataForHistory.Add(typeValueForHistory);
                                                Task.Factory.StartNew(
                                               () => OnTemplateCaptured(sender, IdentificationType.Iris, identifiedData, identifiedDataForHistory, null, _ctx.IsOfflineMode));
                                                return;
                                            }

                                            
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("irisDevice_CaptureCompleted failed");
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                        }
                        capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                    }
                    else
                    {
                        // Logs the first failed check in the same order as the guard above, then
                        // reports Error below.
                        if (capture == null)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris device Null");
                        }
                        else if (eventArg == null)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris subject Null");
                        }
                        else if (eventArg.Subject.Irises == null)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris subject irises Null");
                        }
                        else if (eventArg.Subject.Irises.Count < 1)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris subject irises count 0");
                        }
                        else if (eventArg.Subject.GetTemplate() == null)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris template Null");
                        }
                        else if (eventArg.Subject.GetTemplate().Irises.Records.Count < 1)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("iris template records 0");
                        }

                        capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                    }

                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("irisDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Submits a face capture from the control's event. Unlike the finger and iris handlers the
        /// image is not resized; both byte arrays are the JPEG of the event image. The history
        /// record carries the HardwareId and capture time instead of the peripheral id. When a
        /// submission is queued, the event's image and template are disposed after their bytes were
        /// copied.
        /// </summary>
        private void faceDevice_CaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as FaceCaptureDevice;
                var eventArg = e as NFaceCaptureEventArgs;
                if (capture != null)
                {
                    if (eventArg != null && eventArg.Image != null && eventArg.Template != null)
                    {
                        try
                        {
                            using (NBuffer buffer = eventArg.Image.Save(NImageFormat.Jpeg))
                            {
                                byte[] originalImage = GetOriginalByteBuffer(eventArg.Image);
                                byte[] resizedImage = new byte[buffer.LongSize];
                                using (var stream = new MemoryStream(resizedImage))
                                {
                                    buffer.WriteTo(stream);
                                    using (NBuffer nbuffer = eventArg.Template.Save())
                                    {
                                        byte[] bytes = nbuffer.ToArray();
                                        var identifiedData = new List<IdentificationTypeValuePair>();
                                        var identifiedDataForHistory = new List<IdentificationTypeValuePair>();
                                        if (Settings.Default.LogStatistics)
                                        {
                                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Extracted face template with size: {0} bytes", bytes.Length));
                                        }
                                        var typeValue = new IdentificationTypeValuePair
                                        {
                                            IdType = IdentificationType.Face,
                                            IdentificationValue = bytes,
                                            PeripheralId = capture.DbId
                                        };
                                        if (Settings.Default.SaveEventLogImages)
                                            typeValue.ImageValue = resizedImage;

                                        var typeValueForHistory = new IdentificationTypeValuePair
                                        {
                                            IdType = IdentificationType.Face,
                                            IdentificationValue = bytes,
                                            ImageValue = originalImage,
                                            HardwareId = capture.DeviceId.GetBase64EncodedDeviceId(),
                                            CreatedTime = DateTime.Now
                                        };


                                        List<long> ids = null;
                                        // Paired camera: the first usable pending input from a
                                        // paired source is combined with the face record; with
                                        // none, Error is reported without a service call.
                                        if (VerificatationMode(capture.DbId, out ids))
                                        {
                                            foreach (var id in ids)
                                            {
                                                IdentificationTypeValuePair removed;
                                                _keyboardInputForPairedDevices.TryGetValue(id, out removed);
                                                if (removed != null)
                                                {
                                                    var idType = IdentificationType.NotDefined;
                                                    var itemOk = true;
                                                    switch (removed.IdType)
                                                    {
                                                        case IdentificationType.PinPad:
                                                            idType = IdentificationType.LoginNameThenFace;
                                                            if (removed.KnownUserData == null ||
                                                                string.IsNullOrEmpty(removed.KnownUserData.LoginName))
                                                                itemOk = false;
                                                            break;
                                                        case IdentificationType.RfidTag:
                                                            idType = IdentificationType.RfidThenFace;
                                                            if (removed.IdentificationValue == null)
                                                                itemOk = false;
                                                            break;
                                                        case IdentificationType.Barcode:
                                                            idType = IdentificationType.BarcodeThenFace;
                                                            if (removed.IdentificationValue == null)
                                                                itemOk = false;
                                                            break;
                                                        default:
                                                            itemOk = false;
                                                            break;
                                                    }
                                                    if (itemOk)
                                                    {
                                                        identifiedData.Add(removed);
                                                        identifiedData.Add(typeValue);
                                                        // The first factor's RawValue, such as an unencoded
                                                        // RFID id, is copied onto the face record; since the
                                                        // face record is identifiedData.Last(), SetResult
                                                        // passes it on to ExecuteExternalApp, whose 'rfid'
                                                        // argument reads it.
                                                        typeValue.RawValue = removed.RawValue;
                                                        identifiedDataForHistory.Add(typeValueForHistory);
                                                        identifiedDataForHistory.Add(removed);
                                                        Task.Factory.StartNew(
                                                    () =>
                                                            OnTemplateCaptured(sender, idType, identifiedData,
                                                                identifiedDataForHistory,
                                                                removed.KnownUserData, _ctx.IsOfflineMode));

                                                        // The template and image bytes were copied above, so
                                                        // the queued task no longer needs these objects.
                                                        eventArg.Image?.Dispose();
                                                        eventArg.Template?.Dispose();

                                                        return;
                                                    }
                                                       
                                                    
                                                }
                                            }
                                            capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                                            return;
                                        }
                                        else
                                        {
                                            // Unpaired camera: the face alone is submitted as
                                            // Face.
                                            identifiedData.Add(typeValue);
                                            identifiedDataForHistory.Add(typeValueForHistory);
                                            Task.Factory.StartNew(
                                           () => OnTemplateCaptured(sender, IdentificationType.Face, identifiedData, identifiedDataForHistory, null, _ctx.IsOfflineMode));

                                            eventArg.Image?.Dispose();
                                            eventArg.Template?.Dispose();
                                            return;
                                        }

                                       
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("fingerDevice_CaptureCompleted failed");
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                        }
                        capture.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Error
                        });
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Encodes an image as JPEG into an array of exactly the buffer's length; the MemoryStream
        /// wraps that fixed array and WriteTo fills it.
        /// </summary>
        private byte[] GetOriginalByteBuffer(NImage img)
        {
            using (NBuffer buffer = img.Save(NImageFormat.Jpeg))
            {
                var bytes = new byte[buffer.LongSize];
                using (var stream = new MemoryStream(bytes))
                {
                    buffer.WriteTo(stream);
                }
                return bytes;
            }
        }

        /// <summary>
        /// Submits a keyboard login and password. If the keyboard is itself a paired source, direct
        /// submission is refused with VerificationFailed, and its input is combined with a
        /// biometric capture through passwordDevice_LoginNameChanged instead. Any failure,
        /// including null event args, ends in an Error result.
        /// </summary>
        private void passwordDevice_CaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NKeyboardEventArgs;
                if (capture != null)
                {
                    try
                    {
                        if (_pairedPeripherals.ContainsKey(capture.DbId))
                        {
                            capture.SetResults(new TaskEnrollEventData
                            {
                                Status = TaskEnrollmentStatusCode.VerificationFailed
                            });
                            return;
                        }

                        byte[] pass = null;
                        if (!string.IsNullOrEmpty(args.KeyboardLogin.Password))
                        {
                            // The password is encoded with GetEncodedPassword and then as UTF-8;
                            // an empty password leaves the value null.
                            pass = Encoding.UTF8.GetBytes(args.KeyboardLogin.Password.GetEncodedPassword());
                        }

                        var loginPass = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.Password,
                            IdentificationValue = pass,
                            ImageValue = null,
                            HardwareId = capture.DeviceId.GetBase64EncodedDeviceId(),
                            CreatedTime = DateTime.Now,
                            PeripheralId = capture.DbId,
                            KnownUserData = new User() { LoginName = args.KeyboardLogin.LoginName }
                        };

                       
                        var identifiedData = new List<IdentificationTypeValuePair>() { loginPass };
                        // The same list serves as submitted and history data, and a User carrying
                        // only the login name goes along as known user data.
                        Task.Factory.StartNew(
                                       () => OnTemplateCaptured(sender, IdentificationType.PinPad, identifiedData, identifiedData, new User() { LoginName = args.KeyboardLogin.LoginName}, _ctx.IsOfflineMode));
                        return;
                    }
                    catch (Exception)
                    {
                       
                    }
                    capture.SetResults(new TaskEnrollEventData
                    {
                        Status = TaskEnrollmentStatusCode.Error
                    });
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("passwordDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Submits a scanned barcode. The paired check and the record use the DbId and HardwareId
        /// carried in the event args, that is the scanning peripheral's, not the keyboard control's
        /// own.
        /// </summary>
        private void PasswordDevice_BarcodeCaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NBarcodeEventArgs;
                if (capture != null)
                {
                    try
                    {
                        if (_pairedPeripherals.ContainsKey(args.BarcodeLogin.DbId))
                        {
                            capture.SetResults(new TaskEnrollEventData
                            {
                                Status = TaskEnrollmentStatusCode.VerificationFailed
                            });
                            return;
                        }

                        var loginPass = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.Barcode,
                            IdentificationValue = Encoding.UTF8.GetBytes(args.BarcodeLogin.Id.GetEncodedPassword()),
                            ImageValue = null,
                            HardwareId = args.BarcodeLogin.HardwareId,
                            CreatedTime = DateTime.Now,
                            PeripheralId = args.BarcodeLogin.DbId
                        };


                        var identifiedData = new List<IdentificationTypeValuePair>() { loginPass };
                        Task.Factory.StartNew(
                                       () => OnTemplateCaptured(sender, IdentificationType.Barcode, identifiedData, identifiedData, null, _ctx.IsOfflineMode));
                        return;
                    }
                    catch (Exception)
                    {
                       
                    }
                    capture.SetResults(new TaskEnrollEventData
                    {
                        Status = TaskEnrollmentStatusCode.Error
                    });
                }
            }
            catch (Exception e2)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e2);
            }
        }

        /// <summary>
        /// As the barcode handler, for an RFID read arriving through the keyboard control; RawValue
        /// keeps the unencoded id for the 'rfid' external argument.
        /// </summary>
        private void PasswordDevice_RfidCaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NRfidEventArgs;
                if (capture != null)
                {
                    try
                    {
                        if (_pairedPeripherals.ContainsKey(args.RfidLogin.DbId))
                        {
                            capture.SetResults(new TaskEnrollEventData
                            {
                                Status = TaskEnrollmentStatusCode.VerificationFailed
                            });
                            return;
                        }

                        var loginPass = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.RfidTag,
                            IdentificationValue = Encoding.UTF8.GetBytes(args.RfidLogin.Id.GetEncodedPassword()),
                            RawValue = args.RfidLogin.Id,
                            ImageValue = null,
                            HardwareId = args.RfidLogin.HardwareId,
                            CreatedTime = DateTime.Now,
                            PeripheralId = args.RfidLogin.DbId
                        };


                        var identifiedData = new List<IdentificationTypeValuePair>() { loginPass };
                        Task.Factory.StartNew(
                                       () => OnTemplateCaptured(sender, IdentificationType.RfidTag, identifiedData, identifiedData, null, _ctx.IsOfflineMode));
                        return;
                    }
                    catch (Exception)
                    {
                        
                    }
                    capture.SetResults(new TaskEnrollEventData
                    {
                        Status = TaskEnrollmentStatusCode.Error
                    });
                }
            }
            catch (Exception e2)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("PasswordDevice_RfidCaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e2);
            }
        }

        /// <summary>
        /// Submits a read from a networked RFID control using the control's own DbId and DeviceId.
        /// A paired reader is refused with VerificationFailed, because paired readers feed the
        /// pending store through mobotixRfidDevice_IdChanged instead.
        /// </summary>
        private void MobotixRfidDevice_CaptureCompleted(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as MobotixRfidCaptureDevice;

                var args = e as NRfidEventArgs;
                if (capture != null)
                {
                    try
                    {
                        if (_pairedPeripherals.ContainsKey(capture.DbId))
                        {
                            capture.SetResults(new TaskEnrollEventData
                            {
                                Status = TaskEnrollmentStatusCode.VerificationFailed
                            });
                            return;
                        }

                        var loginPass = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.RfidTag,
                            IdentificationValue = Encoding.UTF8.GetBytes(args.RfidLogin.Id.GetEncodedPassword()),
                            ImageValue = null,
                            HardwareId = capture.DeviceId.GetBase64EncodedDeviceId(),
                            CreatedTime = DateTime.Now,
                            PeripheralId = capture.DbId
                        };


                        var identifiedData = new List<IdentificationTypeValuePair>() { loginPass };
                        Task.Factory.StartNew(
                                       () => OnTemplateCaptured(sender, IdentificationType.RfidTag, identifiedData, identifiedData, null, _ctx.IsOfflineMode));
                        return;
                    }
                    catch (Exception)
                    {
                        
                    }
                    capture.SetResults(new TaskEnrollEventData
                    {
                        Status = TaskEnrollmentStatusCode.Error
                    });
                }
            }
            catch (Exception e2)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("mobotixRfiddevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e2);
            }
        }

        /// <summary>
        /// Reverse lookup in the pairing map: collects every source whose target list contains
        /// peripheralId. Example: with {10: [3, 4], 11: [3]}, peripheral 3 gives [10, 11] and true,
        /// and peripheral 5 gives an empty list and false. keys is never null on return.
        /// </summary>
        private bool VerificatationMode(long peripheralId, out List<long> keys)
        {
            keys = new List<long>();
            foreach (var pair in _pairedPeripherals)
            {
                if (pair.Value.Contains(peripheralId))
                {
                    keys.Add(pair.Key);
                }
            }
            return keys.Count > 0;
        }

        /// <summary>
        /// Called as the login name changes. An empty name drops any pending entry and sets the
        /// paired cameras back to waiting, or all cameras when the keyboard is unpaired and
        /// detection is event driven. A non-empty name on a paired keyboard replaces the pending
        /// entry, restarts its expiry and releases the paired cameras; on an unpaired keyboard with
        /// event-driven detection it releases all cameras.
        /// </summary>
        private void passwordDevice_LoginNameChanged(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NKeyboardEventArgs;

                if (string.IsNullOrEmpty(args.KeyboardLogin.LoginName))
                {
                    if (_keyboardInputForPairedDevices.ContainsKey(capture.DbId))
                    {
                        IdentificationTypeValuePair val;
                        _keyboardInputForPairedDevices.TryRemove(capture.DbId, out val);
                    }

                    if (_pairedPeripherals.ContainsKey(capture.DbId))
                    {
                        NotifyCanStartFaceDetectionForPairedDevices(capture.DbId, true);
                    }
                    else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                    {
                        NotifyCanStartFaceDetection(true);
                    }

                    return;
                }

                if (capture != null)
                {
                    try
                    {
                        var typeValue = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.PinPad,
                            IdentificationValue = string.IsNullOrEmpty(args.KeyboardLogin.Password)
                                ? null
                                : Encoding.UTF8.GetBytes(args.KeyboardLogin.Password.GetEncodedPassword()),
                            ImageValue = null,
                            HardwareId = capture.DeviceId.GetBase64EncodedDeviceId(),
                            CreatedTime = DateTime.Now,
                            KnownUserData = new User() { LoginName = args.KeyboardLogin.LoginName }
                        };

                        // Remove then add replaces the pending value, because TryAdd never
                        // overwrites an existing key.
                        if (_pairedPeripherals.ContainsKey(capture.DbId))
                        {
                            if (_keyboardInputForPairedDevices.ContainsKey(capture.DbId))
                            {
                                IdentificationTypeValuePair val;
                                _keyboardInputForPairedDevices.TryRemove(capture.DbId, out val);
                            }

                            if (!string.IsNullOrEmpty(typeValue.KnownUserData.LoginName))
                            {
                                _keyboardInputForPairedDevices.TryAdd(capture.DbId, typeValue);
                                if (_lastBarcodeScannedTime.ContainsKey(capture.DbId))
                                {
                                    DateTime time;
                                    _lastBarcodeScannedTime.TryRemove(capture.DbId, out time);
                                }
                                // Every change restamps the time, so expiry counts from the last
                                // change, not the first.
                                _lastBarcodeScannedTime.TryAdd(capture.DbId, DateTime.Now);
                                NotifyCanStartFaceDetectionForPairedDevices(capture.DbId, false);
                            }
                        }
                        else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                        {
                            NotifyCanStartFaceDetection(false);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Same pattern as passwordDevice_LoginNameChanged for barcode scans, keyed by the scanning
        /// peripheral's DbId from the event args rather than the keyboard control's.
        /// </summary>
        private void PasswordDevice_BarcodeChanged(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NBarcodeEventArgs;

                if (string.IsNullOrEmpty(args.BarcodeLogin.Id))
                {
                    if (_keyboardInputForPairedDevices.ContainsKey(args.BarcodeLogin.DbId))
                    {
                        IdentificationTypeValuePair val;
                        _keyboardInputForPairedDevices.TryRemove(args.BarcodeLogin.DbId, out val);
                    }

                    if (_pairedPeripherals.ContainsKey(args.BarcodeLogin.DbId))
                    {
                        NotifyCanStartFaceDetectionForPairedDevices(args.BarcodeLogin.DbId, true);
                    }
                    else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                    {
                        NotifyCanStartFaceDetection(true);
                    }

                    return;
                }

                if (capture != null)
                {
                    try
                    {
                        var typeValue = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.Barcode,
                            IdentificationValue = Encoding.UTF8.GetBytes(args.BarcodeLogin.Id.GetEncodedPassword()),
                            ImageValue = null,
                            HardwareId = args.BarcodeLogin.HardwareId,
                            CreatedTime = DateTime.Now
                        };

                        if (_pairedPeripherals.ContainsKey(args.BarcodeLogin.DbId))
                        {
                            if (_keyboardInputForPairedDevices.ContainsKey(args.BarcodeLogin.DbId))
                            {
                                IdentificationTypeValuePair val;
                                _keyboardInputForPairedDevices.TryRemove(args.BarcodeLogin.DbId, out val);
                            }

                            if (typeValue.IdentificationValue != null)
                            {
                                _keyboardInputForPairedDevices.TryAdd(args.BarcodeLogin.DbId, typeValue);
                                if (_lastBarcodeScannedTime.ContainsKey(args.BarcodeLogin.DbId))
                                {
                                    DateTime time;
                                    _lastBarcodeScannedTime.TryRemove(args.BarcodeLogin.DbId, out time);
                                }
                                _lastBarcodeScannedTime.TryAdd(args.BarcodeLogin.DbId, DateTime.Now);
                                NotifyCanStartFaceDetectionForPairedDevices(args.BarcodeLogin.DbId, false);
                            }
                        }
                        else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                        {
                            NotifyCanStartFaceDetection(false);
                        }

                       
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("PasswordDevice_BarcodeChanged failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }


        /// <summary>
        /// Same pattern for RFID reads through the keyboard control, keyed by the reader's DbId
        /// from the event args; RawValue keeps the unencoded id for later external calls.
        /// </summary>
        private void PasswordDevice_RfidChanged(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as PasswordCaptureDevice;

                var args = e as NRfidEventArgs;

                if (string.IsNullOrEmpty(args.RfidLogin.Id))
                {
                    if (_keyboardInputForPairedDevices.ContainsKey(args.RfidLogin.DbId))
                    {
                        IdentificationTypeValuePair val;
                        _keyboardInputForPairedDevices.TryRemove(args.RfidLogin.DbId, out val);
                    }

                    if (_pairedPeripherals.ContainsKey(args.RfidLogin.DbId))
                    {
                        NotifyCanStartFaceDetectionForPairedDevices(args.RfidLogin.DbId, true);
                    }
                    else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                    {
                        NotifyCanStartFaceDetection(true);
                    }

                    return;
                }

                if (capture != null)
                {
                    try
                    {
                        var typeValue = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.RfidTag,
                            IdentificationValue = Encoding.UTF8.GetBytes(args.RfidLogin.Id.GetEncodedPassword()),
                            ImageValue = null,
                            RawValue = args.RfidLogin.Id,
                            HardwareId = args.RfidLogin.HardwareId,
                            CreatedTime = DateTime.Now
                        };

                        if (_pairedPeripherals.ContainsKey(args.RfidLogin.DbId))
                        {
                            if (_keyboardInputForPairedDevices.ContainsKey(args.RfidLogin.DbId))
                            {
                                IdentificationTypeValuePair val;
                                _keyboardInputForPairedDevices.TryRemove(args.RfidLogin.DbId, out val);
                            }

                            if (typeValue.IdentificationValue != null)
                            {
                                _keyboardInputForPairedDevices.TryAdd(args.RfidLogin.DbId, typeValue);
                                if (_lastBarcodeScannedTime.ContainsKey(args.RfidLogin.DbId))
                                {
                                    DateTime time;
                                    _lastBarcodeScannedTime.TryRemove(args.RfidLogin.DbId, out time);
                                }
                                _lastBarcodeScannedTime.TryAdd(args.RfidLogin.DbId, DateTime.Now);
                                NotifyCanStartFaceDetectionForPairedDevices(args.RfidLogin.DbId, false);
                            }
                        }
                        else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                        {
                            NotifyCanStartFaceDetection(false);
                        }
                    }
                    catch (Exception)
                    {
                       
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("PasswordDevice_RfidChanged failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Same pattern for networked RFID controls, keyed by the control's own DbId; null event
        /// args count as an empty read. A non-empty read also stores the reported alarm number for
        /// the next control created for this peripheral.
        /// </summary>
        private void mobotixRfidDevice_IdChanged(object sender, EventArgs e)
        {
            try
            {
                var capture = sender as MobotixRfidCaptureDevice;

                var args = e as NRfidEventArgs;

                if (capture != null)
                {
                    try
                    {
                        if (args == null || string.IsNullOrEmpty(args.RfidLogin.Id))
                        {
                            if (_keyboardInputForPairedDevices.ContainsKey(capture.DbId))
                            {
                                IdentificationTypeValuePair val;
                                _keyboardInputForPairedDevices.TryRemove(capture.DbId, out val);
                            }

                            if (_pairedPeripherals.ContainsKey(capture.DbId))
                            {
                                NotifyCanStartFaceDetectionForPairedDevices(capture.DbId, true);
                            }
                            else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                            {
                                NotifyCanStartFaceDetection(true);
                            }

                            return;
                        }

                        // Remove then add, because TryAdd does not replace an existing value.
                        _rfidAlarms.TryRemove(capture.DbId, out var oldAlarm);
                        _rfidAlarms.TryAdd(capture.DbId, args.RfidLogin.Alarmnumber);


                        var typeValue = new IdentificationTypeValuePair
                        {
                            IdType = IdentificationType.RfidTag,
                            IdentificationValue = string.IsNullOrEmpty(args.RfidLogin.Id)
                                ? null
                                : Encoding.UTF8.GetBytes(args.RfidLogin.Id.GetEncodedPassword()),
                            ImageValue = null,
                            HardwareId = capture.DeviceId.GetBase64EncodedDeviceId(),
                            CreatedTime = DateTime.Now
                        };

                        if (_pairedPeripherals.ContainsKey(capture.DbId))
                        {
                            if (_keyboardInputForPairedDevices.ContainsKey(capture.DbId))
                            {
                                IdentificationTypeValuePair val;
                                _keyboardInputForPairedDevices.TryRemove(capture.DbId, out val);
                            }
          
                            // Unlike the keyboard handlers there is no null check before storing,
                            // since an empty id already returned above.
                            _keyboardInputForPairedDevices.TryAdd(capture.DbId, typeValue);
                            if (_lastBarcodeScannedTime.ContainsKey(capture.DbId))
                            {
                                DateTime time;
                                _lastBarcodeScannedTime.TryRemove(capture.DbId, out time);
                            }
                            _lastBarcodeScannedTime.TryAdd(capture.DbId, DateTime.Now);
                            NotifyCanStartFaceDetectionForPairedDevices(capture.DbId, false);
                        }
                        else if (Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                        {
                            NotifyCanStartFaceDetection(false);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Runs on a pool thread. It resets the idle clock used by _deviceStopTimer_Tick, submits
        /// the identities and routes the result back to the capturing device. Any failure, and any
        /// response without a ReturnValue, falls through to an InternalFailure result on
        /// identifiedData.Last(), the capturing device's record, with peripheral id -1.
        /// </summary>
        private void OnTemplateCaptured(object device, IdentificationType idType,
            List<IdentificationTypeValuePair> identifiedData, List<IdentificationTypeValuePair> identifiedDataForHistory, User user = null, bool isOffline = false)
        {
            // The idle clock is reset first, so the idle timer sees activity even when the call
            // below fails. The address falls back to the PC name when DeviceAddress is empty.
            try
            {
                _lastDeviceCaptureTime = DateTime.Now;

                string address = Settings.Default.DeviceAddress;
                if (string.IsNullOrEmpty(address))
                {
                    address = StaticData.PCName;
                }

                NCheckServiceReturnValue<TaskEnrollEventData> retVal = null;
                if (isOffline)
                {
                    // The choice comes from the view model's IsOfflineMode passed in. Offline
                    // submissions go straight to the local store with '-1' as terminal id; the
                    // online branch uses Service, which follows this control's own IsOfflineMode.
                    retVal = ServiceManager.OfflineService.SelfEnrollWithIdType(
                        Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        "-1", string.Empty, DateTime.Now.ToLocalTime(), user, idType,
                        identifiedData.ToArray(), StaticData.Device.Lat,
                        StaticData.Device.Lon,
                        address, StaticData.Device.Alt);
                }
                else
                {
                    retVal = Service.SelfEnrollWithIdType(
                        Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture), string.Empty,
                        DateTime.Now.ToLocalTime(), user, idType,
                        identifiedData.ToArray(), StaticData.Device.Lat,
                        StaticData.Device.Lon,
                        address, StaticData.Device.Alt);
                }

               

                // Logs the first problem found; the logging does not decide the outcome below.
                if (retVal == null)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Null check-in response");
                }
                else if (retVal.ReturnValue == null)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Null check-in retval");
                }
                else if (retVal.Code != ReturnCode.Ok)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel)
                        .LogInfoMessage("Error response code:" + retVal.Code);
                }
                else if (String.IsNullOrEmpty(retVal.ReturnValue.Status.ToString()))
                {
                    NLogger.GetLogger(ModuleName.ControlPanel)
                        .LogInfoMessage("Error response return value status");
                }

                if (retVal != null && retVal.ReturnValue != null)
                {
                    if (retVal.Code == ReturnCode.Ok ||
                        !String.IsNullOrEmpty(retVal.ReturnValue.Status.ToString()))
                    {
                        if (retVal.ReturnValue.Status == TaskEnrollmentStatusCode.Success)
                        {
                            var userStatus = new UserOnlineStatus();
                            userStatus.UserId = retVal.ReturnValue.UserId;
                            userStatus.Online = retVal.ReturnValue.Events[0].EventId == 1 ? true : false;
                            userStatus.LastTimeStamp = retVal.ReturnValue.TimeStamp;
                            userStatus.LastModifiedDate = retVal.ReturnValue.TimeStamp;
                        }

                        // Unidentified biometric captures are uploaded when
                        // SendUnidentifiedTemplates is set. The capture handlers put the biometric
                        // record first in the history list, so index 0 is the modality even for
                        // paired captures. Data is replaced with the first record of the parsed
                        // template; an upload failure is only logged and does not change the
                        // result.
                        if (retVal.ReturnValue.Status == TaskEnrollmentStatusCode.UserNotFound && Settings.Default.SendUnidentifiedTemplates &&
                            identifiedDataForHistory.Count > 0)
                        {
                            if (identifiedDataForHistory[0].IdType == IdentificationType.Face ||
                                identifiedDataForHistory[0].IdType == IdentificationType.Fp ||
                                identifiedDataForHistory[0].IdType == IdentificationType.Iris)
                            {
                                try
                                {
                                    var error = new ErrorModality
                                    {
                                        CustomerId = Settings.Default.CustomerId,
                                        Data = identifiedDataForHistory[0].IdentificationValue,
                                        ImageData = identifiedDataForHistory[0].ImageValue,
                                        TimeStamp = DateTime.Now,
                                        Type = identifiedDataForHistory[0].IdType,
                                        ErrorModalityId = -1
                                    };

                                    switch (identifiedDataForHistory[0].IdType)
                                    {
                                        case IdentificationType.Face:
                                            var faceTemplate = new NLTemplate(identifiedDataForHistory[0].IdentificationValue);
                                            error.Data = faceTemplate.Records[0].Save().ToArray();
                                            break;
                                        case IdentificationType.Fp:
                                            var fingerTemplate = new NFTemplate(identifiedDataForHistory[0].IdentificationValue);
                                            error.Data = fingerTemplate.Records[0].Save().ToArray();
                                            break;
                                        case IdentificationType.Iris:
                                            var irisTemplate = new NTemplate(identifiedDataForHistory[0].IdentificationValue);
                                            error.Data = irisTemplate.Irises.Records[0].Save().ToArray();
                                            break;

                                    }

                                    Service.PutErrorModality("-1", error);
                                }
                                catch (Exception e)
                                {
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                                }
                            }
                        }

                        // identifiedData.Last() is the capturing device's record, so its type
                        // picks the control cast in SetResult and its PeripheralId picks the
                        // external programs.
                        SetResult(identifiedData.Last(), device, identifiedData.Last().PeripheralId, retVal.ReturnValue);

                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
            SetResult(identifiedData.Last(), device, -1,
                new TaskEnrollEventData() { Status = TaskEnrollmentStatusCode.Error });
        }

        /// <summary>
        /// Set result
        /// </summary>
        /// <param name="idType">Captured data</param>
        /// <param name="device">Device</param>
        /// <param name="peripheralId">PEripheral where data was captured id</param>
        /// <param name="eventInfo"></param>
        private void SetResult(IdentificationTypeValuePair idType, object device, long peripheralId,
            TaskEnrollEventData eventInfo)
        {
            // Marshals synchronously, so the pool thread of OnTemplateCaptured waits until the
            // result is shown. The record's IdType decides how the sender is cast. After a
            // successful check-in on a paired biometric peripheral, the pending inputs of its
            // paired sources are removed so they cannot be used again. Exceptions are swallowed.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(
                    new Action<IdentificationTypeValuePair, object, long, TaskEnrollEventData>(SetResult),
                    idType, device, peripheralId, eventInfo);
                return;
            }

            try
            {
                List<long> ids = null;
                IdentificationTypeValuePair tmp = null;
                switch (idType.IdType)
                {
                    case IdentificationType.Face:
                        var faceCapture = device as FaceCaptureDevice;
                        faceCapture.SetResults(eventInfo);

                        // Face results run external programs on a pool thread, so the UI is not
                        // held up by them.
                        Task.Factory.StartNew(
                       () => ExecuteExternalApp(peripheralId, eventInfo, idType));
                        
                        // A face camera goes back to waiting after a successful paired check-in,
                        // or after any result when detection is event driven.
                        if (((eventInfo != null && eventInfo.Status == TaskEnrollmentStatusCode.Success) &&
                             VerificatationMode(faceCapture.DbId, out ids)) ||
                            Settings.Default.ActivateFaceDetectionOnDeviceEvent)
                        {
                            
                            faceCapture.SetWaitingForPair(true);
                            foreach (var id in ids)
                            {
                                _keyboardInputForPairedDevices.TryRemove(id, out tmp);
                            }
                        }
                        break;
                    case IdentificationType.Fp:
                        var fingerCapture = device as FingerCaptureDevice;
                        fingerCapture.SetResults(eventInfo);

                        // Finger and iris results run external programs here on the UI thread, so
                        // a slow program start or web call holds the UI until it returns.
                        ExecuteExternalApp(peripheralId, eventInfo, idType);


                        if ((eventInfo != null && eventInfo.Status == TaskEnrollmentStatusCode.Success) &&
                            VerificatationMode(fingerCapture.DbId, out ids))
                        {
                            foreach (var id in ids)
                            {
                                _keyboardInputForPairedDevices.TryRemove(id, out tmp);
                            }
                        }
                        break;
                    case IdentificationType.Iris:
                        var irisCapture = device as IrisCaptureDevice;
                        irisCapture.SetResults(eventInfo);

                        ExecuteExternalApp(peripheralId, eventInfo, idType);
                        

                        if ((eventInfo != null && eventInfo.Status == TaskEnrollmentStatusCode.Success) &&
                            VerificatationMode(irisCapture.DbId, out ids))
                        {
                            foreach (var id in ids)
                            {
                                _keyboardInputForPairedDevices.TryRemove(id, out tmp);
                            }
                        }
                        break;
                    case IdentificationType.PinPad:
                    case IdentificationType.RfidTag:
                    case IdentificationType.Barcode:
                        // Only a PasswordCaptureDevice sender receives the result and triggers
                        // external programs here.
                        var passwordCapture = device as PasswordCaptureDevice;
                        if (passwordCapture != null)
                        {
                            passwordCapture.SetResults(eventInfo);
                            ExecuteExternalApp(peripheralId, eventInfo, idType);

                        }
                        break;
                    case IdentificationType.NotDefined:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs the external programs and web calls configured for the peripheral and event. Only
        /// Success and UserNotFound results proceed. For UserNotFound the event id and login name
        /// stay -1, so only entries whose EventIdentifiers contain -1 fire. The peripheral is found
        /// by PeripheralId; with none, nothing runs. An existing local file runs through
        /// DeviceUtil; otherwise an absolute http or https path is called with a query built from
        /// the result.
        /// </summary>
        private void ExecuteExternalApp(long deviceId, TaskEnrollEventData eventInfo, IdentificationTypeValuePair typeValue)
        {
            try
            {
                if (eventInfo.Status != TaskEnrollmentStatusCode.Success &&
                  eventInfo.Status != TaskEnrollmentStatusCode.UserNotFound &&
                  eventInfo.Status != TaskEnrollmentStatusCode.Success)
                    return;

                var eventId = -1;
                var loginName = "-1";
                if (eventInfo.Status == TaskEnrollmentStatusCode.Success)
                {
                    eventId = (int)eventInfo.Events[0].EventId;
                    loginName = eventInfo.LoginName;
                }

                Peripheral peripheral = null;
                List<ExternalExecutable> exelist = new List<ExternalExecutable>();
                lock (_executableLock)
                {
                    peripheral = _peripherals.Values.Where(x => x.PeripheralId == deviceId).FirstOrDefault();
                    if (peripheral != null)
                    {
                        exelist = _executables.Where(x => x.PeripheralId == peripheral.PeripheralId && x.EventIdentifiers.Contains(eventId)).ToList();
                    }
                }

                // Each executable is handled on its own: a failure of one program or call is
                // logged and the rest still run.
                foreach (var exe in exelist)
                {
                    if (System.IO.File.Exists(exe.RawExecutablePath))
                    {
                        try
                        {
                            DeviceUtil.ExecuteExternalExe(exe, peripheral, typeValue, eventInfo, false);
                        }
                        catch (Exception exception)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Serverside external executables execution error");
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                        }
                    }
                    else if (IsValidUri(exe.RawExecutablePath))
                    {
                        string argString = String.Empty;

                        // With EventArgs the query starts 'login=<name>&eventid=<id>', and each
                        // optional argument is appended as '&key=value'.
                        if (exe.EventArgs)
                        {
                            argString = string.Format("{0}={1}&{2}={3}", "login", loginName, "eventid", eventId);
                        }

                        var args = exe.GetOptionalArgs();

                        if (args != null)
                        {
                            foreach (var arg in args)
                            {
                                if (arg.Equals("uname"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "uname",
                                        eventInfo.UserName);

                                }

                                if (arg.Equals("usrstatus"))
                                {
                                    // usrstatus is 0 for Success and 1 for UserNotFound, the only
                                    // two statuses that reach this point.
                                    argString += string.Format("{0}{1}={2}", "&", "usrstatus",
                                        eventInfo.Status == TaskEnrollmentStatusCode.Success ? 0 : 1);

                                }

                                if (arg.Equals("empid"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "empid",
                                        eventInfo.EmployeeId);

                                }

                                if (arg.Equals("latlon"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "latlon",
                                        eventInfo.LatLon);

                                }

                                if (arg.Equals("pid"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "pid",
                                        peripheral.PeripheralId);

                                }

                                if (arg.Equals("shiftgroup"))
                                {
                                    // shiftgroup takes the first shift group, or -1 when there is
                                    // none.
                                    if (eventInfo.ShiftGrops != null && eventInfo.ShiftGrops.Count > 0)
                                    {
                                        argString += string.Format("{0}{1}={2}", "&", "shiftgroup",
                                            eventInfo.ShiftGrops[0]);

                                    }
                                    else
                                    {
                                        argString += string.Format("{0}{1}={2}", "&", "shiftgroup",
                                                        -1);

                                    }
                                }

                                // The '/' in MM/dd/yy is the current culture's date separator, so
                                // the text differs by locale; time uses the constant format 'c',
                                // for example 09:05:03.
                                if (arg.Equals("date"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "date",
                                       eventInfo.TimeStamp.Date.ToString("MM/dd/yy"));

                                }

                                if (arg.Equals("time"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "time",
                                     eventInfo.TimeStamp.TimeOfDay.ToString("c"));

                                }

                                // rfid is added only when the routed record has a RawValue, such
                                // as a paired face capture after an RFID read or an RFID read
                                // through the keyboard control.
                                if (arg.Equals("rfid") && typeValue != null && typeValue.RawValue != null)
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "rfid",
                                     typeValue.RawValue);

                                }

                                if (arg.Equals("address"))
                                {
                                    argString += string.Format("{0}{1}={2}", "&", "address",
                                     eventInfo.Address);

                                }
                            }
                        }


                        // Without EventArgs the string starts with '&', which is dropped. Example:
                        // arguments uname and pid give '&uname=X&pid=7', then 'uname=X&pid=7'.
                        if (!string.IsNullOrEmpty(argString) && argString.StartsWith("&"))
                        {
                            argString = argString.Remove(0, 1);
                        }

                        // The text before the first '?&' is kept and trimmed; the query is joined
                        // with '&' when that text already has a '?', else with '?'. Example:
                        // 'p?k=1' becomes 'p?k=1&uname=X', and 'p' becomes 'p?uname=X'.
                        var uri = exe.ExecutablePath.Split(new[] { "?&" },
                            StringSplitOptions.RemoveEmptyEntries)[0].Trim();

                        if (uri.Contains("?"))
                        {
                            uri += string.Format("{0}{1}", "&", argString);
                        }
                        else
                        {
                            uri += string.Format("{0}{1}", "?", argString);
                        }

                        try
                        {
                            // EscapeUriString percent-encodes spaces and other characters not
                            // allowed in a URI but leaves '&', '=' and '?' as they are.
                            uri = Uri.EscapeUriString(uri);
                            // The response is disposed unread; an unreachable host or an HTTP
                            // error status throws and is logged with the address.
                            using (var client = System.Net.WebRequest.Create(uri).GetResponse())
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Web API called");
                            }
                        }
                        catch (Exception exception)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("Calling web api {0} failed", uri));
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                        }


                    }
                }

            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Accepts only absolute http or https paths; relative paths and other schemes, such as
        /// file, give false.
        /// </summary>
        private bool IsValidUri(String path)
        {
            Uri uri;
            return Uri.TryCreate(path, UriKind.Absolute, out uri) &&
                 (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Forward lookup: sets the waiting state of the cameras paired to source dbId. false
        /// releases them after new input, and true returns them to waiting after the input is
        /// cleared or expires.
        /// </summary>
        private void NotifyCanStartFaceDetectionForPairedDevices(long dbId, bool setWaiting)
        {
            try
            {
                if (_pairedPeripherals.ContainsKey(dbId))
                {
                    var peripheralIds = _pairedPeripherals[dbId];
                    foreach (var device in _faceCaptureDevices)
                    {
                        if (peripheralIds.Contains(device.Value.DbId))
                            device.Value.SetWaitingForPair(setWaiting);
                    }
                }

            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Applies the waiting state to every face control regardless of pairing; the change
        /// handlers use it when detection is event driven and the input is unpaired.
        /// </summary>
        private void NotifyCanStartFaceDetection(bool setWaiting)
        {
            try
            {
                foreach (var device in _faceCaptureDevices)
                {
                    device.Value.SetWaitingForPair(setWaiting);
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Stops the WMI watchers when the control leaves the visual tree; exceptions are
        /// swallowed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                StopHidSubscriptions();
            }
            catch (Exception)
            {

            }
        }

        #region Helpers

        /// <summary>
        /// Stop comes before Dispose, and nulling the fields lets ToggleHidSubscription create
        /// fresh watchers later.
        /// </summary>
        private void StopHidSubscriptions()
        {
            if (pluggedWatcher != null)
            {
                pluggedWatcher.Stop();
                pluggedWatcher.Dispose();
                pluggedWatcher = null;
            }

            if (unPluggedWatcher != null)
            {
                unPluggedWatcher.Stop();
                unPluggedWatcher.Dispose();
                unPluggedWatcher = null;
            }
        }
        #endregion
    }
}
