/*
 * Loads the stored enrollment strictness into radio buttons and an up-down control, changes or
 * blanks the administrator password, and saves whether the web UI uses its own password. Each
 * handler formats the customer id from application settings with the invariant culture and calls
 * AdministratorService. Results are reported through ShowMessageBox or an error label, and
 * exceptions are logged with NLogger. Before a password is sent, it is trimmed, passed through
 * Helper.GetEncodedPassword and turned into bytes with Encoding.Default. SaveWebPasswordSettings
 * validates the web password fields and then hands off to SaveWebPassword. The flags
 * hasExistingWebPass, AdminPasswordValueChanged and WebPasswordValueChanged are read or reset
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NCheck.Core.Model;
using NCheckBioAttendance.Util;
using Xceed.Wpf.Toolkit.Primitives;
using Module.Utility.Resources;
using System.Globalization;
using ControlzEx;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        #region Private Methods
        /// <summary>
        /// This loads the stored enrollment strictness into the radio buttons and the up-down
        /// control.
        /// </summary>
        private async void LoadEnrollFarSetting()
        {
            try
            {
                int enrollFar;
                // The request is for the ENROLLMENTFAR key only; when the call succeeds and
                // returns entries, the first entry's value is used.
                var enrollFarResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.GetSettingByKeys(
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                    "-1", string.Empty, SettingsEnum.ENROLLMENTFAR.ToString());

                if (enrollFarResult.Code == ReturnCode.Ok && enrollFarResult.ReturnValue != null && enrollFarResult.ReturnValue.Count > 0)
                {
                    // int.Parse throws on a value that is not a whole number, and the catch below
                    // then shows the generic error without touching the controls.
                    enrollFar = int.Parse(enrollFarResult.ReturnValue[0].SettingsValue);
                }
                else
                {
                    // A failed call or an empty result falls back to 60, so the Mid button is
                    // selected.
                    enrollFar = 60;
                }

                // Only the three preset values map to a named button; for example, a stored 55
                // checks the Custom button, and the up-down then shows 55.
                if (enrollFar == 72)
                {
                    HighEnrollFarRadioButton.IsChecked = true;
                }
                else if (enrollFar == 60)
                {
                    MidEnrollFarRadioButton.IsChecked = true;
                }
                else if (enrollFar == 48)
                {
                    DefaultEnrollFarRadioButton.IsChecked = true;
                }
                else
                {
                    CustomEnrollFarRadioButton.IsChecked = true;
                }

                // The up-down is set for every value, preset or not, so it holds the current value
                // if the user later switches to Custom.
                CustomEnrollFarUpDown.Value = enrollFar;
            }
            catch (Exception exc)
            {
                // The method is async void, so nothing above it can observe a failure; it must log
                // and report the error itself.
                Module.Utility.Util.NLogger.GetLogger().LogException(exc);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Click handler for saving the admin password. In either mode, the current password must
        /// be confirmed by the service before anything is stored.
        /// </summary>
        private async void CheckUseEmptyAdminPassword(object sender, RoutedEventArgs e)
        {
            try
            {
                // The empty-password branch stores an encoded empty string as the password and
                // returns early. It checks the current password but skips all new-password
                // validation.
                if (checkEmptyPass.IsChecked == true)
                {
                    // The typed current password is encoded in the same way as a stored one, so
                    // the service can compare the two byte buffers.
                    var checkEmptyResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.CheckCurrentPassword(
                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        StaticData.AdminUser.LoginName,
                        System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(CurrentPasswordBox.Password.Trim())),
                        StaticData.AdminRole.ToString());
                    // A null result, or any ReturnValue other than true, counts as a wrong
                    // password: the box is cleared and nothing is saved.
                    if (checkEmptyResult == null || checkEmptyResult.ReturnValue != true)
                    {
                        adminErrorText.Content = Module.Utility.Resources.Resources.InvalidPassword;
                        CurrentPasswordBox.Password = string.Empty;
                        KeyboardNavigationEx.Focus(CurrentPasswordBox);
                        return;
                    }
                    // The stored value is the encoded form of an empty string, not an empty byte
                    // array.
                    var identityRecord = new IdentificationRecord
                    {
                        UserId = StaticData.AdminUser.UserId,
                        IdType = IdentificationType.Password,
                        IdentificationValue = System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(string.Empty))
                    };
                    // Passing true switches the administrator account to empty-password mode,
                    // using the record built above.
                    var setEmptyPassResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.SetUseEmptyAdminPassword(
                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), true, identityRecord);

                    if (setEmptyPassResult != null && setEmptyPassResult.Code == ReturnCode.Ok)
                    {
                        await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SuccessfullySaved);
                        // Reloading the admin details refreshes the panel so it shows the new
                        // mode.
                        LoadAdminDetails();
                    }
                    else
                    {
                        adminErrorText.Content = Module.Utility.Resources.Resources.OperationFailed;
                        KeyboardNavigationEx.Focus(btnSavePassword);
                    }
                    return;
                }

                // The checks run in order (empty, too short, confirmation mismatch), and each one
                // stops at the first failure and focuses the field at fault.
                if (string.IsNullOrEmpty(NewPasswordBox.Password.Trim()))
                {
                    adminErrorText.Content = Module.Utility.Resources.Resources.NewPassCantBeEmpty;
                    KeyboardNavigationEx.Focus(NewPasswordBox);
                    return;
                }
                // Length is measured after trimming; for example, " ab " trims to "ab", which has
                // length 2, so it is rejected.
                if (NewPasswordBox.Password.Trim().Length < 3)
                {
                    adminErrorText.Content = Module.Utility.Resources.Resources.PasswordMustHaveAtLeastThreeCharacters;
                    KeyboardNavigationEx.Focus(NewPasswordBox);
                    NewPasswordBox.SelectAll();

                    return;
                }
                // The confirmation is compared with the untrimmed, case-sensitive text, so "abc"
                // and "abc " do not match even though both pass the trimmed checks.
                if (string.IsNullOrEmpty(TxtConfirmPassword.Password.Trim()) || !NewPasswordBox.Password.Equals(TxtConfirmPassword.Password))
                {
                    adminErrorText.Content = Module.Utility.Resources.Resources.ConfirmPass;
                    KeyboardNavigationEx.Focus(TxtConfirmPassword);
                    TxtConfirmPassword.SelectAll();
                    return;
                }
                // Any earlier error message is cleared once the input is valid.
                adminErrorText.Content = string.Empty;
                // When AdminUser is null, the method ends here without a message.
                if (StaticData.AdminUser != null)
                {
                    byte[] passwordBuffer = System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(CurrentPasswordBox.Password.Trim()));
                    var setAdminPassResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.CheckCurrentPassword(
                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        StaticData.AdminUser.LoginName,
                        passwordBuffer,
                       StaticData.AdminRole.ToString());

                    // The new password is stored only after the service confirms the current one.
                    if (setAdminPassResult != null && setAdminPassResult.ReturnValue == true)
                    {
                        var paramIdentityRecord = new IdentificationRecord
                        {
                            UserId = StaticData.AdminUser.UserId,
                            IdType = IdentificationType.Password,
                            IdentificationValue = System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(NewPasswordBox.Password.Trim()))
                        };
                        // The same service call as in the empty branch, now with false, stores the
                        // new encoded password and leaves empty-password mode.
                        var attachIdentityResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.SetUseEmptyAdminPassword(
                            Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), false, paramIdentityRecord);
                        if (attachIdentityResult != null && attachIdentityResult.Code == ReturnCode.Ok)
                        {
                            await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SuccessfullySaved);
                            LoadAdminDetails();
                            // The fields are cleared and the changed flag is reset only after a
                            // successful save, so a failed attempt keeps the user's input.
                            CurrentPasswordBox.Password = string.Empty;
                            NewPasswordBox.Password = string.Empty;
                            TxtConfirmPassword.Password = string.Empty;
                            AdminPasswordValueChanged = false;
                            KeyboardNavigationEx.Focus(CurrentPasswordBox);
                        }
                        else
                        {
                            await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                            KeyboardNavigationEx.Focus(btnSavePassword);
                        }
                    }
                    else
                    {
                        adminErrorText.Content = Module.Utility.Resources.Resources.InvalidPassword;
                        CurrentPasswordBox.Password = string.Empty;
                        KeyboardNavigationEx.Focus(CurrentPasswordBox);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception from the service calls ends here, and focus returns to the save
                // button.
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                KeyboardNavigationEx.Focus(btnSavePassword);
                Module.Utility.Util.NLogger.GetLogger().LogException(exc);
            }
        }


        /// <summary>
        /// SaveWebPassword is async void and is called without awaiting it, so an exception thrown
        /// here never reaches the catch in SaveWebPasswordSettings. This method therefore catches
        /// and logs a failing service call or a null AdminUser itself.
        /// </summary>
        private async void SaveWebPassword(bool useAdminPass)
        {
            try
            {
            // Choosing the admin password first turns off the separate web password flag and only
            // then detaches the stored web password.
            if (useAdminPass)
            {
                var useAdminPassResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.SetUseSeperatePasswordForWebUi(
                    Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), false);
                // Success is judged only by the flag call; the detach call that follows is made
                // just when that call returned Ok.
                if (useAdminPassResult.Code == ReturnCode.Ok)
                {
                    NCheck.Infastructure.Util.ServiceManager.AdministratorService.DetachWebUiPassword(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SuccessfullySaved);
                    WebPasswordValueChanged = false;
                }
                else
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                }
            }
            else
            {
                // Both boxes left empty with a stored web password keep it; only the flag is set.
                if (hasExistingWebPass && string.IsNullOrEmpty(SeperatePasswordBox.Password))
                {
                    var keepResult = NCheck.Infastructure.Util.ServiceManager.AdministratorService.SetUseSeperatePasswordForWebUi(
                        Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), true);
                    if (keepResult != null && keepResult.Code == ReturnCode.Ok)
                    {
                        await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SuccessfullySaved);
                        WebPasswordValueChanged = false;
                    }
                    else
                    {
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                    }
                    return;
                }
                // The new password is wrapped as a single WebUiAdminPassword record in a list,
                // which is the form AttachIdentificationRecordsToUser takes.
                var identityList = new List<IdentificationRecord>();
                var identityRecord = new IdentificationRecord
                {
                    UserId = StaticData.AdminUser.UserId,
                    IdType = IdentificationType.WebUiAdminPassword,
                    IdentificationValue = System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(SeperatePasswordBox.Password.Trim()))
                };
                identityList.Add(identityRecord);

                // Records are attached by the admin user id, formatted with the invariant culture.
                var attachReturn = NCheck.Infastructure.Util.ServiceManager.AdministratorService.AttachIdentificationRecordsToUser(
                    StaticData.AdminUser.UserId.ToString(CultureInfo.InvariantCulture), identityList);

                if (attachReturn.Code == ReturnCode.Ok)
                {
                    // The separate-password flag is turned on only after the record has been
                    // attached successfully.
                    NCheck.Infastructure.Util.ServiceManager.AdministratorService.SetUseSeperatePasswordForWebUi(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), true);
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.SuccessfullySaved);
                    // The password boxes are cleared and the changed flag is reset only on
                    // success, so a failure leaves the typed values in place.
                    SeperatePasswordBox.Password = string.Empty;
                    ConfirmSeperatePassword.Password = string.Empty;
                    WebPasswordValueChanged = false;
                }
                else
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                }
            }
            }
            catch (Exception exc)
            {
                // A null AdminUser or a throwing service call is logged here and shown as the
                // generic error.
                Module.Utility.Util.NLogger.GetLogger().LogException(exc);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Click handler for the web password. It validates input only when a new separate password
        /// has to be taken from the fields.
        /// </summary>
        private async void SaveWebPasswordSettings(object sender, RoutedEventArgs e)
        {
            try
            {
                // An indeterminate checkbox state counts as using the admin password.
                bool useAdminPass = UseAdminPasswordForWebCheckBox.IsChecked ?? true;
                // Validation is skipped when the admin password is chosen, or when a web password
                // is already stored and both boxes are empty. For example, with hasExistingWebPass
                // true and nothing typed, the flow goes straight to the keep path in
                // SaveWebPassword. Typing only in the confirmation box still triggers validation,
                // which then fails the empty check.
                if (!useAdminPass && (!hasExistingWebPass || !string.IsNullOrEmpty(SeperatePasswordBox.Password) || !string.IsNullOrEmpty(ConfirmSeperatePassword.Password)))
                {
                    if (string.IsNullOrEmpty(SeperatePasswordBox.Password.Trim()))
                    {
                        WebPasswdErrorText.Content = Module.Utility.Resources.Resources.PleaseEnterPassword;
                        SeperatePasswordBox.Focus();
                        return;
                    }

                    // As with the admin password, length is counted after trimming, so at least
                    // three characters other than outer spaces are needed.
                    if (SeperatePasswordBox.Password.Trim().Length < 3)
                    {
                        WebPasswdErrorText.Content = Module.Utility.Resources.Resources.PasswordMustHaveAtLeastThreeCharacters;
                        SeperatePasswordBox.Focus();
                        SeperatePasswordBox.SelectAll();
                        return;
                    }
                    // The comparison uses the untrimmed text, and on a mismatch focus goes to the
                    // first password box rather than the confirmation box.
                    if (string.IsNullOrEmpty(SeperatePasswordBox.Password.Trim()) || !ConfirmSeperatePassword.Password.Equals(SeperatePasswordBox.Password))
                    {
                        WebPasswdErrorText.Content = Module.Utility.Resources.Resources.ConfirmPass;
                        SeperatePasswordBox.Focus();
                        SeperatePasswordBox.SelectAll();
                        return;
                    }
                }
                // The error label is cleared before the save starts, because SaveWebPassword
                // reports its own outcome through message boxes.
                WebPasswdErrorText.Content = string.Empty;
                // The save is started without being awaited, so this handler returns once
                // SaveWebPassword reaches its first await.
                SaveWebPassword(useAdminPass);
            }
            catch (Exception exc)
            {
                // Only failures during validation or before the hand-off reach this catch.
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                KeyboardNavigationEx.Focus(btnSavePassword);
                Module.Utility.Util.NLogger.GetLogger().LogException(exc);
            }
        }
        #endregion
    }
}
