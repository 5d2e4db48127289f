/*
 * Holds one schedule's settings as a data contract, raises PropertyChanged when a public setter
 * changes a value, and derives the dates of the repeating cycle that covers today. Setting
 * StartDate also moves WeekStartDay to that date's weekday. IsActiveNow compares the start and
 * end, shifted by DayBeginTime, with the clock. InstanceStart branches on IsActiveNow, and
 * InstanceEnd, InstanceRepeatDate and CurrentInstantStartWeek all build on InstanceStart, so every
 * read is recomputed from the current date.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
	/// <summary>
	/// Schedule definition 
	/// </summary>
	[DataContract(Namespace="NCheck.Core.Model", Name="Schedule")]
	public class Schedule : INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Create a new instance of empty schedule
		/// </summary>
		public Schedule()
		{
			// The field is assigned directly, so no event is raised; ScheduleId goes through its
			// setter, but a new instance has no subscribers yet.
			_repeatedRoster = true;
            DayBeginTime = new TimeSpan(0, 0, 0);
            WeekStartDay = 1;
			ScheduleId = -1;
        }

		#endregion

		#region Private Fields

		private long _scheduleId;
		private long _customerId;
		private string _scheduleName;
		private DateTime _startDate;
		private DateTime? _endDate;
		private ScheduleTypesEnum _scheduleType;
		private int _repeatition;
		private TimeSpan _dayBeginTime;
		private int _weekStartDay;
		private bool _repeatedRoster;

		#endregion

		#region Public Properties
		[DataMember]
		public long ScheduleId
		{
			get
			{
				return _scheduleId;
			}
			set
			{
				if (value != _scheduleId)
				{
					_scheduleId =  value;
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
		public string ScheduleName
		{
			get
			{
				return _scheduleName;
			}
			set
			{
				if (value != _scheduleName)
				{
					_scheduleName =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public DateTime StartDate
		{
			get
			{
				return _startDate;
			}
			set
			{
				if (!value.Equals(_startDate))
                {
                    // Keeps WeekStartDay equal to the new start's weekday, with Sunday as 0; a
                    // Wednesday start sets it to 3, without raising a change event.
                    WeekStartDay = (int) value.DayOfWeek;
                    _startDate =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public DateTime? EndDate
		{
			get
			{
				return _endDate;
			}
			set
			{
				if (!value.Equals(_endDate))
				{
					_endDate =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public ScheduleTypesEnum ScheduleType
		{
			get
			{
				return _scheduleType;
			}
			set
			{
				if (value != _scheduleType)
				{
					_scheduleType =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public int Repeatition
		{
			get
			{
				return _repeatition;
			}
			set
			{
				if (value != _repeatition)
				{
					_repeatition =  value;
					OnPropertyChanged();
				}
			}
		}

		[DataMember]
		public TimeSpan DayBeginTime
		{
			get
			{
				return _dayBeginTime;
			}
			private set
			{
                _dayBeginTime = value;
            }
		}

        [DataMember]
		public int WeekStartDay
		{
			get
			{
				return _weekStartDay;
			}
			private set
			{
                _weekStartDay = value;
            }
		}

		[DataMember]
		public bool RepeatedRoster
		{
			get
			{
				return _repeatedRoster;
			}
			set
			{
				if (value != _repeatedRoster)
				{
					_repeatedRoster =  value;
					OnPropertyChanged();
				}
			}
		}
        #endregion

        #region Public Methods
        /// <summary>
        /// Create a shallow copy of the Schedule
        /// </summary>
        /// <returns>The instance of schedule clone</returns>
        public Schedule Clone()
        {
            // WeekStartDay is assigned after StartDate so the copied value replaces the one that
            // StartDate's setter derives.
            return new Schedule()
                       {
                           ScheduleId = _scheduleId,
                           CustomerId = _customerId,
                           ScheduleName = _scheduleName,
                           StartDate = _startDate,
                           EndDate = _endDate,
                           ScheduleType = _scheduleType,
                           Repeatition = _repeatition,
                           DayBeginTime = DayBeginTime,
                           WeekStartDay = WeekStartDay,
                           RepeatedRoster = _repeatedRoster
                       };
        }

        public bool IsActiveNow
        {
            get
            {
                //not active
                var startDate = StartDate.Date;
                // Not active before midnight of the start day plus DayBeginTime; with the default
                // zero offset, that moment is the start date itself.
                if (startDate.AddSeconds(DayBeginTime.TotalSeconds) > DateTime.Now)
                {
                    return false;
                }
                
                //not active
                if (EndDate.HasValue)
                {
                    var end = EndDate.Value;
                    // EndDate keeps its time part; adding one day, then DayBeginTime minus one
                    // second, makes the end inclusive, so an EndDate of 10 March at midnight stays
                    // active until 23:59:59 that day.
                    end = end.AddDays(1);
                    if (end.AddSeconds(DayBeginTime.TotalSeconds - 1) < DateTime.Now)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public DateTime InstanceStart
        {
            get
            {
                // While active, StartDate is aligned to WeekStartDay, and today steps back to the
                // latest WeekStartDay; the double modulo keeps that step in 0..6. Whole weeks
                // since the start, modulo Repeatition, give how many weeks to step back further.
                // With Repeatition 2 and a start on Monday the 1st, Wednesday the 10th gives
                // Monday the 8th, 1 % 2 = 1, so the result is the 1st. Wednesday the 17th gives
                // the 15th, 2 % 2 = 0, so the result is the 15th. A Repeatition of 0 or less keeps
                // the current week's start.
                if (IsActiveNow)
                {

                    //true schedule start date
                    var startDate = StartDate.Date.AddDays(WeekStartDay - (int)StartDate.DayOfWeek);
                    
                    //start of the current week
                    var todaysTime = DateTime.Today.AddDays(-1*((((int) DateTime.Today.DayOfWeek - WeekStartDay) % 7 + 7) % 7));

                    //cycle number
                    var cycle = Repeatition > 0 ? ((todaysTime.Date - startDate.Date).TotalDays/7)%Repeatition : 0;
                    
                    //instance start
                    var instStart = todaysTime.AddDays(-1*cycle*7);
                    return instStart;
                }
                // Before the start, returns StartDate moved to WeekStartDay, keeping its time of
                // day because .Date is not applied.
                if (StartDate > DateTime.Today)
                {
                    return StartDate.AddDays(WeekStartDay - (int) StartDate.DayOfWeek);
                }
                // After an ended schedule, returns the last WeekStartDay on or before the end; a
                // Thursday end with WeekStartDay 1 goes back 3 days to Monday.
                if (EndDate != null)
                {
                    var endDate = EndDate.Value;
                    return endDate.Date.AddDays(-(((int) endDate.DayOfWeek - WeekStartDay + 7) % 7));
                }
                return DateTime.MinValue;
            }
        }

		public string CurrentInstantStartWeek
		{
			get
			{
				// Each date uses the current culture's short date pattern.
				return InstanceStart.ToShortDateString() + " - " + InstanceEnd.ToShortDateString();
			}
		}

        public DateTime InstanceEnd
        {
            get
            {
                // A cycle spans Repeatition weeks with the last day included: a start on Monday
                // the 1st with Repeatition 2 ends on Sunday the 14th, unless an earlier EndDate
                // cuts it short.
                var date = InstanceStart.AddDays(Repeatition*7 - 1);
                if (EndDate != null)
                {
                    if (EndDate < date)
                    {
                        date = EndDate.Value;
                    }
                }
                return date;
            }
        }

        public DateTime InstanceRepeatDate
        {
            get
            {
                return InstanceEnd.AddDays(1);
            }
        }

		#endregion

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// CallerMemberName supplies the calling property's name, and nothing is raised when no
			// handler is attached.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
