/*
 * Win32 interop record pairing a raw input device handle with its numeric type code.
 */
using System;

namespace RawInputProcessor.Win32
{
    internal struct RawInputDeviceList
    {
        public IntPtr DeviceHandle;
        public UInt32 DeviceType;
    }
}
