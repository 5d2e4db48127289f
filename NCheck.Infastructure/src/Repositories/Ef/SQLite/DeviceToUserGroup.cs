/*
 * Join entity linking one Device to one UserGroup, with both foreign key values beside the
 * matching navigation properties.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class DeviceToUserGroup
    {
        public long DeviceToUserGroupId { get; set; }
        public long DeviceId { get; set; }
        public long UserGroupId { get; set; }


        public virtual Device Device { get; set; }
        public virtual UserGroup UserGroup { get; set; }
    }
}
