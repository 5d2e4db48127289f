/*
 * Serializable error record holding a timestamp, an identification type, two byte payloads and the
 * owning customer id; only members marked DataMember are written to the contract.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ErrorModality")]
    public class ErrorModality
    {
        [DataMember]
        public DateTime TimeStamp { get; set; }

        [DataMember]
        public long ErrorModalityId { get; set; }

        [DataMember]
        public IdentificationType Type { get; set; }

        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public byte[] ImageData { get; set; }

        [DataMember]
        public long CustomerId { get; set; }
    }
}
