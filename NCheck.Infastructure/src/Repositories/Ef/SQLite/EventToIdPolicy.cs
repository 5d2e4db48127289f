/*
 * Ties an Event to an id policy, which is held by name, not by numeric id.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToIdPolicy
    {
        public long EventId { get; set; }
        public string IdPolicyName { get; set; }
        public long EventToIdPolicyId { get; set; }
    
        public virtual Event Event { get; set; }
    }
}
