/*
 * Hosts the control-panel view of the local server: it watches the Windows service, shows the
 * server's status and configuration, and lets the user start or stop the service, change network
 * settings and pick, create or import a database. A background monitor loop polls the service and
 * the server's status proxy, then marshals each update onto the UI thread through the Dispatcher.
 * It also refreshes OriginalConfigInfo from the server and keeps ConfigInfo as an editable copy.
 * Edits to either copy recompute the NetworkModeChanged and DatabaseChanged flags that the XAML
 * binds to. Database and network actions run ExecutionUtil with ResetNetwork first, then call the
 * shared status proxy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ControlzEx;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Proxies;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Forms;
using Module.Utility.Shared;
using Module.Utility.Util;
using Binding = System.ServiceModel.Channels.Binding;
using Translation = Module.Utility.Resources.Resources;
using Timer = System.Windows.Forms.Timer;
using UserControl = System.Windows.Controls.UserControl;
using Task = System.Threading.Tasks.Task;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ServerControl.xaml
    /// </summary>
    public partial class ServerControl : UserControl, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// One proxy shared by every instance of the control, created lazily on first use by
        /// whichever method needs it, against localhost port 80 in Standalone mode. It stays null
        /// until then, so UpdateServerStatus depends on GetServerStatus having run first in the
        /// monitor pass.
        /// </summary>
        private static ServerStatusHostProxy _statusProxy = null;
        /// <summary>
        /// Latest status flag from the server. The monitor thread writes it and UpdateServerStatus
        /// reads it on the UI thread. It is reset to NotDefined whenever the service is missing or
        /// not running, so no old error stays on screen.
        /// </summary>
        private StatusEnum _serverStatus = StatusEnum.NotDefined;
        /// <summary>
        /// Runs MonitorServer_Work for the life of the control. The loop checks only _canContniue,
        /// so CancelAsync alone does not end it.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Loop condition for the monitor thread. It is cleared by SingalExit, the finalizer and
        /// either unhandled-exception handler, and once false the loop ends after its current pass.
        /// </summary>
        private bool _canContniue = true;
        /// <summary>
        /// The single upgrade window, or null. ShowUpgradingWindows reuses it and
        /// CloseUpgradingWindows closes it and clears it.
        /// </summary>
        private UpgradingWindows _upgradingWindow;

        #endregion

        /// <summary>
        /// Host name in lower case followed by each local IP address, filled once in the
        /// constructor. It stays null if NetworkManager returns null, and assigning it raises no
        /// change notification.
        /// </summary>
        public ObservableCollection<string> AvailableIpAddresses { get; private set; }

        #region Constructor

        /// <summary>
        /// Order matters here. DataContext is set before the bound properties get their first
        /// values, and the monitor worker starts last, so its first pass finds the flags and event
        /// handlers already in place.
        /// </summary>
        public ServerControl()
        {
            InitializeComponent();
            DataContext = this;
            LoadLocalIpAddresses();
            IsConsoleMode = false;
            IsSeverInstalled = false;
            LoadingConfig = true;
            ImportingData = false;
            DatabaseError = false;
            // AdvancedSettingsForm events are static. These handlers open or close the backup
            // popup when that form asks.
            AdvancedSettingsForm.CloseEvent += AdvancedSettingsForm_CloseEvent;
            AdvancedSettingsForm.StayOpenEvent += AdvancedSettingsForm_StayOpenEvent;
            CurrentServerServiceStatus = NCheckServiceStatus.NotInstalled;

            radioSqlServer.Checked += radioSqlServer_Checked;
            radioSqlServer.Unchecked += radioSqlServer_Checked;
            radioSqLite.Checked += radioSqLite_Checked;
            radioSqlServer.Unchecked += radioSqLite_Checked;
            MySqlDatabaseChanged = false;

            // The worker starts at once and polls for as long as _canContniue stays true. Each
            // pass blocks on service waits and sleeps, not on the UI.
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += MonitorServer_Work;
            _worker.RunWorkerAsync();

            // An unhandled exception anywhere in the AppDomain or on the Dispatcher stops the
            // monitor loop. The exception itself is not marked handled here.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;

        } 

        #endregion

        private void radioMySql_Checked(object sender, RoutedEventArgs e)
        {
            ResetContent();
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _canContniue = false;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _canContniue = false;
        }

        /// <summary>
        /// Makes the backup popup stay open, then reopens it about 500 ms later on a Windows Forms
        /// timer. OpenPopupBackupDatabase stops the timer on its first tick, so it fires only once.
        /// </summary>
        private void AdvancedSettingsForm_StayOpenEvent()
        {
            Timer closePopupTimer = new Timer();
            closePopupTimer.Interval = 500;
            closePopupTimer.Tick += OpenPopupBackupDatabase;
            closePopupTimer.Start();
            PopupDatabaseBackup.StaysOpen = true;
        }

        /// <summary>
        /// Tick handler for the one-shot timer above. It marshals to the UI thread if needed, stops
        /// the timer that raised it and shows the backup popup.
        /// </summary>
        private void OpenPopupBackupDatabase(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, EventArgs>(OpenPopupBackupDatabase), sender, e);
                return;
            }

            if (sender is Timer t)
                t.Stop();
            PopupDatabaseBackup.IsOpen = true;
        }

        /// <summary>
        /// Hides the backup popup. It marshals itself onto the UI thread first, because the static
        /// form event may be raised from any thread.
        /// </summary>
        private void AdvancedSettingsForm_CloseEvent()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(AdvancedSettingsForm_CloseEvent));
                return;
            }
            PopupDatabaseBackup.IsOpen = false;
        }

        /// <summary>
        /// Builds the list for the binding address selector. ToggleEnableNetworkedClients_Checked
        /// selects index 0, the host name, when no server address is set.
        /// </summary>
        private void LoadLocalIpAddresses()
        {
            var addresses = NetworkManager.GetLocalIpAddresses();
            if (addresses != null)
            {

                var collection = new ObservableCollection<string>();
                var hostName = Dns.GetHostName();
                collection.Add(hostName.ToLower());
                foreach (var address in addresses)
                {
                    collection.Add(address.ToString());
                }

                AvailableIpAddresses = collection;
            }
        }

        /// <summary>
        /// Compares the edited ConfigInfo with the server's OriginalConfigInfo and sets
        /// NetworkModeChanged and DatabaseChanged. The config objects call it on every property
        /// change, and UpdateServerStatus calls it directly with null arguments. Any exception, for
        /// example a null DbLocation on the original, is logged and leaves both flags as they were.
        /// </summary>
        private void ServerControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // A null event, as in the direct call from UpdateServerStatus, skips the name
                // filter and always recomputes. Events named after the two flags this method sets
                // are ignored.
                if (e != null)
                {
                    if (e.PropertyName.Equals("NetworkModeChanged") ||
                        e.PropertyName.Equals("DatabaseChanged"))
                        return;
                }

                // With no loaded configuration there is nothing to compare, so both flags are
                // cleared.
                if (OriginalConfigInfo == null || ConfigInfo == null)
                {
                    NetworkModeChanged = false;
                    DatabaseChanged = false;
                    return;
                }

                // Decision order: unchanged Standalone gives false, and any mode change gives
                // true. For Networked mode on both sides, address, server port and the HTTPS flag
                // are compared in turn, and the web port only when HTTPS is off. Example: both
                // Networked, both ports 443, UseHttpsWeb false on both, WebPort 80 against 8080,
                // so NetworkModeChanged becomes true. With HTTPS on, a web port change alone gives
                // false.
                if (OriginalConfigInfo.Mode == ExecutionMode.Standalone &&
                    OriginalConfigInfo.Mode == ConfigInfo.Mode)
                {
                    NetworkModeChanged = false;
                }

                else if (OriginalConfigInfo.Mode != ConfigInfo.Mode)
                {
                    NetworkModeChanged = true;
                }

                else if (OriginalConfigInfo.Mode == ExecutionMode.Networked &&
                         OriginalConfigInfo.Mode == ConfigInfo.Mode)
                {
                    if (OriginalConfigInfo.ServerAdress != ConfigInfo.ServerAdress)
                    {
                        NetworkModeChanged = true;
                    }

                    else if (OriginalConfigInfo.ServerPort != ConfigInfo.ServerPort)
                    {
                        NetworkModeChanged = true;
                    }

                    else if (OriginalConfigInfo.UseHttpsWeb != ConfigInfo.UseHttpsWeb)
                    {
                        NetworkModeChanged = true;
                    }

                    else if (!OriginalConfigInfo.UseHttpsWeb)
                    {
                        if (OriginalConfigInfo.WebPort != ConfigInfo.WebPort)
                        {
                            NetworkModeChanged = true;
                        }

                        else
                        {
                            NetworkModeChanged = false;
                        }
                    }

                    else
                    {
                        NetworkModeChanged = false;
                    }
                }

                else
                {
                    NetworkModeChanged = false;
                }

                // DatabaseChanged depends only on DbLocation, compared with string Equals, so the
                // comparison is exact and case-sensitive.
                if (OriginalConfigInfo.DbLocation.Equals(ConfigInfo.DbLocation))
                {
                    DatabaseChanged = false;
                }

                else
                {
                    DatabaseChanged = true;
                }

            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Lets the host window stop the monitor loop on exit. The loop finishes its current pass,
        /// which can take up to about five seconds in a service wait.
        /// </summary>
        public void SingalExit()
        {
            _canContniue = false;
        }

        /// <summary>
        /// Finalizer. It clears the loop flag and asks the worker to cancel. Only the flag actually
        /// ends MonitorServer_Work.
        /// </summary>
        ~ServerControl()
        {
            _canContniue = false;
            _worker.CancelAsync();
        }

        /// <summary>
        /// Monitor loop on the BackgroundWorker thread. Each pass finds the "NCheckWindowsService"
        /// service, maps its state, pushes changes to the UI, polls the server status when the
        /// service is installed, then waits. Any exception in a pass is logged and the loop goes
        /// on.
        /// </summary>
        private void MonitorServer_Work(object sender, DoWorkEventArgs e)
        {
            while (_canContniue)
            {
                try
                {
                    // A new ServiceController list is fetched on every pass, so an install or
                    // uninstall between passes is picked up. The matched controller is disposed at
                    // the end of the pass.
                    using (var service = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("NCheckWindowsService")))
                    {
                        if (service != null)
                        {
                            var currentStatus = NCheckServiceStatus.NotInstalled;
                            // Every state other than Stopped, including pending states, counts as
                            // Running.
                            if (service.Status != ServiceControllerStatus.Stopped)
                            {
                                currentStatus = NCheckServiceStatus.Running;
                            }
                            else
                            {
                                currentStatus = NCheckServiceStatus.Stopped;
                            }

                            // The service icon and tooltip are updated only on a transition, which
                            // avoids a synchronous Dispatcher call on every pass.
                            if (CurrentServerServiceStatus != currentStatus)
                            {
                                CurrentServerServiceStatus = currentStatus;
                                UpdateServiceStatus();
                            }

                            // While the service is not running, both config copies are dropped and
                            // LoadingConfig is set. The next running pass in UpdateServerStatus
                            // then reloads them and builds a fresh editable copy.
                            if (currentStatus != NCheckServiceStatus.Running)
                            {
                                _serverStatus = StatusEnum.NotDefined;
                                OriginalConfigInfo = null;
                                ConfigInfo = null;
                                LoadingConfig = true;
                                AdvancedSettingsForm.ServerNotConnected = true;
                            }

                            // The status poll and UI refresh run for any installed service,
                            // including a stopped one. That clears old errors through the
                            // NotDefined status set above.
                            if (CurrentServerServiceStatus != NCheckServiceStatus.NotInstalled)
                            {
                                GetServerStatus();
                                UpdateServerStatus();
                            }

                            // Paces the loop. It blocks up to five seconds waiting for the
                            // opposite state, so a start or stop is seen almost at once.
                            // WaitForStatus throws when the timeout passes, and that exception is
                            // swallowed so the loop simply goes on.
                            switch (service.Status)
                            {
                                case ServiceControllerStatus.Stopped:
                                {
                                    try
                                    {
                                        service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 5));
                                    }
                                    catch (Exception)
                                    {

                                    }

                                    break;
                                }
                                case ServiceControllerStatus.Running:
                                {
                                    try
                                    {
                                        service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 5));
                                    }
                                    catch (Exception)
                                    {
                                        
                                    }

                                    break;
                                }
                                // Pending or paused states are polled every 500 ms.
                                default:
                                    Thread.Sleep(500);
                                    break;
                            }
                        }
                        else
                        {
                            // When the service is not installed, it polls once a second and clears
                            // the server status.
                            CurrentServerServiceStatus = NCheckServiceStatus.NotInstalled;
                            _serverStatus = StatusEnum.NotDefined;
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (Exception exception)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                        "StatusTimer_Tick failed");
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                }
            }
        }

        /// <summary>
        /// Refreshes the service icon, tooltip and tray text. When called from the monitor thread
        /// it re-invokes itself on the UI thread. If the service is not installed, the icon is left
        /// unchanged and only IsSeverInstalled changes, which hides the control through
        /// ShouldControlVisible.
        /// </summary>
        private void UpdateServiceStatus()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateServiceStatus));
                return;
            }

            IsSeverInstalled = CurrentServerServiceStatus != NCheckServiceStatus.NotInstalled;
            if (IsSeverInstalled)
            {
                if (CurrentServerServiceStatus == NCheckServiceStatus.Running)
                {
                    ImageServerStatus.Source = (ImageSource) Resources["running_48"];
                    ButtonServerStatus.ToolTip = Translation.ServerStarted;
                    BaloonTip = Translation.ServerStarted;
                }
                else
                {
                    ImageServerStatus.Source = (ImageSource) Resources["stopped_48"];
                    ButtonServerStatus.ToolTip = Translation.ServerStopped;
                    BaloonTip = Translation.ServerStopped;
                }
            }
        }

        /// <summary>
        /// Shows the status message popup and closes it after 5000 ms. CloseServerMessage stops the
        /// timer on its first tick.
        /// </summary>
        private void ShowServerStatusMessage()
        {
            PopupServerStatusMessage.IsOpen = true;
            Timer closePopupTimer = new Timer();
            closePopupTimer.Interval = 5000;
            closePopupTimer.Tick += CloseServerMessage;
            closePopupTimer.Start();

        }

        /// <summary>
        /// One-shot timer handler that marshals to the UI thread, stops its timer and hides the
        /// message popup.
        /// </summary>
        private void CloseServerMessage(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, EventArgs>(CloseServerMessage), sender, e);
                return;
            }

            if(sender is Timer t)
                t.Stop();
            PopupServerStatusMessage.IsOpen = false;
        }

        /// <summary>
        /// Turns _serverStatus into UI state on the UI thread. It picks an error text and
        /// classifies it as a network error or a database error. It shows or closes the upgrade
        /// window, reloads the server configuration, recomputes the change flags and then sets the
        /// network and database icons and tooltips.
        /// </summary>
        private void UpdateServerStatus()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoked synchronously from the monitor thread; the call waits until the UI
                // thread has run the update.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(UpdateServerStatus));
                return;
            }

            // The two flags select which icon shows the message in str. hasAnError marks the
            // remote-client icon and hasDbError marks the database icon. Only one is set for any
            // status.
            bool hasAnError = false;
            bool hasDbError = false;
            var str = string.Empty;
            switch (_serverStatus)
            {
                case StatusEnum.LicenseNotObtained:
                    str = Translation.ObtainLicenseFailed;
                    hasAnError = true;
                    break;

                case StatusEnum.ServerInvalidPortOrHostName:
                    str = Translation.ServerIpOrPortInvalid;
                    hasAnError = true;
                    break;

                case StatusEnum.NetworkConfigurationFailed:
                    str = Translation.ConfiguringNetworkFailed;
                    hasAnError = true;
                    break;

                case StatusEnum.ServerPortAlreadyInUse:
                case StatusEnum.NetworkConfigured:
                    str = Translation.PortAlreadyInUse;
                    hasAnError = true;
                    break;

                case StatusEnum.WebPortAlreadyInUse:
                case StatusEnum.WebAddressAlreadyInUse:
                case StatusEnum.WebInvalidPortOrHostName:
                    str = Translation.WebPortAlreadyInUse;
                    hasAnError = true;
                    break;

                case StatusEnum.AlternatePortGenerationFailed:
                    str = Translation.SelectedAddressBlocked;
                    hasAnError = true;
                    break;

                case StatusEnum.AlternateWebPortGenerationFailed:
                    str = Translation.SelectedWebAddressBlocked;
                    hasAnError = true;
                    break;

                case StatusEnum.ConfigurationNotLoaded:
                    str = Translation.LoadingServerConfigFailed;
                    hasAnError = true;
                    break;

                case StatusEnum.DbError:
                    str = Translation.ErrorConnectingDb;
                    hasDbError = true;
                    break;

                case StatusEnum.NoDatabase:
                    str = Translation.ConfigureDb;
                    hasDbError = true;
                    break;

                case StatusEnum.DbPasswordError:
                    str = Translation.DbPassChanged;
                    hasDbError = true;
                    break;

                case StatusEnum.IncompatibleDb:
                    str = Translation.IncompatibleDb;
                    hasDbError = true;
                    break;

                // Both upgrade states show the upgrade window and set no error text, so the icons
                // below show their normal state.
                case StatusEnum.Upgrading:
                case StatusEnum.UpgradeRequired:
                    ShowUpgradingWindows();
                    break;

                case StatusEnum.SverviceStartUndefinedException:
                    str = Translation.ErrorContactSupport;
                    hasDbError = true;
                    break;

                case StatusEnum.NotDefined:
                    break;

                case StatusEnum.ServerUp:
                    break;
            }

            // Any other status, including ServerUp and NotDefined, closes an open upgrade window.
            if (_serverStatus != StatusEnum.UpgradeRequired &&
                _serverStatus != StatusEnum.Upgrading)
            {
                CloseUpgradingWindows();
            }

            // OriginalConfigInfo is replaced on every call. ConfigInfo is copied from it only
            // while ConfigInfo is null, so the user's edits in progress survive refreshes until
            // the monitor clears both.
            OriginalConfigInfo = _statusProxy.GetServerConfig();
            if (OriginalConfigInfo != null && ConfigInfo == null)
            {
                ConfigInfo = new ServerConfigInfo(OriginalConfigInfo);
                LoadingConfig = false;
                AdvancedSettingsForm.ServerNotConnected = false;
                // The first load of the configuration also starts an empty-admin-password check
                // off the UI thread.
                Task.Factory.StartNew(() => ComplainEmptyPassword());
            }

            // Recomputes NetworkModeChanged and DatabaseChanged against the new original.
            ServerControl_PropertyChanged(null, null);

            if (hasAnError)
            {
                NetworkError = true;
                NetworkErrorString = str;
                ImageEnableRemoteClient.Source = (ImageSource) Resources["netwtworkedModeError_48"];
                ButtonEnableRemoteClient.ToolTip = str;
            }
            else
            {
                NetworkError = false;
                NetworkErrorString = string.Empty;
                
                // With no error, the icon and tooltip follow the edited ConfigInfo mode. For
                // example, in Networked mode the tooltip is the networked text followed by the IP
                // and port. If ConfigInfo is null, both are left as they were.
                if(ConfigInfo?.Mode == ExecutionMode.Standalone)
                {
                    ImageEnableRemoteClient.Source = (ImageSource) Resources["standaloneMode_48"];
                    ButtonEnableRemoteClient.ToolTip = Translation.ServerConfiguerForStandalone;
                }
                else if(ConfigInfo?.Mode == ExecutionMode.Networked)
                {
                    ImageEnableRemoteClient.Source = (ImageSource) Resources["netwtworkedMode_48"];
                    var str2 = Translation.ServerConfigureForNetworked;
                    str2 += $"{Translation.IP}: {ConfigInfo.ServerAdress} ";
                    str2 += $"{Translation.Port}: {ConfigInfo.ServerPort}\n";
                    ButtonEnableRemoteClient.ToolTip = str2;
                }
            }

            if (hasDbError)
            {
                ImageDatabase.Source = (ImageSource) Resources["database_48_inactive"];
                ButtonDatabase.ToolTip = str;
            }
            else
            {
                ImageDatabase.Source = (ImageSource) Resources["database_48_active"];
                // The database tooltip is updated only when a location is known. Otherwise the old
                // tooltip stays.
                if(!String.IsNullOrEmpty(ConfigInfo?.DbLocation))
                    ButtonDatabase.ToolTip = $"{Translation.Database}: {ConfigInfo.DbLocation}";
            }
        }

        /// <summary>
        /// Closes and forgets the upgrade window on the UI thread. Failures are logged so the
        /// monitor pass can go on.
        /// </summary>
        private void CloseUpgradingWindows()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(CloseUpgradingWindows));
                return;
            }

            try
            {
                _upgradingWindow?.Close();
                _upgradingWindow = null;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "CloseUpgradingWindows failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Brings the one existing upgrade window forward, or creates and shows it. Repeated
        /// upgrade statuses on later passes therefore never open a second window.
        /// </summary>
        private void ShowUpgradingWindows()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(ShowUpgradingWindows));
                return;
            }

            try
            {
                if (_upgradingWindow != null)
                {
                    _upgradingWindow.Activate();
                }
                else
                {
                    _upgradingWindow = new UpgradingWindows();
                    _upgradingWindow.Show();
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "ShowUpgradingWindows failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Reads the server's status flag through the shared proxy, creating the proxy if needed. A
        /// null reply or an exception keeps the previous _serverStatus.
        /// </summary>
        private void GetServerStatus()
        {
            try
            {
                if (_statusProxy == null)
                    _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);

                var status = _statusProxy.GetServerStatus();
                if (status != null)
                {
                    _serverStatus = status.StatusFlag;
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "GetServiceErrors failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }


        #region Database Related Fields & Properties
        /// <summary>
        /// True while no server configuration has been received. The constructor and the monitor
        /// set it, and UpdateServerStatus clears it on the first load.
        /// </summary>
        private bool _loadingConfig = false;
        public bool LoadingConfig
        {
            get => _loadingConfig;
            set
            {
                _loadingConfig = value;
                RaisePropertyChanged("LoadingConfig");
            }
        }

        /// <summary>
        /// True while an .mdb import runs on its background worker.
        /// </summary>
        private bool _importingData = false;
        public bool ImportingData
        {
            get => _importingData;
            set
            {
                _importingData = value;
                RaisePropertyChanged("ImportingData");
            }
        }

        /// <summary>
        /// Set only by ServerControl_PropertyChanged, and cleared after a successful network apply
        /// or ResetContent.
        /// </summary>
        private bool _networkModeChanged;
        public bool NetworkModeChanged
        {
            get { return _networkModeChanged; }
            set
            {
                _networkModeChanged = value;
                RaisePropertyChanged("NetworkModeChanged");
            }
        }

        /// <summary>
        /// True when the edited database location differs from the server's. It is cleared after
        /// each successful connect and on reset.
        /// </summary>
        private bool _databaseChanged;
        public bool DatabaseChanged
        {
            get { return _databaseChanged; }
            set
            {
                _databaseChanged = value;
                RaisePropertyChanged("DatabaseChanged");
            }
        }

        /// <summary>
        /// Set when SQL Server is picked from buttonNewDatabase_Click. It is cleared after a
        /// connect and on reset.
        /// </summary>
        private bool _sqlServerDatabaseChanged;
        public bool SqlServerDatabaseChanged
        {
            get => _sqlServerDatabaseChanged;
            set
            {
                _sqlServerDatabaseChanged = value;
                RaisePropertyChanged("SqlServerDatabaseChanged");
            }
        }

        private bool _mySqlDatabaseChanged;
        public bool MySqlDatabaseChanged
        {
            get => _mySqlDatabaseChanged;
            set
            {
                _mySqlDatabaseChanged = value;
                RaisePropertyChanged("MySqlDatabaseChanged");
            }
        }

        private void radioSqLite_Checked(object sender, RoutedEventArgs e)
        {
            ResetContent();
        }

        private void radioSqlServer_Checked(object sender, RoutedEventArgs e)
        {
            ResetContent();
        }

        /// <summary>
        /// Set when the chosen existing database reports an invalid password, so the password field
        /// is required.
        /// </summary>
        private bool _dbPasswdRequired;

        public bool DatabasePasswordRequired
        {
            get { return _dbPasswdRequired; }
            set
            {
                _dbPasswdRequired = value;
                RaisePropertyChanged("DatabasePasswordRequired");
            }
        }

        private bool _dbError;

        public bool DatabaseError
        {
            get { return _dbError; }
            set
            {
                _dbError = value;
                RaisePropertyChanged("DatabaseError");
            }
        }

        private string _dbErrorString;

        public string DatabaseErrorString
        {
            get { return _dbErrorString; }
            set
            {
                _dbErrorString = value;
                RaisePropertyChanged("DatabaseErrorString");
            }
        }

        private string _baloonTip;
        public string BaloonTip
        {
            get => _baloonTip;
            set
            {
                _baloonTip = value;
                RaisePropertyChanged("BaloonTip");
            }
        }

        /// <summary>
        /// True after the user names a file that does not exist. ConnectSqLite then creates a new
        /// database instead of opening one.
        /// </summary>
        private bool _newDbSelected;
        public bool NewDatabaseSelected
        {
            get { return _newDbSelected; }
            set
            {
                _newDbSelected = value;
                RaisePropertyChanged("NewDatabaseSelected");
            }
        }

        /// <summary>
        /// Set once an existing database file has been accepted, so the admin password entry is
        /// required before connecting.
        /// </summary>
        private bool _adminPassRequired;
        public bool AdminPassRequired
        {
            get { return _adminPassRequired; }
            set
            {
                _adminPassRequired = value;
                RaisePropertyChanged("AdminPassRequired");
            }
        }

        /// <summary>
        /// Editable copy of the server configuration that the popups bind to. Each non-null
        /// instance assigned gets ServerControl_PropertyChanged attached, so every edit recomputes
        /// the change flags.
        /// </summary>
        private ServerConfigInfo _configInfo;
        public ServerConfigInfo ConfigInfo
        {
            get { return _configInfo; }
            set
            {
                _configInfo = value;
                if (_configInfo != null)
                {
                    _configInfo.PropertyChanged += ServerControl_PropertyChanged;
                }

                RaisePropertyChanged("ConfigInfo");
            }
        }

        /// <summary>
        /// Server-side configuration used as the baseline for change detection and for the cancel
        /// and reset actions. UpdateServerStatus replaces it on every pass, and the monitor sets it
        /// to null while the service is down.
        /// </summary>
        private ServerConfigInfo _originalConfigInfo;
        public ServerConfigInfo OriginalConfigInfo
        {
            get { return _originalConfigInfo; }
            set
            {
                _originalConfigInfo = value;
                if (_originalConfigInfo != null)
                {
                    _originalConfigInfo.PropertyChanged += ServerControl_PropertyChanged;
                }

                RaisePropertyChanged("OriginalConfigInfo");
            }
        }

        private NCheckServiceStatus _serverServiceStatus;
        public NCheckServiceStatus CurrentServerServiceStatus
        {
            get => _serverServiceStatus;
            set
            {
                _serverServiceStatus = value;
                RaisePropertyChanged("CurrentServerServiceStatus");
            }
        }

        /// <summary>
        /// Raises ShouldControlVisible instead of its own name, because that computed property is
        /// the one bound, and it depends on this value.
        /// </summary>
        private bool _isConsoleMode;
        public bool IsConsoleMode
        {
            get => _isConsoleMode;
            set
            {
                _isConsoleMode = value;
                RaisePropertyChanged("ShouldControlVisible");
            }
        }

        /// <summary>
        /// Same as IsConsoleMode: a change must refresh ShouldControlVisible.
        /// </summary>
        private bool _isSeverInstalled;
        public bool IsSeverInstalled
        {
            get => _isSeverInstalled;
            set
            {
                _isSeverInstalled = value;
                RaisePropertyChanged("ShouldControlVisible");
            }
        }

        private bool _networkError;

        public bool NetworkError
        {
            get { return _networkError; }
            set
            {
                _networkError = value;
                RaisePropertyChanged("NetworkError");
            }
        }


        private string _networkErrorString;

        public string NetworkErrorString
        {
            get { return _networkErrorString; }
            set
            {
                _networkErrorString = value;
                RaisePropertyChanged("NetworkErrorString");
            }
        }

        private bool _networkWarnning;

        public bool NetworkWarnning
        {
            get { return _networkWarnning; }
            set
            {
                _networkWarnning = value;
                RaisePropertyChanged("NetworkWarnning");
            }
        }


        private string _networkWarnString;

        public string NetworkWarnningString
        {
            get { return _networkWarnString; }
            set
            {
                _networkWarnString = value;
                RaisePropertyChanged("NetworkWarnningString");
            }
        }

        private bool _adminPassWarnning;

        public bool AdminPassWarnning
        {
            get { return _adminPassWarnning; }
            set
            {
                _adminPassWarnning = value;
                RaisePropertyChanged("AdminPassWarnning");
            }
        }


        private string _adminPassWarnningString;

        public string AdminPassWarnningString
        {
            get { return _adminPassWarnningString; }
            set
            {
                _adminPassWarnningString = value;
                RaisePropertyChanged("AdminPassWarnningString");
            }
        }

        
        /// <summary>
        /// The control is shown only when the service is installed and the app is not in console
        /// mode.
        /// </summary>
        public bool ShouldControlVisible => IsSeverInstalled && !IsConsoleMode;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Opens the database button's context menu under the clicked button.
        /// </summary>
        private void ButtonDatabase_OnClick(object sender, RoutedEventArgs e)
        {
            ButtonDatabase.ContextMenu.Visibility = Visibility.Visible;
            ButtonDatabase.ContextMenu.PlacementTarget = sender as Button;
            ButtonDatabase.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The database and backup popups are kept exclusive. Opening one closes the other.
        /// </summary>
        private void ButtonChangeDatabase_Click(object sender, RoutedEventArgs e)
        {
            if(PopupDatabaseBackup.IsOpen)
                PopupDatabaseBackup.IsOpen = false;

            PopupDatabase.IsOpen = true;
            PopupDatabase.StaysOpen = false;
        }

        private void ButtonBackup_Click(object sender, RoutedEventArgs e)
        {
            if (PopupDatabase.IsOpen)
                PopupDatabase.IsOpen = false;

            PopupDatabaseBackup.IsOpen = true;
            PopupDatabaseBackup.StaysOpen = false;
        }

        /// <summary>
        /// Closes both database popups before showing the remote-client settings.
        /// </summary>
        private void ButtonEnableRemoteClient_Click(object sender, RoutedEventArgs e)
        {
            if (PopupDatabase.IsOpen)
                PopupDatabase.IsOpen = false;

            if (PopupDatabaseBackup.IsOpen)
                PopupDatabaseBackup.IsOpen = false;

            PopupRemoteClient.IsOpen = true;
        }

        private void ButtonServerStatus_Click(object sender, RoutedEventArgs e)
        {
            ButtonServerStatus.ContextMenu.Visibility = Visibility.Visible;
            ButtonServerStatus.ContextMenu.PlacementTarget = sender as Button;
            ButtonServerStatus.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The service start, stop and restart commands run on thread-pool tasks so the UI does not
        /// block. Their results are not shown, and the monitor loop picks up the new service state.
        /// </summary>
        private void ButtonStartService_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() => StartService());
        }

        private void ButtonStopService_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() => StopService());
        }

        private void ButtonRestartService_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() => RestartService());
        }

        /// <summary>
        /// Calls ExecutionUtil.ExecuteService from the application's startup folder with the
        /// StartServer flag. Exceptions are logged only.
        /// </summary>
        private void StartService()
        {
            try
            {
                var echo = ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                    ExecutionFlag.StartServer, true, true);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "call to server start failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Same call as StartService with the StopServer flag and false as the third argument.
        /// </summary>
        private void StopService()
        {
            try
            {
                var echo = ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                    ExecutionFlag.StopServer, false, true);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "call to server stop failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Uses the AddRemoveRetry flag for the restart command.
        /// </summary>
        private void RestartService()
        {
            try
            {
                var echo = ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                    ExecutionFlag.AddRemoveRetry, false, true);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(
                    "call to server restart failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Applies the edited network settings. It keeps the popup open while ExecutionUtil runs
        /// ResetNetwork, and if that does not succeed it reverts the edits and closes the popup. On
        /// success the settings are checked and sent through the proxy. NetworkSettingsOk runs
        /// first, so invalid settings are never sent, and NetworkModeChanged is cleared only when
        /// the server accepts them.
        /// </summary>
        private void btnOkNetwork_Click(object sender, RoutedEventArgs e)
        {
            PopupRemoteClient.StaysOpen = true;
            var result = ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                ExecutionFlag.ResetNetwork, true, true);
            if (result == ExecutionResultFlag.Success)
            {
                PopupRemoteClient.StaysOpen = false;
                try
                {
                    if (_statusProxy == null)
                        _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);

                    if (NetworkSettingsOk() && _statusProxy.SetServerNetworkConfig(ConfigInfo))
                    {
                        NetworkModeChanged = false;
                    }
                }
                catch (Exception exception)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                }
            }
            else
            {
                btnCancelNetwork_Click(null, null);
            }
        }

        /// <summary>
        /// Checks the port fields only when networked clients are enabled. The server port must be
        /// valid, and when the HTTP web option is on, the web port must also be valid and differ
        /// from the server port. Example: server port 443 and web port 443 gives the port-in-use
        /// warning, focuses the web port box and returns false. Every passing path clears the
        /// warning.
        /// </summary>
        private bool NetworkSettingsOk()
        {
            if (ToggleEnableNetworkedClients.IsChecked == true)
            {
                if (!NetworkUtil.IsValidPortNumber(ConfigInfo.ServerPort.ToString()))
                {
                    NetworkWarnning = true;
                    NetworkWarnningString = Translation.InvalidPort;
                    KeyboardNavigationEx.Focus(txtPort);
                    txtPort.SelectAll();
                    return false;
                }

                // The server port is checked on ConfigInfo but read back from the text box for the
                // comparison, which assumes both hold the same number.
                var securePort = Convert.ToInt32(txtPort.Text);
                if (ToggleEnableHttpForWeb.IsChecked != null && ToggleEnableHttpForWeb.IsChecked.Value)
                {
                    if (!NetworkUtil.IsValidPortNumber(txtHttpPort.Text))
                    {
                        NetworkWarnning = true;
                        NetworkWarnningString = Translation.InvalidPort;
                        KeyboardNavigationEx.Focus(txtHttpPort);
                        txtHttpPort.SelectAll();
                        return false;
                    }
                

                    var webPort = Convert.ToInt32(txtHttpPort.Text);
                    if (securePort == webPort)
                    {
                        NetworkWarnning = true;
                        NetworkWarnningString = Translation.WebPortAlreadyInUse;
                        KeyboardNavigationEx.Focus(txtHttpPort);
                        txtHttpPort.SelectAll();
                        return false;
                    }
                }
            }

            NetworkWarnning = false;
            NetworkWarnningString = string.Empty;
            return true;
        }

        /// <summary>
        /// Builds and opens a WCF ServiceHost for one service contract. Networked mode uses a web
        /// HTTP binding on an HTTPS base address with WebHttpBehavior. Any other mode uses a
        /// named-pipe binding. isWebHost leaves the service type name out of the address. The
        /// caller owns the returned open host and must close it.
        /// </summary>
        private static ServiceHost StartRemoteHost<TServiceType, TInstanceType>(ExecutionMode mode, string ipAddress,
            int port, bool isWebHost = false)
        {
            Binding binding;
            string serviceUrl;
            if (mode == ExecutionMode.Networked)
            {
                binding = NetworkUtil.GenerateWebHttpBinding();
                serviceUrl = NetworkUtil.CreateBaseAddressHttps(isWebHost ? string.Empty : typeof(TServiceType).Name,
                    ipAddress, port);
            }
            else
            {
                binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout);
                serviceUrl = NetworkUtil.CreateBaseAddressNamedPipe(isWebHost ? string.Empty : typeof(TServiceType).Name,
                    ipAddress);
            }
            
            var uriAddress = new Uri(serviceUrl);
            var host = new ServiceHost(typeof(TInstanceType), uriAddress); // type of instance object

            if (mode == ExecutionMode.Networked)
            {
                host.AddServiceEndpoint(typeof(TServiceType), binding,
                    "").Behaviors.Add(new WebHttpBehavior());
            }
            else
            {
                host.AddServiceEndpoint(typeof(TServiceType), binding, "");
            }


            // Throttling caps concurrent calls at 100, instances at 200 and sessions at 100. It
            // must be added before Open, because behaviors are applied when the host opens.
            var throttleBehavior = new ServiceThrottlingBehavior();
            throttleBehavior.MaxConcurrentCalls = 100;
            throttleBehavior.MaxConcurrentInstances = 200;
            throttleBehavior.MaxConcurrentSessions = 100;
            host.Description.Behaviors.Add(throttleBehavior);
            host.Open();

            return host;
        }

        /// <summary>
        /// Copies the five network fields back from the original configuration and closes the
        /// popup. A null config throws, and that is logged, so the popup stays open.
        /// </summary>
        private void btnCancelNetwork_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConfigInfo.Mode = _originalConfigInfo.Mode;
                ConfigInfo.ServerAdress = _originalConfigInfo.ServerAdress;
                ConfigInfo.ServerPort = _originalConfigInfo.ServerPort;
                ConfigInfo.UseHttpsWeb = _originalConfigInfo.UseHttpsWeb;
                ConfigInfo.WebPort = _originalConfigInfo.WebPort;
                PopupRemoteClient.IsOpen = false;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Discards the database edits and closes the popup. Any failure is ignored.
        /// </summary>
        private void btnDatabaseCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResetContent();
                PopupDatabase.IsOpen = false;
            }
            catch { }
        }

        /// <summary>
        /// Clears the password boxes and all database flags, and restores DbLocation from the
        /// original. That makes DatabaseChanged false again when the next comparison runs. The
        /// radio button handlers call this, so switching database type drops half-entered data.
        /// </summary>
        private void ResetContent()
        {
            DatabasePasswordText.Password = string.Empty;
            ConfirmDatabasePasswordText.Password = string.Empty;
            AdminPasswordText.Password = string.Empty;

            DatabaseErrorString = String.Empty;
            DatabaseError = false;

            SqlServerDatabaseChanged = false;
            MySqlDatabaseChanged = false;
            DatabaseChanged = false;
            NewDatabaseSelected = false;
            AdminPassRequired = false;
            DatabasePasswordRequired = false;
            if(ConfigInfo != null)
            {
                ConfigInfo.DbLocation = OriginalConfigInfo.DbLocation;
            }
        }

        /// <summary>
        /// With SQL Server selected, it only sets SqlServerDatabaseChanged and opens no file
        /// dialog. Otherwise it runs the modal file dialog and then reopens the database popup
        /// about 500 ms later from a one-shot timer. StaysOpen keeps the popup up until
        /// OpenPopupDatabase decides.
        /// </summary>
        private void buttonNewDatabase_Click(object sender, RoutedEventArgs e)
        {
            if (radioSqlServer.IsChecked != null)
            {
                if (radioSqlServer.IsChecked.Value)
                {
                    SqlServerDatabaseChanged = true;
                    return;
                }
            }
            OpenDbPath();
            Timer closePopupTimer = new Timer();
            closePopupTimer.Interval = 500;
            closePopupTimer.Tick += OpenPopupDatabase;
            closePopupTimer.Start();
            PopupDatabase.StaysOpen = true;
        }

        /// <summary>
        /// Timer handler run once after the file dialog. It reopens the database popup and focuses
        /// the field that the selection requires: the new password, the admin password, or the OK
        /// button. A cancelled dialog closes the popup again. A database error lets it close when
        /// it loses focus.
        /// </summary>
        private void OpenPopupDatabase(object sender, EventArgs e)
        {
            if (sender is Timer timer) timer.Stop();
            PopupDatabase.IsOpen = true;
            if (NewDatabaseSelected)
            {
                KeyboardNavigationEx.Focus(DatabasePasswordText);
            }
            else if(AdminPassRequired)
            {
                KeyboardNavigationEx.Focus(AdminPasswordText);
            }
            else if (DatabaseChanged)
            {
                KeyboardNavigationEx.Focus(btnDatabaseOk);
            }

            if (_openDbCancelled)
            {
                PopupDatabase.StaysOpen = false;
                PopupDatabase.IsOpen = false;
            }

            if (DatabaseError)
            {
                PopupDatabase.StaysOpen = false;
            }
        }

        /// <summary>
        /// Set by OpenDbPath when the user cancels the file dialog, and read by OpenPopupDatabase.
        /// </summary>
        bool _openDbCancelled = false;
        /// <summary>
        /// Lets the user pick an existing database file or name a new one. A save dialog with
        /// OverwritePrompt off is used, so both are possible. An existing file other than the
        /// current one is probed with CanOpenDatabase, and only accepted results change DbLocation.
        /// A name that does not exist marks a new database. Exceptions are logged.
        /// </summary>
        private void OpenDbPath()
        {
            DatabaseChanged = false;
            NewDatabaseSelected = false;
            AdminPassRequired = false;
            DatabasePasswordRequired = false;
            try
            {
                _openDbCancelled = false;
                var sqlLiteFilter = $"{Translation.SqLiteDatabase}(*.db)|*.db";
                var msAccessFilter = $"{Translation.MSAccessDb}(*.mdb)|*.mdb";
                var filter = $"{sqlLiteFilter}|{msAccessFilter}";
                var save = new System.Windows.Forms.SaveFileDialog
                {
                    Title = Translation.CreateDatabase, Filter = filter
                };

                save.OverwritePrompt = false;

                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DatabaseError = false;
                    DatabaseErrorString = String.Empty;

                    if (File.Exists(save.FileName))
                    {
                        // Picking the database already in use changes nothing. The popup just lets
                        // itself close.
                        if (OriginalConfigInfo.DbLocation.Equals(save.FileName))
                        {
                            PopupDatabase.StaysOpen = false;
                        }
                        else
                        {
                            if (_statusProxy == null)
                                _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);

                            var dbSelect = _statusProxy.CanOpenDatabase(save.FileName, DatabasePasswordText.Password.Trim());
                            // An invalid password still accepts the file. It only marks the
                            // password as required and focuses that field. Any other result shows
                            // a connection error and keeps the old location.
                            if (dbSelect == DatabaseConnectionStatus.CanConnect ||
                                dbSelect == DatabaseConnectionStatus.UpgradeRequired ||
                                dbSelect == DatabaseConnectionStatus.UpgradeRequired ||
                                dbSelect == DatabaseConnectionStatus.InvalidDatabasePassword)
                            {
                                ConfigInfo.DbLocation = save.FileName;
                                if (dbSelect == DatabaseConnectionStatus.InvalidDatabasePassword)
                                {
                                    DatabasePasswordRequired = true;
                                    KeyboardNavigationEx.Focus(DatabasePasswordText);
                                    DatabasePasswordText.SelectAll();
                                }

                                else
                                {
                                    KeyboardNavigationEx.Focus(btnDatabaseOk);
                                }

                                AdminPassRequired = true;

                            }
                            else
                            {
                                DatabaseError = true;
                                DatabaseErrorString = Translation.ErrorConnectingDb;
                            }
                        }
                    }
                    else
                    {
                        ConfigInfo.DbLocation = save.FileName;
                        NewDatabaseSelected = true;
                        KeyboardNavigationEx.Focus(DatabasePasswordText);
                        DatabasePasswordText.SelectAll();
                    }

                }
                else
                {
                    _openDbCancelled = true;
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Applies the database choice. With SQL Server checked it validates the fields in order:
        /// address, database name, then login and password when integrated security is off. It
        /// builds a connection string, runs ResetNetwork, then creates the database and connects
        /// with the "SQLSERVER" type. On success all fields and flags are cleared. Any other
        /// selection goes to ConnectSqLite.
        /// </summary>
        private void btnDatabaseOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string dbConnectString = string.Empty;

                if (radioSqlServer.IsChecked != null)
                {
                    if (radioSqlServer.IsChecked.Value)
                    {
                        if (string.IsNullOrEmpty(txtSqlServerAddress.Text))
                        {
                            DatabaseError = true;
                            DatabaseErrorString = "Server name or IP required";
                            txtSqlServerAddress.Focus();
                            txtSqlServerAddress.SelectAll();
                            return;
                        }

                        if (string.IsNullOrEmpty(txtSqlServerDbName.Text))
                        {
                            DatabaseError = true;
                            DatabaseErrorString = "Database name required";
                            txtSqlServerDbName.Focus();
                            txtSqlServerDbName.SelectAll();
                            return;
                        }

                        if (checkIntegratedSecurity.IsChecked != null && !checkIntegratedSecurity.IsChecked.Value)
                        {
                            if (string.IsNullOrEmpty(txtSqlServerDbUserName.Text))
                            {
                                DatabaseError = true;
                                DatabaseErrorString = Translation.EnterLoginName;
                                txtSqlServerDbUserName.Focus();
                                txtSqlServerDbUserName.SelectAll();
                                return;
                            }

                            if (string.IsNullOrEmpty(txtSqlServerDbPasswd.Password))
                            {
                                DatabaseError = true;
                                DatabaseErrorString = Translation.PleaseEnterPassword;
                                txtSqlServerDbPasswd.Focus();
                                txtSqlServerDbPasswd.SelectAll();
                                return;
                            }

                            // SQL login form, with user ID and password in the string. The other
                            // branch uses Windows integrated security (SSPI) without credentials.
                            dbConnectString =
                            $"Data Source={txtSqlServerAddress.Text};Initial Catalog={txtSqlServerDbName.Text};Persist Security Info=True;User ID={txtSqlServerDbUserName.Text};Password={txtSqlServerDbPasswd.Password}";
                        }
                        else
                        {
                            dbConnectString =
                            $"Data Source ={txtSqlServerAddress.Text}; Initial Catalog = {txtSqlServerDbName.Text}; Integrated Security = SSPI;";
                        }

                        if (!string.IsNullOrEmpty(dbConnectString))
                        {
                            var result = ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                                ExecutionFlag.ResetNetwork, true, true);
                            if (result == ExecutionResultFlag.Success)
                            {
                                if (_statusProxy == null)
                                    _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);
                                var createDb = _statusProxy.CreateNewDatabase(dbConnectString, string.Empty, "SQLSERVER");
                                if (createDb == DatabaseConnectionStatus.CanConnect)
                                {
                                    var dbStatus = _statusProxy.ConnectDb(dbConnectString, string.Empty, false, string.Empty, "SQLSERVER");

                                    if (dbStatus != DatabaseConnectionStatus.CanConnect)
                                    {
                                        DatabaseError = true;
                                        DatabaseErrorString = Translation.CantConnectError;
                                        return;
                                    }

                                    DatabaseErrorString = String.Empty;
                                    DatabaseError = false;
                                    DatabaseChanged = false;
                                    SqlServerDatabaseChanged = false;
                                    NewDatabaseSelected = false;
                                    AdminPassRequired = false;
                                    DatabasePasswordRequired = false;
                                    DatabasePasswordText.Password = String.Empty;
                                    ConfirmDatabasePasswordText.Password = String.Empty;
                                    AdminPasswordText.Password = String.Empty;
                                    PopupDatabase.StaysOpen = false;

                                    txtSqlServerAddress.Text = String.Empty;
                                    txtSqlServerDbName.Text = String.Empty;
                                    txtSqlServerDbUserName.Text = String.Empty;
                                    txtSqlServerDbPasswd.Password = String.Empty;
                                    return;
                                }

                                DatabaseError = true;
                                DatabaseErrorString = "Failed to connect database";
                                return;
                            }
                            // If ResetNetwork fails, it returns without any message.
                            return;
                        }
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Trying to connect empty SqlServer connection string");
                        return;
                    }
                }

                ConnectSqLite();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Connects the file-based database. A new database is created only after
        /// CheckDatbasePassword passes and then connected with the same password. For an existing
        /// file, an .mdb is imported into a .db with the same path on a background worker, and any
        /// other file is opened with ConnectDb. For that call the true argument sends the admin
        /// password, and each failure status maps to its own message and focus. Every path except
        /// the import needs ResetNetwork to succeed first.
        /// </summary>
        private void ConnectSqLite()
        {
            if (NewDatabaseSelected)
            {
                if (CheckDatbasePassword())
                {
                    if (ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                            ExecutionFlag.ResetNetwork, true, true) == ExecutionResultFlag.Success)
                    {
                        if (_statusProxy == null)
                            _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);
                        var createDb = _statusProxy.CreateNewDatabase(ConfigInfo.DbLocation, DatabasePasswordText.Password.Trim(), "SQLITE");
                        if (createDb == DatabaseConnectionStatus.CanConnect)
                        {
                            var dbStatus =
                                _statusProxy.ConnectDb(ConfigInfo.DbLocation, DatabasePasswordText.Password.Trim(), false, string.Empty, "SQLITE");
                            if (dbStatus != DatabaseConnectionStatus.CanConnect)
                            {
                                DatabaseError = true;
                                DatabaseErrorString = Translation.CantConnectError;
                                return;
                            }

                            DatabaseErrorString = string.Empty;
                            DatabaseError = false;
                            DatabaseChanged = false;
                            NewDatabaseSelected = false;
                            SqlServerDatabaseChanged = false;
                            AdminPassRequired = false;
                            DatabasePasswordRequired = false;
                            DatabasePasswordText.Password = string.Empty;
                            ConfirmDatabasePasswordText.Password = string.Empty;
                            AdminPasswordText.Password = string.Empty;
                            PopupDatabase.StaysOpen = false;
                            return;
                        }
                        DatabaseError = true;
                        DatabaseErrorString = Translation.DbCreationFailed;
                        return;
                    }
                }
            }
            else
            {
                if (ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath,
                        ExecutionFlag.ResetNetwork, true, true) == ExecutionResultFlag.Success)
                {
                    if (Path.GetExtension(ConfigInfo.DbLocation).Equals(".mdb", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The error flag and message are shown while the import runs.
                        // ImportOldDb_RunWorkerCompleted replaces them with the result.
                        DatabaseError = true;
                        DatabaseErrorString = Translation.PreviousVersionDetcted;
                        // Only the file extension is changed to ".db".
                        var newDb = Path.ChangeExtension(ConfigInfo.DbLocation, ".db");

                        ImportNCheck2Database(ConfigInfo.DbLocation, newDb,
                            DatabasePasswordText.Password.Trim(), AdminPasswordText.Password.Trim());
                    }

                    else
                    {
                        if (_statusProxy == null)
                            _statusProxy = new ServerStatusHostProxy("localhost", 80, ExecutionMode.Standalone);
                        var dbStatus = _statusProxy.ConnectDb(ConfigInfo.DbLocation,
                            DatabasePasswordText.Password.Trim(), true,
                            AdminPasswordText.Password.Trim(), "SQLITE");

                        if (dbStatus != DatabaseConnectionStatus.CanConnect)
                        {
                            DatabaseError = true;

                            if (dbStatus == DatabaseConnectionStatus.IncompatibleDb)
                            {
                                DatabaseErrorString = String.Format(Translation.SelectedVerionCantImport,
                                    CoreVersion.GetVersion());
                            }

                            else if (dbStatus == DatabaseConnectionStatus.InvalidDatabasePassword)
                            {
                                DatabaseErrorString = Translation.CantConnectDbPassWrong;
                                KeyboardNavigationEx.Focus(DatabasePasswordText);
                                DatabasePasswordText.SelectAll();
                            }

                            else if (dbStatus == DatabaseConnectionStatus.UserNotFound)
                            {
                                DatabaseErrorString = Translation.CantConnectAdminNotFound;
                            }

                            else if (dbStatus == DatabaseConnectionStatus.UserNotFound)
                            {
                                DatabaseErrorString = Translation.CantConnectAdminDataWrong;
                                KeyboardNavigationEx.Focus(AdminPasswordText);
                                AdminPasswordText.SelectAll();
                            }
                            else if (dbStatus == DatabaseConnectionStatus.IncompatibleDb 
                                     || dbStatus == DatabaseConnectionStatus.IncompatibleDb)
                            {
                                DatabaseErrorString = string.Format(Translation.ErrorConnectingDb, CoreVersion.GetVersion());
                            }

                            else
                            {
                                DatabaseErrorString = Translation.CantConnectError;
                            }

                            return;
                        }

                        DatabaseErrorString = String.Empty;
                        DatabaseError = false;
                        DatabaseChanged = false;
                        SqlServerDatabaseChanged = false;
                        NewDatabaseSelected = false;
                        AdminPassRequired = false;
                        DatabasePasswordRequired = false;
                        DatabasePasswordText.Password = String.Empty;
                        ConfirmDatabasePasswordText.Password = String.Empty;
                        AdminPasswordText.Password = String.Empty;
                        PopupDatabase.StaysOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the .mdb import on a new BackgroundWorker. The four strings are passed as a list
        /// in a fixed order: source, target, password, admin password. ImportOldDb_DoWork reads
        /// them by index. ImportingData stays true until the completed handler runs.
        /// </summary>
        private void ImportNCheck2Database(string dbName, string newDbLocation, string password, string adminPassword)
        {
            try
            {
                ImportingData = true;
                var worker = new BackgroundWorker();
                worker.DoWork += ImportOldDb_DoWork;
                worker.WorkerSupportsCancellation = true;
                worker.RunWorkerCompleted += ImportOldDb_RunWorkerCompleted;
                var args = new List<string>();
                args.Add(dbName);
                args.Add(newDbLocation);
                args.Add(password);
                args.Add(adminPassword);

                worker.RunWorkerAsync(args);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                ImportingData = false;
            }
        }

        /// <summary>
        /// Result handed from ImportOldDb_DoWork on the worker thread to
        /// ImportOldDb_RunWorkerCompleted. It is reset at the start of each import.
        /// </summary>
        private bool importOldDbSuccess = false;

        /// <summary>
        /// Worker-thread body. It calls ConnectAccessdDb with the four arguments and records
        /// success only for CanConnect. Failures and exceptions are logged and leave the flag
        /// false.
        /// </summary>
        private void ImportOldDb_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                importOldDbSuccess = false;
                var args = e.Argument as List<string>;
                if (_statusProxy == null)
                    _statusProxy = new ServerStatusHostProxy("localhost", 80,
                        ExecutionMode.Standalone);
                var createResult = _statusProxy.ConnectAccessdDb(args[0], args[1], args[2], args[3]);
                if (createResult == DatabaseConnectionStatus.CanConnect)
                {
                    importOldDbSuccess = true;
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Creating new database to import mdb file failed");
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Runs when the worker ends and reports through the shared flag. On success it clears all
        /// database state and lets the popup close. Otherwise it shows a generic connection error.
        /// </summary>
        private void ImportOldDb_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ImportingData = false;
            if (importOldDbSuccess)
            {
                DatabaseErrorString = string.Empty;
                DatabaseError = false;
                DatabaseChanged = false;
                NewDatabaseSelected = false;
                AdminPassRequired = false;
                DatabasePasswordRequired = false;
                DatabasePasswordText.Password = string.Empty;
                ConfirmDatabasePasswordText.Password = string.Empty;
                AdminPasswordText.Password = string.Empty;
                PopupDatabase.StaysOpen = false;
            }

            else
            {
                DatabaseError = true;
                DatabaseErrorString = Translation.CantConnectError;
            }
        }

        /// <summary>
        /// Rules for a new database password. Both boxes empty is accepted, meaning no password.
        /// Otherwise the trimmed password needs at least three characters, and the two boxes must
        /// match exactly, untrimmed. Example: "ab " trims to length 2 and fails. "abc" against "abc
        /// " passes the length check but fails the match.
        /// </summary>
        private bool CheckDatbasePassword()
        {
            if (string.IsNullOrEmpty(DatabasePasswordText.Password) && string.IsNullOrEmpty(ConfirmDatabasePasswordText.Password))
            {
                return true;
            }

            if (DatabasePasswordText.Password.Trim().Length < 3)
            {
                DatabaseError = true;
                DatabaseErrorString = Translation.MinDbPasswordCharLen;
                DatabasePasswordText.Focus();
                DatabasePasswordText.SelectAll();
                return false;
            }

            if (DatabasePasswordText.Password.Equals(ConfirmDatabasePasswordText.Password,
                StringComparison.CurrentCulture))
            {
                return true;
            }

            DatabasePasswordText.SelectAll();
            DatabasePasswordText.Focus();
            DatabaseErrorString = Translation.ConfirmDbPass;
            DatabaseError = true;
            return false;
        }

        /// <summary>
        /// On enabling networked clients, negative ports are replaced with 443 for the server and
        /// 80 for the web. An empty address selects the first binding entry, the lower-case host
        /// name. It then focuses the port box and starts the empty-admin-password check in the
        /// background.
        /// </summary>
        private void ToggleEnableNetworkedClients_Checked(object sender, RoutedEventArgs e)
        {
            if (ConfigInfo != null)
            {
                if (ConfigInfo.ServerPort < 0)
                    ConfigInfo.ServerPort = 443;
                if (ConfigInfo.WebPort < 0)
                    ConfigInfo.WebPort = 80;
                if (String.IsNullOrEmpty(ConfigInfo.ServerAdress))
                    cboBinding.SelectedIndex = 0;
            }
            KeyboardNavigationEx.Focus(txtPort);
            txtPort.SelectAll();

            Task.Factory.StartNew(() => ComplainEmptyPassword());
        }

        private void ToggleEnableNetworkedClients_Unchecked(object sender, RoutedEventArgs e)
        {
            SetEmptyAdminPassWarnning(false);
        }

        /// <summary>
        /// Runs off the UI thread. If the administrator service is not ready, it waits 3.7 seconds
        /// once and checks again. Only in Networked mode with a reply of Ok and true does it raise
        /// the warning. Every other case clears it, and an exception raises it.
        /// </summary>
        private void ComplainEmptyPassword()
        {
            try
            {
                if (ServiceManager.AdministratorService == null)
                    Thread.Sleep(3700);

                if (ServiceManager.AdministratorService != null && ConfigInfo != null)
                {
                    if (ConfigInfo.Mode == ExecutionMode.Networked)
                    {
                        var result =
                            ServiceManager.AdministratorService.GetUseEmptyAdminPassword(Properties.Settings.Default.CustomerId.ToString());
                        if (result?.Code == ReturnCode.Ok && result.ReturnValue)
                            SetEmptyAdminPassWarnning(true);

                        else
                            SetEmptyAdminPassWarnning(false);
                    }

                    else
                    {
                        SetEmptyAdminPassWarnning(false);
                    }
                }

                else
                {
                    SetEmptyAdminPassWarnning(false);
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                SetEmptyAdminPassWarnning(true);
            }
        }

        /// <summary>
        /// Sets the admin-password warning and its text on the UI thread, calling itself through
        /// the Dispatcher from any other thread.
        /// </summary>
        private void SetEmptyAdminPassWarnning(bool value)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action<bool>(SetEmptyAdminPassWarnning), value);
                    return;
                }

                AdminPassWarnning = value;
                if (value)
                {
                    AdminPassWarnningString = Translation.SetupAdminPass;
                }

                else
                {
                    AdminPassWarnningString = string.Empty;
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                // Retries once with true when clearing the warning failed.
                if (!value)
                    SetEmptyAdminPassWarnning(true);
            }
        }

        /// <summary>
        /// Closing the popup clears a shown database error unless a location change is still
        /// pending, so the error stays visible for an unsaved change.
        /// </summary>
        private void PopupDatabase_Closed(object sender, EventArgs e)
        {
            if (!DatabaseChanged)
            {
                DatabaseErrorString = string.Empty;
                DatabaseError = false;
            }
        }
    }
}
