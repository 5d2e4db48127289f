/*
 * Data-contract enum of seven entity kinds, 0 to 6, including UserGroupUser, which EntityEnum
 * lacks; User is 0 here.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;

    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="EntityTypeEnum")]
    public enum EntityTypeEnum
    {
        [EnumMember()]
        User = 0,
        [EnumMember()]
        UserGroup = 1,
        [EnumMember()]
        Task = 2,
        [EnumMember()]
        PeripheralMapping = 3,
        [EnumMember()]
        Device = 4,
        [EnumMember()]
        UserGroupUser = 5,
        [EnumMember()]
        Peripheral = 6,
    }
}
