/*
 * Serializable link record pairing a user group id with a geolocation id, each link carrying its
 * own Id.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "GeoLocationToUserGroup")]
    public class GeoLocationToUserGroup
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long UserGroupId { get; set; }

        [DataMember]
        public long GeoLocId { get; set; }
    }
}
