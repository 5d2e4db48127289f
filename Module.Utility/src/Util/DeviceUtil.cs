/*
 * Collects device-side data for the module. ParseMobotixIni turns an ini file next to the assembly
 * into camera records. GetHardwareId and IsSameDevice identify the current Windows machine by its
 * registry MachineGuid. ExecuteExternalExe starts a configured program and passes event details as
 * command-line arguments, using QuoteArgument for every free-text value. The methods share no
 * state.
 */
using Microsoft.Win32;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Module.Utility.Util
{
    public class DeviceUtil
    {
        #region methods

        /// <summary>
        /// Reads config\mxsetup.ini under the executing assembly's folder and returns one record
        /// for each section that passes IsValid. A missing folder or file gives an empty list; any
        /// exception is caught, and the records added up to that point are returned.
        /// </summary>
        public static List<NdmMobitixDeviceData> ParseMobotixIni()
        {
            var devices = new List<NdmMobitixDeviceData>();
            try
            {
                lock (devices)
                {
                    devices.Clear();
                    string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (assemblyPath != null)
                    {
                        string iniFilePath = Path.Combine(assemblyPath, "config", "mxsetup.ini");
                        if (File.Exists(iniFilePath))
                        {
                            // Splitting on "[" makes each chunk one section: its header name
                            // followed by its key lines. Text before the first "[" forms a chunk
                            // too, and any chunk that starts with "#" is skipped whole.
                            string[] configMetaDatas = (File.ReadAllText(iniFilePath)).Split(new[] {"["}, StringSplitOptions.None);

                            foreach (string s in configMetaDatas)
                            {
                                if (!s.StartsWith("#"))
                                {
                                    NdmMobitixDeviceData camera = new NdmMobitixDeviceData {Model = "mobitix"};

                                    // This splits on the characters of Environment.NewLine rather
                                    // than the whole string, so an empty entry is left between
                                    // each CR and LF; such entries have no "=" and are passed
                                    // over.
                                    string[] split = s.Split(Environment.NewLine.ToCharArray());
                                    foreach (string s1 in split)
                                    {
                                        if (!s1.StartsWith("#"))
                                        {
                                            // Only the text before the first "=" is the key, and
                                            // only the text between the first and second "=" is
                                            // the value. Keys must match exactly with no trimming,
                                            // while values are trimmed.
                                            string[] s2 = s1.Split('=');
                                            if (s2.Length > 1)
                                            {
                                                string s3 = s2[0];

                                                if (s3 != null)
                                                {
                                                    switch (s3)
                                                    {
                                                        case "Ip Address":
                                                            {
                                                                camera.Ip = s2[1].Trim();
                                                                continue;
                                                            }
                                                        case "Hardware Address":
                                                            {
                                                                // Hardware Address and Label values are both stored
                                                                // with a fixed "00:" prefix before the trimmed text.
                                                                camera.Id = "00:" + s2[1].Trim();
                                                                continue;
                                                            }
                                                        case "Port":
                                                            {
                                                                camera.Port = s2[1].Trim();
                                                                continue;
                                                            }
                                                        case "Label":
                                                            {
                                                                camera.Name = "00:" + s2[1].Trim();
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (camera.IsValid())
                                    {
                                        devices.Add(camera);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
            }
            return devices;
        }

        public static string GetHardwareId()
        {
            // Reads MachineGuid from the local machine's Cryptography registry key; if the value
            // is missing, the empty-string default passed here is returned.
            return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Cryptography", @"MachineGuid",
                string.Empty);
        }

        public static bool IsSameDevice(string hardwareId)
        {
            // Plain ordinal equality with the current machine's value; a null hardwareId throws
            // rather than returning false.
            return hardwareId.Equals(GetHardwareId());
        }
        
        /// <summary>
        /// Starts RawExecutablePath with an argument string built from the event and the
        /// peripheral. Client calls return as soon as the process starts. With serverSide the call
        /// blocks until the process ends, and throws if the process wrote anything to standard
        /// error.
        /// </summary>
        public static void ExecuteExternalExe(ExternalExecutable externalExecutable,Peripheral peripheral,
            IdentificationTypeValuePair typeValue, TaskEnrollEventData eventInfo, bool serverSide = false)
        {
            var eventId = -1;
            var loginName = "unknown";
            // Only a successful enrollment supplies a login name and the first event's id, so
            // Events must hold at least one entry on success. Otherwise, with EventArgs set, the
            // string starts " unknown -1".
            if (eventInfo.Status == TaskEnrollmentStatusCode.Success)
            {
                eventId = (int)eventInfo.Events[0].EventId;
                loginName = eventInfo.LoginName;
            }
            var p = new Process {StartInfo = {FileName = externalExecutable.RawExecutablePath}};
            var arg = string.Empty;
            if (externalExecutable.EventArgs)
            {
                arg = string.Format(" {0} {1}", QuoteArgument(loginName), eventId);
            }
            var optionalArgs = externalExecutable.GetOptionalArgs();
            if (serverSide)
            {
                // Server-side runs ignore the configured optional list and always send all ten
                // values in this fixed order.
                optionalArgs = new List<string>
                {
                    "User_Name",
                    "Authenticated",
                    "Employee_ID",
                    "LatLon",
                    "Peripheral_ID",
                    "Shift_Group_ID",
                    "Date",
                    "Time",
                    "Raw_Value",
                    "Device_Address"
                };
            }
            if (optionalArgs != null)
            {
                // Each name appends " value ---DEFAULT" in list order. Names that match none of
                // the ten add nothing, and a repeated name adds its pair again.
                foreach (var optionalArg in optionalArgs)
                {
                    if (optionalArg.Equals("User_Name"))
                    {
                        arg += string.Format(" {0} {1}", QuoteArgument(eventInfo.UserName),  "---DEFAULT");
                    }
                    if (optionalArg.Equals("Authenticated"))
                    {
                        // Only UserNotFound is sent as 0; every other status, failures included,
                        // is sent as 1.
                        arg += string.Format(" {0} {1}", eventInfo.Status == TaskEnrollmentStatusCode.UserNotFound ? 0 : 1,  "---DEFAULT");
                    }
                    if (optionalArg.Equals("Employee_ID"))
                    {
                        arg += string.Format(" {0} {1}", QuoteArgument(eventInfo.EmployeeId), "---DEFAULT");
                    }
                    if (optionalArg.Equals("LatLon"))
                    {
                        arg += string.Format(" {0} {1}", QuoteArgument(eventInfo.LatLon), "---DEFAULT");
                    }
                    if (optionalArg.Equals("Peripheral_ID"))
                    {
                        arg += string.Format(" {0} {1}",peripheral.PeripheralId, "---DEFAULT");
                    }
                    if (optionalArg.Equals("Shift_Group_ID"))
                    {
                        // Only the first shift group is sent; a null or empty list sends -1.
                        if (eventInfo.ShiftGrops != null && eventInfo.ShiftGrops.Count > 0)
                        {
                            arg += string.Format(" {0} {1}", eventInfo.ShiftGrops[0], "---DEFAULT");
                        }
                        else
                        {
                            arg += string.Format(" {0} {1}", -1, "---DEFAULT");
                        }
                    }
                    if (optionalArg.Equals("Date"))
                    {
                        arg += string.Format(" {0} {1}", eventInfo.TimeStamp.Date.ToString("yyyy-MM-dd"), "---DEFAULT");
                    }
                    if (optionalArg.Equals("Time"))
                    {
                        // The time of day is written in 24-hour form with escaped colons, e.g.
                        // 09:05:30.
                        arg += string.Format(" {0} {1}", eventInfo.TimeStamp.TimeOfDay.ToString(@"hh\:mm\:ss"), "---DEFAULT");
                    }
                    if (optionalArg.Equals("Raw_Value"))
                    {
                        // When there is no raw value, this pair is left out entirely, so every
                        // pair after it moves one position earlier in the argument string.
                        if (typeValue != null && typeValue.RawValue != null)
                            arg += string.Format(" {0} {1}", QuoteArgument(typeValue.RawValue), "---DEFAULT");
                    }
                    if (optionalArg.Equals("Device_Address"))
                    {
                        arg += string.Format(" {0} {1}", QuoteArgument(eventInfo.Address), "---DEFAULT");
                    }
                }
            }
            // For .cmd targets, every "%" is removed from the whole argument string, including
            // values inside quotes.
            if (externalExecutable.RawExecutablePath.EndsWith(".cmd")) arg = arg.Replace("%", string.Empty);
            if (!string.IsNullOrEmpty(arg)) p.StartInfo.Arguments = arg;
            // Redirecting the streams requires UseShellExecute false. Client-side .cmd targets
            // also bypass the shell and get no window, while other client targets keep the default
            // start settings.
            if (serverSide)
            {
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
            }
            else if (externalExecutable.RawExecutablePath.EndsWith(".cmd"))
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
            }
            p.Start();
            if (serverSide)
            {
                // Closing input lets a program waiting on stdin continue. Stderr is read
                // asynchronously while stdout is drained on this thread, so neither pipe can fill
                // and stall the child. Output text is discarded, and any error text throws before
                // WaitForExit is reached.
                p.StandardInput.Close();
                var errorReader = p.StandardError.ReadToEndAsync();
                p.StandardOutput.ReadToEnd();
                var errorString = errorReader.Result;
                if (!string.IsNullOrEmpty(errorString))
                {
                    throw new Exception(errorString);
                }
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Returns text unchanged when it is empty or contains no space, tab, quote or shell
        /// metacharacter. Otherwise it removes all double quotes, wraps the rest in quotes and
        /// doubles any trailing backslashes so the closing quote is not escaped: my dir\ becomes
        /// "my dir\\".
        /// </summary>
        private static string QuoteArgument(object value)
        {
            var text = Convert.ToString(value);
            if (string.IsNullOrEmpty(text) ||
                text.IndexOfAny(new[] {' ', '\t', '"', '&', '|', '<', '>', '^', '(', ')'}) < 0)
            {
                return text;
            }
            var quoted = text.Replace("\"", string.Empty);
            var trailing = quoted.Length - quoted.TrimEnd('\\').Length;
            return "\"" + quoted + new string('\\', trailing) + "\"";
        }

        #endregion
    }
}
