/*
 * Integer decimal separator choices: SystemDefined 0, Point 1 and Comma 2.
 */
namespace Module.Utility
{
    public enum DecimalSeparatorType : int
    {
        SystemDefined,
        Point,
        Comma,
    }
}
