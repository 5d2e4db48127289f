using System;

namespace RawInputProcessor
{
    /// <summary>
    /// A keyboard-like input device (keyboard, RFID or barcode reader, serial reader) known by its
    /// name, which is the same for every key it sends.
    /// </summary>
    public class RawKeyboardDevice
    {
        public RawKeyboardDevice(string name, RawDeviceType type, IntPtr handle, string description)
        {
            Name = name;
            Type = type;
            Handle = handle;
            Description = description;
        }

        public string Name { get; private set; }

        public RawDeviceType Type { get; private set; }

        public IntPtr Handle { get; private set; }

        public string Description { get; private set; }
    }
}
