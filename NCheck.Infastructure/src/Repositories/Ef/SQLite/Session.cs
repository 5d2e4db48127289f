/*
 * Entity Framework row for a customer's device session: start time, a timestamp, an active flag,
 * and navigation properties to its customer and device.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class Session
    {
        public long CustomerId { get; set; }
        public long SessionId { get; set; }
        public long DeviceId { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public bool IsActive { get; set; }
    
        public virtual Customer Customer { get; set; }
        public virtual Device Device { get; set; }
    }
}
