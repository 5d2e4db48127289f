/*
 * Runs the attendance client's main window from startup through to a live server session. InitApp
 * prepares the view model, hardware id, persisted settings, a placeholder device, the config and
 * power watchers, two timers and the console. Every 3.5 seconds the update timer calls
 * SendPingToServer, which reads the shared StaticData.Status to close, restart, ping the server,
 * or start a BackgroundWorker that walks the startup stages. Each pass of the worker loop re-reads
 * StaticData.Status after every call and runs whichever stage now matches, from licensing and
 * settings validation through device registration, offline operation, task list and user groups to
 * the session. Location watcher callbacks write coordinates into the shared StaticData.Device
 * object.
 */
namespace NCheckBioAttendance
{
    using Module.Utility;
    using MahApps.Metro;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Microsoft.Win32;
    using Module.Utility.Data;
    using System;
    using System.ComponentModel;
    using System.Device.Location;
    using System.Diagnostics;
    using System.Dynamic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using NCheckBioAttendance.GUI.Controls;
    using NCheckBioAttendance.Properties;
    using NCheckBioAttendance.Util;
    using NCheck.Core.Model;
    using NCheck.Core.Util;
    using Neurotec.Media;
    using Module.Utility.Util;
    using System.Windows.Forms;
    using System.Security.Cryptography.X509Certificates;

    public partial class BaseWindow : MetroWindow
    {
        #region Init

        /// <summary>
        /// Startup runs in a fixed order: view model and data context first so bindings exist, then
        /// hardware id, settings, the placeholder device, watchers, timers and console. Everything
        /// sits in one try block, so an exception at any step logs "initTimer falied" and skips all
        /// later steps, for example leaving the timers unstarted or the console undocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitApp(object sender, EventArgs e)
        {
            try
            {
                // ViewModel must exist before the update timer starts, because SendPingToServer
                // and the init worker read ViewModel.ResetPending on every tick and pass.
                ViewModel = new BaseWindowViewModel();
                this.DataContext = ViewModel;
                SetCustomerLogo(null);
                // The customer id is fixed at 1 here; the value is later copied into the
                // registered Device and into the session InitRequest.
                Settings.Default.CustomerId = 1;
                StaticData.AdminRole = UserGroupRole.ClientAdmin;

                LogSystemInfo();


                // hwId starts empty, so if GetHardwareId throws, the value stays empty and control
                // falls into the regeneration branch below.
                string hwId = string.Empty;
                try
                {
                    hwId = DeviceUtil.GetHardwareId();
                }
                catch (Exception exc)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                }


                // On an empty id, the service is run with the GenerateKey flag and the id is read
                // once more. If that read also fails, the empty id is saved, and the first
                // SendPingToServer tick then shows the missing-id message and shuts the
                // application down.
                if (string.IsNullOrEmpty(hwId))
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Missing hardware id. Regenerating ...... ");
                    ExecutionUtil.ExecuteService(AppDomain.CurrentDomain.BaseDirectory, ExecutionFlag.GenerateKey, false, true);
                    try
                    {
                        hwId = DeviceUtil.GetHardwareId();
                    }
                    catch (Exception exc)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
                    }

                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Client found hardware id from registry :" + hwId);
                }



                // Save followed by Reload persists the id and reads the settings back, so the
                // DeviceCode built on the next step comes from the reloaded settings.
                Settings.Default.HardwareId = hwId;
                Settings.Default.Save();
                Settings.Default.Reload();


                // DeviceId -1 marks a device that is not yet registered; DeviceRegister is later
                // called with the same "-1". The location handlers write Lat, Lon and Alt into
                // this object.
                StaticData.Device = new Device { DeviceId = -1, DeviceCode = Settings.Default.HardwareId };

