/*
 * Runs as a single-instance WCF service that holds the server status and configuration and drives
 * background work. The constructor reads the execution mode and network settings from the app
 * configuration, builds a StructureMap container whose registration depends on whether the
 * "EdgeDb" connection string is set, and resolves the repositories from it. It then loads payroll
 * integration plug-ins from the NAMMGR folder and starts two timers and a one-off report-schedule
 * task. The report path turns a schedule into worksheet rows, exports them as CSV bytes, and sends
 * them by email, to a folder or over FTP. Timer callbacks and the schedule task run on thread-pool
 * threads, outside WCF's one-call-at-a-time dispatch.
 */
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Service
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    using global::NCheck.Core.Model;
    using global::NCheck.Core.Services;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false)]
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// Every repository field is assigned once in the constructor from the StructureMap
        /// container. Both branches there resolve the same seven interfaces, so these fields are
        /// non-null only if the container can build each one.
        /// </summary>
        private readonly Infastructure.Interfaces.Repositories.ICustomerRepository customerRepository;
        /// <summary>
        /// Created empty in the constructor, after the repositories are resolved.
        /// </summary>
        private readonly IList<long> lastEmailNotifictionAlarmSyncTimes;
        private readonly Infastructure.Interfaces.Repositories.IEventLoggingRepository eventLoggingRepository;
        private readonly Infastructure.Interfaces.Repositories.ISettingsRepository settingsRepository;
        private readonly Infastructure.Interfaces.Repositories.ITaskRepository taskRepository;
        private readonly Infastructure.Interfaces.Repositories.IUserGroupRepository userGroupRepository;
        private readonly Infastructure.Interfaces.Repositories.IUserRepository userRepository;
        private readonly Infastructure.Interfaces.Repositories.IDeviceRepository deviceRepository;
        /// <summary>
        /// Fires every 50 seconds (Interval 50000 ms). Each tick starts RunEq on a new task.
        /// </summary>
        private readonly System.Timers.Timer timerEq;
        /// <summary>
        /// Fires every 59 minutes: 59 * 60 * 1000 = 3,540,000 ms.
        /// </summary>
        private readonly System.Timers.Timer timerAr;
        /// <summary>
        /// Replaced wholesale by SetServerStatus. Reads and writes are plain field access with no
        /// locking.
        /// </summary>
        private ServerStatus serverStatus;
        /// <summary>
        /// Rebuilt as a new object on every LoadConfig call, so a reference obtained earlier from
        /// GetServerConfig keeps the old values.
        /// </summary>
        private ServerConfigInfo serverConfig;
        /// <summary>
        /// Set to true in the constructor.
        /// </summary>
        private bool firstRun;
        /// <summary>
        /// Starts at -1 in the constructor.
        /// </summary>
        private int lastEventLogSynced;
        /// <summary>
        /// Starts at -1 in the constructor, like lastEventLogSynced.
        /// </summary>
        private int lastEmailNotifictionAlarmSynced;
        private int syncState;
        private bool isProcessing;
        private int processCounter;
        private DateTime lastProcessedTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerStatus GetServerStatus()
        {
            // Returns the stored instance itself, so callers that change its members change the
            // service's status.
            return this.serverStatus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetServerStatus(ServerStatus value)
        {
            // Accepts null. Under ConcurrencyMode.Single, WCF calls are serialized, but timer
            // threads can still read the field while it is being set.
            this.serverStatus = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerConfigInfo GetServerConfig()
        {
            // Holds whatever the last LoadConfig produced. Ports still at int.MinValue mean no
            // matching base address was found.
            return this.serverConfig;
        }
        
        /// <summary>
        /// Updates the network settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetServerNetworkConfig(ServerConfigInfo info)
        {
            // Passes mode, address, port, HTTPS flag and web port to ServiceUtil, but not
            // DbLocation. serverConfig is not reloaded here, so GetServerConfig returns the old
            // values until LoadConfig runs again.
            return ServiceUtil.ServerConfig.SetNetworkSettings(info.Mode, info.ServerAdress, info.ServerPort, info.UseHttpsWeb, info.WebPort);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerStatusService() 
        {
            // The status starts as a default ServerStatus, so GetServerStatus never returns null
            // unless SetServerStatus(null) is called.
            this.serverStatus = new ServerStatus();

            this.firstRun = true;

            this.lastEventLogSynced = -1;

            this.lastEmailNotifictionAlarmSynced = -1;
            
            // Cultures are initialized before LoadConfig, which parses configuration values.
            Module.Utility.Util.LocaleHelper.InitializeCultures();

            // The bool result is not checked. On failure serverConfig keeps whatever fields were
            // set before the exception.
            this.LoadConfig();
            
            log4net.Config.XmlConfigurator.Configure();

            Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("Edge Service Starting.1.");

            // Create new FileSystemWatcher
            FileSystemWatcher watcher = new FileSystemWatcher();

            // Set the Path
            watcher.Path = Module.Utility.Util.ServerUtil.GetServerConfigLocation();

            // Watch for changes in LastAccess and LastWrtwite
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

            // Filter what files ar to be watched
            watcher.Filter = "webedge.exe.config";

            // Set this property for the file change notification to work.
            watcher.EnableRaisingEvents = true;

            // True only when the "EdgeDb" connection string exists and is non-empty. The two
            // branches differ only in the flag passed to RegisterTypesFromAssembly (false here,
            // true below) and in the log text.
            if (this.IsIndependentMode())
            {
                // The container is local. The repositories resolved from it are kept in fields and
                // the container itself is not stored.
                var container = new StructureMap.Container(x => RegisterTypesFromAssembly(x, false));
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("PayrollMais.1.");

                this.eventLoggingRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IEventLoggingRepository>();
                this.settingsRepository = container.GetInstance<Infastructure.Interfaces.Repositories.ISettingsRepository>();
                this.taskRepository= container.GetInstance<Infastructure.Interfaces.Repositories.ITaskRepository>();
                this.userGroupRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IUserGroupRepository>();
                this.userRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IUserRepository>();
                this.customerRepository= container.GetInstance<Infastructure.Interfaces.Repositories.ICustomerRepository>();
                this.deviceRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IDeviceRepository>();
            }
            else
            {
                // Reached when "EdgeDb" is missing or empty. Registration is called with true.
                var container = new StructureMap.Container(x => RegisterTypesFromAssembly(x, true));
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("PayrollMais.2.");

                this.eventLoggingRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IEventLoggingRepository>();
                this.settingsRepository = container.GetInstance<Infastructure.Interfaces.Repositories.ISettingsRepository>();
                this.taskRepository= container.GetInstance<Infastructure.Interfaces.Repositories.ITaskRepository>();
                this.userGroupRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IUserGroupRepository>();
                this.userRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IUserRepository>();
                this.customerRepository= container.GetInstance<Infastructure.Interfaces.Repositories.ICustomerRepository>();
                this.deviceRepository = container.GetInstance<Infastructure.Interfaces.Repositories.IDeviceRepository>();
            }

            this.lastEmailNotifictionAlarmSyncTimes = new List<long>();

            // Must be created before GetNAMProcessorAssemblyPath, which adds plug-in instances to
            // this list.
            this.ApiServices = new List<INCheckPayrollIntegrationAPI>();
            this.GetNAMProcessorAssemblyPath();
                
            // Timers start inside the constructor, so EqTimerElapsed can first fire about 50
            // seconds after construction, whether or not plug-in loading succeeded.
            this.timerEq = new System.Timers.Timer { Interval = 50000 };
            this.timerEq.Elapsed += this.EqTimerElapsed;
            this.timerEq.Start();

            this.timerAr = new System.Timers.Timer { Interval = 59 * 60 * 1000 };
            this.timerAr.Elapsed += this.OnTimedEvent;
            this.timerAr.Start();

            // Runs ProcessReportSchedules once on a thread-pool task, and the constructor returns
            // without waiting for it.
            System.Threading.Tasks.Task.Factory.StartNew(this.ProcessReportSchedules);
        }

        /// <summary>
        /// Public and settable, so the list filled at construction can be replaced from outside.
        /// </summary>
        public IList<INCheckPayrollIntegrationAPI> ApiServices { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetNAMProcessorAssemblyPath()
        {
            try
            {
                // The folder path is BaseDirectory concatenated directly with "NAMMGR". A missing
                // folder, an unloadable DLL, or a GetTypes failure throws out to the outer catch
                // and ends the whole scan. Instances added before the failure stay in ApiServices.
                foreach (string fileOn in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"NAMMGR", "*.dll"))
                {

                    // The filter excludes only interfaces. An abstract class or a type without a
                    // public parameterless constructor makes CreateInstance throw, and the inner
                    // catch logs that type.
                    foreach (var item in System.Reflection.Assembly.LoadFrom(fileOn).GetTypes().Where(x=> typeof(INCheckPayrollIntegrationAPI).IsAssignableFrom(x) && !x.IsInterface))
                    {
                        try
                        {
                            // A failure here is per type: it is logged as "Instance failed" and
                            // the loop moves on to the next type.
                            this.ApiServices.Add((INCheckPayrollIntegrationAPI)Activator.CreateInstance(item));
                            Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                                    .LogInfoMessage("Instance: " + item);
                        }
                        catch(Exception)
                        {
                            Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                                    .LogInfoMessage("Instance failed: " + item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the constructor continues with
                // whatever plug-ins were loaded.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                        .LogInfoMessage("Unable to Load Modules from NAMMGR.");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                        .LogException(ex);
            }
        }

        /// <summary>
        /// Check if the connection string is configured for the database connection
        /// </summary>
        /// <returns>True if the database connection is valid otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsIndependentMode()
        {
            // Stays false for a missing entry, because the indexer then yields null and ToString
            // throws into the empty catch.
            bool isIndependentMode = false;

            try
            {
                // ConnectionStringSettings.ToString returns the connection string, so an entry
                // that is present but empty also gives false.
                if (!string.IsNullOrEmpty(
                    System.Configuration.ConfigurationManager.ConnectionStrings["EdgeDb"].ToString()))
                {
                    isIndependentMode = true;
                }
            }
            catch
            {
            }

            return isIndependentMode;
        }

        /// <summary>
        /// Check if the connection string is configured for the database connection
        /// </summary>
        /// <returns>True if the database connection is valid otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsIndependentModeWeb()
        {
            // Same rule as IsIndependentMode, applied to the "EdgeDbWeb" entry.
            bool isIndependentMode = false;

            try
            {
                if (!string.IsNullOrEmpty(
                    System.Configuration.ConfigurationManager.ConnectionStrings["EdgeDbWeb"].ToString()))
                {
                    isIndependentMode = true;
                }
            }
            catch
            {
            }

            return isIndependentMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadConfig()
        {
            // Defaults before parsing: Standalone mode, empty address and DB location, ports at
            // int.MinValue as "not read", and HTTPS off.
            this.serverConfig = new ServerConfigInfo();
            this.serverConfig.Mode = ExecutionMode.Standalone;
            this.serverConfig.ServerAdress = string.Empty;
            this.serverConfig.DbLocation = string.Empty;
            this.serverConfig.ServerPort = int.MinValue;
            this.serverConfig.WebPort = int.MinValue;
            this.serverConfig.UseHttpsWeb = false;

            try
            {
                // Enum.Parse throws when "ExecutionMode" is missing or unknown; the catch then returns
                // false, and Mode keeps the Independent default set above.
                this.serverConfig.Mode =
                    (ExecutionMode)Enum.Parse(typeof(ExecutionMode), System.Configuration.ConfigurationManager.AppSettings[NCheckConstants.NCHECK_EXECUTIONMODEKEY]);

                // Standalone returns false right after parsing. Address, ports, DB location and
                // HTTPS keep their defaults, so false here does not mean a read error.
                if (this.serverConfig.Mode == ExecutionMode.Standalone)
                {
                    return false;
                }

                // Only Networked reads the service section. Any other parsed mode skips straight
                // to the connection string.
                if (this.serverConfig.Mode == ExecutionMode.Networked)
                {
                    // The "as" cast yields null when the section is missing or of another type.
                    // The foreach then throws, and the catch returns false.
                    var section =
                        System.Configuration.ConfigurationManager.GetSection(NCheckConstants.NCHECKSERVICE_SECTION_KEY) as System.ServiceModel.Configuration.ServicesSection;
                    foreach (
                        System.ServiceModel.Configuration.ServiceElement servicetest in section.Services)
                    {
                        foreach (
                            System.ServiceModel.Configuration.BaseAddressElement baseAddressElement in
                                servicetest.Host.BaseAddresses)
                        {
                            // The admin service's base address supplies host and port, and the web
                            // hosting service's ("/web") the web port, as ServerConfig writes them.
                            if (servicetest.Name.Equals("NCheck.Infastructure.Service.LocalAdministratorService"))
                            {
                                Uri uri = new Uri(baseAddressElement.BaseAddress);
                                this.serverConfig.ServerAdress = uri.Host;
                                this.serverConfig.ServerPort = uri.Port;
                            }
                            else if (baseAddressElement.BaseAddress.EndsWith("/web"))
                            {
                                Uri uri = new Uri(baseAddressElement.BaseAddress);
                                this.serverConfig.WebPort = uri.Port;
                            }
                        }
                    }
                }

                // Only entry [0] of the collection is read, whatever its name.
                var connStrings = System.Configuration.ConfigurationManager.ConnectionStrings;

                if(connStrings.Count > 0)
                {
                    var connString = connStrings[0].ConnectionString;
                    System.Data.Common.DbConnectionStringBuilder connStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
                    connStringBuilder.ConnectionString = connString;

                    // Only the "provider connection string" value is parsed. When that value is
                    // null or empty, DbLocation stays empty.
                    var connProps = connStringBuilder["provider connection string"] as string;
                    if(!string.IsNullOrEmpty(connProps))
                    {
                        // The "provider connection string" value is split on '=' and then on ';' and element [1]
                        // is taken, so a value with no '=' throws IndexOutOfRangeException; the
                        // outer catch logs it and LoadConfig returns false.
                        var ip = connProps.Split(new char[] { '=' })[1].Split(new char[] { ';' })[0];
                        // DbLocation starts empty, so the += leaves just the extracted value.
                        // Example: "data source=dbhost;initial catalog=App" splits on '=' into
                        // "data source", "dbhost;initial catalog", "App". Element [1] is then cut
                        // at ';', leaving "dbhost".
                        this.serverConfig.DbLocation += ip;
                    }
                }

                bool useHttpsWeb;
                // A missing or unparsable "UseHttpsForWeb" value leaves useHttpsWeb false.
                bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["UseHttpsForWeb"], out useHttpsWeb);
                // HTTPS is read only for non-Standalone modes, because Standalone has already
                // returned.
                this.serverConfig.UseHttpsWeb = useHttpsWeb;

                // True means every step finished. Networked with no matching base addresses still
                // returns true, with ports at int.MinValue.
                return true;
            }
            catch(Exception ex)
            {
                // Any exception in the try ends here. Fields assigned before the failure keep
                // their values.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                    .LogError("Failed to Read System.Configuration.");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                    .LogException(ex);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessReportSchedules()
        {
            try
            {
                // Waits 10 seconds on the thread-pool thread before reading schedules.
                Thread.Sleep(10000);

                //call generate report email for each schedule
                var scheds = this.settingsRepository.GetReportSchedules(-1, -1);

                // Only schedules whose SendTime is earlier than local DateTime.Now are processed.
                // This runs once per service start, not on a timer.
                foreach (var schedule in scheds)
                {
                    if (schedule.SendTime < DateTime.Now)
                    {
                        // An exception from one schedule leaves the loop. Later schedules are
                        // skipped, and the outer catch logs it.
                        this.CheckReportSchedules(schedule);
                    }
                }

                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Task Share : Work Sheet Report.");
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Exception in RunTaskSheduler()");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EqTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Each tick starts a new task without waiting for the previous one, so runs that take
            // longer than 50 seconds can overlap.
            System.Threading.Tasks.Task.Factory.StartNew(this.RunEq);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void RunEq()
        {
            // As an async void method, RunEq gives StartNew no task to track. The task started by
            // the timer completes at the first await, and an exception from RunEqAsync is raised
            // on a thread-pool thread instead of being stored in a task.
            await this.RunEqAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDailyReport(ReportSheduleView sched, System.Net.Mail.SmtpClient smptClient,
            ReportExportType reportExportType)
        {
            // Declared outside the try and filled through the out parameters of the date-range
            // adjustment.
            DateTime fromTime = default(DateTime), toTime = default(DateTime);

            try
            {
                var timeFormat = this.GetDayStartsAt("1");

                DateTime from = (DateTime)sched.FromDate;
                DateTime to = (DateTime)sched.ToDate;

                // Widens the schedule's from/to dates according to the day-start setting read just
                // above. The adjusted range is the one used for both queries.
                global::NCheck.Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, timeFormat, out fromTime, out toTime);

                var userWorkSheetDetailsViewData = new List<global::NCheck.Core.Model.ReportUserWorkSheetDetail>();

                // UserId -1 selects the all-users query. Null group or shift ids are sent as -1.
                // The two repository methods take shift, user and group ids in different orders,
                // so keep each call's argument order as written.
                if (sched.UserId != -1)
                {
                    var userWorkSheetDetailsViewDataWrapper = this.eventLoggingRepository.GetDailyWorkSheetReportForUser(1, sched.ShiftId ?? -1, sched.UserId ?? -1, sched.UserGroupId ?? -1, fromTime, toTime, -1, -1);

                    // A null result leaves the row list empty. An empty CSV is still exported and
                    // sent.
                    if (userWorkSheetDetailsViewDataWrapper != null)
                    {
                        foreach (var evts in userWorkSheetDetailsViewDataWrapper)
                        {
                            foreach (var evt in evts.UserWorkSheetDetailsViewCollection)
                            {
                                var reportEvt = this.ConvertUserWorkSheetDetailsView(evt);
                                userWorkSheetDetailsViewData.Add(reportEvt);
                            }
                        }
                    }
                }
                else
                {
                    var userWorkSheetDetailsViewDataWrapper = this.eventLoggingRepository.GetDailyWorkSheetReportForAllUsers(1, sched.UserGroupId ?? -1, sched.ShiftId ?? -1, fromTime, toTime, -1, -1);

                    if (userWorkSheetDetailsViewDataWrapper != null)
                    {
                        foreach (var evts in userWorkSheetDetailsViewDataWrapper)
                        {
                            foreach (var evt in evts.UserWorkSheetDetailsViewCollection)
                            {
                                var reportEvt = this.ConvertUserWorkSheetDetailsView(evt);
                                userWorkSheetDetailsViewData.Add(reportEvt);
                            }
                        }
                    }
                }

                // OrderBy is stable, so rows of the same user keep the order in which the
                // repository returned them.
                userWorkSheetDetailsViewData = userWorkSheetDetailsViewData.OrderBy(x => x.UserId).ToList();


                var fileBytes = (new Module.Utility.Shared.CsvExport<ReportUserWorkSheetDetail>(userWorkSheetDetailsViewData)).ExportToBytes();

                // When the export returns null, nothing is sent or written for this schedule and
                // no error is logged.
                if (fileBytes != null)
                {
                    // The attachment reads from this stream, so Send must happen inside this using
                    // block, before the stream is disposed.
                    using (var fileMem = new MemoryStream(fileBytes))
                    {
                        var fileName = this.getScheduleNameFromType(sched, ReportType.UserWorkSheet);

                        if (reportExportType == ReportExportType.EMail)
                        {
                            global::NCheck.Core.Model.EmailMessage emailMsg = new global::NCheck.Core.Model.EmailMessage();

                            emailMsg.From = this.settingsRepository.GetEmailNotificationFromAddress(1);
                            emailMsg.To = sched.EmailList;
                            emailMsg.Subject = fileName;

                            // The To list is supplied to the constructor with commas turned into
                            // semicolons and is also added entry by entry below. Example: "a,b"
                            // gives two entries from the split.
                            var mail = new System.Net.Mail.MailMessage(emailMsg.From
                                  , emailMsg.To.Replace(",", ";"))
                            {
                                Subject = emailMsg.Subject,
                                Priority = System.Net.Mail.MailPriority.High,
                                Body = emailMsg.Message
                            };

                            // RemoveEmptyEntries skips blanks from trailing or doubled commas.
                            foreach (var x in emailMsg.To.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries))
                            {
                                mail.To.Add(x);
                            }

                            // The stream holds CSV bytes from the export; the content type and the
                            // ".csv" file name below label the same bytes.
                            var data = new System.Net.Mail.Attachment(fileMem,
                                            new System.Net.Mime.ContentType("text/csv"));
                            data.Name = fileName;
                            data.ContentDisposition.FileName = string.Format("{0}.csv", fileName);
                            mail.Attachments.Add(data);

                            // The SmtpClient belongs to the caller and is not disposed here.
                            smptClient.Send(mail);
                        }
                        else if (reportExportType == ReportExportType.LocalFolder)
                        {
                            // The export path from the schedule is used as a folder. The file is
                            // named "<schedule name>.csv".
                            string pathFileName = System.IO.Path.Combine(sched.ExportPath,
                                string.Format("{0}.csv", fileName));
                            this.RouteEmailToFile(pathFileName, fileMem);
                        }
                        else if (reportExportType == ReportExportType.Ftp)
                        {
                            //save to temp
                            var tempFile = string.Concat(System.IO.Path.Combine(
                                System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), Module.Utility.ConfigurationMetaData.TempFolderLocation), Module.Utility.ConfigurationMetaData.ServerTempFolderLocation),
                               "TIMEWORKREPORT", fileName, ".csv");
                            
                            // The temp path is string.Concat, not Path.Combine: "TIMEWORKREPORT",
                            // the report name and ".csv" are appended directly to the combined
                            // temp folder path.
                            this.CreateLocalFolderStructure(tempFile);
                            this.RouteEmailToFile(tempFile, fileMem);
                            //save to ftp
                            this.UploadFileToServer(sched.FtpUserName, sched.FtpPassword, sched.ExportPath, string.Format("{0}.csv", fileName), tempFile);

                            this.CreateLocalFolderStructure(tempFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one failed report does not stop the caller.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                    .LogError("Exception in ProcessDailyReport().....");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<List<KeyValuePair<string, string>>> ConvertEventCollectionToKeyValuePair(IList<global::NCheck.Core.Model.Custom.EventLogView> events)
        {
            IList<List<KeyValuePair<string, string>>> collection = new List<List<KeyValuePair<string, string>>>();

            // Properties come from the declared EventLogView type, so members that exist only on
            // derived types are not included.
            var propLog = typeof(global::NCheck.Core.Model.Custom.EventLogView);

            foreach (var eve in events)
            {
                var evtLst = new List<KeyValuePair<string, string>>();
                try
                {
                    // A failed device lookup is ignored. The event then has no AccessPoint entry
                    // at all.
                    var dev = this.deviceRepository.GetDevice(eve.DeviceId);

                    if (dev != null)
                    {
                        // When a device is found, its description is the first pair in the list.
                        var kv = new KeyValuePair<string, string>("AccessPoint", dev.Description);
                        evtLst.Add(kv);
                    }
                }
                catch
                {
                    //ignore
                }

                // GetProperties does not guarantee any order, so consumers should look pairs up by
                // key, not by position. Getter exceptions here are not caught and end the whole
                // conversion.
                foreach (var propI in propLog.GetProperties())
                {
                    var key = propI.Name;
                    var val = propI.GetValue(eve, null);

                    // Null property values become an empty string. Other values use ToString, so
                    // dates and numbers follow the current culture.
                    var kvData = new KeyValuePair<string, string>(key, val == null ? string.Empty : val.ToString());

                    // Any property named AccessPoint, in any casing, is dropped, so the device
                    // description is the only AccessPoint pair.
                    if (!kvData.Key.Equals("AccessPoint", StringComparison.InvariantCultureIgnoreCase))
                    {
                        evtLst.Add(kvData);
                    }
                }

                collection.Add(evtLst);
            }

            // Holds one pair list per input event, in input order. An empty input gives an empty
            // collection.
            return collection;
        }


    }
}
