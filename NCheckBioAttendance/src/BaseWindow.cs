using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;
using ServiceUtil;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Security;
using MessageDialogStyle = MahApps.Metro.Controls.Dialogs.MessageDialogStyle;
using Translation = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance
{
    public partial class BaseWindow : MetroWindow
    {
        private static WindowInteropHelper _helper;
        private System.Windows.Forms.Timer _updateTimer;
        private System.Windows.Forms.Timer _memoryTimer;
        private bool _canClose = false;
        private string _dbGuid = string.Empty;
        private bool _showWizard = false;
        private HwndSourceHook hook;



        public BaseWindowViewModel ViewModel;
        public int _trialTimeLeft = -1;
        private static NDeviceManager _baseDeviceManager;

        public static NDeviceManager BaseDeviceManager
        {
            get
            {
                if (_baseDeviceManager == null)
                {
                    // Each enabled modality adds its scanner type as a flag: with face and iris
                    // enabled the result is Camera | IrisScanner. With none enabled the manager is
                    // built with NDeviceType.None.
                    var ndeviceTypes = NDeviceType.None;
                    if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face) || ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
                    {
                        ndeviceTypes = NDeviceType.Camera;
                    }
                    if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp) || ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
                    {
                        // The None check keeps the first added type as a plain value; once a type
                        // is set, later ones are OR-ed onto it.
                        ndeviceTypes = ndeviceTypes == NDeviceType.None ? NDeviceType.FingerScanner : (ndeviceTypes | NDeviceType.FingerScanner);
                    }
                    if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris) || ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Iris))
                    {
                        ndeviceTypes = ndeviceTypes == NDeviceType.None ? NDeviceType.IrisScanner : (ndeviceTypes | NDeviceType.IrisScanner);
                    }

                    // Created once and cached in a static field, so the device types come from
                    // ConfigurationMetaData.EnabledTypes as they stand on first access; later
                    // changes to the enabled types do not affect an existing manager.
                    _baseDeviceManager = new NDeviceManager
                    {
                        DeviceTypes = ndeviceTypes,
                        AutoPlug = true
                    };
                    _baseDeviceManager.Initialize();
                }
                return _baseDeviceManager;
            }
        }

        public BaseWindow()
        {
            try
            {
                LocaleHelper.InitializeCultures();
                InitializeComponent();
                btnHelp.Visibility = HelpAvailable() ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            await this.ShowMessageAsync(title, message);
        }

        void SetCustomerLogo(byte[] logo)
        {
            try
            {
                if (logo == null || logo.Length == 0)
                {
                    var bitmap = new BitmapImage(new Uri("pack://application:,,,/Module.Utility;component/Images/CustomerBanner.png"));

                    var buff = GetImageBuffer(bitmap, new PngBitmapEncoder());
                    ViewModel.CustomerLogo = buff;
                }
                else
                {
                    ViewModel.CustomerLogo = logo;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Failed to display logo");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        public byte[] GetImageBuffer(BitmapSource bitmap, BitmapEncoder encoder)
        {
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }


        void SetProgressMessage(MessageType msgType, string message = "")
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<MessageType, string>(SetProgressMessage), msgType, message);
                return;
            }
            try
            {
                if (string.IsNullOrEmpty(message))
                {
                    ProgressMessage.Text = message;
                }
                else
                {
                    switch (msgType)
                    {
                        case MessageType.Warnning:
                            ProgressMessage.Text = message;
                            break;
                        case MessageType.Error:
                            ProgressMessage.Text = message;
                            break;
                        case MessageType.Info:
                            ProgressMessage.Text = message;
                            break;

                        default:
                            errorIcon.Visibility = Visibility.Collapsed;
                            ProgressMessage.Text = string.Empty;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        void SetStatusBarMessage(string message)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<string>(SetStatusBarMessage), message);
                return;
            }
            try
            {
                statusMessage.Text = message;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        void SetSyncMessage(string message)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<string>(SetSyncMessage), message);
                return;
            }
            try
            {
                syncMessage.Text = message;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        readonly List<DbSetting> _dbSettings = new List<DbSetting>();
        private readonly TimeSpan _timerWaitSpan = new TimeSpan(0, 0, 4);
        private System.Windows.Forms.Timer _initTimer;

        private GeoCoordinateWatcher _locationWatcher;
        private BackgroundWorker initWorker;

        private DateTime _lastSettingsUpdatedTime = DateTime.MinValue;

        void OnServerConfigChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                // If ApplicationMode fails to parse, mode is left at the enum's default value and
                // the handler carries on.
                Enum.TryParse(Settings.Default.ApplicationMode, out ExecutionMode mode);

                // Only a machine whose ApplicationMode is not Client follows changes to the server
                // config file.
                if (mode == ExecutionMode.Networked)
                {
                    return;
                }
                bool resetPending = false;
                if (e.FullPath.Equals(ServerConfig.GetConfigFilePath()))
                {
                    // Waits two seconds before reading, most likely so the file writer has time to
                    // finish before the settings are read.
                    Thread.Sleep(2000);

                    ExecutionMode executionMode = ExecutionMode.Standalone;
                    string serverIpAddress = null;
                    int serverPortForDesktopAgent = 0;
                    bool useHttpsForWeb = false;
                    int webPort = 0;
                    bool isEnableHttpWindowsAuth = false;

                    try
                    {
                        ServerConfig.GetNetworkSettings(ref executionMode, ref serverIpAddress,
                              ref serverPortForDesktopAgent, ref useHttpsForWeb, ref webPort, ref isEnableHttpWindowsAuth);
                    }

                    catch (Exception ex)
                    {
                        // If the file can't be read, these defaults (local server, desktop agent
                        // port 8010, web port 8000, no HTTPS) are written to the settings below
                        // just as if they had been read.
                        executionMode = ExecutionMode.Standalone;
                        serverIpAddress = "localhost";
                        serverPortForDesktopAgent = 8010;
                        useHttpsForWeb = false;
                        webPort = 8000;
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Cant read from server config. Loading default values");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }
                    // A reset is flagged when the server mode changes, or when a client-mode
                    // config changes its server address or port. Web port and HTTPS changes are
                    // saved but never flag a reset.
                    if (!Settings.Default.ActualServerMode.Equals(executionMode.ToString()))
                    {
                        resetPending = true;
                    }
                    else if (executionMode == ExecutionMode.Networked)
                    {
                        if (!Settings.Default.ServerIpAddress.Equals(serverIpAddress) ||
                            !Settings.Default.ServerPortHttps.Equals(serverPortForDesktopAgent))
                        {
                            resetPending = true;
                        }
                    }
                    Settings.Default.ServerIpAddress = serverIpAddress;
                    Settings.Default.ServerPortHttps = serverPortForDesktopAgent;
                    // ApplicationMode is always stored as Server here; the mode read from the file
                    // goes into ActualServerMode.
                    Settings.Default.ApplicationMode = ExecutionMode.Standalone.ToString();
                    Settings.Default.ActualServerMode = executionMode.ToString();
                    Settings.Default.WebPort = webPort;
                    Settings.Default.UseHttpsForWeb = useHttpsForWeb;
                    // Reload after Save so later reads of Settings.Default see the values now on
                    // disk.
                    Settings.Default.Save();
                    Settings.Default.Reload();
                    if (resetPending)
                    {
                        // The flag is only ever set here, never cleared, so an earlier pending
                        // reset stays set.
                        ViewModel.ResetPending = true;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("OnServerConfigChanged error");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }




        /// <summary>
        /// Kiosk mode is entered or left only when the window is not already in that state;
        /// IsMinButtonEnabled is the marker, false meaning kiosk mode is on.
        /// </summary>
        void ToggleConsoleMode()
        {
            try
            {
                if (Settings.Default.ConsoleMode)
                {
                    if (IsMinButtonEnabled)
                    {
                        // Installs the keyboard hook and hides the taskbar, so the maximised
                        // window covers the whole screen.
                        InterceptKeys.SetHook();
                        InterceptKeys.Hidetaskbar();
                        IgnoreTaskbarOnMaximize = true;
                        IsMaxRestoreButtonEnabled = false;
                        WindowState = WindowState.Maximized;
                        ResizeMode = ResizeMode.NoResize;
                        IsMinButtonEnabled = false;
                        // The interop helper is static and created once; the hook is only attached
                        // when the window already has a handle, so a call made before the handle
                        // exists attaches nothing.
                        if (_helper == null)
                        {
                            _helper = new WindowInteropHelper(this);
                        }
                        // The hook == null check keeps the same WndProc from being attached twice.
                        if (_helper.Handle != IntPtr.Zero && hook == null)
                        {
                            var mainWindowSrc = HwndSource.FromHwnd(_helper.Handle);
                            hook = new HwndSourceHook(WndProc);
                            mainWindowSrc.AddHook(hook);
                        }

                    }
                }
                else if (!IsMinButtonEnabled)
                {
                    InterceptKeys.UnSetHook();
                    InterceptKeys.ShowTaskbar();
                    IgnoreTaskbarOnMaximize = false;
                    IsMaxRestoreButtonEnabled = true;
                    IsMinButtonEnabled = true;
                    WindowState = WindowState.Normal;
                    ResizeMode = ResizeMode.CanResizeWithGrip;
                    // Removes the hook only if it was attached, then clears it so a later switch
                    // into kiosk mode can attach it again.
                    if (_helper != null && _helper.Handle != IntPtr.Zero && hook != null)
                    {
                        var mainWindowSrc = HwndSource.FromHwnd(_helper.Handle);
                        mainWindowSrc.RemoveHook(hook);
                        hook = null;
                    }

                }
                // The child controls get the kiosk state from the window flags as they are after
                // the switch, so they match even when no switch was needed.
                ServerStatusControl.IsConsoleMode = !IsMinButtonEnabled;
                if (_console != null)
                {
                    _console.ToggleConsoleMode(!IsMinButtonEnabled, Width);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE = 0xF010;
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
                                   IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    // The low four bits of a WM_SYSCOMMAND wParam are used by the system, so they
                    // are masked off before comparing. For example 0xF012 becomes 0xF010, which is
                    // SC_MOVE.
                    int command = wParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE)
                    {
                        // Marking SC_MOVE as handled stops the window from being dragged while in
                        // kiosk mode.
                        handled = true;
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// In kiosk mode the close is allowed only once the user confirms the dialog. Otherwise
        /// closing is blocked while the busy indicator is visible.
        /// </summary>
        // Repeat of Window_Closing in BaseWindow.AdminView (the kiosk-mode login copy, which consumes _canClose and holds this copy's busy guard): kept out of the build.
#if false
        async void Window_Closing(object sender, CancelEventArgs e)
        {
            if (Settings.Default.ConsoleMode)
            {
                if (_canClose)
                    return;
                // The await lets the handler return before the user answers, so the close is
                // cancelled first. A confirmed exit goes through CloseWindow, which calls
                // Application.Shutdown.
                e.Cancel = true;
                var result = await this.ShowMessageAsync(Strings.LabelExit, Strings.MsgExitApplication, MessageDialogStyle.AffirmativeAndNegative, Util.MessageDialogStyle.MessageInfo);
                if (result == MessageDialogResult.Affirmative)
                {
                    CloseWindow();
                }
                else
                    e.Cancel = true;
            }
            else
                e.Cancel = ViewModel.IsStatusBusy.Visibility == Visibility.Visible;
        }
#endif

        NCheckBioAttendance.GUI.Controls.CalendarBase _calender;
        NCheckBioAttendance.GUI.Controls.ReportPanel _reportPanel;
        NCheckBioAttendance.GUI.Controls.ShiftControl _shiftControl;
        NCheckBioAttendance.GUI.Controls.UserGroupControl _userGroupControl;
        NCheckBioAttendance.GUI.Controls.ClientControl _clientControl;
        NCheckBioAttendance.GUI.Controls.ManageUsers _manageUsersControl;
        NCheckBioAttendance.GUI.Controls.SettingsPanel _settingsPanel;
        NCheckBioAttendance.GUI.Controls.NCheckConsole _console;
        NCheckBioAttendance.GUI.Controls.DashboardPanel _dashboardPanel;
        NCheckBioAttendance.GUI.Controls.RosterMainTab _rosterPanel;

        /// <summary>
        /// Shuts down in this order: save the layout, stop the timers, disconnect the devices and
        /// report the device as disconnected, release the client licence, remove the kiosk hooks,
        /// then shut down the application.
        /// </summary>
        void CloseWindow()
        {
            SaveUi();
            _canClose = true;
            _updateTimer.Stop();
            _memoryTimer.Stop();
            // _console is used here without a null check, so this path expects the console control
            // to have been created already.
            _console.DisconnectAllDevices(true, false);
            if (ServiceManager.AdministratorService != null && StaticData.Device != null)
                ServiceManager.AdministratorService.SetDeviceConnected(StaticData.Device.DeviceId.ToString(), false);
            LicenseUtil.ReleaseClient();
            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Application closed");
            // The taskbar and keyboard hook are restored before shutdown, or they would stay
            // hidden and hooked after exit.
            if (Settings.Default.ConsoleMode)
            {
                InterceptKeys.UnSetHook();
                InterceptKeys.ShowTaskbar();
                if (_helper != null && _helper.Handle != IntPtr.Zero && hook != null)
                {
                    var mainWindowSrc = HwndSource.FromHwnd(_helper.Handle);
                    mainWindowSrc.RemoveHook(hook);
                    hook = null;
                }
            }
            if (initWorker != null && initWorker.IsBusy)
                initWorker.CancelAsync();
            _console.SaveUiSettings(Width);
            // Failures while stopping location tracking or signalling the status control are
            // ignored, so that shutdown still happens.
            try
            {
                if (_locationWatcher != null)
                    _locationWatcher.Stop();
            }
            catch (Exception) { }
            try
            {
                this.ServerStatusControl.SingalExit();
            }
            catch (Exception) { }
            Application.Current.Shutdown();
        }

        void SaveUi()
        {
            try
            {
                // When maximised, the restore bounds are saved, so the next start gets the normal
                // size back together with the Maximized flag.
                if (WindowState == WindowState.Maximized)
                {
                    Settings.Default.Top = RestoreBounds.Top;
                    Settings.Default.Left = RestoreBounds.Left;
                    Settings.Default.Height = RestoreBounds.Height;
                    Settings.Default.Width = RestoreBounds.Width;
                    Settings.Default.Maximized = true;

                }
                else
                {
                    Settings.Default.Top = Top;
                    Settings.Default.Left = Left;
                    Settings.Default.Height = Height;
                    Settings.Default.Width = Width;
                    Settings.Default.Maximized = false;

                }
                // This log shows the live Top, Left, Height and Width, which while maximised
                // differ from the restore bounds saved above.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format("Save - Screen top left height width {0},{1},{2},{3}", Top, Left, Height, Width));

                Settings.Default.Save();
                Settings.Default.Reload();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        DateTime _lastDeltelogUpdatedTime = DateTime.Now;
        DateTime _lastDeviceUpdatedTime = DateTime.MinValue;


        static bool userListFound = false;
        DateTime LastLicenseCheck = DateTime.MinValue;
        TimeSpan LicenseCheckInterval = new TimeSpan(00, 5, 00);
        private bool _pingInprogress;
        private bool _offlineMode = false;

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rendering is forced into software mode; if that fails it is logged and startup
                // carries on.
                try
                {
                    (PresentationSource.FromVisual((Window)sender) as HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("RenderMode software only failed");
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }

                try
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Restoring UI...... ");
                    // Upgrade copies user settings over from the previous version's store. The
                    // flag is then cleared so this runs only once after an update.
                    if (Settings.Default.UpdateSettings)
                    {
                        Settings.Default.Upgrade();
                        Settings.Default.UpdateSettings = false;
                        Settings.Default.Save();
                        Settings.Default.Reload();
                    }
                }
                catch (ConfigurationErrorsException ce)
                {
                    String pathToconfigFile = ce.Filename;
                    if (string.IsNullOrEmpty(pathToconfigFile))
                    {
                        // When the outer exception has no file name, the inner one is cast to
                        // ConfigurationErrorsException for it; any other inner type would throw
                        // here and land in the outer catch.
                        pathToconfigFile = ((ConfigurationErrorsException)ce.InnerException).Filename;
                    }
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Cannot open config file");
                    if (!string.IsNullOrEmpty(pathToconfigFile) && System.IO.File.Exists(pathToconfigFile))
                    {
                        // A corrupt user config is deleted and the user is asked to restart;
                        // startup stops here, and RestoreUi and InitApp are not run.
                        System.IO.File.Delete(pathToconfigFile);
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Config file deleted");
                        ShowClosingDialog();
                        return;
                    }
                    else
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Config file is null or does not exist");
                }
                // Imports settings from the shared program data location, then deletes the source
                // files so the import is not repeated. A failed delete is logged but does not stop
                // startup.
                if (Settings.Default.UpgradeRequiredFromProgramData)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Importing settings from program data ");
                    SettingsManager.Instance.Reload();
                    SettingsManager.Instance.FillProperties();

                    try
                    {
                        System.IO.File.Delete(SettingsManager.Instance.SettingsFileName);
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Deleting control panel settings file failed");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }

                    try
                    {
                        System.IO.File.Delete(Path.Combine((Path.Combine((Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation)), "NCheckBioAttendance")), "NCheckBioAttendance.config"));
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Deleting control panel config file failed");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }




                }
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Restoing UI ...... ");
                RestoreUi();
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Startig init ...... ");
                // Start-up is called directly with null sender and args, in the form of an event
                // handler.
                InitApp(null, null);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

        }
        async void ShowClosingDialog()
        {
            // The application shuts down once the dialog is dismissed.
            await this.ShowMessageAsync(Translation.LabelAppName, String.Format(Translation.MsgCloseApplication, ConfigurationMetaData.ApplicationName), MessageDialogStyle.Affirmative, Util.MessageDialogStyle.MessageInfo);
            Application.Current.Shutdown();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        DateTime _lastUserLoadedTime = DateTime.MinValue;
        DateTime _lastServerUserLoadedTime = DateTime.MinValue;
        DateTime _lastUserStatusUpdatedTime = DateTime.MinValue;
        string _exportLogName;
        bool _exportInProgress = false;
        bool _showUserEnrollWindow = false;
        bool loadingCallback = false;
        bool updatingCallback = false;
        bool _addUserShown = false;

        void tip_Opened(object sender, EventArgs e)
        {
        }
        void tip_Closed(object sender, EventArgs e)
        {
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            tipAduser.IsOpen = false;
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            tipAduser.IsOpen = false; // hide the popup
            // Marks the wizard to be shown after the admin login that follows.
            _showWizard = true;
            if (cbDontShowAgain.IsChecked == true)
            {
                Settings.Default.ShowHelpTips = false;
            }
            AdminLogin();
        }

        private void btnErrorOK_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
