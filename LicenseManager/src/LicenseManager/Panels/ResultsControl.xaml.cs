/*
 * A WPF panel that shows the outcome of a licensing attempt and lets the user act on it. Init
 * reads the shared LicenseSessionState (activation codes, serial numbers, machine ids, license
 * files, last error) into the rich text box and sets which buttons are visible, depending on
 * whether activation succeeded. After a success, the activation codes can be saved as .lic files.
 * After a failure, the user can append a diagnostic report to the same text and save all of it as
 * a .txt file, or open the manual activation window. The return and close buttons raise events so
 * the hosting window can change panels.
 */
using LicenseSession;
using Microsoft.Win32;
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Util;
using Neurotec.Licensing;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LicenseManager.Panels
{
    /// <summary>
    /// Interaction logic for ResultsControl.xaml
    /// </summary>
    public partial class ResultsControl : UserControl
    {
        /// <summary>
        /// Raised directly by the close button with no arguments; the host decides what closing
        /// means.
        /// </summary>
        public event ResultsPanelEventHandler OnPanelClose;

        /// <summary>
        /// Raised by the return button before this control clears its text and message, so handlers
        /// still see the old content.
        /// </summary>
        public event ResultsPanelEventHandler OnPanelReturn;

        public ResultsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initilize a setup operation
        /// </summary>
        /// <param name="activationStatus"></param>
        /// <param name="method"></param>
        public void Init(bool activationStatus, SelectedLicensingMethod method)
        {

            try
            {
                // Clearing first keeps repeated Init calls from stacking reports; any exception
                // here is swallowed so the rest of the setup still runs.
                rtxResult.Document.Blocks.Clear();
            }
            catch (Exception) { }


            // The success branch hides every diagnostic and recovery control; only the codes and
            // the save button can come back into view below.
            if (activationStatus == true)
            {
                btnGenerateDiagnostic.Visibility = Visibility.Collapsed;
                btnSaveDiagnosticResult.Visibility = Visibility.Collapsed;
                btnReturn.Visibility = Visibility.Collapsed;
                btnManualActivation.Visibility = Visibility.Collapsed;
                rtxResult.Visibility = Visibility.Collapsed;
                pnlLicenceData.Visibility = Visibility.Collapsed;

                // Each activation code goes on its own line, and the text box, collapsed just
                // above, is shown again together with the save button.
                if (LicenseSessionState.ActivationCodes.Count > 0)
                {
                    foreach (string response in LicenseSessionState.ActivationCodes)
                    {
                        rtxResult.AppendText(response);
                        rtxResult.AppendText(Environment.NewLine);
                    }

                    rtxResult.Visibility = Visibility.Visible;
                    btnSaveLicenses.Visibility = Visibility.Visible;
                }
                else
                {
                    // With no codes to show, the message label is enlarged and centred across two
                    // grid rows so it fills the panel as the only content.
                    rtxResult.Visibility = Visibility.Collapsed;
                    pnlLicenceData.Visibility = Visibility.Collapsed;
                    Grid.SetRowSpan(lblMessage, 2);
                    lblMessage.TextAlignment = TextAlignment.Center;
                    lblMessage.HorizontalAlignment = HorizontalAlignment.Center;
                    lblMessage.VerticalAlignment = VerticalAlignment.Center;
                    lblMessage.FontSize = 18;
                    lblMessage.FontWeight = FontWeights.Bold;
                    btnSaveLicenses.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Manual activation is offered only when at least one machine id was generated,
                // since that window works from those ids.
                btnManualActivation.Visibility = LicenseSessionState.MachineIds.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                btnSaveLicenses.Visibility = Visibility.Collapsed;
                btnGenerateDiagnostic.Visibility = Visibility.Visible;
                // Write the current activation mode settings
                if (LicenseUtil.IsTrial())
                {
                    string trialTime = string.Empty;
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.Trial);
                    rtxResult.AppendText(Environment.NewLine);
                    // The trial time is filled in through the out argument; when the server gives
                    // none, an empty indented line is written.
                    LicenseUtil.GetTrialTime(out trialTime);
                    rtxResult.AppendText("  " + trialTime);
                    rtxResult.AppendText(Environment.NewLine);
                }
                else
                {
                    // The mode line is left open on purpose: each switch case finishes it with the
                    // mode name and a line break.
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NonTiralModeEnabled);
                    rtxResult.AppendText(Environment.NewLine);
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.Mode + " : ");
                    switch (method)
                    {
                        case SelectedLicensingMethod.Dongle:
                            rtxResult.AppendText(Module.Utility.Resources.Resources.DongleActivation + Environment.NewLine);
                            break;
                        case SelectedLicensingMethod.SerialOrLicense:
                            // A loaded license selects the token listing, with serial numbers and
                            // machine ids; otherwise the supplied license file paths are listed.
                            if (LicenseSessionState.GetIsLicenseLoaded())
                            {
                                rtxResult.AppendText(" 'Token'" + Environment.NewLine);
                                // Each list is introduced either by a "not found" line or by a
                                // header followed by one entry per line.
                                if (!(LicenseSessionState.SerialNumbers.Count > 0))
                                {
                                    rtxResult.AppendText("  No serial number found !" + Environment.NewLine);
                                }
                                else
                                {
                                    rtxResult.AppendText("  Serial numbers below : " + Environment.NewLine);
                                    foreach (string serialNo in LicenseSessionState.SerialNumbers)
                                    {
                                        rtxResult.AppendText(serialNo + Environment.NewLine);
                                    }
                                }
                                if (!(LicenseSessionState.MachineIds.Count > 0))
                                {
                                    rtxResult.AppendText("  No computer id found !" + Environment.NewLine);
                                }
                                else
                                {
                                    rtxResult.AppendText("  Computer Ids below : " + Environment.NewLine);
                                    foreach (string generatedId in LicenseSessionState.MachineIds)
                                    {
                                        rtxResult.AppendText(generatedId + Environment.NewLine);
                                    }
                                }
                            }
                            else
                            {
                                // The file list has no empty check, so an empty list leaves only
                                // the header.
                                rtxResult.AppendText(" 'License File'" + Environment.NewLine);
                                rtxResult.AppendText(" Supplied license files below : " + Environment.NewLine);
                                foreach (string file in LicenseSessionState.LicenseFiles)
                                {
                                    rtxResult.AppendText(file);
                                    rtxResult.AppendText(Environment.NewLine);
                                }
                            }
                            break;
                        case SelectedLicensingMethod.Temporary:
                            rtxResult.AppendText(" 'Temporary License'" + Environment.NewLine);
                            break;
                        // An unknown method just ends the open mode line, leaving the mode blank.
                        default:
                            rtxResult.AppendText(Environment.NewLine);
                            break;
                    }
                }
                rtxResult.AppendText(Environment.NewLine);
                if (!(LicenseSessionState.ActivationCodes.Count > 0))
                {
                    rtxResult.AppendText("- Electronic Identification Report(s) : " + Environment.NewLine);
                }
                // Any activation codes or responses follow the settings block one per line, the
                // same way as in the success branch.
                foreach (string response in LicenseSessionState.ActivationCodes)
                {
                    rtxResult.AppendText(response);
                    rtxResult.AppendText(Environment.NewLine);
                }
                // The session's last error, when present, is always the final line of the report.
                if (!string.IsNullOrEmpty(LicenseSessionState.GetLastError()))
                {
                    rtxResult.AppendText("- " + LicenseSessionState.GetLastError() + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Display message to user
        /// </summary>
        /// <param name="message"></param>
        public void DisplayMessage(string message)
        {
            // CheckAccess is false off the UI thread; BeginInvoke then queues this same method
            // with the message on the dispatcher and returns before the label changes.
            if (!this.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<string>(DisplayMessage), message);
            }
            else
                lblMessage.Text = message;
        }

        private void BtnReturn_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised first and the text and message are cleared afterwards, so the
            // next Init starts from an empty panel.
            OnPanelReturn();
            // Clear richtextbox
            rtxResult.Document.Blocks.Clear();

            // Clear lblMessage
            lblMessage.Text = string.Empty;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            OnPanelClose();
        }

        private void btnSaveLicenses_Click(object sender, RoutedEventArgs e)
        {
            // One dialog with the .lic filter is reused for every code in the loop below.
            var saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "License Files (*.lic)|*.lic|All Files (*.*)|*.*";

            // The dialog opens once per activation code and each code goes to its own file; with
            // three codes the user is asked three times, and cancelling skips only that code.
            foreach (string respond in LicenseSessionState.ActivationCodes)
            {   // Show save file dialog box

                bool? result = saveFileDialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    // Save document
                    string filename = saveFileDialog.FileName;

                    // The check is case sensitive, so "key" becomes "key.lic", "key.txt" becomes
                    // "key.txt.lic", and "KEY.LIC" also gets ".lic" added.
                    if (!filename.EndsWith(".lic"))
                        filename += ".lic";

                    // WriteAllText replaces any existing file at that path.
                    File.WriteAllText(filename, respond);
                }
            }
        }

        /// <summary>
        /// The diagnostic lines are appended under whatever Init wrote, not in place of it. Each
        /// probe has its own try block so one failure writes a fallback line and the rest still
        /// run; the outer catch writes the full exception text.
        /// </summary>
        private void btnGenerateDiagnostic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetIp makes a blocking web request on the UI thread, so the panel stops
                // responding until it returns or fails.
                rtxResult.AppendText("- " + Module.Utility.Resources.Resources.IPAddress + "           : " + GetIp() + Environment.NewLine);
                rtxResult.AppendText("- " + Util.GetOperatingSystemInfo() + Environment.NewLine + Module.Utility.Resources.Resources.ProgramLocation + "    : " + AppDomain.CurrentDomain.BaseDirectory + Environment.NewLine);
                // The three licensing service queries share one try: if any of them throws, the
                // remaining ones are skipped, while lines already appended stay in the report.
                try
                {
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.BinPath + "              : " + NLicensingService.GetBinPath() + Environment.NewLine);
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.IsTrialPg + "            : " + NLicensingService.IsTrial().ToString() + Environment.NewLine);
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.LicensingStatus + "    : " + NLicensingService.GetStatus() + Environment.NewLine);
                }
                catch (Exception)
                {
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.LicServiceNotInstalled + Environment.NewLine);
                }
                try
                {
                    string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    // GetFiles with a pattern searches only the top level of the program folder,
                    // not its subfolders.
                    string[] licFiles = Directory.GetFiles(currentDirectory, "*.lic");
                    if (licFiles != null && licFiles.Length != 0)
                    {
                        rtxResult.AppendText("- " + Module.Utility.Resources.Resources.FoundLicInsideFolder + "\n");
                        foreach (string item in licFiles)
                        {
                            rtxResult.AppendText(item + Environment.NewLine);
                        }
                    }
                    else
                    {
                        rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NoLicInFolder + Environment.NewLine);
                    }
                }
                catch (Exception)
                {
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NoLicInFolder + Environment.NewLine);
                }
                try
                {
                    // When the Activation subfolder is missing, GetFiles throws and the catch
                    // writes the same message as for an empty folder.
                    string currentDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation");
                    string[] licFiles = Directory.GetFiles(currentDirectory, "*.lic");
                    if (licFiles != null && licFiles.Length != 0)
                    {
                        rtxResult.AppendText(Module.Utility.Resources.Resources.FoundLicInsideActivationFolder + "\n");
                        foreach (string item in licFiles)
                        {
                            rtxResult.AppendText(item + Environment.NewLine);
                        }
                    }
                    else
                        rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NoLicInActFolder + Environment.NewLine);
                }
                catch (Exception)
                {
                    rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NoLicInActFolder + Environment.NewLine);
                }

                // An empty version string is replaced by the "not detected" text before it is
                // written.
                var netVersion = Util.GetNetVersionFromRegistry().ToString();

                if (string.IsNullOrEmpty(netVersion))
                {
                    netVersion = Module.Utility.Resources.Resources.NotDetected;
                }

                rtxResult.AppendText("- " + Module.Utility.Resources.Resources.NetVersions + " : " + netVersion + Environment.NewLine);
                rtxResult.AppendText("- " + Module.Utility.Resources.Resources.LogFile + "               : " + NLogger.LogFileLocation() + Environment.NewLine);

                // The save button is enabled only once the document has text, which by now
                // includes both the Init report and these diagnostics.
                var documentContent = new TextRange(rtxResult.Document.ContentStart, rtxResult.Document.ContentEnd).Text;

                if (!string.IsNullOrEmpty(documentContent))
                    btnSaveDiagnosticResult.IsEnabled = true;
            }
            catch (Exception ex)
            {
                rtxResult.AppendText(ex.ToString());
            }
        }

        private string GetIp()
        {
            try
            {
                string externalIP = new WebClient().DownloadString("http://checkip.dyndns.org/");
                // When the page holds no match, indexing the empty match collection throws, and
                // the catch returns the fallback text.
                externalIP = (new Regex(@"\d+\.\d+\.\d+\.\d+")).Matches(externalIP)[0].ToString();
                return externalIP;
            }
            catch (Exception)
            {
                return "The service cannot be acessed.";
            }
        }

        private void btnSaveDiagnosticResult_Click(object sender, RoutedEventArgs e)
        {
            // The whole document is read as plain text, so the saved file holds everything shown,
            // whether from Init or from the diagnostic button.
            var documentContent = new TextRange(rtxResult.Document.ContentStart, rtxResult.Document.ContentEnd).Text;

            if (documentContent.Length > 0)
            {
                // Configure save file dialog box

                var saveFileDialog = new SaveFileDialog();

                saveFileDialog.Filter = "Text Documents (*.txt)|*.txt|All Files (*.*)|*.*";

                // Show save file dialog box

                bool? result = saveFileDialog.ShowDialog();

                // Process save file dialog box results

                if (result == true)
                {
                    // Save document

                    string filename = saveFileDialog.FileName;

                    // The same case-sensitive suffix rule as for licenses: "report" becomes
                    // "report.txt".
                    if (!filename.EndsWith(".txt"))
                        filename += ".txt";

                    File.WriteAllText(filename, documentContent);
                    // The confirmation is shown only after WriteAllText returns; cancelling the
                    // dialog saves nothing and shows no message.
                    MessageBox.Show("Report saved.");
                }
            }
        }

        private void btnManualActivation_Click(object sender, RoutedEventArgs e)
        {
            SaveGeneratedIdWindow generateIdWindow = new SaveGeneratedIdWindow();
            // The window is given the session's machine ids, the same collection whose count
            // decided in Init whether this button was visible.
            generateIdWindow.GeneratedIds = LicenseSessionState.MachineIds;
            generateIdWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            generateIdWindow.Topmost = true;
            // ShowDialog is modal, so this handler does not return until the user closes the
            // window.
            generateIdWindow.ShowDialog();
        }
    }
}
