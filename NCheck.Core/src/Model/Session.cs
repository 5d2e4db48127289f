/*
 * Session is a serializable record that ties a device and a customer to a start time, a timestamp
 * and an active flag. Each property reads and writes one field.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
	[DataContract(Namespace = "NCheck.Core.Model", Name = "Session")]
	public class Session
	{
		#region Private fields

		private long _sessionId;

		private long _deviceId;

		private DateTime _startTime;

		private long _customerId;

		private DateTime _timeStamp;

		/// <summary>
		/// There is no constructor, so a new Session has IsActive false, both ids 0 and both times
		/// DateTime.MinValue until they are set.
		/// </summary>
		private bool _isActive;

		#endregion

		#region Public properties

		[DataMember]
		public long SessionId
		{
			get
			{
				return _sessionId;
			}
			set
			{
				_sessionId = value;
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
		public DateTime StartTime
		{
			get
			{
				return _startTime;
			}
			set
			{
				_startTime = value;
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
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		#endregion
	}
}
