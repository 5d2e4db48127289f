/*
 * Integer check kinds, where Default is 0 and DeveiceStatus is 1.
 */
namespace Module.Utility
{
    public enum CheckType : int
    {
        Default,
        DeveiceStatus
    }
}
