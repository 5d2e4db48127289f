/*
 * Groups one user's id and name with that user's event log views as a single serializable object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserEventView")]
    public class UserEventView
    {
        public UserEventView()
        {
            // Starts with an empty list so callers can add entries without a null check.
            EventLogs = new List<EventLogViewWithFirstAndMatchingLastEvents>();
        }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public IList<EventLogViewWithFirstAndMatchingLastEvents> EventLogs { get; set; }
    }
}
