/*
 * A named customer schedule with a start date, an optional end date and its schedule items.
 */
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    
    public class Schedule
    {
        public Schedule()
        {
            // Starting from an empty set keeps ScheduleItems non-null on new objects, so items can
            // be added right away.
            this.ScheduleItems = new HashSet<ScheduleItem>();
        }
    
        public long ScheduleId { get; set; }
        public string ScheduleName { get; set; }
        public System.DateTime StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public int ScheduleType { get; set; }
        public int Repetition { get; set; }
        public long CustomerId { get; set; }
    
        public virtual ICollection<ScheduleItem> ScheduleItems { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
