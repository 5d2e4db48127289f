/*
 * Flat policy entity with no navigation properties; its identification type is a plain long, not
 * an enum.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class IdPolicySqlServer
    {
        public long IdPolicyId { get; set; }
        public string SystemId { get; set; }
        public long IdentificationType { get; set; }
        public string Name { get; set; }
    }
}
