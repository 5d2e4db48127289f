using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // What the admin service stores through its maps and settings keys, read back as the client's forms and the
    // terminal read it: the service built as the client's offline mode builds it, on a database made by
    // DataBaseManager, and reached over a named pipe (as 007 hosts it, on an address of its own) where the client
    // reaches it only so.
    [Collection("InfrastructureRepository")]
    public class InfrastructureMapAndSettingsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "MapSettings_" + Guid.NewGuid().ToString("N"));
        private readonly OfflineServiceDb database;
        private readonly string connectionString;
        private IAdministratorService svc;
        private ServiceHost host;

        public InfrastructureMapAndSettingsTests()
        {
            database = new OfflineServiceDb(dir);
            connectionString = database.ConnectionString;
            svc = database.Service;
        }

        public void Dispose()
        {
            if (host != null)
            {
                host.Abort();
            }
            database.Dispose();
        }

        // The service behind 007's pipe binding; each call on a new channel factory, as the client's proxy makes it in pipe mode.
        private Func<IAdministratorService> OverThePipe()
        {
            var address = "net.pipe://localhost/ncheck-" + Guid.NewGuid().ToString("N") + "/" + typeof(IAdministratorService).Name;
            host = new ServiceHost(svc, new Uri(address));
            host.AddServiceEndpoint(typeof(IAdministratorService), NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout), "");
            host.Open();
            return () => new ChannelFactory<IAdministratorService>(NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout), address).CreateChannel();
        }

        // A terminal with a card reader and a camera attached, as the client's device detector registers them.
        private long[] NewTerminalWithReaderAndCamera(out string terminal)
        {
            terminal = svc.PutDevice("-1", new Device { DeviceCode = "T-1", Description = "gate", CustomerId = 1 }).ReturnValue.DeviceId.ToString();
            var ids = new List<long>();
            foreach (var peripheral in new[] { new Peripheral { HardwareId = "HW-1", Name = "Card reader", Capability = IdentificationType.RfidTag, ConnectedDate = DateTime.Now },
                                               new Peripheral { HardwareId = "HW-2", Name = "Camera", Capability = IdentificationType.Face, ConnectedDate = DateTime.Now } })
            {
                var put = svc.PutPeripheral("-1", terminal, peripheral);
                Assert.Equal(ReturnCode.Ok, svc.AttachPeripheralToDevice(terminal, put.ReturnValue.ToString()).Code);
                ids.Add(put.ReturnValue);
            }
            return ids.ToArray();
        }

        [Fact]
        public void AnExternalProgramIsPutListedTouchedAndDeletedOverThePipe()
        {
            string terminal;
            var reader = NewTerminalWithReaderAndCamera(out terminal)[0];
            var admin = OverThePipe();

            // As the terminal form's external-program dialog fills it.
            var put = admin().PutExternalExecutable(new ExternalExecutable { CustomerId = 1, ClientCode = "T-1", Description = "door", ExecutablePath = "/bin/true?&uname",
                PeripheralId = reader, PeripheralDescription = "Card reader", TaskId = -1, EventIds = "1,2", EventDescription = "in,out", EventArgs = true, LastUpdatedTime = DateTime.Now });
            Assert.Equal(ReturnCode.Ok, put.Code);
            var listed = admin().GetExternalExecutables("T-1", 0, -1).ReturnValue.Single();
            Assert.Equal(put.ReturnValue, listed.Id);
            Assert.True(listed.EventArgs);
            Assert.Equal("Card reader", listed.PeripheralDescription);
            Assert.Equal(new[] { 1, 2 }, listed.EventIdentifiers);

            var touched = admin().UpdateExternalExecutable("T-1", DateTime.Now);
            Assert.Equal(ReturnCode.Ok, touched.Code);
            Assert.True(touched.ReturnValue);
            Assert.Equal(ReturnCode.Ok, admin().DeleteExternalExecutable(listed.Id.ToString()).Code);
            Assert.Empty(admin().GetExternalExecutables("T-1", 0, -1).ReturnValue);
            Assert.NotEqual(ReturnCode.Ok, admin().DeleteExternalExecutable(listed.Id.ToString()).Code);
        }

        [Fact]
        public void AReaderPairedWithACameraIsListedRemovedAndItsDeletionReachesTheTerminal()
        {
            string terminal;
            var ids = NewTerminalWithReaderAndCamera(out terminal);
            // As the pair form builds it.
            var pair = new PeripheralPair { CreatedDate = DateTime.Now, ModifiedDate = DateTime.Now, DeviceId = long.Parse(terminal), Direction = PairDirection.FromThenTo, FromDeviceId = ids[0], ToDeviceId = ids[1] };

            var put = svc.PutPairedPeripheral(terminal, pair);
            Assert.Equal(ReturnCode.Ok, put.Code);
            Assert.Equal(put.ReturnValue, svc.PutPairedPeripheral(terminal, pair).ReturnValue);
            var listed = svc.GetPairedPeripherals(terminal).ReturnValue.Single();
            Assert.Equal(new object[] { put.ReturnValue, ids[0], ids[1], "Card reader", "Camera" },
                new object[] { listed.PeripheralPairId, listed.FromDeviceId, listed.ToDeviceId, listed.FromPeripheralName, listed.ToPeripheralName });

            var before = DateTime.Now.AddSeconds(-1);
            Assert.Equal(ReturnCode.Ok, svc.RemovePairedPeripheral(put.ReturnValue.ToString()).Code);
            Assert.Empty(svc.GetPairedPeripherals(terminal).ReturnValue);
            Assert.NotEqual(ReturnCode.Ok, svc.RemovePairedPeripheral(put.ReturnValue.ToString()).Code);
            // The deletions a terminal's sync reads after its cursor (from the repository: the service's GetDeleteLog first
            // reads the call's security context, which Mono's pipe host throws on when security is off).
            var deleted = new NCheck.Infastructure.Repositories.Ef.SQLite.CustomerRepository(connectionString).GetDeleteLog(1, DateTime.MinValue, -1, -1).Single();
            Assert.Equal(EntityTypeEnum.PeripheralMapping, deleted.EntityType);
            Assert.Equal(put.ReturnValue, deleted.EntityId);
            Assert.True(deleted.Id > 0);
            Assert.InRange(deleted.DeletedTime, before, DateTime.Now);
        }

        [Fact]
        public void AGroupsRestrictedLocationKeepsItsRadius()
        {
            var group = svc.PutUserGroup("-1", new UserGroup { Name = "Field", Description = "f", CustomerId = 1, Role = UserGroupRole.Common }).ReturnValue;
            var location = new GeoLocation { Address = "Gate", Description = "main gate", Lat = 52.5f, Lon = 13.4f, RestrictedRadius = 100, AllowBypass = true };

            Assert.True(svc.AttachLocationRestrictionsFromHistory(1, group, -1, new List<GeoLocation> { location }).ReturnValue);
            var read = svc.LoadRestrictedLocations(1, group, -1).ReturnValue.Single();
            Assert.Equal(100, read.RestrictedRadius);
            Assert.True(read.AllowBypass);
        }

        [Fact]
        public void ErrorModalityAndMailSettingsReadBackAsSaved()
        {
            Assert.Equal(ReturnCode.Ok, svc.SetErrorModaltiyDetails("1", new ErrorModalitiesDetails { MaxCount = 5, ExpireTimeInDays = 7, SaveErrorModalities = false }).Code);
            var details = svc.GetErrorModaltiyDetails("1").ReturnValue;
            Assert.Equal(new object[] { 5, 7, false }, new object[] { details.MaxCount, details.ExpireTimeInDays, details.SaveErrorModalities });
            // The terminal takes the switch from the settings it syncs.
            Assert.Equal("False", svc.GetSettings("1", "-1", null, DateTime.MinValue).ReturnValue.Single(s => s.SettingsKey == SettingsEnum.SAVEERRORMODALTIES.ToString()).SettingsValue);

            Assert.Equal(ReturnCode.Ok, svc.SetEmailConfigurations("1", new EmailNotification { TaskAdminEmailAddress = "a@localhost", FromAddress = "n@localhost", CcAddress = string.Empty,
                Subject = "s", BodyText = "b", SmtpServerAddress = "localhost", SmtpServerPort = "2525", SmtpServerLoginName = "n", SmtpServerPassword = "p" }).Code);
            Assert.Equal("2525", svc.GetEmailConfigurations("1").ReturnValue.SmtpServerPort);
        }

        [Fact]
        public void AScheduleToALocalFolderReadsBackAndTheServersJobWritesItsFileThere()
        {
            // The status service takes its repositories from the configuration; the offline service is built again
            // after it, so both work on this database.
            var status = InfrastructureRepositoryTestDb.NewStatusService();
            Assert.True(ServiceManager.InitializeOfflineService(connectionString));
            svc = ServiceManager.OfflineService;
            var folder = Path.Combine(dir, "reports");
            // The job sends a schedule in its minute; a send time not yet passed is stored as given.
            if (DateTime.Now.Second > 50)
            {
                System.Threading.Thread.Sleep(10000);
            }
            var schedule = new ReportSheduleView { ReportType = ReportType.UserWorkSheet.ToString(), UserId = -1, FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today,
                Schedule = ReportExportSchedule.Daily, SendTime = DateTime.Now.AddSeconds(5), ReportFormat = ReportFormat.Csv, ExportType = ReportExportType.LocalFolder, ExportPath = folder };

            // A new schedule goes under the id the repository compares (hidden text; the stand-in's value).
            Assert.Equal(ReturnCode.Ok, svc.PutReportSchedule(ServiceProtector.StringNames.SN("3502"), schedule).Code);
            var stored = svc.GetReportSchedules("1", -1, -1).ReturnValue.Single();
            Assert.Equal(ReportExportType.LocalFolder, stored.ExportType);
            Assert.Equal(folder, stored.ExportPath);

            // The job writes the file through CsvExport, whose converters need WPF: the CSV tests' stand-in for it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(UtilityCsvExportTests).TypeHandle);
            ((System.Threading.Tasks.Task)typeof(NCheck.Infastructure.Service.ServerStatusService).GetMethod("RunEqAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(status, null)).Wait();
            Assert.Single(Directory.GetFiles(folder, "*.csv"));
            // Sent, the schedule moves to its next day.
            Assert.Equal(stored.SendTime.AddDays(1), svc.GetReportSchedules("1", -1, -1).ReturnValue.Single().SendTime);
        }

        // SQL Server does not run here: a schedule through the maps its repository stores and reads it by, in memory.
        [Fact]
        public void AScheduleKeepsItsExportTypeThroughTheSqlServerMaps()
        {
            MapperHelper.MapInit();
            var entity = AutoMapper.Mapper.Map<NCheck.Infastructure.Repositories.Ef.SqlServer.ReportSheduleSqlServer>(new ReportSheduleView { ExportType = ReportExportType.Ftp });
            Assert.Equal(ReportExportType.Ftp, AutoMapper.Mapper.Map<ReportSheduleView>(entity).ExportType);
        }
    }
}
