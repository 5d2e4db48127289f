using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    // The attendance reports as the admin service asks for them (GetDaily/MonthlyAttendanceReport... of the event
    // logging repository), from check-ins (event 1) and check-outs (event 2) recorded through the repository.
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryAttendanceReportTests
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2);

        private readonly Sqlite.UserRepository users;
        private readonly Sqlite.UserGroupRepository groups;
        private readonly Sqlite.TaskRepository tasks;
        private readonly Sqlite.EventLoggingRepository events;
        private readonly long staff, day;

        public InfrastructureRepositoryAttendanceReportTests()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            users = new Sqlite.UserRepository(connectionString);
            groups = new Sqlite.UserGroupRepository(connectionString);
            tasks = new Sqlite.TaskRepository(connectionString);
            events = new Sqlite.EventLoggingRepository(connectionString);
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Staff" }, out staff);
            // The day shift: 08:00 for 9 hours, of which 8 are work time.
            tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, DefaultUserGroupId = staff, CreatedDate = Monday }, out day);
            tasks.AttachUserGroups(day, new List<long> { staff });
        }

        [Fact]
        public void CheckInsAndOutsOfTheDayShiftShowInTheDailyReportAndASecondCheckInCountsFromTheLaterOne()
        {
            long anna = NewUser("anna", "Anna"), ben = NewUser("ben", "Ben");
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(16).AddMinutes(30));
            // Ben checks in twice by mistake; the report counts from the later check-in.
            Log(ben, 1, Monday.AddHours(9));
            Log(ben, 1, Monday.AddHours(9).AddMinutes(5));
            Log(ben, 2, Monday.AddHours(17));

            var report = events.GetDailyAttendanceReportForAllUsers(1, staff, day, Monday, Monday.AddDays(1).AddSeconds(-1), -1, -1);

            Assert.Equal(2, report.Count);
            var annaDay = report.Single(r => r.Name == "Anna Smith");
            // 8.5 hours at work: the 8 hours of work time, and the half hour past them as overtime.
            Assert.Equal(TimeSpan.FromHours(8), annaDay.WorkingHours);
            Assert.Equal(0.5, annaDay.WorkingHoursOverTimeDecimal);
            Assert.Equal(Monday, annaDay.StartDate);
            Assert.Equal(new TimeSpan(7, 55, 0), report.Single(r => r.Name == "Ben Smith").WorkingHours);
        }

        [Fact]
        public void EachDayOfAReportOverSeveralDaysGetsTheHoursOfItsOwnCheckInAndOut()
        {
            long anna = NewUser("anna", "Anna");
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(12));
            Log(anna, 1, Monday.AddDays(1).AddHours(8));
            Log(anna, 2, Monday.AddDays(1).AddHours(14));

            var report = events.GetDailyAttendanceReportForUser(1, -1, anna, staff, Monday, Monday.AddDays(2).AddSeconds(-1), -1, -1);

            Assert.Equal(new List<double> { 4, 6 }, report.Select(r => r.WorkingHoursDecimal).ToList());
        }

        [Fact]
        public void AWeeklyReportAskedFromASundayCoversTheWeekFromTheMondayBefore()
        {
            long anna = NewUser("anna", "Anna");
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(12));
            Log(anna, 1, Monday.AddDays(1).AddHours(8));
            Log(anna, 2, Monday.AddDays(1).AddHours(14));
            var sunday = Monday.AddDays(6);

            var week = events.GetWeeklyAttendanceReportForUser(1, -1, anna, staff, sunday, sunday, -1, -1).Single();

            Assert.Equal(Monday, week.StartDate);
            Assert.Equal(10, week.WorkingHoursDecimal);
            // The productivity report's weeks start on the same Monday.
            Assert.Equal(Monday, events.GetProductivityReportForUser(1, -1, anna, -1, 0, 0, sunday, sunday.AddDays(1), false, -1, -1, 1).Single().StartDate);
        }

        private long NewUser(string login, string firstName)
        {
            long id;
            bool duplicateLogin, duplicateCode;
            users.AddUser(new User { CustomerId = 1, LoginName = login, FirstName = firstName, LastName = "Smith", StringField1 = login.ToUpperInvariant() }, out id, out duplicateLogin, out duplicateCode);
            groups.AttachUsers(staff, new List<long> { id }, false);
            return id;
        }

        private void Log(long userId, long eventId, DateTime at)
        {
            long id;
            bool shiftNotFound, isDuplicate;
            Assert.True(events.PutEventLog(new EventLog { EventLogId = -1, CustomerId = 1, UserId = userId, TaskId = day, EventId = eventId, DeviceId = -1, AttendantId = -1,
                                                          TimeStamp = at, CreatedDate = at, ModifiedDate = at, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1 },
                                            null, out shiftNotFound, out id, out isDuplicate, false));
        }
    }
}
