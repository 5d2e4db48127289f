/*
 * Pairs one EventLog with a TaskInstanceStatus so both serialize as a single object. There is no
 * constructor, so Log starts null and Status starts at its type's default value.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
	[DataContract(Namespace = "NCheck.Core.Model", Name = "EventLogWithStatus")]
	public class EventLogWithStatus
	{
		#region Private fields

		private EventLog _eventLog;
		private TaskInstanceStatus _taskInstanceStatus;

		#endregion

		#region Public properties

		[DataMember]
		public EventLog Log
		{
			get
			{
				return _eventLog;
			}
			set
			{
				_eventLog = value;
			}
		}

		[DataMember]
		public TaskInstanceStatus Status
		{
			get
			{
				return _taskInstanceStatus;
			}
			set
			{
				_taskInstanceStatus = value;
			}
		}

		#endregion
	}
}
