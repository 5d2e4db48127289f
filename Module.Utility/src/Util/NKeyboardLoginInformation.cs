/*
 * Holds the login name and password from a keyboard login as two read-write string properties. The
 * setters do no checks, so either value can be null or empty.
 */
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NKeyboardLoginInformation
    {
        private string loginName;
        public string LoginName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return loginName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { loginName = value; }
        }

        private string password;
        public string Password
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return password; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { password = value; }
        }
    }
}
