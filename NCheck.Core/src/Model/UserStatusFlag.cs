/*
 * Enum of a user's status for data-contract serialization, covering whether the user is enabled
 * and their check-in state.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public enum UserStatusFlag
    {
        [EnumMember]
        NotDefined = 0,

        [EnumMember]
        Disabled = 1,

        [EnumMember]
        Enabled = 2,

        [EnumMember]
        EnabledAndCheckedIn = 3,

        [EnumMember]
        EnabledAndCheckedOut = 4
    }
}
