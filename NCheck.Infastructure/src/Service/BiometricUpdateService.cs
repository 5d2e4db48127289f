namespace NCheck.Infastructure.Service
{
    using System;
    using System.ServiceModel;
    using Module.Utility.Util;
    using NCheck.Core.Services;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Proxies;
    using System.Configuration;
    
    /// <summary>
    /// Represents biometric update service, which executes all administrator tasks
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false)]
    public class BiometricUpdateService : IBiometricUpdateService
    {
        /// <summary>
        /// Proxy instance for administrator host
        /// </summary>
        private static AdministratorHostProxy administratorHostProxy;

        /// <summary>
        /// Initializes a new instance of the BiometricUpdateService class.
        /// </summary>
        public BiometricUpdateService()
        {            
            ExecutionMode executionMode;
            string hostName;
            int portNumber;
            string connectionString;
            GetInternalSettings(out executionMode, out hostName, out portNumber, out connectionString);
            administratorHostProxy = new AdministratorHostProxy(hostName, portNumber, executionMode);
        }

        /// <summary>
        /// Updates biometric using administrator host
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <param name="biometricId">Biometric identifier</param>
        /// <returns>Biometric update result</returns>
        public BiometricUpdateResult UpdateBiometric(long userId, long biometricId)
        {
            administratorHostProxy.ResetCredentials(ConfigurationManager.AppSettings["AdministratorUserName"] ?? "Administrator", ConfigurationManager.AppSettings["AdministratorPassword"] ?? "Administrator");
            return administratorHostProxy.UpdateBiometric(userId, biometricId);
        }

        /// <summary>
        /// Updates user password
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <param name="password">New password</param>
        /// <returns>true if password updated; otherwise false</returns>
        public bool UpdateUserPassword(long userId, string password)
        {
            administratorHostProxy.ResetCredentials(ConfigurationManager.AppSettings["AdministratorUserName"] ?? "Administrator", ConfigurationManager.AppSettings["AdministratorPassword"] ?? "Administrator");
            return administratorHostProxy.UpdateUserPassword(userId, password);
        }

        /// <summary>
        /// Gets internal settings from configuration file
        /// </summary>
        /// <param name="executionMode">Execution mode</param>
        /// <param name="hostName">Host name - in case of hosted execution mode</param>
        /// <param name="portNumber">Port number - in case of hosted execution mode</param>
        /// <param name="connectionString">Connection string</param>
        /// <returns>true if operation executed successfully; otherwise false</returns>
        private bool GetInternalSettings(out ExecutionMode executionMode, out string hostName, out int portNumber, out string connectionString)
        {
            executionMode = ExecutionMode.Standalone;
            hostName = string.Empty;
            portNumber = int.MinValue;
            connectionString = string.Empty;

            try
            {
                portNumber = int.MaxValue;
                connectionString = string.Empty;
                hostName = null;

                executionMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), ConfigurationManager.AppSettings[NCheckConstants.NCHECK_EXECUTIONMODEKEY]);

                if (executionMode == ExecutionMode.Networked)
                {
                    System.ServiceModel.Configuration.ServicesSection section = ConfigurationManager.GetSection("system.serviceModel/services") as System.ServiceModel.Configuration.ServicesSection;

                    foreach (System.ServiceModel.Configuration.ServiceElement element in section.Services)
                    {
                        foreach (System.ServiceModel.Configuration.BaseAddressElement baseAddress in element.Host.BaseAddresses)
                        {
                            if (baseAddress.BaseAddress.Contains("NetTcpBinding"))
                            {
                                Uri uri = new Uri(baseAddress.BaseAddress);
                                hostName = uri.Host;
                                portNumber = uri.Port;
                            }
                        }
                    }
                }

                ConnectionStringSettingsCollection connections = ConfigurationManager.ConnectionStrings;

                if (connections.Count > 0)
                {
                    connectionString = connections[0].ConnectionString;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Failed get internal settings");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return false;
            }
        }
    }
}
