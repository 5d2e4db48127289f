using System.Runtime.InteropServices;

namespace RawInputProcessor.Win32
{
    /// <summary>
    /// All three views share offset zero; read only the one the header's device type names.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct RawData
    {
        [FieldOffset(0)]
        internal RawInputProcessor.Win32.RawMouse Mouse;
        [FieldOffset(0)]
        internal RawInputProcessor.Win32.RawKeyboard Keyboard;
        [FieldOffset(0)]
        internal RawInputProcessor.Win32.RawHid Hid;
    }
}
