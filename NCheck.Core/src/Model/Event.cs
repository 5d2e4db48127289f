/*
 * Defines a serializable event record that inherits SystemId from NCheckCustomerwiseEntity, plus
 * two comparers that treat two events, or two Task objects, as equal when their ids match. Pass
 * these comparers to Distinct or to a HashSet so that instances sharing an id collapse into one,
 * whatever their other properties hold.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
	[DataContract(Name = "Event", Namespace = "NCheck.Core.Model")]
	public class Event : NCheckCustomerwiseEntity
	{
		[DataMember]
		public long EventId { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public DateTime StartTime { get; set; }
		[DataMember]
		public DateTime EndTime { get; set; }
		[DataMember]
		public int Occurrence { get; set; }
		[DataMember]
		public bool Editable { get; set; }
		[DataMember]
		public DateTime CreatedDate { get; set; }
		[DataMember]
		public DateTime ModifiedDate { get; set; }
		[DataMember] public string StringField1 { get; set; }
		[DataMember] public string StringField2 { get; set; }
		[DataMember] public string StringField3 { get; set; }
		[DataMember] public string StringField4 { get; set; }
		[DataMember] public string StringField5 { get; set; }
		[DataMember] public long LongField1 { get; set; }
		[DataMember] public long LongField2 { get; set; }
		[DataMember] public long LongField3 { get; set; }
		[DataMember] public long LongField4 { get; set; }
		[DataMember] public long LongField5 { get; set; }

	}

	public class EventEqualityComparerByEventId : IEqualityComparer<Event>
	{

		/// <summary>
		/// Both arguments are dereferenced directly, so callers must pass non-null events.
		/// </summary>
		public bool Equals(Event x, Event y)
		{
			if (x.EventId == y.EventId)
				return true;
			return false;

		}

		/// <summary>
		/// Casting the 64-bit id to int keeps only the low 32 bits. For example, ids 1 and
		/// 4294967297 both hash to 1, and Equals still tells them apart.
		/// </summary>
		public int GetHashCode(Event obj)
		{
			return (int)obj.EventId;
		}
	}

	public class TaskEqualityComparerByTaskId : IEqualityComparer<Task>
	{

		public bool Equals(Task x, Task y)
		{
			if (x.TaskId == y.TaskId)
				return true;
			return false;

		}

		public int GetHashCode(Task obj)
		{
			return (int)obj.TaskId;
		}
	}
}
