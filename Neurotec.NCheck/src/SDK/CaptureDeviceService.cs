/*
 * Base class that a capture module subclasses; ExternalCaptureDevice finds it by reflection and
 * creates it through a parameterless constructor. The subclass implements the device operations
 * and reports back through statusChanged and sendCapturedData. These forward to the listener that
 * is set before Start, and reports are dropped when no listener is set. GetInfo and GetStatus push
 * the current values to the listener instead of returning them.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Neurotec.NCheck.Device;

namespace Neurotec.NCheck.SDK
{
    public abstract class CaptureDeviceService
    {      
        /// <summary>
        /// Starts as DISCONECTED, the enum's zero value, so a GetStatus before any statusChanged
        /// reports DISCONECTED.
        /// </summary>
        private CaptureDeviceStatus Status;

        private ICaptureDeviceListener mCaptureDeviceListener;

        private string mDeviceRef;

        public abstract String GetName();
        public abstract CaptureDataType[] GetCaptureTypes();
        public abstract Point[] GetImageSizes();
        public abstract void Start();
        public abstract void Stop();
        public abstract void Capture(CaptureDataType dataType, Point resolution);
        public abstract void CancelCapture(CaptureDataType dataType);
        public abstract void ShowMessage(DisplayMessageType type, String msg);
        public abstract void ShowResults(String name, int inout, String time1, String time2);

        /// <summary>
        /// Synchronized locks on this instance while the field is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void setStatus(CaptureDeviceStatus status)
        {
            this.Status = status;
        }
        
        public void sendInfo()
        {
            if (mCaptureDeviceListener != null)
            {
                mCaptureDeviceListener.onDeviceInfoReceived(GetName(), GetCaptureTypes().ToList(),
                    GetImageSizes().ToList());
            }
        }

        private void sendStatus()
        {
            if (mCaptureDeviceListener != null)
            {
                mCaptureDeviceListener.onDeviceStatusReceived(Status);
            }
        }

        public void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener)
        {
            this.mCaptureDeviceListener = captureDeviceListener;
        }

        public void statusChanged(CaptureDeviceStatus status)
        {
            // DISCONECTED is forwarded without being stored, so Status keeps the last other value.
            // For example, after READY and then DISCONECTED, the listener sees DISCONECTED, but a
            // later GetStatus reports READY.
            if (status != CaptureDeviceStatus.DISCONECTED)
            {
                setStatus(status);
            }
            else if (mCaptureDeviceListener != null)
            {
                mCaptureDeviceListener.onDeviceStatusReceived(status);
                return;
            }

            sendStatus();
        }

        public void sendCapturedData(CaptureDataType dataType, ImageSource imageData, String strData, byte[] binaryData)
        {
            if (mCaptureDeviceListener != null)
            {
                mCaptureDeviceListener.onCaptureDataReceived(dataType, imageData, strData, binaryData);
            }
        }

        public virtual void Configure(String devRef = null)
        {
            // Modules that support configuration override this; the test window calls it and shows
            // the exception for the others.
            throw new NotSupportedException();
        }

        public void GetInfo()
        {
            sendInfo();
        }

        public void GetStatus()
        {
            sendStatus();
        }

        public void SetDeviceRef(String devRef)
        {
            this.mDeviceRef = devRef;
        }

        protected String GetDeviceRef()
        {
            return mDeviceRef;
        }
    }
}
