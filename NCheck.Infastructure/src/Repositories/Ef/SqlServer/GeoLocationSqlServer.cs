/*
 * Describes one geographic location with an address, coordinates, a description, a radius and a
 * bypass flag. It keeps collections of its links to devices, users and user groups.
 */
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class GeoLocationSqlServer
    {
        /// <summary>
        /// Starts each link collection as an empty HashSet, so a new location can have links added
        /// or be looped over without a null check.
        /// </summary>
        public GeoLocationSqlServer()
        {
            this.GeoLocationToDeviceSqlServers = new HashSet<GeoLocationToDeviceSqlServer>();
            this.GeoLocationToUserSqlServers = new HashSet<GeoLocationToUserSqlServer>();
            this.GeoLocationToUserGroupSqlServers = new HashSet<GeoLocationToUserGroupSqlServer>();
        }
    
        public long LocationId { get; set; }
        public string Address { get; set; }
        public float Lat { get; set; }
        public float Lon { get; set; }
        public string Description { get; set; }
        public int Radius { get; set; }
        public bool AllowByPass { get; set; }
        public float Alt { get; set; }
    
        public virtual ICollection<GeoLocationToDeviceSqlServer> GeoLocationToDeviceSqlServers { get; set; }
        public virtual ICollection<GeoLocationToUserSqlServer> GeoLocationToUserSqlServers { get; set; }
        public virtual ICollection<GeoLocationToUserGroupSqlServer> GeoLocationToUserGroupSqlServers { get; set; }
    }
}
