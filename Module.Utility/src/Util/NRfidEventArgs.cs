/*
 * Event argument that carries an RFID login record, with its identifiers and alarm number, in a
 * single read-write property that is null until set.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NRfidEventArgs : EventArgs
    {
        private RfidLoginInformation rfidLogin;
        public RfidLoginInformation RfidLogin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return rfidLogin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { rfidLogin = value; }
        }
    }
}
