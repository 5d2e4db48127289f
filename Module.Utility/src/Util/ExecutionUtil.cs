/*
 * Starts an executable from baseFolder through the shell with an elevation request, passing the
 * flag's name as its only argument. It then reports the outcome as an ExecutionResultFlag. When
 * waiting, the process exit code becomes the result, and any exception while starting or waiting
 * becomes FileMissingFailure.
 */
using NCheck.Core.Util;
using System;
using System.Diagnostics;
using System.IO;

namespace Module.Utility.Util
{
    public class ExecutionUtil
    {
        public static ExecutionResultFlag ExecuteService(string baseFolder, ExecutionFlag flag, bool resetLicensing, bool waitForService = true)
        {
            var executionResult = ExecutionResultFlag.Unknown;
            string path = Path.Combine(baseFolder, UtilLibrary.CEXE);

            // The runas verb asks for elevation, and the shell honours it only because
            // UseShellExecute is true.
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = path,
                Verb = "runas",
                Arguments = flag.ToString(),
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true
            };

            if (waitForService)
            {
                try
                {
                    Process executable = Process.Start(info);
                    executable.WaitForExit();
                    // A numeric string always parses, even for an exit code with no named member;
                    // exit code 3 yields the value (ExecutionResultFlag)3.
                    Enum.TryParse(executable.ExitCode.ToString(), out executionResult);
                }
                catch
                {
                    // Any failure is reported this way, including a refused elevation prompt, not
                    // only a missing file.
                    return ExecutionResultFlag.FileMissingFailure;
                }
            }
            else
            {
                try
                {
                    Process.Start(info);
                    // Without waiting, the result is not known; only that the process started.
                    return ExecutionResultFlag.Unknown;
                }
                catch
                {
                    return ExecutionResultFlag.FileMissingFailure;
                }
            }

            return executionResult;
        }
    }
}
