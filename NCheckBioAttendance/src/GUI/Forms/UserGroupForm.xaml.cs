/*
 * A form that creates or edits a user group from a name and a description. Calling SetUserGroup
 * first puts it in edit mode; otherwise saving builds a new group with ID -1. Save checks that
 * both fields are filled, then sends the group to the administrator service through PutUserGroup.
 * On success it passes the returned ID to the Locations control, saves that control's changes and
 * raises UpdateAndCloseDialog. Other return codes show a message dialog, and Cancel raises
 * CloseDialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using Module.Utility.Resources;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace NCheckBioAttendance.GUI.Forms
{
	public partial class UserGroupForm : UserControl
	{
		/// <summary>
		/// Null selects create mode in AddOrUpdateUserGroup; otherwise holds the instance built by
		/// SetUserGroup.
		/// </summary>
		private UserGroup _userGroup;

		public event EventHandler<RoutedEventArgs> CloseDialog;
		public event EventHandler<RoutedEventArgs> UpdateAndCloseDialog;

		public long NewOrUpdatedID { get; set; }

		public UserGroupForm()
		{
			InitializeComponent();
			DataContext = this;

			_userGroup = null;
			Keyboard.Focus(NameTextBox);
		}

		public void SetUserGroup(UserGroup group)
		{
			// Later edits go to this new instance rather than to the argument.
			_userGroup = new UserGroup(group);

			NameTextBox.Text = group.Name;
            DescTextBox.Text = group.Description;

            // Points the Locations control at the group being edited.
            Locations.UserGroupId = group.UserGroupId;
		}

		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			if (ValidateSettings())
			{
				AddOrUpdateUserGroup();
			}
		}

		private async void AddOrUpdateUserGroup()
		{
			// Stays -1 unless the service returns Ok.
			NewOrUpdatedID = -1;

			if (_userGroup == null)
			{
				_userGroup = new UserGroup();
				_userGroup.CreatedDate = DateTime.Now;
				_userGroup.CustomerId = Settings.Default.CustomerId;
				_userGroup.Description = DescTextBox.Text;
				_userGroup.ModifiedDate = DateTime.Now;
				_userGroup.Name = NameTextBox.Text;
				_userGroup.Role = 0;
				// Together with UserGroupId -1 below, these values mark a new record; the -1 ID
				// also selects the "unable to add" message on failure.
				_userGroup.SystemId = "-1";
				_userGroup.UserGroupId = -1;
			}
			else
			{
				_userGroup.Name = NameTextBox.Text;
                _userGroup.Description = DescTextBox.Text;
				_userGroup.ModifiedDate = DateTime.Now;
			}
			
			IAdministratorService systemService = ServiceManager.AdministratorService;
			// The put is a plain synchronous call; for a new group the ID string passed is "-1".
			NCheckServiceReturnValueLong result = systemService.PutUserGroup(_userGroup.UserGroupId.ToString(), _userGroup);

			if (result.Code == ReturnCode.Ok)
			{
				NewOrUpdatedID = result.ReturnValue;

				// For a new group, this is where the Locations control first gets a real group ID
				// before saving.
				Locations.UserGroupId = NewOrUpdatedID;
				Locations.SaveChanges();
				UpdateAndCloseDialog(this, null);
			}
			else if (result.Code == ReturnCode.OperationFailed)
			{
				await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.CannotConnectToServer);
			}
			else if (result.Code == ReturnCode.DuplicateRecord)
			{
				await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.DuplicateValueExists);
			}
			else if (_userGroup.UserGroupId == -1)
			{
				await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.UnableToAddUserGroup);
			}
			else
			{
				await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.UnableToUpdateUserGroup);
			}
		}

		private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
		{
			var dialogSettings = new MetroDialogSettings()
			{
				AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
				MaximumBodyHeight = 60
			};

			// The dialog is only shown when the form sits inside a MetroWindow; otherwise nothing
			// is displayed.
			MetroWindow parentWindow = MahApps.Metro.Controls.TreeHelper.TryFindParent<MetroWindow>(this);
			if (parentWindow != null)
			{
				await DialogManager.ShowMessageAsync(parentWindow, title, message, MessageDialogStyle.Affirmative, dialogSettings);
			}
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			CloseDialog(this, null);
		}

		/// <summary>
		/// Name is checked before description, so at most one error shows at a time, for the first
		/// empty field. Whitespace-only text passes.
		/// </summary>
		private bool ValidateSettings()
		{
			if (string.IsNullOrEmpty(NameTextBox.Text))
			{
				ErrorLabel.Text = Module.Utility.Resources.Resources.PleaseEnterName;
				NameTextBox.Focus();
				return false;
			}

			if (string.IsNullOrEmpty(DescTextBox.Text))
			{
				ErrorLabel.Text = Module.Utility.Resources.Resources.PleaseEnterDesc;
				DescTextBox.Focus();
				return false;
			}

			return true;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			NameTextBox.Focus();
		}
	}
}
