/*
 * Links one user to one device by their ids, with its own UserToDeviceId and references to both
 * records.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class UserToDeviceSqlServer
    {
        public long UserId { get;  set; }
        public long DeviceId { get;  set; }
        public long UserToDeviceId { get; set; }
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
        public virtual UserSqlServer UserSqlServer { get; set; }
    }

}
