namespace Common
{
    /// <summary>
    /// Database type keys the schedule helpers in DataBaseManager compare dbType against. They are the same
    /// keys as StringConstants.SQLSERVER, so the SQL Server seeding reaches the "not supported" branch.
    /// </summary>
    public static class Const
    {
        public const string MSSqlServerDatabaseType = ServiceUtil.StringConstants.SQLSERVER;
        public const string DevexpressDatabaseType = "DEVEXPRESS";
    }
}
