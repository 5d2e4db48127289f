/*
 * Row that links one user to one geolocation, built the same way as the device and user-group link
 * rows.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class GeoLocationToUserSqlServer
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long GeoLocId { get; set; }


        public virtual GeoLocationSqlServer GeoLocationSqlServer { get; set; }
        public virtual UserSqlServer UserSqlServer { get; set; }
    }
}
