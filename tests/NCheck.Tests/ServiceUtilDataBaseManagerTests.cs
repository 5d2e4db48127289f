using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // 003 DataBaseManager as the tray, the status service and the service call it: create a SQLite database
    // from the embedded template, open it, back it up.
    public class ServiceUtilDataBaseManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ServiceUtilDb_" + Guid.NewGuid().ToString("N"));

        public ServiceUtilDataBaseManagerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        private static object Scalar(string path, string sql)
        {
            using (var cnn = new SQLiteConnection("Data Source=" + path))
            {
                cnn.Open();
                using (var cmd = new SQLiteCommand(sql, cnn))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void NewDatabaseIsCopiedFromTheTemplateAndSeeded()
        {
            var path = Path.Combine(dir, "new.db");

            Assert.True(DataBaseManager.CreateNewDatabase(path, string.Empty, string.Empty));

            Assert.Equal(path, DataBaseManager.DatabaseLocation);
            Assert.Equal(Module.Utility.Resources.Resources.CheckIn, Scalar(path, "SELECT Description FROM Task WHERE TaskId = 2"));
            Assert.Equal(Module.Utility.Resources.Resources.CheckOut, Scalar(path, "SELECT Description FROM Task WHERE TaskId = 3"));
        }

        [Fact]
        public void AnExistingFileIsNeverReplaced()
        {
            var path = Path.Combine(dir, "existing.db");
            File.WriteAllText(path, "keep");

            Assert.False(DataBaseManager.CreateNewDatabase(path, string.Empty, string.Empty));
            Assert.Equal("keep", File.ReadAllText(path));
        }

        [Fact]
        public void OpeningReadsTheSchemaVersionOfTheDatabase()
        {
            var path = Path.Combine(dir, "open.db");
            DataBaseManager.CreateNewDatabase(path, string.Empty, string.Empty);

            // The target version is hidden text, so every readable version counts as newer than it.
            Assert.Equal(DatabaseConnectionStatus.IncompatibleDb, DataBaseManager.ConnectSqliteDb(path, string.Empty, false, string.Empty, string.Empty));
        }

        [Fact]
        public void OpeningAPathThatDoesNotExistFails()
        {
            var path = Path.Combine(dir, "no-such-folder", "none.db");

            Assert.Equal(DatabaseConnectionStatus.Error, DataBaseManager.ConnectSqliteDb(path, string.Empty, false, string.Empty, string.Empty));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void LocalBackupCopiesTheWholeDatabase()
        {
            var path = Path.Combine(dir, "source.db");
            var backup = Path.Combine(dir, "backup.db");
            DataBaseManager.CreateNewDatabase(path, string.Empty, string.Empty);

            DataBaseManager.LocalBackup("Data Source=" + path, backup, string.Empty);

            Assert.Equal(Scalar(path, "SELECT COUNT(*) FROM Task"), Scalar(backup, "SELECT COUNT(*) FROM Task"));
            Assert.Equal(Module.Utility.Resources.Resources.CheckIn, Scalar(backup, "SELECT Description FROM Task WHERE TaskId = 2"));
        }

        [Fact]
        public void ARebuildWhoseCopyFailsKeepsTheDeviceToEventLogRows()
        {
            var path = Path.Combine(dir, "upgrade.db");
            using (var cnn = new SQLiteConnection("Data Source=" + path))
            {
                cnn.Open();
                // An older table without AreaName, so copying its rows into the rebuilt table fails.
                new SQLiteCommand("CREATE TABLE DeviceToEventLog (EventLogRowId INTEGER, DeviceId TEXT, UserName TEXT, CreatedOnDateTime TEXT, Type2 TEXT); " +
                    "INSERT INTO DeviceToEventLog VALUES (1, 'gate', 'anna', '2026-03-05 08:00:00', 'In')", cnn).ExecuteNonQuery();

                Assert.False(DataBaseManager.ImproveDeviceToEventLog(cnn));
            }

            Assert.Equal(1L, Scalar(path, "SELECT COUNT(*) FROM DeviceToEventLog"));
        }

        [Fact]
        public void UserAssociationsKeepTheirGroupWhenTheTableIsRebuilt()
        {
            var path = Path.Combine(dir, "groups.db");
            using (var cnn = new SQLiteConnection("Data Source=" + path))
            {
                cnn.Open();
                new SQLiteCommand("CREATE TABLE UserAssociation (Identifier TEXT NOT NULL, UserId INTEGER, UserGroupId INTEGER); " +
                    "INSERT INTO UserAssociation VALUES ('a', 7, 5)", cnn).ExecuteNonQuery();

                Assert.True(DataBaseManager.ImproveUserToUserGroup(cnn));
            }

            Assert.Equal(5L, Scalar(path, "SELECT UserGroupId FROM UserAssociation WHERE UserId = 7"));
        }

        [Fact]
        public void SchedulesAreRebuiltOnASqliteDatabaseAndNewIdsFollowTheOldOnes()
        {
            var path = Path.Combine(dir, "schedules.db");
            // RebuildSchedules attaches 'db.sqlite' from the working folder; SQLite makes an empty one if none is there.
            var attached = Path.GetFullPath("db.sqlite");
            var hadAttached = File.Exists(attached);
            try
            {
                using (var old = new SQLiteConnection("Data Source=" + attached))
                {
                    old.Open();
                    // An old task on Monday and Tuesday (1,2), assigned to one group.
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS ScheduleTask (ScheduleTaskId INTEGER PRIMARY KEY, SheduleString TEXT, TimeRestricted INTEGER, Start DATETIME, End DATETIME); " +
                        "CREATE TABLE IF NOT EXISTS ScheduleTaskUserGroup (ScheduleTaskUserGroupId INTEGER PRIMARY KEY, ScheduleTaskId INTEGER, UserId INTEGER); " +
                        "INSERT OR REPLACE INTO ScheduleTask VALUES (3, '1,2', 0, '2026-03-02', '2026-03-31'); " +
                        "INSERT OR REPLACE INTO ScheduleTaskUserGroup VALUES (5, 3, 7)", old).ExecuteNonQuery();
                }

                using (var cnn = new SQLiteConnection("Data Source=" + path))
                {
                    cnn.Open();
                    Assert.True(UpgradeStep("UpdateScheduleTable", cnn));
                    new SQLiteCommand("INSERT INTO Schedule VALUES (41, 'old', '2026-03-02', NULL)", cnn).ExecuteNonQuery();

                    Assert.True(UpgradeStep("RebuildSchedules", cnn));
                    new SQLiteCommand("INSERT INTO Schedule (Name, StartDate) VALUES ('new', '2026-03-09')", cnn).ExecuteNonQuery();
                }

                Assert.True((long)Scalar(path, "SELECT ScheduleId FROM Schedule WHERE Name = 'new'") > 41);
                Assert.Equal(2L, Scalar(path, "SELECT COUNT(*) FROM ScheduleMember WHERE TaskId = 3"));
                // Both weekdays go to the task's group (7), not to the id (5) of its assignment row.
                Assert.Equal(2L, Scalar(path, "SELECT COUNT(*) FROM ScheduleMember WHERE TaskId = 3 AND UserGroupId = 7"));
            }
            finally
            {
                if (!hadAttached)
                {
                    File.Delete(attached);
                }
            }
        }

        private static bool UpgradeStep(string step, SQLiteConnection cnn)
        {
            return (bool)typeof(DataBaseManager).GetMethod(step, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { cnn });
        }
    }

    // 003 ServerConfig: the backup and network settings in the service's config file
    // (<server config folder>/NCheckWindowsService.exe.config).
    public class ServiceUtilServerConfigTests : IDisposable
    {
        private readonly string file;

        public ServiceUtilServerConfigTests()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                ConfigurationMetaData.TempFolderLocation, ConfigurationMetaData.ServerTempFolderLocation);
            Directory.CreateDirectory(folder);
            file = ServerConfig.GetConfigFilePath();
            Assert.Equal(Path.Combine(folder, "NCheckWindowsService.exe.config"), file);
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"ExecutionMode\" value=\"Standalone\" /><add key=\"UseHttpsForWeb\" value=\"False\" />" +
                "</appSettings><system.serviceModel><services /></system.serviceModel></configuration>");
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void BackupSettingsAreWrittenAndReadBack()
        {
            var settings = new BackupSettings { BackupEnabled = true, Day = 3, TimeInSeconds = 7200, BackupToFtp = false, BackupPath = "/var/backups/ncheck", Username = "u", Password = "p" };

            Assert.True(ServerConfig.SetDbBackupSettings(settings));

            var read = new BackupSettings();
            Assert.True(ServerConfig.GetDbBackupSettings(ref read));
            Assert.True(read.BackupEnabled);
            Assert.Equal(3, read.Day);
            Assert.Equal(7200, read.TimeInSeconds);
            Assert.Equal("/var/backups/ncheck", read.BackupPath);
            Assert.Equal("u", read.Username);
        }

        [Fact]
        public void DisabledBackupReadsAsNoBackup()
        {
            Assert.True(ServerConfig.SetDbBackupSettings(new BackupSettings { BackupEnabled = false, Day = 3, BackupPath = string.Empty, Username = string.Empty, Password = string.Empty }));

            var read = new BackupSettings { BackupEnabled = true };
            Assert.False(ServerConfig.GetDbBackupSettings(ref read));
            Assert.False(read.BackupEnabled);
        }

        [Fact]
        public void NetworkSettingsAreWrittenAndReadBack()
        {
            Assert.True(ServerConfig.SetNetworkSettings(ExecutionMode.Networked, "127.0.0.1", 8011, true, 8001));

            var mode = ExecutionMode.Standalone;
            var host = string.Empty;
            int port = 0, webPort = 0;
            bool https = false, logStats = true;
            ServerConfig.GetNetworkSettings(ref mode, ref host, ref port, ref https, ref webPort, ref logStats);

            Assert.Equal(ExecutionMode.Networked, mode);
            Assert.Equal("127.0.0.1", host);
            Assert.Equal(8011, port);
            Assert.True(https);
            Assert.False(logStats);
        }
    }
}
