using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Module.Utility.Shared
{
    public static class NetworkManager
    {

        public const int MaxItemsInObjGraph = int.MaxValue;

        /// <summary>
        /// method to get local host name from machine name
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocalHostName()
        {
            return System.Environment.MachineName;
        }

        /// <summary>
        /// method to validate if passed ip is valid or not
        /// if valid then ip address is also passed
        /// otherwise out ipaddress is null 
        /// </summary>
        /// <param name="ipStr"></param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidIpAddress(string ipStr, out IPAddress ipAddress)
        {
            // On failure ipAddress is null. Numeric shorthand such as "10" also parses, as
            // 0.0.0.10.
            return IPAddress.TryParse(ipStr, out ipAddress);
        }

        /// <summary>
        /// method to get local ip addresses
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IPAddress> GetLocalIpAddresses()
        {
            List<IPAddress> ipList = new List<IPAddress>();

            // Any lookup failure is logged and swallowed, so callers get a list, possibly empty,
            // never an exception.
            try
            {
                //loop in all available addresses
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    //check for IPV4 address
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Only IPv4 addresses are kept; IPv6 entries are skipped.
                        ipList.Add(ip);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogError("Error occurred while getting ip addresses");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
            return ipList;
        }

        /// <summary>
        /// method to validate if passed string is valid ip address or not
        /// </summary>
        /// <param name="ipStr"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidIpAddress(string ipStr)
        {
            try
            {
                // This resolves through DNS, so host names pass as well as literal addresses, and
                // the call can block on the network.
                IPAddress[] ipshost = Dns.GetHostAddresses(ipStr);
                IPAddress[] ipsclient = Dns.GetHostAddresses(Dns.GetHostName());

                if (ipshost.Length > 0 || ipsclient.Length > 0)
                {
                    return true;
                }
            }
            catch
            {
                // Any resolution error, including a null or unknown name, yields false.
                return false;
            }
            return false;
        }

        /// <summary>
        /// method to validate if passed port number is valid or not
        /// </summary>
        /// <param name="portNo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidPortNumber(int portNo)
        {
            //16 bit port number has range from 0-65535
            if ((portNo <= 0) || (portNo > 65535))
                return false;
            else
                return true;
        }

        /// <summary>
        /// method to validate if passed string port number is valid or not
        /// </summary>
        /// <param name="portNo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidPortNumber(string portNo)
        {
            bool isValid;
            try
            {
                // Parse throws on null, non-numeric or out-of-int-range text, and each is logged
                // and reported as false. "70000" parses but fails the range check.
                isValid = IsValidPortNumber(Int32.Parse(portNo));
            }
            catch (Exception ex)
            {
                isValid = false;
                NLogger.GetLogger(ModuleName.TrayApplication).LogError("Error occurred while validationg portnumber");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
            return isValid;
        }

        /// <summary>
        /// validate email
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsValidEmail(string email)
        {
            try
            {
                // The constructed object is discarded; only whether the constructor throws
                // matters. Null or empty input throws too, giving false.
                new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public class SystemIdGenerator
    {
        /// <summary>
        /// method to generate new guid string
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Value()
        {
            // The default GUID format is 36 characters with hyphens, uppercased here.
            return Guid.NewGuid().ToString().ToUpper();
        }

        /// <summary>
        /// get local mac address of the client machine
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFirstMacAddress()
        {
            var macAddr = string.Empty;
            try
            {
                // Ordering by Id keeps the pick stable across calls. The address string has no
                // separators and can be empty for interfaces without one. With no interfaces the
                // result is null.
                macAddr = (
                    from nic in NetworkInterface.GetAllNetworkInterfaces()
                    orderby nic.Id
                    select nic.GetPhysicalAddress().ToString()
                ).FirstOrDefault();
            }
            catch (Exception)
            {
            }

            // An enumeration failure leaves the empty string set above.
            return macAddr;
        }

        /// <summary>
        /// generate new device id as guid string
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DeviceID()
        {
            // Each call returns a new random value that is not derived from the hardware.
            return Guid.NewGuid().ToString().ToUpper();
        }
    }
}
