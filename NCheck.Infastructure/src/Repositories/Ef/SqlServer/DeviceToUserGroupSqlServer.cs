/*
 * Entity row linking one device to one user group, holding both foreign key ids beside virtual
 * navigation properties to each side.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Device To User Group
    /// Relationship Class
    /// </summary>
    public class DeviceToUserGroupSqlServer
    {
        public long DeviceToUserGroupId { get; set; }

        public long DeviceId { get; set; }

        public long UserGroupId { get; set; }

        public virtual DeviceSqlServer DeviceSqlServer { get; set; }

        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
