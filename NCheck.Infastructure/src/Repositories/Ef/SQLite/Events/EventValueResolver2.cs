/*
 * Converts the SQLite event entity's long Editable value back into the domain event's boolean when
 * AutoMapper maps stored rows to domain events.
 */
using AutoMapper;

using NCheck.Core.Model;

using Neurotec.Biometrics.Client;


namespace NCheck.Infastructure.Repositories.Ef.SQLite.Events {
  /// <summary> 
  /// 事件可编辑标志解析器2类.
  /// </summary>
  internal class EventValueResolver2 : global::AutoMapper.IValueResolver<NCheck.Infastructure.Repositories.Ef.SQLite.Event, NCheck.Core.Model.Event, bool> {
    /// <summary>
    /// 获取是否可编辑.
    /// </summary>
    /// <returns>
    /// The resolved destination member value.
    /// </returns>
    public bool Resolve(NCheck.Infastructure.Repositories.Ef.SQLite.Event source, NCheck.Core.Model.Event destination, bool destMember, global::AutoMapper.ResolutionContext context) {
      // Only exactly 1 counts as editable, so a stored 0, 2 or -1 all read as false.
      if (source.Editable != 1)
        return false;
      return true;
    }
  }
}
