/*
 * Records that one Event depends on another, holding both event ids plus Event and Event1
 * navigation properties for the linked rows.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToDependantEvent
    {
        public long DependantEventId { get; set; }
        public long DependOnEventId { get; set; }
        public long EventToDependantEventId { get; set; }
    
        public virtual Event Event { get; set; }
        public virtual Event Event1 { get; set; }
    }
}
