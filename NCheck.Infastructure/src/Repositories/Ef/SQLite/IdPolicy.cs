/*
 * Named policy record holding a system identifier string and a numeric identification type, with
 * no navigation properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class IdPolicy
    {
        public long IdPolicyId { get; set; }
        public string SystemId { get; set; }
        public long IdentificationType { get; set; }
        public string Name { get; set; }
    }
}
