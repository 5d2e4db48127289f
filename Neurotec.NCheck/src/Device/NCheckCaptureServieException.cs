/*
 * Exception type that carries no message or data of its own.
 */
using System;

namespace Neurotec.NCheck.Device
{
    public class NCheckCaptureServieException : Exception
    {
        public NCheckCaptureServieException() { }
    }
}
