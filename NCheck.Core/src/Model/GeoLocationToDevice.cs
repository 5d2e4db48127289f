/*
 * Serializable link record pairing a device id with a geolocation id, each link carrying its own
 * Id.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "GeoLocationToDevice")]
    public class GeoLocationToDevice
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long DeviceId { get; set; }

        [DataMember]
        public long GeoLocId { get; set; }
    }
}
