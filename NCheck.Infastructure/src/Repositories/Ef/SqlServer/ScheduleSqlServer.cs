/*
 * Holds one customer's schedule as a row: its name, start date, optional end date, two integer
 * settings, and links to its customer and its items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{

    public class ScheduleSqlServer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScheduleSqlServer()
        {
            // Starting with an empty set keeps the item collection non-null on a new instance, so
            // items can be added straight away.
            this.ScheduleItemSqlServers = new HashSet<ScheduleItemSqlServer>();
        }

        public long CustomerId { get; set; }
        public long ScheduleId { get; set; }
        public string ScheduleName { get; set; }
        public System.DateTime StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public int ScheduleType { get; set; }
        public int Repetition { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; }
    }
}
