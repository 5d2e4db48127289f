/*
 * Entity Framework row that pairs one device with one geolocation, keeping both key values beside
 * navigations to the related entities.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class GeoLocationToDeviceSqlServer
    {
        public long Id { get; set; }
        public long DeviceId { get; set; }
        public long GeoLocId { get; set; }


        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
        public virtual GeoLocationSqlServer GeoLocationSqlServer { get; set; }
    }
}
