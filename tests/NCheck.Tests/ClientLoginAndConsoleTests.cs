using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.ViewModels;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // The client's (001) calls that run without a window, against the admin service built as the client's offline
    // mode builds it (ServiceManager.InitializeOfflineService): the console's password check-in, the roster editor's
    // lookups; and the external program a terminal runs after an identification (004's DeviceUtil).
    [Collection("InfrastructureRepository")]
    public class ClientLoginAndConsoleTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ClientSvc_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly IAdministratorService svc;

        public ClientLoginAndConsoleTests()
        {
            database = new OfflineServiceDb(dir);
            svc = database.Service;
        }

        public void Dispose()
        {
            ServiceManager.AdministratorService = null;
            database.Dispose();
        }

        // A user in a group whose whole-day shift is on today's roster (with the default check-in and check-out
        // events 1 and 2), holding one record stored as the client stores it: the encoded text in UTF-8 bytes.
        private long NewRosteredUser(string login, IdentificationType type, string value)
        {
            var shift = svc.PutTask("1", "-1", new Task { Description = "Day " + login, StartTimeSeconds = 0, SpanTimeSeconds = 86399, Editable = true }).ReturnValue;
            var group = svc.PutUserGroup("-1", new UserGroup { Name = "Staff " + login, Description = "s", CustomerId = 1, Role = UserGroupRole.Common }).ReturnValue;
            var roster = svc.PutSchedule("1", "-1", new Schedule { ScheduleName = "Roster " + login, StartDate = DateTime.Today, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 1 }).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", new ScheduleItem { CustomerId = 1, Schedule = svc.GetSchedule(roster.ToString()).ReturnValue,
                UserGroup = svc.GetUserGroup(group.ToString()).ReturnValue, Shift = svc.GetTask(shift.ToString()).ReturnValue }).Code);
            var userId = svc.PutUser("-1", new User { LoginName = login, FirstName = login, LastName = "T", CustomerId = 1, Status = UserStatus.Active }).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(group.ToString(), new List<long> { userId }).Code);
            var record = new IdentificationRecord { Id = -1, UserId = userId, IdType = type, IdentificationValue = Encoding.UTF8.GetBytes(value.GetEncodedPassword()) };
            Assert.Equal(ReturnCode.Ok, svc.AttachIdentificationRecordsToUser(userId.ToString(), new List<IdentificationRecord> { record }).Code);
            return userId;
        }

        // The console's keyboard check-in (CaptureDeviceContainer.passwordDevice_CaptureCompleted): the typed login
        // name and the encoded password, sent as a keyboard capture.
        private TaskEnrollmentStatusCode PasswordCheckIn(string login, string password)
        {
            var pair = new IdentificationTypeValuePair { IdType = IdentificationType.Password, IdentificationValue = Encoding.UTF8.GetBytes(password.GetEncodedPassword()),
                PeripheralId = -1, CreatedTime = DateTime.Now, KnownUserData = new User { LoginName = login } };
            return svc.SelfEnrollWithIdType("1", "-1", string.Empty, DateTime.Now, new User { LoginName = login }, IdentificationType.PinPad,
                new List<IdentificationTypeValuePair> { pair }, null, null, null, "-1").ReturnValue.Status;
        }

        [Fact]
        public void APasswordAsTheConsoleSendsItChecksInAndOutAndAWrongOneIsNotFound()
        {
            // The password as the user form and the import store it (BaseWindow.Savepassword).
            NewRosteredUser("pat", IdentificationType.Password, "secret");

            Assert.Equal(TaskEnrollmentStatusCode.Success, PasswordCheckIn("pat", "secret"));
            Thread.Sleep(1100);
            Assert.Equal(TaskEnrollmentStatusCode.Success, PasswordCheckIn("pat", "secret"));
            Assert.Equal(new long[] { 1, 2 }, svc.GetLogReportWithLocation("1", "-1", svc.GetUserByUserName("pat").ReturnValue.UserId.ToString(), "-1",
                DateTime.Today, DateTime.Today.AddDays(1).AddSeconds(-1), 0, 100).ReturnValue.Select(l => l.EventId).OrderBy(e => e).ToArray());

            Assert.Equal(TaskEnrollmentStatusCode.UserNotFound, PasswordCheckIn("pat", "wrong"));
        }

        [Fact]
        public void TheRosterEditorListsTheUsersAndEveryGroup()
        {
            NewRosteredUser("olga", IdentificationType.RfidTag, "CARD-90");
            var schedule = svc.GetSchedule(svc.GetScheduleRange(0, 100, true).ReturnValue.First(s => s.ScheduleName == "Roster olga").ScheduleId.ToString()).ReturnValue;
            ServiceManager.AdministratorService = svc;

            var loaded = new ManualResetEventSlim();
            var vm = new RosterViewModel(schedule);
            // The weeks a view sees when it is told of them, as a binding reads them then.
            var published = -1;
            vm.PropertyChanged += (sender, e) => { if (e.PropertyName == "ScheduleInstances") { published = vm.ScheduleInstances.Count; loaded.Set(); } };
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)));

            Assert.False(vm.HasError);
            var names = vm.UsersAndGroups.Select(x => x.Name).ToList();
            Assert.Contains("Staff olga", names);
            Assert.Contains("olga T [olga]", names);
            Assert.Equal(1, published);
        }

        [Fact]
        public void AnExternalProgramGetsTheIdentifiedUserAndEventAndUnknownForAnUnidentifiedPerson()
        {
            // A program that writes its arguments beside itself; the console starts it and goes on.
            var program = Path.Combine(dir, "run.sh");
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > \"$0.args.tmp\" && mv \"$0.args.tmp\" \"$0.args\"\n");
            Process.Start("chmod", "+x " + program).WaitForExit();
            var exe = new ExternalExecutable { EventArgs = true, ExecutablePath = program };
            var reader = new Peripheral { PeripheralId = 7 };
            Func<TaskEnrollEventData, string> run = eventInfo =>
            {
                File.Delete(program + ".args");
                DeviceUtil.ExecuteExternalExe(exe, reader, null, eventInfo);
                for (var i = 0; i < 100 && !File.Exists(program + ".args"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                return File.ReadAllText(program + ".args").Trim();
            };

            Assert.Equal("anna 1", run(new TaskEnrollEventData { Status = TaskEnrollmentStatusCode.Success, LoginName = "anna", UserName = "Anna",
                Events = new List<Event> { new Event { EventId = 1 } }, TimeStamp = DateTime.Now }));
            Assert.Equal("unknown -1", run(new TaskEnrollEventData { Status = TaskEnrollmentStatusCode.UserNotFound, TimeStamp = DateTime.Now }));
        }
    }
}
