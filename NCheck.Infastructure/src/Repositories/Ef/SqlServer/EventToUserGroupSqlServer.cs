/*
 * Links one event to one user group by their long ids, with a virtual reference to each linked
 * object.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventToUserGroupSqlServer
    {
        public long EventToUserId { get; set; }
        public long EventId { get; set; }
        public long UserGroupId { get; set; }
    
        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
