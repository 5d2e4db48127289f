using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryAttendanceTests
    {
        [Fact]
        public void ACheckInAndOutAreRecordedReadBackForTheDayAndARepeatIsRefused()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var users = new Sqlite.UserRepository(connectionString);
            var tasks = new Sqlite.TaskRepository(connectionString);
            var events = new Sqlite.EventLoggingRepository(connectionString);
            var monday = new DateTime(2026, 3, 2);
            long anna, day, checkIn, checkOut, repeat;
            bool duplicateLogin, duplicateCode, shiftNotFound, isDuplicate;
            users.AddUser(new User { CustomerId = 1, LoginName = "anna", FirstName = "Anna", LastName = "Smith", StringField1 = "E1" }, out anna, out duplicateLogin, out duplicateCode);
            tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, CreatedDate = monday }, out day);

            Assert.True(events.PutEventLog(NewLog(anna, day, 1, monday.AddHours(8).AddMinutes(2)), null, out shiftNotFound, out checkIn, out isDuplicate, false));
            Assert.True(events.PutEventLog(NewLog(anna, day, 2, monday.AddHours(17)), null, out shiftNotFound, out checkOut, out isDuplicate, false));

            var report = events.GetLogReportWithLocation(1, -1, anna, -1, monday, monday.AddDays(1).AddSeconds(-1), -1, -1);
            Assert.Equal(new List<long> { checkOut, checkIn }, report.Select(r => r.EventLogId).ToList());
            Assert.Equal(monday.AddHours(8), report.Single(r => r.EventLogId == checkIn).TaskStart);
            Assert.Equal(2, events.GetLogReportWithLocationCount(1, day, anna, -1, monday, monday));
            Assert.Empty(events.GetLogReportWithLocation(1, -1, anna, -1, monday.AddDays(1), monday.AddDays(2), -1, -1));
            // In the day's event log view a check-in with its check-out is one complete visit.
            Assert.Equal(TaskInstanceStatus.Valid, tasks.GetEventLogViewRange(1, -1, anna, -1, false, monday, monday.AddDays(1), monday, -1, -1).Single().TaskInstanceStatus);

            Assert.False(events.PutEventLog(NewLog(anna, day, 2, monday.AddHours(17)), null, out shiftNotFound, out repeat, out isDuplicate, false, true));
            Assert.True(isDuplicate);
        }

        [Fact]
        public void ADeviceKeepsOneOfflineCounterRowPerEntityType()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var events = new Sqlite.EventLoggingRepository(connectionString);

            Assert.Equal(1, events.GetOfflineId(1, 7, "store-1", EntityEnum.User));
            Assert.Equal(1, events.GetOfflineId(1, 7, "store-1", EntityEnum.User));
            Assert.Equal(1, events.SetOfflineId(1, 7, "store-1", EntityEnum.UserGroup));

            using (var context = new Sqlite.NCheckDbContext(connectionString))
            {
                Assert.Equal(new[] { (int)EntityEnum.User, (int)EntityEnum.UserGroup }, context.OfflineDataTables.Where(o => o.ClientId == 7).OrderBy(o => o.OfflineDataTableId).Select(o => o.EntityType).ToArray());
            }
        }

        private static EventLog NewLog(long userId, long taskId, long eventId, DateTime at)
        {
            return new EventLog { EventLogId = -1, CustomerId = 1, UserId = userId, TaskId = taskId, EventId = eventId, DeviceId = -1, AttendantId = -1,
                                  TimeStamp = at, CreatedDate = at, ModifiedDate = at, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1 };
        }
    }
}
