/*
 * Data-contract enum for a device's role. Server is -1, so no member has value 0 and a default
 * DeviceType field matches none of them.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="DeviceType")]
    public enum DeviceType
    {
        [EnumMember()]
        Server = -1,
        [EnumMember()]
        Client = 1,
        [EnumMember()]
        ControlPanel = 2,
    }
}
