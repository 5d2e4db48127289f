/*
 * Join entity pairing one user with one location, keeping the UserId and GeoLocId key values
 * beside the User and GeoLocation navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class GeoLocationToUser
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long GeoLocId { get; set; }

        public virtual GeoLocation GeoLocation { get; set; }
        public virtual User User { get; set; }

    }
}
