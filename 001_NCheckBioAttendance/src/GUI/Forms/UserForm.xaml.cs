using System;
using System.Windows;
using System.Windows.Controls;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Adds a user (as opened) or edits the one LoadUser read from the server; Save stores it with PutUser, and
    /// Save and Cancel both raise CloseDialog, on which ManageUsers returns to its list.
    /// </summary>
    public partial class UserForm : UserControl
    {
        public event EventHandler<RoutedEventArgs> CloseDialog;

        private User _user;

        public UserForm()
        {
            InitializeComponent();
            _user = new User { CustomerId = Settings.Default.CustomerId };
        }

        /// <summary>
        /// Reads the user afresh from the server; false when it cannot be read.
        /// </summary>
        public bool LoadUser(User user)
        {
            try
            {
                var result = ServiceManager.AdministratorService.GetUser(user.UserId.ToString());
                if (result == null || result.Code != ReturnCode.Ok || result.ReturnValue == null)
                {
                    return false;
                }
                _user = result.ReturnValue;
                FirstNameTextBox.Text = _user.FirstName;
                LastNameTextBox.Text = _user.LastName;
                LoginNameTextBox.Text = _user.LoginName;
                EmailTextBox.Text = _user.EmailAddress;
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                return false;
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _user.FirstName = FirstNameTextBox.Text.Trim();
                _user.LastName = LastNameTextBox.Text.Trim();
                _user.LoginName = LoginNameTextBox.Text.Trim();
                _user.EmailAddress = EmailTextBox.Text.Trim();
                var result = ServiceManager.AdministratorService.PutUser(_user.UserId > 0 ? _user.UserId.ToString() : "-1", _user);
                if (result == null || result.Code != ReturnCode.Ok)
                {
                    MessageTextBlock.Text = Module.Utility.Resources.Resources.ErrorOccurred;
                    return;
                }
                CloseDialog?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                MessageTextBlock.Text = Module.Utility.Resources.Resources.ErrorOccurred;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog?.Invoke(this, e);
        }
    }
}
