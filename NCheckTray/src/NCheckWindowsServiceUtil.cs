/*
 * Reads or waits on the status of the Windows service named by Constants.WINDOWS_SERVICE_NAME.
 * Each method gets a fresh ServiceController from GetService, disposes it afterwards, and does
 * nothing when no such service is installed. GetStatus and WaitForServiceStatus swallow
 * exceptions, while WaitForServiceStatusOrThrow passes them on.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace NCheckTray
{
    public static class NCheckWindowsServiceUtil
    {
        private static ServiceController GetService()
        {
            var srvControllers = ServiceController.GetServices().Where(s => s.ServiceName == Constants.WINDOWS_SERVICE_NAME).ToList();
            if (srvControllers.Count > 0)
            {
                return srvControllers.First();
            };
            return null;
        }

       public static bool GetStatus(out ServiceControllerStatus status)
        {
            // Stopped is only a placeholder when false is returned, so callers must check the
            // return value before trusting status.
            status = ServiceControllerStatus.Stopped;
            try
            {
                // A using block accepts null and simply skips Dispose.
                using (var sc = (GetService()))
                {
                    if (sc != null)
                    { 
                        status = sc.Status;
                        return true;
                    }
                }
            }
            catch (Exception  )
            {
            }

            return false;
        }

     
        static internal void WaitForServiceStatus(ServiceControllerStatus desiredStatus , TimeSpan s)
        {
            try
            {
                using (var sc = GetService())
                {
                    if (sc != null)
                    {   
                        // If the timeout elapses, the thrown exception is swallowed below, so
                        // callers cannot tell success from timeout.
                        sc.WaitForStatus(desiredStatus, s);
                    }
                }
            }
            catch (Exception  )
            {
            }
        }
        static internal void WaitForServiceStatusOrThrow(ServiceControllerStatus desiredStatus)
        {
            try
            {
                using (var sc =(GetService()))
                {
                    if (sc != null)
                    {
                        // Without a timeout this blocks until the status is reached.
                        sc.WaitForStatus(desiredStatus);
                    }
                }
            }
            catch (Exception )
            {
               throw;
            }
        }
    }
}
