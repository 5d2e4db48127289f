/*
 * Fills the device-settings part of the settings panel when it loads, by reading each stored value
 * through AdministratorService.GetSettingByKeys and pushing it into the matching radio button,
 * check box, numeric or time control. Every lookup uses the same customer id, "-1" and
 * empty-string keys, and is applied only when the call returns Ok with at least one row; only the
 * first row is read. The per-type auto-connect flags are first gathered into
 * _devicesAutoConnectList and then shown on the face and finger check boxes, but only for types in
 * ConfigurationMetaData.EnabledTypes. The change flag is reset at the end, and any exception stops
 * loading, is logged, and leads to an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using NCheck.Core.Util;
using Module.Utility.Resources;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        /// <summary>
        /// Runs as the Loaded handler, so it is async void and returns nothing to await. The
        /// lookups run one after another, and each one that succeeds overwrites its control. A
        /// parse failure in any step skips every later step, including the flag reset at the end.
        /// </summary>
        private async void SettingsPanel_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Records whether the try block failed, so the error dialog can be awaited after the
            // try/catch has ended.
            bool isError = false;
            try
            {
                string valueString;
                NCheckServiceReturnValue<IList<DbSetting>> resultValue;
                // The customer id is formatted with the invariant culture so the lookup key does
                // not depend on the machine's regional settings.
                var settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.DEVICESALWAYSON.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    // bool.Parse accepts only "True" or "False", in any letter case, with
                    // surrounding spaces allowed; any other stored text throws and jumps to the
                    // catch block.
                    var isAlwaysOn = bool.Parse(settingResult.ReturnValue[0].SettingsValue);
                    DevicesAlwaysOnRadioButton.IsChecked = isAlwaysOn;
                    DeviceOnByUserRadioButton.IsChecked = !isAlwaysOn;
                    // The manual device controls are enabled only in by-user mode; for example, a
                    // stored "False" checks the by-user radio button and enables
                    // DevicesControlPanel.
                    DevicesControlPanel.IsEnabled = !DevicesAlwaysOnRadioButton.IsChecked.Value;
                }
                else
                {
                    // With no stored row, always-on is the default, and
                    // DevicesControlPanel.IsEnabled is left as it already was.
                    DevicesAlwaysOnRadioButton.IsChecked = true;
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                    string.Empty,
                    SettingsEnum.DEVICESSUTDOWNTIME.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    // The stored text must be a whole number in the current culture; for example,
                    // "30" gives a value of 30, while "30.5" throws.
                    TimeOutNumericControl.Value = int.Parse(settingResult.ReturnValue[0].SettingsValue);
                }
                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.DEVICESONFORPERIOD.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    var isOnPeriod = bool.Parse(settingResult.ReturnValue[0].SettingsValue);
                    DeivesOnPeriodCheckBox.IsChecked = isOnPeriod;
                    // The period time pickers can be edited only while the period check box is
                    // checked.
                    PeriodSetCanvas.IsEnabled = DeivesOnPeriodCheckBox.IsChecked.Value;
                }
                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.DEVICESONFROMPERIOD.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    // DateTime.Parse uses the current culture, so the stored time must be in a
                    // format that culture can read.
                    DevicesOnFromTimeCtrl.Value = DateTime.Parse(settingResult.ReturnValue[0].SettingsValue);
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.DEVICEAUTOCONNECT.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    AutoConnectClientCheckBox.IsChecked = bool.Parse((settingResult.ReturnValue[0].SettingsValue));
                }
                else
                {
                    // The general auto-connect check box defaults to unchecked when nothing is
                    // stored, which is unlike the per-type defaults below.
                    AutoConnectClientCheckBox.IsChecked = false;
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.DEVICESONTOPERIOD.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    DevicesOnToTimeCtrl.Value = DateTime.Parse(settingResult.ReturnValue[0].SettingsValue);
                }
                // Emptied first because the two Add calls below each insert one entry per type,
                // and the Loaded handler can run again when the panel re-enters the visual tree.
                _devicesAutoConnectList.Clear();
                // The key is the prefix plus the enum name, so Face gives "DEVICEAUTOCONNECTFace".
                valueString = string.Format("DEVICEAUTOCONNECT{0}", IdentificationType.Face.ToString());
                resultValue =
                    ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                        valueString);
                if (resultValue.Code == ReturnCode.Ok && resultValue.ReturnValue != null && resultValue.ReturnValue.Count > 0)
                {
                    var autoConnect = bool.Parse(resultValue.ReturnValue[0].SettingsValue);
                    _devicesAutoConnectList.Add(IdentificationType.Face, autoConnect);
                }
                else
                {
                    // When no row exists, face auto-connect counts as on.
                    _devicesAutoConnectList.Add(IdentificationType.Face, true);
                }
                valueString = string.Format("DEVICEAUTOCONNECT{0}", IdentificationType.Fp.ToString());
                resultValue =
                    ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                        valueString);
                if (resultValue.Code == ReturnCode.Ok && resultValue.ReturnValue != null && resultValue.ReturnValue.Count > 0)
                {
                    var autoConnect = bool.Parse(resultValue.ReturnValue[0].SettingsValue);
                    _devicesAutoConnectList.Add(IdentificationType.Fp, autoConnect);
                }
                else
                {
                    // Fingerprint auto-connect also counts as on when nothing is stored.
                    _devicesAutoConnectList.Add(IdentificationType.Fp, true);
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                    string.Empty,
                    SettingsEnum.SHOWDEVICENEWS.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    var isShowNews = bool.Parse(settingResult.ReturnValue[0].SettingsValue);
                    ShowDeviceNewsCheckBox.IsChecked = isShowNews;
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1",
                    string.Empty,
                    SettingsEnum.DEVICENEWS.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null && settingResult.ReturnValue.Count > 0)
                {
                    // The stored text is shown as is, with no parsing, so this step cannot throw
                    // on its content.
                    DeviceNewsTextBox.Text = settingResult.ReturnValue[0].SettingsValue;
                }

                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(
                    Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.CHECKINONLYACTION.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null &&
                    settingResult.ReturnValue.Count > 0)
                {
                    // The match ignores letter case; any stored value other than the first-in or
                    // last-in names selects consecutive check-ins. If no row exists, none of the
                    // three buttons is changed here.
                    if (settingResult.ReturnValue[0].SettingsValue.Equals(InOutActionEnum.AllowfirstIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        AllowFirstIn.IsChecked = true;
                    }
                    else if (settingResult.ReturnValue[0].SettingsValue.Equals(InOutActionEnum.AllowLastIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        AllowLastIn.IsChecked = true;
                    }
                    else
                    {
                        AllowConsecutiveIn.IsChecked = true;
                    }
                }
                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(
                    Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.SHIFTSELECTION.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null &&
                    settingResult.ReturnValue.Count > 0)
                {
                    // Only a value matching Current, in any letter case, selects current-shift
                    // mode; every other stored value selects strict mode.
                    if (settingResult.ReturnValue[0].SettingsValue.Equals(ShiftSelectionEnum.Current.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        CurrentShiftRadioButton.IsChecked = true;
                    }
                    else
                    {
                        StrictShiftRadioButton.IsChecked = true;
                    }
                }
                settingResult = ServiceManager.AdministratorService.GetSettingByKeys(
                    Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), "-1", string.Empty,
                    SettingsEnum.CHECKOUTONLYACTION.ToString());
                if (settingResult.Code == ReturnCode.Ok && settingResult.ReturnValue != null &&
                    settingResult.ReturnValue.Count > 0)
                {
                    // This follows the same rule as the check-in action: first-out, then last-out,
                    // and consecutive for anything else.
                    if (settingResult.ReturnValue[0].SettingsValue.Equals(InOutActionEnum.AllowfirstOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        AllowFirstOut.IsChecked = true;
                    }
                    else if (settingResult.ReturnValue[0].SettingsValue.Equals(InOutActionEnum.AllowLastOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        AllowLastOut.IsChecked = true;
                    }
                    else
                    {
                        AllowConsecutiveOut.IsChecked = true;
                    }
                }
                //载入设备自动连接到各个默认
                foreach (var de in _devicesAutoConnectList)
                {
                    // Only the Fp and Face keys are placed in the list above, so these two cases
                    // cover every entry.
                    switch (de.Key)
                    {
                        case IdentificationType.Fp:
                            {
                                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Fp))
                                {
                                    // The finger check box is shown and set only when fingerprint
                                    // identification is enabled for this installation.
                                    EnableFingerCheckBox.Visibility = Visibility.Visible;
                                    EnableFingerCheckBox.IsChecked = de.Value;
                                }
                                else
                                {
                                    // When fingerprint is disabled, the check box is hidden and
                                    // its IsChecked state is left unchanged.
                                    EnableFingerCheckBox.Visibility = Visibility.Collapsed;
                                }
                            }
                            break;
                        case IdentificationType.Face:
                            {
                                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
                                {
                                    EnableFaceCheckBox.Visibility = Visibility.Visible;
                                    EnableFaceCheckBox.IsChecked = de.Value;
                                }
                                else
                                {
                                    // A hidden face check box also keeps its previous checked
                                    // state.
                                    EnableFaceCheckBox.Visibility = Visibility.Collapsed;
                                }
                            }
                            break;
                    }
                }
                // This is cleared last, after every control has been filled, so the panel starts
                // out marked unchanged. When an exception occurs this line is skipped and the flag
                // keeps its earlier value.
                DevicesSettingsChanged = false;
            }
            catch (Exception ex)
            {
                isError = true;
                // Parse errors and service failures are both caught here and logged under the
                // control-panel module. The controls already filled keep their new values.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            if (!isError)
            {
                // A successful load returns without any dialog.
                return;
            }
            // The error dialog is awaited outside the try block. Any exception it raises is not
            // caught in this handler.
            await ShowMessageBox(Module.Utility.Resources.Resources.Error,
                Module.Utility.Resources.Resources.ErrorOccurred);
        }
    }
}
