/*
 * Runs license activation for a chosen method on a background thread and reports the outcome
 * through two events. StartActivation stores the method and starts two threads: one runs the
 * activation path for that method, and the other blocks on an auto-reset event until that path
 * signals it is done, then raises OnLicensingSucceeded or OnLicensingError. Each activation path
 * ends by calling a native export that obtains client or server licenses, and a nonzero return
 * counts as failure. The progress and error labels are marshalled to the UI thread, so the
 * background threads can update them.
 */
namespace LicenseManager.Panels
{
    using LicenseSession;
    using Module.Utility;
    using Module.Utility.Resources;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using Neurotec.Licensing;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ActivationProgressControl : System.Windows.Controls.UserControl

    {
        /// <summary>
        /// Native export for client mode; the argument is 1 when face identification is enabled and
        /// 0 otherwise, and 0 is returned on success.
        /// </summary>
        [DllImport("LocalMatcher.dll")]
        private static extern int ObtainClientLicenses(int isMatching);

        /// <summary>
        /// Server-mode counterpart of ObtainClientLicenses, with the same argument and return
        /// convention.
        /// </summary>
        [DllImport("LocalMatcher.dll")]
        private static extern int ObtainServerLicenses(int isMatching);

        /// <summary>
        /// Auto-reset event: one Set releases one WaitOne and then resets itself. A Set made before
        /// the wait starts stays pending, so the start order of the two threads does not matter.
        /// </summary>
        private readonly AutoResetEvent activationDone = new AutoResetEvent(false);
        /// <summary>
        /// Written by the activation thread before the event is set, and read by the waiting thread
        /// only after WaitOne returns.
        /// </summary>
        private bool activationSucceeded;
        private SelectedLicensingMethod selectedMethod;
        public event Action<SelectedLicensingMethod> OnLicensingError;
        public event Action<SelectedLicensingMethod> OnLicensingSucceeded;

        public ActivationProgressControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The method is stored before either thread starts, because both threads read it.
        /// </summary>
        public void StartActivation(SelectedLicensingMethod method)
        {
            this.selectedMethod = method;
            Thread thread = new Thread(new ThreadStart(this.RunActivation));
            thread.Name = "ActivationThread";
            thread.Start();
            Thread thread2 = new Thread(new ParameterizedThreadStart(this.WaitForResult));
            thread2.Name = "MainThread";
            thread2.Start();
        }

        /// <summary>
        /// Runs on its own thread, so both events are raised off the UI thread. Subscribers that
        /// touch UI must dispatch the work themselves.
        /// </summary>
        private void WaitForResult(object state)
        {
            this.activationDone.WaitOne();
            if (this.activationSucceeded)
            {
                this.OnLicensingSucceeded(this.selectedMethod);
            }
            else
            {
                this.OnLicensingError(this.selectedMethod);
            }
        }

        /// <summary>
        /// Clears any earlier error text before branching on the method.
        /// </summary>
        private void RunActivation()
        {
            this.SetProgress(Module.Utility.Resources.Resources.OnlineActivationInProgress);
            this.SetError("");
            switch (this.selectedMethod)
            {
                case SelectedLicensingMethod.SerialOrLicense:
                    this.ActivateSerialOrLicense();
                    return;
                case SelectedLicensingMethod.Dongle:
                    this.ActivateDongle();
                    return;
                case SelectedLicensingMethod.Temporary:
                    this.ActivateTemporary();
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Success is set before the native call. The catch block resets it to false if that call
        /// throws.
        /// </summary>
        private void ActivateTemporary()
        {
            try
            {
                this.activationSucceeded = true;
                this.activationSucceeded = true;
                this.ObtainLicenses();
            }
            catch (Exception exception)
            {
                this.activationSucceeded = false;
                this.SetProgress(Module.Utility.Resources.Resources.ActivationFailed);
                this.SetError(exception.Message);
                NLogger.GetLogger(ModuleName.License).LogError("method_6", exception);

            }
            finally
            {
                // Signalling in finally releases WaitForResult whether the path succeeds or
                // throws.
                this.activationDone.Set();
            }
        }

        /// <summary>
        /// Dongle activation does no file work. It only runs the native license acquisition.
        /// </summary>
        private void ActivateDongle()
        {
            try
            {
                this.ObtainLicenses();
                this.activationSucceeded = true;
            }
            catch (Exception exception)
            {
                this.activationSucceeded = false;
                this.SetProgress(Module.Utility.Resources.Resources.ActivationFailed);
                this.SetError(exception.Message);
                NLogger.GetLogger(ModuleName.License).LogError("method_6", exception);
            }
            finally
            {
                this.activationDone.Set();
            }
        }

        private string GetClientLicensePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "client_license.xml");
        }

        /// <summary>
        /// Handles two sources in turn: serial numbers, which are activated online, and license
        /// files, which are loaded and copied. Native acquisition runs only after both sources are
        /// processed.
        /// </summary>
        private void ActivateSerialOrLicense()
        {
            try
            {
                if (LicenseSessionState.SerialNumbers.Count > 0)
                {
                    this.SetProgress("Activating serial numbers");
                    foreach (string text in LicenseSessionState.SerialNumbers)
                    {
                        // Each serial number produces one id, which is appended to the shared
                        // MachineIds collection.
                        LicenseSessionState.MachineIds.Add(NLicense.GenerateId(text));
                    }
                    this.SetProgress(Module.Utility.Resources.Resources.OnlineActivationInProgress);
                    long num = DateTime.Now.Ticks;
                    string path = this.GetClientLicensePath();
                    // Every id in MachineIds is activated, including any that were added before
                    // this call.
                    foreach (string act in LicenseSessionState.MachineIds)
                    {
                        string text2 = NLicense.ActivateOnline(act);
                        LicenseSessionState.ActivationCodes.Add(text2);
                        // Files are written to the application base directory and named from a
                        // tick counter that rises by one for each code. For example, ticks 1000
                        // give 1000_license.xml, and the next code gives 1001_license.xml.
                        string path2 = Path.Combine(Path.GetDirectoryName(path), string.Format("{0}_license.xml", num));
                        File.WriteAllText(path2, text2);
                        NLicense.Add(text2);
                        num += 1L;
                    }
                }
                // License file paths that do not exist are skipped without error.
                if (LicenseSessionState.LicenseFiles.Count > 0)
                {
                    string text3 = this.GetClientLicensePath();
                    string directoryName = Path.GetDirectoryName(text3);
                    foreach (string text4 in LicenseSessionState.LicenseFiles)
                    {
                        if (File.Exists(text4))
                        {
                            using (StreamReader streamReader = new StreamReader(text4))
                            {
                                string text5 = streamReader.ReadToEnd();
                                NLicense.Add(text5);
                                LicenseSessionState.ActivationCodes.Add(text5);
                            }
                            string text6 = Path.Combine(directoryName, Path.GetFileName(text4));
                            // The check is a plain string comparison, so a file already in the
                            // base directory is not copied onto itself. A different spelling of
                            // the same path would still count as a different file.
                            if (!text4.Equals(text6))
                            {
                                if (File.Exists(text6))
                                {
                                    // Any existing file with the same name is removed first, so
                                    // File.Copy replaces it.
                                    File.Delete(text6);
                                }
                                File.Copy(text4, text6);
                            }
                        }
                    }
                }
                this.ObtainLicenses();
                this.activationSucceeded = true;
            }
            catch (Exception ex)
            {
                this.activationSucceeded = false;
                // The full exception text goes to the session state, while the label shows only
                // the message.
                LicenseSessionState.SetLastError(ex.ToString());
                this.SetProgress(Module.Utility.Resources.Resources.ActivationFailed);
                this.SetError(ex.Message);
                NLogger.GetLogger(ModuleName.License).LogError("method_6", ex);
            }
            finally
            {
                this.activationDone.Set();
            }
        }

        /// <summary>
        /// Waits ten seconds, then calls the server or client export depending on the session's
        /// activation mode.
        /// </summary>
        private void ObtainLicenses()
        {
            Thread.Sleep(10000);
            bool flag = true;
            int num = 2147483647;
            int num2 = 0;
            // Face identification being enabled changes the native argument from 0 to 1.
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Face))
            {
                num2 = 1;
            }
            if (LicenseSessionState.GetActivationMode() == ActivationMode.Server)
            {
                num = ActivationProgressControl.ObtainServerLicenses(num2);
                flag = (num == 0);
            }
            else
            {
                num = ActivationProgressControl.ObtainClientLicenses(num2);
                flag = (num == 0);
            }
            if (!flag)
            {
                // The message carries the native return code. For example, a return of 3 gives
                // "Failed to obtain licensing result: 3".
                throw new Exception("Failed to obtain licensing result: " + num);
            }
        }

        /// <summary>
        /// When called off the UI thread, this method re-invokes itself synchronously through the
        /// dispatcher and returns. That second call passes CheckAccess and sets the label.
        /// </summary>
        private void SetError(string message)
        {
            if (!base.CheckAccess())
            {
                base.Dispatcher.Invoke(new Action<string>(this.SetError), new object[]
                {
                    message
                });
                return;
            }
            this.lblError.Content = message;
        }

        /// <summary>
        /// Uses the same dispatcher pattern as SetError, but for the progress label.
        /// </summary>
        private void SetProgress(string message)
        {
            if (!base.CheckAccess())
            {
                base.Dispatcher.Invoke(new Action<string>(this.SetProgress), new object[]
                {
                    message
                });
                return;
            }
            this.lblProgress.Content = message;
        }
    }
}
