/*
 * Holds one session row that ties a customer to a device, with a start time, a separate timestamp,
 * an active flag, and links to both related entities.
 */
using System;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class SessionSqlServer
    {
        public long CustomerId { get; set; }
        public long SessionId { get; set; }
        public long DeviceId { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public bool IsActive { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
    }
}
