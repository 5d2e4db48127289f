// Stand-in for the vendor SDK's biometric task (Neurotec.Biometrics.NBiometricTask): the subjects
// it works on and how it ended. Only the members the project calls.
using System;
using System.Collections.Generic;

namespace Neurotec.Biometrics
{
    public sealed class NBiometricTask : IDisposable
    {
        private readonly List<NSubject> subjects = new List<NSubject>();

        internal NBiometricTask()
        {
        }

        public IList<NSubject> Subjects
        {
            get { return subjects; }
        }

        public NBiometricStatus Status { get; internal set; }

        public Exception Error { get; internal set; }

        public void Dispose()
        {
        }
    }
}
