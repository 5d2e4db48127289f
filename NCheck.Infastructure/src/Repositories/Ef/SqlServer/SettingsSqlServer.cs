/*
 * Holds one key/value setting row for a customer that can also carry a client, device code, task
 * or peripheral, with links to its customer and a device.
 */
using System;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class SettingsSqlServer
    {
        public long SettingsId { get; set; }
        public string SettingsKey { get; set; }
        public string SettingsValue { get; set; }
        public long CustomerId { get; set; }
        /// <summary>
        /// A null in these nullable scope fields leaves that scope unset for the row.
        /// </summary>
        public Nullable<long> ClientId { get; set; }
        public string DeviceCode { get; set; }
        public Nullable<long> TaskId { get; set; }
        public Nullable<long> PeripheralId { get; set; }
        public Nullable<System.DateTime> LastUpdatedTime { get; set; }
    
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
    }
}
