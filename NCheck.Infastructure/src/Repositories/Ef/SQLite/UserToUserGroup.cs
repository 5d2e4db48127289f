/*
 * Join entity linking one user to one user group, with navigation properties to both sides.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class UserToUserGroup
    {
        public long UserId { get; set; }

        public long UserGroupId { get; set; }

        public long UserToUserGroupId { get; set; }

        public virtual User User { get; set; }
        public virtual UserGroup UserGroup { get; set; }
    }
}
