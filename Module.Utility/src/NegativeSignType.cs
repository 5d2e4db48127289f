/*
 * Integer negative sign choices, where SystemDefined is 0 and Minus is 1.
 */
namespace Module.Utility
{
    public enum NegativeSignType : int
    {
        SystemDefined,
        Minus,
    }
}
