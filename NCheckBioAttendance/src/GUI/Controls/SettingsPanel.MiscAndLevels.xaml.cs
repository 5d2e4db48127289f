/*
 * Loads general and biometric-level settings for the current customer from the administrator
 * service into the panel's controls, and saves them back when a change flag is set. Each loader
 * sends the customer id as an invariant-culture string, checks for ReturnCode.Ok and, for key
 * lookups, a non-empty list. It then maps the first returned value onto a control, and a missing
 * key usually falls back to a default choice. Every method is async void and catches any
 * exception, logs it and shows a generic error box, so the exception never reaches its caller.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Module.Utility.Util;
using Module.Utility.Resources;
using Settings = NCheckBioAttendance.Properties.Settings;
using UtilityResources = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel
    {
        /// <summary>
        /// Fills the error-modality, auto-checkout, worked-hours, log-image, profile-image-size,
        /// interval and statistics controls one after another. A failure in any service call or
        /// assignment jumps to the catch, so the controls after that point keep their previous
        /// state.
        /// </summary>
        private async void loadmisc()
        {
            try
            {

                // Error-modality details arrive as one object carrying the flag, the maximum count
                // and the expiry in days. If the code is not Ok, all three controls are left
                // untouched.
                var response = ServiceManager.AdministratorService.GetErrorModaltiyDetails(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (response.Code == ReturnCode.Ok)
                {
                    SaveErrorModalitesCheckBox.IsChecked = response.ReturnValue.SaveErrorModalities;

                    // IsChecked is a nullable bool, so only an explicit false disables the count
                    // and time controls. This block only disables them; when the box is checked
                    // they keep whatever enabled state they already had.
                    if (SaveErrorModalitesCheckBox.IsChecked != null && SaveErrorModalitesCheckBox.IsChecked == false)
                    {
                        ModalityCountUpDown.IsEnabled = false;
                        ModalityTimeControl.IsEnabled = false;
                    }
                    ModalityCountUpDown.Value = response.ReturnValue.MaxCount;
                    ModalityTimeControl.Value = response.ReturnValue.ExpireTimeInDays;
                }

                // Removing before adding leaves exactly one subscription even if this method runs
                // more than once. WPF raises Click only on user interaction, not when IsChecked is
                // set in code, so the assignments above don't trigger the handler.
                SaveErrorModalitesCheckBox.Click -= SaveErrorModalitesCheckBoxOnChecked;
                SaveErrorModalitesCheckBox.Click += SaveErrorModalitesCheckBoxOnChecked;
                // The same customer id, "-1" and empty-string arguments are used for every key
                // lookup in this file. If the call fails or returns no rows, the box defaults to
                // checked. If a row exists but its value is not a boolean, the box is left as it
                // was.
                var autoCHeckoutValue = ServiceManager.AdministratorService.
                    GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                    string.Empty, SettingsEnum.AUTOCHECKOUTUSERS.ToString());
                if (autoCHeckoutValue.Code == ReturnCode.Ok && autoCHeckoutValue.ReturnValue != null && autoCHeckoutValue.ReturnValue.Count > 0)
                {
                    // bool.TryParse accepts "true" or "false" in any letter case, so "False"
                    // unchecks the box, while "1" or "yes" fail and change nothing.
                    if (bool.TryParse(autoCHeckoutValue.ReturnValue[0].SettingsValue, out bool value))
                    {
                        AutoCheckOutUsersCheckBox.IsChecked = value;
                    }
                }
                else
                {
                    AutoCheckOutUsersCheckBox.IsChecked = true;
                }
                // Same pattern as auto-checkout: a missing or failed setting checks the box, and
                // an unparsable value leaves it alone.
                var calculateWorkedHoursValue = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                  string.Empty, SettingsEnum.CALCULATEWORKEDHOURS.ToString());
                if (calculateWorkedHoursValue.Code == ReturnCode.Ok && calculateWorkedHoursValue.ReturnValue != null && calculateWorkedHoursValue.ReturnValue.Count > 0)
                {
                    if (bool.TryParse(calculateWorkedHoursValue.ReturnValue[0].SettingsValue, out bool value))
                    {
                        CalculateWorkedHoursCheckBox.IsChecked = value;
                    }
                }
                else
                {
                    CalculateWorkedHoursCheckBox.IsChecked = true;
                }
                AutoCheckOutUsersCheckBox.Click -= AutoCheckOutUsersChecked;
                AutoCheckOutUsersCheckBox.Click += AutoCheckOutUsersChecked;
                LogStatisticsCheckBox.Click -= LogStatisticsChecked;
                LogStatisticsCheckBox.Click += LogStatisticsChecked;
                CalculateWorkedHoursCheckBox.Click -= CalculateWorkedHoursCheckBox_Click;
                CalculateWorkedHoursCheckBox.Click += CalculateWorkedHoursCheckBox_Click;

                // The returned flag drives both the checkbox and whether the retention-time
                // control can be edited. On a non-Ok code, both keep their current state.
                var val = ServiceManager.AdministratorService.GetSaveEventLogImages(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (val.Code == ReturnCode.Ok)
                {
                    KeepLogImagesCheckBox.IsChecked = val.ReturnValue;
                    LogImagesTimeControl.IsEnabled = val.ReturnValue;

                }

                KeepLogImagesCheckBox.Click -= KeepLogImagesCheckBox_OnChecked;
                KeepLogImagesCheckBox.Click += KeepLogImagesCheckBox_OnChecked;

                // The timeout is read separately from the flag, so the time control can hold a
                // value even while it is disabled.
                var timeValue = ServiceManager.AdministratorService.GetEventLogImagesTimeout(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (timeValue.Code == ReturnCode.Ok)
                {
                    LogImagesTimeControl.Value = timeValue.ReturnValue;
                }
                // The returned integer is used directly as the combo box position. For example, a
                // value of 2 selects the third item, and a non-Ok code falls back to the first
                // item.
                var psValue = ServiceManager.AdministratorService.GetProfileImageSize(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (psValue.Code == ReturnCode.Ok)
                {
                    ProfileImageSizeCombobox.SelectedIndex = psValue.ReturnValue;
                }
                else
                {
                    ProfileImageSizeCombobox.SelectedIndex = 0;
                }

                // Only an Ok response changes the interval control, so a failed call leaves its
                // prior value in place.
                var intervalValue = ServiceManager.AdministratorService.GetPermittedMinTimeDistanceForInOut(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (intervalValue.Code == ReturnCode.Ok)
                {
                    IntervalUpDown.Value = intervalValue.ReturnValue;
                }

                // Subscribing after the value is assigned keeps the load from firing the handler
                // on the first call. This subscription has no matching removal, unlike the Click
                // handlers above.
                IntervalUpDown.ValueChanged += IntervalUpDown_ValueChanged;
                // This flag comes from the local application settings rather than the
                // administrator service.
                LogStatisticsCheckBox.IsChecked = Settings.Default.LogStatistics;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Face confidence has three levels: 40 selects Default, 50 Moderate and 60 High. Any other
        /// number leaves every button as it was. Non-numeric text makes int.Parse throw, which the
        /// catch logs and reports. A missing setting selects Default.
        /// </summary>
        private async void LoadConfidenceSetting()
        {
            try
            {
                var settingValue = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                      string.Empty, SettingsEnum.FACECONFIDENCE.ToString());
                if (settingValue.Code == ReturnCode.Ok && settingValue.ReturnValue != null && settingValue.ReturnValue.Count > 0)
                {
                    switch (int.Parse(settingValue.ReturnValue[0].SettingsValue))
                    {
                        case 40:
                            DefaultFaceConfidenceRadioButton.IsChecked = true;
                            break;
                        case 50:
                            ModerateFaceConfidenceRadioButton.IsChecked = true;
                            break;
                        case 60:
                            HighFaceConfidenceRadioButton.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    DefaultFaceConfidenceRadioButton.IsChecked = true;
                }
            }

            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }


        /// <summary>
        /// Same lookup and fallback as the face-confidence loader, but read from the face-quality
        /// threshold key, which has an extra low level.
        /// </summary>
        private async void LoadFQSetting()
        {
            try
            {
                var settingValue = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
              string.Empty, SettingsEnum.FACETHRESHOULD.ToString());
                if (settingValue.Code == ReturnCode.Ok && settingValue.ReturnValue != null && settingValue.ReturnValue.Count > 0)
                {
                    // Face quality has four levels: 30, 40, 50 and 60. Any other number
                    // selects nothing, and non-numeric text throws.
                    switch (int.Parse(settingValue.ReturnValue[0].SettingsValue))
                    {
                        case 30:
                            LowFqRadioButton.IsChecked = true;
                            break;
                        case 40:
                            DefaultFqRadioButton.IsChecked = true;
                            break;
                        case 50:
                            ModerateFqRadioButton.IsChecked = true;
                            break;
                        case 60:
                            HighfqRadioButton.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    DefaultFqRadioButton.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }


        /// <summary>
        /// Fingerprint thresholds use a different scale from face: 50 is Default, 70 Moderate and
        /// 80 High. For example, a stored "70" checks the Moderate button, and "60" selects
        /// nothing.
        /// </summary>
        private async void LoadFPSetting()
        {
            try
            {
                var settingValue = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
         string.Empty, SettingsEnum.FINGERTHRESHOULD.ToString());
                if (settingValue.Code == ReturnCode.Ok && settingValue.ReturnValue != null && settingValue.ReturnValue.Count > 0)
                {
                    switch (int.Parse(settingValue.ReturnValue[0].SettingsValue))
                    {
                        case 50:
                            DefaultFpRadioButton.IsChecked = true;
                            break;
                        case 70:
                            ModerateFpRadioButton.IsChecked = true;
                            break;
                        case 80:
                            HighfpRadioButton.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    DefaultFpRadioButton.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Iris uses the same 50/70/80 mapping as fingerprint. A missing setting selects Default,
        /// and an unlisted number leaves the buttons unchanged.
        /// </summary>
        private async void LoadIrisSetting()
        {
            try
            {
                var settingValue = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                                    string.Empty, SettingsEnum.IRISTHRESHOULD.ToString());
                if (settingValue.Code == ReturnCode.Ok && settingValue.ReturnValue != null && settingValue.ReturnValue.Count > 0)
                {
                    switch (int.Parse(settingValue.ReturnValue[0].SettingsValue))
                    {
                        case 50:
                            DefaultIrisRadioButton.IsChecked = true;
                            break;
                        case 70:
                            ModerateIrisRadioButton.IsChecked = true;
                            break;
                        case 80:
                            HighIrisRadioButton.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    DefaultIrisRadioButton.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Only writes when MiscValueChanged is set, so an unchanged page causes no service
        /// traffic. Saving reuses the save button's click handler.
        /// </summary>
        private async void SaveMisc()
        {
            try
            {
                if(MiscValueChanged)
                {
                    // The handler is called with this panel as sender and null event arguments, so
                    // it must not depend on its RoutedEventArgs.
                    SaveSettings_OnClick(this, null);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Applies the advanced settings only when AdvacnedValueChanged is set; otherwise nothing
        /// is sent.
        /// </summary>
        private async void SaveAdvanced()
        {
            try
            { 
                if(AdvacnedValueChanged)
                {
                    // Exceptions raised inside OnApply are caught here, logged under the
                    // ControlPanel module and shown as a generic error box.
                    OnApply();
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }
    }
}
