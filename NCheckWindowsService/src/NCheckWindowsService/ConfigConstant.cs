namespace NCheckWindowsService
{
    /// <summary>
    /// Names of the Windows services the installer (ProjectInstaller) registers and depends on.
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
