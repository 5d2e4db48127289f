/*
 * Holds one logged event as a serializable record: identifiers of the event, task, device, user,
 * attendant and customer, several timestamps, a log type, a deletion flag, an optional image and
 * status, the ids of neighbouring logs, work and overtime durations in seconds, and position text.
 * The class has no logic beyond storage, and each property reads and writes one backing field. Two
 * constructors set the starting values: a parameterless one, and a copying one that falls back to
 * the same defaults when it is given null.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
	/// <summary>
	/// The contract Namespace and Name are fixed strings, so renaming or moving the class keeps its
	/// serialized form. Renaming a DataMember property does change that form, because no member
	/// Name is given.
	/// </summary>
	[DataContract(Namespace = "NCheck.Core.Model", Name = "EventLog")]
	public class EventLog
	{
		#region Private fields

		private long _eventLogId;
		
		private long _eventId;

		private string _systemId;

		/// <summary>
		/// The explicit 0 here and false below only restate the CLR defaults for long and bool.
		/// </summary>
		private long _taskId = 0;

		private long _deviceId;

		private long _userId;

		private long _attendantId;

		private long _customerId;

		private string _description;

		private DateTime _timeStamp;

		private DateTime _createdDate;

		private DateTime _modifiedDate;

		private EventLogType _logType;

		private bool _isDeleted = false;

        /// <summary>
        /// Unlike the other id fields, this one is nullable, yet both constructors set it to -1
        /// rather than null. Null therefore appears only when it is assigned explicitly or comes
        /// from serialized data.
        /// </summary>
        private long? _changedFrom;

        /// <summary>
        /// The raw bytes are held by reference and nothing is copied on get or set, so a caller
        /// that changes the returned array changes this log.
        /// </summary>
        private byte[] _image;

        private int? _status;

        private long _previousEventLogId;

        private long _nextEventLogId;

        private long _workTimeInSeconds;

        /// <summary>
        /// TaskStart is a DateTime, while the task end and overtime bounds below are counts of
        /// seconds, and nothing in this class converts between them.
        /// </summary>
        private DateTime _taskStart;

        private long _taskEndInSeconds;

        private long _otStartInSeconds;

        private long _otEndInSeconds;

		private string _lat;

		private string _lon;

		private string _alt;

        private string _address;

        /// <summary>
        /// Creates new instance of <see cref="NCheck.Core.Model.EventLog"/> class.
        /// </summary>
		public EventLog()
        {
			// Five ids start at -1 instead of 0. EventId, TaskId, DeviceId, UserId and CustomerId
			// stay 0, and the four DateTime properties stay DateTime.MinValue. When an instance is
			// read by DataContractSerializer, which creates objects without running constructors,
			// a member missing from the data arrives as 0 or null, not -1.
			AttendantId = -1;
			EventLogId = -1;
            PreviousEventLogId = -1;
            NextEventLogId = -1;
            ChangedFrom = -1;
        }

        /// <summary>
        /// Creates new instance of <see cref="NCheck.Core.Model.EventLog"/> class.
        /// </summary>
        /// <param name="other">Other</param>
        public EventLog(EventLog other)
        {
            // Every property is copied one by one, so a member added to the class must also be
            // added here or copies will silently drop it.
            if (null != other)
            {
                EventLogId = other.EventLogId;
                EventId = other.EventId;
                SystemId = other.SystemId;
                TaskId = other.TaskId;
                DeviceId = other.DeviceId;
                UserId = other.UserId;
                AttendantId = other.AttendantId;
                CustomerId = other.CustomerId;
                Description = other.Description;
                TimeStamp = other.TimeStamp;
                CreatedDate = other.CreatedDate;
                ModifiedDate = other.ModifiedDate;
                LogType = other.LogType;
                IsDeleted = other.IsDeleted;
                ChangedFrom = other.ChangedFrom;
                // The copy shares the same byte array with other, so changing image bytes through
                // one log shows in the other. Strings are immutable, so the shared string
                // properties have no such effect.
                Image = other.Image;
                Status = other.Status;
                PreviousEventLogId = other.PreviousEventLogId;
                NextEventLogId = other.NextEventLogId;
                WorkTimeInSeconds = other.WorkTimeInSeconds;
                TaskStart = other.TaskStart;
                TaskEndInSeconds = other.TaskEndInSeconds;
                OTStartInSeconds = other.OTStartInSeconds;
                OTEndInSeconds = other.OTEndInSeconds;
                Lat = other.Lat;
                Lon = other.Lon;
                Alt = other.Alt;
                Address = other.Address;
            }
            else
            {
                // A null other gives the same -1 defaults as the parameterless constructor. They
                // are written out again rather than shared, so a change to one list needs the same
                // change to the other.
                AttendantId = -1;
                EventLogId = -1;
                PreviousEventLogId = -1;
                NextEventLogId = -1;
                ChangedFrom = -1;
            }
        }

        #endregion

        #region Public properties

        [DataMember]
		public long EventLogId
		{
			get
			{
				return _eventLogId;
			}
			set
			{
				_eventLogId = value;
			}
		}

		[DataMember]
		public long EventId
		{
			get
			{
				return _eventId;
			}
			set
			{
				_eventId = value;
			}
		}

		[DataMember]
		public string SystemId
		{
			get
			{
				return _systemId;
			}
			set
			{
				_systemId = value;
			}
		}

		[DataMember]
		public long TaskId
		{
			get
			{
				return _taskId;
			}
			set
			{
				_taskId = value;
			}
		}

		[DataMember]
		public long DeviceId
		{
			get
			{
				return _deviceId;
			}
			set
			{
				_deviceId = value;
			}
		}

		[DataMember]
		public long UserId
		{
			get
			{
				return _userId;
			}
			set
			{
				_userId = value;
			}
		}

		[DataMember]
		public long AttendantId
		{
			get
			{
				return _attendantId;
			}
			set
			{
				_attendantId = value;
			}
		}

		[DataMember]
		public long CustomerId
		{
			get
			{
				return _customerId;
			}
			set
			{
				_customerId = value;
			}
		}

		[DataMember]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		[DataMember]
		public DateTime TimeStamp
		{
			get
			{
				return _timeStamp;
			}
			set
			{
				_timeStamp = value;
			}
		}

		[DataMember]
		public DateTime CreatedDate
		{
			get
			{
				return _createdDate;
			}
			set
			{
				_createdDate = value;
			}
		}

		[DataMember]
		public DateTime ModifiedDate
		{
			get
			{
				return _modifiedDate;
			}
			set
			{
				_modifiedDate = value;
			}
		}

		[DataMember]
		public EventLogType LogType
		{
			get
			{
				return _logType;
			}
			set
			{
				_logType = value;
			}
		}

		/// <summary>
		/// IsDeleted is only a flag stored with the record, and setting it removes nothing.
		/// </summary>
		[DataMember]
		public bool IsDeleted
		{
			get
			{
				return _isDeleted;
			}
			set
			{
				_isDeleted = value;
			}
		}

		[DataMember]
        public long? ChangedFrom
		{
			get
			{
				return _changedFrom;
			}
			set
			{
				_changedFrom = value;
			}
		}

        [DataMember]
        public byte[] Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// Status here is an int?, while EventLogWithStatus and TaskInstance carry a
        /// TaskInstanceStatus, and these classes contain no conversion between the two.
        /// </summary>
        [DataMember]
        public int? Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// The previous and next ids only store neighbouring log ids. Nothing here checks that they
        /// refer to existing logs or to each other.
        /// </summary>
        [DataMember]
        public long PreviousEventLogId
        {
            get
            {
                return _previousEventLogId;
            }
            set
            {
                _previousEventLogId = value;
            }
        }

        [DataMember]
        public long NextEventLogId
        {
            get
            {
                return _nextEventLogId;
            }
            set
            {
                _nextEventLogId = value;
            }
        }

        [DataMember]
        public long WorkTimeInSeconds
        {
            get
            {
                return _workTimeInSeconds;
            }
            set
            {
                _workTimeInSeconds = value;
            }
        }

        [DataMember]
        public DateTime TaskStart
        {
            get
            {
                return _taskStart;
            }
            set
            {
                _taskStart = value;
            }
        }

        [DataMember]
        public long TaskEndInSeconds
        {
            get
            {
                return _taskEndInSeconds;
            }
            set
            {
                _taskEndInSeconds = value;
            }
        }

        [DataMember]
        public long OTStartInSeconds
        {
            get
            {
                return _otStartInSeconds;
            }
            set
            {
                _otStartInSeconds = value;
            }
        }

        [DataMember]
        public long OTEndInSeconds
        {
            get
            {
                return _otEndInSeconds;
            }
            set
            {
                _otEndInSeconds = value;
            }
        }

		/// <summary>
		/// Latitude, longitude and altitude are kept as text, so no numeric range or format is
		/// checked when they are set.
		/// </summary>
		[DataMember]
		public string Lat
		{
			get
			{
				return _lat;
			}
			set
			{
				_lat = value;
			}
		}

		[DataMember]
		public string Lon
		{
			get
			{
				return _lon;
			}
			set
			{
				_lon = value;
			}
		}	

		[DataMember]
		public string Alt
		{
			get
			{
				return _alt;
			}
			set
			{
				_alt = value;
			}
		}

		/// <summary>
		/// Address is free text set independently of Lat and Lon, and nothing keeps the two
		/// consistent.
		/// </summary>
		[DataMember]
		public string Address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
			}
		}

        #endregion
    }
}
