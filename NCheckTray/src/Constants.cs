namespace NCheckTray
{
    /// <summary>
    /// Names and values the tray shares with the server.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The server's Windows service name: the one NCheckService gives itself (typeof(NCheckService).Name).
        /// </summary>
        public const string WINDOWS_SERVICE_NAME = "NCheckService";

        /// <summary>
        /// Id of a record not stored yet (the repositories assign the real one).
        /// </summary>
        public const int IdNotSet = -1;
    }
}
