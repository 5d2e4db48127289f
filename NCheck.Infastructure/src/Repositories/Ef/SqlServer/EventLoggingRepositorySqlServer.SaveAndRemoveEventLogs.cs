/*
 * Reads tasks and task-to-group assignments, saves one event log with its biometric images and
 * peripheral links inside a transaction, and deletes event logs either one at a time or all up to
 * a given id. Each method opens its own database context through CreateNcheckDbContext and
 * disposes it before returning. The shared _logQueue carries state between steps: SaveEventLog
 * fills it with image data during the transaction, and ProcessImageQueue drains it in the finally
 * block after the commit or rollback.
 */
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Follows the customer-to-task link rows for one customer, eager-loads each linked
        /// TaskSqlServer and returns only the tasks. ToList runs the query before the context is
        /// disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TaskSqlServer> GetTasksOfCustomer(long customerId)
        {
            using (var dbContext = CreateNcheckDbContext())
            {
                return dbContext.CustomerToTaskSqlServers.Include("TaskSqlServer").Where(x => x.CustomerId == customerId).Select(y => y.TaskSqlServer).ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TaskToUserGroupSqlServer> GetApplicableTaskGroups(long taskId, long userId, DateTime applicableTime)
        {
            using (var dbContext = CreateNcheckDbContext())
            {
                // This query is left unmaterialized, so the Contains below becomes a subquery
                // inside the same SQL statement instead of a separate round trip.
                var queryUserGroup = dbContext.UserToUserGroupSqlServers.Where(x => x.UserId == userId).Select(x => x.UserGroupId);
                // A row passes if it has no time restriction or if applicableTime falls in the
                // inclusive range. For example, with a start of 08:00 and an end of 17:00, a time
                // of exactly 17:00 still passes.
                return dbContext.TaskToUserGroupSqlServers.Include("TaskSqlServer").Where(x => queryUserGroup.Contains(x.UserGroupId) && x.TaskId == taskId).Where(x => (x.timeRestricted == false) || (x.startTime <= applicableTime && x.endTime >= applicableTime)).ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TaskToUserGroupSqlServer> GetTaskGroups(long taskId)
        {
            // The list is created outside the using block so the fallback row can be appended
            // after the context is gone.
            List<TaskToUserGroupSqlServer> collection = new List<TaskToUserGroupSqlServer>();
            using (var dbContext = CreateNcheckDbContext())
            {
                // Takes every group row for the task, so each group assignment and its schedule
                // is returned.
                collection.AddRange(dbContext.TaskToUserGroupSqlServers.Include("TaskSqlServer").Where(x => x.TaskId == taskId).ToList());
            }

            //Add 24/7 task when the task has no group assigned.
            if (collection.Count == 0)
            {
                // This row is built only in memory and is not tracked by any context, so nothing
                // here saves it.
                TaskToUserGroupSqlServer task = new TaskToUserGroupSqlServer();
                task.TaskId = taskId;
                task.SheduleString = "DD";
                task.SheduleFlag = 0;
                task.UserGroupId = -1;
                collection.Add(task);
            }

            return collection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveEventLog(EventLogSqlServer eventlog, IList<IdentificationTypeValuePair> identificationPairs, string dbGuid, out long eventLogId, EventLogSqlServer eventLogClientSyn, bool writeMedia, long offlineId)
        {
                // eventLogId stays -1 if AddEventLog throws before it assigns the id.
                eventLogId = -1;
                bool res = true;
                using (NCheckDbContextSqlServer dbContext = CreateNcheckDbContext())
                {
                    using (var transaction = dbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            // The result of AddEventLog gates everything that follows. A false
                            // result skips image and offline handling and leads to a rollback.
                            res = AddEventLog(dbContext, eventlog, out eventLogId, eventLogClientSyn, false, writeMedia);
                            // Images are processed only when the pair list is non-null and
                            // notification is enabled for this customer and task.
                            if (res && identificationPairs != null && IsNotificationEnabled(dbContext, eventlog.CustomerId, eventlog.TaskId))
                            {
                                foreach (IdentificationTypeValuePair item in identificationPairs)
                                {
                                    // Only Face, Fp and Iris pairs carry images. Other
                                    // identification types are ignored.
                                    if (item.IdType == IdentificationType.Face || item.IdType == IdentificationType.Fp || item.IdType == IdentificationType.Iris)
                                    {
                                        // The image is queued before the commit. It is drained in
                                        // the finally block whatever the outcome.
                                        _logQueue.Enqueue(new EventLogImageData() { EventLogId = eventLogId, Image = item.ImageValue });
                                        
                                        if (item.PeripheralId > 0)
                                        {
                                            // A peripheral link is added only for a positive id
                                            // that matches an existing peripheral row.
                                            if (dbContext.PeripheralSqlServers.Where(x => x.PeripheralId == item.PeripheralId).FirstOrDefault() != null)
                                                AddEventLogToPeripheral(dbContext, eventLogId, item.PeripheralId);
                                        }
                                    }
                                }
                            }
                            if (res)
                            {
                                try
                                {
                                    // First throws when no offline row matches the device, the
                                    // dbGuid and entity type 1. The empty catch lets the save go
                                    // ahead without updating the offline id. When a row is found,
                                    // the change is persisted by SaveChanges in the finally block.
                                    dbContext.OfflineDataTableSqlServers.First(x => x.ClientId == eventlog.DeviceId && x.DbGuid.Equals(dbGuid) && x.EntityType == 1).OfflineId = offlineId;
                                }
                                catch { }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the steps above turns the result to false, which
                            // leads to a rollback in the finally block.
                            res = false;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Eventlog Cắt hình do lỗi !!!");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        finally
                        {
                            if (res)
                            {
                                // All tracked changes, including the offline id, are written in
                                // one SaveChanges call before the commit.
                                dbContext.SaveChanges();
                                transaction.Commit();
                            }
                            else
                                transaction.Rollback();

                            // The queue is processed after both a commit and a rollback.
                            ProcessImageQueue();
                        }
                    }
                }

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveEventLog(long id, out long userId)
        {
            // The method returns false, and userId stays -1, unless DeleteEventLog succeeds and
            // the commit completes.
            bool res = false;
            userId = -1;
            using (NCheckDbContextSqlServer dbContext = CreateNcheckDbContext())
            {
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        DateTime timestamp = DateTime.Now;
                        // DeleteEventLog decides the outcome: a true result commits, and a false
                        // result rolls back.
                        if (DeleteEventLog(dbContext, id, false, true, out userId, out timestamp))
                        {
                            transaction.Commit();
                            res = true;
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception rolls back the transaction, logs the error and leaves the
                        // result false.
                        transaction.Rollback();
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("IdentifiedPersonRepositorySqlServer : Error !!!");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteOfflineEventLog(long id)
        {
            bool res = false;
            using (NCheckDbContextSqlServer dbContext = CreateNcheckDbContext())
            {
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        // Removes every row with an EventLogId at or below id, not just one log.
                        // For example, an id of 500 removes logs 1 through 500 together with their
                        // peripheral links and data rows. All three removals are applied in the
                        // single SaveChanges call that follows.
                        dbContext.EventLogToPeripheralSqlServers.RemoveRange(dbContext.EventLogToPeripheralSqlServers.Where(x => x.EventLogId <= id));
                        dbContext.EventLogDataSqlServers.RemoveRange(dbContext.EventLogDataSqlServers.Where(x => x.EventLogId <= id));
                        dbContext.EventLogSqlServers.RemoveRange(dbContext.EventLogSqlServers.Where(x => x.EventLogId <= id));
                        dbContext.SaveChanges();
                        transaction.Commit();
                        res = true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("IdentifiedPersonRepositorySqlServer : Error !!!");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
            }
            // True only when the removals were saved and the transaction committed.
            return res;
        }        
    }
}
