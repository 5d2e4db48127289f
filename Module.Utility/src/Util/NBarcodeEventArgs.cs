/*
 * Event argument that carries a barcode login record in a single read-write property; the property
 * is null until set and is not validated.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NBarcodeEventArgs : EventArgs
    {
        private NBarcodeLoginInformation barcodeLogin;
        public NBarcodeLoginInformation BarcodeLogin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return barcodeLogin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { barcodeLogin = value; }
        }
    }
}
