/*
 * Holds one routine job row with no logic: a required customer id, an optional task id, and an
 * optional custom time.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;

    public class RoutineJobSqlServer
    {
        public long RoutineJobId { get; set; }

        public long CustomerId { get; set; }

        public Nullable<long> TaskId { get; set; }

        public long RoutineWork { get; set; }

        public long Occurrence { get; set; }

        public Nullable<System.DateTime> CustomTime { get; set; }

        /// <summary>
        /// Virtual, so a derived proxy type can override it.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
    }
}
