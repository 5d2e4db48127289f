using AutoMapper;
using Neurotec.Biometrics;
using Neurotec.Images;
using NCheck.Core.Helpers;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Services.Notification;
using NCheck.Infastructure.Identity;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Interfaces.Services;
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

        public NCheckServiceReturnValueLong PutUser(string userId, User entity)
        {
            NCheckServiceReturnValueLong result = new NCheckServiceReturnValueLong();

            try
            {
                bool duplicate = false;
                bool duplicateCustomFields = false;
                long value = Convert.ToInt64(userId);
                if (value != -1)
                {
                    User exists = ffYSj5kUvK.GetUser(value, false);
                    if (exists != null)
                    {
                        if (ffYSj5kUvK.UpdateUser(entity, out duplicate, true))
                        {
                            result.Code = ReturnCode.Ok;
                        }
                    }
                }
                else
                {
                    if (ffYSj5kUvK.AddUser(entity, out value, out duplicate, out duplicateCustomFields))
                    {
                        UserGroupWithTasks userGroup =
                            bSBSk2nTwD.GetUserGroupByRole(UserGroupRole.WebAdmins);
                        if (bSBSk2nTwD.AttachUsers(userGroup.UserGroupId, new long[] { value }, false))
                        {
                            TaskWithGroups task = sgkS1dwwlf.GetAttachedTasks(entity.CustomerId).FirstOrDefault();
                            if (task != null)
                            {
                                IList<UserGroup> attachedUserGroup = sveSZSvhaF.GetAllAttachedNonAdminUserGroups(task.TaskId);

                                if (attachedUserGroup != null && attachedUserGroup.Count > 0)
                                {
                                    if (bSBSk2nTwD.AttachUsers(attachedUserGroup.First().UserGroupId, new long[] { value }, false))
                                    {
                                        result.Code = ReturnCode.Ok;
                                    }
                                    else
                                    {
                                        NLogger.GetLogger(ModuleName.NCheckCore).LogInfoMessage("!!!cant attach User to UserGroup");
                                    }
                                }
                                else
                                {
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
                            NLogger.GetLogger(ModuleName.NCheckCore).LogInfoMessage("!!!cant attach User to UserGroup");
                        }
                    }
                }
                result.ReturnValue = value;
                if (entity != null && entity.DisablePassword)
                {
                    DisablePasswordTemplates(value);
                }

                if (result.Code != ReturnCode.Ok)
                {
                    if (duplicate) result.Code = ReturnCode.UserExists;
                    if (duplicateCustomFields) result.Code = ReturnCode.CustomFieldAlreadyExists;
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function PutUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.ReturnValue = -1;
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValueBool ChangeUserBlockedStatus(string userId, User entity)
        {
            var result = new NCheckServiceReturnValueBool();

            try
            {
                var id = Convert.ToInt64(userId);
                if (id != -1)
                {
                    var user = ffYSj5kUvK.GetUser(id, true);
                    if (user != null)
                    {
                        user.Status = entity.Status;
                        user.ModifiedDate = DateTime.Now;

                        bool duplicate;
                        if (ffYSj5kUvK.UpdateUser(user, out duplicate, true))
                        {
                            result.Code = ReturnCode.Ok;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function ChangeUserBlockedStatus");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        private void DisablePasswordTemplates(long userId)
        {
            var records = ffYSj5kUvK.GetIdentificationRecords(userId, IdentificationType.CardPin, false);
            if (records != null && records.Count > 0)
            {
                var removeIds = records.Select(x => x.IdentificationRecordId).ToList();

                ffYSj5kUvK.RemoveIdentificationRecords(removeIds);
            }
        }

        public NCheckServiceReturnValue DeleteUser(string userId)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                long value = Convert.ToInt64(userId);
                if (ffYSj5kUvK.RemoveUser(value))
                {
                    RemoveMatcherTemplate(value);

                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<User> GetUser(string userId)
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = ffYSj5kUvK.GetUser(value, true);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        [Obsolete("Use GetUserRangewithParams")]
        public NCheckServiceReturnValue<IList<User>> GetUserRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                result.ReturnValue = ffYSj5kUvK.GetRangeById(startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<IList<User>> GetUserRangeWithParams(string customerId,
            int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                long cid = Convert.ToInt64(customerId);
                result.ReturnValue = ffYSj5kUvK.GetRangeWithParams(cid, startIndex, count, loadStatus, loadImage, loadBlocked, loadDeleted);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValueInt UserCount()
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = ffYSj5kUvK.GetUserCount();
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function UserCount");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<IList<User>> GetUserRangeByCustomerId(string customerId, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();

            try
            {
                var cId = Convert.ToInt64(customerId);
                result.ReturnValue = ffYSj5kUvK.GetRangeByCustomerId(cId, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetUserRange");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValueInt GetUserCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                var cId = Convert.ToInt64(customerId);
                result.ReturnValue = ffYSj5kUvK.GetUserCountByCustomerId(cId);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function UserCount");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue AttachIdentificationRecordsToUser(string userId, IList<IdentificationRecord> records)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                var matchTemplate = records.FirstOrDefault(c => c.Type == IdentificationType.MatchTemplate) == null
                  && records.FirstOrDefault(c => c.Type == IdentificationType.MatchTemplateCameraLarge) == null ?
                     records.FirstOrDefault(c => c.Type == IdentificationType.MatchTemplateCameraMedium) != null : true;
                if (matchTemplate && !PHASsvuVHG)
                {
                    RemoveMatcherTemplate(Convert.ToInt64(userId));
                }
                var ret = ffYSj5kUvK.AddIdentificationRecords(records);
                if (ret)
                {
                    if (matchTemplate && !PHASsvuVHG)
                    {
                        UpdateMatcherTemplates(new List<long> { Convert.ToInt64(userId) });
                    }
                }
                if (ret)
                {
                    result.Code = ReturnCode.Ok;
                }
                else
                {
                    result.Code = ReturnCode.UnknownError;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function AttachIdentificationRecordsToUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue DetachIdentificationRecordsFromUser(string userId, IList<long> records)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                if (ffYSj5kUvK.RemoveIdentificationRecords(records))
                {
                    RemoveMatcherTemplate(Convert.ToInt64(userId));
                    UpdateMatcherTemplates(new List<long> { Convert.ToInt64(userId) });
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DetachIdentificationRecordsFromUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue DetachIdentificationTypeFromUser(string userId, int identificationType)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();

            try
            {
                IdentificationType type = (IdentificationType)identificationType;
                long id = Convert.ToInt64(userId);

                if (ffYSj5kUvK.RemoveIdentificationRecordsType(id, identificationType))
                {
                    if (type == IdentificationType.Email || type == IdentificationType.Username ||
                        type == IdentificationType.NationalId)
                    {
                        RemoveMatcherTemplate(Convert.ToInt64(userId));
                        UpdateMatcherTemplates(new List<long> { Convert.ToInt64(userId) });
                    }
                    result.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DetachIdentificationRecordsFromUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<IList<IdentificationRecord>> GetAttachedIdentificationRecordsToUser(string userId, bool loadImages)
        {
            NCheckServiceReturnValue<IList<IdentificationRecord>> result = new NCheckServiceReturnValue<IList<IdentificationRecord>>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = ffYSj5kUvK.GetIdentificationRecords(value, loadImages, default(IdentificationType));
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetAttachedIdentificationRecordsToUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValueBool ClearIdentificationRecords(string userId)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = ffYSj5kUvK.ClearIdentificationRecords(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function ClearIdentificationRecords");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToUser(string userId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> result = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                long value = Convert.ToInt64(userId);
                result.ReturnValue = ffYSj5kUvK.GetAttachedUserGroups(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetAttachedUserGroupsToUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValue<IList<CustomerToUserCustom>> GetCustomFieldsFromCustomerToUser(string customerId)
        {

            NCheckServiceReturnValue<IList<CustomerToUserCustom>> result = new NCheckServiceReturnValue<IList<CustomerToUserCustom>>();

            try
            {
                long value = Convert.ToInt64(customerId);
                result.ReturnValue = ffYSj5kUvK.GetCustomerToUserCustomFields(value);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function GetCustomFieldsFromCustomerToUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }
        #endregion

        public NCheckServiceReturnValueInt CustomDeleteUser(string customerId, string userId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                var id = Convert.ToInt64(userId);
                if (ffYSj5kUvK.RemoveUser(id))
                {
                    RemoveMatcherTemplate(Convert.ToInt64(id));

                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }

            return result;
        }

        public NCheckServiceReturnValueInt DeleteAllUsers(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                if (ffYSj5kUvK.RemoveAll())
                {
                    if (!PHASsvuVHG)
                    {
                        LxhSm17H78.RemoveAllMatcherTemplates();
                    }

                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }
            return result;
        }

        public NCheckServiceReturnValueInt DeleteAllIdentificationRecords(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                result.ReturnValue = -1;
                if (ffYSj5kUvK.RemoveAllIdentificationRecords())
                {
                    result.ReturnValue = 0;
                }
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.NCheckCore).LogError("!!!Error in function DeleteUser");
                NLogger.GetLogger(ModuleName.NCheckCore).LogException(ex);
                result.Code = ReturnCode.UnknownError;
            }
            return result;
        }
    }
}
