/*
 * Enum for data-contract serialization that selects grouping of working details by user or date.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "NCheck.Core.Model")]
    public enum WorkingDetailsGroupBy { 

        [EnumMember]
        User, 

        [EnumMember]
        Date
    }
}
