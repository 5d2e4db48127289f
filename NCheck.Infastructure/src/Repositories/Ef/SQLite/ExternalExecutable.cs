/*
 * Entity for an external executable attached to an Event, with optional customer, task and
 * peripheral links that Entity Framework can load through virtual navigation properties.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class ExternalExecutable
    {
        public long ExternalExecutableId { get; set; }
        public string Description { get; set; }
        public string ExecutablePath { get; set; }
        /// <summary>
        /// Nullable, so an executable may have no customer; TaskId and PeripheralId follow the same
        /// rule.
        /// </summary>
        public Nullable<long> CustomerId { get; set; }
        public string ClientCode { get; set; }
        public Nullable<long> TaskId { get; set; }
        /// <summary>
        /// Not nullable, so every executable is tied to exactly one Event.
        /// </summary>
        public long EventId { get; set; }
        public string EventDescription { get; set; }
        public Nullable<long> PeripheralId { get; set; }
        public string PeripheralDesc { get; set; }
        public Nullable<System.DateTime> LastUpdatedTime { get; set; }
        public Nullable<bool> Args { get; set; }
        public string EventIds { get; set; }
    
        public virtual Customer Customer { get; set; }
        public virtual Event Event { get; set; }
        public virtual Peripheral Peripheral { get; set; }
        public virtual Task Task { get; set; }
    }
}
