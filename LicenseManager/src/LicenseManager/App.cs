using System;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using LicenseSession;
using Microsoft.Win32;
using Module.Utility;
using Module.Utility.Util;
using Module.Utility.Model;
using NCheck.Core.Util;
using System.IO;
using System.Diagnostics;
using Neurotec.Licensing;
using Module.Utility.Shared;
using MessageBox = System.Windows.MessageBox;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
        private bool _contentLoaded;

        private static string RegIntegration = string.Format(@"SOFTWARE\{0}\{1}\", LicenseManager.Properties.Settings.Default.CompanyName, LicenseManager.Properties.Settings.Default.ProductName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStartup(StartupEventArgs e)
        {
            ExecutionResultFlag executionResult = ExecutionResultFlag.Success;
            NLogger.GetLogger(ModuleName.License).LogInfoMessage("License Manager Started : with param : " + e.Args);
            if (e.Args.Length > 0 && e.Args.Length <= 2)
            {

                try
                {
                    ExecutionFlag executionParam;
                    if (Enum.TryParse(e.Args[0], out executionParam))
                    {
                        NLogger.GetLogger(ModuleName.License).LogInfoMessage("License Manager instruction: " + e.Args[0]);
                        switch (executionParam)
                        {

                            case ExecutionFlag.OnPremiseLicensePlugin:
                            case ExecutionFlag.ActivateClient:
                                int enabledType = 0;
                                if (ConfigurationMetaData.EnabledTypes.Contains(NCheck.Core.Model.IdentificationType.Face))
                                    enabledType = 1;
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("License Manager Start activation for client type");
                                if (LicenseUtil.ObtainClientLicenses(enabledType) != 0)
                                    if (LicenseUtil.IsClientActivated(enabledType) != 0)
                                    {
                                        NLogger.GetLogger(ModuleName.License).LogInfoMessage("No license exist, open activation window.");
                                        LicenseActivationForm license = new LicenseActivationForm();
                                        license.ActivationMode = ActivationMode.Client;
                                        license.ShowDialog();
                                    }

                                break;

                            case ExecutionFlag.ActivateServer:
                                int enabledServerType = 0;
                                if (ConfigurationMetaData.EnabledTypes.Contains(NCheck.Core.Model.IdentificationType.Face))
                                    enabledServerType = 1;
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("License Manager Start activation for server type");
                                if (LicenseUtil.ObtainServerLicenses(enabledServerType) != 0)
                                    if (LicenseUtil.IsServerActivated(enabledServerType) != 0)
                                    {
                                        NLogger.GetLogger(ModuleName.License).LogInfoMessage("No license exist, open activation window.");
                                        LicenseActivationForm license = new LicenseActivationForm();
                                        license.ActivationMode = ActivationMode.Server;
                                        license.ShowDialog();
                                    }
                                break;
                            case ExecutionFlag.Dummy:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("No Param - activate trials i.e if service is stopped");
                                if (SupervisorServiceIsInstalled())
                                    SupervisorServiceStop();
                                break;
                            case ExecutionFlag.ActivateLicenses:
                                ActivateLicenses();
                                break;
                            case ExecutionFlag.ActivateLicensesAndRunSupervisor:
                                ActivateLicenses();
                                RunSupervisor();
                                break;
                            case ExecutionFlag.Activate:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Prepare Integration.");
                                PrepareIntegration();
                                break;
                            case ExecutionFlag.Init:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Prepare integration and activate licenses.");
                                PrepareIntegration();
                                ActivateLicenses();
                                break;

                            case ExecutionFlag.ApplyLicenseFromLocation:
                                String folderPath = e.Args[1];
                                if (Directory.Exists(folderPath))
                                {
                                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Reading files from directory" + folderPath);
                                    String[] licenseFiles = Directory.GetFiles(folderPath, "*.lic", SearchOption.TopDirectoryOnly);
                                    String[] serialNumberFiles = Directory.GetFiles(folderPath, "*.key", SearchOption.TopDirectoryOnly);
                                    if (licenseFiles.Any())
                                    {
                                        foreach (var filePath in licenseFiles)
                                        {
                                            LicenseSessionState.LicenseFiles.Add(filePath);
                                        }
                                    }
                                    else if (serialNumberFiles.Any())
                                    {
                                        foreach (var filePath in serialNumberFiles)
                                        {
                                            LicenseSessionState.SerialNumbers.Add(File.ReadAllText(filePath));
                                        }
                                    }
                                    if (LicenseSessionState.LicenseFiles.Count > 0 || LicenseSessionState.SerialNumbers.Count > 0)
                                    {
                                        CopyLicenseFiles();
                                    }

                                }
                                break;
                            case ExecutionFlag.RestartService:
                                SupervisorServiceStop();
                                Thread.Sleep(2000);
                                ActivateLicenses();
                                break;

                            case ExecutionFlag.StartServer:
                            case ExecutionFlag.InstallUserService:
                            case ExecutionFlag.ConfigService:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Start server service.");
                                new ServiceController("NCheckService").Start();
                                break;
                            case ExecutionFlag.StopServer:
                            case ExecutionFlag.RemoveUserService:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Stop server service.");
                                new ServiceController("NCheckService").Stop();
                                break;
                            case ExecutionFlag.AddRemoveRetry:
                            case ExecutionFlag.ResetNetwork:
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Restart server service.");
                                var serverService = new ServiceController("NCheckService");
                                serverService.Stop();
                                Thread.Sleep(2000);
                                serverService.Start();
                                break;

                            case ExecutionFlag.None_license_already_running:
                                executionResult = ExecutionResultFlag.Success;
                                break;

                            default:
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.License).LogException(ex);
                }
                finally
                {
                    Shutdown((int)executionResult);
                }

            }
            else
            {
                NLogger.GetLogger(ModuleName.License).LogInfoMessage("no arguments for Licence Manager, current arguments count: " + e.Args.Length);
                base.OnStartup(e);
                Shutdown(1);
            }
        }

        private static void PrepareIntegration()
        {

            var regKey = Registry.LocalMachine.OpenSubKey(RegIntegration, true);
            string identifier = SystemIdGenerator.Value();
            if (regKey == null)
            {
                RegistryKey newKey = Registry.LocalMachine.CreateSubKey(RegIntegration);
                newKey.SetValue("Identifier", identifier);
                newKey.Close();
            }
            else
            {
                var regValue = regKey.GetValue("Identifier") as string;

                if (String.IsNullOrEmpty(regValue))
                {
                    regKey.SetValue("Identifier", identifier);
                    regKey.Close();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ActivateLicenses()
        {
            // check sevice Alvato.TSS.Supervisor.Win existance (we are not checking if it is running now)
            if (SupervisorServiceIsInstalled())
            {

                if (!SupervisorIsRunningFromDestinationFolder())
                {
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Super visor running from different path will remove and run from current path.");
                    UnInstallService();
                    InstallService();
                }
            }
            else
            {
                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Super visor is not installed will run as console");
                InstallService();
            }
            NLogger.GetLogger(ModuleName.License).LogInfoMessage("Try add licenses");

            if (!SupervisorIsRunning())
                SupervisorServiceStart();

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SupervisorServiceIsInstalled()
        {
            try
            {
                ServiceController ctlAlpha = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("Alvato.TSS.Supervisor.Win"));
                return ctlAlpha != null;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);

            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SupervisorIsRunningFromDestinationFolder()
        {

            return GetDestinationSupervisorFolder().Equals(GetCurrentSupervisorFolder(), StringComparison.InvariantCultureIgnoreCase);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SupervisorIsRunning()
        {
            try
            {
                var ctlAlpha = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("Alvato.TSS.Supervisor.Win"));
                return ctlAlpha != null && !(ctlAlpha.Status == ServiceControllerStatus.Stopped);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);

            }
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SupervisorServiceStop()
        {
            try
            {
                var ctlAlpha = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("Alvato.TSS.Supervisor.Win"));
                if (ctlAlpha != null)
                    ctlAlpha.Stop();
                else
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Licence manager could not find service Alvato.TSS.Supervisor.Win");
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SupervisorServiceStart()
        {
            try
            {
                var ctlAlpha = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("Alvato.TSS.Supervisor.Win"));
                if (ctlAlpha != null)
                    ctlAlpha.Start();
                else
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Licence manager could not find service Alvato.TSS.Supervisor.Win");
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);

            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RunSupervisor()
        {
            try
            {
                var fileSupervisor = AppDomain.CurrentDomain.BaseDirectory + @"Services\WinSupervisor.exe";
                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.Arguments = "run=1";
                startInfo.FileName = fileSupervisor;


                Process.Start(startInfo);

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Run supervisor exception");
                NLogger.GetLogger(ModuleName.License).LogException(ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void UnInstallService()
        {
            NLogger.GetLogger(ModuleName.License).LogInfoMessage("UnInstallService Win support");
            var serviceInstallerWin = new System.ServiceProcess.ServiceInstaller();
            serviceInstallerWin.Context = new System.Configuration.Install.InstallContext();
            serviceInstallerWin.ServiceName = "Alvato.TSS.Supervisor.Win";
            try
            {
                serviceInstallerWin.Uninstall(null);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Boolean InstallService()
        {
            try
            {
                string workingDirectory = RuntimeEnvironment.GetRuntimeDirectory() + "installutil.exe";
                var regSvr32 = new Process
                {
                    StartInfo =
                {
                    FileName = workingDirectory
                }
                };
                var fileSupervisor = AppDomain.CurrentDomain.BaseDirectory + @"Services\WinSupervisor.exe";
                regSvr32.StartInfo.Arguments = "\"" + fileSupervisor + "\"";
                regSvr32.Start();
                regSvr32.WaitForExit();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);
                return false;
            }
            return true;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String GetSupervisorFolder(String serviceName)
        {
            try
            {
                var readProperty = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals(serviceName));
                if (readProperty != null)
                {
                    var getPathPath = @"SYSTEM\CurrentControlSet\Services\" + readProperty.ServiceName;
                    RegistryKey rk = Registry.LocalMachine;
                    var sk = rk.OpenSubKey(getPathPath);
                    if (sk != null)
                    {
                        var path = sk.GetValue("ImagePath").ToString();
                        sk.Close();
                        if (path.StartsWith("\""))
                            path = path.Substring(1);
                        if (path.EndsWith("\""))
                            path = path.Substring(0, path.Length - 1);
                        return path;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);
            }

            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String GetCurrentSupervisorFolder()
        {
            try
            {
                var readProperty = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.Equals("Alvato.TSS.Supervisor.Win"));
                if (readProperty != null)
                {
                    return GetSupervisorFolder("Alvato.TSS.Supervisor.Win");
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogException(ex);
            }

            return string.Empty;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        String GetDestinationSupervisorFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory + @"Services\WinSupervisor.exe";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CopyLicenseFiles()
        {
            try
            {
                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Preparing to add licenses");
                var value = 0;
                if (ConfigurationMetaData.EnabledTypes.Contains(NCheck.Core.Model.IdentificationType.Face)) value = 1;
                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Data\TSS.nlic");
                NLogger.GetLogger(ModuleName.License).LogInfoMessage("License path in License manager: " + filePath);
                int licenseCode;
                //Online activation if there are serial numbers
                if (LicenseSessionState.SerialNumbers.Count > 0)
                {
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Activate serial numbers with Neurotech");
                    foreach (var serialNumber in LicenseSessionState.SerialNumbers)
                    {
                        LicenseSessionState.MachineIds.Add(NLicense.GenerateId(serialNumber));
                    }
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Online activation with Neurotech");
                    var index = DateTime.Now.Ticks;
                    foreach (var item in LicenseSessionState.MachineIds)
                    {
                        var licTxt = NLicense.ActivateOnline(item);
                        LicenseSessionState.ActivationCodes.Add(licTxt);
                        var tmpPath = Path.Combine(Path.GetDirectoryName(filePath), string.Format("TSS-{0}.nlic", index));
                        File.WriteAllText(tmpPath, licTxt);
                        NLicense.Add(licTxt);
                        index += 1;
                    }
                }
                if (LicenseSessionState.LicenseFiles.Count > 0)
                {
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Activate offline licenses");
                    var directoryPath = Path.GetDirectoryName(filePath);
                    foreach (var item in LicenseSessionState.LicenseFiles)
                    {
                        if (File.Exists(item))
                        {
                            using (var reader = new StreamReader(item))
                            {
                                var licTxt = reader.ReadToEnd();
                                NLicense.Add(licTxt);

                                LicenseSessionState.ActivationCodes.Add(licTxt);

                            }
                            var licPath = Path.Combine(directoryPath, Path.GetFileName(item));
                            if (!item.Equals(licPath))
                            {
                                if (File.Exists(licPath))
                                {
                                    File.Delete(licPath);
                                }
                                File.Copy(item, licPath);
                                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Remove license from working folder");

                            }
                        }
                    }
                }


                NLogger.GetLogger(ModuleName.License).LogInfoMessage("Licences copied now activate licences.");
                licenseCode = LicenseUtil.IsClientActivated(value);
                if (licenseCode == 0)
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Could not activate licences.");
                else
                    NLogger.GetLogger(ModuleName.License).LogInfoMessage("Activated licences code: " + licenseCode.ToString());

            }
            catch (Exception exCL)
            {
                NLogger.GetLogger(ModuleName.License).LogError("Error identification", exCL);
                NLogger.GetLogger(ModuleName.License).LogException(exCL);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/app.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.STAThreadAttribute()]

        public static void Main()
        {
            LicenseManager.App app = new LicenseManager.App();
            app.InitializeComponent();
            app.Run();
        }
    }


}
