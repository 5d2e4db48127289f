using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // The client's report handlers (001 Util/Report*Handler) as the report panel builds them, against the admin
    // service built as ServiceManager.InitializeOfflineService builds it and put where the handlers reach it
    // (ServiceManager.AdministratorService).
    [Collection("InfrastructureRepository")]
    public class ClientReportTests : IDisposable
    {
        private static readonly DateTime March = new DateTime(2026, 3, 1);

        private readonly string dir = Path.Combine(Path.GetTempPath(), "ClientReport_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly IAdministratorService previous = ServiceManager.AdministratorService;
        private readonly IAdministratorService svc;
        private readonly long staff, shift;

        public ClientReportTests()
        {
            database = new OfflineServiceDb(dir);
            svc = ServiceManager.AdministratorService = database.Service;
            // 08:00 for 9 hours, of which 8 are work time.
            shift = svc.PutTask("1", "-1", new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, WorkTmeInSeconds = 8 * 3600, Editable = true }).ReturnValue;
            staff = svc.PutUserGroup("-1", new UserGroup { Name = "Staff", Description = "s", CustomerId = 1, Role = UserGroupRole.Common }).ReturnValue;
            Assert.Equal(ReturnCode.Ok, svc.AttachUserGroupsToTask(shift.ToString(), new List<long> { staff }).Code);
        }

        public void Dispose()
        {
            ServiceManager.AdministratorService = previous;
            database.Dispose();
        }

        private long NewStaff(string login)
        {
            var id = svc.PutUser("-1", new User { LoginName = login, FirstName = login, LastName = "T", StringField1 = login.ToUpperInvariant(), CustomerId = 1, Status = UserStatus.Active }).ReturnValue;
            // PutUser may already have put the user in the group of the customer's first shift.
            svc.AttachUsersToUserGroup(staff.ToString(), new List<long> { id });
            return id;
        }

        // The monthly summary as ShowReport (ReportPanel.ShowReport, case 5) builds it: no shift chosen, the month's first to last day.
        private List<ReportMonthlySummary> MonthlySummary(long userId, ReportRange range, bool isWorkOnly)
        {
            var handler = new ReportMonthlySummaryDetailHandler(ReportType.MonthlySummary, userId, staff, new TaskWithGroups(new Task { TaskId = -1 }),
                range, March, March.AddMonths(1).AddDays(-1), 46, isWorkOnly);
            return (List<ReportMonthlySummary>)handler.GetReportData();
        }

        [Fact]
        public void TheMonthlySummaryListsAWorkAndAnOvertimeRowForEachDayOfTheGroupsUsers()
        {
            long anna = NewStaff("anna"), ben = NewStaff("ben");
            database.PutLog(anna, shift, 1, March.AddDays(1).AddHours(8));
            database.PutLog(anna, shift, 2, March.AddDays(1).AddHours(16).AddMinutes(30));
            database.PutLog(ben, shift, 1, March.AddDays(2).AddHours(8));
            database.PutLog(ben, shift, 2, March.AddDays(2).AddHours(12));

            var rows = MonthlySummary(-1, ReportRange.Custom, false);

            // 31 days for each of the two, a work row and an overtime row each; the grid's columns come in date order.
            Assert.Equal(2 * 31 * 2, rows.Count);
            Assert.Equal(rows.Select(r => r.StartDate).OrderBy(d => d), rows.Select(r => r.StartDate));
            var annasDay = rows.Where(r => r.UserId == anna && r.Date == 2).ToList();
            Assert.Equal(new[] { true, false }, annasDay.Select(r => r.IsWorkDetails));
            Assert.Equal(new[] { TimeSpan.FromHours(8), TimeSpan.FromMinutes(30) }, annasDay.Select(r => r.Hours));
            Assert.Equal("ANNA", annasDay[0].EmployeeCode);
            Assert.Equal(TimeSpan.FromHours(4), rows.Single(r => r.UserId == ben && r.Date == 3 && r.IsWorkDetails).Hours);

            // One user's summary, work rows only; any other range than the custom one lists nothing.
            var bens = MonthlySummary(ben, ReportRange.Custom, true);
            Assert.Equal(31, bens.Count);
            Assert.All(bens, r => Assert.True(r.IsWorkDetails && r.UserId == ben));
            Assert.Empty(MonthlySummary(ben, ReportRange.Daily, true));
        }

        [Fact]
        public void TheLocationLogReadsTheTerminalsPointDecimalCoordinatesUnderACommaDecimalCulture()
        {
            long anna = NewStaff("anna");
            var at = March.AddDays(1).AddHours(8);
            // As a terminal stores a punch: the coordinates written with the invariant culture (BaseWindow's location).
            Assert.Equal(TaskEnrollmentStatusCode.Success, svc.UpdateEventLog(new EventLog { EventLogId = -1, CustomerId = 1, UserId = anna, TaskId = shift, EventId = 1,
                DeviceId = -1, AttendantId = -1, TimeStamp = at, CreatedDate = at, ModifiedDate = at, LogType = EventLogType.Self, PreviousEventLogId = -1,
                NextEventLogId = -1, Lat = "52.52", Lon = "13.405" }, false, false).ReturnValue.Status);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The log view as ShowReport (ReportPanel.ShowReport, case 3) builds it.
                var handler = new ReportLogDetailWithAddressHandler(ReportType.LogDetailsWithLocation, anna, staff, new TaskWithGroups(new Task { TaskId = -1 }),
                    March, March.AddMonths(1).AddDays(-1), 46, true);
                var row = ((List<ReportLogDetailWithLocation>)handler.GetReportData()).Single();
                Assert.Equal(52.52, row.Lat);
                Assert.Equal(13.405, row.Lon);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheUserDetailReportCountsOnlyTheChosenGroupOrUser()
        {
            long anna = NewStaff("anna");
            NewStaff("ben");
            long other = svc.PutUserGroup("-1", new UserGroup { Name = "Other", Description = "o", CustomerId = 1, Role = UserGroupRole.Common }).ReturnValue;
            long cara = svc.PutUser("-1", new User { LoginName = "cara", FirstName = "cara", LastName = "T", CustomerId = 1, Status = UserStatus.Active }).ReturnValue;
            svc.AttachUsersToUserGroup(other.ToString(), new List<long> { cara });
            var groups = StaticData.UserGroups;
            StaticData.UserGroups = new List<UserGroupWithTasks> { new UserGroupWithTasks { UserGroupId = staff, Role = UserGroupRole.Common },
                new UserGroupWithTasks { UserGroupId = other, Role = UserGroupRole.Common } };
            try
            {
                // As ShowReport (ReportPanel.ShowReport, case 1) builds it for one group, a user a page.
                var handler = new ReportUserDetailHandler(ReportType.EmployeeDetail, -1, staff, 1);
                Assert.Equal(2, ((List<ReportUserDetail>)handler.GetReportData()).Count);
                Assert.Equal(2, handler.GetRecodeCount());
                Assert.Equal(2, handler.GetTotalPages());
                Assert.Equal(1, new ReportUserDetailHandler(ReportType.EmployeeDetail, anna, -1, 1).GetTotalPages());
            }
            finally
            {
                StaticData.UserGroups = groups;
            }
        }

        [Fact]
        public void TheServerReadsTheMissingCheckOutChoiceTheReportsTabSaves()
        {
            // As the Reports tab (SettingsPanel.ReportSettingsSave, BtnSaveNotificationSettings) saves it.
            Assert.Equal(ReturnCode.Ok, svc.SetSettings(new List<DbSetting> { new DbSetting { CustomerId = 1, SettingsKey = SettingsEnum.MISSINGWORKENDCALCULATIONMETHOD.ToString(),
                SettingsValue = MissingWorkedEndTimeCalculationMehtod.Ignore.ToString(), LastUpdatedDate = DateTime.Now } }).Code);
            Assert.Equal((int)MissingWorkedEndTimeCalculationMehtod.Ignore, svc.GetMissingWorkEndCalculationMethod("1").ReturnValue);
        }
    }
}
