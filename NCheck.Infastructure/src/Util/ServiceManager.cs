using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Proxies;
using NCheck.Infastructure.Service;
using Module.Utility.Util;
using System;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Holds the process-wide service connections as static properties, so every caller shares the
    /// last instance assigned.
    /// </summary>
    public class ServiceManager
    {
        public static IAdministratorService AdministratorService { get; set; }

        public static AdministratorHostProxy TempAdministratorService { get; set; }

        public static ServerStatusHostProxy ServerStatusService { get; set; }

        public static IAdministratorService OfflineService { get; set; }

        /// <summary>
        /// This will initialize the Administrative Network Services.
        /// </summary>
        /// <param name="host">Host to where to connect to</param>,
        /// <param name="hostPort">Host port</param>,
        /// <param name="mode">Execution mode</param>,
        public static void InitializeServices(string host, int hostPort, ExecutionMode mode)
        {
            try
            {
                // Any failure while creating the proxies is logged and swallowed. If the
                // administrator proxy was already assigned before the status proxy failed, the new
                // administrator proxy stays while ServerStatusService keeps its earlier value.
                var log = NLogger.GetLogger(ModuleName.Service);
                log.LogInfoMessage($"Initializing Network Services. [host : {host}, hostPort : {hostPort}, mode : {mode}]");
                // The status proxy gets only the host; the port and mode go to the administrator
                // proxy alone.
                AdministratorService = new AdministratorHostProxy(host, hostPort, mode);
                ServerStatusService = new ServerStatusHostProxy(host);
            }
            catch (Exception ex)
            {
                var _log = NLogger.GetLogger(ModuleName.Service);
                _log.LogException(ex);
            }
        }

        /// <summary>
        /// This will initialize the Administrative Network Services.
        /// </summary>
        /// <param name="host">Host to where to connect to</param>,
        /// <param name="hostPort">Host port</param>,
        /// <param name="mode">Execution mode</param>,
        public static void InitializeServicesTempProxy(string host, int hostPort, ExecutionMode mode)
        {
            try
            {
                // Sets up a second administrator proxy beside AdministratorService without
                // replacing it. On failure the exception is logged and TempAdministratorService
                // keeps its earlier value.
                TempAdministratorService = new AdministratorHostProxy(host, hostPort, mode);
            }
            catch (Exception ex)
            {
                var _log = NLogger.GetLogger(ModuleName.Service);
                _log.LogException(ex);
            }
        }

        /// <summary>
        /// This will initialize the Administrative offline services
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static bool InitializeOfflineService(string connectionString)
        {
            // Unlike the network setup, this reports success or failure to the caller. On false,
            // OfflineService keeps whatever it held before.
            try
            {
                OfflineService = new LocalAdministratorService(connectionString, true);
                return true;
            }
            catch (Exception ex)
            {
                var _log = NLogger.GetLogger(ModuleName.Service);
                _log.LogException(ex);
                return false;
            }
        }
    }
}
