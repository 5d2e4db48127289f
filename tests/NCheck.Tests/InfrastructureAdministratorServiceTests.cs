using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // Part 005's admin service as the client builds it offline (ServiceManager.InitializeOfflineService with a
    // SQLite connection string -> LocalAdministratorService(conn, true) -> the SQLite repositories), run
    // through one job group per test.
    // The repositories keep their connection string in a static field, so these run with the repository tests, one
    // after another.
    [Collection("InfrastructureRepository")]
    public class InfrastructureAdministratorServiceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "AdminSvc_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly IAdministratorService svc;

        public InfrastructureAdministratorServiceTests()
        {
            database = new OfflineServiceDb(dir);
            svc = database.Service;
        }

        public void Dispose()
        {
            database.Dispose();
        }

        [Fact]
        public void CustomersAndSettingsAreStoredAndABadIdIsRefused()
        {
            Assert.Equal(ReturnCode.Ok, svc.PutCustomer("-1", new Customer { Name = "North", Description = "n" }).Code);
            Assert.Equal(ReturnCode.Ok, svc.PutCustomer("-1", new Customer { Name = "South", Description = "s" }).Code);

            var names = svc.GetCustomerRange(0, 100).ReturnValue.Select(c => c.Name).ToList();
            Assert.Contains("North", names);
            Assert.Contains("South", names);
            Assert.NotEqual(ReturnCode.Ok, svc.GetCustomer("not-a-number").Code);

            Assert.Equal(ReturnCode.Ok, svc.SetSettings(new List<DbSetting>
            {
                new DbSetting { CustomerId = 1, SettingsKey = "IDLETIMEOUT", SettingsValue = "30", LastUpdatedDate = DateTime.Now },
                new DbSetting { CustomerId = 1, SettingsKey = "STARTTIMEOFDAY", SettingsValue = "06:00", LastUpdatedDate = DateTime.Now },
            }).Code);
            var settings = svc.GetSettings("1", "-1", null, DateTime.MinValue).ReturnValue;
            Assert.Equal("30", settings.Single(x => x.SettingsKey == "IDLETIMEOUT").SettingsValue);
            Assert.Equal("06:00", settings.Single(x => x.SettingsKey == "STARTTIMEOFDAY").SettingsValue);
            Assert.NotEqual(ReturnCode.Ok, svc.GetSettings("not-a-number", "-1", null, DateTime.MinValue).Code);
        }

        [Fact]
        public void TerminalsAndPeripheralsAreRegisteredAndAnUnknownOneIsNotFound()
        {
            var a = svc.PutDevice("-1", new Device { DeviceCode = "T-1", Description = "gate", CustomerId = 1 });
            var b = svc.PutDevice("-1", new Device { DeviceCode = "T-2", Description = "door", CustomerId = 1 });
            Assert.Equal(ReturnCode.Ok, a.Code);
            Assert.Equal(ReturnCode.Ok, b.Code);

            Assert.True(svc.GetDeviceCountByCustomerId("1").ReturnValue >= 2);
            Assert.Equal("T-2", svc.GetDeviceByCode("1", "T-2").ReturnValue.DeviceCode);
            Assert.Null(svc.GetDevice("987654").ReturnValue);

            // A terminal registers each reader, then attaches it to itself (as the client's device detector does).
            var gate = a.ReturnValue.DeviceId.ToString();
            foreach (var peripheral in new[] { new Peripheral { HardwareId = "HW-1", Name = "Card reader", Capability = IdentificationType.RfidTag, ConnectedDate = DateTime.Now },
                                               new Peripheral { HardwareId = "HW-2", Name = "Keypad", Capability = IdentificationType.PinPad, ConnectedDate = DateTime.Now } })
            {
                var put = svc.PutPeripheral("-1", gate, peripheral);
                Assert.Equal(ReturnCode.Ok, put.Code);
                Assert.Equal(ReturnCode.Ok, svc.AttachPeripheralToDevice(gate, put.ReturnValue.ToString()).Code);
            }
            Assert.Equal(new[] { "HW-1", "HW-2" }, svc.GetAttachedPeripheralToDevice(gate).ReturnValue.Select(p => p.HardwareId).OrderBy(h => h).ToArray());
            Assert.Empty(svc.GetAttachedPeripheralToDevice(b.ReturnValue.DeviceId.ToString()).ReturnValue);
            Assert.NotEqual(ReturnCode.Ok, svc.PutPeripheral("-1", "987654", new Peripheral { HardwareId = "HW-3", Name = "Lost" }).Code);
        }

        [Fact]
        public void UsersWithRecordsAreStoredAndADuplicateLoginIsRefused()
        {
            database.NewUser("anna", IdentificationType.Password, "pw1");
            database.NewUser("ben", IdentificationType.RfidTag, "CARD-0002");

            Assert.Equal("ben", svc.GetUserByUserName("ben").ReturnValue.LoginName);
            Assert.True(svc.GetUserCountByCustomerId("1").ReturnValue >= 2);
            Assert.NotEqual(ReturnCode.Ok, svc.PutUser("-1", new User { LoginName = "anna", FirstName = "x", LastName = "y", CustomerId = 1 }).Code);
        }

        [Fact]
        public void AMatchFindsACardHolderAndAFingerTheMatcherCannotMatchIsAnError()
        {
            var ben = database.NewUser("ben", IdentificationType.RfidTag, "CARD-0002");
            svc.InitMatcher();
            var service = (NCheck.Infastructure.Service.LocalAdministratorService)svc;
            bool passwordDisabled, duplicate;
            UserGroupRole role;
            var scores = new List<int>();

            var card = new IdentificationTypeValuePair { IdType = IdentificationType.RfidTag, IdentificationValue = Encoding.ASCII.GetBytes("CARD-0002") };
            var byCard = service.MatchSync(1, string.Empty, null, card, out passwordDisabled, out role, out duplicate, ref scores);
            Assert.Equal(ReturnCode.Ok, byCard.Code);
            Assert.Equal(ben, byCard.ReturnValue.Single().UserId);

            // The matcher here has no licence, so it answers that it could not match.
            var finger = new IdentificationTypeValuePair { IdType = IdentificationType.Fp, IdentificationValue = new Neurotec.Biometrics.NTemplate { Fingers = new Neurotec.Biometrics.NFTemplate() }.Save().ToArray() };
            var byFinger = service.MatchSync(1, string.Empty, null, finger, out passwordDisabled, out role, out duplicate, ref scores);
            Assert.Equal(ReturnCode.Error, byFinger.Code);
            Assert.Empty(byFinger.ReturnValue);
        }

        [Fact]
        public void AnImportedUserWithoutAPinGetsNoKnownPinAndAnUpdatedPasswordReplacesTheOldOne()
        {
            var imported = svc.UploadUserList(new MemoryStream(Encoding.UTF8.GetBytes("first,last,login,id,email\nDora,Lee,dora,S-1,dora@example.org\n")));
            Assert.Equal(1, imported.ReturnValue.AddedUsers);
            var users = new NCheck.Infastructure.Repositories.Ef.SQLite.UserRepository(database.ConnectionString);
            var pin = users.GetIdentificationRecords(svc.GetUserByUserName("dora").ReturnValue.UserId, false, IdentificationType.PinPad).Single();
            Assert.NotEqual(Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword("1234")), pin.IdentificationValue);

            var anna = database.NewUser("anna", IdentificationType.Password, "pw1");
            Assert.True(svc.UpdateUserPassword(anna, "old"));
            Assert.True(svc.UpdateUserPassword(anna, "new"));
            var passwords = users.GetIdentificationRecords(anna, false, IdentificationType.Password);
            Assert.Equal(Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword("new")), passwords.Single().IdentificationValue);
        }

        [Fact]
        public void UserGroupsTakeMembersAndADuplicateNameIsRefused()
        {
            var g1 = svc.PutUserGroup("-1", new UserGroup { Name = "Day", Description = "d", CustomerId = 1, Role = UserGroupRole.Common });
            var g2 = svc.PutUserGroup("-1", new UserGroup { Name = "Night", Description = "n", CustomerId = 1, Role = UserGroupRole.Common });
            Assert.Equal(ReturnCode.Ok, g1.Code);
            Assert.Equal(ReturnCode.Ok, g2.Code);
            var u = database.NewUser("carl", IdentificationType.RfidTag, "CARD-0003");

            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(g1.ReturnValue.ToString(), new List<long> { u }).Code);
            // By names, as the client's group import sends a member line: a group that isn't there takes no one.
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroupByName("Night", ",carl").Code);
            Assert.NotEqual(ReturnCode.Ok, svc.AttachUsersToUserGroupByName("Evening", ",carl").Code);
            Assert.Equal("Night", svc.GetUserGroupByName("Night").ReturnValue.Name);
            Assert.NotEqual(ReturnCode.Ok, svc.PutUserGroup("-1", new UserGroup { Name = "Day", Description = "again", CustomerId = 1 }).Code);
        }

        [Fact]
        public void ShiftsEventsAndRostersAreStoredAndLinked()
        {
            var e1 = svc.PutEvent("-1", new Event { Description = "Lunch out", Editable = true });
            var e2 = svc.PutEvent("-1", new Event { Description = "Lunch in", Editable = true });
            Assert.Equal(ReturnCode.Ok, e1.Code);
            Assert.Equal(ReturnCode.Ok, e2.Code);

            var t = svc.PutTask("1", "-1", new Task { Description = "Early", StartTimeSeconds = 6 * 3600, SpanTimeSeconds = 8 * 3600, Editable = true });
            Assert.Equal(ReturnCode.Ok, t.Code);
            Assert.Equal(ReturnCode.Ok, svc.AttachEventsToTask(t.ReturnValue.ToString(), new List<long> { e1.ReturnValue, e2.ReturnValue }).Code);
            Assert.Equal("Early", svc.GetTask(t.ReturnValue.ToString()).ReturnValue.Description);
            Assert.Null(svc.GetTask("987654").ReturnValue);

            var group = svc.PutUserGroup("-1", new UserGroup { Name = "Staff", Description = "s", CustomerId = 1, Role = UserGroupRole.Common });
            var roster = svc.PutSchedule("1", "-1", new Schedule { ScheduleName = "March", StartDate = DateTime.Today, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 4 });
            Assert.Equal(ReturnCode.Ok, roster.Code);
            var march = svc.GetSchedule(roster.ReturnValue.ToString()).ReturnValue;
            var early = svc.GetTask(t.ReturnValue.ToString()).ReturnValue;
            var staff = svc.GetUserGroup(group.ReturnValue.ToString()).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", new ScheduleItem { CustomerId = 1, Schedule = march, UserGroup = staff, Shift = early, CycleNumber = 0, DayNumber = 1 }).Code);
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", new ScheduleItem { CustomerId = 1, Schedule = march, UserGroup = staff, Shift = early, CycleNumber = 0, DayNumber = 2 }).Code);
            Assert.Equal("Early", svc.GetScheduleItemsRange(0, -1, roster.ReturnValue, 0, 2, -1, -1, -1).ReturnValue.Single().Shift.Description);
            Assert.Empty(svc.GetScheduleItemsRange(0, -1, roster.ReturnValue, 0, 3, -1, -1, -1).ReturnValue);
            Assert.NotEqual(ReturnCode.Ok, svc.PutSchedule("1", "-1", new Schedule { ScheduleName = "March", StartDate = DateTime.Today }).Code);
        }

        // What attendance rests on besides the template's default check-in and check-out events (ids 1 and 2) and
        // all-users group, made through the service: a whole-day shift of customer 1 with a group of its users, on
        // today's roster; then a user with a card in that group, whom PutUser puts in the all-users group the
        // attendance reports list.
        private long NewAttendingUser(string login, string card, out long shiftId)
        {
            shiftId = svc.PutTask("1", "-1", new Task { Description = "Whole day", StartTimeSeconds = 0, SpanTimeSeconds = 86399, Editable = true }).ReturnValue;
            var staff = svc.PutUserGroup("-1", new UserGroup { Name = "Staff", Description = "s", CustomerId = 1, Role = UserGroupRole.Common });
            Assert.Equal(ReturnCode.Ok, svc.AttachUserGroupsToTask(shiftId.ToString(), new List<long> { staff.ReturnValue }).Code);
            PutOnRosterDayZero("Every day", DateTime.Today, shiftId, new ScheduleItem { UserGroup = svc.GetUserGroup(staff.ReturnValue.ToString()).ReturnValue });
            var userId = database.NewUser(login, IdentificationType.RfidTag, card);
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(staff.ReturnValue.ToString(), new List<long> { userId }).Code);
            return userId;
        }

        // A weekly roster starting on the given day, with the item (for a user or a group) on the shift on its first day.
        private void PutOnRosterDayZero(string name, DateTime start, long shiftId, ScheduleItem item)
        {
            var roster = svc.PutSchedule("1", "-1", new Schedule { ScheduleName = name, StartDate = start, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 1 });
            item.CustomerId = 1;
            item.Schedule = svc.GetSchedule(roster.ReturnValue.ToString()).ReturnValue;
            item.Shift = svc.GetTask(shiftId.ToString()).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", item).Code);
        }

        // One card record and no combined policy (NotDefined): the terminal's plain card check-in. The service stamps it
        // with its own clock.
        private TaskEnrollEventData CardCheckIn(string card)
        {
            var id = new List<IdentificationTypeValuePair> { new IdentificationTypeValuePair { IdType = IdentificationType.RfidTag, IdentificationValue = Encoding.ASCII.GetBytes(card), PeripheralId = -1 } };
            return svc.SelfEnrollWithIdType("1", "-1", string.Empty, DateTime.Now, null, IdentificationType.NotDefined, id, null, null, null, "-1").ReturnValue;
        }

        [Fact]
        public void ACardCheckInAndOutAreRecordedAndACardOnNoRosterFindsNoShift()
        {
            // Added before the shift's group exists, so on no roster.
            database.NewUser("otto", IdentificationType.RfidTag, "CARD-0006");
            long shiftId;
            var userId = NewAttendingUser("dora", "CARD-0004", out shiftId);

            CardCheckIn("CARD-0004");
            System.Threading.Thread.Sleep(1100);
            var checkOut = CardCheckIn("CARD-0004");
            Assert.Equal(TaskEnrollmentStatusCode.Success, checkOut.Status);
            Assert.Equal(userId, checkOut.UserId);

            // A known card whose holder is on no roster today finds no shift.
            Assert.Equal(TaskEnrollmentStatusCode.EventNotFound, CardCheckIn("CARD-0006").Status);

            // The log report lists today's check-in (event 1) and check-out (event 2) on the shift.
            var logged = svc.GetLogReportWithLocation("1", "-1", userId.ToString(), "-1", DateTime.Today, DateTime.Today.AddDays(1).AddSeconds(-1), 0, 100).ReturnValue;
            Assert.Equal(new long[] { 1, 2 }, logged.Select(l => l.EventId).OrderBy(e => e).ToArray());
            Assert.All(logged, l => Assert.Equal(shiftId, l.TaskId));
            // The daily and monthly reports count the time between them.
            Assert.Contains(svc.GetDailyAttendanceReportForUser("1", "-1", userId.ToString(), "-1", DateTime.Today, DateTime.Today.AddDays(1), 0, 100).ReturnValue, r => r.UserId == userId && r.WorkingHours > TimeSpan.Zero);
            Assert.Contains(svc.GetMonthlyAttendanceReportForUser("1", "-1", userId.ToString(), "-1", DateTime.Today, DateTime.Today.AddDays(1), 0, 100).ReturnValue, r => r.UserId == userId && r.WorkingHours > TimeSpan.Zero);
        }

        [Fact]
        public void TheAbsenteeReportListsTheRosteredDaysWithoutAttendance()
        {
            long shiftId;
            var userId = NewAttendingUser("gina", "CARD-0007", out shiftId);
            // Besides today's roster (through her group): her own item on the first day of a roster that began two days ago.
            PutOnRosterDayZero("Earlier", DateTime.Today.AddDays(-2), shiftId, new ScheduleItem { User = svc.GetUser(userId.ToString()).ReturnValue });

            var absent = svc.GetAbsenteeReport("1", userId.ToString(), "-1", "-1", DateTime.Today.AddDays(-2), DateTime.Today, 0, 100).ReturnValue;
            Assert.Equal(new[] { DateTime.Today.AddDays(-2), DateTime.Today }, absent.Select(a => a.AbsentDate).OrderBy(d => d).ToArray());
        }

        [Fact]
        public void AttendanceEnteredByTheAdministratorShowsInTheDailyAndMonthlyReports()
        {
            long shiftId;
            var userId = NewAttendingUser("fred", "CARD-0005", out shiftId);

            // Unvalidated.
            database.PutLog(userId, shiftId, 1, DateTime.Today.AddDays(-1).AddHours(9));
            database.PutLog(userId, shiftId, 2, DateTime.Today.AddDays(-1).AddHours(10));

            AssertAnHourInTheReports(userId);
            // The check-in entered again with duplicates filtered is not stored and is reported as a duplicate.
            var at = DateTime.Today.AddDays(-1).AddHours(9);
            Assert.Equal(TaskEnrollmentStatusCode.DuplicateRecord, svc.UpdateEventLog(new EventLog { EventLogId = -1, CustomerId = 1, UserId = userId, TaskId = shiftId, EventId = 1, DeviceId = -1,
                AttendantId = -1, TimeStamp = at, CreatedDate = at, ModifiedDate = at, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1 }, false, true).ReturnValue.Status);

            // A login-name check from no terminal (device -1, no device code) records his check-in today.
            var login = Encoding.ASCII.GetBytes("fred-pw");
            Assert.Equal(ReturnCode.Ok, svc.AttachIdentificationRecordsToUser(userId.ToString(), new List<IdentificationRecord> { new IdentificationRecord { UserId = userId, IdType = IdentificationType.UserName, IdentificationValue = login } }).Code);
            var verified = svc.VerifyUser("1", "-1", string.Empty, userId.ToString(), DateTime.Now, new User { LoginName = "fred" },
                new List<IdentificationTypeValuePair> { new IdentificationTypeValuePair { IdType = IdentificationType.UserName, IdentificationValue = login, PeripheralId = -1 } }, null, null, null, "-1");
            Assert.Equal(ReturnCode.Ok, verified.Code);
            Assert.Equal(TaskEnrollmentStatusCode.Success, verified.ReturnValue.Status);
            Assert.Equal(1, svc.GetLogReportWithLocation("1", "-1", userId.ToString(), "-1", DateTime.Today, DateTime.Today.AddDays(1).AddSeconds(-1), 0, 100).ReturnValue.Single().EventId);
        }

        [Fact]
        public void ALateDayShowsInTheOtherAttendanceReports()
        {
            long wholeDay;
            var userId = NewAttendingUser("hank", "CARD-0009", out wholeDay);
            // Yesterday, on her own roster item, the 08:00-16:00 shift: in at 09:00, out at 17:00.
            var shift = svc.PutTask("1", "-1", new Task { Description = "Eight", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 8 * 3600, Editable = true }).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.AttachEventsToTask(shift.ToString(), new List<long> { 1, 2 }).Code);
            var yesterday = DateTime.Today.AddDays(-1);
            PutOnRosterDayZero("Yesterday", yesterday, shift, new ScheduleItem { User = svc.GetUser(userId.ToString()).ReturnValue });
            database.PutLog(userId, shift, 1, yesterday.AddHours(9), true);
            database.PutLog(userId, shift, 2, yesterday.AddHours(17), true);

            var from = yesterday.AddDays(-1);
            var to = DateTime.Today.AddDays(1);
            var u = userId.ToString();
            var raw = svc.GetRawEventReportForUser("1", "-1", u, "-1", from, to, 0, 100).ReturnValue.Single();
            Assert.Equal(yesterday.AddHours(9), raw.FirstEventTimeStamp);
            Assert.Equal(yesterday.AddHours(17), raw.LastEventTimeStamp);
            // Worked time counts up to the shift's end.
            Assert.Equal(TimeSpan.FromHours(7), svc.GetDailyWorkSheetReportForUser("1", "-1", u, "-1", from, to, 0, 100).ReturnValue.Single().TotalWorkedHours);
            Assert.Equal(TimeSpan.FromHours(7), TimeSpan.FromTicks(svc.GetWeeklyAttendanceReportForUser("1", "-1", u, "-1", from, to, 0, 100).ReturnValue.Sum(r => r.WorkingHours.Ticks)));
            Assert.Equal(TimeSpan.FromHours(7), svc.GetCustomAttendanceReportForUser("1", "-1", u, "-1", from, to, 0, 100).ReturnValue.Single().WorkingHours);
            // The productivity report has a row a day; only yesterday's holds the day and its hour of late arrival.
            var productivity = svc.GetProductivityReport("1", "-1", u, "-1", from, to, 0, 100, 0, 0, false, 0).ReturnValue;
            Assert.Equal(TimeSpan.FromHours(8), productivity.Single(r => r.StartDate == yesterday).WorkingHours);
            Assert.Equal(TimeSpan.FromHours(1), productivity.Single(r => r.StartDate == yesterday).LateArrivalHours);
            Assert.All(productivity.Where(r => r.StartDate != yesterday), r => Assert.Equal(TimeSpan.Zero, r.WorkingHours));
            Assert.Equal(TimeSpan.FromHours(1), svc.GetLateCheckinReport("1", u, "-1", "-1", from, to, 0, 100).ReturnValue.Single().LateHours);
            Assert.Equal(TimeSpan.FromHours(1), svc.GetLateCheckoutReport("1", u, "-1", "-1", from, to, 0, 100).ReturnValue.Single().LateHours);
        }

        // One row per user and day; yesterday holds the hour between the check-in and the check-out.
        private void AssertAnHourInTheReports(long userId)
        {
            var from = DateTime.Today.AddDays(-1);
            var to = DateTime.Today.AddDays(1);
            var daily = svc.GetDailyAttendanceReportForUser("1", "-1", userId.ToString(), "-1", from, to, 0, 100);
            var monthly = svc.GetMonthlyAttendanceReportForUser("1", "-1", userId.ToString(), "-1", from, to, 0, 100);
            Assert.Equal(ReturnCode.Ok, daily.Code);
            Assert.Contains(daily.ReturnValue, r => r.UserId == userId && Math.Abs(r.WorkingHours.TotalMinutes - 60) < 1);
            Assert.Equal(ReturnCode.Ok, monthly.Code);
            Assert.Contains(monthly.ReturnValue, r => r.UserId == userId && Math.Abs(r.WorkingHours.TotalMinutes - 60) < 1);
        }

        [Fact]
        public void TheStatusServiceCreatesAndOpensASqliteDatabaseButNeverOverwritesOne()
        {
            var status = InfrastructureRepositoryTestDb.NewStatusService();
            var path = Path.Combine(dir, "status.db");

            Assert.Equal(DatabaseConnectionStatus.CanConnect, status.CreateNewDatabase(path, string.Empty, "SQLITE"));
            Assert.True(File.Exists(path));
            Assert.NotEqual(DatabaseConnectionStatus.CanConnect, status.CreateNewDatabase(path, string.Empty, "SQLITE"));
        }
    }
}
