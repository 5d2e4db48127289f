/*
 * Data-contract enum for the ordering policy of events; NotDefined is 0, so an unset policy reads
 * as NotDefined rather than Sequential.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="EventExecutionPolicy")]
    public enum EventExecutionPolicy
    {
        [EnumMember()]
        NotDefined = 0,
        [EnumMember()]
        Sequential = 1,
        [EnumMember()]
        SequentialCircularMustComplete = 2,
        [EnumMember()]
        Circular = 3,
        [EnumMember()]
        RandomAccess = 4,
    }
}
