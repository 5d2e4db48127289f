namespace NCheckBioAttendance
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using NCheckBioAttendance.GUI;
    using NCheckBioAttendance.GUI.Forms;
    using ServiceUtil;
    using Module.Utility.Util;
    using MahApps.Metro.Controls.Dialogs;

    public partial class BaseWindow : MahApps.Metro.Controls.MetroWindow
    {
        #region Debug

        // Debug login (LoginButton_Click, CloseDialog) against members the window does not have (GetAuthenticationResult, LogInResult); the admin login is AdminLogin in BaseWindow.AboutAndAdminLogin: kept out of the build.
#if false
        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
#if DEBUG
            if (ViewModel.Username.ToLower().Equals(Common.ADMIN_USERNAME))
            {
                SetAdiminView();
                LogOutButton.Visibility = Visibility.Visible;
                BtnSettings.Visibility = Visibility.Hidden;
                AdminButton.Visibility = Visibility.Hidden;
                ViewModel.IsAdminLoginVisible = false;
                SetInitialTab();        
            }
            else
#endif
            {
                switch (GetAuthenticationResult())
                {
                    case LogInResult.Success: break;
                    case LogInResult.NoRights:
                        if (!(sender is BaseMetroDialog))
                            await DialogManager.ShowMessageAsync(this, sender as Button, "Login", "User does not have rights to access this area.");
                        break;
                    case LogInResult.Unknown: break;
                }
            }
        }

        private async void CloseDialog(object sender, bool v)
        {
            await DialogManager.HideMetroDialogAsync(this, sender as BaseMetroDialog);

            SetAdiminView();
            LogOutButton.Visibility = Visibility.Visible;
            BtnSettings.Visibility = Visibility.Hidden;
            AdminButton.Visibility = Visibility.Hidden;
            ViewModel.IsAdminLoginVisible = false;
            SetInitialTab();
        }
#endif
        #endregion

        // Repeat of LogOutButton_OnClick in BaseWindow.AdminView (SetLogoutView), written against the debug login: kept out of the build.
#if false
        private async void LogOutButton_Click(object sender, RoutedEventArgs e)
        {
            IsAdmin = false;

            LoginFlyout.IsOpen = false;

            ViewModel.IsMainViewVisible = true;
            ViewModel.IsAdminLoginVisible = false;

            LogOutButton.Visibility = Visibility.Hidden;
            AdminButton.Visibility = Visibility.Visible;

            SetUserView();
        }
#endif

        private async void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _console.DisconnectAllDevices(false, false);

                SettingsForm settingsForm = new SettingsForm();

                settingsForm.CloseDialog += new EventHandler<RoutedEventArgs>(CloseSettingsDialog);
                settingsForm.OfflineModeChanged += SetOfflineOperation;
                settingsForm.Height = this.Height / 4 * 3;

                await DialogManager.ShowMetroDialogAsync(this, settingsForm);

                await settingsForm.WaitUntilUnloadedAsync();            

                ToggleConsoleMode();
                UpdateConnectionInformation();

                _console.ApplyParams();
                _console.LoadCustomerBanner();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async void CloseSettingsDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                await DialogManager.HideMetroDialogAsync(this, (BaseMetroDialog)sender);
                // Offline settings are applied after every settings dialog closes, whether or not
                // they were changed.
                SetOfflineOperation();

                if (!ViewModel.ResetPending)
                {
                    _console.StartAllDevicesIfEnabled(false);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }        
    }
}
