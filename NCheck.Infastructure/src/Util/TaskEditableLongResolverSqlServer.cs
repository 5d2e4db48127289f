/*
 * AutoMapper value resolver that stores the domain task's boolean Editable as a number on the SQL
 * Server task entity.
 */
using System.Threading.Tasks;

namespace NCheck.Infastructure.Util
{
    public class TaskEditableLongResolverSqlServer : AutoMapper.IValueResolver<Core.Model.Task, NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer, long>
    {
        #region IValueResolver<Core.Model.Task,Infastructure.Repositories.Ef.SqlServer.TaskSqlServer,long> Members

        public long Resolve(Core.Model.Task source, Repositories.Ef.SqlServer.TaskSqlServer destination, long destMember, AutoMapper.ResolutionContext context)
        {
            // true maps to 1 and false maps to 0, the same encoding the SQLite resolver uses.
            return source.Editable ? 1 : 0;
        }
        #endregion
    }
}
