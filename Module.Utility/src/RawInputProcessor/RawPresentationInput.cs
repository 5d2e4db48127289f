using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using RawInputProcessor.Win32;

namespace RawInputProcessor
{
    /// <summary>
    /// Raw keyboard input of a WPF window: registers the window for the input of every keyboard-like
    /// device and raises <see cref="KeyPressed"/> for each key, naming the device that sent it, so
    /// that readers which type like a keyboard can be told apart.
    /// </summary>
    public class RawPresentationInput : IDisposable
    {
        private const int RIDEV_INPUTSINK = 0x00000100;
        private const uint RID_INPUT = 0x10000003;
        private const uint RIDI_DEVICENAME = 0x20000007;
        private const uint RIM_TYPEKEYBOARD = 1;

        private readonly RawInputCaptureMode _captureMode;
        private readonly Dictionary<IntPtr, RawKeyboardDevice> _devices = new Dictionary<IntPtr, RawKeyboardDevice>();
        private readonly RawKeyboard _keyboardDriver = new RawKeyboard();
        private int _handledVirtualKey = -1;
        private HwndSource _source;

        public event EventHandler<RawInputEventArgs> KeyPressed;

        /// <summary>The keyboard-like devices attached now (see <see cref="RawKeyboard.DeviceList"/>).</summary>
        public RawKeyboard KeyboardDriver
        {
            get { return _keyboardDriver; }
        }

        public RawPresentationInput(Window window, RawInputCaptureMode captureMode)
        {
            _captureMode = captureMode;
            var helper = new WindowInteropHelper(window);
            if (helper.Handle != IntPtr.Zero)
            {
                Attach(helper.Handle);
            }
            else
            {
                window.SourceInitialized += (sender, e) => Attach(helper.Handle);
            }
        }

        private void Attach(IntPtr hwnd)
        {
            _source = HwndSource.FromHwnd(hwnd);
            _source.AddHook(Hook);

            // Usage page 1, usage 6: keyboards. Any mode but Foreground also takes input while the
            // window is in the background.
            var device = new RawInputDevice
            {
                UsagePage = 1,
                Usage = 6,
                Flags = _captureMode == RawInputCaptureMode.Foreground ? 0 : RIDEV_INPUTSINK,
                Target = hwnd
            };

            if (!RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf(typeof(RawInputDevice))))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>Stops taking the window's raw input: no more KeyPressed.</summary>
        public void Dispose()
        {
            if (_source != null)
            {
                _source.RemoveHook(Hook);
                _source = null;
            }
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((WindowMessage)msg)
            {
                case WindowMessage.Input:
                    ProcessInput(lParam);
                    break;
                case WindowMessage.KeyDown:
                case WindowMessage.SysKeyDown:
                case WindowMessage.KeyUp:
                case WindowMessage.SysKeyUp:
                    // The key message follows the raw input of the same key: a key the handler
                    // marked as handled goes no further.
                    if (_handledVirtualKey == wParam.ToInt32())
                    {
                        handled = true;
                        _handledVirtualKey = -1;
                    }

                    break;
            }

            return IntPtr.Zero;
        }

        private void ProcessInput(IntPtr inputHandle)
        {
            RawInput input;
            uint size = (uint)Marshal.SizeOf(typeof(RawInput));
            uint read = GetRawInputData(inputHandle, RID_INPUT, out input, ref size, (uint)Marshal.SizeOf(typeof(RawInputHeader)));
            if (read == uint.MaxValue || input.Header.Type != RIM_TYPEKEYBOARD)
            {
                return;
            }

            var message = (WindowMessage)input.Data.Keyboard.Message;
            var state = message == WindowMessage.KeyDown || message == WindowMessage.SysKeyDown ? KeyPressState.Down : KeyPressState.Up;
            var args = new RawInputEventArgs(GetDevice(input.Header.Device), state, input.Data.Keyboard.VirtualKey);

            var keyPressed = KeyPressed;
            if (keyPressed != null)
            {
                keyPressed(this, args);
            }

            if (args.Handled)
            {
                _handledVirtualKey = args.VirtualKey;
            }
        }

        private RawKeyboardDevice GetDevice(IntPtr deviceHandle)
        {
            RawKeyboardDevice device;
            if (!_devices.TryGetValue(deviceHandle, out device))
            {
                string name = string.Empty;
                uint length = 0;
                if (deviceHandle != IntPtr.Zero && GetRawInputDeviceInfo(deviceHandle, RIDI_DEVICENAME, null, ref length) == 0 && length > 0)
                {
                    var buffer = new StringBuilder((int)length);
                    GetRawInputDeviceInfo(deviceHandle, RIDI_DEVICENAME, buffer, ref length);
                    name = buffer.ToString();
                }

                device = new RawKeyboardDevice(name, RawDeviceType.Keyboard, deviceHandle, name);
                _devices[deviceHandle] = device;
            }

            return device;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDevice
        {
            public ushort UsagePage;
            public ushort Usage;
            public int Flags;
            public IntPtr Target;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RawInputDevice[] devices, uint count, uint size);

        [DllImport("user32.dll")]
        private static extern uint GetRawInputData(IntPtr rawInput, uint command, out RawInput data, ref uint size, uint headerSize);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetRawInputDeviceInfo(IntPtr device, uint command, StringBuilder data, ref uint size);
    }
}
