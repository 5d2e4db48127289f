/*
 * Identifies users against the in-memory Matcher, builds merged NTemplate objects from stored
 * biometric records, fills or trims the matcher cache, and syncs event logs recorded on devices
 * while offline. Identification saves an NTemplate to bytes and asks Matcher for ids, then looks
 * each id up in _userRepository. The cache loaders read identification records from the
 * repository, merge each user's records into one template, and hand the saved bytes to Matcher
 * keyed by user id. The sync methods check the user and device, build a UserEventData and pass it
 * to _eventLoggingRepository.TryAddUserEvent, reporting the outcome through
 * NCheckServiceReturnValue wrappers rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NCheck.Core.Services;
using NCheck.Infastructure;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using Neurotec.Biometrics.Client;
using Neurotec.Biometrics;
using Neurotec.Images;
using NCheck.Infastructure.Util;
using System.IO;

namespace NCheck.Infastructure.Service
{
	public partial class LocalAdministratorService : IAdministratorService
	{
        /// <summary>
        /// Builds a new User that carries only the properties assigned below; any other User
        /// property keeps its default value, so a new property must be added here for it to survive
        /// the copy.
        /// </summary>
        private User copyUserWithoutTemplate(User userToBeCopied)
        {
            User newUser = new User
            {
                FirstName = userToBeCopied.FirstName,
                LastName = userToBeCopied.LastName,
                LoginName = userToBeCopied.LoginName,
                UserId = userToBeCopied.UserId,
                CreatedDate = userToBeCopied.CreatedDate,
                CustomerId = userToBeCopied.CustomerId,
                EmailAddress = userToBeCopied.EmailAddress,
                LongField1 = userToBeCopied.LongField1,
                LongField2 = userToBeCopied.LongField2,
                LongField3 = userToBeCopied.LongField3,
                LongField4 = userToBeCopied.LongField4,
                LongField5 = userToBeCopied.LongField5,
                DisablePassword = userToBeCopied.DisablePassword,
                ModifiedDate = userToBeCopied.ModifiedDate,
                Photo = userToBeCopied.Photo,
                Status = userToBeCopied.Status,
                StringField1 = userToBeCopied.StringField1,
                StringField2 = userToBeCopied.StringField2,
                StringField3 = userToBeCopied.StringField3,
                StringField4 = userToBeCopied.StringField4,
                StringField5 = userToBeCopied.StringField5,
            };
            return newUser;
        }

        /// <summary>
        /// Returns whether identification succeeded, filling foundUsers with matched users and, in
        /// the enrollment path, their scores. foundUsers uses Dictionary.Add, so a user already
        /// present as a key throws.
        /// </summary>
        private bool IdentifyUser(NTemplate fingerprintTemplateObj, long nCustomerId, string nGuid, ref Dictionary<User, int> foundUsers, bool isEnroll, long userId, out bool isHighFar, out bool retryFlag)
        {
            bool found = false;
            isHighFar = false;
            retryFlag = false;
            try
            {
                // The enrollment path runs only when the id of the user being enrolled is known,
                // so a match on anyone else can be detected as a collision. Any other call,
                // including enrollment with userId -1, goes to plain identification below.
                if (isEnroll && userId != -1)
                {
                    using (var res = fingerprintTemplateObj.Save())
                    {
                        bool timeOut;

                        // isEnroll is always true inside this branch, so the enrollment FAR is the
                        // one used. The result holds one row per candidate: column 0 is the user
                        // id, column 1 the score, and an id of -1 ends the list.
                        int[,] ids = Matcher.GetMatchingTemplateIdsWithScore(res.ToArray(), isEnroll ? _settingsRepository.GetEnrollmentFar(nCustomerId, nGuid) : _settingsRepository.GetFar(nCustomerId, nGuid), out timeOut, out retryFlag);
                        // In this path the returned value is the matcher's timeout flag; callers
                        // learn of a collision through isHighFar and foundUsers.
                        found = timeOut;
                        if (!timeOut && ids != null)
                        {
                            // A best match that is neither empty nor the user being enrolled means
                            // the new template collides with someone else. Example: userId 5 and
                            // first row {17, 80} sets isHighFar; first row {5, 90} leaves it
                            // false.
                            if (ids[0, 0] != -1 && ids[0, 0] != userId)
                            {
                                isHighFar = true;
                            }
                            if (isHighFar)//there will be only one match when its in enrollment
                            {
                                var curUser = _userRepository.GetUser(userId, false);
                                // Reads at most 50 rows and stops at the first -1 id. Each
                                // colliding user goes into foundUsers with its own score from
                                // column 1.
                                for (var i = 0; i < 50; i++)
                                {
                                    if (ids[i, 0] == -1)
                                    {
                                        break;
                                    }

                                    var user = _userRepository.GetUser(ids[i, 0], false);
                                    if (user != null)
                                    {
                                        foundUsers.Add(user, ids[i, 1]);
                                        NLogger.GetLogger(ModuleName.Service).LogError(
                                            String.Format(
                                                "High Far detected while during Enroll. User : {0} {1}({2}) collides with :{3} {4}({5}) with score {6}.",
                                                curUser.FirstName,
                                                curUser.LastName,
                                                curUser.UserId,
                                                user.FirstName,
                                                user.LastName,
                                                user.UserId,
                                                ids[0, 1]));
                                    }
                                    else
                                    {
                                        // A colliding id whose user cannot be loaded is only
                                        // logged and left out of foundUsers.
                                        NLogger.GetLogger(ModuleName.Service)
                                            .LogError(curUser.FirstName + " " + curUser.LastName +
                                                      " collides while enroll and the user returned is null");
                                    }
                                }
                            }
                        }
                        else if (!timeOut)
                        {
                            // A null result without a timeout is treated as a collision, so
                            // enrollment does not go ahead on a failed lookup.
                            isHighFar = true;
                        }
                    }
                }
                else
                {
                    using (var res1 = fingerprintTemplateObj.Save())
                    {

                        // Plain identification picks the enrollment or normal FAR from settings by
                        // isEnroll, for this customer and database guid.
                        int far = isEnroll ? _settingsRepository.GetEnrollmentFar(nCustomerId, nGuid) : _settingsRepository.GetFar(nCustomerId, nGuid);
                        // Matcher sets isHighFar and retryFlag itself here; only the first
                        // returned id is used.
                        int[] ret = Matcher.Identify(res1.ToArray(), far, out isHighFar, out retryFlag);
                        if (ret != null && ret.Length > 0)
                        {
                            var user = _userRepository.GetUser(ret.First(), false);
                            // Deleted users count as not found even when the matcher still holds
                            // their template. The value -1 is stored because this path has no
                            // score.
                            if (user != null && user.Status != UserStatus.Deleted)
                            {
                                foundUsers.Add(user, -1);
								found = true;
                            }
                        }
                        else
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError(String.Format("No user found in identification ( minThreshold is {0} )",far));
                            if (isHighFar)
                            {
                                NLogger.GetLogger(ModuleName.Service).LogError("High Far Found");
                            }
                        }
                    }
                }
            }
            catch (ApplicationException ex1)
            {
                // Only ApplicationException is caught here; other exceptions from the matcher or
                // repositories reach the caller.
                NLogger.GetLogger(ModuleName.Service).LogError("Error occured while doing biometrics matching");
                NLogger.GetLogger(ModuleName.Service).LogException(ex1);
            }
            return found;
        }

        /// <summary>
        /// Turns a photo into face records with the biometric client and appends copies of them to
        /// faceTemplate, creating the template and its Faces part when missing. Any failure is
        /// logged and swallowed, leaving faceTemplate as it was.
        /// </summary>
        private void addFaceToTemplate(byte[] photo, ref NTemplate faceTemplate)
        {
            try
            {
                using (var subject = new NSubject())
                {

                    using (var nface = new NFace())
                    {
                        // The image, face and subject are disposed when these blocks end, which is
                        // why the records are cloned into faceTemplate instead of referenced.
                        using (var nimage = NImage.FromMemory(photo))
                        {
                            nface.Image = nimage;
                            subject.Faces.Add(nface);

                            NBiometricTask task = biometricClient.CreateTask(NBiometricOperations.CreateTemplate, subject);
                            biometricClient.PerformTask(task);
                            if (task.Status == NBiometricStatus.Ok)
                            {
                                // Only the first detected object of the first face is used; a
                                // photo where no template was produced adds nothing and logs
                                // nothing.
                                if (subject.Faces[0].Objects.Count > 0 && subject.Faces[0].Objects[0].Template != null)
                                {

                                    if (faceTemplate == null)
                                    {
                                        faceTemplate = new NTemplate();
                                    }
                                    if (faceTemplate.Faces == null)
                                    {
                                        faceTemplate.Faces = new NLTemplate();
                                    }
                                    foreach (NLRecord record in subject.Faces[0].Objects[0].Template.Records)
                                    {
                                        faceTemplate.Faces.Records.Add((NLRecord)record.Clone());
                                    }
                                }
                            }
                            else
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error in generating Biometrics Object for Posted Record" + task.Status.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error occured while converting Photo to template");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Saves an image as PNG under _logImagesPath, named by prefix and the current time down to
        /// the second. Time parts are not zero-padded (hour 9, minute 5 gives "-9-5-"), and two
        /// dumps with the same prefix in the same second get the same file name. Save errors are
        /// logged, not thrown.
        /// </summary>
        private void Dump(NImage image, String prefix)
        {
            try
            {
                String fileName = Path.Combine(_logImagesPath, String.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}.png", prefix, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second));
                image.Save(fileName, NImageFormat.Png);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error Saving Photo");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// When the target is null it becomes the whole template parsed from idValue, keeping every
        /// modality in it. Otherwise only finger records are cloned from idValue and appended, and
        /// other modalities in idValue are dropped.
        /// </summary>
        private void CopyFingerRecord(byte[] idValue, ref NTemplate fingerPrintTemplateObj)
        {
            if (fingerPrintTemplateObj == null)
            {
                fingerPrintTemplateObj = new NTemplate(idValue);
            }
            else
            {
                if (fingerPrintTemplateObj.Fingers == null)
                {
                    fingerPrintTemplateObj.Fingers = new NFTemplate();
                }
                NTemplate tempTemplate = new NTemplate(idValue);

                foreach (NFRecord record in tempTemplate.Fingers.Records)
                {
                    fingerPrintTemplateObj.Fingers.Records.Add((NFRecord)record.Clone());
                }
                // The parsed template is disposed once its records are cloned; the clones stay
                // owned by fingerPrintTemplateObj.
                tempTemplate.Dispose();
            }
        }

        /// <summary>
        /// Same merge as the finger copy, but for iris records: a null target takes the whole
        /// parsed template, while an existing one gets clones of the iris records only.
        /// </summary>
        private void CopyIrisRecord(byte[] idValue, ref NTemplate irisTemplateObj)
        {
            if (irisTemplateObj == null)
            {
                irisTemplateObj = new NTemplate(idValue);
            }
            else
            {
                if (irisTemplateObj.Irises == null)
                {
                    irisTemplateObj.Irises = new NETemplate();
                }
                NTemplate tempTemplate = new NTemplate(idValue);

                foreach (NERecord record in tempTemplate.Irises.Records)
                {
                    irisTemplateObj.Irises.Records.Add((NERecord)record.Clone());
                }
                tempTemplate.Dispose();
            }
        }

        /// <summary>
        /// Same merge as the finger copy; the temporary template is disposed by a using block, so
        /// it is also released when a copy throws.
        /// </summary>
        private void CopyStampRecord(byte[] idValue, ref NTemplate stampTemplateObj)
        {
            if (stampTemplateObj == null)
            {
                stampTemplateObj = new NTemplate(idValue);
            }
            else
            {
                if (stampTemplateObj.Fingers == null)
                {
                    stampTemplateObj.Fingers = new NFTemplate();
                }
                using (NTemplate tempTemplate = new NTemplate(idValue))
                {
                    foreach (NFRecord record in tempTemplate.Fingers.Records)
                    {
                        stampTemplateObj.Fingers.Records.Add((NFRecord)record.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Face version of the merge: a null target takes the whole parsed template, while an
        /// existing one gets cloned face records added to its Faces part, created if absent.
        /// </summary>
        private void CopyFaceRecord(byte[] idValue, ref NTemplate faceTemplate)
        {
            if (faceTemplate == null)
            {
                faceTemplate = new NTemplate(idValue);
            }
            else
            {
                if (faceTemplate.Faces == null)
                {
                    faceTemplate.Faces = new NLTemplate();
                }
                NTemplate tempTemplate = new NTemplate(idValue);
                foreach (NLRecord record in tempTemplate.Faces.Records)
                {
                    faceTemplate.Faces.Records.Add((NLRecord)record.Clone());
                }
                tempTemplate.Dispose();
            }
        }
        /// <summary>
        /// Matches the face copy above except that the temporary template is released through a
        /// using block.
        /// </summary>
        private void CopyFaceStampRecord(byte[] idValue, ref NTemplate faceTemplate)
        {
            if (faceTemplate == null)
            {
                faceTemplate = new NTemplate(idValue);
            }
            else
            {
                if (faceTemplate.Faces == null)
                {
                    faceTemplate.Faces = new NLTemplate();
                }
                using (NTemplate tempTemplate = new NTemplate(idValue))
                {
                    foreach (NLRecord record in tempTemplate.Faces.Records)
                    {
                        faceTemplate.Faces.Records.Add((NLRecord)record.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Loads every user's identification records and adds them to the matcher cache. An
        /// exception stops the load and returns Error, while templates already added stay in the
        /// matcher.
        /// </summary>
        private NCheckServiceReturnValue QueryAllIdentificationRecords()
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                Dictionary<long, IList<IdentificationRecord>> records = _userRepository.GetAllIdentificationRecords();

                CheckDictionary(records);
                returnValue.Code = NCheck.Core.Model.ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error while updating the template cache");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnValue.Code = NCheck.Core.Model.ReturnCode.Error;
            }
            return returnValue;
        }

        /// <summary>
        /// Same as the full load, but only for the given user ids, so just those users' templates
        /// are pushed to the matcher.
        /// </summary>
        private NCheckServiceReturnValue QuerySomeIdentificationRecords(List<long> userIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                Dictionary<long, IList<IdentificationRecord>> records = _userRepository.GetIdentificationRecords(userIds);

                CheckDictionary(records);
                returnValue.Code = NCheck.Core.Model.ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error while updating the template cache");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnValue.Code = NCheck.Core.Model.ReturnCode.Error;
            }
            return returnValue;
        }

        /// <summary>
        /// For each user, merges all of that user's valid records into one template and registers
        /// its saved bytes with Matcher under the user id.
        /// </summary>
        private void CheckDictionary(Dictionary<long, IList<IdentificationRecord>> records)
        {
            foreach (KeyValuePair<long, IList<IdentificationRecord>> entry in records)
            {
                // A fresh template per user keeps one user's records from leaking into the next
                // user's template.
                NTemplate template = null;

                long userID = -1;

                foreach (IdentificationRecord record in entry.Value)
                {
                    // Records with no bytes are skipped, so a user whose records are all empty
                    // leaves template null and is never added.
                    if ((record.IdentificationValue == null) || (record.IdentificationValue.Length) == 0)
                    { //the record does not have a valid record. This might be the case when webserivce doesnt receive valid template
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Trying to add record with zero length. No Records Added.");
                        continue;
                    }
                    // userID is set only once a usable record is seen; it is the same as entry.Key
                    // whenever a template exists.
                    userID = entry.Key;
                    switch (record.IdType)
                    {
                        case IdentificationType.Face:
                            MatchingHelper.CopyFaceRecord(ref template, record.IdentificationValue, -1, -1);
                            break;
                        case IdentificationType.Iris:
                            MatchingHelper.CopyIrisRecord(ref template, record.IdentificationValue, -1, -1);
                            break;
                        case IdentificationType.Fp:
                            MatchingHelper.CopyFingerRecord(ref template, record.IdentificationValue, -1, -1);
                            break;
                        // Identification types other than face, iris and fingerprint add nothing
                        // to the template.
                        default:
                            break;
                    }
                }
                if (template != null)
                {
                    using (var res = template.Save())
                    {
                        // The long id is cast to int, so an id beyond the int range wraps. For
                        // example, 2147483648 becomes -2147483648 in the matcher.
                        Matcher.AddTemplate((int)userID, res.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Drops a user's templates from the matcher cache. Code is only set on failure; on success
        /// it keeps the value NCheckServiceReturnValue starts with.
        /// </summary>
        private NCheckServiceReturnValue RemoveIdentificationRecord(long userID)
        {
            NCheckServiceReturnValue serviceReturnValue = new NCheckServiceReturnValue();
            try
            {
                Matcher.RemoveTemplates((int)userID);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error While removing user from cache during upsync");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                serviceReturnValue.Code = NCheck.Core.Model.ReturnCode.Error;
            }
            return serviceReturnValue;
        }

        #region IAdministratorService Members

        /// <summary>
        /// Stores the offline id marker for event logs of this customer, device and database. A
        /// non-numeric id makes Convert.ToInt64 throw, which gives Error with ReturnValue left
        /// false. A null id string converts to 0.
        /// </summary>
        public NCheckServiceReturnValueBool SetOfflineId(string customerId, string deviceId, string dbGuid)
        {
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();
            try
            {
                _eventLoggingRepository.SetOfflineId(Convert.ToInt64(customerId), Convert.ToInt64(deviceId), dbGuid, EntityEnum.EventLog);
                returnValue.ReturnValue = true;
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while updating offline Id");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [Obsolete("Method is deprecated, please use SyncOfflineEventLogs instead.")]
        public NCheckServiceReturnValue<SyncEventData> SyncEventLogs(string customerId, string deviceId, string deviceCode, string dbGuid, IList<OfflineEventLogData> records)
        {
            NCheckServiceReturnValue<SyncEventData> returnValue = new NCheckServiceReturnValue<SyncEventData>();
            returnValue.ReturnValue = new SyncEventData();
            try
            {
                // The stored offline id acts as a watermark. -1 means none is known, and the
                // method then returns without processing records or setting Code.
                long offlineId = _eventLoggingRepository.GetOfflineId(Convert.ToInt64(customerId), Convert.ToInt64(deviceId), dbGuid, EntityEnum.EventLog);
                if (offlineId != -1)
                {
                    Device device = _deviceRepository.GetDevice(Convert.ToInt64(deviceId));
                    // A missing or blocked device stops the whole batch with DeviceNotFound before
                    // any record is examined.
                    if (device == null || device.Status == DeviceStatus.Blocked)
                    {
                        returnValue.ReturnValue.Status = TaskEnrollmentStatusCode.DeviceNotFound;
                        return returnValue;
                    }
                    // One status object is shared by every record, so each record overwrites the
                    // previous record's status.
                    NCheckServiceReturnValue<TaskEnrollEventData> opStatus = new NCheckServiceReturnValue<TaskEnrollEventData>()
                    {
                        ReturnValue = new TaskEnrollEventData()
                    };
                    foreach (OfflineEventLogData record in records)
                    {
                        // Records below the stored watermark are taken as already synced and
                        // skipped. Example: watermark 10 with records 8, 10 and 12 processes 10
                        // and 12.
                        if (record.OfflineId >= offlineId)
                        {
                            User user = _userRepository.GetUser(record.UserId, false);
                            // Unknown or blocked users only set the shared status; the record is
                            // skipped and the loop goes on.
                            if (user == null)
                            {
                                opStatus.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;
                            }
                            else if (user.Status == UserStatus.Blocked)
                            {
                                opStatus.ReturnValue.Status = TaskEnrollmentStatusCode.UserBlocked;
                            }
                            else
                            {
                                // Device events and all events are fetched again for every record.
                                UserEventData eventData = new UserEventData
                                {
                                    DeviceEvents = _eventsRepository.GetAttachedEventsForDevices(device.DeviceId),
                                    AllEvents = _eventsRepository.GetAllEvents(),
                                    CustomerId = Convert.ToInt64(customerId),
                                    DbGuid = dbGuid,
                                    EventDevice = device,
                                    EventUser = user,
                                    IdData = record.IdData,
                                    LocLat = record.Lat,
                                    LocLon = record.Lon,
                                    LocAlt = record.Alt,
                                    TimeStamp = record.TimeStamp,
                                    OfflineId = record.OfflineId
                                };
                                // Passing false here and true in SyncAPIEventLogs is the only
                                // difference in how the repository is asked to add the event.
                                _eventLoggingRepository.TryAddUserEvent(eventData, ref opStatus, false);
                                if (opStatus.ReturnValue.Status != TaskEnrollmentStatusCode.Success)
                                {
                                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("LocalAdministratorservice SyncEventLogs  - {0}", opStatus.ReturnValue.Status.ToString()));
                                }
                            }
                        }
                    }
                    // The watermark is read again after processing so the caller gets the value
                    // left by the records just added. The overall status is Undefined because
                    // per-record outcomes are only logged.
                    returnValue.ReturnValue.offlineId = _eventLoggingRepository.GetOfflineId(Convert.ToInt64(customerId), Convert.ToInt64(deviceId), dbGuid, EntityEnum.EventLog);
                    returnValue.ReturnValue.Status = TaskEnrollmentStatusCode.Undefined;
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while syncing offline records");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        /// <summary>
        /// Logs one event for a user without a device: the event list serves as both device and all
        /// events, CustomerId is fixed at 1, and offlineId is always -1 in the result.
        /// </summary>
        public NCheckServiceReturnValue<SyncEventData> SyncAPIEventLogs(OfflineEventLogData record)
        {
            NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.SyncEventData> returnValue = new NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.SyncEventData>();
            returnValue.Code = ReturnCode.Ok;
            try
            {
                SyncEventData userOffline = new SyncEventData { offlineId = -1 };
                NCheck.Core.Model.User user = _userRepository.GetUser(record.UserId, false);
                // If no user is found, reading Status throws; the catch turns that into Error with
                // ReturnValue left unset.
                if (user.Status == UserStatus.Blocked)
                {
                    userOffline.Status = TaskEnrollmentStatusCode.UserBlocked;
                }
                else
                {
                    NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData> opStatus = new NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.TaskEnrollEventData>()
                    {
                        ReturnValue = new NCheck.Core.Model.TaskEnrollEventData()
                    };
                    NCheck.Infastructure.Interfaces.Repositories.UserEventData eventData = new NCheck.Infastructure.Interfaces.Repositories.UserEventData
                    {
                        DeviceEvents = _eventsRepository.GetAllEvents(),
                        AllEvents = _eventsRepository.GetAllEvents(),
                        CustomerId = 1,
                        EventUser = user,
                        LocLat = record.Lat,
                        LocLon = record.Lon,
                        LocAlt = record.Alt,
                        TimeStamp = record.TimeStamp
                    };
                    _eventLoggingRepository.TryAddUserEvent(eventData, ref opStatus, true);
                    if (opStatus.ReturnValue.Status != TaskEnrollmentStatusCode.Success)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("LocalAdministratorservice SyncEventLogs  - {0}", opStatus.ReturnValue.Status.ToString()));
                        // The repository's failure status is passed straight back to the caller.
                        userOffline.Status = opStatus.ReturnValue.Status;
                    }
                    else
                    {

                        userOffline.Status = TaskEnrollmentStatusCode.Success;
                    }
                }
                returnValue.ReturnValue = userOffline;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Error while syncing offline records of type event");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        #endregion
    }
}
