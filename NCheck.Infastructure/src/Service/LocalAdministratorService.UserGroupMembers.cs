/*
 * Service-layer operations for user groups: attaching and detaching ID policies and users, listing
 * and counting a group's users, looking up single users, uniqueness checks and task schedules.
 * Each method turns its string arguments into numbers or lists, calls one of the class's
 * repository fields (_userGroupRepository, _userRepository or _settingsRepository) and wraps the
 * outcome in a return object whose Code reports the result. Exceptions, including bad number
 * formats, are caught, logged through the Service logger and turned into ReturnCode.Error instead
 * of propagating. Two methods read the ServiceIdLimit setting to get the restriction flag they
 * pass to the user-group repository, while the other attach methods take it from a string argument
 * or fix it to false.
 */
namespace NCheck.Infastructure.Service
{
    using Interfaces.Repositories;
    using Core.Model.Custom;
    using Module.Utility.Util;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Reflection;
    using Core.Model;
    using Core.Services;

    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// Parses the group id and passes the policy names to the repository unchanged. Ok is set
        /// only when the repository returns true; on false, Code keeps whatever value the new
        /// return object started with, so a refusal is not reported as Ok but not as Error either.
        /// A null id string converts to 0 rather than throwing, while text such as "abc" throws
        /// FormatException and ends as Error.
        /// </summary>
        public NCheckServiceReturnValue AttachIdPoliciesToUserGroup(string userGroupId, IList<string> policyNames)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                long id = Convert.ToInt64(userGroupId);
                if (_userGroupRepository.AttachIdPolicies(id, policyNames))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                // The first log call records the full name of the declaring class rather than the
                // method, and the second logs the exception itself. The exception is not rethrown,
                // so the caller learns of the failure only through Code being Error; every catch
                // block below follows this pattern.
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Counterpart of AttachIdPoliciesToUserGroup, with the same id parsing and the same
        /// outcome rule: Ok only when the repository returns true.
        /// </summary>
        public NCheckServiceReturnValue DetachIdPoliciesFromUserGroup(string userGroupId, IList<string> policyNames)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                long id = Convert.ToInt64(userGroupId);
                if (_userGroupRepository.DetachIdPolicies(id, policyNames))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Unlike attach and detach, Ok is set whenever the repository call returns without
        /// throwing, whatever list, empty or not, it hands back.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToUserGroup(string userGroupId)
        {
            NCheckServiceReturnValue<IList<IdPolicy>> result = new NCheckServiceReturnValue<IList<IdPolicy>>();
            try
            {
                long id = Convert.ToInt64(userGroupId);
                result.ReturnValue = _userGroupRepository.GetIdPolicies(id);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Passes false as the restriction flag to AttachUsers. AttachUsersToUserGroupFlagged is
        /// the variant that lets the caller choose the flag.
        /// </summary>
        public NCheckServiceReturnValue AttachUsersToUserGroup(string userGroupId, IList<long> userIds)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                // An empty list is reported as Ok without calling the repository or parsing
                // userGroupId, so the group id is not validated in that case. A null list throws
                // here and ends as Error.
                if (userIds.Count == 0)
                {
                    result.Code = ReturnCode.Ok;
                    return result;
                }

                long id = Convert.ToInt64(userGroupId);
                if (_userGroupRepository.AttachUsers(id, userIds,false))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Same flow as AttachUsersToUserGroup, except that the restriction flag comes from the
        /// restrictToOne text.
        /// </summary>
        public NCheckServiceReturnValue AttachUsersToUserGroupFlagged(string userGroupId, string restrictToOne, IList<long> userIds)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                if (userIds.Count == 0)
                {
                    result.Code = ReturnCode.Ok;
                    return result;
                }

                long id = Convert.ToInt64(userGroupId);
                bool isRestricted = false;
                // bool.TryParse accepts only "true" or "false" in any letter case, with
                // surrounding whitespace allowed. Anything else, including null or "1", leaves
                // isRestricted false without throwing, so a bad flag attaches the users
                // unrestricted.
                bool.TryParse(restrictToOne, out isRestricted);
				

				if (_userGroupRepository.AttachUsers(id, userIds, isRestricted))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Works with names instead of ids. The group name and the split user names go straight to
        /// the name-based AttachUsers overload, and the restriction flag comes from the
        /// ServiceIdLimit setting rather than from the caller.
        /// </summary>
        public NCheckServiceReturnValue AttachUsersToUserGroupByName(string userGroupName, string userNames)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            // Code is set to OperationFailed before the repository call. Only a true result from
            // the repository changes it to Ok; an exception changes it to Error.
            result.Code = ReturnCode.OperationFailed;

            try
            {
                bool isRestricted = false;
                // Calls this service's own GetSettingByKeys with customer "0" and empty middle
                // keys. Only ReturnValue is inspected, not the lookup's Code, and only its first
                // entry is read; a null or empty list keeps isRestricted false.
                NCheckServiceReturnValue<IList<DbSetting>> settings = GetSettingByKeys("0", "", "", SettingsEnum.ServiceIdLimit.ToString());
                if (settings.ReturnValue != null && settings.ReturnValue.Count > 0)
                    bool.TryParse(settings.ReturnValue[0].SettingsValue, out isRestricted);

                // Splits on commas only. "ann,bob" gives two names, "ann, bob" keeps the leading
                // space on the second, and an empty string yields one empty name. A null userNames
                // throws and is reported as Error.
                string[] strUserNames = userNames.Split(',');
                if (_userGroupRepository.AttachUsers(userGroupName, strUserNames, isRestricted))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }

            return result;
        }
        /// <summary>
        /// Has the same empty-list shortcut as the attach methods; otherwise Ok is set only when
        /// DetachUsers returns true. No restriction flag is involved in removal.
        /// </summary>
        public NCheckServiceReturnValue DetachUsersFromUserGroup(string userGroupId, IList<long> userIds)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                if (userIds.Count == 0)
                {
                    result.Code = ReturnCode.Ok;
                    return result;
                }

                long id = Convert.ToInt64(userGroupId);
                if (_userGroupRepository.DetachUsers(id, userIds))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Returns a page of active users across several groups. It reads the customer's
        /// ServiceIdLimit flag straight from the settings repository and parses the comma-separated
        /// group ids. It then hands GetAttachedUsers the paging, sort property, direction,
        /// updatedAfter, image option and flag, together with two fixed true arguments.
        /// </summary>
        public NCheckServiceReturnValue<IList<ActiveUserView>> GetAttachedUsersToUserGroups(string customerId, string userGroupIds, int startIndex, int count, string sortPorperty, DateTime updatedAfter, bool isDescending, bool loadImage = false)
        {
            NCheckServiceReturnValue<IList<ActiveUserView>> result = new NCheckServiceReturnValue<IList<ActiveUserView>>();
            try
            {
                bool isRestricted = false;
                // Unlike AttachUsersToUserGroupByName, the setting is looked up for the given
                // customer, with -1 as the second key. A non-numeric customerId throws before any
                // users are fetched.
                IList<DbSetting> settings= _settingsRepository.GetSettingByKeys(Convert.ToInt64(customerId),-1, "", SettingsEnum.ServiceIdLimit.ToString());
                if (settings!=null && settings.Count > 0)
                    bool.TryParse(settings[0].SettingsValue, out isRestricted);

                // Each comma-separated piece must parse as a long, so "3,7" gives [3, 7]. An empty
                // or trailing piece, such as in "3,", throws FormatException, and the whole call
                // returns Error with no ReturnValue set.
                List<long> ids= Array.ConvertAll(userGroupIds.Split(',').ToArray(), long.Parse).ToList();
                result.ReturnValue =_userGroupRepository.GetAttachedUsers(ids, updatedAfter, startIndex, count, sortPorperty, isDescending, loadImage,true,true, isRestricted);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        public NCheckServiceReturnValue<IList<User>> GetAttachedUsersToUserGroupsByFilter(string customerId, string userGroupIds, string filterField, String value)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                // Group ids are parsed as in GetAttachedUsersToUserGroups. filterField and value
                // go to the repository unchanged.
                List<long> ids = Array.ConvertAll(userGroupIds.Split(',').ToArray(), long.Parse).ToList();
                result.ReturnValue = _userGroupRepository.GetAttachedUsersToUserGroupByFilter(ids, filterField,value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// loadImage arrives as text and goes through Convert.ToBoolean. "True" or "false" in any
        /// letter case works and null gives false, but other text such as "yes" throws
        /// FormatException and ends as Error.
        /// </summary>
        public NCheckServiceReturnValueInt GetAttachedUsersCountToUserGroups(string customerId, string userGroupIds, string loadImage = "False")
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                List<long> ids = Array.ConvertAll(userGroupIds.Split(',').ToArray(), long.Parse).ToList();
                result.ReturnValue = _userGroupRepository.GetAttachedUsersCount(ids, Convert.ToBoolean(loadImage));
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// With group ids, the search covers only those groups; with null or empty ids, it falls
        /// back to a lookup by name in the user repository. Either way only the first match is
        /// used, and no match still yields Ok with ReturnValue left unassigned.
        /// </summary>
        public NCheckServiceReturnValue<User>  GetUserByUserName(string userName, string userGroupIds, string loadImage = "False")
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
            try
            {
                IList<User> users = new List<User>();
                // An empty string takes the fallback path. A whitespace-only string does not, and
                // it fails in long.Parse, ending as Error.
                if (userGroupIds != null && !userGroupIds.Equals(""))
                {
                    List<long> ids = Array.ConvertAll(userGroupIds.Split(',').ToArray(), long.Parse).ToList();
                    users = _userGroupRepository.GetUsersByUserName(userName, ids, Convert.ToBoolean(loadImage));
                }
                else
                {
                    User user = _userRepository.GetUserByUserName(userName);
                    if (user != null)
                        users.Add(user);
                }

                if (users.Count > 0)
                {
                    // The returned User is a new object filled with the listed properties of the
                    // first match, and any property not copied here keeps its default value.
                    // Adding a property to the result therefore means adding a line here and in
                    // GetUserByEmpCode.
                    User u = new User();
                    u.FirstName = users[0].FirstName;
                    u.LastName = users[0].LastName;
                    u.LoginName = users[0].LoginName;
                    u.UserId = users[0].UserId;
                    u.CreatedDate = users[0].CreatedDate;
                    u.CustomerId = users[0].CustomerId;
                    u.EmailAddress = users[0].EmailAddress;
                    u.LongField1 = users[0].LongField1;
                    u.LongField2 = users[0].LongField2;
                    u.LongField3 = users[0].LongField3;
                    u.LongField4 = users[0].LongField4;
                    u.LongField5 = users[0].LongField5;
                    u.DisablePassword = users[0].DisablePassword;
                    u.ModifiedDate = users[0].ModifiedDate;
                    u.Photo = users[0].Photo;
                    u.Status = users[0].Status;
                    u.StringField1 = users[0].StringField1;
                    u.StringField2 = users[0].StringField2;
                    u.StringField3 = users[0].StringField3;
                    u.StringField4 = users[0].StringField4;
                    u.StringField5 = users[0].StringField5;

                    result.ReturnValue = u;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Looks up one user by employee code and returns a property-by-property copy, built the
        /// same way as in GetUserByUserName.
        /// </summary>
        public NCheckServiceReturnValue<User> GetUserByEmpCode(string empCode)
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
            result.ReturnValue = null;
            try
            {
                // A null or empty code returns at once, before Code is assigned. The caller then
                // gets the return object's initial Code and a null ReturnValue.
                if (String.IsNullOrEmpty(empCode))
                    return result;

                User user = _userRepository.GetUserByEmployeeCode(empCode);
                if (user != null)
                {
                    User u = new User();
                    u.FirstName = user.FirstName;
                    u.LastName = user.LastName;
                    u.LoginName = user.LoginName;
                    u.UserId = user.UserId;
                    u.CreatedDate = user.CreatedDate;
                    u.CustomerId = user.CustomerId;
                    u.EmailAddress = user.EmailAddress;
                    u.LongField1 = user.LongField1;
                    u.LongField2 = user.LongField2;
                    u.LongField3 = user.LongField3;
                    u.LongField4 = user.LongField4;
                    u.LongField5 = user.LongField5;
                    u.DisablePassword = user.DisablePassword;
                    u.ModifiedDate = user.ModifiedDate;
                    u.Photo = user.Photo;
                    u.Status = user.Status;
                    u.StringField1 = user.StringField1;
                    u.StringField2 = user.StringField2;
                    u.StringField3 = user.StringField3;
                    u.StringField4 = user.StringField4;
                    u.StringField5 = user.StringField5;

                    result.ReturnValue = u;
                }
                // Also reached when no user matches, so Ok with a null ReturnValue means the code
                // was not found.
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Parses the customer id and returns the repository's custom-field list as it is, with Ok
        /// on any call that does not throw.
        /// </summary>
        public NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>> GetCustomFieldsFromCustomerToUserGroup(string customerId)
        {
            NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>> result = new NCheckServiceReturnValue<IList<CustomerToUserGroupCustom>>();
            try
            {
                long id = Convert.ToInt64(customerId);
                result.ReturnValue = _userGroupRepository.GetCustomerToUserGroupCustomFields(id);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// ReturnValue carries the repository's answer, and Code only says whether the check ran. A
        /// false ReturnValue with Ok means the name is not unique, while Error leaves ReturnValue
        /// unset and says nothing about uniqueness.
        /// </summary>
        public NCheckServiceReturnValueBool IsUniqueUserName(string customerId, string userName)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                long id = Convert.ToInt64(customerId);
                result.ReturnValue = _userGroupRepository.IsUniqueUserName(id, userName);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Both ids are parsed before the call. The byte array is passed through unchanged, with no
        /// null or length check here.
        /// </summary>
        public NCheckServiceReturnValueBool IsUniqueRfid(string customerId, string userId, byte[] password)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                long id = Convert.ToInt64(customerId);
                result.ReturnValue = _userGroupRepository.IsUniqueRfid(id, Convert.ToInt64(userId),password);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Same shape as IsUniqueRfid, but it calls the repository's barcode check instead.
        /// </summary>
        public NCheckServiceReturnValueBool IsUniqueBarcode(string customerId, string userId, byte[] password)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                long id = Convert.ToInt64(customerId);
                result.ReturnValue = _userGroupRepository.IsUniqueBarcode(id, Convert.ToInt64(userId), password);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// Wraps the single group id in a one-element list because the repository check takes a
        /// list of groups.
        /// </summary>
        public NCheckServiceReturnValueBool IsUniqueUserCustomStringField1(string fieldValue, string userGroupId)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                long id = Convert.ToInt64(userGroupId);
                result.ReturnValue = _userGroupRepository.IsUniqueStringField1Value(fieldValue, new List<long> { id });
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Both customerId and taskId must be numeric. If either conversion fails, the call ends as
        /// Error and no list is returned.
        /// </summary>
        public NCheckServiceReturnValue<IList<TaskToUserGroupShedule>> GetUserGroupToTaskShedule(string customerId, string taskId)
        {
            NCheckServiceReturnValue<IList<TaskToUserGroupShedule>> result = new NCheckServiceReturnValue<IList<TaskToUserGroupShedule>>();
            try
            {
                long cid = Convert.ToInt64(customerId);
                long tId = Convert.ToInt64(taskId);
                result.ReturnValue = _userGroupRepository.GetUserGroupToTaskShedule(cid, tId);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
        /// <summary>
        /// The schedule list goes to the repository as given, with no null or empty check here. Ok
        /// is set only when the repository reports true.
        /// </summary>
        public NCheckServiceReturnValue SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                if (_userGroupRepository.SetUserGroupToTaskShedule(shedule))
                {
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().ReflectedType.FullName);
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                result.Code = ReturnCode.Error;
            }          
            return result;
        }
    }
}
