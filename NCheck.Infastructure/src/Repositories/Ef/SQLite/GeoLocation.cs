/*
 * Entity for a stored location with an address, coordinates, a description, a radius and a bypass
 * flag, linked to devices, users and user groups through three separate join entities.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class GeoLocation
    {
        public GeoLocation()
        {
            // Starting each link collection empty lets a new location take links before it is
            // saved, without null checks on any of the three.
            GeoLocationToDevices = new HashSet<GeoLocationToDevice>();
            GeoLocationToUsers = new HashSet<GeoLocationToUser>();
            GeoLocationToUserGroups = new HashSet<GeoLocationToUserGroup>();
        }

        public long LocationId { get; set; }
        public string Address { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }
        public string Description { get; set; }
        public int Radius { get; set; }
        public bool AllowByPass { get; set; }


        public virtual ICollection<GeoLocationToDevice> GeoLocationToDevices { get; set; }
        public virtual ICollection<GeoLocationToUser> GeoLocationToUsers { get; set; }
        public virtual ICollection<GeoLocationToUserGroup> GeoLocationToUserGroups { get; set; }
    }
}
