namespace Module.Utility
{
    /// <summary>
    /// Error is zero, so an unset status reads as Error. Both task and error states share this one
    /// scale.
    /// </summary>
    public enum TaskStatus : int
    {
        /// <summary>
        /// If Error Occur In Program
        /// </summary>
        Error,
        /// <summary>
        /// No Task In DB
        /// </summary>
        NoTask,
        /// <summary>
        /// No Error Occured
        /// </summary>
        NoError,
        /// <summary>
        /// Task In DB
        /// </summary>
        HasTask
    }
}
