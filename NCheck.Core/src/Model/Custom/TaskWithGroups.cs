/*
 * Extends Task with the ids of its attached user groups, starting from Task's copy constructor and
 * an empty id list, and exposes an end value derived from the task's start and span.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace NCheck.Core.Model.Custom
{
    [DataContractAttribute(Namespace = "NCheck.Core.Model", Name = "TaskWithGroups")]
    public class TaskWithGroups : Task
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskWithGroups(Task task) : base(task)
        {
            UserGroupIds = new List<long>();
        }

        [DataMemberAttribute()]
        public List<long> UserGroupIds
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Passes the start and span seconds to DateTimeUtil.GetEndHour and returns its
        /// TotalSeconds; the cast to long drops any fractional second.
        /// </summary>
        public long EndTrimmedToDateInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (long) Util.DateTimeUtil.GetEndHour(this.StartTimeSeconds, this.SpanTimeSeconds).TotalSeconds; }
        }
    }
}
