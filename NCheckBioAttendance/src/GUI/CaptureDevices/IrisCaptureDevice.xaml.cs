/*
 * Runs a continuous iris capture loop on one scanner and shows each attendance result in this WPF
 * control. StartCapture builds a subject with one iris and calls StartExtracting, which starts an
 * asynchronous capture-and-template task on a biometric client shared by device id.
 * OnCapturingCompleted brings the completion onto the UI thread, retries or reports on failure,
 * and on success raises CaptureCompleted with the subject. The outcome comes back through
 * SetResults, which shows the result panel or an error and then starts the next capture.
 * _isCapturing, _isExtracting, _isCancelled and _isWaitingResults gate these steps.
 */
using MahApps.Metro.Controls;
using Module.Utility;
using Module.Utility.Converters;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Neurotec.Images;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Res = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.CaptureDevices
{
    /// <summary>
    /// Interaction logic for IrisCaptureDevice.xaml
    /// </summary>
    public partial class IrisCaptureDevice : UserControl
    {
        /// <summary>
        /// One NBiometricClient per device id, shared by every instance of this control. A second
        /// control for the same id reuses the first client and its settings.
        /// </summary>
        private static readonly Dictionary<string, NBiometricClient> _biometricClients =
           new Dictionary<string, NBiometricClient>();
        /// <summary>
        /// Signature of CaptureCompleted. OnCapturingCompleted passes an NSubjectEventArgs that
        /// holds the captured subject.
        /// </summary>
        public delegate void CaptureCompletedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Signature of CancelEventLog, raised from the Cancel button with the id of the event log
        /// entry to undo.
        /// </summary>
        public delegate void CancelEventLogEventHandler(object sender, NCancelEventLogArgs e);

        /// <summary>
        /// Raised by CancelButton_Click only when a result is stored. The reply is expected through
        /// SetCancellResult.
        /// </summary>
        public event CancelEventLogEventHandler CancelEventLog;
        /// <summary>
        /// Raised after a capture ends with status Ok. SetResults only acts on results after this
        /// point.
        /// </summary>
        public event CaptureCompletedEventHandler CaptureCompleted;

        /// <summary>
        /// Taken from or added to _biometricClients in the constructor, so it is never null after
        /// construction.
        /// </summary>
        private NBiometricClient _biometricClient;
        /// <summary>
        /// The shared device manager from BaseWindow. Both StartCapture and StartExtracting look up
        /// the scanner in it by _deviceId.
        /// </summary>
        private readonly NDeviceManager _scannerManager;
        /// <summary>
        /// Created anew by each StartCapture. It holds the single _iris, and every capture task in
        /// the loop reuses it.
        /// </summary>
        private NSubject _subject;
        private NIris _iris;
        /// <summary>
        /// True from StartCapture until CancelCapture. OnCapturingCompleted restarts extraction
        /// after a Canceled status only while this is true.
        /// </summary>
        private bool _isCapturing;
        /// <summary>
        /// Stops CancelCapture from cancelling the client twice. OnCapturingCompleted clears it
        /// when the task finishes.
        /// </summary>
        private bool _isCancelled;
        /// <summary>
        /// The capture task in progress, or null once its completion has been handled.
        /// </summary>
        private NBiometricTask _captureTask;
        /// <summary>
        /// True from BeginPerformTask until OnCapturingCompleted. It stops StartExtracting from
        /// starting a second task at the same time.
        /// </summary>
        private bool _isExtracting;
        /// <summary>
        /// Set when a capture succeeds and cleared by StartExtracting. SetResults does nothing
        /// while it is false.
        /// </summary>
        private bool _isWaitingResults;
        /// <summary>
        /// Number of seconds the success panel stays up before the next capture starts. The
        /// constructor sets it to 3.
        /// </summary>
        public int DisplayTimeout { get; set; }
        /// <summary>
        /// Status text shown after CancelCapture stops the loop.
        /// </summary>
        public string IdleText { get; set; }
        /// <summary>
        /// Status text set each time StartExtracting begins a capture task.
        /// </summary>
        public string CapturingMessage { get; set; }

        #region Properties
        public string IrisResultEvent
        {
            get { return (string)GetValue(IrisResultEventProperty); }
            set { SetValue(IrisResultEventProperty, value); }
        }

        public string IrisResultUserName
        {
            get { return (string)GetValue(IrisResultUserNameProperty); }
            set { SetValue(IrisResultUserNameProperty, value); }
        }

        public string IrisResultEventTime
        {
            get { return (string)GetValue(IrisResultEventTimeProperty); }
            set { SetValue(IrisResultEventTimeProperty, value); }
        }

        public string IrisResultDay
        {
            get { return (string)GetValue(IrisResultDayProperty); }
            set { SetValue(IrisResultDayProperty, value); }
        }

        public string IrisResultWeek
        {
            get { return (string)GetValue(IrisResultWeekProperty); }
            set { SetValue(IrisResultWeekProperty, value); }
        }

        public string IrisResultMonth
        {
            get { return (string)GetValue(IrisResultMonthProperty); }
            set { SetValue(IrisResultMonthProperty, value); }
        }

        public string IrisDeviceTitle
        {
            get { return (string)GetValue(IrisDeviceNameProperty); }
            set { SetValue(IrisDeviceNameProperty, value); }
        }

        public string IrisStatusText
        {
            get { return (string)GetValue(IrisDeviceStatusProperty); }
            set { SetValue(IrisDeviceStatusProperty, value); }
        }

        public string IrisErrorText
        {
            get { return (string)GetValue(IrisDeviceErrorProperty); }
            set { SetValue(IrisDeviceErrorProperty, value); }
        }

        public static readonly DependencyProperty IrisResultEventProperty =
         DependencyProperty.Register("IrisResultEvent", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisResultUserNameProperty =
          DependencyProperty.Register("IrisResultUserName", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisResultEventTimeProperty =
          DependencyProperty.Register("IrisResultEventTime", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisResultDayProperty =
          DependencyProperty.Register("IrisResultDay", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisResultWeekProperty =
          DependencyProperty.Register("IrisResultWeek", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisResultMonthProperty =
          DependencyProperty.Register("IrisResultMonth", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Registered under the name IrisDeviceTitle to match the CLR wrapper, even though the
        /// field is named IrisDeviceNameProperty.
        /// </summary>
        public static readonly DependencyProperty IrisDeviceNameProperty =
          DependencyProperty.Register("IrisDeviceTitle", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisDeviceStatusProperty =
          DependencyProperty.Register("IrisStatusText", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IrisDeviceErrorProperty =
        DependencyProperty.Register("IrisErrorText", typeof(string), typeof(IrisCaptureDevice), new UIPropertyMetadata(string.Empty));
        private bool _maskIrisView;
        /// <summary>
        /// Also compared with NDevice.Id to find this control's scanner in the device manager.
        /// </summary>
        private string _deviceId; //key for dictionary
        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        private long _dbId; //Serial id of device in db
        public long DbId
        {
            get { return _dbId; }
            set { _dbId = value; }
        }

        /// <summary>
        /// Set on each DataContextChanged. It stays null when the data context is not a
        /// BaseWindowViewModel, and then the photo lookup and offline-mode check are skipped.
        /// </summary>
        private BaseWindowViewModel _ctx;

        /// <summary>
        /// Swaps which of IrisView and IrisMask is visible. ShowResult and HideResult dim or
        /// restore whichever one this selects.
        /// </summary>
        public bool MaskIrisView
        {
            get { return _maskIrisView; }
            set
            {
                _maskIrisView = value;
                if (value)
                {
                    IrisView.Visibility = Visibility.Collapsed;
                    IrisMask.Visibility = Visibility.Visible;
                }
                else
                {
                    IrisView.Visibility = Visibility.Visible;
                    IrisMask.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reuses the client already stored for deviceId, or creates, configures and stores a new
        /// one. irisQualityThreashold only takes effect when the client is created here.
        /// </summary>
        public IrisCaptureDevice(string deviceId, long dbId, byte irisQualityThreashold)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            IdleText = string.Empty;
            IrisErrorText = string.Empty;

            if (_biometricClients.ContainsKey(deviceId))
            {
                _biometricClient = _biometricClients[deviceId];
            }
            else
            {
                // UseDeviceManager is false because StartCapture assigns the scanner to the client
                // directly from the shared BaseWindow device manager.
                _biometricClient = new NBiometricClient { UseDeviceManager = false };
                _biometricClient.BiometricTypes = NBiometricType.Iris;
                _biometricClient.IrisesQualityThreshold = irisQualityThreashold;
                // The client is configured before Initialize, and it is added to the dictionary
                // only after initializing succeeds.
                _biometricClient.Initialize();
                _biometricClients.Add(deviceId, _biometricClient);
            }

            _scannerManager = BaseWindow.BaseDeviceManager;
            DeviceId = deviceId;
            DbId = dbId;

            IrisStatusText = Res.ReaderisNotStarted;
            DisplayTimeout = 3;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }

        /// <summary>
        /// Reads and writes the threshold on the shared client, so a change affects every control
        /// that uses the same device id. The getter returns 0 only when no client is set.
        /// </summary>
        public byte IrisQualityThreshold {
            get
            {
                if (_biometricClient != null)
                {
                    return _biometricClient.IrisesQualityThreshold;
                }
                return 0;
            }
            set
            {
                if (_biometricClient != null)
                {
                    _biometricClient.IrisesQualityThreshold = value;
                }
            }
        }

        /// <summary>
        /// Starts one asynchronous capture-and-template task. It does nothing unless capture is on,
        /// no task is running and a subject exists, so calling it twice in a row starts only one
        /// task.
        /// </summary>
        private void StartExtracting()
        {
            if (_isCapturing && !_isExtracting && _subject != null)
            {
                if (IrisView.Iris != null)
                {
                    // Clears the previous iris image so the view does not show the last scan while
                    // the next capture starts.
                    IrisView.Iris.Image = null;
                }
                // A new capture cancels any pending wait, so SetResults ignores results that
                // arrive until the next successful capture.
                _isWaitingResults = false;
                _isExtracting = true;
                // Start time for the statistics that OnCapturingCompleted logs.
                _templateExtractionBeginTime = DateTime.Now;

                // If the device is no longer in the manager or is not an NIrisScanner, scanner is
                // null and the iris position keeps its current value.
                var scanner = _scannerManager.Devices.FirstOrDefault(x => x.Id.Equals(_deviceId)) as NIrisScanner;

                var supportedPositions = scanner?.GetSupportedPositions();

                // Unknown is preferred when the scanner supports it. Both is used only when
                // Unknown is not supported, and otherwise the position is left as it is.
                if (supportedPositions != null && supportedPositions.Contains(NEPosition.Unknown))
                {
                    _iris.Position = NEPosition.Unknown;
                }
                else if (supportedPositions != null && supportedPositions.Contains(NEPosition.Both))
                {
                    _iris.Position = NEPosition.Both;
                }
                // One task both captures the image and creates the template. Its completion is
                // handled by OnCapturingCompleted.
                _captureTask = _biometricClient.CreateTask(NBiometricOperations.Capture | NBiometricOperations.CreateTemplate, _subject);
                _biometricClient.BeginPerformTask(_captureTask, OnCapturingCompleted, null);
                IrisStatusText = CapturingMessage;
            }
        }

        /// <summary>
        /// Returns false without doing anything when capture is already running or the device id is
        /// not in the device manager. Otherwise it binds the scanner to the client, builds a fresh
        /// subject with one iris, turns capturing on and starts the first task.
        /// </summary>
        public bool StartCapture()
        {
            var selectedDevice = _scannerManager.Devices.FirstOrDefault(x => x.Id.Equals(_deviceId));
            if (!_isCapturing && selectedDevice != null)
            {
                _biometricClient.IrisScanner = (NIrisScanner)selectedDevice;
                IrisDeviceTitle = _biometricClient.IrisScanner.DisplayName;
                _subject = new NSubject();
                // HasMoreSamples marks the iris as taking more than one sample, so the same NIris
                // keeps being used across the capture loop.
                _iris = new NIris { HasMoreSamples = true };
                IrisView.Iris = _iris;
                IrisView.ShowIrisRectangle(true);
                _subject.Irises.Add(_iris);
                _isCapturing = true;
                StartExtracting();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cancels whatever the shared client is running. The returned 0 carries no meaning.
        /// </summary>
        private async Task<int> CancelCaptureTask()
        {
            _biometricClient.Cancel();
            return 0;
        }

        /// <summary>
        /// Runs on the dispatcher so the view and flags are changed on the UI thread. The client is
        /// cancelled only when a task exists and no cancel is already pending. Capturing is then
        /// turned off, the view is cleared and the status is set to IdleText.
        /// </summary>
        public void CancelCapture()
        {
            Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    if (_isCapturing)
                    {
                        if (_captureTask != null && !_isCancelled)
                        {
                            _isCancelled = true;
                            await CancelCaptureTask();
                        }

                        _isCapturing = false;
                        IrisView.ShowIrisRectangle(false);
                        IrisView.Iris = null;
                        IrisStatusText = IdleText;
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }
            }));
        }
        /// <summary>
        /// Turns the verdict for the last capture into either the result panel or an error message.
        /// Each status other than Success sets an error text, which is shown while the next capture
        /// starts at once. On Success the panel is shown and a DispatcherTimer of DisplayTimeout
        /// seconds later calls DisplayComplated. Nothing happens unless a capture has succeeded and
        /// no new one has started.
        /// </summary>
        public void SetResults(TaskEnrollEventData taskEnrollEventData)
        {
            if (_isWaitingResults)
            {
                // Kept so the Cancel button can send this result's InsertedId.
                _data = taskEnrollEventData;
                var errorText = string.Empty;
                switch (taskEnrollEventData.Status)
                {
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedIn:
                        errorText = Res.UserAlreadyIn;
                        break;
                    case TaskEnrollmentStatusCode.UserAlreadyCheckedOut:
                        errorText = Res.UserAlreadyOut;
                        break;
                    case TaskEnrollmentStatusCode.LocationRestricted:
                        errorText = Res.LocRestricted;
                        break;
                    case TaskEnrollmentStatusCode.UserNotFound:
                        errorText = Res.UserNotFound;
                        break;
                    case TaskEnrollmentStatusCode.TasksNotFound:
                        errorText = Res.NoShiftForUser;
                        break;
                    case TaskEnrollmentStatusCode.RestrictedTimestamp:
                        errorText = Res.TimeIsRestrictedForUser;
                        break;
                    case TaskEnrollmentStatusCode.UserBlocked:
                        errorText = Res.UserBlocked;
                        break;
                    case TaskEnrollmentStatusCode.CheckInRestricted:
                        errorText = Res.CheckInRestricted;
                        break;
                    case TaskEnrollmentStatusCode.CheckOutRestricted:
                        errorText = Res.CheckOutRestricted;
                        break;
                    case TaskEnrollmentStatusCode.VerificationFailed:
                        errorText = Res.VerificationFailed;
                        break;
                    case TaskEnrollmentStatusCode.VerificationKeyRequired:
                        errorText = Res.PresentVerificationKey;
                        break;
                    case TaskEnrollmentStatusCode.UserBlockedFromDevice:
                        errorText = Res.UsrBlockedFromDevice;
                        break;
                    case TaskEnrollmentStatusCode.Success:
                        {
                            AddResultsToResultsPanel(taskEnrollEventData);
                            ShowResult();
                            // With DisplayTimeout 3, the result stays on screen for 3 seconds
                            // before DisplayComplated hides it and captures again.
                            var dt = new DispatcherTimer { Interval = TimeSpan.FromSeconds(DisplayTimeout) };
                            dt.Tick += DisplayComplated;
                            dt.Start();
                            break;
                        }
                    case TaskEnrollmentStatusCode.LowQualityScan:
                    {
                        // A single space is not empty, so the check below still shows a blank
                        // error and restarts extraction.
                        errorText = " ";
                            break;
                    }
                    // Any status not listed here is logged and shown as the generic error, and the
                    // capture loop then carries on.
                    default:
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Iris scanner status:" + taskEnrollEventData.Status);
                        errorText = Res.Error;
                        break;
                }

                if(!string.IsNullOrEmpty(errorText))
                {
                    ShowErrorText(errorText);
                    StartExtracting();
                }
            }
        }

        /// <summary>
        /// Begin and end times of a capture, used only for the statistics log in
        /// OnCapturingCompleted.
        /// </summary>
        private DateTime _templateExtractionBeginTime = DateTime.Now;
        private DateTime _templateExtractionEndTime = DateTime.Now;
        private TaskEnrollEventData _data;
        /// <summary>
        /// Set by the Cancel button so the next DisplayComplated tick keeps the result on screen
        /// for one more interval.
        /// </summary>
        private bool _delayTimer;

        /// <summary>
        /// Does nothing until a result has been stored or when no handler is attached. Otherwise it
        /// keeps the result panel up one interval longer and asks the handler to undo the stored
        /// event log entry.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_data != null && !(CancelEventLog == null))
                {
                    _delayTimer = true;
                    CancelEventLog(this, new NCancelEventLogArgs() { EventLogId = _data.InsertedId });
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        /// <summary>
        /// This will be invoked when user cliks cancel
        /// </summary>
        public void SetCancellResult(bool isCancelled)
        {
            // Called from other threads too, so it re-invokes itself on the dispatcher with a
            // 2-second timeout and returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(SetCancellResult), new TimeSpan(0, 0, 2), isCancelled);
                return;
            }
            try
            {
                // On success the button shows Deleted and is disabled so the entry cannot be
                // cancelled twice. On failure it shows OperationFailed and stays enabled.
                // HideResult restores the label and enables the button again.
                if (isCancelled)
                {
                    CancelButton.Content = Res.Deleted;
                    CancelButton.IsEnabled = false;
                }
                else
                {
                    CancelButton.Content = Res.OperationFailed;
                }
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Fills the result panel on the UI thread: the user's photo or a default picture, the
        /// time, the name, the event label and the work totals.
        /// </summary>
        private void AddResultsToResultsPanel(TaskEnrollEventData response)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (Properties.Settings.Default.BeepOnResults)
                {
                    SystemSounds.Asterisk.Play();
                }

                ImageSource img = null;

                if (_ctx != null)
                {
                    // The photo comes from the view model's user list, matched by UserId. With no
                    // match or no photo, the default profile image is shown instead.
                    var us = _ctx.UserList.FirstOrDefault(x => x.UserId == response.UserId);
                    if (us != null && us.Photo != null)
                    {
                        img = ByteImageConverter.ByteToImage(us.Photo);
                    }

                }

                if (img != null)
                {
                    imgProfile.Visibility = Visibility.Visible;
                    imgDefaultProfile.Visibility = Visibility.Collapsed;
                    imgProfile.Source = img;
                }
                else
                {
                    imgProfile.Visibility = Visibility.Collapsed;
                    imgDefaultProfile.Visibility = Visibility.Visible;
                }

                if (response != null)
                {
                    IrisResultEventTime =
                        response.TimeStamp.ToString(CultureInfo.CurrentCulture);
                    IrisResultUserName = response.UserName;

                    // In offline mode the generic recorded text wins. Otherwise event id 1 reads
                    // as check-in and 2 as check-out, and any other id leaves the label as it was.
                    if (response.Events != null && response.Events.Count > 0)
                    {
                        if (_ctx != null && _ctx.IsOfflineMode)
                        {
                            IrisResultEvent = Res.EventRecorded;
                        }
                        else if (response.Events[0].EventId == 1)
                        {
                            IrisResultEvent = Res.CheckIn;
                        }
                        else if (response.Events[0].EventId == 2)
                        {
                            IrisResultEvent = Res.CheckOut;
                        }
                    }
                    else
                    {
                        // Used when the response carries no events.
                        IrisResultEvent = $"{Res.AuthenticationSuccessTo} ";
                    }

                    var sep = ":";
                    try
                    {
                        // Falls back to ":" if the culture's time separator cannot be read.
                        sep = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                    }
                    catch (Exception) { }

                    // The work rows are shown or hidden together, based only on DailyWork.
                    if (response.DailyWork != null)
                    {
                        txtWorkDetailsTitle.Visibility = Visibility.Visible;
                        lblDay.Visibility = Visibility.Visible;
                        lblWeek.Visibility = Visibility.Visible;
                        lblMonth.Visibility = Visibility.Visible;
                        var day = response.DailyWork.Value;
                        var week = response.WeeklyWork.Value;
                        var month = response.MonthlyWork.Value;
                        // Days are folded into hours. For example, 1 day 2 h 5 min 7 s with ":"
                        // gives "26h: 5min: 7s".
                        IrisResultDay = $"{Res.Today} : {day.Days * 24 + day.Hours}h{sep} {day.Minutes}min{sep} {day.Seconds}s"; ;
                        IrisResultWeek = $"{Res.ThisWeek} : {week.Days * 24 + week.Hours}h{sep} {week.Minutes}min{sep} {week.Seconds}s";
                        IrisResultMonth = $"{Res.ThisMonth} : {month.Days * 24 + month.Hours}h{sep} {month.Minutes}min{sep} {month.Seconds}s";
                    }
                    else
                    {
                        txtWorkDetailsTitle.Visibility = Visibility.Collapsed;
                        lblDay.Visibility = Visibility.Collapsed;
                        lblWeek.Visibility = Visibility.Collapsed;
                        lblMonth.Visibility = Visibility.Collapsed;
                    }
                }
            }));
        }
        /// <summary>
        /// Dims the iris view or mask to 0.2 and hides the bottom bar while the result panel is
        /// shown.
        /// </summary>
        private void ShowResult()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                InfoGrid.Visibility = Visibility.Visible;
                if (MaskIrisView)
                {
                    IrisMask.Opacity = 0.2;
                }
                else
                {
                    IrisView.Opacity = 0.2;
                }

                bottomInfoGrid.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Undoes ShowResult and resets the Cancel button for the next result.
        /// </summary>
        private void HideResult()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                InfoGrid.Visibility = Visibility.Collapsed;

                CancelButton.Content = Res.CancelNoUnderscore;
                CancelButton.IsEnabled = true;
                if (MaskIrisView)
                {
                    IrisMask.Opacity = 1;
                }
                else
                {
                    IrisView.Opacity = 1;
                }

                bottomInfoGrid.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Tick handler of the success timer. If the Cancel button was pressed during the last
        /// interval, it only clears _delayTimer and lets the timer tick again. Otherwise it stops
        /// the timer, hides the result and starts the next capture. With DisplayTimeout 3 and a
        /// click at 2 seconds, the result hides at 6 seconds instead of 3.
        /// </summary>
        private void DisplayComplated(object sender, EventArgs e)
        {
            var dt = (DispatcherTimer)sender;
            if (!_delayTimer)
            {
                dt.Tick -= DisplayComplated;
                dt.Stop();
                HideResult();
                StartExtracting();
            }
            _delayTimer = false;
        }

        public void StartPriview()
        {
        }

        /// <summary>
        /// Completion callback of BeginPerformTask, which may arrive on a worker thread, so it
        /// re-posts itself to the dispatcher. Both flags are cleared and the task is ended before
        /// the status decides the next step: Canceled restarts only while capturing, Ok hands the
        /// subject on, 997 stops capture, and any other status or an exception retries.
        /// </summary>
        private void OnCapturingCompleted(IAsyncResult r)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.InvokeAsync(() => OnCapturingCompleted(r));
                return;
            }
            if (Properties.Settings.Default.LogStatistics)
            {
                // The end time is recorded only when statistics logging is on, and it is read in
                // the Ok branch below.
                _templateExtractionEndTime = DateTime.Now;
            }
            _isExtracting = false;
            _isCancelled = false;
            try
            {
                _captureTask = null;
                var task = _biometricClient.EndPerformTask(r);
                if (task.Status == NBiometricStatus.Canceled)
                {
                    if (_isCapturing)
                    {
                        StartExtracting();
                    }
                    return;
                }
                if (task.Status == NBiometricStatus.Ok)
                {
                    if (Properties.Settings.Default.LogStatistics)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                            $"Iris extraction started: {_templateExtractionBeginTime}");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                            $"Iris extraction end: {_templateExtractionEndTime}");
                        // For example, begin and end times 1.25 seconds apart log "1250
                        // milliseconds".
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                            $"Iris extraction time: {(_templateExtractionEndTime - _templateExtractionBeginTime).TotalMilliseconds} milliseconds");

                    }
                    // Opens the window in which SetResults accepts a verdict for this subject. No
                    // new capture starts until that verdict arrives.
                    _isWaitingResults = true;
                    IrisStatusText = Res.Processing;
                    var evt = new NSubjectEventArgs
                    {
                        Subject = _subject
                    };
                    CaptureCompleted(this, evt);
                }
                else if ((int)task.Status == 997)
                {
                    IrisStatusText = Res.DeviceInUse;
                    StopPriview();
                }
                else
                {
                    // Any other status is shown as a low-quality scan and the capture is retried.
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("LowQulaity status:" + task.Status);
                    ShowErrorText(Res.LowQualityScan);
                    StartExtracting();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                // After an exception the device-in-use status is shown and capture is retried.
                IrisStatusText = Res.DeviceInUse;
                StartExtracting();
            }
        }

        /// <summary>
        /// Stops the loop by cancelling capture.
        /// </summary>
        public void StopPriview()
        {
            CancelCapture();
        }

        /// <summary>
        /// Tick handler of the timer started by ShowErrorText. It clears the error, shows the
        /// status line again and stops its own timer.
        /// </summary>
        private void HideErrorText(object sender, EventArgs e)
        {
            IrisErrorText = string.Empty;
            StatusLabel.Visibility = Visibility.Visible;
            var dt = (DispatcherTimer)sender;
            dt.Tick -= HideErrorText;
            dt.Stop();
        }

        /// <summary>
        /// Swaps the status line for the error text for 3 seconds. Each call starts its own timer.
        /// </summary>
        private void ShowErrorText(string errorText)
        {
            IrisErrorText = errorText;
            StatusLabel.Visibility = Visibility.Collapsed;
            var dt = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3.0)
            };
            dt.Tick += HideErrorText;
            dt.Start();
        }
    }
}
