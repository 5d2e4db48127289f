/*
 * Links one Event to one UserGroup by id; the virtual navigation properties let Entity Framework
 * load the linked rows.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToAttendantGroup
    {
        public long EventToAttendantId { get; set; }
        public long EventId { get; set; }
        public long UserGroupId { get; set; }
    
        public virtual Event Event { get; set; }
        public virtual UserGroup UserGroup { get; set; }
    }
}
