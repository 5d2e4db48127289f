/*
 * Handles the administrator service calls for web admin login, identity matching, device and
 * location restrictions, looking up a user on a device, and report schedules. Each call wraps the
 * result of a repository or of MatchSync in an NCheckServiceReturnValue. The methods that catch
 * exceptions log them through NLogger and set Code to Error instead of rethrowing, so callers must
 * check Code. MatchUser, IsDuplicateModality and SinglePersonVarificationEnteriesOut each pass one
 * identification entry at a time to MatchSync. They differ only in the user and flags they pass
 * and in which outputs they keep. Several calls ignore their customer id or fix the customer to 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using log4net;
using log4net.Config;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;

// ReSharper disable once CheckNamespace

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region Static Methods

        /// <summary>
        /// The static constructor creates MatcherLock once for the type, before any instance or
        /// static member is used, so all LocalAdministratorService instances share the same lock
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LocalAdministratorService()
        {
            MatcherLock = new object();
        }

        #endregion

        #region Web Service Calls

        /// <summary>
        /// logs in the user to the webadmin
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> WebAdminLogin(string customerId, string deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData,
            IList<IdentificationTypeValuePair> idData)
        {
            // Only the first idData entry is ever compared. The account is not chosen from the
            // arguments: customerId, deviceCode, role, timeStamp and knownUserData are not read.
            var value = new NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>();
            try
            {
                value.ReturnValue = new UserGroupRoleBasedLoginEventData();
                // The account is always fetched by the fixed name returned from CN9VOhXqef(1832).
                var nUser = _userRepository.GetUserByUserName(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1832));
                // If no account has that name, the call returns UserNotFound. Code is not set on
                // this path, so it keeps the wrapper's initial value.
                if (nUser == null)
                {
                    value.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.UserNotFound;
                    return value;
                }
                // When the account has UserId 1 and GetUseEmptyAdminPassword(1) is on, login
                // succeeds as ClientAdmin without comparing any password.
                if (nUser != null)
                    if (nUser.UserId == 1 && _settingsRepository.GetUseEmptyAdminPassword(1))
                    {
                        value.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess;
                        value.Code = ReturnCode.Ok;
                        value.ReturnValue.UserData = nUser;
                        value.ReturnValue.Role = UserGroupRole.ClientAdmin;
                        return value;
                    }
                // Only Password records are requested, and the Where clause filters to that type
                // again, so every idRecord in the loop has IdType Password.
                var nIdRecords = _userRepository.GetIdentificationRecords(nUser.UserId, false, IdentificationType.Password).Where(dt => dt.IdType == IdentificationType.Password);
                foreach (var idRecord in nIdRecords)
                {
                    // A record matches when the first idData entry has the same type and a
                    // non-empty value equal to the stored value element by element. For example, a
                    // stored {1,2,3} matches {1,2,3} but not {1,2} or an empty value. The first
                    // match returns at once.
                    if (idData != null && idData.First() != null && idRecord != null && idData.First().IdType == idRecord.IdType && idData.First().IdentificationValue.Length > 0 &&
                        idData.First().IdentificationValue.SequenceEqual(idRecord.IdentificationValue))
                    {
                        value.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess;
                        value.Code = ReturnCode.Ok;
                        value.ReturnValue.UserData = nUser;
                        if (idRecord.IdType == IdentificationType.WebUiAdminPassword)
                        {
                            value.ReturnValue.Role = UserGroupRole.NCheckAdmin;
                        }
                        else if (idRecord.IdType == IdentificationType.Password)
                        {
                            value.ReturnValue.Role = UserGroupRole.ClientAdmin;
                        }
                        return value;
                    }
                }
                // No record matched, so the status is UserNotFound even though the account exists,
                // and UserData still carries it. Code again keeps its initial value.
                value.ReturnValue.Status = UserGroupRoleBasedLoginStatusCode.UserNotFound;
                value.ReturnValue.UserData = nUser;
                return value;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76204));
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                // Any exception lands here and sets Code to Error. That includes First() on an
                // empty idData list when at least one password record exists. ReturnValue keeps
                // whatever was set before the throw.
                value.Code = ReturnCode.Error;
            }
            return value;
        }

        /// <summary>
        /// check the user id data against database and return match auth records
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> MatchUser(string customerId, string deviceCode, IList<IdentificationTypeValuePair> idData, bool errorModaltiyAdd)
        {
            // Each idData entry is matched on its own through MatchSync, with no known user and -1
            // as the last argument. The users from every entry go into one list without removing
            // duplicates, so a person matched by two entries appears twice.
            var value = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                value.ReturnValue = new List<User>();
                value.Code = ReturnCode.Ok;
                foreach (var id in idData)
                {
                    bool needCounting;
                    UserGroupRole role;
                    bool overrideAccess;
                    var overrideLocations = new List<int>();
                    // customerId goes through Convert.ToInt64, so a non-numeric id throws and the
                    // call returns Error. The overrideLocations list passed by ref is not read
                    // afterwards.
                    var ret = MatchSync(
                        Convert.ToInt64(customerId), deviceCode,
                        null,
                        id,
                        out needCounting, out role, out overrideAccess,
                        ref overrideLocations, false, true, -1);
                    if (ret != null && ret.ReturnValue != null)
                        foreach (var item in ret.ReturnValue)
                            value.ReturnValue.Add(item);
                    // When MatchSync sets the override flag, a placeholder user with UserId -1 and
                    // CustomerId 1 is appended, so the override shows up as one more result row.
                    // One placeholder is added for each entry that sets the flag.
                    if (overrideAccess)
                        value.ReturnValue.Add(new User()
                        {
                            UserId = -1,
                            FirstName = PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76646),
                            LastName = PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76646),
                            LoginName = PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76646),
                            CustomerId = 1
                        });
                }
            }
            catch (Exception e)
            {
                // A null idData throws at the foreach and ends here with Error. The empty list
                // created earlier, plus any users gathered before the failure, stays in
                // ReturnValue.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76668));
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                value.Code = ReturnCode.Error;
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool IsDuplicateModality(string customerId, string deviceCode, string userId, IList<IdentificationTypeValuePair> idData,
            bool errorModaltiyAdd)
        {
            // MatchSync's third out flag is used as the duplicate answer, and the caller's userId
            // is passed as the last argument instead of -1. MatchSync's returned users are
            // ignored.
            var value = new NCheckServiceReturnValueBool();
            try
            {
                value.ReturnValue = false;

                value.Code = ReturnCode.Ok;
                var isDuplicate = false;
                foreach (var id in idData)
                {
                    bool needCounting;
                    UserGroupRole role;
                    // userId is parsed on every pass. A non-numeric value throws, which gives
                    // Error with ReturnValue still false.
                    var safeUserId = Convert.ToInt64(userId);
                    var overrideLocations = new List<int>();
                    MatchSync(
                        Convert.ToInt64(customerId), deviceCode,
                        null,
                        id,
                        out needCounting, out role, out isDuplicate,
                        ref overrideLocations, false, true, safeUserId);
                    // The answer latches. isDuplicate is overwritten by each MatchSync call, but
                    // once any entry sets it, ReturnValue stays true. With three entries where
                    // only the second reports a duplicate, the result is still true.
                    if (isDuplicate)
                        value.ReturnValue = true;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76668));
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                value.Code = ReturnCode.Error;
            }
            return value;
        }

        /// <summary>
        ///     Matches the identification data of a single person against the database
        /// </summary>
        /// <param name="applyCount">is set when the match needs counting</param>
        /// <returns>the matched users</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<User> SinglePersonVarificationEnteriesOut(long customerId, string deviceCode, User userData,
            IdentificationTypeValuePair idData,
            out bool applyCount,
            out UserGroupRole requiredUserGroupRole)
        {
            // Unlike the public matchers, this passes the known userData and the flag pair (true,
            // false). MatchSync's counting flag and required role are handed straight back through
            // this method's own out parameters.
            applyCount = false;
            IList<User> users = new List<User>();
            var forceAccessOverride = false;

            var overrideLocations = new List<int>();
            var response = MatchSync(
                customerId, deviceCode,
                userData,
                idData,
                out applyCount, out requiredUserGroupRole, out forceAccessOverride, ref overrideLocations, true, false, -1);

            // Any Code other than Ok yields an empty list rather than an error, so the caller
            // cannot tell a failed match from no match.
            if (response.Code == ReturnCode.Ok)
                users = response.ReturnValue;
            return users;
        }

        /// <summary>
        /// Returns Ok and true without reading any argument or touching a repository.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachPersonnelDeviceToUser(string userId, string password, string deviceId)
        {
            return new NCheckServiceReturnValueBool() { Code = ReturnCode.Ok, ReturnValue = true };
        }

        /// <summary>
        /// Returns Ok and true for any userId and deviceId, without any lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool IsPersonnelDeviceAttachedToUser(string userId, string deviceId)
        {
            return new NCheckServiceReturnValueBool() { Code = ReturnCode.Ok, ReturnValue = true };
        }

        /// <summary>
        /// Returns Ok and true; the biometric and ids are not read and nothing is recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool MarkAttendanceFromDevice(string userId, string deviceId, string biometric)
        {
            return new NCheckServiceReturnValueBool() { Code = ReturnCode.Ok, ReturnValue = true };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ImportUserStats> UploadUserList(Stream input)
        {
            // Imports the stream's users for customer 1. There is no try/catch here, so a
            // repository exception reaches the caller instead of becoming Code Error.
            return new NCheckServiceReturnValue<ImportUserStats>() { Code = ReturnCode.Ok, ReturnValue = _userRepository.ImportUsers(1, input) };
        }

        #endregion Web Service Calls

        #region Web Service Configuration calls

        /// <summary>
        /// Only writes an info log entry. uName and pwd are never used, so no credentials change
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCredentials(string uName = "user", string pwd = "user")
        {
            NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76704));
        }

        /// <summary>
        /// Loads the locations which are restricted for the user account or user group
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<GeoLocation>> LoadRestrictedLocations(long customerId, long userGroupId, long userId)
        {
            // customerId is not read. Code starts at Ok and changes only if the repository throws.
            var srv = new NCheckServiceReturnValue<List<GeoLocation>>();
            srv.Code = ReturnCode.Ok;
            try
            {
                // Any userGroupId above zero selects the group's restrictions. Zero or a negative
                // id falls back to the user's own list, so (groupId 0, userId 42) reads user 42's
                // restrictions.
                if (userGroupId > 0)
                {
                    srv.ReturnValue = _eventLoggingRepository.GetRestrictedLocationsForUserGroup(userGroupId);
                }
                else
                {
                    srv.ReturnValue = _eventLoggingRepository.GetRestrictedLocationsForUser(userId);
                }
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        /// <summary>
        /// Loads the enabled devices attached to the user group
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<Device>> LoadAttachedDevices(string customerId, string userGroupId, string userId)
        {
            var srv = new NCheckServiceReturnValue<List<Device>>();
            srv.Code = ReturnCode.Ok;
            try
            {
                // Only userId decides the result: a value above zero loads that id's enabled
                // devices. Zero or a negative value returns Ok with no ReturnValue set, and a
                // non-numeric value gives Error. customerId and userGroupId are not read.
                var safeUserId = Convert.ToInt64(userId);
                if (safeUserId > 0)
                {
                    srv.ReturnValue = _userGroupRepository.GetEnabledDevices(safeUserId);
                }
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachDevicesToUserGroup(string customerId, string userId, IList<long> deviceIdList)
        {
            var srv = new NCheckServiceReturnValueBool();
            srv.Code = ReturnCode.Ok;
            try
            {
                // The parsed userId is passed as the repository's first argument, and the
                // repository's boolean becomes ReturnValue. customerId is not read.
                var safeUserId = Convert.ToInt64(userId);
                srv.ReturnValue = _userGroupRepository.AttachDevicesToUserGroup(safeUserId, deviceIdList);
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool DettachDevicesFromUserGroup(string userId, IList<long> deviceIds)
        {
            var srv = new NCheckServiceReturnValueBool();
            srv.Code = ReturnCode.Ok;
            try
            {
                // The parsed userId is passed as the first argument, as when attaching. The
                // repository's boolean becomes ReturnValue.
                var safeUserId = Convert.ToInt64(userId);
                srv.ReturnValue = _userGroupRepository.DettachDevicesFromUserGroup(safeUserId, deviceIds);
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        /// <summary>
        /// Loads the locations from the location history
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<GeoLocationHistoryImpl>> LoadLocationsFromHistory(string customerId)
        {
            var srv = new NCheckServiceReturnValue<List<GeoLocationHistoryImpl>>();
            srv.Code = ReturnCode.Ok;
            try
            {
                // customerId is not read; the whole location history is returned.
                srv.ReturnValue = _eventLoggingRepository.GetLocationHistory();
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        /// <summary>
        /// Attach the selected entities from history to restriction set
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachLocationRestrictionsFromHistory(long customerId, long userGroupId, long userId, IList<GeoLocation> locationIds)
        {
            var srv = new NCheckServiceReturnValueBool();
            srv.Code = ReturnCode.Ok;
            try
            {
                // Here only -1 means there is no group, whereas LoadRestrictedLocations treats
                // every value up to zero that way. A userGroupId of 0 attaches to group 0 here,
                // but loads the user's restrictions there.
                if (userGroupId != -1)
                {
                    _eventLoggingRepository.AttachLocationRestrictionForUserGroup(userGroupId, locationIds);
                }
                else
                {
                    _eventLoggingRepository.AttachLocationRestrictionForUser(userId, locationIds);
                }
                // ReturnValue becomes true only after the repository call returns. An exception
                // leaves it unset and Code at Error.
                srv.ReturnValue = true;
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        /// <summary>
        /// Remove restricted locations from the restriction list
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool RemoveRestrictedLocations(string customerId, long userGroupId, long userId, long locationId)
        {
            var srv = new NCheckServiceReturnValueBool();
            srv.Code = ReturnCode.Ok;
            try
            {
                // The same -1 rule picks group or user. Only the single locationId is detached,
                // and customerId is not read.
                if (userGroupId != -1)
                {
                    _eventLoggingRepository.DetachLocationRestrictionForUserGroup(userGroupId, locationId);
                }
                else
                {
                    _eventLoggingRepository.DetachLocationRestrictionForUser(userId, locationId);
                }
                srv.ReturnValue = true;
            }
            catch (Exception ex)
            {
                srv.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            return srv;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetImageLogPath(string logImagesPath)
        {
            // Logs the new path, then turns on _saveDbg and stores the path. The path is not
            // checked or created here.
            NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76756) + logImagesPath);
            _saveDbg = true;
            _logImagesPath = logImagesPath;
        }

        #endregion Web Service Configuration calls

        #region list methods to

        /// <summary>
        /// Get all allocation restrictions list for this user or usergroup
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="userId"></param>
        /// <param name="deviceCode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<GeoLocation>> LoadAllRestrictedLocationsForUser(string customerId, string userId, string deviceCode)
        {
            var ret = new NCheckServiceReturnValue<List<GeoLocation>>();
            ret.Code = ReturnCode.Ok;
            try
            {
                // The device lookup runs only when userId is null or equals the string from
                // CN9VOhXqef(55306). Any other userId just logs a message and returns Ok with no
                // ReturnValue.
                if (userId == null || userId == PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(55306))
                {
                    var device = _deviceRepository.GetDeviceByCode(Convert.ToInt64(customerId), deviceCode);
                    if (device != null)
                    {
                        if (device.Status != DeviceStatus.Active)
                        {
                            ret.Code = ReturnCode.DeviceNotActivated;
                        }
                        else
                        {
                            // Convert.ToInt64 maps a null string to 0, so when userId is null the
                            // user is looked up by id 0 on this device.
                            var user = _userRepository.GetUserByDeviceId(Convert.ToInt64(userId), device.DeviceId);
                            if (user != null)
                            {
                                // ReturnValue is set only when a user is found; otherwise Code is
                                // Error with no list.
                                ret.ReturnValue = _userRepository.GetAllLocationRestrictions(user.UserId).ToList<GeoLocation>();
                            }
                            else
                            {
                                ret.Code = ReturnCode.Error;
                            }
                        }
                    }
                    else
                    {
                        // An unknown device code is logged between two fixed message parts and
                        // reported as DeviceNotFound.
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76788) + deviceCode + PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76886));
                        ret.Code = ReturnCode.DeviceNotFound;
                    }
                }
                else
                {
                    NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(76908));
                }
            }
            catch (Exception e)
            {
                ret.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
            return ret;
        }
        #endregion list methods to

        #region Web Service Realize

        #region User Management

        /// <summary>
        /// Finds the users on device which are associeted with user and usergroup
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="deviceCode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ActiveUserView> GetUserWithInfo(string userName, string deviceCode, bool loadRestrictedLocations)
        {
            // The checks run in this order: empty device code, unknown device (always searched
            // under customer 1), inactive device, then a user named userName on that device. The
            // first failure sets its code and nothing more is loaded. loadRestrictedLocations is
            // not read, so restrictions are always loaded.
            var ret = new NCheckServiceReturnValue<ActiveUserView>();
            try
            {
                if (string.IsNullOrEmpty(deviceCode))
                {
                    ret.Code = ReturnCode.DeviceNotFound;
                }
                else
                {
                    var device = _deviceRepository.GetDeviceByCode(1, deviceCode);
                    if (device == null)
                    {
                        ret.Code = ReturnCode.DeviceNotFound;
                    }
                    else
                    {
                        if (device.Status != DeviceStatus.Active)
                        {
                            ret.Code = ReturnCode.DeviceNotActivated;
                        }
                        else
                        {
                            var user = _userRepository.GetUserByDeviceId(userName, device.DeviceId);
                            if (user == null)
                            {
                                ret.Code = ReturnCode.Error;
                            }
                            else
                            {
                                ret.ReturnValue = new ActiveUserView(user);
                                // Restrictions are fetched with the view's UserId, after the view
                                // is built from the found user.
                                ret.ReturnValue.AllRestrictedLocations = _userRepository.GetAllLocationRestrictions(ret.ReturnValue.UserId).ToList<GeoLocation>();
                                // The online status list for customer 1 decides LastEventId. Only
                                // a non-empty list whose first entry is Online gives In; a null or
                                // empty list, or an offline first entry, gives Out.
                                var overrides = _taskRepository.GetUsersOnlineStatus(1, user.UserId);
                                if (overrides != null && overrides.Count > 0 && overrides[0].Online)
                                    ret.ReturnValue.LastEventId = Events.In;
                                else
                                    ret.ReturnValue.LastEventId = Events.Out;
                                // Code is set only here on success. It is never preset, so the
                                // earlier failure branches each set their own code.
                                ret.Code = ReturnCode.Ok;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(70874));
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                // An exception after the view was built leaves that partial view in ReturnValue
                // while Code becomes Error.
                ret.Code = ReturnCode.Error;
            }
            return ret;
        }
        #endregion User Management

        #region Report Scedule

        /// <summary>
        /// Puts the report schedule.
        /// </summary>
        /// <param name="scheduleId">The schedule identifier.</param>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ReportSheduleView> PutReportSchedule(string scheduleId, ReportSheduleView entity)
        {
            var ret = new NCheckServiceReturnValue<ReportSheduleView>();
            ret.Code = ReturnCode.Ok;
            try
            {
                // scheduleId and entity are passed unchanged, and the view the repository returns
                // becomes ReturnValue.
                ret.ReturnValue = _settingsRepository.PutReportSchedule(scheduleId, entity);
            }
            catch (Exception e)
            {
                ret.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
            return ret;
        }

        /// <summary>
        /// Deletes the report schedule.
        /// </summary>
        /// <param name="scheduleId">The schedule identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteReportSchedule(string scheduleId)
        {
            var ret = new NCheckServiceReturnValue();
            ret.Code = ReturnCode.Ok;
            try
            {
                // Code is Ok whether the repository returns true or false. Only an exception turns
                // it to Error, so a schedule that was not deleted is not reported.
                if (_settingsRepository.DeleteReportSchedule(scheduleId))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                ret.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
            return ret;
        }

        /// <summary>
        /// Gets the report schedules.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportSheduleView>> GetReportSchedules(string customerId, int startIndex, int count)
        {
            var ret = new NCheckServiceReturnValue<IList<ReportSheduleView>>();
            ret.Code = ReturnCode.Ok;
            try
            {
                // customerId is not read. startIndex and count are passed straight through to page
                // the schedule list.
                ret.ReturnValue = _settingsRepository.GetReportSchedules(startIndex, count);
            }
            catch (Exception e)
            {
                ret.Code = ReturnCode.Error;
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
            return ret;
        }
        #endregion Report Scedule

        #endregion Web Service Realize
    }
}
