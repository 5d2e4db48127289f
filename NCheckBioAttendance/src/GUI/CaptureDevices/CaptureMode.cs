/*
 * Declares three capture modes a caller can pick: Photo, Enroll and Identify.
 */
namespace NCheckBioAttendance.GUI.CaptureDevices
{
    public enum CaptureMode
    {
        Photo,
        Enroll,
        Identify
    }
}
