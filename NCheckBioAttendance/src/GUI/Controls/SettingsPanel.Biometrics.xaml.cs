using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using Neurotec.Biometrics;
using NCheckBioAttendance.Properties;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using Xceed.Wpf.Toolkit;
using UtilityResources = Module.Utility.Resources.Resources;
using Settings = NCheckBioAttendance.Properties.Settings;
namespace NCheckBioAttendance.GUI.Controls
{
	public partial class SettingsPanel : UserControl
	{
		/// <summary>
		/// Each Load* helper is async void and is not awaited, so its error dialog is raised on its
		/// own; a failure in one setting does not stop the others from loading or reach this catch.
		/// </summary>
		private async void LoadSettings()
		{
			bool hasError = false;
			try
			{
				LoadFarSetting();
				LoadFaceTemplateSizeSetting();
				LoadEnrollFarSetting();
				LoadConfidenceSetting();
				// The threshold loaders (SettingsPanel.LoadAndValidate) are out of the build; the
				// quality thresholds OnApply saves load through those of SettingsPanel.MiscAndLevels.
#if false
				LoadFaceThresholds();
				LoadFingerThresholds();
				LoadIrisThresholds();
#endif
				LoadFQSetting();
				LoadFPSetting();
				LoadIrisSetting();
				LoadLivenessSettings();
				// The handlers are attached only after all values are loaded, so filling the
				// controls from stored settings does not raise change events as if the user had
				// edited them.
				ComboBoxLivenessMode.SelectionChanged += ComboBoxLivenessMode_SelectionChanged;
				LivenessThershold.ValueChanged += LivenessThershold_ValueChanged;
				CustomEnrollFarUpDown.ValueChanged += CustomEnrollFarUpDown_OnValueChanged;
			}
			catch (Exception ex)
			{
				hasError = true;
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
			if (hasError)
			{
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}
		private async void LoadFaceTemplateSizeSetting()
		{
			bool hasError = false;
			try
			{
				IAdministratorService service = ServiceManager.AdministratorService;
				string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
				// The "-1" and empty arguments are passed the same way in every settings lookup on
				// this page; only the key changes.
				NCheckServiceReturnValue<IList<DbSetting>> result = service.GetSettingByKeys(customerId, "-1", string.Empty, SettingsEnum.FACETEMPLATESIZE.ToString());
				if (result.Code == ReturnCode.Ok && result.ReturnValue != null && result.ReturnValue.Count > 0)
				{
					NTemplateSize templateSize = NTemplateSize.Medium;
					// Any stored value other than "Large", in any letter case, is treated as
					// Medium.
					if (result.ReturnValue[0].SettingsValue.Equals("Large", StringComparison.InvariantCultureIgnoreCase))
					{
						templateSize = NTemplateSize.Large;
					}
					switch (templateSize)
					{
						case NTemplateSize.Medium:
							MediumFaceTemplateSizeRadioButton.IsChecked = true;
							break;
						case NTemplateSize.Large:
							LargeFaceTemplateSizeRadioButton.IsChecked = true;
							break;
					}
				}
				else
				{
					MediumFaceTemplateSizeRadioButton.IsChecked = true;
				}
			}
			catch (Exception ex)
			{
				// On failure Medium is checked as well, so one size option is always selected.
				MediumFaceTemplateSizeRadioButton.IsChecked = true;
				hasError = true;
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
			if (hasError)
			{
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}
		private async void OnApply()
		{
			try
			{
				List<DbSetting> settings = new List<DbSetting>();
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.LIVENESSMODE.ToString(),
					SettingsValue = ComboBoxLivenessMode.SelectedIndex.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// An empty up-down saves 60, the same value LoadLivenessSettings assumes when no
				// threshold is stored.
				int livenessThreshold = LivenessThershold.Value ?? 60;
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.LIVENESSTHRESHOULD.ToString(),
					SettingsValue = livenessThreshold.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// Saved as the enum name, such as "Medium" or "Large"; the loader compares against
				// "Large" without case, and any other text loads as Medium.
				NTemplateSize templateSize = NTemplateSize.Medium;
				if (LargeFaceTemplateSizeRadioButton.IsChecked == true)
				{
					templateSize = NTemplateSize.Large;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.FACETEMPLATESIZE.ToString(),
					SettingsValue = templateSize.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// The recognition presets map to 48, 60 and 72, the same values LoadFarSetting
				// recognises. Any other stored value is shown as custom, and with no button
				// checked this falls back to 48.
				int recognitionFar = 48;
				if (HighFarRadioButton.IsChecked == true)
				{
					recognitionFar = 60;
				}
				else if (HighestFarRadioButton.IsChecked == true)
				{
					recognitionFar = 72;
				}
				else if (CustomRecognitionFarRadioButton.IsChecked == true)
				{
					// Value is a nullable int; an empty up-down throws here and the outer catch
					// logs it and shows the error dialog, so nothing is saved.
					recognitionFar = CustomRecognitionFarUpDown.Value.Value;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.FAR.ToString(),
					SettingsValue = recognitionFar.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// Unlike recognition, the enrollment fallback is the custom up-down, so with no
				// preset checked an empty custom value throws.
				int enrollmentFar;
				if (DefaultEnrollFarRadioButton.IsChecked == true)
				{
					enrollmentFar = 48;
				}
				else if (MidEnrollFarRadioButton.IsChecked == true)
				{
					enrollmentFar = 60;
				}
				else if (HighEnrollFarRadioButton.IsChecked == true)
				{
					enrollmentFar = 72;
				}
				else
				{
					enrollmentFar = CustomEnrollFarUpDown.Value.Value;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.ENROLLMENTFAR.ToString(),
					SettingsValue = enrollmentFar.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// 40 is used when no face quality button is checked.
				int faceQuality = 40;
				if (LowFqRadioButton.IsChecked == true)
				{
					faceQuality = 30;
				}
				else if (ModerateFqRadioButton.IsChecked == true)
				{
					faceQuality = 50;
				}
				else if (HighfqRadioButton.IsChecked == true)
				{
					faceQuality = 60;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.FACETHRESHOULD.ToString(),
					SettingsValue = faceQuality.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// Unlike the other groups, the default radio button maps to 40 and 50 is only the
				// fallback when nothing is checked.
				int faceConfidence = 50;
				if (DefaultFaceConfidenceRadioButton.IsChecked == true)
				{
					faceConfidence = 40;
				}
				else if (HighFaceConfidenceRadioButton.IsChecked == true)
				{
					faceConfidence = 60;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.FACECONFIDENCE.ToString(),
					SettingsValue = faceConfidence.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				int fingerQuality = 50;
				if (ModerateFpRadioButton.IsChecked == true)
				{
					fingerQuality = 70;
				}
				else if (HighfpRadioButton.IsChecked == true)
				{
					fingerQuality = 80;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.FINGERTHRESHOULD.ToString(),
					SettingsValue = fingerQuality.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				int irisQuality = 50;
				if (ModerateIrisRadioButton.IsChecked == true)
				{
					irisQuality = 70;
				}
				else if (HighIrisRadioButton.IsChecked == true)
				{
					irisQuality = 80;
				}
				settings.Add(new DbSetting
				{
					CustomerId = Settings.Default.CustomerId,
					SettingsKey = SettingsEnum.IRISTHRESHOULD.ToString(),
					SettingsValue = irisQuality.ToString(),
					LastUpdatedDate = DateTime.Now
				});
				// All settings are sent in one call; a failure shows a single error dialog for the
				// whole list.
				if (ServiceManager.AdministratorService.SetSettings(settings).Code == ReturnCode.Ok)
				{
					AdvacnedValueChanged = false;
					await ShowMessageBox(UtilityResources.NCheckBioAttendance, UtilityResources.SuccessfullySaved);
				}
				else
				{
					await ShowMessageBox(UtilityResources.Exception, UtilityResources.ErrorOccurred);
					// The changed flag is cleared even when the save fails.
					AdvacnedValueChanged = false;
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}
		private async void LoadFarSetting()
		{
			bool hasError = false;
			try
			{
				IAdministratorService service = ServiceManager.AdministratorService;
				string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
				NCheckServiceReturnValue<IList<DbSetting>> result = service.GetSettingByKeys(customerId, "-1", string.Empty, SettingsEnum.FAR.ToString());
				int far = 48;
				if (result.Code == ReturnCode.Ok && result.ReturnValue != null && result.ReturnValue.Count > 0)
				{
					// A stored value that is not an integer throws here; the catch then shows the
					// error dialog and no radio button is checked.
					far = int.Parse(result.ReturnValue[0].SettingsValue);
				}
				if (far == 72)
				{
					HighestFarRadioButton.IsChecked = true;
				}
				else if (far == 60)
				{
					HighFarRadioButton.IsChecked = true;
				}
				else if (far == 48)
				{
					DefaultFarRadioButton.IsChecked = true;
				}
				else
				{
					CustomRecognitionFarRadioButton.IsChecked = true;
				}
				// The up-down always receives the loaded value, so with a preset such as 60 it
				// shows 60 if the user switches to custom.
				CustomRecognitionFarUpDown.Value = far;
			}
			catch (Exception ex)
			{
				hasError = true;
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
			if (hasError)
			{
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}
		private async void LoadLivenessSettings()
		{
			bool hasError = false;
			LivenessMode livenessMode = LivenessMode.None;
			try
			{
				IAdministratorService service = ServiceManager.AdministratorService;
				string customerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
				NCheckServiceReturnValue<IList<DbSetting>> modeResult = service.GetSettingByKeys(customerId, "-1", string.Empty, SettingsEnum.LIVENESSMODE.ToString());
				if (modeResult.Code == ReturnCode.Ok && modeResult.ReturnValue != null && modeResult.ReturnValue.Count > 0)
				{
					// The stored value is parsed by enum name or number, and the combo box index
					// is taken as the same number below, so the combo items must stay in
					// LivenessMode order. OnApply saves the index, which round-trips through this
					// parse.
					livenessMode = (LivenessMode)Enum.Parse(typeof(LivenessMode), modeResult.ReturnValue[0].SettingsValue);
					// With mode None the threshold is not read, and the up-down keeps whatever
					// value it already had.
					if (livenessMode != LivenessMode.None)
					{
						IAdministratorService thresholdService = ServiceManager.AdministratorService;
						string thresholdCustomerId = Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture);
						NCheckServiceReturnValue<IList<DbSetting>> thresholdResult = thresholdService.GetSettingByKeys(thresholdCustomerId, "-1", string.Empty, SettingsEnum.LIVENESSTHRESHOULD.ToString());
						if (thresholdResult.Code == ReturnCode.Ok && thresholdResult.ReturnValue != null && thresholdResult.ReturnValue.Count > 0)
						{
							LivenessThershold.Value = int.Parse(thresholdResult.ReturnValue[0].SettingsValue);
						}
						else
						{
							LivenessThershold.Value = 60;
						}
					}
				}
				ComboBoxLivenessMode.SelectedIndex = (int)livenessMode;
				// The handler is called directly because the event is not yet attached while
				// settings load; this applies the liveness mode to the dependent controls once.
				ComboBoxLivenessMode_SelectionChanged(null, null);
			}
			catch (Exception ex)
			{
				hasError = true;
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
			if (hasError)
			{
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}
	}
}
