/*
 * Shows the about dialog. The constructor fills in the version, the log folder and the website
 * links, then starts a background task. That task posts installation data, works out the license
 * status and the latest version, and passes them to OnInfoReceived, which re-enters itself on the
 * UI thread to update the labels. Click handlers open the license page, the log folder, the
 * Russian documentation folder, the website or a support mail, and either log or ignore failures.
 * Closing is signalled only through OnCloseDialog, which the host must subscribe to before the
 * close button is pressed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core;
using NCheck.Core.Util;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Util;

namespace NCheckBioAttendance.GUI.Forms
{
    public partial class AboutForm : CustomDialog
    {
        /// <summary>
        /// Built once in the constructor and reused by the log link handler, which checks that the
        /// folder exists before opening it.
        /// </summary>
        private readonly string _logFileLocation;

        /// <summary>
        /// Raised by the close button with null event args so the host can dismiss the dialog.
        /// </summary>
        public event EventHandler<RoutedEventArgs> OnCloseDialog;

        public AboutForm() {
            InitializeComponent();
            if ("NCheck".Equals("SmartFaceTrack", StringComparison.InvariantCultureIgnoreCase) ||
                "NCheck".Equals("VEGYA", StringComparison.InvariantCultureIgnoreCase)) {
                PoweredByTxt.Visibility = Visibility.Hidden;
            }
            else {
                PoweredByTxt.Visibility = Visibility.Visible;
            }
            var ownerUrl = Module.Utility.Resources.Resources.ProductOwnerWebsite;
            if (!ownerUrl.StartsWith("http://"))
            {
                ownerUrl = "http://"+ownerUrl;
            }

            var supportUrl = Module.Utility.Resources.Resources.ProductOwnerWebsite;
            if (!supportUrl.StartsWith("http://"))
            {
                supportUrl = "http://" + supportUrl;
            }

            HyperlinkOwner.NavigateUri = new Uri(ownerUrl);
            HyperlinkSupport.NavigateUri = new Uri(supportUrl);

            // Resolves to the common application data folder plus the configured temp folder, with
            // "Logs" appended below.
            var location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation);

            _logFileLocation = Path.Combine(location, "Logs");
            LogHyperlink.Inlines.Add(_logFileLocation);

            VersionLabel.Text = CoreVersion.GetVersion().ToString();

            // Trial builds keep the label's initial text until the background result arrives,
            // while other builds show a connecting message in the meantime.
            if (!LicenseUtil.IsTrial()) {
                LicenseLabel.Text = Module.Utility.Resources.Resources.ConnectingServer;
            }

            // Runs the network-bound work off the UI thread so the dialog opens without waiting;
            // the task is not awaited, so its result only arrives through OnInfoReceived.
            Task.Factory.StartNew(GetOnlineInfo);

            try {
                // The culture name must be exactly "ru", so "ru-RU" hides the link; if this
                // throws, the link keeps its initial visibility.
                RuSupportTxt.Visibility = Thread.CurrentThread.CurrentUICulture.Name.Equals("ru") ? Visibility.Visible : Visibility.Hidden;
            }
            catch {}
        }

        /// <summary>
        /// Any exception, including one from posting installation data, skips OnInfoReceived
        /// entirely, which leaves the labels as the constructor set them.
        /// </summary>
        private void GetOnlineInfo() {
            try {
                LicenseUtil.PostInstallationData(Settings.Default.HardwareId);

                var trialString = string.Empty;
                // Stays 1 for a full license, so only a failed license or a trial reporting zero
                // time can reach the red styling.
                int timeLeft = 1;

                if (!StaticData.LicenseObtained) {
                    timeLeft = 0;
                    trialString = Module.Utility.Resources.Resources.ObtainLicenseFailed;
                }
                else {
                    if (LicenseUtil.IsTrial()) {
                        // GetTrialTime may fill trialString through the out argument; when it
                        // leaves it empty, the generic trial text is used instead.
                        timeLeft = LicenseUtil.GetTrialTime(out trialString);

                        if (string.IsNullOrEmpty(trialString)) {
                            trialString = Module.Utility.Resources.Resources.Trial;
                        }
                    }
                    else {
                        trialString = Module.Utility.Resources.Resources.Active;
                    }
                }

                Version latestVersion = null;
                latestVersion = LicenseUtil.GetLatestVersion();

                OnInfoReceived(timeLeft, trialString, latestVersion);
            }
            catch (Exception) {
            }
        }

        private void OnInfoReceived(int timeLeft, string trialString, Version latestVersion) {
            try {
                // A worker thread fails CheckAccess; Dispatcher.Invoke blocks that thread until
                // the re-entered call, which then passes the check, finishes on the UI thread.
                if (!CheckAccess()) {
                    // We're on a worker thread; marshal the call to the UI thread.
                    Dispatcher.Invoke(new Action<int, string, Version>(OnInfoReceived),
                        timeLeft, trialString, latestVersion);
                    return;
                }

                // IsTrial is checked again here, so a failed license (timeLeft 0) is only shown in
                // red when the build is also a trial.
                if (LicenseUtil.IsTrial() && timeLeft == 0) {
                    LicenseLabel.Background = Brushes.Red;
                    LicenseLabel.Foreground = Brushes.White;
                }

                LicenseLabel.Text = trialString;

                // A null version leaves UpdateLabel in its initial state.
                if (latestVersion != null) {
                    UpdateLabel.Visibility = Visibility.Visible;
                    // Versions are compared component by component, so 2.1 against an installed
                    // 2.0.5 reports an upgrade.
                    if (latestVersion.CompareTo(CoreVersion.GetVersion()) > 0) {
                        UpdateLabel.Text = String.Format("[Upgrade to version {0} available]", latestVersion.ToString());
                    }
                    else {
                        UpdateLabel.Text = "[Latest version installed]";
                    }
                }
            }
            catch (Exception) {
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e) {
            OnCloseDialog(this, null);
        }

        private void AboutButton_OnClick(object sender, RoutedEventArgs e) {
            try {
                var sInfo = new ProcessStartInfo();
                var strWorkPath = AppDomain.CurrentDomain.BaseDirectory;
                // Resolved against the application base directory, not the current working
                // directory.
                strWorkPath = Path.Combine(strWorkPath, "Documentation");
                strWorkPath = Path.Combine(strWorkPath, "license.html");
                sInfo.FileName = strWorkPath;
                Process.Start(sInfo);
                // Only set when the process started, since a failure jumps to the catch first.
                e.Handled = true;
            }
            catch (Exception ex) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void LogHyperlink_OnClick(object sender, RoutedEventArgs e) {
            try {
                if (Directory.Exists(_logFileLocation)) {
                    Process.Start("explorer.exe", _logFileLocation);
                }
            }
            catch (Exception) {
            }
        }

        private void Hyperlink_RequestNavigateWeb(object sender, RequestNavigateEventArgs e) {
            try {
                var url = Module.Utility.Resources.Resources.ProductOwnerWebsite;

                // Opens the clicked link's own NavigateUri, which the constructor set, rather than
                // the resource value read above.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void Hyperlink_RequestNavigateSupport(object sender, RequestNavigateEventArgs e) {
            try {
                try {
                    var urlBuilder = new Process();
                    // Builds a mailto URI with the support address and the product name as the
                    // subject and an empty body; if starting it throws, the link's own URI is
                    // opened instead.
                    urlBuilder.StartInfo.FileName = string.Format("mailto:{0}?subject={1}&body={2}", Module.Utility.Resources.Resources.SupportUri, Module.Utility.Resources.Resources.NCheckBioAttendance, string.Empty);
                    urlBuilder.Start();
                }
                catch (Exception ex) {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);

                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally {
                // Marks the event handled even when both the mail launch and the fallback fail.
                e.Handled = true;
            }
        }


        private void RuSupportTxt_Click(object sender, RoutedEventArgs e) {
            try {
                // Uses the folder of the entry assembly, whereas the license page is located
                // through the AppDomain base directory.
                var documentationPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Documentation\ru");

                if (Directory.Exists(documentationPath)) {
                    Process.Start("explorer.exe", documentationPath);
                }
                // Set even when the folder is missing and nothing was opened.
                e.Handled = true;
            }
            catch (Exception) {
            }
        }
    }
}
