/*
 * Data-contract enum giving the reason attached to a biometric update result; None is 0 and so is
 * also the value of an unset field.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    [DataContractAttribute(Namespace = "NCheck.Core.Model", Name = "BiometricUpdateResultReason")]
    public enum BiometricUpdateResultReason
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        FaceNotFound = 1,
        [EnumMember()]
        LowQualityImage= 2,
        [EnumMember()]
        InvalidImage= 3,
    }
}
