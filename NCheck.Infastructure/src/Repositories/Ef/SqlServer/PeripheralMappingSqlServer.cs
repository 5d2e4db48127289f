/*
 * Plain record linking a FromId to a ToId with an integer Direction and creation and modification
 * dates, with navigation properties to a device and to two peripherals.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    
    public class PeripheralMappingSqlServer
    {
        public long MappingId { get; set; }
        /// <summary>
        /// Nullable, so a mapping row can exist with no device attached.
        /// </summary>
        public Nullable<long> DeviceId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long FromId { get; set; }
        public long ToId { get; set; }
        public int Direction { get; set; }
    
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
        public virtual PeripheralSqlServer PeripheralSqlServer1 { get; set; }
    }
}
