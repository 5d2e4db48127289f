/*
 * Defines the status poll exchanged with the service: a StatusRequest that identifies customer,
 * session and client together with a timestamp, and a StatusReply that returns a list of updated
 * entities plus count and chart pairs. The pair classes are small key and value holders used only
 * as list elements of StatusReply. No constructor assigns the lists, so a reply's collections stay
 * null until the producer sets them.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UpdatedEntityData
    {
        [DataMember]
        public EntityEnum Entity { get; set; }
        [DataMember]
        public DateTime TimeStamp { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class StatusReply
    {
        [DataMember]
        public System.Collections.Generic.IList<UpdatedEntityData> UpdatedData { get; set; }
        [DataMember]
        public System.Collections.Generic.IList<ConnectionTypeCountpair> DeviceStats { get; set; }
        [DataMember]
        public System.Collections.Generic.IList<ConnectionTypeCountpair> PeripheralStats { get; set; }
        [DataMember]
        public System.Collections.Generic.IList<UserStatusFlagCountpair> UserStats { get; set; }

        [DataMember]
        public System.Collections.Generic.IList<ChartDataPair> InStats { get; set; }
        [DataMember]
        public System.Collections.Generic.IList<ChartDataPair> OutStats { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ChartDataPair
    {
        [DataMember]
        public string ItemKey { get; set; }
        /// <summary>
        /// Integer value paired with a string key; nothing checks that keys are unique within a
        /// list.
        /// </summary>
        [DataMember]
        public int ItemValue { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserStatusFlagCountpair
    {
        [DataMember]
        public UserStatusFlag UserStatus { get; set; }
        [DataMember]
        public int Count { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ConnectionTypeCountpair
    {
        [DataMember]
        public DeviceConnectionStatEnum ClientConnectionType { get; set; }

        [DataMember]
        public int Count { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class StatusRequest
    {
        /// <summary>
        /// This CustomerId is a 64-bit number, unlike the string CustomerId in InitRequest.
        /// </summary>
        [DataMember]
        public Int64 CustomerId { get; set; }

        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string ClientId { get; set; }
        [DataMember]
        public string ClientCode { get; set; }
        [DataMember]
        public int ClientType { get; set; }
        [DataMember]
        public DateTime TimeStamp { get; set; }
    }
}
