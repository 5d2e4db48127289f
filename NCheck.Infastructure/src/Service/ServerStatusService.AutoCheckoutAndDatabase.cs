/*
 * Runs the service's periodic customer jobs and its database setup. Each timer tick starts a
 * background scan of every unblocked user's task event logs and mails each user a list of invalid
 * task sequences, over an SMTP client built from the customer's settings. Once per clock hour the
 * tick also clears error-modality logs and log images. A separate routine closes open check-ins
 * with an automatic check-out at the task's end time. The database half checks, creates and opens
 * SQLite or .mdf databases, saves the working connection string in the server config, and imports
 * users and logs from an older database into a new SQLite file. That import has a fixed order:
 * create the file, rewrite the exe configuration's connection strings and set the administrator
 * password, then read that configuration back to build repositories on the new database.
 */
#region + Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using User = NCheck.Core.Model.User;
using EventLog = NCheck.Core.Model.EventLog;
using IdentificationRecord = NCheck.Core.Model.IdentificationRecord;

using Module.Utility.Resources;
using Module.Utility.Util;
using ServiceUtil;

using StructureMap;
using System.Security.Cryptography;
using System.Configuration;

#endregion

namespace NCheck.Infastructure.Service
{
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// Timer callback: starts a mail scan for customer 1 on every tick, but runs the log
        /// cleanup at most once per clock hour. The cleanup is keyed on the lastLogCleanupHour
        /// field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CustomerTimerTickHandler()
        {
            try
            {
                // The scan runs on a thread-pool task and is not awaited, so the tick goes on at
                // once. Exceptions from the scan are handled by the try/catch inside
                // CheckEventLogs, not by the catch below.
                System.Threading.Tasks.Task.Factory.StartNew(() => CheckEventLogs(1));

                // The hour is compared, not the elapsed time. A tick at 14:05 sets the field to
                // 14, ticks up to 14:59 return here, and the first tick at 15:xx cleans again. The
                // scan above has already been started either way.
                if (lastLogCleanupHour == DateTime.Now.Hour)
                    return;

                // The hour is recorded before the cleanup runs, so a cleanup that throws is not
                // retried until the hour changes.
                lastLogCleanupHour = DateTime.Now.Hour;

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Start clearing error modality logs");
                eventLoggingRepository.RemoveAllErrorModalitiesLogs();
                eventLoggingRepository.ClearLogImages();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CustomerTimerTickHandler:Checkout::Exception=");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Adds an automatic "Out" event for every common user whose latest event before
        /// enddatetime is an "In" with no live follow-up, provided the task's end time has passed
        /// by enddatetime. The catch is outside the loop, so one exception stops processing for all
        /// remaining users.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAuromaticCheckOut(long customerId, DateTime enddatetime)
        {
            try
            {
                // Filled by PutEventLog's out parameter and overwritten for each user; it is not
                // read afterwards.
                long eventLogId = -1;

                // If no group has this role, adminUserGroup is null. The next line then throws,
                // and the catch below only logs it.
                UserGroupWithTasks adminUserGroup = userGroupRepository.GetUserGroupByRole(UserGroupRole.AllCommonUsers);
                IList<ActiveUserView> users = userGroupRepository.GetAttachedUsers(new List<long> { adminUserGroup.UserGroupId }, DateTime.MinValue, -1, -1, "WITH EVENTLOGS", false, false, true, true, false);
                // Only users that have logged at least one event are considered. A LastEventId of
                // 0 or less means there is nothing to close.
                var userAdmins = users.Where(u => u.LastEventId > 0);

                foreach (var admin in userAdmins)
                {
                    NCheck.Core.Model.Task task = null;
                    // add auto check-out only if the person doesn't have a check-out yet
                    // get the latest event log for that person
                    EventLog previousEventLog = eventLoggingRepository.GetPreviousLogForUser(
                        Convert.ToInt64(customerId),
                        admin.UserId,
                        enddatetime);

                    // if current check-in is NOT checkout and doesn't exist, then add checkout, since after checkout-time, checked-in people should be checked-out
                    if (previousEventLog != null && previousEventLog.EventId == Events.In)
                    {
                        // A deleted follow-up counts the same as none, so a check-out that was
                        // removed is replaced by the automatic one.
                        EventLog nextEventLog = eventLoggingRepository.GetEventLog(1, previousEventLog.NextEventLogId);
                        if (nextEventLog == null || nextEventLog.IsDeleted)
                        {
                            NCheck.Core.Model.Task previouseTask = taskRepository.GetTask(previousEventLog.TaskId);
                            // The task end comes from the check-in's own snapshot. TaskStart 08:00
                            // plus TaskEndInSeconds 32400 gives 17:00, and the check-out is
                            // written only when 17:00 is at or before enddatetime.
                            DateTime taskEndTime = previousEventLog.TaskStart.AddSeconds(previousEventLog.TaskEndInSeconds);
                            if (taskEndTime <= enddatetime)
                            {
                                task = previouseTask;
                                // The new event is stamped at the computed task end, not at the
                                // current time. Only ModifiedDate records when it was written. Its
                                // task window is rebuilt from the task's current settings on the
                                // check-in's date: a check-in at 07:55 with StartTimeSeconds 28800
                                // gets TaskStart 08:00 that day.
                                EventLog newEventlog = new EventLog
                                {
                                    CustomerId = Convert.ToInt64(customerId),
                                    Description = Resources.AutoCheckout,
                                    TaskId = task.TaskId,
                                    EventId = Events.Out,
                                    DeviceId = -1,
                                    UserId = admin.UserId,
                                    AttendantId = -1,
                                    TimeStamp = taskEndTime,
                                    CreatedDate = taskEndTime,
                                    IsDeleted = false,
                                    ModifiedDate = DateTime.Now,
                                    LogType = EventLogType.Self,
                                    WorkTimeInSeconds = task.WorkTmeInSeconds,
                                    TaskStart = previousEventLog.TimeStamp.Date.AddSeconds(task.StartTimeSeconds),
                                    TaskEndInSeconds = task.SpanTimeSeconds,
                                    OTStartInSeconds = task.OTStartInSeconds,
                                    OTEndInSeconds = task.OTEndInSeconds,
                                    Lat = string.Empty,
                                    Lon = string.Empty,
                                    Address = string.Empty
                                };

                                bool personNotFound, eventLogOrderChanged;
                                // The event is passed with no attached data (the null argument). A
                                // false result is only logged, and the loop goes on to the next
                                // user.
                                bool success = eventLoggingRepository.PutEventLog(newEventlog, null, out personNotFound, out eventLogId, out eventLogOrderChanged, false, true);
                                if (!success)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogError(string.Format(
                                        "Failed to log auto check-out for\n" +
                                        "AdminId: {0}\n" +
                                        "EnddateTime: {1}", admin.UserId, enddatetime));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// For each unblocked user and each task of the customer, fetches up to the last year of
        /// event-log views and keeps those whose TaskInstanceStatus is not Valid. A user gets one
        /// SendMail call per task that has such views. One SMTP client is built up front and reused
        /// for every mail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckEventLogs(long customerId)
        {
            try
            {
                // GetSmtpClient returns null when its settings fail. The scan still runs, and
                // SendMail then builds the message but skips sending.
                SmtpClient smtpClient = GetSmtpClient(customerId);

                // Asks for the range from 0 up to the total user count, so every user of the
                // customer is returned in one call.
                IList<User> attachedUsers = userRepository.GetRangeByCustomerId(customerId, 0, userRepository.GetUserCount());
                IList<TaskWithGroups> attachedTasks = customerRepository.GetAttachedTasks(customerId);
                // The customer's day-start time is passed to the query as the reference point for
                // grouping events into task instances.
                DateTime dtReferenceDate = GetDayStartsAt(customerId.ToString());

                foreach (User user in attachedUsers)
                {
                    if (UserStatus.Blocked != user.Status)
                    {
                        foreach (TaskWithGroups task in attachedTasks)
                        {
                            // The window runs from one year before now to now, and the last two
                            // arguments are 0 and 50. The -1 argument is passed as is.
                            IList<EventLogViewWithFirstAndMatchingLastEvents> relatedEventLogViews =
                                taskRepository.GetErrorEventLogViewRange(
                                customerId,
                                task.TaskId,
                                user.UserId,
                                -1,
                                DateTime.Now.AddYears(-1),
                                DateTime.Now,
                                dtReferenceDate,
                                0,
                                50);

                            List<EventLogViewWithFirstAndMatchingLastEvents> relatedEventLogViewForSendMail = new List<EventLogViewWithFirstAndMatchingLastEvents>();
                            foreach (EventLogViewWithFirstAndMatchingLastEvents eventLogView in relatedEventLogViews)
                            {
                                if (eventLogView.TaskInstanceStatus != TaskInstanceStatus.Valid)
                                {
                                    relatedEventLogViewForSendMail.Add(eventLogView);
                                }
                            }
                            // relatedEventLogViewForSendMail is non-empty only if at least one
                            // view had a non-Valid status, so users with only valid sequences get
                            // no mail.
                            if (relatedEventLogViews != null && relatedEventLogViewForSendMail.Count > 0)
                            {
                                SendMail(customerId, user, relatedEventLogViewForSendMail, smtpClient);
                            }
                        }
                        // The pause comes once per unblocked user, after all of that user's tasks.
                        // Blocked users are skipped without a pause.
                        Thread.Sleep(100);/* This is here to add some time between each email sent */
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CheckEventLogs():");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Builds an HTML mail to the user: the customer's configured body followed by one red line
        /// for each view with a recognised error status, then sends it synchronously. Any failure,
        /// including a malformed address, is logged and swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendMail(long customerId, User user, IEnumerable<EventLogViewWithFirstAndMatchingLastEvents> relatedEventLogViews, SmtpClient smtpClient)
        {
            try
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("SendMail start");
                EmailMessage emailMessage = new EmailMessage();
                emailMessage.From = settingsRepository.GetEmailNotificationFromAddress(customerId);
                emailMessage.To = user.EmailAddress;
                emailMessage.Subject = settingsRepository.GetEmailNotificationSubjectText(customerId);
                
                // The check is against string.Empty only. A null From, Subject or To passes it,
                // and the failure surfaces later when the MailMessage is built.
                if (emailMessage.From == string.Empty || emailMessage.Subject == string.Empty || emailMessage.To == string.Empty)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("emailMessage informaiton is not CORRECT");
                    return;
                }

                emailMessage.CustomerId = customerId;
                emailMessage.Cc = settingsRepository.GetEmailNotificationCcAddress(customerId);
                emailMessage.Message = settingsRepository.GetEmailNotificationBody(customerId);
                // The list starts with a line break so that the first error line begins below the
                // configured body.
                StringBuilder appendString = new StringBuilder();
                appendString.Append("<br/>");
                foreach (EventLogViewWithFirstAndMatchingLastEvents eventLogView in relatedEventLogViews)
                {
                    // Only two statuses produce a line. Any other non-Valid status adds nothing,
                    // but the mail is still sent with the body and the leading break.
                    switch (eventLogView.TaskInstanceStatus)
                    {
                        case TaskInstanceStatus.DoesNotStartFromFirst:
                            // A sequence that did not start from the first event is reported with
                            // the time of its last event. The case below reports an unfinished
                            // sequence with the time of its first event.
                            string strEndedEventDoesntStartFromFirstEvent = string.Format("<font color='red'>{0} - {1}</font><br/>", eventLogView.LastEventTimeStamp, Resources.DoesNotStartFromFirst);
                            appendString.Append(strEndedEventDoesntStartFromFirstEvent);
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(strEndedEventDoesntStartFromFirstEvent);
                            break;
                        case TaskInstanceStatus.SequenceNotFinished:
                            string strstr = string.Format("<font color='red'>{0} - {1}</font><br/>", eventLogView.FirstEventTimeStamp, Resources.SequenceNotFinished);
                            appendString.Append(strstr);
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(strstr);
                            break;
                    }
                }
                emailMessage.Message += appendString.ToString();

                // Message always holds at least the appended "<br/>" at this point, so in practice
                // only a null smtpClient stops the send.
                if (smtpClient != null && !string.IsNullOrEmpty(emailMessage.Message))
                {
                    // The MailMessage constructor accepts several recipients only as a
                    // comma-separated string, so semicolon-separated lists in the user's address
                    // are converted. For example, "a@x;b@x" becomes "a@x,b@x".
                    MailMessage message =
                        new MailMessage(
                            emailMessage.From,
                            emailMessage.To.Replace(";", ","),
                            emailMessage.Subject,
                            emailMessage.Message);

                    message.Priority = MailPriority.High;
                    message.IsBodyHtml = true;

                    // Cc is added as a single MailAddress. A Cc setting holding several addresses
                    // makes MailAddress throw, which the catch logs, and the mail is not sent.
                    if (emailMessage.Cc != string.Empty)
                    {
                        message.CC.Add(new MailAddress(emailMessage.Cc));
                    }

                    smtpClient.Send(message);

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("SendMail end without exceptions");
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("SendMail():");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Builds an SmtpClient from the customer's host, port, login, password and SSL settings.
        /// It returns null if any step throws, for example when the stored port is not a number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SmtpClient GetSmtpClient(long customerId)
        {
            SmtpClient smtpClient = null;

            try
            {
                string smtpServerAddress = settingsRepository.GetSmtpServerAddress(customerId);
                string smtpServerPort = settingsRepository.GetSmtpServerPort(customerId);
                string smtpServerLoginName = settingsRepository.GetSmtpServerLoginName(customerId);
                string smtpServerPassword = settingsRepository.GetSmtpServerPassword(customerId);
                bool isEnableSslMail = settingsRepository.GetEnableSslMail(customerId);
                
                // This callback is a static, process-wide setting on ServicePointManager and is
                // replaced on every call. It accepts a server certificate only when there are no
                // SSL policy errors at all.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

                // Convert.ToInt32 of a null port string yields 0, while a non-numeric string
                // throws FormatException and leads to the null return. A null login or password
                // makes Normalize throw, with the same result.
                smtpClient = new SmtpClient
                {
                    Host = smtpServerAddress,
                    Port = Convert.ToInt32(smtpServerPort),
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(smtpServerLoginName.Normalize(), smtpServerPassword.Normalize()),
                    EnableSsl = isEnableSslMail
                };

                // The handler is raised by SmtpClient's asynchronous sends.
                smtpClient.SendCompleted += new SendCompletedEventHandler(OnSendCompletedCallBack);
            }
            catch (System.Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("GetSmtpClient::Exception=", ex);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return smtpClient;
        }

        /// <summary>
        /// Logs the error, and the UserState, of a completed asynchronous send. A successful send
        /// is not logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSendCompletedCallBack(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError(string.Format("Sending {0}, Error={1}", e.UserState, e.Error.Message));
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("OnSendCompletedCallBack():", ex);
            }
        }

        /// <summary>
        /// Checks whether a database file can be opened. A file ending in .mdf (any letter case)
        /// goes through DataBaseManager.Connect, and anything else is tried as SQLite without
        /// admin-password validation. Any exception leaves the result at Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseConnectionStatus CanOpenDatabase(string selectedDbPath, string password)
        {
            DatabaseConnectionStatus status = DatabaseConnectionStatus.Error;

            try
            {
                if (Path.GetExtension(selectedDbPath).Equals(Resources.dbExtention_mdf, StringComparison.InvariantCultureIgnoreCase))
                {
                    status = DataBaseManager.Connect(selectedDbPath, password);
                }
                else
                {
                    status = DataBaseManager.ConnectSqliteDb(selectedDbPath, password, false, string.Empty, string.Empty);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CanOpenDatabase()=", ex);
            }


            return status;
        }

        /// <summary>
        /// Creates a database through DataBaseManager and maps a true result to CanConnect. A false
        /// result or an exception gives Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseConnectionStatus CreateNewDatabase(string dbLocation, string password, string dbType)
        {
            DatabaseConnectionStatus status = DatabaseConnectionStatus.Error;

            try
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Start creating database with type: ");
                if (DataBaseManager.CreateNewDatabase(dbLocation, password, dbType))
                    status = DatabaseConnectionStatus.CanConnect;//success
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CanOpenDatabase()=", ex);
            }

            return status;
        }

        /// <summary>
        /// Opens the database at dbLocation. On success it saves the connection string in the
        /// server config under the provider name that matches dbType, so later repositories use
        /// this database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseConnectionStatus ConnectDb(string dbLocation, string password, bool validateAdminPassword, string adminPassword, string dbType)
        {
            DatabaseConnectionStatus status = DatabaseConnectionStatus.Error;

			// Defaults to the local provider name, so the default branch below keeps it.
			string sqliteProviderType = Resources.localDbProvider;
            try
            {
			    switch (dbType)
			    {
				    case DbType.Local:
					    sqliteProviderType = Resources.localDbProvider;
					    break;
				    case DbType.Server:
					    sqliteProviderType = Resources.serverDbProvider;
					    break;
				    // Any other dbType value, including an empty one, is treated as a SQLite file
				    // given without its extension. For example, "C:\data\ncheck" becomes
				    // "C:\data\ncheck.db". A "SQLITE" path is used exactly as given.
				    default:
					    {
						    //Backward compatibility
						    if (string.IsNullOrEmpty(Path.GetExtension(dbLocation)))
							    dbLocation = dbLocation + Resources.dbExtention_db;
					    }
					    break;
			    }

                // The possibly extended path and the raw dbType are both passed on, and the same
                // values build the saved connection string below.
                status = DataBaseManager.ConnectSqliteDb(dbLocation, password, validateAdminPassword, adminPassword,dbType);

                // The config is written only when the connection succeeds. Other statuses leave
                // the existing connection string untouched.
                if (status == DatabaseConnectionStatus.CanConnect)
                    ServiceUtil.ServerConfig.SetConnectionString(DataBaseManager.GetConnectionString(dbLocation, password,dbType),sqliteProviderType);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CanOpenDatabase()=", ex);
            }

            return status;
        }

        /// <summary>
        /// Imports from an older database into a new SQLite file. It creates the file, sets the
        /// company admin password (which also rewrites the exe configuration), opens the old
        /// database, and copies each user with their groups, templates and logs. The finally block
        /// disconnects DataBaseManager on every exit path, including the early returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseConnectionStatus ConnectAccessdDb(string mdbLocation, string newDbLocation, string password, string adminPassword)
        {
            try
            {
                // Reset so that the progress text for this import counts only logs restored by
                // this run.
                importedLogCount = 0;

                // Same rule as ConnectDb: a location without an extension gets ".db".
                if (string.IsNullOrEmpty(Path.GetExtension(newDbLocation)))
                    newDbLocation = newDbLocation + Resources.dbExtention_db;

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Start creating database with type: sqlite");
                if (!DataBaseManager.CreateNewDatabase(newDbLocation, password, string.Empty))
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Creating new database Expcetion");
                    return DatabaseConnectionStatus.Error;
                }

                // On failure the configuration may already point to the new file, because
                // SetCompanyAdminPassword rewrites it before it looks up the admin.
                if (!SetCompanyAdminPassword(newDbLocation, password, adminPassword))
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("SetCompanyAdmin Failed");
                    return DatabaseConnectionStatus.PasswordConfigurationFailed;
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Connect to new DB");
                // Reads entry [0] from the configuration just written by SetConnectionConfing,
                // which cleared the list and added a single entry. The repositories below
                // therefore work on the new database, not on the injected ones.
                string connectionString = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings[0].ConnectionString;

                CustomerRepository customerRepository = new CustomerRepository(connectionString);
                UserGroupRepository userGroupRepository = new UserGroupRepository(connectionString);
                UserRepository userRepository = new UserRepository(connectionString);
                long customerId = customerRepository.GetFirstCustomerId();

                TaskRepository taskRepository = new TaskRepository(connectionString);
                LocalAdministratorService adminService = new LocalAdministratorService(connectionString, false);
                SettingsRepository settingsRepositoryLocal = new SettingsRepository(connectionString);
                // The first task receives every imported log, so its window is widened first.
                long taskId = taskRepository.GetFirstTaskId();

                // The import needs both a customer and at least one Common group. Otherwise
                // execution falls through to the logged Error return.
                if (customerId != -1)
                {
                    IList<UserGroupWithTasks> attendants = userGroupRepository.GetUserGroupsForCustomer(customerId, UserGroupRole.Common);

                    if (attendants != null && attendants.Count > 0)
                    {
                        // The old database is opened with the same password that was given to the
                        // new file.
                        DatabaseConnectionStatus status = DataBaseManager.Connect(mdbLocation, password);
                        if (status == DatabaseConnectionStatus.CanConnect)
                        {
                            settingsRepositoryLocal.SetPasswordConfigured(customerId, true);

                            importDayBeginTime = DataBaseManager.GetDayBeginTime();
                            NCheck.Core.Model.Task prevTask = taskRepository.GetTask(taskId);
                            // The task starts at the old database's day-begin time and spans
                            // 23:59:59. A day-begin of 06:30:00 gives StartTimeSeconds 23400 and
                            // SpanTimeSeconds 86399, which is just under a full day.
                            prevTask.StartTimeSeconds = (long)Math.Round(new TimeSpan(importDayBeginTime.Hour, importDayBeginTime.Minute, importDayBeginTime.Second).TotalSeconds);
                            prevTask.SpanTimeSeconds = (long)Math.Round(new TimeSpan(23, 59, 59).TotalSeconds);
                            taskRepository.UpdateTask(prevTask);

                            //if access database is connected - you can start import users data
                            List<OldNCheckUser> usersData = DataBaseManager.GetUsersData();

                            int userData_i = 0;
                            int userData_idx = 1;
                            foreach (OldNCheckUser eachUser in usersData)
                            {
                                // Progress text "user n of total", with n counted from 1, plus the
                                // logs restored so far. The same text is passed to RestoreLog.
                                string statusText = string.Format(Resources.UserImportText, userData_idx++, usersData.Count(), importedLogCount);
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(statusText);

                                //insert into database table
                                long userId = -1;

                                // UserId is set to -1 here; AddUser returns the real id through
                                // its out parameter, and that id is used below.
                                User user = new User
                                {
                                    CustomerId = customerId,
                                    CreatedDate = DateTime.Now,
                                    EmailAddress = eachUser.Email,
                                    FirstName = eachUser.Name,
                                    Status = eachUser.IsBlocked ? UserStatus.Blocked : UserStatus.Active,
                                    LastName = eachUser.LastName,
                                    LoginName = eachUser.LoginName,
                                    StringField1 = eachUser.EmpId,
                                    Photo = eachUser.Photo,

                                    UserId = userId,// Updated by the function,
                                    ModifiedDate = DateTime.Now
                                };

                                // Add User
                                bool personNotFound, created_OK;
                                // A user that fails to add is skipped without logging, and the
                                // import still ends with CanConnect.
                                bool success = userRepository.AddUser(user, out userId, out personNotFound, out created_OK);
                                if (success)
                                {
                                    // Each imported user joins the first Common group and the
                                    // ClientAdmin group. A missing ClientAdmin group makes the
                                    // next lines throw, which ends the whole import with Error.
                                    userGroupRepository.AttachUsers(attendants[0].UserGroupId, new List<long> { userId }, false);

                                    UserGroupWithTasks adminGroup = userGroupRepository.GetUserGroupByRole(UserGroupRole.ClientAdmin);
                                    userGroupRepository.AttachUsers(adminGroup.UserGroupId, new List<long> { userId }, false);

                                    //create admin information
                                    RestoreBodyTemplate(userId, userRepository, eachUser, attendants[0], adminService);
                                    // Logs are restored against the widened first task and counted
                                    // into the progress text.
                                    RestoreLog(userId, eachUser, customerId, prevTask, taskRepository, statusText);
                                }

                                userData_i++;
                            }

                            // Returned once the old database opened, however many users were
                            // actually added.
                            return DatabaseConnectionStatus.CanConnect;
                        }
                        else if (status == DatabaseConnectionStatus.Error)
                            return DatabaseConnectionStatus.Error;
                        else
                            return DatabaseConnectionStatus.Error;

                    }
                    // Reached only when no Common group exists. The customer-missing case logs in
                    // the else branch below, and both end in Error.
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("attendants Not Found");
                }
                else
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Cannot get default customer info");

                return DatabaseConnectionStatus.Error;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("connectMdb()=");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return DatabaseConnectionStatus.Error;
            }
            finally
            {
                DataBaseManager.Disconnect();
            }
        }

        /// <summary>
        /// Points the app configuration at dbFile. It then replaces every password record of the
        /// first "DB Administrator" user in the customer's CustomerAdmin groups with one built from
        /// adminPassword, and marks the password as configured. It returns true only on that path;
        /// a missing customer, group or user, or an exception, gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SetCompanyAdminPassword(string dbFile, string password, string adminPassword)
        {
            try
            {
                //Save the configuration file
                SetConnectionConfing(dbFile, password);

                // The empty third argument selects the same default database type that
                // SetConnectionConfing uses, so both strings match.
                string connectionString = DataBaseManager.GetConnectionString(dbFile, password, string.Empty);

                CustomerRepository customerRepository = new CustomerRepository(connectionString);
                UserGroupRepository userGroupRepository = new UserGroupRepository(connectionString);
                UserRepository userRepository = new UserRepository(connectionString);
                SettingsRepository settingsRepositoryLocal = new SettingsRepository(connectionString);
                long customerId = customerRepository.GetFirstCustomerId();

                if (customerId != -1)
                {
                    IList<UserGroupWithTasks> admins = userGroupRepository.GetUserGroupsForCustomer(customerId, UserGroupRole.CustomerAdmin);

                    if (admins != null && admins.Count > 0)
                    {
                        List<long> user_group_ids = new List<long>();
                        foreach (UserGroupWithTasks eachAdminUserGroup in admins)
                        {
                            user_group_ids.Add(eachAdminUserGroup.UserGroupId);
                        }

                        //Get the DB Administrator
                        IList<User> admin_users = userGroupRepository.GetUsersByUserName("DB Administrator", user_group_ids, false);

                        //if the used db updated
                        if (admin_users != null && admin_users.Count > 0)
                        {
                            // Only the first matching user is changed, and only its Password
                            // records are read and removed.
                            IList<IdentificationRecord> idRecords =
                                userRepository.GetIdentificationRecords(admin_users.First().UserId, false, IdentificationType.Password);

                            //remove eariler company admins
                            if (idRecords != null && idRecords.Count > 0)
                            {
                                List<long> idRecordIds = new List<long>();
                                foreach (IdentificationRecord eachIdRecord in idRecords)
                                {
                                    idRecordIds.Add(eachIdRecord.Id);
                                }

                                userRepository.RemoveIdentificationRecords(idRecordIds);
                            }

                            //Add the Company Admin Password
                            //save the password
                            List<IdentificationRecord> LstidentificationRecord = new List<IdentificationRecord>();
                            // The stored value is the UTF-8 bytes of the string from
                            // GetHashedPassword, so any check of this password must repeat both
                            // steps.
                            IdentificationRecord identificationRecordSecurityIdNew = new IdentificationRecord
                            {
                                Id = -1,
                                UserId = admin_users.First().UserId,
                                IdType = IdentificationType.Password,
                                IdentificationValue = Encoding.UTF8.GetBytes(GetHashedPassword(adminPassword))

                            };
                            LstidentificationRecord.Add(identificationRecordSecurityIdNew);
                            userRepository.AddIdentificationRecords(LstidentificationRecord);

                            settingsRepositoryLocal.SetPasswordConfigured(customerId, true);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("SetCompanyAdmin() Fail");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Replaces every connection string in the exe configuration with one entry for dbFile
        /// under the configured name, saves it, and reloads the section. ConnectAccessdDb depends
        /// on this being entry [0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetConnectionConfing(string dbFile, string password)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string connectionString = DataBaseManager.GetConnectionString(dbFile, password, string.Empty);
            ConnectionStringSettings connectionStringSettings = new ConnectionStringSettings { ConnectionString = connectionString, Name = Resources.dbConStringName };
            // The provider name is fixed to SqlClient whatever the database type.
            connectionStringSettings.ProviderName = "System.Data.SqlClient";

            configuration.ConnectionStrings.ConnectionStrings.Clear();
            configuration.ConnectionStrings.ConnectionStrings.Add(connectionStringSettings);

            //Save updates in Configuration section and enforce refresh
            configuration.Save(ConfigurationSaveMode.Modified, true);
            // Waits two seconds between saving and reloading the section. RefreshSection makes the
            // next ConfigurationManager read load connectionStrings from the saved file.
            Thread.Sleep(2000);
            ConfigurationManager.RefreshSection("connectionStrings");
        }

        /// <summary>
        /// Turns the text into ASCII bytes, takes their 16-byte MD5 hash and decodes that with
        /// ASCII, giving a 16-character string. Bytes above 127 decode to '?'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetHashedPassword(string clearChars)
        {

            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();

            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(clearChars);

            bytes = hashProvider.ComputeHash(bytes);

            return System.Text.Encoding.ASCII.GetString(bytes);
        }
    }
    // The database types the clients send to CreateNewDatabase/ConnectDb ("SQLITE", "SQLSERVER"); file-local,
    // as System.Data.DbType is the DbType the other files mean.
    file static class DbType
    {
        /// <summary>
        /// ConnectDb matches these values with a case-sensitive switch, so "sqlite" in lower case
        /// falls into its default branch.
        /// </summary>
        public const string Local = "SQLITE";
        public const string Server = ServiceUtil.StringConstants.SQLSERVER;
    }

    // The database names this file reads with the Module.Utility resources; file-local, the other keys are
    // passed through. The two "providers" are the names ConnectDb stores the connection string under.
    file static class Resources
    {
        /// <summary>
        /// Path.GetExtension returns the extension with its leading dot, so these values include
        /// the dot for both the comparison and the appending.
        /// </summary>
        public const string dbExtention_db = ".db";
        public const string dbExtention_mdf = ".mdf";
        public const string localDbProvider = Module.Utility.Constants.ConnectionStringName;
        public const string serverDbProvider = "CoreDbEntities";
        public const string dbConStringName = Module.Utility.Constants.ConnectionStringName;
        /// <summary>
        /// Each of these text properties reads the shared resource value on every access instead of
        /// holding a constant.
        /// </summary>
        public static string AutoCheckout { get { return Module.Utility.Resources.Resources.AutoCheckout; } }
        public static string DoesNotStartFromFirst { get { return Module.Utility.Resources.Resources.DoesNotStartFromFirst; } }
        public static string SequenceNotFinished { get { return Module.Utility.Resources.Resources.SequenceNotFinished; } }
        public static string UserImportText { get { return Module.Utility.Resources.Resources.UserImportText; } }
    }
}
