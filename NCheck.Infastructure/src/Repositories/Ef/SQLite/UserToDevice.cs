/*
 * Join entity linking one user to one device, with navigation properties to both ends.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class UserToDevice
    {
        public long UserId { get; set; }

        public long DeviceId { get; set; }

        public long UserToDeviceId { get; set; }

        public virtual Device Device { get; set; }
        public virtual User User { get; set; }
    }
}
