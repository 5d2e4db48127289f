using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Module.Utility.Shared;
using NCheck.Core.Model;
using NCheck.Infastructure.Service;
using NCheck.Infastructure.Util;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    // Part 005's web hosting service as the Windows service hosts it: built by its default constructor, which
    // registers the SQLite repositories on the configuration's connection string. Each test runs it in its own
    // application domain whose configuration file holds only the test database's connection string (the host's
    // ServerConfig writes it the same way), on a database made from the shipped template. Users are made through
    // the administrator service, groups, shifts and terminal events through the repositories; the operations get
    // the form bodies the web pages post.
    [Collection("InfrastructureRepository")]
    public class InfrastructureWebHostingServiceTests : IDisposable
    {
        private readonly string configFile = Path.Combine(Path.GetTempPath(), "ncheck-web-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly AppDomain domain;
        private readonly WebHostingServiceDomain host;

        public InfrastructureWebHostingServiceTests()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            File.WriteAllText(configFile, new XElement("configuration", new XElement("connectionStrings", new XElement("clear"),
                new XElement("add", new XAttribute("name", "NCheck"), new XAttribute("providerName", "System.Data.SQLite"),
                    new XAttribute("connectionString", connectionString)))).ToString());
            domain = AppDomain.CreateDomain("web", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            host = (WebHostingServiceDomain)domain.CreateInstanceAndUnwrap(typeof(WebHostingServiceDomain).Assembly.FullName, typeof(WebHostingServiceDomain).FullName);
            host.Start(connectionString);
        }

        // The domain is not unloaded: Mono aborts ("should not be reached at class.c") when a domain that loaded
        // EF and SQLite is unloaded, so each test's domain stays until the run ends.
        public void Dispose()
        {
            File.Delete(configFile);
        }

        /// <summary>
        /// The reply read from its bytes as an XML parser reads it, by the encoding the reply declares: a reply that
        /// is not such XML fails here.
        /// </summary>
        private XElement Call(string operation, string form)
        {
            return XElement.Load(new MemoryStream(host.Call(operation, form)));
        }

        private string Login(string login, string password)
        {
            return (string)Call("UserLogin", "userName=" + login + "&password=" + password).Element(WebServiceParams.SessionId);
        }

        [Fact]
        public void UsersLogInWithTheirPasswordAndAWrongPasswordIsRefused()
        {
            var anna = host.NewUser("anna", "secret1");
            var ben = host.NewUser("ben", "secret2");

            var annaReply = Call("UserLogin", "userName=anna&password=secret1");
            var benReply = Call("UserLogin", "userName=ben&password=secret2");
            Assert.Equal(anna, (long)annaReply.Element(WebServiceParams.PersonId));
            Assert.Equal(ben, (long)benReply.Element(WebServiceParams.PersonId));
            Assert.NotEqual((string)annaReply.Element(WebServiceParams.SessionId), (string)benReply.Element(WebServiceParams.SessionId));

            var wrong = Call("UserLogin", "userName=ben&password=secret1");
            Assert.Null(wrong.Element(WebServiceParams.SessionId));
            Assert.NotNull(wrong.Element("Error"));
        }

        [Fact]
        public void TheUserListHasTheCommonGroupsMembersAndAnUnknownSessionGetsNone()
        {
            host.NewUser("anna", "a");
            host.NewUser("ben", "b");
            var session = Login("anna", "a");

            var list = Call("GetUsersByName", "Identifier=" + session);
            Assert.Equal(2, (int)list.Element("UserCount"));
            Assert.Equal(new[] { "anna T", "ben T" }, list.Element("Users").Elements("User").Select(u => u.Value).OrderBy(n => n).ToArray());

            Assert.Null(Call("GetUsersByName", "Identifier=" + Guid.NewGuid()).Element("Users"));
            // The paged list answers an unknown session with its error, as XML.
            Assert.NotNull(Call("GetUsers", "startPos=0&token=" + Guid.NewGuid()).Element("Error"));
        }

        [Fact]
        public void AUserAddedFromTheWebIsStoredInTheUsersGroup()
        {
            host.NewUser("anna", "a");
            var session = Login("anna", "a");
            var form = "FIRSTNAME=Cara&LASTNAME=T&LOGINNAME=cara&EMAILADDRESS=&EMPCODE=E-cara&ID=-1&TEMPLATE=&IMAGES=&PASSWORDENABLED=true&mycookie=";

            Assert.Equal("NCHECKOKAY", (string)Call("EditUser", form + session).Element("Result"));
            Assert.Contains("Cara T", Call("GetUsersByName", "Identifier=" + session).Element("Users").Elements("User").Select(u => u.Value));
            // The web's new user is in the all-users group 5 once, as the one PutUser made.
            Assert.Equal(new[] { "anna: 1", "cara: 1" }, host.AllUsersGroupMembers());
        }

        [Fact]
        public void AUserEditedFromTheWebWithoutThePasswordFieldKeepsTheirPassword()
        {
            var anna = host.NewUser("anna", "a");
            var form = "FIRSTNAME=Anna&LASTNAME=T&LOGINNAME=anna&EMAILADDRESS=&EMPCODE=E-anna&ID=" + anna + "&mycookie=";

            Assert.Equal("NCHECKOKAY", (string)Call("EditUser", form + Login("anna", "a")).Element("Result"));
            Assert.False(host.PasswordDisabled(anna));
        }

        [Fact]
        public void AChangedPasswordReplacesTheOldOneAndAWrongCurrentPasswordChangesNothing()
        {
            host.NewUser("anna", "old");
            Func<string, string, XElement> change = (current, next) => Call("SavePassword", "empNO=anna&currentPassword=" + current + "&newPassword=" + next + "&confirmedPassword=" + next);

            Assert.NotNull(change("wrong", "new").Element("Error"));
            Assert.NotNull(Login("anna", "old"));

            Assert.NotNull(change("old", "new").Element("Success"));
            Assert.NotNull(Login("anna", "new"));
            Assert.Null(Login("anna", "old"));
        }

        [Fact]
        public void AUsersEventLogReportShowsTheirFirstCheckInAndLastCheckOutOnly()
        {
            var day = host.NewShift();
            // The customer's id (1) is the super user's, who has no punches.
            var ben = host.NewUser("ben", "b");
            var anna = host.NewUser("anna", "a");
            var monday = new DateTime(2026, 3, 2);
            host.PutEvent(ben, day, monday.AddHours(7), Events.In);
            host.PutEvent(ben, day, monday.AddHours(15), Events.Out);
            host.PutEvent(anna, day, monday.AddHours(8), Events.In);
            host.PutEvent(anna, day, monday.AddHours(12), Events.Out);
            host.PutEvent(anna, day, monday.AddHours(13), Events.In);
            host.PutEvent(anna, day, monday.AddHours(17), Events.Out);

            var report = Call("GetEventLogReport", "UserId=" + anna + "&RequestType=true&IsReal=false&ReportType=1&Date=2026:3:2&EndDate=2026:3:2&FirstInLastOut=1&Facility=0&SessionId=" + Login("anna", "a"));
            var row = report.Element("Details").Elements("Row").Single();
            Assert.Equal("anna T", (string)row.Element("Name"));
            Assert.Equal(monday.AddHours(8), DateTime.Parse((string)row.Element("CheckIn")));
            Assert.Equal(monday.AddHours(17), DateTime.Parse((string)row.Element("CheckOut")));
        }

        [Fact]
        public void AnEventDeletedFromTheWebIsGoneAndAnExpiredSessionDeletesNothing()
        {
            var day = host.NewShift();
            var anna = host.NewUser("anna", "a");
            var ben = host.NewUser("ben", "b");
            var monday = new DateTime(2026, 3, 2);
            host.PutEvent(anna, day, monday.AddHours(8), Events.In);
            var annaOut = host.PutEvent(anna, day, monday.AddHours(17), Events.Out);
            host.PutEvent(ben, day, monday.AddHours(8), Events.In);
            var benOut = host.PutEvent(ben, day, monday.AddHours(16), Events.Out);
            var session = Login("anna", "a");
            Func<long, string, XElement> delete = (eventLogId, urlSession) => Call("DeleteEventData", "eventLogId=" + eventLogId + "&URLLastPart=" + urlSession + "&cat=1");

            Assert.Equal("0", (string)delete(annaOut, session).Element("status-text").Attribute("expired"));
            Assert.DoesNotContain(annaOut, host.EventLogIds(anna, monday));
            Assert.Equal(2, host.EventLogIds(ben, monday).Length);

            var refused = delete(benOut, Guid.NewGuid().ToString());
            Assert.Equal("1", (string)refused.Element("status-text").Attribute("expired"));
            Assert.Contains(benOut, host.EventLogIds(ben, monday));
        }

        [Fact]
        public void TheMonthlySummaryHasARowPerUserOfTheGroupAndAnExpiredSessionGetsNoReport()
        {
            var day = host.NewShift();
            var anna = host.NewUser("anna", "a");
            var ben = host.NewUser("ben", "b");
            foreach (var user in new[] { anna, ben })
            {
                host.PutEvent(user, day, new DateTime(2026, 3, 2, 8, 0, 0), Events.In);
                host.PutEvent(user, day, new DateTime(2026, 3, 2, 17, 0, 0), Events.Out);
            }
            var staff = host.CommonGroup();
            var form = "userId=all&actionType=1&isCurrentMonth=false&fromDate=2026:3:1&showMinutes=0&userGroup=" + staff + "&sessionId=";

            var report = Call("GetMonthlySummaryReport", form + Login("anna", "a"));
            Assert.Equal("2", (string)report.Element("totalCount"));
            Assert.Equal(new[] { "anna T", "ben T" }, report.Element("rows").Elements("row").Select(r => (string)r.Attribute("row")).OrderBy(n => n).ToArray());

            var expired = Call("GetMonthlySummaryReport", form + Guid.NewGuid());
            Assert.Null(expired.Element("totalCount"));
            Assert.Equal("true", (string)expired.Element("status").Attribute("error"));
        }

        [Fact]
        public void TheMonthlySummaryHasAColumnForEachDayOfTheMonth()
        {
            host.NewShift();
            host.NewUser("anna", "a");
            var form = "userId=all&actionType=1&isCurrentMonth=false&fromDate=2026:3:1&showMinutes=0&userGroup=" + host.CommonGroup() + "&sessionId=";

            var days = Call("GetMonthlySummaryReport", form + Login("anna", "a")).Element("columns").Elements("column").Skip(1);
            Assert.Equal(Enumerable.Range(1, 31).Select(d => d.ToString()), days.Select(c => (string)c.Attribute("name")));
        }
    }

    /// <summary>
    /// The web hosting service and the repositories of the test database, inside the test's application domain.
    /// </summary>
    public class WebHostingServiceDomain : MarshalByRefObject
    {
        private string connectionString;
        private LocalWebHostingService service;

        public void Start(string connection)
        {
            connectionString = connection;
            service = new LocalWebHostingService();
            Check(ServiceManager.InitializeOfflineService(connection));
            // An installed system has its administrators' group, which the administrator service puts new users in.
            long administrators;
            Check(new Sqlite.UserGroupRepository(connection).AddUserGroup(new UserGroup { CustomerId = 1, Name = "Administrators", Role = UserGroupRole.CustomerAdmin }, out administrators));
        }

        public byte[] Call(string operation, string form)
        {
            var reply = (Stream)typeof(LocalWebHostingService).GetMethod(operation, new[] { typeof(Stream) })
                .Invoke(service, new object[] { new MemoryStream(Encoding.UTF8.GetBytes(form)) });
            var bytes = new MemoryStream();
            reply.CopyTo(bytes);
            return bytes.ToArray();
        }

        /// <summary>
        /// A user with a password, made through the administrator service as the client makes it offline
        /// (ServiceManager.InitializeOfflineService); the password record is the client's (Helper.GetEncodedPassword).
        /// </summary>
        public long NewUser(string login, string password)
        {
            var admin = ServiceManager.OfflineService;
            var id = admin.PutUser("-1", new User { CustomerId = 1, LoginName = login, FirstName = login, LastName = "T", StringField1 = "E-" + login, Status = UserStatus.Active });
            Check(id.Code == ReturnCode.Ok);
            Check(admin.AttachIdentificationRecordsToUser(id.ReturnValue.ToString(), new List<IdentificationRecord>
            {
                new IdentificationRecord { Id = -1, UserId = id.ReturnValue, IdType = IdentificationType.Password, IdentificationValue = Encoding.UTF8.GetBytes(password.GetEncodedPassword()), UnidentifiedId = -1 },
            }).Code == ReturnCode.Ok);
            return id.ReturnValue;
        }

        /// <summary>
        /// The users' group (the group of role Common, which the web user list shows): the group of the customer's
        /// first shift, which PutUser puts every new user in.
        /// </summary>
        public long CommonGroup()
        {
            return new Sqlite.UserGroupRepository(connectionString).GetUserGroupByRole(UserGroupRole.Common).UserGroupId;
        }

        /// <summary>
        /// The all-users group 5's members, each as its login name and its number of links to the group.
        /// </summary>
        public string[] AllUsersGroupMembers()
        {
            return new Sqlite.UserGroupRepository(connectionString).GetAttachedUsers(new List<long> { 5 }, DateTime.MinValue, -1, -1, "UserId", false, false)
                .Select(u => u.LoginName + ": " + u.UserGroupIds.Count(id => id == 5)).ToArray();
        }

        /// <summary>
        /// Whether the user's password login is switched off (the user's DisablePassword).
        /// </summary>
        public bool PasswordDisabled(long userId)
        {
            return new Sqlite.UserRepository(connectionString).GetUser(userId, false).DisablePassword;
        }

        public long NewShift()
        {
            long id;
            Check(new Sqlite.TaskRepository(connectionString).AddTask(new Task { Description = "Day", StartTimeSeconds = 8 * 3600, SpanTimeSeconds = 9 * 3600, Editable = true, CreatedDate = new DateTime(2026, 1, 1) }, out id));
            return id;
        }

        /// <summary>
        /// A terminal's event, stored as the repository tests store it (no roster check).
        /// </summary>
        public long PutEvent(long userId, long taskId, DateTime stamp, long eventId)
        {
            bool shiftNotFound, isDuplicate;
            long id;
            Check(new Sqlite.EventLoggingRepository(connectionString).PutEventLog(new EventLog
            {
                EventLogId = -1, CustomerId = 1, UserId = userId, TaskId = taskId, EventId = eventId, DeviceId = -1, AttendantId = -1, TimeStamp = stamp,
                TaskStart = stamp.Date.AddHours(8), CreatedDate = stamp, ModifiedDate = stamp, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1,
            }, null, out shiftNotFound, out id, out isDuplicate, false));
            return id;
        }

        /// <summary>
        /// The user's events of the day that are not deleted (a deletion only marks them).
        /// </summary>
        public long[] EventLogIds(long userId, DateTime day)
        {
            return new Sqlite.EventLoggingRepository(connectionString).GetLogReportWithLocation(1, -1, userId, -1, day, day.AddDays(1).AddSeconds(-1), -1, -1)
                .Where(log => !log.IsDeleted).Select(log => log.EventLogId).ToArray();
        }

        private static void Check(bool done)
        {
            if (!done)
            {
                throw new InvalidOperationException("The test data could not be stored.");
            }
        }
    }
}
