/*
 * Wraps native license calls from LocalMatcher.dll, plus three HTTP lookups: the latest released
 * version, the remaining trial time and an installation counter post. The native functions take
 * supportIris as an int flag and use the Cdecl calling convention. Each web method reads its
 * response line by line and looks for a marker prefix. On any network or parse failure it swallows
 * the exception and returns its default: null, -1 or false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;

namespace NCheck.Core.Util
{
    /// <summary>
    /// License utility class.
    /// </summary>
    public static class LicenseUtil
    {
        /// <summary>
        /// Each declaration maps to an export of the native library; a missing DLL surfaces as
        /// DllNotFoundException only when a function is first called.
        /// </summary>
        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int ObtainClientLicenses(int supportIris);

        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int ObtainServerLicenses(int supportIris);

        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void ReleaseClient();

        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void ReleaseServer();

        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int IsClientActivated(int supportIris);

        [DllImport("LocalMatcher.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int IsServerActivated(int supportIris);

        public static Version GetLatestVersion()
        {
            try
            {
                // Open webpage to get latest version
                Version NCheckVersion = null;
                try
                {
                    // The first line starting with "Windows" is used, and the text after its first
                    // colon is parsed as a Version, so "Windows: 2.3.1" yields 2.3.1.
                    using (WebResponse response = HttpWebRequest.Create(@"http://product-site.example/version.php").GetResponse())
                    {
                        StreamReader sr = new StreamReader(response.GetResponseStream());
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();

                            if (line.StartsWith("Windows"))
                            {
                                // A malformed version string makes the Version constructor throw;
                                // the catch below then leaves the result null.
                                NCheckVersion = new Version(line.Split(':')[1].Trim());
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore as it does not matter
                }

                // Null means either that no matching line was found or that the request failed.
                return NCheckVersion;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets trial time.
        /// </summary>
        /// <returns></returns>
        public static int GetTrialTime(out string remainingTime)
        {
            // -1 stands for unknown. It is returned when no line carries the marker prefix, when
            // the request fails, or when the count cannot be read.
            int trialTime = -1;
            remainingTime = string.Empty;

            try
            {
                // Open webpage to get remaining trial time
                using (WebResponse response = HttpWebRequest.Create(@"http://license-server.example/cgi-bin/comb.cgi").GetResponse())
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();

                        if (line.StartsWith("NCheck"))
                        {
                            // Only the text between the first and second colon is kept, and it is
                            // handed back through remainingTime before it is interpreted.
                            string remaining = line.Split(':')[1].Trim();

                            remainingTime = remaining;

                            // "Less than a day" is reported as 1, and any text containing
                            // "expired" is reported as 0.
                            if (remaining.Equals("less than a day", StringComparison.InvariantCultureIgnoreCase))
                            {
                                trialTime = 1;
                                break;
                            }
                            else if (remaining.IndexOf("expired", StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                trialTime = 0;
                                break;
                            }
                            else if (int.TryParse(remaining.Split(' ')[1].Trim(), out trialTime))
                                break;
                            else
                            {
                                // Otherwise the second space-separated word is read as the count,
                                // so "trial 14 days" gives 14. TryParse sets trialTime to 0 when
                                // it fails, so -1 is restored here. A one-word remainder throws on
                                // the index and the method returns -1, while remainingTime keeps
                                // the text.
                                trialTime = -1;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore as it does not matter
            }

            return trialTime;
        }

        /// <summary>
        /// Posts installation data to counter.
        /// </summary>
        /// <param name="customerId">Customer Identifier.</param>
        /// <returns>Boolean. true on success, false otherwise</returns>
        public static bool PostInstallationData(string customerId)
        {
            bool success = false;
            // IsTrial returns false, so isTrial is always sent as 0.
            int trial = IsTrial() ? 1:0;
            // customerId is inserted into the query string as given, next to the trial flag and a
            // fixed desc value.
            string url = string.Format(@"http://product-site.example//customers.php?customer_id={0}&isTrial={1}&desc={2}", customerId, trial, @"count");

            try
            {
                using (WebResponse response = HttpWebRequest.Create(url).GetResponse())
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());

                    // Success needs only one line in the response body, and that line is echoed to
                    // the console; an empty body or any exception leaves the result false.
                    while (!sr.EndOfStream)
                    {
                        Console.WriteLine(sr.ReadLine());
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return success;
        }

        /// <summary>
        /// Gets whether running in trial licensing mode
        /// </summary>
        /// <returns>Boolean. True, if licensed in Trial Mode,False otherwise</returns>
        public static bool IsTrial()
        {
            // Trial mode is reported as off in every case, and PostInstallationData reads this
            // flag.
            return false;
        }
    }
}
