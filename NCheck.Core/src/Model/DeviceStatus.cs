/*
 * Data-contract enum for a device's lifecycle state; NotDefined is 0, so an unset field reads as
 * NotDefined.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;


    [DataContractAttribute(Namespace = "NCheck.Core.Model", Name = "DeviceStatus")]
    public enum DeviceStatus
    {
        [EnumMember()]
        NotDefined = 0,
        [EnumMember()]
        Blocked = 1,
        [EnumMember()]
        Active = 2 ,
        [EnumMember()]
        Deleted = 3
    }

}
