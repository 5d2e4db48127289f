/*
 * Serializable directed pairing between two devices' peripherals, holding their ids and names, a
 * direction and timestamps, plus two read-only labels built from id and name.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    /// <summary>
    /// The contract name is DevicePair rather than the class name, so serialized data uses that
    /// name.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "DevicePair")]
    public class PeripheralPair
    {
        public PeripheralPair()
        {
            // DataContractSerializer skips constructors, so this -1 applies only to objects
            // created in code.
            PeripheralPairId = -1;
        }

        [DataMember]
        public long PeripheralPairId { get; set; }

        [DataMember]
        public long DeviceId { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        [DataMember]
        public long FromDeviceId { get; set; }

        [DataMember]
        public long ToDeviceId { get; set; }

        [DataMember]
        public PairDirection Direction { get; set; }

        [DataMember]
        public String FromPeripheralName { get; set; }

        [DataMember]
        public String ToPeripheralName { get; set; }

        /// <summary>
        /// For FromDeviceId 12 and name "Reader" this gives "12-Reader"; a null name gives "12-".
        /// Neither label is a DataMember.
        /// </summary>
        public String FromPeripheralNameWithId { get { return String.Format("{0}-{1}", FromDeviceId, FromPeripheralName); } }
        public String ToPeripheralNameWithId { get { return String.Format("{0}-{1}", ToDeviceId, ToPeripheralName); } }
    }
}
