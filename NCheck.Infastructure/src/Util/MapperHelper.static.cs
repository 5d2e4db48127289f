/*
 * Declares a static class with no members.
 */
namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Being static, it cannot be instantiated or inherited.
    /// </summary>
    public static class MapperHelper
    {
    }
}