                _showWizard = false;

                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Checking for service...........");
                // The config watcher is created only when the Windows service is present. Changed,
                // Created and Deleted events for *.config files in the server config folder all go
                // to OnServerConfigChanged.
                if (NCheckWindowsServiceUtility.IsServiceAvailable())
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Adding filesystem watcher...........");
                    FileSystemWatcher watcher = new FileSystemWatcher
                    {
                        Path = ServerUtil.GetServerConfigLocation(),
                        NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName,
                        Filter = "*.config"
                    };

                    watcher.Changed += OnServerConfigChanged;
                    watcher.Created += OnServerConfigChanged;
                    watcher.Deleted += OnServerConfigChanged;
                    watcher.EnableRaisingEvents = true;
                }
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Subscribing power events...........");
                // PowerModeChanged is a static system event, so OnPowerChange runs for suspend and
                // resume no matter which window has focus.
                SystemEvents.PowerModeChanged += OnPowerChange;


                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Non-trial Mode");


                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Starting timers...........");

                // A Windows Forms timer raises Tick on the thread that created it, so
                // SendPingToServer runs on the UI thread. Anything slow must therefore happen in
                // the init worker rather than in the tick itself.
                _updateTimer = new System.Windows.Forms.Timer();
                _updateTimer.Tick += SendPingToServer;
                _updateTimer.Interval = 3500;
                _updateTimer.Start();

                _memoryTimer = new System.Windows.Forms.Timer();
                _memoryTimer.Tick += _memoryTimer_Tick;
                _memoryTimer.Interval = 1000 * 60 * 60; //  1 hour
                _memoryTimer.Start();
                // Calling the handler directly logs memory once at startup instead of waiting for
                // the first one-hour tick.
                _memoryTimer_Tick(null, null);

                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Starting console...........");
                // The console is created here because OnPowerChange, StopDeviceContainer and
                // ToggleConsoleMode all work through _console.
                _console = new NCheckConsole();
                this.DockConsole.Children.Add(_console);

                // start tray application
                CheckForLocalServer();

                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Client Application started...........");
                ToggleConsoleMode();
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("initTimer falied...........");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }

        }

        /// <summary>
        /// On resume, devices are restarted unless the client is disconnected. On suspend, all
        /// devices are disconnected but peripherals are kept, so a later resume can start them
        /// again. Power modes other than these two are only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPowerChange(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("OS Power event detected: " + e.Mode.ToString());
                switch (e.Mode)
                {
                    case PowerModes.Resume:
                        if (StaticData.Status != ClientStatus.Disconnected)
                        {
                            _console.StartAllDevicesIfEnabled(false);
                        }
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("OS Resume");
                        break;
                    case PowerModes.Suspend:
                        if (_console != null)
                        {
                            _console.DisconnectAllDevices(serverNotConnected: false, clearPeripherals: false);
                        }
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("OS suspended");
                        break;
                }

            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }


        /// <summary>
        /// The memory log runs as a thread-pool task so the UI thread is not held up. LogMemeory
        /// catches its own errors; this outer catch only sees failures to schedule the task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void _memoryTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    LogMemeory();
                });
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogMemeory()
        {
            try
            {
                Process proc = Process.GetCurrentProcess();
                // Integer division turns bytes into whole megabytes, dropping the remainder:
                // 157,286,400 bytes gives 150 MB, and 1,572,863 bytes gives 1 MB.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Peak memeory" + (proc.PrivateMemorySize64 / (1024 * 1024)) + "MB");

            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }

        }

        /// <summary>
        /// The trial query runs at most once per LicenseCheckInterval. The timestamp is updated
        /// before GetTrialTime, so a throwing query is not retried until the interval passes again.
        /// A result of zero sets TrialExpired, and this method never sets it back to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateTrialLicense()
        {
            if (LicenseUtil.IsTrial()
                    && (DateTime.Now - LastLicenseCheck) > LicenseCheckInterval)
            {
                LastLicenseCheck = DateTime.Now;
                string status = string.Empty;
                _trialTimeLeft = LicenseUtil.GetTrialTime(out status);
                if (_trialTimeLeft == 0)
                {
                    ViewModel.TrialExpired = true;
                }
            }
        }


        /// <summary>
        /// Does nothing in console mode. Otherwise it applies the saved bounds before the window
        /// state, so a maximized window returns to those bounds when restored. Any exception is
        /// swallowed and the window keeps its current layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreUi()
        {
            try
            {
                if (Settings.Default.ConsoleMode)
                {
                    return;
                }
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Screen top left height width {0},{1},{2},{3}", Settings.Default.Top, Settings.Default.Left, Settings.Default.Height, Settings.Default.Width));


                // Set Window state
                this.Top = Settings.Default.Top;
                this.Left = Settings.Default.Left;
                this.Height = Settings.Default.Height;
                this.Width = Settings.Default.Width;

                if (Settings.Default.Maximized)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
            catch (Exception)
            { }
        }
        #endregion

        /// <summary>
        /// The tray check runs on a thread-pool task, so the process lookup and start do not block
        /// InitApp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckForLocalServer()
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    CheckLocalServer();
                });
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckLocalServer()
        {
            try
            {
                string exe = AppDomain.CurrentDomain.BaseDirectory + "NCheckTray.exe";
                // The tray executable is started from the application's base directory only if the
                // file exists and no process with that name is running. The name check matches
                // such a process wherever it was started from.
                if (File.Exists(exe) && Process.GetProcessesByName("NCheckTray").Length == 0)
                {
                    Process.Start(new ProcessStartInfo { FileName = exe });
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Returns early once a watcher exists, so only one watcher and one set of handlers is ever
        /// attached. Passing false to TryStart allows the permission prompt to appear. The calling
        /// thread is blocked for 5 seconds on each failed attempt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLocationEvent()
        {
            try
            {
                if (_locationWatcher != null)
                {
                    return;
                }

                _locationWatcher = new GeoCoordinateWatcher();
                _locationWatcher.PositionChanged += watcher_PositionChanged;
                _locationWatcher.StatusChanged += _locationWatcher_StatusChanged;

                // TryStart waits up to 5 seconds each time. The loop keeps retrying until it
                // succeeds or location services report disabled or access denied.
                bool started = _locationWatcher.TryStart(false, TimeSpan.FromMilliseconds(5000));
                while (!started && _locationWatcher.Status != GeoPositionStatus.Disabled
                    && _locationWatcher.Permission != GeoPositionPermission.Denied)
                {
                    started = _locationWatcher.TryStart(false, TimeSpan.FromMilliseconds(5000));
                }

            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Unable to get device location");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// When the status becomes Ready, the watcher's current position is pushed through
        /// SetLocation at once rather than waiting for a PositionChanged event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _locationWatcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {


            try
            {
                if (e.Status == GeoPositionStatus.Ready && StaticData.Device != null)
                {
                    SetLocation(_locationWatcher.Position.Location);
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Unable to get device location on sttus changed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            if (StaticData.Device != null)
            {
                SetLocation(e.Position.Location);
            }
        }

        /// <summary>
        /// The coordinates come from the argument, but the civic address is resolved from the
        /// watcher's current position. An address is stored only when it is non-empty, so an
        /// earlier DeviceAddress is kept when resolution yields nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLocation(GeoCoordinate coord)
        {
            try
            {
                if (!coord.IsUnknown)
                {
                    if (StaticData.Device != null)
                    {
                        string address = string.Empty;
                        if (!_locationWatcher.Position.Location.IsUnknown)
                        {

                            CivicAddressResolver addressResolver = new CivicAddressResolver();
                            CivicAddress cAddress = addressResolver.ResolveAddress(_locationWatcher.Position.Location);
                            if (!cAddress.IsUnknown)
                            {
                                address = cAddress.ToString();
                            }
                        }


                        // The "0." plus 339 '#' format writes fixed-point text with the invariant
                        // culture and drops trailing zeros. For example, 51.5 becomes "51.5" and
                        // 0.00001 becomes "0.00001" rather than "1E-05".
                        StaticData.Device.Lat = coord.Latitude.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                        StaticData.Device.Lon = coord.Longitude.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                        StaticData.Device.Alt = coord.Altitude.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(address))
                        {
                            Settings.Default.DeviceAddress = address;
                        }
                    }
                    else
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Cannot set device location. device is null");
                    }
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Unknown latitude and longitude.");
                }

            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Error in set location");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        /// <summary>
        /// Ping the Server
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPingToServer(object sender, EventArgs e)
        {


            // The checks run in order: a pending reset first, then the hardware id, and only then
            // the dispatch on StaticData.Status.
            try
            {
                // The timer is stopped before ResetApplication so no further ticks run.
                if (ViewModel.ResetPending)
                {
                    _updateTimer.Stop();
                    ResetApplication();
                    return;
                }

                if (string.IsNullOrEmpty(Settings.Default.HardwareId))
                {
                    _updateTimer.Stop();
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Empty hardware id, exiting application");
                    System.Windows.MessageBox.Show("Client id is missing. Please reinstall application to fix the issue", Module.Utility.Resources.Resources.Error);
                    System.Windows.Application.Current.Shutdown();
                }


                // Exit and restart act immediately. Startup-stage states start the init worker,
                // and SessionInitialized, Connected and Disconnected go to PingServer. Any state
                // not listed, such as VersionCheckPending, does nothing on this tick.
                switch (StaticData.Status)
                {
                    case ClientStatus.ExitPending:
                    {
                        _updateTimer.Stop();
                        StopDeviceContainer();
                        this.Close();
                        break;
                    }

                    case ClientStatus.RestartPending:
                    {
                        // A new instance of the entry assembly is started with the "restart"
                        // argument before this one shuts down.
                        Process.Start(System.Windows.Application.ResourceAssembly.Location, "restart");
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }

                    case ClientStatus.NoLicense:
                    case ClientStatus.SettingsNotValidated:
                    case ClientStatus.NoSession:
                    case ClientStatus.ServerVersionCompatible:
                    case ClientStatus.ServerVersionIncompatible:
                    case ClientStatus.DeviceNotEnabled:
                    case ClientStatus.DeviceEnabled:
                    case ClientStatus.TaskListInitialized:
                    case ClientStatus.TaskInitilizationFailed:
                    case ClientStatus.UserGroupsInitialized:
                    case ClientStatus.UserGroupInitilizationFailed:
                    case ClientStatus.SesionInitializingFailed:
                    case ClientStatus.InitilizingOfflineOperationFailed:
                    case ClientStatus.OfflineOperationInitialized:
                    {
                        // At most one init worker runs at a time. While it is busy, ticks in
                        // startup states do nothing, and once it finishes the next tick starts a
                        // fresh worker from the current status.
                        if (initWorker == null || !initWorker.IsBusy)
                        {
                            initWorker = new BackgroundWorker();
                            initWorker.DoWork += initWorker_DoWork;
                            initWorker.RunWorkerCompleted += initWorker_RunWorkerCompleted;
                            initWorker.WorkerSupportsCancellation = true;
                            initWorker.RunWorkerAsync();
                        }
                        break;
                    }
                    case ClientStatus.SessionInitialized:
                    case ClientStatus.Disconnected:
                    case ClientStatus.Connected:
                    {
                        // Only this group of states reaches PingServer, so the client pings the
                        // server only once a session exists or a connection state has been set.
                        PingServer();
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception shows the cannot-connect message. The timer is not stopped here,
                // so the next tick tries again.
                SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.CannotConnectToServer);
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopDeviceContainer()
        {
            // Ticks run on the UI thread, but calls from other threads are sent to the UI thread
            // with a blocking Dispatcher.Invoke and then run there.
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(StopDeviceContainer);
                return;
            }
            // Devices are disconnected before their plugins are unloaded.
            _console.DisconnectAllDevices(serverNotConnected: true, clearPeripherals: false);
            _console.UnloadAllPlugins();
        }

        /// <summary>
        /// Nothing happens on completion; the next timer tick reads the status the worker left and
        /// decides what to do.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a worker thread and loops until the status is SessionInitialized. The stage
        /// checks run in a fixed order, so one pass can go through several stages when each call
        /// moves the status forward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                LocaleHelper.InitializeCultures();
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }

            // The loop exits on a pending reset, cancellation, Connected, Disconnected or
            // ExitPending. It also exits on an incompatible server, a device that is not enabled,
            // or a failed session, after first setting an earlier status so the next worker
            // retries from there.
            while (StaticData.Status != ClientStatus.SessionInitialized)
            {
                try
                {
                    if (ViewModel.ResetPending)
                    {
                        break;
                    }

                    // IsBusy is set to true on every pass.
                    ViewModel.IsBusy = true;
                    if (this.initWorker.CancellationPending
                        || StaticData.Status == ClientStatus.Connected ||
                        StaticData.Status == ClientStatus.Disconnected
                        || StaticData.Status == ClientStatus.ExitPending)
                    {
                        break;
                    }

                    if (StaticData.Status == ClientStatus.NoLicense)
                    {
                       

                        if (LicenseUtil.IsTrial())
                        {
                            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Client running on trial mode");
                        }

                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.ObtainingLicense);
                        ObtainLicense();
                    }

                    if (StaticData.Status == ClientStatus.SettingsNotValidated)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.ValidatingSettings);
                        ValidateSettings();
                    }

                    if (StaticData.Status == ClientStatus.VersionCheckPending)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.CheckingServerVersion);
                        CheckServerVersion();
                    }

                    if (StaticData.Status == ClientStatus.VersionNotObtained)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.ServerNotResponding);
                        Thread.Sleep(3000);
                        // After a 3-second wait the status goes back to VersionCheckPending. That
                        // check comes earlier in the pass, so the version is checked again on the
                        // next pass.
                        StaticData.Status = ClientStatus.VersionCheckPending;
                    }
                    // The worker ends here with the status set to SettingsNotValidated. The next
                    // tick finds that state in its list and starts a new worker, which validates
                    // the settings again before checking the version.
                    if (StaticData.Status == ClientStatus.ServerVersionIncompatible)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.OldServer);
                        StaticData.Status = ClientStatus.SettingsNotValidated;
                        Thread.Sleep(_timerWaitSpan);
                        break;
                    }
                    if (StaticData.Status == ClientStatus.NoSession)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.RegisteringDevice);

                        // A new Device record is built from the machine name, the fixed customer
                        // id and the hardware id, with status Active and type Client. It is
                        // registered under "-1", the same id used for the placeholder device.
                        Device newDevice = new Device
                        {
                            CreatedDate = DateTime.Now.ToLocalTime(),
                            ModifiedDate = DateTime.Now.ToLocalTime(),
                            CustomerId = Settings.Default.CustomerId,
                            DeviceCode = Settings.Default.HardwareId
                        };

                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Registering client with hardware id: " + newDevice.DeviceCode);
                        newDevice.Status = DeviceStatus.Active;
                        newDevice.Description = Environment.MachineName;
                        newDevice.DeviceType = DeviceType.Client;
                        DeviceRegister("-1", newDevice);
                    }
                    if (StaticData.Status == ClientStatus.DeviceNotEnabled)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.DeviceNotEnabled);
                        // Setting the status back to NoSession makes the next worker try the
                        // registration again after the wait.
                        StaticData.Status = ClientStatus.NoSession;
                        Thread.Sleep(_timerWaitSpan);
                        break;
                    }
                    if (StaticData.Status == ClientStatus.DeviceEnabled)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.InitOfflineOperation);
                        InitializeOfflineOperation();
                    }
                    // Unlike the failures that break out of the loop, failures of offline
                    // operation, task list and user groups set the previous stage again, sleep,
                    // and retry inside the same loop.
                    if (StaticData.Status == ClientStatus.InitilizingOfflineOperationFailed)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.NoTaskList);
                        StaticData.Status = ClientStatus.DeviceEnabled;
                        Thread.Sleep(_timerWaitSpan);
                    }

                    if (StaticData.Status == ClientStatus.OfflineOperationInitialized)
                    {

                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.RetrivingTaskList);
                        GetTaskList();

                    }
                    if (StaticData.Status == ClientStatus.TaskInitilizationFailed)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.NoTaskList);
                        StaticData.Status = ClientStatus.OfflineOperationInitialized;
                        Thread.Sleep(_timerWaitSpan);
                    }
                    if (StaticData.Status == ClientStatus.TaskListInitialized)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.RetrivingUserGroups);
                        // The user groups are requested with whatever DeviceId StaticData.Device
                        // holds at this point.
                        GetUserGroups(StaticData.Device.DeviceId.ToString());
                    }
                    if (StaticData.Status == ClientStatus.UserGroupInitilizationFailed)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.NoUserGroups);
                        StaticData.Status = ClientStatus.TaskListInitialized;
                        Thread.Sleep(_timerWaitSpan);
                    }
                    if (StaticData.Status == ClientStatus.UserGroupsInitialized)
                    {
                        SetProgressMessage(MessageType.Info, Module.Utility.Resources.Resources.StartingSession);

                        //initialize session
                        InitRequest request = new InitRequest();
                        request.CustomerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
                        request.DeviceId = StaticData.Device.DeviceId.ToString(CultureInfo.InvariantCulture);

                        InitSession(request);
                    }

                    if (StaticData.Status == ClientStatus.SesionInitializingFailed)
                    {
                        SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.NoSession);
                        // A failed session goes back to TaskListInitialized, so the next worker
                        // fetches user groups again before it retries the session.
                        StaticData.Status = ClientStatus.TaskListInitialized;
                        Thread.Sleep(_timerWaitSpan);
                        break;
                    }
                }
                catch (Exception)
                {
                    SetProgressMessage(MessageType.Error, Module.Utility.Resources.Resources.CannotConnectToServer);
                    Thread.Sleep(_timerWaitSpan);
                }
            }
        }

        /// <summary>
        /// The evaluation flag is 1 only when RfidThenFace is enabled, otherwise 0. A result of 0
        /// from ObtainClientLicenses counts as success and moves to SettingsNotValidated. If
        /// activation fails or the client reports as activated, the status stays NoLicense and the
        /// loop calls this method again on its next pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObtainLicense()
        {

            int isLicenseEvaluation = 0;
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.RfidThenFace))
            {
                isLicenseEvaluation = 1;
            }
            if (LicenseUtil.ObtainClientLicenses(isLicenseEvaluation) == 0)
            {
                StaticData.Status = ClientStatus.SettingsNotValidated;
                StaticData.LicenseObtained = true;
            }
            else
            {
                StaticData.LicenseObtained = false;
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("License obtain failed.");

                // try to automatically configure license
                if (LicenseUtil.IsClientActivated(isLicenseEvaluation) != 0)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("license is not activated. Start NCheck License activation");
                    var resultFlag = ExecutionUtil.ExecuteService(AppDomain.CurrentDomain.BaseDirectory, ExecutionFlag.OnPremiseLicensePlugin, true, true);

                    if (resultFlag == ExecutionResultFlag.Success)
                    {
                        LicenseUtil.ReleaseClient();
                        Thread.Sleep(4000);

                        if (LicenseUtil.ObtainClientLicenses(isLicenseEvaluation) == 0)
                        {
                            StaticData.Status = ClientStatus.SettingsNotValidated;
                            return;
                        }
                        StaticData.Status = ClientStatus.ExitPending;
                    }
                }
            }
        }
    }
}
