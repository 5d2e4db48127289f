using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace RawInputProcessor
{
    /// <summary>
    /// The keyboard-like devices (keyboards, RFID and barcode readers) Windows lists for raw input,
    /// by device handle, each named by its device name.
    /// </summary>
    public class RawKeyboard
    {
        private const uint RIDI_DEVICENAME = 0x20000007;
        private const uint RIM_TYPEKEYBOARD = 1;

        /// <summary>The devices attached at the time of the call.</summary>
        public Dictionary<IntPtr, RawKeyboardDevice> DeviceList
        {
            get
            {
                var devices = new Dictionary<IntPtr, RawKeyboardDevice>();
                uint count = 0;
                uint size = (uint)Marshal.SizeOf(typeof(RawInputDeviceListItem));
                if (GetRawInputDeviceList(null, ref count, size) != 0 || count == 0)
                {
                    return devices;
                }

                var list = new RawInputDeviceListItem[count];
                if (GetRawInputDeviceList(list, ref count, size) == uint.MaxValue)
                {
                    return devices;
                }

                foreach (var item in list)
                {
                    if (item.Type != RIM_TYPEKEYBOARD)
                    {
                        continue;
                    }

                    uint length = 0;
                    string name = string.Empty;
                    if (GetRawInputDeviceInfo(item.Device, RIDI_DEVICENAME, null, ref length) == 0 && length > 0)
                    {
                        var buffer = new StringBuilder((int)length);
                        GetRawInputDeviceInfo(item.Device, RIDI_DEVICENAME, buffer, ref length);
                        name = buffer.ToString();
                    }

                    devices[item.Device] = new RawKeyboardDevice(name, RawDeviceType.Keyboard, item.Device, name);
                }

                return devices;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDeviceListItem
        {
            public IntPtr Device;
            public uint Type;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetRawInputDeviceList([Out] RawInputDeviceListItem[] list, ref uint count, uint size);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetRawInputDeviceInfo(IntPtr device, uint command, StringBuilder data, ref uint size);
    }
}
