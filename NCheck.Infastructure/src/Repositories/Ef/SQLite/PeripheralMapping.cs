/*
 * Entity row for a mapping between two Peripheral references, with FromId, ToId and a Direction
 * code, an optional Device through the nullable DeviceId, and its dates.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    
    public class PeripheralMapping
    {
        public long MappingId { get; set; }
        public Nullable<long> DeviceId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public long FromId { get; set; }
        public long ToId { get; set; }
        public int Direction { get; set; }
    
        public virtual Device Device { get; set; }
        public virtual Peripheral Peripheral { get; set; }
        public virtual Peripheral Peripheral1 { get; set; }
    }
}
