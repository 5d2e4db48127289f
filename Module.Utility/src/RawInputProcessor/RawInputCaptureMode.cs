namespace RawInputProcessor
{
    /// <summary>
    /// Foreground is zero and is the default. Background capture also receives keystrokes meant for
    /// other windows, so choose it on purpose.
    /// </summary>
    public enum RawInputCaptureMode : int
    {
        /// <summary>
        /// Provide raw input data ONLY if the application becomes the foreground window and stop the flow of raw input data when the window loses focus.
        /// </summary>
        Foreground,

        /// <summary>
        /// Allows you to receive raw input data even when the application is in the background.
        /// Note: This can be dangerous because you will receive keyboard input destined for other applications.
        /// </summary>
        ForegroundAndBackground
    }
}
