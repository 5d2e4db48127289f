/*
 * AutoMapper value resolver that stores the domain task's boolean Editable as a number on the
 * SQLite task entity.
 */
using System.Threading.Tasks;

namespace NCheck.Infastructure.Util
{
    public class TaskEditableLongResolver : AutoMapper.IValueResolver<Core.Model.Task, NCheck.Infastructure.Repositories.Ef.SQLite.Task, long>
    {
        #region IValueResolver<Core.Model.Task,Infastructure.Repositories.Ef.SQLite.Task,long> Members

        public long Resolve(Core.Model.Task source, Repositories.Ef.SQLite.Task destination, long destMember, AutoMapper.ResolutionContext context)
        {
            // true maps to 1 and false maps to 0.
            return source.Editable ? 1 : 0;
        }
        #endregion
    }
}
