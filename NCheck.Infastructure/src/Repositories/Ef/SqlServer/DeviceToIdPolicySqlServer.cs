/*
 * Links a device, by DeviceId and a DeviceSqlServer reference, to an id policy identified only by
 * name.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class DeviceToIdPolicySqlServer
    {
        public long DeviceToIdPolicyId { get; set; }
        public long DeviceId { get; set; }
        public string IdPolicyName { get; set; }
    
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
    }
}
