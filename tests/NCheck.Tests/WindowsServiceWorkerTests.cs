using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Proxies;
using NCheckWindowsService;
using ServiceUtil;
using Xunit;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;

namespace NCheck.Tests
{
    // Part 007's worker (NCheckService.BackgroundDoWork) from behind the licence check, which refuses on this
    // machine: the steps it takes after a licence is obtained, run in its order against a SQLite database, with
    // the service's own config (its embedded NCheckWindowsService.exe.config) in the server config folder.
    public class WindowsServiceWorkerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ServiceWorker_" + Guid.NewGuid().ToString("N"));
        private readonly string dbPath;
        private readonly ServiceConfigFile configFile;
        private readonly NCheckService service = new NCheckService();

        public WindowsServiceWorkerTests()
        {
            Directory.CreateDirectory(dir);
            dbPath = Path.Combine(dir, "ncheck.db");
            Assert.True(DataBaseManager.CreateNewDatabase(dbPath, string.Empty, string.Empty));

            // The config the service re-creates from its resource, with the database the tray would have set.
            configFile = new ServiceConfigFile(InfrastructureRepositoryTestDb.EntityConnectionString(dbPath));
        }

        public void Dispose()
        {
            Call("StopLocalServices");
            SQLiteConnection.ClearAllPools();
            configFile.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private object[] Call(string method, params object[] args)
        {
            typeof(NCheckService).GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).Invoke(service, args);
            return args;
        }

