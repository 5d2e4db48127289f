using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Service;
using NCheck.Infastructure.Util;
using NCheckWindowsService;
using Module.Utility.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // The repositories keep their connection string in a static field (the last one constructed wins), so the
    // repository tests run one after another.
    [CollectionDefinition("InfrastructureRepository")]
    public class InfrastructureRepositoryCollection
    {
    }

    /// <summary>
    /// A fresh SQLite file copied from the template database that part 005 ships
    /// (ServiceTechnology.EngineProp.Task.db beside the assemblies), and the EntityClient connection
    /// string the repositories are constructed with.
    /// </summary>
    internal static class InfrastructureRepositoryTestDb
    {
        internal static string NewConnectionString()
        {
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceTechnology.EngineProp.Task.db");
            // Beside the test assemblies, so the files go with the build output rather than pile up in /tmp.
            var folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databases")).FullName;
            var path = Path.Combine(folder, "ncheck-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(template, path);
            return EntityConnectionString(path);
        }

        /// <summary>
        /// The EntityClient string the SQLite repositories take for the database at the path (the EF model the data
        /// layer ships).
        /// </summary>
        internal static string EntityConnectionString(string path)
        {
            return "metadata=res://*/NCheckModel.csdl|res://*/NCheckModel.ssdl|res://*/NCheckModel.msl;" +
                   "provider=System.Data.SQLite.EF6;provider connection string=\"data source=" + path + "\"";
        }

        /// <summary>
        /// A status service whose timers (50 s and 59 min) are stopped: the tests call its timer work themselves, and
        /// left running it would work on whichever database the repositories point at in a later test.
        /// </summary>
        internal static NCheck.Infastructure.Service.ServerStatusService NewStatusService()
        {
            var status = new NCheck.Infastructure.Service.ServerStatusService();
            foreach (var timer in new[] { "timerEq", "timerAr" })
            {
                ((System.Timers.Timer)typeof(NCheck.Infastructure.Service.ServerStatusService)
                    .GetField(timer, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(status)).Stop();
            }
            return status;
        }
    }

    /// <summary>
    /// A database made by DataBaseManager.CreateNewDatabase in the given folder, and the admin service built on it as
    /// the client's offline mode builds it (ServiceManager.InitializeOfflineService). Disposing stops the service's
    /// timers, which otherwise run for as long as the process (the session repositories' statistics every 3.5 s
    /// and the heartbeat check) and would pile up on the later tests' databases, and deletes the folder.
    /// </summary>
    internal sealed class OfflineServiceDb : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        internal readonly string Folder;
        internal readonly string ConnectionString;
        internal readonly IAdministratorService Service;

        internal OfflineServiceDb(string folder)
        {
            Folder = Directory.CreateDirectory(folder).FullName;
            var path = Path.Combine(Folder, "ncheck.db");
            Assert.True(DataBaseManager.CreateNewDatabase(path, string.Empty, string.Empty));
            ConnectionString = InfrastructureRepositoryTestDb.EntityConnectionString(path);
            Assert.True(ServiceManager.InitializeOfflineService(ConnectionString));
            Service = ServiceManager.OfflineService;
        }

        /// <summary>
        /// An active user of customer 1 put through the service, holding one identification record of the given type.
        /// </summary>
        internal long NewUser(string login, IdentificationType type, string value)
        {
            var id = Service.PutUser("-1", new User { LoginName = login, FirstName = login, LastName = "T", CustomerId = 1, Status = UserStatus.Active });
            Assert.Equal(ReturnCode.Ok, id.Code);
            var record = new IdentificationRecord { UserId = id.ReturnValue, IdType = type, IdentificationValue = Encoding.ASCII.GetBytes(value) };
            Assert.Equal(ReturnCode.Ok, Service.AttachIdentificationRecordsToUser(id.ReturnValue.ToString(), new List<IdentificationRecord> { record }).Code);
            return id.ReturnValue;
        }

        /// <summary>
        /// An attendance entry as the attendance editor saves it.
        /// </summary>
        internal void PutLog(long userId, long shiftId, long eventId, DateTime at, bool validate = false)
        {
            var log = new EventLog { EventLogId = -1, CustomerId = 1, UserId = userId, TaskId = shiftId, EventId = eventId, DeviceId = -1,
                AttendantId = -1, TimeStamp = at, CreatedDate = at, ModifiedDate = at, LogType = EventLogType.Self, PreviousEventLogId = -1, NextEventLogId = -1 };
            Assert.Equal(TaskEnrollmentStatusCode.Success, Service.UpdateEventLog(log, validate, false).ReturnValue.Status);
        }

        public void Dispose()
        {
            foreach (var field in typeof(LocalAdministratorService).GetFields(Private).Where(f => f.FieldType.Name == "ISessionRepository"))
            {
                var repository = field.GetValue(Service);
                var timerState = repository == null ? null : repository.GetType().GetField("_timerStateMachine", Private);
                if (timerState != null)
                {
                    var state = timerState.GetValue(repository);
                    state.GetType().GetField("Shutdown").SetValue(state, true);
                }
            }
            typeof(SessionHandler).GetMethod("Stop", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The service's own config (its embedded NCheckWindowsService.exe.config) in the server config folder, with the
    /// given database as the tray would have set it; disposing puts back what the folder held before.
    /// </summary>
    internal sealed class ServiceConfigFile : IDisposable
    {
        internal readonly string Path = System.IO.Path.Combine(ServerUtil.GetServerConfigLocation(), "NCheckWindowsService.exe.config");
        private readonly string savedConfig;

        internal ServiceConfigFile(string connectionString)
        {
            if (File.Exists(Path))
            {
                savedConfig = File.ReadAllText(Path);
            }
            XDocument config;
            using (var stream = typeof(NCheckService).Assembly.GetManifestResourceStream("NCheckWindowsService.config.exe.config"))
            {
                config = XDocument.Load(stream);
            }
            config.Root.Element("connectionStrings").Add(new XElement("add",
                new XAttribute("name", Module.Utility.Constants.ConnectionStringName),
                new XAttribute("connectionString", connectionString),
                new XAttribute("providerName", "System.Data.EntityClient")));
            config.Save(Path);
        }

        public void Dispose()
        {
            if (savedConfig != null)
            {
                File.WriteAllText(Path, savedConfig);
            }
            else
            {
                File.Delete(Path);
            }
        }
    }
}
