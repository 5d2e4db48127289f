/*
 * Hosts a live camera preview that detects faces in each frame, turns a detected face into a
 * biometric template and shows the attendance result returned for it. StartPriview finds the
 * camera by DeviceId on the UI thread, prepares the biometric client and the NFace bound to
 * FaceView, and starts ScannerCaptureThread. That thread grabs and rotates each frame, runs face
 * detection, and, when a capture is armed outside Identify mode, starts an asynchronous template
 * or liveness job. The job's callback raises CaptureCompleted on the UI thread, and SetResults
 * later fills the result panel or an error line. Flags such as _canContinue, _extractingTemplate,
 * _livenessCheckInProgress, _waitingForPair, _isWaitingResults and _isCapturing are shared without
 * locks between the UI thread, the capture thread and the library callbacks. When the loop ends,
 * the thread disposes its objects and starts itself again unless the control was stopped or
 * finalized.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Neurotec.Images;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System.Windows.Media;
using NCheck.Core.Util;
using NCheckBioAttendance.Properties;
using Module.Utility.UI;
using NMediaType = Neurotec.Media.NMediaType;
using UtilityResources = Module.Utility.Resources.Resources;
using Task = System.Threading.Tasks.Task;
using NCheckDefaultEvents = NCheck.Infastructure.Repositories.Ef.SQLite.NCheckDefaultEvents;

namespace NCheckBioAttendance.GUI.CaptureDevices
{
    [SuppressMessage("ReSharper", "RedundantAssignment"), SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global"), SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public partial class FaceCaptureDevice
    {
        #region Dependency Properties

        /// <summary>
        /// Backing stores for the result-panel texts. Each one defaults to an empty string and is
        /// set only through its CLR wrapper below, on the UI thread.
        /// </summary>
        public static readonly DependencyProperty FaceResultEventProperty =
            DependencyProperty.Register("FaceResultEvent", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceResultUserNameProperty =
            DependencyProperty.Register("FaceResultUserName", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceResultEventTimeProperty =
            DependencyProperty.Register("FaceResultEventTime", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceResultDayProperty =
            DependencyProperty.Register("FaceResultDay", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceResultWeekProperty =
            DependencyProperty.Register("FaceResultWeek", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceResultMonthProperty =
            DependencyProperty.Register("FaceResultMonth", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The registered name is "FaceDeviceTitle", not the field's name, so XAML bindings must
        /// use the registered name. The same holds for the status and error properties below.
        /// </summary>
        public static readonly DependencyProperty FaceDeviceNameProperty =
            DependencyProperty.Register("FaceDeviceTitle", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceDeviceStatusProperty =
            DependencyProperty.Register("FaceStatusText", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty FaceDeviceErrorProperty =
            DependencyProperty.Register("FaceErrorText", typeof(string), typeof(FaceCaptureDevice),
                                 new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DeviceIdProperty =
            DependencyProperty.Register("DeviceId", typeof(string), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Default 50. ApplyParameters copies it into the client when the client is created, and
        /// the CLR setter also pushes later changes to a live client.
        /// </summary>
        public static readonly DependencyProperty QualityThresholdProperty =
            DependencyProperty.Register("QualityThreshold", typeof(byte), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata((byte)50));

        public static readonly DependencyProperty LivenessThresholdProperty =
            DependencyProperty.Register("LivenessThreshold", typeof(byte), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata((byte)50));

        public static readonly DependencyProperty LivenessModeProperty =
            DependencyProperty.Register("LivenessMode", typeof(NLivenessMode), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata(NLivenessMode.None));

        public static readonly DependencyProperty ConfidenceThresholdProperty =
            DependencyProperty.Register("ConfidenceThreshold", typeof(byte), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata((byte)50));

        /// <summary>
        /// Default 2000. It is passed unchanged to the client's FacesLivenessBlinkTimeout, and only
        /// when the client is created.
        /// </summary>
        public static readonly DependencyProperty LivenessBlinkTimeoutProperty =
            DependencyProperty.Register("LivenessBlinkTimeout", typeof(int), typeof(FaceCaptureDevice),
                                 new FrameworkPropertyMetadata(2000));

        /// <summary>
        /// Default 70. It takes effect only until the first frame, because RefreshIod then
        /// overwrites the client's value with one derived from the frame resolution.
        /// </summary>
        public static readonly DependencyProperty MinimalInterOcularDistanceProperty =
            DependencyProperty.Register("MinimalInterOcularDistance", typeof(int), typeof(FaceCaptureDevice), new FrameworkPropertyMetadata(70));
        #endregion

        /// <summary>
        /// Shared device manager taken from BaseWindow. StartPriview looks the camera up in its
        /// device list by Id on every start.
        /// </summary>
        private readonly NDeviceManager _scannerManager;
        /// <summary>
        /// Minimum gap between two delivered templates. It is compared against
        /// _lastTemplateCreatedTime before a new template job starts.
        /// </summary>
        private TimeSpan _templateCreationDelay = new TimeSpan(0, 0, 1); //1second
        private NCamera _camera;
        /// <summary>
        /// Master gate for the capture loop. When false, the loop cancels the client and exits, and
        /// the finally block skips the restart. StopPriview, an unhandled dispatcher exception, the
        /// finalizer and a button-mode success all clear it; only BtnStartCamera_Click sets it back
        /// to true.
        /// </summary>
        private bool _canContinue = true;
        private BaseWindowViewModel _ctx;
        /// <summary>
        /// True while a template job is running. It suspends per-frame detection and blocks a
        /// second job, and the callbacks clear it in their finally blocks.
        /// </summary>
        private bool _extractingTemplate;
        /// <summary>
        /// While set, the loop stops detecting and shows a prompt for the second factor instead. It
        /// also suppresses the "stay facing camera" and "look at camera" texts.
        /// </summary>
        private bool _waitingForPair;
        /// <summary>
        /// Receives every rotated frame and is what FaceView draws. After each successful liveness
        /// check it is replaced, together with subject.
        /// </summary>
        private NFace _face;
        /// <summary>
        /// In Identify mode this arms a single CapturePhotoCompleted per arming. In other modes a
        /// template job starts only while it is true, and Enroll mode clears it after each
        /// delivered template.
        /// </summary>
        private bool _isCapturing = false;
        /// <summary>
        /// Set when a template is delivered to CaptureCompleted subscribers. It blocks further
        /// templates until SetResults reports an error or the success display timer ends.
        /// </summary>
        private bool _isWaitingResults;
        /// <summary>
        /// MinValue lets the first template start without waiting for _templateCreationDelay.
        /// </summary>
        private DateTime _lastTemplateCreatedTime = DateTime.MinValue;
        /// <summary>
        /// Copy of LivenessMode != None taken in StartCaptureThread. It selects between the plain
        /// template path and the liveness path for the whole thread run.
        /// </summary>
        private bool _livenessMode;
        /// <summary>
        /// Runs per-frame detection and the liveness template. It is created lazily in
        /// StartPriview, then disposed and set to null when the capture thread ends, so every
        /// restart gets a fresh client with current parameters.
        /// </summary>
        private NBiometricClient client;
        private bool _livenessCheckInProgress;
        /// <summary>
        /// Holds _face. Both the reusable detection task and the liveness template use it, and the
        /// liveness callback swaps it for a new instance.
        /// </summary>
        private NSubject subject;
        /// <summary>
        /// Created anew on each capture thread run, with a template size from settings. It builds
        /// the non-liveness templates from a separate subject.
        /// </summary>
        private NBiometricClient templateClient;
        private string _idleText;

        /// <summary>
        /// Plain field write with no marshaling. The capture thread picks it up on its next frame.
        /// </summary>
        public void SetWaitingForPair(bool value)
        {
            _waitingForPair = value;
        }


        /// <summary>
        /// InitializeComponent must run first so that FaceView and the grids exist. Setting
        /// CurrentMediaFormatId to -1 matches the initial field value, so no format change is
        /// flagged.
        /// </summary>
        public FaceCaptureDevice(string deviceId, long dbId, CaptureMode mode = CaptureMode.Identify)
        {
            InitializeComponent();
            CurrentMediaFormatId = -1;
            IsMirrored = false;
            DataContextChanged += OnDataContextChanged;
            _scannerManager = BaseWindow.BaseDeviceManager;
            Mode = mode;
            DeviceId = deviceId;
            DbId = dbId;
            IdleText = string.Empty;
            FaceView.FlipView(true);
            FaceErrorText = string.Empty;
            // The handler does not mark the exception handled. It only stops the capture loop and
            // blocks its automatic restart.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            // Button mode in Identify: the preview stays off until BtnStartCamera_Click sets
            // _canContinue. A StartPriview call made before that starts a thread that leaves its
            // loop on the first pass and is not restarted.
            if (Settings.Default.ActivateFaceDetectionOnButton && Mode == CaptureMode.Identify)
            {
                _canContinue = false;
                bottomInfoGrid.Visibility = Visibility.Hidden;
                ButtonGrid.Visibility = Visibility.Visible;
            }
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _canContinue = false;
        }

        /// <summary>
        /// Plain CLR property, not bindable. It is read only by CancelCapture.
        /// </summary>
        public string IdleText
        {
            get { return _idleText; }
            set
            {
                _idleText = value;
            }
        }

        public string FaceResultEvent
        {
            get { return (string)GetValue(FaceResultEventProperty); }
            set { SetValue(FaceResultEventProperty, value); }
        }

        public string FaceResultUserName
        {
            get { return (string)GetValue(FaceResultUserNameProperty); }
            set { SetValue(FaceResultUserNameProperty, value); }
        }

        public string FaceResultEventTime
        {
            get { return (string)GetValue(FaceResultEventTimeProperty); }
            set { SetValue(FaceResultEventTimeProperty, value); }
        }

        public string FaceResultDay
        {
            get { return (string)GetValue(FaceResultDayProperty); }
            set { SetValue(FaceResultDayProperty, value); }
        }

        public string FaceResultWeek
        {
            get { return (string)GetValue(FaceResultWeekProperty); }
            set { SetValue(FaceResultWeekProperty, value); }
        }

        public string FaceResultMonth
        {
            get { return (string)GetValue(FaceResultMonthProperty); }
            set { SetValue(FaceResultMonthProperty, value); }
        }

        public string FaceDeviceTitle
        {
            get { return (string)GetValue(FaceDeviceNameProperty); }
            set { SetValue(FaceDeviceNameProperty, value); }
        }

        public string FaceStatusText
        {
            get { return (string)GetValue(FaceDeviceStatusProperty); }
            set { SetValue(FaceDeviceStatusProperty, value); }
        }

        public string FaceErrorText
        {
            get { return (string)GetValue(FaceDeviceErrorProperty); }
            set { SetValue(FaceDeviceErrorProperty, value); }
        }

        /// <summary>
        /// A live client is updated only through this wrapper. A value set directly on the
        /// dependency property reaches the client when ApplyParameters next runs on a new client.
        /// </summary>
        public byte QualityThreshold
        {
            get { return (byte)GetValue(QualityThresholdProperty); }
            set
            {
                SetValue(QualityThresholdProperty, value);
                if (client != null)
                {
                    client.FacesQualityThreshold = value;
                }
            }
        }

        public byte ConfidenceThreshold
        {
            get { return (byte)GetValue(ConfidenceThresholdProperty); }
            set
            {
                SetValue(ConfidenceThresholdProperty, value);
                if (client != null)
                {
                    client.FacesConfidenceThreshold = value;
                }
            }
        }

        /// <summary>
        /// Unlike the two thresholds above, this is not pushed to a live client. It takes effect
        /// when ApplyParameters runs on the next new client.
        /// </summary>
        public byte LivenessThreshold
        {
            get { return (byte)GetValue(LivenessThresholdProperty); }
            set
            {
                SetValue(LivenessThresholdProperty, value);
            }
        }

        /// <summary>
        /// Only a real change sets livenessModeChanged. The capture loop then cancels the client
        /// and exits, and the finally block restarts it, so StartPriview builds a new client with
        /// the new mode and StartCaptureThread re-reads _livenessMode.
        /// </summary>
        public NLivenessMode LivenessMode
        {
            get { return (NLivenessMode)GetValue(LivenessModeProperty); }
            set
            {
                if ((NLivenessMode)GetValue(LivenessModeProperty) != value)
                {
                    livenessModeChanged = true;
                    SetValue(LivenessModeProperty, value);
                }
            }
        }

        public int LivenessBlinkTimeout
        {
            get { return (int)GetValue(LivenessBlinkTimeoutProperty); }
            set { SetValue(LivenessBlinkTimeoutProperty, value); }
        }

        public int MinimalInterOcularDistance
        {
            get { return (int)GetValue(MinimalInterOcularDistanceProperty); }
            set { SetValue(MinimalInterOcularDistanceProperty, value); }
        }

        /// <summary>
        /// Compared with NDevice.Id in StartPriview. If no device matches, no capture thread
        /// starts.
        /// </summary>
        public string DeviceId
        {
            get
            {
                string value = (string)GetValue(DeviceIdProperty);
                return value;
            }
            set { SetValue(DeviceIdProperty, value); }
        }

        private bool livenessModeChanged;

        public long DbId { get; set; }

        public CaptureMode Mode { get; set; }

        /// <summary>
        /// Sets both stop flags so that any loop still running exits and is not restarted.
        /// </summary>
        ~FaceCaptureDevice()
        {
            _formDisposed = true;
            _canContinue = false;
        }

        /// <summary>
        /// Copies the control's detection, quality and liveness settings into a client.
        /// StartPriview calls it once per newly created client, and RefreshIod later replaces the
        /// inter-ocular distance.
        /// </summary>
        private void ApplyParameters(NBiometricClient client)
        {
            client.FacesDetectAllFeaturePoints = true;
            client.FacesDetectBaseFeaturePoints = true;
            client.FacesDetectProperties = true;
            client.FacesConfidenceThreshold = ConfidenceThreshold;
            client.FacesMinimalInterOcularDistance = MinimalInterOcularDistance;
            client.FacesQualityThreshold = QualityThreshold;
            client.FacesLivenessMode = LivenessMode;
            client.FacesLivenessThreshold = LivenessThreshold;
            client.FacesLivenessBlinkTimeout = LivenessBlinkTimeout;
            client.UseDeviceManager = false;
            client.BiometricTypes = NBiometricType.Face;
        }

        /// <summary>
        /// Holds null when the DataContext is not a BaseWindowViewModel. AddResultsToResultsPanel
        /// then shows the default profile image and treats the mode as online.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }
        #region Event Handler

        /// <summary>
        /// Raised on the UI thread with a resized face image and its template. Its subscribers also
        /// decide whether CapturingCompleted enters the waiting-for-results state.
        /// </summary>
        public event CaptureCompletedEventHandler CaptureCompleted;
        public delegate void CaptureCompletedEventHandler(object sender, Module.Utility.Util.NFaceCaptureEventArgs e);

        /// <summary>
        /// Raised on the capture thread. The image is disposed as soon as the handler returns, so a
        /// handler that keeps it must copy it.
        /// </summary>
        public event CapturePhotoCompletedEventHandler CapturePhotoCompleted;
        public delegate void CapturePhotoCompletedEventHandler(object sender, Module.Utility.Util.NImageEventArgs e);

        /// <summary>
        /// Raised by CancelButton_Click with the id of the last result. The host reports the
        /// outcome back through SetCancellResult.
        /// </summary>
        public event CancelEventLogEventHandler CancelEventLog;
        public delegate void CancelEventLogEventHandler(object sender, Module.Utility.Util.NCancelEventLogArgs e);

        public event CaptureFinishedEventHandler CaptureFinished;
        public delegate void CaptureFinishedEventHandler(object sender, Module.Utility.Util.NCancelEventLogArgs e);

        #endregion Event Handler

        private int currentMediaFormat = -1;

        /// <summary>
        /// Index into the camera's format list, where -1 means no choice. A real change sets
        /// _formatChanged, and the capture thread applies the format before its next frame.
        /// </summary>
        public int CurrentMediaFormatId
        {
            get { return currentMediaFormat; }
            set
            {
                if (currentMediaFormat != value)
                {
                    currentMediaFormat = value;
                    _formatChanged = true;
                }
            }
        }

        private bool _formatChanged = false;
        private bool _isMirrored;
        private bool _formDisposed;

        /// <summary>
        /// Read on every frame. It picks the FlipX variant of each rotation.
        /// </summary>
        public bool IsMirrored
        {
            get { return _isMirrored; }
            set { _isMirrored = value; }
        }

        /// <summary>
        /// Shared by all instances and used only to give capture threads distinct names.
        /// </summary>
        private static long cameraCount = 0;

        /// <summary>
        /// May be called from any thread; _formDisposed and _isCapturing are handled before the
        /// call moves to the UI thread. Identify mode arms one photo event per start. The client
        /// and _face are created only when missing, which after a thread run is always the case,
        /// because the finally block sets both to null.
        /// </summary>
        public void StartPriview()
        {
            if (_formDisposed)
                return;
            _isCapturing = Mode == CaptureMode.Identify;
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(StartPriview));
                return;
            }
            try
            {
                FaceView.Opacity = 1;
                // A camera that is not present ends the call silently, with no retry.
                NDevice scanner = _scannerManager.Devices.FirstOrDefault(x => x.Id.Equals(DeviceId));
                if (scanner == null)
                    return;
                _camera = (NCamera)scanner;
                FaceDeviceTitle = _camera.DisplayName;

                if (client == null)
                {
                    client = new NBiometricClient { UseDeviceManager = false, BiometricTypes = NBiometricType.Face };
                    ApplyParameters(client);
                    // Resetting the remembered width makes RefreshIod apply an inter-ocular
                    // distance to the new client on its first frame, even when the resolution is
                    // unchanged.
                    previousWidth = -1;
                }

                if (_face == null)
                {
                    _face = new NFace { HasMoreSamples = true };
                    FaceView.Face = _face;
                    FaceView.ShowFaceRectangle(true);
                    if (Mode != CaptureMode.Identify)
                    {
                        FaceStatusText = UtilityResources.PressCaptureToBegin;
                    }
                }
                if (_face != null)
                {
                    FaceView.ShowFaceRectangle(true);
                }
                StartCaptureThread();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Synchronized locks on this instance. Every call starts a new thread, and
        /// ScannerCaptureThread's _threadStarted check makes a thread return at once while another
        /// run is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void StartCaptureThread()
        {
            try
            {
                _livenessMode = LivenessMode != NLivenessMode.None;
                new Thread(ScannerCaptureThread) { Name = string.Format("FaceScannerCaptureThread{0} {1}", ++cameraCount, _camera.DisplayName) }.Start();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error starting scanner");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private int previousWidth = -1;
        private int previousHeigth = -1;

        /// <summary>
        /// Derives the minimum inter-ocular distance from the pixel count. The value starts at 40
        /// for up to 640x480 and doubles each time the area has to be divided by 4 (integer
        /// division) to fit. For example, 1280x720 gives 921600, then 230400 with pow 1, so the
        /// distance is 80; 1920x1080 needs two divisions, giving 160. It recomputes only when the
        /// size changes.
        /// </summary>
        private void RefreshIod(int width, int height)
        {
            try
            {
                if (previousWidth != width || previousHeigth != height)
                {
                    previousWidth = width;
                    previousHeigth = height;
                    var resolutionFactor = width * height;
                    int pow = 0;
                    while (resolutionFactor > 640 * 480)
                    {
                        resolutionFactor = resolutionFactor / 4;
                        pow++;
                    }
                    int iod = (int)(40 * Math.Pow(2, pow));
                    client.FacesMinimalInterOcularDistance = iod;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Set IOD failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private bool _threadStarted;
        /// <summary>
        /// Time at which the previous frame fetch started, used to pace the loop when it is idle.
        /// </summary>
        private DateTime _previousFrameTime = DateTime.MinValue;

        /// <summary>
        /// Body of the capture thread: it starts the camera, processes frames until stopped, then
        /// tears everything down and may schedule a restart. While the thread runs, the loop uses
        /// _camera, client, subject and _face, and the finally block disposes them and sets them to
        /// null.
        /// </summary>
        private void ScannerCaptureThread()
        {
            if (_camera == null)
                return;
            if (_threadStarted)
                return;
            _threadStarted = true;
            try
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Starting camera capture thread" + _camera.Id);
                // The detection task is built once over subject. Because _face.Image is replaced
                // on each frame, the same task sees the newest frame each time it runs.
                subject = new NSubject();
                subject.Faces.Add(_face);
                _camera.StartCapturing();
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("camera started" + _camera.Id);
                var extractTask = client.CreateTask(NBiometricOperations.DetectSegments, subject);
                // Remembers the subject the task was built for. When the liveness callback
                // replaces subject, the loop sees the mismatch and disposes and rebuilds the task.
                var taskSubject = subject;

                templateClient = new NBiometricClient { UseDeviceManager = false, BiometricTypes = NBiometricType.Face };
                templateClient.FacesTemplateSize = (NTemplateSize)Settings.Default.FaceTemplateSize;

                // Ends when the camera stops reporting capture, for example after StopCapturing or
                // a device loss. The break statements below end it as well.
                while (_camera.IsCapturing)
                {
                    // The format switch runs on this thread, between frames.
                    if (_formatChanged)
                    {
                        SetCameraFormat();
                        _formatChanged = false;
                    }

                    // Cancelling the client aborts pending detection or liveness work before the
                    // loop exits. The finally block restarts the thread only when _canContinue is
                    // set and the control is not disposed, which is how a liveness-mode change
                    // gets a restart.
                    if (!_canContinue || _formDisposed || livenessModeChanged)
                    {
                        livenessModeChanged = false;
                        client.Cancel();
                        if (!_canContinue)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("can contniue false, stopping camera");
                        }
                        if (_formDisposed)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("form disposed, stopping camera");
                        }
                        if (livenessModeChanged)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("liveness mode changed, stopping camera");
                            break;
                        }
                        break;
                    }
                    try
                    {
                        // Pacing when idle: if less than 65 ms have passed since the last fetch
                        // started, it sleeps 20 ms. For example, a fetch 30 ms after the previous
                        // one first sleeps 20 ms. While a template job, liveness check or pair
                        // wait is active there is no sleep, so frames keep flowing.
                        var elapsedMSec = (DateTime.Now - _previousFrameTime).TotalMilliseconds;
                        if (!_livenessCheckInProgress && !_extractingTemplate && !_waitingForPair && elapsedMSec < 65)
                        {
                            Thread.Sleep(20);
                        }
                        _previousFrameTime = DateTime.Now;
                        // The using block disposes the frame on every path, including the continue
                        // for a null frame.
                        using (NImage image = _camera.GetFrame())
                        {
                            if (image == null)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Null Image captured");
                                continue;
                            }
                            // CameraRotation of 90, 180 or 270 picks a rotation, with FlipX added
                            // when mirrored. Any other nonzero value leaves the frame neither
                            // rotated nor mirrored, and 0 mirrors only when IsMirrored is set.
                            NImageRotateFlipType flipType = NImageRotateFlipType.None;
                            if (Settings.Default.CameraRotation != 0)
                            {
                                switch (Settings.Default.CameraRotation)
                                {
                                    case 90:
                                        flipType = IsMirrored
                                                       ? NImageRotateFlipType.Rotate90FlipX
                                                       : NImageRotateFlipType.Rotate90FlipNone;
                                        break;

                                    case 180:
                                        flipType = IsMirrored
                                                       ? NImageRotateFlipType.Rotate180FlipX
                                                       : NImageRotateFlipType.Rotate180FlipNone;
                                        break;

                                    case 270:
                                        flipType = IsMirrored
                                                       ? NImageRotateFlipType.Rotate270FlipX
                                                       : NImageRotateFlipType.Rotate270FlipNone;
                                        break;
                                }
                            }
                            else
                            {
                                if (IsMirrored)
                                    flipType = NImageRotateFlipType.RotateNoneFlipX;
                            }
                            // The rotated copy feeds both the preview and detection. It is
                            // disposed at the end of this iteration.
                            using (NImage rotatedImage = image.RotateFlip(flipType))
                            {
                                _face.Image = rotatedImage;
                                RefreshIod((int)rotatedImage.Width, (int)rotatedImage.Height);

                                // Fires once per arming. _isCapturing is cleared even when no
                                // handler is attached.
                                if (Mode == CaptureMode.Identify && _isCapturing && rotatedImage != null)
                                {
                                    if (CapturePhotoCompleted != null)
                                    {
                                        var capturePhotoCompletedEventArgs = new NImageEventArgs
                                        {
                                            Image = rotatedImage
                                        };
                                        CapturePhotoCompleted(this, capturePhotoCompletedEventArgs);
                                    }
                                    _isCapturing = false;
                                }
                                // Idle path: detection runs in sync on this thread for every
                                // frame.
                                if (!_livenessCheckInProgress && !_extractingTemplate && !_waitingForPair)
                                {
                                    // The liveness callback swapped subject, so the old task and
                                    // its subject are disposed and a task is built for the new
                                    // one.
                                    if (taskSubject != subject)
                                    {
                                        extractTask.Dispose();
                                        taskSubject.Dispose();
                                        taskSubject = subject;
                                        extractTask = client.CreateTask(NBiometricOperations.DetectSegments, subject);
                                    }
                                    client.PerformTask(extractTask);
                                }
                                else
                                {
                                    // A job or a pair wait is active. With device-event
                                    // activation, a pair wait shows a generic prompt and skips the
                                    // frame.
                                    if (Settings.Default.ActivateFaceDetectionOnDeviceEvent && _waitingForPair)
                                    {
                                        ShowStatusText("Waiting for user input");
                                        FaceView.ShowFaceRectangle(false);
                                        continue;
                                    }
                                    // In this branch the condition holds exactly when
                                    // _waitingForPair is set. Otherwise a template or liveness job
                                    // is running, and the frame falls through so the preview and
                                    // status stay live while liveness gathers frames.
                                    if (_waitingForPair || (!_livenessCheckInProgress && !_extractingTemplate))
                                    {
                                        ShowStatusText(UtilityResources.PresentVerificationKey);
                                        FaceView.ShowFaceRectangle(false);
                                        continue;
                                    }
                                }
                                FaceView.ShowFaceRectangle(true);
                                ShowFaceCameraText();
                                if (!_canContinue)
                                    break;
                                try
                                {
                                    // A new job needs a face found by the last detection, a mode
                                    // other than Identify, no pending result, an armed capture and
                                    // no running job. The creation delay must also have passed;
                                    // for example, with a 1 s delay, a template delivered at
                                    // 10:00:00.4 blocks a new one until after 10:00:01.4.
                                    if (extractTask.Status == NBiometricStatus.Ok && Mode != CaptureMode.Identify && !_isWaitingResults && _isCapturing && !_extractingTemplate)
                                    {
                                        if ((_templateCreationDelay < DateTime.Now - _lastTemplateCreatedTime))
                                        {
                                            if (!_livenessMode)
                                            {
                                                if (Settings.Default.BeepOnFaceDetect)
                                                {
                                                    SystemSounds.Beep.Play();
                                                }

                                                // Works on a separate subject built from this frame,
                                                // so the shared subject keeps receiving new frames.
                                                // TaskCallbak clears _extractingTemplate when the
                                                // job ends.
                                                var tempSubject = new NSubject();
                                                var tempFace = new NFace { Image = rotatedImage };
                                                tempSubject.Faces.Add(tempFace);

                                                var task = templateClient.CreateTask(NBiometricOperations.CreateTemplate, tempSubject);
                                                _extractingTemplate = true;
                                                _templateExtractionBeginTime = DateTime.Now;
                                                templateClient.BeginPerformTask(task, TaskCallbak, null);
                                            }
                                            else
                                            {
                                                // Liveness runs on the shared subject, whose face
                                                // keeps receiving frames with HasMoreSamples set, so
                                                // the check can span several frames. Detection stays
                                                // paused meanwhile because both flags are set.
                                                _livenessCheckInProgress = true;
                                                _extractingTemplate = true;
                                                _templateExtractionBeginTime = DateTime.Now;
                                                client.BeginCreateTemplate(subject, OnLivenessModeCompletedCallback, null);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Neurotec errors are logged with their code and other errors
                                    // with their type only. In both cases the loop moves on to the
                                    // next frame.
                                    if (ex is Neurotec.INeurotecException)
                                    {
                                        Neurotec.INeurotecException neurotecException = ex as Neurotec.INeurotecException;
                                        if (neurotecException != null)                                        
                                            NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("Neurotec Error Code [{0}] : {1}", neurotecException.Code, neurotecException.ToString()));                                        
                                    }                                        
                                    else                                                                                
                                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error on calling OnCapturingCompleted." + ex.GetType());
                                    
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is Neurotec.INeurotecException)
                        {
                            Neurotec.INeurotecException neurotecException = ex as Neurotec.INeurotecException;
                            if (neurotecException != null)
                                NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("Neurotec Error Code [{0}] : {1}", neurotecException.Code, neurotecException.ToString()));
                        }
                        else
                            NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error on calling OnCapturingCompleted." + ex.GetType());
                    }
                }

                // Normal exit: HasMoreSamples is cleared on the face, and the task and any
                // leftover old subject are disposed. The current subject is disposed in the
                // finally block.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("End of camera capture thread" + _camera.Id);
                _face.HasMoreSamples = false;
                extractTask.Dispose();
                if (taskSubject != subject)
                    taskSubject.Dispose();
            }
            catch (Exception ex)
            {
                // A failure outside the frame loop, such as the camera refusing to start, shows a
                // device-in-use status. The 4 s sleep spaces out the restarts that the finally
                // block schedules.
                ShowFaceErrorText();
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Issue in capture thread." + ex.GetType());
                Thread.Sleep(4000);
            }
            finally
            {
                // Each stop or cancel is wrapped on its own, so one failure does not skip the rest
                // of the teardown.
                try
                {
                    if (_camera != null && _camera.IsCapturing)
                    {
                        _camera.StopCapturing();
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (client != null)
                    {
                        client.Cancel();
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (templateClient != null)
                    {
                        templateClient.Cancel();
                    }
                }
                catch (Exception)
                {
                }
                // _extractingTemplate is left to the callbacks' finally blocks. _threadStarted is
                // reset so a new run can enter.
                _livenessCheckInProgress = false;
                _threadStarted = false;
                FaceView.Face = null;
                if (_face != null)
                    _face.Dispose();
                if (subject != null)
                    subject.Dispose();
                if (templateClient != null)
                    templateClient.Dispose();
                client.Dispose();
                // The fields are set to null so that the next StartPriview looks the camera up
                // again and builds a new client, face and subject.
                _camera = null;
                subject = null;
                _face = null;
                client = null;
                if (_canContinue && !_formDisposed)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Can continue capture thread, Starting back");
                    // The restart runs on a thread-pool thread. StartPriview then moves to the UI
                    // thread by itself.
                    Task.Factory.StartNew(TryRestartCamera);
                }
            }
        }

        /// <summary>
        /// Applies the chosen format only when the camera offers more than one format and the index
        /// is in range. For example, with three formats, index 2 is applied and index 3 is ignored.
        /// </summary>
        private void SetCameraFormat()
        {
            try
            {
                if (_camera != null && CurrentMediaFormatId != -1)
                {
                    var mediaFormat = _camera.GetFormats();
                    if (mediaFormat != null && mediaFormat.Length > 1 && mediaFormat.Length > CurrentMediaFormatId)
                    {
                        _camera.SetCurrentFormat(mediaFormat[CurrentMediaFormatId]);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Setting media format failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Starts capture at most once, then polls every 500 ms until the camera reports capturing.
        /// A SecurityException ends the attempt. Other errors show the device-in-use status, wait 4
        /// s and loop again while the camera is available and not yet capturing.
        /// </summary>
        private void TryStartCamera()
        {
            bool isHandled = false;
            bool isStarted = false;
            while (_canContinue && _camera != null && _camera.IsAvailable && !_camera.IsCapturing)
            {
                try
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Starting camera" + _camera.Id);
                    if (!isStarted)
                        _camera.StartCapturing();
                    isStarted = true;
                }
                catch (SecurityException exception)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Start camera failed." + _camera.Id + exception.GetType());
                    break;
                }
                catch (Exception ex)
                {
                    ShowFaceErrorText();
                    isHandled = true;
                    Thread.Sleep(4000);
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Start camera failed." + ex.GetType());
                }
                if (!isHandled)
                {
                    while (_canContinue && _camera != null && _camera.IsAvailable && !_formDisposed && !_camera.IsCapturing)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("waiting for start camera.");
                        Thread.Sleep(500);
                    }
                }
            }
        }

        /// <summary>
        /// Forces a collection on every 20th call. The counter wraps from 1000 back to 0, so the
        /// pattern repeats indefinitely.
        /// </summary>
        private void GCCollect(ref int frameCount)
        {
            if (++frameCount % 20 == 0)
            {
                GC.Collect();
                if (frameCount == 1000)
                    frameCount = 0;
            }
        }

        /// <summary>
        /// Start and end times of the last job. They are logged only when LogStatistics is on.
        /// </summary>
        private DateTime _templateExtractionBeginTime = DateTime.Now;
        private DateTime _templateExtractionEndTime = DateTime.Now;

        /// <summary>
        /// Runs on a library thread when a non-liveness template job ends. Only an Ok status
        /// delivers the first face of the first subject; InternalError is logged and other statuses
        /// are dropped. The finally block always clears _extractingTemplate so that the loop can
        /// start the next job.
        /// </summary>
        private void TaskCallbak(IAsyncResult ar)
        {
            try
            {
                var task = templateClient.EndPerformTask(ar);
                if (task.Status == NBiometricStatus.Ok)
                {
                    if (Settings.Default.LogStatistics)
                    {
                        _templateExtractionEndTime = DateTime.Now;
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face extraction started: {0}", _templateExtractionBeginTime));
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face extraction end: {0}", _templateExtractionEndTime));
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face extraction time: {0} milliseconds", (_templateExtractionEndTime - _templateExtractionBeginTime).TotalMilliseconds));
                    }

                    // The face image is disposed after delivery. OnTemplateExtracted works on a
                    // resized copy.
                    using (var faceImage = task.Subjects[0].Faces[0].GetImage(false))
                    {
                        OnTemplateExtracted(task.Subjects[0], faceImage);
                    }
                    if (task.Subjects[0].Faces[0].Image != null)
                    {
                        task.Subjects[0].Faces[0].Image.Dispose();
                    }
                }
                else if (task.Status == NBiometricStatus.InternalError)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Camera capture TaskCallbak failed. Internal Error:" + task.Error.Message);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Camera capture TaskCallbak failed." + ex.GetType());
            }
            finally
            {
                _extractingTemplate = false;
            }
        }

        /// <summary>
        /// Ends a liveness template job on a library thread. On Ok it delivers the template, then
        /// gives the loop a new face and subject, so the next check starts from fresh samples; the
        /// loop disposes the old subject when it sees the swap. Other statuses deliver nothing, and
        /// the finally block clears both flags so the next detected face can start another check.
        /// </summary>
        private void OnLivenessModeCompletedCallback(IAsyncResult ar)
        {
            try
            {
                var createState = client.EndCreateTemplate(ar);
                if (Settings.Default.LogStatistics)
                {
                    _templateExtractionEndTime = DateTime.Now;
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face liveness extraction started: {0}", _templateExtractionBeginTime));
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face liveness extraction end: {0}", _templateExtractionEndTime));
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Face liveness extraction time: {0} milliseconds", (_templateExtractionEndTime - _templateExtractionBeginTime).TotalMilliseconds));
                }
                if (createState == NBiometricStatus.Ok)
                {
                    _livenessCheckInProgress = false;
                    using (var image = subject.Faces[0].GetImage(false))
                    {
                        OnTemplateExtracted(subject, image);
                    }
                    if (_face != null)
                    {
                        _face.Dispose();
                        _face = null;
                    }
                    _face = new NFace { HasMoreSamples = true };
                    subject = new NSubject();
                    subject.Faces.Add(_face);
                    RefreshFaceView();
                }
            }
            catch (Neurotec.AggregateException ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Restarting camera due to error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                _livenessCheckInProgress = false;
            }
            catch (Exception ex)
            {
                ShowFaceCameraText();
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                _livenessCheckInProgress = false;
                _extractingTemplate = false;
            }
        }

        /// <summary>
        /// Binds the current _face to the view on the UI thread after the liveness callback swapped
        /// it.
        /// </summary>
        private void RefreshFaceView()
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(RefreshFaceView));
                return;
            }
            FaceView.Face = _face;
        }

        /// <summary>
        /// Delivers only when the first face has at least one detected object with a template. The
        /// image is resized to the medium size, and the creation time is stamped to start the delay
        /// window.
        /// </summary>
        private void OnTemplateExtracted(NSubject templateSubject, NImage image)
        {
            if (templateSubject.Faces[0].Objects.Count > 0 && templateSubject.Faces[0].Objects[0].Template != null)
            {
                var humanFaceCaptureResult = new NFaceCaptureEventArgs
                {
                    Image = CoreHelper.ResizeImage(image, ImageSize.Medium, true),
                    Template = templateSubject.Faces[0].Objects[0].Template
                };
                _lastTemplateCreatedTime = DateTime.Now;
                OnCapturingCompleted(humanFaceCaptureResult);
            }
        }

        /// <summary>
        /// Writes to the status line, not the error line. Errors while marshaling are ignored.
        /// </summary>
        private void ShowFaceErrorText()
        {
            try
            {
                if (!CheckAccess())
                {
                    Dispatcher.Invoke(new Action(ShowFaceErrorText));
                    return;
                }
                FaceStatusText = string.Format("{0}. {1}", UtilityResources.DeviceError, UtilityResources.DeviceInUse);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called for every processed frame from the capture thread. The Invoke blocks that thread
        /// until the UI runs it, waiting at most two seconds for it to start. In liveness mode or
        /// during a pair wait it leaves the status unchanged.
        /// </summary>
        private void ShowFaceCameraText()
        {
            try
            {
                if (!CheckAccess())
                {                
                    Dispatcher.Invoke(new Action(ShowFaceCameraText), TimeSpan.FromSeconds(2));
                    return;
                }
                if (LivenessMode == NLivenessMode.None && !_waitingForPair)
                {
                    ShowStatusText(UtilityResources.StayFacingCamera);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blocks the callback thread until the UI thread runs CapturingCompleted, waiting at most
        /// two seconds for it to start.
        /// </summary>
        private void OnCapturingCompleted(NFaceCaptureEventArgs args)
        {
            Dispatcher.Invoke(new Action<NFaceCaptureEventArgs>(CapturingCompleted), TimeSpan.FromSeconds(2), args);
        }

        /// <summary>
        /// Sets the status for the mode, then raises CaptureCompleted. Enroll mode disarms capture
        /// so that the next template needs StartCapture. Only when a subscriber exists does the
        /// control wait for SetResults, which pauses further templates.
        /// </summary>
        private void CapturingCompleted(NFaceCaptureEventArgs args)
        {
            try
            {
                _lastTemplateCreatedTime = DateTime.Now;
                if (CaptureCompleted != null)
                {
                    _isWaitingResults = true;
                    FaceView.ShowFaceRectangle(false);
                    if (Mode == CaptureMode.Enroll)
                    {
                        FaceStatusText = UtilityResources.PressCaptureToBegin;
                        _isCapturing = false;
                    }
                    else if (LivenessMode == NLivenessMode.None)
                    {
                        FaceStatusText = UtilityResources.TryingToIdentify;
                    }
                    else if (!_waitingForPair)
                    {
                        FaceStatusText = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Issue in capture completed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            // Subscribers are called outside the try, so their exceptions are not logged here.
            if (CaptureCompleted != null && args != null)
                CaptureCompleted(this, args);
        }

        /// <summary>
        /// Arms capture. Outside Identify mode the next detected face starts a template job; in
        /// Identify mode the next frame raises CapturePhotoCompleted. It returns false only if
        /// touching the view throws.
        /// </summary>
        public bool StartCapture()
        {
            try
            {
                _isCapturing = true;
                if (Mode != CaptureMode.Identify && LivenessMode == NLivenessMode.None && !_waitingForPair)
                {
                    FaceStatusText = UtilityResources.LookAtCamera;
                }
                FaceView.ShowFaceRectangle(true);
                FaceView.Opacity = 1;
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Runs in sync on the UI thread. It disarms a pending capture and leaves the status empty.
        /// </summary>
        public void CancelCapture()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (_isCapturing)
                {
                    _isCapturing = false;
                    FaceStatusText = IdleText;
                    FaceStatusText = string.Empty;
                    FaceView.ShowFaceRectangle(false);
                }
            }));
        }

        /// <summary>
        /// Only clears the gate. The capture thread exits on its next pass without a restart, and
        /// this call does not wait for it. StartPriview does not set the gate again, so only
        /// BtnStartCamera_Click re-enables capture.
        /// </summary>
        public void StopPriview()
        {
            try
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Stop preview called");
                _canContinue = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Last result received. CancelButton_Click takes the event log id from it.
        /// </summary>
        private NCheck.Core.Model.TaskEnrollEventData _data;

        /// <summary>
        /// Ignored unless a delivered template is waiting for its result. The success path sets
        /// FaceStatusText directly, so it must be called on the UI thread.
        /// </summary>
        public void SetResults(TaskEnrollEventData taskEnrollEventData)
        {
            if (_isWaitingResults)
            {
                string errorText = string.Empty;
                _data = taskEnrollEventData;
                switch (taskEnrollEventData.Status)
                {
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedIn:
                        errorText = UtilityResources.UserAlreadyIn;
                        break;
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedOut:
                        errorText = UtilityResources.UserAlreadyOut;
                        break;
                    case TaskEnrollmentStatusCode.LocationRestricted:
                        errorText = UtilityResources.LocRestricted;
                        break;
                    case TaskEnrollmentStatusCode.UserNotFound:
                        errorText = UtilityResources.UserNotFound;
                        break;
                    case TaskEnrollmentStatusCode.TasksNotFound:
                        errorText = UtilityResources.NoShiftForUser;
                        break;
                    case TaskEnrollmentStatusCode.RestrictedTimestamp:
                        errorText = UtilityResources.TimeIsRestrictedForUser;
                        break;
                    case TaskEnrollmentStatusCode.UserBlocked:
                        errorText = UtilityResources.UserBlocked;
                        break;
                    case TaskEnrollmentStatusCode.CheckInRestricted:
                        errorText = UtilityResources.CheckInRestricted;
                        break;
                    case TaskEnrollmentStatusCode.CheckOutRestricted:
                        errorText = UtilityResources.CheckOutRestricted;
                        break;
                    case TaskEnrollmentStatusCode.VerificationFailed:
                        errorText = UtilityResources.VerificationFailed;
                        break;
                    case TaskEnrollmentStatusCode.VerificationKeyRequired:
                        errorText = UtilityResources.PresentVerificationKey;
                        break;
                    case TaskEnrollmentStatusCode.UserBlockedFromDevice:
                        errorText = UtilityResources.UsrBlockedFromDevice;
                        break;
                    case TaskEnrollmentStatusCode.Success:
                        // Button mode stops the camera after each successful identification.
                        // HideResult later shows the start button again.
                        if (Settings.Default.ActivateFaceDetectionOnButton && Mode == CaptureMode.Identify)
                        {
                            _canContinue = false;
                        }
                        FaceStatusText = string.Empty;
                        AddResultsToResultsPanel(taskEnrollEventData);
                        ShowResult();
                        // Each success gets its own timer for DisplayTimeout seconds.
                        // DisplayComplated detaches it and ends the wait.
                        var dispatcherTimer = new DispatcherTimer
                        {
                            Interval = TimeSpan.FromSeconds(Settings.Default.DisplayTimeout)
                        };
                        dispatcherTimer.Tick += DisplayComplated;
                        dispatcherTimer.Start();
                        break;
                    case TaskEnrollmentStatusCode.EnrolledForEvent:
                    case TaskEnrollmentStatusCode.EnrollmentFailed:
                        // A single space counts as non-empty, so detection is re-armed at once
                        // with a blank error line.
                        errorText = " ";
                        break;
                    default:
                        errorText = UtilityResources.Error;
                        break;
                }
                // Any failure re-enables detection at once and shows the message for three
                // seconds.
                if (!string.IsNullOrEmpty(errorText))
                {
                    _isWaitingResults = false;
                    FaceView.ShowFaceRectangle(true);
                    ShowErrorText(errorText);
                }
            }
        }

        /// <summary>
        /// Set by a cancel click. The next display-timer tick is then skipped once, so the panel
        /// stays up for another interval while the cancel outcome is shown.
        /// </summary>
        private bool _delayTimer = false;

        /// <summary>
        /// Does nothing before a first result or without a CancelEventLog subscriber.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_data != null && CancelEventLog != null)
                {
                    _delayTimer = true;
                    CancelEventLog(this,
                        new NCancelEventLogArgs() { EventLogId = _data.InsertedId });
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// May be called from any thread; it moves to the UI thread, waiting at most two seconds. A
        /// failure keeps the button enabled so the user can retry, and HideResult restores the
        /// button's caption.
        /// </summary>
        public void SetCancellResult(bool isCancelled)
        {
            if (this.Dispatcher.CheckAccess())
            {
                try
                {
                    if (isCancelled)
                    {
                        this.CancelButton.Content = UtilityResources.Deleted;
                        this.CancelButton.IsEnabled = false;
                    }
                    else
                    {
                        this.CancelButton.Content = UtilityResources.OperationFailed;
                    }
                }
                catch (Exception ex)
                {
                    NLogger
                        .GetLogger(ModuleName.ControlPanel)
                        .LogException(ex);
                }
            }
            else
            {
                this.Dispatcher.Invoke(
                    new Action<bool>(this.SetCancellResult),
                    TimeSpan.FromSeconds(2),
                    isCancelled);
            }
        }

        /// <summary>
        /// Fills the result panel on the UI thread, moving there when needed. The profile photo is
        /// taken from the view model's user list by UserId, and the default image is shown when
        /// there is no match.
        /// </summary>
        private void AddResultsToResultsPanel(TaskEnrollEventData response)
        {
            if (this.Dispatcher.CheckAccess())
            {
                try
                {
                    if (Settings.Default.BeepOnResults)
                    {
                        SystemSounds.Asterisk.Play();
                    }

                    this.FaceErrorText = string.Empty;

                    ImageSource imgProfileSource = null;
                    if (_ctx != null)
                    {
                        ActiveUserView userView =
                            _ctx.UserList.FirstOrDefault(x => x.UserId == response.UserId);
                        if (userView?.Photo != null)
                        {
                            imgProfileSource = Module.Utility.Converters.ByteImageConverter.ByteToImage(userView.Photo);
                        }
                    }
                    if (imgProfileSource != null)
                    {
                        this.imgProfile.Visibility = Visibility.Visible;
                        this.imgDefaultProfile.Visibility = Visibility.Hidden;
                        this.imgProfile.Source = imgProfileSource;
                    }
                    else
                    {
                        this.imgProfile.Visibility = Visibility.Hidden;
                        this.imgDefaultProfile.Visibility = Visibility.Visible;
                    }

                    if (response != null)
                    {
                        this.FaceResultEventTime = response.TimeStamp.ToString(CultureInfo.CurrentCulture);
                        this.FaceResultUserName = response.UserName;

                        if (response.Events != null && response.Events.Count > 0)
                        {
                            // Offline mode shows a generic "recorded" label. Otherwise the first
                            // event id picks check-in or check-out, and any other id leaves the
                            // previous label in place.
                            if (_ctx != null && _ctx.IsOfflineMode)
                            {
                                this.FaceResultEvent = UtilityResources.EventRecorded;
                            }
                            else
                            {
                                if (response.Events[0].EventId == (long)NCheckDefaultEvents.CheckIn)
                                {
                                    this.FaceResultEvent = UtilityResources.CheckIn;
                                }
                                else if (response.Events[0].EventId == (long)NCheckDefaultEvents.CheckOut)
                                {
                                    this.FaceResultEvent = UtilityResources.CheckOut;
                                }
                            }
                        }
                        else
                        {
                            this.FaceResultEvent = UtilityResources.AuthenticationSuccessTo + " ";
                        }

                        // Starts as ":" and is replaced by the current culture's separator when
                        // one can be read.
                        string timeSeparator = @":";
                        try
                        {
                            timeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                        }
                        catch (Exception)
                        {
                        }

                        // The time shown is the local clock at display time, replacing the
                        // response timestamp assigned above.
                        this.FaceResultEventTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                        // When DailyWork has a value, WeeklyWork and MonthlyWork are read as well
                        // and must also have values.
                        if (response.DailyWork.HasValue)
                        {
                            this.txtWorkDetailsTitle.Visibility = this.Visibility;
                            this.lblDay.Visibility = Visibility.Visible;
                            this.lblWeek.Visibility = Visibility.Visible;
                            this.lblMonth.Visibility = Visibility.Visible;
                            var workTime = response.DailyWork.Value;
                            var weekTimeElapsed = response.WeeklyWork.Value;
                            var monthTimeElapsed = response.MonthlyWork.Value;

                            // Whole days are folded into the hours. For example, 1 day 2 h 5 min 7
                            // s with ":" as separator gives "<Today> : 26h: 5min: 7s".
                            this.FaceResultDay = string.Format("{0} : {1}h{2} {3}min{4} {5}s",
                                UtilityResources.Today, (workTime.Days * 24) + workTime.Hours, timeSeparator,
                                workTime.Minutes, timeSeparator, workTime.Seconds);
                            this.FaceResultWeek = string.Format("{0} : {1}h{2} {3}min{4} {5}s",
                                UtilityResources.ThisWeek, (weekTimeElapsed.Days * 24) + weekTimeElapsed.Hours,
                                timeSeparator, weekTimeElapsed.Minutes, timeSeparator, weekTimeElapsed.Seconds);
                            this.FaceResultMonth = string.Format("{0} : {1}h{2} {3}min{4} {5}s",
                                UtilityResources.ThisMonth, (monthTimeElapsed.Days * 24) + monthTimeElapsed.Hours,
                                timeSeparator, monthTimeElapsed.Minutes, timeSeparator,
                                monthTimeElapsed.Seconds);
                        }
                        else
                        {
                            this.txtWorkDetailsTitle.Visibility = Visibility.Hidden;
                            this.lblDay.Visibility = Visibility.Hidden;
                            this.lblWeek.Visibility = Visibility.Hidden;
                            this.lblMonth.Visibility = Visibility.Hidden;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
                }
            }
            else
            {
                this.Dispatcher.Invoke(
                    new Action<TaskEnrollEventData>(this.AddResultsToResultsPanel),
                    TimeSpan.FromSeconds(2),
                    response);
            }
        }

        /// <summary>
        /// Shows the result panel over a preview dimmed to 10% opacity.
        /// </summary>
        private void ShowResult()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.InfoGrid.Visibility = Visibility.Visible;
                this.FaceView.Opacity = 0.1;
                this.bottomInfoGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(this.ShowResult), TimeSpan.FromSeconds(2));
            }
        }

        /// <summary>
        /// Resets the cancel button. In button mode the preview stays dimmed and the start button
        /// returns; otherwise the bottom info bar and the full preview come back.
        /// </summary>
        private void HideResult()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.CancelButton.Content = UtilityResources.CancelNoUnderscore;
                this.CancelButton.IsEnabled = true;

                this.InfoGrid.Visibility = Visibility.Hidden;

                if (Settings.Default.ActivateFaceDetectionOnButton)
                {
                    this.ButtonGrid.Visibility = Visibility.Visible;
                    this.FaceView.Opacity = 0.1;
                }
                else
                {
                    this.bottomInfoGrid.Visibility = Visibility.Visible;
                    this.FaceView.Opacity = 1;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(this.HideResult), TimeSpan.FromSeconds(2));
            }
        }

        /// <summary>
        /// A tick after a cancel click only clears _delayTimer, and the timer keeps running. With
        /// DisplayTimeout at 5 s and a cancel click at 3 s, the panel hides at the 10 s tick. The
        /// hiding tick ends the wait for results and re-arms detection.
        /// </summary>
        private void DisplayComplated(object sender, EventArgs e)
        {
            var dispatcherTimer = (DispatcherTimer)sender;
            if (!_delayTimer)
            {
                dispatcherTimer.Tick -= this.DisplayComplated;
                dispatcherTimer.Stop();
                this.HideResult();
                if (!_waitingForPair)
                {
                    this.FaceStatusText = UtilityResources.LookAtCamera;
                }
                this._isWaitingResults = false;
                this.FaceView.ShowFaceRectangle(true);
            }
            _delayTimer = false;
        }

        /// <summary>
        /// When called off the UI thread, the Invoke has no timeout and blocks the caller until the
        /// UI runs it.
        /// </summary>
        private void ShowStatusText(string text)
        {
            if (CheckAccess())
            {
                FaceStatusText = text;
            }
            else
            {
                Dispatcher.Invoke(new Action<string>(ShowStatusText), text);
            }
        }

        /// <summary>
        /// Swaps the status line for the error line for three seconds. Each call starts its own
        /// timer, so for errors shown at 0 s and 2 s the first timer hides the second message at 3
        /// s.
        /// </summary>
        private void ShowErrorText(string errorText)
        {
            if (CheckAccess())
            {
                this.ErrorLabel.Visibility = Visibility.Visible;
                this.FaceErrorText = errorText;
                this.StatusLabel.Visibility = Visibility.Hidden;
                var dispatcherTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(3)
                };
                dispatcherTimer.Tick += HideErrorText;
                dispatcherTimer.Start();
            }
            else
            {
                this.Dispatcher.Invoke(new Action<string>(ShowErrorText), errorText);
            }
        }

        private void HideErrorText(object sender, EventArgs e)
        {
            this.FaceErrorText = string.Empty;
            this.ErrorLabel.Visibility = Visibility.Hidden;
            this.StatusLabel.Visibility = Visibility.Visible;
            var dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Tick -= this.HideErrorText;
            dispatcherTimer.Stop();
        }

        /// <summary>
        /// Unloading stops the preview for good, because StopPriview clears the gate that restarts
        /// check.
        /// </summary>
        private void FaceView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.StopPriview();
        }

        /// <summary>
        /// Runs on a thread-pool thread after a capture thread ends, and does nothing once the
        /// control is finalized.
        /// </summary>
        private void TryRestartCamera()
        {
            try
            {
                if (_formDisposed)
                    return;

                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Restarting camera capture thread");
                StartPriview();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("TryRestartCamera failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// The only place that sets the gate back to true. It then swaps the start button for the
        /// info bar and starts the preview.
        /// </summary>
        private void BtnStartCamera_Click(object sender, RoutedEventArgs e)
        {
            _canContinue = true;
            ButtonGrid.Visibility = Visibility.Hidden;
            bottomInfoGrid.Visibility = Visibility.Visible;
            StartPriview();
        }
    }
}
