using System;

// The native layouts and constants of raw input and device broadcasts that RawInput, RawData,
// BroadcastDeviceInterface and Native.NativeMethods.MessageHandler use.

namespace RawInputProcessor.Win32
{
    /// <summary>
    /// Header of a raw input packet (RAWINPUTHEADER).
    /// </summary>
    internal struct RawInputHeader
    {
        /// <summary>
        /// 0 mouse, 1 keyboard, 2 other HID.
        /// </summary>
        public uint Type;
        public uint Size;
        public IntPtr Device;
        public IntPtr WParam;
    }

    /// <summary>
    /// Keyboard part of a raw input packet (RAWKEYBOARD).
    /// </summary>
    internal struct RawKeyboard
    {
        public ushort MakeCode;
        public ushort Flags;
        private readonly ushort Reserved;
        public ushort VirtualKey;
        /// <summary>
        /// The window message the key makes (key down, key up, system key down or up).
        /// </summary>
        public uint Message;
        public uint ExtraInformation;
    }

    /// <summary>
    /// HID part of a raw input packet (RAWHID); the data bytes follow Count.
    /// </summary>
    internal struct RawHid
    {
        public uint Size;
        public uint Count;
        public byte RawData;
    }

    /// <summary>
    /// Device types of a device broadcast (DBT_DEVTYP_*).
    /// </summary>
    internal enum BroadcastDeviceType
    {
        Oem = 0,
        Volume = 2,
        Port = 3,
        DeviceInterface = 5,
        Handle = 6
    }

    /// <summary>
    /// The window messages this library handles.
    /// </summary>
    internal enum WindowMessage
    {
        Input = 0x00FF,
        KeyDown = 0x0100,
        KeyUp = 0x0101,
        SysKeyDown = 0x0104,
        SysKeyUp = 0x0105
    }
}
