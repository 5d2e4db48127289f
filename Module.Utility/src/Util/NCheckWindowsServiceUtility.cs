/*
 * Reports whether a Windows service named exactly "NCheckService" is installed on the local
 * machine. It lists every service and matches the name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceProcess;

namespace Module.Utility.Util
{
    public static class NCheckWindowsServiceUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ServiceController GetService()
        {
            // Any failure while listing services is swallowed and treated as "not found", so
            // IsServiceAvailable returns false instead of throwing.
            try
            {
                var serviceControllerList = ServiceController.GetServices().Where(s => s.ServiceName == "NCheckService").ToList();
                if (serviceControllerList.Count > 0)
                {
                    return serviceControllerList.First();
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsServiceAvailable()
        {
            return (GetService() != null);
        }
    }
}
