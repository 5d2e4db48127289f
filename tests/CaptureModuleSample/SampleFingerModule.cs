using System.Collections.Generic;
using System.Windows;
using Neurotec.NCheck.Device;
using Neurotec.NCheck.SDK;

namespace CaptureModuleSample
{
    // The module, as a module author writes it: reports ready on Start and disconnected on Stop,
    // and on Capture sends the device reference it was given and a template. Calls records what
    // reached it.
    public class SampleFingerModule : CaptureDeviceService
    {
        public static readonly List<string> Calls = new List<string>();

        public override string GetName() { return "Sample finger module"; }
        public override CaptureDataType[] GetCaptureTypes() { return new[] { CaptureDataType.FINGERPRINT }; }
        public override Point[] GetImageSizes() { return new[] { new Point(500, 500) }; }

        public override void Start()
        {
            Calls.Add("Start");
            statusChanged(CaptureDeviceStatus.READY);
        }

        public override void Stop()
        {
            Calls.Add("Stop");
            statusChanged(CaptureDeviceStatus.DISCONECTED);
        }

        public override void Capture(CaptureDataType dataType, Point resolution)
        {
            Calls.Add("Capture");
            statusChanged(CaptureDeviceStatus.CAPTURING);
            sendCapturedData(dataType, null, GetDeviceRef(), new byte[] { 1, 2, 3 });
        }

        public override void CancelCapture(CaptureDataType dataType) { Calls.Add("Cancel " + dataType); }
        public override void ShowMessage(DisplayMessageType type, string msg) { }
        public override void ShowResults(string name, int inout, string time1, string time2) { }
    }
}
