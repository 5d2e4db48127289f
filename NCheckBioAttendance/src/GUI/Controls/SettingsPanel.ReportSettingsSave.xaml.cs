/*
 * Gathers the report settings from the panel's controls into a list of DbSetting rows for the
 * configured customer and saves them in one call to the administrator service. The rule for a
 * missing work end time is always included. Start of month, start of week and start time of day
 * are added only when their controls hold a value. On success the pending-change flag and the save
 * button are cleared. Otherwise a message box is shown and both stay set so the user can retry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using Neurotec.Biometrics;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using Xceed.Wpf.Toolkit;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        /// <summary>
        /// Because the method is async void, callers cannot await it or catch its errors, so the
        /// try/catch below is what keeps an exception from escaping to the UI thread.
        /// </summary>
        private async void BtnSaveNotificationSettings()
        {
            try
            {
                List<DbSetting> settingList = new List<DbSetting>( );
                // Shift end is the default; it is replaced only when the ignore radio button is
                // explicitly checked.
                MissingWorkedEndTimeCalculationMehtod workedCalculationMehtod =
                    MissingWorkedEndTimeCalculationMehtod.UseShiftEnd;

                // IsChecked is a nullable bool, so an indeterminate (null) state counts as not
                // checked and keeps the default.
                if ( rdbIgnoreNotCheckedOut.IsChecked != null && rdbIgnoreNotCheckedOut.IsChecked.Value )
                {
                    workedCalculationMehtod = MissingWorkedEndTimeCalculationMehtod.Ignore;
                }

                var setting = new DbSetting
                {
                    CustomerId = Properties.Settings.Default.CustomerId,
                    SettingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString( ),
                    SettingsValue = workedCalculationMehtod.ToString( ),
                    LastUpdatedDate = DateTime.Now
                };
                settingList.Add( setting );

                if ( MonthStartComboBox.SelectedItem != null )
                {
                    // The cast expects the combo items to be KeyValuePair<int, string>; any other
                    // item type throws, and the catch block logs it. The month setting stores the
                    // pair's string Value, while the week setting below stores its int Key.
                    var selectedMonth = (KeyValuePair<int, string>) MonthStartComboBox.SelectedItem;
                    var setting1 = new DbSetting
                    {
                        CustomerId = NCheckBioAttendance.Properties.Settings.Default.CustomerId,
                        SettingsKey = SettingsEnum.STARTDAYOFMONTH.ToString( ),
                        SettingsValue = selectedMonth.Value.ToString( ),
                        LastUpdatedDate = DateTime.Now
                    };
                    settingList.Add( setting1 );
                }
                if ( weekStartComboBox.SelectedItem != null )
                {

                    var selectedWeek = (KeyValuePair<int, string>) weekStartComboBox.SelectedItem;
                    var setting2 = new DbSetting
                    {
                        CustomerId = NCheckBioAttendance.Properties.Settings.Default.CustomerId,
                        SettingsKey = SettingsEnum.STARTDAYOFWEEK.ToString( ),
                        SettingsValue = selectedWeek.Key.ToString( ),
                        LastUpdatedDate = DateTime.Now
                    };
                    settingList.Add( setting2 );
                }
                // A null value means no time was chosen, and the setting is then left out of the
                // save.
                DateTime? selectedtime = StartTimeCntrl.Value;
                if ( selectedtime != null )
                {
                    DateTime value = selectedtime.Value;
                    var setting4 = new DbSetting
                    {
                        CustomerId = NCheckBioAttendance.Properties.Settings.Default.CustomerId,
                        SettingsKey = SettingsEnum.STARTTIMEOFDAY.ToString( ),
                        SettingsValue = value.ToString( CultureInfo.InvariantCulture ),
                        LastUpdatedDate = DateTime.Now
                    };
                    settingList.Add( setting4 );
                }

                // All collected rows go in one call, and only ReturnCode.Ok counts as success.
                if ( ServiceManager.AdministratorService.SetSettings(settingList).Code == ReturnCode.Ok)
                {
                    ReportSettingsChanged = false;
                    btnReportSettings.IsEnabled = false;
                    return;
                }
                // The failure message is awaited before the flag and button are set back, so the
                // save stays available for another attempt.
                await
                    this.ShowMessageBox(
                        Module.Utility.Resources.Resources.NCheckBioAttendance,
                        Module.Utility.Resources.Resources.SaveSettingsFailed);

                ReportSettingsChanged = true;
                btnReportSettings.IsEnabled = true;

            }
            catch ( Exception e )
            {
                // Exceptions are only logged, so the user sees no message and the flag and button
                // keep their previous state.
                NLogger.GetLogger( ModuleName.ControlPanel ).LogException( e );
            }
        }
    }
}
