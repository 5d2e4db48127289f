/*
 * Plain record of one peripheral: identifiers, name and code, status and capability values, dates,
 * and serial communication settings such as baud rate, parity, data bits and stop bits. It also
 * holds collections of related rows. The constructor fills every collection with an empty HashSet,
 * so callers can add related items to a new instance without null checks. The navigation members
 * are virtual, so Entity Framework proxies can override them.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    
    public class PeripheralSqlServer
    {
        /// <summary>
        /// This runs before any object initializer, so an initializer that assigns one of these
        /// collections replaces the empty set made here.
        /// </summary>
        public PeripheralSqlServer()
        {
            this.DeviceToPeripheralSqlServers = new HashSet<DeviceToPeripheralSqlServer>();
            this.EventLogToPeripheralSqlServers = new HashSet<EventLogToPeripheralSqlServer>();
            this.EventToPeripheralSqlServers = new HashSet<EventToPeripheralSqlServer>();
            this.ExternalExecutableSqlServers = new HashSet<ExternalExecutableSqlServer>();
            this.MediaFormatSqlServers = new HashSet<MediaFormatSqlServer>();
            this.PeripheralMappingSqlServers = new HashSet<PeripheralMappingSqlServer>();
            // The second mapping collection gets its own set, because sharing one instance with
            // the first would make every addition show up in both.
            this.PeripheralMappingSqlServers1 = new HashSet<PeripheralMappingSqlServer>();
        }
    
        public string HardwareId { get; set; }
        public long PeripheralId { get; set; }
        public string SystemId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public long Capability { get; set; }
        public bool Disabled { get; set; }
        public System.DateTime ConnectedDate { get; set; }
        /// <summary>
        /// This is nullable, unlike ConnectedDate, so a peripheral can be stored before it has a
        /// registered date.
        /// </summary>
        public Nullable<System.DateTime> RegisteredDate { get; set; }
        public long Status { get; set; }
        /// <summary>
        /// This is null when no current media format is set.
        /// </summary>
        public Nullable<long> CurrentMediaFormatId { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public bool IsMirrored { get; set; }
        public long CommInterface { get; set; }
        public long BaudRate { get; set; }
        public long Parity { get; set; }
        public long DataBits { get; set; }
        public long StopBits { get; set; }
    
        public virtual ICollection<DeviceToPeripheralSqlServer> DeviceToPeripheralSqlServers { get; set; }
        public virtual ICollection<EventLogToPeripheralSqlServer> EventLogToPeripheralSqlServers { get; set; }
        public virtual ICollection<EventToPeripheralSqlServer> EventToPeripheralSqlServers { get; set; }
        public virtual ICollection<ExternalExecutableSqlServer> ExternalExecutableSqlServers { get; set; }
        public virtual ICollection<MediaFormatSqlServer> MediaFormatSqlServers { get; set; }
        public virtual ICollection<PeripheralMappingSqlServer> PeripheralMappingSqlServers { get; set; }
        public virtual ICollection<PeripheralMappingSqlServer> PeripheralMappingSqlServers1 { get; set; }
    }
}
