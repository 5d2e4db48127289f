/*
 * Links one user to one user group by their ids, with its own UserToUserGroupId and references to
 * both records.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class UserToUserGroupSqlServer
    {
        public long UserId { get;  set; }
        public long UserGroupId { get;  set; }
        public long UserToUserGroupId { get;  set; }
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
        public virtual UserSqlServer UserSqlServer { get; set; }
    }

}
