using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using Module.Utility.Util;
using Module.Utility.Shared;
using NCheck.Core.Repositories;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repository;
using NCheck.Core.Model;
using NCheck.Core.Services;
using AutoMapper;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// 把设备(Id列表)关联到NCheckEvent
        /// </summary>
        /// <param name="eventId">NCheckEvent id</param>
        /// <param name="deviceIds">设备id列表</param>
        /// <returns></returns>
        public NCheckServiceReturnValue AttachDevicesToEvent(string eventId, IList<long> deviceIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                long eventIdLong = Convert.ToInt64(eventId);
                if (EventRepository.AttachDevices(eventIdLong, deviceIds))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("AttachDevicesToEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 把设备(Id列表)从NCheckEvent移除
        /// </summary>
        /// <param name="eventId">NCheckEvent id</param>
        /// <param name="deviceIds">设备id列表</param>
        /// <returns></returns>
        public NCheckServiceReturnValue DetachDevicesFromEvent(string eventId, IList<long> deviceIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                long eventIdLong = Convert.ToInt64(eventId);
                if (EventRepository.DetachDevices(eventIdLong, deviceIds))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("DetachDevicesFromEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;

        }

        /// <summary>
        /// 根据ncheckeventid获取设备列表
        /// </summary>
        /// <param name="eventId">ncheckevent id</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToEvent(string eventId)
        {
            NCheckServiceReturnValue<IList<Device>> ret = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                long eventIdLong = Convert.ToInt64(eventId);

                ret.ReturnValue = EventRepository.GetAttachedDevices(eventIdLong);

                ret.Code = ReturnCode.OPERATION_SUCCESS;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetAttachedDevicesToEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 把通讯设备(Id列表)关联到NCheckEvent
        /// </summary>
        /// <param name="eventId">NCheckEvent id</param>
        /// <param name="peripheralIds">通讯设备id列表</param>
        /// <returns></returns>
        public NCheckServiceReturnValue AttachPeripheralToEvent(string eventId, IList<long> peripheralIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                long eventIdLong = Convert.ToInt64(eventId);
                if (EventRepository.AttachPeripherals(eventIdLong, peripheralIds))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("AttachPeripheralToEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 把通讯设备(Id列表)从NCheckEvent移除
        /// </summary>
        /// <param name="eventId">NCheckEvent id</param>
        /// <param name="peripheralIds">通讯设备id列表</param>
        /// <returns></returns>
        public NCheckServiceReturnValue DetachPeripheralFromEvent(string eventId, IList<long> peripheralIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                long eventIdLong = Convert.ToInt64(eventId);
                if (EventRepository.DetachPeripherals(eventIdLong, peripheralIds))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("DetachPeripheralFromEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 根据设备id获取NCheckEvent列表
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<Event>> ret = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                ret.ReturnValue = new List<Event>();
                foreach (var e in EventRepository.GetAttachedEventsForDevices(Convert.ToInt64(deviceId)))
                {
                    ret.ReturnValue.Add(Mapper.Map<Event>(e));
                }
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetAttachedEventsForDevice");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 根据通讯设备id获取NCheckEvent列表
        /// </summary>
        /// <param name="peripheralId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForPeripheral(string peripheralId)
        {
            NCheckServiceReturnValue<IList<Event>> ret = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                ret.ReturnValue = new List<Event>();
                foreach (var e in EventRepository.GetAttachedEventsForPeripheral(Convert.ToInt64(peripheralId)))
                {
                    ret.ReturnValue.Add(Mapper.Map<Event>(e));
                }
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetAttachedEventsForDevice");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 根据客户号获取事件的自定义字段列表
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<CustomerToEventCustom>> GetCustomFieldsFromCustomerToEvent(string customerId)
        {
            NCheckServiceReturnValue<IList<CustomerToEventCustom>> ret = new NCheckServiceReturnValue<IList<CustomerToEventCustom>>();

            try
            {
                long custId = Convert.ToInt64(customerId);

                ret.ReturnValue = EventRepository.GetCustomerToEventCustomFields(custId);

                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetCustomFieldsFromCustomerToEvent");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 根据客户端号获取开始即时拍图的列表
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="userId"></param>
        /// <param name="shiftId"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<EventLogImage>> GetEventLogImages(string customerId, string userId, string shiftId, DateTime from, DateTime to, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<EventLogImage>> ret = new NCheckServiceReturnValue<IList<EventLogImage>>();
            ret.Code = ReturnCode.OPERATION_SUCCESS;
            DateTime toFinal, fromFinal;
            try
            {
                DateTime beginDayAt = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, beginDayAt, out fromFinal, out toFinal);
                long userIdLong = Convert.ToInt64(userId);
                long shiftIdLong = Convert.ToInt64(shiftId);

                ret.ReturnValue = EventLoggingRepository.GetEventLogImages(userIdLong, shiftIdLong, fromFinal, toFinal, startIndex, count);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetEventLogImages");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 保存识别策略
        /// </summary>
        /// <param name="name"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue PutIdPolicy(string name, IdPolicy policy)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                if (IdRepository.CanInsertIdPolicy(policy))
                {
                    if (IdRepository.AddIdPolicy(policy))
                    {
                        ret.Code = ReturnCode.OPERATION_SUCCESS;
                    }
                }
                else
                {
                    ret.Code = ReturnCode.EXISTING_OR_PARTLY_CONFLICT_EXISTED_RECORDS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("PutIdPolicy");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 删除识别策略
        /// </summary>
        /// <param name="policyName"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue DeleteIdPolicy(string policyName)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                if (IdRepository.DeleteIdPolicy(policyName))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("DeleteIdPolicy");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 获取识别策略
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IdPolicy> GetPoliciesByName(string name)
        {
            NCheckServiceReturnValue<IdPolicy> ret = new NCheckServiceReturnValue<IdPolicy>();
            try
            {
                ret.ReturnValue = IdRepository.GetIdPoliciesByName(name);

                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetPoliciesByName");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;

        }

        /// <summary>
        /// 检查密码
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueBool CheckCurrentPassword(string customerId, string loginName, byte[] password, string role)
        {
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();

            try
            {
                User currentUser = UserRepository.GetUserByUserName(loginName);

                if (currentUser != null && currentUser.LoginName.Equals(loginName, StringComparison.InvariantCultureIgnoreCase))
                {
                    IList<IdentificationRecord> passWordRecords = UserRepository.GetIdentificationRecords(currentUser.UserId, false, IdentificationType.PASSWORD);

                    if (passWordRecords == null || passWordRecords.Count == 0)
                    {
                        if (password.SequenceEqual(new byte[0]) || password.SequenceEqual(Encoding.Default.GetBytes(Helper.GetEncodedPassword(string.Empty))))
                        {
                            ret.ReturnValue = true;
                        }
                    }
                    else
                    {

                        foreach (IdentificationRecord passwordRecord in passWordRecords)
                        {
                            if (passwordRecord.IdType == IdentificationType.PASSWORD)
                            {

                                if (password.SequenceEqual(passwordRecord.IdentificationValue) || Encoding.Default.GetBytes(Helper.GetEncodedPassword(Encoding.Default.GetString(password))).SequenceEqual(passwordRecord.IdentificationValue))
                                {
                                    ret.ReturnValue = true;
                                }
                            }
                        }

                    }

                }

                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetPoliciesByName");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 查询网站配置
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="deviceId"></param>
        /// <param name="lastupdatedTime"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<DbSetting>> GetSettings(string customerId, string deviceId, string deviceCode, DateTime lastupdatedTime)
        {
            NCheckServiceReturnValue<IList<DbSetting>> ret = new NCheckServiceReturnValue<IList<DbSetting>>();
            try
            {
                long devid = string.IsNullOrEmpty(deviceId) ? -1 : Convert.ToInt64(deviceId);
                ret.ReturnValue = SettingsRepository.GetSettings(Convert.ToInt64(customerId), devid, deviceCode, lastupdatedTime);
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetSettings");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 查询网站配置
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="deviceId"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<DbSetting>> GetSettingByKeys(string customerId, string deviceId, string deviceCode, string keyValue)
        {
            NCheckServiceReturnValue<IList<DbSetting>> ret = new NCheckServiceReturnValue<IList<DbSetting>>();
            try
            {
                ret.ReturnValue = SettingsRepository.GetSettingByKeys(Convert.ToInt64(customerId), Convert.ToInt64(deviceId), deviceCode, keyValue);
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetSettingByKeys");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 更新网站配置
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue SetSettings(IList<DbSetting> settings)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                if (SettingsRepository.SetSettings(settings))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("SetSettings");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 返回是否进行打卡
        /// </summary>
        /// <returns></returns>
        public NCheckServiceReturnValueBool GetBeginNewDayWithCheckIn(long customerId, long taskId)
        {
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();
            try
            {
                ret.ReturnValue = SettingsRepository.GetBeginDayWithCheckIn(customerId, taskId);
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetBeginNewDayWithCheckIn");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 设置是否进行打卡
        /// </summary>
        /// <returns></returns>
        public NCheckServiceReturnValue SetBeginNewDayWithCheckIn(long customerId, long taskId, bool value)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                if (SettingsRepository.SetBeginDayWithCheckIn(customerId, taskId, value))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("SetBeginNewDayWithCheckIn");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 返回邮件配置
        /// </summary>
        /// <returns></returns>
        public NCheckServiceReturnValue<EmailNotification> GetEmailConfigurations(string customerId)
        {
            NCheckServiceReturnValue<EmailNotification> ret = new NCheckServiceReturnValue<EmailNotification>();
            try
            {
                EmailNotification emailConfig = new EmailNotification
                {
                    TaskAdminEmailAddress = SettingsRepository.GetTaskAdminEmailAddress(Convert.ToInt64(customerId)),
                    FromAddress = SettingsRepository.GetEmailNotificationFromAddress(Convert.ToInt64(customerId)),
                    CcAddress = SettingsRepository.GetEmailNotificationCcAddress(Convert.ToInt64(customerId)),
                    Subject = SettingsRepository.GetEmailNotificationSubjectText(Convert.ToInt64(customerId)),
                    BodyText = SettingsRepository.GetEmailNotificationBody(Convert.ToInt64(customerId)),
                    SmtpServerAddress = SettingsRepository.GetSmtpServerAddress(Convert.ToInt64(customerId)),
                    SmtpServerPort = SettingsRepository.GetSmtpServerPort(Convert.ToInt64(customerId)),
                    SmtpServerLoginName = SettingsRepository.GetSmtpServerLoginName(Convert.ToInt64(customerId)),
                    SmtpServerPassword = SettingsRepository.GetSmtpServerPassword(Convert.ToInt64(customerId)),
                    EnableSsl = SettingsRepository.GetEnableSslMail(Convert.ToInt64(customerId))
                };

                ret.ReturnValue = emailConfig;
                ret.Code = ReturnCode.OPERATION_SUCCESS;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("GetEmailConfigurations");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 设置邮件配置信息
        /// </summary>
        /// <returns></returns>
        public NCheckServiceReturnValue SetEmailConfigurations(string customerId, EmailNotification emailNotification)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                if (SettingsRepository.SetTaskAdminEmailAddress(Convert.ToInt64(customerId),
                                                                emailNotification.TaskAdminEmailAddress) &&
                    SettingsRepository.SetEmailNotificationFromAddress(Convert.ToInt64(customerId), emailNotification.FromAddress) &&
                    SettingsRepository.SetEmailNotificationCcAddress(Convert.ToInt64(customerId), emailNotification.CcAddress) &&
                    SettingsRepository.SetEmailNotificationSubjectText(Convert.ToInt64(customerId), emailNotification.Subject) &&
                    SettingsRepository.SetEmailNotificationBody(Convert.ToInt64(customerId), emailNotification.BodyText) &&
                    SettingsRepository.SetSmtpServerAddress(Convert.ToInt64(customerId), emailNotification.SmtpServerAddress) &&
                    SettingsRepository.SetSmtpServerPort(Convert.ToInt64(customerId), emailNotification.SmtpServerPort) &&
                    SettingsRepository.SetEnableSslMail(Convert.ToInt64(customerId), emailNotification.EnableSsl) &&
                    SettingsRepository.SetSmtpServerLoginName(Convert.ToInt64(customerId), emailNotification.SmtpServerLoginName) &&
                    SettingsRepository.SetSmtpServerPassword(Convert.ToInt64(customerId), emailNotification.SmtpServerPassword))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("SetEmailConfigurations");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }

        /// <summary>
        /// 保存常规工作
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueLong PutRoutineJob(string jobId, RoutineJob entity)
        {
            NCheckServiceReturnValueLong ret = new NCheckServiceReturnValueLong();
            try
            {
                long jobIdLong = Convert.ToInt64(jobId);

                //delete the routine job with the may not the same job ID, but the same week day: should not happen
                var existedJob = SettingsRepository.GetRoutineJob(entity.Work);
                if (existedJob != null)
                {
                    SettingsRepository.RemoveRoutineJob(existedJob.RoutineJobId);
                }

                if (SettingsRepository.AddRoutineJob(entity, out jobIdLong))
                {
                    ret.Code = ReturnCode.OPERATION_SUCCESS;
                }
                ret.ReturnValue = jobIdLong;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.NCheckService).LogError("PutRoutineJob");
                NLogger.GetLogger (ModuleName.NCheckService).LogException(ex);
                ret.ReturnValue = -1;
                ret.Code = ReturnCode.OPERATION_FAILED;
            }
            return ret;
        }
    }
}
