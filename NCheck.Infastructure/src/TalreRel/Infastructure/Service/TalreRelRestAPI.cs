/*
 * Exposes user, attendance-event and face-biometric management as a single-instance WCF REST
 * service, turning each request into calls on an administrator host proxy. The constructor reads
 * the execution mode and, in networked mode, the http base address from the app config, then
 * builds the static proxy that every operation shares. Each public operation first resets the
 * proxy credentials to the service account. It then resolves the target user through
 * GetUserByUserFilter from a code and a refField selector (0 for employee code, 1 for login name)
 * and maps each lookup outcome to a status before making its own proxy call. Outcomes are reported
 * through Status fields on result objects, and biometric uploads return one result entry per
 * submitted record. Face templates are either decoded from a supplied base64 template or extracted
 * from a base64 image with a Neurotec biometric client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Configuration;

using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Images;

using Module.Utility.Shared;
using Module.Utility.Util;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Proxies;


namespace TalreRel.Infastructure.Service
{
    /// <summary>
    /// REST API Service interface implementation
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Single,
        UseSynchronizationContext = false)]
    public class TalreRelRestAPI : INCheckRestAPI
    {
        /// <summary>
        /// Shared by every operation and by the attach helper below. Each call resets its
        /// credentials before use, so no operation depends on credentials left by an earlier
        /// request.
        /// </summary>
        static AdministratorHostProxy administratorHostProxy;

        /// <summary>The password of the service account the REST calls sign in with (the ServicePassword setting).</summary>
        private static string ServicePassword => ConfigurationManager.AppSettings["ServicePassword"] ?? "service";

        /// <summary>
        /// Builds the proxy from whatever GetBindingConfiguration leaves in its out values, even
        /// when it returns false. If the ExecutionMode setting fails to parse, the proxy gets
        /// Standalone, a null host and int.MaxValue as the port.
        /// </summary>
        public TalreRelRestAPI()
        {
            ExecutionMode execMode;
            string host;
            int port;
            string conn;
            GetBindingConfiguration(out execMode, out host, out port, out conn);

            administratorHostProxy = new AdministratorHostProxy(host, port, execMode);
        }

        /// <summary>
        /// Returns true when the settings are read and false after logging any exception. The out
        /// values are first given defaults, then overwritten at the top of the try block, so on
        /// failure the caller sees the values set inside the try, not the MinValue/empty ones.
        /// </summary>
        private bool GetBindingConfiguration(out ExecutionMode exec, out string host, out int port, out string conn)
        {
            exec = ExecutionMode.Standalone;
            host = string.Empty;
            port = int.MinValue;
            conn = string.Empty;
            try
            {
                //Get port and host name
                port = int.MaxValue;
                conn = string.Empty;
                host = null;

                // Enum.Parse throws when the setting is missing or names no ExecutionMode member.
                // That exception lands in the catch below, which makes the method return false.
                exec = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), ConfigurationManager.AppSettings["ExecutionMode"]);
                // Host and port are only looked up in networked mode. In standalone mode host
                // stays null and port stays int.MaxValue.
                if (exec == ExecutionMode.Networked)
                {
                    // If the services section is absent, the 'as' cast yields null and the foreach
                    // below throws, which also ends in the catch.
                    ServicesSection servicesSection =
                        ConfigurationManager.GetSection("system.serviceModel/services") as ServicesSection;
                    foreach (ServiceElement se in servicesSection.Services)
                    {
                        foreach (BaseAddressElement bae in se.Host.BaseAddresses)
                        {
                            if (bae.BaseAddress.Contains("http"))
                            {
                                Uri uri = new Uri(bae.BaseAddress);
                                host = uri.Host;
                                port = uri.Port;
                            }

                        }
                    }
                }



                //Get connection string
                var connection = ConfigurationManager.ConnectionStrings;
                // Only the first entry of the connection string collection is taken. With none,
                // conn stays empty.
                if (connection.Count > 0)
                {
                    conn = connection[0].ConnectionString;
                }

                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error while reading binding configuration");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates or updates the user that code identifies. The code from the path overwrites the
        /// matching field of the body, so it always wins over whatever the body carries. Validation
        /// happens before any write, and the proxy's duplicate codes are mapped to their own
        /// statuses.
        /// </summary>
        public ManageUserResult PutUser(string code, string refField, NCheckUser entity)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageUserResult result = new ManageUserResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            // The conversion flag is checked before the validation flag. An empty code with a bad
            // refField therefore reports InvalidRefrenceField, not InvalidCode.
            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageUserStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageUserStatus.InvalidCode;
                return result;
            }


            // Unlike the other operations, a missing user (null ReturnValue) is not an error here.
            // It selects the create path below.
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageUserStatus.SystemError;
                return result;
            }

            // Cannot throw here: passing the conversion check means refField parsed and was 0 or
            // 1.
            int refFieldType = int.Parse(refField);
            if(refFieldType == 0)
            {
                entity.EmployeeCode = code;
            }
            else if(refFieldType == 1)
            {
                entity.LoginName = code;
            }

            // After the assignment above, one of EmployeeCode or LoginName already holds the code.
            // The body must supply the other, plus first and last name.
            if (string.IsNullOrEmpty(entity.EmployeeCode))
            {
                result.Status = ManageUserStatus.InvalidData;
                return result;
            }
            if (string.IsNullOrEmpty(entity.LoginName))
            {
                result.Status = ManageUserStatus.InvalidData;
                return result;
            }
            if (string.IsNullOrEmpty(entity.FirstName))
            {
                result.Status = ManageUserStatus.InvalidData;
                return result;
            }
            if (string.IsNullOrEmpty(entity.LastName))
            {
                result.Status = ManageUserStatus.InvalidData;
                return result;
            }
            if (entity.Status == UserStatus.NotDefined || entity.Status == UserStatus.NotDefined)
            {
                result.Status = ManageUserStatus.InvalidData;
                return result;
            }

            // Defaults for a new user. UserId stays -1 when no user matched, and that value is
            // what PutUser receives as the id string.
            User user = new User();
            user.UserId = -1;
            user.CustomerId = 1;
            if(userResult.ReturnValue != null)
            {
                // The stored user object is updated in place, so any fields ConvertEntityToModel
                // does not copy keep their stored values.
                user = userResult.ReturnValue;
            }

            // Copies the body fields onto the stored or new user object.
            ConvertEntityToModel(entity, user);

            // A null reply and any code other than the two duplicate codes both map to
            // SystemError. Only the unknown codes are logged.
            NCheckServiceReturnValueLong putResult = administratorHostProxy.PutUser(user.UserId.ToString(), user);
            if (putResult == null)
            {
                result.Status = ManageUserStatus.SystemError;
            }
            else if(putResult.Code != ReturnCode.Ok)
            {
                if (putResult.Code == ReturnCode.DuplicateLoginName)
                {
                    result.Status = ManageUserStatus.DuplicateLoginName;
                }
                else if (putResult.Code == ReturnCode.DuplicateEmployeCode)
                {
                    result.Status = ManageUserStatus.DuplicateEmployeeCode;
                }
                else
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Service replied an error code " + putResult.Code + " when putting user");
                    result.Status = ManageUserStatus.SystemError;
                }
            }
            else
            {
                result.Status = ManageUserStatus.Success;
            }
            return result;
        }

        /// <summary>
        /// The employee code is kept in StringField1. GetUser reads it back from there, so the two
        /// mappings must change together.
        /// </summary>
        private static void ConvertEntityToModel(NCheckUser entity, User user)
        {
            user.FirstName = entity.FirstName;
            user.LastName = entity.LastName;
            user.EmailAddress = entity.Email;
            user.LoginName = entity.LoginName;
            user.StringField1 = entity.EmployeeCode;
            user.LastName = entity.LastName;
            user.Status = entity.Status;
        }

        /// <summary>
        /// Deletes by the user's numeric id after the shared lookup. A user that does not exist
        /// gives UserNotFound rather than SystemError.
        /// </summary>
        public ManageUserResult DeleteUser(string code, string refField)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageUserResult result = new ManageUserResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageUserStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageUserStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageUserStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageUserStatus.UserNotFound;
                return result;
            }

            NCheckServiceReturnValue deleteResult = administratorHostProxy.DeleteUser(userResult.ReturnValue.UserId.ToString());
            if (deleteResult != null && deleteResult.Code == ReturnCode.Ok)
            {
                result.Status = ManageUserStatus.Success;
                return result;
            }

            result.Status = ManageUserStatus.SystemError;
            return result;
        }

        /// <summary>
        /// Returns the user as an NCheckUser, using the inverse of the field mapping in
        /// ConvertEntityToModel. Status is Success only when the user exists.
        /// </summary>
        public ManageUserResult GetUser(string code, string refField)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageUserResult result = new ManageUserResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageUserStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageUserStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageUserStatus.SystemError;
                return result;
            }

            if(userResult.ReturnValue == null)
            {
                result.Status = ManageUserStatus.UserNotFound;
                return result;
            }

            NCheckUser user = new NCheckUser();
            user.FirstName = userResult.ReturnValue.FirstName;
            user.LastName = userResult.ReturnValue.LastName;
            user.Email = userResult.ReturnValue.EmailAddress;
            user.LoginName = userResult.ReturnValue.LoginName;
            user.EmployeeCode = userResult.ReturnValue.StringField1;
            user.LastName = userResult.ReturnValue.LastName;
            user.Status = userResult.ReturnValue.Status;

            result.User = user;
            result.Status = ManageUserStatus.Success;

            return result;
        }

        /// <summary>
        /// Records one attendance event for a user. Event type -1 goes to the offline sync path.
        /// Types 1 and 2 need a shift name that resolves to a task, and that task's enrollment
        /// status becomes the result. Checks run in this order: lookup, body, timestamp, event
        /// type, shift.
        /// </summary>
        public ManageEventResult PutEvent(string code, string refField, string timestamp, NCheckEvent entity)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageEventResult result = new ManageEventResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageEventStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageEventStatus.InvalidCode;
                return result;
            }


            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageEventStatus.SystemError;
                return result;
            }

            if(userResult.ReturnValue == null)
            {
                result.Status = ManageEventStatus.UserNotFound;
                return result;
            }


            // A missing body is reported as InvalidEventType, since there is no type to read.
            if (entity == null)
            {
                result.Status = ManageEventStatus.InvalidEventType;
                return result;
            }

            if (timestamp == null)
            {
                result.Status = ManageEventStatus.InvalidTimeStamp;
                return result;
            }

            // TryParse overwrites the initial value and uses the current culture. For example,
            // "2024-01-02" parses, while "abc" gives InvalidTimeStamp.
            DateTime eventTime = DateTime.Now;
            if (!DateTime.TryParse(timestamp, out eventTime))
            {
                result.Status = ManageEventStatus.InvalidTimeStamp;
                return result;
            }

            // Only -1, 1 and 2 are accepted. Any other value, such as 0 or 3, is rejected before
            // any proxy call.
            if (entity.EventType != -1 &&
                entity.EventType != 1 &&
                entity.EventType != 2)
            {
                result.Status = ManageEventStatus.InvalidEventType;
                return result;
            }

            if (entity.EventType == -1)
            {
                OfflineEventLogData offlineEvent = new OfflineEventLogData();
                offlineEvent.UserId = userResult.ReturnValue.UserId;
                // On this path missing coordinates become an empty string, while the task path
                // below writes DUMMY_LOC instead.
                offlineEvent.Lat = entity.Lat != null ? entity.Lat.ToString() : Common.EMPTY_STRING;
                offlineEvent.Lon = entity.Lon != null ? entity.Lon.ToString() : Common.EMPTY_STRING;
                offlineEvent.Alt = entity.Alt != null ? entity.Alt.ToString() : Common.EMPTY_STRING;
                offlineEvent.TimeStamp = eventTime;
                offlineEvent.Address = entity.Address;   

                // Success depends only on the sync call's Code. The returned SyncEventData is not
                // inspected.
                NCheckServiceReturnValue<SyncEventData> offlneEventResult = administratorHostProxy.SyncAPIEventLogs(offlineEvent);

                if(offlneEventResult == null || offlneEventResult.Code != ReturnCode.Ok)
                {
                    result.Status = ManageEventStatus.SystemError;
                    return result;
                }

                result.Status = ManageEventStatus.Success;
            }
            else
            { 

                // A shift is required for types 1 and 2. An empty name and a name with no matching
                // task both give ShiftNotFound.
                if (String.IsNullOrEmpty(entity.Shift))
                {
                    result.Status = ManageEventStatus.ShiftNotFound;
                    return result;
                }
                NCheckServiceReturnValue<Task> taskResult = administratorHostProxy.GetTaskByName(entity.Shift);
                if (taskResult == null || taskResult.Code != ReturnCode.Ok)
                {
                    result.Status = ManageEventStatus.SystemError;
                    return result;
                }

                if (taskResult.ReturnValue == null)
                {
                    result.Status = ManageEventStatus.ShiftNotFound;
                    return result;
                }

                EventLog eventLog = new EventLog();
                eventLog.TaskId = taskResult.ReturnValue.TaskId;
                eventLog.UserId = userResult.ReturnValue.UserId;
                // Absent coordinates are stored as DUMMY_LOC. Present ones are stored as their
                // string form.
                eventLog.Lat = entity.Lat == null ? Common.DUMMY_LOC : entity.Lat.ToString();
                eventLog.Lon = entity.Lon == null ? Common.DUMMY_LOC : entity.Lon.ToString();
                eventLog.Alt = entity.Alt == null ? Common.DUMMY_LOC : entity.Alt.ToString();
                eventLog.TimeStamp = eventTime;
                // The event type itself (1 or 2) is stored as the event id.
                eventLog.EventId = entity.EventType;
                eventLog.CreatedDate = DateTime.Now;
                eventLog.ModifiedDate = DateTime.Now;
                eventLog.Address = entity.Address;

                NCheckServiceReturnValue<TaskEnrollEventData> taskEventResult = administratorHostProxy.UpdateEventLog(eventLog, false, true);
                if (taskEventResult == null || taskEventResult.Code != ReturnCode.Ok)
                {
                    result.Status = ManageEventStatus.SystemError;
                    return result;
                }

                // The enrollment status returned by the proxy decides the outcome, so a call that
                // succeeds can still report a restriction such as CheckInRestricted.
                result.Status = ConvertEventStatus(taskEventResult.ReturnValue.Status);
            }

            return result;
        }

        /// <summary>
        /// Maps each known enrollment status to its API status. Error, and any status not listed,
        /// give SystemError. A location restriction is reported as CheckInCheckOutRestricted.
        /// </summary>
        private ManageEventStatus ConvertEventStatus(TaskEnrollmentStatusCode status)
        {
            ManageEventStatus result = ManageEventStatus.SystemError;
            switch (status)
            {
                case TaskEnrollmentStatusCode.Success:
                    result = ManageEventStatus.Success;
                    break;
                case TaskEnrollmentStatusCode.UserAlreadyCheckedOut:
                    result = ManageEventStatus.CheckOutRestricted;
                    break;
                case TaskEnrollmentStatusCode.TasksNotFound:
                    result = ManageEventStatus.ShiftNotFound;
                    break;
                case TaskEnrollmentStatusCode.UserAlreadyCheckedIn:
                    result = ManageEventStatus.CheckInRestricted;
                    break;
                case TaskEnrollmentStatusCode.RestrictedTimestamp:
                    result = ManageEventStatus.RestrictedTimestamp;
                    break;
                case TaskEnrollmentStatusCode.Error:
                    result = ManageEventStatus.SystemError;
                    break;
                case TaskEnrollmentStatusCode.LocationRestricted:
                    result = ManageEventStatus.CheckInCheckOutRestricted;
                    break;
                case TaskEnrollmentStatusCode.EventNotFound:
                    result = ManageEventStatus.RecordNotFound;
                    break;
                default:
                    result = ManageEventStatus.SystemError;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Performs the shared lookup and reports input problems through the two flags, which
        /// callers must check before using the result. Example: refField "2" parses but hits the
        /// default case, so the conversion flag is false and the result is null. refField "abc"
        /// fails TryParse, leaving enumRefField at 0, so the employee-code lookup still runs even
        /// though the flag is false.
        /// </summary>
        private NCheckServiceReturnValue<User> GetUserByUserFilter(string filterData, string refField, out bool validateSuccessull , out bool convertionSuccessful)
        {
            NCheckServiceReturnValue<User> userResult = null;
            convertionSuccessful = true;
            validateSuccessull = true;

            // An empty code only clears the flag. The lookup below still runs with it.
            if (String.IsNullOrEmpty(filterData))
            {
                validateSuccessull = false;
            }

            int enumRefField = 0;
            if (!int.TryParse(refField, out enumRefField))
            {
                convertionSuccessful = false;
            }

            switch (enumRefField)
            {
                case 0:
                    userResult = administratorHostProxy.GetUserByEmpCode(filterData);
                    break;
                case 1:
                    // The login-name lookup takes two further arguments, filled with DUMMY_LOC and
                    // "UNKNOWN".
                    userResult = administratorHostProxy.GetUserByUserName(filterData, Common.DUMMY_LOC, "UNKNOWN");
                    break;
                default:
                    convertionSuccessful = false;
                    break;
            }

            return userResult;
        }

        /// <summary>
        /// Lists a user's events between two timestamps. Both bounds must parse, and a null bound
        /// fails TryParse. Each event is converted to an NCheckEvent with its shift description
        /// filled in when the task can be found.
        /// </summary>
        public ManageEventResult GetEvents(string code, string refField, string from, string to)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageEventResult result = new ManageEventResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageEventStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageEventStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageEventStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageEventStatus.UserNotFound;
                return result;
            }

            DateTime fromTime = DateTime.Now;
            if (!DateTime.TryParse(from, out fromTime))
            {
                result.Status = ManageEventStatus.InvalidTimeStamp;
                return result;
            }

            DateTime toTime = DateTime.Now;
            if (!DateTime.TryParse(to, out toTime))
            {
                result.Status = ManageEventStatus.InvalidTimeStamp;
                return result;
            }

            // Only the user id and the two bounds come from the request. All other arguments are
            // fixed values.
            NCheckServiceReturnValue<IList<EventLogView>> eventResult = administratorHostProxy.GetRawEventLogViewRange(1, -1, userResult.ReturnValue.UserId, -1, false, false, fromTime, toTime, -1, -1);
            if (eventResult == null || eventResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageEventStatus.SystemError;
                return result;
            }

            if (eventResult.ReturnValue != null)
            {
                // Getting shift names
                NCheckServiceReturnValue<IList<Task>> taskResult = administratorHostProxy.GetTaskRange(-1, -1);
                foreach (var evt in eventResult.ReturnValue)
                {
                    NCheckEvent e = new NCheckEvent();
                    // The "o" round-trip format is culture-invariant, so the culture argument does
                    // not change the output.
                    e.TimeStamp = evt.TimeStamp.ToString("o", System.Globalization.CultureInfo.CurrentCulture);
                    if (taskResult!= null && taskResult.Code == ReturnCode.Ok && taskResult.ReturnValue != null)
                    {
                        // This is a linear search per event, so the cost grows with events times
                        // tasks. An event whose task no longer exists keeps a null Shift.
                        Task task = taskResult.ReturnValue.Where(x => x.TaskId == evt.TaskId).FirstOrDefault();
                        if (task != null)
                        {
                            e.Shift = task.Description;
                        }
                    }
                    e.Lat = evt.Lat;
                    e.Lon = evt.Lon;
                    e.Alt = evt.Alt;
                    e.Address = evt.Address;
                    e.EventType = (int)evt.EventId;
                    result.Events.Add(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the user's event at an exact timestamp. The parsed time is re-sent in "o"
        /// format, so the proxy gets one format whatever the client sent. A false reply means no
        /// event matched and is reported as RecordNotFound.
        /// </summary>
        public ManageEventResult DeleteEvent(string code, string refField, string timestamp)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageEventResult result = new ManageEventResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageEventStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageEventStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageEventStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageEventStatus.UserNotFound;
                return result;
            }

            DateTime eventTime = DateTime.Now;
            if (!DateTime.TryParse(timestamp, out eventTime))
            {
                result.Status = ManageEventStatus.InvalidTimeStamp;
                return result;
            }

            NCheckServiceReturnValueBool eventResult = administratorHostProxy.DeleteEventLogByTime(userResult.ReturnValue.UserId.ToString(), eventTime.ToString("o", System.Globalization.CultureInfo.CurrentCulture));
            if (eventResult == null || eventResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageEventStatus.SystemError;
                return result;
            }

            // The Code was Ok but nothing was deleted, which is a different outcome from a failed
            // call.
            if (eventResult.ReturnValue == false)
            {
                result.Status = ManageEventStatus.RecordNotFound;
                return result;
            }

            result.Status = ManageEventStatus.Success;
            return result;
        }

        /// <summary>
        /// Reports which face records are attached to the user. Each returned entry carries only
        /// its IdType, so the caller learns how many face records exist but receives no template or
        /// image data. Records of other types are left out.
        /// </summary>
        public ManageBiometrcResult GetIdentificationRecords(string code, string refField)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageBiometrcResult result = new ManageBiometrcResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            if (!convertionSuccessful)
            {
                result.Status = ManageBiometricStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageBiometricStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageBiometricStatus.UserNotFound;
                return result;
            }

            NCheckServiceReturnValue<IList<IdentificationRecord>> recordsResult = administratorHostProxy.GetAttachedIdentificationRecordsToUser(userResult.ReturnValue.UserId.ToString(), false);
            if (recordsResult == null || recordsResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }           

            if (recordsResult.ReturnValue != null)
            {
                foreach (var record in recordsResult.ReturnValue.Where(x => x.IdType == IdentificationType.Face))
                {
                    result.Records.Add(new UserIdentificationRecord() { IdType = IdentificationType.Face });
                }
            };

            return result;
        }

        /// <summary>
        /// Removes every face record from the user in one call. Other identification types are not
        /// touched.
        /// </summary>
        public ManageBiometrcResult DeleteIdentificationRecords(string code, string refField)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageBiometrcResult result = new ManageBiometrcResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            // Validation
            if (!convertionSuccessful)
            {
                result.Status = ManageBiometricStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageBiometricStatus.InvalidCode;
                return result;
            }

            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageBiometricStatus.UserNotFound;
                return result;
            }

            // At the moment we only detach the face identities.
            NCheckServiceReturnValue detachResult = administratorHostProxy.DetachIdentificationTypeFromUser(userResult.ReturnValue.UserId.ToString(), (int)IdentificationType.Face);

            if (detachResult == null || detachResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }

            result.Status = ManageBiometricStatus.Success;
            return result;
        }

        /// <summary>
        /// Replaces the user's face records. All existing face records are detached first, so if
        /// every new record then fails, the user is left with none. Each record is handled on its
        /// own: failures are caught per record and recorded as a status, so one bad record does not
        /// stop the rest.
        /// </summary>
        public ManageBiometrcResult PutIdentificationRecords(string code, string refField, List<UserIdentificationRecord> records)
        {
            administratorHostProxy.ResetCredentials("service", ServicePassword);

            ManageBiometrcResult result = new ManageBiometrcResult();

            bool convertionSuccessful = true;
            bool validateSuccessull = true;

            NCheckServiceReturnValue<User> userResult = GetUserByUserFilter(code, refField, out validateSuccessull, out convertionSuccessful);
            // Validation
            if (!convertionSuccessful)
            {
                result.Status = ManageBiometricStatus.InvalidRefrenceField;
                return result;
            }

            if (!validateSuccessull)
            {
                result.Status = ManageBiometricStatus.InvalidCode;
                return result;
            }
            if (userResult == null || userResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }

            if (userResult.ReturnValue == null)
            {
                result.Status = ManageBiometricStatus.UserNotFound;
                return result;
            }

            // At the moment only Face Identities are supported.
            // So detach all the records before reattach.
            NCheckServiceReturnValue detachResult = administratorHostProxy.DetachIdentificationTypeFromUser(userResult.ReturnValue.UserId.ToString(), (int)IdentificationType.Face);
            // A failed detach stops the whole request before any record is processed.
            if (detachResult == null || detachResult.Code != ReturnCode.Ok)
            {
                result.Status = ManageBiometricStatus.SystemError;
                return result;
            }
            int i = 0;
            foreach (var record in records)
            {
                try
                {
                    // Non-face records are reported as TypeNotSupported and skipped without
                    // touching the proxy.
                    if (record.IdType != IdentificationType.Face)
                    {
                        result.RecordResults.Add(new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.TypeNotSupported });
                        continue;
                    }

                    // A template takes precedence over an image. When both are given, the image is
                    // only stored alongside the decoded template.
                    if (String.IsNullOrEmpty(record.Template) &&
                        String.IsNullOrEmpty(record.Image))
                    {
                        result.RecordResults.Add(new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.NullImageAndTemplate });
                        continue;
                    }

                    if (!String.IsNullOrEmpty(record.Template))
                    {
                        //Decode from template.
                        try
                        {
                            // A bad base64 string, an unreadable template, or an exception raised
                            // by the attach call all end in the inner catch below, which reports
                            // InvalidTemplate.
                            NTemplate t = new NTemplate(Convert.FromBase64String(record.Template));
                            byte[] imageValue = null;
                            if (!String.IsNullOrEmpty(record.Image))
                            {
                                imageValue = Convert.FromBase64String(record.Image);
                            }
                            // Only the first face record of the template is used. A template
                            // without face records throws here and is reported as InvalidTemplate.
                            using (var face = t.Faces.Records[0].Save())
                            {
                                result.RecordResults.Add(AttachIdentityRecordAndGetResult(userResult.ReturnValue, i, face.ToArray(), imageValue));
                            }
                            continue;
                        }
                        catch (Exception)
                        {
                            result.RecordResults.Add(new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.InvalidTemplate });
                            continue;
                        }

                    }

                    //Get template from image by extracting
                    byte[] faceImageData = Convert.FromBase64String(record.Image);
                    using (NBiometricClient client = new NBiometricClient() { UseDeviceManager = false })
                    {
                        // The face thresholds must be set before CreateTemplate, because they
                        // decide which faces extraction accepts.
                        SetupFaceClientDefaults(client);
                        using (NSubject subject = new NSubject())
                        {
                            //Face
                            using (NFace face = new NFace())
                            {
                                using (NImage image = NImage.FromMemory(faceImageData))
                                {
                                    face.Image = image;
                                    face.CaptureOptions = NBiometricCaptureOptions.None;
                                    subject.Faces.Add(face);
                                    // Extraction runs on the face added to the subject. Any status
                                    // other than Ok gives ExtractionFailed for this record.
                                    if (client.CreateTemplate(subject) == NBiometricStatus.Ok)
                                    {
                                        using (NLTemplate template = subject.Faces[0].Objects[0].Template)
                                        {
                                            using (var face1 = template.Records[0].Save())
                                            {
                                                // On this path the stored image is a small resized
                                                // copy, not the upload, whereas the template path
                                                // stores the supplied image bytes unchanged.
                                                using (NImage resized = NCheck.Core.Util.CoreHelper.ResizeImage(face.Image, ImageSize.Small, true))
                                                {
                                                    var templateBuffer = face1.ToArray();
                                                    faceImageData = Module.Utility.Shared.Helper.GetImgBytes(resized);
                                                    result.RecordResults.Add(AttachIdentityRecordAndGetResult(userResult.ReturnValue, i, templateBuffer, faceImageData));
                                                }

                                            }
                                        }
                                    }
                                    else
                                    {
                                        result.RecordResults.Add(new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.ExtractionFailed });
                                    }
                                }
                            }
                        }
                    }


                }
                catch (Exception)
                {
                    result.RecordResults.Add(new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.OperationFailed });
                }

                i++;
            }

            return result;
        }

        /// <summary>
        /// Attaches one face record to the user unless the proxy reports it as a duplicate. A null
        /// reply from either call gives OperationFailed. The duplicate check only looks at
        /// ReturnValue, so a true value gives DuplicatesFound and nothing is attached.
        /// </summary>
        private static UserIdentificationRecordResult AttachIdentityRecordAndGetResult(User userResult, int index, byte[] template, byte[] image)
        {
            UserIdentificationRecordResult resultVal = new UserIdentificationRecordResult();

            IdentificationRecord r = new IdentificationRecord(
                      -1,
                          IdentificationType.Face,
                          image,
                          template,
                          -1);

            r.UserId = userResult.UserId;
            // The same template and image go both into the duplicate check and into the record
            // that gets attached.
            IdentificationTypeValuePair idp = new IdentificationTypeValuePair()
            {
                IdType = IdentificationType.Face,
                IdentificationValue = template,
                ImageValue = image
            };

            // The first argument passes the installation's customer value from Common.
            NCheckServiceReturnValueBool dupResult = administratorHostProxy.IsDuplicateModality(Common.CURRENT_APP_SETTINGS,
                                                                                                Common.DUMMY_LOC,
                                                                                                userResult.UserId.ToString(),
                                                                                                new List<IdentificationTypeValuePair>() { idp }, false);

            if (dupResult == null)
            {
                resultVal = new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.OperationFailed };
            }
            else if (dupResult.ReturnValue == true)
            {
                resultVal = new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.DuplicatesFound };
            }
            else
            {
                // The record is attached on its own, one call per submitted record.
                NCheckServiceReturnValue attachResult = administratorHostProxy.AttachIdentificationRecordsToUser(
                                                                                    userResult.UserId.ToString(),
                                                                                    new List<IdentificationRecord>() { r }
                                                                                );
                if (attachResult == null)
                {
                    resultVal = new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.OperationFailed };
                }
                else if (attachResult.Code != ReturnCode.Ok)
                {
                    resultVal = new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.OperationFailed };
                }
                else
                {
                    resultVal = new UserIdentificationRecordResult() { Status = UserIdentificationRecordStatus.Success };
                }
            }

            return resultVal;
        }

        /// <summary>
        /// Limits face extraction to faces that meet a confidence of 50 and a minimal inter-ocular
        /// distance of 70. An image whose face falls below these limits gives ExtractionFailed in
        /// PutIdentificationRecords.
        /// </summary>
        private void SetupFaceClientDefaults(NBiometricClient client)
        {
            client.FacesConfidenceThreshold = 50;
            client.FacesMinimalInterOcularDistance = 70;
            client.BiometricTypes = NBiometricType.Face;
        }
    }
    // The placeholders this API fills in for values a request leaves out; file-local, as a namespace named
    // Common is in scope here.
    file static class Common
    {
        /// <summary>
        /// Written for missing coordinates on the offline event path.
        /// </summary>
        public const string EMPTY_STRING = "";
        // "No location" (latitude, longitude, altitude, device code), as the admin service writes it.
        public const string DUMMY_LOC = "-1";
        // The customer of this installation.
        public const string CURRENT_APP_SETTINGS = "1";
    }
}
