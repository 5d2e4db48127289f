/*
 * Shows a month calendar of attendance-day statuses beside a list of event logs for one day,
 * filtered by user, shift, user group, an errors-only choice and a deleted-logs flag. The
 * constructor wires the pickers and checkboxes, adds a CalendarCntrl to MainGrid and starts
 * LoadData on a background task. LoadData fetches tasks, users and groups from the administrator
 * service, OnFilterListLoaded refills the bound collections on the UI thread while keeping the
 * previous selections, and RefreshCalendar and BuildEvents then paint each day's status. The
 * calendar hands a date back through RefreshCalender, which loads that day's logs into Logs via
 * LoadEvents. Edit, auto-fix and image forms are hosted in EventLogDock while MainDock is
 * collapsed, and their close or update events bring MainDock back. The filtersLoading flag
 * suppresses refreshes while filter lists are replaced, and IsCalenderBusy keeps LoadData from
 * starting while a load or event pass is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Shcedule;
using NCheckBioAttendance.Util;
using PropertyGroupDescription = System.Windows.Data.PropertyGroupDescription;
using Task = System.Threading.Tasks.Task;
using TaskStatus = Module.Utility.TaskStatus;
using UtilityResources = Module.Utility.Resources.Resources;
using Settings = NCheckBioAttendance.Properties.Settings;
using MessageDialogStyle = MahApps.Metro.Controls.Dialogs.MessageDialogStyle;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for CalendarBase.xaml
    /// </summary>
    public partial class CalendarBase : UserControl, INotifyPropertyChanged
    {
        #region Private Parameters

        /// <summary>
        /// Row index of EventsListView, saved before a form opens (0 for a new log) and reapplied
        /// after LoadEvents refills Logs and after a form reports an update; the initial -1 leaves
        /// no row selected.
        /// </summary>
        int selectedindex = -1;
        /// <summary>
        /// Created once in the constructor and placed in MainGrid; BuildCalendar and AddEventLog
        /// paint it, and its CurrentDate is the day used by re-evaluate, auto-arrange and the edit
        /// form.
        /// </summary>
        private readonly CalendarCntrl _calendar;
        /// <summary>
        /// Supplies the day of month for GetCalenderDate and the month-stepping buttons; it starts
        /// as today and is replaced by each date passed to RefreshCalender.
        /// </summary>
        private DateTime _selectedDate;
        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation; several setters are
            // called from background tasks in LoadData.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        private ObservableCollection<User> _userList;

        /// <summary>
        /// The instance is created in the constructor and OnFilterListLoaded clears and refills it
        /// rather than assigning a new one, so the setter's notification fires only if another
        /// collection is assigned.
        /// </summary>
        public ObservableCollection<User> UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
                RaisePropertyChanged("UserList");
            }

        }

        private ObservableCollection<UserGroupWithTasks> _attendanceGroupList;
        public ObservableCollection<UserGroupWithTasks> AttendanceGroupList
        {
            get { return _attendanceGroupList; }
            set
            {
                _attendanceGroupList = value;
                RaisePropertyChanged("AttendanceGroupList");
            }
        }



        private ObservableCollection<TaskWithGroups> _taskList;
        public ObservableCollection<TaskWithGroups> TaskList
        {
            get { return _taskList; }
            set
            {
                _taskList = value;
                RaisePropertyChanged("TaskList");
            }

        }

        public ObservableCollection<EventLogView> _logs;
        /// <summary>
        /// Replaced in place by LoadEvents on the dispatcher thread; its contents are the logs of
        /// the single day last requested through RefreshCalender.
        /// </summary>
        public ObservableCollection<EventLogView> Logs
        {
            get { return _logs; }
            set
            {
                _logs = value;
                RaisePropertyChanged("Logs");
            }

        }

        /// <summary>
        /// Plain auto-properties without change notification; RefreshCalender, BuildEvents,
        /// BtnShowImages_Click and BtnAutoArrange_Click read them and send -1 when they are null,
        /// meaning no filter on that field.
        /// </summary>
        public User SelectedUser { get; set; }
        public TaskWithGroups SelectedShift { get; set; }

        public User SelectedEventLogUser { get; set; }
        public TaskWithGroups SelectedEventLogShift { get; set; }

        public UserGroupWithTasks SelectedUserGroup { get; set; }

        private bool _isCalenderBusy;

        /// <summary>
        /// Used both as a display flag and as LoadData's reentry guard; because BuildEvents also
        /// raises it until its background pass finishes, a LoadData started during that pass
        /// returns at once.
        /// </summary>
        public bool IsCalenderBusy
        {
            get { return _isCalenderBusy; }
            set
            {
                _isCalenderBusy = value;
                RaisePropertyChanged("IsCalenderBusy");
            }
        }

        private bool _isbusy;

        public bool IsBusy
        {
            get { return _isbusy; }
            set
            {
                _isbusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private bool _hasError;

        /// <summary>
        /// Set by LoadData when any of its three service calls fails or throws; LoadData's finally
        /// block then fills ErrorMessage.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                _hasError = value;
                RaisePropertyChanged("HasError");
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public ObservableCollection<EventLogDataModel> ImageInOut { get; set; }

        private ObservableCollection<TaskWithGroups> _userTaskList;

        public ObservableCollection<TaskWithGroups> UserTaskList
        {
            get { return _userTaskList; }
            set
            {
                _userTaskList = value;
                RaisePropertyChanged("UserTaskList");
            }
        }

        #endregion

        public CalendarBase()
        {
            // The collections exist before InitializeComponent and before DataContext is assigned,
            // so the getters never hand out null to bindings or to OnFilterListLoaded.
            _userList = new ObservableCollection<User>();
            _attendanceGroupList = new ObservableCollection<UserGroupWithTasks>();
            _taskList = new ObservableCollection<TaskWithGroups>();
            _logs = new ObservableCollection<EventLogView>();
            _userTaskList = new ObservableCollection<TaskWithGroups>();
            try
            {
                InitializeComponent();

                // Bindings in the XAML resolve against this control's own properties.
                DataContext = this;

                UsernameComboBox.SelectionChanged += UsernameTextBox_OnSelectionChanged;
                cboShow.SelectionChanged += ComboBox_SelectionChanged;
                cboShift.SelectionChanged += cboShift_SelectionChanged;
                CboUserGroup.SelectionChanged += CboUserGroup_SelectionChanged;
                // The saved setting is applied before Checked and Unchecked are attached, so
                // restoring it does not save the setting again or trigger a refresh.
                GroupByName.IsChecked = Settings.Default.GroupEventLogByName;
                GroupByName.Checked += GroupByName_Checked;
                GroupByName.Unchecked += GroupByName_Checked;

                ShowDeletedLogs.IsChecked = Settings.Default.ShowDeletedLogs;
                ShowDeletedLogs.Checked += ShowDeletedLogs_Checked;
                ShowDeletedLogs.Unchecked += ShowDeletedLogs_Checked;

                // The calendar reports a chosen date through this callback, which sends it to
                // RefreshCalender to load that day's log list.
                _calendar = new CalendarCntrl();
                _calendar.SetEventListCallback += new CalendarCntrl.SetParameterValueDelegate(RefreshCalender);
                _calendar.VerticalAlignment = VerticalAlignment.Stretch;
                _calendar.HorizontalAlignment = HorizontalAlignment.Stretch;

                if (UsernameComboBox.Items.Count > 0)
                {
                    UsernameComboBox.SelectedIndex = 0;
                }

                Grid.SetRow(_calendar, 2);
                Grid.SetColumn(_calendar, 1);
                MainGrid.Children.Add(_calendar);

                // Each month item is a pair whose Value is the localized name shown in the list;
                // the key is 1 for every entry, so the month number is taken from SelectedIndex,
                // which GetCalenderDate and the Next/Previous buttons turn into months 1 to 12.
                CboMonth.DisplayMemberPath = "Value";
                CboMonth.SelectedValuePath = "Key";
                var monthList = new List<KeyValuePair<int, string>>();
                var monthNames = DateTimeFormatInfo.CurrentInfo.MonthNames;
                // MonthNames has a thirteenth entry that is empty for twelve-month calendars; the
                // IsNullOrEmpty test drops it, so index 0 to 11 map to the first to twelfth month.
                foreach (var item in monthNames)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        monthList.Add(new KeyValuePair<int, string>(1, item));
                    }
                }
                CboMonth.ItemsSource = monthList;

                // Builds 200 year items whose key is the offset from the current year (-100 to 99)
                // and whose Value is the year itself; the current year lands at index 100, and the
                // Next/Previous buttons move through the years by index.
                var yearList = new List<KeyValuePair<int, int>>();
                for (var i = -100; i < 100; i++)
                {
                    yearList.Add(new KeyValuePair<int, int>(i, DateTime.Today.AddYears(i).Year));
                }

                CboYear.DisplayMemberPath = "Value";
                CboYear.SelectedValuePath = "Key";
                CboYear.ItemsSource = yearList;

                // Preselects the current month by matching today's full month name, formatted with
                // the current culture, against the names in the list, and the current year by its
                // value.
                CboMonth.SelectedItem = monthList.FirstOrDefault(w => w.Value == DateTime.Today.ToString("MMMM"));
                CboYear.SelectedItem = yearList.FirstOrDefault(y => y.Value == DateTime.Today.Year);


                // These handlers are attached only after the preselection above, so setting the
                // initial month and year does not start a refresh.
                CboMonth.SelectionChanged += (o, e) =>
                {
                    RefreshCalendar();
                };
                CboYear.SelectionChanged += (o, e) =>
                {
                    RefreshCalendar();
                };

                // Unlike ShowDeletedLogs, this checkbox only refreshes and does not persist
                // anything to Settings.
                CheckBoxShowDeletedLogs.Checked += CheckBoxShowDeletedLogs_Checked;
                CheckBoxShowDeletedLogs.Unchecked += CheckBoxShowDeletedLogs_Checked;

                // If either preselection found no match, the initial load is skipped and
                // _selectedDate keeps its default value until a later refresh.
                if (CboYear.SelectedItem == null)
                    return;
                if (CboMonth.SelectedItem == null)
                    return;

                _selectedDate = DateTime.Today;
                // The service calls in LoadData run on a thread-pool task; LoadData returns to the
                // UI thread through OnFilterListLoaded and BuildEvents.
                Task.Factory.StartNew(LoadData);

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #region Public Interface

        /// <summary>
        /// Refresh Calendar if module is visited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshOnTabCange()
        {
            try
            {
                // Removes any hosted edit, auto-fix or images form directly, without its close
                // event, shows the main view again and reloads both filters and events.
                EventLogDock.Children.Clear();
                MainDock.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadData);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadData()
        {
            try
            {
                // Returns at once while a load or a BuildEvents pass holds the busy flag, so
                // pressing Reload during a load does nothing.
                if (IsCalenderBusy == true)
                {
                    return;
                }
                IsCalenderBusy = true;
                HasError = false;
                ErrorMessage = string.Empty;

                var taskList = new List<TaskWithGroups>();
                // The three lists are fetched one after another; a non-Ok result at any step
                // clears the busy flag, sets HasError and stops, leaving the current filter lists
                // as they were, after which the finally block sets ErrorMessage.
                var res = ServiceManager.AdministratorService.GetAttachedTasksFromCustomer(Settings.Default.CustomerId.ToString());
                if (res.Code == ReturnCode.Ok)
                {
                    res.ReturnValue.ToList().ForEach(item => taskList.Add(item));
                }
                else
                {
                    IsCalenderBusy = false;
                    HasError = true;
                    return;
                }

                var userList = new List<User>();
                var res1 = ServiceManager.AdministratorService.GetUserRangeWithParams(Settings.Default.CustomerId.ToString(), -1, -1, false, false, true, false);
                if (res1.Code == ReturnCode.Ok)
                {
                    res1.ReturnValue.ToList().ForEach(item => userList.Add(item));
                }
                else
                {
                    IsCalenderBusy = false;
                    HasError = true;
                    return;
                }

                var groupList = new List<UserGroupWithTasks>();
                var res2 = ServiceManager.AdministratorService.GetUserGroupRangeByCustomerId(Settings.Default.CustomerId.ToString(), -1, -1);
                if (res2.Code == ReturnCode.Ok)
                {
                    res2.ReturnValue.ToList().ForEach(item => groupList.Add(item));
                }
                else
                {
                    IsCalenderBusy = false;
                    HasError = true;
                    return;
                }

                // The busy flag is cleared before the UI work because BuildEvents raises it again
                // for its own background pass.
                IsCalenderBusy = false;

                // Only groups whose Role is NotDefined are offered in the user-group filter.
                OnFilterListLoaded(userList, taskList, groupList.Where(x => x.Role == UserGroupRole.NotDefined).ToList());

                // OnFilterListLoaded already ends in RefreshCalendar, which builds events for the
                // date in the pickers; this second pass builds them for _selectedDate.
                BuildEvents(_selectedDate);
            }
            catch (Exception ex)
            {
                IsCalenderBusy = false;
                HasError = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                // Runs after both the early returns and the catch, so any failure path ends with
                // the RefreshFilters message.
                if (HasError)
                {
                    ErrorMessage = UtilityResources.RefreshFilters;
                }
            }
        }

        private bool filtersLoading;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFilterListLoaded(List<User> userList, List<TaskWithGroups> taskList, List<UserGroupWithTasks> groupList)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks the background LoadData until the lists are refilled, so the
                // BuildEvents call that follows it sees the new selections.
                Dispatcher.Invoke(new Action<List<User>, List<TaskWithGroups>, List<UserGroupWithTasks>>(OnFilterListLoaded), userList, taskList, groupList);
                return;
            }
            try
            {
                // Clearing a bound collection drops the combo box selection and raises
                // SelectionChanged; while this flag is set RefreshCalendar returns early, so
                // refilling three lists triggers one refresh at the end instead of several.
                filtersLoading = true;
                // The selection is remembered by id because the refilled lists hold new instances;
                // after refilling, the item with the same id is selected again, and if that id no
                // longer exists FirstOrDefault yields null and the selection stays empty.
                var currentUserId = -1L;
                var user = UsernameComboBox.SelectedItem as User;
                if (user != null)
                {
                    currentUserId = user.UserId;
                }

                UserList.Clear();
                userList.ForEach(item => UserList.Add(item));
                if (currentUserId != -1L)
                {
                    UsernameComboBox.SelectedItem = UserList.FirstOrDefault(x => x.UserId == currentUserId);
                }

                var currentTaskID = -1L;
                var task = cboShift.SelectedItem as TaskWithGroups;
                if (task != null)
                {
                    currentTaskID = task.TaskId;
                }

                TaskList.Clear();
                taskList.ForEach(item => TaskList.Add(item));
                if (currentTaskID != -1L)
                {
                    cboShift.SelectedItem = TaskList.FirstOrDefault(x => x.TaskId == currentTaskID);
                }
                try
                {
                    // Mirrors the task list into the shared StaticData collection; a failure here
                    // is ignored so the group list below is still refilled.
                    StaticData.TaskList.Clear();
                    taskList.ForEach(item => StaticData.TaskList.Add(item));
                }
                catch
                {
                }

                var currentGroupID = -1L;
                var group = CboUserGroup.SelectedItem as UserGroupWithTasks;
                if (group != null)
                {
                    currentGroupID = group.UserGroupId;
                }

                AttendanceGroupList.Clear();
                groupList.ForEach(item => AttendanceGroupList.Add(item));
                if (currentGroupID != -1L)
                {
                    CboUserGroup.SelectedItem = AttendanceGroupList.FirstOrDefault(x => x.UserGroupId == currentGroupID);
                }
                // Cleared before RefreshCalendar so that this single refresh is not itself
                // skipped; the finally block clears it again when an exception ends the method
                // early.
                filtersLoading = false;
                RefreshCalendar();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                filtersLoading = false;
            }
        }

       
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDeletedLogs_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked, possible for a three-state checkbox, is treated as unchecked.
                if (ShowDeletedLogs.IsChecked.HasValue && ShowDeletedLogs.IsChecked.Value)
                {
                    Settings.Default.ShowDeletedLogs = true;
                }
                else
                {
                    Settings.Default.ShowDeletedLogs = false;
                }

                // Saving and then reloading persists the choice and rereads the stored values, so
                // the next start restores it in the constructor.
                Settings.Default.Save();
                Settings.Default.Reload();

                // RefreshCalendar reloads the day's logs with the new flag through BuildEvents and
                // the calendar callback, and FilterItems hides or shows deleted rows according to
                // the checkbox.
                RefreshCalendar();

                e.Handled = true;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GroupByName_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // While grouping by name, sorting on the first column is disabled and its sort
                // arrow is cleared; RefreshListSorting then adds or removes the LoginName grouping
                // on the list's view.
                if (GroupByName.IsChecked.HasValue && GroupByName.IsChecked.Value)
                {
                    Settings.Default.GroupEventLogByName = true;
                    EventsListView.Columns[0].CanUserSort = false;
                    EventsListView.Columns[0].SortDirection = null;
                    RefreshListSorting();

                }
                else
                {
                    Settings.Default.GroupEventLogByName = false;
                    EventsListView.Columns[0].CanUserSort = true;

                    RefreshListSorting();
                }

                Settings.Default.Save();
                Settings.Default.Reload();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CboUserGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshCalendar();
            // SelectionChanged is a routed event, so marking it handled keeps it from bubbling to
            // any parent selector.
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshCalender(DateTime date)
        {
            try
            {
                _selectedDate = date;
                // Index 1 of cboShow selects the errors-only mode; any other index loads all
                // events.
                var loadOnlyErrors = cboShow.SelectedIndex == 1;
                var showDeleted = ShowDeletedLogs.IsChecked.HasValue && ShowDeletedLogs.IsChecked.Value;
                var taskId = SelectedShift == null ? -1L : SelectedShift.TaskId;
                // With no group selected, a placeholder group with id -1 is passed so the query is
                // not limited to one group.
                var userGroup = CboUserGroup.SelectedItem as UserGroupWithTasks ?? new UserGroupWithTasks(new UserGroup(-1L));

                Task.Factory.StartNew(() =>
                {

                    // SelectedUser is read inside the task, unlike the other filters, which were
                    // captured beforehand.
                    if (SelectedUser != null)
                    {
                        LoadEvents(date, SelectedUser.UserId, userGroup.UserGroupId, taskId, loadOnlyErrors, showDeleted);
                    }
                    else
                    {
                        // With no user selected, the query runs with user -1 and the loadAll flag
                        // set.
                        LoadEvents(date, -1L, userGroup.UserGroupId, taskId, loadOnlyErrors, showDeleted, loadAll:true);
                    }
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadEvents(DateTime date, long userId, long userGroupId, long taskId, bool loadOnlyErrors, bool showDeleted, bool loadAll = false)
        {
            try
            {
                List<EventLogView> eventLogModels = null;
                if (loadAll)
                {
                    // The loadAll branch always passes -1 for the user, whatever userId holds.
                    eventLogModels = UserTask.GetUserEvents(-1L, userGroupId, taskId, date, loadOnlyErrors, showDeleted, true);
                }
                else
                {
                    eventLogModels = UserTask.GetUserEvents(userId, userGroupId, taskId, date, loadOnlyErrors, showDeleted, false);
                }
                if (eventLogModels != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            Logs.Clear();
                            foreach (var item in eventLogModels)
                            {
                                Logs.Add(item);
                            }
                            // Refreshing the default view reapplies the active filter, sorting and
                            // grouping to the new rows.
                            CollectionViewSource.GetDefaultView(Logs).Refresh();
                            if (Logs.Count > 0)
                            {
                                // The remembered row index is restored and the day-level actions
                                // are enabled only when the day has at least one log.
                                EventsListView.SelectedIndex = selectedindex;
                                BtnReValidate.IsEnabled = true;
                                BtnAutoArrange.IsEnabled = true;
                                BtnAutoFix.IsEnabled = true;
                                BtnShowImages.IsEnabled = true;
                            }
                            else
                            {
                                BtnReValidate.IsEnabled = false;
                                BtnAutoArrange.IsEnabled = false;
                                BtnAutoFix.IsEnabled = false;
                                BtnShowImages.IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        private static Action EmptyDelegate = delegate () { };

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshListSorting()
        {

            try
            {
                // The current sort descriptions are copied first and then added back to the view,
                // so user sorting survives the grouping change below.
                var sortInfo = new SortDescriptionCollection();
                var collection = (CollectionView)CollectionViewSource.GetDefaultView(EventsListView.ItemsSource);

                if (collection != null)
                {
                    if (collection.CanSort)
                    {
                        foreach (SortDescription sd in collection.SortDescriptions)
                        {
                            sortInfo.Add(new SortDescription(sd.PropertyName, sd.Direction));
                        }
                    }
                }


                var cv = (CollectionView)CollectionViewSource.GetDefaultView(EventsListView.ItemsSource);

                if (cv != null)
                {
                    if (cv.CanSort)
                    {
                        if (sortInfo.Count > 0)
                        {
                            foreach (SortDescription sd in sortInfo)
                            {
                                cv.SortDescriptions.Add(new SortDescription(sd.PropertyName, sd.Direction));
                            }
                        }
                    }

                    if (GroupByName.IsChecked.HasValue && GroupByName.IsChecked.Value)
                    {
                        // Grouping by LoginName is added only when the view has no grouping yet,
                        // so repeated calls do not stack groups; the sort descriptions are then
                        // cleared so the groups are not ordered by a column sort.
                        if (cv.GroupDescriptions.Count == 0)
                        {
                            cv.GroupDescriptions.Add(new PropertyGroupDescription("LoginName"));
                            cv.SortDescriptions.FirstOrDefault(x => x.PropertyName.Equals("LoginName"));
                            cv.SortDescriptions.Clear();
                        }
                    }
                    else
                    {
                        cv.GroupDescriptions.Clear();
                    }
                    // Reassigning the filter makes the view evaluate every item again against the
                    // current ShowDeletedLogs state.
                    cv.Filter = null;
                    cv.Filter = FilterItems;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FilterItems(object obj)
        {
            try
            {
                var evLog = obj as EventLogView;
                if (evLog == null)
                {
                    return false;
                }
                if (((ShowDeletedLogs.IsChecked != null) && ShowDeletedLogs.IsChecked.Value) || (!evLog.IsDeleted))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshCalendar()
        {
            try
            {
                // Skipped while OnFilterListLoaded is replacing lists; any exception, including
                // one from a missing year selection in GetCalenderDate, is swallowed here.
                if (filtersLoading)
                    return;
                var date = GetCalenderDate();
                // BuildEvents draws the calendar again for the same date before adding day
                // statuses.
                _calendar.BuildCalendar(date);

                BuildEvents(date);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetCalenderDate()
        {
            // Unboxing requires a selected year; with none selected this throws, and callers catch
            // it.
            var yearValueDate = (KeyValuePair<int, int>)CboYear.SelectedItem;

            var year = yearValueDate.Value;
            var month = CboMonth.SelectedIndex + 1;
            var days = DateTime.DaysInMonth(year, month);
            if (days < _selectedDate.Day)
            {
                return new DateTime(year, month, days);
            }
            return new DateTime(year, month, _selectedDate.Day);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildEvents(DateTime date)
        {
            // Marshals to the UI thread because LoadData calls this from a background task; Invoke
            // waits until the UI part has started the background task below.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<DateTime>(BuildEvents), date);
                return;
            }
            try
            {
                var showOnlyErrors = cboShow.SelectedIndex == 1;
                // Raised here and cleared only by the second continuation, so LoadData stays
                // blocked until the status pass completes.
                IsCalenderBusy = true;
                _calendar.BuildCalendar(date);
                var userGroup = CboUserGroup.SelectedItem as UserGroupWithTasks ?? new UserGroupWithTasks(new UserGroup(-1L));
                var selectedTaskId = SelectedShift == null ? -1L : SelectedShift.TaskId;
                var t = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Dictionary<DateTime, TaskStatus> taskStatuses = new Dictionary<DateTime, TaskStatus>();
                        // With no user selected, statuses for all users in the group and shift are
                        // read and copied into a dictionary; an entry already holding Error or
                        // HasTask keeps that value, and any other entry takes the new status.
                        if (SelectedUser == null)
                        {
                            var evnts =
                              UserTask.GetDayEventsStatus(-1L, userGroup.UserGroupId, selectedTaskId, date.Date,
                                  showOnlyErrors);
                            foreach (var item in evnts)
                            {
                                if (taskStatuses.ContainsKey(item.Key))
                                {
                                    if (taskStatuses[item.Key] == TaskStatus.Error)
                                    {
                                        taskStatuses[item.Key] = TaskStatus.Error;
                                    }
                                    else if (taskStatuses[item.Key] == TaskStatus.HasTask)
                                    {
                                        taskStatuses[item.Key] = TaskStatus.HasTask;
                                    }
                                    else
                                    {
                                        taskStatuses[item.Key] = item.Value;
                                    }
                                }
                                else
                                {
                                    taskStatuses.Add(item.Key, item.Value);
                                }
                            }
                        }
                        else
                        {
                            // With a user selected, the returned dictionary is used directly, and
                            // a null result skips painting.
                            taskStatuses =
                                UserTask.GetDayEventsStatus(SelectedUser.UserId, userGroup.UserGroupId, selectedTaskId,
                                    date.Date, showOnlyErrors);
                        }


                        if (taskStatuses != null)
                        {
                            foreach (var item in taskStatuses.Keys)
                            {
                                _calendar.AddEventLog(item, taskStatuses[item]);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                    }
                });
                // Both continuations run whether the status pass completed or faulted; they are
                // independent, so moving to the last day with an event and clearing the busy flag
                // have no fixed order.
                t.ContinueWith((d) =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        _calendar.MoveToLastDayWithEvent(date);
                    });
                });
                t.ContinueWith((d) =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        IsCalenderBusy = false;
                    });
                });
                

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (CboYear.SelectedItem == null)
                    return;
                if (CboMonth.SelectedItem == null)
                    return;


                // Steps one month forward: newIndex is the new month number (1 to 12) and the
                // month index is newIndex - 1. From index 11 (December) newIndex is 1, the month
                // index wraps to 0 and the year index rises by one; from index 4 (May) newIndex is
                // 6 and the month index becomes 5 (June).
                var newIndex = CboMonth.SelectedIndex == 11 ? 1 : CboMonth.SelectedIndex + 2;
                // Setting SelectedIndex raises SelectionChanged, so RefreshCalendar runs for the
                // month change and again for a year change, both before _selectedDate is updated
                // below; GetCalenderDate clamps the day itself, so those refreshes still get a
                // valid date.
                CboMonth.SelectedIndex = CboMonth.SelectedIndex == 11 ? 0 : newIndex - 1;
                CboYear.SelectedIndex = newIndex == 1 ? CboYear.SelectedIndex + 1 : CboYear.SelectedIndex;
                var yearValueDate = (KeyValuePair<int, int>)CboYear.SelectedItem;
                var days = DateTime.DaysInMonth(yearValueDate.Value, newIndex);
                // Clamps the kept day to the new month length; day 31 moving into June becomes
                // June 30.
                if (days < _selectedDate.Day)
                {
                    _selectedDate = new DateTime(yearValueDate.Value, newIndex, days);
                }
                else
                {
                    _selectedDate = new DateTime(yearValueDate.Value, newIndex, _selectedDate.Day);
                }

            }
            catch (Exception)
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CboYear.SelectedItem == null)
                    return;
                if (CboMonth.SelectedItem == null)
                    return;

                // Steps one month back: from index 0 (January) newIndex is 12, the month index
                // wraps to 11 and the year index drops by one; from index 5 (June) newIndex is 5
                // and the month index becomes 4 (May).
                var newIndex = CboMonth.SelectedIndex == 0 ? 12 : CboMonth.SelectedIndex;
                CboMonth.SelectedIndex = newIndex - 1;
                CboYear.SelectedIndex = newIndex == 12 ? CboYear.SelectedIndex - 1 : CboYear.SelectedIndex;
                var yearValueDate = (KeyValuePair<int, int>)CboYear.SelectedItem;
                // Same day clamp as ButtonNext_Click, using the month number newIndex.
                var days = DateTime.DaysInMonth(yearValueDate.Value, newIndex);
                if (days < _selectedDate.Day)
                {
                    _selectedDate = new DateTime(yearValueDate.Value, newIndex, days);
                }
                else
                {
                    _selectedDate = new DateTime(yearValueDate.Value, newIndex, _selectedDate.Day);
                }

            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            // A new log reselects the first row once the list is reloaded after the form reports
            // an update.
            selectedindex = 0;
            ShowLogInfo(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            selectedindex = EventsListView.SelectedIndex;
            var evt = EventsListView.SelectedItem as EventLogView;
            ShowLogInfo(evt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLogInfo(EventLogView eventLog)
        {
            // The form receives the user chosen in UsernameComboBox, the log to edit (null for a
            // new one) and the calendar's current day; the main view stays hidden until the form
            // raises OnClose or OnLogUpdated.
            EventLogForm eventLogForm = new EventLogForm(UsernameComboBox.SelectedItem as User, eventLog, _calendar.CurrentDate);
            MainDock.Visibility = Visibility.Collapsed;
            eventLogForm.OnLogUpdated += MainDockChild_OnLogUpdated;
            eventLogForm.OnClose += MainDockChild_OnClose;
            EventLogDock.Children.Add(eventLogForm);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnAutoFix_Click(object sender, RoutedEventArgs e)
        {
            selectedindex = EventsListView.SelectedIndex;
            // Auto-fix covers only the single day shown by the month and year pickers, with From
            // and To both set to it.
            var date = GetCalenderDate();
            var autoFixForm = new AutoFixForm
            {
                From = date,
                To = date
            };
            MainDock.Visibility = Visibility.Collapsed;
            autoFixForm.OnClose += MainDockChild_OnClose;
            autoFixForm.OnLogUpdated += MainDockChild_OnLogUpdated;
            EventLogDock.Children.Add(autoFixForm);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnShowImages_Click(object sender, RoutedEventArgs e)
        {
            selectedindex = EventsListView.SelectedIndex;
            var date = GetCalenderDate();
            // Unselected user and shift filters are passed as -1 with empty display names; this
            // form has only a close handler, so closing it does not refresh the list.
            var imagesForm = new EventLogImages
            {
                From = date,
                To = date,
                UserId = SelectedUser == null ? -1L : SelectedUser.UserId,
                ShiftId = SelectedShift == null ? -1L : SelectedShift.TaskId
            };
            imagesForm.UserName = SelectedUser == null ? string.Empty : SelectedUser.FullName;
            imagesForm.ShiftName = SelectedShift == null ? string.Empty : SelectedShift.Description;
            MainDock.Visibility = Visibility.Collapsed;
            imagesForm.OnClose += ImagesForm_OnClose;
            EventLogDock.Children.Add(imagesForm);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnShowInMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var evt = EventsListView.SelectedItem as EventLogView;
                if (evt != null)
                {
                    // Only checks that both coordinates are non-empty; the stricter check that
                    // disables the map button for "-1" and "0" is in
                    // EventsListView_OnSelectionChanged. The search opens through the shell's
                    // default handler.
                    if (!string.IsNullOrEmpty(evt.Lat) && !string.IsNullOrEmpty(evt.Lon))
                    { 
                        System.Diagnostics.Process.Start(string.Format("https://www.google.com/maps/search/?api=1&query={0},{1}", evt.Lat, evt.Lon));
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void ImagesForm_OnClose(EventLogImages obj)
        {
            EventLogDock.Children.Remove(obj);
            MainDock.Visibility = Visibility.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnReValidate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The busy flag is raised on the UI thread and the calendar day is captured before
                // the background task starts, so the task does not read the control.
                SetCalenderBusy(true);
                var day = _calendar.CurrentDate;
                Task.Factory.StartNew(() =>
                {
                    ReEvaluate(day);
                });
            }
            catch (Exception)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReEvaluate(DateTime currentDate)
        {
            try
            {
                // A failed service call skips the refresh, but the finally block still clears the
                // busy flag.
                ServiceManager.AdministratorService.ReEvaluateDay(Settings.Default.CustomerId.ToString(), currentDate);
                Dispatcher.Invoke(() =>
                {
                    // RefreshCalendar must run on the UI thread because it reads the pickers;
                    // BuildEvents raises the busy flag again, and the finally block below may
                    // clear it before that pass ends.
                    RefreshCalendar();
                }
               );

            }
            catch (Exception)
            {

            }
            finally
            {
                SetCalenderBusy(false);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnAutoArrange_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetCalenderBusy(true);
                var day = _calendar.CurrentDate;
                // With no user selected, "-1" is sent so the service call is not limited to one
                // user.
                var usrId = SelectedUser == null ? "-1" : SelectedUser.UserId.ToString();
                Task.Factory.StartNew(() =>
                {
                    ReArrange(day, usrId);
                });
            }
            catch (Exception)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReArrange(DateTime currentDate, string userId)
        {
            try
            {
                // Same flow as ReEvaluate: the service call, a refresh on the UI thread, and the
                // busy flag cleared in finally even when an error is swallowed.
                ServiceManager.AdministratorService.ReArrangeDay(Settings.Default.CustomerId.ToString(), userId, currentDate);
                Dispatcher.Invoke(() =>
                {
                    RefreshCalendar();
                }
               );
            }
            catch (Exception)
            {

            }
            finally
            {
                SetCalenderBusy(false);
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCalenderBusy(bool isBusy)
        {
            // Dispatcher.Invoke runs the setter on the UI thread whether the caller is the UI
            // thread or a background task.
            Dispatcher.Invoke(() =>
            {
                IsCalenderBusy = isBusy;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainDockChild_OnClose(UIElement obj)
        {
            EventLogDock.Children.Remove(obj);
            MainDock.Visibility = Visibility.Visible;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainDockChild_OnLogUpdated(UIElement obj)
        {
            // Besides restoring the main view, this reloads the calendar and restores the row
            // index; LoadEvents reapplies the same index once the asynchronous reload has filled
            // Logs.
            EventLogDock.Children.Remove(obj);
            MainDock.Visibility = Visibility.Visible;
            RefreshCalendar();
            EventsListView.SelectedIndex = selectedindex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EventsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var evtLog = EventsListView.SelectedItem as EventLogView;
            // Deleted logs cannot be opened for editing.
            if (evtLog == null || evtLog.IsDeleted)
            {
                return;
            }
            ShowLogInfo(evtLog);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var eventLog = EventsListView.SelectedItem as EventLogView;
                if (eventLog == null)
                {
                    await ShowMessageBox(UtilityResources.NCheckBioAttendance, UtilityResources.SelectEvenLog);
                    return;
                }

                var settings = new MetroDialogSettings { AffirmativeButtonText = UtilityResources.Yes, NegativeButtonText = UtilityResources.No, MaximumBodyHeight = 60 };

                // An EventId of 1 is shown as check-in in the confirmation text, and any other
                // value as check-out.
                var modeString = eventLog.EventId == 1 ? UtilityResources.CheckIn : UtilityResources.CheckOut;
                var res = await DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), UtilityResources.NCheckBioAttendance, string.Format("{0} [{1}: {2}: {3}]", UtilityResources.DeleteEventLog, eventLog.UserName, modeString, eventLog.TimeStamp), MessageDialogStyle.AffirmativeAndNegative, settings);

                if (res == MessageDialogResult.Affirmative)
                {

                    // The log is deleted by its id formatted with the invariant culture; on
                    // success the calendar and list are reloaded, otherwise an error dialog is
                    // shown.
                    var result = ServiceManager.AdministratorService.DeleteEventLog(eventLog.EventLogId.ToString(CultureInfo.InvariantCulture));
                    if (result.Code != ReturnCode.Ok)
                    {
                        await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
                    }
                    else
                    {
                        RefreshCalendar();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ShowMessageBox(string title, string message)
        {
            var settings = new MetroDialogSettings { AffirmativeButtonText = UtilityResources.OK, MaximumBodyHeight = 60 };
            var window = this.TryFindParent<MetroWindow>();
            // Without a MetroWindow ancestor the message is dropped silently.
            if (window == null)
            {
                return;
            }
            var res = await DialogManager.ShowMessageAsync(window, title, message, MessageDialogStyle.Affirmative, settings);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EventsListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A direct cast; a non-EventLogView item throws and the exception is logged.
                var selectedItem = (EventLogView)EventsListView.SelectedItem;

                if (selectedItem != null)
                {
                    if (selectedItem.IsDeleted)
                    {
                        BtnEdit.IsEnabled = false;
                        BtnDelete.IsEnabled = false;
                    }
                    else
                    {
                        BtnEdit.IsEnabled = true;
                        BtnDelete.IsEnabled = true;
                    }

                    // The map button is enabled only when both coordinates are non-empty and
                    // neither is the exact string "-1" or "0".
                    if (!string.IsNullOrEmpty(selectedItem.Lat) && !string.IsNullOrEmpty(selectedItem.Lon) &&
                        selectedItem.Lat != "-1" && selectedItem.Lon != "-1" && selectedItem.Lat != "0" &&
                        selectedItem.Lon != "0")
                    {
                        BtnShowInMap.IsEnabled = true;
                    }
                    else
                    {
                        BtnShowInMap.IsEnabled = false;
                    }
                }
                else
                {
                    BtnEdit.IsEnabled = false;
                    BtnDelete.IsEnabled = false;
                    BtnShowInMap.IsEnabled = false;
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Refresh reruns the calendar and event queries with the current filters, while Reload
            // also fetches the user, shift and group lists again through LoadData.
            RefreshCalendar();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(LoadData);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UsernameTextBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshCalendar();
            e.Handled = true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cboShift_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshCalendar();
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshCalendar();
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckBoxShowDeletedLogs_Checked(object sender, RoutedEventArgs e)
        {
            // Refresh only: this checkbox does not change Settings, unlike
            // ShowDeletedLogs_Checked.
            RefreshCalendar();
            e.Handled = true;
        }
        #endregion
    }
}
