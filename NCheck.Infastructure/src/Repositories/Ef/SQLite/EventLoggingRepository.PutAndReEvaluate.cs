/*
 * Stores one event log in a transaction, optionally rejecting duplicates and tying the log to a
 * shift found by its timestamp, and queues face and fingerprint images for a separate save. An
 * edited log is replaced by deleting the old row and inserting a new one that points back to it.
 * The same class also adds missing check-in or check-out events for shifts that have ended,
 * linking each new event to an existing neighbour through nextIndex and previousIndex. It also
 * rewrites the task timing copied onto stored logs when a task's start moves or a customer's days
 * are re-evaluated. Each public writing method opens its own context and transaction, commits on
 * success and rolls back after a caught exception.
 */
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Returns false with isDuplicate set when duplicate filtering finds a log at the same user
        /// and time, and false with shiftNotFound set when validation finds no shift; otherwise
        /// returns whether the delete and add steps succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PutEventLog(NCheck.Core.Model.EventLog log, IList<IdentificationTypeValuePair> idData, out bool shiftNotFound, out long inertedId, out bool isDuplicate, bool validate, bool filterDuplicates = false)
        {
            inertedId = -1;
            bool success = true;
            shiftNotFound = false;
            isDuplicate = false;
            ShiftSelectionQryResult result = null;
            #region Filter Duplicates
            // The duplicate check runs before any context or transaction is opened, so a rejected
            // log touches nothing.
            if (filterDuplicates && this.DoTimespanExists(log.UserId, log.TimeStamp))
            {
                isDuplicate = true;
                return false;
            }
            #endregion
            #region Get Shift
            if (validate)
            {
                // An exact shift start is preferred; failing that, the first earlier-starting
                // shift in query order is used, so a log at 08:00 with shifts at 06:00 and 08:00
                // gets the 08:00 one.
                var shiftinfo = CheckInCheckOutQry.ExecuteSelectInShift(_connectionString, log.UserId, log.TimeStamp);
                if (shiftinfo.Count > 0)
                    result = shiftinfo.Where(e => e.ShiftStart == log.TimeStamp).FirstOrDefault();
                if (result == null)
                    result = shiftinfo.Where(e => e.ShiftStart < log.TimeStamp).FirstOrDefault();
                if (result == null)
                {
                    //not found
                    shiftNotFound = true;
                    return false;
                }
            }
            #endregion Get Shift

            using (var db = GetDbContext())
            using (var transactionScope = db.Database.BeginTransaction())
            {
                try
                {
                    #region Calculate StartTime
                    // A missing task row sets shiftNotFound, but processing goes on.
                    var task = db.Tasks.FirstOrDefault(e => e.TaskId == log.TaskId);
                    if (task == null)
                        shiftNotFound = true;

                    // With validation the task start is the matched shift start; without it, it is
                    // midnight of the log's day plus StartSeconds, so 28800 on a log at 14:10
                    // gives 08:00 that day.
                    if (validate)
                        log.TaskStart = result.ShiftStart;
                    else
                        log.TaskStart = log.TimeStamp.Date.AddSeconds(task.StartSeconds);
                    #endregion Calculate StartTime

                    // A null timing value on the task is stored as -1 on the log.
                    log.WorkTimeInSeconds = task.WorkTimeSeconds == null ? -1 : (long)task.WorkTimeSeconds;
                    log.TaskEndInSeconds = task.SpanSeconds == null ? -1 : (long)task.SpanSeconds;
                    log.OTStartInSeconds = task.OTStartSeconds == null ? -1 : (long)task.OTStartSeconds;
                    log.OTEndInSeconds = task.OTEndSeconds == null ? -1 : (long)task.OTEndSeconds;

                    // An id other than -1 marks an edit: the old row is deleted and its creation
                    // date carried over, ChangedFrom keeps the old id, and the id is reset to -1
                    // so the add inserts a fresh row.
                    if (log.EventLogId != -1)
                    {
                        long rIndex;
                        DateTime changedDate = DateTime.Now;
                        success = DeleteLog(db, log.EventLogId, true, false, out rIndex, out changedDate);
                        log.CreatedDate = changedDate;
                        log.ModifiedDate = DateTime.Now;
                        //Store the edited one as latest event in user day event
                        log.ChangedFrom = log.EventLogId;
                        log.EventLogId = -1;
                    }

                    if (success == true)
                    {
                        // The core model is mapped to the EF entity before adding, and inertedId
                        // receives the new row's id, which keys the images and peripheral
                        // references below.
                        success = AddLogEntryRepeat(db, Mapper.Map<NCheck.Core.Model.EventLog, EventLog>(log), out inertedId, null, true, false);
                    }
                    // Image and peripheral handling runs only after a successful add and only when
                    // the customer and task are set to save images.
                    if (success && idData != null && IsSaveImages(db, log.CustomerId, log.TaskId))
                    {
                        foreach (var id in idData)
                        {
                            #region Store Images
                            if (id.IdType == IdentificationType.Face || id.IdType == IdentificationType.Fp)
                            {
                                // Images are queued rather than written in this transaction.
                                this._addEventLogQueue.Enqueue(new EventLogImageProperty()
                                {
                                    EventLogId = inertedId,
                                    Image = id.ImageValue
                                });
                            }
                            #endregion Store Images

                            #region Update Peripheral
                            // A PeripheralId of -1 means the identification came from no
                            // peripheral.
                            if (id.PeripheralId != -1)
                            {
                                this.SaveEventPeriphneralRef(db, inertedId, id.PeripheralId);
                            }
                            #endregion Update Peripheral
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("#--------------Error When storing time log event-------------");
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
                finally
                {
                    // SaveChanges runs before Commit so pending entity changes go into the
                    // transaction; on failure the rollback undoes the delete and the add together.
                    if (success)
                    {
                        db.SaveChanges();
                        transactionScope.Commit();
                    }
                    else
                    {
                        transactionScope.Rollback();
                    }
                    // Called after both commit and rollback.
                    this.SaveImageOnThread();
                }
            }
            return success;
        }

        /// <summary>
        /// A new event log for an automatic fix, filled as GetPrefilledEventLog fills one, from the shift
        /// values of the attendance row it mends: eventId 1 checks in, 2 checks out.
        /// </summary>
        private EventLog GenerateTimeLog(long customerId, DateTime logTime, string lat, string lon, string address, long userId,
            long deviceId, long taskId, long workTimeSeconds, long taskSpanSeconds, long otStartSeconds, long otEndSeconds,
            long eventId, DateTime taskStart, string description, string alt)
        {
            // CreatedDate equals the event time while ModifiedDate records when the fix is made;
            // both links start at -1 and the caller sets exactly one.
            return new EventLog()
            {
                CustomerId = customerId,
                TaskId = taskId,
                EventId = eventId,
                DeviceId = deviceId,
                UserId = userId,
                AttendantId = -1,
                TimeStamp = logTime,
                CreatedDate = logTime,
                IsDeleted = false,
                ModifiedDate = DateTime.Now,
                LogType = 2,
                WorkTimeSeconds = workTimeSeconds,
                TaskStart = taskStart,
                TaskSpanSeconds = taskSpanSeconds,
                OTSartSeconds = otStartSeconds,
                OTEndSeconds = otEndSeconds,
                nextIndex = -1,
                previousIndex = -1,
                Lat = lat,
                Lon = lon,
                Alt = alt,
                Address = address,
                Description = description
            };
        }

        /// <summary>
        /// Deletes every row of both tables with raw SQL outside any transaction; returns true when
        /// both statements complete, and an exception from either propagates to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ClearAllEvents()
        {
            using (var db = GetDbContext())
            {
                db.Database.ExecuteSqlCommand("Delete From EventLog");
                db.Database.ExecuteSqlCommand("Delete From EventLogData");
            }
            return true;
        }

        /// <summary>
        /// Fetches check-in/check-out pairs that lack one side, skips shifts not yet over and
        /// options set to Ignore, then inserts the missing event and links it to the existing one.
        /// Each fix has its own transaction, so one failure is logged and rolled back while the
        /// loop continues.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AutoFixUserRecords(long customerId, AutoFixOptions log, DateTime dayBeingTime)
        {
            long shiftStart;
            // The day-begin time of day becomes seconds for the query, so 06:30 gives 23400.
            var diff = dayBeingTime.TimeOfDay;
            shiftStart = (uint)diff.TotalSeconds;
            // Adding 86399 seconds moves To to the last second of its day, so a To at midnight
            // becomes 23:59:59 and that whole day is searched.
            log.To = log.To.AddSeconds(86399);
            var errorEvents = CheckInCheckOutQry.ExecuteGetErrorEvents(_connectionString,
                    firstEventId: (long)NCheckDefaultEvents.CheckIn, lastEventId: (long)NCheckDefaultEvents.CheckOut,
                    userGroupId: log.UserGroupId,
                    userId: log.UserId, customerId: customerId, taskId: log.ShiftId,
                    dayBeginSeconds: shiftStart, from: log.From, to: log.To,
                    taskSpanSeconds: 86399, limit: -1, offset: -1);
            foreach (var ErrorEvent in errorEvents)
            {
                EventLog timeLog = null;
                // Shift end is task start plus span, so a start at 08:00 with 32400 seconds ends
                // at 17:00; a shift still running is logged and left alone.
                var endtime = ErrorEvent.TaskStartSeconds.AddSeconds(
                                                                    ErrorEvent.TaskSpanSeconds);
                if (DateTime.Now < endtime)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(String.Format("Auto Fix Did not happen as it is still open click {0} endtime {1}", DateTime.Now, endtime));
                    continue;
                }
                // A missing check-in is tested first, so a pair lacking both sides only gets a
                // check-in in this pass.
                if ((ErrorEvent.CheckInTS == null || ErrorEvent.CheckInTS == DateTime.MinValue))
                {
                    if (log.InFixOption == EventFixOption.Ignore || log.InFixOption == EventFixOption.Ignore)
                        continue;
                    // The custom date is the default; only ShiftStart replaces it with the shift's
                    // start.
                    var dateTime = log.InFixCustomDate;
                    if (log.InFixOption == EventFixOption.ShiftStart)
                        dateTime = ErrorEvent.TaskStartSeconds;
                    timeLog = this.GenerateTimeLog(customerId, dateTime, string.Empty, string.Empty, string.Empty, ErrorEvent.UserId,
                                        -1, ErrorEvent.TaskId, ErrorEvent.MinWorkTimeSeconds, ErrorEvent.TaskSpanSeconds,
                                        ErrorEvent.OTStartSeconds, ErrorEvent.OTEndSeconds, 1, ErrorEvent.TaskStartSeconds,
                                        ErrorEvent.Description, string.Empty);
                    // The new check-in is placed before the existing last event of the pair.
                    timeLog.nextIndex = ErrorEvent.LastEventLogId;
                }
                else if ((ErrorEvent.CheckOutTS == null || ErrorEvent.CheckOutTS == DateTime.MinValue))
                {
                    if (log.OutFixOption == EventFixOption.Ignore || log.OutFixOption == EventFixOption.Ignore)
                        continue;
                    // The custom date is the default; only ShiftEnd replaces it with start plus
                    // span.
                    var dateTime = log.OutFixCustomDate;
                    if (log.OutFixOption == EventFixOption.ShiftEnd)
                    {
                        endtime = ErrorEvent.TaskStartSeconds.AddSeconds(
                                                                    ErrorEvent.TaskSpanSeconds);
                        dateTime = endtime;
                    }
                    timeLog = this.GenerateTimeLog(customerId, dateTime, string.Empty, string.Empty, string.Empty, ErrorEvent.UserId,
                                        -1, ErrorEvent.TaskId, ErrorEvent.MinWorkTimeSeconds, ErrorEvent.TaskSpanSeconds,
                                        ErrorEvent.OTStartSeconds, ErrorEvent.OTEndSeconds, 2, ErrorEvent.TaskStartSeconds, ErrorEvent.Description, string.Empty);
                    // The new check-out is placed after the existing first event of the pair.
                    timeLog.previousIndex = ErrorEvent.FirstEventLogId;
                }
                if (timeLog != null)
                {
                    using (var db = GetDbContext())
                    using (var trans = db.Database.BeginTransaction())
                    {
                        var transactionSuccess = true;
                        try
                        {
                            db.EventLogs.Add(timeLog);
                            // This first save assigns the new EventLogId, which the neighbour's
                            // back link below needs; the second save stores that link.
                            db.SaveChanges();
                            //Connect with next node
                            if (timeLog.EventId == 1)
                            {
                                var next = timeLog.EventLogId;
                                // First throws when the neighbour row is missing, which lands in
                                // the catch and rolls back the inserted event too.
                                db.EventLogs.First(e => e.EventLogId == timeLog.nextIndex).previousIndex = next;
                            }
                            else if (timeLog.EventId == 2)
                            {
                                var current = timeLog.EventLogId;
                                db.EventLogs.First(e => e.EventLogId == timeLog.previousIndex).nextIndex = current;
                            }
                            db.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            transactionSuccess = false;
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        finally
                        {
                            if (transactionSuccess)
                                trans.Commit();
                            else
                                trans.Rollback();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the task's StartSeconds and recomputes the timing stored on its logs from the start
        /// of startDate's day up to now, all in one transaction; any exception, including a missing
        /// task, returns false and rolls back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReArrangeTaskStartTime(DateTime startDate, long taskStartSeconds, long shiftId)
        {
            bool success = true;
            using (var db = GetDbContext())
            using (var transactionScope = db.Database.BeginTransaction())
            {
                try
                {
                    var task = db.Tasks.First(e => e.TaskId == shiftId);
                    // Truncating to the date includes the whole first day, not just times after
                    // startDate's clock time.
                    DateTime start = startDate.Date;
                    DateTime end = DateTime.Now;

                    task.StartSeconds = taskStartSeconds;
                    db.SaveChanges();

                    this.FixUserDayEventsWithChangedTask(task, db, start, DateTime.Now, true);
                }
                catch (Exception)
                {
                    success = false;
                }
                finally
                {
                    if (success)
                        transactionScope.Commit();
                    else
                        transactionScope.Rollback();
                }
            }
            return success;
        }

        /// <summary>
        /// Copies the task's current timing onto each of its logs with TimeStamp in the half-open
        /// range [start, end) and saves once, using the caller's context so the caller's
        /// transaction covers the writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixUserDayEventsWithChangedTask(Task task, NCheckDbContext db, DateTime start, DateTime end, bool modifiedchanged)
        {
            // ToList loads the matches before the loop changes them, so the query is not
            // enumerated while entities are modified.
            foreach (var e in db.EventLogs.Where(
                                                 e => e.TaskId == task.TaskId && e.TimeStamp >= start && e.TimeStamp < end).ToList())
            {
                try
                {
                    // TaskStart is rebuilt from the log's own day, so StartSeconds 21600 gives
                    // 06:00 of that day whatever the log's time.
                    e.TaskStart = e.TimeStamp.Date.AddSeconds(task.StartSeconds);
                    e.TaskSpanSeconds = task.SpanSeconds;
                    e.WorkTimeSeconds = task.WorkTimeSeconds;
                    e.OTSartSeconds = task.OTStartSeconds;
                    e.OTEndSeconds = task.OTEndSeconds;
                    e.ModifiedDate = DateTime.Now;
                }
                catch (Exception) { }
            }
            db.SaveChanges();
        }

        /// <summary>
        /// Loads the customer's tasks before opening the transaction, then rewrites the logs of
        /// every task in [dayBegin, dayEnd); a failure on any task rolls back the changes made for
        /// all of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReEvaluateDay(long customerId, DateTime dayBegin, DateTime dayEnd)
        {
            bool success = true;
            List<Task> tasks = this.GetTasksOfCustomer(customerId);
            using (var db = GetDbContext())
            using (var transactionScope = db.Database.BeginTransaction())
            {
                try
                {
                    foreach (var t in tasks)
                    {
                        this.FixUserDayEventsWithChangedTask(t, db, dayBegin, dayEnd, false);
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
                finally
                {
                    if (success)
                        transactionScope.Commit();
                    else
                        transactionScope.Rollback();
                }
            }
            return success;
        }
    }
}
