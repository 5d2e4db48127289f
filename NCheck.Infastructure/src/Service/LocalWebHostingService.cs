/*
 * Per-session WCF service whose constructor configures log4net and builds a StructureMap container
 * through ConfigureSqlLiteRepository. It takes its six repositories from that container, then
 * loads the keyed exception messages, sets up the endpoint node and reads the WCF settings to
 * build an AdministratorHostProxy. The proxy sits in a static field, so every session shares it
 * and each new instance replaces it. Any failure after the repositories are resolved is logged and
 * rethrown, so WCF never gets a half-built instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Proxies;
using StructureMap;
using AutoMapper;
using System.ServiceModel.Configuration;
using System.Resources;

namespace NCheck.Infastructure.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region Variables

        #region AppSettings constant 
        private static string cAppSetting_ExecutionMode;
        private static string cAppSetting_AdministratorService;
        private static string cAppSetting_UploadDownloadService;
        #endregion

        #region Host Proxies

        /// <summary>
        /// Static, so shared by every session of the service in the AppDomain; the constructor
        /// overwrites it each time a session starts.
        /// </summary>
        private static AdministratorHostProxy administratorHostProxy = null;

        private static AdministratorHostProxy HostProxy
        {
            get { return administratorHostProxy; }
            set { administratorHostProxy = value; }
        }
        #endregion

        #region Wcf Client Configuration Node
        private readonly Dictionary<string, string> _Endpoints = new Dictionary<string, string>();
        #endregion

        #region Client Thumbprint

        private long _thumbPrintId = -1;
        #endregion

        #region Repositories

        /// <summary>
        /// Assigned once in the constructor from the container, in either branch, and read-only
        /// after that.
        /// </summary>
        private readonly IEventLoggingRepository eventLogRepository;
        private readonly ISettingsRepository settingsRepository;
        private readonly ITaskRepository taskRepository;
        private readonly IUserGroupRepository userGroupRepository;
        private readonly IUserRepository userRepository;
        private readonly ICustomerRepository customerRepository;
        #endregion


        #region Exception Message and Code
        /// <summary>
        /// Keyed by the same decoded string that is used as the resource key. Dictionary.Add throws
        /// on a duplicate or null key, and that exception is rethrown from the constructor.
        /// </summary>
        private Dictionary<string, string> ExceptionMessageList = new Dictionary<string, string>();
        #endregion

        #region Multi Language Support

        /// <summary>
        /// Built once per AppDomain and shared by all instances. It looks up resources in the
        /// executing assembly under the decoded base name. GetString returns null for a key that is
        /// absent but present resources, and throws if no resource set can be found at all.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager(StringUtil.GetString(2027), Assembly.GetExecutingAssembly());
        private Dictionary<string, object> CultureWiseMessageList = new Dictionary<string, object>();
        #endregion


        #endregion

        #region Constructor
        /// <summary>
        /// A fresh instance is built for every WCF session. Repositories come from a StructureMap
        /// container that registers the SQLite repositories on the configured database.
        /// </summary>
        public LocalWebHostingService()
        {
            // Runs on every construction, so log4net re-reads its XML configuration from the
            // application config once per new session.
            log4net.Config.XmlConfigurator.Configure();
            // The two branches differ only in the log line; the repository registration and
            // resolution are the same in both.
            if (IsRunningFromNetwork())
            {
                // A new container is built for each instance, so whatever lifecycle
                // ConfigureSqlLiteRepository registers is scoped to this container, not shared
                // across sessions.
                var container = new Container(x =>
                  ConfigureSqlLiteRepository(x));


                // The log call sits inside the branch, so only the network case writes an entry
                // before the repositories are resolved.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringUtil.GetString(55438));
                eventLogRepository = container.GetInstance<IEventLoggingRepository>();
                settingsRepository = container.GetInstance<ISettingsRepository>();
                taskRepository = container.GetInstance<ITaskRepository>();
                userGroupRepository = container.GetInstance<IUserGroupRepository>();
                userRepository = container.GetInstance<IUserRepository>();
                customerRepository = container.GetInstance<ICustomerRepository>();
            }
            else
            {
                var container = new Container(x =>
                    ConfigureSqlLiteRepository(x));

                eventLogRepository = container.GetInstance<IEventLoggingRepository>();
                settingsRepository = container.GetInstance<ISettingsRepository>();
                taskRepository = container.GetInstance<ITaskRepository>();
                userGroupRepository = container.GetInstance<IUserGroupRepository>();
                userRepository = container.GetInstance<IUserRepository>();
                customerRepository = container.GetInstance<ICustomerRepository>();
            }

            // The repository resolution above lies outside this block, so a failure there reaches
            // WCF without this log entry.
            try
            {
                Initialize_KeyExceptionMessageList();
                InitializeEndpointsNode();

                ExecutionMode executionMode;
                string administratorServiceHostAddress;
                int administratorServicePortNumber;
                string DB_CONNECTION;
                // The boolean result is not checked. When reading fails, the outputs keep their
                // fallback values, and those still reach the proxy below, for example host null
                // with port Int32.MaxValue.
                ReadWCFConfiguration(out executionMode, out administratorServiceHostAddress, out administratorServicePortNumber, out DB_CONNECTION);
                // Replaces the proxy for all sessions, not just this one.
                HostProxy = new AdministratorHostProxy(administratorServiceHostAddress, administratorServicePortNumber, executionMode);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(StringUtil.GetString(55490));
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // A bare throw keeps the original stack trace for the WCF host.
                throw;
            }
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// True only when the named connection string exists and is non-empty. If the entry is
        /// missing, the indexer yields null, ToString throws NullReferenceException, the empty
        /// catch swallows it and the method returns false.
        /// </summary>
        private bool IsRunningFromNetwork()
        {
            bool rValue = false;
            try
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[StringUtil.GetString(54670)].ToString()))
                { rValue = true; }
                else
                { rValue = false; }

            }
            catch { }
            return rValue;
        }
        /// <summary>
        /// Same check as IsRunningFromNetwork, against a different connection-string name, with the
        /// same fallback to false on a missing entry.
        /// </summary>
        private bool IsRunningFromNetwork_DB()
        {
            bool rValue = false;
            try
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[StringUtil.GetString(55916)].ToString()))
                { rValue = true; }
                else
                { rValue = false; }

            }
            catch { }
            return rValue;
        }
        /// <summary>
        /// Each entry maps a key to the resource text found under that same key, and a missing
        /// resource is stored as a null value. The 30 keys must be distinct, because a repeat makes
        /// Add throw and the constructor fails.
        /// </summary>
        private void Initialize_KeyExceptionMessageList()
        {
            // The resource base name and the message keys are hidden strings; where they decode to
            // nothing (the stand-in of this build) there is no resource to read and no message to load.
            if (string.IsNullOrEmpty(StringUtil.GetString(2027))) return;
            ExceptionMessageList.Add(StringUtil.GetString(2046), resourceManager.GetString(StringUtil.GetString(2046)));
            ExceptionMessageList.Add(StringUtil.GetString(2252), resourceManager.GetString(StringUtil.GetString(2252)));
            ExceptionMessageList.Add(StringUtil.GetString(2094), resourceManager.GetString(StringUtil.GetString(2094)));
            ExceptionMessageList.Add(StringUtil.GetString(3198), resourceManager.GetString(StringUtil.GetString(3198)));
            ExceptionMessageList.Add(StringUtil.GetString(3366), resourceManager.GetString(StringUtil.GetString(3366)));
            ExceptionMessageList.Add(StringUtil.GetString(4426), resourceManager.GetString(StringUtil.GetString(4426)));
            ExceptionMessageList.Add(StringUtil.GetString(2132), resourceManager.GetString(StringUtil.GetString(2132)));
            ExceptionMessageList.Add(StringUtil.GetString(2170), resourceManager.GetString(StringUtil.GetString(2170)));
            ExceptionMessageList.Add(StringUtil.GetString(3154), resourceManager.GetString(StringUtil.GetString(3154)));
            ExceptionMessageList.Add(StringUtil.GetString(3464), resourceManager.GetString(StringUtil.GetString(3464)));
            ExceptionMessageList.Add(StringUtil.GetString(2786), resourceManager.GetString(StringUtil.GetString(2786)));
            ExceptionMessageList.Add(StringUtil.GetString(1912), resourceManager.GetString(StringUtil.GetString(1912)));
            ExceptionMessageList.Add(StringUtil.GetString(1846), resourceManager.GetString(StringUtil.GetString(1846)));
            ExceptionMessageList.Add(StringUtil.GetString(3652), resourceManager.GetString(StringUtil.GetString(3652)));
            ExceptionMessageList.Add(StringUtil.GetString(3090), resourceManager.GetString(StringUtil.GetString(3090)));
            ExceptionMessageList.Add(StringUtil.GetString(3232), resourceManager.GetString(StringUtil.GetString(3232)));
            ExceptionMessageList.Add(StringUtil.GetString(2300), resourceManager.GetString(StringUtil.GetString(2300)));
            ExceptionMessageList.Add(StringUtil.GetString(1964), resourceManager.GetString(StringUtil.GetString(1964)));
            ExceptionMessageList.Add(StringUtil.GetString(2460), resourceManager.GetString(StringUtil.GetString(2460)));
            ExceptionMessageList.Add(StringUtil.GetString(2430), resourceManager.GetString(StringUtil.GetString(2430)));
            ExceptionMessageList.Add(StringUtil.GetString(2400), resourceManager.GetString(StringUtil.GetString(2400)));
            ExceptionMessageList.Add(StringUtil.GetString(3266), resourceManager.GetString(StringUtil.GetString(3266)));
            ExceptionMessageList.Add(StringUtil.GetString(3184), resourceManager.GetString(StringUtil.GetString(3184)));
            ExceptionMessageList.Add(StringUtil.GetString(3220), resourceManager.GetString(StringUtil.GetString(3220)));
            ExceptionMessageList.Add(StringUtil.GetString(2966), resourceManager.GetString(StringUtil.GetString(2966)));
            ExceptionMessageList.Add(StringUtil.GetString(3132), resourceManager.GetString(StringUtil.GetString(3132)));
            ExceptionMessageList.Add(StringUtil.GetString(3000), resourceManager.GetString(StringUtil.GetString(3000)));
            ExceptionMessageList.Add(StringUtil.GetString(2890), resourceManager.GetString(StringUtil.GetString(2890)));
            ExceptionMessageList.Add(StringUtil.GetString(3042), resourceManager.GetString(StringUtil.GetString(3042)));
            ExceptionMessageList.Add(StringUtil.GetString(2020), resourceManager.GetString(StringUtil.GetString(2020)));
        }
        /// <summary>
        /// Returns true once every read succeeds. On any exception it logs and returns false
        /// instead of throwing. The outputs are first given defaults and then overwritten inside
        /// the try, so a failure at Enum.Parse leaves Standalone, a null host, Int32.MaxValue as
        /// the port and an empty connection string.
        /// </summary>
        private bool ReadWCFConfiguration(out ExecutionMode executionMode, out string administratorServiceHostAddress, out int administratorServicePortNumber, out string DB_CONNECTION)
        {
            executionMode = ExecutionMode.Standalone;
            administratorServiceHostAddress = string.Empty;
            administratorServicePortNumber = Int32.MinValue;
            DB_CONNECTION = string.Empty;
            try
            {


                administratorServicePortNumber = Int32.MaxValue;
                DB_CONNECTION = string.Empty;

                administratorServiceHostAddress = null;

                // Enum.Parse is case-sensitive here. A missing app setting throws
                // ArgumentNullException and an unknown name throws ArgumentException, and both end
                // in the catch below.
                executionMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), ConfigurationManager.AppSettings[StringUtil.GetString(55070)]);

                // Only Networked mode looks for an address. In any other mode the host stays null
                // and the port Int32.MaxValue.
                if (executionMode == ExecutionMode.Networked)
                {
                    // The as cast yields null when the section is absent or of another type, and
                    // the foreach then throws NullReferenceException, which the catch turns into
                    // false.
                    var serviceSection = ConfigurationManager.GetSection(StringUtil.GetString(55082)) as ServicesSection;
                    foreach (ServiceElement serviceElement in serviceSection.Services)
                    {

                        var baseAddressElements = serviceElement.Host.BaseAddresses;
                        foreach (BaseAddressElement adr in baseAddressElements)
                        {
                            if (adr.BaseAddress.Contains(StringUtil.GetString(55142)))
                            {

                                var addr = new Uri(adr.BaseAddress);
                                administratorServiceHostAddress = addr.Host;
                                administratorServicePortNumber = addr.Port;
                            }
                        }
                    }


                }
                // Index 0 is simply the first entry in the merged collection, which can include
                // entries inherited from machine-level configuration, not necessarily one from
                // this application's file.
                var conStrs = ConfigurationManager.ConnectionStrings;
                if (conStrs.Count > 0)
                {
                    DB_CONNECTION = conStrs[0].ConnectionString;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are reported through the log and the false result rather than an
                // exception, so the caller decides whether to continue.
                NLogger.GetLogger(ModuleName.Service).LogError(StringUtil.GetString(55188));
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return false;
            }

        }
        #endregion

    }
}
