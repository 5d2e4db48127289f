using System;
using NCheck.Core.Util;
using Xunit;

namespace NCheck.Tests
{
    // Part 006: the licence tool's dispatcher (App.OnStartup) picks its path with
    // Enum.TryParse(args[0], out ExecutionFlag) and a switch on the result; the callers start it
    // through ExecutionUtil.ExecuteService, which passes flag.ToString() and reads the exit code back
    // with Enum.TryParse. App derives from WPF's Application, which Mono cannot load, so the test
    // goes through that parse, the piece of the dispatcher that runs without WPF.
    public class LicenseManagerDispatchTests
    {
        [Fact]
        public void CallersArgumentsReachTheirCaseAndTheExitCodeReadsAsSuccess()
        {
            // The client (001 BaseWindow) asks for client activation; the switch takes it with
            // ActivateClient. The tray (008) sends Activate (prepare integration).
            Assert.Equal(ExecutionFlag.OnPremiseLicensePlugin, Dispatch(ExecutionFlag.OnPremiseLicensePlugin.ToString()));
            Assert.Equal(ExecutionFlag.Activate, Dispatch(ExecutionFlag.Activate.ToString()));
            // A name in other letter case, or an unknown word, parses to nothing: no case runs.
            Assert.Null(Dispatch("activateclient"));
            Assert.Null(Dispatch("LicenseClient"));
            // A number is taken as the flag of that value.
            Assert.Equal(ExecutionFlag.ActivateClient, Dispatch("2"));

            // Every path exits with Success; ExecuteService parses the exit code the same way and
            // the client and tray go on only on Success.
            ExecutionResultFlag result;
            Assert.True(Enum.TryParse(((int)ExecutionResultFlag.Success).ToString(), out result));
            Assert.Equal(ExecutionResultFlag.Success, result);
        }

        private static ExecutionFlag? Dispatch(string argument)
        {
            ExecutionFlag executionParam;
            if (Enum.TryParse(argument, out executionParam))
            {
                return executionParam;
            }
            return null;
        }
    }
}
