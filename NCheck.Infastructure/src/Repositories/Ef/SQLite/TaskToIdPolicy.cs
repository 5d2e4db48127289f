/*
 * Link row pairing a task with an IdPolicyName, keyed by TaskToIdPolicyId, with a Task navigation.
 */
using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class TaskToIdPolicy
    {
        public long TaskId { get; set; }

        public string IdPolicyName { get; set; }

        public long TaskToIdPolicyId { get; set; }
        public virtual Task Task { get; set; }
    }
}
