/*
 * Links one device group to an id policy by its name. DeviceGroupId holds the group's key value,
 * and DeviceGroupSqlServer holds the group object itself.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class DeviceGroupToIdPolicySqlServer
    {
        #region Primitive Properties

        public long DeviceGroupToIdPolicyId
        {
            get;
            set;
        }

        public long DeviceGroupId
        {
            get;
            set;
        }

        public string IdPolicyName
        {
            get;
            set;
        }
        #endregion

        #region Navigation Properties

        public virtual DeviceGroupSqlServer DeviceGroupSqlServer
        {
            get;
            set;
        }
        #endregion

    }
}
