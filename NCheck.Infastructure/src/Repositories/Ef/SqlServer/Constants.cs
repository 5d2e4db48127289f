namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Setting keys and the device-code suffix the SQL Server repositories name here, with the values the
    /// SQLite twins of the same methods use (so either backend reads and writes the same rows). The other
    /// setting keys are in SettingsKeyName.
    /// </summary>
    internal static class Constants
    {
        public const string ANDROID_DEVICE_MAC_POSTFIX = "_";
        public const string PasswordSmtpServerKey = "SmtpServerPassword";
        public const string LOG_DAYS = "CONTRA_DELETION_DAYS";

        internal static class Setting
        {
            public const string SHIFT_START_PERIOD_DATE = "STARTDAYOFMONTH";
            public const string SHIFT_WEEK_FIRST = "STARTDAYOFWEEK";
        }
    }
}
