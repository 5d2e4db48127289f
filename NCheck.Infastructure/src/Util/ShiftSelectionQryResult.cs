/*
 * Plain holder for one shift-selection query row. It has a public parameterless constructor and
 * settable properties, which meets what AnonymousTypeConversion.ConvertTo needs to fill it by
 * column name.
 */
using System;

namespace NCheck.Infastructure.Util
{
    public class ShiftSelectionQryResult
    {
        public long ScheduleId { get; set; }
        public DateTime InstanceStart { get; set; }
        public long CurrentCycleNumber { get; set; }
        public long DayNumber { get; set; }
        /// <summary>
        /// When filled by ConvertTo, the column must be named selectedDate with this exact casing.
        /// </summary>
        public DateTime selectedDate { get; set; }

        public long ShiftId { get; set; }
        public long UserGroupId { get; set; }
        public long UserId { get; set; }
        public bool RestrictIn { get; set; }
        public DateTime ShiftStart { get; set; }
        public DateTime ShiftEnd { get; set; }
        public DateTime CheckInStart { get; set; }
        public DateTime CheckInEnd { get; set; }
        public double TimeDiff { get; set; }
    }
}
