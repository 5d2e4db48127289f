/*
 * Handles administrator login and defines the event args that report its outcome when the dialog
 * closes. After checking that the name and password are not empty, it encodes the password and
 * calls UserGroupRoleBasedLogin for the ClientAdmin role, then maps the returned status to a
 * message. On success it stores the user and role in StaticData and raises AdminIsLoggedIn if
 * anyone subscribed, otherwise CloseLoginDialog. When the service returns no value, a cached
 * StaticData.AdminPassword is compared byte for byte with the encoded password. All status text
 * goes through NotifyMessage, which updates the UI on the dispatcher thread, and the Enter and
 * Escape keys map to login and cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ControlzEx;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.Util;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Carries one flag. LogoutSuccess is always its negation, so the two properties can never both
    /// be true or both be false.
    /// </summary>
    public class LoginFormEventArgs : RoutedEventArgs
    {
        private readonly bool _loginSuccess;

        public bool LoginSuccess
        {
            get { return _loginSuccess; }
        }

        public bool LogoutSuccess
        {
            get { return !_loginSuccess; }
        }

        /// <summary>
        /// This form passes a null routedEvent, so the args are used only as a plain result
        /// carrier.
        /// </summary>
        public LoginFormEventArgs(RoutedEvent routedEvent, bool loginSuccess)
            : base(routedEvent)
        {
            _loginSuccess = loginSuccess; 
        }
    }

    /// <summary>
    /// Interaction logic for LoginForm.xaml
    /// </summary>
    public partial class LoginForm : CustomDialog
    {
        #region variables and propeties
        public event EventHandler<RoutedEventArgs> CloseLoginDialog;
        // Raised instead of CloseLoginDialog on a successful login when the administrator login listens to it.
        public event EventHandler<RoutedEventArgs> AdminIsLoggedIn;
        /// <summary>
        /// Stays false until authentication succeeds, and Cancel reports its current value.
        /// </summary>
        private bool _dialogResult;
        #endregion

        #region constructor
        public LoginForm()
        { 
            InitializeComponent();
            _dialogResult = false;
        } 
        #endregion

        #region events

        /// <summary>
        /// Exceptions that escape LoginUser are only logged, and no message is shown for them.
        /// </summary>
        private void ButtonLogin_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                LoginUser(e);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Requires a CloseLoginDialog subscriber, since the event is raised without a null
            // check.
            CloseLoginDialog(this, new LoginFormEventArgs(null, _dialogResult));
        }

        #endregion

        #region method
        private void LoginUser(RoutedEventArgs e)
        {
            // Values are trimmed, so whitespace-only input counts as empty. The name is checked
            // before the password, so focus moves to the first empty field.
            if (UserNameTextBox.Text.Trim().Equals(string.Empty))
            {
                NotifyMessage(Module.Utility.Resources.Resources.PleaseEnterLoginName, MessageType.Error);
                UserNameTextBox.Focus();
            }
            else if (PasswordBox.Password.Trim().Equals(string.Empty))
            {
                NotifyMessage(Module.Utility.Resources.Resources.PleaseEnterPassword, MessageType.Error);
                PasswordBox.Focus();
            }
            else
            {
                try
                {
                    var user = new User
                    {
                        LoginName = UserNameTextBox.Text.Trim()
                    };
                    
                    List<IdentificationTypeValuePair> idList = new List<IdentificationTypeValuePair>();

                    IdentificationTypeValuePair pair = new IdentificationTypeValuePair();
                    pair.IdType = IdentificationType.Password;
                    // The trimmed password goes through Helper.GetEncodedPassword and then into
                    // UTF-8 bytes. The offline fallback below compares against these same bytes.
                    pair.IdentificationValue = System.Text.Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(PasswordBox.Password.Trim()));
                    idList.Add(pair);

                    // Indefinite shows the progress indicator while the service call runs.
                    NotifyMessage(Module.Utility.Resources.Resources.Connecting, MessageType.Indefinite);
                    // Sends the customer id, the hardware id, the ClientAdmin role, the current
                    // local time, the user and the password pair.
                    NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>
                        servResult = ServiceManager.AdministratorService.UserGroupRoleBasedLogin(Settings.Default.CustomerId.ToString(),
                            Settings.Default.HardwareId, UserGroupRole.ClientAdmin, DateTime.Now.ToLocalTime(), user, idList.ToArray());
                    // The status switch runs whenever a value came back and either the code is Ok
                    // or the status has non-empty text.
                    if (servResult.ReturnValue != null && (servResult.Code == ReturnCode.Ok ||
                        !string.IsNullOrEmpty(servResult.ReturnValue.Status.ToString())))
                    {
                        // Only AuthenticationSuccess logs the user in. Any status without its own
                        // case is shown by its raw name.
                        switch (servResult.ReturnValue.Status)
                        {
                            case UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess:
                                // An empty Info message clears the status text and hides both
                                // indicators.
                                NotifyMessage("", MessageType.Info);
                                StaticData.AdminUser = servResult.ReturnValue.UserData;
                                StaticData.AdminRole = servResult.ReturnValue.Role;
                                // Marks success before raising the event so the args report true.
                                _dialogResult = true;
                                (AdminIsLoggedIn ?? CloseLoginDialog)(this, new LoginFormEventArgs(null, _dialogResult));
                                break;
                            case UserGroupRoleBasedLoginStatusCode.MultipleUsersFound:
                                // The resource text holds literal backslash-n sequences, which are
                                // turned into real line breaks here.
                                NotifyMessage(Module.Utility.Resources.Resources.MulitpleUsersFound.Replace("\\n", "\n"), MessageType.Error);
                                break;
                            case UserGroupRoleBasedLoginStatusCode.Error:
                                NotifyMessage(Module.Utility.Resources.Resources.ErrorOccurred, MessageType.Error);
                                break;
                            case UserGroupRoleBasedLoginStatusCode.UserNotFound:
                                NotifyMessage(Module.Utility.Resources.Resources.AuthenticationFailed, MessageType.Error);
                                break;
                            default:
                                NotifyMessage(servResult.ReturnValue.Status.ToString(), MessageType.Error);
                                break;
                        }
                    }
                    else if (servResult.ReturnValue == null)
                    {
                        
                        // With no server response, login can only succeed against a cached admin
                        // password. When none is cached, the form reports that it cannot connect.
                        if (StaticData.AdminPassword == null)
                        {
                            NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
                        }
                        else
                        {
                            byte[] adminPasswordBytes = new byte[StaticData.AdminPassword.Length / 2];
                            Buffer.BlockCopy(pair.IdentificationValue, 0, adminPasswordBytes, 0, StaticData.AdminPassword.Length / 2);
                            // SequenceEqual needs the same length and the same bytes in order, so
                            // a cached password of a different length never matches.
                            if (pair.IdentificationValue.SequenceEqual(StaticData.AdminPassword))
                            {
                                NotifyMessage("", MessageType.Info);
                                // This path does not set StaticData.AdminUser or AdminRole, unlike
                                // a server-confirmed login.
                                _dialogResult = true;
                                (AdminIsLoggedIn ?? CloseLoginDialog)(this, new LoginFormEventArgs(null, _dialogResult));
                            }
                            else
                            {
                                NotifyMessage(Module.Utility.Resources.Resources.AuthenticationFailed, MessageType.Error);
                            }
                        }
                    }
                    else
                    {
                        // Reached only when a value came back but its code was not Ok and its
                        // status text was empty.
                        NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure, including one from the service call, is logged and reported as
                    // a connection problem.
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                    NotifyMessage(Module.Utility.Resources.Resources.CannotConnectToServer, MessageType.Error);
                }
            }
        }

        /// <summary>
        /// This method notifies user about the status
        /// </summary>
        /// <param name="message"></param>
        /// <param name="msgType"></param>
        public void NotifyMessage(string message, MessageType msgType)
        {
            try
            {
                // Invoke lets callers on any thread update the status, and it blocks until the
                // update is applied.
                Dispatcher.Invoke(() =>
                {
                    // Error shows the status icon, Indefinite shows the progress indicator, and
                    // Info or any other type hides both.
                    switch (msgType)
                    {
                        case MessageType.Error:
                            statusIcon.Visibility = Visibility.Visible;
                            reconnectingProgress.Visibility = Visibility.Collapsed;
                            break;
                        case MessageType.Indefinite:
                            statusIcon.Visibility = Visibility.Collapsed;
                            reconnectingProgress.Visibility = Visibility.Visible;
                            break;
                        case MessageType.Info:
                        default:
                            statusIcon.Visibility = Visibility.Collapsed;
                            reconnectingProgress.Visibility = Visibility.Collapsed;
                            break;
                    }
                    statusMessage.Content = message;
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        #endregion

        #region #DialogLoaded, KeyDown events
        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts keyboard focus on the password box once the dialog has loaded.
            KeyboardNavigationEx.Focus(PasswordBox);
        }

        private void CustomDialog_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Marking the key handled stops the event routing further after it has triggered
                // login (Enter) or cancel (Escape).
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    ButtonLogin_OnClick(null, null);
                }
                else if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    ButtonCancel_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        } 
        #endregion

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
        }

        
    }
}
