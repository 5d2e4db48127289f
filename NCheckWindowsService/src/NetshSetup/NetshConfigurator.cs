/*
 * Prepares Windows for an HTTPS listener by running a series of netsh commands for URL
 * reservations, a certificate binding to a host and port, and inbound firewall rules.
 * ConfigureHttpSsl cleans the server name and picks a command set by OS version through
 * IsModernWindows. It then runs each command in turn through one reused Process built by
 * CreateProcess. Below major version 6, the certificate binding runs in a second netsh pass after
 * the first list finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NetshSetup
{
    internal static class NetshConfigurator
    {
        /// <summary>
        /// Registers the URL reservations, SSL binding and firewall rules for the given port
        /// </summary>
        /// <param name="cert">target SSL certificate</param>
        /// <param name="serverName">server name</param>
        /// <param name="port">port</param>
        public static void ConfigureHttpSsl(X509Certificate2 cert, string serverName, int port)
        {
            string httpCfgExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe");
            string netshExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe");
            List<string> httpCfgArgs = new List<string>();
            List<string> netshArgs = new List<string>();

            // Keeps only letters, digits and the characters . - _ * + : [ ], so spaces and quotes
            // never reach the command line; for example, "srv 1;x" becomes "srv1x".
            serverName = RemoveUnsafeCharacters(serverName);
            const string replicationRuleName = "std0000";
            const string ruleSuffix = "https";
            const int replicationPort = 35891;
            // Yields "std0000-https"; the delete command listed before its add keeps repeated runs
            // from stacking this rule.
            string ruleName = $"std0000-{ruleSuffix}";
            bool isVistaOrHigher = NetshConfigurator.IsModernWindows();

            if (isVistaOrHigher)
            {
                httpCfgArgs.Add($" http add urlacl url=https://{serverName}:{port}/ user=\"NT AUTHORITY\\SERVICE\"");
                // Each delete precedes its matching add, so a rerun replaces an existing
                // reservation or binding.
                httpCfgArgs.Add($" http delete urlacl url=http://+:{port}/");
                httpCfgArgs.Add($" http add urlacl url=http://+:{port}/ user=EVERYONE");
                httpCfgArgs.Add($" http delete sslcert hostnameport={serverName}:{port}");
                // The tripled braces emit literal braces around a fresh GUID, so every run binds
                // the certificate with a new app id.
                httpCfgArgs.Add($" http add sslcert hostnameport={serverName}:{port} certhash={cert.Thumbprint} appid={{{Guid.NewGuid()}}}");
                httpCfgArgs.Add($"advfirewall firewall delete rule name=\"{ruleName}\" ");
                httpCfgArgs.Add($"advfirewall firewall add rule name=\"{ruleName}\" dir=in action=allow protocol=TCP localport={port}");
                httpCfgArgs.Add($"advfirewall firewall add rule name=\"{replicationRuleName}\" dir=in action=allow protocol=TCP localport={replicationPort}");
            }
            else
            {
                // Below major version 6, only the URL reservation and the replication rule go into
                // the first list; the certificate binding is held in netshArgs for the second
                // pass.
                httpCfgArgs.Add($"http add urlacl url=http://+:{port}/ ");
                httpCfgArgs.Add($"advfirewall firewall add rule name=\"{replicationRuleName}\" dir=in action=allow protocol=TCP localport={replicationPort}");
                netshArgs.Add(
                    $"ssl add ssl0 certhash={cert.Thumbprint} ipport={serverName}:{port}");
            }
            // Tries the full System-folder path first; CreateProcess returns null only when that
            // file is missing, and then the bare name is used and resolved by the OS search path.
            Process process = NetshConfigurator.CreateProcess(httpCfgExe, true) ??
                              NetshConfigurator.CreateProcess("netsh.exe", false);

            if (process != null)
            {
                foreach (string args in httpCfgArgs)
                {
                    // The single Process is restarted for each argument string, and WaitForExit
                    // makes the commands run strictly in list order.
                    process.StartInfo.Arguments = args;
                    process.Start();
                    process.WaitForExit();
                }
            }
            else
            {
                throw new Exception("Permission denied, please run this as adminstrator");
            }

            if (!isVistaOrHigher)
            {
                Process process2 = NetshConfigurator.CreateProcess(netshExe, true) ??
                                   NetshConfigurator.CreateProcess("netsh.exe", false);
                if (process2 != null)
                {
                    foreach (string args in netshArgs)
                    {
                        process2.StartInfo.Arguments = args;
                        process2.Start();
                        process2.WaitForExit();
                    }
                }
                else
                {
                    throw new Exception("Permission denied, please run this as adminstrator");
                }
            }
        }

        private static string RemoveUnsafeCharacters(string value)
        {
            // Null or empty input is returned unchanged; otherwise a name made only of disallowed
            // characters becomes empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == '.' || c == '-' || c == '_' || c == '*' || c == '+' || c == ':' || c == '[' || c == ']')
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// With filePathExists true, a missing file yields null; with false, a Process is returned
        /// without any check.
        /// </summary>
        private static Process CreateProcess(string exe, bool filePathExists)
        {
            if (filePathExists && (!File.Exists(exe)))
            {
                return null;
            }

            return new Process
            {
                StartInfo =
                    new ProcessStartInfo
                    {
                        FileName = exe,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
            };
        }

        public static bool IsModernWindows()
        {
            OperatingSystem vOS = Environment.OSVersion;
            // True for NT-family systems with major version 6 or above; for example, 6.1 gives
            // true and 5.1 gives false.
            return vOS.Platform == PlatformID.Win32NT && (vOS.Version.Major >= 6);
        }
    }
}
