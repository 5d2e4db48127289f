/*
 * Entity Framework row that links one user group to one geolocation.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class GeoLocationToUserGroupSqlServer
    {
        public long Id { get; set; }
        public long UserGroupId { get; set; }
        public long GeoLocId { get; set; }

        /// <summary>
        /// These are virtual so that Entity Framework proxies can lazy-load them when that is
        /// enabled.
        /// </summary>
        public virtual GeoLocationSqlServer GeoLocationSqlServer { get; set; }
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
