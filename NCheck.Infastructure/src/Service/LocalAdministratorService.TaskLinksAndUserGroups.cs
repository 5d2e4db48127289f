/*
 * Exposes task links (attendant user groups, ID policies, devices, custom fields) and user group
 * management as service calls, each wrapping a single repository call in a uniform result
 * envelope, except PutUserGroup, which makes several. Most methods turn a string id into a long
 * with Convert.ToInt64 and pass it to _taskRepository or _userGroupRepository. They store the
 * repository result in ReturnValue and set Code. Every method catches any exception, logs a
 * generic error and the exception through NLogger, and sets Code to Error, so nothing is thrown to
 * the caller. The methods share only the two repository fields and need no particular call order.
 */
using System;
using System.Collections.Generic;
using NCheck.Core.Services;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces;
using NCheck.Infastructure.Interfaces.Repositories;
using System.ServiceModel;
using Module.Utility.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// NoInlining keeps this method out of JIT inlining, so it stays a separate frame in stack
        /// traces; the same attribute sits on every method here. The plain Obsolete attribute makes
        /// the compiler warn any caller. Code becomes Ok whenever the repository call returns
        /// without throwing, even if the list it returns is empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToAllTasks(string customerId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> serviceRet = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                // Convert.ToInt64 on a string gives 0 for null, so a null customerId becomes
                // customer 0 rather than an error. "15" becomes 15, but "15a" throws
                // FormatException and "99999999999999999999" throws OverflowException; the catch
                // below turns both into Code Error.
                long realCustomerId = Convert.ToInt64(customerId);

                serviceRet.ReturnValue = _taskRepository.GetAllAttachedNonAdminUserGroups(realCustomerId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The two log calls write a fixed message and then the exception details.
                // ReturnValue is not assigned on this path, so it keeps whatever the new envelope
                // was constructed with.
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }
            return serviceRet;
        }

        /// <summary>
        /// Obsolete like the method above. Unlike the read methods, Code becomes Ok only when the
        /// repository reports success with true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue AttachAttendantGroupsToTask(string taskId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                // When AttachAttendantGroups returns false, no line sets Code, so the caller
                // receives the Code the envelope got when constructed, which is distinct from the
                // Error set in the catch block. userGroupIds is passed on unchanged, so how an
                // empty or null list is handled is up to the repository.
                if (_taskRepository.AttachAttendantGroups(realTaskId, userGroupIds))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Mirrors AttachAttendantGroupsToTask with the same id conversion and true-only Ok rule,
        /// calling DetachAttendantGroups instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue DetachAttendantGroupsFromTask(string taskId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                if (_taskRepository.DetachAttendantGroups(realTaskId, userGroupIds))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Returns the groups from GetAttachedAttendantGroups for one task. Code is Ok whenever no
        /// exception occurs, so an empty result still counts as success.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToTask(string taskId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> serviceRet = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                long realTaskdId = Convert.ToInt64(taskId);

                serviceRet.ReturnValue = _taskRepository.GetAttachedAttendantGroups(realTaskdId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Not marked Obsolete, unlike the attendant group methods above. Policies are passed by
        /// name as strings, not by numeric id, and the list goes to AttachIdPolicies untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachIdPoliciesToTask(string taskId, IList<string> policyNames)
        {

            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                // A false result from the repository leaves Code at its constructed value, as in
                // the other attach and detach methods.
                if (_taskRepository.AttachIdPolicies(realTaskId, policyNames))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Counterpart of AttachIdPoliciesToTask. It sets Ok only when DetachIdPolicies returns
        /// true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachIdPoliciesFromTask(string taskId, IList<string> policyNames)
        {
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                if (_taskRepository.DetachIdPolicies(realTaskId, policyNames))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Reads the policies for one task through GetIdPolicies. A taskId that fails conversion
        /// never reaches the repository; it yields Error with no ReturnValue set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToTask(string taskId)
        {
            NCheckServiceReturnValue<IList<IdPolicy>> serviceRet = new NCheckServiceReturnValue<IList<IdPolicy>>();

            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                serviceRet.ReturnValue = _taskRepository.GetIdPolicies(realTaskId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;

        }

        /// <summary>
        /// Links device ids to a task. The id list is forwarded as given, and success depends only
        /// on the boolean from AttachDevices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachDevicesToTask(string taskId, IList<long> deviceIds)
        {
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                if (_taskRepository.AttachDevices(realTaskId, deviceIds))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Unlinks device ids from a task, with the same conversion, logging and true-only Ok rule
        /// as AttachDevicesToTask.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachDevicesFromTask(string taskId, IList<long> deviceIds)
        {
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                if (_taskRepository.DetachDevices(realTaskId, deviceIds))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// modifyStartTime is a DateTime value type, so it can never be null. It is forwarded
        /// without any time zone or Kind conversion, so the repository compares it exactly as the
        /// caller sent it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Device>> GetModifiedDevicesAttachedToTask(string taskId, DateTime modifyStartTime)
        {
            NCheckServiceReturnValue<IList<Device>> serviceRet = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                long realTaskId = Convert.ToInt64(taskId);

                serviceRet.ReturnValue = _taskRepository.GetModifiedDevicesAttachedToTask(realTaskId, modifyStartTime);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Converts a single device id and passes it to GetTasksForDevices, which returns tasks in
        /// the Core model Task type. The full name NCheck.Core.Model.Task is used to avoid a clash
        /// with System.Threading.Tasks.Task.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<NCheck.Core.Model.Task>> GetTasksForDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<NCheck.Core.Model.Task>> serviceRet = new NCheckServiceReturnValue<IList<NCheck.Core.Model.Task>>();
            try
            {
                long realDeviceId = Convert.ToInt64(deviceId);

                serviceRet.ReturnValue = _taskRepository.GetTasksForDevices(realDeviceId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get the task custom fields of a customer.
        /// </summary>
        /// <param name="customerId">Id of the customer</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<CustomerToTaskCustom>> GetCustomFieldsFromCustomerToTask(string customerId)
        {
            // Same pattern as the other reads. The customer id is converted, the repository list
            // is stored, and Code is Ok unless something throws.
            NCheckServiceReturnValue<IList<CustomerToTaskCustom>> serviceRet = new NCheckServiceReturnValue<IList<CustomerToTaskCustom>>();
            try
            {
                long realCustomerId = Convert.ToInt64(customerId);

                serviceRet.ReturnValue = _taskRepository.GetCustomerToTaskCustomFields(realCustomerId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Returns a boolean envelope instead of the plain or generic one, so the caller gets the
        /// repository's own success flag in ReturnValue as well as Code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachUserGroupToShiftByName(string customerId, string taskName, string userGroup, string sheduleString)
        {
            NCheckServiceReturnValueBool serviceRet = new NCheckServiceReturnValueBool();

            try
            {
                // The three strings are passed without any conversion, so there is no
                // FormatException path here; any exception comes from the repository call itself.
                serviceRet.ReturnValue = _taskRepository.AttachUserGroupsByName( taskName, userGroup, sheduleString);
                // ReturnValue is the result of AttachUserGroupsByName, so its false reaches the
                // caller; the catch block reports false as well. customerId is accepted but not
                // used by this method.
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.ReturnValue = false;
                serviceRet.Code = ReturnCode.Error;
            }
            return serviceRet;
        }

        /// <summary>
        /// Create or update a userGroup
        /// </summary>
        /// <param name="userGroupId">Id of the user group. Set to -1 for new entity</param>
        /// <param name="entity">Filled UserGroup entity</param>
        /// <returns>Returns the Id of the created or updated group, -1 on error</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutUserGroup(string userGroupId, UserGroup entity)
        {
            // Creates a group when userGroupId is "-1" and updates one otherwise, checking group
            // names for duplicates in both cases. ReturnValue always carries the id held in
            // realUserGroupId, and Code records the outcome.
            NCheckServiceReturnValueLong serviceRet = new NCheckServiceReturnValueLong();
            try
            {
                // The parsed value picks the branch. Only the exact value -1 means create, so "0"
                // or a null string, which converts to 0, takes the update branch with id 0.
                long realUserGroupId = Convert.ToInt64(userGroupId);

                if (realUserGroupId != -1)
                {
                    // The update branch first loads the stored group by id. If none is found, no
                    // Code is set and ReturnValue is still the requested id, which the caller
                    // cannot tell apart from other non-Ok outcomes except by Code.
                    UserGroup exisitingGroup = _userGroupRepository.GetUserGroup(realUserGroupId);
                    if (exisitingGroup != null)
                    {
                        // Reading entity.Name here throws if entity is null, and the catch turns
                        // that into Error with ReturnValue -1. The lookup is by name alone,
                        // without a customer id.
                        UserGroup arleadyExists = _userGroupRepository.GetUserGroupByName(entity.Name);
                        // A match on the same id is allowed, so renaming a group to its own
                        // current name is not treated as a duplicate. For example, updating group
                        // 7 to a name that group 9 already has gives DuplicateRecord with
                        // ReturnValue 7.
                        if (arleadyExists != null && arleadyExists.UserGroupId != exisitingGroup.UserGroupId)
                        {
                            serviceRet.Code = ReturnCode.DuplicateRecord;
                        }
                        else
                        {
                            // UpdateUserGroup receives only entity. realUserGroupId is not passed
                            // to it, so the row that gets updated depends on what entity carries,
                            // not on the id that was checked above.
                            if (_userGroupRepository.UpdateUserGroup(entity))
                            {
                                serviceRet.Code = ReturnCode.Ok;
                            }
                        }
                    }
                }
                else
                {
                    // The create branch also rejects a name that is already taken before adding
                    // anything, and then reports DuplicateRecord with ReturnValue still -1.
                    if (_userGroupRepository.GetUserGroupByName(entity.Name) == null)
                    {
                        // AddUserGroup writes the new id into realUserGroupId through the out
                        // parameter, even when it returns false. That written value is what gets
                        // reported below.
                        if (_userGroupRepository.AddUserGroup(entity, out realUserGroupId))
                        {
                            serviceRet.Code = ReturnCode.Ok;
                        }
                    }
                    else
                    {
                        serviceRet.Code = ReturnCode.DuplicateRecord;
                    }
                }

                // Trace: "-1" with a free name and a successful add that assigns id 12 returns 12
                // with Ok. "-1" with a taken name returns -1 with DuplicateRecord. "7" with no
                // group 7 returns 7 with no Code set.
                serviceRet.ReturnValue = realUserGroupId;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // The catch forces ReturnValue to -1, so a conversion failure or repository
                // exception never reports a partial id.
                serviceRet.ReturnValue = -1;
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Deletes a usergroup by Id
        /// </summary>
        /// <param name="userGroupId">The Id of the user group</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteUserGroup(string userGroupId)
        {
            // Converts the id and asks RemoveUserGroup to delete it. A false result, such as an id
            // that is not removed, leaves Code at its constructed value instead of Ok.
            NCheckServiceReturnValue serviceRet = new NCheckServiceReturnValue();
            try
            {
                long realUserGroupId = Convert.ToInt64(userGroupId);
                if (_userGroupRepository.RemoveUserGroup(realUserGroupId))
                {
                    serviceRet.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get a user group by id
        /// </summary>
        /// <param name="userGroupId">Id of the usergroup</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroup> GetUserGroup(string userGroupId)
        {
            // Code is Ok whenever GetUserGroup returns without throwing, even if it finds nothing.
            // Callers must check ReturnValue themselves and cannot rely on Code alone.
            NCheckServiceReturnValue<UserGroup> serviceRet = new NCheckServiceReturnValue<UserGroup>();

            try
            {
                long realUserGroupId = Convert.ToInt64(userGroupId);

                serviceRet.ReturnValue = _userGroupRepository.GetUserGroup(realUserGroupId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get a usergroup by name
        /// </summary>
        /// <param name="userGroupName">Name of the usergroup</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroup> GetUserGroupByName(string userGroupName)
        {
            // The name is passed straight through with no conversion, so only the repository can
            // fail here. A missing group is still reported with Ok.
            NCheckServiceReturnValue<UserGroup> serviceRet = new NCheckServiceReturnValue<UserGroup>();
            try
            {
                serviceRet.ReturnValue = _userGroupRepository.GetUserGroupByName(userGroupName);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// The Obsolete message points callers to GetUserGroupRangeWithRole. startIndex and count
        /// are forwarded without range checks, and this range is not filtered by customer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("Use GetUserGroupRangeWithRole")]
        public NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserGroup>> serviceRet = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                serviceRet.ReturnValue = _userGroupRepository.GetRangeById(startIndex, count);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get a range of userGroups, filltered by customerId and role.
        /// </summary>
        /// <param name="customerId">Id of the customer.</param>
        /// <param name="startIndex">Position of first element.</param>
        /// <param name="count">Amount of elements  to return starting at start index.</param>
        /// <param name="role">Name of the UserGroupRole to filter.</param>
        /// <returns>List of UserGroups</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRangeWithRole(string customerId, int startIndex, int count, string role)
        {
            // Both the customer id and the role string must parse. A failure in either one skips
            // the repository call and yields Error.
            NCheckServiceReturnValue<IList<UserGroup>> serviceRet = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                long realCustomerId = Convert.ToInt64(customerId);

                // Enum.Parse is case sensitive here. A null role throws ArgumentNullException and
                // an unknown name throws ArgumentException, and both land in the catch. A numeric
                // string such as "5" parses even if no role has that value.
                UserGroupRole realRole = (UserGroupRole)Enum.Parse(typeof(UserGroupRole), role);

                serviceRet.ReturnValue = _userGroupRepository.GetRangeWithRoleById(realCustomerId, startIndex, count, realRole);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }


        /// <summary>
        /// Get total amount of UserGroups
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt UserGroupCount()
        {
            // Counts every user group through GetUserGroupCount, with no customer or role filter.
            // On error ReturnValue is left at its constructed value.
            NCheckServiceReturnValueInt serviceRet = new NCheckServiceReturnValueInt();

            try
            {
                serviceRet.ReturnValue = _userGroupRepository.GetUserGroupCount();
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get a range of UserGroups Filtered by customerId
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupRangeByCustomerId(string customerId, int startIndex, int count)
        {
            // Pages the groups of one customer, returned as UserGroupWithTasks. startIndex and
            // count go to GetRangeByCustomerId unchecked, exactly as in GetUserGroupRange.
            NCheckServiceReturnValue<IList<UserGroupWithTasks>> serviceRet = new NCheckServiceReturnValue<IList<UserGroupWithTasks>>();

            try
            {
                long realCustomerId = Convert.ToInt64(customerId);
                serviceRet.ReturnValue = _userGroupRepository.GetRangeByCustomerId(realCustomerId, startIndex, count);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get the total amount of UserGroups, Filtered by CustomerId
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetUserGroupCountByCustomerId(string customerId)
        {
            // Pairs with GetUserGroupRangeByCustomerId to give the total for one customer, which
            // the caller can use to size the pages requested there.
            NCheckServiceReturnValueInt serviceRet = new NCheckServiceReturnValueInt();

            try
            {
                long realCustomerId = Convert.ToInt64(customerId);

                serviceRet.ReturnValue = _userGroupRepository.GetUserGroupCountByCustomerId(realCustomerId);
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }

        /// <summary>
        /// Get the UserGroups of a specified customer with a specified user group role.
        /// </summary>
        /// <param name="customerId">Id of the customer</param>
        /// <param name="role">UserGroupRole to filter</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupByRole(string customerId, string role)
        {
            // The role is parsed inline with the same Enum.Parse rules as
            // GetUserGroupRangeWithRole, and the whole result set is returned without paging.
            NCheckServiceReturnValue<IList<UserGroupWithTasks>> serviceRet = new NCheckServiceReturnValue<IList<UserGroupWithTasks>>();

            try
            {
                long realCustomerId = Convert.ToInt64(customerId);

                serviceRet.ReturnValue = _userGroupRepository.GetUserGroupsForCustomer(realCustomerId, (UserGroupRole)Enum.Parse(typeof(UserGroupRole), role));
                serviceRet.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Besides the two NLogger calls, this catch block also writes the full exception
                // text to standard output. It is the only method here that does so.
                Console.Write(ex.ToString());
                NLogger.GetLogger(ModuleName.Service).LogError(Local.ErrorWhileExecutingCommand);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceRet.Code = ReturnCode.Error;
            }

            return serviceRet;
        }
    }
}
