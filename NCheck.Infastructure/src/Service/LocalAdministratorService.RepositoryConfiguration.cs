/*
 * Chooses and builds the administrator service's storage layer from one connection string.
 * ConfigureRepositories asks IsSqlServerConnectionString which backend applies, then one of two
 * builders registers ten repository interfaces in a new StructureMap container and resolves them
 * into the service's fields. Each concrete repository receives that same connection string. A
 * failure while building is written to debug output and rethrown wrapped in
 * NCheckServiceException. GetIdPolicyNames turns stored ID policies into a list of their names.
 */
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using NCheck.Core;
using NCheck.Core.Services;
using Neurotec.Media;
using StructureMap;
using NCheck.Infastructure.Interfaces.Repositories;
using System.IO.Ports;
using NCheck.Infastructure.Repositories.Ef;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using System.ServiceModel.Activation;
using System.Web;
using System.Net.Security;
namespace NCheck.Infastructure.Service {
	public partial class LocalAdministratorService : IAdministratorService {
		/// <summary>
		/// These ten fields are assigned together by ConfigureSqlLiteRepository or
		/// ConfigureSqlServer, so after either call they all come from the same backend and the
		/// same connection string.
		/// </summary>
		private ICustomerRepository           _CustomerRepository;
		private IDeviceRepository             _DeviceRepository;
		private IEventLoggingRepository       _EventLogRepository;
		private IEventRepository              _EventRepository;
		private IIdRepository                 _IdRepository;
		private ISessionRepository			  _SessionRepository;
		private ISettingsRepository           _SettingsRepository;
		private ITaskRepository               _TaskRepository;
		private IUserGroupRepository          _UserGroupRepository;
		private IUserRepository               _UserRepository;

		/// <summary>
		/// Holds the registrations from the latest configure call; each call builds a new container
		/// in its place rather than adding to the old one.
		/// </summary>
		private Container _Container;
		
		private void ConfigureSqlLiteRepository(string connectionString) {
			try {
				_Container = new Container(x => {
						// Ctor<string>("connectionString") binds the value by constructor
						// parameter name, so a repository whose string parameter has another name
						// will not receive it.
						x.For<ICustomerRepository>().Use<CustomerRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IDeviceRepository>().Use<DeviceRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IEventLoggingRepository>().Use<EventLoggingRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IEventRepository>().Use<EventRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IIdRepository>().Use<IdRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ISettingsRepository>().Use<SettingsRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ITaskRepository>().Use<TaskRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IUserGroupRepository>().Use<UserGroupRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IUserRepository>().Use<UserRepository>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ISessionRepository>().Use<SessionRepository>().Ctor<string>("connectionString").Is(connectionString);
					}
				);

				// Resolving every repository here, rather than on first use, makes a bad
				// registration or a failing constructor throw inside this try, so it reaches the
				// caller as NCheckServiceException.
				_CustomerRepository    = _Container.GetInstance<ICustomerRepository>();
				_DeviceRepository      = _Container.GetInstance<IDeviceRepository>();
				_EventLogRepository    = _Container.GetInstance<IEventLoggingRepository>();
				_EventRepository       = _Container.GetInstance<IEventRepository>();
				_IdRepository          = _Container.GetInstance<IIdRepository>();
				_SessionRepository	   = _Container.GetInstance<ISessionRepository>();
				_SettingsRepository    = _Container.GetInstance<ISettingsRepository>();
				_TaskRepository        = _Container.GetInstance<ITaskRepository>();
				_UserGroupRepository   = _Container.GetInstance<IUserGroupRepository>();
				_UserRepository        = _Container.GetInstance<IUserRepository>();
				
			} catch (Exception ex) {
				Debug.WriteLine(ex.ToString());
				// The original exception is kept as the inner exception; this path reports
				// DatabaseException, while the SQL Server path reports GeneralException under the
				// same code.
				throw new NCheckServiceException(AdministratorExceptions.DatabaseException, NCheckCodes.General.NCHECK_ADMIN_SERVICE_CSCTR, ex);
			}
			
		}
		/// <summary>
		/// An EntityClient connection string naming the provider System.Data.SqlClient selects the SQL Server
		/// repositories; any other (the SQLite provider, a "name=" entry, an unreadable string) the SQLite ones.
		/// </summary>
		internal static bool IsSqlServerConnectionString(string connectionString) {
			try {
				// For example, "metadata=...;provider=System.Data.SqlClient;provider connection
				// string=..." returns true. The comparison is exact and case-sensitive, so the
				// same provider name in other casing goes to SQLite.
				return new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(connectionString).Provider == "System.Data.SqlClient";
			} catch (ArgumentException) {
				// Exceptions other than ArgumentException are not caught here and propagate to the
				// caller of ConfigureRepositories.
				return false;
			}
		}

