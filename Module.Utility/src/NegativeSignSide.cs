/*
 * Integer placement of the negative sign: SystemDefined 0, Prefix 1, Suffix 2.
 */
namespace Module.Utility
{
    public enum NegativeSignSide : int
    {
        SystemDefined,
        Prefix,
        Suffix
    }
}
