using System;
using System.Runtime.InteropServices;

namespace RawInputProcessor.Win32
{
    /// <summary>
    /// Size must count the whole struct, including the single Name character.
    /// </summary>
    internal struct BroadcastDeviceInterface
    {
        public int Size;
        public BroadcastDeviceType DeviceType;
        private readonly int Reserved;
        public Guid ClassGuid;
        /// <summary>
        /// Only the first character of the name fits here.
        /// </summary>
        public Char Name;
    }
}
