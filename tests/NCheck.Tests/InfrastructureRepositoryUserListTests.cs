using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    // The raw-SQL jobs of Util/CheckInCheckOutQry as the services reach them through the repositories: a group's user
    // list and the online-status poll (UserGroupRepository), the event-log page and its row count, the attendance
    // calendar and the errors-only event list (TaskRepository), from check-ins (event 1) and check-outs (event 2)
    // recorded through the repository.
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryUserListTests
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2);

        private readonly Sqlite.UserRepository users;
        private readonly Sqlite.UserGroupRepository groups;
        private readonly Sqlite.TaskRepository tasks;
        private readonly Sqlite.EventLoggingRepository events;
        private readonly long staff, day;

        public InfrastructureRepositoryUserListTests()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            users = new Sqlite.UserRepository(connectionString);
            groups = new Sqlite.UserGroupRepository(connectionString);
            tasks = new Sqlite.TaskRepository(connectionString);
            events = new Sqlite.EventLoggingRepository(connectionString);
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Staff" }, out staff);
            tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, DefaultUserGroupId = staff, CreatedDate = Monday }, out day);
            tasks.AttachUserGroups(day, new List<long> { staff });
        }

        [Fact]
        public void AGroupsUserListHasItsMembersWithAndWithoutCheckInsAndLeavesBlockedOnesOutOnRequest()
        {
            long anna = NewUser("anna", UserStatus.Active), ben = NewUser("ben", UserStatus.Active), carl = NewUser("carl", UserStatus.Blocked);
            long other;
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Other" }, out other);
            NewUser("dora", UserStatus.Active, other);
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(17));

            // As the web hosting service lists the users: every member, sorted by id.
            var list = groups.GetAttachedUsers(new List<long> { staff }, DateTime.MinValue, -1, -1, "UserId", false, false, true, true, false);

            Assert.Equal(new[] { anna, ben, carl }, list.Select(u => u.UserId).ToArray());
            Assert.Equal(1, list[0].LastEventId);
            Assert.Equal(-1, list[1].LastEventId);
            Assert.Equal("ben@example.org", list[1].EmailAddress);
            Assert.Equal(new[] { "Staff", "All users" }, list[1].UserGroupNames.ToArray());
            Assert.Equal(new[] { anna, ben }, groups.GetAttachedUsers(new List<long> { staff }, DateTime.MinValue, -1, -1, "UserId", false, false, true, false, false).Select(u => u.UserId).ToArray());
            Assert.Equal(new[] { carl, ben, anna }, groups.GetAttachedUsers(new List<long> { staff }, DateTime.MinValue, -1, -1, "UserId", true, false, true, true, false).Select(u => u.UserId).ToArray());
            // A page of one, from the second user on.
            Assert.Equal(new[] { ben }, groups.GetAttachedUsers(new List<long> { staff }, DateTime.MinValue, 1, 1, "UserId", false, false, false, true, false).Select(u => u.UserId).ToArray());
        }

        [Fact]
        public void TheOnlineStatusPollListsTheGroupsUsersWithCheckInsSinceTheGivenTimeOnly()
        {
            long other, anna = NewUser("anna", UserStatus.Active), ben = NewUser("ben", UserStatus.Active);
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Other" }, out other);
            long dora = NewUser("dora", UserStatus.Active, other);
            var now = DateTime.Now;
            Log(anna, 1, now.AddHours(-2));
            Log(anna, 2, now.AddHours(-1));
            Log(dora, 1, now.AddHours(-2));
            Log(dora, 2, now.AddHours(-1));

            // As the admin service's GetUsersOnlineStatus asks for them.
            var list = groups.GetAttachedUsersByEventLogUpdates(new List<long> { staff }, now.AddHours(-3), -1, -1, "UserId", false, false, true, false);

            Assert.Equal(new[] { anna }, list.Select(u => u.UserId).ToArray());
            Assert.Equal(1, list[0].LastEventId);
            Assert.Empty(groups.GetAttachedUsersByEventLogUpdates(new List<long> { staff }, now.AddHours(1), -1, -1, "UserId", false, false, true, false));
        }

        [Fact]
        public void TheEventLogPageCountMatchesItsRowsAndACheckInWithoutCheckOutIsNotARow()
        {
            long anna = NewUser("anna", UserStatus.Active), ben = NewUser("ben", UserStatus.Active);
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(17));
            Log(anna, 1, Monday.AddDays(1).AddHours(8));
            Log(anna, 2, Monday.AddDays(1).AddHours(16));
            Log(ben, 1, Monday.AddHours(9));
            Log(ben, 2, Monday.AddHours(18));
            // Ben forgets to check out on Tuesday.
            Log(ben, 1, Monday.AddDays(1).AddHours(9));
            DateTime from = Monday, to = Monday.AddDays(3);

            var page = tasks.GetEventLogViewRange(1, -1, -1, staff, false, from, to, Monday, -1, -1);

            Assert.Equal(3, page.Count);
            Assert.Equal(3, tasks.GetEventLogViewRangeCount(1, -1, -1, staff, from, to));
            Assert.Equal(2, tasks.GetEventLogViewRangeCount(1, -1, anna, staff, from, to));
        }

        [Fact]
        public void TheCalendarMarksADayWithACheckInAndOutValidAndADayWithoutACheckOutHasNoFinishedVisit()
        {
            long anna = NewUser("anna", UserStatus.Active);
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(17));
            Log(anna, 1, Monday.AddDays(1).AddHours(8));

            var calendar = tasks.GetTaskInstancesRangeForPeriodByUser(1, day, anna, staff, Monday, Monday.AddDays(2), Monday);

            Assert.Equal(2, calendar.Count);
            Assert.Equal(new[] { TaskInstanceStatus.Valid }, calendar.Single(d => d.DayBegin == Monday).StatusList.ToArray());
            Assert.Empty(calendar.Single(d => d.DayBegin == Monday.AddDays(1)).StatusList);
        }

        [Fact]
        public void TheErrorsOnlyEventListHasTheEventsOfTheUsersTheErrorQueryNamesAndLeavesOtherGroupsOut()
        {
            long other, anna = NewUser("anna", UserStatus.Active);
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Other" }, out other);
            long dora = NewUser("dora", UserStatus.Active, other);
            Log(anna, 1, Monday.AddHours(8));
            Log(anna, 2, Monday.AddHours(17));
            Log(dora, 1, Monday.AddHours(8));
            Log(dora, 2, Monday.AddHours(17));
            DateTime from = Monday, to = Monday.AddDays(1).AddSeconds(-1);

            // As the admin service's raw event list asks for it with "show only errors".
            var list = tasks.GetRawEventLogViewRange(1, -1, -1, staff, true, false, from, to, Monday, -1, -1);

            Assert.Equal(new[] { anna, anna }, list.Select(e => e.UserId).ToArray());
            Assert.Equal(2, tasks.GetRawEventLogViewRangeCount(1, -1, -1, staff, true, false, from, to, Monday));
        }

        private long NewUser(string login, UserStatus status, long group = -1)
        {
            long id;
            bool duplicateLogin, duplicateCode;
            users.AddUser(new User { CustomerId = 1, LoginName = login, FirstName = login, LastName = "Smith", EmailAddress = login + "@example.org", Status = status, StringField1 = login.ToUpperInvariant() }, out id, out duplicateLogin, out duplicateCode);
            groups.AttachUsers(group == -1 ? staff : group, new List<long> { id }, false);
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
