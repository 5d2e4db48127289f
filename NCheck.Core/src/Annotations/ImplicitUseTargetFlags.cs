/*
 * Bit flags for what an implicit-use mark covers.
 */
namespace NCheck.Core.Annotations
{
    using System;
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// Value 3 is Itself (1) combined with Members (2).
        /// </summary>
        WithMembers = 3
    }
}
