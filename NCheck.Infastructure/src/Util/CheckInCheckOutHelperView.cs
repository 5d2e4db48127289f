/*
 * Holds one attendant's first and last event logs, check-in and check-out timestamps, employee and
 * task identifiers, and task timing and overtime bounds in a single settable object, so one loaded
 * record can answer several check-in and check-out questions. All members are plain
 * auto-properties with no logic.
 */
using NCheck.Core.Model;
using System;

namespace NCheck.Infastructure.Util
{
    //This class is for different (Clockin,CheckOut)flags depending on different circumstances to avoid multiple DB call
    public class CheckInCheckOutHelperView
    {
        public long AttendantId { get; set; }
        public DateTime? FirstEventCreatedDate { get; set; }
        public long FirstEventLogId { get; set; } = 0;
        public long FirstEventId { get; set; } = 0;
        public long UserId { get; set; }
        public long DeviceId { get; set; }
        public string EmployeeId { get; set; }
        public string Description { get; set; }
        public long CustomerId { get; set; }
        public long TaskId { get; set; }
        public DateTime? CheckInTS { get; set; }
        public DateTime? CheckOutTS { get; set; }

        public DateTime? LastEventCreatedDate { get; set; }
        public long LastEventLogId { get; set; }
        public long LastEventId { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }

        public long MinWorkTimeSeconds { get; set; } = 0;
        /// <summary>
        /// Despite its name this holds a DateTime, not a second count like TaskSpanSeconds beside
        /// it.
        /// </summary>
        public DateTime TaskStartSeconds { get; set; }
        public long TaskSpanSeconds { get; set; }
        public long OTStartSeconds { get; set; } = 0;
        public long OTEndSeconds { get; set; } = 0;
    }
}
