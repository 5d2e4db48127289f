namespace ServiceUtil
{
    /// <summary>
    /// Database type keys, connection-string pieces, SQL and parameter names DataBaseManager uses to create,
    /// seed, back up and version a database. New SQL takes its values as parameters.
    /// </summary>
    public static class StringConstants
    {
        public const string SQLSERVER = "SQLSERVER";
        public const string SQLSERVER_EXPRESS = "SQLSERVER_EXPRESS";

        // SQLite connection-string pieces: "Data Source=<file>" [+ ";Password=<pwd>"] + cache size and pooling.
        public const string DefaultConnectionString = "Data Source={0}";
        public const string DbNewPassword = ";Password={0}";
        public const string DefaultCacheSizeAndPoolingConnectionString = ";Cache Size=2000;Pooling=True";
        public const string DefaultNameInSqliteMaster = "main";

        public const string ParamId = "@id";
        public const string ParamDescription = "@description";
        public const string ParamTaskDescription = "@taskDescription";
        public const string ParamSchemaVersionId = "@schemaVersion";
        public const string ParamValue = "@value";

        public const string UpdateTaskById = "UPDATE Task SET Description = @description WHERE TaskId = @id";
        public const string UpdateTaskDescriptionById = "UPDATE Task SET Description = @taskDescription WHERE TaskId = @id";
        public const string UpdateUserGroupById = "UPDATE UserGroup SET Name = @description WHERE UserGroupId = @id";
        public const string UpdateTaskByIdSqlServer = "UPDATE [Task] SET Description = @description WHERE TaskId = @id";
        public const string UpdateTaskDescriptionByIdSqlServer = "UPDATE [Task] SET Description = @taskDescription WHERE TaskId = @id";
        public const string UpdateUserGroupByIdSqlServer = "UPDATE [UserGroup] SET Name = @description WHERE UserGroupId = @id";
        public const string UpdateSchemaVersion = "UPDATE tblSchemaVersion SET version = @schemaVersion; UPDATE Setting SET SettingsValue = @value WHERE SettingsKey = @id";

        public const long DefaultTaskId = 1;
        public const long CheckInTaskId = 2;
        public const long CheckOutTaskId = 3;

        // Every weekday, 0 (Sunday) to 6, in TaskToUserGroupShedule.SheduleString form.
        public const string ShedulesDb = "0,1,2,3,4,5,6";
        public const string DbTableUser = "user";
        public const string ProductVersion = "ProductVersion";
        public const string DatabaseUpdatedLog = "Database updated to version ";
    }
}
