/*
 * Holds one key/value setting row that always belongs to a customer and may also be narrowed to a
 * client, device, task or peripheral, with references to the related customer and device objects.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class Setting
    {
       public long SettingsId { get; set; }
        public string SettingsKey { get; set; }
        public string SettingsValue { get; set; }
        public long CustomerId { get; set; }
        /// <summary>
        /// Null here and in the other nullable ids means the setting is not tied to that scope.
        /// </summary>
        public Nullable<long> ClientId { get; set; }
        public string DeviceCode { get; set; }
        public Nullable<long> TaskId { get; set; }
        public Nullable<long> PeripheralId { get; set; }
        public Nullable<System.DateTime> LastUpdatedTime { get; set; }
    
        /// <summary>
        /// Virtual so a derived proxy can override the references.
        /// </summary>
        public virtual Customer Customer { get; set; }
        public virtual Device Device { get; set; }
    }
}
