/*
 * Holds an address with latitude, longitude and altitude; unlike the location entity it has no
 * radius, description or links.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class GeoLocationHistory
    {
        public long Id { get; set; }
        public string Address { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }


    }
}
