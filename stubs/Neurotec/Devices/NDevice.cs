// Stand-in for the vendor SDK's devices (Neurotec.Devices.NDevice, NCamera, NFScanner,
// NIrisScanner, NDeviceType): only the members the project calls. No device is ever found (see
// NDeviceManager), so none of these is ever made.
using System;
using Neurotec.Biometrics;
using Neurotec.Images;
using Neurotec.Media;

namespace Neurotec.Devices
{
    [Flags]
    public enum NDeviceType
    {
        None = 0,
        Camera = 1,
        FScanner = 2,
        FingerScanner = 4,
        IrisScanner = 16,
        MultimediaOther = 32,
        CaptureDevice = Camera | FScanner | FingerScanner | IrisScanner | MultimediaOther
    }

    public abstract class NDevice
    {
        internal NDevice()
        {
        }

        public string Id { get; internal set; }

        public NDeviceType DeviceType { get; internal set; }

        public string DisplayName { get; internal set; }

        public string Model { get; internal set; }

        public bool IsAvailable { get; internal set; }
    }

    public sealed class NCamera : NDevice
    {
        private NCamera()
        {
        }

        public bool IsCapturing { get; private set; }

        public void StartCapturing()
        {
            throw new NotSupportedException();
        }

        public void StopCapturing()
        {
        }

        public NImage GetFrame()
        {
            throw new NotSupportedException();
        }

        public NMediaType[] GetFormats()
        {
            return new NMediaType[0];
        }

        public void SetCurrentFormat(NMediaType format)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class NFScanner : NDevice
    {
        private NFScanner()
        {
        }
    }

    public sealed class NIrisScanner : NDevice
    {
        private NIrisScanner()
        {
        }

        public NEPosition[] GetSupportedPositions()
        {
            return new NEPosition[0];
        }
    }
}
