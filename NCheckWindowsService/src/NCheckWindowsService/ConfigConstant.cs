namespace NCheckWindowsService
{
    /// <summary>
    /// Names of the Windows services the installer registers and depends on. Written from its callers
    /// (ProjectInstaller); no file of the first commit declared it.
    /// </summary>
    public static class ConfigConstant
    {
        /// <summary>
        /// This service's name: the one NCheckService gives itself (typeof(NCheckService).Name).
        /// </summary>
        public const string NCheckService = "NCheckService";

        /// <summary>
        /// The SQL Server database engine service (default instance).
        /// </summary>
        public const string MsSqlServerService = "MSSQLSERVER";

        /// <summary>
        /// The SQL Server Agent service (default instance).
        /// </summary>
        public const string MsSqlServerAgentService = "SQLSERVERAGENT";
    }
}
