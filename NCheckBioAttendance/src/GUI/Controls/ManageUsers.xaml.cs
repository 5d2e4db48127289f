/*
 * Shows the customer's users in a data grid, filters them, and lets the operator add, edit,
 * delete, block or activate users, export them to CSV and ask for an import. Refresh runs on a
 * worker task and makes blocking service calls for users, groups and status counts. It then hands
 * the results to OnRefreshFinishedLoaded, which switches to the UI thread and refills the bound
 * collections in place. Adding or editing hides docEmployee and puts a UserForm in secondPage, and
 * CloseCustomDialog reverses this, refreshes and raises RequestUserLoad. Export also runs on a
 * worker task, writes the CSV and photo files, and reports through OnExportDone. Import only
 * raises RequestUserImport and waits for OnUserImportDone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using NCheck.Core.Model;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using Module.Utility.Util;
using Module.Utility.Resources;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using Module.Utility;
using Neurotec.Images;
using NCheckBioAttendance.Util;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.GUI.Forms;
using Res = Module.Utility.Resources.Resources;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;
using MessageDialogStyle = MahApps.Metro.Controls.Dialogs.MessageDialogStyle;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ManageUsers.xaml
    /// </summary>
    public partial class ManageUsers : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by selection changes, LoadSelectedUser, delete and block actions; LoadSelectedUser
        /// passes it to UserForm.LoadUser.
        /// </summary>
        private User _editingUser = null;

        /// <summary>
        /// Property of the row type named by the selected CmbProperty item's Tag; FilterUser
        /// resolves it again for every item it tests.
        /// </summary>
        private PropertyInfo _info;

        /// <summary>
        /// Raised directly, with no null check, after the user form closes (with the form's open
        /// time) and after a delete or block change (with the current time), so a subscriber must
        /// be attached before then.
        /// </summary>
        public event Action<DateTime> RequestUserLoad;

        /// <summary>
        /// Raised by ImportUsers on a worker thread; the handler is expected to call
        /// OnUserImportDone when finished, because that is the only place ImportingUsers is
        /// cleared.
        /// </summary>
        public event Action RequestUserImport;

        /// <summary>
        /// One-shot flag read in UserControl_Loaded: when set before the control loads, the
        /// add-user form opens automatically and the flag is cleared.
        /// </summary>
        public bool ShowEnrollWindow { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bindings match on the string name, so each caller must pass the exact property name.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Bound to the grid; OnRefreshFinishedLoaded refills it in place instead of assigning a
        /// new collection.
        /// </summary>
        private ObservableCollection<ActiveUserView> _userList = new ObservableCollection<ActiveUserView>();
        /// <summary>
        /// Assigning a new collection through this setter would drop the CollectionChanged handler
        /// attached in the constructor, so export-button updates would stop.
        /// </summary>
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
        /// Holds only groups whose role is Common, as filtered in Refresh before the list reaches
        /// the UI thread.
        /// </summary>
        private ObservableCollection<UserGroupWithTasks> _attendanceGroupList = new ObservableCollection<UserGroupWithTasks>();
        public ObservableCollection<UserGroupWithTasks> AttendanceGroupList
        {
            get { return _attendanceGroupList; }
            set
            {
                _attendanceGroupList = value;
                RaisePropertyChanged("AttendanceGroupList");
            }
        }

        /// <summary>
        /// Re-entry guard for Refresh; it is written from worker threads, so its change
        /// notification can fire off the UI thread.
        /// </summary>
        private bool loadingUsers;
        public bool LoadingUsers
        {
            get { return loadingUsers; }
            set
            {
                loadingUsers = value;
                RaisePropertyChanged("LoadingUsers");
            }
        }

        private bool _isFpEnabled;

        public bool IsFpEnabled
        {
            get { return _isFpEnabled; }
            set
            {
                _isFpEnabled = value;
                RaisePropertyChanged("IsFpEnabled");
            }
        }

        private bool _isFaceEnabled;

        public bool IsFaceEnabled
        {
            get { return _isFaceEnabled; }
            set
            {
                _isFaceEnabled = value;
                RaisePropertyChanged("IsFaceEnabled");
            }
        }

        private bool _isIrisEnabled;

        public bool IsIrisEnabled
        {
            get { return _isIrisEnabled; }
            set
            {
                _isIrisEnabled = value;
                RaisePropertyChanged("IsIrisEnabled");
            }
        }

        /// <summary>
        /// True while ExportUsers runs; set and cleared on the worker thread.
        /// </summary>
        private bool exportingUsers;

        public bool ExportingUsers
        {
            get { return exportingUsers; }
            set
            {
                exportingUsers = value;
                RaisePropertyChanged("ExportingUsers");
            }
        }


        /// <summary>
        /// Set in ImportUsers and cleared only by OnUserImportDone.
        /// </summary>
        private bool importingUsers;

        public bool ImportingUsers
        {
            get { return importingUsers; }
            set
            {
                importingUsers = value;
                RaisePropertyChanged("ImportingUsers");
            }
        }

        /// <summary>
        /// The three counters below raise change notification only when the value actually differs.
        /// </summary>
        private int _total;

        public int TotalEnabledUsers
        {
            get { return _total; }
            set
            {
                if (_total != value)
                {
                    _total = value;
                    RaisePropertyChanged("TotalEnabledUsers");
                }
            }
        }

        private int _checkedInCount;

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

        private int _checkedOutCount;

        /// <summary>
        /// Derived value: ProcessUserStats sets it to TotalEnabledUsers minus CheckedInCount.
        /// </summary>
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

        /// <summary>
        /// Stamped when a UserForm is shown and handed to RequestUserLoad when it closes; stays
        /// DateTime.MinValue until a form has opened once.
        /// </summary>
        private DateTime _userFormOpenTime = DateTime.MinValue;

        /// <summary>
        /// Maps status/count pairs onto the counters; for example, Enabled=40 and
        /// EnabledAndCheckedIn=12 give Total 40, CheckedIn 12 and CheckedOut 28. A null list leaves
        /// all counters unchanged, and so does an empty one, because the difference is only
        /// recomputed inside the loop.
        /// </summary>
        private void ProcessUserStats(IList<UserStatusFlagCountpair> list)
        {
            if (list == null)
                return;

            // Can be called from any thread; off the UI thread it queues itself on the dispatcher
            // asynchronously and returns at once.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<IList<UserStatusFlagCountpair>>(ProcessUserStats), list);
                return;
            }

            try
            {
                foreach (UserStatusFlagCountpair pair in list)
                {
                    if (pair.UserStatus == UserStatusFlag.Enabled)
                        TotalEnabledUsers = pair.Count;
                    else if (pair.UserStatus == UserStatusFlag.EnabledAndCheckedIn)
                        CheckedInCount = pair.Count;

                    // Recomputed after every pair, so the final value is correct whichever order
                    // the Enabled and CheckedIn pairs arrive in; pairs with other statuses only
                    // trigger the recompute.
                    CheckedOutCount = TotalEnabledUsers - CheckedInCount;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the control, shows the biometric columns that match the enabled identification
        /// types, and starts the first load in the background.
        /// </summary>
        public ManageUsers()
        {
            InitializeComponent();

            // The XAML binds to this control's own properties, such as UserList, LoadingUsers and
            // the counters.
            DataContext = this;

            // Indexes 9, 10 and 11 refer to grid column positions in the XAML, so reordering those
            // columns requires changing these numbers. Column 10 follows the Face type.
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face) ||
                ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
                ActiveUsersDataGrid.Columns[10].Visibility = Visibility.Visible;
            else
                ActiveUsersDataGrid.Columns[10].Visibility = Visibility.Collapsed;

            // Column 9 follows the Fp type.
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp) ||
                ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
                ActiveUsersDataGrid.Columns[9].Visibility = Visibility.Visible;
            else
                ActiveUsersDataGrid.Columns[9].Visibility = Visibility.Collapsed;

            // Column 11 follows the Iris type.
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris) ||
                ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris))
                ActiveUsersDataGrid.Columns[11].Visibility = Visibility.Visible;
            else
                ActiveUsersDataGrid.Columns[11].Visibility = Visibility.Collapsed;

            // Subscribed before the first Refresh, so filling the list during the first load
            // already enables the export button.
            UserList.CollectionChanged += UserList_CollectionChanged;

            // Refresh makes blocking service calls, so it runs on a worker task to keep the UI
            // responsive.
            Task.Factory.StartNew(Refresh);
        }

        /// <summary>
        /// The catch only covers failure to start the task; errors inside Refresh are logged by
        /// Refresh itself.
        /// </summary>
        public void RefreshOnTabCange()
        {
            try
            {
                Task.Factory.StartNew(Refresh);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Runs on a worker thread. If a service call does not return Ok, its list stays empty, so
        /// the grid and group list are cleared rather than kept. All results are then passed to the
        /// UI thread together.
        /// </summary>
        private void Refresh()
        {
            try
            {
                // This check skips the run when another refresh is still in progress, for example
                // after a quick click on refresh.
                if (LoadingUsers)
                    return;

                LoadingUsers = true;

                List<ActiveUserView> userList = new List<ActiveUserView>();
                NCheckServiceReturnValue<IList<ActiveUserView>> userTask =
                    ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), 5.ToString(CultureInfo.InvariantCulture), -1, -1,
                        "Name", DateTime.MinValue, false);
                if (userTask.Code == ReturnCode.Ok)
                {
                    userTask.ReturnValue.ToList().ForEach(item => userList.Add(item));
                }
                List<UserGroupWithTasks> groupList = new List<UserGroupWithTasks>();
                NCheckServiceReturnValue<IList<UserGroupWithTasks>> userGroupTask =
                    ServiceManager.AdministratorService.GetUserGroupRangeByCustomerId(Settings.Default.CustomerId.ToString(), -1, -1);
                if (userGroupTask.Code == ReturnCode.Ok)
                {
                    userGroupTask.ReturnValue.ToList().ForEach(item => groupList.Add(item));
                }

                NCheckServiceReturnValue<StatusReply> userStat = ServiceManager.AdministratorService.GetUserStats();
                IList<UserStatusFlagCountpair> userStatList = null;
                // Stats are passed on only when the call succeeded and returned counts; otherwise
                // null is passed, and the counters keep their previous values.
                if ((userStat.Code == ReturnCode.Ok) &&
                    (userStat.ReturnValue.UserStats != null))
                {
                    userStatList = userStat.ReturnValue.UserStats;
                }

                // Only groups with the Common role go to AttendanceGroupList.
                OnRefreshFinishedLoaded(userList, groupList.Where(x => x.Role == UserGroupRole.Common).ToList(), userStatList);
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
            finally
            {
                // Cleared even after an exception. Because OnRefreshFinishedLoaded uses the
                // synchronous Dispatcher.Invoke, the flag stays set until the UI update has
                // finished.
                LoadingUsers = false;
            }
        }

        /// <summary>
        /// Replaces the grid and group contents and updates the counters; it must run on the UI
        /// thread because both collections are bound.
        /// </summary>
        private void OnRefreshFinishedLoaded(List<ActiveUserView> userList, List<UserGroupWithTasks> groupList, IList<UserStatusFlagCountpair> userStatList)
        {
            if (!Dispatcher.CheckAccess())
            {
                // schedule this same function to be run on the UI thread
                Dispatcher.Invoke(new Action<List<ActiveUserView>, List<UserGroupWithTasks>,
                        IList<UserStatusFlagCountpair>>(OnRefreshFinishedLoaded),
                    userList,
                    groupList,
                    userStatList);

                return;
            }

            try
            {
                // Clearing and re-adding item by item raises CollectionChanged each time, which
                // keeps BtnExport in step with the count.
                UserList.Clear();
                userList.ForEach(item => UserList.Add(item));

                AttendanceGroupList.Clear();
                groupList.ForEach(item => AttendanceGroupList.Add(item));

                // Already on the UI thread here, so ProcessUserStats runs directly without
                // dispatching again.
                ProcessUserStats(userStatList);
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Export is allowed only while the list has rows; the Clear during a refresh briefly
        /// disables it until rows are added again.
        /// </summary>
        private void UserList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (UserList != null && UserList.Count > 0)
            {
                BtnExport.IsEnabled = true;
            }
            else
            {
                BtnExport.IsEnabled = false;
            }
        }

        private void TxtFilter_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            FilterData();
        }

        private void CboUserGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterData();
        }

        /// <summary>
        /// Setting Filter makes the default view run FilterUser again over every row, which is how
        /// text, property, group and toggle changes take effect. A null view is skipped.
        /// </summary>
        private void FilterData()
        {
            try
            {
                var users = ActiveUsersDataGrid.ItemsSource;
                var view = (CollectionView)CollectionViewSource.GetDefaultView(users);
                if (view != null)
                {
                    bool temp = view.CanSort;
                }

                if (view != null) view.Filter = FilterUser;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// With no group selected in CboUserGroup every user passes; otherwise the user's
        /// UserGroupIds must contain the selected group's id.
        /// </summary>
        private bool FilterByUserGroup(object obj)
        {
            var user = obj as ActiveUserView;
            if (user == null)
                return false;

            var group = CboUserGroup.SelectedItem as UserGroupWithTasks;
            if (group == null)
            {
                return true;
            }
            else
            {
                return user.UserGroupIds.Contains(group.UserGroupId);
            }
        }

        /// <summary>
        /// The checked toggle decides: All passes everyone, In passes online users, Out passes
        /// offline users. A null IsChecked counts as unchecked, and with none checked every row is
        /// hidden.
        /// </summary>
        private bool FilterUserTabItems(object obj)
        {
            var user = obj as ActiveUserView;
            if (user == null)
                return false;

            if (tbtnAll.IsChecked != null)
            {
                if (tbtnAll.IsChecked.Value == true)
                    return true;
            }

            if (tbtnIn.IsChecked != null)
            {
                if (tbtnIn.IsChecked.Value == true)
                    if (user.IsOnline == true)
                        return true;
            }

            if (tbtnOut.IsChecked != null)
            {
                if (tbtnOut.IsChecked.Value == true)
                    if (user.IsOnline == false)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// The text filter applies only when TxtFilter has text; the toggle and group filters
        /// always apply. For string or enum properties, the text must appear in the value, ignoring
        /// case (Tag "LoginName" with text "an" matches "Dan"). For long properties, the trimmed
        /// text must parse and equal the value exactly (" 42 " matches 42, "4x" matches nothing).
        /// For properties of other types, the text is ignored.
        /// </summary>
        private bool FilterUser(object obj)
        {
            bool isFilterTret = true;

            if (string.IsNullOrEmpty(TxtFilter.Text))
                return FilterUserTabItems(obj) && FilterByUserGroup(obj);

            var user = obj;

            if (user == null)
                return false;

            // The selected item must be a ComboBoxItem whose Tag names a public property of the
            // row type.
            var prop = ((ComboBoxItem)CmbProperty.SelectedItem).Tag.ToString();

            _info = user.GetType().GetProperty(prop);

            // An enum type's BaseType is System.Enum, so enum properties are compared through
            // their names, just like strings.
            if (_info.PropertyType == typeof(string) || _info.PropertyType.BaseType == typeof(Enum))
            {
                var value = _info.GetValue(user, null);

                // A null value becomes an empty string, which cannot contain the non-empty filter
                // text, so such rows are hidden.
                string val = value == null ? "" : value.ToString();

                if (val != null) isFilterTret = val.ToUpper().Contains(TxtFilter.Text.ToUpper());
            }
            else if (_info.PropertyType == typeof(long))
            {
                var value = (long)_info.GetValue(user, null);

                try
                {
                    long result = -1;
                    if (long.TryParse(TxtFilter.Text.Trim(), out result))
                    {
                        isFilterTret = value.Equals(result);
                    }
                    else
                    {
                        isFilterTret = false;
                    }
                }
                catch (Exception exception)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                    isFilterTret = false;
                }
            }

            return isFilterTret && FilterUserTabItems(obj) && FilterByUserGroup(obj);
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to find a cell or a column header.
        /// Only a cell opens the editor, so double-clicking a header (for sorting) does not.
        /// </summary>
        private void ActiveUsersListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            var senderControl = (DependencyObject)e.OriginalSource;

            while (senderControl != null &&
                   senderControl is DataGridCell == false &&
                   senderControl is DataGridColumnHeader == false)
            {
                senderControl = VisualTreeHelper.GetParent(senderControl);
            }

            if (senderControl == null)
            {
                return;
            }

            if (senderControl is DataGridCell)
            {
                LoadSelectedUser();
            }
        }

        /// <summary>
        /// Raised by the hosted UserForm when it closes. It restores the list view, discards the
        /// form, reloads the grid, and raises RequestUserLoad with the time the form was opened.
        /// </summary>
        private void CloseCustomDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                docEmployee.Visibility = Visibility.Visible;
                secondPage.Visibility = Visibility.Collapsed;
                // Removing the old form means the next add or edit always hosts a fresh UserForm.
                secondPage.Children.Clear();

                Task.Factory.StartNew(Refresh);

                RequestUserLoad(_userFormOpenTime);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// When user is selected, it sets the editingUser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveUsersListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With exactly one row selected, the edit, delete and block buttons are enabled, and
            // the block button's caption is set from the user's status. ButtonDisable_Click later
            // reads this caption to choose the new status. ButtonDisable_Click also calls this
            // method with null arguments to recompute the buttons.
            try
            {
                if (ActiveUsersDataGrid.SelectedItems.Count == 1)
                {
                    BtnEmployeeEdit.IsEnabled = true;
                    BtnEmployeeDel.IsEnabled = true;
                    BtnEmployeeDisable.IsEnabled = true;

                    FilterGroupBox.Visibility = Visibility.Visible;

                    User user = ActiveUsersDataGrid.SelectedItem as User;
                    if (user != null && user.Status == UserStatus.Active)
                    {
                        // selected user is enabled -> button must be "Block".
                        BtnEmployeeDisable.IsEnabled = true;
                        BtnEmployeeDisable.Content = Res.Block;
                    }
                    else if (user != null && (user.Status == UserStatus.Blocked ||
                                              user.Status == UserStatus.System))
                    {
                        // selected user is blocked -> button must be "Activate".
                        BtnEmployeeDisable.IsEnabled = true;
                        BtnEmployeeDisable.Content = Res.Activate;
                    }
                }
                else
                {
                    // With several rows selected, the buttons keep their earlier state, and only
                    // the most recently added or removed row is remembered.
                    _editingUser = null;
                    if (e != null)
                    {
                        if (e.AddedItems.Count > 0)
                            _editingUser = e.AddedItems[0] as ActiveUserView;
                        else if (e.RemovedItems.Count > 0)
                            _editingUser = e.RemovedItems[0] as ActiveUserView;
                    }
                }

                // With nothing selected, the three action buttons are disabled, whichever branch
                // ran above.
                if (ActiveUsersDataGrid.SelectedItems.Count == 0)
                {
                    BtnEmployeeEdit.IsEnabled = false;
                    BtnEmployeeDel.IsEnabled = false;
                    BtnEmployeeDisable.IsEnabled = false;
                }

                //Reset selection done in grid so that button enable event will not get triggered rendering UI fine
                if (e != null)
                    e.Handled = true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Edit button click event handler.
        /// used to edit an existing user info.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            LoadSelectedUser();
        }

        /// <summary>
        /// Opens the edit form only when exactly one row is selected. If LoadUser returns false,
        /// the form is discarded and a not-connected message is shown. The open time is stamped
        /// only after a successful load.
        /// </summary>
        private async void LoadSelectedUser()
        {
            try
            {
                UserForm userForm = new UserForm();


                if (ActiveUsersDataGrid.SelectedItems.Count == 1)
                {
                    _editingUser = ActiveUsersDataGrid.SelectedItem as User;
                    if (userForm.LoadUser(_editingUser))
                    {
                        _userFormOpenTime = DateTime.Now;

                        // Subscribing before the form is shown ensures that closing it always
                        // routes back through CloseCustomDialog.
                        userForm.CloseDialog += CloseCustomDialog;
                        docEmployee.Visibility = Visibility.Collapsed;
                        secondPage.Visibility = Visibility.Visible;
                        secondPage.Children.Add(userForm);
                    }
                    else
                    {
                        await ShowMessageBox(Res.Error, Res.ServerNotConnected);
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                await ShowMessageBox(Res.Error, Res.ErrorOccurred);
            }

        }

        /// <summary>
        /// Only SelectedItem, the first selected row, is handled even when several rows are
        /// selected. The operator must confirm, and the service call runs on the UI thread.
        /// </summary>
        private async void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ActiveUsersDataGrid.SelectedItems.Count > 0)
                {
                    User user = ActiveUsersDataGrid.SelectedItem as User;
                    if (user != null)
                    {

                        var mdsBtn3 = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = Res.Yes,
                            NegativeButtonText = Res.No,
                            MaximumBodyHeight = 60
                        };

                        var window1 = TreeHelper.TryFindParent<MetroWindow>(this);

                        var result = await DialogManager.ShowMessageAsync(window1,
                        Res.NCheckBioAttendance,
                        string.Format(Res.DoYouWantToDeleteEmployee, user.LoginName),
                        MessageDialogStyle.AffirmativeAndNegative, mdsBtn3);

                        if (result == MessageDialogResult.Negative)
                            return;

                        // Collects the ids to remove from the local list once the service has
                        // reported a successful delete; it holds at most one id here.
                        List<long> uids = new List<long>();
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Deleting user control panel. ID: " + user.UserId);

                        NCheckServiceReturnValueInt ret = ServiceManager.AdministratorService
                            .CustomDeleteUser(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), user.UserId.ToString(CultureInfo.InvariantCulture));

                        if (ret.Code == ReturnCode.Ok) //Delete done success.
                        {
                            var mdsBtn2 = new MetroDialogSettings()
                            {
                                AffirmativeButtonText = Res.OK,
                                MaximumBodyHeight = 60
                            };

                            // The message depends on whether the user is already blocked, so that
                            // a user who is not blocked is asked to block first.
                            if (ret.ReturnValue == -1) //This will occur, if status is set as enable. Delete Cannot be done.
                            {
                                string msg = string.Empty;
                                if (user.Status == UserStatus.Blocked)
                                {
                                    msg = Res.UserCannotBeDeleted;
                                }
                                else
                                {
                                    msg = Res.UserCannotBeDeletedPleaseBlockUser;
                                }

                                await DialogManager.ShowMessageAsync(window1,
                                    Res.NCheckBioAttendance,
                                    msg,
                                    MessageDialogStyle.Affirmative, mdsBtn2);
                            }
                            else if (ret.ReturnValue == 0) //When user is successfully deleted.
                            {
                                uids.Add(user.UserId);

                                // Raised before the row is removed locally below; the row is
                                // removed immediately instead of waiting for a full refresh.
                                RequestUserLoad(DateTime.Now);
                            }
                        }
                        else if (ret.Code == ReturnCode.EndpointNotFound)
                        {
                            await ShowMessageBox(Res.Error, Res.ServerNotConnected);
                        }
                        else
                        {
                            await ShowMessageBox(Res.Error, Res.ErrorOccurred);
                        }

                        foreach (long uid in uids)
                        {
                            var nUser = UserList.Where(x => x.UserId == uid).FirstOrDefault();
                            if (nUser != null)
                            {
                                UserList.Remove(nUser);
                            }
                        }

                        _editingUser = user;
                        uids = null;

                    }

                }

            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                await ShowMessageBox(Res.Error, Res.ErrorOccurred);
            }

        }

        /// <summary>
        /// Applies the status chosen by the button caption to every selected row, one service call
        /// per user. Connection failures are collected and reported after the try block, because
        /// the message dialogs are awaited.
        /// </summary>
        private async void ButtonDisable_Click(object sender, RoutedEventArgs e)
        {
            bool freezed = false;
            bool failed = false;
            try
            {
                if (ActiveUsersDataGrid.SelectedItems.Count > 0)
                {
                    UserStatus status = UserStatus.Active;
                    // A caption equal to Res.Block means block; any other caption means activate.
                    if ((string)BtnEmployeeDisable.Content == Res.Block)
                        status = UserStatus.Blocked;

                    List<User> users = ActiveUsersDataGrid.SelectedItems.Cast<object>()
                        .Select(item => item as User).ToList();
                    foreach (User user in users)
                    {
                        // Sends a copy with the new status and ModifiedDate set to now; the grid
                        // row's own Status is changed only when the call did not report a
                        // connection failure.
                        User sUser = new User()
                        {
                            CreatedDate = user.CreatedDate,
                            CustomerId = user.CustomerId,
                            EmailAddress = user.EmailAddress,
                            FirstName = user.FirstName,
                            LastName = user.LastName,
                            LoginName = user.LoginName,
                            DisablePassword = user.DisablePassword,
                            ModifiedDate = DateTime.Now,
                            Photo = user.Photo,
                            Status = status,
                            UserId = user.UserId
                        };

                        var result = ServiceManager.AdministratorService.ChangeUserBlockedStatus(user.UserId.ToString(CultureInfo.InvariantCulture), sUser);
                        if (result == null || result.Code == ReturnCode.EndpointNotFound)
                        {
                            freezed = true;
                        }
                        else
                        {
                            user.Status = status;
                        }
                    }

                    // The first selected user is remembered as the one last edited.
                    if (users.Count > 0)
                        _editingUser = users[0];
                }

                // Null arguments re-run the button logic so the caption matches the updated
                // status.
                ActiveUsersListView_SelectionChanged(null, null);

                RequestUserLoad(DateTime.Now);
            }
            catch (Exception exception)
            {
                failed = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }

            // Both flags can be set, in which case the two messages are shown one after the other.
            if (freezed)
            {
                await ShowMessageBox(Res.Error, Res.ServerNotConnected);
            }

            if (failed)
            {
                await ShowMessageBox(Res.Error, Res.ErrorOccurred);
            }
        }

        /// <summary>
        /// Add new user to the system.
        /// the user form is shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Refuses to open the form unless StaticData reports a connected client. No user is
            // loaded into the new form, unlike the edit path.
            try
            {
                if (StaticData.Status != ClientStatus.Connected)
                {
                    await ShowMessageBox(Res.Error, Res.ServerNotConnected);
                    return;
                }

                UserForm userForm = new UserForm();
                _userFormOpenTime = DateTime.Now;
                userForm.CloseDialog += CloseCustomDialog;
                docEmployee.Visibility = Visibility.Collapsed;
                secondPage.Visibility = Visibility.Visible;
                secondPage.Children.Add(userForm);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Shows an OK-only dialog on the enclosing MetroWindow; if no such window is found,
        /// nothing is shown and the task completes at once.
        /// </summary>
        private async Task ShowMessageBox(string title, string message)
        {
            var mdsBtn5 = new MetroDialogSettings() { AffirmativeButtonText = Res.OK, MaximumBodyHeight = 60 };

            var window = TreeHelper.TryFindParent<MetroWindow>(this);

            if (null != window)
            {
                await DialogManager.ShowMessageAsync(window, title, message, MessageDialogStyle.Affirmative, mdsBtn5);
            }
        }

        /// <summary>
        /// The three toggles act as a radio group: each click checks its own button, clears the
        /// other two, and re-filters.
        /// </summary>
        private void toggleUsers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnAll.IsChecked = true;
                tbtnIn.IsChecked = false;
                tbtnOut.IsChecked = false;
                FilterData();
            }
            catch (Exception)
            {
            }
        }

        private void togglePresent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnIn.IsChecked = true;
                tbtnAll.IsChecked = false;
                tbtnOut.IsChecked = false;
                FilterData();
            }
            catch (Exception)
            {
            }
        }

        private void toggleAbsent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnOut.IsChecked = true;
                tbtnAll.IsChecked = false;
                tbtnIn.IsChecked = false;
                FilterData();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The catch covers only StartNew's argument check; errors during export are handled inside
        /// ExportUsers.
        /// </summary>
        private void BtnExport_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(ExportUsers);
            }
            catch (ArgumentNullException exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Runs on a worker thread. A cancelled dialog sets isComplete, so no message appears. A
        /// successful run reaches the finally block with isComplete false and shows "done". An
        /// exception shows "failed" and sets isComplete so that finally does not also report
        /// success.
        /// </summary>
        private void ExportUsers()
        {
            bool isComplete = false;
            try
            {
                ExportingUsers = true;

                SaveFileDialog sDialog = new SaveFileDialog();
                sDialog.Filter = "CSV Files (.csv)|*.csv";

                // The save dialog must run on the UI thread, so it is shown through a synchronous
                // Dispatcher.Invoke, which returns its result to the worker.
                bool? show = Dispatcher.Invoke(() => sDialog.ShowDialog(Window.GetWindow(this)));
                if (show != null && show.Value)
                {

                    string filePath = sDialog.FileName;

                    // The empty file is created only so that its creation is logged; the
                    // StreamWriter below opens it with append false, which overwrites any existing
                    // content.
                    if (!File.Exists(filePath))
                    {
                        using (File.Create(filePath))
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format(" Created file at :{0} for user data export", filePath));
                        }
                    }
                    using (StreamWriter file = new StreamWriter(filePath, false, Encoding.UTF8))
                    {
                        // Whole Excel file will be UTF8 due to this BOM line. Else additional conversion of C# UTF16 to UTF 8 will be needed. 20191210
                        byte[] utf8 = new byte[] { 0xEF, 0xBB, 0xBF };
                        file.BaseStream.Write(utf8, 0, utf8.Length);

                        // This header has eleven columns, matching the eleven values of each
                        // content line below.
                        var headerLine = string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8},{9}, {10}",
                                           Res.FirstName, 
                            Res.LastName, Res.LoginName, 
                            Res.EmployeeID, Res.Email, 
                                           Res.CreatedDate,  Res.Password,  
                            Res.Barcode,  
                            Res.RFID,  Res.Photo, Res.FaceImages);

                        file.WriteLine(headerLine);
                        file.Flush();

                        // Deferred query over UserList: only Active users, ordered by first name.
                        // It is enumerated again by the location loop below.
                        var users = UserList.Where(u => u.Status == UserStatus.Active).OrderBy(x => x.FirstName);


                        foreach (var user in users)
                        {
                            string profileImagePath = Path.Combine(Path.Combine(new[] { Path.GetDirectoryName(sDialog.FileName) }),
                                $"{user.LoginName}.jpg");
                            // The full user is fetched one at a time because the photo bytes come
                            // from this call.
                            NCheckServiceReturnValue<User> ret = ServiceManager.AdministratorService.GetUser(user.UserId.ToString(CultureInfo.InvariantCulture));
                            if (ret == null || ret.Code == ReturnCode.EndpointNotFound || ret.ReturnValue == null)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogError($"Downloading user to export profile image failed. Login name: [{user.LoginName}]");
                            }
                            else
                            {
                                try
                                {
                                    if (ret.ReturnValue.Photo != null && ret.ReturnValue.Photo.Length != 0)
                                    {
                                        NImage.FromMemory(ret.ReturnValue.Photo)
                                            .Save(profileImagePath);
                                    }
                                    else
                                    {
                                        // An empty path leaves the Photo column blank when the
                                        // user has no photo.
                                        profileImagePath = string.Empty;
                                    }
                                }
                                catch (Exception)
                                {
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogError($"Export profile image failed. Login name: [{user.LoginName}]");
                                    profileImagePath = string.Empty;
                                }

                            }

                            // The password, barcode, RFID and face columns are written empty, and
                            // StringField1 goes under the EmployeeID header. Values are not
                            // quoted.
                            var contentLine = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                                user.FirstName, user.LastName, user.LoginName,
                                user.StringField1, user.EmailAddress,
                                user.CreatedDate, string.Empty, string.Empty, string.Empty, profileImagePath, string.Empty);

                            file.WriteLine(contentLine);
                            file.Flush();
                        }
                        // A line holding "#" separates the user section from the location section
                        // that follows.
                        file.WriteLine("#");
                        {
                            //User location data export part. Intentionally put in this export section.
                            string headerLocation = Res.strLocations;
                            file.WriteLine(headerLocation);
                            file.Flush();
                            foreach (var user in users)
                            {
                                // One location request is made per exported user.
                                NCheckServiceReturnValue<List<GeoLocation>> locationRet = ServiceManager.AdministratorService
                                    .LoadRestrictedLocations(Settings.Default.CustomerId, -1, user.UserId);

                                if (locationRet != null && locationRet.Code == ReturnCode.Ok && locationRet.ReturnValue != null)
                                {
                                    foreach (GeoLocation locData in locationRet.ReturnValue)
                                    {
                                        // The address is quoted because it may contain commas, and
                                        // the invariant culture keeps a decimal point in Lat, Lon
                                        // and the radius, so the values do not split into extra
                                        // columns.
                                        var locationStatus = string.Format(CultureInfo.InvariantCulture, "{0},\"{1}\",{2},{3},{4},{5},{6}",
                                        user.LoginName,
                                        locData.Address, locData.Lat, locData.Lon, locData.Description, locData.RestrictedRadius, locData.AllowBypass);


                                        file.WriteLine(locationStatus);
                                        file.Flush();
                                    }
                                }
                            }
                        }
                    }
                } else
                {
                    // Dialog cancelled: no file is written and no completion message is shown.
                    isComplete = true;
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                isComplete = true;
                // Reports the failure here; isComplete stops the finally block from also reporting
                // success.
                OnExportDone(true);
            }
            finally
            {
                ExportingUsers = false;

                if (!isComplete)
                    OnExportDone(false);
            }
        }

        /// <summary>
        /// Called from the export worker; it re-posts itself to the UI thread with BeginInvoke,
        /// then shows either the done or the failed message.
        /// </summary>
        private async void OnExportDone(bool hasError)
        {
            if (!CheckAccess())
            {
                var result = Dispatcher.BeginInvoke(new Action<bool>(OnExportDone), hasError);
                return;
            }

            try
            {
                string message = Res.ExportDone;
                if (hasError)
                    message = Res.ExportFailed;

                var mdsBtn3 = new MetroDialogSettings()
                {
                    AffirmativeButtonText = Res.OK,
                    MaximumBodyHeight = 60
                };

                await DialogManager.ShowMessageAsync(TreeHelper.TryFindParent<MetroWindow>(this),
                   Res.NCheckBioAttendance, message,
                   MessageDialogStyle.Affirmative, mdsBtn3);
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }
        
        private void BtnImport_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(ImportUsers);
            }
            catch (ArgumentNullException exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Sets the busy flag and raises RequestUserImport synchronously on the worker thread, so
        /// the handler runs off the UI thread. Invoking a null handler throws inside the task, and
        /// in that case ImportingUsers stays set.
        /// </summary>
        private void ImportUsers()
        {
            ImportingUsers = true;
            Action handler = RequestUserImport;
            handler.Invoke();
            return;
        }

        /// <summary>
        /// Clears the busy flag set by ImportUsers; the import handler calls this when it has
        /// finished.
        /// </summary>
        public async void OnUserImportDone()
        {
            ImportingUsers = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TxtFilter.Focus();
            // The first-user wizard opens the user form, with its enrolment, once.
            if (ShowEnrollWindow)
            {
                // Cleared before the form opens, so a later Loaded event, such as when the tab is
                // shown again, does not open it a second time.
                ShowEnrollWindow = false;
                ButtonAdd_Click(this, e);
            }
        }

        /// <summary>
        /// Manual reload; if a refresh is already running, the new one returns at once.
        /// </summary>
        private void BtnUserRefresh_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(Refresh);
        }
    }
}
