// Stand-in for the vendor SDK (namespace Neurotec.Biometrics): the enumerations the project uses,
// with only the members it names. Values are this stand-in's own.
using System;

namespace Neurotec.Biometrics
{
    public enum NBiometricStatus
    {
        Ok = 1,
        Canceled,
        InternalError,
        QualityCheckFailed
    }

    [Flags]
    public enum NBiometricOperations
    {
        Capture = 1,
        DetectSegments = 2,
        CreateTemplate = 4
    }

    [Flags]
    public enum NBiometricType
    {
        Face = 1,
        Finger = 2,
        Iris = 4
    }

    public enum NBiometricCaptureOptions
    {
        None = 0
    }

    public enum NTemplateSize
    {
        Small,
        Medium,
        Large
    }

    public enum NLivenessMode
    {
        None = 0
    }

    [Flags]
    public enum NLivenessAction
    {
        None = 0,
        KeepStill = 1,
        Blink = 2,
        RotateYaw = 4,
        KeepRotatingYaw = 8,
        TurnToCenter = 16,
        TurnLeft = 32,
        TurnRight = 64,
        TurnUp = 128,
        TurnDown = 256
    }

    public enum NFPosition
    {
    }

    public enum NEPosition
    {
        Unknown = 0,
        Both
    }

    public enum NFMinutiaType
    {
        End = 1,
        Bifurcation
    }
}
