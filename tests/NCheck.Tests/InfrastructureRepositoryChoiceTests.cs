using System.Linq;
using System.Reflection;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Service;
using Xunit;

namespace NCheck.Tests
{
    // Part 005 has two backends for the same repository interfaces, and the service picks one by the connection string
    // it is given: an EntityClient string naming provider System.Data.SQLite.EF6 (the SQLite repositories) or
    // System.Data.SqlClient (the *RepositorySqlServer classes, which run only against SQL Server, not here).
    // The repositories keep their connection string in a static field, so these run with the repository tests.
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryChoiceTests
    {
        [Fact]
        public void ASqliteConnectionStringNeverReachesTheSqlServerRepositories()
        {
            var service = new LocalAdministratorService(InfrastructureRepositoryTestDb.NewConnectionString(), true);

            var repositories = typeof(LocalAdministratorService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType.IsInterface && f.FieldType.Namespace == "NCheck.Infastructure.Interfaces.Repositories")
                .Select(f => f.GetValue(service)).Where(r => r != null).ToList();

            Assert.NotEmpty(repositories);
            Assert.All(repositories, r => Assert.Equal("NCheck.Infastructure.Repositories.Ef.SQLite", r.GetType().Namespace));
        }

        [Fact]
        public void TheSessionHandlerWatchesTerminalsThroughTheRepositoryOfItsConnectionString()
        {
            var deviceRepository = typeof(SessionHandler).GetField("deviceRepository", BindingFlags.Static | BindingFlags.NonPublic);

            SessionHandler.Init(SqlServerConnectionString);
            Assert.IsType<DeviceRepositorySqlServer>(deviceRepository.GetValue(null));

            SessionHandler.Init(InfrastructureRepositoryTestDb.NewConnectionString());
            Assert.IsType<NCheck.Infastructure.Repositories.Ef.SQLite.DeviceRepository>(deviceRepository.GetValue(null));
        }

        [Fact]
        public void SqlServerRowsMapOntoTheCoreModelAsTheSqliteRowsDo()
        {
            NCheck.Infastructure.Util.MapperHelper.MapInit();

            var user = AutoMapper.Mapper.Map<NCheck.Core.Model.User>(new UserSqlServer { UserId = 7, LoginName = "anna", Email = "a@example.org", Status = 1 });
            Assert.Equal("a@example.org", user.EmailAddress);
            Assert.Equal(-1, user.LongField1);
            var record = AutoMapper.Mapper.Map<IdentificationRecordSqlServer>(new NCheck.Core.Model.IdentificationRecord { Id = 3, UserId = 7, IdType = NCheck.Core.Model.IdentificationType.RfidTag });
            Assert.Equal(3, record.IdentificationRecordId);
            Assert.Equal((long)NCheck.Core.Model.IdentificationType.RfidTag, record.IdentificationType);
        }

        private const string SqlServerConnectionString = "metadata=res://*/NCheckModelSqlServer.csdl|res://*/NCheckModelSqlServer.ssdl|res://*/NCheckModelSqlServer.msl;" +
            "provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1;Initial Catalog=NCheck;Integrated Security=True\"";
    }
}
