/*
 * Converts the SQL Server event entity's long Editable value back into the domain event's boolean
 * during AutoMapper mapping from storage.
 */
using AutoMapper;

using NCheck.Core.Model;

using Neurotec.Biometrics.Client;


namespace NCheck.Infastructure.Repositories.Ef.SqlServer.Events {
  /// <summary> 
  /// 事件可编辑标志解析器2类.
  /// </summary>
  internal class EventSqlServerValueResolver2 : global::AutoMapper.IValueResolver<NCheck.Infastructure.Repositories.Ef.SqlServer.EventSqlServer, NCheck.Core.Model.Event, bool> {
    /// <summary>
    /// 获取是否可编辑.
    /// </summary>
    /// <returns>
    /// The resolved destination member value.
    /// </returns>
    public bool Resolve(NCheck.Infastructure.Repositories.Ef.SqlServer.EventSqlServer source, NCheck.Core.Model.Event destination, bool destMember, global::AutoMapper.ResolutionContext context) {
      // Any value other than exactly 1 maps to false, so a row holding 2 comes back as not
      // editable.
      if (source.Editable != 1)
        return false;
      return true;
    }
  }
}
