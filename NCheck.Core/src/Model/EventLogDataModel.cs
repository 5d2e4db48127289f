/*
 * Carries one piece of identification data for an event log: an optional image, the identification
 * type, its raw value bytes and the type of device that captured it.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
    [DataContract(Name = "EventLogDataModel", Namespace = "NCheck.Core.Model")]
    public class EventLogDataModel
    {
        [DataMember]
        public long EventLogDataId { get; set; }
        [DataMember]
        public long? EventLogId { get; set; }
        [DataMember]
        public byte[] Image { get; set; }
        [DataMember]
        public IdentificationType IdentificationType { get; set; }
        [DataMember]
        public byte[] IDValue { get; set; }
        [DataMember]
        public DeviceType DeviceType { get; set; }
    }
}
