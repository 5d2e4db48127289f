using System;
using System.Linq;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using NCheck.Core.Model;
using NCheckBioAttendance.GUI.Controls;
using Module.Utility.Util;
using NCheckBioAttendance.GUI.Forms;
using NCheckBioAttendance.Util;
using System.Threading.Tasks;
using NCheck.Infastructure.Util;
using NCheck.Core.Services;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using MessageDialogStyle = MahApps.Metro.Controls.Dialogs.MessageDialogStyle;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Reflection;
using System.Management;
using Module.Utility.Resources;
using NCheck.Core.Model.Custom;
using System.ServiceModel.Security;
using System.Printing;

namespace NCheckBioAttendance
{
    /// <summary>
    /// Interaction logic for BaseWindow.xaml
    /// </summary>
    /// 
    public partial class BaseWindow : MetroWindow
    {

        private async System.Threading.Tasks.Task ShowErrorMessage(string title, string message)
        {

            var settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                MaximumBodyHeight = 60,
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.Affirmative, settings);
        }

        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The flag lets exactly one close pass through unchallenged and is consumed here,
                // so any later close attempt in console mode asks for a login again.
                if (_canClose)
                {
                    _canClose = false;
                }
                else if (Settings.Default.ConsoleMode)
                {
                    // The close is cancelled before the await because the event handler returns at
                    // the first await; setting Cancel afterwards would have no effect and the
                    // window would close without a login.
                    e.Cancel = true;
                    var loginForm = new LoginForm();
                    loginForm.CloseLoginDialog += CloseLoginDialog;
                    await DialogManager.ShowMetroDialogAsync(this, loginForm);
                    // Waiting until the form unloads keeps this handler alive for the dialog's
                    // lifetime; the actual close happens in CloseLoginDialog only when the login
                    // succeeded.
                    await loginForm.WaitUntilUnloadedAsync();
                }
                else if (ViewModel.IsBusy)
                {
                    // Closing is blocked while the busy indicator is shown.
                    e.Cancel = true;
                }
                else
                {
                    CloseWindow();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                // Any failure while showing the login keeps the window open rather than letting it
                // close unchecked.
                e.Cancel = true;
            }
        }

        private async void CloseLoginDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender is expected to be the dialog that raised the event and the arguments
                // to be LoginFormEventArgs; any other type throws here and is only logged.
                var metroDialog = (BaseMetroDialog)sender;
                await DialogManager.HideMetroDialogAsync(this, metroDialog);
                if (((LoginFormEventArgs)e).LoginSuccess)
                {
                    CloseWindow();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        // Repeat of AdminLogin in BaseWindow.AboutAndAdminLogin (the fuller copy): kept out of the build.
#if false
        private async void AdminLogin()
        {
            var loginForm = new LoginForm {  };
            loginForm.CloseLoginDialog += loginDisplay_OnCloseDialog;
            loginForm.AdminIsLoggedIn += loginDisplay_OnAdminLoggedIn;
            await DialogManager.ShowMetroDialogAsync(this, loginForm);
        }
#endif
      

        // Repeat of loginDisplay_OnCloseDialog in BaseWindow.AboutAndAdminLogin, the close handler of the admin login: kept out of the build.
#if false
        private async void loginDisplay_OnCloseDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                // With "as", a sender of another type becomes null and a non-login event argument
                // makes the LoginSuccess read throw; both end in the catch below.
                var metroDialog = sender as BaseMetroDialog;
                await DialogManager.HideMetroDialogAsync(this, metroDialog);
                var loginEvent = e as LoginFormEventArgs;
                if (loginEvent.LoginSuccess)
                {
                    CloseWindow();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        private async void loginDisplay_OnAdminLoggedIn(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroDialog = sender as BaseMetroDialog;
                await DialogManager.HideMetroDialogAsync(this, metroDialog);

                // Raised only after a successful login, which shows the administrator view.
                if (((LoginFormEventArgs)e).LoginSuccess)
                {
                    SetAdiminView();
                }
                else if (((LoginFormEventArgs)e).LogoutSuccess)
                {
                    SetLogoutView();
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void SetAdiminView()
        {
            ViewModel.AdminMode = true;
            // Devices are disconnected while the administrator view is active; SetLogoutView
            // starts them again.
            _console.DisconnectAllDevices(false, false);
            LogOutButton.Visibility = Visibility.Visible;
            BtnSettings.Visibility = Visibility.Hidden;
            AdminButton.Visibility = Visibility.Hidden;
            ViewModel.IsAdminLoginVisible = false;
            SetInitialTab();
        }

        private void LogOutButton_OnClick(object sender, RoutedEventArgs e)
        {
            SetLogoutView();
        }

        private void SetLogoutView()
        {
            ViewModel.AdminMode = false;
            ClearTabs();
            _console.StartAllDevicesIfEnabled(false);
            LogOutButton.Visibility = Visibility.Collapsed;
            BtnSettings.Visibility = Visibility.Visible;
            // In offline mode the admin button is left as it was, so administrator sign-in stays
            // unavailable until offline mode is switched off.
            if (!_offlineMode)
            {
                AdminButton.Visibility = Visibility.Visible;
                AdminButton.IsEnabled = true;
            }
        }

        

        private void SetInitialTab()
        {
            // Can be called from a background thread; it re-enters itself on the UI thread because
            // tab visibility and selection may only be changed there.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(SetInitialTab);
                return;
            }
            if (StaticData.AdminRole == UserGroupRole.ClientAdmin)
            {
                tabClients.Visibility = Visibility.Visible;
                tabSettings.Visibility = Visibility.Visible;
            }
            else
            {
                tabClients.Visibility = Visibility.Collapsed;
                tabSettings.Visibility = Visibility.Collapsed;
            }
            // The handler is attached on every call, so calling this more than once makes
            // MainTab_SelectionChanged run several times per selection change.
            MainTab.SelectionChanged += MainTab_SelectionChanged;
            // Clearing the selection first makes the following assignment a real change, so
            // SelectionChanged fires even if the target index was already selected.
            MainTab.SelectedIndex = -1;
            MainTab.IsEnabled = true;
            if (_showWizard)
            {
                // The wizard is shown once: the flag is cleared and the enrollment window is
                // requested before tab 1 is selected, so the selection handler already sees the
                // new flags.
                _showWizard = false;
                _showUserEnrollWindow = true;
                MainTab.SelectedIndex = 1;
            }
            else
            {
                MainTab.SelectedIndex = 0;
            }
        }



        // Repeat of BtnSettings_Click in BaseWindow.SettingsDialog, which matches the SettingsForm it opens: kept out of the build.
#if false
        private async void ButtonSettings_OnClick(object sender, RoutedEventArgs e)
        {
            var settingsDialog = new SettingsForm(_console);
            settingsDialog.CloseSettingsDialog += CloseSettingsDialog;
            await DialogManager.ShowMetroDialogAsync(this, settingsDialog);

        }
#endif

        // Repeat of CloseSettingsDialog in BaseWindow.SettingsDialog: kept out of the build.
#if false
        private async void CloseSettingsDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroDialog = sender as BaseMetroDialog;
                await DialogManager.HideMetroDialogAsync(this, metroDialog);
                // Offline settings are applied after every settings dialog closes, whether or not
                // they were changed.
                SetOfflineOperation();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
#endif

        #region Offline

        private void SetOfflineOperation()
        {
            try
            {
                if (Settings.Default.EnableOfflineMode)
                {
                    // With offline mode on, the view model is only flagged for a reset; with it
                    // off, the shared offline service is cleared for the whole application.
                    ViewModel.ResetPending = true;
                }
                else
                {
                    if (NCheck.Infastructure.Util.ServiceManager.OfflineService != null)
                    {
                        NCheck.Infastructure.Util.ServiceManager.OfflineService = null;
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }
        #endregion

        private void LogSystemInfo()
        {
            try
            {
                //Operating System Information
                ManagementObjectSearcher Mos = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                foreach (ManagementObject mo in Mos.Get())
                {
                    if (mo["Caption"] != null)
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Operating System Name  :  " + mo["Caption"]);

                    if (mo["OSArchitecture"] != null)
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Operating System Architecture  :  " + mo["OSArchitecture"]);

                    if (mo["CSDVersion"] != null)
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Operating System Service Pack   :  " + mo["CSDVersion"]);

                    if (mo["TotalVisibleMemorySize"] != null)
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Total visible memory   :  " + mo["TotalVisibleMemorySize"]);
                }

                //Physical Processors: 
                int coreCount = 0;
                // Cores are summed over all processor sockets, for example two CPUs with 4 cores
                // each log 8.
                foreach (var item in new ManagementObjectSearcher("Select * from Win32_Processor").Get())
                {
                    // Throws if a processor reports no core count; the catch then logs a failure
                    // and skips the processor count below, while the OS lines are already written.
                    coreCount += int.Parse(item["NumberOfCores"].ToString());
                }
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"Number Of Cores: {coreCount}");

                foreach (var item in new ManagementObjectSearcher("Select * from Win32_ComputerSystem").Get())
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage($"Number Of Physical Processors: {item["NumberOfProcessors"]} ");
                }          
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Unable to log LogSystemInfo");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void MetroWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
                       
        }

        
    }

    
    public partial class BaseWindow : MetroWindow
    {
        #region Admin SignIn + SignOut

        private async void ShowErrorPopup()
        {
            popupError.IsOpen = true;
            // StaysOpen keeps the popup visible when focus leaves it, so the corrupted-client
            // message stays on screen until closed in code.
            popupError.StaysOpen = true;
            labelError.Text = Module.Utility.Resources.Resources.CorruptedClient;
        }

        #endregion
    }
}
