/*
 * TaskInstance is a serializable record of one task assigned to a user and a customer over a
 * From–To period, with a status and a location id. It extends NCheckCustomerwiseEntity and adds
 * plain fields, each property reading and writing one field.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
	[DataContract(Namespace = "NCheck.Core.Model", Name = "TaskInstance")]
	public class TaskInstance : NCheckCustomerwiseEntity
	{
		#region Private fields

		private long _customerId;

		private long _userId;

		private long _taskId;

		/// <summary>
		/// From and To are stored exactly as given, and nothing checks that From comes before To.
		/// </summary>
		private DateTime _from;

		private DateTime _to;

        private TaskInstanceStatus _status;

        private long _locationId;

        #endregion

        #region Constructor

        public TaskInstance()
            : base()
        {
            // LocationId starts at 1, while every other field here keeps its default. A
            // deserializer that skips constructors would leave a missing LocationId at 0 instead.
            LocationId = 1;
        }

        #endregion

        #region Public properties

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
		public DateTime From
		{
			get
			{
				return _from;
			}
			set
			{
				_from = value;
			}
		}

		[DataMember]
		public DateTime To
		{
			get
			{
				return _to;
			}
			set
			{
				_to = value;
			}
		}

        [DataMember]
        public TaskInstanceStatus Status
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

        [DataMember]
        public long LocationId
        {
            get
            {
                return _locationId;
            }
            set
            {
                _locationId = value;
            }
        }

        #endregion
    }
}
