/*
 * Records a routine job tied to one customer through CustomerId and the virtual Customer
 * navigation, with an optional TaskId and CustomTime.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    
    public class RoutineJob
    {
        public long RoutineJobId { get; set; }
        public long CustomerId { get; set; }
        public Nullable<long> TaskId { get; set; }
        public long RoutineWork { get; set; }
        public long Occurrence { get; set; }
        public Nullable<System.DateTime> CustomTime { get; set; }
    
        public virtual Customer Customer { get; set; }
    }
}
