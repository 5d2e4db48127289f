using System;

// The native layouts and constants that the files beside this one name by their scrambled names
// (RawInput.Header, RawData.Keyboard/.Hid, BroadcastDeviceInterface.DeviceType, and the message
// type of Native.NativeMethods.MessageHandler). Written from the Win32 layouts they stand for.

namespace CY8ofVj5laJDIp64pg
{
    /// <summary>
    /// Header of a raw input packet (RAWINPUTHEADER).
    /// </summary>
    internal struct PmJEmGQqEEAlLwDLOv
    {
        /// <summary>
        /// 0 mouse, 1 keyboard, 2 other HID.
        /// </summary>
        public uint Type;
        public uint Size;
        public IntPtr Device;
        public IntPtr WParam;
    }
}

namespace Q302BUVqYOGTB0TScX
{
    /// <summary>
    /// Keyboard part of a raw input packet (RAWKEYBOARD).
    /// </summary>
    internal struct QJM3TPdMakPsCZYDaj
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
}

namespace LnAnxCON22woysYNRP
{
    /// <summary>
    /// HID part of a raw input packet (RAWHID); the data bytes follow Count.
    /// </summary>
    internal struct Ym4kfbMDQmpqONcwvn
    {
        public uint Size;
        public uint Count;
        public byte RawData;
    }
}

namespace IR9L7hytydIFduPOAX
{
    /// <summary>
    /// Device types of a device broadcast (DBT_DEVTYP_*).
    /// </summary>
    internal enum HRDhp3caRm8xykmLXh
    {
        Oem = 0,
        Volume = 2,
        Port = 3,
        DeviceInterface = 5,
        Handle = 6
    }
}

namespace VA4Fx9KovcLOnbGbGP
{
    /// <summary>
    /// The window messages this library handles.
    /// </summary>
    internal enum awoZnbbLjFmrXeJPRw
    {
        Input = 0x00FF,
        KeyDown = 0x0100,
        KeyUp = 0x0101,
        SysKeyDown = 0x0104,
        SysKeyUp = 0x0105
    }
}
