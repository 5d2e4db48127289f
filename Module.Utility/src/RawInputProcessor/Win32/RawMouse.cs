/*
 * Explicit-layout Win32 interop struct for raw mouse input, where some fields share the same
 * bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace RawInputProcessor.Win32
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct RawMouse
    {
        [FieldOffset(0)]
        public UInt16 Flags;
        /// <summary>
        /// Buttons spans bytes 4 to 7 and overlaps ButtonFlags (bytes 4–5) and ButtonData (bytes
        /// 6–7), so writing one changes the others.
        /// </summary>
        [FieldOffset(4)]
        public UInt32 Buttons;
        [FieldOffset(4)]
        public UInt16 ButtonFlags;
        [FieldOffset(6)]
        public UInt16 ButtonData;
        [FieldOffset(8)] 
        public UInt32 RawButtons;
        [FieldOffset(12)] 
        public Int32 LastX;
        [FieldOffset(16)] 
        public Int32 LastY;
        [FieldOffset(20)] 
        public UInt32 ExtraInformation;
    }
}
