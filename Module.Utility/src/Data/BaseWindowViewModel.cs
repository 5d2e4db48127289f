/*
 * Holds the state a window binds to: user lists, current selections, loading and mode flags,
 * dashboard counters and chart series. Each is exposed as a property that reports changes through
 * PropertyChanged. Most setters store the value and call RaisePropertyChanged with the property's
 * name. The integer counters and TrialExpired raise it only when the value actually changes, and
 * the selection properties never raise it. The two overall peripheral counters also rebuild the
 * OutAttendanceGaugeChartDataItems series through RefreshGauge before notifying. The constructor
 * creates every collection up front, so Clear, SetUsersOffline and RefreshGauge can work on them
 * in place.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace Module.Utility.Data
{
    /// <summary>
    /// RaisePropertyChanged is protected virtual, so derived view models can raise notifications
    /// for their own properties or intercept the ones raised here.
    /// </summary>
    public class BaseWindowViewModel : INotifyPropertyChanged
    {
        private int _checkedInCount;
        private int _checkedOutCount;
        private byte[] _customerLogo;
        private ObservableCollection<ChartDataItem> _dailyAttendanceChartDataItems;
        private ObservableCollection<ActiveUserView> _enabledUserList;
        private bool _isAboutVisible;
        private bool _isBusy;
        private bool _isOfflineMode;
        private bool _isLoadingShedule;
        private bool _isLoadingTasks;
        private bool _isLoadingUserGroups;
        private bool _isNetworkMode;
        /// <summary>
        /// Unlike the other fields, _logs is public. The constructor gives it an empty collection,
        /// and no property of this class wraps it, so replacing it raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<EventLogView> _logs;
        private ObservableCollection<ChartDataItem> _attendanceGaugeChartDataItems;
        private ObservableCollection<ChartDataItem> _outAttendanceGaugeChartDataItems;
        private ObservableCollection<UserGroupWithTasks> _sheduleUserGroups;
        private ObservableCollection<TaskToUserGroupShedule> _shouldBeExecutedTaskList;
        private int _totalEnabledUsers;
        private bool _trialExpired;
        private int _totalUsers;
        private int _totalDisabledUsers;
        private int _totalPeripherals;

        /// <summary>
        /// Peripheral counts come in pairs for each device kind: the enabled total and how many of
        /// those are connected. Only _totalEnabledPeripherals and _totalConnectedPeripherals feed
        /// RefreshGauge; the per-kind pairs are only stored and announced.
        /// </summary>
        private int _totalEnabledPeripherals;
        private int _totalConnectedPeripherals;
        private int _totalEnabledKeyboards;
        private int _totalEnabledConnectedKeyboards;
        private int _totalEnabledFp;
        private int _totalEnabledConnectedFp;
        private int _totalEnabledFace;
        private int _totalEnabledConnectedFace;
        private int _totalEnabledRfid;
        private int _totalEnabledConnectedRfid;
        private ObservableCollection<ChartDataItem> _trialModeDecreasingChartDataItems;
        private ObservableCollection<ActiveUserView> _userList;
        private string _connectionInfoString;
        private bool _loadingUsers;
        /// <summary>
        /// Current selections. Their properties store the value without raising PropertyChanged, so
        /// a bound view is not told when code changes them, including when Clear sets them to null.
        /// </summary>
        private ActiveUserView _selectedUser;
        private TaskWithGroups _selectedShift;
        private UserGroupWithTasks _selectedUserGroup;
        private ObservableCollection<ChartDataItem> _averageCheckIns;
        private ObservableCollection<ChartDataItem> _averageCheckOuts;

        private bool _isResetPending;
        private bool _adminMode;
        private bool _loadingDevices;

        private bool _isAdminLoginVisible;

        public ActiveUserView SelectedUser
        {
            get { return _selectedUser; }
            set { _selectedUser = value; }
        }

        public TaskWithGroups SelectedShift
        {
            get
            {
                return _selectedShift;
            }

            set
            {
                _selectedShift = value;
            }
        }

        public UserGroupWithTasks SelectedUserGroup
        {
            get
            {
                return _selectedUserGroup;
            }

            set
            {
                _selectedUserGroup = value;
            }
        }

        /// <summary>
        /// Builds a new predicate on every read. The predicate takes the typed text and a candidate
        /// item and casts the candidate to ActiveUserView and then to User. It matches when Name,
        /// FirstName, LastName, LoginName or StringField1 starts with the text, compared
        /// case-insensitively under invariant culture rules. For example, typing "jo" matches a
        /// user whose LastName is "Jones" even if Name is "Smith". The try block covers only
        /// creating the lambda, not its later calls, so an exception raised while matching reaches
        /// whoever invokes the predicate.
        /// </summary>
        public  AutoCompleteFilterPredicate<object> UserFilter
        {
            get
            {
                try
                {
                    // Each field is checked for null before matching. A user without one of them
                    // is matched on the remaining fields alone.
                    return (searchText, obj) =>
                        (((User)(obj as ActiveUserView)).Name != null && ((User)(obj as ActiveUserView)).Name.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase))
                        || (((User)(obj as ActiveUserView)).FirstName != null && ((User)(obj as ActiveUserView)).FirstName.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase))
                        || (((User)(obj as ActiveUserView)).LastName != null && ((User)(obj as ActiveUserView)).LastName.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase))
                        || (((User)(obj as ActiveUserView)).LoginName != null && ((User)(obj as ActiveUserView)).LoginName.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase))
                        || (((User)(obj as ActiveUserView)).StringField1 != null && ((User)(obj as ActiveUserView))
                            .StringField1.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase));
                }
                catch (Exception e)
                {
                    return null;
                }
               
            }
        }


        /// <summary>
        /// The setter replaces the whole series and notifies. Items added to or removed from the
        /// existing collection are reported by ObservableCollection itself, without this setter.
        /// </summary>
        public ObservableCollection<ChartDataItem> AverageCheckIns
        {
            get
            {
                return _averageCheckIns;
            }

            set
            {
                _averageCheckIns = value;
                RaisePropertyChanged("AverageCheckIns");
            }
        }

        public ObservableCollection<ChartDataItem> AverageCheckOuts
        {
            get
            {
                return _averageCheckOuts;
            }

            set
            {
                _averageCheckOuts = value;
                RaisePropertyChanged("AverageCheckOuts");
            }
        }

        public bool ResetPending
        {
            get { return _isResetPending; }
            set
            {
                _isResetPending = value;
                RaisePropertyChanged("ResetPending");
            }
        }

        public bool AdminMode
        {
            get { return _adminMode; }
            set
            {
                _adminMode = value;
                RaisePropertyChanged("AdminMode");
            }
        }

        public bool LoadingDevices
        {
            get { return _loadingDevices; }
            set
            {
                _loadingDevices = value;
                RaisePropertyChanged("LoadingDevices");
            }
        }


        /// <summary>
        /// Series for the online-peripheral gauge. RefreshGauge changes whichever collection is
        /// currently stored here in place, so a collection assigned through this setter becomes the
        /// one it rewrites.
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

        public byte[] CustomerLogo
        {
            get { return _customerLogo; }
            set
            {
                _customerLogo = value;
                RaisePropertyChanged("CustomerLogo");
            }
        }

        /// <summary>
        /// The integer counters compare before storing, so assigning the same value again raises no
        /// PropertyChanged.
        /// </summary>
        public int TotalEnabledUsers
        {
            get { return _totalEnabledUsers; }
            set
            {
                if (_totalEnabledUsers != value)
                {
                    _totalEnabledUsers = value;
                    RaisePropertyChanged("TotalEnabledUsers");
                }
            }
        }

        public int CheckedInCount
        {
            get { return _checkedInCount; }
            set
            {
                if (_checkedInCount != value)
                {
                    _checkedInCount = value;
                    RaisePropertyChanged("CheckedInCount");
                }
            }
        }

        public int CheckedOutCount
        {
            get { return _checkedOutCount; }
            set
            {
                if (_checkedOutCount != value)
                {
                    _checkedOutCount = value;
                    RaisePropertyChanged("CheckedOutCount");
                }
            }
        }


        public bool TrialExpired
        {
            get { return _trialExpired; }
            set
            {
                if (_trialExpired != value)
                {
                    _trialExpired = value;
                    RaisePropertyChanged("TrialExpired");
                }
            }
        }

        /// <summary>
        /// The gauge is rebuilt before the property notification, so listeners reacting to
        /// TotalEnabledPeripherals already see the new gauge series. RefreshGauge reads both
        /// totals, so setting the two totals one after the other rebuilds the gauge twice. The
        /// first rebuild uses the new value of one total and the old value of the other.
        /// </summary>
        public int TotalEnabledPeripherals
        {
            get { return _totalEnabledPeripherals; }
            set
            {
                if (_totalEnabledPeripherals != value)
                {
                    _totalEnabledPeripherals = value;
                    RefreshGauge();
                    RaisePropertyChanged("TotalEnabledPeripherals");
                }
            }
        }

        /// <summary>
        /// The order matches TotalEnabledPeripherals: the gauge is rebuilt first, then the property
        /// change is raised.
        /// </summary>
        public int TotalConnectedPeripherals
        {
            get { return _totalConnectedPeripherals; }
            set
            {
                if (_totalConnectedPeripherals != value)
                {
                    _totalConnectedPeripherals = value;
                    RefreshGauge();
                    RaisePropertyChanged("TotalConnectedPeripherals");
                }
            }
        }

        public int TotalEnabledKeyboards
        {
            get { return _totalEnabledKeyboards; }
            set
            {
                if (_totalEnabledKeyboards != value)
                {
                    _totalEnabledKeyboards = value;
                    RaisePropertyChanged("TotalEnabledKeyboards");
                }
            }
        }

        public int TotalEnabledConnectedKeyboards
        {
            get { return _totalEnabledConnectedKeyboards; }
            set
            {
                if (_totalEnabledConnectedKeyboards != value)
                {
                    _totalEnabledConnectedKeyboards = value;
                    RaisePropertyChanged("TotalEnabledConnectedKeyboards");
                }
            }
        }

        public int TotalEnabledFp
        {
            get { return _totalEnabledFp; }
            set
            {
                if (_totalEnabledFp != value)
                {
                    _totalEnabledFp = value;
                    RaisePropertyChanged("TotalEnabledFp");
                }
            }
        }

        public int TotalEnabledConnectedFp
        {
            get { return _totalEnabledConnectedFp; }
            set
            {
                if (_totalEnabledConnectedFp != value)
                {
                    _totalEnabledConnectedFp = value;
                    RaisePropertyChanged("TotalEnabledConnectedFp");
                }
            }
        }

        public int TotalEnabledFace
        {
            get { return _totalEnabledFace; }
            set
            {
                if (_totalEnabledFace != value)
                {
                    _totalEnabledFace = value;
                    RaisePropertyChanged("TotalEnabledFace");
                }
            }
        }

        public int TotalEnabledConnectedFace
        {
            get { return _totalEnabledConnectedFace; }
            set
            {
                if (_totalEnabledConnectedFace != value)
                {
                    _totalEnabledConnectedFace = value;
                    RaisePropertyChanged("TotalEnabledConnectedFace");
                }
            }
        }

        public int TotalEnabledRfid
        {
            get { return _totalEnabledRfid; }
            set
            {
                if (_totalEnabledRfid != value)
                {
                    _totalEnabledRfid = value;
                    RaisePropertyChanged("TotalEnabledRfid");
                }
            }
        }

        public int TotalEnabledConnectedRfid
        {
            get { return _totalEnabledConnectedRfid; }
            set
            {
                if (_totalEnabledConnectedRfid != value)
                {
                    _totalEnabledConnectedRfid = value;
                    RaisePropertyChanged("TotalEnabledConnectedRfid");
                }
            }
        }

        /// <summary>
        /// Replaces the gauge series with a single item. Its count is the percentage of enabled
        /// peripherals that are connected, truncated toward zero by the int cast, and its label
        /// shows the connected count. Example: 3 connected of 4 enabled gives 3.0/4*100 = 75 with
        /// the label "Online 3"; 2 of 3 gives 66.67, stored as 66. When the enabled total is zero
        /// or negative, the series is left as it was, which also avoids dividing by zero. Nothing
        /// caps the result, so more connected than enabled yields a value above 100.
        /// </summary>
        private void RefreshGauge()
        {
            if (TotalEnabledPeripherals > 0)
            {
                OutAttendanceGaugeChartDataItems.Clear();
                var perc =
                    (int) ((TotalConnectedPeripherals*1.0)/TotalEnabledPeripherals*1.0*100.0);
                OutAttendanceGaugeChartDataItems
                    .Add(new ChartDataItem {ItemName = string.Format("Online {0}", TotalConnectedPeripherals), ItemCount = perc});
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

        public ObservableCollection<ActiveUserView> EnabledUserList
        {
            get { return _enabledUserList; }
            set
            {
                _enabledUserList = value;
                RaisePropertyChanged("EnabledUserList");
            }
        }

        /// <summary>
        /// The boolean flags and reference properties raise PropertyChanged on every assignment,
        /// even when the new value equals the old one.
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


        public bool IsOfflineMode
        {
            get { return _isOfflineMode; }
            set
            {
                _isOfflineMode = value;
                RaisePropertyChanged("IsOfflineMode");
            }
        }


        public bool IsAboutVisible
        {
            get { return _isAboutVisible; }
            set
            {
                _isAboutVisible = value;
                RaisePropertyChanged("IsAboutVisible");
            }
        }

        public bool IsNetworkMode
        {
            get { return _isNetworkMode; }
            set
            {
                _isNetworkMode = value;
                RaisePropertyChanged("IsNetworkMode");
            }
        }

        public bool IsLoadingUserGroups
        {
            get { return _isLoadingUserGroups; }
            set
            {
                _isLoadingUserGroups = value;
                RaisePropertyChanged("IsLoadingUserGroups");
            }
        }

        public bool IsLoadingTasks
        {
            get { return _isLoadingTasks; }
            set
            {
                _isLoadingTasks = value;
                RaisePropertyChanged("IsLoadingTasks");
            }
        }

        public bool IsLoadingShedule
        {
            get { return _isLoadingShedule; }
            set
            {
                _isLoadingShedule = value;
                RaisePropertyChanged("IsLoadingShedule");
            }
        }

        public bool IsAdminLoginVisible
        {
            get { return _isAdminLoginVisible; }
            set
            {
                _isAdminLoginVisible = value;
                RaisePropertyChanged("IsAdminLoginVisible");
            }
        }

        public bool LoadingUsers
        {
            get { return _loadingUsers; }
            set
            {
                _loadingUsers = value;
                RaisePropertyChanged("LoadingUsers");
            }
        }

        public string ConnectionInfoString
        {
            get { return _connectionInfoString; }
            set
            {
                _connectionInfoString = value;
                RaisePropertyChanged("ConnectionInfoString");
            }
        }

        /// <summary>
        /// Resets the window state for reuse. The two user lists are emptied in place, so bindings
        /// keep the same collection instances and receive a Reset collection change. Selections
        /// return to null silently, and the listed flags go to false. Counters, chart series,
        /// CustomerLogo, ConnectionInfoString, IsOfflineMode, ResetPending, LoadingUsers and
        /// LoadingDevices keep their values. It throws if UserList or EnabledUserList has been set
        /// to null.
        /// </summary>
        public void Clear()
        {
            UserList.Clear();
            EnabledUserList.Clear();
            SelectedUser = null;
            SelectedShift = null;
            SelectedUserGroup = null;
            TrialExpired = false;
            IsNetworkMode = false;
            IsBusy = false;
            IsAboutVisible = false;
            IsLoadingShedule = false;
            IsLoadingTasks = false;
            IsLoadingUserGroups = false;
            IsAdminLoginVisible = false;
            AdminMode = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Does nothing when no handler is attached. Otherwise it passes this instance as the
        /// sender along with the given name. The name must match the public property's name exactly
        /// for bindings to refresh.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Marks every user in EnabledUserList as offline. Items in UserList are touched only if
        /// the same objects also appear in EnabledUserList. Any exception during the loop is
        /// swallowed, which also ends the loop, so items after the failing one keep their previous
        /// IsOnline value.
        /// </summary>
        public void SetUsersOffline()
        {
            try
            {
                foreach (var item in EnabledUserList)
                {
                    item.IsOnline = false;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Creates every collection empty, so the getters, Clear, SetUsersOffline and RefreshGauge
        /// find instances rather than null from the start. Counters and flags keep their default
        /// values of zero and false, and CustomerLogo and ConnectionInfoString stay null until
        /// assigned.
        /// </summary>
        public BaseWindowViewModel()
        {
            _logs = new ObservableCollection<EventLogView>();
            _dailyAttendanceChartDataItems = new ObservableCollection<ChartDataItem>();
            _enabledUserList = new ObservableCollection<ActiveUserView>();
            _attendanceGaugeChartDataItems = new ObservableCollection<ChartDataItem>();
            _outAttendanceGaugeChartDataItems = new ObservableCollection<ChartDataItem>();
            _sheduleUserGroups = new ObservableCollection<UserGroupWithTasks>();
            _shouldBeExecutedTaskList = new ObservableCollection<TaskToUserGroupShedule>();
            _trialModeDecreasingChartDataItems = new ObservableCollection<ChartDataItem>();
            _userList = new ObservableCollection<ActiveUserView>();
            _averageCheckIns = new ObservableCollection<ChartDataItem>();
            _averageCheckOuts = new ObservableCollection<ChartDataItem>();
        }
    }
}
