/*
 * Handles a self-service check-in: it optionally resolves the calling device, identifies exactly
 * one user from the first identification entry, and then applies the location, device,
 * card-attachment and repeat-scan rules. For a user who passes, it gathers the candidate events
 * and hands them to the event logging repository, which writes the final status into the shared
 * result. `result.Code` stays `Ok` for every business outcome, and the actual outcome is carried
 * in `ReturnValue.Status`. The `_lastCardChecks` dictionary, keyed by user id, persists between
 * calls: card scans that end as `DuplicateRecord` are recorded there so that a quick repeat on the
 * same device is refused early.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.CompilerServices;

using System.ServiceModel;
using System.Web.Hosting;

using Module.Utility.Resources;
using Module.Utility.Util;

using NCheck.Core.Model; // for WCF service use
using NCheck.Core.Services;

using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Service
{
    // 如果更改此处的类名“LocalAdministratorService”，也必须更新 App2.config 中对“LocalAdministratorService”的引用。
    public partial class LocalAdministratorService : IAdministratorService
    {
        /// <summary>
        /// è¿™ä¸ªæ˜¯å±…å®¶åŠžå…¬ç­¾åˆ°ç”¨çš„æŽ¥å£ï¼Œå¦‚æžœæ˜¯è€ƒå‹¤æœºï¼Œè¯·ä½¿ç”¨Enroll æˆ–è€… EnrollWithType
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <param name="deviceId"></param>
        /// <param name="knownUserData"></param>
        /// <param name="idData"></param>
        /// <param name="locLon"></param>
        /// <param name="locLat"></param>
        /// <param name="customerId"></param>
        /// <param name="deviceCode"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [Obsolete("Method is deprecated, please use SelfEnrollWithIdType instead.")]
        public NCheckServiceReturnValue<TaskEnrollEventData> SelfEnroll(string customerId, string deviceId, string deviceCode,
            DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData,
            string locLat, string locLon, string address)
        {
            // The caller's timestamp is discarded and the server clock is used instead, both for
            // the returned `TimeStamp` and for the logged event.
            timeStamp = DateTime.Now; //æ¬¡ä¿®è¯Šå‘çŽ°è¿™é‡Œä¼ è¿‡æ¥çš„æ—¶é—´æˆ³æ˜¯UTCæ—¶é—´ï¼Œå‚è€ƒæœ€æ–°ç‰ˆæœ¬æ›´æ›¿ï¼ŒçŽ°æœ‰å·²ç»æµ‹è¯•è¿‡çš„æ™ºèƒ½ç­¾åˆ°æœºè°ƒç”¨æ²¡æœ‰é—®é¢˜äº†ã€‚
            // Used only for the optional performance log at the end.
            DateTime startTime = DateTime.Now;

            var result = new NCheckServiceReturnValue<TaskEnrollEventData>();
            // Only the catch block changes this to `OperationFailed`; rejections such as
            // `UserNotFound` or `EventNotFound` still return `Ok`, so callers must read
            // `ReturnValue.Status`.
            result.Code = ReturnCode.Ok;
            result.ReturnValue = new TaskEnrollEventData() { TimeStamp = timeStamp };

            bool isUnNormalLocation = false;
            double distance = 0;

            Device device = null;
            try
            {
                // A device id of -1 means no workstation is involved: `device` stays null and
                // every device-specific check below is skipped.
                long deviceIdLong = Convert.ToInt64(deviceId);
                if (deviceIdLong != -1)
                {
                    device = _deviceRepository.GetDevice(deviceIdLong);

                    //å¦‚æžœè®¾å¤‡ä¸å­˜åœ¨ã€wcfæ•°æ®åº“ä¸åŒæ­¥æˆ–è€…è®¾å¤‡è¢«åˆ è§
                    if ((device == null) || (device.Status == DeviceStatus.Deleted))
                    {
                        // A missing or deleted device ends the call before any user lookup.
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotFound;
                        return result;
                    }
                }

                bool employeeIdExists = false;
                UserGroupRole role;
                // Only the first identification entry is used for the lookup; the out flag reports
                // an existing employee id, which takes priority over every other outcome.
                IList<User> users = SinglePersonVarificationEnteriesOut(Convert.ToInt64(customerId), deviceCode, knownUserData,
                    idData.FirstOrDefault(), out employeeIdExists, out role);
                // These four branches set a status without returning, so execution falls through
                // to the performance log and returns the result with no event written.
                if (employeeIdExists)
                {
                    result.ReturnValue.Status = TaskEnrollmentStatusCode.DuplicateRecord;
                }
                else if ((users == null) || (users.Count == 0))
                {
                    result.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;
                }
                else if (users.Count > 1) //multiple users with the same id card
                {
                    result.ReturnValue.Status = TaskEnrollmentStatusCode.MultipleUsersFound;
                }
                else if (users[0].Status == UserStatus.Deleted)
                {
                    result.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;
                }
                else
                {
                    User user = users[0];
                    // Besides the yes/no answer, this yields whether the location is unusual and
                    // the distance, which are used later for the event description.
                    if (IsLocationRestricted(user, locLat, locLon, out isUnNormalLocation, out distance))
                    {
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.LocationRestricted;
                        return result;
                    }
                    // å¦‚æžœæ˜¯å·¥ä½œç«™ç­¾åˆ°
                    if (device != null)
                    {
                        //å¦‚æžœè®¾å¤‡éš¶å±žçš„ç»„ä¸æ˜¯ç”¨æˆ·æ‰€å±žçš„ç»„çš„å¯ç”¨è®¾å¤‡
                        if (!IsDeviceAllowedForUser(user, device))
                        {
                            // Checked before the card-attachment rule, so a user blocked from the
                            // device gets this status even for a card scan.
                            result.ReturnValue.Status = TaskEnrollmentStatusCode.UserBlockedFromDevice;
                            return result;
                        }
                        // å¦‚æžœç”¨æˆ·ä½¿ç”¨çš„æ˜¯å·¥å·è¯†åˆ«ï¼Œå°±æ‹’ç»ç”¨æˆ·å°±ç”¨è‡ªåŠ©æœºä»¥å¤–çš„è®¾å¤‡ç­¾åˆ°ï¼Œæ¬¡ä¿®è®¢è¦æ±‚æ‰€æœ‰çš„è®¾å¤‡éƒ½æ˜¯é™åˆ¶ç‰ˆæœ¬ã€‚
                        if (idData != null && idData.Count > 0 && idData[0].IdType == IdentificationType.RfidTag)
                        {
                            // For a card scan at a device, the user must be attached to that
                            // device; otherwise the call reports `UserNotFound` rather than a
                            // blocked status.
                            if (!_deviceRepository.IsDeviceAttachedForUser(user.UserId, device.DeviceId))
                            {
                                result.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;  //æ˜¯æŒ‰è€ç‰ˆæœ¬éœ€æ±‚æ”¹çš„
                                return result;
                            }
                        }
                    }

                    // Repeat guard for card scans only: _lastCardChecks holds the last
                    // duplicate-rejected scan per user. It is only consulted when the same device
                    // is used again within the customer's minimum in/out interval.
                    if (idData.Any(x => x.IdType == IdentificationType.RfidTag) && _lastCardChecks.ContainsKey(user.UserId))
                    {
                        // The stored time belongs to the last scan that came back as
                        // `DuplicateRecord`, not to the last successful check.
                        DateTime lastCheckTime = _lastCardChecks[user.UserId].CheckTime;
                        long lastDeviceId = _lastCardChecks[user.UserId].DeviceId;
                        if (deviceIdLong == lastDeviceId)
                        {
                            // Example: with a permitted minimum of 60 seconds and a stored scan 40
                            // seconds old on the same device, 40 < 60, so the scan is refused
                            // without contacting the event logging repository.
                            if ((DateTime.Now - lastCheckTime).TotalSeconds < _settingsRepository.GetPermittedMinTimeDistanceForInOut(Convert.ToInt64(customerId)))
                            {
                                // The user's online flag decides which refusal is reported: online
                                // gives `UserAlreadyCheckedIn`, and offline or no status record
                                // gives `UserAlreadyCheckedOut`.
                                IList<UserOnlineStatus> onlineStatus = _taskRepository.GetUsersOnlineStatus(Convert.ToInt64(customerId), user.UserId);
                                if (onlineStatus != null && onlineStatus.Count > 0 && onlineStatus[0].Online)
                                {
                                    result.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedIn;
                                }
                                else
                                {
                                    result.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedOut;
                                }
                                return result;
                            }
                        }
                    }

                    result.ReturnValue.UserId = user.UserId;
                    result.ReturnValue.UserName = user.FullName;
                    result.ReturnValue.LoginName = user.LoginName;
                    // Empty strings rather than nulls are returned for the employee id, the
                    // coordinates and the address.
                    if (String.IsNullOrEmpty(user.StringField1))
                    {
                        result.ReturnValue.EmployeeId = "";
                    }
                    else
                    {
                        result.ReturnValue.EmployeeId = user.StringField1;
                    }
                    if (String.IsNullOrEmpty(locLat) && String.IsNullOrEmpty(locLon))
                    {
                        result.ReturnValue.LatLon = "";
                    }
                    else
                    {
                        // Example: lat "31.2" and lon "121.5" give "31.2,121.5"; if only one is
                        // empty, the other still appears with its comma, such as "31.2,".
                        result.ReturnValue.LatLon = String.Format("{0},{1}", locLat, locLon);
                    }
                    if (String.IsNullOrEmpty(address))
                    {
                        result.ReturnValue.Address = "";
                    }
                    else
                    {
                        result.ReturnValue.Address = address;
                    }

                    UserEventData eventData = new UserEventData();
                    IList<Event> allEvents = _eventsRepository.GetAllEvents();
                    eventData.DeviceEvents = new List<Event>();

                    // å¦‚æžœæ˜¯è‡ªåŠ©æœºæˆ–æˆ–è€…æ ‡è®°æœ‰PeripheralId
                    if (deviceIdLong == -1 || idData.First().PeripheralId == -1 || idData.First().PeripheralId == 0)
                    {
                        eventData.DeviceEvents = allEvents;
                    }
                    else
                    {
                        IList<Event> peripheralEvents = _eventsRepository.GetAttachedEventsForPeripheral(idData.First().PeripheralId);
                        IList<Event> deviceEvents = _eventsRepository.GetAttachedEventsForDevices(device.DeviceId);
                        if (deviceEvents != null)
                        {
                            if (peripheralEvents != null)
                            {
                                foreach (var dEvent in deviceEvents)
                                {
                                    // Keeps device events whose id also appears among the
                                    // peripheral's events. Example: device {1,2,3} and peripheral
                                    // {2,3,5} give {2,3}.
                                    if (peripheralEvents.FirstOrDefault(e => e.EventId == dEvent.EventId) != null)
                                    {
                                        eventData.DeviceEvents.Add(dEvent);
                                    }
                                }
                            }
                            else
                            {
                                // Without peripheral events, the device events are used
                                // unfiltered; if the device has none either, `DeviceEvents` stays
                                // the empty list created above.
                                eventData.DeviceEvents = deviceEvents;        
                            }
                        }
                    } 
                    // An empty candidate list, including an empty intersection, stops the check-in
                    // before anything is logged.
                    if (eventData.DeviceEvents == null || eventData.DeviceEvents.Count == 0)
                    {
                        result.ReturnValue.Status = TaskEnrollmentStatusCode.EventNotFound;
                        return result;
                    }

                    eventData.AllEvents = allEvents.ToList();
                    eventData.CustomerId = Convert.ToInt64(customerId);
                    // No database guid is supplied on this path; the remaining fields copy the
                    // request and the resolved user and device.
                    eventData.DbGuid = null;
                    eventData.EventDevice = device;
                    eventData.EventUser = user;
                    eventData.IdData = idData;
                    eventData.LocLat = locLat;
                    eventData.LocLon = locLon;
                    eventData.TimeStamp = timeStamp;
                    eventData.Address = address;
                    String description = String.Empty;
                    if (isUnNormalLocation)
                    {
                        // Notes how far the unusual location was, using the distance returned by
                        // `IsLocationRestricted`.
                        description += String.Format(Resources.LocationDescription, distance);
                    }
                    TimeSpan ts = DateTime.Now - timeStamp;
                    if (Math.Abs(ts.TotalMinutes) > 5)
                    {
                        description += string.Format(Resources.ServerTimeDiff, ts.TotalMinutes);
                    }
                    if (!String.IsNullOrEmpty(description))
                    {
                        // The description is left unset when there is nothing to report.
                        eventData.Description = description;
                    }

                    // `result` is passed by ref, so the repository sets the final status and may
                    // replace the object; this is why `result` is checked for null next.
                    _eventLoggingRepository.TryAddUserEvent(eventData, ref result, false); //éç¦»çº¿ï¼Œæœ‰å¿½ç•¥
                    if (result != null && result.ReturnValue.Status == TaskEnrollmentStatusCode.DuplicateRecord)
                    {
                        //éžæ‰“å¡ç­¾åˆ°
                        if (idData.Any(x => x.IdType == IdentificationType.RfidTag))
                        {
                            // Records the time and device of this duplicate card scan; the repeat
                            // guard above then refuses the next scan on the same device until the
                            // permitted interval has passed. Non-card identifications are never
                            // recorded.
                            if (_lastCardChecks.ContainsKey(user.UserId))
                                _lastCardChecks[user.UserId] = new UserInOutCheckData { CheckTime = DateTime.Now, DeviceId = deviceIdLong };
                            else _lastCardChecks.Add(user.UserId, new UserInOutCheckData { CheckTime = DateTime.Now, DeviceId = deviceIdLong });
                        }
                    }
                }

                // Timing is logged only when the `PerformanceLog` setting exists and parses as
                // true; a missing or unparsable value skips it silently.
                var s = ConfigurationManager.AppSettings["PerformanceLog"];
                if (s != null)
                {
                    bool res = false;
                    if (bool.TryParse(s, out res))
                    {
                        if (res)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(
                                string.Format("SelfEnroll  costs {0} Millisecond(s).", (DateTime.Now - startTime).TotalMilliseconds));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a failed numeric conversion of `deviceId` or
                // `customerId`, is logged and reported through `Code`; whatever status was already
                // set stays in `ReturnValue`.
                NLogger.GetLogger(ModuleName.Service).LogError(StringResources.ServerSelfEnroll);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.OperationFailed;
            }

            // Every path that is neither an early return nor an exception ends here, with the
            // status set by the branches above or by the event logging repository.
            return result;
        }
    }
}
