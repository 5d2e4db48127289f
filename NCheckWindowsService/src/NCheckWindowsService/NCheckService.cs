/*
 * Runs as a Windows service that, on start, hands a startup state machine to a background worker
 * and arms a 30-second timer that drives scheduled database backups. The worker first reads,
 * repairs and re-protects the service config file, opens a named-pipe server-status host and its
 * proxy, then steps a StatusEnum through licensing, database check, upgrade or template rebuild,
 * certificate setup and the local WCF hosts, publishing every status it reaches through the proxy.
 * The static host fields are shared between startup and OnStop, which cancels the worker, closes
 * the hosts and releases the license server. A watcher on the config file restarts the service
 * through the service controller when that file is changed, created or deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ay7O9inG7IlcTm0CLJ;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using BeaconLib;
using NCheck.Infastructure.Proxies;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Infastructure.Service;
using NCheck.Infastructure.Util;
using NetshSetup;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;
using Neurotec.IO;
using Resources;
using ServiceUtil;
using TalreRel.Infastructure.Service;
using Task = System.Threading.Tasks.Task;
using CoreIdentificationRecord = NCheck.Core.Model.IdentificationRecord;
using EfIdentificationRecord = NCheck.Infastructure.Repositories.Ef.SQLite.IdentificationRecord;

namespace NCheckWindowsService
{
    /// <summary>
    /// Service entry type; instance fields hold the values read from config during startup and the
    /// backup bookkeeping, while the hosts, the status proxy and the beacon are static so the
    /// restart helpers and OnStop reach the same objects.
    /// </summary>
    public class NCheckService : ServiceBase
    {
        /// <summary>
        /// WCF host for LocalAdministratorService, opened in StartLocalServices with its address
        /// taken from the config file and closed in StopLocalServices.
        /// </summary>
        private static ServiceHost localAdministratorHost;
        private static ServiceHost additionalHostA;
        /// <summary>
        /// Named-pipe host for the status service; it is opened before the startup loop so the
        /// proxy can publish every status step.
        /// </summary>
        private static ServiceHost serverStatusHost;
        private static ServiceHost additionalHostB;
        private static ServiceHost additionalHostC;
        private static ServiceHost localWebHostingHost;
        /// <summary>
        /// Fires every 30 seconds once OnStart runs; OnTimedEvent decides on each tick whether a
        /// backup is due.
        /// </summary>
        private readonly System.Timers.Timer backupTimer;
        private readonly string coreVersion;
        /// <summary>
        /// Channel through which the startup loop publishes its current StatusEnum and through
        /// which the default database is created and connected.
        /// </summary>
        private static ServerStatusHostProxy serverStatusProxy;
        /// <summary>
        /// Static, so once the HTTPS binding has been configured, later EnsureCertificate calls in
        /// the same process only log and skip the store and binding work.
        /// </summary>
        private static bool certificateSetupPending = true;
        /// <summary>
        /// Refilled by ServerConfig.GetDbBackupSettings on each tick and read later by the backup
        /// worker thread, so a tick may replace it while a backup runs.
        /// </summary>
        private BackupSettings backupSettings;
        /// <summary>
        /// Set when a backup worker is started, not when it finishes; compared down to the minute
        /// to stop a second start in the same minute.
        /// </summary>
        private DateTime lastBackupTime;
        private BackgroundWorker startupWorker;
        /// <summary>
        /// Together with lastCheckedMinute, remembers the last minute evaluated; -1 guarantees the
        /// first tick is evaluated.
        /// </summary>
        private int lastCheckedHour;
        private int lastCheckedMinute;
        private BackgroundWorker backupWorker;
        /// <summary>
        /// The fields from here to wcfPort are filled by ImportConstantsFromExecutableConfig
        /// through out parameters at the start of BackgroundDoWork.
        /// </summary>
        private ExecutionMode executionMode;
        private string syncServerAddress;
        /// <summary>
        /// int.MinValue means not yet read; the importer sets int.MaxValue before parsing, and only
        /// a LocalAdministratorService base address in networked mode replaces it with a real port.
        /// </summary>
        private int syncServerPort;
        /// <summary>
        /// Port of the base address ending in the pipe host suffix; used as the format argument for
        /// the command lines built in MonitorClusterConnection.
        /// </summary>
        private int wcfPort;
        private bool utilizeSsl;
        private string localDbConnStr;
        /// <summary>
        /// True only when LoadImagePath found a matching entry in ImagePath.txt; StartLocalServices
        /// then forwards imagePath to the administrator service.
        /// </summary>
        private bool hasImagePath;
        private string imagePath;
        /// <summary>
        /// UDP beacon announcing syncServerPort in networked mode; stopped together with the hosts.
        /// </summary>
        private static Beacon localAdminBeacon;

        /// <summary>
        /// Sets sentinel values before anything can fail, so the object is usable even if the
        /// logging setup below throws, because the catch swallows every exception.
        /// </summary>
        public NCheckService()
        {
            backupTimer = new System.Timers.Timer();
            lastBackupTime = DateTime.MinValue;
            lastCheckedHour = -1;
            lastCheckedMinute = -1;
            syncServerAddress = string.Empty;
            syncServerPort = int.MinValue;
            wcfPort = int.MinValue;
            localDbConnStr = string.Empty;
            imagePath = string.Empty;

            try
            {
                LocaleHelper.InitializeCultures();

                // ServiceName must match the class name because StopOwnService and StartOwnService
                // look the installed service up by typeof(NCheckService).Name.
                ServiceName = typeof(NCheckService).Name;
                SetServiceName();
                coreVersion = CoreVersion.GetVersion().ToString();

                //Writing system data in log for debugging purposes
                {
                    // Hardware details are gathered on a pool thread so slow WMI queries do not
                    // delay service construction; any failure is logged inside the task and never
                    // reaches the constructor.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            const string queryString = "SELECT * FROM Win32_Processor";
                            var oquery = new ManagementObjectSearcher(queryString);
                            // One set of log lines per processor object that WMI reports, so a
                            // machine with two sockets logs two blocks; each property is logged
                            // only when it is present.
                            foreach (ManagementObject mo in oquery.Get())
                            {
                                if (mo["Name"] != null)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"CPU  name : {mo["Name"]}");
                                }

                                if (mo["MaxClockSpeed"] != null)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"CPU clock speed : {mo["MaxClockSpeed"]}");
                                }

                                if (mo["Architecture"] != null)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"CPU Architecture : {mo["Architecture"]}");
                                }

                                if (mo["NumberOfLogicalProcessors"] != null)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"CPU NoOfProcessors : {mo["NumberOfLogicalProcessors"]}");
                                }
                            }

                            // Sums the Capacity of every installed memory module; two modules of
                            // 8589934592 bytes log 17179869184. A module with no Capacity value
                            // makes the parse throw and skips the disk lines that follow.
                            long memory = 0;
                            var osQuery = new ObjectQuery("SELECT * FROM Win32_PhysicalMemory");
                            var searcher = new ManagementObjectSearcher(osQuery);
                            foreach (var result in searcher.Get())
                            {
                                memory += long.Parse(result["Capacity"].ToString());
                            }

                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"RAM Size in Bytes : {memory}");

                            var oReturn = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
                            // One free-space line per logical disk; a drive that reports no value
                            // logs an empty number.
                            foreach (ManagementObject result in oReturn.Get())
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Free Space in Disk in Bytes: {result["freespace"]}");
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError("Encountered an exception in System data ops");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                    });
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(44));
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(" ================================");
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"NCheckWindowsService core version : {coreVersion}");
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Process entry point; ServiceBase.Run blocks while the service control manager drives
        /// OnStart and OnStop.
        /// </summary>
        public static void Main()
        {
            Run(new NCheckService());
        }

        /// <summary>
        /// Startup work runs on a BackgroundWorker so OnStart returns quickly to the service
        /// control manager; if a previous worker is still running the call only logs and returns.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            //Start WCF host
            if (startupWorker != null && startupWorker.IsBusy)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Service start background is already busy.");
                return;
            }

            startupWorker = new BackgroundWorker();
            // BackgroundDoWork uses startupWorker.CancellationPending, so the field must be
            // assigned before RunWorkerAsync starts it.
            startupWorker.DoWork += BackgroundDoWork;
            startupWorker.WorkerSupportsCancellation = true;
            startupWorker.RunWorkerCompleted += BackgroundRunWorkerCompleted;
            startupWorker.RunWorkerAsync();

            // A 30-second interval gives every wall-clock minute at least one tick, which
            // OnTimedEvent needs because it matches the scheduled time to the minute.
            backupTimer.Interval = 1000 * 30;

            backupTimer.AutoReset = true;
            backupTimer.Elapsed += OnTimedEvent;
            backupTimer.Start();
        }

        /// <summary>
        /// Runs on a timer pool thread and decides whether this tick starts a backup; exceptions
        /// are logged so the timer keeps firing.
        /// </summary>
        private void OnTimedEvent(object o, ElapsedEventArgs x)
        {
            try
            {
                // The settings are re-read on every tick, so changes to the schedule take effect
                // without a restart; if they cannot be read the tick does nothing.
                if (ServerConfig.GetDbBackupSettings(ref backupSettings))
                {
                    if (backupSettings.BackupEnabled)
                    {
                        // Only the first tick in a given minute goes on; with 30-second ticks the
                        // second tick of the same minute stops here.
                        if (!(lastCheckedHour == DateTime.Now.Hour && lastCheckedMinute == DateTime.Now.Minute))
                        {
                            var currentTime = DateTime.Now;

                            lastCheckedHour = currentTime.Hour;
                            lastCheckedMinute = currentTime.Minute;

                            // Day is compared with DayOfWeek, where Sunday is 0 and Saturday is 6;
                            // a Day of 7 matches every day.
                            if ((int)currentTime.DayOfWeek == backupSettings.Day || backupSettings.Day == 7)
                            {
                                // TimeInSeconds is read as a time of day; 9000 seconds gives Hours
                                // 2 and Minutes 30, so the backup starts in the first tick during
                                // 02:30.
                                var dbBackupTime = TimeSpan.FromSeconds(backupSettings.TimeInSeconds);

                                if (dbBackupTime.Hours == currentTime.Hour && dbBackupTime.Minutes == currentTime.Minute)
                                {
                                    // Skips the start when the previous backup worker is still
                                    // busy or a backup was already started in the same month, day,
                                    // hour and minute.
                                    if (!((backupWorker != null && backupWorker.IsBusy) || (
                                        lastBackupTime.Month == DateTime.Now.Month && lastBackupTime.Day == DateTime.Now.Day
                                        && lastBackupTime.Hour == DateTime.Now.Hour && lastBackupTime.Minute == DateTime.Now.Minute)))
                                    {
                                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Starting scheduled backup operation...");
                                        backupWorker = new BackgroundWorker();
                                        backupWorker.DoWork += BackupDatabaseDoWork;
                                        backupWorker.WorkerSupportsCancellation = true;
                                        backupWorker.RunWorkerCompleted += BackupDatabaseRunWorkerCompleted;
                                        backupWorker.RunWorkerAsync();

                                        // Recorded when the worker is started, so a long backup
                                        // still blocks a repeat in this minute through the IsBusy
                                        // check rather than this time.
                                        lastBackupTime = DateTime.Now;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while trying to backup database");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        private void BackupDatabaseRunWorkerCompleted(object o, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the backup worker thread and reads the shared backupSettings field at the moment
        /// it starts.
        /// </summary>
        private void BackupDatabaseDoWork(object o, DoWorkEventArgs e)
        {
            DoBackup(backupSettings);
        }

        /// <summary>
        /// Copies the database into a freshly created file, either straight into BackupPath or into
        /// a temp file that is uploaded by FTP and then deleted; every error is logged and not
        /// rethrown.
        /// </summary>
        private void DoBackup(BackupSettings settings)
        {
            try
            {
                // Uses the first configured connection string and extracts its embedded provider
                // connection string, then parses that again so its keys can be read.
                DbConnectionStringBuilder defaultConn = new DbConnectionStringBuilder
                {
                    ConnectionString = GetProviderConnectionString(ConfigurationManager.ConnectionStrings[0].ConnectionString)
                };

                // The source given to LocalBackup is the whole provider connection string, not a
                // bare file path.
                var sourcePath = defaultConn.ConnectionString;
                // A connection string without a Password key gives an empty password, which is
                // used for both the new file and the copy.
                var password = defaultConn.ContainsKey("Password") ? defaultConn["Password"] as string : string.Empty;

                // Date and time parts are joined without padding, so month 3 contributes 3 rather
                // than 03 and the name length varies.
                string backupFileName =
                    $"{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.db";

                string backupName = $"DB_{backupFileName}";
                if (settings.BackupToFtp)
                {
                    // The temp copy lives under the common application data folder, in the server
                    // temp folder below the configured temp folder.
                    string destinationPath = Path.Combine(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation),
                        ConfigurationMetaData.ServerTempFolderLocation, backupName);

                    // Removes a leftover file of the same name so CreateNewDatabase starts from an
                    // empty file.
                    DeleteFile(destinationPath);

                    // BackUp in Local First
                    DataBaseManager.CreateNewDatabase(destinationPath, password, string.Empty);

                    DataBaseManager.LocalBackup(sourcePath, destinationPath, password);

                    // BackUp in Remote
                    UploadFtpFile(settings, destinationPath, backupName);

                    // Delete Temp Data after backup
                    DeleteFile(destinationPath);
                }
                else
                {
                    // In the local case BackupPath is treated as a directory and the file stays
                    // there after the copy.
                    string destinationPath = Path.Combine(settings.BackupPath, backupName);

                    DeleteFile(destinationPath);

                    // BackUp in Local
                    DataBaseManager.CreateNewDatabase(destinationPath, password, string.Empty);
                    DataBaseManager.LocalBackup(sourcePath, destinationPath, password);
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Backup task was ended, at {DateTime.Now}.");
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error occured while taking database back up.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        /// <summary>
        /// Returns the value of the Provider Connection String key of an entity-style connection
        /// string, or an empty string when the key is missing or the text cannot be parsed.
        /// </summary>
        private string GetProviderConnectionString(string tempConnString)
        {
            var dbConnString = string.Empty;
            try
            {
                var connstr = new DbConnectionStringBuilder { ConnectionString = tempConnString };

                if (connstr.ContainsKey("Provider Connection String"))
                {
                    dbConnString = connstr["Provider Connection String"] as string;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while getting db provider connection string");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            return dbConnString;
        }

        /// <summary>
        /// Deletes the file when it exists; failures such as a locked file are logged and the
        /// caller continues.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    var fi = new FileInfo(path);
                    fi.Delete();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while getting db provider connection string");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Uploads the local file to BackupPath joined with a slash and the file name; errors are
        /// logged and swallowed, so DoBackup still deletes its temp copy afterwards.
        /// </summary>
        private void UploadFtpFile(BackupSettings settings, string filePath, string fileName)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Username and Password are Unicode-normalized before use; a null value throws
                    // here and is caught below.
                    client.Credentials = new NetworkCredential(settings.Username.Normalize(), settings.Password.Normalize());
                    client.UploadFile(settings.BackupPath + @"/" + fileName,
                        WebRequestMethods.Ftp.UploadFile, filePath);
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while uploading ftp file");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }


        private void BackgroundRunWorkerCompleted(object o, RunWorkerCompletedEventArgs x)
        {
        }

        /// <summary>
        /// Runs the whole startup on the worker thread: config import, config watcher, status host,
        /// then the status-driven loop until Done or a stopping status.
        /// </summary>
        private void BackgroundDoWork(object o, DoWorkEventArgs x)
        {
            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Trying to connect to database...");

            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Checking database connection...");

            StatusEnum status = StatusEnum.NotDefined;

            try
            {
                // A failed import does not end the method here; it sets a status that the loop
                // below turns into an immediate stop of the loop.
                if (!ImportConstantsFromExecutableConfig(out executionMode, out syncServerAddress, out syncServerPort, out localDbConnStr, out utilizeSsl, out wcfPort))
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Unable to read from App.Config file.");
                    status = StatusEnum.ImportConstantsFromConfigFileFailed;
                }

                //Monitor config folder for changes.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(1674));

                // Watches only the service config file in the server config folder; write, name
                // and access changes all raise events that lead to OnChanged.
                var watcher = new FileSystemWatcher
                {
                    Path = ServerUtil.GetServerConfigLocation(),
                    NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName,
                    Filter = AppConfigName
                };
                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnChanged;

                watcher.EnableRaisingEvents = true;

                // In Standalone mode GetServiceHost builds a named-pipe address, so the interface
                // name serves as the address argument and port 80 is not used in that branch.
                serverStatusHost = GetServiceHost<IServerStatusService, ServerStatusService>(ExecutionMode.Standalone, typeof(IServerStatusService).Name, 80, false, false);

                serverStatusProxy = new ServerStatusHostProxy(typeof(IServerStatusService).Name, 80, ExecutionMode.Standalone);
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Oops! Unable to start ServerStatus host, or unable to hook on to server.. Please check logs");
                NLogger.GetLogger(ModuleName.Service).LogException(e);

                //No point in letting it continue. Kill the service. And let user check it out and bring it up once the issue is solved.
                Stop();
                return;
            }


            // Each pass runs the handler for the current status, which writes the next status
            // through its out parameter; a typical run goes NotDefined, LicenseObtained,
            // DbConnected, NetworkConfigured, ServerUp, Done.
            bool checkStatus = true;
            while (status != StatusEnum.Done && checkStatus)
            {
                // Cancellation from OnStop is seen only between steps, so a step already running
                // finishes first.
                if (startupWorker.CancellationPending)
                {
                    return;
                }

                try
                {
                    switch (status)
                    {
                        case StatusEnum.NotDefined:
                            //Evaluate important status variables to that of the constants.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Evaluation and resetting app status...");
                            string timeRemaining = string.Empty;

                            // The trial lookup only adds a log line; licensing below decides how
                            // the loop continues.
                            if (LicenseUtil.IsTrial())
                            {
                                LicenseUtil.GetTrialTime(out timeRemaining);
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Trial time remaining {timeRemaining}");
                            }

                            ObtainLicenses(out status);
                            break;

                        // Without a license the service stops itself, and this return skips
                        // publishing the status.
                        case StatusEnum.LicenseNotObtained:
                            Stop();
                            return;
                        case StatusEnum.LicenseObtained:
                            // An empty connection string means no database was configured, so a
                            // default database is created through the status service and the
                            // connection string is read again.
                            if (string.IsNullOrEmpty(localDbConnStr))
                            {
                                CreateDefaultDatabase();
                                localDbConnStr = ServerConfig.GetConnectionString();

                            }
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Checking database status...");
                            IsConnectedToDatabase(localDbConnStr, out status);
                            break;

                        // Upgrading is published first so clients see it during the upgrade;
                        // UpdateDatabase then yields DbConnected, UpdateFailed or an error status.
                        case StatusEnum.UpgradeRequired:
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Upgrade");
                                var updatingStatus = new ServerStatus
                                {
                                    StatusFlag = StatusEnum.Upgrading,
                                };
                                serverStatusProxy.SetServerStatus(updatingStatus);
                                UpdateDatabase(localDbConnStr, out status);
                            }
                            break;

                        // Reached when the upgrader still reports an upgrade is needed;
                        // InitializeDatabase regenerates face templates and sets DbConnected even
                        // when it fails, so startup continues.
                        case StatusEnum.UpdateFailed:
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2046));
                                var initializingStatus = new ServerStatus
                                {
                                    StatusFlag = StatusEnum.Upgrading,
                                };
                                serverStatusProxy.SetServerStatus(initializingStatus);

                                InitializeDatabase(out status);
                            }
                            break;

                        // This and the cases below end the loop after their status is published
                        // once more at the end of the pass.
                        case StatusEnum.DbError:
                            checkStatus = false;
                            break;

                        case StatusEnum.NoDatabase:
                            checkStatus = false;
                            break;

                        case StatusEnum.ConfigurationNotLoaded:
                            checkStatus = false;
                            break;

                        case StatusEnum.OtherDataSourceErrors:
                            checkStatus = false;
                            break;

                        case StatusEnum.ImportConstantsFromConfigFileFailed:
                            checkStatus = false;
                            break;

                        // Despite the name, this step refreshes the config sections and, in
                        // networked mode, sets up the certificate, then moves on to
                        // NetworkConfigured.
                        case StatusEnum.DbConnected:
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Biometric sync running");
                            SyncBioMetrics(executionMode, syncServerAddress, syncServerPort, out status);

                            break;

                        case StatusEnum.SverviceStartUndefinedException:
                            checkStatus = false;
                            break;

                        case StatusEnum.NetworkConfigured:
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("StartLocalServices started");
                            StartLocalServices(executionMode, out status);
                            break;

                        // Opens the last host and returns Done, which ends the loop after that
                        // status is published.
                        case StatusEnum.ServerUp:
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("MonitorClusterConnection started");
                            MonitorClusterConnection(executionMode, out status);
                            break;
                    }
                }
                catch (AddressAlreadyInUseException ex)
                {
                    checkStatus = false;

                    if (status == StatusEnum.ServerUp)
                    {
                        status = StatusEnum.ServerAddressAlreadyInUse;
                    }
                    else
                    {
                        status = StatusEnum.ServerAddressAlreadyInUse;
                    }

                    NLogger.GetLogger(ModuleName.Service).LogWarningMessage("Failed to start local services, address in use. Please check. ");
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
                catch (UriFormatException)
                {
                    checkStatus = false;
                    if (status == StatusEnum.ServerUp)
                    {
                        status = StatusEnum.ServerInvalidPortOrHostName;
                    }
                    else
                    {
                        status = StatusEnum.ServerInvalidPortOrHostName;
                    }

                    NLogger.GetLogger(ModuleName.Service).LogWarningMessage("Failed to start local services, incorrect uri for endpoint. Please check. ");
                }
                catch (AddressAccessDeniedException)
                {
                    checkStatus = false;
                    if (status == StatusEnum.ServerUp)
                    {
                        status = StatusEnum.ServerAdderssAccessDenied;
                    }
                    else
                    {
                        status = StatusEnum.ServerAdderssAccessDenied;
                    }

                    NLogger.GetLogger(ModuleName.Service).LogWarningMessage("Failed to start local services, incorrect uri for endpoint. Please check. ");
                }
                catch (Exception ex)
                {
                    checkStatus = false;
                    status = StatusEnum.SverviceStartUndefinedException;
                    NLogger.GetLogger(ModuleName.Service).LogWarningMessage("Failed to start local services, please check. ");
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }

                // Published after every pass, terminal ones included, so the status service always
                // holds the latest step.
                var serverStatus = new ServerStatus { StatusFlag = status };
                serverStatusProxy.SetServerStatus(serverStatus);
            }
        }

        /// <summary>
        /// True when the named connection string exists and is not empty; a missing entry makes the
        /// indexer return null, ToString throws, and the catch yields false.
        /// </summary>
        private bool IsUsingSqlServer()
        {
            bool usingSqlServer = false;
            try
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[StringDecoder.YJeXPu2Idf(2450)].ToString()))
                {
                    usingSqlServer = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return usingSqlServer;
        }

        private bool IsUsingSqlLite()
        {
            bool usingSqlLite = false;
            try
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[StringDecoder.YJeXPu2Idf(2502)].ToString()))
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2546));
                    usingSqlLite = true;
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2648));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return usingSqlLite;
        }

        /// <summary>
        /// Creates a database at the default path through the status proxy and then connects to it;
        /// failures are only logged, and the caller re-reads the connection string either way.
        /// </summary>
        private void CreateDefaultDatabase()
        {
            try
            {
                string databasePath = ServerUtil.GetDefaultDatabasePath();
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2758) + databasePath);

                if (serverStatusProxy.CreateNewDatabase(databasePath, string.Empty, string.Empty) == DatabaseConnectionStatus.CanConnect)
                {
                    if (serverStatusProxy.ConnectDb(databasePath, string.Empty, false, string.Empty, string.Empty) != DatabaseConnectionStatus.CanConnect)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2870));
                    }
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(2942));
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Every change, creation or deletion of the config file triggers a full restart of the
        /// service so the new settings are loaded.
        /// </summary>
        private void OnChanged(object o, FileSystemEventArgs x)
        {
            try
            {
                if (!ExecuteService(ExecutionFlag.RestartService, false, false))
                {
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(StringDecoder.YJeXPu2Idf(3010));
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Starts the restart on its own thread and returns true at once, without waiting for the
        /// service to stop or start.
        /// </summary>
        public static bool ExecuteService(ExecutionFlag flag, bool resetLicensing, bool waitForService = true)
        {
            Thread restartThread = new Thread(RestartOwnService);
            restartThread.Start();
            return true;
        }

        /// <summary>
        /// Stop is only requested; the fixed two-second pause gives the service time to stop before
        /// Start, and ServiceController.Start throws if it is still running, which is logged.
        /// </summary>
        private static void RestartOwnService()
        {
            StopOwnService();
            Thread.Sleep(2000);
            StartOwnService();
        }

        private static void StopOwnService()
        {
            try
            {
                // Finds the installed service whose name equals the class name, matching the
                // ServiceName set in the constructor.
                ServiceController service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(typeof(NCheckService).Name));
                if (service != null)
                {
                    service.Stop();
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(3106));
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        private static void StartOwnService()
        {
            try
            {
                ServiceController service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(typeof(NCheckService).Name));
                if (service != null)
                {
                    service.Start();
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(3106));
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Rebuilds face templates from stored images: every face record with an image is
        /// re-enrolled and its IdentificationValue replaced; per-record failures are logged and
        /// skipped, and the status stays DbConnected in every case.
        /// </summary>
        private static void InitializeDatabase(out StatusEnum status)
        {
            status = StatusEnum.DbConnected;
            try
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(3186));

                // No device manager is needed because templates are made from stored images; Large
                // templates are requested for faces.
                var biometricClient = new NBiometricClient { UseDeviceManager = false };
                biometricClient.FacesTemplateSize = NTemplateSize.Large;

                using (var context = new NCheckDbContext())
                {
                    // With change detection off, the updated entity must be marked Modified
                    // explicitly below for SaveChanges to write it.
                    context.Configuration.AutoDetectChangesEnabled = false;

                    // Only the ids are loaded first so all images are not held in memory at once;
                    // each entity with its image is fetched inside the loop.
                    List<CoreIdentificationRecord> records = context.IdentificationRecords
                        .Where(r => r.IdentificationType == (long)IdentificationType.Face && r.Image != null)
                        .Select(r => new CoreIdentificationRecord { Id = r.IdentificationRecordId })
                        .ToList();

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(StringDecoder.YJeXPu2Idf(3238), records.Count()));

                    foreach (var record in records)
                    {
                        try
                        {
                            // First throws if the record no longer exists, which the per-record
                            // catch logs with the id.
                            EfIdentificationRecord entity = context.IdentificationRecords.First(r => r.IdentificationRecordId == record.Id);

                            using (NImage image = NImage.FromMemory(entity.Image))
                            {
                                var subject = new NSubject();
                                var face = new NFace();
                                face.Image = image;
                                subject.Faces.Add(face);

                                NBiometricTask task = biometricClient.CreateTask(NBiometricOperations.CreateTemplate, subject);
                                biometricClient.PerformTask(task);

                                // A failed extraction leaves the stored template unchanged and
                                // logs nothing for that record.
                                if (task.Status == NBiometricStatus.Ok)
                                {
                                    using (task.Subjects[0].Faces[0].GetImage(false))
                                    {
                                        // Saves the first template record of the first detected
                                        // object on the first face, the one face added above.
                                        using (NBuffer buffer = task.Subjects[0].Faces[0].Objects[0].Template.Records[0].Save())
                                        {
                                            byte[] template = buffer.ToArray();
                                            entity.IdentificationValue = template;
                                            context.IdentificationRecords.Attach(entity);
                                            context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
                                            // Saving per record keeps finished templates even if a
                                            // later record fails.
                                            context.SaveChanges();

                                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(StringDecoder.YJeXPu2Idf(3300), entity.IdentificationRecordId));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            long recordId = record != null ? record.Id : -1L;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(StringDecoder.YJeXPu2Idf(3424), recordId));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(3524));
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        /// <summary>
        /// Makes sure the config file exists and is readable, rewriting protected sections once per
        /// state of the Upgrade app setting; returns false only when an unexpected error escapes.
        /// </summary>
        private bool PrepareConfigFile()
        {
            bool success = true;
            try
            {
                var filePath = Path.Combine(ServerUtil.GetServerConfigLocation(), ConfigName);

                // A missing file is recreated from the embedded resource and the method returns
                // early, so LoadImagePath does not run on that start.
                if (!File.Exists(filePath))
                {
                    RecreateConfigFile(filePath, null);
                    return true;
                }

                try
                {
                    var configMap = new ExeConfigurationFileMap { ExeConfigFilename = filePath };
                    var config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                    // The Upgrade setting acts as a stage marker: missing leads to the connection
                    // strings being replaced and Upgrade set to True; True or False leads to the
                    // enc section being replaced and Upgrade set to NO; any other value leaves the
                    // file unchanged.
                    var setting = config.AppSettings.Settings["Upgrade"];

                    if (setting == null)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("There is no need to protect the connection string");

                        ConfigurationSection conn = config.GetSection("connectionStrings");

                        // The connection strings are only replaced when the section is already
                        // protected; otherwise the file is left as is and Upgrade is not added.
                        if (conn != null && conn.SectionInformation.IsProtected)
                        {
                            string connStr = StringDecoder.YJeXPu2Idf(3706);
                            conn.SectionInformation.UnprotectSection();
                            conn.SectionInformation.SetRawXml(connStr);
                            // The replaced XML is protected again with the same provider before
                            // saving, and ForceSave makes sure the section is written.
                            conn.SectionInformation.ProtectSection(ProtectedProviderName);
                            conn.SectionInformation.ForceSave = true;

                            config.AppSettings.Settings.Add("Upgrade", "True");

                            config.Save(ConfigurationSaveMode.Modified);
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Unprotected databse connection section");
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Config file is not valid to read connection strings from.");
                        }
                    }
                    else if (setting.Value == "False" || setting.Value == "True")
                    {
                        string ConfigContent =
Resources2.GetEncDataSectionXml();

                        // Throws when the enc group is missing, which the outer catch turns into a
                        // false return.
                        ConfigurationSection conn = config.GetSectionGroup("enc").Sections["encDataSection"];
                        if (conn != null)
                        {
                            if (conn.SectionInformation.IsProtected)
                            {
                                conn.SectionInformation.UnprotectSection();
                            }
                            conn.SectionInformation.SetRawXml(ConfigContent);
                            conn.SectionInformation.ProtectSection(ProtectedProviderName);
                            conn.SectionInformation.ForceSave = true;

                            config.AppSettings.Settings.Remove("Upgrade");
                            config.AppSettings.Settings.Add("Upgrade", "NO");

                            config.Save(ConfigurationSaveMode.Modified);
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Unprotected databse connection section");
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Config file is not valid to read connection strings from.");
                        }
                    }
                }
                catch (ConfigurationErrorsException exx)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Attempt to correct config error by recreate the file");
                    NLogger.GetLogger(ModuleName.Service).LogException(exx);
                    File.Delete(filePath);

                    RecreateConfigFile(filePath, null);

                    return true;
                }

                LoadImagePath();
            }
            catch (Exception exception)
            {
                success = false;

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Unable to protect service connection strings.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }

            return success;
        }

        /// <summary>
        /// Reads ImagePath.txt from the config folder, one name-dash-path entry per line; the last
        /// line whose name matches sets hasImagePath and imagePath.
        /// </summary>
        private void LoadImagePath()
        {
            try
            {
                var imagePathConfig = Path.Combine(ServerUtil.GetServerConfigLocation(), "ImagePath.txt");

                if (File.Exists(imagePathConfig))
                {
                    using (StreamReader sr = new StreamReader(imagePathConfig))
                    {
                        string line = sr.ReadLine();
                        while (line != null)
                        {
                            // Only the text between the first and second dash is kept, so the path
                            // must not contain a dash; a matching line without a dash throws and
                            // is logged as a failed load.
                            string[] dirs = line.Split('-');
                            var name = dirs[0];
                            if (name == StringDecoder.YJeXPu2Idf(5692))
                            {
                                hasImagePath = true;
                                imagePath = dirs[1].Trim();
                            }
                            line = sr.ReadLine();
                        }
                    }

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Load Image Path Data successfully");
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Load Image Path Data fail");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }



        /// <summary>
        /// Writes the embedded default config to filePath in 1024-byte chunks, protects its
        /// sections and grants Everyone modify rights on the config folder.
        /// </summary>
        private void RecreateConfigFile(string filePath, ConnectionStringSettingsCollection defaultConn)
        {

            System.IO.Stream inputStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ConfigFileMain);
            // CreateNew throws when the file exists, so callers check for or delete the file
            // first.
            FileStream writeStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite);
            byte[] buffer = new byte[1024];
            int read_count;

            // Read and write the file
            do
            {
                read_count = inputStream.Read(buffer, 0, 1024);
                if (read_count > 0)
                {
                    writeStream.Write(buffer, 0, read_count);
                }

            } while (read_count > 0);

            writeStream.Close();
            inputStream.Close();

            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Successfully recreated config file");

            var configMap = new ExeConfigurationFileMap { ExeConfigFilename = filePath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            // Each section is protected and saved separately; sections missing from the file are
            // skipped.
            ProtectConfigSection(config, "appSettings");
            ProtectConfigSection(config, "enc");
            ProtectConfigSection(config, "connectionStrings");
            ProtectConfigSection(config, "system.serviceModel");
            ProtectConfigSection(config, "entityFramework");
            ProtectConfigSection(config, "runtime");
            DirectoryInfo di = new DirectoryInfo(ServerUtil.GetServerConfigLocation());
            DirectorySecurity ds = di.GetAccessControl();

            // The rule applies to the folder and is inherited by its files and subfolders, and
            // NoPropagateInherit limits inheritance to the direct children.
            ds.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Modify,
                                  InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                               PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            di.SetAccessControl(ds);
        }

        /// <summary>
        /// Encrypts the section with the configured provider only when it exists and is not yet
        /// protected, saving the file after each section.
        /// </summary>
        private static void ProtectConfigSection(System.Configuration.Configuration config, string sectionName)
        {
            ConfigurationSection section = config.GetSection(sectionName);
            if (section != null)
            {
                if (!section.SectionInformation.IsProtected)
                {
                    section.SectionInformation.ProtectSection(ProtectedProviderName);
                    section.SectionInformation.ForceSave = true;
                    config.Save(ConfigurationSaveMode.Modified);
                }
            }
        }


        private static void UnprotectConfigSection(System.Configuration.Configuration config, string sectionName)
        {
            ConfigurationSection section = config.GetSection(sectionName);
            if (section != null)
            {
                if (!section.SectionInformation.IsProtected)
                {
                    section.SectionInformation.UnprotectSection();
                    section.SectionInformation.ForceSave = true;
                    config.Save(ConfigurationSaveMode.Modified);
                }
            }
        }

        /// <summary>
        /// Requests the client licenses, asking for one extra when HDHomes identification is
        /// enabled and none otherwise; a non-zero result means failure and maps to
        /// LicenseNotObtained.
        /// </summary>
        private bool ObtainLicenses(out StatusEnum limitedErrorStatus)
        {
            var hdHomesNumb = 0;
            if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.HDHomes))
            {
                hdHomesNumb = 1;
            }

            if (LicenseUtil.ObtainClientLicenses(hdHomesNumb) != 0)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Unable to obtain Neurotec biometrics licensing from {StringDecoder.YJeXPu2Idf(6138)}.");
                limitedErrorStatus = StatusEnum.LicenseNotObtained;
                return false;
            }

            limitedErrorStatus = StatusEnum.LicenseObtained;
            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Obtained Neurotec biometrics license.");
            return true;
        }

        /// <summary>
        /// Every out value gets a default first so the caller has defined values even on an early
        /// false return.
        /// </summary>
        private bool ImportConstantsFromExecutableConfig(out ExecutionMode executionMode, out string syncServerAddress, out int syncServerPort, out string localDbConnStr, out bool utilizeSsl, out int wcfPort)
        {
            executionMode = ExecutionMode.Invalied;
            syncServerAddress = string.Empty;
            syncServerPort = int.MinValue;
            wcfPort = int.MinValue;
            utilizeSsl = false;
            localDbConnStr = string.Empty;

            // The config file must be prepared and relocated before ConfigurationManager is read,
            // so the values below come from the repaired file.
            if (!PrepareConfigFile())
            {
                return false;
            }

            //Check if we can properly create the appconfig to its own directory. This is a tedious issue because
            //app is installed at C:\Program Files, and we need to write in this location.
            if (!AppConfig.RelocateAppConfig())
            {
                return false;
            }

            try
            {
                // In Standalone mode the port stays int.MaxValue because only networked mode reads
                // it from the service addresses.
                syncServerPort = int.MaxValue;

                localDbConnStr = string.Empty;
                syncServerAddress = null;

                // A missing ExecutionMode key makes Enum.Parse throw and the method returns false
                // through the catch.
                executionMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), ConfigurationManager.AppSettings["ExecutionMode"]);
                if (executionMode == ExecutionMode.Invalied)
                {
                    //Invalid execution mode or missing entry
                    return false;
                }

                if (executionMode == ExecutionMode.Networked)
                {
                    var sm = ConfigurationManager.GetSection("system.serviceModel/services") as ServicesSection;
                    foreach (ServiceElement se in sm.Services)
                    {
                        foreach (BaseAddressElement ba in se.Host.BaseAddresses)
                        {
                            // The LocalAdministratorService base address supplies the sync host
                            // and port; if it has several base addresses, the last one wins.
                            if (se.Name.Equals(typeof(LocalAdministratorService).FullName))
                            {
                                var uri = new Uri(ba.BaseAddress);
                                syncServerAddress = uri.Host;
                                syncServerPort = uri.Port;
                            }

                            else if (ba.BaseAddress.EndsWith("/net.pipe/WCFHostServices"))
                            {
                                var uriPipe = new Uri(ba.BaseAddress);
                                wcfPort = uriPipe.Port;
                            }
                        }
                    }
                }

                var sections = ConfigurationManager.ConnectionStrings;
                if (sections.Count > 0)
                {
                    // Only the first connection string is used, the same one DoBackup reads.
                    localDbConnStr = sections[0].ConnectionString;
                }

                var useSSLStr = ConfigurationManager.AppSettings["UtilizeSSLConnection"];
                // A missing or unparsable value leaves utilizeSsl false.
                bool.TryParse(useSSLStr, out utilizeSsl);


                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Execution mode : " + executionMode);
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Address : " + syncServerAddress);
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Port : " + syncServerPort);




                return true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error while attempring to load app.config constants.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
                //Most likely the app.config file is corrupt.
                return false;
            }
        }

        /// <summary>
        /// Builds and opens a host for one service contract: networked mode gets a web HTTP binding
        /// on an HTTPS base address, Standalone a named-pipe binding; Open errors reach the startup
        /// loop.
        /// </summary>
        private static ServiceHost GetServiceHost<TService, TImplementation>(ExecutionMode executionMode, string syncServerAddress, int port, bool excludeNamePostFix = false, bool enforceSsl =
        false)
        {
            Binding binding;
            string baseAddressString;
            if (executionMode == ExecutionMode.Networked)
            {
                binding = NetworkUtil.GenerateWebHttpBinding();
                if (enforceSsl)
                {
                    // With enforceSsl the base address uses a fixed RestAPI path instead of the
                    // contract name.
                    baseAddressString = NetworkUtil.CreateBaseAddressHttps("RestAPI/https", syncServerAddress, port);
                }
                else
                {
                    baseAddressString = NetworkUtil.CreateBaseAddressHttps(excludeNamePostFix ? string.Empty : typeof(TService).Name, syncServerAddress, port);
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"The base address have been resolved to: {baseAddressString}.");
            }
            else
            {
                // The status service gets the longer named-pipe timeout.
                if (typeof(TImplementation) == typeof(ServerStatusService))
                {
                    binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeoutLong);
                }
                else
                {
                    binding = NetworkUtil.GenerateNamedPipeBinding(NetworkUtil.RemoteConnectionTimeout);
                }

                baseAddressString = NetworkUtil.CreateBaseAddressNamedPipe(excludeNamePostFix ? string.Empty : typeof(TService).Name, syncServerAddress);
            }

            var serviceHost = new ServiceHost(typeof(TImplementation), new Uri(baseAddressString));

            // This callback is process-wide and accepts a server certificate only when validation
            // reported no errors.
            ServicePointManager.ServerCertificateValidationCallback =
                (o, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None;

            if (executionMode == ExecutionMode.Networked)
            {
                serviceHost.AddServiceEndpoint(typeof(TService), binding, "").Behaviors.Add(new WebHttpBehavior());
            }
            else
            {
                serviceHost.AddServiceEndpoint(typeof(TService), binding, "");
            }

            // Caps concurrent calls, instances and sessions for this host.
            ServiceThrottlingBehavior throttleBehavior = new ServiceThrottlingBehavior
            {
                MaxConcurrentCalls = 100,
                MaxConcurrentInstances = 200,
                MaxConcurrentSessions = 100
            };

            serviceHost.Description.Behaviors.Add(throttleBehavior);

            serviceHost.Open();

            return serviceHost;
        }

        /// <summary>
        /// Installs the embedded root and server certificates into the local machine stores if they
        /// are absent and binds the server certificate for HTTPS on the port; returns false on any
        /// failure.
        /// </summary>
        private static bool EnsureCertificate(string serverName, int port)
        {
            var isSuccessfullInWriting = true;
            var profileCertMake = true;
            try
            {
                // The passed name is replaced by a fixed name before it is logged and used for the
                // binding.
                serverName = "NCheck NCheck";


                if (certificateSetupPending)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Generating certificate for server.. Endpoints that will be accessible \"{serverName}\" \"127.0.0.1\" \"localhost\" \"{port}\".");

                    var rootCert = new X509Certificate2(Resources2.GetRootCertificate());

                    if (!IsCertificatePresent(rootCert, StoreName.Root, StoreLocation.LocalMachine))
                    {
                        CopyCertToStore(rootCert, StoreName.Root, StoreLocation.LocalMachine);
                    }
                    else
                    {
                        isSuccessfullInWriting = false;
                    }

                    // The server certificate is loaded with an empty password into the machine key
                    // set and persisted so the HTTPS binding can use its private key after this
                    // process ends.
                    var serverCert = new X509Certificate2(Resources2.GetServerCertificate(), "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                    if (!IsCertificatePresent(serverCert, StoreName.My, StoreLocation.LocalMachine))
                    {
                        CopyCertToStore(serverCert, StoreName.My, StoreLocation.LocalMachine);
                    }
                    else
                    {
                        profileCertMake = false;
                    }

                    // Inside this branch certificateSetupPending is true, so the binding is
                    // configured whether or not either certificate was newly added.
                    if (isSuccessfullInWriting || profileCertMake || certificateSetupPending)
                    {
                        NetshConfigurator.ConfigureHttpSsl(serverCert, serverName, port);
                        certificateSetupPending = false;
                    }
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"Certificate exists for server.. Endpoints that will be accessible \"{serverName}\" \"127.0.0.1\" \"localhost\" \"{port}\".");
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Failed while attempting to create certificate.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the store for writing, adds the certificate and closes the store.
        /// </summary>
        public static void CopyCertToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation location)
        {
            X509Store store = new X509Store(storeName, location);
            store.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
            store.Add(certificate);
            store.Close();
        }

        private static bool IsCertificatePresent(X509Certificate2 cert, StoreName storeName, StoreLocation location)
        {
            var store = new X509Store(storeName, location);
            store.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);

            // The lookup matches the thumbprint among valid certificates only, so an installed
            // certificate that fails validation counts as absent and is added again.
            if (cert.Thumbprint != null && store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, true).Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels the startup worker, waits for it, then closes the hosts, stops the backup timer
        /// and releases the license server; errors are logged so the stop completes.
        /// </summary>
        protected override void OnStop()
        {
            //Stop the background thread if not terminated
            try
            {
                var interrupts = 0;
                if (startupWorker != null && startupWorker.IsBusy)
                {
                    startupWorker.CancelAsync();
                }

                // Each pass sleeps 500 ms and asks the service control manager for more time; the
                // check breaks on the twelfth pass, about six seconds, even if the worker is still
                // busy.
                while (startupWorker != null && startupWorker.IsBusy)
                {
                    RequestAdditionalTime(1000);
                    Thread.Sleep(500);

                    if (interrupts++ > 10)
                        break;
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Stop server initiated");
                StopLocalServices();
                backupTimer.Stop();
                LicenseUtil.ReleaseServer();

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ReleaseServers successfully");
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Releasing Server fail");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Closes each host and the beacon that was created; fields still null from an incomplete
        /// start are skipped.
        /// </summary>
        private void StopLocalServices()
        {
            try
            {

                if (localAdministratorHost != null)
                {
                    localAdministratorHost.Close();
                }

                if (localAdminBeacon != null)
                {
                    localAdminBeacon.Stop();
                }

                if (serverStatusHost != null)
                {
                    serverStatusHost.Close();
                }

                if (additionalHostB != null)
                {
                    additionalHostB.Close();
                }

                if (additionalHostC != null)
                {
                    additionalHostC.Close();
                }

                if (additionalHostA != null)
                {
                    additionalHostA.Close();
                }

                if (localWebHostingHost != null)
                {
                    localWebHostingHost.Close();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Stop local service fail");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        private void SetServiceName()
        {
            this.ServiceName = typeof(NCheckService).Name;
        }

        /// <summary>
        /// Maps the connection check to the next status: CanConnect to DbConnected, Error to
        /// DbError, IOError to NoDatabase, IncompatibleDb to UpgradeRequired, anything else to
        /// OtherDataSourceErrors; an empty string gives ConfigurationNotLoaded.
        /// </summary>
        private void IsConnectedToDatabase(string dbConnStr, out StatusEnum status)
        {
            status = StatusEnum.DbConnected;

            if (!string.IsNullOrEmpty(dbConnStr))
            {
                // The provider connection string is what the DataBaseManager checks receive as the
                // database argument.
                var databaseName = GetProviderConnectionString(dbConnStr);

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Checking for database connection...");
                var errorMessage = string.Empty;

                DatabaseConnectionStatus ret = DatabaseConnectionStatus.CanConnect;
                // SQL Server is chosen only when its named connection string is present and not
                // empty; otherwise the SQLite check is used.
                if (IsUsingSqlServer())
                {

                    ret = DataBaseManager.CanConnectToDatabaseSqlServer(databaseName, errorMessage);
                }
                else
                {
                    ret = DataBaseManager.CanConnectToDatabaseSqLite(databaseName, errorMessage);

                }
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Status returned by UpgradeDatabase() is " + ret);

                if (ret != DatabaseConnectionStatus.CanConnect)
                {
                    if (ret == DatabaseConnectionStatus.Error)
                    {
                        status = StatusEnum.DbError;
                    }
                    else if (ret == DatabaseConnectionStatus.IOError)
                    {
                        status = StatusEnum.NoDatabase;
                    }
                    else if (ret == DatabaseConnectionStatus.IncompatibleDb)
                    {
                        status = StatusEnum.UpgradeRequired;
                    }
                    else
                    {
                        status = StatusEnum.OtherDataSourceErrors;
                    }
                    return;
                }

            }
            else
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Database connection string is not valid.");
                status = StatusEnum.ConfigurationNotLoaded;
            }

        }

        /// <summary>
        /// Runs the upgrade and maps its result like IsConnectedToDatabase, except that a
        /// still-required upgrade becomes UpdateFailed, which sends the loop to InitializeDatabase.
        /// </summary>
        private void UpdateDatabase(string dbConnStr, out StatusEnum status)
        {
            status = StatusEnum.DbConnected;

            if (!string.IsNullOrEmpty(dbConnStr))
            {
                var databaseName = GetProviderConnectionString(dbConnStr);

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Checking for database connection...");
                var ret = DataBaseManager.UpgradeDatabase(databaseName, string.Empty);
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Status returned by UpgradeDatabase() is " + ret);

                if (ret != DatabaseConnectionStatus.CanConnect)
                {
                    if (ret == DatabaseConnectionStatus.Error)
                    {
                        status = StatusEnum.DbError;
                    }
                    else if (ret == DatabaseConnectionStatus.IOError)
                    {
                        status = StatusEnum.NoDatabase;
                    }
                    else if (ret == DatabaseConnectionStatus.UpgradeRequired)
                    {
                        status = StatusEnum.UpdateFailed;
                    }
                    else
                    {
                        status = StatusEnum.OtherDataSourceErrors;
                    }
                    return;
                }

            }
            else
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Database connection string is not valid.");
                status = StatusEnum.ConfigurationNotLoaded;
            }

        }
        /// <summary>
        /// Reloads the config sections from disk so values rewritten during preparation are seen,
        /// then in networked mode sets up the certificate for the sync port; success leads to
        /// NetworkConfigured.
        /// </summary>
        private void SyncBioMetrics(ExecutionMode executionMode, string syncServerAddress, int port, out StatusEnum status)
        {
            status = StatusEnum.NetworkConfigured;

            try
            {

                ConfigurationManager.RefreshSection("appSettings");
                ConfigurationManager.RefreshSection("enc");
                ConfigurationManager.RefreshSection("entityFramework");
                ConfigurationManager.RefreshSection("runtime");
                ConfigurationManager.RefreshSection("connectionStrings");
                ConfigurationManager.RefreshSection("system.serviceModel");

                if ((executionMode == ExecutionMode.Networked) && !EnsureCertificate(syncServerAddress, port))
                {
                    status = StatusEnum.SverviceStartUndefinedException;
                    return;
                }

            }
            catch (Exception exception)
            {
                status = StatusEnum.SverviceStartUndefinedException;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Initialization exception occured, terminating sync server.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        /// <summary>
        /// Sets TLS 1.1 and 1.2 for outgoing connections, opens the administrator host with custom
        /// user-name checks, starts the beacon in networked mode and opens the REST host; any
        /// failure becomes the generic start-failure status.
        /// </summary>
        private void StartLocalServices(ExecutionMode executionMode, out StatusEnum status)
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                // No base address is passed, so the administrator host takes its endpoints from
                // the config file.
                localAdministratorHost = new ServiceHost(typeof(LocalAdministratorService));
                localAdministratorHost.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator =
                    new CustomUserNameValidator();
                localAdministratorHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
                localAdministratorHost.Open();

                if (executionMode == ExecutionMode.Networked)
                {
                    try
                    {
                        // The port is cast to ushort without a check; a real port such as 8733 is
                        // unchanged, while int.MaxValue becomes 65535.
                        localAdminBeacon = new Beacon(LocalAdminName, (ushort)syncServerPort)
                        {
                            BeaconData = syncServerPort.ToString()
                        };
                        localAdminBeacon.Start();

                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Sent beacon data : " + syncServerPort);

                    }
                    catch (Exception e)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Fail while send beacon data");
                        NLogger.GetLogger(ModuleName.Service).LogException(e);
                    }
                }

                if (LocalAdminName.Equals("NCheck-Sync-Svc-1", StringComparison.InvariantCultureIgnoreCase))
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("This host is wcfhostserver.. starting custom syncsvchost..");
                    GetServiceHost<IBiometricUpdateService, BiometricUpdateService>(executionMode, syncServerAddress, syncServerPort, false, true);
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("This host is wcfhostserver.. starting custom syncsvchost..");
                    GetServiceHost<INCheckRestAPI, TalreRelRestAPI>(executionMode, syncServerAddress, syncServerPort, false, true);
                }

                // The image log path is pushed to the administrator service only when
                // ImagePath.txt supplied an entry.
                if (hasImagePath)
                {
                    IAdministratorService adminHostProxy = new AdministratorHostProxy(syncServerAddress, syncServerPort, executionMode);
                    adminHostProxy.SetImageLogPath(imagePath);
                }

                status = StatusEnum.ServerUp;
            }
            catch (Exception exception)
            {
                status = StatusEnum.SverviceStartUndefinedException;

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Initialization exception occured, terminating local services.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        private void ConfigureEndpointBehavior()
        {
            try
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Configuring endpoint behavior...");

                if (executionMode == ExecutionMode.Networked)
                {
                    foreach (ServiceEndpoint ep in localAdministratorHost.Description.Endpoints)
                    {
                        ep.Behaviors.Add(new BehaviorAttribute());
                    }
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Failed while attempting to configure endpoint behavior, but proceeding, nonetheless.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        /// <summary>
        /// In networked mode without SSL, runs a system tool once per prepared argument line,
        /// waiting for each, then opens the local web hosting host; Standalone mode goes straight
        /// to Done.
        /// </summary>
        private void MonitorClusterConnection(ExecutionMode executionMode, out StatusEnum status)
        {
            if (executionMode == ExecutionMode.Networked)
            {
                if (!utilizeSsl)
                {
                    string ngrokPath = string.Format(StringDecoder.YJeXPu2Idf(7638), LocalAdminName);
                    string curlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                        StringDecoder.YJeXPu2Idf(7670));

                    var cmdScriptLinesContent = new List<string>();

                    cmdScriptLinesContent.Add(string.Format(StringDecoder.YJeXPu2Idf(7692), wcfPort));
                    cmdScriptLinesContent.Add(string.Format(StringDecoder.YJeXPu2Idf(7770), wcfPort));
                    cmdScriptLinesContent.Add(string.Format(StringDecoder.YJeXPu2Idf(7846), ngrokPath));
                    cmdScriptLinesContent.Add(string.Format(StringDecoder.YJeXPu2Idf(7932), ngrokPath, wcfPort));

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Going to configure API to run as a normal user");

                    // The tool is first looked for in the system folder; if it is not there, it is
                    // run by name and left to Process.Start to locate.
                    var processCurl = RunApp(curlPath, true);
                    if (processCurl == null)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringDecoder.YJeXPu2Idf(8156) + curlPath);
                        processCurl = RunApp(StringDecoder.YJeXPu2Idf(7670), false);
                    }

                    if (processCurl != null)
                    {
                        // The same Process object is started once per argument line and each run
                        // finishes before the next starts.
                        foreach (var rule in cmdScriptLinesContent)
                        {
                            processCurl.StartInfo.Arguments = rule;
                            processCurl.Start();
                            processCurl.WaitForExit();
                        }
                    }
                    else
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Couldnt find command line for admin netsh");

                        // Thrown to the startup loop, which turns it into the generic
                        // start-failure status.
                        throw new Exception("Couldnt find command line for admin netsh");
                    }
                }

                localWebHostingHost = new ServiceHost(typeof(LocalWebHostingService));
                localWebHostingHost.Open();
            }

            status = StatusEnum.Done;
        }

        /// <summary>
        /// Returns a configured but unstarted process, or null when mustExist is set and the file
        /// is missing; the caller sets the arguments and starts it.
        /// </summary>
        private static Process RunApp(string curlPath, bool mustExist)
        {
            if (mustExist && !File.Exists(curlPath))
            {
                return null;
            }

            Process process = new Process();

            process.StartInfo.FileName = curlPath;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;

            return process;
        }


        private static string ProtectedProviderName => StringDecoder.YJeXPu2Idf(4906);
        private const string LocalAdminName = "NCheck-LocalAdmin";
        /// <summary>
        /// The watcher filter and the file PrepareConfigFile opens use the same file name.
        /// </summary>
        private const string AppConfigName = "NCheckWindowsService.exe.config";
        private const string ConfigName = "NCheckWindowsService.exe.config";
        /// <summary>
        /// Manifest resource name of the default config copied by RecreateConfigFile.
        /// </summary>
        private const string ConfigFileMain = "NCheckWindowsService.config.exe.config";
    }
}
