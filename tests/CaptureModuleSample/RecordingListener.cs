using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Neurotec.NCheck.Device;

namespace CaptureModuleSample
{
    // The host's side in the test (the client's FingerCaptureDevice in the program): keeps what the
    // device reports.
    public class RecordingListener : ICaptureDeviceListener
    {
        /// <summary>
        /// Kept in arrival order, because the tests compare the whole sequence.
        /// </summary>
        public readonly List<CaptureDeviceStatus> Statuses = new List<CaptureDeviceStatus>();
        public CaptureDataType? DataType;
        public string Text;
        public byte[] Template;

        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            Statuses.Add(status);
        }

        /// <summary>
        /// Only the last capture is kept. The picture is dropped, so a test needs no image type.
        /// </summary>
        public void onCaptureDataReceived(CaptureDataType dataType, ImageSource imageData, string strData, byte[] templateData)
        {
            DataType = dataType;
            Text = strData;
            Template = templateData;
        }

        public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<Point> resolutions)
        {
        }
    }
}
