/*
 * A WCF administrator service, run as one shared instance that takes concurrent calls, for NCheck
 * customers, users and face biometrics. Construction picks a SQL or mock connection string,
 * configures the repositories and passes the container to ServicesBoot. ServicesBoot resolves
 * every repository, prepares the matcher and a face-only biometric client, and resets peripherals
 * and old logs. The parameterless constructor also keeps a locked list of executables from a
 * StartApps folder, refreshed by a file watcher, which RunAppOnEnroll launches. UpdateBiometric
 * re-extracts a stored face image, checks it for duplicates, then saves it, and the rest covers
 * password and customer updates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using StructureMap;
using Module.Utility.Util;
using System.Drawing.Imaging;
using System.Configuration;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;

namespace NCheck.Infastructure.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// Each repository is null until ServicesBoot resolves it from the container, so no service
        /// method works before a constructor has finished.
        /// </summary>
        private ICustomerRepository _customerRepository;
        private IDeviceRepository _deviceRepository;
        private IEventLoggingRepository _eventLoggingRepository;
        private IEventRepository _eventsRepository;
        private IIdRepository _idRepository;
        private ISessionRepository _sessionsRepository;
        private ISettingsRepository _settingsRepository;
        private ITaskRepository _taskRepository;
        /// <summary>
        /// Static, so one Matcher is shared by every instance of the service in the process;
        /// MatcherLock beside it is static too.
        /// </summary>
        private static TemplateMatcher Matcher = null;
        /// <summary>
        /// Long-lived client given fixed face settings in ServicesBoot; UpdateBiometric builds and
        /// disposes its own client instead of using this one.
        /// </summary>
        private NBiometricClient biometricClient;
        private IUserGroupRepository _userGroupRepository;
        private IUserRepository _userRepository;
        /// <summary>
        /// Only the parameterless constructor sets this path; with the connection-string
        /// constructor it stays empty and externalExes stays empty.
        /// </summary>
        private string starterDirectory = string.Empty;
        /// <summary>
        /// Guards externalExes, which watcher events rebuild while RunAppOnEnroll takes copies of
        /// it.
        /// </summary>
        private object syncLock = new object();
        private List<string> externalExes = new List<string>();
        /// <summary>
        /// Read by ServicesBoot to choose ClearMatcher or InitMatcher, so the second constructor
        /// sets it before calling ServicesBoot.
        /// </summary>
        private bool offline = false;
        private Dictionary<long, Point> PreviousMouseLocation = new Dictionary<long, Point>();

        private static readonly object MatcherLock = new object();
        private bool SuccessfullyInitialized;
        private string statusMessage = string.Empty;

        /// <summary>
        /// Uses the SQL connection string when it is present and not empty, and otherwise the mock
        /// string; only the SQL path initialises SessionHandler. Setup errors are logged and
        /// rethrown so the service is never created half-built, whereas a failure while starting
        /// the folder watcher is only logged.
        /// </summary>
        public LocalAdministratorService()
        {

            if (CheckIfSqlConnectionStringPresent())
            {
                NLogger.GetLogger().LogInfoMessage("Connection with SQL");
                // The same named connection string feeds SessionHandler and the repository
                // configuration, and the session handler is initialised first.
                try { SessionHandler.Init(ConfigurationManager.ConnectionStrings[Module.Utility.Constants.ConnectionStringName].ToString()); ConfigureRepositories(ConfigurationManager.ConnectionStrings[Module.Utility.Constants.ConnectionStringName].ToString()); ServicesBoot(_Container); }
                catch (Exception ex)
                {
                    NLogger.GetLogger().LogError("Services aren't initialized correctly");
                    NLogger.GetLogger().LogException(ex);
                    throw;
                }
            }
            else
            {
                NLogger.GetLogger().LogInfoMessage("Connection with mock repo");
                // The ?. operator turns a missing mock entry into a null argument here instead of
                // an exception at this point.
                try { ConfigureRepositories(ConfigurationManager.ConnectionStrings["NCheckMock.Connection"]?.ToString()); ServicesBoot(_Container); }
                catch (Exception ex)
                {
                    NLogger.GetLogger().LogError("Services aren't initialized correctly");
                    NLogger.GetLogger().LogException(ex);
                    throw;
                }
            }

            // Resolves to the application base directory plus Terminals\StartApps.
            starterDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Terminals\\StartApps");
            // The first scan runs before the watcher exists and creates the folder when it is
            // missing, so that the watcher's Path normally points at a real directory.
            ExeInitialization();

            try
            {
                // If the directory still does not exist, FileSystemWatcher rejects the Path and
                // the catch below logs it; the service then runs without rescans.
                var fileSystemWatcher = new FileSystemWatcher
                {
                    Path = starterDirectory
                };
                // Only Changed events trigger a rescan; the watcher also raises Created, Deleted
                // and Renamed, which have no handler here.
                fileSystemWatcher.Changed += OnChanged;
                fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogException(e);
            }
        }

        /// <summary>
        /// Rebuilds externalExes under syncLock from the top-level *.exe files in starterDirectory
        /// that pass IsValid. When the folder is missing it is created and the list is left as it
        /// was, which is empty on the first call.
        /// </summary>
        private void ExeInitialization()
        {
            try
            {
                lock (syncLock)
                {
                    if (Directory.Exists(starterDirectory))
                    {
                        // The list is cleared before the new scan, so an exception during
                        // enumeration leaves it holding only the files added before the failure.
                        externalExes.Clear();
                        // The query is deferred, so the directory is actually read inside the
                        // foreach while the lock is still held.
                        var exeFilesPath = from f in Directory.EnumerateFiles(starterDirectory, "*.exe", SearchOption.TopDirectoryOnly) where IsValid(f) select f;
                        foreach (string s in exeFilesPath)
                        {
                            externalExes.Add(s);
                            NLogger.GetLogger().LogInfoMessage("Executable file " + s + " successfully initialized");
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(starterDirectory);
                    }

                }
            }
            catch (Exception e)
            {
                // Every exception in the scan, including directory creation errors, is logged at
                // info level and swallowed.
                NLogger.GetLogger().LogInfoMessage("External devices directory is inaccesible");
            }
        }

        /// <summary>
        /// Runs on a watcher thread; the lock inside ExeInitialization keeps it from overlapping
        /// with RunAppOnEnroll taking its copy.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            ExeInitialization();
        }

        /// <summary>
        /// Copies the list under the lock and launches outside it, so a slow executable does not
        /// block a rescan. Each launch is wrapped on its own, so one failing executable does not
        /// stop the others.
        /// </summary>
        private void RunAppOnEnroll(TaskEnrollEventData enrollEventData, Peripheral peripheral)
        {
            
            var localexternalExes = new List<string>();
            lock (syncLock)
            {
                foreach (var s in externalExes)
                {
                    // Drops paths whose files have been deleted since the last scan.
                    if (File.Exists(s))
                    {
                        localexternalExes.Add(s);
                    }
                }
            }

           foreach (var s in localexternalExes)
            {
                try
                {
                    // Each launch receives the peripheral and the enroll event data, with null for
                    // the third argument.
                    DeviceUtil.ExecuteExternalExe(new ExternalExecutable { EventArgs = true, ExecutablePath = s }, peripheral, null, enrollEventData, true);
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger().LogInfoMessage("Unsuccesfull exe initialization");
                    NLogger.GetLogger().LogException(ex);
                }
            }

        }

        /// <summary>
        /// Returns true only when the named entry exists and is non-empty; a missing entry makes
        /// ToString throw a NullReferenceException, which the empty catch turns into false.
        /// </summary>
        private bool CheckIfSqlConnectionStringPresent()
        {
            var returnVal = false;
            try
            {
                var connString = ConfigurationManager.ConnectionStrings[Module.Utility.Constants.ConnectionStringName].ToString();
                if (!string.IsNullOrEmpty(connString))
                {
                    returnVal = true;
                }
            }
            catch { }
            return returnVal;
        }

        /// <summary>
        /// Same check for the NCheckMock.Connection entry: a missing or empty entry yields false.
        /// </summary>
        private bool CheckIfMockConnectionStringPresent()
        {
            var returnVal = false;
            try
            {
                var connString = ConfigurationManager.ConnectionStrings["NCheckMock.Connection"].ToString();
                if (!string.IsNullOrEmpty(connString))
                {
                    returnVal = true;
                }
            }
            catch { }
            return returnVal;
        }

        /// <summary>
        /// Uses the given connection string directly and skips the StartApps folder and watcher;
        /// offline is stored before ServicesBoot because ServicesBoot reads it.
        /// </summary>
        public LocalAdministratorService(string connectionString, bool isOfflneMode = false)
        {
            SessionHandler.Init(connectionString);
            offline = isOfflneMode;
            try { ConfigureRepositories(connectionString); ServicesBoot(_Container); }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Services aren't initialized correctly");
                NLogger.GetLogger().LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Order matters: logging is configured, the repositories are resolved, then the matcher
        /// and client are set up, and the later steps use _deviceRepository and
        /// _settingsRepository.
        /// </summary>
        void ServicesBoot(Container container)
        {
            // Loads the log4net configuration from the application config before any repository
            // work is logged.
            log4net.Config.XmlConfigurator.Configure();

            _customerRepository = container.GetInstance<ICustomerRepository>();
            _deviceRepository = container.GetInstance<IDeviceRepository>();
            _eventLoggingRepository = container.GetInstance<IEventLoggingRepository>();
            _eventsRepository = container.GetInstance<IEventRepository>();
            _idRepository = container.GetInstance<IIdRepository>();
            _settingsRepository = container.GetInstance<ISettingsRepository>();
            _taskRepository = container.GetInstance<ITaskRepository>();
            _userGroupRepository = container.GetInstance<IUserGroupRepository>();
            _userRepository = container.GetInstance<IUserRepository>();
            _sessionsRepository = container.GetInstance<ISessionRepository>();

            if (offline)
            {
                ClearMatcher();
            }
            else
            {
                InitMatcher();
            }

            // Fixed settings for this client: face only, large templates, liveness off, confidence
            // and quality 50, minimum inter-ocular distance 70.
            biometricClient = new NBiometricClient { UseDeviceManager = false };
            biometricClient.FacesTemplateSize = NTemplateSize.Large;
            biometricClient.FacesDetectAllFeaturePoints = true;
            biometricClient.FacesDetectBaseFeaturePoints = true;
            biometricClient.FacesDetectProperties = true;
            biometricClient.FacesConfidenceThreshold = 50;
            biometricClient.FacesMinimalInterOcularDistance = 70;
            biometricClient.FacesQualityThreshold = 50;
            biometricClient.FacesLivenessMode = NLivenessMode.None;
            biometricClient.BiometricTypes = NBiometricType.Face;

            // Every start marks all peripherals as disconnected through the device repository.
            _deviceRepository.DisconnectAllPeripherals();

            // Both calls catch their own exceptions, so a log-clearing or FAR lookup failure does
            // not stop startup, unlike repository resolution above.
            ClearLogs();
            InitializeLoggerSettings();
        }

        private void InitializeLoggerSettings()
        {
            try
            {
                NLogger.GetLogger().LogInfoMessage(string.Format("Admin Successfully initialized FAR: {0}", _settingsRepository.GetFar(1, string.Empty)));
                NLogger.GetLogger().LogInfoMessage(string.Format("Admin Successfully initialized Enrollment FAR: {0}", _settingsRepository.GetEnrollmentFar(1, string.Empty)));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Unable to obtain FAR for Logger!");
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// Failures are logged and ignored so startup goes on.
        /// </summary>
        private void ClearLogs()
        {
            try
            {
                _settingsRepository.ClearDeleteLogs();
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogError("Unable to completely clear delete logs older than last delience at application start!");
                NLogger.GetLogger().LogException(e);
            }
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance, so when SessionHandler
        /// stops is not determined.
        /// </summary>
        ~LocalAdministratorService()
        {
            SessionHandler.Stop();
        }

        /// <summary>
        /// Applies per-call face settings read from the settings repository. Quality and confidence
        /// take the first stored value or fall back to 40, so the 50 confidence set first never
        /// survives. Revision "c" (any case) selects Large templates, and every other or missing
        /// value selects Medium.
        /// </summary>
        private void setParameters(NBiometricClient biometricClient)
        {
            biometricClient.FacesConfidenceThreshold = 50;
            biometricClient.FacesMinimalInterOcularDistance = 70;

            var settingsQualityThreshold = _settingsRepository.GetSettingByKeys(1, -1, string.Empty, SettingsEnum.FACETHRESHOULD.ToString());

            if (settingsQualityThreshold != null && settingsQualityThreshold.Count > 0 && settingsQualityThreshold.First() != null)
            {
                // byte.Parse accepts only 0–255: "65" gives 65, while "300" throws
                // OverflowException and "abc" throws FormatException, and UpdateBiometric's outer
                // catch turns either into SystemError.
                biometricClient.FacesQualityThreshold = byte.Parse(settingsQualityThreshold.First().SettingsValue);
            }
            else
            {
                biometricClient.FacesQualityThreshold = 40;
            }

			var settingsConfidenceThreshold = _settingsRepository.GetSettingByKeys(1, -1, string.Empty, SettingsEnum.FACECONFIDENCE.ToString());

			if (settingsConfidenceThreshold != null && settingsConfidenceThreshold.Count > 0 && settingsConfidenceThreshold.First() != null)
			{
				biometricClient.FacesConfidenceThreshold = byte.Parse(settingsConfidenceThreshold.First().SettingsValue);
			}
			else
			{
				biometricClient.FacesConfidenceThreshold = 40;
			}

            var revisionSetting = _settingsRepository.GetSettingByKeys(1, -1, string.Empty, SettingsEnum.Revision.ToString());
            if ( revisionSetting != null && revisionSetting.Count > 0 && revisionSetting.First() != null )
            {
                // For example "C" or "c" gives Large, and "b" gives Medium.
                if ( revisionSetting.First().SettingsValue.Equals("c", StringComparison.InvariantCultureIgnoreCase) )
                {
                    biometricClient.FacesTemplateSize = NTemplateSize.Large;
                }
                else
                {
                    biometricClient.FacesTemplateSize = NTemplateSize.Medium;
                }
            }
            else
            {
                biometricClient.FacesTemplateSize = NTemplateSize.Medium;
            }
            biometricClient.BiometricTypes = NBiometricType.Face;

        }

        /// <summary>
        /// Re-creates a face template from the image stored with biometricId, matches it against
        /// existing users (userId is passed to the match) and saves it only when no duplicate is
        /// found. When no record exists for that id, the user's identification records are removed
        /// and refreshed instead. Each branch sets the result status, and unexpected exceptions
        /// become SystemError.
        /// </summary>
        public BiometricUpdateResult UpdateBiometric(long userId, long biometricId)
        {
            var result = new BiometricUpdateResult();
            try
            {
                var record = _userRepository.GetIdentificationRecord(biometricId);
                if (record != null)
                {
                    NImage image = null;
                    try
                    {
						// Bytes that cannot be decoded are caught here, giving ExtractionFailed
						// with InvalidImage and skipping extraction.
						image = NImage.FromMemory(record.Image);
	                }
	                catch (Exception e)
	                {
		                image = null;
						NLogger.GetLogger().LogError("Exception While NImage.FromMemory. A broken image is saved in DB/Templatelist\nOld template can't be removed!");
						NLogger.GetLogger().LogException(e);
						result.Status = BiometricUpdateResultStatus.ExtractionFailed;
		                result.Reason = BiometricUpdateResultReason.InvalidImage;
	                }

                    if (image != null)
                    {
                        // A fresh client per call, set up from current settings and disposed at
                        // the end, together with the subject and face.
                        using (NBiometricClient client = new NBiometricClient { UseDeviceManager = false })
                        {
                            using (var subject = new NSubject())
                            {
                                using (var face = new NFace())
                                {
							        // Called inside the using blocks, so a settings parse failure
							        // still disposes the client, subject and face.
							        setParameters(client);
                                    face.Image = image;
                                    face.CaptureOptions = NBiometricCaptureOptions.None;
                                    subject.Faces.Add(face);

                                    var status = client.CreateTemplate(subject);

                                    if (status == NBiometricStatus.Ok)
                                    {
                                        // Only the first detected face object's template is kept,
                                        // and its first record is serialised.
                                        using (var t = subject.Faces[0].Objects[0].Template)
                                        {
                                            using (var r = t.Records[0].Save())
                                            {
                                                // These serialised bytes are used both as the match
                                                // probe and as the new stored identification value.
                                                var b = r.ToArray();
                                                bool isDuplicate = false;
                                                bool noData;
                                                long convertId = Convert.ToInt64(userId);
                                                UserGroupRole role;
                                                var idType = new IdentificationTypeValuePair() { IdType = IdentificationType.Face, IdentificationValue = b};
                                                var matchingScore = new List<int>();
                                                // MatchSync fills isDuplicate and matchingScore;
                                                // when a duplicate exists, users.ReturnValue
                                                // supplies the matched users.
                                                var users = MatchSync(1, "", null, idType, out noData, out role, out isDuplicate, ref matchingScore, false, true, userId);

                                                // On a duplicate the stored record is left unchanged
                                                // and the caller receives the matched user ids and
                                                // their scores.
                                                if (isDuplicate)
                                                {
                                                    result.Status = BiometricUpdateResultStatus.DuplicateFound;

                                                    var duplicates = new List<long>();
                                                    foreach (var u in users.ReturnValue)
                                                    {
                                                        duplicates.Add(u.UserId);
                                                    }
                                                    result.Duplicates = duplicates.ToArray();
                                                    result.DuplicateScores = matchingScore.ToArray();
                                                }
                                                else
                                                {
                                                    // The record is overwritten only after the duplicate
                                                    // check has passed.
                                                    record.IdentificationValue = b;
                                                    if (_userRepository.UpdateIdentificationRecord(record))
                                                    {
                                                        // After the database update succeeds, this user's
                                                        // records are queried again, and the return code
                                                        // decides Success or UpdateFailed.
                                                        var returnValue = QuerySomeIdentificationRecords(new List<long> { Convert.ToInt64(userId) });

                                                        if (returnValue.Code == ReturnCode.Ok)
                                                        {
                                                            result.Status = BiometricUpdateResultStatus.Success;
                                                        }
                                                        else
                                                        {
                                                            result.Status = BiometricUpdateResultStatus.UpdateFailed;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        result.Status = BiometricUpdateResultStatus.UpdateFailed;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // QualityCheckFailed is reported as LowQualityImage; every
                                        // other non-Ok status is reported as FaceNotFound.
                                        result.Status = BiometricUpdateResultStatus.ExtractionFailed;
                                        if (status == NBiometricStatus.QualityCheckFailed)
                                        {
                                            result.Reason = BiometricUpdateResultReason.LowQualityImage;
                                        }
                                        else
                                        {
                                            result.Reason = BiometricUpdateResultReason.FaceNotFound;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No record exists for biometricId, so the user's records are removed by user
                    // id and refreshed, and success is RefreshSuccess.
                    RemoveIdentificationRecord(userId);
                    var returnValue = QuerySomeIdentificationRecords(new List<long> { Convert.ToInt64(userId) });
                    if (returnValue.Code == ReturnCode.Ok)
                    {
                        result.Status = BiometricUpdateResultStatus.RefreshSuccess;
                    }
                    else
                    {
                        result.Status = BiometricUpdateResultStatus.UpdateFailed;
                    }

                }
            }
            catch (Exception e)
            {
                // Any other exception in the flow, including settings parse errors, ends as
                // SystemError.
                NLogger.GetLogger().LogError("Exception While NImage.FromMemory. A broken image is saved in DB/Templatelist\nOld template can't be removed!");
                NLogger.GetLogger().LogException(e);
                result.Status = BiometricUpdateResultStatus.SystemError;
            }

            return result;
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text with MD5 and decodes the 16 hash bytes back as ASCII,
        /// where any byte above 127, like any non-ASCII input character, becomes '?'.
        /// </summary>
        private static string MD5Hash(string text)
        {
            MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
            //compute hash from the bytes of text
            byte[] gg = ASCIIEncoding.ASCII.GetBytes(text);
            gg = md.ComputeHash(gg);
            return ASCIIEncoding.ASCII.GetString(gg);
        }

        /// <summary>
        /// Trims and hashes the password, then stores the hash as UTF-8 bytes. A null password is
        /// logged and returns false, and exceptions also give false.
        /// </summary>
        public bool UpdateUserPassword(long userId, string password)
        {
            try
            {
                if (password != null)
                {
                    var record = new IdentificationRecord
                    {
                        IdType = IdentificationType.Password,
                        UserId = userId,
                        IdentificationValue = Encoding.UTF8.GetBytes((MD5Hash(password.Trim()))),
                    };

                    // Existing password records are removed first so the user ends with a single
                    // one; if the add then fails, the old one is already gone.
                    _userRepository.RemoveIdentificationRecordsType(userId, (int)IdentificationType.Password);
                    return _userRepository.AddIdentificationRecords(new List<IdentificationRecord> { record });
                }
                NLogger.GetLogger().LogError("Password is null when trying to update user password");
            }
            catch (Exception e)
            {

                NLogger.GetLogger().LogError("Error UpdateUserPassword");
                NLogger.GetLogger().LogException(e);
            }
            return false;
        }

        /// <summary>
        /// A customerId of "-1" adds the customer and returns the new id from AddCustomer; any
        /// other id updates it, but only when it already exists. A failed add or update leaves Code
        /// as first set, and a non-numeric id throws inside the try, which returns Error and -1.
        /// </summary>
        public NCheckServiceReturnValueLong PutCustomer(string customerId, Customer entity)
        {
            var res = new NCheckServiceReturnValueLong();
            try
            {
                var idAdd = Convert.ToInt64(customerId);

                if (idAdd != -1)
                {
                    var existCustomer = _customerRepository.GetCustomer(idAdd);
                    if (existCustomer != null && _customerRepository.UpdateCustomer(entity))
                    {
                        res.Code = ReturnCode.Ok;
                    }
                }
                else
                {
                    if (_customerRepository.AddCustomer(entity, out idAdd))
                    {
                        res.Code = ReturnCode.Ok;
                    }
                }

                // In the update path this echoes the requested id even when the customer was
                // missing or the update failed.
                res.ReturnValue = idAdd;
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogError("Error inserting/updating Customer");
                NLogger.GetLogger().LogException(e);
                res.ReturnValue = -1;
                res.Code = ReturnCode.Error;
            }
            return res;
        }

        /// <summary>
        /// Converts the id and reports Ok only when the repository confirms removal; a non-numeric
        /// id or repository exception gives Error.
        /// </summary>
        public NCheckServiceReturnValue DeleteCustomer(string id)
        {
            var res = new NCheckServiceReturnValue();

            try
            {
                var deleteId = Convert.ToInt64(id);

                if (_customerRepository.RemoveCustomer(deleteId))
                {
                    res.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogError("Error deleting Customer");
                NLogger.GetLogger().LogException(e);
                res.Code = ReturnCode.Error;
            }

            return res;
        }

        /// <summary>
        /// Reports Ok whenever the lookup does not throw, even if the repository returns null for
        /// an unknown id.
        /// </summary>
        public NCheckServiceReturnValue<Customer> GetCustomer(string id)
        {
            var res = new NCheckServiceReturnValue<Customer>();

            try
            {
                var requestedId = Convert.ToInt64(id);
                res.ReturnValue = _customerRepository.GetCustomer(requestedId);
                res.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogError("Error selecting Customer");
                NLogger.GetLogger().LogException(e);
                res.Code = ReturnCode.Error;
            }

            return res;
        }
    }
}
