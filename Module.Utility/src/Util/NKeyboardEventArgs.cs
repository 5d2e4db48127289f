/*
 * Event argument that carries a keyboard login record, a login name and password pair, in one
 * read-write property that is null until set.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NKeyboardEventArgs : EventArgs
    {
        private NKeyboardLoginInformation keyboardLogin;
        public NKeyboardLoginInformation KeyboardLogin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return keyboardLogin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { keyboardLogin = value; }
        }
    }
}
