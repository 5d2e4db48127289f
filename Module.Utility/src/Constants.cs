namespace Module.Utility
{
    /// <summary>
    /// Names shared by the parts that write the database connection string.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Name of the connection string entry in the configuration file (the one NCheckDbContext opens).
        /// </summary>
        public const string ConnectionStringName = "NCheckDbContext";

        /// <summary>
        /// Provider name of an Entity Framework connection string.
        /// </summary>
        public const string EntityClient = "System.Data.EntityClient";
    }
}
