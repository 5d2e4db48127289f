/*
 * Links one Event to one UserGroup by id, the same shape as EventToAttendantGroup but a distinct
 * entity type.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class EventToUserGroup
    {
        public long EventToUserId { get; set; }
        public long EventId { get; set; }
        public long UserGroupId { get; set; }
    
        public virtual Event Event { get; set; }
        public virtual UserGroup UserGroup { get; set; }
    }
}
