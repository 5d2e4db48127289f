/*
 * An event record with a numeric event type. Position, shift, address and timestamp are all held
 * as strings, so nothing here parses or validates them.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    public class NCheckEvent
    {
        [DataMember]
        public int EventType { get; set; }
        [DataMember]
        public string Lat { get; set; }
        [DataMember]
        public string Lon { get; set; }
        [DataMember]
        public string Alt { get; set; }
        [DataMember]
        public string Shift { get; set; }
        [DataMember]
        public string Address { get; set; }
        /// <summary>
        /// Kept as text rather than DateTime.
        /// </summary>
        [DataMember]
        public string TimeStamp { get; set; }
    }
}
