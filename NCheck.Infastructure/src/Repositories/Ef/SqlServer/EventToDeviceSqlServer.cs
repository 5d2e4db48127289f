/*
 * Pairs an event with a device through EventId and DeviceId, each backed by a navigation property.
 * EventToDeviceId identifies the pairing itself.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventToDeviceSqlServer
    {
        public long EventId { get; set; }
        public long DeviceId { get; set; }
        public long EventToDeviceId { get; set; }
    
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
        public virtual EventSqlServer EventSqlServer { get; set; }
    }
}
