/*
 * Shows and applies the tray application's settings: UI language, networked versus standalone mode
 * with its binding address and port, statistics logging, and database settings held by
 * DbConfigControl. LoadSettings fills the controls from ServerConfig. Apply compares the controls
 * with the stored configuration, test-opens a throwaway service host on the chosen address and
 * port, then runs the database and network writes on a BackgroundWorker. The worker sets a shared
 * success flag that the completion handler reads on the UI thread. Closing is blocked while that
 * worker runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ServiceUtil;
using Module.Utility.Resources;
using Module.Utility.Util;
using Module.Utility.Shared;
using NCheck.Core.Services;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Service;
using Neurotec.Biometrics;
using Task = System.Threading.Tasks.Task;

namespace NCheckTray
{
    /// <summary>
    /// Interaction logic for SettingsWindows.xaml
    /// </summary>
    public partial class SettingsWindows : MetroWindow
    {
        // Service host of NCheck Server
        private ExecutionMode remoteType = ExecutionMode.Standalone;
        /// <summary>
        /// Host, port and mode start as the values ServerConfig returned in LoadSettings;
        /// btnApply_Click overwrites them with the values that SetNetworkSetting writes.
        /// </summary>
        private string host;
        private int port = 0;
        /// <summary>
        /// Nothing in this window edits acceptFMR or connectionThreshold; the loaded values are
        /// written back unchanged by SetNetworkSetting.
        /// </summary>
        private bool acceptFMR = false;
        private int connectionThreshold = 0;
        /// <summary>
        /// Written by workerThread_DoWork on the worker thread and read by
        /// workerThread_RunWorkerCompleted after the worker ends; btnApply_Click resets it before
        /// each run.
        /// </summary>
        bool success = false;
        private BackgroundWorker dbWorker;
        /// <summary>
        /// Database credentials are copied from DbConfigControl on the UI thread in btnApply_Click,
        /// so the worker reads these fields instead of the control's properties.
        /// </summary>
        private string userName;
        private string password;
        private string adminPassword;

        public Action OnClosePressed;
        public event Action OnCloseEvent;
        public event Action OnApplyAndCloseEvent;

        public delegate void SetParameterValueDelegate(bool success);

        public SettingsWindows()
        {
            InitializeComponent();
            InitializeComboxLanguage();
        }       

        public void LoadSettings()
        {
            try
            {
                // The binding list has to be filled before SetCurrentBindingHost searches it for
                // the stored host.
                FillBindingControl();
                var logStatistics = false;
                // Each ref argument is overwritten with the stored value, so the fields hold the
                // saved configuration from here on.
                ServerConfig.GetNetworkSettings(ref remoteType, ref host, ref port, ref acceptFMR, ref connectionThreshold, ref logStatistics);
                LogStatisticsCheckBox.IsChecked = logStatistics;
                SetCurrentBindingHost(host);
                SetCurrentPort(port.ToString());
                SetCurrentMachineNetworkStatus(remoteType);
                // The handlers are attached after SetCurrentMachineNetworkStatus sets IsChecked,
                // so that first assignment does not reach chkNetworked_Checked through these
                // subscriptions; both checking and unchecking go to the same handler.
                chkNetworked.Checked += new RoutedEventHandler(chkNetworked_Checked);
                chkNetworked.Unchecked += new RoutedEventHandler(chkNetworked_Checked);

                DbConfigControl.ShowConnectedDb(ServiceUtil.ServerConfig.GetConnectionString());
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Exception: SettingsWindows: LoadSettings");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        private void InitializeComboxLanguage()
        {
            try
            {
                // Each dictionary key becomes the item text shown to the user, and each value
                // becomes the item Tag that is compared with the current UI culture and later
                // passed to SetCurrentUiCulture.
                Dictionary<string, string> languages = LocaleHelper.GetSupportedLanguages();
                string currentCulture = LocaleHelper.GetCurrentUiCulture();

                ComboBoxLanguage.Items.Clear();
                ComboBoxItem item = null;

                foreach (KeyValuePair<string, string> pair in languages)
                {
                    ComboBoxItem ci = new ComboBoxItem();
                    ci.Content = pair.Key;
                    ci.Tag = pair.Value;

                    if (currentCulture.Equals(pair.Value))
                    {
                        item = ci;
                    }
                    ComboBoxLanguage.Items.Add(ci);
                }

                // When no language matches the current culture, the first item is selected
                // instead.
                if (item != null) { ComboBoxLanguage.SelectedItem = item; } 
                else { ComboBoxLanguage.SelectedIndex = 0; }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Exception: SettingsWindows: InitializeComboxLanguage");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        private void btnApplyMisc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ComboBoxItem item = ComboBoxLanguage.SelectedItem as ComboBoxItem;

                if (item != null)
                {
                    // The culture is stored through LocaleHelper when the button is pressed; the
                    // button is then disabled until ComboBoxLanguage_SelectionChanged sees a
                    // different choice.
                    LocaleHelper.SetCurrentUiCulture(item.Tag as string);
                }

                btnApplyMisc.IsEnabled = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Exception: SettingsWindows: btnApplyMisc_Click");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        private void ComboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string locale = ServerConfig.GetLocale();
                ComboBoxItem item = ComboBoxLanguage.SelectedItem as ComboBoxItem;

                // The selected culture is compared with the locale stored in ServerConfig, not
                // with the previous selection. This handler only ever enables the button, and any
                // exception here is ignored.
                if (item != null && !(item.Tag as string).Equals(locale))
                {
                    btnApplyMisc.IsEnabled = true;
                }
            }
            catch (Exception) { }
        }

        void SetCurrentBindingHost(string host)
        {
            // The machine name is how the "any IP" entry at index 0 is stored, so it maps back to
            // that entry. A host not found in the list leaves the selection that
            // FillBindingControl set, which is index 0.
            if (host.Equals(Dns.GetHostName()))
            {
                cboBinding.SelectedIndex = 0;
                return;
            }
            int i = 0;
            foreach (object item in cboBinding.Items)
            {
                if (item.ToString() == host)
                {
                    cboBinding.SelectedIndex = i;
                    return;
                }
                i++;
            }
        }

        void SetCurrentPort(string port)
        {
            txtPort.Text = port;
        }

        void SetCurrentMachineNetworkStatus(ExecutionMode type)
        {
            if (type == ExecutionMode.Standalone)
            {
                chkNetworked.IsChecked = false;
                gboSettings.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                chkNetworked.IsChecked = true;
                gboSettings.Visibility = System.Windows.Visibility.Visible;
            }
        }

        void FillBindingControl()
        {
            List<IPAddress> ips = NetworkManager.GetLocalIpAddresses();
            cboBinding.Items.Clear();
            // Index 0 is always the "any IP" entry, followed by each local address as text.
            // btnApply_Click, SettingsChanged and TestPort all turn index 0 into
            // Dns.GetHostName().
            cboBinding.Items.Add(Module.Utility.Resources.Resources.AnyIP);
            foreach (var ip in ips)
            {
                cboBinding.Items.Add(ip.ToString());
            }
            cboBinding.SelectedIndex = 0;
        }


        void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // With nothing changed, the window closes without writing anything.
            if (!SettingsChanged())
            {
                this.CloseWindow();
                return;
            }

            bool logStatistics = LogStatisticsCheckBox.IsChecked == true;
            // The statistics flag is saved at once, so it stays saved even if a port or database
            // check below stops the apply.
            ServerConfig.SetLogStatistics(logStatistics);

            // TestPort only checks in networked mode; in standalone mode it returns true straight
            // away.
            if (!TestPort())
                return;

            if (chkNetworked.IsChecked != null && (bool)chkNetworked.IsChecked)
                remoteType = ExecutionMode.Networked;
            else
                remoteType = ExecutionMode.Standalone;

            // Database settings are checked only when a database path is chosen.
            if (!string.IsNullOrEmpty(DbConfigControl.SelectedDbPath) && !DbConfigControl.DatabseSettingsOk())
                return;           

            if (cboBinding.SelectedIndex == 0)
                host = Dns.GetHostName();
            else
                host = cboBinding.SelectedValue.ToString();
            // TestPort has validated the text in networked mode. In standalone mode the text is
            // not validated, so a non-numeric value keeps the current port.
            int parsedPort;
            if (int.TryParse(txtPort.Text, out parsedPort))
                port = parsedPort;

            userName = DbConfigControl.DbUserName;
            password = DbConfigControl.DbPassword;
            adminPassword = DbConfigControl.DbAdminPassword;

            // The Apply button stays disabled until workerThread_RunWorkerCompleted runs, so a
            // second worker cannot start while one is running.
            btnApply.IsEnabled = false;
            this.dbWorker = new BackgroundWorker();
            this.dbWorker.DoWork += new DoWorkEventHandler(workerThread_DoWork);
            this.dbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerThread_RunWorkerCompleted);
            success = false;
            this.dbWorker.RunWorkerAsync();
           
        }

        /// <summary>
        /// The worker was created on the UI thread, so this handler runs there and can touch
        /// controls. Nothing is shown here on failure; the window just stays open with Apply
        /// enabled again.
        /// </summary>
        private async void workerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnApply.IsEnabled = true;

            if (success)
            {
                await this.ShowMessage(Module.Utility.Resources.Resources.NCheckServer, Module.Utility.Resources.Resources.RestartApp);

               //Close this Window and Send return value 
                ApplyAndCloseWindow();
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // While the database worker runs, cancelling only shows a notice and leaves the window
            // open.
            if (this.dbWorker != null && this.dbWorker.IsBusy)
            {
                System.Windows.Forms.MessageBox.Show(Module.Utility.Resources.Resources.DbImportInProgress);
                return;
            }
            this.CloseWindow();
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void ApplyAndCloseWindow()
        {
            // Close then raises metroWindow1_Closing, which also raises OnCloseEvent, so
            // subscribers get both events, in this order.
            OnApplyAndCloseEvent();
            this.Close();
        }

        private void workerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // When no database path is chosen, dbOk stays false, and the result depends only on
            // SetNetworkSetting.
            bool dbOk = false;
            //Change Db setting first in case of exception so that service would not be changed also
            if (!string.IsNullOrEmpty(DbConfigControl.SelectedDbPath))
            {
                // If applying the database settings fails, the worker returns with success still
                // false, and the network settings are not written.
                dbOk = DbConfigControl.ApplyDatabaseSettings(userName, password, adminPassword);
                if (!dbOk)
                    return;
            }

            bool serviceOk = SetNetworkSetting();
            // SetNetworkSetting returns true, so success becomes true whenever this line is
            // reached.
            if (dbOk || serviceOk)
                success = true;
            else
                success = false;
        }

        /// <summary>
        /// Reports whether the controls differ from the configuration stored in ServerConfig. Any
        /// exception counts as a change, so Apply goes ahead rather than silently closing.
        /// </summary>
        private bool SettingsChanged()
        {
            try
            {
                // These locals are seeded from the fields and then overwritten by
                // GetNetworkSettings below, so the comparisons use stored values.
                ExecutionMode remoteStatus = remoteType;
                string curBindingHost = host;
                int curPort = port;

                ExecutionMode newRemoteStatus = chkNetworked.IsChecked == true ? ExecutionMode.Networked : ExecutionMode.Standalone;

                string newBindingHost = cboBinding.SelectedIndex == 0 ? Dns.GetHostName() : cboBinding.SelectedItem.ToString();
                int newPort = 0;
                // A non-numeric port leaves newPort at 0.
                int.TryParse(txtPort.Text, out newPort);
                bool newAccepFMR = acceptFMR;
                int newConnectionThreshold = connectionThreshold;
                bool logStatisticsSetting = false;

                ServerConfig.GetNetworkSettings(ref remoteStatus, ref curBindingHost, ref curPort, ref newAccepFMR, ref newConnectionThreshold, ref logStatisticsSetting);
                if (LogStatisticsCheckBox.IsChecked != null && logStatisticsSetting != (bool)LogStatisticsCheckBox.IsChecked)
                    return true;
                //changed to remote access
                if (!remoteStatus.Equals(newRemoteStatus))
                    return true;

                //changed port or hostname
                if (newRemoteStatus == ExecutionMode.Networked)
                {
                    if (curPort != newPort)
                        return true;
                    // The "any IP" entry is compared as the host name, since that is how it is
                    // stored.
                    if (!curBindingHost.Equals(newBindingHost, StringComparison.InvariantCultureIgnoreCase) && !newBindingHost.Equals(Module.Utility.Resources.Resources.AnyIP))
                        return true;
                }

                // Database changes are reported by DbConfigControl and are checked last, after the
                // network comparisons.
                if (DbConfigControl.ChangeDatabaseSettings)
                    return true;

                return false;

            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Checks that the chosen address and port can be used by briefly opening a test service
        /// host on them. A false result has already shown a red message and put the focus on the
        /// port box.
        /// </summary>
        private bool TestPort()
        {
            if (chkNetworked.IsChecked != null && (bool)chkNetworked.IsChecked)
            {
                // The text is validated before Convert.ToInt32 below, which would throw on text
                // that is not a number.
                if (!NetworkUtil.IsValidPortNumber(txtPort.Text))
                {
                    ShowMessage(Module.Utility.Resources.Resources.InvalidPort, Brushes.Red);
                    txtPort.Focus();
                    txtPort.SelectAll();
                    return false;
                }
                string testBindingHost = cboBinding.SelectedValue.ToString();
                if (cboBinding.SelectedIndex == 0)
                    testBindingHost = Dns.GetHostName();
                
                int testPort = System.Convert.ToInt32(txtPort.Text);
                ServiceHost testService = null;
                try
                {
                    // A TargetInvocationException or AddressAccessDeniedException is only logged
                    // and does not stop the apply.
                    testService = OpenServiceHostForTest<IDummyService, DummyService>(ExecutionMode.Networked, testBindingHost, testPort);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("TargetInvocationException: SettingsWindows: TestPort");
                }
                catch (System.ServiceModel.AddressAccessDeniedException)
                {
                    NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("AddressAccessDeniedException: SettingsWindows: TestPort");
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Exception[address in use]: SettingsWindows: TestPort");
                    NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
                    // may be the same port already in use as this instance
                    if (testPort != port || remoteType != ExecutionMode.Networked)
                    {
                        ShowMessage(Module.Utility.Resources.Resources.PortAlreadyInUse, Brushes.Red);
                        txtPort.Focus();
                        txtPort.SelectAll();
                        return false;
                    }
                }
                finally
                {
                    if (testService != null)
                    {
                        // The test host is always aborted rather than closed, and any error from
                        // that is ignored; it exists only to prove the address can be opened.
                        try { testService.Abort(); }
                        catch (Exception) { }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Networked mode uses a web HTTP binding on an HTTPS base address with the given host and
        /// port. Other modes use a named-pipe binding, and the port is not used. The base address
        /// ends with the service interface name unless withoutServiceName is set.
        /// </summary>
        private static ServiceHost OpenServiceHostForTest<TServiceType, TInstanceType>(ExecutionMode mode, string bindingHost, int bindingPort, bool withoutServiceName = false)
        {
            System.ServiceModel.Channels.Binding binding;
            string baseAddress;
            if (mode == ExecutionMode.Networked)
            {
                binding = NetworkUtil.GenerateWebHttpBinding();
                baseAddress = NetworkUtil.CreateBaseAddressHttps(withoutServiceName ? string.Empty : typeof(TServiceType).Name, bindingHost, bindingPort);
            }
            else
            {
                binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout);
                baseAddress = NetworkUtil.CreateBaseAddressNamedPipe(withoutServiceName ? string.Empty : typeof(TServiceType).Name, bindingHost);
            }

            ServiceHost serviceHost = new ServiceHost(typeof(TInstanceType), new Uri(baseAddress));

            if (mode == ExecutionMode.Networked)
                serviceHost.AddServiceEndpoint(typeof(TServiceType), binding, "").Behaviors.Add(new WebHttpBehavior());
            else
                serviceHost.AddServiceEndpoint(typeof(TServiceType), binding, "");

            ServiceThrottlingBehavior throttling = new ServiceThrottlingBehavior();
            throttling.MaxConcurrentCalls = 100;
            throttling.MaxConcurrentInstances = 200;
            throttling.MaxConcurrentSessions = 100;
            serviceHost.Description.Behaviors.Add(throttling);

            // Opening the host is what claims the address, so a port or access problem is thrown
            // from here to TestPort.
            serviceHost.Open();
            return serviceHost;
        }

        private bool SetNetworkSetting()
        {      
            // Writes the mode, host and port set in btnApply_Click, together with the acceptFMR
            // and connectionThreshold values loaded from ServerConfig.
            ServerConfig.SetNetworkSettings(remoteType, host, port, acceptFMR, connectionThreshold);
            return true;
        }

        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-invokes itself through the
        /// Dispatcher. An empty message hides the label, and a null brush means black text.
        /// </summary>
        public void ShowMessage(string message, Brush forgroundColor = null)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string, Brush>(ShowMessage), message, forgroundColor);
                return;
            }
            if (!string.IsNullOrEmpty(message))
            {
                lblMessage.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblMessage.Visibility = System.Windows.Visibility.Collapsed;
            }
            lblMessage.Foreground = forgroundColor ?? Brushes.Black;
            lblMessage.Text = message;
        }

        /// <summary>
        /// Works like ShowMessage but always uses red, on its own label.
        /// </summary>
        public void SetServerError(string message)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(SetServerError), message);
                return;
            }
            if (!string.IsNullOrEmpty(message))
            {
                lblServerErrorMessage.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblServerErrorMessage.Visibility = System.Windows.Visibility.Collapsed;
            }
            lblServerErrorMessage.Foreground = Brushes.Red;
            lblServerErrorMessage.Text = message;
        }

        #region IDataErrorInfo Members

        public string Error { get; private set; }

        /// <summary>
        /// Validates only the "Port" column. An invalid port stores the message in Error and
        /// focuses the port box. For any other column, the last Error value is returned unchanged.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if ("Port" == columnName)
                {
                    if (!NetworkUtil.IsValidPortNumber(txtPort.Text))
                    {
                        this.Error = Module.Utility.Resources.Resources.InvalidPort;
                        txtPort.Focus();
                    }
                    else 
                    {
                        Error = null; 
                    }
                }
                return Error;
            }
        }
        #endregion

        private void txtPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing Error here means the indexer recomputes it the next time the "Port" column
            // is checked.
            this.Error = null;
            if (!NCheck.Core.Util.NetworkUtil.IsValidPortNumber(txtPort.Text))
            {
                ShowMessage(Module.Utility.Resources.Resources.InvalidPort, Brushes.Red);
                return;
            }
            // An empty message hides the message label.
            ShowMessage("");
        }

        private void chkNetworked_Checked(object sender, RoutedEventArgs e)
        {
            if (chkNetworked.IsChecked != null && (bool)chkNetworked.IsChecked)
            {
                gboSettings.Visibility = System.Windows.Visibility.Visible;
                txtPort.IsEnabled = true;
                // In networked mode the port box is enabled and the binding list gets focus;
                // unchecking only collapses the group.
                cboBinding.Focus();
            }
            else
            {
                gboSettings.Visibility = System.Windows.Visibility.Collapsed;
            }
            ShowMessage("");
        }

        private void metroWindow1_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled while the database worker runs. Otherwise OnCloseEvent is
            // raised, which needs a subscriber, since it is invoked without a null check.
            if (this.dbWorker != null && this.dbWorker.IsBusy)
            {
                System.Windows.Forms.MessageBox.Show(Module.Utility.Resources.Resources.DbImportInProgress);
                e.Cancel = true;
                return;
            }
            OnCloseEvent();
        }

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Only the last character of the input is tested; a non-digit blocks the input.
                // Empty text makes the index -1, which throws, and the catch then blocks that
                // input as well.
                if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                    e.Handled = true;
            }
            catch
            {
                e.Handled = true;
            }
        }


        private void settingsControl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                    e.Handled = true;
            }
            catch
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// This overload is picked when two strings are passed, as in
        /// workerThread_RunWorkerCompleted. It shows a modal MahApps dialog with an OK button and
        /// returns when it is dismissed.
        /// </summary>
        private async Task ShowMessage(string title, string message)
        {
            MetroDialogSettings metroDialogSettings = new MetroDialogSettings { AffirmativeButtonText = Module.Utility.Resources.Resources.OK, MaximumBodyHeight = 60, ColorScheme = this.MetroDialogOptions.ColorScheme };
            await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.Affirmative, metroDialogSettings);
        }
    }
}
