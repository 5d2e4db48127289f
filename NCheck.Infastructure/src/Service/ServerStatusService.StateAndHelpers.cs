namespace NCheck.Infastructure.Service
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using NCheck.Infastructure.Interfaces.Repositories;
    using NCheck.Infastructure.Repositories.Ef.SQLite;
    using NCheck.Infastructure.Repositories.Ef.SqlServer;
    using StructureMap;

    /// <summary>
    /// The timer state of ServerStatusService and the helpers its other parts share: repository registration,
    /// the timer work and folder creation.
    /// </summary>
    public partial class ServerStatusService
    {
        // CheckServerStatus: a run in progress, the hour and minute of the last run, the forced auto-complete
        // flag and the customers whose notification mail went out this minute.
        private bool checkRunning;
        private int lastCheckHour = -1;
        private int lastCheckMinute = -1;
        private bool forceAutoCheckout;
        private readonly List<long> notifiedCustomerIds = new List<long>();
        // CustomerTimerTickHandler: the hour of the last clean-up.
        private int lastLogCleanupHour = -1;
        // ConnectAccessdDb: the day begin time and the number of imported logs.
        private DateTime importDayBeginTime;
        private int importedLogCount;

        /// <summary>
        /// The repositories, each built with the connection string of the service's database: its own
        /// "EdgeDb" entry in independent mode, the service's database entry otherwise; the SQL Server ones when that
        /// string names the SQL Server provider (as LocalAdministratorService chooses), the SQLite ones otherwise.
        /// </summary>
        private static void RegisterTypesFromAssembly(ConfigurationExpression x, bool serviceDatabase)
        {
            string name = serviceDatabase ? Module.Utility.Constants.ConnectionStringName : "EdgeDb";
            ConnectionStringSettings entry = ConfigurationManager.ConnectionStrings[name];
            string connectionString = entry != null ? entry.ConnectionString : "name=" + name;

            if (LocalAdministratorService.IsSqlServerConnectionString(connectionString))
            {
                x.For<ICustomerRepository>().Use<CustomerRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<IDeviceRepository>().Use<DeviceRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<IEventLoggingRepository>().Use<EventLoggingRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<ISettingsRepository>().Use<SettingsRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<ITaskRepository>().Use<TaskRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<IUserGroupRepository>().Use<UserGroupRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                x.For<IUserRepository>().Use<UserRepositorySqlServer>().Ctor<string>("connectionString").Is(connectionString);
                return;
            }

            x.For<ICustomerRepository>().Use<CustomerRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IDeviceRepository>().Use<DeviceRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IEventLoggingRepository>().Use<EventLoggingRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<ISettingsRepository>().Use<SettingsRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<ITaskRepository>().Use<TaskRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IUserGroupRepository>().Use<UserGroupRepository>().Ctor<string>("connectionString").Is(connectionString);
            x.For<IUserRepository>().Use<UserRepository>().Ctor<string>("connectionString").Is(connectionString);
        }

        /// <summary>The work of the 50-second timer: the payroll sync, routine jobs and scheduled reports.</summary>
        private System.Threading.Tasks.Task RunEqAsync()
        {
            return System.Threading.Tasks.Task.Run(() => this.CheckServerStatus(null));
        }

        private void CreateLocalFolderStructure(string filePath)
        {
            Directory.CreateDirectory(new FileInfo(filePath).Directory.FullName);
        }
    }

    /// <summary>The report text pieces the scheduled reports read (shared with the web hosting service).</summary>
    public static partial class Constants
    {
        public const string ColonSeparator = ":";
        public const string ColonWithSpaces = " : ";
        public const string SingleSpace = " ";
        public const string ToDateTimeFormat = "yyyy-MM-dd";
        public const string StartWorkDaytimeStr = "00:00:00";
        public const string ScheduleReportEmailSingleQuote = ",";
        public const string ScheduleReportEmailDoubleQuote = ";";
        public const string ScheduleReportMIMEContentType = "text/csv";
        public const string ScheduleReportFileName = "{0}.csv";
        public const string ScheduleReportExportFilenameFormat = "{0}{1}";
        public const string CSVExtension = ".csv";
        public const string ProductivityReportFileName = "ProductivityReport_";
    }

    internal static class StatusMasters
    {
        public const string ActiveStatus = "Status";
    }

    /// <summary>Marks a step of the report schedule with a description; read by nothing at run time.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    internal sealed class CodeAttribute : Attribute
    {
        public CodeAttribute(string name, string rule)
        {
            Name = name;
            Rule = rule;
        }

        public string Name { get; private set; }

        public string Rule { get; private set; }
    }
}
