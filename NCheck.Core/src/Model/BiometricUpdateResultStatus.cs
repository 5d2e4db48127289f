/*
 * Data-contract enum for the outcome of a biometric update. Each member carries EnumMember, so
 * serializers send it by name under the NCheck.Core.Model namespace. Success is 0 and thus the
 * default.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    [DataContractAttribute(Namespace = "NCheck.Core.Model", Name = "BiometricUpdateResultStatus")]
    public enum BiometricUpdateResultStatus
    {
        [EnumMember()]
        Success = 0,
        [EnumMember()]
        ExtractionFailed = 1,
        [EnumMember()]
        DuplicateFound = 2,
        [EnumMember()]
        UpdateFailed = 3,
        [EnumMember()]
        SystemError = 4,
        [EnumMember()]
        RecordNotFound = 5,
        [EnumMember()]
        RefreshSuccess = 6,
    }
}
