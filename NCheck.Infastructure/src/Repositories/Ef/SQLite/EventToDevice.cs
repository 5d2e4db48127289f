/*
 * Links one Event to one Device by id, with virtual navigation properties for loading each side.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToDevice
    {
        public long EventId { get; set; }
        public long DeviceId { get; set; }
        public long EventToDeviceId { get; set; }
    
        public virtual Device Device { get; set; }
        public virtual Event Event { get; set; }
    }
}
