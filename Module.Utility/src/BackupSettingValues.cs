/*
 * Integer keys for backup settings, numbered from zero: BackupDatabase 0 through Password 6.
 */
namespace Module.Utility
{
    public enum BackupSettingValues : int
    {
        BackupDatabase,
        Day,
        TimeSeconds,
        FtpMode,
        Path,
        UserName,
        Password
    }
}
