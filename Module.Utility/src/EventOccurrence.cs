namespace Module.Utility
{
    /// <summary>
    /// Values are explicit, so reordering the members does not change stored numbers.
    /// </summary>
    public enum EventOccurrence : int
    {
        Optional = 0,
        Recursive = 1,
        /// <summary>
        /// Between a range of
        /// </summary>
        Number = 2
    }
}
