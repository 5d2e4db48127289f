/*
 * Loads, tests and saves the e-mail notification and miscellaneous settings through the
 * administrator service, always identifying the customer by the id from application settings
 * written with the invariant culture. GetServerEmailSettings fills the SMTP fields, body text and
 * notification time, and keeps the first routine job's id in _routineJobId. The checkbox handler
 * later reuses that id when it puts the job, or it deletes the first stored job. The test button
 * sends with the values now on screen. The save handler writes the local LogStatistics flag, then
 * a batch of three database settings, and only after that batch succeeds does it send the error
 * modality, profile image size and event log image settings. Every handler logs exceptions and
 * shows a generic error dialog instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class SettingsPanel : UserControl
    {

         
        #region send test email

        /// <summary>
        /// Sends a test mail using the values currently in the fields, not the stored
        /// configuration, and only after ValidateNotifactionData passes; when validation fails,
        /// this handler shows nothing itself.
        /// </summary>
        private async void SendTestEmailButton_Click(object sender, RoutedEventArgs e)
        {
            try {
                if (ValidateNotifactionData()) {
                    NCheckServiceReturnValueBool returnValue =
                        ServiceManager.AdministratorService.SendTestEmail(
                            Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                            ServerAddressText.Text.Trim(), ServerPortControl.Value.ToString(),
                            ServerLoginNameText.Text.Trim(), ServerPassword.Password.Trim(),
                            EmailFromText.Text.Trim(), AdminEmailText.Text.Trim(), EnableSslMail);
                    // Both checks must hold: a reply with Code Ok but ReturnValue false still
                    // shows the failure message.
                    if (returnValue.Code == ReturnCode.Ok && returnValue.ReturnValue)
                        await ShowMessageBox(Properties.Resources.NCheckBioAttendance,
                            Properties.Resources.TestEmailSentSuccessfully);
                    else
                        await ShowMessageBox(Properties.Resources.NCheckBioAttendance,
                            Properties.Resources.TestEmailSendingFailed);
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Properties.Resources.Error, Properties.Resources.ErrorOccurred);
            }

        }
        #endregion

        /// <summary>
        /// Copies the stored mail configuration into the bound properties and controls. When the
        /// code is not Ok or no configuration is returned, the fields keep whatever they held
        /// before.
        /// </summary>
        public async void GetServerEmailSettings()
        {
            try {
                NCheckServiceReturnValue<EmailNotification> result = ServiceManager.AdministratorService.GetEmailConfigurations(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (result.Code == ReturnCode.Ok) {
                    if (result.ReturnValue != null) {
                        ServerAddress = result.ReturnValue.SmtpServerAddress;
                        ServerLoginName = result.ReturnValue.SmtpServerLoginName;
                        FromEmailAddress = result.ReturnValue.FromAddress;
                        AdminEmailAddress = result.ReturnValue.TaskAdminEmailAddress;
                        EmailAddressCopyTo = result.ReturnValue.CcAddress;
                        EmailSubject = result.ReturnValue.Subject;
                        EnableSslMail = result.ReturnValue.EnableSsl;
                        // The blocks are cleared first so the loaded body replaces any earlier
                        // text instead of being appended to it.
                        EmaiBodyText.Document.Blocks.Clear();
                        EmaiBodyText.AppendText(result.ReturnValue.BodyText);
                        try {

                            // TryParse leaves port at 0 for text that is not a number, so "587"
                            // gives 587 and "" or "abc" gives 0.
                            int.TryParse(result.ReturnValue.SmtpServerPort, out int port);
                            ServerPortControl.Value = port;

                        } catch {
                            ServerPortControl.Value = 0;
                        }
                        ServerPassword.Password = result.ReturnValue.SmtpServerPassword;
                    }
                }

                // Only the first job for the notification work is read; its id is kept so a later
                // save updates that job.
                NCheckServiceReturnValue<IList<RoutineJob>> routineJobsResult = ServiceManager.AdministratorService.GetRoutineJobsByWork(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), RoutineWork.NotificationEmail.ToString());
                if (routineJobsResult != null && routineJobsResult.ReturnValue != null) {
                    IList<RoutineJob> routineJobList = routineJobsResult.ReturnValue;
                    if (routineJobList != null && routineJobList.Count > 0) {
                        if (routineJobList[0] != null) {
                            _routineJobId = routineJobList[0].RoutineJobId;
                            EmailNoficationTimeControl.Value = routineJobList[0].CustomTime;
                            EmailNotifEnableCheckBox.IsChecked = true;
                        }
                    } else {
                        // An empty job list unticks the box and disables the settings panel, but a
                        // null result or null list leaves both untouched.
                        EmailNotifEnableCheckBox.IsChecked = false;
                        StackpanelSettings.IsEnabled = false;
                    }


                }
            }
            catch (Exception e) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                await ShowMessageBox(Properties.Resources.Error, Properties.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Saves the configuration when the box is checked or when _emailCheckboxChange is false.
        /// Only when the box is unchecked and _emailCheckboxChange is true does it take the delete
        /// branch.
        /// </summary>
        private async void EmailNotifEnableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try {
            errorText.Text = string.Empty;
            if (EmailNotifEnableCheckBox.IsChecked == true || !_emailCheckboxChange) {
                if (ValidateNotifactionData()) {
                    bool isSuccess = false;
                    EmailNotification notification = new EmailNotification {
                        CcAddress = EmailCopyText.Text.Trim(),
                        Subject = EmailSubjectText.Text.Trim(),
                        FromAddress = EmailFromText.Text.Trim(),
                        BodyText = StringFromRichTextBox(EmaiBodyText),
                        SmtpServerAddress = ServerAddressText.Text.Trim(),
                        SmtpServerPort = ServerPortControl.Value.ToString(),
                        EnableSsl = EnableSSLCheckBox.IsChecked.Value,
                        SmtpServerLoginName = ServerLoginNameText.Text.Trim(),
                        SmtpServerPassword = ServerPassword.Password,
                        TaskAdminEmailAddress = AdminEmailText.Text.Trim()
                    };
                    // isSuccess is set only when the mail configuration is stored, and cleared
                    // again if the job below fails, so a failure of either call is shown.
                    if ((ServiceManager.AdministratorService.SetEmailConfigurations(
                         Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                         notification).Code == ReturnCode.Ok))
                        isSuccess = true;
                    // The daily job is only sent when the box is checked.
                    if (this.EmailNotifEnableCheckBox.IsChecked != null && this.EmailNotifEnableCheckBox.IsChecked.Value) {
                        // An empty time control falls back to the current time. _routineJobId
                        // comes from GetServerEmailSettings, so the job loaded there is the one
                        // sent back.
                        RoutineJob routineJob = new RoutineJob { Work = RoutineWork.NotificationEmail, Occurrence = RoutineOccurrence.CustomeDaily, CustomTime = this.EmailNoficationTimeControl.Value ?? DateTime.Now, CustomerId = Settings.Default.CustomerId, RoutineJobId = _routineJobId };
                        if (ServiceManager.AdministratorService.PutRoutineJob(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), routineJob).Code != ReturnCode.Ok)
                            isSuccess = false;
                    }
                    // The notification dirty flag is cleared only when both the configuration and,
                    // if checked, the job were stored.
                    if (isSuccess) {
                        NotificationValueChanged = false;
                        await ShowMessageBox(Properties.Resources.NCheckBioAttendance,
                            Properties.Resources.SuccessfullySaved);
                    } else
                        await ShowMessageBox(Properties.Resources.Error,
                            Properties.Resources.ErrorOccurred);

                }

            } else {
                // The job list is read again here rather than taken from _routineJobId, and only
                // its first entry is deleted. With no job stored, nothing is deleted, no message
                // is shown and the dirty flag stays set.
                NCheckServiceReturnValue<IList<RoutineJob>> routineJobsResult = ServiceManager.AdministratorService.GetRoutineJobsByWork(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), RoutineWork.NotificationEmail.ToString());
                if (routineJobsResult != null && routineJobsResult.ReturnValue != null) {
                    IList<RoutineJob> routineJobList = routineJobsResult.ReturnValue;
                    if (routineJobList != null && routineJobList.Count > 0 && routineJobList[0] != null)
                        if (ServiceManager.AdministratorService.DeleteRoutineJob(routineJobList[0].RoutineJobId.ToString(CultureInfo.InvariantCulture)).Code == ReturnCode.Ok)
                            NotificationValueChanged = false;
                        else
                            await ShowMessageBox(Properties.Resources.Error,
                                Properties.Resources.ErrorOccurred);

                }

            }
            }
            catch (Exception ex) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Properties.Resources.Error, Properties.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// The local flag is saved before any service call, so it stays saved even when the later
        /// database calls fail.
        /// </summary>
        private async void SaveSettings_OnClick(object sender, RoutedEventArgs e)
        {
            try {
                // An indeterminate checkbox (null) is stored as false.
                Settings.Default.LogStatistics = this.LogStatisticsCheckBox.IsChecked ?? false;
                Settings.Default.Save();
                Settings.Default.Reload();
                List<DbSetting> settings = new List<DbSetting>();
                DbSetting settingInterval = new DbSetting {
                    CustomerId = Settings.Default.CustomerId,
                    SettingsKey = SettingsEnum.INOUTINTERVAL.ToString(),
                    SettingsValue = this.IntervalUpDown.Value.ToString(),
                    LastUpdatedDate = DateTime.Now
                };
                settings.Add(settingInterval);
                DbSetting settingAutoCheckout = new DbSetting {
                    CustomerId = Settings.Default.CustomerId,
                    SettingsKey = SettingsEnum.AUTOCHECKOUTUSERS.ToString()

                };

                // bool.ToString writes "True" or "False", so the value is stored as text alongside
                // the other string settings.
                settingAutoCheckout.SettingsValue = (this.AutoCheckOutUsersCheckBox.IsChecked != null && this.AutoCheckOutUsersCheckBox.IsChecked.Value).ToString();
                settingAutoCheckout.LastUpdatedDate = DateTime.Now;
                settings.Add(settingAutoCheckout);
                DbSetting settingCalculateWorkedHours = new DbSetting {
                    CustomerId = Settings.Default.CustomerId,
                    SettingsKey = SettingsEnum.CALCULATEWORKEDHOURS.ToString()

                };


                settingCalculateWorkedHours.SettingsValue = (this.CalculateWorkedHoursCheckBox.IsChecked != null && this.CalculateWorkedHoursCheckBox.IsChecked.Value).ToString();
                settingCalculateWorkedHours.LastUpdatedDate = DateTime.Now;
                settings.Add(settingCalculateWorkedHours);
                // The three settings go in one call, and the remaining settings are sent only when
                // that call returns Ok.
                if (ServiceManager.AdministratorService.SetSettings(settings).Code ==
                    ReturnCode.Ok) {
                    ErrorModalitiesDetails details = new ErrorModalitiesDetails();
                    // An empty expiry control stores 1 day, while an empty count leaves MaxCount
                    // at the value a new ErrorModalitiesDetails starts with.
                    if (ModalityTimeControl.Value.HasValue)
                        details.ExpireTimeInDays = ModalityTimeControl.Value.Value;
                    else
                        details.ExpireTimeInDays = 1;
                    if (ModalityCountUpDown.Value.HasValue)
                        details.MaxCount = ModalityCountUpDown.Value.Value;

                    details.SaveErrorModalities =
                        SaveErrorModalitesCheckBox.IsChecked != null && SaveErrorModalitesCheckBox.IsChecked.Value;
                    // The return codes of this call and the image size call are not read, so they
                    // do not affect the message shown below.
                    ServiceManager.AdministratorService.SetErrorModaltiyDetails(
                        Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), details);
                    ServiceManager.AdministratorService.SaveProfileImageSize(
                        Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture),
                        ProfileImageSizeCombobox.SelectedIndex);
                    bool saveLogImages = this.KeepLogImagesCheckBox.IsChecked != null && this.KeepLogImagesCheckBox.IsChecked.Value;
                    NCheckServiceReturnValue returnValue =
                        ServiceManager.AdministratorService.SetSaveEventLogImages(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), saveLogImages);
                    if (returnValue.Code == ReturnCode.Ok) {
                        if (saveLogImages) {
                            // When images are kept but no timeout is entered, 1 is sent as the
                            // timeout.
                            int time = 1;
                            if (this.LogImagesTimeControl.Value != null) {
                                time = this.LogImagesTimeControl.Value.Value;
                            }
                            // The timeout is sent only when saving images is switched on and the
                            // switch itself was accepted.
                            ServiceManager.AdministratorService.SetEventLogImagesTimeout(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), time);
                        }
                    }
                    // The success message depends only on SetSaveEventLogImages, not on the
                    // timeout call made above.
                    if (returnValue.Code == ReturnCode.Ok) {
                        MiscValueChanged = false;
                        await ShowMessageBox(Properties.Resources.NCheckBioAttendance,
                            Properties.Resources.SuccessfullySaved);
                    } else {
                        await ShowMessageBox(Properties.Resources.Exception, Properties.Resources.ErrorOccurred);
                    }
                } else {
                    await ShowMessageBox(Properties.Resources.Exception, Properties.Resources.ErrorOccurred);
                }
                // Reached after either message, so the flag is cleared whether the calls succeeded
                // or not, unless an exception skipped here to the catch.
                MiscValueChanged = false;
            }
            catch (Exception exception) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                await ShowMessageBox(Properties.Resources.Error, Properties.Resources.ErrorOccurred);
            }
        }
    }
}
