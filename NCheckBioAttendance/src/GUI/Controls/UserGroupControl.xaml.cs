/*
 * Manages attendance user groups for the configured customer. It loads users, groups, tasks and
 * the restrict-to-one-group setting from the administrator service on a background task, then
 * moves to the UI thread and refills the bound collections in place. Selecting a group recounts
 * its members and rebuilds the member grid. Clicking a member's check box sends one attach or
 * detach request in the background and then patches the affected user entries. Add and edit swap
 * the main grid for a hosted UserGroupForm, whose close events restore the grid and reload. Export
 * writes groups, memberships and restricted locations to a sectioned CSV file, while import and
 * user refreshes are passed to listeners of the two Action events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualBasic;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NCheckBioAttendance.GUI.Forms;
using NCheckBioAttendance.Properties;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using Module.Utility.Resources;
using Module.Utility.Util;
using Resources = Module.Utility.Resources.Resources;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;
using MessageDialogStyle = MahApps.Metro.Controls.Dialogs.MessageDialogStyle;

namespace NCheckBioAttendance.GUI.Controls
{

    public partial class UserGroupControl : UserControl, INotifyPropertyChanged
    {
        #region member fields
        private int selectedindex = -1;
        /// <summary>
        /// Local copy of the stored restrict-to-one-group setting. OnRetriveUserGroups fills it,
        /// the check box changes it, and OnUpdateUserGroups sends it as "True" or "False" with
        /// every attach request.
        /// </summary>
        private bool _IsGroupAssignmentRestricted;
        #endregion

        #region events
        /// <summary>
        /// Raised after a group deletion and after every membership update, with no null check, so
        /// the owner must subscribe before those actions can run.
        /// </summary>
        public event Action RequestUserUpdate;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from both the UI thread and the background loader, so bound scalar properties
        /// such as IsLoadingUserGroups change from either thread.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Holds only the groups whose Role is Common, taken from GroupList on each load. Its count
        /// enables export and decides whether delete is allowed.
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
        /// Every group returned for the customer. It is cleared and refilled in place, so existing
        /// bindings keep the same collection instance.
        /// </summary>
        private ObservableCollection<UserGroupWithTasks> _groupList = new ObservableCollection<UserGroupWithTasks>();
        public ObservableCollection<UserGroupWithTasks> GroupList
        {
            get { return _groupList; }
            set
            {
                _groupList = value;
                RaisePropertyChanged("GroupList");
            }
        }

        /// <summary>
        /// Tasks attached to the customer, refilled on each load.
        /// </summary>
        private ObservableCollection<TaskWithGroups> _taskList = new ObservableCollection<TaskWithGroups>();
        public ObservableCollection<TaskWithGroups> TaskList
        {
            get { return _taskList; }
            set
            {
                _taskList = value;
                RaisePropertyChanged("TaskList");
            }
        }

        /// <summary>
        /// Busy flag that also works as a guard: OnRetriveUserGroups returns at once while it is
        /// true. This includes the whole time BtnExport_Click holds it during an export.
        /// </summary>
        private bool _isLoadingUserGroups;
        public bool IsLoadingUserGroups
        {
            get { return _isLoadingUserGroups; }
            set
            {
                _isLoadingUserGroups = value;
                RaisePropertyChanged("IsLoadingUserGroups");
            }
        }

        /// <summary>
        /// All users returned with their group membership. After a membership change, the matching
        /// entries are patched in place rather than reloaded.
        /// </summary>
        private ObservableCollection<ActiveUserView> _userGroupUserList = new ObservableCollection<ActiveUserView>();
        public ObservableCollection<ActiveUserView> UserGroupUserList
        {
            get { return _userGroupUserList; }
            set
            {
                _userGroupUserList = value;
                RaisePropertyChanged("UserGroupUserList");
            }
        }

        /// <summary>
        /// Set when any of the three required service calls in OnRetriveUserGroups fails; the
        /// finally block there then fills ErrorMessage.
        /// </summary>
        private bool _hasError;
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

        #endregion public properties
        /// <summary>
        /// DataContext is the control itself, so the XAML binds straight to the properties above.
        /// </summary>
        public UserGroupControl()
        {
            InitializeComponent();
            DataContext = this;
            GroupUsersDataGrid.SelectionChanged += GroupUsersDataGrid_SelectionChanged;
            AttendanceGroupList.CollectionChanged += AttendanceGroupList_CollectionChanged;
            // Called once by hand with null arguments so the export button starts disabled while
            // the list is still empty.
            AttendanceGroupList_CollectionChanged(null, null);
            // Loading runs on a thread-pool thread because the service calls are synchronous;
            // results come back through OnRetriveUserGroupsFinished.
            Task.Factory.StartNew(() => OnRetriveUserGroups());            
        }

        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() => OnRetriveUserGroups());            
        }

        /// <summary>
        /// Runs on a background thread. The three required service calls go in the order users,
        /// groups, tasks. The first one that does not return Ok sets HasError and stops the load,
        /// leaving the bound collections as they were.
        /// </summary>
        private void OnRetriveUserGroups()
        {
            try
            {
                // A refresh requested while another is in progress returns immediately.
                if (IsLoadingUserGroups)
                {
                    return;
                }

                HasError = false;
                ErrorMessage = String.Empty;
                IsLoadingUserGroups= true;

                var userList = new List<ActiveUserView>();
                var userReturnValue = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), "5", -1, -1, SortField.Name, DateTime.MinValue, false, false);
                if (userReturnValue.Code == ReturnCode.Ok)
                {
                    userReturnValue.ReturnValue.ToList().ForEach(item => userList.Add(item));
                }
                else
                {
                    HasError = true;
                    return;
                }                
                var returnValue = ServiceManager.AdministratorService.GetUserGroupRangeByCustomerId(Settings.Default.CustomerId.ToString(), -1, -1);
                if (returnValue.Code != ReturnCode.Ok)
                {
                    HasError = true;
                    return;
                }
                var taskList = new List<TaskWithGroups>();
                var taskReturnValue = ServiceManager.AdministratorService.GetAttachedTasksFromCustomer(Settings.Default.CustomerId.ToString());
                if (taskReturnValue.Code == ReturnCode.Ok)
                {
                    taskReturnValue.ReturnValue.ToList().ForEach(item => taskList.Add(item));
                }
                else
                {
                    HasError = true;
                    return;
                }

                // This setting is optional. A failed or empty lookup leaves
                // _IsGroupAssignmentRestricted at its previous value and does not set HasError,
                // while an unparsable value makes TryParse write false.
                var settingReturn = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", String.Empty, SettingsEnum.RESTRICTUSERGROUPSTOONE.ToString());
                if (settingReturn.Code == ReturnCode.Ok && settingReturn.ReturnValue != null && settingReturn.ReturnValue.Count > 0)
                {
                    Boolean.TryParse(settingReturn.ReturnValue[0].SettingsValue, out _IsGroupAssignmentRestricted);
                }
                // The collections are only touched inside this call, which moves itself to the UI
                // thread.
                OnRetriveUserGroupsFinished(returnValue.ReturnValue.ToList(), userList, taskList);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit path, including the early returns. The busy flag is therefore
                // always cleared, and a failed load shows the RefreshFilters text.
                IsLoadingUserGroups = false;
                if(HasError)
                {
                    ErrorMessage = Module.Utility.Resources.Resources.RefreshFilters;
                }
            }
        }

        /// <summary>
        /// Called from the loader thread. When not on the UI thread, it re-posts itself through
        /// Dispatcher.BeginInvoke with the same three lists and returns, so the body always runs on
        /// the dispatcher.
        /// </summary>
        private void OnRetriveUserGroupsFinished(List<UserGroupWithTasks> retVal, List<ActiveUserView> userList, List<TaskWithGroups> taskList)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<List<UserGroupWithTasks>, List<ActiveUserView>, List<TaskWithGroups>>(OnRetriveUserGroupsFinished), retVal, userList, taskList);
                return;
            }

            try
            {
                // Clear-and-add keeps the collection instances the grids are bound to. Assigning
                // new collections would also leave the constructor's CollectionChanged handler on
                // the old AttendanceGroupList.
                UserGroupUserList.Clear();
                userList.ForEach(item => UserGroupUserList.Add(item));
                GroupList.Clear();
                retVal.ForEach(item => GroupList.Add(item));
                AttendanceGroupList.Clear();
                // Each add raises CollectionChanged, which re-evaluates the export button.
                GroupList.Where(a => (a.Role == UserGroupRole.Common)).ToList().ForEach(item => AttendanceGroupList.Add(item));
                TaskList.Clear();
                taskList.ForEach(item => TaskList.Add(item));
                // RefreshButtons selects row 0 when nothing is selected. That also fires the
                // selection handler, which recounts the group's members.
                RefreshButtons();
                ShowSettings();
            }
            catch (System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
            }
        }

        /// <summary>
        /// Public entry point for the host to reload the data; the loader's own guard drops the
        /// call if a load is already running.
        /// </summary>
        public void RefreshOnTabCange()
        {
            try
            {
                Task.Factory.StartNew(() => OnRetriveUserGroups());
            }
            catch (System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Moves to the UI thread in the same way as the other UI helpers.
        /// </summary>
        private void ShowSettings()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(ShowSettings));
                return;
            }

            // On the first call no handler is attached yet, so loading the stored value does not
            // write it back through UpdateSettings.
            RestrictMultipleCheckBox.IsChecked = _IsGroupAssignmentRestricted;

            try
            {
                // Removing before adding keeps exactly one subscription to each event, however
                // many reloads call this method.
                RestrictMultipleCheckBox.Checked -= RestrictMultipleCheckBox_OnChecked;
                RestrictMultipleCheckBox.Unchecked -= RestrictMultipleCheckBox_OnChecked;
                RestrictMultipleCheckBox.Checked += RestrictMultipleCheckBox_OnChecked;
                RestrictMultipleCheckBox.Unchecked += RestrictMultipleCheckBox_OnChecked;
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// SelectionChanged is a bubbling routed event. Marking it handled keeps selection in the
        /// member grid from reaching enclosing selectors.
        /// </summary>
        private void GroupUsersDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Export is enabled only when at least one Common group exists. For example, a load with
        /// two Common groups turns the button on, and clearing the list turns it off.
        /// </summary>
        private void AttendanceGroupList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (AttendanceGroupList != null && AttendanceGroupList.Count > 0)
            {
                BtnExport.IsEnabled = true;
            }
            else
            {
                BtnExport.IsEnabled = false;
            }

        }

        #region Filter Client

        private void FilterClientText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The default view is shared with the grid, so setting its Filter changes what the
                // grid shows.
                var view = CollectionViewSource.GetDefaultView(UserGroupDataGrid.ItemsSource);
                if (view != null)
                {
                    // When the filter is cleared and nothing is selected, the first row is
                    // selected again so the member pane has a group.
                    if (string.IsNullOrEmpty(FilterClientText.Text.Trim()) && UserGroupDataGrid.SelectedItem == null && UserGroupDataGrid.Items.Count > 0)
                    {
                        UserGroupDataGrid.SelectedIndex = 0;
                    }
                    // Assigning null and then FilterItems makes the view check every item against
                    // the new text.
                    view.Filter = null;
                    view.Filter = FilterItems;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Does a case-insensitive substring match on Name. With filter "day", a group named
        /// "Weekday Staff" passes because "weekday staff" contains "day". Blank or whitespace text
        /// passes every group. Non-group items, and any exception such as one from a null Name,
        /// give false.
        /// </summary>
        private Boolean FilterItems(object obj)
        {
            try
            {
                var item = obj as UserGroupWithTasks;
                if (item == null)
                {
                    return false;
                }

                var filter = FilterClientText.Text;
                if (filter.Trim().Length == 0)
                {
                    return true;
                }


                if (item.Name.ToLower().Contains(filter.ToLower()))
                {
                    return true;
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

       #endregion

        /// <summary>
        /// Walks up from the clicked element until it finds a cell or a column header.
        /// Double-clicking a header does not open the editor; only a cell opens it, for the
        /// selected group.
        /// </summary>
        private void UserGroupDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = (DependencyObject)e.OriginalSource;

            while (obj != null && !(obj is DataGridCell) && !(obj is System.Windows.Controls.Primitives.DataGridColumnHeader))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj == null)  return ;

            if (obj is DataGridCell)
            {
                ButtonEdit_Click(null, null);
            }
        }

        /// <summary>
        /// Opens an empty UserGroupForm in place of the main grid. Both form events lead back to
        /// CloseGroupDialog, and the update event also reloads.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            var screen = new UserGroupForm();
            screen.CloseDialog += CloseGroupDialog;
            screen.UpdateAndCloseDialog += UpdateCloseGroupDialog;
            MainGrid.Visibility = System.Windows.Visibility.Hidden;
            secondPage.Visibility = System.Windows.Visibility.Visible;
            secondPage.Children.Add( screen);
            selectedindex = UserGroupDataGrid.Items.Count;
        }
         
        /// <summary>
        /// Does nothing without a selected group; otherwise it opens the form preloaded with that
        /// group.
        /// </summary>
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {                
            var  selectedUserGroup = UserGroupDataGrid.SelectedItem as UserGroupWithTasks;
            if (selectedUserGroup == null) 
            {
                return;
            }
            selectedindex = UserGroupDataGrid.SelectedIndex;
            var screen = new UserGroupForm();
            screen.SetUserGroup(selectedUserGroup);
            screen.CloseDialog += CloseGroupDialog;
            screen.UpdateAndCloseDialog += UpdateCloseGroupDialog;

            MainGrid.Visibility = System.Windows.Visibility.Hidden;
            secondPage.Visibility = System.Windows.Visibility.Visible;
            secondPage.Children.Add(screen);

        }


        /// <summary>
        /// Asks for confirmation, then deletes through the service on the UI thread. An unreachable
        /// server and other failures get different messages. Whatever the outcome, it then reloads
        /// and asks the owner to refresh users.
        /// </summary>
        private async void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedUserGroup = UserGroupDataGrid.SelectedItem as UserGroupWithTasks;

                if (selectedUserGroup == null) 
                {
                    return;
                }


                var settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = Module.Utility.Resources.Resources.Yes,
                        NegativeButtonText = Module.Utility.Resources.Resources.No,

                        MaximumBodyHeight = 60
                    };
                var result =
                    await
                    DialogManager.ShowMessageAsync(TreeHelper.TryFindParent<MetroWindow>(this), Module.Utility.Resources.Resources.NCheckBioAttendance, 
                    Module.Utility.Resources.Resources.DoYouWantToDeleteTheUserGroup, MessageDialogStyle.AffirmativeAndNegative, settings);

                // Any result other than Negative goes on to the delete.
                if (result == MessageDialogResult.Negative) return;
                var deleteVal = ServiceManager.AdministratorService.DeleteUserGroup(selectedUserGroup.UserGroupId.ToString());

                if (deleteVal.Code == ReturnCode.EndpointNotFound)
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.CannotConnectToServer);
                else if (deleteVal.Code != ReturnCode.Ok)
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.FailedToDeleteUserGroup);
                // The reload runs even after a failed delete, so the grid matches the server.
                Task.Factory.StartNew(() => OnRetriveUserGroups());
                RequestUserUpdate();

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
            }
            
        }

        /// <summary>
        /// Used when the form has saved changes: the page is closed first, then the data is
        /// reloaded in the background.
        /// </summary>
        private void UpdateCloseGroupDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseGroupDialog(sender, e);
                Task.Factory.StartNew(() => OnRetriveUserGroups());
            }
            catch(Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Clearing secondPage drops the form instance, so the next add or edit starts with a fresh
        /// one.
        /// </summary>
        private void CloseGroupDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                MainGrid.Visibility = System.Windows.Visibility.Visible;
                secondPage.Visibility = System.Windows.Visibility.Hidden;
                secondPage.Children.Clear();
                RefreshButtons();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #region Filter Users

        /// <summary>
        /// Uses the same null-then-assign refresh as the group filter, applied to the member grid.
        /// </summary>
        private void FilterUserGroupUserText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var view = CollectionViewSource.GetDefaultView(GroupUsersDataGrid.ItemsSource);
                if (view != null)
                {
                    view.Filter = null;
                    view.Filter = FilterUserItems;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Matches the text case-insensitively against LoginName or Name. Blank text shows every
        /// user, and non-user items are hidden.
        /// </summary>
        private Boolean FilterUserItems(object obj)
        {
            var item = obj as ActiveUserView;
            if (item == null)
            {
                return false;
            }

            var filter = FilterUserGroupUsers.Text;
            if (filter.Trim().Length == 0)
            {
                return true;
            }


            // For example, filter "ann" matches a login "jann" or a name "Ann Lee".
            if ((item.LoginName).ToLower().Contains(filter.ToLower()) ||
                item.Name.ToLower().Contains(filter.ToLower()))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Mouse handler on a member's check box. It finds the row, toggles the box itself and
        /// marks the event handled so the default toggle does not flip it back. It then sends one
        /// attach or detach for the selected group.
        /// </summary>
        private void OnUserGroupChecked(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = sender as FrameworkElement;
            // Climbs the visual tree to the DataGridRow holding the check box; if none is found,
            // only e.Handled is set.
            while (parent != null && parent.GetType() != typeof(DataGridRow))
            {
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }
            var row = (DataGridRow)parent;

            if (row != null)
            {
                var selectedUser = row.Item as ActiveUserView;
                // This assumes a group is selected in the left grid. RefreshButtons selects row 0
                // whenever there are groups, but if the group list is empty, details is null and
                // the click is ignored.
                var details = UserGroupDataGrid.SelectedItem as UserGroupWithTasks;
                if (details == null)
                {
                    e.Handled = true;
                    return;
                }
                var updateStruct = new UpdateUserGroupStruct
                {
                    GroupId = details.UserGroupId,
                    GroupName = details.Name
                };
                var usersToBeAdded = new List<long>();
                var usersToBeRemoved = new List<long>();
                var check = sender as CheckBox;

                if (check != null)
                {
                    // A null IsChecked (indeterminate) toggles nothing, but an update with two
                    // empty lists is still sent.
                    if (check.IsChecked != null)
                    {
                        // Example: a checked box for user 42 becomes unchecked and 42 goes into
                        // the detach list; an unchecked one becomes checked and 42 goes into the
                        // attach list.
                        if (check.IsChecked.Value)
                        {
                            check.IsChecked = false;
                            usersToBeRemoved.Add(selectedUser.UserId);
                        }
                        else
                        {
                            check.IsChecked = true;
                            usersToBeAdded.Add(selectedUser.UserId);
                        }
                    }

                }
                updateStruct.AttachUserIds = usersToBeAdded;
                updateStruct.DettachUserIds = usersToBeRemoved;
                var list = new List<UpdateUserGroupStruct>();
                list.Add(updateStruct);
                // Hands off to a background task so the UI stays responsive during the service
                // calls.
                UpdateUserGroups(list);
            }
            e.Handled = true;
        }

        #region Update user groups
        private void UpdateUserGroups(List<UpdateUserGroupStruct> list)
        {
            Task.Factory.StartNew(() => OnUpdateUserGroups(list));
        }

        /// <summary>
        /// Runs on a thread-pool thread.
        /// </summary>
        private void OnUpdateUserGroups(List<UpdateUserGroupStruct> list)
        {
            bool updateFailed = false;
            // Captured before the service calls and passed on to OnUpdateUserGroupsFinished. There
            // it goes to the user query in place of the DateTime.MinValue used by the full load.
            DateTime lastUpdated = DateTime.Now;
            foreach (var item in list)
            {
                // Both calls are made for every item, even when one list is empty. The restriction
                // flag is sent as its bool string. A failure in either call marks the whole batch
                // failed, but later items are still processed.
                var attachVal = ServiceManager.AdministratorService.AttachUsersToUserGroupFlagged(item.GroupId.ToString(), _IsGroupAssignmentRestricted.ToString(), item.AttachUserIds);
                var detachVal = ServiceManager.AdministratorService.DetachUsersFromUserGroup(item.GroupId.ToString(), item.DettachUserIds);

                if (attachVal.Code != ReturnCode.Ok || detachVal.Code != ReturnCode.Ok)
                {
                    updateFailed = true;
                }
            }

                      
            OnUpdateUserGroupsFinished(updateFailed, list, lastUpdated);          

        }
        /// <summary>
        /// Declared async void so it can await the message dialog; it re-posts itself to the UI
        /// thread first.
        /// </summary>
        private async void OnUpdateUserGroupsFinished(Boolean updateFailed, List<UpdateUserGroupStruct> list, DateTime lastUpdated)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<Boolean, List<UpdateUserGroupStruct>, DateTime>(OnUpdateUserGroupsFinished), updateFailed, list, lastUpdated);
                return;
            }
            
            if (updateFailed)
            {
                // After a failure, the full data set is reloaded so the check boxes show the
                // server state.
                await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.OperationFailed);

               Task.Factory.StartNew(() => OnRetriveUserGroups());
            }
            else
            {
                var userList = new List<ActiveUserView>();

                // On success, only existing entries are patched: group ids, group names and shift
                // names are copied onto the entry with the matching UserId. Returned users not
                // already in the list are ignored. This call runs on the UI thread.
                var userReturnValue = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), "5", -1, -1, SortField.Name, lastUpdated, false, false);
                if (userReturnValue.Code == ReturnCode.Ok)
                {
                    foreach(var user in userReturnValue.ReturnValue)
                    {
                        var existingUser = UserGroupUserList.FirstOrDefault(x => x.UserId == user.UserId);
                        if(existingUser != null)
                        {
                            existingUser.UserGroupIds = user.UserGroupIds;
                            existingUser.UserGroupNames = user.UserGroupNames;
                            existingUser.ShiftNames = user.ShiftNames;
                        }
                    }
                }
            }

            // Raised on both paths: after the failure dialog has closed, or after patching.
            RequestUserUpdate();
        }

        #endregion

        /// <summary>
        /// Public callback for the owner. It moves to the UI thread and recounts the selected
        /// group's members.
        /// </summary>
        public void OnUserUpdateEnded()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(OnUserUpdateEnded));
                return;
            }

            UpdateSelecteduserCount();
        }

        /// <summary>
        /// Counts the same way as the selection handler, without rebuilding the member grid.
        /// </summary>
        private void UpdateSelecteduserCount()
        {
            try
            {
                if (UserGroupDataGrid.SelectedIndex != -1)
                {                                      
                    var userGroup = UserGroupDataGrid.SelectedItem as UserGroupWithTasks;
                    if (userGroup != null && UserGroupUserList != null)
                    {
                        int total = 0;
                        foreach(var user in UserGroupUserList)
                        {
                            // CurrentGroupId is written on each user before that user's
                            // IsInCurrentGroup is read. For example, 3 of 10 users reporting
                            // membership gives a total of 3.
                            user.CurrentGroupId = userGroup.UserGroupId;
                            if (user.IsInCurrentGroup)
                            {
                                total++;
                            }
                        }
                        ShowUserCount(total);
                    }
                }

            }
            catch (System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
            }
        }

        /// <summary>
        /// Recounts the selected group's members. It then rebuilds the member grid's view so every
        /// row is rendered again for the new group, while keeping the current sort order.
        /// </summary>
        private void UserGroupDataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RefreshButtons();
                if (UserGroupDataGrid.SelectedIndex != -1)
                {
                    var userGroup = UserGroupDataGrid.SelectedItem as UserGroupWithTasks;
                    if (userGroup != null && UserGroupUserList != null)
                    {
                        int total = 0;
                        foreach (var user in UserGroupUserList)                        
                        {
                            user.CurrentGroupId = userGroup.UserGroupId;
                            if (user.IsInCurrentGroup)
                            {
                                total++;
                            }
                        }
                        ShowUserCount(total);
                    }


                    // Sort descriptions are copied before ItemsSource is reset, because the new
                    // default view starts without any.
                    var sortList = new SortDescriptionCollection();
                    var view1 = (CollectionView)CollectionViewSource.GetDefaultView(GroupUsersDataGrid.ItemsSource);
                    if (view1 != null)
                    {
                        if (view1.CanSort)
                        {
                            // Keep the current sorting of the group users grid
                            foreach (var aSortDescription in view1.SortDescriptions)
                            {
                                sortList.Add(new SortDescription(aSortDescription.PropertyName, aSortDescription.Direction));
                            }
                        }
                    }

                    // Fall back to the first column when no sorting is set
                    if (sortList.Count == 0)
                    {
                        // First() throws if the grid has no columns; the catch below logs it.
                        var aColumn = GroupUsersDataGrid.Columns.First();
                        aColumn.SortDirection = ListSortDirection.Ascending;

                        sortList.Add(new SortDescription(aColumn.SortMemberPath, ListSortDirection.Descending));
                    }

                    // Let us create a new source
                    GroupUsersDataGrid.ItemsSource = null;
                    // Setting null first forces a new view and regenerated rows. Assigning the
                    // same collection instance again would not count as a change.
                    GroupUsersDataGrid.ItemsSource = UserGroupUserList;

                    // Reapply the sorting to the new view
                    var view2 = (CollectionView)CollectionViewSource.GetDefaultView(GroupUsersDataGrid.ItemsSource);

                    if (view2 != null && view2.CanSort && sortList.Count > 0)
                    {
                        foreach (var aSortDescription in sortList)
                        {
                            view2.SortDescriptions.Add(new SortDescription(aSortDescription.PropertyName, aSortDescription.Direction));
                        }
                    }
                }

            }            
            catch (System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
            }

            // Marked handled so the selection event does not bubble to enclosing selectors.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Chooses one of three texts: below 1 uses ZeroUsersSelected, exactly 1 formats
        /// OneUserSelected, and anything else formats NUsersSelected with the count, so 4 gives the
        /// plural text filled with 4.
        /// </summary>
        private void ShowUserCount(int count)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<int>(ShowUserCount), count);
                return;
            }
            if (count < 1)
            {
                TextBlockTotalUsers.Text = Module.Utility.Resources.Resources.ZeroUsersSelected;
            }
            else if (count == 1)
            {
                TextBlockTotalUsers.Text = String.Format(Module.Utility.Resources.Resources.OneUserSelected, count);
            }

            else
            {
                TextBlockTotalUsers.Text = String.Format(Module.Utility.Resources.Resources.NUsersSelected, count);
            }
        }

        /// <summary>
        /// Edit is enabled exactly when a group is selected, and Add is enabled along with it.
        /// </summary>
        private void RefreshButtons()
        {            
            try
            {               

                if (UserGroupDataGrid.SelectedItems.Count > 0)
                {
                    BtnAdd.IsEnabled = true;
                    BtnEdit.IsEnabled = true;
                } 
                else
                {
                    BtnEdit.IsEnabled = false;
                }

                if (UserGroupDataGrid.Items.Count > 0 && UserGroupDataGrid.SelectedIndex == -1 )
                {
                    // Setting SelectedIndex raises the grid's selection handler, which calls this
                    // method again. By then a row is selected, so the nesting stops after one
                    // level.
                    UserGroupDataGrid.SelectedIndex = 0;
                }

                // Delete needs a selection and more than one Common group, so the last attendance
                // group cannot be removed. With a single Common group, the button is disabled.
                BtnDelete.IsEnabled = UserGroupDataGrid.SelectedItems.Count > 0 && AttendanceGroupList.Count > 1;
            }
            catch(System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error", ex);
            }
        }
        
        /// <summary>
        /// Shows an OK-only Metro dialog on the hosting MetroWindow. When the control is not inside
        /// one, nothing is shown and the task completes at once.
        /// </summary>
        private async Task ShowMessageBox(string title, string message)
        {
            var settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                        MaximumBodyHeight = 60
                        
                    };
            var instance = TreeHelper.TryFindParent<MetroWindow>(this);
            if (instance != null)
            {
                await
                DialogManager.ShowMessageAsync(instance, title, message, MessageDialogStyle.Affirmative, settings);
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked. A null state counts as false, and the new value is
        /// saved right away.
        /// </summary>
        private void RestrictMultipleCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _IsGroupAssignmentRestricted = RestrictMultipleCheckBox.IsChecked ?? false;
            UpdateSettings();
        }

        /// <summary>
        /// Saves one DbSetting under the restrict key. bool.ToString gives "True" or "False", which
        /// Boolean.TryParse in OnRetriveUserGroups reads back. A failed save shows a message but
        /// keeps the local value.
        /// </summary>
        private async void UpdateSettings()
        {
            try
            {
                var dbSettingsList = new List<DbSetting>();

                var setting = new DbSetting
                {
                    CustomerId = Settings.Default.CustomerId,
                    SettingsKey = SettingsEnum.RESTRICTUSERGROUPSTOONE.ToString(),
                    SettingsValue = _IsGroupAssignmentRestricted.ToString(),
                    LastUpdatedDate = DateTime.Now
                };

                dbSettingsList.Add(setting);

                var update = ServiceManager.AdministratorService.SetSettings(dbSettingsList);

                if (update.Code != ReturnCode.Ok)
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SaveSettingsFailed);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #region Export CSV

        /// <summary>
        /// Writes a three-section CSV: Common groups with descriptions, then a "#" line followed by
        /// each group's login names, then a "##" line followed by each group's restricted
        /// locations. IsLoadingUserGroups is held for the whole export, and its service calls run
        /// on the UI thread.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsLoadingUserGroups = true;

                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "CSV Files (.csv)|*.csv";

                bool? result = dlg.ShowDialog();

                // Process save file dialog box results 
                if (result.HasValue && result.Value)
                {
                    // Save document 
                    string filename = dlg.FileName;

                    // File.Create makes an empty file, and the using block closes it at once,
                    // before StreamWriter opens it.
                    if (!File.Exists(filename))
                    {
                        using (File.Create(filename))
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format(" Created file at :{0} for user group data export", filename));
                        }
                    }

                    // With append set to false, an existing file is truncated.
                    using (var writer = new StreamWriter(filename, false))
                    {
                        //UTF-8 byte order mark
                        byte[] preamble = { 0xEF, 0xBB, 0xBF };
                        // Written to the base stream before any text is buffered, so these bytes
                        // come ahead of the header in the file.
                        writer.BaseStream.Write(preamble, 0, preamble.Length);

                        var headerLine = String.Format("{0}, {1}", Module.Utility.Resources.Resources.Name, Module.Utility.Resources.Resources.Description);
                        writer.WriteLine(headerLine);
                        writer.Flush();
                        //Data
                        var nestedlist = AttendanceGroupList.OrderBy(x => x.Name);

                        foreach (var agroup in nestedlist)
                        {
                            // Name and description are joined with a plain comma and no quoting.
                            var tCmpline = String.Format("{0},{1}",
                            agroup.Name,
                            agroup.Description);
                            writer.WriteLine(tCmpline);
                            writer.Flush();
                        }

                        //Group 

                        writer.WriteLine("#");


                        var groupHeaderLine = String.Format("{0}, {1}", Module.Utility.Resources.Resources.Group, Module.Utility.Resources.Resources.Users);

                        writer.WriteLine(groupHeaderLine);
                        writer.Flush();

                        foreach (var group in nestedlist)
                        {
                            // Makes one service call per group. A group whose call fails or
                            // returns null is left out of this section.
                            var attachVal = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), group.UserGroupId.ToString(), -1, -1, SortField.Name, DateTime.MinValue, false, false);

                            if (attachVal != null && attachVal.Code == ReturnCode.Ok && attachVal.ReturnValue != null)
                            {
                                string usernamelist = string.Empty;
                                foreach (var user in attachVal.ReturnValue)
                                {
                                    // Each name is prefixed with a comma. Users "a" and "b" in
                                    // group "Day" give ",a,b", and the line becomes "Day, ,a,b".
                                    usernamelist += String.Format(",{0}", user.LoginName);
                                }

                                var CmpLine = String.Format("{0}, {1}",
                                    group.Name,
                                    usernamelist);

                                writer.WriteLine(CmpLine);
                                writer.Flush();
                            }
                        }

                        //GeoLocation

                        writer.WriteLine("##");
                        var locationHeaderLine = Module.Utility.Resources.Resources.strLocations;

                        writer.WriteLine(locationHeaderLine);
                        writer.Flush();

                        foreach (var group in nestedlist)
                        {
                            // A group without a successful result writes no location lines.
                            var detachedVal = ServiceManager.AdministratorService.LoadRestrictedLocations(Settings.Default.CustomerId, group.UserGroupId, -1L);

                            if (detachedVal != null && detachedVal.Code == ReturnCode.Ok && detachedVal.ReturnValue != null)
                            {
                                foreach (var floc in detachedVal.ReturnValue)
                                {
                                    // Only the address is quoted, because addresses often contain
                                    // commas. The columns are group, address, lat, lon,
                                    // description, radius and bypass flag. Lat and lon use the
                                    // invariant number format.
                                    var lcLine = String.Format(CultureInfo.InvariantCulture, "{0},\"{1}\",{2},{3},{4},{5},{6}",
                                        group.Name,
                                        floc.Address,
                                        floc.Lat,
                                        floc.Lon,
                                        floc.Description,                                       
                                        floc.RestrictedRadius,
                                        floc.AllowBypass
                                        );
                                    writer.WriteLine(lcLine);
                                    writer.Flush();
                                }
                            }
                        }


                        writer.Close();

                    }
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            finally
            {
                IsLoadingUserGroups = false;
            }

        }
        #endregion

        #region import settings
        public event Action RequestUserGroupImport;

        /// <summary>
        /// Raises the import event from a thread-pool task, so subscribers run off the UI thread
        /// and must move any UI work back themselves. The catch only covers StartNew's own argument
        /// check.
        /// </summary>
        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() => ImportUserGroups());
            }
            catch (ArgumentNullException ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void ImportUserGroups()
        {
            RequestUserGroupImport();
        }
        #endregion

        #region inner struct
        /// <summary>
        /// Holds one group's pending membership change: GroupId picks the group, and the two lists
        /// hold the user ids to attach and to detach. OnUserGroupChecked always sets both lists,
        /// since OnUpdateUserGroups passes them to the service as they are.
        /// </summary>
        struct UpdateUserGroupStruct
        {
            private long _groupId;
            private string _groupName;
            private List<long> _attachUserIds;
            private List<long> _dettachUserIds;

            public long GroupId
            {
                get { return _groupId; }
                set { _groupId = value; }
            }
            public string GroupName
            {
                get { return _groupName; }
                set { _groupName = value; }
            }

            public List<long> AttachUserIds
            {
                get { return _attachUserIds; }
                set { _attachUserIds = value; }
            }
            public List<long> DettachUserIds
            {
                get { return _dettachUserIds; }
                set { _dettachUserIds = value; }
            }
        }
        #endregion

    }
}
