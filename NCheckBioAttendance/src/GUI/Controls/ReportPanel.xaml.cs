#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Module.Utility.Converters;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Util;
using DateTime = System.DateTime;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;

#endregion

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic forReportPanel.xaml
    /// </summary>
    public partial class ReportPanel : INotifyPropertyChanged
    {
        #region Private Variables
        /// <summary>
        /// Registered with no default metadata, so PageNumber reads 0 until it is set.
        /// </summary>
        // Repeat of PageNumberProperty in ReportPanel.ConstantsAndLists (registered by name; no PageNumber property exists): kept out of the build.
#if false
        public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register(
            nameof(PageNumber), typeof(int), typeof(ReportPanel));
#endif

        /// <summary>
        ///     The page size
        /// </summary>
        private int _pageSize;

        /// <summary>
        ///     The end date
        /// </summary>
        private DateTime _endDate;

        /// <summary>
        ///     The first date
        /// </summary>
        private DateTime _firstDate;

        /// <summary>
        ///     The is loading report
        /// </summary>
        // Repeat of _isLoadingReport in ReportPanel.LoadAndColumns: kept out of the build.
#if false
        private bool _isLoadingReport;
#endif

        /// <summary>
        ///     The _report handeler
        /// </summary>
        // Repeat of _reportHandeler in ReportPanel.LoadAndColumns: kept out of the build.
#if false
        private ReportHandler _reportHandeler;
#endif

        /// <summary>
        ///     The _report range
        /// </summary>
        private ReportRange _rptRange;

        /// <summary>
        ///     The _task
        /// </summary>
        private NCheck.Core.Model.Custom.TaskWithGroups _task;

        /// <summary>
        ///     The _user
        /// </summary>
        private NCheck.Core.Model.User _user;

        /// <summary>
        ///     The _user group
        /// </summary>
        private UserGroupWithTasks _userGroup;

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The null check avoids a NullReferenceException when nothing is subscribed. The
            // handler is read once, so a handler removed on another thread at the same time does
            // not cause a failure.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region For Filter

        /// <summary>
        ///     The user list
        /// </summary>
        private ObservableCollection<NCheck.Core.Model.User> _userList;

        /// <summary>
        ///     The user group list
        /// </summary>
        private ObservableCollection<UserGroupWithTasks> _attendanceGroupList;

        /// <summary>
        ///     The task list
        /// </summary>
        private ObservableCollection<NCheck.Core.Model.Custom.TaskWithGroups> _taskList;

        /// <summary>
        ///     The is busy flag
        /// </summary>
        private bool _isbusy;

        /// <summary>
        ///     The has error flag
        /// </summary>
        private bool _hasError;

        /// <summary>
        ///     The error message
        /// </summary>
        private string _errorMessage;

        /// <summary>
        ///     Whether the filter lists are being loaded
        /// </summary>
        private bool filtersLoading;

        /// <summary>
        ///     The current data table
        /// </summary>
        private DataTable _currentDataTable;

        private TimespanToToTimeRangeConverter timeSpanConverter;

        private DateTimeToShortStringConverter shortDateTimeConverter;

        private CheckOutTimeToStringConverter outConverter;

        private CheckInTimeToStringConverter inConverter;

        private EfficiencyToStringConverter efficiencyConverter;

        // Repeats of TableBorder/TableBlue/TableGray in ReportPanel.ConstantsAndLists (the initialised copies): kept out of the build.
#if false
        private static readonly MigraDocCore.DocumentObjectModel.Color TableBorder;

        private static readonly MigraDocCore.DocumentObjectModel.Color TableBlue;

        private static readonly MigraDocCore.DocumentObjectModel.Color TableGray;
#endif

        /// <summary>
        ///     Gets or sets the user list.
        /// </summary>
        /// <value>
        ///     The user list.
        /// </value>

        public ObservableCollection<NCheck.Core.Model.User> UserList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _userList;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The whole collection is replaced and the change is announced. OnFilterListLoaded
                // instead refills the existing collection in place.
                _userList = value;
                RaisePropertyChanged("UserList");
            }
        }


        /// <summary>
        ///     Gets or sets the user group list.
        /// </summary>
        /// <value>
        ///     The user group list.
        /// </value>

        public ObservableCollection<UserGroupWithTasks> AttendanceGroupList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _attendanceGroupList;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _attendanceGroupList = value;
                RaisePropertyChanged("AttendanceGroupList");
            }
        }

        /// <summary>
        ///     Gets or sets the task list.
        /// </summary>
        /// <value>
        ///     The task list.
        /// </value>

        public ObservableCollection<NCheck.Core.Model.Custom.TaskWithGroups> TaskList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _taskList;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _taskList = value;
                RaisePropertyChanged("TaskList");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [is busy].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is busy]; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _isbusy;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isbusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _hasError;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _hasError = value;
                RaisePropertyChanged("HasError");
            }
        }

        /// <summary>
        ///     Gets or sets the error message.
        /// </summary>
        /// <value>
        ///     The error message.
        /// </value>
        public string ErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _errorMessage;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportPanel()
        {
            _userList = new ObservableCollection<NCheck.Core.Model.User>();
            _attendanceGroupList = new ObservableCollection<UserGroupWithTasks>();
            _taskList = new ObservableCollection<NCheck.Core.Model.Custom.TaskWithGroups>();
            timeSpanConverter = new TimespanToToTimeRangeConverter();
            shortDateTimeConverter = new DateTimeToShortStringConverter();
            outConverter = new CheckOutTimeToStringConverter();
            inConverter = new CheckInTimeToStringConverter();
            efficiencyConverter = new EfficiencyToStringConverter();

            InitializeComponent();
            // The panel is its own binding source, so the list and status properties must raise
            // PropertyChanged for XAML bindings to update.
            this.DataContext = this;

            // Fixed when the panel is built and not changed by any code here.
            _pageSize = 46;

            // Starts with the same -1 "no selection" ids that OnFilterListLoaded uses for users
            // and groups.
            _user = new NCheck.Core.Model.User { UserId = -1 };
            _userGroup = new UserGroupWithTasks(new UserGroup(-1));

            // The default range ends today and starts one calendar month earlier. For example, 15
            // May gives 15 April to 15 May. The summary pickers below get the same default.
            ToDatePicker.SelectedDate = DateTime.Now;
            FromDatePicker.SelectedDate = DateTime.Now.AddMonths(-1);


            LoadMonthAndYear();

            SummaryToDatePicker.SelectedDate = DateTime.Now;
            SummaryFromDatePicker.SelectedDate = DateTime.Now.AddMonths(-1);

            SetReportTypes();
            SetSortByTypes();
            UpdateUI();
            // Handlers are attached only after all default dates, months and types are set, so
            // setting up the panel does not fire a report refresh for each control.
            LoadComponentEvents();

            // The filter lists are fetched off the UI thread so the panel shows at once. The combo
            // boxes fill in when OnFilterListLoaded runs.
            Task.Factory.StartNew(LoadData);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadData()
        {
            // A load that is still running makes this call return at once, so the constructor, the
            // reload button and tab changes cannot start overlapping fetches of the filter lists.
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;
                HasError = false;
                ErrorMessage = string.Empty;

                //load tasks
                var taskList = new List<NCheck.Core.Model.Custom.TaskWithGroups>();
                var attachedTaskListReturn =
                    ServiceManager.AdministratorService.GetAttachedTasksFromCustomer(
                        Settings.Default.CustomerId.ToString());
                if (attachedTaskListReturn.Code == ReturnCode.Ok)
                {
                    attachedTaskListReturn.ReturnValue.ToList().ForEach(taskList.Add);
                }
                else
                {
                    // Any failed service call stops the load here, and the lists already on screen
                    // are left untouched. The finally block then sets the refresh message.
                    HasError = true;
                    return;
                }

                //Load Users
                var userList = new List<NCheck.Core.Model.User>();
                var userListReturn = ServiceManager.AdministratorService.GetUserRangeWithParams(Settings.Default.CustomerId.ToString(),-1,-1,false,false,true,false);
                if (userListReturn.Code == ReturnCode.Ok)
                {
                    userListReturn.ReturnValue.ToList().ForEach(userList.Add);
                }
                else
                {
                    HasError = true;
                    return;
                }


                //load user group
                var groupList = new List<UserGroupWithTasks>();
                var returnValueOfUserGroup = ServiceManager.AdministratorService.GetUserGroupRangeByCustomerId
                    (Settings.Default.CustomerId.ToString(),-1,-1);
                if (returnValueOfUserGroup.Code == ReturnCode.Ok)
                {
                    returnValueOfUserGroup.ReturnValue.ToList().ForEach(groupList.Add);
                }
                else
                {
                    HasError = true;
                    return;
                }


                // IsBusy is cleared before the lists are handed to the UI thread, so the busy
                // state ends once the data is in hand rather than after the combo boxes are
                // refilled.
                IsBusy = false;
                // Only groups with the Common role (not the admin groups) reach the group filter;
                // users and shifts are passed on unfiltered.
                OnFilterListLoaded(userList, taskList, groupList.Where(g => g.Role == UserGroupRole.Common).ToList());
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into the same HasError state as a failed return
                // code, so the user sees one refresh message either way.
                HasError = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                IsBusy = false;
                // The error message is set only when a step failed. It was cleared at the start of
                // the load, so a successful reload removes an earlier message.
                if (HasError) ErrorMessage = Module.Utility.Resources.Resources.RefreshFilters;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFilterListLoaded(List<NCheck.Core.Model.User> userList, List<NCheck.Core.Model.Custom.TaskWithGroups> taskList, List<UserGroupWithTasks> groupList)
        {
            // LoadData runs on a worker thread, but the ObservableCollections are bound to combo
            // boxes. They must be changed on the dispatcher thread, so the call is sent there and
            // this pass returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<List<NCheck.Core.Model.User>, List<NCheck.Core.Model.Custom.TaskWithGroups>, List<UserGroupWithTasks>>(OnFilterListLoaded), userList, taskList, groupList);
                return;
            }

            try
            {
                // Stays true while the three lists are cleared and refilled. The finally block
                // resets it even if a refill throws.
                filtersLoading = true;
                // -1 means nothing was selected. The selection is read before Clear(), because
                // clearing the bound list drops the combo box's selected item.
                long currentUserId = -1;
                if (CboUser.SelectedItem is NCheck.Core.Model.User user)
                    currentUserId = user.UserId;
                UserList.Clear();
                userList.ForEach(UserList.Add);

                // The earlier choice is restored by id, not by reference, because the reloaded
                // objects are new instances. If that id is no longer in the list, FirstOrDefault
                // returns null and the selection stays empty.
                if (currentUserId != -1)
                    CboUser.SelectedItem = UserList.FirstOrDefault(u => u.UserId == currentUserId);

                long currentTaskID = -1;
                if (CboShift.SelectedItem is NCheck.Core.Model.Custom.TaskWithGroups task)
                    currentTaskID = task.TaskId;
                TaskList.Clear();
                taskList.ForEach(TaskList.Add);

                if (currentTaskID != -1)
                    CboShift.SelectedItem = TaskList.FirstOrDefault(u => u.TaskId == currentTaskID);

                long currentGroupID = -1;
                if (CboUserGroup.SelectedItem is UserGroupWithTasks userGroup)
                    currentGroupID = userGroup.UserGroupId;
                AttendanceGroupList.Clear();
                groupList.ForEach(AttendanceGroupList.Add);

                if (currentGroupID != -1)
                    CboUserGroup.SelectedItem = AttendanceGroupList.FirstOrDefault(u => u.UserGroupId == currentGroupID);

                // Cleared before ShowReport so the report is built with the restored filter
                // choices.
                filtersLoading = false;
                ShowReport();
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

        /// <summary>
        ///     Handles the Click event of the ReloadButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            // A click while a load is running is dropped by the IsBusy check in LoadData.
            Task.Factory.StartNew(LoadData);
        }

        /// <summary>
        ///     Refreshes the on tab cange.
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshOnTabCange()
        {
            try
            {
                // This try catches only failures to schedule the task. Errors inside LoadData are
                // caught and logged there.
                Task.Factory.StartNew(LoadData);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        ///     Loads the month and year.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMonthAndYear()
        {
            CboMonth.DisplayMemberPath = "Value";
            CboMonth.SelectedValuePath = "Key";
            var monthKeyValue = new List<KeyValuePair<int, string>>();
            // MonthNames returns 13 entries, and the last one is empty in 12-month calendars.
            // Empty names are skipped, and the counter advances only for real names, so the keys
            // run 1 to 12 and match DateTime.Month.
            var months = DateTimeFormatInfo.CurrentInfo.MonthNames;
            var i = 1;
            foreach (var month in months)
            {
                if (!string.IsNullOrEmpty(month))
                {
                    monthKeyValue.Add(new KeyValuePair<int, string>(i, month));
                    i++;
                }
            }
            CboMonth.ItemsSource = monthKeyValue;
            var year = new List<KeyValuePair<int, int>>();
            // The key is the offset in years and the value is the calendar year. Offsets -15 to 0
            // give 16 entries, and key 0 is always the current year.
            for (var offset = -15; offset <= 0; offset++)
                year.Add(new KeyValuePair<int, int>(offset, DateTime.Today.AddYears(offset).Year));
            CboYear.DisplayMemberPath = "Value";
            CboYear.SelectedValuePath = "Key";
            CboYear.ItemsSource = year;
            // The month and year selections are matched on key, which the default selection
            // depends on.
            CboMonth.SelectedItem = monthKeyValue.Find(x => x.Key == DateTime.Today.Month);
            // Key 0 is the current year because of the offset scheme above.
            CboYear.SelectedItem = year.Find(x => x.Key == 0);
        }

        /// <summary>
        ///     Loads the component events.
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadComponentEvents()
        {
            reportTemplatesComboBox.SelectionChanged += ReportTemplatesComboBox_SelectionChanged;
            CboUser.SelectionChanged += EmployeeNameComboBox_SelectionChanged;

            CboUserGroup.SelectionChanged += CboUserGroupOnSelectionChanged;

            CboShift.SelectionChanged += CboShift_SelectionChanged;

            SummaryFromDatePicker.SelectedDateChanged += SummaryFromDatePicker_SelectedDateChanged;
            SummaryToDatePicker.SelectedDateChanged += SummaryToDatePicker_SelectedDateChanged;


            DailyRadioButton.Checked += DailyRadioButton_Checked;
            WeeklyRadioButton.Checked += WeeklyRadioButton_Checked;
            MonthlyRadioButton.Checked += MonthlyRadioButton_Checked;
            RangeRadioButton.Checked += CustomRadioButton_Checked;
            FromDatePicker.SelectedDateChanged += DatePicker_OnSelectedDateChanged;
            ToDatePicker.SelectedDateChanged += DatePicker_OnSelectedDateChanged;
            CboGroupby.SelectionChanged += CboGroupby_SelectionChanged;
            cbShowonlyWorkingDetails.Click += cbShowonlyWorkingDetails_Click;
            CboMonth.SelectionChanged += CboMonth_SelectionChanged;
            CboYear.SelectionChanged += CboYear_SelectionChanged;
            cbCalculateSummaryOt.Click += CbCalculateSummaryOt_Click;
            // The late-in and early-out limits refresh the report on every value change, including
            // each spin step.
            MaxIn.ValueChanged += MaxIn_ValueChanged;
            MaxOut.ValueChanged += MaxOut_ValueChanged;
            IsFlexibleHourReportCheckBox.Checked += IsFlexibleHourReportCheckBox_Checked;
            // Checked and Unchecked share one handler, so the report refreshes when the option is
            // turned on and when it is turned off.
            IsFlexibleHourReportCheckBox.Unchecked += IsFlexibleHourReportCheckBox_Checked;
        }

        /// <summary>
        ///     The is flexible hour checkbox check checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IsFlexibleHourReportCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     The max out value changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MaxOut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ShowReport();
        }

        /// <summary>
        ///     The max in value changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MaxIn_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the Click event of the CbCalculateSummaryOt control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CbCalculateSummaryOt_Click(object sender, RoutedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the SelectedDateChanged event of the SummaryToDatePicker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SummaryToDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the SelectedDateChanged event of the SummaryFromDatePicker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SummaryFromDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the SelectionChanged event of the CboYear control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CboYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the SelectionChanged event of the CboMonth control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void CboMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowReport();
        }

        /// <summary>
        ///     Handles the Click event of the CbShowonlyWorkingDetails control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbShowonlyWorkingDetails_Click(object sender, RoutedEventArgs e)
        {
            ShowReport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime FirstDayOfMonth(DateTime dateTime)
        {
            // The month starts on StaticData.MonthStartDate at the task start time, not on the 1st
            // at midnight. For example, with a start day of 25, any March date gives 25 March at
            // that time. A start day beyond the number of days in the month makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(dateTime.Year, dateTime.Month, StaticData.MonthStartDate, StaticData.TaskStartTime.Hour,
                                 StaticData.TaskStartTime.Minute, StaticData.TaskStartTime.Second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime LastDayOfMonth(DateTime dateTime)
        {
            // Built the same way as FirstDayOfMonth, so both ends of the period use the same start
            // day and time.
            var firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, StaticData.MonthStartDate,
                                                   StaticData.TaskStartTime.Hour, StaticData.TaskStartTime.Minute,
                                                   StaticData.TaskStartTime.Second);
            // One month after the start, less a day. With a start day of 25, March gives 24 April
            // at the task start time, so the period reaches into the next calendar month.
            return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        ///     Handles the SelectionChanged event of the CboGroupby control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CboGroupby_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowReport();
        }
        #endregion
    }
}
