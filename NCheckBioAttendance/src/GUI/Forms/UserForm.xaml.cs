using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Util;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Adds a user (as opened) or edits the one LoadUser read from the server; Save stores it with PutUser, and
    /// Save and Cancel both raise CloseDialog, on which ManageUsers returns to its list. The enrolment dialogs
    /// (photo, face, finger, iris, RFID, barcode) fill in the user's photo and records, which Save stores too.
    /// </summary>
    public partial class UserForm : UserControl
    {
        public event EventHandler<RoutedEventArgs> CloseDialog;

        private User _user;

        // Records captured since the form opened; Save attaches them to the user.
        private readonly List<IdentificationRecord> _records = new List<IdentificationRecord>();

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
                _user.UserId = result.ReturnValue;
                if (_records.Count > 0)
                {
                    _records.ForEach(r => r.UserId = _user.UserId);
                    var attached = ServiceManager.AdministratorService.AttachIdentificationRecordsToUser(_user.UserId.ToString(), _records);
                    if (attached == null || attached.Code != ReturnCode.Ok)
                    {
                        MessageTextBlock.Text = Module.Utility.Resources.Resources.ErrorOccurred;
                        return;
                    }
                    _records.Clear();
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

        /// <summary>
        /// The photo dialog's capture becomes the user's photo.
        /// </summary>
        private async void ButtonPhoto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = this.TryFindParent<MetroWindow>();
                var dialog = new FaceCaptureControl();
                dialog.CloseDialog += async (s, args) =>
                {
                    await window.HideMetroDialogAsync(dialog);
                    if (dialog.ValueChanged)
                    {
                        _user.Photo = dialog.CapturedImagebyte;
                    }
                };
                await window.ShowMetroDialogAsync(dialog);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Face, finger and iris: TemplateForm captures templates of the type in the button's Tag.
        /// </summary>
        private async void ButtonTemplates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = this.TryFindParent<MetroWindow>();
                var form = new TemplateForm((IdentificationType)((Button)sender).Tag, _user.UserId);
                form.ExecuteMethod += (templates, args) => _records.AddRange((List<IdentificationRecord>)templates);
                form.CloseDialog += async (s, args) => await window.HideMetroDialogAsync(form);
                await window.ShowMetroDialogAsync(form);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// RFID and barcode: the scanned tag is kept encoded, as the import stores it and the console sends it.
        /// </summary>
        private async void ButtonTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var type = (IdentificationType)((Button)sender).Tag;
                var window = this.TryFindParent<MetroWindow>();
                var dialog = new RfidAndBarcodeEnrollmentCaptureControl();
                dialog.CloseDialog += async (s, args) =>
                {
                    await window.HideMetroDialogAsync(dialog);
                    if (!string.IsNullOrEmpty(dialog.RfidTag.Trim()))
                    {
                        _records.Add(new IdentificationRecord { Id = -1, IdType = type, IdentificationValue = Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(dialog.RfidTag.Trim())) });
                    }
                };
                await window.ShowMetroDialogAsync(dialog);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
