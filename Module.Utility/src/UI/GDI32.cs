/*
 * Declares the gdi32 DeleteObject call so managed code can free GDI handles it creates, such as
 * bitmap handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Module.Utility.UI
{
    public class GDI32
    {

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
