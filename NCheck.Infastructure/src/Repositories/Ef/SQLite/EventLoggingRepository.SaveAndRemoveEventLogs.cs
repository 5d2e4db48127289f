/*
 * Writes and deletes event log records in the SQLite store through Entity Framework. Each
 * operation opens its own context and, for writes, an explicit transaction. LogEventCore adds an
 * event entry, queues face, iris and Fp captures, links them to peripherals and stamps the
 * matching offline-sync row with the offline id. It then commits or rolls back and drains the
 * shared _addEventLogQueue through SaveImageOnThread, which shrinks each capture to a small JPEG
 * and stores it under a separate context. RemoveEventLog and DeleteOfflineEventLog delete one
 * entry or every entry up to an id, while the two Find methods read task-to-group assignments.
 */
using System;
using System.Collections.Generic;
using Module.Utility.Util;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Util;
using Neurotec.Images;
using NCheck.Infastructure.Interfaces.Repositories;
using System.IO;
using System.Data.Entity;
using Neurotec.IO;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// EventLoggingRepository
    /// </summary>
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Gets the locked user task user group.
        /// </summary>
        /// <param name="taskId">Task id.</param>
        /// <param name="userId">User id.</param>
        /// <param name="applicableTime">Applicable time.</param>
        /// <returns></returns>
        private List<TaskToUserGroup> FindLockedUserTaskUserGroup(long taskId, long userId, DateTime applicableTime)
        {
            using (var dbContext = GetDbContext())
            {
                // This query is not run here; it stays an IQueryable, so Contains below folds it
                // into the main query as a subselect over the user's group ids.
                var queryUserGroup = dbContext.UserToUserGroups.Where(ug => ug.UserId == userId).Select(ug => ug.UserGroupId);

                // A row matches when it belongs to the task and to one of the user's groups, and
                // is either not time restricted or brackets applicableTime inclusively: with
                // startTime 08:00 and endTime 17:00, an applicableTime of 17:00 still matches.
                // Include loads UserGroup before the context is disposed.
                return dbContext.TaskToUserGroups.Include(tk => tk.UserGroup).Where(table => queryUserGroup.Contains(table.UserGroupId)
                                             && table.TaskId == taskId && (!table.timeRestricted
                            || (table.startTime <= applicableTime && table.endTime >= applicableTime))).ToList();
            }
        }

        /// <summary>
        /// Gets the task user group.
        /// </summary>
        /// <param name="taskId">Task id.</param>
        /// <returns></returns>
        private List<TaskToUserGroup> FindTaskUserGroup(long taskId)
        {
            var taskToUserGroupsList = new List<TaskToUserGroup>();

            using (var dbContext = GetDbContext())
            {
                // Every group row of the task is taken, so each group assignment and its schedule
                // is returned.
                taskToUserGroupsList.AddRange(dbContext.TaskToUserGroups.Include(tk => tk.UserGroup).Where(tk => tk.TaskId == taskId).ToList());
            }

            // When the task has no group rows, a single default row is returned instead, so
            // callers never get an empty list.
            if (taskToUserGroupsList.Count == 0)
            {
                var sch = new TaskToUserGroup();
                sch.TaskId = taskId;
                sch.SheduleString = "00000000000000000000000000000000000000000000000000000000001111111111111111111000";
                sch.SheduleFlag = 0;
                // The default row is built in memory and never added to the context, so nothing is
                // written and its UserGroup navigation stays unset.
                sch.UserGroupId = -1;
                taskToUserGroupsList.Add(sch);
            }

            return taskToUserGroupsList;
        }

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <returns><c>true</c>, if event was logged, <c>false</c> otherwise.</returns>
        /// <param name="eventlog">Eventlog.</param>
        /// <param name="identTypeValuePair">Identify type value pair.</param>
        private bool LogEventCore(EventLog eventlog, IList<IdentificationTypeValuePair> identTypeValuePair, string dbGuid, out long eventLogId, EventLog inOfflineEvent, bool isMultMatch, long offlineId)
        {
            // Callers see -1 if a failure happens before AddLogEntryRepeat assigns the id.
            eventLogId = -1;
            bool retVal = true;

            using (var dbContext = GetDbContext())
            {
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        // Everything below shares this context and transaction; a false result
                        // skips the image and offline-id work and leads to rollback in finally.
                        retVal = AddLogEntryRepeat(dbContext, eventlog, out eventLogId, inOfflineEvent, false, isMultMatch);

                        if (retVal && identTypeValuePair != null)
                        {
                            // IsSaveImages yields true when no SAVE_IMAGES setting exists for this
                            // customer and task, so images are kept unless switched off
                            // explicitly.
                            if (IsSaveImages(dbContext, eventlog.CustomerId, eventlog.TaskId))
                            {
                                foreach (var idPair in identTypeValuePair)
                                {
                                    // Only face, iris and Fp pairs are handled; pairs of any other
                                    // type are ignored.
                                    if (idPair.IdType == IdentificationType.Face || idPair.IdType == IdentificationType.Iris || idPair.IdType == IdentificationType.Fp)
                                    {
                                        // Only the raw capture and the new id are queued here;
                                        // resizing and storing happen in SaveImageOnThread after
                                        // the transaction has ended.
                                        _addEventLogQueue.Enqueue(new EventLogImageProperty() { EventLogId = eventLogId, Image = idPair.ImageValue });

                                        if (idPair.PeripheralId != -1)
                                        {
                                            // The link is added only when a peripheral row with
                                            // that id exists; otherwise the pair gets no link.
                                            var periph = dbContext.Peripherals.FirstOrDefault(pr => pr.PeripheralId == idPair.PeripheralId);
                                            if (periph != null)
                                                SaveEventPeriphneralRef(dbContext, eventLogId, idPair.PeripheralId);
                                        }
                                    }
                                }
                            }
                        }

                        if (retVal)
                        {
                            try
                            {
                                // First throws when no offline row of entity type 1 matches this
                                // device and guid, and the empty catch swallows that, so the event
                                // still commits with no offline id stored. A match is changed only
                                // on the tracked entity and written by SaveChanges in finally.
                                dbContext.OfflineDataTables.First(o => o.ClientId == eventlog.DeviceId
                                                                       && o.DbGuid.Equals(dbGuid)
                                                                       && o.EntityType == 1).OfflineId = offlineId;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including a SAVE_IMAGES value Convert.ToBoolean rejects,
                        // makes the result false so finally rolls back.
                        retVal = false;
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception in LogEvent");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (retVal)
                        {
                            // Pending tracked changes, such as the offline id, are flushed before
                            // Commit so they become part of the transaction.
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }

                        // The queue is drained whether the transaction committed or rolled back,
                        // and only after it has ended, so image inserts run outside it.
                        SaveImageOnThread();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Removes the event log.
        /// </summary>
        /// <returns><c>true</c>, if event log was removed, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="userId">User id.</param>
        public bool RemoveEventLog(long id, out long userId)
        {
            var retVal = false;
            userId = -1;

            using (var dbContext = GetDbContext())
            {
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        var logTime = DateTime.Now;
                        // userId and logTime are out arguments filled by DeleteLog; only its
                        // boolean result decides whether the transaction commits.
                        var saveResult = DeleteLog(dbContext, id, false, true, out userId, out logTime);

                        if (saveResult)
                        {
                            transaction.Commit();
                            retVal = true;
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rollback on an exception discards whatever DeleteLog changed on this
                        // context, and false is returned.
                        transaction.Rollback();
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception in RemoveEventLog");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the event log.
        /// </summary>
        /// <returns><c>true</c>, if event log was deleted, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        public bool DeleteOfflineEventLog(long id)
        {
            var retVal = false;

            using (var dbContext = GetDbContext())
            {
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        // Rows go for every event log id up to and including id, not just id: id
                        // 50 clears entries 1 through 50. Peripheral links and data rows are
                        // removed before the event logs they point to, all in one SaveChanges and
                        // transaction.
                        dbContext.EventLogToPeripherals.RemoveRange(dbContext.EventLogToPeripherals.Where(el => el.EventLogId <= id));
                        dbContext.EventLogDatas.RemoveRange(dbContext.EventLogDatas.Where(el => el.EventLogId <= id));
                        dbContext.EventLogs.RemoveRange(dbContext.EventLogs.Where(el => el.EventLogId <= id));
                        dbContext.SaveChanges();
                        transaction.Commit();
                        retVal = true;
                    }
                    catch (Exception ex)
                    {
                        // On failure nothing is deleted and false is returned.
                        transaction.Rollback();
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception in RemoveEventLog");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Determines whether images are to be saved for the specified customerId and taskId.
        /// </summary>
        /// <returns><c>true</c> if images are to be saved for the specified customerId and taskId; otherwise, <c>false</c>.</returns>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="taskId">Task identifier.</param>
        private bool IsSaveImages(NCheckDbContext dbContext, long customerId, long taskId)
        {
            // Only the first setting row for this customer, task and key is used.
            var setting = dbContext.Settings.Where(s => s.CustomerId == customerId
                                                                     && s.TaskId == taskId
                                                                     && s.SettingsKey == "SAVE_IMAGES")
                                                             .FirstOrDefault();

            // With no setting row, images are saved.
            var isTrue = true;
            if (setting != null)
            {
                // For a text value, Convert.ToBoolean accepts True or False in any letter case and
                // throws FormatException for other text, which LogEventCore's catch turns into a
                // rollback.
                isTrue = Convert.ToBoolean(setting.SettingsValue);
            }

            return isTrue;
        }

        /// <summary>
        /// Saves the image on thread.
        /// </summary>
        private bool SaveImageOnThread()
        {
            try
            {
                EventLogImageProperty eventLogImage = null;
                // Items are taken one at a time until TryDequeue reports none left or yields a
                // null entry.
                var eventLogImageOut = _addEventLogQueue.TryDequeue(out eventLogImage);

                while (eventLogImageOut && eventLogImage != null)
                {
                    // Each image gets its own context and SaveChanges, independent of the
                    // transaction that queued it.
                    using (var dbContext = GetDbContext())
                    {
                        using (var nimage = NImage.FromMemory(eventLogImage.Image))
                        {
                            if (nimage != null)
                            {
                                // The capture is shrunk to ImageSize.Small and re-encoded as JPEG,
                                // so the stored bytes differ from the queued ones.
                                using (var resized = CoreHelper.ResizeImage(nimage, ImageSize.Small, true))
                                {
                                    using (var buff = resized.Save(NImageFormat.Jpeg))
                                    {
                                        if (buff != null)
                                        {
                                            // The array is sized from the buffer's LongSize and
                                            // wrapped by a MemoryStream, so WriteTo fills it in
                                            // place and imageBytes holds the JPEG.
                                            var imageBytes = new byte[buff.LongSize];
                                            using (var stream = new MemoryStream(imageBytes))
                                            {
                                                buff.WriteTo(stream);

                                                var eventLogData = new EventLogData();
                                                eventLogData.EventLogId = eventLogImage.EventLogId;
                                                eventLogData.Image = imageBytes;
                                                eventLogData.TimeStamp = DateTime.Now;

                                                dbContext.EventLogDatas.Add(eventLogData);
                                                dbContext.SaveChanges();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    eventLogImageOut = _addEventLogQueue.TryDequeue(out eventLogImage);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop: the item being processed is dropped, and any items
                // still queued wait for the next call.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception in SaveImageOnThread");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            // The result is false on every path.
            return false;
        }

        /// <summary>
        /// Saves the event peripheral reference.
        /// </summary>
        /// <param name="dbContext">Db context.</param>
        /// <param name="eventLogId">Event log identifier.</param>
        /// <param name="peripheralId">Peripheral identifier.</param>
        private void SaveEventPeriphneralRef(NCheckDbContext dbContext, long eventLogId, long peripheralId)
        {
            // The entity is created outside the try so the catch can detach it.
            var eventLogToPeriph = new EventLogToPeripheral();
            try
            {
                eventLogToPeriph.EventLogId = eventLogId;
                eventLogToPeriph.PeripheralId = peripheralId;

                dbContext.EventLogToPeripherals.Add(eventLogToPeriph);
                // SaveChanges here writes inside LogEventCore's open transaction, so a later
                // rollback also removes this link.
                dbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                // Detaching the failed link keeps the later SaveChanges in LogEventCore's finally
                // from trying the same insert again. The error is logged, not rethrown, so the
                // event can still commit.
                dbContext.Entry(eventLogToPeriph).State = EntityState.Detached;
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }
    }
}
