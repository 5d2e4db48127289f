/*
 * Data contract carrying a customer id and a device id as plain strings, with no validation of
 * either.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class InitRequest
    {
        [DataMember]
        public string CustomerId { get; set; }

        [DataMember]
        public string DeviceId { get; set; }
    }
}
