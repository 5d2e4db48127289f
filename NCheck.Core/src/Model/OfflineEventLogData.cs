/*
 * Records one identification captured offline: the user, a timestamp, latitude, longitude and
 * altitude as strings, the identification type and value pairs, and an address.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
    [DataContract(Name = "OfflineEventLogData", Namespace = "NCheck.Core.Model")]
    public class OfflineEventLogData
    {
        [DataMember]
        public long OfflineId { get; set; }
        [DataMember]
        public long UserId { get; set; }
        [DataMember]
        public System.DateTime TimeStamp { get; set; }
        [DataMember]
        public string Lat { get; set; }
        [DataMember]
        public string Lon { get; set; }
        [DataMember]
        public string Alt { get; set; }
        /// <summary>
        /// IdData and Address are public fields rather than properties, and DataMember still
        /// includes them in serialization.
        /// </summary>
        [DataMember]
        public IList<IdentificationTypeValuePair> IdData;
        [DataMember]
        public string Address;
     
    }
}
