/*
 * Entity row linking one device, through DeviceId and its Device navigation, to an IdPolicyName
 * string.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class DeviceToIdPolicy
    {
        public long DeviceToIdPolicyId { get; set; }
        public long DeviceId { get; set; }
        public string IdPolicyName { get; set; }
        public virtual Device Device { get; set; }
    }
}
