/*
 * AutoMapper value resolver that turns the SQLite task entity's numeric Editable back into the
 * domain task's boolean.
 */
using System.Threading.Tasks;

namespace NCheck.Infastructure.Util
{
    public class TaskEditableLongResolverReverse : AutoMapper.IValueResolver<Repositories.Ef.SQLite.Task, Core.Model.Task, bool>
    {

        #region IValueResolver<Infastructure.Repositories.Ef.SQLite.Task,Core.Model.Task,bool> Members

        public bool Resolve(Repositories.Ef.SQLite.Task source, Core.Model.Task destination, bool destMember, AutoMapper.ResolutionContext context)
        {
            // Only exactly 1 gives true; 0, 2 or -1 all give false, so values written by the
            // forward resolver round-trip unchanged.
            if (source.Editable != 1)
                return false;
            else
                return true;
        }

        #endregion
    }
}
