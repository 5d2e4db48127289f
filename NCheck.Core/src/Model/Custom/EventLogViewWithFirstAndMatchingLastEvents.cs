/*
 * Flat data-contract record that pairs a first event log entry with a later matching one, built by
 * copying fields from two EventLog objects. Init takes identity and context (customer, device,
 * task, user, attendant, description, log type, modified date) from the first entry, and the
 * last-event ids and dates plus all work and overtime timing from the last entry. Each field sits
 * behind a plain property marked DataMember, so data-contract serialization carries the whole view
 * by member name. The constructor only sets the status to Valid; every other field keeps its
 * default until Init or a setter fills it.
 */
namespace NCheck.Core.Model.Custom
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="EventLogViewWithFirstAndMatchingLastEvents")]
    public class EventLogViewWithFirstAndMatchingLastEvents
    {
        private long AttendantIdField;
        
        /// <summary>
        /// FirstEventLogId and LastEventLogId hold the EventLogId of the first and last entries,
        /// while FirstEventId and LastEventId below hold their EventId.
        /// </summary>
        private long FirstEventLogIdField;
        
        private long LastEventLogIdField;
        
        private long FirstEventIdField;
        
        private long LastEventIdField;
        
        private string DescriptionField;
        
        private long CustomerIdField;
        
        private long TaskIdField;
        
        private long DeviceIdField;
        
        private long UserIdField;
        
        /// <summary>
        /// EmployeeId and UserName are not set by Init, so they stay null unless a caller assigns
        /// them through the setters.
        /// </summary>
        private string EmployeeIdField;
        
        /// <summary>
        /// Nullable, so a missing timestamp stays null rather than becoming DateTime.MinValue.
        /// </summary>
        private System.Nullable<System.DateTime> FirstEventTimeStampField;
        
        private System.Nullable<System.DateTime> LastEventTimeStampField;
        
        private string UserNameField;
        
        /// <summary>
        /// Not nullable; the constructor sets it to Valid and Init does not touch it, so a view
        /// built through Init reports Valid unless a caller changes it.
        /// </summary>
        private TaskInstanceStatus TaskInstanceStatusField;
        
        /// <summary>
        /// Plain DateTime, unlike the event timestamps: a view never passed through Init holds
        /// DateTime.MinValue here.
        /// </summary>
        private System.DateTime ModifiedDateField;
        
        private System.Nullable<System.DateTime> FirstEventCreatedDateField;
        
        private System.Nullable<System.DateTime> LastEventCreatedDateField;
        
        private EventLogType LogTypeField;
        
        /// <summary>
        /// Init copies this from the last event only, not a sum over both events.
        /// </summary>
        private long WorkTimeInSecondsField;

        /// <summary>
        /// TaskStart is a DateTime while the task end and overtime bounds below are long values
        /// named in seconds; Init copies all of them from the last event.
        /// </summary>
        private DateTime TaskStartField;

        private long TaskEndInSecondsField;

        private long OTStartInSecondsField;

        private long OTEndInSecondsField;
        
        /// <summary>
        /// Only TaskInstanceStatus gets a starting value (Valid); ids stay 0, strings null and
        /// nullable dates null until Init or the setters run. DataContractSerializer creates
        /// objects without calling constructors, so this default applies only to views built in
        /// code.
        /// </summary>
        public EventLogViewWithFirstAndMatchingLastEvents()
        {
            this.TaskInstanceStatus = NCheck.Core.Model.TaskInstanceStatus.Valid;
        }
        
        [DataMemberAttribute()]
        public long AttendantId
        {
            get
            {
                return this.AttendantIdField;
            }
            set
            {
                this.AttendantIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long FirstEventLogId
        {
            get
            {
                return this.FirstEventLogIdField;
            }
            set
            {
                this.FirstEventLogIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long LastEventLogId
        {
            get
            {
                return this.LastEventLogIdField;
            }
            set
            {
                this.LastEventLogIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long FirstEventId
        {
            get
            {
                return this.FirstEventIdField;
            }
            set
            {
                this.FirstEventIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long LastEventId
        {
            get
            {
                return this.LastEventIdField;
            }
            set
            {
                this.LastEventIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this.DescriptionField;
            }
            set
            {
                this.DescriptionField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long CustomerId
        {
            get
            {
                return this.CustomerIdField;
            }
            set
            {
                this.CustomerIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long TaskId
        {
            get
            {
                return this.TaskIdField;
            }
            set
            {
                this.TaskIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long DeviceId
        {
            get
            {
                return this.DeviceIdField;
            }
            set
            {
                this.DeviceIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long UserId
        {
            get
            {
                return this.UserIdField;
            }
            set
            {
                this.UserIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string EmployeeId
        {
            get
            {
                return this.EmployeeIdField;
            }
            set
            {
                this.EmployeeIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> FirstEventTimeStamp
        {
            get
            {
                return this.FirstEventTimeStampField;
            }
            set
            {
                this.FirstEventTimeStampField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastEventTimeStamp
        {
            get
            {
                return this.LastEventTimeStampField;
            }
            set
            {
                this.LastEventTimeStampField = value;
            }
        }
        
        [DataMemberAttribute()]
        public string UserName
        {
            get
            {
                return this.UserNameField;
            }
            set
            {
                this.UserNameField = value;
            }
        }
        
        [DataMemberAttribute()]
        public TaskInstanceStatus TaskInstanceStatus
        {
            get
            {
                return this.TaskInstanceStatusField;
            }
            set
            {
                this.TaskInstanceStatusField = value;
            }
        }
        
        /// <summary>
        /// Init fills this from the first event, so a later change recorded on the last event does
        /// not show here.
        /// </summary>
        [DataMemberAttribute()]
        public System.DateTime ModifiedDate
        {
            get
            {
                return this.ModifiedDateField;
            }
            set
            {
                this.ModifiedDateField = value;
            }
        }
        
        /// <summary>
        /// Init fills this from first.CreatedDate, and LastEventCreatedDate from last.CreatedDate.
        /// </summary>
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> FirstEventCreatedDate
        {
            get
            {
                return this.FirstEventCreatedDateField;
            }
            set
            {
                this.FirstEventCreatedDateField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastEventCreatedDate
        {
            get
            {
                return this.LastEventCreatedDateField;
            }
            set
            {
                this.LastEventCreatedDateField = value;
            }
        }
        
        [DataMemberAttribute()]
        public EventLogType LogType
        {
            get
            {
                return this.LogTypeField;
            }
            set
            {
                this.LogTypeField = value;
            }
        }
        
        [DataMemberAttribute()]
        public long WorkTimeInSeconds
        {
            get
            {
                return this.WorkTimeInSecondsField;
            }
            set
            {
                this.WorkTimeInSecondsField = value;
            }
        }

        [DataMemberAttribute()]
        public DateTime TaskStart
        {
            get
            {
                return this.TaskStartField;
            }
            set
            {
                this.TaskStartField = value;
            }
        }

        [DataMemberAttribute()]
        public long TaskEndInSeconds
        {
            get
            {
                return this.TaskEndInSecondsField;
            }
            set
            {
                this.TaskEndInSecondsField = value;
            }
        }

        [DataMemberAttribute()]
        public long OTStartInSeconds
        {
            get
            {
                return this.OTStartInSecondsField;
            }
            set
            {
                this.OTStartInSecondsField = value;
            }
        }

        [DataMemberAttribute()]
        public long OTEndInSeconds
        {
            get
            {
                return this.OTEndInSecondsField;
            }
            set
            {
                this.OTEndInSecondsField = value;
            }
        }

        /// <summary>
        /// Fills the view from two events: first supplies ids, context and the first-event dates,
        /// last supplies the last-event ids and dates plus all work and overtime timing. Neither
        /// argument is checked for null; if last is null, every first-event field is already
        /// written when the access to last fails. Passing the same entry as both yields equal first
        /// and last ids, timestamps and created dates. TaskInstanceStatus, UserName and EmployeeId
        /// are not set here.
        /// </summary>
        public void Init(EventLog first, EventLog last)
        {
            // Customer, device, task, user and attendant ids are taken from first only; the values
            // last holds for these are ignored.
            this.CustomerId = first.CustomerId;
            this.Description = first.Description;
            this.DeviceId = first.DeviceId;
            this.FirstEventId = first.EventId;
            this.FirstEventLogId = first.EventLogId;
            this.FirstEventTimeStamp = first.TimeStamp;
            this.TaskId = first.TaskId;
            this.UserId = first.UserId;
            this.AttendantId = first.AttendantId;
            // ModifiedDate and LogType also come from first; the last entry's values for them are
            // not used.
            this.ModifiedDate = first.ModifiedDate;
            this.FirstEventCreatedDate = first.CreatedDate;
            this.LogType = first.LogType;
            // From here on every value comes from last.
            this.LastEventCreatedDate = last.CreatedDate;
            this.LastEventId = last.EventId;
            this.LastEventLogId = last.EventLogId;
            this.LastEventTimeStamp = last.TimeStamp;
            // Work and overtime timing are taken wholly from last, so the view reports the last
            // event's figures rather than combining both.
            this.WorkTimeInSeconds = last.WorkTimeInSeconds;
            this.TaskStart = last.TaskStart;
            this.TaskEndInSeconds = last.TaskEndInSeconds;
            this.OTStartInSeconds = last.OTStartInSeconds;
            this.OTEndInSeconds = last.OTEndInSeconds;
        }
    }
}
