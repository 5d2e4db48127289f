/*
 * Two flows live here: replaying identification events that a device recorded while offline, and
 * handling one identification request sent by a device (or, with device id -1, by no device at
 * all). SyncOfflineEventLogs walks the offline records and returns one SyncEventData per record it
 * processes. For unknown users it may store the captured biometric data as error modalities, and
 * it passes known active users to the event logging repository. SelfEnrollWithIdType resolves a
 * user from the identification type and data, runs access, peripheral, location and repeat-window
 * checks, then builds UserEventData and logs it. That method reads and updates _lastVerifiedUsers
 * under _identificationLock and uses IsDeviceAllowedForUser for the user-group check.
 */
using System.Linq;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : NCheck.Core.Services.IAdministratorService
    {
        /// <summary>
        /// Returns Code Ok with one entry per processed record, in input order, each carrying the
        /// record's OfflineId. A missing or deleted device gives DeviceNotFound and an empty list.
        /// If an exception stops the loop partway, the entries already added are returned and Code
        /// stays Ok. Code is Error only when the exception happens before any entry was added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<System.Collections.Generic.List<NCheck.Core.Model.SyncEventData>> SyncOfflineEventLogs(
            string customerId, 
            string deviceId, 
            string deviceCode,
            string dbGuid, 
            System.Collections.Generic.IList<NCheck.Core.Model.OfflineEventLogData> records)
        {
            // The list is created up front so the early return and the exception path can both
            // hand back a non-null ReturnValue.
            NCheck.Core.Model.NCheckServiceReturnValue<System.Collections.Generic.List<NCheck.Core.Model.SyncEventData>> ret = new NCheck.Core.Model.NCheckServiceReturnValue<
                System.Collections.Generic.List<NCheck.Core.Model.SyncEventData>>
            {
                   ReturnValue = new System
                      .Collections.Generic.List<NCheck.Core.Model.SyncEventData>(),
                   Code = NCheck.Core.Model.ReturnCode.Ok
            };

            try
            {
                // deviceId is parsed with Convert.ToInt64, so a non-numeric string throws
                // FormatException. The catch below turns that into Code Error, because no entry
                // has been added yet.
                NCheck
                   .Core.Model.Device dev = this._deviceRepository.GetDevice(System.Convert.ToInt64(deviceId));

                if ((dev == null) || (dev.Status == NCheck.Core.Model.DeviceStatus.Deleted))
                {
                    ret.Code = NCheck.Core.Model.ReturnCode.DeviceNotFound;
                    return ret;
                }

                // Each record is classified on its own: unknown user, deleted user, or a user
                // whose event is passed to the event logging repository.
                foreach (var offlineEventLog in records)
                {
                    NCheck.Core.Model.SyncEventData syncEventData = new NCheck.Core.Model.SyncEventData
                    {
                        offlineId = offlineEventLog.OfflineId
                    };

                    NCheck.Core.Model.User verifiedUser = this._userRepository.GetUser(offlineEventLog.UserId, false);
                    // An unknown user gets UserNotFound. If the customer's setting allows saving
                    // event log images, each captured identification item is also examined so its
                    // biometric record can be kept.
                    if (verifiedUser == null)
                    {
                        syncEventData.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserNotFound;

                        foreach (var crIdType in offlineEventLog.IdData)
                        {
                            // The template starts as null and is handed by reference to the copy
                            // helpers. The record-count checks below read the template those
                            // helpers leave behind.
                            Neurotec.Biometrics.NTemplate template = null;

                            bool saveImages = false;
                            // The setting is read again for every identification item of every
                            // unknown-user record, not once per call.
                            saveImages = this._settingsRepository.GetSaveEventLogImages(System.Convert.ToInt64(customerId));

                            if (saveImages == true)
                            {
                                // Type folds FaceFromImage into Face, so both kinds of face
                                // capture are stored under one type. Data stays null unless the
                                // switch below extracts a record.
                                NCheck.Core.Model.ErrorModality errorModality = new NCheck.Core.Model
                                   .ErrorModality
                                {
                                    CustomerId = System.Convert.ToInt64(customerId),
                                    ImageData = crIdType.ImageValue,
                                    TimeStamp = System.DateTime.Now,
                                    Type = (crIdType.IdType == NCheck.Core.Model.IdentificationType.FaceFromImage) 
                                        ? NCheck.Core.Model.IdentificationType.Face : crIdType.IdType,
                                    ErrorModalityId = -1,
                                    Data = null
                                };

                                // Only the first record of the matching modality is serialized.
                                // Any other identification type leaves Data null, so nothing is
                                // stored for it.
                                switch (errorModality.Type)
                                {
                                    case NCheck.Core.Model.IdentificationType.Face:
                                    case NCheck.Core.Model.IdentificationType.FaceFromImage:
                                        {
                                            addFaceToTemplate(crIdType.IdentificationValue, ref template);

                                            if (template.Faces.Records.Count > 0)
                                            {
                                                errorModality.Data = template.Faces.Records[0].Save().ToArray();
                                            }
                                            break;
                                        }
                                    case NCheck.Core.Model.IdentificationType.Fp:
                                        {
                                            CopyFingerRecord(crIdType.IdentificationValue, ref template);

                                            if (template.Fingers.Records.Count > 0)
                                            {
                                                errorModality.Data = template.Fingers.Records[0].Save().ToArray();
                                            }
                                            break;
                                        }
                                    case NCheck.Core.Model.IdentificationType.Iris:
                                        {
                                            CopyIrisRecord(crIdType.IdentificationValue, ref template);

                                            if (template.Irises.Records.Count > 0)
                                            {
                                                errorModality.Data = template.Irises.Records[0].Save().ToArray();
                                            }
                                            break;
                                        }
                                }

                                // An error modality is written only when a biometric record was
                                // actually extracted. The new id returned in tempId is not read
                                // afterwards.
                                if (errorModality.Data != null)
                                {
                                    System.Int64 tempId = 0;
                                    this._eventLoggingRepository.AddErrorModalitiesLog(errorModality, out tempId);
                                }
                            }
                        }
                    }
                    else if (verifiedUser.Status == NCheck.Core.Model.UserStatus.Deleted)
                    {
                        // A deleted user is reported as not found, and unlike the unknown-user
                        // branch, no images are stored.
                        syncEventData.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserNotFound;
                    }
                    else
                    {
                        // Only ReturnValue is initialized here. The Status that TryAddUserEvent
                        // writes through the ref parameter is what decides this record's outcome.
                        NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData>
                        {
                            ReturnValue = new NCheck.Core.Model.TaskEnrollEventData()
                        };
                        // The event is built from the offline record's own timestamp, location and
                        // OfflineId. Candidate events come from the device's attached events, and
                        // dbGuid is passed through unchanged.
                        NCheck.Infastructure.Interfaces.Repositories.UserEventData eventData = new NCheck.Infastructure.Interfaces.Repositories.UserEventData
                        {
                            DeviceEvents = this._eventsRepository.GetAttachedEventsForDevices(dev.DeviceId),
                            AllEvents = this._eventsRepository.GetAllEvents(),
                            CustomerId = System.Convert.ToInt64(customerId),
                            DbGuid = dbGuid,
                            EventDevice = dev,
                            EventUser = verifiedUser,
                            IdData = offlineEventLog.IdData,
                            LocLat = offlineEventLog.Lat,
                            LocLon = offlineEventLog.Lon,
                            LocAlt = offlineEventLog.Alt,
                            TimeStamp = offlineEventLog.TimeStamp,
                            OfflineId = offlineEventLog.OfflineId
                        };

                        // This call passes true as the third argument, while SelfEnrollWithIdType
                        // passes false for its live events.
                        this._eventLoggingRepository.TryAddUserEvent(eventData, ref retVal, true);
                        // A non-success status is logged and copied into the record's result;
                        // otherwise the record is marked Success.
                        if (retVal.ReturnValue.Status != NCheck.Core.Model.TaskEnrollmentStatusCode.Success)
                        {
                            Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(string.Format("Login error: {0}", retVal.ReturnValue.Status.ToString()));
                            syncEventData.Status = retVal.ReturnValue.Status;
                        }
                        else
                        {
                            syncEventData.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.Success;
                        }
                    }

                    // Every branch reaches this line, so each record that finishes processing adds
                    // exactly one entry, matched back to the caller by offlineId.
                    ret.ReturnValue.Add(syncEventData);
                }
            }
            catch (System.Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("SyncOfflineEventLogs Exception");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                // Partial results are kept. For example, with 5 records and an exception while
                // processing the third, the caller receives 2 entries with Code Ok and no entries
                // for records 3 to 5.
                if (ret.ReturnValue.Count == 0)
                {
                    ret.Code = NCheck.Core.Model.ReturnCode.Error;
                }
            }

            return ret;
        }

        /// <summary>
        /// Code is Ok unless an exception is caught, and the outcome is reported in
        /// ReturnValue.Status. For the login-name and multi-factor identification types the result
        /// comes from VerifyUser instead of this method's own logging path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData> SelfEnrollWithIdType(
            string customerId,
            string deviceId,
            string deviceCode,
            System.DateTime timeStamp,
            NCheck.Core.Model.User knownUserData,
            NCheck.Core.Model.IdentificationType idType,
            System.Collections.Generic.IList<NCheck.Core.Model.IdentificationTypeValuePair> idData,
            string locLat,
            string locLon,
            string address,
            string locAlt = "-1")
        {
            // The incoming timeStamp is replaced with the server's current time, so the returned
            // and logged timestamps are server time.
            timeStamp = System.DateTime.Now;
            // tStamp is used only to measure elapsed milliseconds for the optional UseTimer log
            // line.
            System.DateTime tStamp = System.DateTime.Now;
            NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData> retVal = new NCheck.Core.Model
               .NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData>
            {
                Code = NCheck.Core.Model.ReturnCode.Ok,
                ReturnValue = new NCheck.Core.Model.TaskEnrollEventData { TimeStamp = timeStamp }
            };

            // IsLocationRestricted fills these out values; they feed the new-location note in the
            // event description.
            bool loggedInNewLocation = false;
            double distance = 0;
            NCheck.Core.Model.Device device = null;

            try
            {
                // The whole resolution, check and logging sequence, including reads and writes of
                // _lastVerifiedUsers, runs under _identificationLock. Concurrent requests
                // therefore cannot interleave their repeat-window checks. Geo-location history is
                // queued after the lock is released.
                lock (_identificationLock)
                {
                    // A device id of -1 means there is no device. The lookup is skipped, device
                    // stays null, the device-based checks are bypassed, and candidate events later
                    // come from all events.
                    System.Int64 devId = System.Convert.ToInt64(deviceId);
                    if (devId != -1)
                    {
                        device = this._deviceRepository.GetDevice(System.Convert.ToInt64(deviceId));

                        if ((device == null) || (device.Status == NCheck.Core.Model.DeviceStatus.Deleted))
                        {
                            // Code stays Ok; the rejection is carried only in Status.
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.DeviceNotActivated;
                            return retVal;
                        }
                    }
                    System.Collections.Generic.IList<NCheck.Core.Model.User> userData = null;

                    // The role returned through dummy is not read.
                    NCheck.Core.Model.UserGroupRole dummy;
                    bool multipleUsers = false;

                    //For username and password
                    if (idType == NCheck.Core.Model.IdentificationType.UsernameAndPassword
                        || idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCode
                        || idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCodeAndCard
                        || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace
                        || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFinger
                        || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace
                        || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace
                        || idType == NCheck.Core.Model.IdentificationType.Sound
                        || idType == NCheck.Core.Model.IdentificationType.LoginNameThenIris)
                    {
                        // Every path through this block ends in a return, so the shared checks and
                        // logging below never run for these identification types.
                        NCheck.Core.Model.User verifiedUser = null;

                        if (idType == NCheck.Core.Model.IdentificationType.UsernameAndPassword
                            || idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCode
                            || idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCodeAndCard)
                        {
                            // These types find the user by knownUserData.LoginName; a null
                            // knownUserData throws, which the catch turns into Code Error.
                            verifiedUser = this._userRepository.GetUserByUserName(knownUserData.LoginName);
                        }
                        else
                        {
                            // The other types look the user up by the first idData entry. An empty
                            // idData makes First throw, which also ends in Code Error.
                            verifiedUser = this._userRepository.GetUserByIdentificationValue(idData.First().IdType, idData.First().IdentificationValue);
                        }

                        if (verifiedUser != null)
                        {
                            // The device-group check runs first, then the location check; the
                            // first one that fails sets the status.
                            if ((device != null) && IsDeviceAllowedForUser(verifiedUser, device) == false)
                            {
                                retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserBlockedFromDevice;
                            }
                            else if (IsLocationRestricted(verifiedUser, locLat, locLon, out loggedInNewLocation, out distance))
                            {
                                retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.LocationRestricted;
                            }
                            else
                            {
                                // Exactly one entry is taken from idData according to idType; for
                                // example, UsernameAndPassword takes the Face entry. First throws
                                // if no entry of the required IdType exists.
                                System.Collections.Generic.List<NCheck.Core.Model.IdentificationTypeValuePair> idDataList = new System.Collections.Generic.List<NCheck.Core.Model.IdentificationTypeValuePair>();
                                if (idType == NCheck.Core.Model.IdentificationType.UsernameAndPassword
                                    || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace
                                    || idType == NCheck.Core.Model.IdentificationType.LoginNameThenIris)
                                {
                                    idDataList.Add(idData.First(i => i.IdType == NCheck.Core.Model.IdentificationType.Face));
                                }
                                else if (idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCode
                                    || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFinger
                                    || idType == NCheck.Core.Model.IdentificationType.Sound)
                                {
                                    idDataList.Add(idData.First(i => i.IdType == NCheck.Core.Model.IdentificationType.Sound));
                                }
                                else if (idType == NCheck.Core.Model.IdentificationType.UsernameAndPinCodeAndCard
                                    || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace
                                    || idType == NCheck.Core.Model.IdentificationType.LoginNameThenFace)
                                {
                                    idDataList.Add(idData.First(i => i.IdType == NCheck.Core.Model.IdentificationType.FaceFromImage));
                                }

                                // VerifyUser's result is returned as is. Because this returns from
                                // inside the try, the geo-location history step at the end of the
                                // method is skipped on this path.
                                return this.VerifyUser(customerId, deviceId, deviceCode, verifiedUser.UserId.ToString(), timeStamp, verifiedUser, idDataList, locLat, locLon, address, NCheck.Infastructure.Shared.Constants.None);
                            }
                        }
                        else
                        {
                            // In this branch, failing to find a user is reported as
                            // DuplicateRecord.
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.DuplicateRecord;
                        }

                        return retVal;
                    }
                    else if (idType == NCheck.Core.Model.IdentificationType.UserName)
                    {
                        // A null knownUserData or an empty login name leaves userData null, which
                        // becomes UserNotFound below.
                        if ((knownUserData != null) && (string.IsNullOrEmpty(knownUserData.LoginName) == false))
                        {
                            NCheck.Core.Model.User verifiedUser = this._userRepository.GetUserByUserName(knownUserData.LoginName);
                            if (verifiedUser != null)
                            {
                                userData = new System.Collections.Generic.List<NCheck.Core.Model.User> { verifiedUser };
                            }
                        }
                    }
                    else
                    {
                        // All remaining types resolve the user from the first idData entry. The
                        // helper also reports through multipleUsers whether more than one person
                        // matched.
                        userData = this.SinglePersonVarificationEnteriesOut(System.Convert.ToInt64(customerId), deviceCode, knownUserData, idData.First(), out multipleUsers, out dummy);
                    }

                    // The checks run in this order: the multipleUsers flag, then no match, then
                    // more than one match, then a deleted user. Only a single active user
                    // continues.
                    if (multipleUsers)
                    {
                        retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.MultipleUsersFound;
                    }
                    else if ((userData == null) || userData.Count == 0)
                    {
                        retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserNotFound;
                    }
                    else if (userData.Count > 1)
                    {
                        retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.MultipleUsersFound;
                    }
                    else if (userData[0].Status == NCheck.Core.Model.UserStatus.Deleted)
                    {
                        retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserNotFound;
                    }
                    else
                    {
                        NCheck.Core.Model.User verifiedUser = userData[0];

                        if ((device != null) && IsDeviceAllowedForUser(verifiedUser, device) == false)
                        {
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserBlockedFromDevice;
                            return retVal;
                        }
                        
                        // If any submitted identification item comes from a paired peripheral, the
                        // request is rejected as DuplicateRecord.
                        if (idType != NCheck.Core.Model.IdentificationType.UserName)
                        {
                            foreach (var idDataPair in idData)
                            {
                                if (this._deviceRepository.IsPairedPeripheral(idDataPair.PeripheralId))
                                {
                                    retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.DuplicateRecord;
                                    return retVal;
                                }
                            }
                        }

                        // A face-from-image identification on a device is accepted only when that
                        // device is attached to the user.
                        if ((idData != null)
                            && (idData.Count > 0)
                            && (idData[0].IdType == NCheck.Core.Model.IdentificationType.FaceFromImage)
                            && (device != null)
                            && (this._deviceRepository.IsDeviceAttachedForUser(verifiedUser.UserId, device.DeviceId) == false))
                        {
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.UserNotFound;
                            return retVal;
                        }

                        if (IsLocationRestricted(verifiedUser, locLat, locLon, out loggedInNewLocation, out distance))
                        {
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.LocationRestricted;
                            return retVal;
                        }

                        // A PeripheralId of -1 means the data came from no peripheral. Otherwise a
                        // disabled peripheral rejects the request with DeviceNotActivated.
                        if ((idData != null) && (idData.Count > 0) && (idData.First().PeripheralId != -1))
                        {
                            NCheck.Core.Model.Peripheral peripheral = this._deviceRepository.GetPeripheral(idData.First().PeripheralId);

                            if ((peripheral != null) && peripheral.Disabled)
                            {
                                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("Device is disabled");

                                retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.DeviceNotActivated;
                                return retVal;
                            }
                        }

                        // The repeat window applies only to RFID and biometric identifications,
                        // and only for users with a recorded last verification.
                        if ((idType != NCheck.Core.Model.IdentificationType.UserName)
                            && idData.Any(
                                i => (i.IdType == NCheck.Core.Model.IdentificationType.RfidTag)
                                    || (i.IdType == NCheck.Core.Model.IdentificationType.Face)
                                    || (i.IdType == NCheck.Core.Model.IdentificationType.FaceFromImage)
                                    || (i.IdType == NCheck.Core.Model.IdentificationType.Fp)
                                    || (i.IdType == NCheck.Core.Model.IdentificationType.Iris))
                            && _lastVerifiedUsers.ContainsKey(verifiedUser.UserId))
                        {
                            LastVerifiedEvent lastVerifiedLogging = _lastVerifiedUsers[verifiedUser.UserId];
                            System.DateTime lastLoggedEventTime = lastVerifiedLogging.TimeStamp;
                            System.Int64 lastLoggedDeviceId = lastVerifiedLogging.DeviceId;

                            // A repeat on the same device within the configured number of seconds
                            // returns Success without logging a new event or refreshing
                            // _lastVerifiedUsers. For example, with a 60-second setting, a
                            // previous event at 10:00:00 and a repeat at 10:00:30 on the same
                            // device, 30 < 60 and no event is logged. Either branch below sets
                            // Success, and the user fields on ReturnValue are not filled in on
                            // this return.
                            if (devId == lastLoggedDeviceId 
                                && (System.DateTime.Now - lastLoggedEventTime).TotalSeconds < this._settingsRepository.GetPermittedMinTimeDistanceForInOut(System.Convert.ToInt64(customerId)))
                            {
                                System.Collections.Generic.IList<NCheck.Core.Model.UserOnlineStatus> list = this._taskRepository.GetUsersOnlineStatus(System.Convert.ToInt64(customerId), verifiedUser.UserId);
                                if ((list != null) && (list.Count > 0) && list[0].Online)
                                {
                                    retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.Success;
                                }
                                else
                                {
                                    retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.Success;
                                }
                                return retVal;
                            }
                        }

                        retVal.ReturnValue.UserId = verifiedUser.UserId;
                        retVal.ReturnValue.UserName = verifiedUser.FullName;
                        retVal.ReturnValue.LoginName = verifiedUser.LoginName;

                        // StringField1 is reported as EmployeeId, and the Constants.None
                        // placeholder is used when it is empty.
                        if (string.IsNullOrEmpty(verifiedUser.StringField1))
                        {
                            retVal.ReturnValue.EmployeeId = NCheck.Infastructure.Shared.Constants.None;
                        }
                        else
                        {
                            retVal.ReturnValue.EmployeeId = verifiedUser.StringField1;
                        }

                        // The None placeholder is used only when both coordinates are empty; if
                        // either one is present, MakeLatLon receives both.
                        if (string.IsNullOrEmpty(locLat) && string.IsNullOrEmpty(locLon))
                        {
                            retVal.ReturnValue.LatLon = NCheck.Infastructure.Shared.Constants.None;
                        }
                        else
                        {
                            retVal.ReturnValue.LatLon = MakeLatLon(locLat, locLon, locAlt);
                        }

                        if (string.IsNullOrEmpty(address))
                        {
                            retVal.ReturnValue.Address = NCheck.Infastructure.Shared.Constants.None;
                        }
                        else
                        {
                            retVal.ReturnValue.Address = address;
                        }

                        NCheck.Infastructure.Interfaces.Repositories.UserEventData eventData = new NCheck.Infastructure.Interfaces.Repositories.UserEventData();

                        // All events are fetched once here and reused both as the no-device
                        // candidate list and as AllEvents.
                        System.Collections.Generic.IList<NCheck.Core.Model.Event> tmpAllEvents = this._eventsRepository.GetAllEvents();

                        eventData.DeviceEvents = new System.Collections.Generic.List<NCheck.Core.Model.Event>();

                        //self enroll
                        if (devId == -1)
                        {
                            eventData.DeviceEvents = tmpAllEvents;
                        }
                        else
                        {
                            // With a peripheral, the device's events are narrowed to those the
                            // peripheral also has, matched by EventId. For example, device events
                            // {1,2,3} and peripheral events {2,3,4} give {2,3}. Without a
                            // peripheral, all of the device's events are used.
                            System.Collections.Generic.IList<NCheck.Core.Model.Event> attachedEventsForPeripheral = null;
                            if ((idData != null) && (idData.First() != null) && (idData.First().PeripheralId != -1))
                            {
                                attachedEventsForPeripheral = this._eventsRepository.GetAttachedEventsForPeripheral(idData.First().PeripheralId);
                            }

                            // device is non-null here, because devId is not -1 and the lookup at
                            // the top returned early for a missing or deleted device.
                            System.Collections.Generic.IList<NCheck.Core.Model.Event> attachedEventsForDevice = this._eventsRepository.GetAttachedEventsForDevices(device.DeviceId);

                            if (attachedEventsForDevice != null)
                            {
                                if (attachedEventsForPeripheral != null)
                                {
                                    foreach (var dEvent in attachedEventsForDevice)
                                    {
                                        if (attachedEventsForPeripheral.FirstOrDefault(e => e.EventId == dEvent.EventId) != null)
                                        {
                                            eventData.DeviceEvents.Add(dEvent);
                                        }
                                    }
                                }
                                else
                                {
                                    eventData.DeviceEvents = attachedEventsForDevice;
                                }
                            }
                        }

                        // With no candidate events there is nothing to log, so the request ends
                        // with EventNotFound.
                        if ((eventData.DeviceEvents == null) || (eventData.DeviceEvents.Count == 0))
                        {
                            retVal.ReturnValue.Status = NCheck.Core.Model.TaskEnrollmentStatusCode.EventNotFound;
                            return retVal;
                        }

                        // A separate list is built with ToList, so the event data does not hold
                        // the fetched list itself.
                        eventData.AllEvents = tmpAllEvents.ToList();
                        eventData.CustomerId = System.Convert.ToInt64(customerId);
                        // Live events carry no database guid, unlike the offline sync path, which
                        // passes dbGuid through.
                        eventData.DbGuid = null;
                        eventData.EventDevice = device;
                        eventData.EventUser = verifiedUser;
                        eventData.IdData = idData;
                        eventData.LocLat = locLat;
                        eventData.LocLon = locLon;
                        eventData.LocAlt = locAlt;
                        eventData.TimeStamp = timeStamp;
                        eventData.Address = address;

                        // The description collects optional notes and is assigned only when at
                        // least one note was added.
                        string descriptionStatus = string.Empty;
                        if (loggedInNewLocation)
                        {
                            descriptionStatus += string.Format(" Logged in from new location, distance is {0}.", distance);
                        }

                        // timeStamp was set to server time at entry, so this difference measures
                        // time spent in this method.
                        System.TimeSpan timeDiff = System.DateTime.Now - timeStamp;

                        //5 dak
                        if (System.Math.Abs(timeDiff.TotalMinutes) > 5)
                        {
                            descriptionStatus += string.Format(Module.Utility.Resources.Resources.ServerTimeDiff, timeDiff.TotalMinutes);
                        }

                        if (string.IsNullOrEmpty(descriptionStatus) == false)
                        {
                            eventData.Description = descriptionStatus;
                        }

                        // The logging repository writes the final Status back into retVal through
                        // the ref parameter. The false third argument differs from the offline
                        // sync call.
                        this._eventLoggingRepository.TryAddUserEvent(eventData, ref retVal, false);

                        // The elapsed-time log line is written only when the UseTimer app setting
                        // parses as true; a missing or unparsable value writes nothing.
                        string useTimer = System.Configuration.ConfigurationManager.AppSettings["UseTimer"];
                        if (useTimer != null)
                        {
                            bool useTime = false;
                            if (bool.TryParse(useTimer, out useTime))
                            {
                                if (useTime)
                                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage (string.Format("DoEnrollWithIdType ---> TimeDiff : {0}", (System.DateTime.Now - tStamp).TotalMilliseconds));
                            }
                        }

                        // The access-date update runs on a background task that is not awaited, so
                        // its exceptions never reach the catch below.
                        if (retVal != null && retVal.ReturnValue.Status == NCheck.Core.Model.TaskEnrollmentStatusCode.Success)
                        {
                            System.Threading.Tasks.Task.Factory.StartNew(
                                () =>
                                {
                                    _userRepository.SetLatestAccessDate(retVal.ReturnValue.UserId);
                                });

                            // The repeat-window timestamp is refreshed only for Face, Sound and Fp
                            // identifications, a narrower set than the types the window check
                            // above examines.
                            if (idData.Any(i => i.IdType == NCheck.Core.Model.IdentificationType.Face
                                                || i.IdType == NCheck.Core.Model.IdentificationType.Sound
                                                || i.IdType == NCheck.Core.Model.IdentificationType.Fp))
                            {
                                // Storing the time and device id here is what the repeat-window
                                // check compares against on the user's next request.
                                if (_lastVerifiedUsers.ContainsKey(verifiedUser.UserId))
                                {
                                    _lastVerifiedUsers[verifiedUser.UserId] = new LastVerifiedEvent { TimeStamp = System.DateTime.Now, DeviceId = devId };
                                }
                                else
                                {
                                    _lastVerifiedUsers.Add(verifiedUser.UserId, new LastVerifiedEvent { TimeStamp = System.DateTime.Now, DeviceId = devId });
                                }
                            }
                        }
                    }
                }

                // This runs after the lock for every path that did not return early, including the
                // UserNotFound and MultipleUsersFound outcomes. It queues the location history
                // whenever both coordinates are present and are not the None placeholder.
                if ((locLat != null) && (locLon != null) && (locLat != NCheck.Infastructure.Shared.Constants.None) && (locLon != NCheck.Infastructure.Shared.Constants.None))
                {
                    float latValue;
                    float lonValue;
                    float altValue = -1;

                    // A failed float.TryParse sets its out value to 0. Unparsable coordinates are
                    // therefore stored as 0, and altValue's -1 initializer is overwritten the same
                    // way; the default locAlt "-1" parses back to -1.
                    float.TryParse(locLat, out latValue);
                    float.TryParse(locLon, out lonValue);
                    float.TryParse(locAlt, out altValue);

                    NCheck.Core.Model.GeoLocationHistoryImpl loc = new NCheck
                       .Core.Model.GeoLocationHistoryImpl
                    {
                        Address = address,
                        Lat = latValue,
                        Lon = lonValue,
                        Alt = altValue
                    };

                    // The history write is queued and not awaited; any exception it throws is not
                    // seen by this method's catch.
                    System.Threading.Tasks.Task.Factory.StartNew(
                        () =>
                        {
                            this.AddGeoLocationHistory(loc);
                        });
                }
            }
            catch (System.Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                      .LogError("WCF SelfEnrollWithIdType Exception");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                // Any Status already set on ReturnValue is left in place alongside the Error code.
                retVal.Code = NCheck.Core.Model.ReturnCode.Error;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true when the device has no attached user groups, so an unrestricted device
        /// admits everyone. Otherwise it returns true only if the user belongs to at least one
        /// group whose UserGroupId is attached to the device. For example, a device with groups
        /// {4,9} admits a user in {2,9} and rejects a user in {2,3}.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsDeviceAllowedForUser(NCheck.Core.Model.User user, NCheck.Core.Model.Device device)
        {
            System.Collections.Generic.IList<NCheck.Core.Model.UserGroup> deviceUserGroups = this._deviceRepository.GetAttachedUserGroups(device.DeviceId);
            if ((deviceUserGroups == null) || (deviceUserGroups.Count == 0))
            {
                return true;
            }

            System.Collections.Generic.IList<NCheck.Core.Model.UserGroup> list = this._userRepository.GetAttachedUserGroups(user.UserId);
            if (list != null)
            {
                // For each of the user's groups this scans the device's groups by id, stopping at
                // the first shared id.
                if (list.FirstOrDefault(group => deviceUserGroups.FirstOrDefault(deviceGroup => deviceGroup.UserGroupId == group.UserGroupId) != null) != null)
                {
                    return true;
                }
            }

            // This is also the result when the user's group list is null.
            return false;
        }
    }
}
