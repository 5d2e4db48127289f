/*
 * Declares two scanner modes, Usb and Serial, with underlying values zero and one.
 */
namespace NCheckBioAttendance.GUI.Controls
{
    public enum ScannerMode
    {
        Usb,
        Serial
    }
}
