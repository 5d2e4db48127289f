/*
 * Links one event to one user group by their ids, with a navigation property to each row and its
 * own EventToAttendantId.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventToAttendantGroupSqlServer
    {
        public long EventToAttendantId { get; set; }
        public long EventId { get; set; }
        public long UserGroupId { get; set; }
    
        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
