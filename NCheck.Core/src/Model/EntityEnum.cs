/*
 * Data-contract enum naming record kinds, numbered 0 to 14 with Device first. Its numbering
 * differs from EntityTypeEnum (User is 3 here and 0 there), so a value from one cannot be cast to
 * the other by number.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="EntityEnum")]
    public enum EntityEnum
    {
        [EnumMember()]
        Device = 0,
        [EnumMember()]
        EventLog = 1,
        [EnumMember()]
        Customer = 2,
        [EnumMember()]
        User = 3,
        [EnumMember()]
        UserGroup = 4,
        [EnumMember()]
        Event = 5,
        [EnumMember()]
        Task = 6,
        [EnumMember()]
        Location = 7,
        [EnumMember()]
        Peripheral = 8,
        [EnumMember()]
        DbGuid = 9,
        [EnumMember()]
        ExternalExecutable = 10,
        [EnumMember()]
        Settings = 11,
        [EnumMember()]
        DeleteLog = 12,
        [EnumMember()]
        PeripheralMapping = 13,
        [EnumMember()]
        DeviceUserGroup = 14,
    }
}
