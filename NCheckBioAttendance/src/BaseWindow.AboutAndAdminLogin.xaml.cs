/*
 * Handles the end of CSV imports, the About dialog, administrator login and opening the customer
 * web address for the main window. Handlers that can be reached from other threads re-invoke
 * themselves on the dispatcher before touching UI. Admin login first disconnects every device,
 * then either enters the admin view directly or shows a login dialog; closing that dialog turns
 * admin mode off and restarts the devices. Dialogs are shown as Metro dialogs and awaited until
 * unloaded, and their close handlers hide the dialog passed as sender.
 */
namespace NCheckBioAttendance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.ServiceProcess;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Xml.Serialization;


    using MahApps.Metro;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;

    using Module.Utility;
    using Module.Utility.Data;
    using Module.Utility.Util;

    using Model = NCheck.Core.Model;
    using NCheckBioAttendance.GUI.Forms;
    using NCheckBioAttendance.Util;
    using Services = NCheck.Infastructure.Util;
    using Translation = Module.Utility.Resources.Resources;
    using Microsoft.Win32;
    using NCheck.Infastructure.Util;
    using NCheck.Core.Model;

    using NCheck.Core.Model.Custom;

    public partial class BaseWindow : MetroWindow
    {
        private async void OnImportCsvEnded(string str, bool isUser, bool isGroup, bool isShift)
        {
            // A call from a background thread re-enters this method on the UI thread, and the
            // return keeps the original call from touching the controls.
            if (!Dispatcher.CheckAccess())
            {
                // We're not in the Dispatcher thread
                Dispatcher.Invoke(() => OnImportCsvEnded(str, isUser, isGroup, isShift));
                return;
            }
            // The tab refresh runs only after the awaited message task completes.
            await ShowMessageBox(Translation.NCheckBioAttendance, str);

            // Refresh the current tab UI when user, group, shift
            if (isUser)
            {
                // The three flags are checked independently, so one import can refresh several
                // tabs, and a null control field just skips that tab.
                if (_manageUsersControl != null)
                {
                    _manageUsersControl.RefreshOnTabCange();
                }
            }

            if (isGroup)
            {
                if (_userGroupControl != null)
                {
                    _userGroupControl.RefreshOnTabCange();
                }
            }
            if (isShift)
            {
                if (_shiftControl != null)
                {
                    _shiftControl.RefreshOnTabCange();
                }
            }
        }



        private async void ShowAboutDialog(object sender, RoutedEventArgs e)
        {
            // The view model is held in a local so the finally block resets the same instance that
            // was set visible.
            BaseWindowViewModel viewModel = ViewModel;
            AboutForm form = null;
            try
            {
                viewModel.IsAboutVisible = true;

                form = new AboutForm();
                form.DataContext = ViewModel;
                form.OnCloseDialog += CloseAboutDialog;
                await this.ShowMetroDialogAsync(form);
                // The method stays suspended until the dialog is unloaded, so IsAboutVisible
                // remains true for as long as the dialog is open.
                await form.WaitUntilUnloadedAsync();
            }
            catch (Exception exception)
            {
                // Failures are logged rather than rethrown, because an exception leaving an async
                // void handler would reach the dispatcher unhandled.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
            finally
            {
                viewModel.IsAboutVisible = false;
            }
        }
        private async void CloseAboutDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast expects the sender to be the dialog itself; if the cast fails, the
                // exception is caught and logged below.
                BaseMetroDialog dialog = (BaseMetroDialog)sender;
                await this.HideMetroDialogAsync(dialog);
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        private async void AdminLogin()
        {
            if (Dispatcher.CheckAccess())
            {
                // Devices are disconnected before either login path, so the admin view is never
                // entered while devices are running.
                _console.DisconnectAllDevices(false, false);

                // If AdministratorService is null, the status is null and the code falls through
                // to the dialog login; a non-Ok code or a false value does the same.
                NCheck.Core.Model.NCheckServiceReturnValueBool emptyPasswordStatus = NCheck.Infastructure.Util.ServiceManager.AdministratorService?.GetUseEmptyAdminPassword(Properties.Settings.Default.CustomerId.ToString());
                if (emptyPasswordStatus != null && emptyPasswordStatus.Code == Model.ReturnCode.Ok && emptyPasswordStatus.ReturnValue)
                {
                    // With no password set, a fixed administrator identity is stored and the
                    // administrator view is set as after a successful dialog login.
                    StaticData.AdminUser = new NCheck.Core.Model.User { UserId = 1, CustomerId = 1, LoginName = "admin", FirstName = "Administrator" };
                    StaticData.AdminRole = UserGroupRole.ClientAdmin;
                    SetAdiminView();
                }
                else
                {
                    ViewModel.IsAdminLoginVisible = true;
                    LoginForm form = new LoginForm();
                    // Both handlers are attached before the dialog is shown, so neither event can
                    // be missed.
                    form.AdminIsLoggedIn += loginDisplay_OnAdminLoggedIn;
                    form.CloseLoginDialog += loginDisplay_OnCloseDialog;
                    await this.ShowMetroDialogAsync(form);
                    await form.WaitUntilUnloadedAsync();
                }
            }
            else
                Dispatcher.Invoke(() => AdminLogin());
        }

        private async void loginDisplay_OnCloseDialog(object sender, RoutedEventArgs e)
        {
            BaseMetroDialog dialog = (BaseMetroDialog)sender;
            await this.HideMetroDialogAsync(dialog);
            // This is the path for leaving without logging in: admin mode is cleared and the
            // devices disconnected in AdminLogin are started again.
            ViewModel.AdminMode = false;
            ViewModel.IsAdminLoginVisible = false;
            _console.StartAllDevicesIfEnabled(false);
        }

        private async void OpenWebsiteLink(object sender, RoutedEventArgs e)
        {
            try
            {
                NCheck.Core.Model.NCheckServiceReturnValueString webUri = NCheck.Infastructure.Util.ServiceManager.AdministratorService
                                                                            .GetWebUri(Properties.Settings.Default.CustomerId.ToString());
                // The address is opened with the system's default handler only when the service
                // returns a non-empty value; otherwise nothing happens.
                if (webUri != null && !string.IsNullOrEmpty(webUri.ReturnValue))
                    System.Diagnostics.Process.Start(webUri.ReturnValue);
            }
            catch (Exception exception)
            {
                // The error is logged and a generic error message is shown, so the details stay
                // out of the UI.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                // Show error messagebox async
                await this.ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }
    }
}
