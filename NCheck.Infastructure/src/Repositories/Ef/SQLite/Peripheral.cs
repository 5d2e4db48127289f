/*
 * Entity for a peripheral record holding identifiers, status and capability codes, serial link
 * settings and dates. It also holds navigation collections to devices, event logs, events,
 * executables, media formats and mappings, and the constructor starts every collection empty.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    
    public class Peripheral
    {
        public string HardwareId { get; set; }
        public long PeripheralId { get; set; }
        public string SystemId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public long Capability { get; set; }
        public bool Disabled { get; set; }
        public System.DateTime ConnectedDate { get; set; }
        public Nullable<System.DateTime> RegisteredDate { get; set; }
        public long Status { get; set; }
        /// <summary>
        /// Nullable, so this value may be absent, unlike the other long codes.
        /// </summary>
        public Nullable<long> CurrentMediaFormatId { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public bool IsMirrored { get; set; }
        /// <summary>
        /// Serial link settings, kept as raw long numbers with one property each.
        /// </summary>
        public long CommInterface { get; set; }
        public long BaudRate { get; set; }
        public long Parity { get; set; }
        public long DataBits { get; set; }
        public long StopBits { get; set; }
    
        public virtual ICollection<DeviceToPeripheral> DeviceToPeripherals { get; set; }
        public virtual ICollection<EventLogToPeripheral> EventLogToPeripherals { get; set; }
        public virtual ICollection<EventToPeripheral> EventToPeripherals { get; set; }
        public virtual ICollection<ExternalExecutable> ExternalExecutables { get; set; }
        public virtual ICollection<MediaFormat> MediaFormats { get; set; }
        public virtual MediaFormat MediaFormat { get; set; }
        public virtual ICollection<PeripheralMapping> PeripheralMappings { get; set; }
        /// <summary>
        /// This mapping collection is separate from PeripheralMappings, since PeripheralMapping
        /// refers to Peripheral through two references, Peripheral and Peripheral1.
        /// </summary>
        public virtual ICollection<PeripheralMapping> PeripheralMappings1 { get; set; }
        /// <summary>
        /// Sets each navigation collection to an empty HashSet, so a new entity can take related
        /// rows through Add without a null check.
        /// </summary>
        public Peripheral()
        {
            this.DeviceToPeripherals = new HashSet<DeviceToPeripheral>();
            this.EventLogToPeripherals = new HashSet<EventLogToPeripheral>();
            this.EventToPeripherals = new HashSet<EventToPeripheral>();
            this.ExternalExecutables = new HashSet<ExternalExecutable>();
            this.MediaFormats = new HashSet<MediaFormat>();
            this.PeripheralMappings = new HashSet<PeripheralMapping>();
            this.PeripheralMappings1 = new HashSet<PeripheralMapping>();
        }
        
    }
}
