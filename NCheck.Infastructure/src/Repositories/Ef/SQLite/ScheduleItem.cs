/*
 * Entity Framework row for one schedule slot, set by cycle and day number and optionally tied to a
 * shift, user group or user.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class ScheduleItem
    {
        public long ScheduleItemId { get; set; }
        public long ScheduleId { get; set; }
        public Nullable<long> Shift { get; set; }
        public Nullable<long> UserGroupId { get; set; }
        public Nullable<long> UserId { get; set; }
        public int CycleNumber { get; set; }
        public int DayNumber { get; set; }
        public long CustomerId { get; set; }
    
        /// <summary>
        /// Virtual so Entity Framework proxies can load these related entities lazily.
        /// </summary>
        public virtual Schedule Schedule { get; set; }
        public virtual User User { get; set; }
        public virtual UserGroup UserGroup { get; set; }
        public virtual Task Task { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
