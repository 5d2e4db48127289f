/*
 * Four named conditions an assertion can test, numbered zero through three.
 */
namespace NCheck.Core.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
