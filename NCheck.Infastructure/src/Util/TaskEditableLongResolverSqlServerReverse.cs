/*
 * AutoMapper value resolver that turns the SQL Server task entity's numeric Editable back into the
 * domain task's boolean.
 */
using System.Threading.Tasks;

namespace NCheck.Infastructure.Util
{
    public class TaskEditableLongResolverSqlServerReverse : AutoMapper.IValueResolver<Repositories.Ef.SqlServer.TaskSqlServer, Core.Model.Task, bool>
    {

        #region IValueResolver<Infastructure.Repositories.Ef.SqlServer.TaskSqlServer,Core.Model.Task,bool> Members

        public bool Resolve(Repositories.Ef.SqlServer.TaskSqlServer source, Core.Model.Task destination, bool destMember, AutoMapper.ResolutionContext context)
        {
            // Only exactly 1 gives true, and any other stored number gives false, matching the 1/0
            // written by the forward resolver.
            if (source.Editable != 1)
                return false;
            else
                return true;
        }

        #endregion
    }
}
