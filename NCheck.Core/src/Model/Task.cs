/*
 * Holds a scheduled task record that is serialized as a data contract: a time-of-day window kept
 * as a start offset and a span in seconds, plus flags, a group id, audit dates, overtime and
 * restriction windows, and five generic string and long slots. The properties are plain wrappers
 * over the m-prefixed fields, so values are stored without any validation. The copy constructor
 * duplicates every property declared in this class. Equals and GetHashCode identify a task by
 * TaskId alone. Two computed properties turn the start and span seconds into today's end time and
 * an "hh:mm:ss - hh:mm:ss" label.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Name and namespace are set explicitly, so the contract stays "Task" in "NCheck.Core.Model"
    /// even if the CLR type or its namespace is renamed; both sides of the exchange must agree on
    /// these two values.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "Task")]
    public class Task : NCheckCustomerwiseEntity, IEquatable<Task>
    {
        private long mTaskId;
        private string mDescription;
        /// <summary>
        /// Start of the window in seconds after midnight; EndTimeForNow adds it to today's midnight
        /// and FromToString adds it to zero.
        /// </summary>
        private long mStartTimeSeconds;
        /// <summary>
        /// Length of the window in seconds, added on top of mStartTimeSeconds to get the window's
        /// end.
        /// </summary>
        private long mSpanTimeSeconds;
        private OccurenceType mOccurrence;
        private EventExecutionPolicy mEventPolicy;
        private bool mEditable;
        private DateTime mCreatedDate;
        private DateTime mModifiedDate;
        private long mDefaultUserGroupId;
        private bool mIsAttanedantEnabled;
        private long mWorkTmeInSeconds;
        private bool mEnableOT;
        /// <summary>
        /// Like the restriction bounds below, these second counts are only stored, copied and
        /// serialized here; no logic in this class reads them or checks one against another.
        /// </summary>
        private long mOTStartInSeconds;
        private long mOTEndInSeconds;
        private bool mRestrictedIn;
        private long mRestrictedInStartInSeconds;
        private long mRestrictedInEndInSeconds;
        private bool mRestrictedOut;
        private long mRestrictedOutStartInSeconds;
        private long mRestrictedOutEndInSeconds;
        /// <summary>
        /// Generic slots that this class gives no meaning; they travel through the contract and the
        /// copy constructor like any other member.
        /// </summary>
        private string mStringField1;
        private string mStringField2;
        private string mStringField3;
        private string mStringField4;
        private string mStringField5;
        private long mLongField1;
        private long mLongField2;
        private long mLongField3;
        private long mLongField4;
        private long mLongField5;

        /// <summary>
        /// Leaves every field at its default value: ids and seconds are zero, flags are false,
        /// strings are null and dates are DateTime.MinValue.
        /// </summary>
        public Task()
        {
        }

        /// <summary>
        /// The other argument must not be null, because reading other.TaskId on null throws a
        /// NullReferenceException. Values pass through the getters and setters, so the copy mirrors
        /// what the properties return. Strings are shared references, but strings are immutable, so
        /// changing one task later never changes the other.
        /// </summary>
        public Task(Task other)
        {
            TaskId = other.TaskId;
            Description = other.Description;
            StartTimeSeconds = other.StartTimeSeconds;
            SpanTimeSeconds = other.SpanTimeSeconds;
            Occurrence = other.Occurrence;
            EventPolicy = other.EventPolicy;
            Editable = other.Editable;
            CreatedDate = other.CreatedDate;
            ModifiedDate = other.ModifiedDate;
            DefaultUserGroupId = other.DefaultUserGroupId;
            IsAttanedantEnabled = other.IsAttanedantEnabled;
            WorkTmeInSeconds = other.WorkTmeInSeconds;
            EnableOT = other.EnableOT;
            OTStartInSeconds = other.OTStartInSeconds;
            OTEndInSeconds = other.OTEndInSeconds;
            RestrictedIn = other.RestrictedIn;
            RestrictedInStartInSeconds = other.RestrictedInStartInSeconds;
            RestrictedInEndInSeconds = other.RestrictedInEndInSeconds;
            RestrictedOut = other.RestrictedOut;
            RestrictedOutStartInSeconds = other.RestrictedOutStartInSeconds;
            RestrictedOutEndInSeconds = other.RestrictedOutEndInSeconds;
            StringField1 = other.StringField1;
            StringField2 = other.StringField2;
            StringField3 = other.StringField3;
            StringField4 = other.StringField4;
            StringField5 = other.StringField5;
            LongField1 = other.LongField1;
            LongField2 = other.LongField2;
            LongField3 = other.LongField3;
            LongField4 = other.LongField4;
            LongField5 = other.LongField5;
        }

        /// <summary>
        /// DataMember is placed on the properties rather than on the fields, so members are
        /// serialized under the property names; computed properties without it, such as
        /// EndTimeForNow and FromToString, stay out of the contract.
        /// </summary>
        [DataMember]
        public long TaskId
        {
            get { return mTaskId; }
            set { mTaskId = value; }
        }

        [DataMember]
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        [DataMember]
        public long StartTimeSeconds
        {
            get { return mStartTimeSeconds; }
            set { mStartTimeSeconds = value; }
        }

        [DataMember]
        public long SpanTimeSeconds
        {
            get { return mSpanTimeSeconds; }
            set { mSpanTimeSeconds = value; }
        }

        /// <summary>
        /// Recomputed on every read from the local clock, so the value it returns changes when the
        /// date changes.
        /// </summary>
        public DateTime EndTimeForNow
        {
            get
            {
                DateTime now = DateTime.Now;
                // Takes midnight of today's local date, then adds the start and the span. For
                // StartTimeSeconds 32400 and SpanTimeSeconds 28800 this gives today at 17:00. A
                // sum past 86400 rolls into the next day: 79200 plus 28800 gives tomorrow at
                // 06:00.
                DateTime startTime = new DateTime(now.Year, now.Month, now.Day).AddSeconds(StartTimeSeconds).AddSeconds(SpanTimeSeconds);
                return startTime;
            }
        }

        [DataMember]
        public OccurenceType Occurrence
        {
            get { return mOccurrence; }
            set { mOccurrence = value; }
        }

        [DataMember]
        public EventExecutionPolicy EventPolicy
        {
            get { return mEventPolicy; }
            set { mEventPolicy = value; }
        }

        [DataMember]
        public bool Editable
        {
            get { return mEditable; }
            set { mEditable = value; }
        }

        [DataMember]
        public DateTime CreatedDate
        {
            get { return mCreatedDate; }
            set { mCreatedDate = value; }
        }

        [DataMember]
        public DateTime ModifiedDate
        {
            get { return mModifiedDate; }
            set { mModifiedDate = value; }
        }

        [DataMember]
        public long DefaultUserGroupId
        {
            get { return mDefaultUserGroupId; }
            set { mDefaultUserGroupId = value; }
        }

        [DataMember]
        public bool IsAttanedantEnabled
        {
            get { return mIsAttanedantEnabled; }
            set { mIsAttanedantEnabled = value; }
        }

        [DataMember]
        public long WorkTmeInSeconds
        {
            get { return mWorkTmeInSeconds; }
            set { mWorkTmeInSeconds = value; }
        }

        [DataMember]
        public bool EnableOT
        {
            get { return mEnableOT; }
            set { mEnableOT = value; }
        }

        [DataMember]
        public long OTStartInSeconds
        {
            get { return mOTStartInSeconds; }
            set { mOTStartInSeconds = value; }
        }

        [DataMember]
        public long OTEndInSeconds
        {
            get { return mOTEndInSeconds; }
            set { mOTEndInSeconds = value; }
        }

        [DataMember]
        public bool RestrictedIn
        {
            get { return mRestrictedIn; }
            set { mRestrictedIn = value; }
        }

        [DataMember]
        public long RestrictedInStartInSeconds
        {
            get { return mRestrictedInStartInSeconds; }
            set { mRestrictedInStartInSeconds = value; }
        }

        [DataMember]
        public long RestrictedInEndInSeconds
        {
            get { return mRestrictedInEndInSeconds; }
            set { mRestrictedInEndInSeconds = value; }
        }

        [DataMember]
        public bool RestrictedOut
        {
            get { return mRestrictedOut; }
            set { mRestrictedOut = value; }
        }

        [DataMember]
        public long RestrictedOutStartInSeconds
        {
            get { return mRestrictedOutStartInSeconds; }
            set { mRestrictedOutStartInSeconds = value; }
        }

        [DataMember]
        public long RestrictedOutEndInSeconds
        {
            get { return mRestrictedOutEndInSeconds; }
            set { mRestrictedOutEndInSeconds = value; }
        }

        [DataMember]
        public string StringField1
        {
            get { return mStringField1; }
            set { mStringField1 = value; }
        }

        [DataMember]
        public string StringField2
        {
            get { return mStringField2; }
            set { mStringField2 = value; }
        }

        [DataMember]
        public string StringField3
        {
            get { return mStringField3; }
            set { mStringField3 = value; }
        }

        [DataMember]
        public string StringField4
        {
            get { return mStringField4; }
            set { mStringField4 = value; }
        }

        [DataMember]
        public string StringField5
        {
            get { return mStringField5; }
            set { mStringField5 = value; }
        }

        [DataMember]
        public long LongField1
        {
            get { return mLongField1; }
            set { mLongField1 = value; }
        }

        [DataMember]
        public long LongField2
        {
            get { return mLongField2; }
            set { mLongField2 = value; }
        }

        [DataMember]
        public long LongField3
        {
            get { return mLongField3; }
            set { mLongField3 = value; }
        }

        [DataMember]
        public long LongField4
        {
            get { return mLongField4; }
            set { mLongField4 = value; }
        }

        [DataMember]
        public long LongField5
        {
            get { return mLongField5; }
            set { mLongField5 = value; }
        }

        /// <summary>
        /// Identity rests on TaskId alone. Two separate objects with equal ids but different
        /// descriptions or times compare equal, and a null argument always compares unequal.
        /// </summary>
        public bool Equals(Task other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.TaskId == other.TaskId;
        }

        /// <summary>
        /// Hashes the same single key that Equals compares, so tasks that are equal by TaskId
        /// always produce the same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.TaskId.GetHashCode();
        }

        public string FromToString
        {
            get
            {
                // Both ends are built as TimeSpans from seconds and formatted with hh, which shows
                // only the hours within a day. An end past midnight therefore wraps: start 79200
                // with span 28800 makes 30 hours and prints "22:00:00 - 06:00:00". Start 32400
                // with span 28800 prints "09:00:00 - 17:00:00". The long values are cast to int,
                // so the seconds are expected to fit within the int range.
                return new TimeSpan(0, 0, (int)this.StartTimeSeconds).ToString(@"hh\:mm\:ss") + " - " +
                       new TimeSpan(0, 0, (int)(this.StartTimeSeconds + this.SpanTimeSeconds)).ToString(@"hh\:mm\:ss");
            }
        }
    }
}
