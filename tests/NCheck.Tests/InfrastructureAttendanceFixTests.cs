using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Service;
using NCheck.Infastructure.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // Attendance mended after the day: the auto-fix of a missing check-out, the status service's automatic
    // check-out and the punches an offline terminal uploads later. Part 005's admin service as the client builds
    // it offline, on a database made by DataBaseManager.CreateNewDatabase.
    [Collection("InfrastructureRepository")]
    public class InfrastructureAttendanceFixTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "AttendanceFix_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly string connectionString;
        private readonly IAdministratorService svc;
        private readonly long shiftId;
        private readonly long dayGroupId;
        private readonly DateTime yesterday = DateTime.Today.AddDays(-1);

        public InfrastructureAttendanceFixTests()
        {
            database = new OfflineServiceDb(dir);
            connectionString = database.ConnectionString;
            svc = database.Service;
            // The 08:00-16:00 shift, and a group of its own for the reports' group filter.
            shiftId = svc.PutTask("1", "-1", new Task { Description = "Eight", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 8 * 3600, Editable = true }).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.AttachEventsToTask(shiftId.ToString(), new List<long> { 1, 2 }).Code);
            dayGroupId = svc.PutUserGroup("-1", new UserGroup { Name = "Day", Description = "d", CustomerId = 1, Role = UserGroupRole.Common }).ReturnValue;
        }

        public void Dispose()
        {
            database.Dispose();
        }

        private long NewUser(string login)
        {
            var id = svc.PutUser("-1", new User { LoginName = login, FirstName = login, LastName = "T", CustomerId = 1, Status = UserStatus.Active });
            Assert.Equal(ReturnCode.Ok, id.Code);
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(dayGroupId.ToString(), new List<long> { id.ReturnValue }).Code);
            return id.ReturnValue;
        }

        // The user's punches of one day as the log report lists them: (event, time).
        private List<Tuple<long, DateTime>> Punches(long userId, DateTime day)
        {
            return svc.GetLogReportWithLocation("1", "-1", userId.ToString(), "-1", day, day.AddDays(1).AddSeconds(-1), 0, 100).ReturnValue
                .OrderBy(l => l.TimeStamp).Select(l => Tuple.Create(l.EventId, l.TimeStamp)).ToList();
        }

        private TimeSpan DailyHours(long userId, DateTime day)
        {
            return TimeSpan.FromTicks(svc.GetDailyAttendanceReportForUser("1", "-1", userId.ToString(), dayGroupId.ToString(), day, day.AddDays(1), 0, 100).ReturnValue
                .Where(r => r.StartDate.Date == day).Sum(r => r.WorkingHours.Ticks));
        }

        [Fact]
        public void AutoFixAddsTheMissingCheckOutOfAnOpenDay()
        {
            var userId = NewUser("anna");
            var open = yesterday.AddDays(-1);
            // The day before yesterday she checked in and never out; yesterday she checked in and out.
            database.PutLog(userId, shiftId, 1, open.AddHours(9));
            database.PutLog(userId, shiftId, 1, yesterday.AddHours(9));
            database.PutLog(userId, shiftId, 2, yesterday.AddHours(17));

            // The calendar's error view marks the open day, and only it.
            Func<DateTime, IList<TaskInstanceStatus>> calendar = day => svc.GetTaskInstanceViewRangeAllForPeriod("1", "-1", userId.ToString(), "-1", true, open, DateTime.Today)
                .ReturnValue.Single(d => d.DayBegin.Date == day).StatusList;
            Assert.Equal(new[] { TaskInstanceStatus.SequenceNotFinished }, calendar(open));
            Assert.DoesNotContain(TaskInstanceStatus.SequenceNotFinished, calendar(yesterday));

            var fixedLog = svc.AutoFixEventLog("1", new AutoFixOptions { From = open, To = yesterday, InFixOption = EventFixOption.Ignore, OutFixOption = EventFixOption.ShiftEnd });
            Assert.Equal(ReturnCode.Ok, fixedLog.Code);

            // The open day gets its check-out at the shift's end and counts in the daily report; yesterday is untouched.
            Assert.Equal(new[] { Tuple.Create(1L, open.AddHours(9)), Tuple.Create(2L, open.AddHours(16)) }, Punches(userId, open));
            Assert.Equal(TimeSpan.FromHours(7), DailyHours(userId, open));
            Assert.Equal(2, Punches(userId, yesterday).Count);
            Assert.DoesNotContain(TaskInstanceStatus.SequenceNotFinished, calendar(open));
        }

        // One tick of the status service's 50-second timer with its forced-run flag set, so the automatic check-out
        // runs now for yesterday instead of at the end of today.
        private static void RunTimerTick(ServerStatusService status)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(ServerStatusService).GetField("forceAutoCheckout", flags).SetValue(status, true);
            // A tick runs once a clock minute.
            typeof(ServerStatusService).GetField("lastCheckMinute", flags).SetValue(status, -1);
            typeof(ServerStatusService).GetMethod("CheckServerStatus", flags).Invoke(status, new object[] { null });
        }

        private void SetAutoCheckOut(bool on)
        {
            // As the settings panel's Reports tab saves its check box.
            Assert.Equal(ReturnCode.Ok, svc.SetSettings(new List<DbSetting> { new DbSetting { CustomerId = 1, SettingsKey = SettingsEnum.AUTOCHECKOUTUSERS.ToString(), SettingsValue = on.ToString(), LastUpdatedDate = DateTime.Now } }).Code);
        }

        [Fact]
        public void TheAutomaticCheckOutClosesEveryOpenCheckInPastItsShiftEndWhenSwitchedOn()
        {
            var status = InfrastructureRepositoryTestDb.NewStatusService();
            // The repositories keep their connection string in a static field: building the admin service again
            // points the status service's repositories back at this database.
            Assert.True(ServiceManager.InitializeOfflineService(connectionString));
            // Ida's only event is yesterday's check-in; Jon worked a whole day before he checked in yesterday.
            var ida = NewUser("ida");
            var jon = NewUser("jon");
            database.PutLog(jon, shiftId, 1, yesterday.AddDays(-1).AddHours(9));
            database.PutLog(jon, shiftId, 2, yesterday.AddDays(-1).AddHours(16));
            database.PutLog(ida, shiftId, 1, yesterday.AddHours(9));
            database.PutLog(jon, shiftId, 1, yesterday.AddHours(10));

            SetAutoCheckOut(false);
            RunTimerTick(status);
            Assert.Single(Punches(ida, yesterday));

            SetAutoCheckOut(true);
            // While an earlier run is still going, ticks skip: neither this one nor the next closes her day.
            var running = typeof(ServerStatusService).GetField("checkRunning", BindingFlags.Instance | BindingFlags.NonPublic);
            running.SetValue(status, true);
            RunTimerTick(status);
            RunTimerTick(status);
            Assert.Single(Punches(ida, yesterday));
            running.SetValue(status, false);
            RunTimerTick(status);
            Assert.Equal(new[] { Tuple.Create(1L, yesterday.AddHours(9)), Tuple.Create(2L, yesterday.AddHours(16)) }, Punches(ida, yesterday));
            Assert.Equal(new[] { Tuple.Create(1L, yesterday.AddHours(10)), Tuple.Create(2L, yesterday.AddHours(16)) }, Punches(jon, yesterday));
            Assert.Equal(TimeSpan.FromHours(7), DailyHours(ida, yesterday));
        }

        [Fact]
        public void PunchesUploadedByAnOfflineTerminalCountOnTheirOwnDay()
        {
            var userId = NewUser("kim");
            // A terminal that takes check-ins and check-outs.
            var device = svc.PutDevice("-1", new Device { DeviceCode = "T-1", Description = "gate", CustomerId = 1 }).ReturnValue;
            foreach (var eventId in new[] { "1", "2" })
                Assert.Equal(ReturnCode.Ok, svc.AttachDevicesToEvent(eventId, new List<long> { device.DeviceId }).Code);
            // Yesterday she was on the roster for the 08:00-16:00 shift.
            var roster = svc.PutSchedule("1", "-1", new Schedule { ScheduleName = "Yesterday", StartDate = yesterday, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 1 });
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", new ScheduleItem { CustomerId = 1, Schedule = svc.GetSchedule(roster.ReturnValue.ToString()).ReturnValue,
                User = svc.GetUser(userId.ToString()).ReturnValue, Shift = svc.GetTask(shiftId.ToString()).ReturnValue, CycleNumber = 0, DayNumber = 0 }).Code);

            // The terminal was offline yesterday and uploads her check-in at 08:30 and check-out at 12:30 today.
            var upload = svc.SyncOfflineEventLogs("1", device.DeviceId.ToString(), "T-1", "db-guid", new List<OfflineEventLogData>
            {
                new OfflineEventLogData { OfflineId = 11, UserId = userId, TimeStamp = yesterday.AddHours(8.5), IdData = new List<IdentificationTypeValuePair>() },
                new OfflineEventLogData { OfflineId = 12, UserId = userId, TimeStamp = yesterday.AddHours(12.5), IdData = new List<IdentificationTypeValuePair>() },
            });
            Assert.Equal(ReturnCode.Ok, upload.Code);
            Assert.All(upload.ReturnValue, r => Assert.Equal(TaskEnrollmentStatusCode.Success, r.Status));

            Assert.Equal(new[] { Tuple.Create(1L, yesterday.AddHours(8.5)), Tuple.Create(2L, yesterday.AddHours(12.5)) }, Punches(userId, yesterday));
            Assert.Equal(TimeSpan.FromHours(4), DailyHours(userId, yesterday));
            Assert.Equal(TimeSpan.Zero, DailyHours(userId, DateTime.Today));
        }
    }
}
