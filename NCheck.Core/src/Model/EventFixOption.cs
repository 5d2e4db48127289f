/*
 * Data-contract enum of options for fixing an event: Ignore, ShiftStart, ShiftEnd or Custom, with
 * NotDefined at 0 as the default.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="EventFixOption")]
    public enum EventFixOption
    {
        [EnumMember()]
        NotDefined = 0,
        [EnumMember()]
        Ignore = 1,
        [EnumMember()]
        ShiftStart = 2,
        [EnumMember()]
        ShiftEnd = 3,
        [EnumMember()]
        Custom = 4,
    }
}
