using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // A database just made by DataBaseManager.CreateNewDatabase, with nothing added but what the client's own calls
    // add, and the admin service built as the client's offline mode builds it.
    [Collection("InfrastructureRepository")]
    public class InfrastructureFreshDatabaseTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "FreshDb_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly IAdministratorService svc;

        public InfrastructureFreshDatabaseTests()
        {
            database = new OfflineServiceDb(dir);
            svc = database.Service;
        }

        public void Dispose()
        {
            database.Dispose();
        }

        private TaskEnrollmentStatusCode CheckIn(string deviceId, IdentificationType type, string value)
        {
            var id = new List<IdentificationTypeValuePair> { new IdentificationTypeValuePair { IdType = type, IdentificationValue = Encoding.ASCII.GetBytes(value), PeripheralId = -1 } };
            return svc.SelfEnrollWithIdType("1", deviceId, string.Empty, DateTime.Now, null, IdentificationType.NotDefined, id, null, null, null, "-1").ReturnValue.Status;
        }

        private UserGroupRoleBasedLoginEventData Login(string loginName, string password)
        {
            return svc.UserGroupRoleBasedLogin("1", string.Empty, UserGroupRole.ClientAdmin, DateTime.Now, new User { LoginName = loginName },
                new List<IdentificationTypeValuePair> { new IdentificationTypeValuePair { IdType = IdentificationType.Password, IdentificationValue = Encoding.ASCII.GetBytes(password) } }).ReturnValue;
        }

        [Fact]
        public void ATerminalRegistersStartsAPingedSessionAndChecksInByCardAndBarcode()
        {
            // The client's start: register this machine, read the customer's shifts, open a session, ping.
            var device = svc.PutDevice("-1", new Device { CustomerId = 1, DeviceCode = DeviceUtil.GetHardwareId(), Status = DeviceStatus.Active, Description = "gate", DeviceType = DeviceType.Client });
            Assert.Equal(ReturnCode.Ok, device.Code);
            var deviceId = device.ReturnValue.DeviceId.ToString();
            Assert.NotEmpty(svc.GetAttachedTasksFromCustomer("1").ReturnValue);
            var session = svc.InitSession(new InitRequest { CustomerId = "1", DeviceId = deviceId }).ReturnValue;
            Assert.Equal(InitReplyStatus.Accepted, session.Status);
            for (var i = 0; i < 3; i++)
            {
                Assert.Equal(ReturnCode.Ok, svc.PerformHeartBeat(new StatusRequest { CustomerId = 1, ClientId = deviceId, SessionId = session.SessionId, TimeStamp = DateTime.Now }).Code);
            }
            var offlineId = svc.SetOfflineId("1", deviceId, Guid.NewGuid().ToString());
            Assert.Equal(ReturnCode.Ok, offlineId.Code);
            Assert.True(offlineId.ReturnValue);

            // The terminal form lists the customer's events; the new terminal took the default check-in and check-out.
            Assert.Equal(new long[] { 1, 2 }, svc.GetAttachedEventsFromCustomer("1").ReturnValue.Select(e => e.EventId).OrderBy(e => e).ToArray());
            Assert.Equal(new long[] { 1, 2 }, svc.GetAttachedEventsForDevice(deviceId).ReturnValue.Select(e => e.EventId).OrderBy(e => e).ToArray());

            // 003's default roster (group 4 on the default shift) starts this week's Monday, but gets its days only under
            // its name, a hidden text: a roster of today for the all-users group, which new users land in, stands in.
            Assert.True(svc.GetSchedule("1").ReturnValue.StartDate <= DateTime.Today);
            database.NewUser("card", IdentificationType.RfidTag, "CARD-0001");
            database.NewUser("code", IdentificationType.Barcode, "BAR-0001");
            var roster = svc.PutSchedule("1", "-1", new Schedule { ScheduleName = "Every day", StartDate = DateTime.Today, ScheduleType = ScheduleTypesEnum.Weekly, Repeatition = 1 });
            Assert.Equal(ReturnCode.Ok, svc.PutScheduleItem("1", "-1", new ScheduleItem { CustomerId = 1, Schedule = svc.GetSchedule(roster.ReturnValue.ToString()).ReturnValue,
                UserGroup = svc.GetUserGroupByRole("1", UserGroupRole.AllCommonUsers.ToString()).ReturnValue.Single(), Shift = svc.GetTask("1").ReturnValue, CycleNumber = 0, DayNumber = 0 }).Code);

            Assert.Equal(TaskEnrollmentStatusCode.Success, CheckIn(deviceId, IdentificationType.RfidTag, "CARD-0001"));
            Assert.Equal(TaskEnrollmentStatusCode.Success, CheckIn(deviceId, IdentificationType.Barcode, "BAR-0001"));
            Assert.Equal(TaskEnrollmentStatusCode.UserNotFound, CheckIn(deviceId, IdentificationType.RfidTag, "CARD-0009"));
            Assert.Equal(TaskEnrollmentStatusCode.UserNotFound, CheckIn(deviceId, IdentificationType.Barcode, "BAR-0009"));
        }

        [Fact]
        public void OnlyAMemberOfAClientAdminGroupLogsInAsClientAdmin()
        {
            // The administrator's password as the settings panel sets it for the super user, 'admin'.
            Assert.Equal(ReturnCode.Ok, svc.SetUseEmptyAdminPassword("1", false, new IdentificationRecord { UserId = 1, IdType = IdentificationType.Password, IdentificationValue = Encoding.ASCII.GetBytes("secret") }).Code);
            var erik = database.NewUser("erik", IdentificationType.Password, "pw");

            var admin = Login("admin", "secret");
            Assert.Equal(UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess, admin.Status);
            Assert.Equal(UserGroupRole.ClientAdmin, admin.Role);
            Assert.Equal(1, admin.UserData.UserId);
            Assert.Equal(UserGroupRoleBasedLoginStatusCode.UserNotFound, Login("admin", "wrong").Status);
            Assert.Equal(UserGroupRoleBasedLoginStatusCode.UserNotFound, Login("nobody", "secret").Status);
            // An ordinary user with the right password is refused the role, until put in a client-admin group.
            Assert.Equal(UserGroupRoleBasedLoginStatusCode.UserNotFound, Login("erik", "pw").Status);
            var adminGroup = svc.GetUserGroupByRole("1", UserGroupRole.ClientAdmin.ToString()).ReturnValue.Single();
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroup(adminGroup.UserGroupId.ToString(), new List<long> { erik }).Code);
            Assert.Equal(erik, Login("erik", "pw").UserData.UserId);
        }

        [Fact]
        public void TheDashboardsGroupListsEveryUserMadeAndKeepsThemThroughARestrictedAttach()
        {
            var anna = database.NewUser("anna", IdentificationType.Password, "pw");
            var ben = database.NewUser("ben", IdentificationType.Password, "pw");
            // The user-group panel's attach with its "restrict to one group" box ticked, to the seeded group 4.
            Assert.Equal(ReturnCode.Ok, svc.AttachUsersToUserGroupFlagged("4", "True", new List<long> { anna }).Code);
            var dashboard = svc.GetAttachedUsersToUserGroups("1", "5", -1, -1, "Name", DateTime.MinValue, false, false);
            Assert.Equal(new[] { anna, ben }, dashboard.ReturnValue.Select(u => u.UserId).ToArray());
            // The panel offers only the Common groups for deletion; group 5 is not among them.
            Assert.DoesNotContain(svc.GetUserGroupRangeByCustomerId("1", -1, -1).ReturnValue, g => g.Role == UserGroupRole.Common && g.UserGroupId == 5);
        }

        [Fact]
        public void TheUserFormSavesTheSeededAdministratorAsItReadIt()
        {
            Assert.Equal(ReturnCode.Ok, svc.PutUser("1", svc.GetUser("1").ReturnValue).Code);
        }
    }
}
