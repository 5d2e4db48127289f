/*
 * Service-side handling of users for an administrator service: it creates, updates, blocks,
 * deletes and lists users, attaches and detaches their identification records and group
 * memberships, and reads customer custom fields. Each public method converts string ids with
 * Convert.ToInt64, calls the user, group, customer or task repositories, and wraps the outcome in
 * an NCheckServiceReturnValue whose Code is set to Ok only on the success path. Any exception is
 * logged and turned into ReturnCode.Error rather than rethrown. Methods that change identification
 * records make the repository change first. Only when the offline flag is false do they then
 * update the in-memory matcher, through RemoveIdentificationRecord,
 * QuerySomeIdentificationRecords, QueryAllIdentificationRecords or
 * Matcher.RemoveAllMatcherTemplates.
 */
using AutoMapper;
using Neurotec.Biometrics;
using Neurotec.Images;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Module.Utility.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region Public members

        /// <summary>
        /// Creates the user when userId is "-1", otherwise updates an existing one, and returns the
        /// user's id in ReturnValue. A new user is added to the AllCommonUsers group and, if the
        /// customer's first attached task has non-admin user groups, also to the first of those
        /// groups. Ok is reported only if every attach that was attempted succeeded. For example, a
        /// new user whose customer has no attached task gets Ok after the AllCommonUsers attach
        /// alone.
        /// </summary>
        public NCheckServiceReturnValueLong PutUser(string userId, User entity)
        {
            NCheckServiceReturnValueLong result = new NCheckServiceReturnValueLong();

            try
            {
                // These flags are filled only by the repository calls below. They are read at the
                // end to turn a non-Ok result into DuplicateRecord.
                bool duplicate = false;
                bool duplicateCustomFields = false;
                // A non-numeric userId throws FormatException and ends in the catch block with
                // ReturnValue -1. A null string converts to 0 and takes the update path.
                long value = Convert.ToInt64(userId);
                if (value != -1)
                {
                    // The update runs only if a user with this id already exists. An unknown id
                    // leaves Code unset and ReturnValue set to that id.
                    User exists = _userRepository.GetUser(value, false);
                    if (exists != null)
                    {
                        // The entity passed in is handed to the repository as is; the parsed id is
                        // used only for the existence check and the returned value.
                        if (_userRepository.UpdateUser(entity, out duplicate, true))
                        {
                            result.Code = ReturnCode.Ok;
                        }
                    }
                }
                else
                {
                    // AddUser writes the new id into value, so ReturnValue and the later
                    // DisablePasswordTemplates call use the id the repository assigned.
                    if (_userRepository.AddUser(entity, out value, out duplicate, out duplicateCustomFields))
                    {
                        // If no group has this role, the next line throws and the whole call
                        // returns Error with ReturnValue -1, even though the user row was already
                        // added.
                        UserGroupWithTasks userGroup =
                            _userGroupRepository.GetUserGroupByRole(UserGroupRole.AllCommonUsers);
                        if (_userGroupRepository.AttachUsers(userGroup.UserGroupId, new long[] { value }, false))
                        {
                            // Only the first task attached to the customer is considered, and only
                            // the first non-admin group of that task receives the user.
                            TaskWithGroups task = _customerRepository.GetAttachedTasks(entity.CustomerId).FirstOrDefault();
                            if (task != null)
                            {
                                IList<UserGroup> attachedUserGroup = _taskRepository.GetAllAttachedNonAdminUserGroups(task.TaskId);

                                if (attachedUserGroup != null && attachedUserGroup.Count > 0)
                                {
                                    if (_userGroupRepository.AttachUsers(attachedUserGroup.First().UserGroupId, new long[] { value }, false))
                                    {
                                        result.Code = ReturnCode.Ok;
                                    }
                                    else
                                    {
                                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("!!!cant attach User to UserGroup");
                                    }
                                }
                                else
                                {
                                    // A task with no non-admin groups still counts as success,
                                    // since the AllCommonUsers attach already succeeded.
                                    result.Code = ReturnCode.Ok;
                                }
                            }
                            else
                            {
                                result.Code = ReturnCode.Ok;
                            }
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("!!!cant attach User to UserGroup");
                        }
                    }
                }
                result.ReturnValue = value;
                // Runs on both the create and update paths, and regardless of whether Code ended
                // up Ok.
                if (entity != null && entity.DisablePassword)
                {
                    DisablePasswordTemplates(value);
                }

                // Duplicate flags only replace a failure code; a successful call is never reported
                // as DuplicateRecord. Either flag alone is enough.
                if (result.Code != ReturnCode.Ok)
                {
                    if (duplicate) result.Code = ReturnCode.DuplicateRecord;
                    if (duplicateCustomFields) result.Code = ReturnCode.DuplicateRecord;
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function PutUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // -1 matches the "new user" marker used on input, so callers can tell no usable id
                // was produced.
                result.ReturnValue = -1;
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Changes only the Status of an existing user: the stored record is loaded, its Status is
        /// overwritten from entity and ModifiedDate is set to local time before saving. A userId of
        /// "-1", an unknown user or a failed update leaves Code unset. A null entity throws inside
        /// the try block and yields Error.
        /// </summary>
        public NCheckServiceReturnValueBool ChangeUserBlockedStatus(string userId, User entity)
        {
            var result = new NCheckServiceReturnValueBool();

            try
            {
                var id = Convert.ToInt64(userId);
                if (id != -1)
                {
                    var user = _userRepository.GetUser(id, true);
                    if (user != null)
                    {
                        user.Status = entity.Status;
                        user.ModifiedDate = DateTime.Now;

                        bool duplicate;
                        if (_userRepository.UpdateUser(user, out duplicate, true))
                        {
                            result.Code = ReturnCode.Ok;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function ChangeUserBlockedStatus");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Removes every RfidTag identification record of the user in one repository call. Nothing
        /// is called when the user has none.
        /// </summary>
        private void DisablePasswordTemplates(long userId)
        {
            var records = _userRepository.GetIdentificationRecords(userId, IdentificationType.RfidTag, false);
            if (records != null && records.Count > 0)
            {
                var removeIds = records.Select(x => x.Id).ToList();

                _userRepository.RemoveIdentificationRecords(removeIds);
            }
        }

        /// <summary>
        /// The matcher-side cleanup runs only after the repository reports the user removed, so a
        /// failed removal leaves both untouched and Code unset.
        /// </summary>
        public NCheckServiceReturnValue DeleteUser(string userId)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                long value = Convert.ToInt64(userId);
                if (_userRepository.RemoveUser(value))
                {
                    RemoveIdentificationRecord(value);

                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Ok is returned even when the repository finds no user; in that case ReturnValue is
        /// whatever GetUser returned for the id.
        /// </summary>
        public NCheckServiceReturnValue<User> GetUser(string userId)
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = _userRepository.GetUser(value, true);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Pages over all users by id with no customer filter; startIndex and count go to the
        /// repository unchanged.
        /// </summary>
        [Obsolete("Use GetUserRangewithParams")]
        public NCheckServiceReturnValue<IList<User>> GetUserRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                result.ReturnValue = _userRepository.GetRangeById(startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// All load and filter flags are passed straight to the repository, which decides how they
        /// shape the returned page for the given customer.
        /// </summary>
        public NCheckServiceReturnValue<IList<User>> GetUserRangeWithParams(string customerId,
            int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                long cid = Convert.ToInt64(customerId);
                result.ReturnValue = _userRepository.GetRangeWithParams(cid, startIndex, count, loadStatus, loadImage, loadBlocked, loadDeleted);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Counts users across all customers; GetUserCountByCustomerId is the per-customer variant.
        /// </summary>
        public NCheckServiceReturnValueInt UserCount()
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = _userRepository.GetUserCount();
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function UserCount");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Same paging contract as GetUserRange, limited to one customer; a non-numeric customerId
        /// gives Error with no list.
        /// </summary>
        public NCheckServiceReturnValue<IList<User>> GetUserRangeByCustomerId(string customerId, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                var cId = Convert.ToInt64(customerId);
                result.ReturnValue = _userRepository.GetRangeByCustomerId(cId, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        public NCheckServiceReturnValueInt GetUserCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                var cId = Convert.ToInt64(customerId);
                result.ReturnValue = _userRepository.GetUserCountByCustomerId(cId);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function UserCount");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Stores the given records for the user and, when a Face record is among them and the
        /// service is online, refreshes that user's matcher entry. The old entry is removed before
        /// the insert and re-queried only after the insert succeeds. Code follows the repository
        /// result, so a failed insert returns Error without an exception.
        /// </summary>
        public NCheckServiceReturnValue AttachIdentificationRecordsToUser(string userId, IList<IdentificationRecord> records)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                // The expression is true exactly when records contain a Face record. With no Face
                // record the condition holds and the tested branch yields false; with one, the
                // condition fails and the result is true. A null records list throws and returns
                // Error.
                var matchTemplate = records.FirstOrDefault(c => c.IdType == IdentificationType.Face) == null
                  && records.FirstOrDefault(c => c.IdType == IdentificationType.Face) == null ?
                     records.FirstOrDefault(c => c.IdType == IdentificationType.Face) != null : true;
                // Removal happens before the repository insert, so when the insert fails the
                // user's matcher entry stays removed until another refresh.
                if (matchTemplate && !offline)
                {
                    RemoveIdentificationRecord(Convert.ToInt64(userId));
                }
                // The records are saved as given; userId is not applied to them here, so each
                // record must already name its user.
                var ret = _userRepository.AddIdentificationRecords(records);
                if (ret)
                {
                    if (matchTemplate && !offline)
                    {
                        QuerySomeIdentificationRecords(new List<long> { Convert.ToInt64(userId) });
                    }
                }
                if (ret)
                {
                    result.Code = ReturnCode.Ok;
                }
                else
                {
                    result.Code = ReturnCode.Error;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function AttachIdentificationRecordsToUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Deletes the records with the given ids, then rebuilds the user's matcher entry by
        /// removing it and re-querying that user. The rebuild runs whatever the types of the
        /// removed records were, and it does not check the offline flag. A failed removal leaves
        /// Code unset and the matcher unchanged.
        /// </summary>
        public NCheckServiceReturnValue DetachIdentificationRecordsFromUser(string userId, IList<long> records)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                if (_userRepository.RemoveIdentificationRecords(records))
                {
                    RemoveIdentificationRecord(Convert.ToInt64(userId));
                    QuerySomeIdentificationRecords(new List<long> { Convert.ToInt64(userId) });
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DetachIdentificationRecordsFromUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Removes all of the user's records of one type, given as the enum's integer value. The
        /// cast on entry accepts any integer without checking it against defined members.
        /// </summary>
        public NCheckServiceReturnValue DetachIdentificationTypeFromUser(string userId, int identificationType)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                IdentificationType type = (IdentificationType)identificationType;
                long id = Convert.ToInt64(userId);

                if (_userRepository.RemoveIdentificationRecordsType(id, identificationType))
                {
                    // All three comparisons test UserName, so the matcher refresh runs only when
                    // UserName records were removed. Other types are removed from the repository
                    // without a matcher refresh.
                    if (type == IdentificationType.UserName || type == IdentificationType.UserName ||
                        type == IdentificationType.UserName)
                    {
                        RemoveIdentificationRecord(Convert.ToInt64(userId));
                        QuerySomeIdentificationRecords(new List<long> { Convert.ToInt64(userId) });
                    }
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DetachIdentificationRecordsFromUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// default(IdentificationType) is the enum's zero value; it is passed as the type argument
        /// and the repository decides how to apply it.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdentificationRecord>> GetAttachedIdentificationRecordsToUser(string userId, bool loadImages)
        {
            NCheckServiceReturnValue<IList<IdentificationRecord>> result = new NCheckServiceReturnValue<IList<IdentificationRecord>>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = _userRepository.GetIdentificationRecords(value, loadImages, default(IdentificationType));
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetAttachedIdentificationRecordsToUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// ReturnValue carries the repository's own success flag. Code is Ok whenever no exception
        /// occurred, so callers must check ReturnValue to know whether anything was cleared.
        /// </summary>
        public NCheckServiceReturnValueBool ClearIdentificationRecords(string userId)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = _userRepository.ClearIdentificationRecords(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function ClearIdentificationRecords");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Returns the groups the repository lists for this user; an unknown id still yields Ok.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToUser(string userId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> result = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = _userRepository.GetAttachedUserGroups(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetAttachedUserGroupsToUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Takes a customer id, not a user id, and returns that customer's user custom field
        /// definitions from the user repository.
        /// </summary>
        public NCheckServiceReturnValue<IList<CustomerToUserCustom>> GetCustomFieldsFromCustomerToUser(string customerId)
        {

            NCheckServiceReturnValue<IList<CustomerToUserCustom>> result = new NCheckServiceReturnValue<IList<CustomerToUserCustom>>();

            try
            {
                long value = Convert.ToInt64(customerId);
                result.ReturnValue = _userRepository.GetCustomerToUserCustomFields(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function GetCustomFieldsFromCustomerToUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Reports removal through ReturnValue rather than Code: 0 when the user was removed and
        /// its matcher entry dropped, -1 when the repository removal failed. Code is Ok in both
        /// cases and Error only on an exception.
        /// </summary>
        public NCheckServiceReturnValueInt CustomDeleteUser(string customerId, string userId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                var id = Convert.ToInt64(userId);
                if (_userRepository.RemoveUser(id))
                {
                    // id is already a long, so this conversion returns it unchanged.
                    RemoveIdentificationRecord(Convert.ToInt64(id));

                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }

            return result;
        }

        /// <summary>
        /// Removes every user through RemoveAll, which takes no customer filter. When the service
        /// is online, the matcher's templates are also cleared. ReturnValue is 0 on success and -1
        /// if the repository reports failure, with Code Ok either way unless an exception occurs.
        /// </summary>
        public NCheckServiceReturnValueInt DeleteAllUsers(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                if (_userRepository.RemoveAll())
                {
                    // In offline mode only the repository is cleared; the matcher is left as it
                    // is.
                    if (!offline)
                    {
                        Matcher.RemoveAllMatcherTemplates();
                    }

                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Deletes every identification record in the repository and, when online, rebuilds the
        /// matcher. The matcher is emptied first and then reloaded through
        /// QueryAllIdentificationRecords, so it ends up holding whatever the repository still
        /// lists. Reversing the two calls would empty the matcher after the reload. ReturnValue
        /// follows the same 0 / -1 convention as DeleteAllUsers.
        /// </summary>
        public NCheckServiceReturnValueInt DeleteAllIdentificationRecords(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                if (_userRepository.RemoveAllIdentificationRecords())
                {
                    if (!offline)
                    {
                        Matcher.RemoveAllMatcherTemplates();
                        QueryAllIdentificationRecords();
                    }

                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }
    }
}
