/*
 * Runs the periodic status heartbeat of the attendance window and applies what the server sends
 * back. PingCallback calls the administrator service. A null reply means the server is
 * unreachable: the window then either switches to the local offline service, when offline mode is
 * enabled, or stops all devices and waits. A good reply restores the online state, pushes
 * peripheral and chart counters to the view model, and sends each changed entity kind to a handler
 * that usually compares the server timestamp with a locally kept last-update time before
 * reloading. Helpers that touch WPF controls re-post themselves to the Dispatcher when called off
 * the UI thread, and blocking reloads run on Task.Factory background tasks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;
using MahApps.Metro.Controls;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.ServiceProcess;

namespace NCheckBioAttendance
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class BaseWindow : MetroWindow
    {
        /// <summary>
        /// Its UI-touching helpers marshal to the UI thread themselves, so this method can run on
        /// any thread. _pingInprogress is raised while the call runs and is cleared in finally.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PingCallback(StatusRequest request)
        {
            try
            {
                // While a reset is pending, no heartbeat is sent. The finally block still runs on
                // this return, so _pingInprogress is left false.
                if (ViewModel.ResetPending)
                {
                    return;
                }
                _pingInprogress = true;
                // A null response or a null ReturnValue is treated as the server being
                // unreachable. Transport failures arrive instead as the exceptions caught at the
                // end.
                var response = ServiceManager.AdministratorService.PerformHeartBeat(request);
               
                //Client Server Disconnected
                if (response == null || response.ReturnValue == null)
                {
                    // With offline mode enabled, the client keeps working against the local
                    // offline service instead of stopping devices. This whole branch returns
                    // before any online handling.
                    if (Settings.Default.EnableOfflineMode)
                    {
                        ViewModel.IsBusy = false;
                        // _offlineMode separates the first disconnected ping, which performs the
                        // one-time switch to offline operation, from later ones, which only send a
                        // heartbeat to the offline service.
                        if (!_offlineMode)
                        {
                           
                            SetTitle(Module.Utility.Resources.Resources.NCheckBioAttendance + " [" + Module.Utility.Resources.Resources.OfflineOperation + "]");
                            // The console is flagged offline and ForceStart starts the devices.
                            // The reconnection path later clears the flag with
                            // SetDeviceContainerOffline(false).
                            _console.SetDeviceContainerOffline(true);
                            _console.ForceStart();
                            // Setting Disconnected here matters later: the first successful online
                            // ping checks for Disconnected to clear the offline matcher and
                            // restore the admin button.
                            StaticData.Status = ClientStatus.Disconnected;
                            ShowStatusDisconnected();
                            // Hides the admin button for the offline period. It is shown again on
                            // reconnect unless the window is in admin mode.
                            ShowControlButtons(false);
                            ViewModel.IsOfflineMode = true;

                        
                            SetStatusBarMessage(Module.Utility.Resources.Resources.OfflineOperation);

                            OfflineDeviceRegister(false);

                            // The offline session is opened with the configured customer id and
                            // the current device id. Both are formatted with the invariant
                            // culture, so the strings do not depend on the machine's regional
                            // settings.
                            var request1 = new InitRequest() { CustomerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), DeviceId = StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture)};
                            var offlineSession = ServiceManager.OfflineService.InitSession(request1);
                            // The matcher is initialised whether or not the session succeeds. It
                            // is cleared by ClearMatcher when the server answers again.
                            ServiceManager.OfflineService.InitMatcher();

                            // The flag is set before the session result is checked, so a failed
                            // InitSession is not repeated on the next ping; later pings take the
                            // else branch.
                            _offlineMode = true;
                            // Only a successful offline session replaces StaticData.SessionId and
                            // starts a background user load.
                            if (offlineSession != null && offlineSession.Code == ReturnCode.Ok)
                            {
                                StaticData.SessionId = offlineSession.ReturnValue.SessionId;
                                System.Threading.Tasks.Task.Factory.StartNew(LoadUserCallback);
                            }

                        }
                        else
                        {
                            // heartbeat
                            var offlinePingResponse = ServiceManager.OfflineService.PerformHeartBeat(request);

                            // Offline replies are applied like online ones, but only the stats and
                            // an EventLog change are handled. Other entity kinds in UpdatedData
                            // are ignored while offline.
                            if (offlinePingResponse != null && offlinePingResponse.Code == ReturnCode.Ok &&
                                offlinePingResponse.ReturnValue != null)
                            {
                                if (offlinePingResponse.ReturnValue.PeripheralStats != null)
                                {
                                    ProcessPeripheralStats(offlinePingResponse.ReturnValue.PeripheralStats);
                                }

                                if (offlinePingResponse.ReturnValue.UserStats != null)
                                {
                                    UpdateUserStats(offlinePingResponse.ReturnValue.UserStats);
                                }

                                if (offlinePingResponse.ReturnValue.InStats != null)
                                {
                                    UpdateStats(offlinePingResponse.ReturnValue.InStats, true);
                                }

                                if (offlinePingResponse.ReturnValue.OutStats != null)
                                {
                                    UpdateStats(offlinePingResponse.ReturnValue.OutStats, false);
                                }

                                // FirstOrDefault takes only the first EventLog entry if several
                                // are present.
                                var entityData =
                                    offlinePingResponse.ReturnValue.UpdatedData.FirstOrDefault(
                                        t => t.Entity == EntityEnum.EventLog);
                                if (entityData != null)
                                {
                                    HandleEventLogChanage(entityData);
                                }
                            }
                        }
                        return;
                    }
                    // Without offline mode, the client marks itself disconnected, shows the busy
                    // state and stops every device. The next successful ping can restart them
                    // through StartAllDevicesIfEnabled.
                    StaticData.Status = ClientStatus.Disconnected;
                    ShowStatusDisconnected();
                    ViewModel.IsBusy = true;
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Server disconnected. Stopping devices");
                    
                    _console.DisconnectAllDevices(true, false);
                    // The two log messages tell a missing response apart from a response without a
                    // ReturnValue.
                    if (response == null)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("PingCallback null");
                    }
                    if (response != null && response.ReturnValue == null)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("PingCallback retval null");
                    }
                    return;
                }

                // Reaching here means the server answered, so the offline status message is
                // cleared and the device container is taken back online.
                SetStatusBarMessage("");
               
                _console.SetDeviceContainerOffline(false);
                // Status still holds its value from before this ping. Coming from
                // SessionInitialized or Disconnected, the user-load times are reset to
                // DateTime.MinValue, so any server timestamp compares as newer than them.
                if (StaticData.Status == ClientStatus.SessionInitialized || StaticData.Status == ClientStatus.Disconnected)
                {
                    _lastUserLoadedTime = DateTime.MinValue;
                    _lastServerUserLoadedTime = DateTime.MinValue;
                    // Admin mode only selects the initial tab. Outside admin mode, devices are
                    // started except on a return from offline mode. In that case Status is
                    // Disconnected with offline enabled, the condition is false, and the devices
                    // were already force-started when going offline.
                    if (ViewModel.AdminMode)
                    {
                        SetInitialTab();
                    }
                    else if (StaticData.Status != ClientStatus.Disconnected || !Settings.Default.EnableOfflineMode)
                    {
                        _console.StartAllDevicesIfEnabled(false);
                      
                    }
                  
                }

                // This must run before Status is overwritten below. When Status was Disconnected
                // with offline enabled, it restores the admin button (outside admin mode) and
                // clears the offline matcher that was initialised when going offline.
                if (Settings.Default.EnableOfflineMode && (StaticData.Status == ClientStatus.Disconnected) )// final check
                {
                    if (!ViewModel.AdminMode)
                    {
                        ShowControlButtons(true);
                    }
                    ServiceManager.OfflineService.ClearMatcher();
                }
                // From here on the client counts as connected. The title is reset only when it had
                // been switched to the offline title.
                StaticData.Status = ClientStatus.Connected;
                if (_offlineMode)
                {
                    SetTitle(Module.Utility.Resources.Resources.NCheckBioAttendance);
                }
                _offlineMode = false;
                // Clears the busy state that the disconnected paths set.
                ViewModel.IsBusy = false;
                ViewModel.IsOfflineMode = false;
                ShowStatusConnected();
                // The response is non-null here. Any code other than Ok or InvalidSession skips
                // all updates and leaves only the user-list fallback below.
                if (response.Code == ReturnCode.Ok && response.ReturnValue != null)
                {
                    if (response.ReturnValue.PeripheralStats != null)
                    {
                        ProcessPeripheralStats(response.ReturnValue.PeripheralStats);
                    }

                    if (response.ReturnValue.UserStats != null)
                    {
                        UpdateUserStats(response.ReturnValue.UserStats);
                    }

                    if (response.ReturnValue.InStats != null)
                    {
                        UpdateStats(response.ReturnValue.InStats, true);
                    }

                    if (response.ReturnValue.OutStats != null)
                    {
                        UpdateStats(response.ReturnValue.OutStats, false);
                    }

                    // Each entity kind is looked up with FirstOrDefault, so at most one entry per
                    // kind is handled on each ping, in this fixed order.
                    var list = response.ReturnValue.UpdatedData;
                    if (list.Count > 0)
                    {
                        // DbGuid and DeviceUserGroup come first because their handlers may set
                        // ResetPending. Returning then skips every later handler and the user-list
                        // fallback at the end.
                        var dbGuid = list.FirstOrDefault(t => t.Entity == EntityEnum.DbGuid);
                        if (dbGuid != null)
                        {
                            HandleDbGuid(dbGuid);
                            if (ViewModel.ResetPending)
                            {
                                return;
                            }
                        }
                        var dug = list.FirstOrDefault(t => t.Entity == EntityEnum.DeviceUserGroup);
                        if (dug != null)
                        {
                            HandleDeviceUserGroup(dug);
                            if (ViewModel.ResetPending)
                            {
                                return;
                            }
                        }

                        // Handling settings change
                        var settingsChanged =
                            list.FirstOrDefault(t => t.Entity == EntityEnum.Settings);
                        if (settingsChanged != null)
                        {
                            // The handler reloads settings only for a timestamp newer than the
                            // last settings update.
                            HandleSettingsChange(settingsChanged);
                        }

                        // Handling Device Changes
                        var deviceChanged = list.FirstOrDefault(t => t.Entity == EntityEnum.Device);
                        if (deviceChanged != null)
                        {
                            // Device changes reach both the client control and the device reload.
                            HandleDbDeviceChnage(deviceChanged);
                        }

                        var eventLog = list.FirstOrDefault(t => t.Entity == EntityEnum.EventLog);
                        if (eventLog != null)
                        {
                            HandleEventLogChanage(eventLog);
                        }
                        // Handling User Changes
                        var userChanged = list.FirstOrDefault(t => t.Entity == EntityEnum.User);
                        // A User entry marks the user list as handled, which stops the fallback
                        // full load at the end.
                        if (userChanged != null)
                        {
                            userListFound = true;
                            HandleDbUserChnage(userChanged);
                        }
                        // A delete-log timestamp newer than the local watermark starts a
                        // background sync of deletions.
                        var activeUser = list.FirstOrDefault(t => t.Entity == EntityEnum.DeleteLog);
                        if (activeUser != null)
                        {
                            HandleDeletedData(activeUser);
                        }

                        var exe = list.FirstOrDefault(t => t.Entity == EntityEnum.ExternalExecutable);
                        if (exe != null)
                        {
                            // Executable changes are passed to the console with their timestamp.
                            HandleExecutableChange(exe);
                        }

                        var per = list.FirstOrDefault(t => t.Entity == EntityEnum.Peripheral);
                        if (per != null)
                        {
                            // Peripheral and mapping changes reload through the console only when
                            // they are newer than its last update.
                            HandleDbPeripheralChange(per);
                        }

                        var peripheralMapping = list.FirstOrDefault(t => t.Entity == EntityEnum.PeripheralMapping);
                        if (peripheralMapping != null)
                        {
                            HandlePeripheralMappingChnage(peripheralMapping);
                        }
                    }
                }
                else if (response.Code == ReturnCode.InvalidSession)
                {
                    // Nothing else changes here. The next PingCallback sees ResetPending and
                    // returns before calling the server.
                    ViewModel.ResetPending = true;
                }

                // If no User entry has been seen, a full user load is started in the background.
                // userListFound is set first, so this method does not start the load again while
                // the flag stays true.
                if (!userListFound)
                {
                    userListFound = true;
                    System.Threading.Tasks.Task.Factory.StartNew(LoadUserCallback);
                }
            }
            catch (EndpointNotFoundException) //Fully Disconnected
            {
                // The endpoint could not be reached. The client is marked disconnected and busy,
                // and this thread is blocked for 4000 ms before the ping returns. No switch to
                // offline mode happens on this path.
                StaticData.Status = ClientStatus.Disconnected;
                ShowStatusDisconnected();
                ViewModel.IsBusy = true;
                Thread.Sleep(4000);
            }
            catch (CommunicationObjectFaultedException)
            {
                // A faulted WCF communication object cannot be used again. After the same 4000 ms
                // pause, Reconnect is called.
                StaticData.Status = ClientStatus.Disconnected;
                ShowStatusDisconnected();
                ViewModel.IsBusy = true;
                Thread.Sleep(4000);
                Reconnect();
            }
            catch (Exception ex)
            {
                // Any other failure is only logged. Status and the busy flag keep their earlier
                // values.
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Client ping exception");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                // Cleared on every exit path, including the early returns and the caught
                // exceptions.
                _pingInprogress = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetTitle(string title)
        {
            // CheckAccess is false off the UI thread, so the call is re-posted with BeginInvoke.
            // That returns at once, and the title changes after the caller has moved on.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string>(SetTitle), title);
                return;
            }
            Title = title;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateStats(IList<ChartDataPair> stats, bool isIn)
        {
            if (!CheckAccess())
            {
                // Re-posts to the UI thread because the chart collections are bound to the view.
                Dispatcher.BeginInvoke(new Action<IList<ChartDataPair>, bool>(UpdateStats), stats, isIn);
                return;
            }

            // Defaults to the check-out series and switches to check-ins when isIn is true. list
            // is the view model's own collection, so all changes are made in place.
            var list = ViewModel.AverageCheckOuts;
            if (isIn)
            {
                list = ViewModel.AverageCheckIns;
            }

            var refresh = false;

            // Items are matched by ItemName == ItemKey. Example: list A=3, B=5 with stats A=4, C=1
            // gives A=4 and a new C=1, B is removed, and refresh is set.
            foreach (var stat in stats)
            {
                var item = list.FirstOrDefault(t => t.ItemName == stat.ItemKey);
                if (item != null)
                {
                    if (item.ItemCount != stat.ItemValue)
                    {
                        item.ItemCount = stat.ItemValue;
                        refresh = true;
                    }
                   
                }
                else if (item == null)
                {
                    // A key not yet shown becomes a new chart item.
                    list.Add(new ChartDataItem { ItemName = stat.ItemKey, ItemCount = stat.ItemValue });
                    refresh = true;
                }

                // Items whose name is missing from stats are collected first and removed
                // afterwards, so list is not changed while it is enumerated. The pass sits inside
                // the outer loop, so an empty stats list leaves the existing items untouched.
                var itemsToremove = new List<ChartDataItem>();
                foreach (var cOuts in list)
                {
                    if (stats.FirstOrDefault(t => t.ItemKey == cOuts.ItemName) == null)
                    {
                        itemsToremove.Add(cOuts);
                    }
                }
                if (itemsToremove.Count > 0)
                {
                    refresh = true;
                }
                foreach (var chartDataItem in itemsToremove)
                {
                    list.Remove(chartDataItem);
                }
            }
            // The whole series raises property-changed only when a value was changed, added or
            // removed.
            if (refresh)
            {
                RaisePropertyChanged(isIn ? "AverageCheckIns" : "AverageCheckOuts");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessPeripheralStats(IList<ConnectionTypeCountpair> list)
        {
            if (!CheckAccess())
            {
                // Re-posts to the UI thread before writing the bound counters.
                Dispatcher.BeginInvoke(new Action<IList<ConnectionTypeCountpair>>(ProcessPeripheralStats), list);
                return;
            }
            // Each connection type sets one view-model counter. Unknown types are ignored, types
            // absent from list keep their earlier values, and when a type appears twice the last
            // count wins.
            foreach (var item in list)
            {
                if (item.ClientConnectionType == DeviceConnectionStatEnum.Enabled)
                {
                    ViewModel.TotalEnabledPeripherals = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAndConnected)
                {
                    ViewModel.TotalConnectedPeripherals = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllKeyboard)
                {
                    ViewModel.TotalEnabledKeyboards = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedKeyboard)
                {
                    ViewModel.TotalEnabledConnectedKeyboards = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllFp)
                {
                    ViewModel.TotalEnabledFp = item.Count;
                }
                else if (item.ClientConnectionType ==
                         DeviceConnectionStatEnum.EnabledConnectedFp)
                {
                    ViewModel.TotalEnabledConnectedFp = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllFace)
                {
                    ViewModel.TotalEnabledFace = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedFace)
                {
                    ViewModel.TotalEnabledConnectedFace = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledAllRfid)
                {
                    ViewModel.TotalEnabledRfid = item.Count;
                }
                else if (item.ClientConnectionType == DeviceConnectionStatEnum.EnabledConnectedRfid)
                {
                    ViewModel.TotalEnabledConnectedRfid = item.Count;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowControlButtons(bool show)
        {
            if (!CheckAccess())
            {
                // Re-posts to the UI thread because AdminButton is a WPF control.
                Dispatcher.BeginInvoke(new Action<bool>(ShowControlButtons), show);
                return;
            }
            if (show)
            {
                AdminButton.IsEnabled = true;
                AdminButton.Visibility = Visibility.Visible;
            }
            else
            {
                AdminButton.IsEnabled = false;
                // Collapsed, unlike Hidden, also releases the button's layout space.
                AdminButton.Visibility = Visibility.Collapsed;
            }
        }

        #region Heartbeat Handlers

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDbPeripheralChange(UpdatedEntityData updatedEntityData)
        {
            // Devices are reloaded only when the server's peripheral timestamp is newer than the
            // console's last update. With no console yet, the change is ignored.
            if (_console != null && updatedEntityData.TimeStamp > _console.LastPeripheralUpdatedTime)
            {
                _console.UpdateDevices();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandlePeripheralMappingChnage(UpdatedEntityData updatedMappingData)
        {
            // Same watermark rule as for peripherals, using the console's last mapping update
            // time.
            if (_console != null && updatedMappingData.TimeStamp > _console.LastMappingUpdatedTime)
            {
                _console.UpdatePeripheralMappings();
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleSettingsChange(UpdatedEntityData settingsChangedDate)
        {
            // _lastSettingsUpdatedTime is the watermark here; an equal or older timestamp is
            // ignored.
            if (settingsChangedDate.TimeStamp > _lastSettingsUpdatedTime)
            {
                LoadSettingsFromServer();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadSettingsFromServer()
        {
            try
            {
                // ObtainParameters runs on a background task, so the heartbeat does not wait for
                // it. Its result is not read, and the surrounding catch covers only starting the
                // task, not failures inside it.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var result = ObtainParameters();
                    if (!result)
                    {
                        return result;
                    }

                    return result;
                });
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDbUserChnage(UpdatedEntityData updatedEntityData)
        {
            // There is no timestamp check here: LoadUsersList receives the server timestamp and
            // does any comparison itself.
            LoadUsersList(updatedEntityData.TimeStamp);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleExecutableChange(UpdatedEntityData exeChnagedData)
        {
            // The console receives the timestamp and does any comparison itself.
            _console.LoadExecutablesList(exeChnagedData.TimeStamp);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDeletedData(UpdatedEntityData userChnagedData)
        {
            // A sync is started only for a timestamp newer than _lastDeltelogUpdatedTime, which
            // SyncDeletedData advances.
            if (userChnagedData.TimeStamp > _lastDeltelogUpdatedTime)
            {
                LoadDeletedDataFromServer();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncDeletedData()
        {
            try
            {
                var response = ServiceManager.AdministratorService.GetDeleteLog(
                    Settings.Default.CustomerId.ToString(),
                    _lastDeltelogUpdatedTime, -1, -1); //sync only client related 
                if (response != null && response.Code == ReturnCode.Ok && response.ReturnValue != null)
                {
                    // The watermark moves to the newest DeletedTime in the reply. Example: entries
                    // deleted at T1 and a later T2 set _lastDeltelogUpdatedTime to T2. An empty
                    // reply leaves the watermark unchanged, and the callback then has nothing to
                    // apply.
                    var lasttem = response.ReturnValue.OrderByDescending(t => t.DeletedTime).FirstOrDefault();
                    if (lasttem != null)
                    {
                        _lastDeltelogUpdatedTime = lasttem.DeletedTime;
                    }
                    // The callback uses Dispatcher.Invoke, so this background thread waits until
                    // the UI thread has applied the deletions.
                    OnSyncDeleteLogCallback(response.ReturnValue);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("delete log sync error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSyncDeleteLogCallback(IList<DeleteLog> list)
        {
            // Dispatcher.Invoke is synchronous, unlike the BeginInvoke used by the other helpers
            // here, so SyncDeletedData returns only after the view-model lists are updated.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<IList<DeleteLog>>(OnSyncDeleteLogCallback), list);
                return;
            }

            try
            {
                // One try wraps the whole loop, so an exception on one entry stops the remaining
                // entries of this batch; the error is logged.
                foreach (var log in list)
                {
                    switch (log.EntityType)
                    {
                        // For User entries, Description is compared with LoginName. Only the first
                        // matching entry is removed from UserList and from EnabledUserList.
                        case EntityTypeEnum.User:
                            if (ViewModel != null)
                            {
                                var user = ViewModel.UserList.FirstOrDefault(t => t.LoginName == log.Description);
                                if (user != null)
                                {
                                    ViewModel.UserList.Remove(user);
                                }
                                var enabledUser = ViewModel.EnabledUserList.FirstOrDefault(t => t.LoginName == log.Description);
                                if (enabledUser != null)
                                {
                                    ViewModel.EnabledUserList.Remove(enabledUser);
                                }

                                if (Settings.Default.EnableOfflineMode)
                                {
                                    // With offline mode enabled, the user is also looked up in the
                                    // offline store by login name and deleted there by its UserId.
                                    var result = ServiceManager.OfflineService.GetUserByUserName(log.Description,
                                        "-1", "False");
                                    if (result != null && result.Code == ReturnCode.Ok &&
                                        result.ReturnValue != null)
                                    {
                                        NLogger.GetLogger(ModuleName.ControlPanel)
                                            .LogInfoMessage("Deleting user offline. ID: " + result.ReturnValue.UserId);
                                        ServiceManager.OfflineService.DeleteUser(result.ReturnValue.UserId.ToString());
                                    }
                                }

                            }
                            break;
                        // For UserGroup entries, Description is compared with the string form of
                        // this device's user group id, so deletions of other groups are ignored.
                        case EntityTypeEnum.UserGroup:
                            if (StaticData.DeviceUserGroup != null)
                            {
                                if (StaticData.DeviceUserGroup.UserGroupId.ToString().Equals(log.Description))
                                {
                                    // Only the first user carrying the group id is removed from
                                    // each list for each log entry.
                                    var userTest =
                                        ViewModel.UserList.FirstOrDefault(t => t.UserGroupIds.Contains(StaticData.DeviceUserGroup.UserGroupId));
                                    if (userTest != null)
                                    {
                                        ViewModel.UserList.Remove(userTest);
                                        if (Settings.Default.EnableOfflineMode)
                                        {
                                            // userTest is cast to User to read its LoginName for
                                            // the offline lookup.
                                            var result = ServiceManager.OfflineService.GetUserByUserName(((User)userTest).LoginName,
                                                "-1", "False");
                                            if (result != null && result.Code == ReturnCode.Ok &&
                                                result.ReturnValue != null)
                                            {
                                                NLogger.GetLogger(ModuleName.ControlPanel)
                                                    .LogInfoMessage("Deleting user offline group. ID: " +
                                                                    result.ReturnValue.UserId);
                                                ServiceManager.OfflineService.DeleteUser(
                                                    result.ReturnValue.UserId.ToString());
                                            }
                                        }

                                    }

                                    var enabledUser =
                                        ViewModel.EnabledUserList.FirstOrDefault(
                                            t => t.UserGroupIds.Contains(StaticData.DeviceUserGroup.UserGroupId));
                                    if (enabledUser != null)
                                    {
                                        ViewModel.EnabledUserList.Remove(enabledUser);
                                    }
                                }
                            }
                            break;
                        // Any deleted mapping reloads all peripheral mappings. A deleted
                        // peripheral is removed using the value in Description. Other entity types
                        // fall through the switch untouched.
                        case EntityTypeEnum.PeripheralMapping:
                            if (_console != null)
                            {
                                _console.UpdatePeripheralMappings();
                            }
                            break;
                        case EntityTypeEnum.Peripheral:
                            if (_console != null)
                            {
                                _console.DeletePeripheral(log.Description);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("delete log sync callback error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadDeletedDataFromServer()
        {
            try
            {
                // SyncDeletedData makes a blocking service call, so it runs on a background task.
                // The catch here covers only starting the task; SyncDeletedData logs its own
                // errors.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    SyncDeletedData();
                });
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleEventLogChanage(UpdatedEntityData updatedEntityData)
        {
              // The timestamp is forwarded without comparison, both for online and offline
              // heartbeat replies; any staleness check is left to UpdateAccordingToEventLog.
              UpdateAccordingToEventLog(updatedEntityData.TimeStamp);
         
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDbDeviceChnage(UpdatedEntityData updatedEntityData)
        {
            // The client control, if it has been created, always receives the timestamp. The
            // device itself is reloaded through UpdateDevice only when the timestamp is newer than
            // _lastDeviceUpdatedTime.
            if (_clientControl != null)
            {
                _clientControl.LoadDevices(updatedEntityData.TimeStamp);
            }

            if (updatedEntityData.TimeStamp > _lastDeviceUpdatedTime)
            {
                UpdateDevice();
            }
        }
        #endregion
    }
}
