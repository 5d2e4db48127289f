/*
 * Forwards server status, configuration and database calls to an IServerStatusService reached over
 * a named pipe built from the server host. Each public call takes a reader lock on the shared
 * channel lock, lets HostingService rebuild the channel if it is missing or faulted, then forwards
 * the call. OpenChannel is the only place the factory and channel are replaced, and it does so
 * under the writer lock, so no call uses a channel while it is being swapped. A Faulted event on
 * the factory also runs OpenChannel. Failures are caught and turned into a default result (null,
 * false or DatabaseConnectionStatus.Error) rather than thrown to the caller.
 */
#region Using Directives

using System.ServiceModel.Description;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using Action = System.Action;

#endregion

namespace NCheck.Infastructure.Proxies
{
    public class ServerStatusHostProxy : ProxyBase, IServerStatusService
    {
        #region Fields

        /// <summary>
        /// Channel created from _iProxy; OpenChannel sets and clears it together with the factory.
        /// </summary>
        private IServerStatusService _iServerStatusService;
        private ChannelFactory<IServerStatusService> _iProxy;

        #endregion

        #region Constructor And Destructor

        /// <summary>The status service is reached by named pipe only, so the host is all it needs.</summary>
        public ServerStatusHostProxy(string serverIpAddress) : this(serverIpAddress, 0, ExecutionMode.Standalone)
        {
        }

        /// <summary>
        /// Port and execution mode are stored, but OpenChannel builds its binding and address from
        /// the host alone.
        /// </summary>
        public ServerStatusHostProxy(string serverIpAddress, int port, ExecutionMode executionMode)
        {
            try
            {
                // Must exist before OpenChannel, which takes its writer lock.
                _channelLock = new System.Threading.ReaderWriterLock();
                _serverIp = serverIpAddress;
                _serverPort = port;
                _mode = executionMode;
                OpenChannel();
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown, so a failed first connection fails
                // construction.
                NLogger.GetLogger(ModuleName.Service).LogError("Error in opening Service Host");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                throw;
            }

        }

        #endregion

        #region Methods

        private void OpenChannel()
        {
            // When reached through HostingService the thread already holds a reader lock, so it is
            // upgraded; AcquireWriterLock while holding one's own reader lock would deadlock.
            // Either way the writer lock waits until other callers release their reader locks.
            if (_channelLock.IsReaderLockHeld) _channelLock.UpgradeToWriterLock(_channelLockTimeout);
            else _channelLock.AcquireWriterLock(_channelLockTimeout);
            try
            {
                // The old factory is aborted and both fields are cleared first, so if building the
                // new one fails, _iProxy stays null and the next call's HostingService tries
                // again.
                if (_iProxy != null)
                {
                    _iProxy.Abort();
                    _iProxy = null;
                    _iServerStatusService = null;
                }
                var binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeoutLong);
                var endpointAddress = NetworkUtil.CreateBaseAddressNamedPipe(typeof(IServerStatusService).Name, _serverIp);
                _iProxy = new ChannelFactory<IServerStatusService>(binding, endpointAddress);
                _iServerStatusService = _iProxy.CreateChannel();
                // Subscribed on each new factory, so every later fault leads back into
                // OpenChannel.
                _iProxy.Faulted += _proxy_Faulted;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error in opening Service Host");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                throw;
            }
            finally
            {
                // After an upgrade, releasing the writer lock leaves the thread with no reader
                // lock either, which is why callers test IsReaderLockHeld before releasing.
                _channelLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Errors are logged and swallowed so a failed reconnect does not escape the event; the
        /// null or faulted factory it leaves makes HostingService retry on the next call.
        /// </summary>
        void _proxy_Faulted(object sender, EventArgs e)
        {
            try
            {
                OpenChannel();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error in opening service host");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Reopens only when there is no factory or it is Faulted; any other state is used as it
        /// is.
        /// </summary>
        private void HostingService()
        {
            if (_iProxy == null || _iProxy.State == CommunicationState.Faulted)
                OpenChannel();
        }
        #endregion

        #region IServerStatusService Members
        /// <summary>
        /// Returns null if the lock times out or the call fails; unlike the later methods, the
        /// exception is not logged.
        /// </summary>
        public ServerStatus GetServerStatus()
        {
            ServerStatus result = null;
            try
            {
                // Reader locks let several calls use the channel at once while keeping OpenChannel
                // out; a timeout throws and ends in the catch below.
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();

                    result = _iServerStatusService.GetServerStatus();
                }
                finally
                {
                    // Guarded because a reconnect in HostingService turns this reader lock into
                    // the writer lock, which OpenChannel has already released.
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Failures, including a lock timeout, are swallowed without logging, so the caller cannot
        /// tell whether the status was set.
        /// </summary>
        public void SetServerStatus(ServerStatus value)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();

                    _iServerStatusService.SetServerStatus(value);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception)
            {
            }
        }

        public ServerConfigInfo GetServerConfig()
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    // Returning inside the inner try still runs the finally, so the reader lock is
                    // released before the value reaches the caller.
                    return _iServerStatusService.GetServerConfig();
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            // Reached only after an exception was logged.
            return null;
        }

        /// <summary>
        /// A logged failure returns false, the same value as a refusal from the service, so callers
        /// cannot tell the two apart.
        /// </summary>
        public bool SetServerNetworkConfig(ServerConfigInfo info)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    return _iServerStatusService.SetServerNetworkConfig(info);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// DatabaseConnectionStatus.Error comes back both for a local failure (lock timeout,
        /// channel error) and when the service itself reports Error.
        /// </summary>
        public DatabaseConnectionStatus CanOpenDatabase(string fileName, string password)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    return _iServerStatusService.CanOpenDatabase(fileName, password);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return DatabaseConnectionStatus.Error;
        }

        /// <summary>
        /// Same lock, reconnect and forward pattern as CanOpenDatabase, with the same Error
        /// fallback.
        /// </summary>
        public DatabaseConnectionStatus CreateNewDatabase(string dbLocation, string password, string dbType)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    return _iServerStatusService.CreateNewDatabase(dbLocation, password, dbType);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return DatabaseConnectionStatus.Error;
        }

        /// <summary>
        /// The admin password and the flag are passed through unchanged; any check of them happens
        /// in the service.
        /// </summary>
        public DatabaseConnectionStatus ConnectDb(string dbLocation, string password, bool validateAdminPassword,
          string adminPassword, string dbType)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    return _iServerStatusService.ConnectDb(dbLocation, password, validateAdminPassword, adminPassword, dbType);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return DatabaseConnectionStatus.Error;
        }

        /// <summary>
        /// Same pattern again; Error on any local failure.
        /// </summary>
        public DatabaseConnectionStatus ConnectAccessdDb(string mdbLocation, string newDbLocation, string password,
          string adminPassword)
        {
            try
            {
                _channelLock.AcquireReaderLock(_channelLockTimeout);
                try
                {
                    HostingService();
                    return _iServerStatusService.ConnectAccessdDb(mdbLocation, newDbLocation, password, adminPassword);
                }
                finally
                {
                    if (_channelLock.IsReaderLockHeld) _channelLock.ReleaseReaderLock();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return DatabaseConnectionStatus.Error;
        }

        #endregion

        #region Properties

        public event Action OnConfigChanged;

        #endregion
    }
}
