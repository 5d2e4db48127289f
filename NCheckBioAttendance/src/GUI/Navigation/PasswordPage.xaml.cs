/*
 * A WPF page for entering a password twice: Continue checks the password and its confirmation, and
 * hands the trimmed password to NextEvent subscribers only when every check passes. Cancel raises
 * CloseEvent. When the page becomes visible, keyboard focus moves to the password box. Failed
 * checks are reported through NotifyMessage, which switches to the UI thread and sets the status
 * icon, the progress indicator and the message text. Exceptions in the Continue handler are logged
 * and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NCheck.Infastructure;
using Module.Utility.Resources;
using Module.Utility.Util;
namespace NCheckBioAttendance.GUI.Navigation
{
    /// <summary>
    /// Interaction logic for PasswordPage.xaml
    /// </summary>
    public partial class PasswordPage : UserControl
    {

        #region Class member variables

        /// <summary>
        /// Backing delegate for CloseEvent; Cancel invokes it with a null sender and null
        /// arguments.
        /// </summary>
        private EventHandler<RoutedEventArgs> _closeEvent;
        /// <summary>
        /// Backing delegate for NextEvent; it receives the trimmed password after validation
        /// succeeds.
        /// </summary>
        private Action<string> _nextEvent;

        #endregion




        #region Class events



        public event EventHandler<RoutedEventArgs> CloseEvent
        {
            add
            {
                _closeEvent += value;
            }
            remove
            {
                _closeEvent -= value;
            }
        }


        public event Action<string> NextEvent
        {
            add
            {
                _nextEvent += value;
            }
            remove
            {
                _nextEvent -= value;
            }
        }

        #endregion

        #region Class constructor

        public PasswordPage()
        {
            InitializeComponent();
            this.IsVisibleChanged += LoginControl_IsVisibleChanged;
        }
        

        #endregion

        #region Class events handling

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value, so focus is only moved when the page is shown.
            // The ContextIdle priority lets layout and rendering finish first, so the password box
            // can take focus.
            if ((bool)e.NewValue)
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Keyboard.Focus(TxtPassword);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }



        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // When nothing is subscribed, Cancel does nothing.
            if (_closeEvent != null)
                _closeEvent(null, null);
        }
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                

                // Checks run in order on trimmed text, so a password of only spaces counts as
                // empty. For example, " ab " trims to "ab", which is 2 characters, so it passes
                // this check and fails the length check below.
                if (TxtPassword.Password.Trim().Length == 0)
                {
                    NotifyMessage(Module.Utility.Resources.Resources.PleaseEnterPassword, MessageType.Error);
                    TxtPassword.Password = string.Empty;
                    TxtPassword.Focus();
                    TxtConfirmPassword.Password = string.Empty;
                }

                else if (TxtPassword.Password.Trim().Length < 3)
                {
                    // Both boxes are cleared so the user types the password and its confirmation
                    // again.
                    NotifyMessage(Module.Utility.Resources.Resources.PasswordMustHaveAtLeastThreeCharacters, MessageType.Error);
                    TxtPassword.Password = string.Empty;
                    TxtPassword.Focus();
                    TxtConfirmPassword.Password = string.Empty;
                }
                else if (!TxtPassword.Password.Trim().Equals(TxtConfirmPassword.Password.Trim()))
                {
                    // Both sides are trimmed before comparing, so " abc" matches "abc ". Only the
                    // confirmation box is cleared and focused; the password is kept.
                    NotifyMessage(Module.Utility.Resources.Resources.PleaseConfirmPassword, MessageType.Error);
                    TxtConfirmPassword.Password = string.Empty;
                    TxtConfirmPassword.Focus();
                }
                else
                {
                    // The trimmed password is handed on. All of its text is then selected, so
                    // typing replaces it.
                    _nextEvent(TxtPassword.Password.Trim());
                    TxtPassword.SelectAll();
                    TxtPassword.Focus();

                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the ControlPanel module and the page stays as it is.
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Exception in Wizard");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        #endregion 

        /// <summary>
        /// Dispatcher.Invoke runs the update synchronously on the UI thread, so this method can be
        /// called from other threads. Error shows the icon and hides the progress indicator,
        /// Indefinite does the opposite, and any other type hides both.
        /// </summary>
        public void NotifyMessage(string message, MessageType msgType)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    switch (msgType)
                    {
                        case MessageType.Error:
                            this.statusIcon.Visibility = Visibility.Visible;

                            this.reconnectingProgress.Visibility = Visibility.Collapsed;
                            break;
                        case MessageType.Indefinite:
                            this.statusIcon.Visibility = Visibility.Collapsed;
                            this.reconnectingProgress.Visibility = Visibility.Visible;

                            break;
                        default:
                            this.statusIcon.Visibility = Visibility.Collapsed;
                            this.reconnectingProgress.Visibility = Visibility.Collapsed;
                            break;
                    }
                    // The message text is set for every message type.
                    this.statusMessage.Content = message;

                });

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
