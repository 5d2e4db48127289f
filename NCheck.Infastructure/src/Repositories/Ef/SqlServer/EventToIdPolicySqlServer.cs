/*
 * Ties an event to an id policy that is stored by name as a string, so only the event side has a
 * navigation property.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventToIdPolicySqlServer
    {
        public long EventId { get; set; }
        public string IdPolicyName { get; set; }
        public long EventToIdPolicyId { get; set; }
    
        public virtual EventSqlServer EventSqlServer { get; set; }
    }
}
