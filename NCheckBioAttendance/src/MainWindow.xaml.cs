/*
 * Brings the attendance client from stored settings to a working service connection, and keeps a
 * local offline database in step with the server. ValidateSettings picks standalone or networked
 * mode from settings, from a server.txt in a folder given on the command line, or from the server
 * config, then starts the services and sets the status to VersionCheckPending. CheckServerVersion
 * checks the client and database versions, and when the server cannot be reached and offline mode
 * is on, it falls back to the local database and registers the device there.
 * InitializeOfflineOperation reads the device's user group from the server, uploads pending
 * offline punches through SyncOfflineDataCallback and SyncLogs, and wipes and rebuilds local data
 * when the database guid or user group no longer match. The methods share state through
 * Properties.Settings.Default, the StaticData statics and the _dbGuid field, and mostly report
 * progress by setting StaticData.Status rather than by returning results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using MahApps.Metro.Controls;
using Module.Utility.Util;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using ServiceUtil;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;

namespace NCheckBioAttendance {
    public partial class BaseWindow: MetroWindow {
        #region Init

        /// <summary>
        /// Reloads settings, chooses the execution mode and server endpoint, saves them back to
        /// settings, and starts the services with them. Any exception, including one from
        /// InitializeServices, is logged and swallowed. StaticData.Status therefore moves to
        /// VersionCheckPending only when every step succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateSettings() {
            try {
                // Reload discards in-memory changes, so the method starts from the stored values.
                Properties.Settings.Default.Reload();

                ExecutionMode mode;
                string ipAddress = default;
                int port = default;
                bool useHttpsForWeb = default;
                int webPort = default;
                bool lanOnly = default;
                // If ApplicationMode does not parse, TryParse leaves mode at the enum's default
                // value and the method carries on with it.
                Enum.TryParse(Properties.Settings.Default.ApplicationMode, out mode);

                // Element 0 is the program path, so a client folder is present only when there are
                // at least two arguments.
                var args = Environment.GetCommandLineArgs();
                if(args.Length > 1) {
                    try {
                        var clientFolder = args[1];
                        if(Directory.Exists(clientFolder)) {
                            var serverIpFile = Path.Combine(clientFolder, "server.txt");
                            if(File.Exists(serverIpFile)) {
                                NLogger.GetLogger(ModuleName.ControlPanel)
                                    .LogInfoMessage("server.txt file defined for client. Loading settings from it");
                                using(StreamReader fileReader = new StreamReader(serverIpFile)) {
                                    // The first line gives the address and the second the port,
                                    // each read as "label: value" with the text between the first
                                    // and second colon kept. For example, "Port: 8443" yields
                                    // "8443". A missing line or a line without a colon throws
                                    // before any setting is changed, and the inner catch logs it.
                                    string ipAdd = fileReader.ReadLine().Split(':')[1].Trim();
                                    string portNumber = fileReader.ReadLine().Split(':')[1].Trim();
                                    // Only when both values are non-empty is the client forced
                                    // into networked mode. The settings are saved and reloaded so
                                    // the file's values become the stored ones. Convert.ToInt32
                                    // throws on a non-numeric port, which the inner catch logs.
                                    if(!String.IsNullOrEmpty(ipAdd) && !String.IsNullOrEmpty(portNumber)) {
                                        Properties.Settings.Default.ServerIpAddress = ipAdd;
                                        Properties.Settings.Default.ServerPortHttps = Convert.ToInt32(portNumber);
                                        Properties.Settings.Default.ApplicationMode = ExecutionMode.Networked.ToString();
                                        Properties.Settings.Default.ActualServerMode = ExecutionMode.Networked.ToString();
                                        Properties.Settings.Default.Save();
                                        Properties.Settings.Default.Reload();
                                        // Updating the local mode sends control into the networked
                                        // branch below instead of the server-config lookup.
                                        mode = ExecutionMode.Networked;
                                    }
                                }
                            }
                        }
                    }catch(Exception e) {
                        NLogger.GetLogger(ModuleName.ControlPanel)
                            .LogInfoMessage("Applying ip and port from command line failed");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                    }

                }
                // Standalone mode asks the local server config for the endpoint and stores it.
                // ApplicationMode stays Standalone, while ActualServerMode records the mode the
                // config reported.
                if(mode == ExecutionMode.Standalone) {
                    // This is read before the settings are rewritten below. IsNetworkMode
                    // therefore reflects the ActualServerMode stored by the previous run, not the
                    // one found now.
                    ViewModel.IsNetworkMode = Properties.Settings.Default.ActualServerMode.Equals(ExecutionMode.Networked.ToString());
                    try {
                        ServerConfig.GetNetworkSettings(ref mode, ref ipAddress, ref port, ref useHttpsForWeb,
                            ref webPort, ref lanOnly);
                    }catch(Exception e) {
                        // If the config cannot be read, a fixed local endpoint is used so the
                        // services can still start: localhost on port 8010, and web port 8000
                        // without HTTPS.
                        mode = ExecutionMode.Standalone;
                        ipAddress = "localhost";
                        port = 8010;
                        useHttpsForWeb = false;
                        webPort = 8000;
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Cant read from server config. Loading default values");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                    }
                    Properties.Settings.Default.ServerIpAddress = ipAddress;
                    Properties.Settings.Default.ServerPortHttps = port;
                    Properties.Settings.Default.ApplicationMode = ExecutionMode.Standalone.ToString();
                    Properties.Settings.Default.ActualServerMode = mode.ToString();
                    Properties.Settings.Default.WebPort = webPort;
                    Properties.Settings.Default.UseHttpsForWeb = useHttpsForWeb;
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();
                } else {
                    // In networked mode the endpoint comes straight from the saved settings, which
                    // the server.txt step may have just rewritten.
                    ViewModel.IsNetworkMode = true;
                    port = Properties.Settings.Default.ServerPortHttps;
                    // Re-parsing from settings gives the mode that InitializeServices receives;
                    // after server.txt it is Networked.
                    Enum.TryParse(Properties.Settings.Default.ApplicationMode, out mode);
                }

                // The address argument is always taken from settings, so both branches must have
                // stored it before this call.
                ServiceManager.InitializeServices(Properties.Settings.Default.ServerIpAddress, port, mode);
                // Reached only when nothing above threw.
                StaticData.Status = ClientStatus.VersionCheckPending;
            } catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Uploads every locally stored punch to the server in pages of 100 and shows a sync
        /// message while it runs. For example, 250 records are read as pages at offsets 0, 100 and
        /// 200 holding 100, 100 and 50 records. With exactly 200 records, the third read is empty
        /// and is not added. Any failure is logged and the remaining pages are skipped; the message
        /// is cleared in finally either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncOfflineDataCallback() {
            try {
                SetSyncMessage(Module.Utility.Resources.Resources.Synchronizing);
                var offset = 0;
                // The same query is repeated with only the offset changing. The upper bound one
                // day ahead keeps records stamped up to now inside the range.
                var retVal = ServiceManager.OfflineService.GetRawEventLogViewWithDataRange(Properties.Settings.Default.CustomerId, -1L, -1L, -1L, false, false, DateTime.MinValue, DateTime.Now.AddDays(1), offset, 100);
                // A full page may mean more records follow. A short page ends the loop.
                // All pages are read before any upload, since uploading deletes local records.
                var pages = new List<IList<EventLogViewWithData>>();
                while(retVal.ReturnValue.Count == 100) {
                    pages.Add(retVal.ReturnValue);
                    offset += 100;
                    retVal = ServiceManager.OfflineService.GetRawEventLogViewWithDataRange(Properties.Settings.Default.CustomerId, -1L, -1L, -1L, false,
                        false, DateTime.MinValue, DateTime.Now.AddDays(1), offset, 100);
                }
                if(retVal.ReturnValue.Count >0) {
                    pages.Add(retVal.ReturnValue);
                }
                foreach(var page in pages) {
                    SyncLogs(page);
                }
                // Reached only after every page was sent without an exception, so a failed sync
                // keeps the local error modalities.
                ServiceManager.OfflineService.ClearAllErrorModalities();
            }catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Sync offline data failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }finally {
                SetSyncMessage("");
            }
        }

        /// <summary>
        /// Converts one page of local punches to the server's format, sends it in a single call,
        /// and deletes each local record the server answered for. Records with no matching answer
        /// stay local and are sent again on the next sync. The same holds for a whole page whose
        /// call returned null or a non-Ok code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncLogs(IList<EventLogViewWithData> offlineRecords) {
            var syncList = new List<OfflineEventLogData>();
            foreach(var r in offlineRecords) {
                var sData = new OfflineEventLogData() {
                    Lat = r.Lat, Lon = r.Lon, Alt = r.Alt, OfflineId = r.EventLogId, TimeStamp = r.TimeStamp, UserId = ServiceManager.OfflineService.GetUser(r.UserId.ToString()).ReturnValue.LongField5
                };
                var data = r.LoginData;
                var list = new List<IdentificationTypeValuePair>();
                // A record without login data is still sent, with an empty IdData list rather than
                // null.
                if(data != null && data.Count > 0) {
                    list.AddRange(data.Select(e => new IdentificationTypeValuePair(){
                        IdType = e.IdentificationType,
                        IdentificationValue = e.IDValue,
                        DeviceType = e.DeviceType
                    }));
                }
                sData.IdData = list;
                syncList.Add(sData);
            }

            // The batch carries the database guid read in InitializeOfflineOperation, together
            // with the device id and code from StaticData.Device.
            var retVal = ServiceManager.AdministratorService.SyncOfflineEventLogs(Properties.Settings.Default.CustomerId.ToString(), StaticData.Device.DeviceId.ToString(), StaticData.Device.DeviceCode,
                _dbGuid, syncList);
            if(retVal != null && retVal.Code == ReturnCode.Ok) {
                foreach(var item in retVal.ReturnValue) {
                    // Server results are paired with sent punches by the offline record id.
                    var offlineLog = syncList.Where(x => x.OfflineId == item.offlineId).FirstOrDefault();
                    if(offlineLog == null) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Offline log not found");
                        continue;
                    }
                    // The status chain only chooses the log text. Any status, including ones not
                    // listed here, reaches the delete below.
                    if(item.Status == TaskEnrollmentStatusCode.Success) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs success. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.DuplicateRecord) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs duplicate record. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.UserBlocked) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs UserBlocked. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.UserNotFound) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs UserNotFound. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.TasksNotFound) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs TasksNotFound. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.EventNotFound) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs EventNotFound. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.RestrictedTimestamp) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs RestrictedTimestamp. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.FirstEventNotFound) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs FirstEventNotFound. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.LastEventNotFound) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs LastEventNotFound. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    } else if(item.Status == TaskEnrollmentStatusCode.EnrollmentFailed) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"SyncLogs EnrollmentFailed. User id {offlineLog.UserId}. Timestamp {offlineLog.TimeStamp}");
                    }
                    // Deleting on every answered status, failures included, means a punch the
                    // server answered with an error is not sent again.
                    ServiceManager.OfflineService.DeleteOfflineEventLog(item.offlineId.ToString());
                }
            }
        }

        /// <summary>
        /// Asks the server whether this client version is supported and reads its database version;
        /// both calls must return Ok for the connected path. Otherwise the client falls back to the
        /// offline database when it is enabled and can be created, or marks the version as not
        /// obtained. An exception sets SettingsNotValidated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckServerVersion() {
            try {
                var clientVersion = CoreVersion.GetVersion();
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"Client version {clientVersion.ToString()}");
                var retVal = ServiceManager.AdministratorService.IsVersionSupported(clientVersion.ToString());
                var dbRetVal = ServiceManager.AdministratorService.GetDatabaseVersion(Properties.Settings.Default.CustomerId.ToString());

                if(retVal != null && retVal.Code == ReturnCode.Ok && dbRetVal != null && dbRetVal.Code == ReturnCode.Ok) {
                    StaticData.ServerDbVersion = dbRetVal.ReturnValue;
                    // The web button is shown only when the server reports a non-empty web URI.
                    var url = ServiceManager.AdministratorService.GetWebUri(Properties.Settings.Default.CustomerId.ToString());
                    if(url != null && !String.IsNullOrEmpty(url.ReturnValue)) {
                        ShowWebButton(true);
                    } else {
                        ShowWebButton(false);
                    }
                    // A supported version moves the client on to NoSession; an unsupported one
                    // stops at ServerVersionIncompatible.
                    StaticData.Status = retVal.ReturnValue ? ClientStatus.NoSession : ClientStatus.ServerVersionIncompatible;
                } else {
                    if(retVal == null) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("retVal null");
                    }else if(retVal.Code != ReturnCode.Ok) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("retVal code null");
                    }
                    if(dbRetVal == null) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("dbRetVal null");
                    } else if(dbRetVal.Code != ReturnCode.Ok) {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("dbRetVal code null");
                    }
                    // CreateOfflineDatabase runs only when offline mode is enabled, because &&
                    // stops at the first false operand.
                    if(Properties.Settings.Default.EnableOfflineMode && CreateOfflineDatabase()) {
                        ServiceManager.InitializeOfflineService(DataBaseManager.GetConnectionString(GetOfflineDbName(), "YOUR_OFFLINE_DB_PASSWORD", String.Empty));
                        // Called without isConnected, so the offline device record also becomes
                        // StaticData.Device and later steps work against the local database.
                        OfflineDeviceRegister();
                        StaticData.Status = ClientStatus.Disconnected;
                    }
                    else {
                        StaticData.Status = ClientStatus.VersionNotObtained;
                    }
                    
                }
            } catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                StaticData.Status = ClientStatus.SettingsNotValidated;
            }
        }

        /// <summary>
        /// Registers this machine in the local database as an active client device, under the
        /// customer id and hardware id, with "-1" as the device id. On Ok the returned device is
        /// stored as StaticData.OfflineDevice. When isConnected is false, it also replaces
        /// StaticData.Device. A non-Ok code or an exception is only logged, leaving both statics as
        /// they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OfflineDeviceRegister(bool isConnected = false) {
            try
            {
                var offlineDevice = new NCheck.Core.Model.Device() {
                    CreatedDate = DateTime.Now.ToLocalTime(),
                    ModifiedDate = DateTime.Now.ToLocalTime(),
                    CustomerId = Properties.Settings.Default.CustomerId,
                    DeviceCode = Properties.Settings.Default.HardwareId,
                    Status = DeviceStatus.Active,
                    Description = Environment.MachineName,
                    DeviceType = DeviceType.Client
                };

                var retVal = ServiceManager.OfflineService.PutDevice("-1",offlineDevice);
                if(retVal.Code == ReturnCode.Ok) {
                    if(!isConnected) {
                        StaticData.Device = retVal.ReturnValue;
                    }

                    StaticData.OfflineDevice = retVal.ReturnValue;
                }
                else {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("offline put device return code" + retVal.Code.ToString());
                }
            }catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Offline device register failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWebButton(bool show) {
            // Dispatcher.Invoke runs this same method on the UI thread and blocks until it
            // finishes. The re-entered call passes CheckAccess and sets the visibility.
            if(!Dispatcher.CheckAccess()) {
                Dispatcher.Invoke(new Action<bool>(ShowWebButton),show);
                return;
            }

            try {
                ButtonWebUi.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError($"ShowWebButton error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }

        }

        /// <summary>
        /// Registers the device through the server and stores the result in StaticData.Device. It
        /// then sets DeviceNotEnabled for a blocked device and DeviceEnabled otherwise. On a non-Ok
        /// code the status is left unchanged. There is no try block here, so exceptions reach the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeviceRegister(string deviceId, NCheck.Core.Model.Device device) {
            var retVal = ServiceManager.AdministratorService.PutDevice(deviceId, device);
            if(retVal.Code == ReturnCode.Ok) {
                StaticData.Device = retVal.ReturnValue;
                // SetLocationEvent is called only after a successful registration, and before the
                // status is set.
                SetLocationEvent();
                if(StaticData.Device.Status == DeviceStatus.Blocked)
                {
                    StaticData.Status = ClientStatus.DeviceNotEnabled;
                }
                else {
                    StaticData.Status = ClientStatus.DeviceEnabled;
                }
            }
            else {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("put device return code" + retVal.Code.ToString());
            }
        }

        /// <summary>
        /// Prepares offline operation while connected. It reads the server database guid and the
        /// device's user group. When offline mode is on, it then opens the local database,
        /// registers the offline device, uploads pending punches, and wipes local data if the guid
        /// or group no longer match. Each early return sets InitilizingOfflineOperationFailed.
        /// Otherwise the method ends at OfflineOperationInitialized, including when offline mode is
        /// off or the database cannot be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeOfflineOperation() {
            try {
                // Kept in a field because SyncLogs sends it with every batch and it is compared
                // with the local guid below.
                _dbGuid = ServiceManager.AdministratorService.GetDatabaseGuid(Properties.Settings.Default.CustomerId.ToString()).ReturnValue;
                // Both groups are cleared first, so a failed lookup leaves them null rather than
                // holding values from an earlier run.
                StaticData.DeviceUserGroup = null;
                StaticData.OfflineDeviceUserGroup = null;
                var devUgRetVal = ServiceManager.AdministratorService.GetAttachedUserGroupsToDevice(StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture));
                if(devUgRetVal.Code != ReturnCode.Ok) {
                    StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                    return;
                }
                var userGroups = devUgRetVal.ReturnValue.ToList();
                if(userGroups.Count > 0) {
                    // Only the first attached group is used; with none, DeviceUserGroup stays
                    // null.
                    StaticData.DeviceUserGroup = userGroups.First();
                }
                if(Properties.Settings.Default.EnableOfflineMode) {
                    if(CreateOfflineDatabase()) {
                        ServiceManager.InitializeOfflineService(DataBaseManager.GetConnectionString(GetOfflineDbName(), "YOUR_OFFLINE_DB_PASSWORD", String.Empty));
                        // With isConnected true, StaticData.Device stays the server device, whose
                        // id and code SyncLogs uploads.
                        OfflineDeviceRegister(true);
                        // Pending punches are uploaded before the possible wipe below, so records
                        // the server answers for are sent before local data is deleted.
                        SyncOfflineDataCallback();
                        var retVal = ServiceManager.OfflineService.GetAttachedUserGroupsToDevice(StaticData.OfflineDevice.DeviceId.ToString(CultureInfo.InvariantCulture));
                        if(retVal.Code != ReturnCode.Ok) {
                            StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                            return;
                        }

                        // FirstOrDefault gives null when the local device has no group.
                        // DeviceUserGrpChanged treats that as a change whenever the server device
                        // has one.
                        StaticData.OfflineDeviceUserGroup = retVal.ReturnValue.FirstOrDefault();

                        var offlineDbGuid = ServiceManager.OfflineService.GetDatabaseGuid(Properties.Settings.Default.CustomerId.ToString());
                        var usrGrpChanged = DeviceUserGrpChanged();
                        // A different database guid or a changed group clears all local error
                        // modalities, event logs, identification records, users and devices, then
                        // stores the server guid. For example, matching guids with server group
                        // "Shift A" and local group null still wipe, because the group counts as
                        // changed.
                        if(!_dbGuid.Equals(offlineDbGuid.ReturnValue) | usrGrpChanged) {
                            ServiceManager.OfflineService.ClearAllErrorModalities();
                            ServiceManager.OfflineService.DeleteAllEventLogs();
                            ServiceManager.OfflineService.DeleteAllIdentificationRecords(Properties.Settings.Default.CustomerId.ToString());
                            ServiceManager.OfflineService.DeleteAllUsers(Properties.Settings.Default.CustomerId.ToString());
                            ServiceManager.OfflineService.DeleteAllDevices(Properties.Settings.Default.CustomerId.ToString());
                            ServiceManager.OfflineService.SetDatabaseGuid(_dbGuid);

                            // Only a group change rebuilds the group link; a guid change alone
                            // just wipes data.
                            if(usrGrpChanged) {
                                
                                // The device is first detached from its old local group, when
                                // there is one.
                                if(StaticData.OfflineDeviceUserGroup!= null) {
                                    var detachRetVal = ServiceManager.OfflineService.DettachDevicesFromUserGroup(StaticData.OfflineDeviceUserGroup.UserGroupId.ToString(),
                                        new List<long>(){StaticData.OfflineDevice.DeviceId});
                                    if(detachRetVal.Code != ReturnCode.Ok) {
                                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("DettachDevicesFromUserGroup failed");
                                        StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                                        return;
                                    }
                                }
                                

                                if(StaticData.DeviceUserGroup != null) {
                                    // The local group is matched to the server group by name. When
                                    // it does not exist, it is created from the server group's
                                    // name, description and role.
                                    NCheckServiceReturnValue<UserGroup> offUGRetval = ServiceManager.OfflineService.GetUserGroupByName(StaticData.DeviceUserGroup.Name);
                                    if(offUGRetval.Code != ReturnCode.Ok) {
                                        StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                                        return;
                                    }

                                    if(offUGRetval.ReturnValue == null) {
                                        var userGrp = new UserGroup() { Name = StaticData.DeviceUserGroup.Name, Description = StaticData.DeviceUserGroup.Description,Role=StaticData.DeviceUserGroup.Role, CreatedDate = DateTime.Now, ModifiedDate = DateTime.Now };
                                        var putRetVal = ServiceManager.OfflineService.PutUserGroup("-1", userGrp);

                                        if(putRetVal.Code != ReturnCode.Ok) {
                                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Put offline User Group failed");
                                            StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                                            return;
                                        }
                                        // PutUserGroup returns the new id, which is copied into
                                        // the object kept as OfflineDeviceUserGroup.
                                        userGrp.UserGroupId = putRetVal.ReturnValue;
                                        StaticData.OfflineDeviceUserGroup = userGrp;
                                    } else {
                                        StaticData.OfflineDeviceUserGroup = offUGRetval.ReturnValue;
                                    }

                                    // Attaches the local device to the found or created group. The
                                    // next run then compares equal names and skips this rebuild.
                                    var attchRetVal = ServiceManager.OfflineService.AttachDevicesToUserGroup("1", StaticData.OfflineDeviceUserGroup.UserGroupId.ToString(),
                                        new List<long>(){StaticData.OfflineDevice.DeviceId});

                                    if(attchRetVal.Code != ReturnCode.Ok) {
                                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Offline AttachDevicesToUserGroup failed");
                                        StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
                                        return;
                                    }

                                }


                            }
                        }
                    }
                    else {
                        // A database that cannot be created is only logged; execution still falls
                        // through to OfflineOperationInitialized.
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Creating offline databae failed");
                    }
                }
                StaticData.Status = ClientStatus.OfflineOperationInitialized;
            }catch(Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("InitializeOfflineOperation failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                StaticData.Status = ClientStatus.InitilizingOfflineOperationFailed;
            }
        }

        /// <summary>
        /// Reports whether the server group and the local group differ. It returns false when both
        /// are null, or when both exist with equal names. It returns true when only one exists or
        /// the names differ. For example, server "Shift A" against local "Shift B" gives true, and
        /// null against null gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeviceUserGrpChanged() {
            if(StaticData.DeviceUserGroup == null && StaticData.OfflineDeviceUserGroup == null) {
                return false;
            }
            if(StaticData.DeviceUserGroup != null &&
               StaticData.OfflineDeviceUserGroup != null && StaticData.DeviceUserGroup.Name.Equals(StaticData.OfflineDeviceUserGroup.Name)) {
                return false;
            }

            return true;
        }

        #endregion
    }
}