		/// <summary>
		/// Whichever builder runs replaces _Container and all ten repository fields, so calling
		/// this again switches every repository to the new string at once.
		/// </summary>
		private void ConfigureRepositories(string connectionString) {
			if (IsSqlServerConnectionString(connectionString)) {
				ConfigureSqlServer(connectionString);
			} else {
				ConfigureSqlLiteRepository(connectionString);
			}
		}

		/// <summary>
		/// Every SQL Server repository gets the connection string through its constructor parameter named
		/// connectionString, as on the SQLite path.
		/// </summary>
		private void ConfigureSqlServer(string connectionString) {
			try {
				_Container = new Container(x => {
						x.For<ICustomerRepository>().Use<CustomerRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IDeviceRepository>().Use<DeviceRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IEventLoggingRepository>().Use<EventLoggingRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IEventRepository>().Use<EventRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IIdRepository>().Use<IdRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ISettingsRepository>().Use<SettingsRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ITaskRepository>().Use<TaskRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IUserGroupRepository>().Use<UserGroupRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<IUserRepository>().Use<UserRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
						x.For<ISessionRepository>().Use<SessionRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
					} 
				);

				// All ten instances are resolved in the same order as on the SQLite path, so any
				// code reading these fields sees the same set whichever backend was chosen.
				_CustomerRepository  = _Container.GetInstance<ICustomerRepository>();
				_DeviceRepository    = _Container.GetInstance<IDeviceRepository>();
				_EventLogRepository  = _Container.GetInstance<IEventLoggingRepository>();
				_EventRepository     = _Container.GetInstance<IEventRepository>();
				_IdRepository        = _Container.GetInstance<IIdRepository>();
				_SessionRepository   = _Container.GetInstance<ISessionRepository>();
				_SettingsRepository  = _Container.GetInstance<ISettingsRepository>();
				_TaskRepository      = _Container.GetInstance<ITaskRepository>();
				_UserGroupRepository = _Container.GetInstance<IUserGroupRepository>();
				_UserRepository      = _Container.GetInstance<IUserRepository>();
				
			} catch (Exception ex) {
				Debug.WriteLine(ex.ToString());
				throw new NCheckServiceException(AdministratorExceptions.GeneralException, NCheckCodes.General.NCHECK_ADMIN_SERVICE_CSCTR, ex);
			}
			
		}

		/// <summary>
		/// Policy names come back in the order the repository returns the policies. No stored
		/// policies gives an empty list with ReturnCode.Ok, and a failure is thrown wrapped rather
		/// than returned as a non-Ok code.
		/// </summary>
		public NCheckServiceReturnValue<List<string>> GetIdPolicyNames(bool readOnly = false) {
			List<string> policyNames = new List<string>();
            var exceptions = new List<NCheckException>();
            try {
                List<NCheck.Core.Model.IdPolicy> idPolicies = _idRepository.GetIdPolicies().ToList();
                // Names are copied as they are, so duplicate or null names appear in the result
                // unchanged.
                idPolicies.ForEach(item => policyNames.Add(item.Name));
                return new NCheckServiceReturnValue<List<string>> { ReturnValue = policyNames, Code = ReturnCode.Ok };
			} catch (Exception ex) {
				throw new NCheckServiceException(AdministratorExceptions.GeneralException, NCheckCodes.General.NCHECK_ADMIN_SERVICE_CSCTR, ex);
			}
		}
	}
}
