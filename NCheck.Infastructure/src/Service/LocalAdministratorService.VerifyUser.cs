/*
 * Checks one identification attempt against the user the caller says it is and turns the outcome
 * into a task-enrollment status. VerifyUser resolves the device from a numeric id or a device
 * code, builds a biometric template from the first identification entry (or checks the password
 * for a UserName entry), and identifies it through IdentifyUser. A single match that equals
 * knownUserData then passes block, device-permission and location checks before an event is logged
 * through the event-logging repository. A mismatch can instead save the rejected biometric record.
 * Across calls the service keeps _lastFingerPrintRegistration, which holds each user's last
 * UserName login and its device. Separately, UserGroupRoleBasedLogin grants a role only to a
 * single verified user who belongs to one of the customer's groups holding that role, and the
 * file-local Resources class supplies the message texts read here.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Spatial;
using System.Linq;
using System.Threading.Tasks;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using Neurotec.Biometrics;
using Neurotec.Images;
using Module.Utility.Resources;
using Module.Utility.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<TaskEnrollEventData> VerifyUser(string customerId, string deviceId, string deviceCode, string userId, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address, string locAlt = "-1")
        {
            // The caller's timeStamp is replaced by the server clock, so the result, the logged
            // event and the five-minute check further down all use the moment this call began.
            timeStamp = DateTime.Now;
            DateTime timeStampNow = DateTime.Now;
            // Code starts as Ok, and paths that only set a status (spoof, user not found, blocked,
            // location restricted) return with Code still Ok; only device failures and the outer
            // catch change it.
            var result = new NCheckServiceReturnValue<TaskEnrollEventData>
            {
                Code = ReturnCode.Ok,
                ReturnValue = new TaskEnrollEventData {TimeStamp = timeStamp}
            };
            // These two values are filled by IsLocationRestricted and read later when building the
            // event description; they stay false and 0 unless a bypassable restriction is
            // exceeded.
            bool flag_distance_limit = false;
            double flag_distance_limit_distance = 0;
            Device device = null;
            try
            {
                // A non-numeric deviceId throws here and ends in the outer catch with
                // ReturnCode.Error; Convert.ToInt64 turns a null string into 0, so null is looked
                // up as device 0. The value -1 means "no device id" and switches to the
                // device-code path.
                var id = Convert.ToInt64(deviceId);
                if (id != -1)
                {
                    device = _deviceRepository.GetDevice(id);
                    if (device == null)
                    {
                        // device does not exists...
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotFound;
                        result.Code = ReturnCode.DeviceNotFound;
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(Resources.Service_VerifyUser_IDNotFound, id));
                        return result;
                    }
                    if (device.Status == DeviceStatus.Blocked)
                    {
                        // device is disabled...
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotActivated;
                        result.Code = ReturnCode.DeviceNotActivated;
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(Resources.Service_VerifyUser_DisabledID, id));
                        return result;
                    }
                }
                else
                {
                    // With id -1 and an empty deviceCode, device stays null: the per-device
                    // permission check is skipped and every event counts as attached to the
                    // device.
                    if (!string.IsNullOrEmpty(deviceCode))
                    {
                        // Device codes are looked up per customer, so the same code may exist
                        // under other customers.
                        var devFromCode = _deviceRepository.GetDeviceByCode(Convert.ToInt64(customerId), deviceCode);
                        if (devFromCode == null)
                        {
                            // device does not exists...
                            result.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotFound;
                            result.Code = ReturnCode.DeviceNotFound;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(Resources.Service_VerifyUser_DeviceCodeNotFound, deviceCode));
                            return result;
                        }
                        if (devFromCode.Status == DeviceStatus.Blocked)
                        {
                            // device is disabled...
                            result.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotActivated;
                            result.Code = ReturnCode.DeviceNotActivated;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format(Resources.Service_VerifyUser_DeviceCodeDisabled, deviceCode));
                            return result;
                        }
                        device = devFromCode;
                    }
                }
                bool success = false;
                NTemplate sample = null;
                var matchingUsers = new Dictionary<User, int>();
                var foundMatchingUsers = false;
                // Only the first identification entry is used; an empty idData makes First()
                // throw, which the outer catch turns into ReturnCode.Error. The biometric cases
                // fill sample, while the UserName case checks the password against
                // knownUserData.LoginName and leaves sample null.
                switch (idData.First().IdType)
                {
                    case IdentificationType.Face:
                        CopyFaceRecord(idData.First().IdentificationValue, ref sample);
                        break;

                    case IdentificationType.FaceFromImage:
                        addFaceToTemplate(idData.First().IdentificationValue, ref sample);
                        break;

                    case IdentificationType.Fp:
                        CopyFingerRecord(idData.First().IdentificationValue, ref sample);
                        break;

                    case IdentificationType.Iris:
                        CopyIrisRecord(idData.First().IdentificationValue, ref sample);
                        break;

                    case IdentificationType.UserName:
                        foundMatchingUsers = MatchPassword(knownUserData.LoginName, idData.First().IdentificationValue, IdentificationType.UserName, ref matchingUsers, out success);
                        break;

                    default:
                        throw new NotImplementedException(String.Format(Resources.Service_VerifyUser_NotImplementedBiometricDataType_f, idData.First().IdType));
                }

                // Biometric identification runs only when a template was built, so a UserName
                // attempt depends entirely on the result of MatchPassword.
                if (sample != null)
                {
                    var isSpoofModuleSuccess = false;
                    var isSpoofExpectedUser = false;
                    foundMatchingUsers = IdentifyUser(sample, Convert.ToInt64(customerId),deviceCode, ref matchingUsers, false, -1, out isSpoofModuleSuccess, out isSpoofExpectedUser);

                    // A spoof flagged for the expected user ends the call as VerificationFailed
                    // before any match is evaluated, with no event, geolocation entry or debug
                    // dump.
                    if (isSpoofExpectedUser)
                    {
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.VerificationFailed;
                        return result;
                    }
                }

                // The attempt is accepted only for one matching user whose login name equals
                // knownUserData's, compared case-insensitively through ToUpper. For example, a
                // match "jdoe" against the known "JDoe" passes, but two matching users or a
                // different login fail.
                var isKnownUserMatched = foundMatchingUsers && matchingUsers != null && matchingUsers.Count <= 1 && matchingUsers.First().Key.LoginName.ToUpper() == knownUserData.LoginName.ToUpper();
                if (!isKnownUserMatched)
                {
                    // On a mismatch, an empty match set is reported as UserNotFound, while any
                    // other set (several users, or one user other than the expected one) is
                    // reported as MultipleUsersFound.
                    if (matchingUsers == null || matchingUsers.Count == 0)
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;
                    else
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.MultipleUsersFound;

                    // The rejected biometric record is kept only for biometric types and only when
                    // the customer's setting for saving event-log images is on.
                    if (sample != null && (idData.First().IdType == IdentificationType.FaceFromImage || idData.First().IdType == IdentificationType.Face || idData.First().IdType == IdentificationType.Iris || idData.First().IdType == IdentificationType.Fp))
                    {
                        try
                        {
                            var save = _settingsRepository.GetSaveEventLogImages(Convert.ToInt64(customerId));
                            if (save)
                            {
                                // FaceFromImage is stored under the Face type. The raw image goes
                                // to ImageData, and Data receives the serialized first record of
                                // the matching modality from the template.
                                var saveImage = new ErrorModality
                                {
                                    CustomerId = Convert.ToInt64(customerId),
                                    ImageData = idData.First().ImageValue,
                                    TimeStamp = DateTime.Now,
                                    Type =
                                        idData.First().IdType == IdentificationType.FaceFromImage
                                            ? IdentificationType.Face
                                            : idData.First().IdType,
                                    ErrorModalityId = -1,
                                    Data = null
                                };
                                switch (saveImage.Type)
                                {
                                    case IdentificationType.Face:
                                    case IdentificationType.FaceFromImage:
                                        if (sample.Faces.Records.Count > 0)
                                            saveImage.Data = sample.Faces.Records[0].Save().ToArray();
                                        break;
                                    case IdentificationType.Fp:
                                        if (sample.Fingers.Records.Count > 0)
                                        {
                                            saveImage.Data = sample.Fingers.Records[0].Save().ToArray();
                                        }
                                        break;
                                    case IdentificationType.Iris:
                                        if (sample.Irises.Records.Count > 0)
                                        {
                                            saveImage.Data = sample.Irises.Records[0].Save().ToArray();
                                        }
                                        break;
                                }
                                // Nothing is logged when the template holds no record of that
                                // modality.
                                if (saveImage.Data != null)
                                {
                                    long err;
                                    _eventLoggingRepository.AddErrorModalitiesLog(saveImage, out err);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while saving the image is only logged, so the status
                            // already chosen for the mismatch is returned unchanged.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(Resources.Service_VerifyUser_ImageSaveError);
                            NLogger.GetLogger(ModuleName.Service).LogException(e);

                        }
                    }
                }
                else
                {
                    // success is only set through MatchPassword on the UserName path; when it is
                    // true the matched user gets LowQualityScan and no event is logged.
                    if (success)
                    {
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.LowQualityScan;
                    }
                    else
                    {
                        if (matchingUsers.First().Key.Status == UserStatus.Blocked)
                        {
                            result.ReturnValue.Status = TaskEnrollmentStatusCode.UserBlocked;
                        }
                        else
                        {
                            var user = matchingUsers.First().Key;
                            if (device != null)
                            {
                                // Device permission is checked only when a device was resolved,
                                // and a refusal returns before the location check, photo lookup or
                                // event logging.
                                if (!IsDeviceAllowedForUser(user, device))
                                {
                                    result.ReturnValue.Status = TaskEnrollmentStatusCode.UserBlockedFromDevice;
                                    return result;
                                }
                            }

                            //LOCATION RESTRICTION CHECK
                            if (IsLocationRestricted(user, locLat, locLon, out flag_distance_limit, out flag_distance_limit_distance))
                            {
                                result.ReturnValue.Status = TaskEnrollmentStatusCode.LocationRestricted;
                                return result;
                            }

                            // The photo is put in the result before the event is logged, so it is
                            // returned even if TryAddUserEvent adds nothing.
                            result.ReturnValue.Photo = _userRepository.GetUserPhoto(user.UserId);

                            //SAVE EVENT
                            if (idData.Any(x => x.IdType == IdentificationType.UserName) && _lastFingerPrintRegistration.ContainsKey(user.UserId))
                            {
                                var lastMeasurment = _lastFingerPrintRegistration[user.UserId].GetLastMeasurmentTime();
                                var deviceid = _lastFingerPrintRegistration[user.UserId].DeviceId;

                                // id is the numeric deviceId given by the caller, so logins that
                                // arrived with id -1 match each other here.
                                if (id == deviceid)
                                {
                                    var secondsLastMeasurment = (DateTime.Now - lastMeasurment).TotalSeconds;
                                    if (secondsLastMeasurment < _settingsRepository.GetPermittedMinTimeDistanceForInOut(Convert.ToInt64(customerId)))
                                    {
                                        var online = _taskRepository.GetUsersOnlineStatus(Convert.ToInt64(customerId), user.UserId);

                                        if (online != null && online.Count > 0 && online[0].Online)
                                            result.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                                        else result.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                                        return result;
                                    }
                                }
                            }

                            // Every UserName login that reaches this point overwrites or adds the
                            // user's entry with the current time and the caller's device id; the
                            // window check above reads these entries on later calls.
                            if (idData.Any(x=>x.IdType==IdentificationType.UserName))
                            {
                                if (_lastFingerPrintRegistration.ContainsKey(user.UserId))
                                {
                                    _lastFingerPrintRegistration[user.UserId] = new LastRegistration
                                    {
                                        DateRegistered = DateTime.Now,
                                        DeviceId = id
                                    };
                                }
                                else
                                {
                                    _lastFingerPrintRegistration.Add(user.UserId,
                                        new LastRegistration
                                        {
                                            DateRegistered = DateTime.Now,
                                            DeviceId = id
                                        });
                                }
                            }

                            result.ReturnValue.UserId = user.UserId;
                            result.ReturnValue.UserName = user.FullName;
                            result.ReturnValue.LoginName = user.LoginName;

                            // StringField1 is reported as the employee id, falling back to the N_A
                            // text when it is empty.
                            if (string.IsNullOrEmpty(user.StringField1))
                            {
                                result.ReturnValue.EmployeeId = Resources.N_A;
                            }
                            else
                            {
                                result.ReturnValue.EmployeeId = user.StringField1;
                            }


                            // The N_A text is used only when both coordinates are empty. Otherwise
                            // the text reads, for example, locLat "45.1", locLon "19.8" and the
                            // default locAlt "-1" as "45.1; 19.8 h: -1".
                            if (string.IsNullOrEmpty(locLat) && string.IsNullOrEmpty(locLon))
                            {
                                result.ReturnValue.LatLon = Resources.N_A;
                            }
                            else
                            {
                                result.ReturnValue.LatLon = string.Format("{0}; {1} h: {2}", locLat, locLon, locAlt);
                            }

                            if (string.IsNullOrEmpty(address))
                            {
                                result.ReturnValue.Address = Resources.N_A;
                            }
                            else
                            {
                                result.ReturnValue.Address = address;
                            }

                            // Without a resolved device (deviceId -1 and no device code) every
                            // event is allowed, as in self-enrolment.
                            var userEventData = new UserEventData
                            {
                                DeviceEvents = device == null ? _eventsRepository.GetAllEvents() : _eventsRepository.GetAttachedEventsForDevices(device.DeviceId),
                                AllEvents = _eventsRepository.GetAllEvents(),
                                CustomerId = Convert.ToInt64(customerId),
                                DbGuid = null,
                                EventDevice = device,
                                EventUser = user,
                                IdData = idData,
                                LocLat = locLat,
                                LocLon = locLon,
                                LocAlt = locAlt,
                                TimeStamp = timeStamp,
                                Address = address
                            };

                            // Notes for the event are joined into one description, and the
                            // description is attached only when at least one note applies.
                            var description = string.Empty;
                            if (flag_distance_limit)
                            {
                                description += string.Format(Resources.AllowedDistanceFromReference_f, flag_distance_limit_distance);
                            }
                            // timeStamp was set to the server clock when the call began, so this
                            // difference measures time elapsed since then and adds the
                            // ServerTimeDiff note only past five minutes either way.
                            var timeDif = DateTime.Now - timeStamp;
                            if (Math.Abs(timeDif.TotalMinutes) > 5)
                            {
                                description += string.Format(Resources.ServerTimeDiff, timeDif.TotalMinutes);
                            }
                            if (!string.IsNullOrEmpty(description)) userEventData.Description = description;
                            // result is passed by reference so the event-logging repository can
                            // update it while storing the event.
                            _eventLoggingRepository.TryAddUserEvent(userEventData, ref result, false);
                        }
                    }
                }

                //DB GEOLOCATION CACHE
                if (locLat != null && locLon != null && locLat != Resources.N_A && locLon != Resources.N_A)
                {
                    float lat, lon;
                    float alt = -1;
                    // float.TryParse writes 0 into its out value when parsing fails, so an
                    // unparsable altitude becomes 0 rather than keeping the -1 set above; the
                    // default locAlt "-1" parses to -1.
                    float.TryParse(locLat, out lat);
                    float.TryParse(locLon, out lon);
                    float.TryParse(locAlt, out alt);
                    var loc = new GeoLocationHistoryImpl
                    {
                        Address = address,
                        Lat = lat,
                        Lon = lon,
                        Alt = alt
                    };
                    // The history entry is written on a background task that the call does not
                    // wait for, so the result returns before the write ends. AddGeoLocationHistory
                    // catches its own exceptions so the task does not fault.
                    System.Threading.Tasks.Task.Factory.StartNew(() => AddGeoLocationHistory(loc));
                }
                

                //LOG FACE FOR DID CAPTURE
                try
                {
                    // Only FaceFromImage inputs are dumped. The file prefix is the matched login
                    // name on Success and "UNKNOWN" otherwise, and IdentificationValue must hold
                    // the raw image bytes for the cast.
                    if (_saveDbg)
                    {
                        if (idData.First().IdType == IdentificationType.FaceFromImage)
                        {
                            string prefx = "UNKNOWN";

                            if (result.ReturnValue.Status == TaskEnrollmentStatusCode.Success)
                            {
                                prefx = matchingUsers.First().Key.LoginName;
                            }
                            // The NImage is disposed right after the dump. The surrounding empty
                            // catch keeps any failure here from changing the result.
                            using (NImage image = NImage.FromMemory((byte[])idData.First().IdentificationValue))
                            {
                                Dump(image, prefx);
                            }
                                
                        }
                    }
                }

                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                // Any exception thrown in the steps above ends here. Code becomes Error while the
                // status keeps whatever value it had at that point, which is unset when the
                // failure happened before any status was assigned.
                NLogger.GetLogger(ModuleName.Service).LogError(Resources.Service_VerifyUser_AuthError);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddGeoLocationHistory(GeoLocationHistoryImpl loc)
        {
            try
            {
                // Runs on the background task started in VerifyUser; the exception is logged and
                // not rethrown, since no caller observes the task.
                _eventLoggingRepository.AddLocationInToHistory(loc);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsLocationRestricted(User u, string lat, string lon, out bool flag_distance_limit, out double flag_distance_limit_value)
        {
            // The out values must be assigned before the try, because the catch rethrows and C#
            // requires out parameters to be set on every path.
            flag_distance_limit = false;
            flag_distance_limit_value = 0;
            try
            {
                flag_distance_limit = false;
                flag_distance_limit_value = 0;
                // A user with no location restrictions is never restricted, and the coordinates
                // are not even parsed.
                var locations = _userRepository.GetAllLocationRestrictions(u.UserId);
                if (locations != null && locations.Count > 0)
                {
                    // Missing coordinates are treated as the point 0, 0, so a user with
                    // restrictions is measured from there. A coordinate that is not an
                    // invariant-culture number, such as "45,5", makes double.Parse throw, and the
                    // catch rethrows it.
                    if (lat == null)
                    {
                        lat = "0";
                    }
                    if (lon == null)
                    {
                        lon = "0";
                    }
                    // WKT puts longitude before latitude, and SRID 4326 makes these geography
                    // points whose Distance is returned in metres.
                    var dbLoc = DbGeography.FromText(string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})",
                        double.Parse(lon, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture), double.Parse(lat, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture)), 4326);
                    //select only one restriction
                    GeoLocation locationRestriction = locations.First();
                    // The nearest restriction decides the result. For example, with restrictions
                    // 300 m and 1200 m away whose radii are 500 m and 100 m, the 300 m one is
                    // chosen and passes, even though the farther one would fail.
                    double minDistance = double.MaxValue;
                    foreach (var location in locations)
                    {
                        var db = DbGeography.FromText(string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})",
                        location.Lon, location.Lat), 4326);
                        var distance = dbLoc.Distance(db);
                        // A null distance is skipped, so that restriction is never chosen by this
                        // loop.
                        if (distance != null && distance < minDistance)
                        {
                            minDistance = (double)distance;
                            locationRestriction = location;
                        }
                    }

                    // Beyond the nearest restriction's radius, a bypassable restriction sets the
                    // flag and the distance. For example, 1200 m against a 500 m radius produces
                    // the note "Distance from the reference location: 1200 m." Without bypass the
                    // method returns true and VerifyUser reports LocationRestricted.
                    if (minDistance > locationRestriction.RestrictedRadius)
                    {
                        if (locationRestriction.AllowBypass)
                        {
                            flag_distance_limit = true;
                            flag_distance_limit_value = minDistance;
                        }
                        else
                        {
                            flag_distance_limit = false;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so a failing location check makes
                // VerifyUser return ReturnCode.Error instead of letting the user through.
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                throw;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NTemplate MergeBiomerticData(IList<IdentificationRecord> list)
        {
            // Combines every entry into one template. Face, finger and iris records accumulate in
            // the same buffer in list order, and UserName entries are skipped.
            var buffer = new NTemplate();
            foreach (var idRecord in list)
            {
                switch (idRecord.IdType)
                {
                    case IdentificationType.Face:
                        CopyFaceRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    case IdentificationType.Fp:
                        CopyFingerRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    case IdentificationType.Iris:
                        CopyIrisRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    // C# applies default only when no case matches, whatever its place, so
                    // UserName still reaches its own case. FaceFromImage and any other type throw.
                    default:
                        throw new NotImplementedException(String.Format(Resources.Service_VerifyUser_NotImplementedBiometricDataType_f, idRecord.IdType));
                    case IdentificationType.UserName:
                        break;

                }
            }
            return buffer;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NTemplate MergeBiomerticData(IList<IdentificationTypeValuePair> list)
        {
            var buffer = new NTemplate();
            foreach (var idRecord in list)
            {
                switch (idRecord.IdType)
                {
                    case IdentificationType.Face:
                        CopyFaceRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    case IdentificationType.Fp:
                        CopyFingerRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    case IdentificationType.Iris:
                        CopyIrisRecord(idRecord.IdentificationValue, ref buffer);
                        break;
                    default:
                        throw new NotImplementedException(String.Format(Resources.Service_VerifyUser_NotImplementedBiometricDataType_f, idRecord.IdType));
                    case IdentificationType.UserName:
                        break;

                }
            }
            return buffer;
        }

        /// <summary>
        /// Uses only the first identification entry. Returns UserNotFound on no match, a spoof hit or
        /// a user in none of the customer's groups with the asked role, Success with the asked role
        /// on exactly one match, and MultipleUsersFound on several.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> UserGroupRoleBasedLogin(
            string customerId, string deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData,
            IList<IdentificationTypeValuePair> idData)
        {
            var result = new NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>();
            try
            {
                result.ReturnValue = new UserGroupRoleBasedLoginEventData();

                bool isSpoofExpectedUser = false;

                UserGroupRole storedUserRole;
                // storedUserRole is received but not read below. Whether the user has the role is
                // decided only by group membership.
                var matchingUsers = SinglePersonVarificationEnteriesOut(Convert.ToInt64(customerId),deviceCode, knownUserData,
                    idData.FirstOrDefault(), out isSpoofExpectedUser, out storedUserRole);

                // A spoof flagged for the expected user is reported as UserNotFound, the same
                // status as no match, so a caller cannot tell the two apart.
                if (matchingUsers == null || matchingUsers.Count == 0 || isSpoofExpectedUser)
                {
                    result.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.UserNotFound;
                    return result;
                }
                if (matchingUsers.Count == 1)
                {
                    var user = matchingUsers[0];
                    // Gathers the customer's groups that hold the requested role; the single user
                    // must belong to at least one of them. An empty group list means every user is
                    // refused with UserNotFound.
                    var roleGroupIds = _userGroupRepository.GetUserGroupsForCustomer(Convert.ToInt64(customerId), role).Select(g => g.UserGroupId).ToList();
                    if (!_userGroupRepository.GetUserGroupUserIds(roleGroupIds).Contains(user.UserId))
                    {
                        result.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.UserNotFound;
                        return result;
                    }
                    result.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess;
                    result.Code = ReturnCode.Ok;
                    result.ReturnValue.UserData = user;
                    result.ReturnValue.Role = role;
                    return result;
                }
                else if (matchingUsers.Count > 1)
                {
                    // Several matches are never resolved here; the caller gets MultipleUsersFound
                    // and no user data.
                    result.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.MultipleUsersFound;
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any exception, including a non-numeric customerId, sets ReturnCode.Error, and
                // the status keeps whatever value it had at that point.
                NLogger.GetLogger(ModuleName.Service).LogError(Resources.Service_VerifyUser_AuthError);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
    }
    // The resource texts VerifyUser reads that no resource file of NCheck holds; file-local, so the other
    // service files keep reading Module.Utility.Resources.Resources.
    file static class Resources
    {
        /// <summary>
        /// These names shadow the imported Module.Utility.Resources.Resources inside this file,
        /// because types of the enclosing namespace take precedence over using-imported ones.
        /// </summary>
        public const string Service_VerifyUser_IDNotFound = "VerifyUser: device id {0} not found";
        public const string Service_VerifyUser_DisabledID = "VerifyUser: device id {0} is disabled";
        public const string Service_VerifyUser_DeviceCodeNotFound = "VerifyUser: device code {0} not found";
        public const string Service_VerifyUser_DeviceCodeDisabled = "VerifyUser: device code {0} is disabled";
        public const string Service_VerifyUser_NotImplementedBiometricDataType_f = "VerifyUser: identification type {0} is not implemented";
        public const string Service_VerifyUser_ImageSaveError = "VerifyUser: the unidentified image could not be saved";
        public const string Service_VerifyUser_AuthError = "VerifyUser: error while identifying the user";
        public const string AllowedDistanceFromReference_f = "Distance from the reference location: {0:0} m. ";
        /// <summary>
        /// VerifyUser also compares incoming coordinates with this text, so coordinates sent as
        /// this text are treated as absent for the geolocation history.
        /// </summary>
        public const string N_A = NCheck.Infastructure.Shared.Constants.None;
        /// <summary>
        /// The only entry read from the shared resource file; it is a property rather than a const
        /// because the resource value is fetched at run time.
        /// </summary>
        public static string ServerTimeDiff { get { return Module.Utility.Resources.Resources.ServerTimeDiff; } }
    }
}
