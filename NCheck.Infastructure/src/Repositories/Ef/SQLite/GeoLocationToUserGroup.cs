/*
 * Join entity pairing one user group with one location, keeping UserGroupId and GeoLocId beside
 * the UserGroup and GeoLocation navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class GeoLocationToUserGroup
    {
        public long Id { get; set; }
        public long UserGroupId { get; set; }
        public long GeoLocId { get; set; }

        public virtual GeoLocation GeoLocation { get; set; }
        public virtual UserGroup UserGroup { get; set; }
    }
}
