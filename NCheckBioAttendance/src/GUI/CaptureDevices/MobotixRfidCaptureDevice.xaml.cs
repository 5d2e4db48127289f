/*
 * A WPF control that polls a network camera over HTTP for card reads, shows the card number in
 * IdTextBox and displays the attendance result for it. StartPriview or StartCapture starts a
 * BackgroundWorker that requests AlarmUpdateUri every 500 ms. When the alarm number in the
 * response differs from LastAlarmnumber, OnLastAlarmChnaged fetches that alarm's text, drops
 * repeats by timestamp and writes the card number through SetLoginId. Each text box change raises
 * RfidChanged, and the host answers through SetResults, which shows a timed result panel or error
 * text. Timestamps per DeviceId live in the shared StaticData.LastRfidTimestamps, and
 * worker-thread code reaches the UI only through Dispatcher.Invoke.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using Module.Utility.Converters;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Util;
using Xceed.Wpf.Toolkit;
using Res = Module.Utility.Resources.Resources;
using NCheckDefaultEvents = NCheck.Infastructure.Repositories.Ef.SQLite.NCheckDefaultEvents;

namespace NCheckBioAttendance.GUI.CaptureDevices
{
    /// <summary>
    /// Interaction logic for MobotixRfidCaptureDevice.xaml
    /// </summary>
    public partial class MobotixRfidCaptureDevice : UserControl
    {
        /// <summary>
        /// Both events use this signature; RfidChanged actually passes an NRfidEventArgs, so
        /// handlers must cast e to read the login data.
        /// </summary>
        public delegate void CaptureCompletedEventHandler(object sender, EventArgs e);

        public event CaptureCompletedEventHandler CaptureCompleted;
        /// <summary>
        /// Raised from SendLoginNameChangedEvent on key up, lost focus and text change of
        /// IdTextBox, so subscribers can receive the same id more than once.
        /// </summary>
        public event CaptureCompletedEventHandler RfidChanged;

        /// <summary>
        /// These result properties are filled by AddResultsToResultsPanel for the bindings in the
        /// result panel; each defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty RfidResultEventProperty =
            DependencyProperty.Register("RfidResultEvent", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty RfidResultUserNameProperty =
            DependencyProperty.Register("RfidResultUserName", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty RfidResultEventTimeProperty =
            DependencyProperty.Register("RfidResultEventTime", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty RfidResultDayProperty =
            DependencyProperty.Register("RfidResultDay", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty RfidResultWeekProperty =
            DependencyProperty.Register("RfidResultWeek", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty RfidResultMonthProperty =
            DependencyProperty.Register("RfidResultMonth", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Registered under the name PasswordDeviceTitle, which is the name XAML bindings resolve;
        /// the wrapper property of that name reads and writes this field.
        /// </summary>
        public static readonly DependencyProperty RfidDeviceNameProperty =
            DependencyProperty.Register("PasswordDeviceTitle", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Registered as PasswordStatusText; the PasswordStatusText wrapper is backed by this
        /// field.
        /// </summary>
        public static readonly DependencyProperty RfidDeviceStatusProperty =
            DependencyProperty.Register("PasswordStatusText", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Shows the "reading" text while the worker runs and the timed messages from
        /// ShowErrorText.
        /// </summary>
        public static readonly DependencyProperty RfidErrorTextProperty =
            DependencyProperty.Register("RfidErrorText", typeof(string), typeof(MobotixRfidCaptureDevice), new UIPropertyMetadata(string.Empty));

        public string RfidResultEvent
        {
            get { return (string)GetValue(RfidResultEventProperty); }
            set { SetValue(RfidResultEventProperty, value); }
        }

        public string RfidResultUserName
        {
            get { return (string)GetValue(RfidResultUserNameProperty); }
            set { SetValue(RfidResultUserNameProperty, value); }
        }

        public string RfidResultEventTime
        {
            get { return (string)GetValue(RfidResultEventTimeProperty); }
            set { SetValue(RfidResultEventTimeProperty, value); }
        }

        public string RfidResultDay
        {
            get { return (string)GetValue(RfidResultDayProperty); }
            set { SetValue(RfidResultDayProperty, value); }
        }

        public string RfidResultWeek
        {
            get { return (string)GetValue(RfidResultWeekProperty); }
            set { SetValue(RfidResultWeekProperty, value); }
        }

        public string RfidResultMonth
        {
            get { return (string)GetValue(RfidResultMonthProperty); }
            set { SetValue(RfidResultMonthProperty, value); }
        }

        public string PasswordDeviceTitle
        {
            get { return (string)GetValue(RfidDeviceNameProperty); }
            set { SetValue(RfidDeviceNameProperty, value); }
        }

        public string PasswordStatusText
        {
            get { return (string)GetValue(RfidDeviceStatusProperty); }
            set { SetValue(RfidDeviceStatusProperty, value); }
        }

        public string RfidErrorText
        {
            get { return (string)GetValue(RfidErrorTextProperty); }
            set { SetValue(RfidErrorTextProperty, value); }
        }

        private string _deviceId;
        private long _dbId;
        private string _ip;
        private string _port;
        private string _alarmUpdateUri;
        private string _alarmImageUri;
        /// <summary>
        /// Last alarm number seen from the camera, seeded from the constructor's lastAlarm
        /// argument; while null, the first number polled is only recorded and no card is read for
        /// it.
        /// </summary>
        private string _lastAlarmnumber;

        /// <summary>
        /// Exists only when the constructor is called with enableTimeout; it is started together
        /// with the worker and ticks every 6 seconds to clear a stale id.
        /// </summary>
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Created anew by StartReaderThread whenever none exists or the previous one has been
        /// asked to cancel.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Set from DataContext, so it is null unless the context is a BaseWindowViewModel; it
        /// supplies user photos and the offline flag.
        /// </summary>
        private BaseWindowViewModel _ctx;

        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        public long DbId
        {
            get { return _dbId; }
            set { _dbId = value; }
        }

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string AlarmUpdateUri
        {
            get { return _alarmUpdateUri; }
            set { _alarmUpdateUri = value; }
        }

        public string AlarmImageUri
        {
            get { return _alarmImageUri; }
            set { _alarmImageUri = value; }
        }

        public string LastAlarmnumber
        {
            get { return _lastAlarmnumber; }
            set { _lastAlarmnumber = value; }
        }

        /// <summary>
        /// Age, 5 seconds, after which a timer tick clears the id. With ticks 6 s apart, an id is
        /// cleared between about 5 and 11 s after its last update.
        /// </summary>
        private TimeSpan _invalidateInterval = new TimeSpan(0, 0, 0, 5);

        private DateTime _previousTime = DateTime.MinValue;
        /// <summary>
        /// Refreshed by SetLoginId and by text box edits; MinValue makes the first tick clear the
        /// box.
        /// </summary>
        private DateTime _lastUpdatedTime = DateTime.MinValue;


        /// <summary>
        /// Only stores settings and builds the polling URI; nothing is requested from the camera
        /// until StartPriview or StartCapture runs.
        /// </summary>
        public MobotixRfidCaptureDevice(string rfidId, long dbId, string ip, string port, string lastAlarm, bool enableTimeout = true)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;

            DeviceId = rfidId;
            DbId = dbId;
            Ip = ip;
            Port = port;
            LastAlarmnumber = lastAlarm;

            // The endpoint polled by the worker for the most recent alarm number.
            AlarmUpdateUri = string.Format("http://{0}:{1}/control/event.jpg?output=alarmupdate", Ip, Port);
            if (enableTimeout)
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += dispatcherTimer_Tick;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 6);
            }
        }
        /// <summary>
        /// Runs on every DataContext change, so _ctx always follows the current context and becomes
        /// null for other context types.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }

        /// <summary>
        /// Runs on the UI thread; the id is cleared only when nothing has updated it within
        /// _invalidateInterval.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (DateTime.Now - _lastUpdatedTime > _invalidateInterval)
                {
                    SetLoginId(string.Empty);
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Cancels the worker and stops the timeout timer when the control is finalized; any
        /// exception is logged so the finalizer never throws.
        /// </summary>
        ~MobotixRfidCaptureDevice()
        {
            try
            {
                _worker.CancelAsync();
                if (_dispatcherTimer != null)
                {
                    _dispatcherTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #region RFID Read

        /// <summary>
        /// Calling this while a worker is running and not cancelling does nothing. After
        /// StopPriview sets CancellationPending, a new worker is created, and the old one leaves at
        /// its next loop check.
        /// </summary>
        private void StartReaderThread()
        {
            if (_worker == null || _worker.CancellationPending)
            {
                _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
                _worker.DoWork += WorkerOnDoWork;
                _worker.RunWorkerAsync();
                if (_dispatcherTimer != null)
                {
                    _dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        /// Re-enters itself on the UI thread when called from the worker, then shows the busy ring
        /// and the reading text.
        /// </summary>
        private void SetBusyStatus()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action(SetBusyStatus));
                return;
            }
            BusyRing.Visibility = Visibility.Visible;
            RfidErrorText = Res.Reading;
        }

        /// <summary>
        /// Polling loop on the worker thread. Each pass reads the whole alarm update response,
        /// takes the value after the first '=' of its first ';' field as the alarm number and, when
        /// it changed, reads the card through OnLastAlarmChnaged.
        /// </summary>
        private void WorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            try
            {
                SetBusyStatus();
                while (true)
                {
                    // Cancellation is checked once per pass, so a stop takes effect only after the
                    // current request and its sleep finish.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        return;
                    }
                    try
                    {
                        var request = (HttpWebRequest)WebRequest.Create(AlarmUpdateUri);
                        // ReadWriteTimeout limits each stream read to 200 ms; the connection wait
                        // uses the request's default Timeout.
                        request.ReadWriteTimeout = 200;
                        var responce = request.GetResponse();
                        var result = responce.GetResponseStream();

                        var output = String.Empty;
                        using (var strReader = new System.IO.StreamReader(result))
                        {
                            // A read error is swallowed so whatever text arrived before it is
                            // still parsed.
                            try
                            {
                                while (!strReader.EndOfStream)
                                {
                                    output += strReader.ReadLine();
                                }
                            }
                            //Sometimes the camera doesn't send responce
                            catch (Exception)
                            {
                            }

                            //If no responce assume no card
                            if (string.IsNullOrEmpty(output))
                            {
                                // An empty response clears the box. SetLoginId marshals to the UI
                                // thread.
                                SetLoginId(string.Empty);
                            }
                            else
                            {
                                // ReadLine drops line breaks, so output holds no newline
                                // characters and dataLine is the whole concatenated response.
                                var dataLine = output.Split(Environment.NewLine.ToCharArray()).LastOrDefault();
                                if (!string.IsNullOrEmpty(dataLine))
                                {
                                    var values = dataLine.Split(new[] { ';' });
                                    if (values.Length > 0)
                                    {
                                        // Example: for a response starting "alarm=42;..."
                                        // values[0] is "alarm=42" and alarm[1] is "42".
                                        var alarm = values[0].Split(new[] { '=' });
                                        if (alarm.Length > 1)
                                        {
                                            var alarmnumber = alarm[1];
                                            if (!alarmnumber.Equals(LastAlarmnumber))
                                            {
                                                // The null check is taken before overwriting, so
                                                // only a change from a known number triggers a card
                                                // read.
                                                var lastAlarmNotNull = LastAlarmnumber != null;
                                                LastAlarmnumber = alarmnumber;
                                                if (lastAlarmNotNull)
                                                {
                                                    OnLastAlarmChnaged();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Polls twice a second on success.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Mobotix Rfid worker failed." + ex.GetType().ToString());
                        // Any failure in a pass, including one thrown from OnLastAlarmChnaged, is
                        // logged and followed by a 5 second pause before retrying.
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception exc)
            {
                // Reached only for errors outside the per-pass handler; the worker then ends and
                // StartReaderThread will not replace it until it is cancelled.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Requests the alarm text for LastAlarmnumber and scans lines beginning with "CTX". A "No
        /// Card" line removes this device's stored timestamp; the first other CTX line is parsed
        /// for a timestamp and a card number.
        /// </summary>
        private void OnLastAlarmChnaged()
        {
            // Rebuilt on each call because it embeds the current alarm number.
            AlarmImageUri = string.Format("http://{0}:{1}/control/event.jpg?output=m1img&alarmimage={2}", Ip, Port, LastAlarmnumber);
            var request = (HttpWebRequest)WebRequest.Create(AlarmImageUri);
            request.ReadWriteTimeout = 200;
            var responce = request.GetResponse();
            var result = responce.GetResponseStream();

            var output = String.Empty;
            using (var strReader = new System.IO.StreamReader(result))
            {
                try
                {
                    while (!strReader.EndOfStream)
                    {
                        var line = strReader.ReadLine();
                        if (line != null && line.StartsWith("CTX"))
                        {
                            if (line.Contains("No Card"))
                            {
                                // Forgetting the timestamp means the next read carrying a
                                // timestamp is not mistaken for a repeat.
                                if (StaticData.LastRfidTimestamps.ContainsKey(DeviceId))
                                {
                                    DateTime tmp;
                                    StaticData.LastRfidTimestamps.TryRemove(DeviceId, out tmp);
                                }
                            }
                            else
                            {
                                output += line;
                                // Only the first card line is used; later lines are not read.
                                break;
                            }
                        }
                    }
                }
                //Sometimes the camera doesn't send responce
                catch (Exception)
                {
                }

                //If no responce assume no card
                if (!string.IsNullOrEmpty(output))
                {
                    // For output shaped like "CTXx=<stamp> RS232 ... <card>", dateStart is the '='
                    // and dateEnd the space before RS232, so the substring between them is
                    // <stamp>.
                    var dateStart = output.IndexOf("=", 0, StringComparison.InvariantCulture);
                    var dateEnd = dateStart != -1 ? output.IndexOf(" RS232", dateStart, StringComparison.InvariantCulture) : -1;
                    if (dateStart != -1 && dateEnd != -1)
                    {
                        var date = output.Substring(dateStart + 1, dateEnd - dateStart - 1);
                        if (!string.IsNullOrEmpty(date))
                        {
                            var newDateTime = DateTime.Now;
                            // On failure TryParse sets newDateTime to DateTime.MinValue, replacing
                            // the DateTime.Now start value; MinValue equals GetPreviousTime when
                            // nothing is stored, so such a read is handled as a repeat.
                            if (!DateTime.TryParse(date, out newDateTime))
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("RFID tag date parsing failed");
                            }
                            // A timestamp equal to the stored one means the camera reported the
                            // same read again, so the box is cleared and no card number is set.
                            if (newDateTime == GetPreviousTime())
                            {
                                //Same Read
                                SetLoginId(string.Empty);
                                return;
                            }
                            // The dictionary is static and keyed by DeviceId, so controls sharing
                            // a DeviceId also share this duplicate check.
                            if (StaticData.LastRfidTimestamps.ContainsKey(DeviceId))
                            {
                                StaticData.LastRfidTimestamps[DeviceId] = newDateTime;
                            }
                            else
                            {
                                StaticData.LastRfidTimestamps.TryAdd(DeviceId,newDateTime);
                            }
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("RFID tag date is null");
                        }
                    }
                    else
                    {
                        // A missing timestamp only logs; the card number below is still extracted.
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("RFID tag date information is missing");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("RFID scan result" + output);
                    }
                    // Split(null) splits on whitespace, so the card number is the last token; if
                    // output ends with whitespace that token is empty and nothing is set.
                    var lines = output.Split(null);
                    if (lines.Length > 0)
                    {
                        var cardNumber = lines.Last();
                        if (!string.IsNullOrEmpty(cardNumber))
                        {
                            SetLoginId(cardNumber);
                        }
                    }
                }
                else
                {
                    // No card line was found, so the box is cleared.
                    SetLoginId(string.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the stored timestamp for this device, or DateTime.MinValue when none is stored.
        /// </summary>
        private DateTime GetPreviousTime()
        {
            var timeStamp = DateTime.MinValue;
            if (StaticData.LastRfidTimestamps.ContainsKey(DeviceId))
            {
                timeStamp = StaticData.LastRfidTimestamps[DeviceId];
            }

            return timeStamp;
        }

        /// <summary>
        /// Marshals to the UI thread. Writing a different text raises TextChanged, which sends
        /// RfidChanged; the update time is refreshed either way, restarting the clear timeout.
        /// </summary>
        public void SetLoginId(string id)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action<string>(SetLoginId), id);
                return;
            }
            IdTextBox.Text = id;
            _lastUpdatedTime = DateTime.Now;
        }

        /// <summary>
        /// Turns an enrollment status into UI feedback: Success shows the result panel for
        /// Settings.Default.DisplayTimeout seconds, every other status shows a three-second
        /// message, and unlisted statuses show the incorrect credentials text.
        /// </summary>
        public void SetResults(TaskEnrollEventData taskEnrollEventData)
        {
            var errorText = string.Empty;
            switch (taskEnrollEventData.Status)
            {
                case TaskEnrollmentStatusCode.VerificationFailed:
                    {
                        errorText = Res.InvalidCredentials;
                        break;
                    }
                case TaskEnrollmentStatusCode.TasksNotFound:
                    {
                        errorText = Res.NoShiftForUser;
                        break;
                    }

                case TaskEnrollmentStatusCode.LocationRestricted:
                    {
                        errorText = Res.LocRestricted;
                        break;
                    }

                case TaskEnrollmentStatusCode.RestrictedTimestamp:
                    {
                        errorText = Res.TimeIsRestrictedForUser;
                        break;
                    }
                case TaskEnrollmentStatusCode.UserBlocked:
                    {
                        errorText = Res.UserBlocked;
                        break;
                    }
                case TaskEnrollmentStatusCode.CheckInRestricted:
                    {
                        errorText = Res.CheckInRestricted;
                        break;
                    }
                case TaskEnrollmentStatusCode.CheckOutRestricted:
                    {
                        errorText = Res.CheckOutRestricted;
                        break;
                    }
                case TaskEnrollmentStatusCode.Error:
                    {
                        // The Error status is shown with the WatingForPair resource text.
                        errorText = Res.WatingForPair;
                        break;
                    }
                case TaskEnrollmentStatusCode.UserBlockedFromDevice:
                    {
                        errorText = Res.UsrBlockedFromDevice;
                        break;
                    }
                case TaskEnrollmentStatusCode.Success:
                    {
                        AddResultsToResultsPanel(taskEnrollEventData);
                        ShowResult();
                        // Each success starts its own one-shot timer; if a second success arrives
                        // sooner, the first timer still hides the panel at its own time.
                        var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Settings.Default.DisplayTimeout) };
                        dispatcherTimer.Tick += DisplayComplated;
                        dispatcherTimer.Start();
                        break;
                    }
                default:
                    errorText = Res.UsernameorPasswordisIncorrect;
                    break;
            }
            // Success leaves errorText empty, so no error is shown with the result.
            if (!string.IsNullOrEmpty(errorText))
            {
                ShowErrorText(errorText);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. Clearing IdTextBox here raises RfidChanged with an
        /// empty id, and focus returns to the box for the next read.
        /// </summary>
        private void AddResultsToResultsPanel(TaskEnrollEventData response)
        {
            Dispatcher.Invoke(new System.Action(() =>
            {
                if (Settings.Default.BeepOnResults)
                {
                    System.Media.SystemSounds.Asterisk.Play();
                }

                RfidErrorText = string.Empty;
                IdTextBox.Text = string.Empty;
                IdTextBox.Focus();
                ImageSource imageSource = null;
                if (_ctx != null)
                {
                    // The photo is found by UserId in the context's user list; without a context
                    // or photo the default profile image is shown.
                    var userData = _ctx.UserList.FirstOrDefault((ActiveUserView x) => x.UserId == response.UserId);
                    if (userData != null && userData.Photo != null)
                    {
                        imageSource = ByteImageConverter.ByteToImage(userData.Photo);
                    }
                }

                if (imageSource != null)
                {
                    imgProfile.Visibility = Visibility.Visible;
                    imgDefaultProfile.Visibility = Visibility.Collapsed;
                    imgProfile.Source = imageSource;
                }
                else
                {
                    imgProfile.Visibility = Visibility.Collapsed;
                    imgDefaultProfile.Visibility = Visibility.Visible;
                }

                if (response != null)
                {
                    RfidResultEventTime = response.TimeStamp.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    RfidResultUserName = response.UserName;
                    if (response.Events != null && response.Events.Count > 0)
                    {
                        // Offline mode takes precedence over the event type. An event id that is
                        // neither check-in nor check-out leaves RfidResultEvent at its previous
                        // value.
                        if (_ctx != null && _ctx.IsOfflineMode)
                        {
                            RfidResultEvent = Res.EventRecorded;
                        }
                        else if (response.Events[0].EventId == (long)NCheckDefaultEvents.CheckIn)
                        {
                            RfidResultEvent = Res.CheckIn;
                        }
                        else if (response.Events[0].EventId == (long)NCheckDefaultEvents.CheckOut)
                        {
                            RfidResultEvent = Res.CheckOut;
                        }
                    }
                    else
                    {
                        // With no events only the authentication success text is shown, followed
                        // by a space.
                        RfidResultEvent = Res.AuthenticationSuccessTo + " ";
                    }
                }
                else
                {
                    RfidResultEventTime = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

                var separator = ":";
                try
                {
                    // Uses the current culture's time separator and keeps ':' if reading it fails.
                    separator = System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator;
                }
                catch (Exception exc)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                }
                // The work totals block is shown or hidden as a whole, decided by DailyWork alone.
                if (response.DailyWork.HasValue)
                {
                    txtWorkDetailsTitle.Visibility = Visibility.Visible;
                    lblDay.Visibility = Visibility.Visible;
                    lblWeek.Visibility = Visibility.Visible;
                    lblMonth.Visibility = Visibility.Visible;

                    var daily = response.DailyWork.Value;
                    var weekly = response.WeeklyWork.Value;
                    var monthly = response.MonthlyWork.Value;

                    // Whole days are folded into hours. Example: 1 day 2 h 3 min 4 s with ':'
                    // gives "<Today> : 26h: 3min: 4s".
                    RfidResultDay = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Res.Today, daily.Days * 24 + daily.Hours, separator, daily.Minutes, separator, daily.Seconds);
                    RfidResultWeek = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Res.ThisWeek, weekly.Days * 24 + weekly.Hours, separator, weekly.Minutes, separator, weekly.Seconds);
                    RfidResultMonth = string.Format("{0} : {1}h{2} {3}min{4} {5}s", Res.ThisMonth, monthly.Days * 24 + monthly.Hours, separator, monthly.Minutes, separator, monthly.Seconds);
                }
                else
                {
                    txtWorkDetailsTitle.Visibility = Visibility.Collapsed;
                    lblDay.Visibility = Visibility.Collapsed;
                    lblWeek.Visibility = Visibility.Collapsed;
                    lblMonth.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Swaps the preview for the result grid; HideResult reverses it.
        /// </summary>
        private void ShowResult()
        {
            Dispatcher.Invoke(new System.Action(() =>
            {
                InfoGrid.Visibility = Visibility.Visible;
                PriviewBox.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Unsubscribes and stops the timer, so each display timer fires only once.
        /// </summary>
        private void DisplayComplated(object sender, EventArgs e)
        {
            var dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Tick -= DisplayComplated;
            dispatcherTimer.Stop();
            HideResult();
        }

        private void HideResult()
        {
            Dispatcher.Invoke(new System.Action(() =>
            {
                InfoGrid.Visibility = Visibility.Collapsed;
                PriviewBox.Visibility = Visibility.Visible;
            }));
        }


        /// <summary>
        /// Clears the id and asks the worker to stop; it exits at its next loop check. Exceptions,
        /// for example when no worker has been created yet, are ignored.
        /// </summary>
        public void StopPriview()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action(StopPriview));
                return;
            }
            try
            {
                IdTextBox.Text = string.Empty;
                _worker.CancelAsync();
                if (_dispatcherTimer != null)
                {
                    _dispatcherTimer.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same as StartCapture: both start the polling worker and the timeout timer.
        /// </summary>
        public void StartPriview()
        {
            StartReaderThread();
        }

        public void StartCapture()
        {
            StartReaderThread();
        }

        /// <summary>
        /// One-shot handler: clears the message, then detaches and stops its timer.
        /// </summary>
        private void HideErrorText(object sender, EventArgs e)
        {
            RfidErrorText = string.Empty;
            var dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Tick -= HideErrorText;
            dispatcherTimer.Stop();
        }

        /// <summary>
        /// Each message gets its own 3 second timer, so an earlier timer can clear a newer message
        /// before its full 3 seconds.
        /// </summary>
        private void ShowErrorText(string errorText)
        {
            RfidErrorText = errorText;

            var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            dispatcherTimer.Tick += HideErrorText;
            dispatcherTimer.Start();
        }

        #endregion

        /// <summary>
        /// A typed key raises RfidChanged both here and through TextChanged.
        /// </summary>
        private void IdTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            SendLoginNameChangedEvent();
            e.Handled = true;
        }

        private void IdTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SendLoginNameChangedEvent();
            // Leaving the box refreshes the update time so a manually entered id is not cleared at
            // once.
            _lastUpdatedTime = DateTime.Now;
            e.Handled = true;
        }

        private void IdTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SendLoginNameChangedEvent();
            _lastUpdatedTime = DateTime.Now;
            e.Handled = true;
        }

        /// <summary>
        /// Packs the current text and alarm number into an NRfidEventArgs; exceptions from handlers
        /// are logged rather than passed on.
        /// </summary>
        private void SendLoginNameChangedEvent()
        {
            try
            {
                var rfidLogin = new RfidLoginInformation()
                {
                    Id = IdTextBox.Text,
                    Alarmnumber = LastAlarmnumber
                };

                var changedEventArgs = new NRfidEventArgs() { RfidLogin = rfidLogin };
                if (RfidChanged != null)
                {
                    RfidChanged(this, changedEventArgs);
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }
    }
}
