using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.ServiceModel;

namespace NCheck.Core.Util
{
    /// <summary>
    /// Network utility class
    /// </summary>
    public static class NetworkUtil
    {
        /// <summary>
        /// These are mutable public fields read when a binding is built, so changes affect only
        /// bindings created afterwards.
        /// </summary>
        public static TimeSpan RemoteConnectionTimeout = new TimeSpan(0, 1, 0);
        /// <summary>
        /// TimeSpan(7, 0, 0) is 7 hours. Only the HTTPS SendTimeout uses it.
        /// </summary>
        public static TimeSpan RemoteConnectionTimeoutLong = new TimeSpan(7, 0, 0);

        /// <summary>
        /// Maximum number of items in object graph
        /// </summary>
        public const int MaxItemsInObjGraph = int.MaxValue;


        /// <summary>
        /// Creates the base address for a WCF service based on the hostname and port 
        /// specified
        /// </summary>
        public static string CreateBaseAddressHttps(string typeName, string hostname, int port)
        {
            string baseAddress = string.Format("{2}{0}:{1}/{3}/{4}", 
                hostname, port, "https://", "ncheck", typeName);

            if (string.IsNullOrEmpty(typeName))
                baseAddress = baseAddress.Substring(0, baseAddress.Length -1);

            return baseAddress;
        }

        /// <summary>
        /// Creates the base address for a WCF service based on the hostname and port 
        /// specified
        /// </summary>
        public static string CreateBaseAddressNamedPipe(string typeName, string hostName)
        {
            string baseAddress = string.Format("{0}{1}/{2}/{3}", 
                                               "net.pipe://", 
                                               "localhost", 
                                               "ncheck", 
                                               typeName);

            if (string.IsNullOrEmpty(typeName))
                baseAddress = baseAddress.Substring(0, baseAddress.Length - 1);

            return baseAddress;
        }

        /// <summary>
        /// Generates a WebHttpBinding for use in WCF connections
        /// </summary>
        /// <returns></returns>
        public static WebHttpBinding GenerateWebHttpBinding()
        {
            // Transport security needs an https address such as CreateBaseAddressHttps builds. No
            // client credential is requested, and the system proxy is bypassed.
            var binding = new WebHttpBinding()
            {
                ReaderQuotas =
                {
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth =  MaxItemsInObjGraph,
                    MaxStringContentLength = MaxItemsInObjGraph,
                    MaxArrayLength = MaxItemsInObjGraph,
                    MaxNameTableCharCount = MaxItemsInObjGraph
                },
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                TransferMode = TransferMode.Streamed,
                Security = 
                { 
                    Mode = WebHttpSecurityMode.Transport, 
                    Transport = 
                    { 
                        ClientCredentialType = HttpClientCredentialType.None 
                    } 
                },
                OpenTimeout = RemoteConnectionTimeout,
                CloseTimeout = RemoteConnectionTimeout,
                SendTimeout = RemoteConnectionTimeoutLong,
                ReceiveTimeout = RemoteConnectionTimeout,
                UseDefaultWebProxy = false
            };


            return binding;
        }

        /// <summary>
        /// Generates a NetNamedPipeBinding for use in WCF connections
        /// </summary>
        /// <param name="ConnectionTimeOut"></param>
        /// <returns></returns>
        public static NetNamedPipeBinding GenerateNamedPipeBinding(TimeSpan ConnectionTimeOut)
        {
            // A single timeout covers open, close, send and receive. Security is off at both the
            // binding and transport level.
            var binding = new NetNamedPipeBinding()
            {
                ReaderQuotas =
                {
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth =  MaxItemsInObjGraph,
                    MaxStringContentLength = MaxItemsInObjGraph,
                    MaxArrayLength = MaxItemsInObjGraph,
                    MaxNameTableCharCount = MaxItemsInObjGraph
                },
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                TransferMode = TransferMode.Streamed,
                Security = 
                { 
                    Mode = NetNamedPipeSecurityMode.None,
                    Transport =
                    {
                        ProtectionLevel = System.Net.Security.ProtectionLevel.None
                    }
                },
                OpenTimeout = ConnectionTimeOut,
                CloseTimeout = ConnectionTimeOut,
                SendTimeout = ConnectionTimeOut,
                ReceiveTimeout = ConnectionTimeOut,
                TransactionFlow = false
            };

            return binding;
        }


        /// <summary>
        /// Takes a string value and tests if it is in fact a correct IpAddress
        /// </summary>
        /// <param name="ipNum">IpAddrees in string format</param>
        /// <returns>Returns a boolean that signifies whether the string consists of 
        /// valid IpAddress characters</returns>
        public static bool IsValidIpAddressOrHostName(string ipStr)
        {
            try
            {
                IPAddress tmpIp = null;

                // IPAddress.TryParse also accepts short forms, such as "10" read as 0.0.0.10.
                if (IPAddress.TryParse(ipStr, out tmpIp))
                    return true;
                else if (Dns.GetHostByName(ipStr) != null)
                    return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }



        /// <summary>
        /// Takes a string value and tests if it is in fact a correct IpAddress
        /// </summary>
        /// <param name="ipNum">IpAddrees in string format</param>
        /// <returns>Returns a boolean that signifies whether the string consists of 
        /// valid IpAddress characters</returns>
        public static bool IsValidIpAddress(string ipStr)
        {

            try
            {
                IPAddress tmpIp = null;
                if (IPAddress.TryParse(ipStr, out tmpIp))
                    return true;

            }
            catch (Exception e)
            {

            }

            return false;
        }


        /// <summary>
        /// Checks whether the given string is a valid port number
        /// </summary>
        public static bool IsValidPortNumber(string portNo)
        {
            try
            {
                int portNumber = 0;
                // int.TryParse allows surrounding whitespace. The accepted range is 1..65535, and
                // 0 is rejected.
                if (int.TryParse(portNo, out portNumber))
                    return (portNumber > 0 && portNumber < 65536);

            }
            catch (Exception e)
            {

            }

            return false;
        }


        /// <summary>
        /// Checks whether the given host is a local host or not
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public static bool IsLocalhost(string hostNameOrAddress)
        {
            if (string.IsNullOrEmpty(hostNameOrAddress))
                return false;

            try
            {
                // Get host IPs
                IPAddress[] hostIPs = Dns.GetHostAddresses(hostNameOrAddress);

                // Get local IPs
                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // Test if any host IP equals to any local IP or to localhost
                return hostIPs.Any(hostIP => IPAddress.IsLoopback(hostIP) || localIPs.Contains(hostIP));
            }
            catch
            {
                return false;
            }
        }
    }
}
