/*
 * Keeps the main window in step with server data. Change notifications only set a pending-reset
 * flag. An optional local SQLite offline database is built and the encrypted app config is pointed
 * at it. Tab contents are built lazily, released on reset and rebuilt on the next selection. Users
 * load in the background in pages: LoadUsersList checks the guard and starts a task,
 * LoadUserCallback runs LoadUsers page by page on a worker, and OnUserLoadingEnded merges the
 * results on the UI thread. The loadingCallback flag and the last-update timestamps are the shared
 * state that keep these loads incremental and skip a load while another is marked as running.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ServiceUtil;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;
using Neurotec.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using ComboBox = System.Windows.Controls.ComboBox;
using Neurotec.Devices;
using NCheckBioAttendance.GUI;
using System.Configuration;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.IO;

namespace NCheckBioAttendance
{
    public partial class BaseWindow : MetroWindow
    {

        /// <summary>
        /// Asks the console to refresh its devices and records the time only on success. A failure
        /// is logged and _lastDeviceUpdatedTime keeps its old value, so anything that compares
        /// against it still sees the previous update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDevice()
        {
            try
            {
                _console.UpdateDevices();
                _lastDeviceUpdatedTime = DateTime.Now;
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Update device failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
        }

        /// <summary>
        /// Compares the database identifier carried in Description with the cached _dbGuid. A
        /// difference only sets ResetPending and logs; the reset itself is left to whatever acts on
        /// that flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDbGuid(UpdatedEntityData updatedEntityData)
        {
            if (!_dbGuid.Equals(updatedEntityData.Description))
            {
                ViewModel.ResetPending = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Restart called");
            }
        }

        /// <summary>
        /// Description carries a user group id as text, with -1 meaning the device has no group. A
        /// reset is flagged when the device moves from no group to a group, from a group to none,
        /// or between two groups. Example: current group 12 and Description "15" flags a reset; no
        /// current group and "-1" does not. Convert.ToInt64 throws on non-numeric text, and this
        /// method has no catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDeviceUserGroup(UpdatedEntityData updatedEntityData)
        {
            var userGroupId = Convert.ToInt64(updatedEntityData.Description);
            if (userGroupId == -1)
            {
                if (StaticData.DeviceUserGroup != null)
                {
                    ViewModel.ResetPending = true;
                }
            }
            else
            {
                if (StaticData.DeviceUserGroup==null || StaticData.DeviceUserGroup.UserGroupId != userGroupId)
                {
                    ViewModel.ResetPending = true;
                }
            }
            // The flag may already be true from an earlier notification, in which case this line
            // is logged even when the group id matched.
            if (ViewModel.ResetPending)
            {
                // StaticData.DeviceUserGroup has not been changed yet, so the log shows the old
                // group beside the new id.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format("User group changed from {0} to {1}. Restart called", StaticData.DeviceUserGroup != null ? StaticData.DeviceUserGroup.UserGroupId.ToString() : "null", updatedEntityData.Description));
            }
        }

        /// <summary>
        /// Builds the path from the roaming ApplicationData folder, then
        /// ConfigurationMetaData.TempFolderLocation, then an NCheckBioAttendance folder, then
        /// OfflineDb.db. It only composes the path and creates no folders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOfflineDbName()
        {
            string path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ConfigurationMetaData.TempFolderLocation), "NCheckBioAttendance"), string.Format("{0}.db", "OfflineDb"));
            return path;
        }

        /// <summary>
        /// Keeps an existing offline file if it accepts a connection with the configured password;
        /// otherwise it deletes the file and creates a new one. Returns true when a usable file
        /// exists afterwards. Returns false when creation reports failure or anything throws, and
        /// the exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOfflineDatabase()
        {
            try
            {
                var name = GetOfflineDbName();
                bool shouldCreate = true;
                if (File.Exists(name))
                {
                    // Only CanConnect counts as usable; any other status leads to deleting the
                    // file and creating it again.
                    var result = DataBaseManager.CanConnectToDatabaseSqLite(String.Concat(@"Data Source=" + name.Trim(), string.Format(";Password={0}", "YOUR_OFFLINE_DB_PASSWORD")), String.Empty);
                    if (result == DatabaseConnectionStatus.CanConnect)
                    {
                        shouldCreate = false;
                    }
                    else
                    {
                        // If deletion throws (for example a locked file), control jumps to the
                        // catch and no new database is attempted.
                        File.Delete(name);
                    }
                }
                if (shouldCreate)
                {
                    // A false result from CreateNewDatabase falls through to the final return
                    // false.
                    var result = DataBaseManager.CreateNewDatabase(name, "YOUR_OFFLINE_DB_PASSWORD", string.Empty);
                    if (result)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("CreateOfflineDatabase failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
            return false;
        }

        /// <summary>
        /// Rewrites the executable's own config so NCheckDbContext points at the offline database.
        /// It then encrypts the listed sections and forces ConfigurationManager to reload, so
        /// configuration reads afterwards see the offline connection. Failures are logged and
        /// swallowed, and whatever was already saved stays on disk.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendOfflineDbToAppConfig()
        {
            try
            {
                var connectionName = GetOfflineDbName();
                if (!String.IsNullOrEmpty(connectionName))
                {
                    var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                    var csstring = DataBaseManager.GetConnectionString(connectionName, "YOUR_OFFLINE_DB_PASSWORD", string.Empty);
                    ConnectionStringSettings settingsVal = new ConnectionStringSettings()
                    {
                        ConnectionString = csstring,
                        Name = "NCheckDbContext"
                    };
                    settingsVal.ProviderName = "System.Data.EntityClient";

                    // Every existing connection string is removed, not only NCheckDbContext, so
                    // afterwards the offline entry is the only one in the section.
                    config.ConnectionStrings.ConnectionStrings.Clear();

                    config.ConnectionStrings.ConnectionStrings.Add(settingsVal);

                    // The connection strings were changed before these calls, so the first section
                    // that actually gets encrypted also writes that change. The Save below covers
                    // the case where every section was already protected.
                    EncryptSection(config, "configSections");
                    EncryptSection(config, "system.serviceModel");
                    EncryptSection(config, "system.data");
                    EncryptSection(config, "entityFramework");
                    EncryptSection(config, "appSettings");
                    EncryptSection(config, "connectionStrings");
                    // The second argument forces all sections to be written, not just modified
                    // ones.
                    config.Save(ConfigurationSaveMode.Modified, true);
                    // RefreshSection only drops the cached connectionStrings section;
                    // ResetConfigMechanism then discards the whole cached configuration system.
                    ConfigurationManager.RefreshSection("connectionStrings");
                    ResetConfigMechanism();

                }
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("AppendOfflineDbToAppConfig  failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
        }

        /// <summary>
        /// Uses reflection to set private static fields of ConfigurationManager and the internal
        /// ClientConfigPaths type back to their starting values, so the next configuration access
        /// rebuilds its state from the file just saved. It depends on those names existing in the
        /// loaded System.Configuration assembly. A missing field makes SetValue throw on a null
        /// FieldInfo, and a missing type makes First throw. Either exception reaches the catch in
        /// AppendOfflineDbToAppConfig.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetConfigMechanism()
        {
            typeof(ConfigurationManager)
            .GetField("s_initState", BindingFlags.NonPublic |
                                     BindingFlags.Static)
            .SetValue(null, 0);

            typeof(ConfigurationManager)
                .GetField("s_configSystem", BindingFlags.NonPublic |
                                            BindingFlags.Static)
                .SetValue(null, null);

            // ClientConfigPaths is not public, so it is found by full name among the assembly's
            // types before its cached s_current instance is cleared.
            typeof(ConfigurationManager).Assembly.GetTypes()
                .Where(x => x.FullName ==
                            "System.Configuration.ClientConfigPaths")
                .First()
                .GetField("s_current", BindingFlags.NonPublic |
                                       BindingFlags.Static)
                .SetValue(null, null);
        }

        /// <summary>
        /// Encrypts one named section with DataProtectionConfigurationProvider, which uses Windows
        /// DPAPI, so the encrypted values can only be read back on a machine or account with the
        /// same protection keys. A missing section or one that is already protected is left
        /// untouched, so repeated calls change nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EncryptSection(Configuration config, string sectionName)
        {
            ConfigurationSection section = config.GetSection(sectionName);
            if (section != null)
            {
                if (!section.SectionInformation.IsProtected)
                {
                    // no need to decrypt it before encrypt
                    // just encrypt it
                    section.SectionInformation.ProtectSection(
                        "DataProtectionConfigurationProvider");
                    // ForceSave makes the section be written even though only its protection
                    // changed and Save runs in Modified mode.
                    section.SectionInformation.ForceSave = true;
                    // Each newly encrypted section causes its own write to disk.
                    config.Save(ConfigurationSaveMode.Modified);
                }
            }
        }

        /// <summary>
        /// Returns the window to a fresh state: it clears view-model data and the cached db id,
        /// disconnects devices, releases tab contents, restores the buttons, and sets the four
        /// last-update timestamps to MinValue so the next update cycle reloads everything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetApplication()
        {
            try
            {
                ClearDataContext();
                _dbGuid = string.Empty;
                if (_console != null)
                {
                    _console.DisconnectAllDevices(true, true);
                    _console.ClearDeviceMappings();
                }

                ClearTabs();
                BtnSettings.Visibility = Visibility.Visible;

                // In offline mode the admin button keeps whatever visibility it had; only online
                // mode shows and enables it again.
                if (!_offlineMode)
                {
                    AdminButton.Visibility = System.Windows.Visibility.Visible;
                    AdminButton.IsEnabled = true;
                }
                LogOutButton.Visibility = System.Windows.Visibility.Hidden;

                // MinValue lets LoadUsersList accept any server time and makes LoadUsers ask for
                // users changed since the minimum date, which is a full load. It also makes the
                // add-users tip condition in LoadUsers possible again.
                _lastUserLoadedTime = DateTime.MinValue;
                _lastServerUserLoadedTime = DateTime.MinValue;
                _lastUserStatusUpdatedTime = DateTime.MinValue;
                _lastDeviceUpdatedTime = DateTime.MinValue;
                StaticData.Reset();
                _console.ResetTimeSheet();
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error in ResetApplication", x);
            }
            // These two lines sit outside the try, so they also run after a logged failure part
            // way through the reset.
            ViewModel.ResetPending = false;
            _updateTimer.Start();
        }

        /// <summary>
        /// Releases each lazily built tab control and empties its dock panel, so
        /// MainTab_SelectionChanged builds a new one the next time that tab is selected. The
        /// dashboard is the only control stopped before release, through StopTimer. Errors are
        /// logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearTabs()
        {
            try
            {
                if (_manageUsersControl != null)
                {
                    _manageUsersControl = null;
                    dockUsers.Children.Clear();
                }

                if (_calender != null)
                {
                    _calender = null;
                    dockAttendance.Children.Clear();
                }

                if (_reportPanel != null)
                {
                    _reportPanel = null;
                    dockReport.Children.Clear();
                }

                if (_shiftControl != null)
                {
                    _shiftControl = null;
                    dockShift.Children.Clear();
                }

                if (_userGroupControl != null)
                {
                    _userGroupControl = null;
                    dockUserGroups.Children.Clear();
                }

                if (_clientControl != null)
                {
                    _clientControl = null;
                    dockClient.Children.Clear();
                }
                if (_settingsPanel != null)
                {
                    _settingsPanel = null;
                    dockSettings.Children.Clear();
                }
                
                if (_rosterPanel != null)
                {
                    _rosterPanel = null;
                    dockRoster.Children.Clear();
                }

                if (_dashboardPanel != null)
                {
                    _dashboardPanel.StopTimer();
                    _dashboardPanel = null;
                    dockDashboard.Children.Clear();
                }

                // A full collection is forced after the controls are released, so they are
                // collected now rather than at a later collection.
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// When called from a worker thread it queues itself with BeginInvoke and returns at once,
        /// so ResetApplication continues before this work has run. On the UI thread it disables the
        /// main tab control and clears the view model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDataContext()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(ClearDataContext));
                return;
            }

            MainTab.IsEnabled = false;
            if (ViewModel != null)
                ViewModel.Clear();
        }


        /// <summary>
        /// Builds each tab's control on its first selection and asks an existing one to refresh on
        /// later selections. Each control field and its dock panel are filled together, which is
        /// what ClearTabs relies on to release them. Only events whose OriginalSource is a
        /// TabControl are handled; selection changes bubbling up from combo boxes or lists inside a
        /// tab return early.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // This local is the sender and hides the MainTab field for the rest of the method.
                TabControl MainTab = sender as TabControl;
                if (MainTab == null)
                    return;
                if (e != null)
                    if (e.OriginalSource != null)
                    {
                        if (e.OriginalSource is TabControl)
                        { }
                        else
                            return;
                    }
                if (e != null)
                {
                    // The tab being left is handled first, so the dashboard is deactivated before
                    // the new tab is set up.
                    ClearPreviousTab(e.RemovedItems);
                }
                TabItem item = MainTab.SelectedItem as TabItem;
                if (item == null)
                    return;
                if (item.Name.Equals("tabEmployee"))
                {
                    if (_manageUsersControl == null)
                    {
                        _manageUsersControl = new ManageUsers();
                        // The one-time request to open the enroll window is handed to the new
                        // control and then consumed, so it only affects the first creation.
                        _manageUsersControl.ShowEnrollWindow = _showUserEnrollWindow;
                        _showUserEnrollWindow = false;
                        _manageUsersControl.RequestUserLoad += LoadUsersList;
                        _manageUsersControl.RequestUserImport += ImportUsers;
                        dockUsers.Children.Add(_manageUsersControl);
                    }
                    else
                    {
                        _manageUsersControl.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabClients"))
                {
                    if (_clientControl == null)
                    {
                        _clientControl = new ClientControl();
                        dockClient.Children.Add(_clientControl);
                    }
                    else
                    {
                        _clientControl.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabAttendance"))
                {
                    if (_calender == null)
                    {
                        _calender = new CalendarBase();
                        dockAttendance.Children.Add(_calender);
                    }
                    else
                    {
                        _calender.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabReports"))
                {
                    if (_reportPanel == null)
                    {
                        _reportPanel = new ReportPanel();
                        dockReport.Children.Add(_reportPanel);
                    }
                    else
                    {
                        _reportPanel.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabShift"))
                {
                    if (_shiftControl == null)
                    {
                        _shiftControl = new ShiftControl();
                        _shiftControl.RequestShiftImport += _shiftControl_RequestShiftImport;
                        dockShift.Children.Add(_shiftControl);
                    }
                    else
                    {
                        _shiftControl.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabRosters"))
                {
                    if (_rosterPanel == null)
                    {
                        _rosterPanel = new RosterMainTab();
                        dockRoster.Children.Add(_rosterPanel);
                    }
                    else
                    {
                        _rosterPanel.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabUserGroups"))
                {
                    if (_userGroupControl == null)
                    {
                        _userGroupControl = new UserGroupControl();
                        _userGroupControl.RequestUserUpdate += _userGroupControl_RequestUserUpdate;
                        _userGroupControl.RequestUserGroupImport += ImportUserGroups;
                        dockUserGroups.Children.Add(_userGroupControl);
                    }
                    else
                    {
                        _userGroupControl.RefreshOnTabCange();
                    }
                }
                else if (item.Name.Equals("tabSettings"))
                {
                    // The settings tab is never refreshed on reselection; it keeps its current
                    // state.
                    if (_settingsPanel == null)
                    {
                        _settingsPanel = new SettingsPanel();
                        dockSettings.Children.Add(_settingsPanel);
                    }
                }
                else if (item.Name.Equals("tabDashboard"))
                {
                    // The dashboard is activated on every selection and deactivated in
                    // ClearPreviousTab when the user leaves it.
                    if (_dashboardPanel == null)
                    {
                        _dashboardPanel = new DashboardPanel();
                        dockDashboard.Children.Add(_dashboardPanel);
                        _dashboardPanel.SetActive(true);
                    }
                    else
                    {
                        _dashboardPanel.RefreshOnTabCange();
                        _dashboardPanel.SetActive(true);
                    }
                }
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
        }

        /// <summary>
        /// Looks only at the first removed item and deactivates the dashboard panel when that item
        /// is the dashboard tab. A null or empty list, as on a first selection, does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearPreviousTab(System.Collections.IList list)
        {
            try
            {
                if (list == null)
                {
                    return;
                }
                if (list.Count < 1)
                {
                    return;
                }

                var tab = list[0] as TabItem;
                if (tab != null)
                {
                    if (tab.Name.Equals("tabDashboard"))
                    {
                        if (_dashboardPanel != null)
                        {
                            _dashboardPanel.SetActive(false);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
        }

        /// <summary>
        /// Passing DateTime.Now gives a time later than _lastUserLoadedTime, so the guard in
        /// LoadUsersList lets the reload through unless a load is marked as running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _userGroupControl_RequestUserUpdate()
        {
            LoadUsersList(DateTime.Now);
        }

        #region user

        /// <summary>
        /// Starts a background load only when serverUpdatedTime is newer than the last completed
        /// load and loadingCallback is false. Example: with _lastUserLoadedTime at 10:00, a call
        /// with 09:59 or 10:00 returns at once. A call with 10:05 stores 10:05 in
        /// _lastServerUserLoadedTime, shows the loading state and queues LoadUserCallback on the
        /// thread pool. _lastUserLoadedTime itself only changes in OnUserLoadingEnded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadUsersList(DateTime serverUpdatedTime)
        {
            if (serverUpdatedTime <= _lastUserLoadedTime || loadingCallback)
            {
                return;
            }
            _lastServerUserLoadedTime = serverUpdatedTime;
            this.SetLoadingUsers(true);
            System.Threading.Tasks.Task.Factory.StartNew(this.LoadUserCallback);
        }

        /// <summary>
        /// Uses synchronous Invoke, so a worker caller waits until the flag is set on the UI
        /// thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLoadingUsers(bool loading)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(SetLoadingUsers), loading);
                return;
            }
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.LoadingUsers = loading;
        }

        /// <summary>
        /// Runs on a worker thread. It picks the group ids, pages through LoadUsers until a page is
        /// not full, then passes the collected users to OnUserLoadingEnded, which clears
        /// loadingCallback and the sync message. On an exception that method is never reached, so
        /// the catch logs and clears both itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadUserCallback()
        {
            try
            {
                if (Properties.Settings.Default.EnableOfflineMode)
                {
                    SetSyncMessage(Module.Utility.Resources.Resources.Synchronizing);
                }
                loadingCallback = true;
                var users = new List<ActiveUserView>();
                // A group is skipped only when both inherited flags are true; a group that is
                // inherited but not IsInheritedUserGroupUserGroup is still queried.
                var groupIds =
                    StaticData.UserGroups.Where(a => !a.IsInheritedUserGroup ||!a.IsInheritedUserGroupUserGroup)
                        .Select(a => a.UserGroupId.ToString()).ToList();
                
                
                // A device bound to one group replaces the whole list, so only that group id is
                // sent.
                if (StaticData.DeviceUserGroup != null)
                {
                    groupIds.Clear();
                    groupIds.Add(StaticData.DeviceUserGroup.UserGroupId.ToString());
                }
                // startIndex advances by MetaData.UserRowsPerPage. Example with 50 per page and
                // 120 users: pages at 0 and 50 return 50 each and continue, and the page at 100
                // returns 20 and stops. With exactly 100 users, a third, empty page is requested
                // before paging stops.
                var startIndex = 0;
                var loadNextPage = LoadUsers(groupIds, startIndex, ref users);
                while (loadNextPage)
                {
                    startIndex = startIndex + MetaData.UserRowsPerPage;
                    loadNextPage = LoadUsers(groupIds, startIndex, ref users);
                }
                OnUserLoadingEnded(users);
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
                loadingCallback = false;

                if (Properties.Settings.Default.EnableOfflineMode)
                {
                    SetSyncMessage(string.Empty);
                }
            }
        }

        /// <summary>
        /// Merges the loaded users into UserList and EnabledUserList on the UI thread, then
        /// advances _lastUserLoadedTime so the next load fetches only later changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUserLoadingEnded(List<ActiveUserView> users)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<List<ActiveUserView>>(OnUserLoadingEnded), users);
                return;
            }
            try
            {
                if (ViewModel == null)
                {
                    return;
                }

                foreach (var customUser in users)
                {
                    // Matching is by UserId first and falls back to Name when no id matches, so a
                    // user whose id changed is still replaced in place.
                    ActiveUserView user = ViewModel.UserList.FirstOrDefault(a => a.UserId == customUser.UserId);
                    if (user == null)
                    {
                        user = ViewModel.UserList.FirstOrDefault(a => a.Name == customUser.Name);
                    }
                    ActiveUserView enabledUser = ViewModel.EnabledUserList.FirstOrDefault(a => a.UserId == customUser.UserId);
                    if (enabledUser == null)
                    {
                        enabledUser = ViewModel.EnabledUserList.FirstOrDefault(a => a.Name == customUser.Name);
                    }
                    // A matched user is replaced at the same index when the new copy is Active and
                    // only removed otherwise. An unmatched Active user goes to the top, and an
                    // unmatched inactive one is ignored.
                    if (user != null)
                    {
                        int index = ViewModel.UserList.IndexOf(user);
                        ViewModel.UserList.Remove(user);
                        if (customUser.Status == UserStatus.Active)
                        {
                            ViewModel.UserList.Insert(index, customUser);
                        }
                    }
                    else if (customUser.Status == UserStatus.Active)
                    {
                        ViewModel.UserList.Insert(0, customUser);
                    }
                    // EnabledUserList follows the same replace, remove or insert-at-top rules.
                    if (enabledUser != null)
                    {
                        if (customUser.Status == UserStatus.Active)
                        {
                            int index = ViewModel.EnabledUserList.IndexOf(enabledUser);
                            ViewModel.EnabledUserList.Remove(enabledUser);
                            ViewModel.EnabledUserList.Insert(index, customUser);
                        }
                        else
                        {
                            ViewModel.EnabledUserList.Remove(enabledUser);
                        }
                    }
                    else if (customUser.Status == UserStatus.Active)
                    {
                        ViewModel.EnabledUserList.Insert(0, customUser);
                    }
                }
                ViewModel.LoadingUsers = false;

                // Online, the stored value is the server time passed to LoadUsersList, so the next
                // call compares server time with server time. Offline, local time is used.
                if (_offlineMode)
                {
                    _lastUserLoadedTime = DateTime.Now;
                }
                else
                {
                    _lastUserLoadedTime = _lastServerUserLoadedTime;
                }


                if (_userGroupControl != null)
                {
                    _userGroupControl.OnUserUpdateEnded();
                }
                
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);

            }
            finally
            {
                // Runs on every path, including the early return when ViewModel is null, so
                // loadingCallback is cleared after every merge attempt.
                loadingCallback = false;
                if (ViewModel != null)
                {
                    ViewModel.LoadingUsers = false;
                }
                if (Properties.Settings.Default.EnableOfflineMode)
                {
                    SetSyncMessage(string.Empty);
                }
            }
        }

        /// <summary>
        /// Copies counts into the view model on the UI thread. The Enabled entry sets
        /// TotalEnabledUsers, the Disabled entry sets CheckedInCount, and CheckedOutCount is
        /// recomputed as their difference after each entry. Example: Enabled 40 then Disabled 15
        /// gives 40, 15 and 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUserStats(IList<UserStatusFlagCountpair> list)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<IList<UserStatusFlagCountpair>>(UpdateUserStats), list);
                return;
            }
            try
            {
                foreach (var stat in list)
                {
                    if (stat.UserStatus == UserStatusFlag.Enabled)
                        ViewModel.TotalEnabledUsers = stat.Count;
                    else if (stat.UserStatus == UserStatusFlag.Disabled)
                        ViewModel.CheckedInCount = stat.Count;
                    ViewModel.CheckedOutCount = ViewModel.TotalEnabledUsers - ViewModel.CheckedInCount;
                }
                
            }
            catch (Exception x)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(x);
            }
        }

        /// <summary>
        /// Fetches one page of users changed since _lastUserLoadedTime, sorted by Name, and appends
        /// copies to users. Returns true when the page was full, meaning another page may exist.
        /// Offline mode reads from the offline service. Online mode reads from the administrator
        /// service and, when offline mode is enabled in settings, copies each newer user and their
        /// identification records into the offline store.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadUsers(List<string> groupIds, int startIndex, ref List<ActiveUserView> users)
        {
            bool shouldLoad = false;

            
            NCheckServiceReturnValue<IList<ActiveUserView>> ret = null; ;

            if (_offlineMode)
            {
                // The offline query passes a fixed group argument instead of groupIds.
                ret = ServiceManager.OfflineService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), "5", startIndex, MetaData.UserRowsPerPage, "Name", _lastUserLoadedTime, false, true);
                if (ret != null && ret.Code == ReturnCode.Ok)
                {
                    foreach (ActiveUserView user in ret.ReturnValue)
                    {
                        var curr = new ActiveUserView();
                        curr.InitInhertedProperties(user);
                        users.Add(curr);
                    }
                }
            }
            else
            {


                ret = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), string.Join(",", groupIds), startIndex, MetaData.UserRowsPerPage, "Name", _lastUserLoadedTime, false, true);
                if (ret != null && ret.Code == ReturnCode.Ok)
                {
                    foreach (ActiveUserView user in ret.ReturnValue)
                    {
                        var curr = new ActiveUserView();
                        curr.InitInhertedProperties(user);
                        users.Add(curr);

                        if (Settings.Default.EnableOfflineMode)
                        {

                            var offlineUser = curr.Clone();
                            var remoteret = ServiceManager.OfflineService.GetUserByUserName(offlineUser.LoginName, string.Join(",", groupIds), "False");
                            if (remoteret != null && remoteret.Code == ReturnCode.Ok)
                            {
                                var remoteUser = remoteret.ReturnValue;
                                // The offline copy is written only when the offline store has no
                                // user with this login name or holds an older ModifiedDate. If the
                                // lookup itself fails, nothing is copied for this user.
                                if (remoteUser == null ||
                                    remoteUser.ModifiedDate < offlineUser.ModifiedDate)
                                {
                                    
                                    // LongField5 keeps the server UserId, while UserId becomes the
                                    // offline store's own id, or -1 when the store has no such
                                    // user yet.
                                    offlineUser.LongField5 = curr.UserId;

                                    if (remoteUser != null)
                                    {
                                        offlineUser.UserId = remoteUser.UserId;
                                    }
                                    else
                                    {
                                        offlineUser.UserId = -1;
                                    }

                                    var updateResult = ServiceManager.OfflineService.PutUser(offlineUser.UserId.ToString(), offlineUser);

                                    // Offline records are cleared before copying, so the offline
                                    // user ends up with exactly the server's records, or none when
                                    // the server returns none.
                                    if (updateResult != null && updateResult.Code == ReturnCode.Ok)
                                    {
                                        ////clear offline biometrics
                                        ServiceManager.OfflineService.ClearIdentificationRecords(updateResult.ReturnValue.ToString());
                                        //////save new template

                                        var templs = ServiceManager.AdministratorService.GetAttachedIdentificationRecordsToUser(curr.UserId.ToString(), false);
                                        if (templs != null && templs.Code == ReturnCode.Ok && templs.ReturnValue != null && templs.ReturnValue.Count > 0)
                                        {
                                            foreach (var item in templs.ReturnValue)
                                            {
                                                // PutUser's return value is the offline user id, and
                                                // each record is pointed at it before attaching.
                                                item.UserId = updateResult.ReturnValue;
                                            }
                                            
                                            ServiceManager.OfflineService.AttachIdentificationRecordsToUser(
                                              updateResult.ReturnValue.ToString(), templs.ReturnValue.ToList());
                                        }

                                    }
                                }
                            }
                        }
                        
                    }

                    // The tip needs tips enabled, a first full load (_lastUserLoadedTime still
                    // MinValue), no users collected so far and _addUserShown still false; setting
                    // _addUserShown keeps it from opening again.
                    if (Properties.Settings.Default.ShowHelpTips && _lastUserLoadedTime == DateTime.MinValue && users.Count == 0 && !_addUserShown)
                    {
                        _addUserShown = true;
                        ShowAddUsersTip();
                    }
                }
            }



            // A page with at least UserRowsPerPage rows counts as full. A failed call or a null
            // result ends paging.
            if (ret != null && ret.ReturnValue != null && ret.ReturnValue.Count >= MetaData.UserRowsPerPage)
            {
                shouldLoad = true;
            }

            return shouldLoad;
        }

        /// <summary>
        /// Opens the tip popup on the UI thread; a worker caller blocks on Invoke until it has been
        /// opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowAddUsersTip()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action(ShowAddUsersTip));
                return;
            }

            try
            {
                tipAduser.IsOpen = true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        #endregion



    }
}
