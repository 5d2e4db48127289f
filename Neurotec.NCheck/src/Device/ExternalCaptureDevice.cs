/*
 * Adapts a capture module loaded from a DLL to ICaptureDevice. Connect loads the first concrete
 * CaptureDeviceService subclass found in the file, gives it the device reference and listener, and
 * then starts it. Later calls are forwarded to that service only while the mReady and mCapturing
 * flags allow them. The listener and device reference must be set before Connect, because that is
 * the only place they are passed to the service.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Neurotec.NCheck.SDK;

namespace Neurotec.NCheck.Device
{
    public class ExternalCaptureDevice : ICaptureDevice
    {
        private String mModuleFileName;

        /// <summary>
        /// Set only after Start returns, so a Start that throws leaves the device unconnected and
        /// the next Connect loads a new service instance.
        /// </summary>
        private bool mReady;

        /// <summary>
        /// Cleared only by CancelCapture, either directly or through Disconnect. Receiving data
        /// does not clear it, so a second Capture is ignored until then.
        /// </summary>
        private bool mCapturing;

        private ICaptureDeviceListener mCaptureDeviceListener;

        private String mDeviceRef;

        private CaptureDeviceService mService;

        public ExternalCaptureDevice(String moduleFileName, String deviceRef = null)
        {
            this.mDeviceRef = deviceRef;
            this.mModuleFileName = moduleFileName;
        }

        public static CaptureDeviceService GetDeviceInstance(String fileName)
        {
            // Selects concrete classes that derive from CaptureDeviceService, directly or
            // indirectly. IsSubclassOf excludes the base class itself, and the query runs only
            // when the loop below enumerates it.
            var types = from moduleType in Assembly.LoadFrom(fileName).GetTypes()
                where (moduleType.IsClass && !moduleType.IsAbstract &&
                       moduleType.IsSubclassOf(typeof (CaptureDeviceService)))
                select moduleType;

            // Returns an instance of the first match in GetTypes order and ignores any others. If
            // nothing matches, the method returns null.
            foreach (var type in types)
            {
                return (CaptureDeviceService) Activator.CreateInstance(type);
            }

            return null;
        }

        public void Connect()
        {
            if (!mReady)
            {
                mService = GetDeviceInstance(this.mModuleFileName);
                mService.SetDeviceRef(mDeviceRef);
                mService.SetCaptureDeviceListener(this.mCaptureDeviceListener);
                mService.Start();
                mReady = true;
            }
        }

        public void Disconnect()
        {
            if (mReady)
            {
                // Cancels any pending capture before the service is stopped.
                CancelCapture(null);
                mService.Stop();
                mReady = false;
            }
        }

        public void Capture(CaptureDataType dataType, Point resolution)
        {
            if (mReady && !mCapturing)
            {
                mService.Capture(dataType, resolution);
                mCapturing = true;
            }
        }

        public void CancelCapture(CaptureDataType? dataType)
        {
            if (mCapturing)
            {
                mService.CancelCapture(CaptureDataType.DEFAULT);
                mCapturing = false;
            }
        }

        public void GetInfo()
        {
            if (mReady)
            {
                mService.GetInfo();
            }
        }

        public void GetStatus()
        {
            if (mReady)
            {
                mService.GetStatus();
            }
        }

        public void ShowMessage(DisplayMessageType type, String strMsg)
        {
            if (mReady)
            {
                mService.ShowMessage(type, strMsg);
            }
        }

        public void ShowResults(String name, int inOrOut, String strTimeIn, String strTimeOut)
        {
            if (mReady)
            {
                mService.ShowResults(name, inOrOut, strTimeIn, strTimeOut);
            }
        }

        public void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener)
        {
            this.mCaptureDeviceListener = captureDeviceListener;
        }
    }
}
