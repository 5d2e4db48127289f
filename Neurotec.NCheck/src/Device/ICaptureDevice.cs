/*
 * Declares the enums and the two interfaces that connect a capture device with its caller. The
 * caller drives the device through ICaptureDevice, and the device answers asynchronously through
 * ICaptureDeviceListener. GetInfo and GetStatus therefore return nothing; their results arrive as
 * listener callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Neurotec.NCheck.Device
{
    public enum CaptureDeviceStatus
    {
        DISCONECTED, NOT_READY, READY, CAPTURING
    } ;

    public enum CaptureDataType
    {
        DEFAULT, FINGERPRINT, FACE, IRIS, USERNAME, BARCODE, RFID, PASSWORD, PIN
    } ;

    public enum DisplayMessageType
    {
        INFO, WARNING, ERROR
    };

    public interface ICaptureDevice
    {
        void Connect();

        void Disconnect();

        void Capture(CaptureDataType dataType, Point resolution);

        void CancelCapture(CaptureDataType? dataType);

        void GetInfo();

        void GetStatus();

        void ShowMessage(DisplayMessageType type, String msg);

        void ShowResults(String name, int inOrOut, String strTimeIn, String strTimeOut);

        void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener);
    }

    // interface for a capture device to send data to the caller
    public interface ICaptureDeviceListener
    {
        void onDeviceStatusReceived(CaptureDeviceStatus status);

        /// <summary>
        /// The test window ignores calls whose imageData is null; strData and templateData carry
        /// the non-image results.
        /// </summary>
        void onCaptureDataReceived(CaptureDataType dataType, ImageSource imageData, String strData, byte[] templateData);

        void onDeviceInfoReceived(String name, List<CaptureDataType> dataTypes, List<Point> resolutions);
    };
}
