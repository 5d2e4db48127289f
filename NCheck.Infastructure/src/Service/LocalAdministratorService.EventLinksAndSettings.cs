/*
 * Implements the event links, identification policies, password check, settings, e-mail
 * configuration and routine-job parts of the administrator service by handing each call to one of
 * the injected repositories. Each method builds its result object, converts string ids with
 * Convert.ToInt64 inside a try block, calls the repository and then sets the Code. Exceptions
 * thrown inside the try are logged through NLogger and turned into ReturnCode.OperationFailed
 * instead of reaching the caller. Write operations set ReturnCode.Ok only when the repository
 * reports true, while read operations set it once the repository call returns. The methods share
 * no state beyond the repository fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using Module.Utility.Util;
using Module.Utility.Shared;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Model;
using NCheck.Core.Services;
using AutoMapper;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Service
{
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
            // The result is created before the try so the catch path can return it too; if
            // AttachDevices returns false, no branch here assigns Code, so it keeps whatever value
            // the constructor gave it.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                // Convert.ToInt64 turns a null eventId into 0. It throws FormatException for text
                // such as "abc" and OverflowException for digits beyond the long range, and both
                // end in the catch below as OperationFailed.
                long eventIdLong = Convert.ToInt64(eventId);
                // The repository's boolean is the only success signal; deviceIds is passed through
                // as given, so empty or duplicate ids are handled however AttachDevices handles
                // them.
                if (_eventsRepository.AttachDevices(eventIdLong, deviceIds))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                // The method name is logged first so the exception entry that follows can be
                // matched to this operation.
                NLogger.GetLogger (ModuleName.Service).LogError("AttachDevicesToEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The id is converted as in AttachDevicesToEvent: "15" becomes 15L, while ""
                // throws and ends as OperationFailed.
                long eventIdLong = Convert.ToInt64(eventId);
                // This mirrors the attach case: Ok is reported only when DetachDevices returns
                // true.
                if (_eventsRepository.DetachDevices(eventIdLong, deviceIds))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("DetachDevicesFromEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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

                // The repository list is returned as it is, without mapping, and Code is set to Ok
                // right after, so an empty list from GetAttachedDevices still counts as success.
                ret.ReturnValue = _eventsRepository.GetAttachedDevices(eventIdLong);

                ret.Code = ReturnCode.Ok;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetAttachedDevicesToEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // Peripheral links use their own repository call but follow the same rule as
                // device links: true from AttachPeripherals gives Ok, and false leaves Code
                // unassigned here.
                if (_eventsRepository.AttachPeripherals(eventIdLong, peripheralIds))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("AttachPeripheralToEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The boolean from DetachPeripherals decides success; an exception during
                // conversion or removal becomes OperationFailed.
                if (_eventsRepository.DetachPeripherals(eventIdLong, peripheralIds))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("DetachPeripheralFromEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // ReturnValue gets an empty list before the query, so a device with no linked
                // events yields an empty list rather than null.
                ret.ReturnValue = new List<Event>();
                // The device id is converted inline, so a non-numeric deviceId throws before any
                // event is read.
                foreach (var e in _eventsRepository.GetAttachedEventsForDevices(Convert.ToInt64(deviceId)))
                {
                    // Each repository item is converted to the Event model through AutoMapper's
                    // static Mapper, which needs a mapping to Event configured beforehand. If a
                    // mapping throws midway, ReturnValue keeps the events already added while Code
                    // becomes OperationFailed.
                    ret.ReturnValue.Add(Mapper.Map<Event>(e));
                }
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetAttachedEventsForDevice");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // This follows the same pattern as GetAttachedEventsForDevice, but the events come
                // from GetAttachedEventsForPeripheral with the converted peripheral id.
                foreach (var e in _eventsRepository.GetAttachedEventsForPeripheral(Convert.ToInt64(peripheralId)))
                {
                    ret.ReturnValue.Add(Mapper.Map<Event>(e));
                }
                // Ok is set only after every event has been mapped into the list.
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetAttachedEventsForDevice");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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

                // The custom field definitions are returned straight from the repository for the
                // converted customer id, so "1001" queries customer 1001L.
                ret.ReturnValue = _eventsRepository.GetCustomerToEventCustomFields(custId);

                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetCustomFieldsFromCustomerToEvent");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
            // Code starts as Ok and only the catch block changes it, so any normal return from the
            // repository, including an empty list, is reported as success.
            ret.Code = ReturnCode.Ok;
            DateTime toFinal, fromFinal;
            try
            {
                // The customer's day start is looked up first because the date range is adjusted
                // against it.
                DateTime beginDayAt = GetDayStartTime(customerId);
                // DateTimeUtil receives the raw from and to values plus the day start, and writes
                // the adjusted bounds into fromFinal and toFinal; only these adjusted values reach
                // the repository.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, beginDayAt, out fromFinal, out toFinal);
                // User and shift ids are converted after the date adjustment, so an invalid id
                // still ends as OperationFailed even though the range was already computed.
                long userIdLong = Convert.ToInt64(userId);
                long shiftIdLong = Convert.ToInt64(shiftId);

                // startIndex and count are passed through unchanged for paging; this method does
                // not check their range.
                ret.ReturnValue = _eventLoggingRepository.GetEventLogImages(userIdLong, shiftIdLong, fromFinal, toFinal, startIndex, count);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetEventLogImages");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                // An exception from the day-start lookup, the date adjustment, the id conversion
                // or the query ends here, and ReturnValue then stays unassigned.
                ret.Code = ReturnCode.OperationFailed;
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
                // The policy is checked before it is inserted: false maps to DuplicateRecord,
                // while true followed by a failed AddIdPolicy leaves Code as constructed.
                if (_idRepository.CanInsertIdPolicy(policy))
                {
                    if (_idRepository.AddIdPolicy(policy))
                    {
                        ret.Code = ReturnCode.Ok;
                    }
                }
                else
                {
                    // This lets callers tell a rejected duplicate apart from an exception, which
                    // yields OperationFailed.
                    ret.Code = ReturnCode.DuplicateRecord;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("PutIdPolicy");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The policy is identified by its name alone, and the repository's boolean decides
                // whether Ok is reported.
                if (_idRepository.DeleteIdPolicy(policyName))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("DeleteIdPolicy");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The method returns a single IdPolicy looked up by name. Whatever
                // GetIdPoliciesByName returns, including null, is passed back with Ok.
                ret.ReturnValue = _idRepository.GetIdPoliciesByName(name);

                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetPoliciesByName");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The user is fetched by login name, and the match is then confirmed
                // case-insensitively, so "Admin" and "admin" refer to the same account here.
                User currentUser = _userRepository.GetUserByUserName(loginName);

                // A missing or mismatched user leaves ReturnValue untouched while Code still
                // becomes Ok below, so callers must read ReturnValue, not Code, to learn whether
                // the password matched.
                if (currentUser != null && currentUser.LoginName.Equals(loginName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only records of type Password are requested; the false argument is passed as
                    // given.
                    IList<IdentificationRecord> passWordRecords = _userRepository.GetIdentificationRecords(currentUser.UserId, false, IdentificationType.Password);

                    // With no password record, either null or an empty list, the account is
                    // treated as having an empty password.
                    if (passWordRecords == null || passWordRecords.Count == 0)
                    {
                        // Two forms count as an empty password: a zero-length byte array, or the
                        // bytes of the empty string after Helper.GetEncodedPassword and
                        // Encoding.Default. A null password throws in SequenceEqual and ends as
                        // OperationFailed.
                        if (password.SequenceEqual(new byte[0]) || password.SequenceEqual(Encoding.Default.GetBytes(Helper.GetEncodedPassword(string.Empty))))
                        {
                            ret.ReturnValue = true;
                        }
                    }
                    else
                    {

                        // Any matching record sets ReturnValue to true; the loop does not stop at
                        // the first match, and no branch sets the value back to false.
                        foreach (IdentificationRecord passwordRecord in passWordRecords)
                        {
                            // The type is checked again for each record, so only password records
                            // are compared.
                            if (passwordRecord.IdType == IdentificationType.Password)
                            {

                                // The supplied bytes are compared raw, and also after decoding
                                // them with Encoding.Default, encoding the text via
                                // Helper.GetEncodedPassword and turning it back into bytes. A
                                // caller sending either the stored form or the plain password
                                // therefore matches.
                                if (password.SequenceEqual(passwordRecord.IdentificationValue) || Encoding.Default.GetBytes(Helper.GetEncodedPassword(Encoding.Default.GetString(password))).SequenceEqual(passwordRecord.IdentificationValue))
                                {
                                    ret.ReturnValue = true;
                                }
                            }
                        }

                    }

                }

                // Ok here means the check ran without an exception, not that the password was
                // correct.
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetPoliciesByName");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // A null or empty deviceId becomes -1, so "" gives -1 and "42" gives 42. Any other
                // non-numeric text still throws and yields OperationFailed.
                long devid = string.IsNullOrEmpty(deviceId) ? -1 : Convert.ToInt64(deviceId);
                // customerId is converted inline with no such default, so a null customerId
                // becomes 0 and an empty one throws. deviceCode and lastupdatedTime go to the
                // repository unchanged.
                ret.ReturnValue = _settingsRepository.GetSettings(Convert.ToInt64(customerId), devid, deviceCode, lastupdatedTime);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetSettings");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // Unlike GetSettings, deviceId has no -1 default here: Convert.ToInt64 maps null
                // to 0 and throws on an empty string, which ends as OperationFailed.
                ret.ReturnValue = _settingsRepository.GetSettingByKeys(Convert.ToInt64(customerId), Convert.ToInt64(deviceId), deviceCode, keyValue);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetSettingByKeys");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The whole list goes to the repository in one call, and Ok depends only on the
                // boolean it returns.
                if (_settingsRepository.SetSettings(settings))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("SetSettings");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The flag is read for the given customer and task pair; both ids arrive as longs,
                // so no conversion can fail in this method.
                ret.ReturnValue = _settingsRepository.GetBeginDayWithCheckIn(customerId, taskId);
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetBeginNewDayWithCheckIn");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // Ok is reported only when SetBeginDayWithCheckIn returns true.
                if (_settingsRepository.SetBeginDayWithCheckIn(customerId, taskId, value))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("SetBeginNewDayWithCheckIn");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // Each field is read with its own repository call and its own conversion of
                // customerId. If any call throws, the object is never assigned, so ReturnValue
                // stays unset while Code becomes OperationFailed.
                EmailNotification emailConfig = new EmailNotification
                {
                    TaskAdminEmailAddress = _settingsRepository.GetTaskAdminEmailAddress(Convert.ToInt64(customerId)),
                    FromAddress = _settingsRepository.GetEmailNotificationFromAddress(Convert.ToInt64(customerId)),
                    CcAddress = _settingsRepository.GetEmailNotificationCcAddress(Convert.ToInt64(customerId)),
                    Subject = _settingsRepository.GetEmailNotificationSubjectText(Convert.ToInt64(customerId)),
                    BodyText = _settingsRepository.GetEmailNotificationBody(Convert.ToInt64(customerId)),
                    SmtpServerAddress = _settingsRepository.GetSmtpServerAddress(Convert.ToInt64(customerId)),
                    SmtpServerPort = _settingsRepository.GetSmtpServerPort(Convert.ToInt64(customerId)),
                    SmtpServerLoginName = _settingsRepository.GetSmtpServerLoginName(Convert.ToInt64(customerId)),
                    SmtpServerPassword = _settingsRepository.GetSmtpServerPassword(Convert.ToInt64(customerId)),
                    EnableSsl = _settingsRepository.GetEnableSslMail(Convert.ToInt64(customerId))
                };

                ret.ReturnValue = emailConfig;
                ret.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("GetEmailConfigurations");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // The ten setters are chained with &&, so they run in the listed order and stop at
                // the first one that returns false. This method does not undo settings written
                // before that point, and Ok is set only when all ten succeed. A null
                // emailNotification throws on its first property access and ends as
                // OperationFailed.
                if (_settingsRepository.SetTaskAdminEmailAddress(Convert.ToInt64(customerId),
                                                                emailNotification.TaskAdminEmailAddress) &&
                    _settingsRepository.SetEmailNotificationFromAddress(Convert.ToInt64(customerId), emailNotification.FromAddress) &&
                    _settingsRepository.SetEmailNotificationCcAddress(Convert.ToInt64(customerId), emailNotification.CcAddress) &&
                    _settingsRepository.SetEmailNotificationSubjectText(Convert.ToInt64(customerId), emailNotification.Subject) &&
                    _settingsRepository.SetEmailNotificationBody(Convert.ToInt64(customerId), emailNotification.BodyText) &&
                    _settingsRepository.SetSmtpServerAddress(Convert.ToInt64(customerId), emailNotification.SmtpServerAddress) &&
                    _settingsRepository.SetSmtpServerPort(Convert.ToInt64(customerId), emailNotification.SmtpServerPort) &&
                    _settingsRepository.SetEnableSslMail(Convert.ToInt64(customerId), emailNotification.EnableSsl) &&
                    _settingsRepository.SetSmtpServerLoginName(Convert.ToInt64(customerId), emailNotification.SmtpServerLoginName) &&
                    _settingsRepository.SetSmtpServerPassword(Convert.ToInt64(customerId), emailNotification.SmtpServerPassword))
                {
                    ret.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("SetEmailConfigurations");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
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
                // A non-numeric jobId throws here, so the method returns -1 with OperationFailed
                // before it touches any job.
                long jobIdLong = Convert.ToInt64(jobId);

                //delete the routine job with the may not the same job ID, but the same week day: should not happen
                var existedJob = _settingsRepository.GetRoutineJob(entity.Work);
                // Any routine job found for the same Work value is removed before the insert, so
                // the new entity replaces it instead of sitting beside it. The result of
                // RemoveRoutineJob is not checked.
                if (existedJob != null)
                {
                    _settingsRepository.RemoveRoutineJob(existedJob.RoutineJobId);
                }

                // AddRoutineJob writes the new id into jobIdLong through its out parameter,
                // replacing the value parsed from jobId.
                if (_settingsRepository.AddRoutineJob(entity, out jobIdLong))
                {
                    ret.Code = ReturnCode.Ok;
                }
                // The id is returned even when AddRoutineJob returns false, and in that case Code
                // is not set to Ok here.
                ret.ReturnValue = jobIdLong;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger (ModuleName.Service).LogError("PutRoutineJob");
                NLogger.GetLogger (ModuleName.Service).LogException(ex);
                // On any exception the returned id is -1 together with OperationFailed, whatever
                // the out parameter had set.
                ret.ReturnValue = -1;
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }
    }
}
