/*
 * Holds one stored position: an address text with float latitude, longitude and altitude, keyed by
 * a long id.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class GeoLocationHistorySqlServer
    {
        public long Id { get; set; }
        public string Address { get; set; }
        public float Lat { get; set; }
        public float Lon { get; set; }
        public float Alt { get; set; }
    }
}