        private static ServiceHost Host(string field)
        {
            return (ServiceHost)typeof(NCheckService).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        // One worker step: the private step method with its trailing "out StatusEnum status".
        private StatusEnum Step(string method, params object[] args)
        {
            var all = Call(method, args.Concat(new object[] { null }).ToArray());
            return (StatusEnum)all.Last();
        }

        [Fact]
        public void LaterStepsCheckTheDatabaseAndHostTheAdminServiceOverAPipe()
        {
            // The tray's Apply (pipe mode) rewrites the service's own admin entry; Mono's pipe listeners do not
            // close cleanly, so the host is opened once per process, here.
            Assert.True(ServerConfig.SetNetworkSettings(ExecutionMode.Standalone, "127.0.0.1", 8010, false, 8000));

            // Config read (and the app config relocated to it).
            var read = new object[6];
            Assert.True((bool)typeof(NCheckService).GetMethod("ImportConstantsFromExecutableConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, read));
            var mode = (ExecutionMode)read[0];
            Assert.Equal(ExecutionMode.Standalone, mode);
            var localDbConnStr = (string)read[3];
            Assert.Contains(dbPath, localDbConnStr);
            typeof(NCheckService).GetField("executionMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, mode);

            // With the target version hidden (README) every database goes to the upgrade, which fails, so the
            // templates are rebuilt and the loop goes on.
            Assert.Equal(StatusEnum.UpdateFailed, Step("UpdateDatabase", localDbConnStr));
            Assert.Equal(StatusEnum.DbConnected, Step("InitializeDatabase"));
            Assert.Equal(StatusEnum.NetworkConfigured, Step("SyncBioMetrics", mode, null, 0));
            Assert.Equal(StatusEnum.ServerUp, Step("StartLocalServices", mode));
            // Outgoing TLS from the service keeps its certificate check and leaves out SSL3 and TLS 1.0.
            Assert.False(System.Net.ServicePointManager.ServerCertificateValidationCallback(null, null, null, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.Equal((System.Net.SecurityProtocolType)0, System.Net.ServicePointManager.SecurityProtocol & (System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls));
            Assert.Equal(StatusEnum.Done, Step("MonitorClusterConnection", mode));

            // The admin service is hosted on the pipe address the client's proxy dials. No call is made over the
            // pipe: Mono's pipe listener now and then resets a queued connection after about 40 s, or holds it for
            // minutes.
            var adminHost = Host("localAdministratorHost");
            Assert.Equal(CommunicationState.Opened, adminHost.State);
            var proxy = new AdministratorHostProxy("localhost", 0, ExecutionMode.Standalone);
            var channel = (IClientChannel)typeof(AdministratorHostProxy).GetField("_channel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(proxy);
            Assert.Equal(adminHost.Description.Endpoints.Single().Address.Uri, channel.RemoteAddress.Uri);
            // A biometric update the proxy cannot deliver (no server on the port) comes back as a system error.
            Assert.Equal(BiometricUpdateResultStatus.SystemError, new AdministratorHostProxy("127.0.0.1", 1, ExecutionMode.Networked).UpdateBiometric(1, 1).Status);
        }

        [Fact]
        public void ScheduledBackupWritesACopyOfTheDatabase()
        {
            var read = new object[6];
            typeof(NCheckService).GetMethod("ImportConstantsFromExecutableConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, read);
            var backupDir = Path.Combine(dir, "backup");
            Directory.CreateDirectory(backupDir);

            Call("DoBackup", new BackupSettings { BackupEnabled = true, BackupPath = backupDir });

            var backup = Directory.GetFiles(backupDir, "DB_*.db").Single();
            using (var cnn = new SQLiteConnection("Data Source=" + backup))
            {
                cnn.Open();
                using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM Task", cnn))
                {
                    Assert.True((long)cmd.ExecuteScalar() >= 3);
                }
            }
        }

        [Fact]
        public void TheWeeklyReportTheServiceMailsHoldsEachShiftToItsOwnWeeklyHourLimit()
        {
            var connectionString = InfrastructureRepositoryTestDb.EntityConnectionString(dbPath);
            var groups = new Sqlite.UserGroupRepository(connectionString);
            var tasks = new Sqlite.TaskRepository(connectionString);
            var events = new Sqlite.EventLoggingRepository(connectionString);
            var monday = new DateTime(2026, 3, 2);
            long staff, open, limited, anna;
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Staff" }, out staff);
            // Two day shifts, 08:00 for 9 hours with 8 of work time; only the second has a weekly limit, of 4 hours.
            tasks.AddTask(new Task { Description = "Open", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, DefaultUserGroupId = staff, CreatedDate = monday }, out open);
            tasks.AddTask(new Task { Description = "Limited", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, DefaultUserGroupId = staff, CreatedDate = monday, LongField1 = 4 }, out limited);
            tasks.AttachUserGroups(open, new List<long> { staff });
            tasks.AttachUserGroups(limited, new List<long> { staff });
            bool duplicateLogin, duplicateCode;
            new Sqlite.UserRepository(connectionString).AddUser(new User { CustomerId = 1, LoginName = "anna", FirstName = "Anna", LastName = "Smith", StringField1 = "ANNA" }, out anna, out duplicateLogin, out duplicateCode);
            groups.AttachUsers(staff, new List<long> { anna }, false);
            // Monday 8 hours on the open shift, Tuesday 4 hours on the limited one: nothing is over a limit.
            foreach (var log in new[] { Tuple.Create(open, 1L, monday.AddHours(8)), Tuple.Create(open, 2L, monday.AddHours(16)),
                                        Tuple.Create(limited, 1L, monday.AddDays(1).AddHours(8)), Tuple.Create(limited, 2L, monday.AddDays(1).AddHours(12)) })
            {
                long id;
                bool shiftNotFound, isDuplicate;
                Assert.True(events.PutEventLog(new EventLog { EventLogId = -1, CustomerId = 1, UserId = anna, TaskId = log.Item1, EventId = log.Item2, DeviceId = -1, AttendantId = -1,
                                                              TimeStamp = log.Item3, CreatedDate = log.Item3, ModifiedDate = log.Item3, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1 },
                                                null, out shiftNotFound, out id, out isDuplicate, false));
            }

            var week = events.GetWeeklyAttendanceReportForUser(1, -1, anna, staff, monday, monday, -1, -1).Single();

            Assert.Equal(12, week.WorkingHoursDecimal);
            Assert.Equal(0, week.WorkingHoursOverTimeDecimal);
            Assert.Equal(12, events.GetWeeklyAttendanceReportForAllUsers(1, staff, -1, monday, monday, -1, -1).Single().WorkingHoursDecimal);
        }
    }
}
