using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;
using CaptureModuleSample;
using Neurotec.NCheck.Device;
using Xunit;

namespace NCheck.Tests
{
    // Part 009: a third-party capture module (tests/CaptureModuleSample: a CaptureDeviceService
    // subclass, as a module author writes it) loaded from its file by ExternalCaptureDevice, as the
    // client's FingerCaptureDevice does for a registered third-party peripheral.
    public class DeviceExternalCaptureTests
    {
        // Mono has no PresentationCore, which the listener's onCaptureDataReceived names
        // (ImageSource). For the run here that one type name is supplied by an empty dynamic
        // assembly; the module sends no picture, so nothing else of WPF is needed.
        private static AssemblyBuilder sPresentationCore;

        static DeviceExternalCaptureTests()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,"))
                {
                    return null;
                }
                if (sPresentationCore == null)
                {
                    sPresentationCore = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                    sPresentationCore.DefineDynamicModule("PresentationCore")
                        .DefineType("System.Windows.Media.ImageSource", TypeAttributes.Public | TypeAttributes.Abstract).CreateType();
                }
                return sPresentationCore;
            };
        }

        public DeviceExternalCaptureTests()
        {
            SampleFingerModule.Calls.Clear();
        }

        [Fact]
        public void ModuleLoadedFromItsFileConnectsCapturesAndReportsToTheListener()
        {
            var listener = new RecordingListener();
            var device = new ExternalCaptureDevice(typeof(SampleFingerModule).Assembly.Location, "reader-1");
            device.SetCaptureDeviceListener(listener);

            device.Connect();
            device.Capture(CaptureDataType.FINGERPRINT, new Point(500, 500));

            Assert.Equal(new[] { CaptureDeviceStatus.READY, CaptureDeviceStatus.CAPTURING }, listener.Statuses.ToArray());
            Assert.Equal(CaptureDataType.FINGERPRINT, listener.DataType);
            Assert.Equal("reader-1", listener.Text);
            Assert.Equal(new byte[] { 1, 2, 3 }, listener.Template);
        }

        [Fact]
        public void AModuleThatReportsItsDeviceDisconnectedIsHeardAsDisconnected()
        {
            var listener = new RecordingListener();
            var device = new ExternalCaptureDevice(typeof(SampleFingerModule).Assembly.Location);
            device.SetCaptureDeviceListener(listener);

            device.Connect();
            device.Disconnect();

            Assert.Equal(new[] { CaptureDeviceStatus.READY, CaptureDeviceStatus.DISCONECTED }, listener.Statuses.ToArray());
        }

        [Fact]
        public void SecondCaptureWaitsForCancelAndDisconnectCancelsBeforeStop()
        {
            var device = new ExternalCaptureDevice(typeof(SampleFingerModule).Assembly.Location);
            device.SetCaptureDeviceListener(new RecordingListener());
            device.Capture(CaptureDataType.FINGERPRINT, new Point());
            device.Connect();
            device.Capture(CaptureDataType.FINGERPRINT, new Point());
            device.Capture(CaptureDataType.FINGERPRINT, new Point());
            device.CancelCapture(CaptureDataType.FINGERPRINT);
            device.Capture(CaptureDataType.FINGERPRINT, new Point());
            device.Disconnect();

            Assert.Equal(new[] { "Start", "Capture", "Cancel DEFAULT", "Capture", "Cancel DEFAULT", "Stop" }, SampleFingerModule.Calls.ToArray());
        }
    }
}
