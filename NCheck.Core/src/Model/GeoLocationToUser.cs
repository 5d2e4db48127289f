/*
 * Serializable link record pairing a user id with a geolocation id, each link carrying its own Id.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "GeoLocationToUser")]
    public class GeoLocationToUser
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public long GeoLocId { get; set; }
    }
}
