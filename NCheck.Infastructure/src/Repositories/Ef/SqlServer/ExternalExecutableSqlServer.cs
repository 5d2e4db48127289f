/*
 * Holds one external executable entry: a description and an executable path, a required event id,
 * and optional customer, task and peripheral ids. Each id is paired with a virtual reference to
 * its linked object. Event text, peripheral text and a string of event ids sit beside the keys.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class ExternalExecutableSqlServer
    {
        public long ExternalExecutableId { get; set; }
        public string Description { get; set; }
        public string ExecutablePath { get; set; }
        public Nullable<long> CustomerId { get; set; }
        public string ClientCode { get; set; }
        public Nullable<long> TaskId { get; set; }
        public long EventId { get; set; }
        public string EventDescription { get; set; }
        public Nullable<long> PeripheralId { get; set; }
        public string PeripheralDesc { get; set; }
        public Nullable<System.DateTime> LastUpdatedTime { get; set; }
        /// <summary>
        /// Args is a nullable bool, so it has three states: true, false or unset.
        /// </summary>
        public Nullable<bool> Args { get; set; }
        public string EventIds { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
        public virtual TaskSqlServer TaskSqlServer { get; set; }
    }
}
