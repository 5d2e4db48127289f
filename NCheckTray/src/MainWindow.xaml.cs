/*
 * Runs as a hidden window whose only visible part is a tray icon that watches a Windows service
 * and the server behind it. On construction it encrypts the connection strings, registers the
 * executable for auto-start and builds the tray menu. Once loaded, a two-second timer checks
 * whether the service is installed, stopped or running, and polls the server's status flag through
 * a shared proxy. The icon, tooltip and balloon are updated only when either value differs from
 * the previous tick. A left click shows the current error or a settings summary after one second,
 * and the menu controls the service, opens the settings and database windows, launches the client
 * after a license check, and exits.
 */
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Proxies;
using ServiceUtil;
using System;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Threading;

namespace NCheckTray
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Variables

        /// <summary>
        /// Static, so every window instance shares one proxy. It is created lazily on the first
        /// status read in UpdateServerStatus and reused after that.
        /// </summary>
        private static ServerStatusHostProxy serverStatusProxy;
        /// <summary>
        /// Created in the constructor. Its text, icon and balloons are the only status output the
        /// user sees, because Window_Loaded minimizes the window and hides it from the taskbar.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon notifyIcon;
        private readonly System.Windows.Forms.ContextMenuStrip trayMenu;
        /// <summary>
        /// One-shot delay timer. A left click starts it, a double click stops it, and its tick
        /// stops it before showing the balloon.
        /// </summary>
        private readonly DispatcherTimer notificationTimer = new DispatcherTimer();
        /// <summary>
        /// Created and started in Window_Loaded, not in the constructor, so polling begins only
        /// after the window has loaded.
        /// </summary>
        private DispatcherTimer statusTimer;
        /// <summary>
        /// Starts at NotInstalled. If the service is missing at launch, the first tick sees no
        /// change and shows no balloon. If it is installed, the first tick reports Started or
        /// Stopped.
        /// </summary>
        private ServiceState currentServiceStatusFlag = ServiceState.NotInstalled;
        /// <summary>
        /// Last flag read from the server. It keeps its previous value when a read fails or returns
        /// null, so it can be up to one poll old.
        /// </summary>
        private StatusEnum currentServerStatus;
        /// <summary>
        /// Value of currentServerStatus when last announced. It starts at the enum's default value,
        /// and a warning is raised only when a new read differs from it.
        /// </summary>
        private StatusEnum currentOldServerStatus;
        /// <summary>
        /// Set to true when the process was started with at least one command-line argument.
        /// </summary>
        private bool autoRunStatus;

        #endregion

        /// <summary>
        /// State of the server windows service
        /// </summary>
        private enum ServiceState
        {
            /// <summary>
            /// Values are explicit, and NotInstalled is chosen as the field's starting value rather
            /// than the enum default.
            /// </summary>
            Running = 1,
            Stopped = 2,
            NotInstalled = 3
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            // Culture setup runs ahead of InitializeComponent and the resource lookups below. A
            // failure is only logged, and startup continues.
            try
            {
                LocaleHelper.InitializeCultures();
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(e);
            }
            InitializeComponent();
            // GetCommandLineArgs includes the executable path as its first element, so a count
            // above 1 means at least one real argument was passed.
            if (Environment.GetCommandLineArgs().Count() > 1)
            {
                autoRunStatus = true;
            }

            // A failure here does not stop startup. EncryptConnectionStrings already swallows its
            // own errors, so this catch only guards the call itself.
            try
            {
                EncryptConnectionStrings();
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(e);
            }

            // Every launch rewrites the current user's startup entry with the quoted executable
            // path, so the entry follows the executable if it moves. If the key cannot be opened,
            // OpenSubKey yields null, the SetValue call throws, and the catch logs it.
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("<startup registry key>", true);
                key.SetValue("<startup value name>", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogError("could not set registry for auto startup");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }

            // The tray menu opens the settings, database and backup windows, starts, stops and
            // restarts the service, launches the client, and exits. OpenMenuItemClick dispatches on
            // the item text, so that text has to match the resource strings it compares against.
            trayMenu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem tsmi = new System.Windows.Forms.ToolStripMenuItem();

            trayMenu.SuspendLayout();
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Settings, null, settingsMenuItem_Click);
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Database, null, databaseMenuItem_Click);
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Backup, null, backupMenuItem_Click);
            // Start, Stop and the client entry all share OpenMenuItemClick, which tells them apart
            // by their text. Restart has its own handler.
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Start, null, OpenMenuItemClick);
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Stop, null, OpenMenuItemClick);
            trayMenu.Items.Add(Module.Utility.Resources.Resources.Restart, null, StopAndStartMenuItem_Click);
            trayMenu.Items.Add(Module.Utility.Resources.Resources.NCheckBioAttendance, null, OpenMenuItemClick);
            trayMenu.Items.Add(tsmi);
            // The strip's Name is set to the same resource string that later becomes the icon
            // tooltip.
            trayMenu.Name = Module.Utility.Resources.Resources.NCheckServer;


            tsmi.Text = Module.Utility.Resources.Resources.txtExit;
            tsmi.Click += OpenMenuItemClick;


            tsmi.Image = ImageResources.exit;

            trayMenu.ResumeLayout(false);

            //Create NotifyIcon.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            // This initial icon and tooltip stay until the first status change is detected by
            // StatusTimerTick.
            notifyIcon.Icon = ImageResources.appIcon16;
            notifyIcon.ContextMenuStrip = trayMenu;
            notifyIcon.Text = Module.Utility.Resources.Resources.NCheckServer;
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// True when a service with the configured name exists and is in any state other than
        /// Stopped, so pending or paused states count as enabled. A missing service, or any
        /// exception while enumerating, gives false.
        /// </summary>
        private bool IsAnyServiceEnabled
        {
            get
            {
                try
                {
                    var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(Constants.WINDOWS_SERVICE_NAME));
                    if (service == null)
                        return false;
                    else
                        return service.Status != ServiceControllerStatus.Stopped;
                }
                catch (Exception) { /* Our Service didn't exist in first place */ }
                return false;
            }
        }

        /// <summary>
        /// Encrypts the connectionStrings section of the executable's config file once, then makes
        /// ConfigurationManager read the file again. Any exception is swallowed, so the application
        /// keeps running with whatever it can read.
        /// </summary>
        private void EncryptConnectionStrings()
        {
            try
            {
                Configuration configuration = System.Configuration.ConfigurationManager.
                    OpenExeConfiguration(ConfigurationUserLevel.None);
                ConnectionStringsSection section = (ConnectionStringsSection)configuration.GetSection("connectionStrings");
                // Only an unprotected section is encrypted and saved, so later launches skip
                // straight to RefreshSection.
                if (!section.SectionInformation.IsProtected)
                {
                    // The DPAPI-based provider encrypts the section. ForceSave together with the
                    // Modified save mode makes sure the section is written back to disk.
                    section.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                    section.SectionInformation.ForceSave = true;
                    configuration.Save(ConfigurationSaveMode.Modified);

                    // These three reflection writes reset ConfigurationManager's private cached
                    // state and the cached client config paths. This makes the next configuration
                    // access rebuild it from the file just saved. If any field or type is not
                    // found, the resulting exception lands in the empty catch.
                    FieldInfo fi = typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static);
                    fi.SetValue(null, 0);

                    FieldInfo fiConfigSystem = typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static);
                    fiConfigSystem.SetValue(null, null);

                    typeof(ConfigurationManager).Assembly.GetTypes()
                    .Where(x => x.FullName == "System.Configuration.ClientConfigPaths")
                    .First()
                    .GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, null);

                }
                // Runs on every call, whether or not encryption happened, so the connectionStrings
                // section is always re-read before use.
                ConfigurationManager.RefreshSection("connectionStrings");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Window Load Event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the tray icon stays visible. The window is minimized and kept off the taskbar.
            this.WindowState = WindowState.Minimized;
            this.ShowInTaskbar = false;

            // The click handler and the double-click handler work as a pair. A click arms
            // notificationTimer and a double click disarms it.
            notifyIcon.MouseClick += notifyIconClicked;
            notifyIcon.DoubleClick += new EventHandler(notifyIconDoubleClicked);

            statusTimer = new DispatcherTimer();
            statusTimer.Tick += new EventHandler(StatusTimerTick);
            // Two-second poll. Each tick enumerates the services and calls the status proxy, both
            // on the UI thread.
            statusTimer.Interval = new TimeSpan(0, 0, 2);
            statusTimer.Start();

            notificationTimer.Tick += new EventHandler(NotificationTimerTick);
            // The interval is set here, but the timer is not started. Only a left click on the
            // icon starts it.
            notificationTimer.Interval = new TimeSpan(0, 0, 1);

            notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, Module.Utility.Resources.Resources.NCheckBioServer, System.Windows.Forms.ToolTipIcon.Info);
        }

        /// <summary>
        /// Notify icon double click, cancels the pending notification
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void notifyIconDoubleClicked(object sender, EventArgs e)
        {
            // A double click first raises a click, which arms the one-second timer. Stopping it
            // here means a double click shows no status balloon.
            notificationTimer.Stop();
        }

        /// <summary>
        /// Notify icon click, schedules the status notification on a left click
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseEventArgs</param>
        private void notifyIconClicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Right clicks are ignored here because they open the context menu.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                notificationTimer.Start();
            }
        }

        /// <summary>
        /// Shows the current server state or configuration as a balloon tip
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void NotificationTimerTick(object sender, EventArgs e)
        {
            // Any failure, including a malformed connection string entry, is swallowed, and no
            // balloon appears.
            try
            {
                // Stopped first so the balloon appears once per click rather than every second.
                notificationTimer.Stop();
                string message = string.Empty;
                // ServerUp and NotDefined are not treated as errors. For those the balloon
                // describes the configuration instead of an error.
                if (currentServerStatus != StatusEnum.ServerUp && currentServerStatus != StatusEnum.NotDefined)
                {
                    message = GetServerErrorMessage(currentServerStatus);
                }
                else
                {
                    ExecutionMode mode = default(ExecutionMode);
                    string serverIp = null;
                    int port = 0;
                    bool autoPort = false;
                    int webPort = 0;
                    bool autoWebPort = false;
                    // The ref parameters are filled from the stored network settings. Only mode,
                    // serverIp and port are used below.
                    ServerConfig.GetNetworkSettings(ref mode, ref serverIp, ref port, ref autoPort, ref webPort, ref autoWebPort);
                    if (mode == ExecutionMode.Standalone)
                    {
                        message += Module.Utility.Resources.Resources.ServerConfiguerForStandalone;
                    }
                    else
                    {
                        message += Module.Utility.Resources.Resources.ServerConfigureForNetworked;
                        if (NetworkUtil.IsValidIpAddress(serverIp))
                        {
                            message += string.Format(" {0}: {1}", Module.Utility.Resources.Resources.IP, serverIp);
                        }
                        message += string.Format(" {0}: {1}", Module.Utility.Resources.Resources.Port, port);
                    }

                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ServerConfig.GetConnectionString() };
                    string entry = builder["<connection string key>"] as string;
                    if (!string.IsNullOrEmpty(entry))
                    {
                        // The text between the first '=' and the next ';' is taken. For example,
                        // an entry of "a=b;c" yields "b". An entry without '=' makes the index
                        // throw, which the outer catch swallows.
                        string value = entry.Split('=')[1].Split(';')[0];
                        message += string.Format(" {0}", value);
                    }
                }
                notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, message, System.Windows.Forms.ToolTipIcon.Info);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Timer tick event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void StatusTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The controller is disposed at the end of each tick. It is null when no service
                // with the configured name exists, and null is allowed in a using block.
                using (var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(Constants.WINDOWS_SERVICE_NAME)))
                {
                    // The server flag is refreshed before the comparisons below, so both checks in
                    // this tick use the latest read.
                    UpdateServerStatus();
                    ServiceState newServiceStatusFlag = ServiceState.NotInstalled;
                    // The service state is reduced to three states. A missing service is
                    // NotInstalled, Stopped is Stopped, and every other controller status counts
                    // as Running.
                    if (service != null)
                    {
                        if (service.Status != ServiceControllerStatus.Stopped)
                        {
                            newServiceStatusFlag = ServiceState.Running;
                        }
                        else
                        {
                            newServiceStatusFlag = ServiceState.Stopped;
                        }
                    }

                    // Balloons appear only on transitions, which keeps a steady state from
                    // producing a balloon every two seconds.
                    if (currentServiceStatusFlag != newServiceStatusFlag)
                    {
                        currentServiceStatusFlag = newServiceStatusFlag;
                        UpdateserviceStatus(newServiceStatusFlag);
                    }

                    // This check runs after the service check, so in a tick where both change, the
                    // warning icon and tooltip set here are the ones that remain.
                    if (currentServerStatus != currentOldServerStatus)
                    {
                        currentOldServerStatus = currentServerStatus;
                        UpdateServerStatusMessage(currentServerStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Error at timer tick");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }


        /// <summary>
        /// Sets the tooltip, balloon and icon for a service state. When called from a non-UI
        /// thread, it re-invokes itself synchronously on the dispatcher and returns.
        /// </summary>
        private void UpdateserviceStatus(ServiceState serviceStatusFlag)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<ServiceState>(UpdateserviceStatus), serviceStatusFlag);
                return;
            }
            switch (serviceStatusFlag)
            {
                case ServiceState.NotInstalled:
                    notifyIcon.Text = Module.Utility.Resources.Resources.ServerNotInstalled;
                    notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, Module.Utility.Resources.Resources.ServerNotInstalled, System.Windows.Forms.ToolTipIcon.Error);

                    notifyIcon.Icon = ImageResources.stopped;
                    break;
                case ServiceState.Running:
                    notifyIcon.Text = Module.Utility.Resources.Resources.ServerStarted;
                    notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, Module.Utility.Resources.Resources.ServerStarted, System.Windows.Forms.ToolTipIcon.Info);
                    notifyIcon.Icon = ImageResources.running;
                    break;
                case ServiceState.Stopped:
                    // The tooltip uses ServerNotRunning while the balloon text uses ServerStopped.
                    notifyIcon.Text = Module.Utility.Resources.Resources.ServerNotRunning;
                    notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, Module.Utility.Resources.Resources.ServerStopped, System.Windows.Forms.ToolTipIcon.Info);
                    notifyIcon.Icon = ImageResources.stopped;
                    break;
            }
        }

        /// <summary>
        /// Shows a warning only for statuses that GetServerErrorMessage maps to text. A status with
        /// no message, such as ServerUp, leaves the current tooltip and icon unchanged.
        /// </summary>
        private void UpdateServerStatusMessage(StatusEnum serverStatus)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<StatusEnum>(UpdateServerStatusMessage), serverStatus);
                return;
            }

            String str = GetServerErrorMessage(serverStatus);
            if (!String.IsNullOrEmpty(str))
            {
                notifyIcon.Text = Module.Utility.Resources.Resources.ServerNeedsAttention;
                notifyIcon.BalloonTipText = str;
                notifyIcon.Icon = ImageResources.warnning;
                notifyIcon.ShowBalloonTip(5000, Module.Utility.Resources.Resources.NCheckServer, str, System.Windows.Forms.ToolTipIcon.Warning);
            }
        }

        /// <summary>
        /// Exit Menu Item Click
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is owned by this hidden window. If showing it throws, the catch below
                // shuts the application down anyway.
                var result = System.Windows.MessageBox.Show(this, Module.Utility.Resources.Resources.ExitTrayConfirmation, Module.Utility.Resources.Resources.txtExit, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Could not Exit Tray Application with dialog .system trying to exit forecfully");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Starts Startup.exe from the application base directory only when a server license is
        /// obtained and the file exists. Any exception shows a FailedToStartServer message box.
        /// </summary>
        private void METALConfigurationMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                if (ObtainServerLicense())
                {
                    ProcessStartInfo proc = new ProcessStartInfo();
                    proc.FileName = AppDomain.CurrentDomain.BaseDirectory + "Startup.exe";
                    if (System.IO.File.Exists(proc.FileName))
                    {
                        Process.Start(proc);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(this, Module.Utility.Resources.Resources.FailedToStartServer, Module.Utility.Resources.Resources.Error);
            }
        }

        /// <summary>
        /// Saves RunAtStartUp as true before asking ExecutionUtil to install the user service, so
        /// the setting is stored even if that call throws.
        /// </summary>
        private void startMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Properties.Settings.Default.RunAtStartUp = true;
                Properties.Settings.Default.Save();


                ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath, ExecutionFlag.InstallUserService, true, true);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("start service failed in MainWindow-start not menuItem");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// The matching RunAtStartUp = false is written by OpenMenuItemClick before this runs.
        /// </summary>
        private void stopMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath, ExecutionFlag.RemoveUserService, false, true);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Stop service failed in MainWindow-stop not menuItem");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Restart uses the AddRemoveRetry flag and does not change RunAtStartUp.
        /// </summary>
        private void StopAndStartMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExecutionUtil.ExecuteService(System.Windows.Forms.Application.StartupPath, ExecutionFlag.AddRemoveRetry, false, true);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Stop service failed in MainWindow-stop not menuItem");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            ShowSettingsWindow(false);
        }

        private void backupMenuItem_Click(object sender, EventArgs e)
        {
            ShowSettingsWindow(true);
        }

        /// <summary>
        /// Opens the settings window (network, database, language); the backup settings are on its
        /// Advanced tab.
        /// </summary>
        private void ShowSettingsWindow(bool showBackup)
        {
            try
            {
                // A new window is created on each click, so repeated clicks can open several
                // settings windows.
                SettingsWindows settingsWindow = new SettingsWindows();
                // No-op handlers are attached, so both events have at least one subscriber.
                settingsWindow.OnCloseEvent += () => { };
                settingsWindow.OnApplyAndCloseEvent += () => { };
                // Settings are loaded before the tab is chosen and before the window is shown.
                settingsWindow.LoadSettings();
                if (showBackup)
                {
                    settingsWindow.MainTab.SelectedItem = settingsWindow.tabAdvanced;
                }
                settingsWindow.Show();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Could not open the settings window");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Opens the database wizard, showing the server's database state; with no database it
        /// proposes the default one.
        /// </summary>
        private void databaseMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                DbCreateWizardWindow wizardWindow = new DbCreateWizardWindow();
                wizardWindow.OnCloseEvent += () => { };
                wizardWindow.OnApplyAndCloseEvent += () => { };
                // The wizard receives the flag from the last status poll, which can be up to two
                // seconds old.
                wizardWindow.SetError(currentServerStatus);
                if (currentServerStatus == StatusEnum.NoDatabase)
                {
                    wizardWindow.SelectDefaultDatabase(ServerUtil.GetDefaultDatabasePath());
                }
                wizardWindow.Show();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Could not open the database window");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Routes shared menu clicks by comparing the sender's text with resource strings. The
        /// checks are separate ifs, so every matching branch runs. The sender must be a
        /// ToolStripMenuItem, or the cast throws.
        /// </summary>
        private void OpenMenuItemClick(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem my_tsmi = (System.Windows.Forms.ToolStripMenuItem)sender;
            if (my_tsmi.Text.Equals(Module.Utility.Resources.Resources.Start))
            {
                startMenuItem_Click(sender, e);
            }
            if (my_tsmi.Text.Equals(Module.Utility.Resources.Resources.Stop))
            {
                // Stopping from the menu turns off run-at-startup before the service is removed.
                Properties.Settings.Default.RunAtStartUp = false;
                Properties.Settings.Default.Save();
                stopMenuItem_Click(sender, e);
            }
            if (my_tsmi.Text.Equals(Module.Utility.Resources.Resources.NCheckBioAttendance))
            {
                METALConfigurationMenuItemClick(sender, e);
            }

            if (my_tsmi.Text.Equals(Module.Utility.Resources.Resources.txtExit))
            {
                exitMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Returns true when ObtainServerLicenses returns 0. Attendance being enabled selects
        /// license type 1, otherwise 0. On failure, if IsServerActivated returns a nonzero value,
        /// the ActivateServer action runs, and on Success the license is requested once more. Any
        /// exception gives false.
        /// </summary>
        private bool ObtainServerLicense()
        {
            bool result = false;
            try
            {
                int licenseType = 0;
                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Attendance))
                {
                    licenseType = 1;
                }
                result = LicenseUtil.ObtainServerLicenses(licenseType) == 0;
                if (!result)
                {
                    NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("metal 2010 service is not Activated ,activateing it...");
                    if (LicenseUtil.IsServerActivated(licenseType) != 0)
                    {
                        NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("nMetalWeb service is Activated proceeding...");
                        if (ExecutionUtil.ExecuteService(AppDomain.CurrentDomain.BaseDirectory, ExecutionFlag.ActivateServer, true, true) == ExecutionResultFlag.Success)
                        {
                            result = (LicenseUtil.ObtainServerLicenses(licenseType) == 0);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Gets the message describing a server error state
        /// </summary>
        /// <param name="status">server status</param>
        /// <returns>error message, empty when the state is not an error</returns>
        public string GetServerErrorMessage(StatusEnum status)
        {
            // Statuses without a case, such as ServerUp and NotDefined, return the empty string.
            // Callers treat empty as "not an error".
            string message = string.Empty;
            switch (status)
            {
                case StatusEnum.LicenseNotObtained:
                    message = Module.Utility.Resources.Resources.ObtainLicenseFailed;
                    break;
                case StatusEnum.ServerAddressAlreadyInUse:
                    message = Module.Utility.Resources.Resources.SelectedAddressBlocked;
                    break;
                case StatusEnum.WebAddressAlreadyInUse:
                    message = Module.Utility.Resources.Resources.SelectedWebAddressBlocked;
                    break;
                case StatusEnum.ConfigurationNotLoaded:
                    message = Module.Utility.Resources.Resources.LoadingServerConfigFailed;
                    break;
                case StatusEnum.DbError:
                    message = Module.Utility.Resources.Resources.ErrorConnectingDb;
                    break;
                case StatusEnum.NoDatabase:
                    message = Module.Utility.Resources.Resources.ConfigureDb;
                    break;
                case StatusEnum.DbPasswordError:
                    message = Module.Utility.Resources.Resources.DbPassChanged;
                    break;
                case StatusEnum.IncompatibleDb:
                    message = Module.Utility.Resources.Resources.IncompatibleDb;
                    break;
                case StatusEnum.ServerInvalidPortOrHostName:
                    message = Module.Utility.Resources.Resources.ServerIpOrPortInvalid;
                    break;
                case StatusEnum.NetworkConfigurationFailed:
                    message = Module.Utility.Resources.Resources.ConfiguringNetworkFailed;
                    break;
                case StatusEnum.ServerPortAlreadyInUse:
                    message = Module.Utility.Resources.Resources.PortAlreadyInUse;
                    break;
                case StatusEnum.WebPortAlreadyInUse:
                // Both web-address failures share the WebPortAlreadyInUse message.
                case StatusEnum.WebAdderssAccessDenied:
                    message = Module.Utility.Resources.Resources.WebPortAlreadyInUse;
                    break;
                case StatusEnum.SverviceStartUndefinedException:
                    message = Module.Utility.Resources.Resources.ErrorContactSupport;
                    break;
            }
            return message;
        }

        /// <summary>
        /// Reads the current server status from the status host
        /// </summary>
        private void UpdateServerStatus()
        {
            try
            {
                // The proxy is built on first use with the service interface name, port 80 and
                // standalone mode, then kept in the static field.
                if (serverStatusProxy == null)
                {
                    serverStatusProxy = new ServerStatusHostProxy(typeof(IServerStatusService).Name, 80, ExecutionMode.Standalone);
                }
                ServerStatus status = serverStatusProxy.GetServerStatus();
                // A null reply leaves currentServerStatus unchanged, and so does an exception.
                if (status != null)
                {
                    currentServerStatus = status.StatusFlag;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Could not read server status");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }
    }
}
