/*
 * Shows attendance and device status for the configured customer: user, client and peripheral
 * counts, three gauge items, a filterable user grid and a month calendar of event statuses. The
 * control is its own binding source. A one-second timer counts down while the panel is active and,
 * every 25 ticks, starts RefreshData on a background task. RefreshData queries the administrator
 * service and hands the results to OnRefreshFinished on the UI thread, where the Process methods
 * set count properties whose setters rebuild the gauges. The shared _isRefreshing flag, set by
 * RefreshData and RefreshCalendar, makes the timer skip ticks while either runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Util;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Shcedule;
using NCheckBioAttendance.Util;
using Clipboard = System.Windows.Clipboard;
using UserControl = System.Windows.Controls.UserControl;
using TaskStatus = Module.Utility.TaskStatus;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
	/// <summary>
	///   Interaction logic for DashboardPanel.xaml
	/// </summary>
	public partial class DashboardPanel : UserControl, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Created in the constructor and hosted in DockPanelCalender; it is rebuilt for whatever
		/// month and year the combo boxes select.
		/// </summary>
		private readonly CalendarCntrl _calendar;
		/// <summary>
		/// Ticks every 1000 ms on a thread-pool thread, not the UI thread. RefreshTimerOnElapsed
		/// uses it as a countdown, and StopTimer and the finalizer stop it.
		/// </summary>
		private readonly Timer _refreshTimer;
		/// <summary>
		/// Ticks since the last timer-started refresh. It starts at 0, so the first active tick
		/// refreshes at once; a refresh resets it to 1.
		/// </summary>
		private int _refreshCounter;

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Public Properties

		private string _refreshMessage;
		private ObservableCollection<ActiveUserView> _userList;
		private int _total;
		private int _checkedInCount;
		private int _checkedOutCount;
		private ObservableCollection<ChartDataItem> _totalAttendanceGaugeChartDataItems;
		private int _totalEnabledClients;
		private int _totalConnectedClients;
		private int _totalDisconnectedClients;
		private ObservableCollection<ChartDataItem> _inAttendanceGaugeChartDataItems;
		private int _totalEnabledPeripherals;
		private int _totalConnectedPeripherals;
		private ObservableCollection<ChartDataItem> _outAttendanceGaugeChartDataItems;
		private int _totalEnabledKb;
		private int _totalEnabledFp;
		private int _totalEnabledFace;
		private int _totalEnabledRfid;
		private int _totalEnabledConnectedKb;
		private int _totalEnabledConnectedFp;
		private int _totalEnabledConnectedFace;
		private int _totalEnabledConnectedRfid;
		/// <summary>
		/// Set while RefreshData or a calendar rebuild runs. RefreshData returns at once while it
		/// is set, and timer ticks are skipped without advancing the countdown.
		/// </summary>
		private bool _isRefreshing;
		/// <summary>
		/// Day of month kept across month changes; GetCalenderDate and the Next and Previous
		/// handlers clamp it to the length of the target month.
		/// </summary>
		private DateTime _selectedDate = DateTime.Now;
		/// <summary>
		/// Gates the timer: ticks do nothing until RefreshOnTabCange or SetActive(true) sets it.
		/// </summary>
		private bool _isActive;

		public string RefreshMessage
		{
			get { return _refreshMessage; }
			set
			{
				_refreshMessage = value;
				RaisePropertyChanged("RefreshMessage");
			}
		}

		public ObservableCollection<ActiveUserView> UserList
		{
			get { return _userList; }
			set
			{ 
				_userList = value; 
				RaisePropertyChanged("UserList");
			}
		}
		 
		/// <summary>
		/// Returns early on an unchanged value, so the gauge is not rebuilt and no notice is
		/// raised; otherwise it recomputes the attendance gauge before notifying. CheckedInCount
		/// and CheckedOutCount follow the same pattern.
		/// </summary>
		public int TotalEnabledUsers
		{
			get { return _total; }
			set
			{
				if (_total == value)
					return;

				_total = value;
				RefreshUserCounter();
				RaisePropertyChanged("TotalEnabledUsers");
			}
		}

		public int CheckedInCount
		{
			get { return _checkedInCount; }
			set
			{
				if (_checkedInCount == value)
					return;

				_checkedInCount = value;
				RefreshUserCounter();
				RaisePropertyChanged("CheckedInCount");
			}
		}

		public int CheckedOutCount
		{
			get { return _checkedOutCount; }
			set
			{
				if (_checkedOutCount == value)
					return;

				_checkedOutCount = value;
				RefreshUserCounter();
				RaisePropertyChanged("CheckedOutCount");
			}
		}

		/// <summary>
		/// Replaces the gauge's single item with the checked-in share as a percentage, truncated by
		/// the int cast: 37 checked in of 120 gives 30.83, shown as 30. With a total of 0 or less
		/// the old item stays, which avoids dividing by zero.
		/// </summary>
		private void RefreshUserCounter()
		{
			if (_total > 0)
			{
				TotalAttendanceGaugeChartDataItems.Clear(); 
				int count = (int)((_checkedInCount * 1.0 / _total) * 1.0 * 100);
				TotalAttendanceGaugeChartDataItems.Add(new ChartDataItem { ItemName = string.Format("{0} Employees Present", _checkedInCount), ItemCount = count });
			}
		}

		public ObservableCollection<ChartDataItem> TotalAttendanceGaugeChartDataItems
		{
			get { return _totalAttendanceGaugeChartDataItems; }
			set
			{
				_totalAttendanceGaugeChartDataItems = value;
				RaisePropertyChanged("TotalAttendanceGaugeChartDataItems");
			}
		}

		/// <summary>
		/// Same early-return pattern as the user counts; a real change rebuilds the client gauge
		/// through RefreshClientCounter.
		/// </summary>
		public int TotalEnabledClients
		{
			get { return _totalEnabledClients; }
			set
			{
				if (_totalEnabledClients == value)
					return;

				_totalEnabledClients = value;
				RefreshClientCounter();
				RaisePropertyChanged("TotalEnabledClients");
			}
		}

		public int TotalConnectedClients
		{
			get { return _totalConnectedClients; }
			set
			{
				if (_totalConnectedClients == value)
					return;

				_totalConnectedClients = value;
				RefreshClientCounter();
				RaisePropertyChanged("TotalConnectedClients");
			}
		}

		public int TotalDisconnectedClients
		{
			get { return _totalDisconnectedClients; }
			set
			{
				if (_totalDisconnectedClients == value)
					return;

				_totalDisconnectedClients = value;
				RefreshClientCounter();
				RaisePropertyChanged("TotalDisconnectedClients");
			}
		} 

		/// <summary>
		/// Holds the client connection gauge item built by RefreshClientCounter.
		/// </summary>
		public ObservableCollection<ChartDataItem> InAttendanceGaugeChartDataItems
		{
			get { return _inAttendanceGaugeChartDataItems; }
			set
			{
				_inAttendanceGaugeChartDataItems = value;
				RaisePropertyChanged("InAttendanceGaugeChartDataItems");
			}
		}

		public int TotalConnectedPeripherals
		{
			get { return _totalConnectedPeripherals; }
			set
			{
				if (_totalConnectedPeripherals == value)
					return;

				_totalConnectedPeripherals = value;
				RefreshPeripheralCounter();
				RaisePropertyChanged("TotalConnectedPeripherals");
			}
		}

		public int TotalEnabledPeripherals
		{
			get { return _totalEnabledPeripherals; }
			set
			{
				if (_totalEnabledPeripherals == value)
					return;

				_totalEnabledPeripherals = value;
				RefreshPeripheralCounter();
				RaisePropertyChanged("TotalEnabledPeripherals");
			}
		}

		/// <summary>
		/// Holds the peripheral connection gauge item built by RefreshPeripheralCounter.
		/// </summary>
		public ObservableCollection<ChartDataItem> OutAttendanceGaugeChartDataItems
		{
			get { return _outAttendanceGaugeChartDataItems; }
			set
			{
				_outAttendanceGaugeChartDataItems = value;
				RaisePropertyChanged("OutAttendanceGaugeChartDataItems");
			}
		}

		/// <summary>
		/// Same truncating percentage as RefreshUserCounter, over clients: 7 connected of 9 enabled
		/// gives 77.7, shown as 77. Skipped while no client is enabled.
		/// </summary>
		private void RefreshClientCounter()
		{
			if (_totalEnabledClients > 0)
			{
				InAttendanceGaugeChartDataItems.Clear(); 
				int count = (int)((_totalConnectedClients * 1.0 / _totalEnabledClients) * 1.0 * 100);
				InAttendanceGaugeChartDataItems.Add(new ChartDataItem { ItemName = string.Format("{0} Clients Connected", _totalConnectedClients), ItemCount = count });
			}
		}

		/// <summary>
		/// Same calculation over peripherals: 3 connected of 4 enabled gives 75. Skipped while no
		/// peripheral is enabled.
		/// </summary>
		private void RefreshPeripheralCounter()
		{
			if (_totalEnabledPeripherals > 0)
			{
				OutAttendanceGaugeChartDataItems.Clear();
				int count = (int)((_totalConnectedPeripherals * 1.0 / _totalEnabledPeripherals) * 1.0 * 100);
				OutAttendanceGaugeChartDataItems.Add(new ChartDataItem { ItemName = string.Format("{0} Devices Connected", _totalConnectedPeripherals), ItemCount = count });
			}
		}

		/// <summary>
		/// Per-kind peripheral counts set by ProcessPeripheralStats. Unlike the totals, these only
		/// notify bindings and drive no gauge.
		/// </summary>
		public int TotalEnabledKeyboards
		{
			get { return _totalEnabledKb; }
			set
			{
				if (_totalEnabledKb == value)
					return;

				_totalEnabledKb = value;
				RaisePropertyChanged("TotalEnabledKeyboards");
			}
		}

		public int TotalEnabledConnectedKeyboards
		{
			get { return _totalEnabledConnectedKb; }
			set
			{
				if (_totalEnabledConnectedKb == value)
					return;

				_totalEnabledConnectedKb = value;
				RaisePropertyChanged("TotalEnabledConnectedKeyboards");
			}
		}

		public int TotalEnabledFp
		{
			get { return _totalEnabledFp; }
			set
			{
				if (_totalEnabledFp == value)
					return;

				_totalEnabledFp = value;
				RaisePropertyChanged("TotalEnabledFp");
			}
		}

		public int TotalEnabledConnectedFp
		{
			get { return _totalEnabledConnectedFp; }
			set
			{
				if (_totalEnabledConnectedFp == value)
					return;

				_totalEnabledConnectedFp = value;
				RaisePropertyChanged("TotalEnabledConnectedFp");
			}
		}

		public int TotalEnabledFace
		{
			get { return _totalEnabledFace; }
			set
			{
				if (_totalEnabledFace == value)
					return;

				_totalEnabledFace = value;
				RaisePropertyChanged("TotalEnabledFace");
			}
		}

		public int TotalEnabledConnectedFace
		{
			get { return _totalEnabledConnectedFace; }
			set
			{
				if (_totalEnabledConnectedFace == value)
					return;

				_totalEnabledConnectedFace = value;
				RaisePropertyChanged("TotalEnabledConnectedFace");
			}
		}

		public int TotalEnabledRfid
		{
			get { return _totalEnabledRfid; }
			set
			{
				if (_totalEnabledRfid == value)
					return;

				_totalEnabledRfid = value;
				RaisePropertyChanged("TotalEnabledRfid");
			}
		}

		public int TotalEnabledConnectedRfid
		{
			get { return _totalEnabledConnectedRfid; }
			set
			{
				if (_totalEnabledConnectedRfid == value)
					return;

				_totalEnabledConnectedRfid = value;
				RaisePropertyChanged("TotalEnabledConnectedRfid");
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// The three gauge collections are created before InitializeComponent and before any count
		/// changes, because the Refresh counter methods call Clear on them without a null check.
		/// Setting DataContext to the control lets the XAML bind straight to these properties.
		/// </summary>
		public DashboardPanel()
		{
			RefreshMessage = string.Empty;
			UserList = new ObservableCollection<ActiveUserView>();
			TotalAttendanceGaugeChartDataItems = new ObservableCollection<ChartDataItem>();
			InAttendanceGaugeChartDataItems = new ObservableCollection<ChartDataItem>();
			OutAttendanceGaugeChartDataItems = new ObservableCollection<ChartDataItem>();

			InitializeComponent();

			DataContext = this;
 
			_calendar = new CalendarCntrl();
			// Picking a day on the calendar calls RefreshCalenderForDay with that date.
			_calendar.SetEventListCallback += RefreshCalenderForDay;
			_calendar.VerticalAlignment = VerticalAlignment.Stretch;
            _calendar.HorizontalAlignment = HorizontalAlignment.Stretch;
			DockPanelCalender.Children.Add(_calendar);

			// Load Calender
			CboMonth.DisplayMemberPath = "Value";
			CboMonth.SelectedValuePath = "Key";
			var list = new List<KeyValuePair<int, string>>();
			// MonthNames has 13 entries, the last one empty, so the check leaves twelve in
			// calendar order. GetCalenderDate depends on this order because it takes the month
			// from SelectedIndex + 1.
			foreach (string monthName in DateTimeFormatInfo.CurrentInfo.MonthNames)
				if (!string.IsNullOrEmpty(monthName))
					list.Add(new KeyValuePair<int, string>(1, monthName));

			CboMonth.ItemsSource = list;

			// Years from 100 before to 99 after the current one. The key is the offset and the
			// value is the displayed year, which GetCalenderDate reads.
			var yearList = new List<KeyValuePair<int, int>>();
			for (int i = -100; i < 100; i++)
				yearList.Add(new KeyValuePair<int, int>(i, DateTime.Today.AddYears(i).Year));

			CboYear.DisplayMemberPath = "Value";
			CboYear.SelectedValuePath = "Key";
			CboYear.ItemsSource = yearList;

			// Preselects the current month, matched by its full name in the current culture, and
			// the current year. The handlers are attached afterwards, so this preselection does
			// not trigger RefreshCalendar.
			CboMonth.SelectedItem = list.FirstOrDefault(w => w.Value == DateTime.Today.ToString("MMMM"));
			CboYear.SelectedItem = yearList.FirstOrDefault(y => y.Value == DateTime.Today.Year);
			CboMonth.SelectionChanged += (o, e) => { RefreshCalendar(); };
			CboYear.SelectionChanged += (o, e) => { RefreshCalendar(); };

			// Starts the timer and an immediate background load. _isActive is still false here, so
			// timer ticks do nothing until the panel is activated.
			_refreshTimer = new Timer(1000);
			_refreshTimer.Elapsed += RefreshTimerOnElapsed;
			_refreshTimer.Start();
			Task.Factory.StartNew(RefreshData);
            
            // The camera panel is shown only when face identification is enabled in the
            // configuration; the fingerprint panel below follows the same rule for Fp.
            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face) || Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
              CameraDevicePanel.Visibility = Visibility.Visible;
            else
              CameraDevicePanel.Visibility = Visibility.Collapsed;

            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp) || Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
              FpDevicePanel.Visibility = Visibility.Visible;
            else
              FpDevicePanel.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Called when the tab is shown. It turns on the timer countdown and starts a refresh,
		/// which RefreshData skips if one is already running.
		/// </summary>
		public void RefreshOnTabCange()
		{
			try
			{
				_isActive = true;
				Task.Factory.StartNew(RefreshData);
			}
			catch (Exception e)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
			}
		}

		/// <summary>
		/// Stops the ticks and turns off the countdown gate; any exception is ignored.
		/// </summary>
		public void StopTimer()
		{
			try
			{
				_refreshTimer.Stop();
				_isActive = false;
			}
			catch (Exception e)
			{
			}
		}

		#endregion
		 
		#region Destructor

		/// <summary>
		/// Stops the timer when the control is finalized, ignoring any exception.
		/// </summary>
		~DashboardPanel()
		{
			try
			{
				_refreshTimer.Stop();
			}
			catch (Exception e)
			{
			}
		}
		 
		#endregion

		#region Data Refresh

		/// <summary>
		/// Runs on a thread-pool task and calls the administrator service one query after another:
		/// first the users attached to user groups, then user, device and peripheral stats. A
		/// failed query leaves its list empty or null, and the matching Process step then keeps the
		/// previous values.
		/// </summary>
		private void RefreshData()
		{
			try
			{
				// The early return also passes through the finally block, so it clears the flag as
				// well.
				if (_isRefreshing)
					return;

				_isRefreshing = true;
				var userList = new List<ActiveUserView>();
				var userListResult = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), "5",

					 -1, -1, "Name", DateTime.MinValue, false, false);

				if (userListResult.Code == ReturnCode.Ok)
					userListResult.ReturnValue.ToList().ForEach(item => userList.Add(item));

				var request = new StatusRequest
				{
					ClientId = StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture),
					ClientCode = StaticData.Device.DeviceCode.ToString(CultureInfo.InvariantCulture),
					CustomerId = Settings.Default.CustomerId,
					SessionId = StaticData.SessionId,
					TimeStamp = DateTime.Now
				};

				// Each stats list stays null when the call fails or returns no list; the matching
				// Process method then returns without changing any property.
				var userStats = ServiceManager.AdministratorService.GetUserStats();
				IList<UserStatusFlagCountpair> userStatList = null;
				if (userStats.Code == ReturnCode.Ok && userStats.ReturnValue.UserStats != null)
					userStatList = userStats.ReturnValue.UserStats;

				var devStats = ServiceManager.AdministratorService.GetDeviceStats();
				IList<ConnectionTypeCountpair> devStatList = null;
				if (devStats.Code == ReturnCode.Ok && devStats.ReturnValue.DeviceStats != null)
					devStatList = devStats.ReturnValue.DeviceStats;

				var periStats = ServiceManager.AdministratorService.GetPeripheralStats();
				IList<ConnectionTypeCountpair> periStatList = null;
				if (periStats.Code == ReturnCode.Ok && periStats.ReturnValue.PeripheralStats != null)
					periStatList = periStats.ReturnValue.PeripheralStats;

				// Update Members
				OnRefreshFinished(userList, userStatList, devStatList, periStatList); 
				// Rebuilds the calendar on the UI thread through RefreshCalendar's blocking
				// Dispatcher.Invoke, while the call above was only queued with BeginInvoke.
				RefreshCalendar();

			}
			catch (Exception e)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
			}
			finally
			{
				_isRefreshing = false;
			}
		}

		/// <summary>
		/// When called off the UI thread, it posts itself to the dispatcher and returns, because
		/// UserList and the gauge collections are bound to controls. On the UI thread it fills the
		/// user list, then applies device, user and peripheral stats in that order.
		/// </summary>
		private void OnRefreshFinished(List<ActiveUserView> userList, IList<UserStatusFlagCountpair> userStats, IList<ConnectionTypeCountpair> deviceStats, IList<ConnectionTypeCountpair> periStats)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action<List<ActiveUserView>, IList<UserStatusFlagCountpair>, IList<ConnectionTypeCountpair>, IList<ConnectionTypeCountpair>>(OnRefreshFinished),
					new object[] { userList, userStats, deviceStats, periStats });
				return;
			}

			try
			{
				// Refills the existing collection instead of assigning a new one, so the grid's
				// default view, and any filter set by TxtFilter_TextChanged, stay attached.
				UserList.Clear();
				userList.ForEach(item => UserList.Add(item));

				ProcessDeviceStats(deviceStats);
				ProcessUserStats(userStats);
				ProcessPeripheralStats(periStats);
			}
			catch (Exception e)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
			} 
		}

		/// <summary>
		/// Runs on the timer thread. Trace: a refresh sets the counter to 1, the next ticks show
		/// 24, 23 and so on down to 1, and at a count of 25 the modulo test starts another refresh.
		/// That is roughly every 25 seconds while nothing blocks it.
		/// </summary>
		private void RefreshTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			if (_isRefreshing || !_isActive)
				return;

			if (_refreshCounter % 25 == 0)
			{
				RefreshMessage = Module.Utility.Resources.Resources.Refreshing;
				_refreshCounter = 1;
				Task.Factory.StartNew(RefreshData);
			}
			else
			{
				RefreshMessage = String.Format(Module.Utility.Resources.Resources.RefreshingIn, 25 - _refreshCounter);
				_refreshCounter++;
			}
		}

		/// <summary>
		/// Takes the Enabled and EnabledAndConnected entries as client totals and ignores other
		/// kinds; a repeated kind overwrites the earlier one. Disconnected is the difference: 9
		/// enabled and 7 connected give 2. Exceptions are logged as info messages.
		/// </summary>
		private void ProcessDeviceStats(IList<ConnectionTypeCountpair> list)
		{
			try
			{
				if (list == null)
					return;

				foreach (var item in list)
				{
					if (item.ClientConnectionType == DeviceConnectionStatEnum.Enabled)
						TotalEnabledClients = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAndConnected)
						TotalConnectedClients = item.Count;
				}

				TotalDisconnectedClients = TotalEnabledClients - TotalConnectedClients;
			}
			catch (Exception ex)
			{ 
				NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(ex.ToString());
			}
		}

		/// <summary>
		/// Maps each known connection type to one count property; unlisted types are ignored and a
		/// repeated type overwrites the earlier one.
		/// </summary>
		private void ProcessPeripheralStats(IList<ConnectionTypeCountpair> list)
		{
			try
			{
				if (list == null)
					return;

				foreach (var item in list)
				{
					if (item.ClientConnectionType == DeviceConnectionStatEnum.Enabled)
						TotalEnabledPeripherals = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAndConnected)
						TotalConnectedPeripherals = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllKeyboard)
						TotalEnabledKeyboards = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedKeyboard)
						TotalEnabledConnectedKeyboards = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllFp)
						TotalEnabledFp = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedFp)
						TotalEnabledConnectedFp = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllFace)
						TotalEnabledFace = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedFace)
						TotalEnabledConnectedFace = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllRfid)
						TotalEnabledRfid = item.Count;
					else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedRfid)
						TotalEnabledConnectedRfid = item.Count;
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(ex.ToString());
			}
		}

		/// <summary>
		/// Enabled sets the total and EnabledAndCheckedIn sets the checked-in count. Checked-out is
		/// recomputed after every entry, so the final value uses both: 120 enabled and 37 checked
		/// in give 83. Exceptions are swallowed.
		/// </summary>
		private void ProcessUserStats(IList<UserStatusFlagCountpair> list)
		{
			try
			{
				if (list == null)
					return;

				foreach (var item in list)
				{
                    if (item.UserStatus == UserStatusFlag.Enabled)
                        TotalEnabledUsers = item.Count;
                    else if (item.UserStatus == UserStatusFlag.EnabledAndCheckedIn)
                        CheckedInCount = item.Count;

                    CheckedOutCount = TotalEnabledUsers - CheckedInCount;

				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Callback Methods

		/// <summary>
		/// Stores the picked date so later month changes keep its day, then starts LoadEvents on a
		/// background task with the group id of a UserGroup built from -1.
		/// </summary>
		public void RefreshCalenderForDay(DateTime date)
		{
			try
			{
				_selectedDate = date;
				var userGroup = new UserGroup(-1);
				Task.Factory.StartNew(() => LoadEvents(date, -1, userGroup.UserGroupId, -1, false, false, true))
					.ContinueWith(w => Dispatcher.Invoke(() => { }));
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
		}

		public void LoadEvents(DateTime date, long userId, long userGroupId, long taskId, bool loadOnlyErrors, bool showDeleted, bool loadAll = false)
		{
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Refresh Calendar
		/// </summary>
		private void RefreshCalendar()
		{
			// Reads the combo boxes, so it must run on the UI thread. Off that thread it blocks
			// the caller in Dispatcher.Invoke until the rebuild is done.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(RefreshCalendar);
				return;
			}

			try
			{
				// The flag set here is cleared by BuildEvents' continuation, or in the catch block
				// below if building fails.
				_isRefreshing = true;
				DateTime calenderDate = GetCalenderDate();
				_calendar.BuildCalendar(calenderDate);
				BuildEvents(calenderDate);
			}
			catch (Exception e)
			{
				_isRefreshing = false;
			}
		}

		/// <summary>
		/// Fetches day statuses on a background task and merges entries that share a day: an Error
		/// already recorded is kept, otherwise the later value wins. Each merged day is then added
		/// to the calendar. Both continuations run when the task finishes, even if it faulted, so
		/// the refreshing flag is always cleared.
		/// </summary>
		private void BuildEvents(DateTime date)
		{
			try
			{
				_calendar.BuildCalendar(date);
				var userGroup = new UserGroup(-1);
				var dayEventsStatus = new Dictionary<DateTime, TaskStatus>();

				var task = Task.Factory.StartNew(() =>
				{
					var events = UserTask.GetDayEventsStatus(-1, userGroup.UserGroupId, -1, date.Date, false);

					foreach (var item in events)
					{
						if (dayEventsStatus.ContainsKey(item.Key))
						{
							if (dayEventsStatus[item.Key] == TaskStatus.Error)
								dayEventsStatus[item.Key] = TaskStatus.Error;
							else if (dayEventsStatus[item.Key] == TaskStatus.Error)
								dayEventsStatus[item.Key] = TaskStatus.Error;
							else
								dayEventsStatus[item.Key] = item.Value;
						}
						else
							dayEventsStatus.Add(item.Key, item.Value);
					}

					foreach (var day in dayEventsStatus.Keys)
					{
						_calendar.AddEventLog(day, dayEventsStatus[day]);
					}
				});
				task.ContinueWith(w => Dispatcher.Invoke(() => _calendar.MoveToLastDayWithEvent(date)));
				task.ContinueWith(w => Dispatcher.Invoke(() => SetRefreshing(false)));
			}
			catch (Exception e)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
			}
		}

		private void SetRefreshing(bool value)
		{
			_isRefreshing = value;
		}

		/// <summary>
		/// Needs a selected year, because the unboxing cast fails on null. The day of _selectedDate
		/// is clamped to the month's length: 31 January moved to February 2024 gives 29 February.
		/// </summary>
		private DateTime GetCalenderDate()
		{
			KeyValuePair<int, int> selectedYear = (KeyValuePair<int, int>)CboYear.SelectedItem;
			int year = selectedYear.Value;
			int month = CboMonth.SelectedIndex + 1;
			int daysInMonth = DateTime.DaysInMonth(year, month);
			if (daysInMonth < _selectedDate.Day)
				return new DateTime(year, month, daysInMonth);
			return new DateTime(year, month, _selectedDate.Day);
		}

		#endregion

		#region Event Callbacks

		/// <summary>
		/// Manual refresh: it restarts the countdown at 1 and starts a load even while the panel is
		/// inactive. RefreshData itself returns if a refresh is already running.
		/// </summary>
		private void RefreshUsers_OnClick(object sender, RoutedEventArgs e)
		{
			_refreshCounter = 1;
			Task.Factory.StartNew(RefreshData);
		}

		/// <summary>
		/// December (index 11) wraps to January (index 0) and moves the year index up by one; March
		/// (index 2) gives month 4 at index 3. Each SelectedIndex change raises SelectionChanged
		/// and rebuilds the calendar at once, before _selectedDate is updated below, so
		/// GetCalenderDate clamps the old day itself. Exceptions are ignored.
		/// </summary>
		private void ButtonNext_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (CboYear.SelectedItem == null) return;
				if (CboMonth.SelectedItem == null) return;

				int currentMonth = CboMonth.SelectedIndex == 11 ? 1 : CboMonth.SelectedIndex + 2;
				CboMonth.SelectedIndex = CboMonth.SelectedIndex == 11 ? 0 : currentMonth - 1;
				CboYear.SelectedIndex = currentMonth == 1 ? CboYear.SelectedIndex + 1 : CboYear.SelectedIndex;
				var selectedYear = (KeyValuePair<int, int>)CboYear.SelectedItem;
				int daysInMonth = DateTime.DaysInMonth(selectedYear.Value, currentMonth);
				if (daysInMonth < _selectedDate.Day)
					_selectedDate = new DateTime(selectedYear.Value, currentMonth, daysInMonth);
				else
					_selectedDate = new DateTime(selectedYear.Value, currentMonth, _selectedDate.Day);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// January (index 0) wraps to December (index 11) and moves the year index down by one;
		/// March (index 2) gives February at index 1. The day is clamped the same way: 31 March
		/// moved to February 2023 gives 28 February. Exceptions are ignored.
		/// </summary>
		private void ButtonPrevious_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (CboYear.SelectedItem == null) return;
				if (CboMonth.SelectedItem == null) return;

				int currentMonth = CboMonth.SelectedIndex == 0 ? 12 : CboMonth.SelectedIndex;
				CboMonth.SelectedIndex = currentMonth - 1;
				CboYear.SelectedIndex = currentMonth == 12 ? CboYear.SelectedIndex - 1 : CboYear.SelectedIndex;
				var selectedYear = (KeyValuePair<int, int>)CboYear.SelectedItem;
				int daysInMonth = DateTime.DaysInMonth(selectedYear.Value, currentMonth);
				if (daysInMonth < _selectedDate.Day)
					_selectedDate = new DateTime(selectedYear.Value, currentMonth, daysInMonth);
				else
					_selectedDate = new DateTime(selectedYear.Value, currentMonth, _selectedDate.Day);
			}
			catch (Exception ex)
			{ 
			}
		}
		/// <summary>
		/// Turns the timer countdown on or off without starting a refresh.
		/// </summary>
		internal void SetActive(bool active)
		{
			_isActive = active;
		}

		/// <summary>
		/// Reassigns the filter on the grid's default view at every keystroke. Setting Filter makes
		/// the view re-evaluate every item against the new text.
		/// </summary>
		private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				var collectionViewSource = ((CollectionView)CollectionViewSource.GetDefaultView(ActiveUsersDataGrid.ItemsSource));
				if (collectionViewSource != null) collectionViewSource.Filter = FilterUser;
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
		}

		/// <summary>
		/// Empty text lets every row through. Otherwise a row matches when its first name, last
		/// name, login name or StringField1 starts with the text, ignoring case: "jo" matches the
		/// last name "Johnson". Null fields never match.
		/// </summary>
		private bool FilterUser(object item)
		{
			if (string.IsNullOrEmpty(TxtFilter.Text))
				return true;

			string filter = TxtFilter.Text;
			var user = item as ActiveUserView;
			return (user.FirstName != null && user.FirstName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
				|| (user.LastName != null && user.LastName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
				|| (user.LoginName != null && user.LoginName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
				|| (user.StringField1 != null && user.StringField1.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase));
		}

		#endregion
	}
}
