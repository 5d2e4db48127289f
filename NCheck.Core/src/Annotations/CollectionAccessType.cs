/*
 * Bit flags describing how code touches a collection; members combine with bitwise OR.
 */
namespace NCheck.Core.Annotations
{
    using System;
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// Equals 6, the ModifyExistingContent bit plus bit 4, so a HasFlag test for
        /// ModifyExistingContent is also true here.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}
