using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Proxies;
using NCheck.Infastructure.Service;
using NCheckWindowsService;
using ServiceUtil;
using Xunit;

namespace NCheck.Tests
{
    // The server's network settings as the tray and the client write them (ServerConfig) and as the service reads
    // them back, in the service's own config (its embedded NCheckWindowsService.exe.config) in the server config
    // folder; and the status service's view of that config.
    [Collection("InfrastructureRepository")]
    public class ServerConfigAndTrayTests : IDisposable
    {
        private readonly string connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
        private readonly ServiceConfigFile configFile;

        public ServerConfigAndTrayTests()
        {
            configFile = new ServiceConfigFile(connectionString);
        }

        public void Dispose()
        {
            // The service's reader pointed this process's config at that file: later hosts (in pipe mode) read it
            // as the shipped Standalone config has it.
            ServerConfig.SetNetworkSettings(ExecutionMode.Standalone, "127.0.0.1", 8010, false, 8000);
            AppConfig.RelocateAppConfig();
            configFile.Dispose();
        }

        // The service's reader (NCheckService.ImportConstantsFromExecutableConfig), which also points the
        // application config at the service's config file, as the service does at start.
        private static object[] ReadAsTheService()
        {
            var read = new object[6];
            Assert.True((bool)typeof(NCheckService).GetMethod("ImportConstantsFromExecutableConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new NCheckService(), read));
            return read;
        }

        [Fact]
        public void ANetworkSettingReadsBackAsWrittenAndTheClientDialsTheAdminServicesAddress()
        {
            // The tray's and the client's Apply: the admin service on 9010, the web hosting service on 8000.
            Assert.True(ServerConfig.SetNetworkSettings(ExecutionMode.Networked, "127.0.0.1", 9010, false, 8000));

            var mode = ExecutionMode.Standalone;
            string host = null;
            int port = 0, webPort = 0;
            bool useHttpsForWeb = true, logStats = true;
            ServerConfig.GetNetworkSettings(ref mode, ref host, ref port, ref useHttpsForWeb, ref webPort, ref logStats);
            Assert.Equal(ExecutionMode.Networked, mode);
            Assert.Equal("127.0.0.1", host);
            Assert.Equal(9010, port);
            Assert.Equal(8000, webPort);

            var read = ReadAsTheService();
            Assert.Equal(ExecutionMode.Networked, (ExecutionMode)read[0]);
            Assert.Equal("127.0.0.1", read[1]);
            Assert.Equal(9010, read[2]);
            // The client's server panel reads them through the status service.
            var shown = InfrastructureRepositoryTestDb.NewStatusService().GetServerConfig();
            Assert.Equal(9010, shown.ServerPort);
            Assert.Equal(8000, shown.WebPort);

            // The admin host the service builds from that config (bindings and behaviours resolved by name), and
            // the address the client's networked proxy dials.
            var adminHost = new ServiceHost(typeof(LocalAdministratorService));
            var endpoint = adminHost.Description.Endpoints.Single();
            Assert.Contains(endpoint.Behaviors, b => b.GetType().Name == "WebHttpBehavior");
            var proxy = new AdministratorHostProxy("127.0.0.1", 9010, ExecutionMode.Networked);
            var factory = (ChannelFactory<IAdministratorService>)typeof(AdministratorHostProxy).GetField("_webchannelFactory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(proxy);
            Assert.Equal(factory.Endpoint.Address.Uri, endpoint.Address.Uri);
        }

        [Fact]
        public void TheStatusServiceShowsTheDatabaseInUse()
        {
            Assert.True(ServerConfig.SetNetworkSettings(ExecutionMode.Networked, "127.0.0.1", 9010, false, 8000));
            ReadAsTheService();

            // Networked: in Standalone, LoadConfig returns before it reads the connection string.
            var dbPath = connectionString.Split('"')[1].Substring("data source=".Length);
            Assert.Equal(dbPath, InfrastructureRepositoryTestDb.NewStatusService().GetServerConfig().DbLocation);
        }
    }
}
