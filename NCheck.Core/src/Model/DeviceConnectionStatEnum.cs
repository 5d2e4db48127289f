/*
 * Data-contract enum for a device's enabled and connection state. Values 0 to 4 give general
 * state; 5 to 8 are the EnabledAll variants for Keyboard, Face, Fp and Rfid, and 9 to 12 are the
 * EnabledConnected variants for the same four kinds in the same order.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="DeviceConnectionStatEnum")]
    public enum DeviceConnectionStatEnum
    {
        [EnumMember()]
        NotDefined = 0,
        [EnumMember()]
        Disabled = 1,
        [EnumMember()]
        Enabled = 2,
        [EnumMember()]
        EnabledAndConnected = 3,
        [EnumMember()]
        EnabledAndDisconnected = 4,
        [EnumMember()]
        EnabledAllKeyboard = 5,
        [EnumMember()]
        EnabledAllFace = 6,
        [EnumMember()]
        EnabledAllFp = 7,
        [EnumMember()]
        EnabledAllRfid = 8,
        [EnumMember()]
        EnabledConnectedKeyboard = 9,
        [EnumMember()]
        EnabledConnectedFace = 10,
        [EnumMember()]
        EnabledConnectedFp = 11,
        [EnumMember()]
        EnabledConnectedRfid = 12,
    }
}
