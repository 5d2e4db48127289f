/*
 * Links a device group, by DeviceGroupId, to an ID policy given by its name;
 * DeviceGroupToIdPolicyId identifies the link row itself.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class DeviceGroupToIdPolicy
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DeviceGroupToIdPolicy()
        {
        }

        public long DeviceGroupId { get ; set ; }

        public string IdPolicyName { get ; set ; }

        public long DeviceGroupToIdPolicyId { get ; set ; }

    }
}
