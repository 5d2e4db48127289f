/*
 * A WPF panel that lets the user pick a licensing method and reports the choice through events. On
 * construction it checks whether the product runs as a trial. In trial mode it hides the serial
 * and dongle buttons; otherwise it hides the trial button. It logs which mode applies. Each
 * activation button raises OnActivationButtonPress with its own SelectedLicensingMethod, and the
 * close button raises OnCancelPress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UtilityResources = Module.Utility.Resources.Resources;

namespace LicenseManager.Panels
{
    /// <summary>
    /// Interaction logic for SelectControl.xaml
    /// </summary>
    public partial class SelectControl : UserControl
	{
		public event Action<SelectedLicensingMethod> OnActivationButtonPress;

		public event Action OnCancelPress;

		public SelectControl()
		{
			InitializeComponent();
			if (NCheck.Core.Util.LicenseUtil.IsTrial())
			{
				this.btnSerialActivation.Visibility = Visibility.Collapsed;
				this.btnDongleActivation.Visibility = Visibility.Collapsed;
				Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.License).LogInfoMessage(UtilityResources.TiralModeEnabled);
			}
			else
			{
				this.btnTrialActivation.Visibility = Visibility.Collapsed;
				Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.License).LogInfoMessage(UtilityResources.NonTiralModeEnabled);
			}
		}

		public void PerfromTrialActivation()
		{
			// Null sender and args are passed because the handler ignores them, so code can
			// trigger the same Temporary selection the trial button raises.
			this.btnTrialActivation_Click(null, null);
		}

		private void btnSerialActivation_Click(object sender, RoutedEventArgs e)
		{
			this.OnActivationButtonPress(SelectedLicensingMethod.SerialOrLicense);
		}

		private void btnDongleActivation_Click(object sender, RoutedEventArgs e)
		{
			this.OnActivationButtonPress(SelectedLicensingMethod.Dongle);
		}

		private void btnTrialActivation_Click(object sender, RoutedEventArgs e)
		{
			this.OnActivationButtonPress(SelectedLicensingMethod.Temporary);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.OnCancelPress();
		}
	}
}
