using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Holds no members; it only groups mapping helpers under this namespace.
    /// </summary>
    public static partial class MapperHelper
    {

    
    }
}
