/*
 * A WPF panel that collects either serial numbers or license file paths, depending on a radio
 * button, and writes them into the shared LicenseSessionState. Serials can be typed one at a time
 * or loaded from text files, and license files are picked with a file dialog. Each list rejects
 * duplicates. The radio handler enables only the group box that matches the chosen option.
 * Continue validates the input, copies the active list into the session state, records which mode
 * was used, and then raises OnContinuePressed.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using LicenseSession;
using Microsoft.Win32;
using UtilityResources = Module.Utility.Resources.Resources;

namespace LicenseManager.Panels
{
    /// <summary>
    /// Interaction logic for SerialNumberActivationControl.xaml
    /// </summary>
    public partial class SerialNumberActivationControl : UserControl
	{
		public event ButtonPressedEventHandler OnContinuePressed;

		public event ButtonPressedEventHandler OnCancelPressed;

		public SerialNumberActivationControl()
		{
			InitializeComponent();
			// Serial mode is the default, so validation and Continue start out working on the
			// serial list.
			this.rdbSerial.IsChecked = true;
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(this.txtSerialNumber.Text))
			{
				// The typed text is compared exactly and untrimmed, unlike the file import, which
				// trims each line.
				if (!this.lstSerialNumbers.Items.Contains(this.txtSerialNumber.Text))
				{
					this.lstSerialNumbers.Items.Add(this.txtSerialNumber.Text);
					this.txtSerialNumber.Text = string.Empty;
					this.txtSerialNumber.Focus();
				}
				else
				{
					global::System.Windows.MessageBox.Show(UtilityResources.SerialAlreadyExist, UtilityResources.ErrorInsertingSerial, MessageBoxButton.OK, MessageBoxImage.Hand);
					this.txtSerialNumber.Focus();
					// Selecting the duplicate text lets the user type over it at once.
					this.txtSerialNumber.SelectAll();
				}
			}
			else
			{
				this.txtSerialNumber.Focus();
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			if (this.lstSerialNumbers.SelectedItems.Count > 0)
			{
				// The count check keeps RemoveAt from receiving -1 when nothing is selected; only
				// the item at SelectedIndex is removed.
				this.lstSerialNumbers.Items.RemoveAt(this.lstSerialNumbers.SelectedIndex);
			}
		}

		private void btnAddLicenseFile_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "all files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == true)
			{
				foreach (object item in this.lstLicenseFiles.Items)
				{
					// Paths are compared case-sensitively, and picking a path already listed
					// leaves the list unchanged.
					if (openFileDialog.FileName.Equals((string)item))
					{
						return;
					}
				}
				this.lstLicenseFiles.Items.Add(openFileDialog.FileName);
			}
		}

		private void btnRemoveLicenseFile_Click(object sender, RoutedEventArgs e)
		{
			if (this.lstLicenseFiles.SelectedItems.Count > 0)
			{
				this.lstLicenseFiles.Items.RemoveAt(this.lstLicenseFiles.SelectedIndex);
			}
		}

		private bool HasValidInput()
		{
			// A serial still in the text box but never added is committed to the list here, so
			// pressing Continue without Add still counts it.
			if (this.rdbSerial.IsChecked.HasValue && this.rdbSerial.IsChecked.Value && !string.IsNullOrEmpty(this.txtSerialNumber.Text) && !this.lstSerialNumbers.Items.Contains(this.txtSerialNumber.Text))
			{
				this.lstSerialNumbers.Items.Add(this.txtSerialNumber.Text);
				this.txtSerialNumber.Text = string.Empty;
			}
			// IsChecked being null or false means file mode, which needs at least one file; serial
			// mode needs at least one serial.
			if (!this.rdbSerial.IsChecked.HasValue || !this.rdbSerial.IsChecked.Value)
			{
				return this.lstLicenseFiles.Items.Count > 0;
			}
			return this.lstSerialNumbers.Items.Count > 0;
		}

		private void btnContinue_Click(object sender, RoutedEventArgs e)
		{
			if (!this.HasValidInput())
			{
				global::System.Windows.MessageBox.Show(UtilityResources.EnterValidDetails, UtilityResources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			if (this.rdbSerial.IsChecked.HasValue && this.rdbSerial.IsChecked.Value)
			{
				foreach (object current in this.lstSerialNumbers.Items)
				{
					LicenseSessionState.SerialNumbers.Add(current.ToString());
				}
				// The flag is true for serial mode and false for file mode.
				LicenseSessionState.SetIsLicenseLoaded(true);
			}
			else
			{
				foreach (object current2 in this.lstLicenseFiles.Items)
				{
					LicenseSessionState.LicenseFiles.Add(current2.ToString());
				}
				LicenseSessionState.SetIsLicenseLoaded(false);
			}
			// This is raised only after the session state is filled, so a handler can read it.
			this.OnContinuePressed();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.OnCancelPressed();
		}

		private void rdbOption_Checked(object sender, RoutedEventArgs e)
		{
			if (this.rdbSerial.IsChecked.HasValue && this.rdbSerial.IsChecked.Value)
			{
				// Enabling only the matching group keeps input from going to the list that
				// Continue will ignore.
				this.gbLicense.IsEnabled = false;
				this.gbSerial.IsEnabled = true;
			}
			else
			{
				this.gbLicense.IsEnabled = true;
				this.gbSerial.IsEnabled = false;
			}
		}

		private void btnAddSerialFiles_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = string.Format("{0}|*.sn;*.txt|All Files (*.*)|*.*", UtilityResources.SerialNumberFiles);
			if (openFileDialog.ShowDialog() == true && !string.IsNullOrEmpty(openFileDialog.FileName))
			{
				string[] array = File.ReadAllLines(openFileDialog.FileName);
				foreach (string text in array)
				{
					// Lines of five characters or fewer, blank lines included, are skipped. The
					// length test uses the untrimmed line, so two spaces plus "abcd" (six
					// characters) passes and is stored as "abcd".
					if (text.Length > 5)
					{
						if (!this.lstSerialNumbers.Items.Contains(text.Trim()))
						{
							this.lstSerialNumbers.Items.Add(text.Trim());
						}
						else
						{
							// Each duplicate line shows its own message box, with the raw line
							// placed before the message text.
							global::System.Windows.MessageBox.Show(text + UtilityResources.SerialAlreadyExist, UtilityResources.ErrorInsertingSerial, MessageBoxButton.OK, MessageBoxImage.Hand);
						}
					}
				}
			}
		}
	}
}
