/*
 * Splits a command-line string into separate arguments by calling the Windows shell's
 * CommandLineToArgvW, copies each returned wide string into a managed array, and frees the native
 * buffer with LocalFree. It also declares a message-handler delegate that takes a window message
 * and its two parameters and reports through an out flag whether the message was handled.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Native
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] CommandLineToArgs(string commandLine)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                int num = 0;
                ptr = CommandLineToArgv(commandLine, out num);
                if (ptr == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
                string[] strArray = new string[num];
                for (int i = 0; i < num; i++)
                {
                    // Each slot in the returned array is pointer-sized, so argument i is read at
                    // byte offset i times IntPtr size; in a 64-bit process the third argument is
                    // at offset 16.
                    IntPtr ptr2 = Marshal.ReadIntPtr(ptr, i * Marshal.SizeOf(typeof(IntPtr)));
                    strArray[i] = Marshal.PtrToStringUni(ptr2);
                }
                return strArray;
            }
            finally
            {
                // Runs whether the copy loop finishes or throws, so the native buffer is released
                // in both cases.
                LocalFree(ptr);
            }
        }
        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr handle);
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgv([MarshalAs(UnmanagedType.LPWStr)] string commandLine, out int argumentCount);
        public delegate IntPtr MessageHandler(RawInputProcessor.Win32.WindowMessage uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
