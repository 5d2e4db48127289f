/*
 * Stores and reads attendance event logs for the SQL Server store. It keeps a per-device,
 * per-entity-type offline counter row and counts report rows within a time window, with optional
 * user, task and user-group filters. It also records one attendance event: it rejects duplicates,
 * resolves the task and event, enforces restricted check-in and check-out windows, and checks
 * device state. It then saves either through SaveEventLog, when the caller supplies a dbGuid, or
 * directly inside a transaction. Most methods open and dispose their own context from
 * CreateNcheckDbContext rather than sharing one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.Entity;
using System.Runtime.CompilerServices;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using System.Data.Entity.Core.Objects;
using System.Diagnostics;
using EventLog = NCheck.Core.Model.EventLog;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType)
        {
            using (var context = CreateNcheckDbContext())
            {
                // The row is matched only by device id and entity type; customerId takes no part
                // in the lookup.
                var found = context.OfflineDataTableSqlServers.FirstOrDefault(x => x.ClientId == deviceId && x.EntityType == (int)entityType);

                if (found != null)
                {
                    // A matching dbGuid returns the stored counter unchanged. A different dbGuid
                    // overwrites the row's guid and resets the counter to 1.
                    if (found.DbGuid.Equals(dbGuid))
                    {
                        return found.OfflineId;
                    }
                    else
                    {
                        found.DbGuid = dbGuid;
                        found.OfflineId = 1;
                        found.LastUpdatedTime = DateTime.Now;
                        context.SaveChanges();
                        return found.OfflineId;
                    }
                }
                else
                {
                    // No row exists for this device and entity type yet, so one is created with
                    // the counter starting at 1.
                    var toAdd = new OfflineDataTableSqlServer() { ClientId = deviceId, DbGuid = dbGuid, LastUpdatedTime = DateTime.Now, EntityType = (int)entityType, OfflineId = 1 };
                    context.OfflineDataTableSqlServers.Add(toAdd);
                    context.SaveChanges();
                    return toAdd.OfflineId;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long SetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Inserts a fresh row without looking for an existing one for the same device and
                // entity type, so the returned value is 1.
                var toAdd = new OfflineDataTableSqlServer() { ClientId = deviceId, DbGuid = dbGuid, LastUpdatedTime = DateTime.Now, EntityType = (int)entityType, OfflineId = 1 };
                context.OfflineDataTableSqlServers.Add(toAdd);
                context.SaveChanges();
                return toAdd.OfflineId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<EventLogView> GetLogReportWithLocation(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            // Paging is delegated to a raw query helper that receives the connection string rather
            // than a context; customerId is not passed on.
            return CheckInCheckOutQrySqlServer.ExecuteGetEventLogs(_connectionString, taskId, userId, userGroupId, start, end, startIndex, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLogReportWithLocationCount(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Equal bounds are widened to a full day. For example, start = end = midnight
                // gives end = 23:59:59 of that day. A start of 10:00 would give an end of 09:59:59
                // on the next day.
                if (start == end)
                {
                    end = start.AddDays(1).AddSeconds(-1);
                }
                // The query only counts rows, so change detection and tracking are turned off.
                context.Configuration.AutoDetectChangesEnabled = false;
                // The window is inclusive at both ends on TaskStart. Deleted rows are excluded,
                // and so are rows whose Status is 2, while a null Status is kept.
                var res = context.EventLogSqlServers.AsNoTracking().Include(q=>q.TaskSqlServer).Where(x => x.TaskStart >= start && x.TaskStart <= end && x.CustomerId == customerId && x.IsDeleted == false && (x.Status == null || x.Status != 2));

                // A value of -1 for userId, taskId or userGroupId means that filter is skipped.
                if (userId != -1)
                {
                    res = res.Where(x => x.UserId == userId);
                }

                if (taskId != -1)
                {
                    res = res.Where(x => x.TaskId == taskId);
                }

                if (userGroupId != -1)
                {
                    // The group's user ids are loaded into memory first, so Contains becomes an IN
                    // list over those ids in the count query.
                    var usergroups = context.UserToUserGroupSqlServers.Where(x => x.UserGroupId == userGroupId).Select(q=>q.UserId).ToList();
                    res = res.Where(x => usergroups.Contains(x.UserId));
                }

                return res.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryAddUserEvent(UserEventData eventData, ref NCheckServiceReturnValue<TaskEnrollEventData> retVal, bool filterDuplicates)
        {
            Event selectedEvent = null;
            TaskSqlServer task = null;
            DateTime sTime;
            EventLogSqlServer lastAttendance = null;
            bool isLastLogOffline = false;

            if (filterDuplicates)
            {
                // A duplicate means any non-deleted log for the same user with exactly the same
                // timestamp.
                var evt_count = EventsCount(eventData.EventUser.UserId, eventData.TimeStamp);
                if (evt_count)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.DuplicateRecord;
                    return;
                }
            }
            

            // Fills the task, the chosen event, the shift start time sTime and the user's last
            // attendance log, which all later checks use.
            ResolveTaskAndEvent(eventData.CustomerId, eventData.EventUser, eventData.TimeStamp, eventData.AllEvents, out task, out selectedEvent, out sTime, out lastAttendance);

            if (task == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.TasksNotFound;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("----------------- No task found -------------------");
                return;
            }

            if (selectedEvent == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.EventNotFound;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("----------------- No attendance event found -------------------");
                return;
            }

            // The check-in window starts at midnight of the shift date plus
            // RestrictedInStartSeconds and lasts RestrictedInEndSeconds. For example, 28800 and
            // 3600 give an accepted range of 08:00 to 09:00.
            if (selectedEvent.EventId == (int)SQLite.NCheckDefaultEvents.CheckIn && task.RestrictIn == true)
            {
                DateTime taskStart = sTime.Date;
                DateTime restrictedInStart = taskStart.AddSeconds(task.RestrictedInStartSeconds.Value);
                DateTime restrictedInEnd = restrictedInStart.AddSeconds(task.RestrictedInEndSeconds.Value);

                if (eventData.TimeStamp < restrictedInStart || eventData.TimeStamp > restrictedInEnd)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }

            if (selectedEvent.EventId == (int)SQLite.NCheckDefaultEvents.CheckOut && task.RestrictOut == true)
            {
                // The check-out window is anchored on the date the shift ends. A shift starting at
                // 22:00 with SpanSeconds 36000 ends at 08:00 the next day, so the window is
                // measured from that next midnight.
                DateTime taskStart = (sTime.AddSeconds(task.SpanSeconds ?? 0)).Date;
                DateTime restrictedOutStart = taskStart.AddSeconds(task.RestrictedOutStartSeconds.Value);
                DateTime restrictedOutEnd = restrictedOutStart.AddSeconds(task.RestrictedOutEndSeconds.Value);

                if (eventData.TimeStamp < restrictedOutStart || eventData.TimeStamp > restrictedOutEnd)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }

            isLastLogOffline = false;
            // A false result means the device event does not fit the user's current state and
            // leads to an "already checked in/out" status. The out value tells whether the last
            // log was recorded offline.
            if (IsValidDeviceEvent(eventData, selectedEvent, out isLastLogOffline))
            {
                long logEventId = -1;

                // A device id of -1 is used when the event has no device.
                var eventLog = CreateManualEventLog(eventData.CustomerId, eventData.TimeStamp, eventData.LocLat, eventData.LocLon, eventData.Address, eventData.EventUser.UserId, eventData.EventDevice == null ? -1 : eventData.EventDevice.DeviceId, task, selectedEvent, sTime, eventData.Description, eventData.LocAlt);

                // With a dbGuid, SaveEventLog does all persistence, including the offline id.
                // Without one, the log is written here inside an explicit transaction.
                if (!String.IsNullOrEmpty(eventData.DbGuid))
                {
                    if (SaveEventLog(eventLog, eventData.IdData, eventData.DbGuid, out logEventId, lastAttendance, isLastLogOffline, eventData.OfflineId))
                    {
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                    }
                    else
                    {
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                    }
                }
                else
                {
                    using (var dbContext = CreateNcheckDbContext())
                    {
                        using (var transaction = dbContext.Database.BeginTransaction())
                        {
                            bool handleTransaction = true;

                            try
                            {
                                // AddEventLog's result decides whether the transaction is
                                // committed or rolled back.
                                handleTransaction = AddEventLog(dbContext, eventLog, out logEventId, lastAttendance, false, isLastLogOffline);

                                // Images and peripheral links are handled only when notifications
                                // are enabled for the task and identification data is present.
                                if (handleTransaction && IsNotificationEnabled(dbContext, eventData.CustomerId, eventLog.TaskId) && eventData.IdData != null)
                                {
                                    foreach (var idTypeValue in eventData.IdData)
                                    {
                                        if (idTypeValue.IdType == IdentificationType.Face || idTypeValue.IdType == IdentificationType.Fp || idTypeValue.IdType == IdentificationType.Palm || idTypeValue.IdType == IdentificationType.Iris)
                                        {
                                            // Images are only queued here. ProcessImageQueue in
                                            // the finally block handles the queue after the
                                            // transaction ends.
                                            _logQueue.Enqueue(new EventLogImageData { EventLogId = logEventId, Image = idTypeValue.ImageValue });
                                        }

                                        if (idTypeValue.PeripheralId != -1)
                                        {
                                            AddEventLogToPeripheral(dbContext, logEventId, idTypeValue.PeripheralId);
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception is swallowed and sends the finally block down the
                                // rollback path.
                                handleTransaction = false;
                            }
                            finally
                            {
                                if (handleTransaction)
                                {
                                    // SaveChanges runs before Commit so that the peripheral links
                                    // added above are written inside the same transaction.
                                    dbContext.SaveChanges();

                                    transaction.Commit();

                                    // The response is filled only after the commit, so it reflects
                                    // data that was actually stored.
                                    FillTaskEnrollEvenData(eventData.CustomerId, eventData.TimeStamp, task, eventData.EventUser.UserId, retVal);
                                    
                                    retVal.ReturnValue.Tasks = new Core.Model.Task[] { Mapper.Map<Core.Model.Task>(task) };
                                    retVal.ReturnValue.Events = new Core.Model.Event[] { Mapper.Map<Core.Model.Event>(selectedEvent) };
                                    retVal.ReturnValue.InsertedId = logEventId;

                                    System.Collections.Generic.IList<string> shiftGroups = GetUserGroupNamesForUser(task.TaskId, eventData.EventUser.UserId);
                                    // ShiftGrops is set only when the user belongs to at least one
                                    // group for the task.
                                    if (shiftGroups != null && shiftGroups.Count > 0)
                                    {
                                        retVal.ReturnValue.ShiftGrops = shiftGroups;
                                    }

                                    retVal.Code = ReturnCode.Ok;
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                                }
                                else
                                {
                                    transaction.Rollback();
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                                }

                                // The queue is processed whether the transaction committed or
                                // rolled back.
                                ProcessImageQueue();
                            }
                        }
                    } 
                }                
            }
            else
            {
                // The two checks are independent, so an event that is neither check-in nor
                // check-out leaves the status unchanged.
                if (selectedEvent.EventId == (int)SQLite.NCheckDefaultEvents.CheckIn)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedIn;
                }
                if (selectedEvent.EventId == (int)SQLite.NCheckDefaultEvents.CheckOut)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedOut;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EventsCount(long userId, DateTime timeStamp)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Returns true when any non-deleted log for the user has exactly this timestamp;
                // it only tests for existence.
                return context.EventLogSqlServers.Where(x => x.UserId == userId && x.TimeStamp == timeStamp && x.IsDeleted == false).Count() > 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventLog GetEventLogByTime(long id, DateTime ts)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Takes the first non-deleted log for the user at exactly this timestamp and maps
                // it to the core model, or returns null when none exists.
                var res = context.EventLogSqlServers.Where(x => x.UserId == id && x.TimeStamp == ts && x.IsDeleted == false).FirstOrDefault();

                if (res != null)
                {
                    return Mapper.Map<EventLog>(res);
                }
            }
            return null;
        }
    }
}
