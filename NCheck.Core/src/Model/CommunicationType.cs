/*
 * Data-contract enum for how a device is reached. NotDefined sits at 2 rather than 0, so an unset
 * field of this type reads as Usb.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="CommunicationType")]
    public enum CommunicationType
    {
        [EnumMember()]
        Usb = 0,
        [EnumMember()]
        Serial = 1,
        [EnumMember()]
        NotDefined = 2,
        [EnumMember()]
        Networked = 3,
        [EnumMember()]
        COMDLL = 4,
    }
}
