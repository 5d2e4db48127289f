using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel.Configuration;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using StructureMap;

// The wiring of the web hosting service: the repository registration, the cached task id, the page and
// image stores, and the client endpoint list.
namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService
    {
        /// <summary>
        /// Id of the first task (shift), read once from the task repository; -1 until then.
        /// </summary>
        private long firstTaskId = -1;

        /// <summary>
        /// The web pages (HTML) MainPages serves, by file name. The project ships no pages, so the store is
        /// empty and those requests answer with nothing.
        /// </summary>
        private static readonly Dictionary<string, string> webPages = new Dictionary<string, string>();

        /// <summary>
        /// The images GetFile serves, by resource key. The project ships no images (and their keys are hidden
        /// strings), so the store is empty.
        /// </summary>
        private static readonly System.Collections.Hashtable webImages = new System.Collections.Hashtable();

        /// <summary>
        /// Device code the web administrator login is made with.
        /// </summary>
        private const string APP_ID = "";

        /// <summary>
        /// Registers the SQLite repositories the constructor resolves, the way the administrator service does
        /// (ConfigureSqlLiteRepository), on the database of this service's configuration: the first
        /// connection string, as ReadWCFConfiguration reads it.
        /// </summary>
        private void ConfigureSqlLiteRepository(ConfigurationExpression x)
        {
            var connectionString = ConfigurationManager.ConnectionStrings.Count > 0 ? ConfigurationManager.ConnectionStrings[0].ConnectionString : string.Empty;
            x.For<IEventLoggingRepository>().Use<EventLoggingRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<ISettingsRepository>().Use<SettingsRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<ITaskRepository>().Use<TaskRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IUserGroupRepository>().Use<UserGroupRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IUserRepository>().Use<UserRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<ICustomerRepository>().Use<CustomerRepository>().Ctor<string>("connectionString").Is(connectionString);
        }

        /// <summary>
        /// Fills the client endpoint list (name -> address) from the system.serviceModel client section.
        /// </summary>
        private void InitializeEndpointsNode()
        {
            var clientSection = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            if (clientSection == null)
            {
                return;
            }
            foreach (ChannelEndpointElement endpoint in clientSection.Endpoints)
            {
                _Endpoints[endpoint.Name] = endpoint.Address == null ? string.Empty : endpoint.Address.ToString();
            }
        }
    }

    /// <summary>
    /// Ids of the check-in and check-out events (the first two events of every database).
    /// </summary>
    public static class Events
    {
        public const long In = 1;
        public const long Out = 2;
    }
}
