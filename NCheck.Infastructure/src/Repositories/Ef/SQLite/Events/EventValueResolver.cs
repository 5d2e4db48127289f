/*
 * Converts the domain event's boolean Editable flag into the long Editable value of the SQLite
 * event entity when AutoMapper maps a domain event to storage.
 */
using AutoMapper;

using NCheck.Core.Model;

using Neurotec.Biometrics.Client;


namespace NCheck.Infastructure.Repositories.Ef.SQLite.Events {
  /// <summary> 
  /// 事件可编辑标志解析器类.
  /// </summary>
  internal class EventValueResolver : global::AutoMapper.IValueResolver<NCheck.Core.Model.Event, NCheck.Infastructure.Repositories.Ef.SQLite.Event, long> {
    /// <summary>
    /// 获取是否可编辑.
    /// </summary>
    /// <returns>
    /// The resolved destination member value.
    /// </returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public long Resolve(NCheck.Core.Model.Event source, NCheck.Infastructure.Repositories.Ef.SQLite.Event destination, long destMember, global::AutoMapper.ResolutionContext context) {
      // True is written as 1 and false as 0, so this resolver only ever produces those two values.
      return source.Editable ? 1 : 0;
    }
  }
}
