/*
 * Entity for a media format row: its ids, index and description, one linked Peripheral, and a
 * collection of Peripherals.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System.Collections.Generic;
    
    public class MediaFormat
    {
        public MediaFormat()
        {
            // Starts Peripherals as an empty set, so callers can add to it without checking for
            // null.
            this.Peripherals = new HashSet<Peripheral>();
        }
    
        public long PeripheralId { get; set; }
        public long MediaFormatIndex { get; set; }
        public string Description { get; set; }
        public long MediaFormatId { get; set; }
    
        public virtual Peripheral Peripheral { get; set; }
        public virtual ICollection<Peripheral> Peripherals { get; set; }
    }
}
