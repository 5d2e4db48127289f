/*
 * Data-contract view models that extend an event log record with user, device and task-status
 * fields for display, serialized under the names EventLogView and EventLogViewWithData. The second
 * type adds a list of per-login data on top of the first.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "EventLogView")]
    public class EventLogView : EventLog
    {
        public EventLogView()
        {
        }

        public EventLogView(EventLog other)
            : base(other)
        {
        }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string EmployeeId { get; set; }

        [DataMember]
        public TaskInstanceStatus TaskInstanceStatus { get; set; }

        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string DeviceDescription { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "EventLogViewWithData")]
    public class EventLogViewWithData : EventLogView
    {
        /// <summary>
        /// The only constructor copies the base event log and leaves LoginData null until a caller
        /// sets it.
        /// </summary>
        public EventLogViewWithData(EventLog other)
            : base(other)
        {
        }

        [DataMember]
        public List<EventLogDataModel> LoginData { get; set; }
    }
}
