/*
 * Runs a licensing wizard in one window by keeping exactly one of five reusable panels inside
 * MainPanel and swapping it as panel events fire. The select panel comes first. Serial and dongle
 * choices show an input panel whose continue hands the matching method to the progress panel,
 * while a temporary choice starts progress at once. The progress panel reports success or failure.
 * The form moves that report onto the UI thread, records the outcome and shows the result panel,
 * which can either return to selection after clearing the session state or close the window.
 */
using LicenseManager.Panels;
using LicenseSession;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using Module.Utility.Resources;

namespace LicenseManager
{
	/// <summary>
	/// Interaction logic for LicenseActivationForm.xaml
	/// </summary>
	public partial class LicenseActivationForm : MetroWindow
	{
		/// <summary>
		/// Each panel is built once and re-added on every screen change, so anything a panel holds
		/// survives leaving and returning to it.
		/// </summary>
		private readonly ActivationProgressControl _pnlActivationProgress;
		private readonly DongleActivationControl _pnlDongleActivation;
		private readonly ResultsControl _pnlResult;
		private readonly SelectControl _pnlSelct;
		private readonly SerialNumberActivationControl _pnlSerials;

		/// <summary>
		/// Becomes true in ActComplete and false in ActFailed, and stays false until an activation
		/// finishes or the public setter is used.
		/// </summary>
		private bool _isRegistrationSuccessful;

		public LicenseActivationForm()
		{
			_pnlActivationProgress = new ActivationProgressControl();
			_pnlDongleActivation = new DongleActivationControl();
			_pnlResult = new ResultsControl();
			_pnlSelct = new SelectControl();
			_pnlSerials = new SerialNumberActivationControl();

			InitializeComponent();

			// Link to event
			_pnlSerials.OnContinuePressed += _pnlSerialsContinue;
			_pnlSerials.OnCancelPressed += _pnlSerialsCancel;

			// Link status event
			_pnlActivationProgress.OnLicensingError += new System.Action<SelectedLicensingMethod>(ActFailed);
			_pnlActivationProgress.OnLicensingSucceeded += new System.Action<SelectedLicensingMethod>(ActComplete);

			_pnlResult.OnPanelReturn += _pnlResult_OnPanelReturn;
			_pnlResult.OnPanelClose += _pnlResult_OnPanelClose;

			_pnlDongleActivation.OnCancelPressed += _pnlDongle_OnCancelPressed;
			_pnlDongleActivation.OnContinuePressed += _pnlDongleActivation_OnContinuePressed;

			_pnlSelct.OnActivationButtonPress += _pnlSlct_OnActivationButtonPress;
			_pnlSelct.OnCancelPress += _pnlSlct_OnCancelPress;

			// The selection panel is the first screen; no activation starts until the user picks a
			// method there.
			MainPanel.Children.Add(_pnlSelct);
		}

		/// <summary>
		/// Reads and writes LicenseSessionState directly; the form keeps no copy of the mode.
		/// </summary>
		public ActivationMode ActivationMode
		{
			get
			{
				return LicenseSessionState.GetActivationMode();
			}
			set
			{
				LicenseSessionState.SetActivationMode(value);
			}
		}

		public bool IsRegistrationSuccessful
		{
			get { return _isRegistrationSuccessful; }
			set { _isRegistrationSuccessful = value; }
		}

		private void _pnlDongleActivation_OnContinuePressed()
		{
			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlActivationProgress);
			_pnlActivationProgress.StartActivation(SelectedLicensingMethod.Dongle);
		}

		private void _pnlDongle_OnCancelPressed()
		{
			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlSelct);
		}

		private void _pnlResult_OnPanelClose()
		{
			Close();
		}

		private void _pnlResult_OnPanelReturn()
		{
			// Resets LicenseSessionState before going back to selection, so the next attempt does
			// not begin from the previous run's session.
			LicenseSessionState.ClearSession();
			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlSelct);
		}

		private void ActComplete(SelectedLicensingMethod e)
		{
			// When raised off the UI thread, the same call is re-sent synchronously through
			// Dispatcher.Invoke and this invocation returns, because the panels may only be
			// touched on the UI thread.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new System.Action<SelectedLicensingMethod>(ActComplete), e);
				return;
			}

			// For a method value matching none of these checks, no message is set but the result
			// panel is still shown.
			if (e == SelectedLicensingMethod.Dongle)
			{
				_pnlResult.DisplayMessage(Module.Utility.Resources.Resources.DongleLicensingSucceeded);
			}
			if (e == SelectedLicensingMethod.SerialOrLicense)
			{
				// The session's activation code count fills the placeholder; with 3 codes stored,
				// the message carries 3.
				string productList = string.Format(Module.Utility.Resources.Resources.DongleLicensingSucceededAndFoundCount, LicenseSessionState.ActivationCodes.Count);
				_pnlResult.DisplayMessage(productList);
			}
			if (e == SelectedLicensingMethod.Temporary)
			{
				_pnlResult.DisplayMessage(Module.Utility.Resources.Resources.TrialActivated + Strings.Lookup.Get(3746));
			}
			_isRegistrationSuccessful = true;
			_pnlResult.Init(true, e);

			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlResult);
		}

		private void ActFailed(SelectedLicensingMethod e)
		{
			// Same thread hand-off as ActComplete: a call from a worker thread is replayed on the
			// UI thread.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new System.Action<SelectedLicensingMethod>(ActFailed), e);
				return;
			}
			if (e == SelectedLicensingMethod.Dongle)
			{
				_pnlResult.DisplayMessage(Module.Utility.Resources.Resources.LicenseFailedDongle);
			}
			if (e == SelectedLicensingMethod.SerialOrLicense)
			{
				_pnlResult.DisplayMessage(Module.Utility.Resources.Resources.LicenseFailedSerialOrLic);
			}
			if (e == SelectedLicensingMethod.Temporary)
			{
				_pnlResult.DisplayMessage(Module.Utility.Resources.Resources.TrialActivationFailed);
			}
			// A failure overwrites an earlier success, so the flag always reflects the latest
			// finished attempt.
			_isRegistrationSuccessful = false;
			_pnlResult.Init(false, e);

			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlResult);
		}

		private void _pnlSlct_OnCancelPress()
		{
			Close();
		}

		private void _pnlSerialsCancel()
		{
			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlSelct);
		}

		private void _pnlSerialsContinue()
		{
			MainPanel.Children.Clear();
			MainPanel.Children.Add(_pnlActivationProgress);
			_pnlActivationProgress.StartActivation(SelectedLicensingMethod.SerialOrLicense);
		}

		/// <summary>
		/// Temporary activation needs no user input, so it goes straight to progress. Any value not
		/// listed here leaves the select panel on screen.
		/// </summary>
		private void _pnlSlct_OnActivationButtonPress(SelectedLicensingMethod e)
		{
			switch (e)
			{
				case SelectedLicensingMethod.SerialOrLicense:
					MainPanel.Children.Clear();
					MainPanel.Children.Add(_pnlSerials);
					break;

				case SelectedLicensingMethod.Dongle:
					MainPanel.Children.Clear();
					MainPanel.Children.Add(_pnlDongleActivation);
					break;

				case SelectedLicensingMethod.Temporary:
					MainPanel.Children.Clear();
					MainPanel.Children.Add(_pnlActivationProgress);
					_pnlActivationProgress.StartActivation(SelectedLicensingMethod.Temporary);
					break;
			}
		}
	}
}
