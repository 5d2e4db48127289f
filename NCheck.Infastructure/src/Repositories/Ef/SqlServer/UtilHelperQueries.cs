namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Names used by CheckInCheckOutQrySqlServer when it reads the rows of its hand-written SQL: each key
    /// is the column name (or alias) the query selects, as the readers look it up by GetOrdinal or the
    /// indexer; Values holds the separator the joined lists use.
    /// </summary>
    public static class UtilHelperQueries
    {
        /// <summary>
        /// Each value must match the column name or alias the SQL selects exactly, or the lookup
        /// fails at read time, not at build time. These are const fields, so callers in other
        /// assemblies keep the values from their own build and must be rebuilt after a change here.
        /// </summary>
        public static class Keys
        {
            public const string Address = "Address";
            public const string AttendantId = "AttendantId";
            public const string ChangedFrom = "ChangedFrom";
            public const string CheckInEnd = "CheckInEnd";
            public const string CheckInStart = "CheckInStart";
            public const string CheckInTS = "CheckInTS";
            public const string CheckOutTS = "CheckOutTS";
            public const string CreatedDate = "CreatedDate";
            public const string CurrentCycleNumber = "CurrentCycleNumber";
            public const string CustomerId = "CustomerId";
            public const string DayNumber = "DayNumber";
            public const string Description = "Description";
            public const string DeviceDescription = "DeviceDescription";
            public const string DeviceId = "DeviceId";
            public const string DisablePassword = "DisablePassword";
            public const string EmailAddress = "EmailAddress";
            public const string EmployeeId = "EmployeeId";
            public const string EventId = "EventId";
            public const string EventLogId = "EventLogId";
            public const string FaceCount = "FaceCount";
            public const string FingerCount = "FingerCount";
            public const string FirstEventCreatedDate = "FirstEventCreatedDate";
            public const string FirstEventId = "FirstEventId";
            public const string FirstEventLogId = "FirstEventLogId";
            public const string FirstName = "FirstName";
            public const string IrisCount = "IrisCount";
            public const string IsDeleted = "IsDeleted";
            public const string LastEventCreatedDate = "LastEventCreatedDate";
            public const string LastEventId = "LastEventId";
            public const string LastEventLogId = "LastEventLogId";
            public const string LastName = "LastName";
            public const string Lat = "Lat";
            public const string LoginName = "LoginName";
            public const string LogType = "LogType";
            public const string Lon = "Lon";
            public const string LongField1 = "LongField1";
            public const string LongField2 = "LongField2";
            public const string LongField3 = "LongField3";
            public const string LongField4 = "LongField4";
            public const string LongField5 = "LongField5";
            public const string MinimumWorkTimeSeconds = "MinimumWorkTimeSeconds";
            public const string ModifiedDate = "ModifiedDate";
            public const string Name = "Name";
            public const string NextEvtLogId = "NextEvtLogId";
            public const string OTEnd = "OTEnd";
            public const string OTStart = "OTStart";
            public const string PrevEvtLogId = "PrevEvtLogId";
            public const string ProfilePicture = "ProfilePicture";
            public const string RestrictIn = "RestrictIn";
            public const string ScheduleId = "ScheduleId";
            /// <summary>
            /// The lowercase first letter is part of the name the query selects and is kept as it
            /// stands.
            /// </summary>
            public const string selectedDate = "selectedDate";
            public const string ShiftEnd = "ShiftEnd";
            public const string ShiftId = "ShiftId";
            public const string ShiftStart = "ShiftStart";
            public const string StartTime = "StartTime";
            public const string Status = "Status";
            public const string StringField2 = "StringField2";
            public const string StringField3 = "StringField3";
            public const string StringField4 = "StringField4";
            public const string StringField5 = "StringField5";
            public const string SystemId = "SystemId";
            public const string TaskEnds = "TaskEnds";
            public const string TaskId = "TaskId";
            public const string TaskStart = "TaskStart";
            public const string TimeDiff = "TimeDiff";
            public const string TimeStamp = "TimeStamp";
            public const string UserGroupId = "UserGroupId";
            public const string UserId = "UserId";
        }

        public static class Values
        {
            /// <summary>
            /// Items joined with this separator must not contain it themselves, or they cannot be
            /// told apart when the list is read back.
            /// </summary>
            public const string Bar = "|";
        }
    }
}
