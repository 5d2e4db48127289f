/*
 * Moves one user's data from an older database into the current repositories. RestoreBodyTemplate
 * turns an old password and stored biometric templates into identification records. RestoreLog
 * replays the old attendance log as event logs for a predefined task, reading it in 365-day
 * windows. For each entry it picks an event id with VerifyAndAdjustEventId and a task start with
 * GetTaskStartTimeWhenCrossDay, then stores each window through SaveLogToDatabase. Both restore
 * methods catch and log their own exceptions, and the short methods at the end forward to locale
 * and configuration setup.
 */
using Neurotec.Biometrics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using UserGroup = NCheck.Core.Model.UserGroup;
using IdentificationRecord = NCheck.Core.Model.IdentificationRecord;
using NCheck.Infastructure.Util;
using ServiceUtil;

namespace NCheck.Infastructure.Service
{
    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// Collects every record for userId in one list and writes them with a single
        /// AddIdentificationRecords call, so nothing is written unless the whole pass finishes.
        /// Faces are checked with MatchSync and kept only when nothing matches; finger and iris
        /// records are added without that check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreBodyTemplate(long userId, UserRepository userRepository, OldNCheckUser oldUser, UserGroup usrGrp, LocalAdministratorService service)
        {
            try
            {
                var oldtapinuser = DataBaseManager.GetTemplates(oldUser.ID);
                // Work starts only when there is at least one old template or a non-empty
                // password; otherwise the repository is never touched.
                if ((oldtapinuser != null && oldtapinuser.Length > 0) || !String.IsNullOrEmpty(oldUser.Password))
                {
                    List<IdentificationRecord> idsAdded = new List<IdentificationRecord>();
                    if (!String.IsNullOrEmpty(oldUser.Password))
                    {
                        // The password is trimmed before hashing, so surrounding whitespace in the
                        // old value is ignored; the stored value is the UTF-8 bytes of the hash
                        // string.
                        var password = new IdentificationRecord()
                        {
                            Id = -1,
                            UserId = userId,
                            IdType = IdentificationType.Password,
                            IdentificationValue = Encoding.UTF8.GetBytes(GetHashedPassword(oldUser.Password.Trim()))
                        };
                        idsAdded.Add(password);
                    }
                    // Needed because a password alone is enough to enter this branch while the
                    // template array is still null.
                    if (oldtapinuser != null)
                    foreach (var bioTemplate in oldtapinuser)
                    {
                        // Null entries and entries without template bytes are skipped rather than
                        // failing the user.
                        if (bioTemplate != null && bioTemplate.Template != null)
                        {
                            // One old template can hold face, finger and iris records at once;
                            // each record becomes its own identification record, and all of them
                            // share this template's PNG image.
                            NTemplate payLoad = new NTemplate(bioTemplate.Template);
                            if (payLoad.Faces != null && payLoad.Faces.Records.Count > 0)
                            {
                                foreach (NLRecord recordFace in payLoad.Faces.Records)
                                {
                                    IdentificationTypeValuePair fbtvp = new IdentificationTypeValuePair()
                                    {
                                        IdType = IdentificationType.Face,
                                        IdentificationValue = recordFace.Save().ToArray()
                                    };
                                    bool isDuplicated = false;
                                    UserGroupRole UserGroupRole;
                                    bool teamLeaderDuplicated = false;
                                    List<int> idList = new List<int>();
                                    // Matches this single face against existing data; the out and
                                    // ref results are not used, only ReturnValue decides what
                                    // happens.
                                    var OutPutValue = service.MatchSync(1, String.Empty, null, fbtvp, out isDuplicated, out UserGroupRole, out teamLeaderDuplicated, ref idList, false, false, -1);
                                    // A null result or an empty ReturnValue counts as no match, so
                                    // the face is added; if MatchSync returns any hit, this face
                                    // record is dropped.
                                    if (OutPutValue == null || OutPutValue.ReturnValue == null || OutPutValue.ReturnValue.Count <= 0)
                                    {
                                        var Facetotal = new IdentificationRecord()
                                        {
                                            Id = -1,
                                            UserId = userId,
                                            IdType = IdentificationType.Face,
                                            Image = bioTemplate.ImagePng,
                                            IdentificationValue = recordFace.Save().ToArray()
                                        };
                                        idsAdded.Add(Facetotal);
                                    }
                                }
                            }

                            if (payLoad.Fingers != null && payLoad.Fingers.Records.Count > 0)
                            {
                                // Every finger record is added as is, with no duplicate check like
                                // the one used for faces.
                                idsAdded.AddRange(payLoad.Fingers.Records.Select(recordFinger => new IdentificationRecord()
                                {
                                    Id = -1,
                                    UserId = userId,
                                    IdType = IdentificationType.Fp,
                                    Image = bioTemplate.ImagePng,
                                    IdentificationValue = recordFinger.Save().ToArray()
                                }));
                            }

                            if (payLoad.Irises != null && payLoad.Irises.Records.Count > 0)
                            {
                                idsAdded.AddRange(payLoad.Irises.Records.Select(recordIris => new IdentificationRecord()
                                {
                                    Id = -1,
                                    UserId = userId,
                                    IdType = IdentificationType.Iris,
                                    Image = bioTemplate.ImagePng,
                                    IdentificationValue = recordIris.Save().ToArray()
                                }));
                            }
                        }
                    }
                    if (idsAdded.Count > 0)
                    {
                        userRepository.AddIdentificationRecords(idsAdded);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example while parsing a template, ends the whole user:
                // records gathered so far are lost because the save only runs at the end.
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Restore Body Template Fail");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Writes the old log entries of one user as event logs of task t. It needs a real TaskId
        /// and at least two events, and it treats the first event as the login side and the last as
        /// the logout side. deltaTime is stored in each log's Description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreLog(long userId, OldNCheckUser oldUser, long customerId, NCheck.Core.Model.Task t, TaskRepository taskRepository, string deltaTime)
        {
            try
            {
                IList<NCheck.Core.Model.Event> eventList = taskRepository.GetAttachedEvents(t.TaskId);
                
                if(t.TaskId != -1)
                {
                    if(eventList != null && eventList.Count >= 2)
                    {
                        var oldUserOldestLog = DataBaseManager.GetUsersFirstLogData(oldUser.ID);
                        // An ID of -1 means the user has no old log, so nothing is imported.
                        if (oldUserOldestLog.ID == -1)
                            return;

                        // The first window starts at importDayBeginTime's time of day on the date
                        // of the oldest log, one day earlier if that log comes before it. Example:
                        // with a begin time of 06:00 and an oldest log at 02:00 on day D, the
                        // window starts at 06:00 on day D-1.
                        DateTime dayTemp = oldUserOldestLog.Time.Date + importDayBeginTime.TimeOfDay;
                        if(oldUserOldestLog.Time < dayTemp)
                        {
                            dayTemp = dayTemp.AddDays(-1);
                        }
                        DateTime oneYearAfterStart = dayTemp.AddDays(365);

                        // A do-while, so at least one window is read; it keeps going while the
                        // window start is not later than now, and the last window may reach into
                        // the future.
                        do
                        {
                            var oldlogs = DataBaseManager.GetlogDataRange(dayTemp, oneYearAfterStart, oldUser.ID);

                            if(oldlogs != null && oldlogs.Count > 0)
                            {
                                List<NCheck.Core.Model.EventLog> logsToadd = new List<Core.Model.EventLog>();

                                // Each window starts from the last event, so a first entry of type
                                // 3 or 0 toggles to the first event.
                                long eventId = eventList[eventList.Count - 1].EventId;

                                for (int i = 0; i < oldlogs.Count; ++i)
                                {
                                    eventId = VerifyAndAdjustEventId(eventId, eventList, oldlogs[i].RegisterType);

                                    var lastLogs = logsToadd.LastOrDefault();

                                    // If the chosen id is the last event but this entry and the
                                    // previous one in this window fall in different task
                                    // instances, it is reset to the first event. The first entry
                                    // of a window has no previous entry, so this check skips it.
                                    if(lastLogs != null && eventId == eventList[eventList.Count - 1].EventId && !TaskHelper.IsSameInstance(t.StartTimeSeconds, t.SpanTimeSeconds, lastLogs.TimeStamp, oldlogs[i].Time))
                                    {
                                        eventId = eventList[0].EventId;
                                    }

                                    NCheck.Core.Model.EventLog newLog = new NCheck.Core.Model.EventLog()
                                    {
                                        EventLogId = -1, //The database will assign a new ID to this record after insertion, don't worry about it
                                        CreatedDate = DateTime.Now,
                                        TimeStamp = oldlogs[i].Time,
                                        UserId = userId,
                                        Description = deltaTime,
                                        CustomerId = customerId, //CustomerID not available in old database
                                        TaskId = t.TaskId,
                                        LogType = oldlogs[i].LoginType == 5 /*type 5 means login, see enum EventLogType for more information*/ ? NCheck.Core.Model.EventLogType.Login : NCheck.Core.Model.EventLogType.Logout,
                                        AttendantId = -1, //Not available in old database
                                        EventId = eventId,
                                        DeviceId = -1, //Not available in old database
                                        ModifiedDate = DateTime.Now,
                                        WorkTimeInSeconds = t.WorkTmeInSeconds,
                                        TaskStart = GetTaskStartTimeWhenCrossDay(t, oldlogs[i].Time),                                       
                                        TaskEndInSeconds = t.SpanTimeSeconds
                                    };

                                    logsToadd.Add(newLog);
                                }

                                // importedLogCount grows only when the batch save reports success;
                                // a failed window is skipped and the loop goes on to the next one.
                                if (SaveLogToDatabase(taskRepository, logsToadd, eventList[0].EventId, oldUserOldestLog.ID))
                                {
                                    importedLogCount += logsToadd.Count;
                                }
                                
                            }

                            // The next window starts exactly where this one ended.
                            dayTemp = oneYearAfterStart;
                            oneYearAfterStart = dayTemp.AddDays(365);

                        } while (dayTemp <= DateTime.Now);
                    }
                    else
                    {
                        NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Migration fail when retrieving event ids for the predefined task, maybe there are total event number is less than 2");
                    }
                }
                else
                {
                    NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Migration fail, predefined task TaskID not found");
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Restore Log Data Fail");
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Maps an old register type to an event id. Type 1 gives the first event and type 2 the
        /// last. Types 3 and 0 toggle against latestEventId: the last event becomes the first, and
        /// anything else becomes the last. Any other value is logged and latestEventId is returned
        /// unchanged. eventIds must not be empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long VerifyAndAdjustEventId(long latestEventId, IList<NCheck.Core.Model.Event> eventIds, int logType)
        {
            long toReturn = latestEventId;
            if (logType == 3 || logType == 0 /*3 for face failure, 0 for fp not found*/) //something is wrong with the ID, toggle between login and logout ID
            {
                if (toReturn == eventIds[eventIds.Count - 1].EventId)
                {
                    toReturn = eventIds[0].EventId;
                }
                else
                {
                    toReturn = eventIds[eventIds.Count - 1].EventId;
                }
            }
            else if(logType == 1)
            {
                toReturn = eventIds[0].EventId;
            }
            else if(logType == 2)
            {
                toReturn = eventIds[eventIds.Count - 1].EventId;
            }
            else
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Migration: registerType received does not match known events, value: " + logType);
            }

            return toReturn;
        }

        /// <summary>
        /// Returns the start of the task instance a log belongs to. It first tries the instance
        /// that started the day before and keeps it if the log is not later than that instance's
        /// end. Example: start 79200 s (22:00) and span 36000 s; a log at 03:00 falls before 08:00,
        /// so the result is 22:00 of the previous day. A log at 09:00 gets 22:00 of its own day.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetTaskStartTimeWhenCrossDay(NCheck.Core.Model.Task t, DateTime log)
        {
            //Header
            DateTime taskStartRef = new DateTime(log.Year, log.Month, log.Day);
            taskStartRef = taskStartRef.AddSeconds(t.StartTimeSeconds);

            //Body
            DateTime taskStartCurrent = taskStartRef.AddDays(-1);
            // The span is counted from the start, so an instance can end on the next calendar day.
            DateTime taskEnd = taskStartCurrent.AddSeconds(t.SpanTimeSeconds);
            if(log <= taskEnd)
            {
                return taskStartCurrent;
            }

            taskStartRef = new DateTime(log.Year, log.Month, log.Day);
            return taskStartRef.AddSeconds(t.StartTimeSeconds);
        }

        /// <summary>
        /// Returns false when BatchImportEventLog reports failure or throws, and true otherwise.
        /// The generated task id is not used, and userId appears only in the error messages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveLogToDatabase(TaskRepository taskRepository, IList<NCheck.Core.Model.EventLog> logsToadd, long defaultEventId, int userId)
        {
            try
            {              
                long taskIdInGenerated;
                bool ret = taskRepository.BatchImportEventLog(logsToadd, defaultEventId, out taskIdInGenerated);

                if (!ret)
                {
                    NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Storing data to database fail for oldusername: " + userId);
                    return false;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("Storing data to database fail for oldusername: " + userId);
                NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has the same body as ReinitializeCultures below; both call
        /// LocaleHelper.InitializeCultures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeCultures()
        {
            Module.Utility.Util.LocaleHelper.InitializeCultures();
        }

        /// <summary>
        /// Only forwards to LoadConfig.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadConfig()
        {
            this.LoadConfig();
        }

        /// <summary>
        /// Only calls GetNAMProcessorAssemblyPath; this method loads nothing else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPayrollIntegrations()
        {
            this.GetNAMProcessorAssemblyPath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReinitializeCultures()
        {
            Module.Utility.Util.LocaleHelper.InitializeCultures();
        }
    }
}
