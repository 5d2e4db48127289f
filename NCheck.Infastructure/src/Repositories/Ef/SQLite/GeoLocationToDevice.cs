/*
 * Join entity pairing one device with one location, keeping the DeviceId and GeoLocId key values
 * beside the Device and GeoLocation navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class GeoLocationToDevice
    {
        public long Id { get; set; }
        public long DeviceId { get; set; }
        public long GeoLocId { get; set; }

        public virtual Device Device { get; set; }
        public virtual GeoLocation GeoLocation { get; set; }

    }
}
