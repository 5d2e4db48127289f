using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.VisualBasic.ApplicationServices;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using Neurotec.Devices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Primitives;
using UtilityResources = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : System.Windows.Controls.UserControl
    {
        // Repeats _isLoading of SettingsPanel.xaml.cs: kept out of the build.
#if false
        private bool _isLoading;
#endif
        // Repeats the constructor of SettingsPanel.xaml.cs (the fuller copy): kept out of the build; SettingsPanel.xaml wires KeyDown to HandleKeyDown.
#if false
        public SettingsPanel()
        {
            InitializeComponent();
            Loaded+=SettingsPanel_Loaded;
            this.KeyDown+=new KeyEventHandler(HandleKeyDown);
        }
#endif
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows Alt+F4 while focus is inside this panel, so the window is not closed from
            // the settings screen.
            if(e.Key==Key.System&&e.SystemKey==Key.F4)
                e.Handled=true;
        }

        /// <summary>
        /// Initializes the HID simulator logger each time the panel is loaded; Loaded can fire
        /// again when the control is re-attached to the visual tree.
        /// </summary>
        private async void SettingsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            NLogger.InitializeHhidsimLogger();
        }

        private async void LanguagesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Set while SettingControl_SystemLanguageIsAvailable restores the saved language,
                // so that programmatic selection does not save again or offer a restart.
                if (!_isLoading)
                {
                    // SelectedValue is assumed non-null here; a null selection throws, which lands
                    // in the catch and shows the error box.
                    Properties.Settings.Default.GuiLanguage=LanguagesComboBox.SelectedValue.ToString();
                    Properties.Settings.Default.Save();
                    Properties.Settings.Default.Reload();
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Application language changed to "+LanguagesComboBox.SelectedValue );
                    
                    MetroDialogSettings settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText=UtilityResources.Yes,
                        NegativeButtonText=UtilityResources.No,
                        MaximumBodyHeight=60
                    };
                    var result = await
                    DialogManager.ShowMessageAsync(TreeHelper.TryFindParent<MetroWindow>(this),UtilityResources.NCheckBioAttendance,$"{UtilityResources.ApplicationLanguageChanged} \n {UtilityResources.DoYouWantTo} {UtilityResources.RestartApplication} ?", MessageDialogStyle.AffirmativeAndNegative, settings);
                    // Any result other than an explicit No restarts, including a dialog dismissed
                    // without choosing.
                    if (result!= MessageDialogResult.Negative)
                    {
                        // The new instance is started before shutting down this one, so the
                        // setting saved above is read at its startup.
                        Process.Start(System.Windows.Application.ResourceAssembly.Location);
                        System.Windows.Application.Current.Shutdown();
                        // Shutdown is requested asynchronously through the dispatcher, so this log
                        // line still runs before the process exits.
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Application restarted ");
                    }
                }
            }
            catch (Exception ee)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ee);
                await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
            }
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                var settings=new List<DbSetting>();
                var IdentificationDevicesAlwaysOn=new DbSetting
                {
                    CustomerId=Properties.Settings.Default.CustomerId,
                    SettingsKey=SettingsEnum.DEVICESALWAYSON.ToString(),
                    SettingsValue=(DevicesAlwaysOnRadioButton.IsChecked==true).ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(IdentificationDevicesAlwaysOn);
                // The timeout and period rows are sent only when devices are not always on;
                // otherwise the service receives just the always-on flag.
                if (DevicesAlwaysOnRadioButton.IsChecked!=true)
                {
                    var IdentificationSignalTimeOut=new DbSetting
                    {
                        CustomerId=Properties.Settings.Default.CustomerId,
                        SettingsKey=SettingsEnum.DEVICESSUTDOWNTIME.ToString(),
                        SettingsValue=TimeOutNumericControl.Value.ToString(),
                        LastUpdatedDate=DateTime.Now
                    };
                    settings.Add(IdentificationSignalTimeOut);
                    var IdentificationDevicesOnByPeriod=new DbSetting
                    {
                        CustomerId=Properties.Settings.Default.CustomerId,
                        SettingsKey=SettingsEnum.DEVICESONFORPERIOD.ToString(),
                        SettingsValue=(DeivesOnPeriodCheckBox.IsChecked==true).ToString(),
                        LastUpdatedDate=DateTime.Now
                    };
                    settings.Add(IdentificationDevicesOnByPeriod);
                    // From and To are written only when the period checkbox is ticked, so an
                    // unticked period leaves any earlier stored range untouched on the service
                    // side.
                    if (DeivesOnPeriodCheckBox.IsChecked==true)
                    {
                        var IdentificationDevicesOnPeriodFrom=new DbSetting
                        {
                            CustomerId=Properties.Settings.Default.CustomerId,
                            SettingsKey=SettingsEnum.DEVICESONFROMPERIOD.ToString(),
                            SettingsValue=DevicesOnFromTimeCtrl.Value.ToString(),
                            LastUpdatedDate=DateTime.Now
                        };
                        settings.Add(IdentificationDevicesOnPeriodFrom);
                        var IdentificationDevicesOnPeriodTo=new DbSetting
                        {
                            CustomerId=Properties.Settings.Default.CustomerId,
                            SettingsKey=SettingsEnum.DEVICESONTOPERIOD.ToString(),
                            SettingsValue=DevicesOnToTimeCtrl.Value.ToString(),
                            LastUpdatedDate=DateTime.Now
                        };
                        settings.Add(IdentificationDevicesOnPeriodTo);
                    }
                }
                var ClientAutoConnection=new DbSetting
                    {
                        CustomerId=Properties.Settings.Default.CustomerId,
                        SettingsKey=SettingsEnum.DEVICEAUTOCONNECT.ToString(),
                        SettingsValue=(AutoConnectClientCheckBox.IsChecked==true).ToString(),
                        LastUpdatedDate=DateTime.Now
                    };
                settings.Add(ClientAutoConnection);

                // These keys are composed at run time from the identification type name, not taken
                // from SettingsEnum, so renaming a Face or Finger enum member changes the stored
                // key.
                var FaceAutoConnect=new DbSetting
                {
                    CustomerId =Properties.Settings.Default.CustomerId,
                    SettingsKey=String.Format("DEVICEAUTOCONNECT{0}",IdentificationType.Face.ToString()),
                    SettingsValue=(EnableFaceCheckBox.IsChecked??false).ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(FaceAutoConnect);
                var FingerAutoConnect=new DbSetting
                {
                    CustomerId=Properties.Settings.Default.CustomerId,
                    SettingsKey=String.Format("DEVICEAUTOCONNECT{0}",IdentificationType.Fp.ToString()),
                    SettingsValue=(EnableFingerCheckBox.IsChecked??false).ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(FingerAutoConnect);
                var SiteNews=new DbSetting
                { CustomerId =Properties.Settings.Default.CustomerId,
                    SettingsKey=SettingsEnum.SHOWDEVICENEWS.ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                // DeviceNewsEnable is always sent, but the URL is sent only when news is enabled,
                // so disabling news keeps the last saved URL.
                if(ShowDeviceNewsCheckBox.IsChecked==true)
                {
                    SiteNews.SettingsValue="True";
                    settings.Add(SiteNews);
                    var SiteNewsUrlSetting=new DbSetting
                    {
                        CustomerId=Properties.Settings.Default.CustomerId,
                        SettingsKey=SettingsEnum.DEVICENEWS.ToString(),
                        SettingsValue=DeviceNewsTextBox.Text,
                        LastUpdatedDate=DateTime.Now
                    };
                    settings.Add(SiteNewsUrlSetting);
                }
                else
                {
                    SiteNews.SettingsValue="False";
                    settings.Add(SiteNews);
                }
               // AllowFirstIn takes precedence over AllowLastIn; with neither checked, "None" is
               // stored for ChoiceFirstIn.
               InOutActionEnum inOutAction=InOutActionEnum.AllowMultiple;
                String allowFirstIn=inOutAction.ToString();
                if (AllowFirstIn.IsChecked==true)
                {
                    inOutAction=InOutActionEnum.AllowfirstIn;
                    allowFirstIn=inOutAction.ToString();
                }
                else if (AllowLastIn.IsChecked==true)
                {
                    inOutAction= InOutActionEnum.AllowLastIn;
                    allowFirstIn=inOutAction.ToString();
                }
                var AllowFistIn=new DbSetting()
                {
                    CustomerId=Properties.Settings.Default.CustomerId,
                    SettingsKey=SettingsEnum.CHECKINONLYACTION.ToString(),
                    SettingsValue=allowFirstIn.ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(AllowFistIn);
                // The same local is reused for the out choice, so it is reset to None first;
                // without the reset, an IN or OUT from the block above would carry over.
                inOutAction=InOutActionEnum.AllowMultiple;
                String allowFirstOut=inOutAction.ToString();
                if (AllowFirstOut.IsChecked==true)
                {
                    inOutAction=InOutActionEnum.AllowfirstOut;
                    allowFirstOut=inOutAction.ToString();
                }
                else if (AllowLastOut.IsChecked==true)
                {
                    inOutAction=InOutActionEnum.AllowLastOut;
                    allowFirstOut=inOutAction.ToString();
                }
                var AllowFistOut=new DbSetting()
                {
                    CustomerId=Properties.Settings.Default.CustomerId,
                    SettingsKey=SettingsEnum.CHECKOUTONLYACTION.ToString(),
                    SettingsValue=allowFirstOut.ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(AllowFistOut);
                // Any state other than StrictShiftRadioButton checked is saved as ByTime.
                var ShiftSelctionType=ShiftSelectionEnum.Current.ToString();
                    if(StrictShiftRadioButton.IsChecked==true)
                {
                    ShiftSelctionType=ShiftSelectionEnum.Strict.ToString();
                }
                var ShiftSelctionSettingType=new DbSetting()
                {
                    CustomerId=Properties.Settings.Default.CustomerId,
                    SettingsKey=SettingsEnum.SHIFTSELECTION.ToString(),
                    SettingsValue=ShiftSelctionType.ToString(),
                    LastUpdatedDate=DateTime.Now
                };
                settings.Add(ShiftSelctionSettingType);
                // The list always holds at least the always-on, auto-connect, news, in/out and
                // shift rows here, so this check never skips the call.
                if (settings.Count > 0)
                {
                    // The call runs on the UI thread and blocks it until the service replies; a
                    // fault thrown by the call is logged below without any message to the user.
                    if ( ServiceManager.AdministratorService.SetSettings(settings).Code == ReturnCode.Ok)
                    {
                        await ShowMessageBox(UtilityResources.NCheckBioAttendance, UtilityResources.SuccessfullySaved);
                    }
                    else
                    {
                        await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
                    }
                }
                // Reached after a failed save as well, so the flag is cleared whether or not the
                // service accepted the settings.
                DevicesSettingsChanged=false;

            }
            catch (Exception ee)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ee);
            }


        }
        private async void USBHIDDevDetoectorButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A new detector dialog is created per click; its CloseDialog event is the only
                // path wired here for hiding it.
                HidDeviceDetector hidDeviceDetector=new HidDeviceDetector();
                hidDeviceDetector.CloseDialog+=new EventHandler<RoutedEventArgs>(CloseUsbDetectorDialog);

                await DialogManager.ShowMetroDialogAsync(TreeHelper.TryFindParent<MetroWindow>(this), hidDeviceDetector);

                // Keeps this handler pending until the dialog leaves the visual tree, so
                // exceptions during its lifetime are logged here.
                await hidDeviceDetector.WaitUntilUnloadedAsync();
            }
            catch (Exception ee)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ee);
            }
        }
        private async void CloseUsbDetectorDialog(object sender, EventArgs e)
        {
            try
            {
                // The sender must be the dialog itself; any other sender makes the cast throw,
                // which is logged.
                await DialogManager.HideMetroDialogAsync(TreeHelper.TryFindParent<MetroWindow>(this),(BaseMetroDialog)sender);
            }
            catch (Exception ee)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ee);
            }
        }


        public async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText=UtilityResources.OK,
                MaximumBodyHeight=60
            };
            // When the panel is not hosted in a MetroWindow, no message is shown and the call
            // completes silently.
            MetroWindow mm=TreeHelper.TryFindParent<MetroWindow>(this);
            if (mm != null)
                await
                DialogManager.ShowMessageAsync(mm, title, message, MessageDialogStyle.Affirmative, mySettings);
        }

        private void EnableClientCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            
        }




        private void DevicesAlwaysOnRadioButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void DevicesAlwaysOnRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// When the always-on option becomes disabled, selection moves to the off option so that a
        /// hidden always-on choice is not saved.
        /// </summary>
        private void DevicesAlwaysOnRadioButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Convert.ToBoolean(e.NewValue)==false)
            {
                DevicesAlwaysOnRadioButton.IsChecked=false;
                DevicesOffRadioButton.IsChecked=true;
            }
        }

        private void TimeOutNumericControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks typing a decimal point or minus sign, keeping the timeout a non-negative
            // whole number from the keyboard.
            if(e.Key==Key.Decimal || e.Key==Key.Subtract)
            {
                e.Handled=true;
            }
        }

        private void SettingControl_SystemLanguageIsAvailable(object sender, RoutedEventArgs e)
        {
            // Guards the assignment so LanguagesComboBox_SelectionChanged treats it as loading
            // rather than as a user change.
            _isLoading=true;
            LanguagesComboBox.SelectedValue=Properties.Settings.Default.GuiLanguage;
            _isLoading=false;

        }

        private async void AddSurprisBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void IdentificationLimitResultCheckbox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        
        private void IdentificationLimitPeriodVisablity(object sender, RoutedEventArgs e)
        {
        }

        // Repeats AutoConnectClientCheckBox_Click of SettingsPanel.ControlHandlers (the copy that marks the change): kept out of the build.
#if false
        private void AutoConnectClientCheckBox_Click(object sender, RoutedEventArgs e)
        {
        }
#endif

        // No dialog raises this: the Admin tab changes the password in place, without a dialog.
        private async void CloseChangePasswordDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                await DialogManager.HideMetroDialogAsync(TreeHelper.TryFindParent<MetroWindow>(this), (BaseMetroDialog)sender);
            }
            catch (Exception ee)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ee);
            }
        }

        private void SiteNews_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void UploadQueueButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void InternalSettingsChanged(object sender, RoutedEventArgs e)
        {
        }
    }
}
