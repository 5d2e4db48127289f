/*
 * Link row joining one user group, by UserGroupId, to a policy name, with its own key.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class UserGroupToIdPolicySqlServer
    {
        public long UserGroupId { get; set; }
        public string IdPolicyName { get; set; }
        public long UserGroupToIdPolicyId { get; set; }
    
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
