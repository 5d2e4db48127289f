/*
 * Holds one schedule item row with no logic: a customer and schedule id, cycle and day numbers,
 * optional shift, user group and user ids, and virtual references to related records.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;

    public class ScheduleItemSqlServer
    {
        public long CustomerId { get; set; }

        public long ScheduleItemId { get; set; }

        public long ScheduleId { get; set; }

        /// <summary>
        /// Shift, UserGroupId and UserId are each nullable, so an item may set any mix of them or
        /// none.
        /// </summary>
        public Nullable<long> Shift { get; set; }

        public Nullable<long> UserGroupId { get; set; }

        public Nullable<long> UserId { get; set; }

        public long CycleNumber { get; set; }

        public long DayNumber { get; set; }

        /// <summary>
        /// Virtual, like the other references below, so a derived proxy type can override it.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }

        public virtual ScheduleSqlServer ScheduleSqlServer { get; set; }

        public virtual TaskSqlServer TaskSqlServer { get; set; }

        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }

        public virtual UserSqlServer UserSqlServer { get; set; }
    }
}
