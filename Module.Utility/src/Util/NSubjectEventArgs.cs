/*
 * Event argument that wraps one Neurotec biometric subject in a read-write property; it holds
 * whatever reference is assigned and starts out null.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NSubjectEventArgs : EventArgs
    {
        private Neurotec.Biometrics.NSubject subject;
        public Neurotec.Biometrics.NSubject Subject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return subject; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { subject = value; }
        }
    }
}
