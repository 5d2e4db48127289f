/*
 * Client-side proxy that implements IAdministratorService by forwarding each call over a WCF
 * channel. In networked mode the channel is a REST-style WebChannelFactory over HTTPS; otherwise
 * it is a plain ChannelFactory over a named pipe. The constructor takes the password from the
 * hardware id, creates the reader/writer lock and builds the first channel through
 * CreateChannelFactory. Every operation takes a reader lock, calls ValidateChannel (which may
 * rebuild the channel under an upgraded writer lock), adds a Basic Authorization header from
 * _uname and _pwd, and forwards the call. Exceptions from an operation go to HandleException
 * together with the return object, and that object is then returned.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Text;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NLogger = Module.Utility.Util.NLogger;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// The proxy every operation calls. CreateChannelFactory replaces it while holding the
        /// writer lock, so a rebuild swaps it for all later calls.
        /// </summary>
        private IAdministratorService _channel;
        /// <summary>
        /// Only set in networked mode. In pipe mode it stays null, which ValidateChannel treats as
        /// a reason to rebuild.
        /// </summary>
        private WebChannelFactory<IAdministratorService> _webchannelFactory;
        /// <summary>
        /// Only set in pipe mode. It is kept so the next rebuild can abort it.
        /// </summary>
        private ChannelFactory<IAdministratorService> _pipeChannelFactory;
        /// <summary>
        /// Default credentials for the Basic header. The constructor replaces _pwd with the
        /// hardware id when one is returned.
        /// </summary>
        private string _uname = "user";
        private string _pwd = "user";

        /// <summary>
        /// The constructor fails as a whole: any error is logged and rethrown, so no partly built
        /// proxy is handed out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdministratorHostProxy(string serverIpAddress, Int32 port, ExecutionMode executionMode)
        {
            try
            {
                // This is a process-wide setting through ServicePointManager, so it affects every
                // HTTPS connection in the process. It accepts a server certificate only when the
                // SSL policy reports no errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                try
                {
                    // A non-null hardware id becomes the password. A null id keeps the default
                    // "user".
                    string devId = DeviceUtil.GetHardwareId();
                    if (devId != null)
                    {
                        this._pwd = devId;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is printed and rethrown. The outer catch then logs it again
                    // before the constructor throws.
                    Console.WriteLine(ex);
                    throw;
                }

                // The lock must exist before CreateChannelFactory runs, because that method
                // acquires it.
                this._channelLock = new System.Threading.ReaderWriterLock();

                 // These three values are kept because every later rebuild in CreateChannelFactory
                 // reads them again.
                 _serverIp = serverIpAddress;
                 _serverPort = port;
                 _mode = executionMode;
                 CreateChannelFactory();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service)
                      .LogException(exception);
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCredentials(string uName = "user", string pwd = "user")
        {
            // Only calls made after this one use the new values in their header. Calling with no
            // arguments restores "user"/"user", not the hardware id set by the constructor.
            this._uname = uName;
            this._pwd = pwd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateChannelFactory()
        {
            // These two locals tell the finally block whether to downgrade an upgraded lock or
            // release a writer lock.
            bool upgraded = false;
            System.Threading.LockCookie lockCookie = default(System.Threading.LockCookie);
            try
            {
                // Callers reach this point from ValidateChannel while holding a reader lock.
                // Acquiring the writer lock directly would then block on the thread's own reader
                // lock, so the lock is upgraded instead. The upgrade briefly gives up the reader
                // lock, so another thread may rebuild in between.
                if (_channelLock.IsReaderLockHeld)
                {
                    // If the timeout expires, this throws before upgraded is set. The catch then
                    // logs and rethrows the error.
                    lockCookie = _channelLock.UpgradeToWriterLock(_channelLockTimeout);
                    upgraded = true;
                }
                else _channelLock.AcquireWriterLock(_channelLockTimeout);

                // The old factory is aborted rather than closed, so the rebuild does not wait on
                // it. Clearing _channel means nothing keeps pointing at the aborted proxy.
                if (_webchannelFactory != null)
                {
                    _webchannelFactory.Abort();

                    _webchannelFactory = null;
                    _channel = null;
                }

                // A pipe factory from an earlier rebuild is aborted the same way before a new one
                // is created.
                if (_pipeChannelFactory != null)
                {
                    _pipeChannelFactory.Abort();
                    _pipeChannelFactory = null;
                }

                Binding binding;
                string baseAddress;
                // Networked mode uses an HTTPS address built from the contract name, the server IP
                // and the port. The other mode builds a named-pipe address from the contract name
                // and the server IP only, so the port is not used there.
                if (_mode == ExecutionMode.Networked)
                {
                    // The callback is set again on each networked rebuild, so a rebuilt channel
                    // always validates certificates this way even if other code changed the
                    // setting.
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                    binding = NetworkUtil.GenerateWebHttpBinding();
                    baseAddress = NetworkUtil.CreateBaseAddressHttps(typeof(IAdministratorService).Name,
                                                                     _serverIp, _serverPort);
                }
                else
                {
                    // The pipe binding gets NetworkUtil.RemoteConnectionTimeout as its timeout.
                    binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout);
                    baseAddress = NetworkUtil.CreateBaseAddressNamedPipe(typeof (IAdministratorService).Name,
                                                                         _serverIp);
                }

                if (_mode == ExecutionMode.Networked)
                {
                    // Adding WebHttpBehavior makes each contract operation go out as an HTTP
                    // request and not as a SOAP message.
                    _webchannelFactory = new WebChannelFactory<IAdministratorService>(binding, new Uri(baseAddress));
                    _webchannelFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());
                    _channel = _webchannelFactory.CreateChannel();
                }
                else
                {
                    // The pipe ChannelFactory is kept in a field so the next rebuild can abort
                    // it. Nothing subscribes to its Faulted event.
                    _pipeChannelFactory = new ChannelFactory<IAdministratorService>(binding, baseAddress);
                    // The new pipe proxy replaces _channel for every later call.
                    _channel = _pipeChannelFactory.CreateChannel();
                }

                // Only the web factory gets a Faulted handler. A faulted web factory therefore
                // rebuilds itself through RefreshChannel, while pipe mode relies on
                // ValidateChannel.
                if (_webchannelFactory != null)
                    _webchannelFactory.Faulted += RefreshChannel;
            }
            catch (Exception exception)
            {
                // The error is logged and rethrown. The constructor rethrows it, RefreshChannel
                // swallows it, and an operation method passes it to HandleException.
                NLogger.GetLogger(ModuleName.Service)
                      .LogException(exception);
                throw;
            }
            finally
            {
                // An upgraded lock is downgraded back to the reader lock, and a directly acquired
                // writer lock is released. A failed acquire leaves nothing to release, so this
                // check avoids an exception.
                if (upgraded)
                    _channelLock.DowngradeFromWriterLock(ref lockCookie);
                else if (_channelLock.IsWriterLockHeld)
                    _channelLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Runs as the Faulted handler, normally outside any reader lock, so CreateChannelFactory
        /// takes the writer lock directly. Errors are only logged because nothing is there to catch
        /// an exception thrown from an event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshChannel(object o, EventArgs eventArgs)
        {
            try
            {
                CreateChannelFactory();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service)
                      .LogException(exception);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateChannel()
        {
            // A missing or faulted web factory triggers a rebuild. In pipe mode _webchannelFactory
            // is always null, so this condition holds on every call and a new pipe factory is
            // created each time.
            if (_webchannelFactory == null ||
                _webchannelFactory.State == CommunicationState.Faulted)
                CreateChannelFactory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutCustomer(string customerId, Customer entity)
        {
            // This default object is returned unchanged if anything below throws before the
            // service answers.
            NCheckServiceReturnValueLong returnValue = new NCheckServiceReturnValueLong();

            try
            {

                // The scope makes WebOperationContext.Current refer to an outgoing message on
                // _channel as it is at this moment, before the lock is taken.
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    // The reader lock lets many calls run at once while keeping a rebuild out. A
                    // timeout throws, and the outer catch hands that error to HandleException.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // ValidateChannel runs under the reader lock, and any rebuild it starts
                        // upgrades that lock and then downgrades it back.
                        ValidateChannel();

                        // The header is Base64 of UTF-8 "name:password". For "user" and "user" the
                        // input is "user:user", so the header is "Basic dXNlcjp1c2Vy". It is
                        // rebuilt on every call, so ResetCredentials takes effect on the next
                        // request.
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        returnValue = _channel.PutCustomer(customerId, entity);
                    }
                    finally
                    {
                        // The reader lock is still held after a rebuild, because
                        // CreateChannelFactory downgrades back to it. This check avoids releasing
                        // a lock the thread does not hold.
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // HandleException receives the return object, so callers get a value back instead
                // of an exception.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteCustomer(string customerId)
        {
            // DeleteCustomer follows the same lock, validate, header and forward sequence as
            // PutCustomer, and only the forwarded call differs.
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {

                // A new scope per call keeps the Authorization header from one operation out of
                // another.
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // A rebuild here replaces _channel, and the call below uses the
                        // replacement.
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The customer id is passed to the service as given. No check is made
                        // here.
                        returnValue = _channel.DeleteCustomer(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // A failed delete still returns an NCheckServiceReturnValue, after HandleException
                // has seen it.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Customer> GetCustomer(string customerId)
        {
            // If the service call fails, the caller gets this empty result object.
            NCheckServiceReturnValue<Customer> returnValue = new NCheckServiceReturnValue<Customer>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        // Same Basic header as every other operation, from the current _uname and
                        // _pwd.
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The service's result replaces the default object entirely.
                        returnValue = _channel.GetCustomer(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a lock timeout, ends here rather than reaching the
                // caller.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Customer>> GetCustomerRange(Int32 startIndex, Int32 count)
        {
            // Holds the list result. It stays at its default when the call fails.
            NCheckServiceReturnValue<IList<Customer>> returnValue = new NCheckServiceReturnValue<IList<Customer>>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // startIndex and count are forwarded unchanged. Any range checking, or
                        // handling of zero or negative values, happens on the service side.
                        returnValue = _channel.GetCustomerRange(startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from paging are handled like every other operation.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt CustomerCount()
        {
            // Count result. It is the default value if the request fails.
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Takes no arguments. Only the header and the channel state matter for
                        // this call.
                        returnValue = _channel.CustomerCount();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachTasksToCustomer(string customerId, IList<long> taskIds)
        {
            // Return object for attaching tasks.
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The task id list is forwarded as given. Null or duplicate ids are not
                        // filtered here.
                        returnValue = _channel.AttachTasksToCustomer(customerId, taskIds);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // HandleException receives the failure and this return object.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachTasksFromCustomer(string customerId, IList<long> taskIds)
        {
            // Return object for detaching tasks.
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Same forwarding as AttachTasksToCustomer, with the same unchecked id
                        // list.
                        returnValue = _channel.DetachTasksFromCustomer(customerId, taskIds);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure here leaves the default return object for the caller.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<SyncEventData> SyncAPIEventLogs(OfflineEventLogData data)
        {
            // Holds the sync result returned by the service.
            NCheckServiceReturnValue<SyncEventData> returnValue = new NCheckServiceReturnValue<SyncEventData>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The offline event log data is sent in one request, as given.
                        returnValue = _channel.SyncAPIEventLogs(data);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // A failed sync is reported through HandleException and the default return object.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Core.Model.Custom.TaskWithGroups>> GetAttachedTasksFromCustomer(string customerId)
        {
            // Result list of tasks with their groups, left at its default on failure.
            NCheckServiceReturnValue<IList<Core.Model.Custom.TaskWithGroups>> returnValue = new NCheckServiceReturnValue<IList<Core.Model.Custom.TaskWithGroups>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Forwards the customer id and returns the service's list.
                        returnValue = _channel.GetAttachedTasksFromCustomer(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsFromCustomer(string customerId)
        {
            // Result list of events, left at its default on failure.
            NCheckServiceReturnValue<IList<Event>> returnValue = new NCheckServiceReturnValue<IList<Event>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Forwards the customer id and returns the service's event list.
                        returnValue = _channel.GetAttachedEventsFromCustomer(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<DeleteLog>> GetDeleteLog(string customerId, DateTime lastupdatedTime, int startIndex, int count)
        {
            // Result list of delete log entries, left at its default on failure.
            NCheckServiceReturnValue<IList<DeleteLog>> returnValue = new NCheckServiceReturnValue<IList<DeleteLog>>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The time filter and the paging values are forwarded unchanged with the
                        // customer id.
                        returnValue = _channel.GetDeleteLog(customerId, lastupdatedTime, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Device> PutDevice(string deviceId, Device entity)
        {
            // Holds the device returned by the service.
            NCheckServiceReturnValue<Device> returnValue = new NCheckServiceReturnValue<Device>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The device id and entity are forwarded. Whatever device the service
                        // returns becomes the result.
                        returnValue = _channel.PutDevice(deviceId, entity);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool DeleteEventLogByTime(string userId, string timeStamp)
        {
            // Bool result wrapper, left at its default on failure.
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The timestamp is forwarded as a string. No parsing or format check is
                        // done here.
                        returnValue = _channel.DeleteEventLogByTime(userId, timeStamp);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<DeviceWithUserStatus> PutDeviceByUser(string deviceId, Device entity, string loginName, string password)
        {
            // Holds the device together with the user status returned by the service.
            NCheckServiceReturnValue<DeviceWithUserStatus> returnValue = new NCheckServiceReturnValue<DeviceWithUserStatus>();

            try
            {

                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // loginName and password travel as call arguments. They are separate from
                        // the _uname and _pwd pair used in the Authorization header.
                        returnValue = _channel.PutDeviceByUser(deviceId, entity, loginName, password);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exception)
            {
                // Same error handling as the other operations, so the caller always gets a return
                // object.
                HandleException(exception, returnValue);
            }

            return returnValue;
        }
    }
}
