
/*
 * Row type that links one user group to an id policy, which it names rather than numbers.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class UserGroupToIdPolicy
    {
        public long UserGroupId { get; set; }
        public string IdPolicyName { get; set; }
        public long UserGroupToIdPolicyId { get; set; }
        /// <summary>
        /// Virtual, so Entity Framework may lazy-load the group when proxies are enabled.
        /// </summary>
        public virtual UserGroup UserGroup { get; set; }
    }
}
