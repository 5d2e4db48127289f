/*
 * Links one Event to one Peripheral by id, with navigation properties for loading each linked row.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToPeripheral
    {
        public long EventToPeripheralId { get; set; }
        public long EventId { get; set; }
        public long PeripheralId { get; set; }
    
        public virtual Event Event { get; set; }
        public virtual Peripheral Peripheral { get; set; }
    }
}
