/*
 * Ties a schedule, a user group, a user and a Task used as shift to a cycle number and a day
 * number, serialized as a data contract. Each public setter raises PropertyChanged only when the
 * new value differs. The Id properties are not data members and read through the referenced
 * objects, so the matching object must be set first or a NullReferenceException is thrown.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
	/// <summary>
	/// Single item of schedule - define one day in cycle for specific user group or user
	/// </summary>
	[DataContract(Namespace="NCheck.Core.Model", Name="ScheduleItem")]
	public class ScheduleItem : INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Create a new instance of empty ScheduleItem
		/// </summary>
		public ScheduleItem()
		{
			// Assigned to the field, so no change event fires during construction.
			_scheduleItemId = -1;
		}

		#endregion
		#region Private Fields

		private long _scheduleItemId;
		private long _customerId;
		private Schedule _schedule;
		private UserGroup _userGroup;
		private User _user;
		private int _cycleNumber;
		private int _dayNumber;
		private Task _shift;

		#endregion
		#region Public Properties

		[DataMember]
		public long ScheduleItemId
		{
			get
			{
				return _scheduleItemId;
			}
			set
			{
				if (value != _scheduleItemId)
				{
					_scheduleItemId =  value;
					OnPropertyChanged();
				}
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
				if (value != _customerId)
				{
					_customerId =  value;
					OnPropertyChanged();
				}
			}
		}

        [DataMember]
        public Schedule Schedule
		{
			get
			{
				return _schedule;
			}
			set
			{
				// object.Equals handles null on either side and uses the referenced type's Equals
				// override when there is one, otherwise reference identity.
				if (!Equals(value, _schedule))
				{
					_schedule =  value;
					OnPropertyChanged();
				}
			}
		}

	    public long ScheduleId
	    {
	        get
	        {
	            return _schedule.ScheduleId;
	        }
	    }

		[DataMember]
		public UserGroup UserGroup
		{
			get
			{
				return _userGroup;
			}
			set
			{
				if (!object.Equals(value, _userGroup))
				{
					_userGroup =  value;
					OnPropertyChanged();
				}
			}
		}

	    public long UserGroupId
	    {
	        get
	        {
	            return UserGroup.UserGroupId;
	        }
	    }

		[DataMember]
		public User User
		{
			get
			{
				return _user;
			}
			set
			{
				if (!object.Equals(value, _user))
				{
					_user =  value;
					OnPropertyChanged();
				}
			}
		}

	    public long UserId
	    {
	        get
	        {
	            return User.UserId;
	        }
	    }

		/// <summary>
		/// CycleNumber and DayNumber have no range check; any int is stored.
		/// </summary>
		[DataMember]
		public int CycleNumber
		{
			get
			{
				return _cycleNumber;
			}
			set
			{
				if (value != _cycleNumber)
				{
					_cycleNumber =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public int DayNumber
		{
			get
			{
				return _dayNumber;
			}
			set
			{
				if (value != _dayNumber)
				{
					_dayNumber =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public Task Shift
		{
			get
			{
				return _shift;
			}
			set
			{
				if (!Equals(value, _shift))
				{
					_shift =  value;
					OnPropertyChanged();
				}
			}
		}

        /// <summary>
        /// Like the other Id properties, this requires Shift to be set.
        /// </summary>
        public long ShiftId
        {
            get { return Shift.TaskId; }
        }

		#endregion

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The property name comes from CallerMemberName; no event is raised when there are no
		/// subscribers.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
