/*
 * Join entity that pairs a task id with a user group; only the group has a navigation property.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
   public class TaskToAttendantGroupSqlServer
   {
      public long TaskId { get; set; }
      public long UserGroupId{ get; set; }
      public long taskToAttendantId { get; set; }
      public virtual  UserGroupSqlServer UserGroupSqlServer { get; set; }
   }
}
