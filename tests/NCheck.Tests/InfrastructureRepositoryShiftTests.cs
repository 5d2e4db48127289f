using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryShiftTests
    {
        [Fact]
        public void ShiftsArePlannedInARosterAndARosterNameIsTakenOnce()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var tasks = new Sqlite.TaskRepository(connectionString);
            var groups = new Sqlite.UserGroupRepository(connectionString);
            var monday = new DateTime(2026, 3, 2);
            long staff, day, night, roster, copy, item;
            bool duplicateName;
            // Each schedule item names a user group, so one is needed before any item is added.
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Staff" }, out staff);

            Assert.True(tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 8 * 3600, Editable = true, DefaultUserGroupId = staff, CreatedDate = monday }, out day));
            // Night starts at 22:00 and runs 8 hours, past midnight to 06:00.
            Assert.True(tasks.AddTask(new Task { Description = "Night", StartTimeSeconds = 22 * 3600, SpanTimeSeconds = 8 * 3600, DefaultUserGroupId = staff, CreatedDate = monday }, out night));
            Assert.True(tasks.AddSchedule(new Schedule { CustomerId = 1, ScheduleName = "March", StartDate = monday, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 4 }, out roster, out duplicateName));
            // AddScheduleItem takes the schedule object, so it is read back by name, start date
            // and customer.
            var march = tasks.GetScheduleByName("March", monday, 1);
            var staffGroup = groups.GetUserGroup(staff);
            // Day goes on day 1 and Night on day 2 of the first cycle (0).
            Assert.True(tasks.AddScheduleItem(new ScheduleItem { CustomerId = 1, Schedule = march, UserGroup = staffGroup, Shift = tasks.GetTask(day), CycleNumber = 0, DayNumber = 1 }, out item));
            Assert.True(tasks.AddScheduleItem(new ScheduleItem { CustomerId = 1, Schedule = march, UserGroup = staffGroup, Shift = tasks.GetTask(night), CycleNumber = 0, DayNumber = 2 }, out item));

            // The span is kept as given even though the shift crosses midnight.
            Assert.Equal(8 * 3600, tasks.GetTask(night).SpanTimeSeconds);
            Assert.True(tasks.GetTask(day).Editable);
            // The -1 arguments leave the user and group open, so only the cycle and day filter the
            // items.
            Assert.Equal(new List<string> { "Day" }, tasks.GetScheduleItemsRangeById(0, -1, roster, 0, 1, -1, -1, -1).Select(i => i.Shift.Description).ToList());
            // Here the group filter is set as well, on day 2.
            Assert.Equal(new List<long> { night }, tasks.GetScheduleItemsRangeById(0, -1, roster, 0, 2, -1, staff, -1).Select(i => i.ShiftId).ToList());
            // A second roster with a taken name is refused, and duplicateName says why.
            Assert.False(tasks.AddSchedule(new Schedule { CustomerId = 1, ScheduleName = "March", StartDate = monday }, out copy, out duplicateName));
            Assert.True(duplicateName);
        }

        [Fact]
        public void ARosterImportFindsItsUserAndShiftByNameInAnyCase()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var tasks = new Sqlite.TaskRepository(connectionString);
            var users = new Sqlite.UserRepository(connectionString);
            var monday = new DateTime(2026, 3, 2);
            long anna, day;
            bool duplicateLogin, duplicateCode;
            // The login is lower-case "anna", and the shift is "Day".
            users.AddUser(new User { CustomerId = 1, LoginName = "anna", StringField1 = "E1" }, out anna, out duplicateLogin, out duplicateCode);
            tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 8 * 3600, CreatedDate = monday }, out day);
            // The row names the user as "Anna" and the shift as "day", so both lookups must ignore
            // case; day 1 is the key.
            var row = new ExportableScheduleItem { CustomerId = 1, UserName = "Anna", DayItems = new Dictionary<int, List<string>> { { 1, new List<string> { "day" } } } };

            Assert.Equal(ScheduleImportResult.Ok, tasks.ImportRosterItems(new Schedule { CustomerId = 1, ScheduleName = "April", StartDate = monday, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 1 },
                                                                        new List<ExportableScheduleItem> { row }));
            var april = tasks.GetScheduleByName("April", monday, 1);
            // The imported item is found through the user, not a group.
            Assert.Equal(new List<long> { day }, tasks.GetScheduleItemsRangeById(0, -1, april.ScheduleId, 0, 1, anna, -1, -1).Select(i => i.ShiftId).ToList());
        }

        [Fact]
        public void ADailyRosterImportedFromItsExportKeepsEachShiftOnItsCycleAndDay()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var tasks = new Sqlite.TaskRepository(connectionString);
            var groups = new Sqlite.UserGroupRepository(connectionString);
            var monday = new DateTime(2026, 3, 2);
            long staff, day, roster, item;
            bool duplicateName;
            groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Staff" }, out staff);
            tasks.AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 8 * 3600, CreatedDate = monday }, out day);
            // A daily roster of two cycles; the item goes on cycle 1, the second cycle, day 2.
            tasks.AddSchedule(new Schedule { CustomerId = 1, ScheduleName = "March", StartDate = monday, ScheduleType = ScheduleTypesEnum.Daily, Repeatition = 2 }, out roster, out duplicateName);
            tasks.AddScheduleItem(new ScheduleItem { CustomerId = 1, Schedule = tasks.GetScheduleByName("March", monday, 1), UserGroup = groups.GetUserGroup(staff), Shift = tasks.GetTask(day), CycleNumber = 1, DayNumber = 2 }, out item);

            // The export of March is fed straight into the import of April, with no change in
            // between.
            Assert.Equal(ScheduleImportResult.Ok, tasks.ImportRosterItems(new Schedule { CustomerId = 1, ScheduleName = "April", StartDate = monday, ScheduleType = ScheduleTypesEnum.Daily, Repeatition = 2 },
                                                                        tasks.GetExportRosterItems(roster).ToList()));
            var april = tasks.GetScheduleByName("April", monday, 1);
            // The shift lands on the same cycle, day and group it had in March.
            Assert.Equal(new List<long> { day }, tasks.GetScheduleItemsRangeById(0, -1, april.ScheduleId, 1, 2, -1, staff, -1).Select(i => i.ShiftId).ToList());
        }
    }
}
