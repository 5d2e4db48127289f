/*
 * Holds one device log entry, with its description, optional timestamp and system id, linked to
 * one customer and one device.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class DeviceLog
    {
        public long DeviceLogId { get; set; }
        public string SystemId { get; set; }
        public Nullable<System.DateTime> TimeStamp { get; set; }
        public long DeviceId { get; set; }
        public string Description { get; set; }
        public long CustomerId { get; set; }
    
        /// <summary>
        /// Paired with CustomerId, as Device is paired with DeviceId.
        /// </summary>
        public virtual Customer Customer { get; set; }
        public virtual Device Device { get; set; }
    }
}
