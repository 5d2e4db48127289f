using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using ServiceUtil;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    // The jobs that rest on the SQLite repositories' raw SQL, run through the admin service as the client builds it
    // offline (ServiceManager.InitializeOfflineService) on a database made by DataBaseManager.CreateNewDatabase, or
    // through the repository the service runs them in; the rows they leave are read straight from the database.
    [Collection("InfrastructureRepository")]
    public class InfrastructureRawSqlTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "RawSql_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly string connection;
        private readonly IAdministratorService svc;

        public InfrastructureRawSqlTests()
        {
            database = new OfflineServiceDb(dir);
            connection = database.ConnectionString;
            svc = database.Service;
        }

        public void Dispose()
        {
            database.Dispose();
        }

        private Sqlite.NCheckDbContext Db()
        {
            return new Sqlite.NCheckDbContext(connection);
        }

        private long NewUser(string login, UserStatus status)
        {
            var id = svc.PutUser("-1", new User { LoginName = login, FirstName = login, LastName = "T", CustomerId = 1, Status = status });
            Assert.Equal(ReturnCode.Ok, id.Code);
            var record = new IdentificationRecord { UserId = id.ReturnValue, IdType = IdentificationType.RfidTag, IdentificationValue = Encoding.ASCII.GetBytes("CARD-" + login) };
            Assert.Equal(ReturnCode.Ok, svc.AttachIdentificationRecordsToUser(id.ReturnValue.ToString(), new List<IdentificationRecord> { record }).Code);
            return id.ReturnValue;
        }

        private long NewGroup(string name)
        {
            var group = svc.PutUserGroup("-1", new UserGroup { Name = name, Description = name, CustomerId = 1, Role = UserGroupRole.Common });
            Assert.Equal(ReturnCode.Ok, group.Code);
            return group.ReturnValue;
        }

        private long NewDevice(string code)
        {
            var device = svc.PutDevice("-1", new Device { DeviceCode = code, Description = code, CustomerId = 1 });
            Assert.Equal(ReturnCode.Ok, device.Code);
            return device.ReturnValue.DeviceId;
        }

        [Fact]
        public void ADeletedUserDeviceAndGroupAreGoneAndLoggedAsTheTerminalsMatchThemUntilTheServiceStartsAgain()
        {
            var before = DateTime.Now.AddSeconds(-1);
            var user = NewUser("anna", UserStatus.Active);
            var device = NewDevice("T-1");
            var group = NewGroup("Day");

            Assert.Equal(ReturnCode.Ok, svc.DeleteUser(user.ToString()).Code);
            Assert.Equal(ReturnCode.Ok, svc.DeleteDevice(device.ToString()).Code);
            Assert.Equal(ReturnCode.Ok, svc.DeleteUserGroup(group.ToString()).Code);

            Assert.Null(svc.GetUserByUserName("anna").ReturnValue);
            Assert.Null(svc.GetDevice(device.ToString()).ReturnValue);
            Assert.Null(svc.GetUserGroupByName("Day").ReturnValue);
            using (var db = Db())
            {
                Assert.Empty(db.IdentificationRecords.Where(r => r.UserId == user));
                var logs = db.DeleteLogs.OrderBy(l => l.DeleteLogId).ToList();
                Assert.Equal(new[] { user, device, group }, logs.Select(l => l.EntityId).ToArray());
                Assert.Equal(new[] { (int)EntityTypeEnum.User, (int)EntityTypeEnum.Device, (int)EntityTypeEnum.UserGroup }, logs.Select(l => l.EntityType).ToArray());
                // The terminals remove a user by the login it had and their own group's users by the group id.
                Assert.Equal("anna", logs[0].Description);
                Assert.Equal(group.ToString(), logs[2].Description);
                Assert.All(logs, l => Assert.InRange(l.DeletedDate, before, DateTime.Now));
            }

            // The service clears the delete log when it starts.
            Assert.True(ServiceManager.InitializeOfflineService(connection));
            using (var db = Db())
            {
                Assert.Empty(db.DeleteLogs);
            }
        }

        [Fact]
        public void TheStatsTimerCountsATerminalsGroupAndHandsBackTheChangesAndTheGuidTheClientCompares()
        {
            var device = NewDevice("T-1");
            var group = NewGroup("Day");
            Assert.Equal(ReturnCode.Ok, svc.AttachDevicesToUserGroup("1", group.ToString(), new List<long> { device }).Code);
            // Counted: the active users of the group, and (as the given query counts them) its users of status 0 with an
            // attendance entry in the last two days.
            var active = NewUser("anna", UserStatus.Active);
            var seen = NewUser("ben", UserStatus.NotDefined);
            NewUser("carl", UserStatus.Active);
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(group.ToString(), new List<long> { active, seen }).Code);
            database.PutLog(seen, 1, 1, DateTime.Now.AddMinutes(-1));
            Assert.Equal(ReturnCode.Ok, svc.SetSettings(new List<DbSetting> { new DbSetting { CustomerId = 1, SettingsKey = "IDLETIMEOUT", SettingsValue = "30", LastUpdatedDate = DateTime.Now } }).Code);
            Assert.Equal(ReturnCode.Ok, svc.DeleteUserGroup(NewGroup("Night").ToString()).Code);

            // The heartbeat's reply, as the service asks its session repository for it.
            var sessions = new Sqlite.SessionRepository(connection);
            var request = new StatusRequest { CustomerId = 1, ClientId = device.ToString(), ClientCode = "T-1" };
            StatusReply reply = null;
            for (var i = 0; i < 40 && (reply == null || !reply.UpdatedData.Any(d => d.Entity == EntityEnum.User)); i++)
            {
                Thread.Sleep(250);
                reply = sessions.UpdateSession(new Session { DeviceId = device, CustomerId = 1 }, request);
            }

            Assert.Equal(1, reply.UserStats.Single(s => s.UserStatus == UserStatusFlag.Enabled).Count);
            Assert.Equal(1, reply.UserStats.Single(s => s.UserStatus == UserStatusFlag.EnabledAndCheckedIn).Count);
            var changed = reply.UpdatedData.Select(d => d.Entity).ToList();
            Assert.Contains(EntityEnum.Settings, changed);
            Assert.Contains(EntityEnum.DeleteLog, changed);
            Assert.Contains(EntityEnum.User, changed);
            // The client resets when the guid it read at start differs from the heartbeat's.
            var guid = reply.UpdatedData.Single(d => d.Entity == EntityEnum.DbGuid).Description;
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal(guid, svc.GetDatabaseGuid("1").ReturnValue);
        }

        [Fact]
        public void TheRosterListWithoutExpiredRostersLeavesOutTheEndedOnes()
        {
            var today = DateTime.Today;
            foreach (var roster in new[] { new Schedule { ScheduleName = "Open", StartDate = today.AddDays(-60) },
                                           new Schedule { ScheduleName = "Ended", StartDate = today.AddDays(-60), EndDate = today.AddDays(-1) },
                                           new Schedule { ScheduleName = "Ends today", StartDate = today.AddDays(-60), EndDate = today } })
            {
                roster.ScheduleType = ScheduleTypesEnum.Weekly;
                roster.Repeatition = 1;
                Assert.Equal(ReturnCode.Ok, svc.PutSchedule("1", "-1", roster).Code);
            }

            var current = svc.GetScheduleRange(-1, -1, false);
            Assert.Equal(ReturnCode.Ok, current.Code);
            var names = current.ReturnValue.Select(s => s.ScheduleName).ToList();
            Assert.Contains("Open", names);
            Assert.Contains("Ends today", names);
            Assert.DoesNotContain("Ended", names);
            Assert.Contains("Ended", svc.GetScheduleRange(-1, -1, true).ReturnValue.Select(s => s.ScheduleName));
        }

        [Fact]
        public void TheOfflineStoreResetEmptiesTheStoreButUserOneAndTakesTheServersGuid()
        {
            // The seeded super user 1 ("admin") keeps its card.
            Assert.Equal(ReturnCode.Ok, svc.AttachIdentificationRecordsToUser("1", new List<IdentificationRecord> { new IdentificationRecord { UserId = 1, IdType = IdentificationType.RfidTag, IdentificationValue = Encoding.ASCII.GetBytes("CARD-admin") } }).Code);
            var anna = NewUser("anna", UserStatus.Active);
            var device = NewDevice("T-1");
            var peripheral = svc.PutPeripheral("-1", device.ToString(), new Peripheral { HardwareId = "HW-1", Name = "Card reader", Capability = IdentificationType.RfidTag, ConnectedDate = DateTime.Now });
            Assert.Equal(ReturnCode.Ok, svc.AttachPeripheralToDevice(device.ToString(), peripheral.ReturnValue.ToString()).Code);
            Assert.Equal(ReturnCode.Ok, svc.PutErrorModality("-1", new ErrorModality { CustomerId = 1, TimeStamp = DateTime.Now, Type = IdentificationType.RfidTag }).Code);
            database.PutLog(anna, 1, 1, DateTime.Now.AddMinutes(-1));

            // The client's order when its store belongs to another server database (MainWindow.InitializeOfflineOperation).
            Assert.Equal(ReturnCode.Ok, svc.ClearAllErrorModalities().Code);
            Assert.Equal(ReturnCode.Ok, svc.DeleteAllEventLogs().Code);
            var records = svc.DeleteAllIdentificationRecords("1");
            var users = svc.DeleteAllUsers("1");
            var devices = svc.DeleteAllDevices("1");
            Assert.Equal(new[] { ReturnCode.Ok, ReturnCode.Ok, ReturnCode.Ok }, new[] { records.Code, users.Code, devices.Code });
            Assert.Equal(new[] { 0, 0, 0 }, new[] { records.ReturnValue, users.ReturnValue, devices.ReturnValue });
            var guid = Guid.NewGuid().ToString();
            svc.SetDatabaseGuid(guid);

            Assert.Equal(guid, svc.GetDatabaseGuid("1").ReturnValue);
            using (var db = Db())
            {
                Assert.Equal(new long[] { 1 }, db.Users.Select(u => u.UserId).ToArray());
                Assert.Equal(new long[] { 1 }, db.IdentificationRecords.Select(r => r.UserId).ToArray());
                Assert.Empty(db.UserToUserGroups.Where(m => m.UserId != 1));
                Assert.Empty(db.Devices);
                Assert.Empty(db.Peripherals);
                Assert.Empty(db.EventLogs);
                Assert.Empty(db.ErrorModalities);
            }
            // The groups stay, so the client's sync puts the server's users with their records again.
            NewUser("ben", UserStatus.Active);
        }

        [Fact]
        public void ClearingOldLogImagesEmptiesOnlyTheImagesPastTheirDays()
        {
            using (var db = Db())
            {
                db.EventLogDatas.Add(new Sqlite.EventLogData { Image = new byte[] { 1 }, TimeStamp = DateTime.Now.AddDays(-31) });
                db.EventLogDatas.Add(new Sqlite.EventLogData { Image = new byte[] { 2 }, TimeStamp = DateTime.Now.AddDays(-1) });
                db.SaveChanges();
            }

            // As the status service's timer runs it: 30 days without a setting.
            new Sqlite.EventLoggingRepository(connection).ClearLogImages();

            using (var db = Db())
            {
                Assert.Equal(new[] { true, false }, db.EventLogDatas.OrderBy(d => d.EventLogDataId).ToList().Select(d => d.Image == null).ToArray());
            }
        }

        [Fact]
        public void AnUnparsableDaysSettingKeepsTheThirtyDaysForOldLogImages()
        {
            using (var db = Db())
            {
                db.EventLogDatas.Add(new Sqlite.EventLogData { Image = new byte[] { 1 }, TimeStamp = DateTime.Now.AddDays(-1) });
                db.SaveChanges();
            }
            Assert.Equal(ReturnCode.Ok, svc.SetSettings(new List<DbSetting> { new DbSetting { CustomerId = 1, SettingsKey = "CONTRA_DELETION_DAYS", SettingsValue = "thirty", LastUpdatedDate = DateTime.Now } }).Code);

            new Sqlite.EventLoggingRepository(connection).ClearLogImages();

            using (var db = Db())
            {
                Assert.NotNull(db.EventLogDatas.Single().Image);
            }
        }

        [Fact]
        public void ARowReadByRawSqlFillsTheModelsPropertiesAndSkipsAColumnItLacks()
        {
            using (var cnn = new SQLiteConnection("Data Source=" + Path.Combine(dir, "ncheck.db")))
            using (var cmd = new SQLiteCommand("SELECT CustomerId, Name, (SELECT COUNT(*) FROM Device) AS DeviceCount FROM Customer", cnn))
            {
                cnn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    // The model has no DeviceCount property.
                    var customer = reader.Cast<System.Data.Common.DbDataRecord>().ToList().ConvertTo<Customer>().Single();
                    Assert.Equal(1, customer.CustomerId);
                    Assert.Equal("Default", customer.Name);
                }
            }
        }
    }
}
