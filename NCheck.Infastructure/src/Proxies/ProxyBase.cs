/*
 * Holds state shared by the service proxies (server address, execution mode and the channel lock
 * with its timeout) and maps a failed call's exception to a ReturnCode.
 */
namespace NCheck.Infastructure.Proxies
{
    using System;
using System.ServiceModel;
using System.Threading;
using NCheck.Core.Model;
using Module.Utility.Util;
using System.Runtime.CompilerServices;

    public class ProxyBase
    {
        protected string _serverIp;
        protected int _serverPort;
        protected ExecutionMode _mode;
        /// <summary>
        /// Starts null; a derived proxy must assign it before its first call, or each wrapper
        /// throws NullReferenceException and reports ReturnCode.Error.
        /// </summary>
        protected ReaderWriterLock _channelLock = null;
        protected readonly TimeSpan _channelLockTimeout = new TimeSpan(0, 0, 2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleException(Exception ex, NCheckServiceReturnValue retVal)
        {
            NLogger.GetLogger(ModuleName.Service).LogError("Proxy Exception Type: " + (ex != null ? ex.GetType().ToString() : string.Empty));
            // Compares exact runtime types, so subclasses fall through to Error: a FaultException,
            // though derived from CommunicationException, maps to Error, while a plain
            // ProtocolException or CommunicationException maps to EndpointNotFound.
            if (ex == null)
                retVal.Code = ReturnCode.Error;
            else if (ex.GetType() == typeof(EndpointNotFoundException))
                retVal.Code = ReturnCode.EndpointNotFound;
            else if (ex.GetType() == typeof(ProtocolException))
                retVal.Code = ReturnCode.EndpointNotFound;
            else if (ex.GetType() == typeof(CommunicationException))
                retVal.Code = ReturnCode.EndpointNotFound;
            else if (ex.GetType() == typeof(TimeoutException))
                retVal.Code = ReturnCode.TimeOut;
            else
                retVal.Code = ReturnCode.Error;
        }
    }
}
