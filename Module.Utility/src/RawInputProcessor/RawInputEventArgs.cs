using System;
using System.Windows.Input;

namespace RawInputProcessor
{
    /// <summary>
    /// One key press or release of a device. Setting <see cref="Handled"/> keeps the key from the
    /// window's own keyboard handling.
    /// </summary>
    public class RawInputEventArgs : EventArgs
    {
        public RawInputEventArgs(RawKeyboardDevice device, KeyPressState keyPressState, int virtualKey)
        {
            Device = device;
            KeyPressState = keyPressState;
            VirtualKey = virtualKey;
            Key = KeyInterop.KeyFromVirtualKey(virtualKey);
        }

        public RawKeyboardDevice Device { get; private set; }

        public KeyPressState KeyPressState { get; private set; }

        public int VirtualKey { get; private set; }

        public Key Key { get; private set; }

        public bool Handled { get; set; }
    }
}
