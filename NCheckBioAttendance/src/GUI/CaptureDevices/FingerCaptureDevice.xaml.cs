/*
 * Runs one fingerprint reader on the attendance screen. It captures a finger, has the Neurotec
 * biometric client build a template, raises CaptureCompleted with the subject, and then shows the
 * attendance outcome that comes back through SetResults. There are two capture paths, and both
 * feed one extraction loop. A scanner from the shared device manager is scanned by the biometric
 * client itself. A third-party device sends frames through the ICaptureDeviceListener callbacks,
 * and each frame goes in as an image. StartCapture opens the loop. After a result display, an
 * error or a low-quality scan, the control restarts extraction or reopens the frame gate, until
 * CancelCapture clears _isCapturing. One NBiometricClient per device id is kept in a static
 * dictionary and shared by every control built for that id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Neurotec.Images;
using Module.Utility.Data;
using Module.Utility.Util;
using Module.Utility.UI;
using UtilityResources = Module.Utility.Resources.Resources;
using Module.Utility.Converters;
using System.Collections.Generic;
using System.Threading.Tasks;
using Neurotec.NCheck.Device;
using NCheck.Core.Model;
using System.Linq;

namespace NCheckBioAttendance.GUI.CaptureDevices
{
    /// <summary>
    /// Interaction logic for FingerCaptureDevice.xaml
    /// </summary>
    public partial class FingerCaptureDevice : UserControl, ICaptureDeviceListener
    {
        public delegate void CancelEventLogEventHandler(object sender, NCancelEventLogArgs e);
        public delegate void CaptureCompletedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised on the UI thread once a template is made, with NSubjectEventArgs holding the
        /// subject. SetResults only acts after this event, while _isWaitingResults is true.
        /// </summary>
        public event CaptureCompletedEventHandler CaptureCompleted;
        /// <summary>
        /// Raised by the cancel button with the InsertedId of the last stored result. The answer
        /// comes back through SetCancellResult.
        /// </summary>
        public event CancelEventLogEventHandler CancelEventLog;

        NBiometricClient _biometricClient;
        /// <summary>
        /// Static, so controls built for the same device id share one client. Its threshold,
        /// scanner and Cancel calls are shared as well.
        /// </summary>
        static Dictionary<string, NBiometricClient> _biometricClients = new Dictionary<string, NBiometricClient>();
        NDeviceManager _scannerManager;
        NSubject _subject;
        /// <summary>
        /// True from StartCapture until CancelCapture. The restart calls in the completion and
        /// result paths only start a new template while this is set.
        /// </summary>
        bool _isCapturing;
        /// <summary>
        /// Holds the pending BeginCreateTemplate result and is cleared when it completes.
        /// CancelCapture only calls Cancel when this is non-null.
        /// </summary>
        IAsyncResult _captureTask;
        /// <summary>
        /// Makes sure Cancel is sent once per pending extraction. CapturingCompleted resets it.
        /// </summary>
        bool _isCancelled;
        /// <summary>
        /// Blocks a second BeginCreateTemplate while one is still pending.
        /// </summary>
        bool _isExtracting;
        /// <summary>
        /// Set when a template succeeds and cleared when the next extraction starts. A SetResults
        /// that arrives after a new scan has begun is therefore ignored.
        /// </summary>
        bool _isWaitingResults;
        /// <summary>
        /// The status text shown after CancelCapture. It starts empty.
        /// </summary>
        public string IdleText { get; set; }
        public string CapturingMessage { get; set; }

        #region Dependency Properties

        /// <summary>
        /// This and the following string properties are bound by the XAML. AddResultsToResultsPanel
        /// fills them for the result panel.
        /// </summary>
        public string FingerResultEvent
        {
            get { return (string)GetValue(FingerResultEventProperty); }
            set { SetValue(FingerResultEventProperty, value); }
        }
        public static readonly DependencyProperty FingerResultEventProperty =
            DependencyProperty.Register("FingerResultEvent",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerResultUserName
        {
            get { return (string)GetValue(FingerResultUserNameProperty); }
            set { SetValue(FingerResultUserNameProperty, value); }
        }
        public static readonly DependencyProperty FingerResultUserNameProperty =
            DependencyProperty.Register("FingerResultUserName",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerResultEventTime
        {
            get { return (string)GetValue(FingerResultEventTimeProperty); }
            set { SetValue(FingerResultEventTimeProperty, value); }
        }
        public static readonly DependencyProperty FingerResultEventTimeProperty =
            DependencyProperty.Register("FingerResultEventTime",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerResultDay
        {
            get { return (string)GetValue(FingerResultDayProperty); }
            set { SetValue(FingerResultDayProperty, value); }
        }
        public static readonly DependencyProperty FingerResultDayProperty =
            DependencyProperty.Register("FingerResultDay",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerResultWeek
        {
            get { return (string)GetValue(FingerResultWeekProperty); }
            set { SetValue(FingerResultWeekProperty, value); }
        }
        public static readonly DependencyProperty FingerResultWeekProperty =
            DependencyProperty.Register("FingerResultWeek",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerResultMonth
        {
            get { return (string)GetValue(FingerResultMonthProperty); }
            set { SetValue(FingerResultMonthProperty, value); }
        }
        public static readonly DependencyProperty FingerResultMonthProperty =
            DependencyProperty.Register("FingerResultMonth",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The registered name is "FingerDeviceTitle", which bindings must use, even though the
        /// field is called FingerDeviceNameProperty.
        /// </summary>
        public string FingerDeviceTitle
        {
            get { return (string)GetValue(FingerDeviceNameProperty); }
            set { SetValue(FingerDeviceNameProperty, value); }
        }
        public static readonly DependencyProperty FingerDeviceNameProperty =
            DependencyProperty.Register("FingerDeviceTitle",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The status line under the view. Capture progress, device status and exception messages
        /// all write here.
        /// </summary>
        public string FingerStatusText
        {
            get { return (string)GetValue(FingerDeviceStatusProperty); }
            set { SetValue(FingerDeviceStatusProperty, value); }
        }
        public static readonly DependencyProperty FingerDeviceStatusProperty =
            DependencyProperty.Register("FingerStatusText",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string FingerErrorText
        {
            get { return (string)GetValue(FingerDeviceErrorProperty); }
            set { SetValue(FingerDeviceErrorProperty, value); }
        }
        public static readonly DependencyProperty FingerDeviceErrorProperty =
            DependencyProperty.Register("FingerErrorText",
            typeof(string), typeof(FingerCaptureDevice), new UIPropertyMetadata(string.Empty));

        #endregion
        /// <summary>
        /// Switches between the live finger view and the mask image. ShowResult and HideResult read
        /// _maskFingerView to dim whichever one is visible. The setter touches UI elements, so it
        /// must run on the UI thread.
        /// </summary>
        public bool MaskFingerView
        {
            get
            {
                return _maskFingerView;
            }

            set
            {
                _maskFingerView = value;
                if (value)
                {
                    FingerView.Visibility = Visibility.Hidden;
                    FpMask.Visibility = Visibility.Visible;
                }
                else
                {
                    FingerView.Visibility = Visibility.Visible;
                    FpMask.Visibility = Visibility.Hidden;
                }
            }
        }

        bool _maskFingerView;

        public string DeviceId { get; set; }
        public string DeviceCode { get; set; }
        public string DisplayName { get; set; }
        public long DbId { get; set; }
        /// <summary>
        /// The window view model taken from DataContext. It is null when the context is another
        /// type, and then photos and offline-mode wording are skipped.
        /// </summary>
        BaseWindowViewModel _ctx ;
        bool _isThirdPartyDevice;
        /// <summary>
        /// Applied to each new NFinger created in StartExtracting.
        /// </summary>
        Neurotec.Biometrics.NFPosition _position;
        /// <summary>
        /// These two times are only read for statistics logging after a successful template. Until
        /// then they hold the time of construction.
        /// </summary>
        DateTime _templateExtractionBeginTime;
        DateTime _templateExtractionEndTime;
        /// <summary>
        /// The third-party frame gate. onCaptureDataReceived accepts one frame while this is true
        /// and closes it. It reopens after a result, an error or the result display timeout.
        /// </summary>
        bool _canThirdpartyDeviceCapture;
        ExternalCaptureDevice mExternalDevice;
        /// <summary>
        /// The last accepted third-party frame as an NImage. It is disposed when the next accepted
        /// frame replaces it.
        /// </summary>
        NImage _thirdPartyImage;

        public FingerCaptureDevice(string deviceId, long dbId, byte fingerQualityThreashold, bool isThirdPartyDevice, string displayName, string deviceCode)
        {
            _templateExtractionBeginTime = DateTime.Now;
            _templateExtractionEndTime = DateTime.Now;
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;

            IdleText = string.Empty;
            FingerErrorText = string.Empty;

            // A reused client keeps its existing threshold. The fingerQualityThreashold argument
            // is applied only when the client is first created for this id.
            if (_biometricClients.ContainsKey(deviceId))
            {
                _biometricClient = _biometricClients[deviceId];
            }
            else
            {
                // With the device manager off, the client does not pick its own scanner.
                // StartCapture assigns FingerScanner explicitly.
                _biometricClient = new NBiometricClient { UseDeviceManager = false };
                _biometricClient.FingersQualityThreshold = 50;
                _biometricClient.BiometricTypes = NBiometricType.Finger;
                _biometricClient.FingersQualityThreshold = fingerQualityThreashold;
                _biometricClient.Initialize();
                _biometricClients.Add(deviceId, _biometricClient);
            }
            _isThirdPartyDevice = isThirdPartyDevice;
            DisplayName = displayName;
            if (!_isThirdPartyDevice)
            {
                // Only scanner-backed controls keep the shared manager. For third-party devices
                // _scannerManager stays null and is never read.
                _scannerManager = BaseWindow.BaseDeviceManager;
            }

            DeviceId = deviceId;
            DbId = dbId;
            DeviceCode = deviceCode;
            FingerStatusText = UtilityResources.ReaderisNotStarted;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = this.DataContext as BaseWindowViewModel;
        }
        /// <summary>
        /// Reads and writes the shared client, so a change applies to every control with the same
        /// device id. It returns 0 only if no client exists.
        /// </summary>
        public byte FingerQualityThreshold
        {
            get
            {
                if (_biometricClient != null)
                {
                    return _biometricClient.FingersQualityThreshold;
                }
                return 0;
            }
            set
            {
                if (_biometricClient != null)
                {
                    _biometricClient.FingersQualityThreshold = value;
                }
            }
        }

        public NFPosition Position
        {
            get { return _position; }
            internal set { _position = value; }
        }


        /// <summary>
        /// Marshals synchronously to the UI thread. Each call builds a fresh subject and finger
        /// with the current position and shows it, even on the early-return path.
        /// </summary>
        private void StartExtracting()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(StartExtracting));
                return;
            }
            _subject = new NSubject();
            FingerView.Finger = new NFinger() { Position = _position };
            _subject.Fingers.Add(FingerView.Finger);
          
            // A third-party device with no frame yet only opens the gate. onCaptureDataReceived
            // calls back into this method once a frame arrives.
            if (_isThirdPartyDevice &&_thirdPartyImage == null)
            {
                _canThirdpartyDeviceCapture = true;
                FingerStatusText = CapturingMessage;
                return;
            }
            // A new template starts only while capturing and with no extraction pending.
            if(_isCapturing && !_isExtracting && _subject!=null)
            {
              _isExtracting = true;
              if (FingerView.Finger != null)
                {
                FingerView.Finger.Image = null;
                }
                // The third-party frame is attached so the client extracts from it. For a scanner
                // the image stays null and the client captures from the FingerScanner set in
                // StartCapture.
                if (_isThirdPartyDevice)
                {
                    FingerView.Finger.Image = _thirdPartyImage;
                }
                // Cleared here so a late SetResults for the previous scan no longer matches.
                _isWaitingResults = false;
                _templateExtractionBeginTime = DateTime.Now;
                FingerStatusText = CapturingMessage;
                // OnCapturingCompleted is the callback, and it may run off the UI thread.
                _captureTask = _biometricClient.BeginCreateTemplate(_subject, OnCapturingCompleted, null);
            }



        }

        /// <summary>
        /// Records the end time before marshaling, so the logged extraction time does not include
        /// dispatcher delay.
        /// </summary>
        private void OnCapturingCompleted(IAsyncResult r)
        {
            if(Properties.Settings.Default.LogStatistics)
            {
                _templateExtractionEndTime = DateTime.Now;
            }
            if (!Dispatcher.CheckAccess())
            {

                  // InvokeAsync queues the work without blocking the biometric client's callback
                  // thread.
                  Dispatcher.InvokeAsync(() => CapturingCompleted(r));
                  return;
            }

            CapturingCompleted(r);
        }

        private void CapturingCompleted(IAsyncResult r)
        {
            // Both flags are reset before any branch can call StartExtracting, so a restart from
            // here can begin a new template.
            _isCancelled = false;
            _isExtracting = false;
            try
            {
                _captureTask = null;
                // EndCreateTemplate may throw. The catch below turns that into a status message
                // and another attempt.
                NBiometricStatus status = _biometricClient.EndCreateTemplate(r);
                // A cancelled extraction ends quietly, with no error. CancelCapture has already
                // set the idle state; a capture started again since then gets its scan here.
                if (status == NBiometricStatus.Canceled)
                {
                    if (_isCapturing)
                    {
                        StartExtracting();
                    }
                    return;
                }
                else if (status == NBiometricStatus.Ok)
                {

                    if (Properties.Settings.Default.LogStatistics)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Finger extraction started: {0}", _templateExtractionBeginTime));
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Finger extraction end: {0}", _templateExtractionEndTime));
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Finger extraction time: {0} milliseconds", (_templateExtractionEndTime - _templateExtractionBeginTime).TotalMilliseconds));
                    }

                    // From here the control waits for SetResults. No new scan starts until a
                    // result or error arrives.
                    _isWaitingResults = true;
                    FingerStatusText = UtilityResources.Processing;
                    NSubjectEventArgs args = new NSubjectEventArgs { Subject = _subject };
                    CaptureCompleted(this, args);
                }
                else
                {
                    // Shows a low-quality message for three seconds. A scanner rescans at once,
                    // while a third-party device waits for its next frame through the reopened
                    // gate.
                    ShowErrorText(UtilityResources.LowQualityScan);
                    _canThirdpartyDeviceCapture = true;
                    if (!_isThirdPartyDevice)
                    {
                        StartExtracting();
                    }
                }
            }
            catch (Exception ex)
            {
                // With a Neurotec inner exception, code -10 shows InvalidResolution and other
                // codes leave the status text as it was. Any other inner exception shows
                // DeviceError. Each path then retries.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is INeurotecException)
                    {
                        INeurotecException nnex = ex.InnerException as INeurotecException;
                        if (nnex != null && nnex.Code == -10)
                        {
                            FingerStatusText = UtilityResources.InvalidResolution;
                        }
                    }
                    else
                    {
                        FingerStatusText = UtilityResources.DeviceError;
                    }
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(ex.InnerException.ToString());

                    _canThirdpartyDeviceCapture = true;
                    if (!_isThirdPartyDevice)
                    {
                        StartExtracting();
                    }
                    return;

                }

                // Reached only when the exception has no inner exception.
                FingerStatusText = UtilityResources.DeviceInUse;

                _canThirdpartyDeviceCapture = true;
                if (!_isThirdPartyDevice)
                {
                    StartExtracting();
                }
            }
        }

        /// <summary>
        /// Cancel ends the pending extraction, which then completes with status Canceled in
        /// CapturingCompleted. The client is shared per device id, so the cancel reaches it for
        /// every control using that id.
        /// </summary>
        private async Task<int> CancelCaptureTask()
        {
            _biometricClient.Cancel();
            return 0;
        }

        /// <summary>
        /// Opens the capture session. A third-party scanner is driven through its module file
        /// (DeviceCode) by an ExternalCaptureDevice; its frames come in through
        /// onCaptureDataReceived while the frame gate is open.
        /// </summary>
        public void StartCapture()
        {
            if (_isCapturing)
            {
                return;
            }
            if (_isThirdPartyDevice)
            {
                // The external device is created once and reused. Connect is called on every
                // StartCapture.
                if (mExternalDevice == null)
                {
                    mExternalDevice = new ExternalCaptureDevice(DeviceCode, DeviceId);
                    mExternalDevice.SetCaptureDeviceListener(this);
                }
                mExternalDevice.Connect();
                _isCapturing = true;
                _canThirdpartyDeviceCapture = true;
                FingerStatusText = CapturingMessage;
                mExternalDevice.Capture(CaptureDataType.FINGERPRINT, new Point(0, 0));
            }
            else
            {
                // Picks the scanner whose Id matches DeviceId. If none matches, or the match is
                // not an NFScanner, FingerScanner becomes null.
                _biometricClient.FingerScanner = _scannerManager.Devices.FirstOrDefault(x => x.Id.Equals(DeviceId)) as NFScanner;
                _isCapturing = true;
                StartExtracting();
            }
        }

        /// <summary>
        /// Runs on the UI thread. _isCapturing is cleared before the Canceled completion arrives,
        /// so CapturingCompleted does not restart scanning.
        /// </summary>
        public void CancelCapture()
        {
            Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    if (_isCapturing)
                    {
                        if (_isThirdPartyDevice)
                        {
                            if (mExternalDevice != null)
                            {
                                mExternalDevice.CancelCapture(CaptureDataType.FINGERPRINT);
                            }
                        }
                        else
                        {
                            // Only the scanner path has a client task to cancel. A third-party
                            // capture is stopped through the external device instead.
                            if (_captureTask != null)
                            {
                                if (_isCancelled == false)
                                {
                                    _isCancelled = true;
                                    await CancelCaptureTask();
                                }

                            }
                        }
                        FingerStatusText = IdleText;
                        _isCapturing = false;
                    }
                }
                catch (Exception exc)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                }
            }));
        }

        /// <summary>
        /// Only acts while a template result is pending. The result is stored so the cancel button
        /// can refer to its InsertedId.
        /// </summary>
        public void SetResults(TaskEnrollEventData taskEnrollEventData)
        {
            if (_isWaitingResults)
            {
                _data = taskEnrollEventData;

                string errorMsg = string.Empty;
                switch (taskEnrollEventData.Status)
                {
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedIn:
                        errorMsg = UtilityResources.UserAlreadyIn;
                        break;
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedOut:
                        errorMsg = UtilityResources.UserAlreadyOut;
                        break;
                    case TaskEnrollmentStatusCode.LocationRestricted:
                        errorMsg = UtilityResources.LocRestricted;
                        break;
                    
                    case TaskEnrollmentStatusCode.UserNotFound:
                        errorMsg = UtilityResources.UserNotFound;
                        try
                        {
                            if (_isThirdPartyDevice)
                            {
                                if (mExternalDevice != null)
                                {
                                    // -1 is passed here as the event id, where the Success case
                                    // passes the first event's id.
                                    mExternalDevice.ShowResults(string.Empty, -1, taskEnrollEventData.TimeStamp.ToString(), taskEnrollEventData.TimeStamp.ToString());
                                }
                            }
                        }
                        catch (Exception exc)
                        {

                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                        }
                        break;
                    case TaskEnrollmentStatusCode.TasksNotFound:
                        errorMsg = UtilityResources.NoShiftForUser;
                        break;
                    case TaskEnrollmentStatusCode.RestrictedTimestamp:
                        errorMsg = UtilityResources.TimeIsRestrictedForUser;
                        break;
                    case TaskEnrollmentStatusCode.UserBlocked:
                        errorMsg = UtilityResources.UserBlocked;
                        break;
                    case TaskEnrollmentStatusCode.CheckInRestricted:
                        errorMsg = UtilityResources.CheckInRestricted;
                        break;
                    case TaskEnrollmentStatusCode.CheckOutRestricted:
                        errorMsg = UtilityResources.CheckOutRestricted;
                        break;
                    case TaskEnrollmentStatusCode.VerificationFailed:
                        errorMsg = UtilityResources.VerificationFailed;
                        break;
                    case TaskEnrollmentStatusCode.VerificationKeyRequired:
                        errorMsg = UtilityResources.PresentVerificationKey;
                        break;
                   case TaskEnrollmentStatusCode.UserBlockedFromDevice:
                        errorMsg = UtilityResources.UsrBlockedFromDevice;
                        break;
                    case TaskEnrollmentStatusCode.Success:
                        try
                        {
                            if (_isThirdPartyDevice)
                            {
                                if (mExternalDevice != null)
                                {
                                    // Reads Events[0], so a successful result is expected to carry
                                    // at least one event here.
                                    mExternalDevice.ShowResults(string.Empty, (int)taskEnrollEventData.Events[0].EventId, taskEnrollEventData.TimeStamp.ToString(), taskEnrollEventData.TimeStamp.ToString());
                                }
                            }
                        }
                        catch (Exception exc)
                        {

                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                        }
                        AddResultsToResultsPanel(taskEnrollEventData);
                        ShowResult();
                        // Success does not restart scanning here. DisplayComplated hides the panel
                        // and restarts after DisplayTimeout seconds.
                        DispatcherTimer t = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(Properties.Settings.Default.DisplayTimeout) };
                        t.Tick += DisplayComplated;
                        t.Start();
                        break;
                    case TaskEnrollmentStatusCode.Undefined:
                        // A single space is non-empty, so Undefined still goes through the
                        // error-and-restart path below without visible text.
                        errorMsg = " ";
                        break;
                    default:
                        errorMsg = UtilityResources.Error;
                        break;
                }

                // Every status except Success produces a message. That message is shown for three
                // seconds, and scanning restarts or the gate reopens.
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    ShowErrorText(errorMsg);

                    _canThirdpartyDeviceCapture = true;
                    if (!_isThirdPartyDevice)
                    {
                        StartExtracting();
                    }
                }

                // A third-party device has no status update of its own at this point, so the
                // capturing prompt is restored for every handled status.
                if (_isThirdPartyDevice)
                {
                    FingerStatusText = CapturingMessage;
                }
            }
        }

        TaskEnrollEventData _data;

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_data != null)
                {
                    if(CancelEventLog != null)
                    {
                        // Setting this makes the next timer tick keep the result panel instead of
                        // hiding it. For example, with DisplayTimeout 5 and a click at 3 s, the
                        // panel stays until about 10 s.
                        _delayTimer = true;
                        CancelEventLog(this, new NCancelEventLogArgs { EventLogId = _data.InsertedId });
                    }
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// The 2-second argument limits how long the marshaled call may wait. A success disables
        /// the button, and a failure leaves it enabled for another try.
        /// </summary>
        public void SetCancellResult(bool isCancelled)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(SetCancellResult), new TimeSpan(0, 0, 2), new object[] { isCancelled });
                return;
            }
            try
            {
                if (isCancelled)
                {
                    CancelButton.Content = UtilityResources.Deleted;
                    CancelButton.IsEnabled = false;
                }
                else
                {
                    CancelButton.Content = UtilityResources.OperationFailed;
                }
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }




        /// <summary>
        /// The photo comes from the view model's user list by UserId. If there is no user or no
        /// photo, the default image is shown.
        /// </summary>
        private void AddResultsToResultsPanel(TaskEnrollEventData response)
        {
            Dispatcher.Invoke(() =>
            {
                if (Properties.Settings.Default.BeepOnResults)
                {
                    System.Media.SystemSounds.Asterisk.Play();
                }
                ImageSource photoSource = null;
                if (_ctx != null)
                {
                    var user = _ctx.UserList.FirstOrDefault(x => x.UserId == response.UserId);
                    if (user != null && user.Photo != null)
                    {
                        photoSource = ByteImageConverter.ByteToImage(user.Photo);
                    }
                }
                if (photoSource != null)
                {
                    imgProfile.Visibility = Visibility.Visible;
                    imgDefaultProfile.Visibility = Visibility.Collapsed;

                    imgProfile.Source = photoSource;
                }
                else
                {
                    imgProfile.Visibility = Visibility.Collapsed;
                    imgDefaultProfile.Visibility = Visibility.Visible;
                }

                if (response != null)
                {
                    FingerResultEventTime = response.TimeStamp.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    FingerResultUserName = response.UserName;
                    if (response.Events != null && response.Events.Count > 0)
                    {
                        // In offline mode every event shows EventRecorded. Otherwise id 1 shows
                        // CheckIn and id 2 shows CheckOut, and any other id leaves the previous
                        // text in place.
                        if (_ctx != null && _ctx.IsOfflineMode)
                        {
                            FingerResultEvent = UtilityResources.EventRecorded;
                        }
                        else if (response.Events[0].EventId == 1)
                        {
                            FingerResultEvent = UtilityResources.CheckIn;
                        }
                        else if (response.Events[0].EventId == 2)
                        {
                            FingerResultEvent = UtilityResources.CheckOut;
                        }
                    }
                    else
                    {
                        FingerResultEvent = UtilityResources.AuthenticationSuccessTo + " ";
                    }

                    string delimeter = ":";
                    try
                    {
                        // Uses the culture's time separator, and keeps ":" if reading it throws.
                        delimeter = System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                    }
                    catch (Exception)
                    {
                    }

                    // The presence of DailyWork decides whether the work summary is shown.
                    // WeeklyWork and MonthlyWork are then read without their own check.
                    if (response.DailyWork.HasValue)
                    {
                        txtWorkDetailsTitle.Visibility = Visibility.Visible;
                        lblDay.Visibility = Visibility.Visible;
                        lblWeek.Visibility = Visibility.Visible;
                        lblMonth.Visibility = Visibility.Visible;

                        TimeSpan dailyTS = response.DailyWork.Value;
                        TimeSpan weeklyTS = response.WeeklyWork.Value;
                        TimeSpan monthlyTS = response.MonthlyWork.Value;

                        // Whole days are folded into the hour count. For example, 1.02:30:15 with
                        // ":" gives "Today : 27h: 30min: 15s".
                        FingerResultDay = string.Format("{0} : {1}h{2} {3}min{4} {5}s", UtilityResources.Today, dailyTS.Days * 24 + dailyTS.Hours, delimeter, dailyTS.Minutes, delimeter, dailyTS.Seconds);

                        FingerResultWeek = string.Format("{0} : {1}h{2} {3}min{4} {5}s", UtilityResources.ThisWeek, weeklyTS.Days * 24 + weeklyTS.Hours, delimeter, weeklyTS.Minutes, delimeter, weeklyTS.Seconds);

                        FingerResultMonth = string.Format("{0} : {1}h{2} {3}min{4} {5}s", UtilityResources.ThisMonth, monthlyTS.Days * 24 + monthlyTS.Hours, delimeter, monthlyTS.Minutes, delimeter, monthlyTS.Seconds);

                    }
                    else
                    {
                        txtWorkDetailsTitle.Visibility = Visibility.Collapsed;
                        lblDay.Visibility = Visibility.Collapsed;
                        lblWeek.Visibility = Visibility.Collapsed;
                        lblMonth.Visibility = Visibility.Collapsed;
                    }

                }

            });
        }

        /// <summary>
        /// Dims whichever view is visible to 0.2 and hides the bottom status area while the result
        /// panel is shown.
        /// </summary>
        void ShowResult()
        {
            Dispatcher.Invoke( new Action(() =>
            {
                InfoGrid.Visibility = Visibility.Visible;

                if (_maskFingerView)
                {
                    FpMask.Opacity = 0.2;
                }
                else
                {
                    FingerView.Opacity = 0.2;
                }
                bottomInfoGrid.Visibility = Visibility.Hidden;

            }));
        }

        /// <summary>
        /// Reverses ShowResult and also resets the cancel button's text and enabled state for the
        /// next result.
        /// </summary>
        void HideResult()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                InfoGrid.Visibility = Visibility.Hidden;
                CancelButton.Content = UtilityResources.CancelNoUnderscore;
                CancelButton.IsEnabled = true;

                if (_maskFingerView)
                {
                    FpMask.Opacity = 1;
                }
                else
                {
                    FingerView.Opacity = 1;
                }
                bottomInfoGrid.Visibility = Visibility.Visible;

            }));
        }

        /// <summary>
        /// The timer is stopped only on a tick without a delay request. A delayed tick just clears
        /// the flag, so the panel stays one more interval.
        /// </summary>
        void DisplayComplated(object sender, EventArgs e)
        {
            DispatcherTimer t = (DispatcherTimer)sender;
            if (!_delayTimer)
            {
                t.Tick -= DisplayComplated;
                t.Stop();
                HideResult();
                
                _canThirdpartyDeviceCapture = true;
                if (!_isThirdPartyDevice)
                {
                    StartExtracting();
                }
            }
            _delayTimer = false;
        }
       


        private bool _delayTimer;
        public void StartPriview()
        {
        }


        /// <summary>
        /// Stopping the preview stops the capture session through CancelCapture.
        /// </summary>
        public void StopPriview()
        {
            CancelCapture();
        }
        void HideErrorText(object sender, EventArgs e)
        {
            FingerErrorText = string.Empty;
            StatusLabel.Visibility = Visibility.Visible;
            DispatcherTimer t = (DispatcherTimer)sender;
            t.Tick -= HideErrorText;
            t.Stop();
        }

        /// <summary>
        /// Each call starts its own 3-second timer. For example, with error A at 0 s and error B at
        /// 2 s, A's timer clears B at 3 s.
        /// </summary>
        private void ShowErrorText(string errorText)
        {
            FingerErrorText = errorText;
            StatusLabel.Visibility = Visibility.Hidden;
            DispatcherTimer t = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(3) };
            t.Tick += HideErrorText;
            t.Start();
        }


        /// <summary>
        /// Marshals to the UI thread. READY and CAPTURING both prompt for a finger, and any status
        /// not listed leaves the text unchanged.
        /// </summary>
        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<CaptureDeviceStatus>(onDeviceStatusReceived), new object[] { status });
                return;
            }

            try
            {
                switch (status)
                {
                    case CaptureDeviceStatus.DISCONECTED:
                        this.FingerStatusText = UtilityResources.DeviceError;
                        break;
                    case CaptureDeviceStatus.NOT_READY:
                        this.FingerStatusText = UtilityResources.ReaderisNotStarted;
                        break;
                    case CaptureDeviceStatus.CAPTURING:
                        this.FingerStatusText = UtilityResources.PlaceFingerOnScanner;
                        break;
                    case CaptureDeviceStatus.READY:
                        this.FingerStatusText = UtilityResources.PlaceFingerOnScanner;
                        break;
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }
        public void onCaptureDataReceived(CaptureDataType dataType, System.Windows.Media.ImageSource imageData, string strData, byte[] templateData)
        {
            // Freezing the frame lets WPF use it from the UI thread even though it arrives on
            // another thread.
            imageData.Freeze();
            // Only one frame is taken per open gate, and later frames are dropped until a result
            // or error reopens it.
            if (_canThirdpartyDeviceCapture)
            {
                _canThirdpartyDeviceCapture = false;
                if (_thirdPartyImage != null)
                {
                    _thirdPartyImage.Dispose();
                    _thirdPartyImage = null;
                }

                // Only CachedBitmap frames are converted. Any other frame reopens the gate so that
                // the next one is tried.
                var cachedBitmap = imageData as System.Windows.Media.Imaging.CachedBitmap;
                if (cachedBitmap != null)
                {
                    using (var tempBitmap = ByteImageConverter.BitmapImageToBitmap(cachedBitmap))
                    {
                        _thirdPartyImage = NImage.FromBitmap(tempBitmap);
                        // The converted image gets these fixed resolution values before
                        // extraction.
                        _thirdPartyImage.HorzResolution = 500;
                        _thirdPartyImage.VertResolution = 500;
                    }
                    
                    // Marshals to the UI thread and starts the template from the stored frame.
                    StartExtracting();
                }
                else
                {
                    _canThirdpartyDeviceCapture = true;
                }
            }
        }


        public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<System.Windows.Point> resolutions)
        {

        }
    }
}
