namespace Module.Utility.Util
{
    /// <summary>
    /// MessageType type namespace holds information about types of messages
    /// </summary>
    public enum MessageType : int
    {
        /// <summary>
        /// for general information messages, e.g. "Usename Added Successfully"
        /// </summary>
        Info = 0,

        /// <summary>
        /// for warnings, e.g. "Actual Username does not match the submitted Username"
        /// </summary>
        Warnning,

        /// <summary>
        /// for application errors, e.g. "ListView group boolean is null"
        /// </summary>
        Error,

        /// <summary>
        /// for indefinite messages
        /// Indefinite type is used where we don't want to display any message in console now but will decide later.
        /// </summary>
        Indefinite,

        /// <summary>
        /// for internal message, used as Type declaration in Message class
        /// e.g. 
        /// new Message() {
        ///    Type = Model[MessageType.None],
        ///    Body = body
        /// };
        /// None type is used when you don't want to execute some of blocks in commands
        /// </summary>
        None
    }
}
