using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using Module.Utility.Util;
using Neurotec.Biometrics;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;
using Translation = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance
{
    /// <summary>
    /// Interaction logic for BaseWindow.xaml
    /// </summary>
    public partial class BaseWindow : MetroWindow
    {
        #region Delegates

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetTaskList()
        {
            // The loading flag is cleared on both the success and the failure path.
            ViewModel.IsLoadingTasks = true;
            var result = ServiceManager.AdministratorService.GetAttachedTasksFromCustomer(Settings.Default.CustomerId.ToString());
            if (result.Code == ReturnCode.Ok)
            {
                // Tasks are appended to the shared list without clearing it first, so repeated
                // calls add the same tasks again.
                result.ReturnValue.ToList().ForEach(test => StaticData.TaskList.Add(test));
                // First() throws when the server returns an empty task list, and nothing in this
                // method catches it.
                StaticData.SelectedTask = StaticData.TaskList.First();
                StaticData.Status = ClientStatus.TaskListInitialized;
            }
            else
            {
                StaticData.Status = ClientStatus.TaskInitilizationFailed;
            }
            ViewModel.IsLoadingTasks = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetUserGroups(string deviceId)
        {
            var response = LoadUserGroups();
            // The deviceId argument is not used. The groups are loaded by customer id.
            StaticData.Status = response
                                        ? ClientStatus.UserGroupsInitialized
                                        : ClientStatus.UserGroupInitilizationFailed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadUserGroups()
        {
            try
            {
                ViewModel.IsLoadingUserGroups = true;
                // The two -1 arguments are passed as they stand for the range.
                var result = ServiceManager.AdministratorService.GetUserGroupRangeByCustomerId(Settings.Default.CustomerId.ToString(), -1, -1);
                if (result.Code == ReturnCode.Ok)
                {
                // Groups are appended to the shared list without clearing it first.
                result.ReturnValue.ToList().ForEach(x=>StaticData.UserGroups.Add(x));

                    ViewModel.IsLoadingUserGroups = false;
                    return true;
                }
              
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a false result. The loading flag is
                // cleared below on every path.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("LoadUserGroups failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            ViewModel.IsLoadingUserGroups = false;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitSession(InitRequest ar)
        {
            // The status starts as failed and only becomes SessionInitialized once the settings
            // load, the server call and the reply status all succeed, so any early exit leaves the
            // failure recorded.
            StaticData.Status = ClientStatus.SesionInitializingFailed;
            // Settings are loaded before the session request, so the thresholds and schedule are
            // already applied when the peripherals are refreshed below.
            if (ObtainParameters())
            {
                var result = ServiceManager.AdministratorService.InitSession(ar);
                if (result.Code == ReturnCode.Ok)
                {
                    if (result.ReturnValue.Status == InitReplyStatus.Accepted)
                    {
                        
                        StaticData.Status = ClientStatus.SessionInitialized;
                        StaticData.SessionId = result.ReturnValue.SessionId;

                        UpdateConnectionInformation();

                        // The peripherals are refreshed only after a session id has been stored.
                        _console.RefreshPeripherals();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ObtainParameters()
        {
            int? livenessMode = null;
            int? livenessThreshold = null;
            try
            {
                var result = ServiceManager.AdministratorService.GetSettings(Settings.Default.CustomerId.ToString(),
                                                                             string.Empty,
                                                                             string.Empty,
                                                                             _lastSettingsUpdatedTime);
                if (result != null)
                {
                    if (result.Code == ReturnCode.Ok)
                    {
                        var list = result.ReturnValue;
                        foreach (DbSetting setting in list)
                        {
                            var dbSetting = setting;
                            // Keeps the newest LastUpdatedDate seen so far. The next GetSettings
                            // call passes it, so later syncs can ask only for newer settings.
                            if (dbSetting.LastUpdatedDate > _lastSettingsUpdatedTime)
                            {
                                _lastSettingsUpdatedTime = dbSetting.LastUpdatedDate;
                            }
                            // Only keys not yet cached are added. A key already present keeps its
                            // first DbSetting object in _dbSettings, even when a newer value
                            // arrives.
                            var existingSetting = _dbSettings.FirstOrDefault(s => s.SettingsKey == dbSetting.SettingsKey);
                            if (existingSetting == null)
                            {
                                _dbSettings.Add(dbSetting);
                            }

                            // Get Task Start time
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.STARTTIMEOFDAY.ToString()))
                            {
                                DateTime startTime;
                                if (DateTime.TryParse(dbSetting.SettingsValue, out startTime))
                                {
                                    StaticData.TaskStartTime = startTime;
                                }
                            }
                            else if (dbSetting.SettingsKey.Equals(SettingsEnum.STARTDAYOFWEEK.ToString()))
                            {
                                DayOfWeek firstWeekDay;
                                // When parsing fails, the out value is default(DayOfWeek), which
                                // is Sunday, and that value is still stored.
                                Enum.TryParse(dbSetting.SettingsValue, out firstWeekDay);
                                StaticData.FirstDayOfWeek = firstWeekDay;

                            }
                            else if (dbSetting.SettingsKey.Equals(SettingsEnum.STARTDAYOFMONTH.ToString()))
                            {
                                // int.Parse throws on a non-numeric value. The catch below then
                                // turns the whole sync into a false result, and the settings that
                                // follow are not applied.
                                StaticData.MonthStartDate = int.Parse(dbSetting.SettingsValue);
                            }

                            // News from admin
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICENEWS.ToString()))
                            {
                                StaticData.DeviceNews = dbSetting.SettingsValue;
                            }
                            else if (dbSetting.SettingsKey.Equals(SettingsEnum.SHOWDEVICENEWS.ToString()))
                            {
                                bool isServerMessagesEnabled;
                                bool.TryParse(dbSetting.SettingsValue, out isServerMessagesEnabled);
                                Settings.Default.IsServerMessagesEnabled = isServerMessagesEnabled;
                            }

                            // Device is always on configs
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICESALWAYSON.ToString()))
                            {
                                bool isDevicesAlwaysOn = true;
                                // When parsing fails, bool.TryParse sets the out value to false,
                                // so the initial true does not survive an unparsable value.
                                bool.TryParse(dbSetting.SettingsValue, out isDevicesAlwaysOn);
                                Settings.Default.DevicesAlwaysOn = isDevicesAlwaysOn;
                            }

                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICESSUTDOWNTIME.ToString()))
                            {
                                int shutdownInterval = 5;
                                // When parsing fails, int.TryParse sets the out value to 0, so the
                                // initial 5 does not survive an unparsable value.
                                int.TryParse(dbSetting.SettingsValue, out shutdownInterval);
                                Settings.Default.DeviceShutdownInterval = shutdownInterval;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICESONFORPERIOD.ToString()))
                            {
                                bool isDevicesAlwaysOnPeriodEnabled;
                                bool.TryParse(dbSetting.SettingsValue, out isDevicesAlwaysOnPeriodEnabled);
                                Settings.Default.DevicesAlwaysOnPeriodEnabled = isDevicesAlwaysOnPeriodEnabled;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICESONFROMPERIOD.ToString()))
                            {
                                DateTime devicesAlwaysOnFrom;
                                // When parsing fails, the out value is DateTime.MinValue, and that
                                // value is stored.
                                DateTime.TryParse(dbSetting.SettingsValue, out devicesAlwaysOnFrom);
                                Settings.Default.DevicesAlwaysOnFrom = devicesAlwaysOnFrom;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.DEVICESONTOPERIOD.ToString()))
                            {
                                DateTime devicesAlwaysOntTo;
                                DateTime.TryParse(dbSetting.SettingsValue, out devicesAlwaysOntTo);
                                Settings.Default.DevicesAlwaysOnTo = devicesAlwaysOntTo;
                            }

                            //Quality and thresholds
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.FACETHRESHOULD.ToString()))
                            {
                                byte faceQualityThreshold = 50;
                                // When parsing fails, byte.TryParse sets the out value to 0, not
                                // 50. That includes values outside 0–255, such as "300".
                                byte.TryParse(dbSetting.SettingsValue, out faceQualityThreshold);
                                Settings.Default.FaceQualityThreshold = faceQualityThreshold;
                                _console.ChangeFaceQualityThreshold(faceQualityThreshold);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("FaceQualityThreshold: {0}", faceQualityThreshold));
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.FACECONFIDENCE.ToString()))
                            {
                                byte faceConfidenceThreshold = 50;
                                byte.TryParse(dbSetting.SettingsValue, out faceConfidenceThreshold);
                                Settings.Default.FaceConfidenceThreshold = faceConfidenceThreshold;
                                _console.ChangeFaceConfidenceThreshold(faceConfidenceThreshold);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("FaceConfidenceThreshold: {0}", faceConfidenceThreshold));
                            }

                            //finger
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.FINGERTHRESHOULD.ToString()))
                            {
                                byte fingerQualityThreshold = 50;
                                byte.TryParse(dbSetting.SettingsValue, out fingerQualityThreshold);
                                Settings.Default.FingerQualityThreshold = fingerQualityThreshold;
                                _console.ChangeFingerQualityThreshold(fingerQualityThreshold);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("FingerQualityThreshold: {0}", fingerQualityThreshold));
                            }

                            //iris
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.IRISTHRESHOULD.ToString()))
                            {
                                byte irisQualityThreshold = 50;
                                byte.TryParse(dbSetting.SettingsValue, out irisQualityThreshold);
                                Settings.Default.IrisQualityThreshold = irisQualityThreshold;
                                _console.ChangeIrisQualityThreshold(irisQualityThreshold);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("IRISTHRESHOULD: {0}", irisQualityThreshold));
                            }

                            if (dbSetting.SettingsKey.Equals(SettingsEnum.SAVEEVENTLOGIMAGES.ToString()))
                            {
                                bool saveEventLogImages = true;
                                bool.TryParse(dbSetting.SettingsValue, out saveEventLogImages);
                                Settings.Default.SaveEventLogImages = saveEventLogImages;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.SAVEERRORMODALTIES.ToString()))
                            {
                                bool SendUnidentifiedTemplates = true;
                                bool.TryParse(dbSetting.SettingsValue, out SendUnidentifiedTemplates);
                                Settings.Default.SendUnidentifiedTemplates = SendUnidentifiedTemplates;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.FACETEMPLATESIZE.ToString()))
                            {
                                // Any value other than "Large", compared case-insensitively, gives
                                // Small. For example, "large" gives Large and "medium" gives
                                // Small.
                                var templateSize = NTemplateSize.Small;
                                if (dbSetting.SettingsValue.Equals("Large", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    templateSize = NTemplateSize.Large;
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("TEMPLATE SIZE: LARGE");
                                }
                                else
                                {
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("TEMPLATE SIZE: SMALL");
                                }
                                // The enum is stored as its integer value because the setting is
                                // an int.
                                Settings.Default.FaceTemplateSize = (int)templateSize;
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.LIVENESSMODE.ToString()))
                            {
                                // Liveness values are held in locals and written only after the
                                // loop, so a setting missing from this sync leaves the saved value
                                // unchanged. Int32.Parse throws on bad input, which makes the
                                // method return false.
                                livenessMode = Int32.Parse(dbSetting.SettingsValue);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("LIVENESSMODE: " + dbSetting.SettingsValue);
                            }
                            if (dbSetting.SettingsKey.Equals(SettingsEnum.LIVENESSTHRESHOULD.ToString()))
                            {
                                livenessThreshold = Int32.Parse(dbSetting.SettingsValue);
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("LIVENESSTHRESHOULD: " + dbSetting.SettingsValue);
                            }
                        }
                        // The offline store receives the whole list from this call only when
                        // offline mode is enabled and the service exists.
                        if (Settings.Default.EnableOfflineMode && ServiceManager.OfflineService != null)
                        {
                            ServiceManager.OfflineService.SetSettings(list);
                        }
                    }
                    
                }
                if (livenessMode != null)
                {
                    Settings.Default.LivenessMode = livenessMode.Value;
                }
                if (livenessThreshold != null)
                {
                    Settings.Default.LivenessThreshold = livenessThreshold.Value;
                }
                // Saving persists every value assigned above. Reload then re-reads the stored
                // values so that later reads see the persisted state.
                Settings.Default.Save();
                Settings.Default.Reload();
                OnSyncSettingsCallback(result.ReturnValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSyncSettingsCallback(IList<DbSetting> list)
        {
            // UI work must run on the dispatcher thread. Calls from a background thread re-enter
            // this method synchronously through Dispatcher.Invoke.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<IList<DbSetting>>(OnSyncSettingsCallback), list);
                return;
            }

            // Errors from applying the parameters or updating the news are logged and not
            // rethrown, so a settings sync cannot stop its caller.
            try
            {
                _console.ApplyParams();
                _console.UpdateNews();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Settings sync callback error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PingServer()
        {
            // The flag skips a new ping while one is still running, so ping tasks do not pile up.
            // The check and the set happen on different threads without a lock.
            if (_pingInprogress)
            {
                return;
            }
            // The request is built on the calling thread, before the task starts, and captures the
            // device, session and current time at that moment.
            var pingRequest = new StatusRequest
            {
                ClientId = StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture),
                ClientCode = StaticData.Device.DeviceCode.ToString(CultureInfo.InvariantCulture),
                CustomerId = Settings.Default.CustomerId,
                SessionId = StaticData.SessionId,
                TimeStamp = DateTime.Now
            };
            // The heartbeat runs in PingCallback (MainWindow.Heartbeat), which keeps _pingInprogress set while it runs.
            System.Threading.Tasks.Task.Factory.StartNew(() => PingCallback(pingRequest));
            // An older form of the ping below reads a reply it never requests (a null result): kept out of the build.
#if false
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The flag is set inside the task, so a second call made before the task starts
                // can still pass the check above.
                _pingInprogress = true;
                NCheckServiceReturnValue<InitReply> result = null;
                if (result.Code == ReturnCode.Ok)
                {
                    // SessionAlreadyInitialized counts as connected here, in the same way as
                    // Success.
                    if (result.ReturnValue.Status == InitReplyStatus.Accepted || result.ReturnValue.Status == InitReplyStatus.Accepted)
                    {
                        StaticData.Status = ClientStatus.SessionInitialized;
                        StaticData.SessionId = result.ReturnValue.SessionId;
                        // The settings are re-synced on each successful ping. If that sync fails,
                        // the window shows as disconnected even though the ping reply succeeded.
                        var s = ObtainParameters();
                        if (s == false)
                        {
                            ShowStatusDisconnected();
                            _pingInprogress = false;
                            return;
                        }
                        OnSyncSettingsCallback(result.ReturnValue.Settings);
                        ShowStatusConnected();
                    }
                    else
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("PingServer Error: {0}", result.ReturnValue.Message));
                        ShowStatusDisconnected();
                    }
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("PingServer Error: {0}", result.Message));
                    ShowStatusDisconnected();
                }
                _pingInprogress = false;
            });
#endif
        }
        #endregion

        #region UI


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowStatusDisconnected()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Re-enters this method on the UI thread so that the icons and the message are
                // changed only there.
                Dispatcher.Invoke(ShowStatusDisconnected);
                return;
            }
            SetProgressMessage(MessageType.Error, string.Format("{0}. {1}", Translation.ServerNotConnected, Translation.TryingToConnect));
            // Exactly one of the two icons is visible at a time.
            DisconnectedIcon.Visibility = Visibility.Visible;
            ConnectedIcon.Visibility = Visibility.Collapsed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowStatusConnected()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(ShowStatusConnected);
                return;
            }
            // An empty message clears any earlier error text.
            SetProgressMessage(MessageType.None, "");
            DisconnectedIcon.Visibility = Visibility.Collapsed;
            ConnectedIcon.Visibility = Visibility.Visible;
        }

        #endregion
    }
}
