/*
 * Registers the service with Windows at install time, running as LocalSystem with automatic start
 * and depending on the two SQL Server services named in ConfigConstant. The installer framework
 * builds the two child installers in the constructor, then calls Install, which tries to start the
 * new service. On removal, OnBeforeUninstall stops a running or paused service before the base
 * uninstall deletes it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Module.Utility.Util;

namespace NCheckWindowsService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private readonly ServiceProcessInstaller _serviceProcessInstaller;
        private readonly ServiceInstaller _serviceInstaller;

        public ProjectInstaller()
        {
            _serviceProcessInstaller = new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem };
            var dependedOns = new[] { ConfigConstant.MsSqlServerService, ConfigConstant.MsSqlServerAgentService };
            _serviceInstaller = new ServiceInstaller
            {
                ServiceName = ConfigConstant.NCheckService,
                Description = $"{ConfigConstant.NCheckService} for NCheck fingerprint identification system.",
                StartType = ServiceStartMode.Automatic,
                ServicesDependedOn = dependedOns
            };
            Installers.Add(_serviceProcessInstaller);
            Installers.Add(_serviceInstaller);
        }

        public override void Install(IDictionary stateSaver)
        {
            // The base install must run first because it creates the service entry that the
            // controller below opens.
            base.Install(stateSaver);

            // A start failure is swallowed, so the installation still succeeds even if the service
            // cannot start yet.
            try
            {
                var serviceController = new ServiceController(ConfigConstant.NCheckService);
                serviceController.Start();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                var serviceController = new ServiceController(ConfigConstant.NCheckService);
                // Stop is requested only in these two states, so an already stopped service is
                // left alone.
                if (serviceController.Status == ServiceControllerStatus.Running
                    || serviceController.Status == ServiceControllerStatus.Paused)
                {
                    serviceController.Stop();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            finally
            {
                // This runs in finally, so the uninstall continues even when stopping failed and
                // the error was only logged.
                base.OnBeforeUninstall(savedState);
            }

        }
    }
}
