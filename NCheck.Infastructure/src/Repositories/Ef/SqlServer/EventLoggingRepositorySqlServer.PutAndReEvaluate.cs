/*
 * Stores attendance event logs in SQL Server through Entity Framework and keeps the task timing on
 * stored logs up to date. PutEventLog can reject duplicates and events that fall outside any
 * shift. It then runs one transaction that copies task timing into the log, replaces an edited row
 * through DeleteEventLog, inserts the row through AddEventLog and queues face or fingerprint
 * images for ProcessImageQueue. AutoFixUserRecords inserts a missing check-in or check-out for
 * each error event and links it to its neighbour. ReArrangeTaskStartTime and ReEvaluateDay rewrite
 * timing fields on logs through ReEvaluateDayFunc, which saves on the caller's context so the
 * caller's transaction decides between commit and rollback.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Module.Utility.Util;
using Neurotec.Biometrics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using EventLog = NCheck.Core.Model.EventLog;
using System.Linq;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Returns true straight away when the user already has a device event with the same
        /// EventId. Otherwise the first device event decides. For a CheckIn or CheckOut it reads
        /// the matching "only action" setting: AllowfirstIn or AllowfirstOut rejects the event,
        /// AllowMultiple accepts it, and AllowLastIn or AllowLastOut accepts it and flags a
        /// conflict. When there is no match, First() needs at least one device event.
        /// </summary>
        private bool IsValidDeviceEvent(UserEventData user, Event nextEvent, out bool hasConflict)
        {
            
            // Only the AllowLastIn and AllowLastOut branches set this to true, so every other path
            // reports no conflict.
            hasConflict = false;
        
            //User already has state caused by last device or last event 
            if (user.DeviceEvents.FirstOrDefault(t => t.EventId == nextEvent.EventId) != null)
            {
                return true;
            }
            
            //This is the first action
            else if (user.DeviceEvents.First().EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
            {
                var settings = GetSettings(1, SettingsEnum.CHECKINONLYACTION.ToString());
                if (settings.Equals(InOutActionEnum.AllowfirstIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                // The EventId is rewritten before the remaining options are compared. If the
                // setting holds none of them, the method returns false at the end but the event
                // keeps the rewritten id.
                nextEvent.EventId = (long)SQLite.NCheckDefaultEvents.CheckIn;
                if (settings.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                if (settings.Equals(InOutActionEnum.AllowLastIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    hasConflict = true;
                    return true;
                }
            }
            else if (user.DeviceEvents.First().EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
            {
                var settings = GetSettings(1, SettingsEnum.CHECKOUTONLYACTION.ToString());
                if (settings.Equals(InOutActionEnum.AllowfirstOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                nextEvent.EventId = (long)SQLite.NCheckDefaultEvents.CheckOut;
                if (settings.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                if (settings.Equals(InOutActionEnum.AllowLastOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    hasConflict = true;
                    return true;
                }
            }
                
            // Reached when the first device event is neither CheckIn nor CheckOut, or when the
            // setting value matches none of the options tested above.
            return false;
        }

        /// <summary>
        /// Returns the SettingsValue of the first row that matches the customer and key. When no
        /// row exists it returns the name of AllowMultiple, so a missing setting behaves like
        /// AllowMultiple in IsValidDeviceEvent.
        /// </summary>
        private string GetSettings(long customerId, string action)
        {
            string defaultSetting = InOutActionEnum.AllowMultiple.ToString();
            using (var dbContext = CreateNcheckDbContext())
            {
                var deviceSetting = (from setting in dbContext.SettingsSqlServers
                                     where setting.CustomerId == customerId && setting.SettingsKey == action
                                     select setting).FirstOrDefault();
                if (deviceSetting != null)
                {
                    defaultSetting = deviceSetting.SettingsValue;
                }

                return defaultSetting;
            }

        }
        /// <summary>
        /// Returns false with isDuplicate set when duplicate filtering finds an existing event, and
        /// false with shiftNotFound set when validation finds no shift. Otherwise it returns the
        /// outcome of the transaction. On success, inertedId holds the id of the new row.
        /// </summary>
        public bool PutEventLog(EventLog log, IList<IdentificationTypeValuePair> idData, out bool shiftNotFound, out long inertedId, out bool isDuplicate, bool validate, bool filterDuplicates = false)
        {
            inertedId = -1;
            var retVal = true;
            shiftNotFound = false;
            isDuplicate = false;
            ShiftSelectionQryResult wrkSl = null;
            if (filterDuplicates && EventsCount(log.UserId, log.TimeStamp))
            {
                isDuplicate = true;
                return false;
            }
            else
            {
                if (validate)
                {
                    // Reads the shifts for this user and timestamp, which are used to pick the
                    // shift the event belongs to.
                    var results = CheckInCheckOutQrySqlServer.ExecuteSelectInShift(_connectionString, log.UserId, log.TimeStamp);
                    if (results.Count > 0)
                    {
                        // Prefers a shift that strictly contains the timestamp. An event at 09:30
                        // matches a 08:00–16:00 shift, but an event at exactly 08:00 does not,
                        // because both comparisons are strict.
                        wrkSl = results?.FirstOrDefault(t => t.ShiftEnd > log.TimeStamp && t.ShiftStart < log.TimeStamp);
                    }

                    if (wrkSl == null)
                    {
                        // Falls back to the first shift that starts after the event and has a
                        // positive ShiftId. For example, a check-in at 07:45 is assigned to a
                        // shift starting at 08:00.
                        wrkSl = results?.FirstOrDefault(t => t.ShiftStart > log.TimeStamp && t.ShiftId > 0);
                    }

                    if (wrkSl == null)
                    {
                        shiftNotFound = true;
                        return false;
                    }
                }


                using (var dbContext = CreateNcheckDbContext())
                {
                    using (DbContextTransaction dbContextTransaction = dbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            // The task row supplies the work time, span and overtime values copied
                            // into the log below.
                            var task = dbContext.TaskSqlServers.FirstOrDefault(t => t.TaskId == log.TaskId);
                            if (task == null) { shiftNotFound = true; }

                            // With validation, TaskStart comes from the chosen shift. Without it,
                            // TaskStart is midnight of the event's day plus StartSeconds, so 28800
                            // gives 08:00.
                            if (validate)
                            {
                                log.TaskStart = wrkSl.ShiftStart;
                            }
                            else
                            {
                                log.TaskStart = log.TimeStamp.Date.AddSeconds(task.StartSeconds);
                            }
                            // Each nullable task field becomes -1 when it has no value.
                            log.WorkTimeInSeconds = task.WorkTimeSeconds ?? -1;
                            log.TaskEndInSeconds = task.SpanSeconds ?? -1;
                            log.OTStartInSeconds = task.OTStartSeconds ?? -1;
                            log.OTEndInSeconds = task.OTEndSeconds ?? -1;




                            // An EventLogId other than -1 means an edit: the old row is handled by
                            // DeleteEventLog and a new row is inserted that points back to it
                            // through ChangedFrom.
                            if (log.EventLogId != -1)
                            {
                                //This is an update
                                var originalEventId = -1L;
                                // DeleteEventLog runs on this same context, so the removal of the
                                // old row commits or rolls back together with the insert. Its
                                // outputs let the new row keep the original CreatedDate.
                                DateTime createdDate = new DateTime();
                                retVal = DeleteEventLog(dbContext, log.EventLogId, true, false, out originalEventId, out createdDate);
                                log.CreatedDate = createdDate;
                                log.ModifiedDate = DateTime.Now;
                                log.ChangedFrom = log.EventLogId;
                                log.EventLogId = -1L; //It gets new index to avoid unique index clash	
                            }




                            // If the delete of an edited row failed, no new row is inserted, and
                            // the finally block rolls the transaction back.
                            if (retVal)
                            {
                                // AutoMapper converts the domain log to the EF entity. The id
                                // written to inertedId is then used to tag queued images and
                                // peripheral links.
                                retVal = AddEventLog(dbContext, Mapper.Map<EventLogSqlServer>(log), out inertedId, null, true, false);
                            }


                            if (retVal && idData != null)
                            {
                                // Images and peripheral links are recorded only when notifications
                                // are enabled for this customer and task.
                                if (IsNotificationEnabled(dbContext, log.CustomerId, log.TaskId))
                                    foreach (var id in idData)
                                    {
                                        // Only face and fingerprint entries carry an image to
                                        // queue. Every entry with a PeripheralId other than -1
                                        // also gets a peripheral link.
                                        if (id.IdType == IdentificationType.Face || id.IdType == IdentificationType.Fp)
                                        {
                                            _logQueue.Enqueue(new EventLogImageData
                                            {
                                                EventLogId = inertedId,
                                                Image = id.ImageValue
                                            });
                                        }
                                        if (id.PeripheralId != -1)
                                            AddEventLogToPeripheral(dbContext, inertedId, id.PeripheralId);
                                    }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any exception in the block becomes a false result, so the finally
                            // block rolls back everything done on this context, including the
                            // delete of an edited row.
                            retVal = false;
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("STORE DATA FAILED");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        finally
                        {
                            if (retVal)
                            {
                                // All pending changes are saved here, just before the commit, and
                                // only when every step succeeded.
                                dbContext.SaveChanges();
                                dbContextTransaction.Commit();
                            }
                            else
                            {
                                dbContextTransaction.Rollback();
                            }
                            // Runs after the commit or the rollback alike, so the queue is
                            // processed on every call that reaches the transaction.
                            ProcessImageQueue();
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Empties the image data table first and the event log table second, then returns true. An
        /// exception from either command is not caught and reaches the caller.
        /// </summary>
        public bool ClearAllEvents()
        {
            using (var dbContext = CreateNcheckDbContext())
            {
                dbContext.Database.ExecuteSqlCommand("truncate table EventIdentityImageData");
                dbContext.Database.ExecuteSqlCommand("truncate table EventLog");
            }

            return true;
        }

        /// <summary>
        /// For each error event in the date range whose task window has already ended, it builds a
        /// synthetic CheckIn or CheckOut according to the fix options. Each event is inserted in
        /// its own transaction and linked into the previousIndex and nextIndex chain of the
        /// existing record.
        /// </summary>
        public void AutoFixUserRecords(long customerId, AutoFixOptions log, DateTime dayBeingTime)
        {
            long beginForDaySeconds;


            // Seconds since midnight of dayBeingTime; for example, 06:00 gives 21600.
            var beginOfDay = dayBeingTime.TimeOfDay;
            beginForDaySeconds = (long)beginOfDay.TotalSeconds;

            // Adds 86399 seconds so that a To of midnight covers its whole day up to 23:59:59.
            // This changes the caller's options object.
            log.To = log.To.AddSeconds(86399);

            var errorLogs = CheckInCheckOutQrySqlServer.ExecuteGetErrorEvents(_connectionString, 1, 2, log.UserId, log.UserGroupId, customerId, log.ShiftId, log.From, log.To, beginForDaySeconds, 86399, -1, -1);

            foreach (var error in errorLogs)
            {
                EventLogSqlServer timeLog = null;
                // The task window ends at TaskStartSeconds plus TaskSpanSeconds, which here is a
                // DateTime. For example, an 08:00 start with a span of 32400 ends at 17:00, and
                // the error is skipped until then.
                if (DateTime.Now < error.TaskStartSeconds.AddSeconds(error.TaskSpanSeconds))
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"TABLE CHK AUTO FIX ERROR {DateTime.Now} < {error.TaskStartSeconds.AddSeconds(error.TaskSpanSeconds)}");
                    continue; //Can't be reautofixed for time being
                }

                // A missing check-in takes precedence: when both timestamps are missing, only a
                // check-in is created. Both null and MinValue count as missing.
                if (error.CheckInTS == null || error.CheckInTS == DateTime.MinValue)
                {
                    //CHECK IN MISSING
                    if (log.InFixOption != EventFixOption.Ignore && log.InFixOption != EventFixOption.NotDefined)
                    {
                        // The custom date is the default and is replaced by the shift start only
                        // for the ShiftStart option.
                        DateTime addTime = log.InFixCustomDate;
                        if (log.InFixOption == EventFixOption.ShiftStart)
                        {
                            addTime = error.TaskStartSeconds;
                        }
                        timeLog = CreateEventLog(customerId, addTime, string.Empty, string.Empty, string.Empty, error.UserId, -1, error.TaskId, error.MinWorkTimeSeconds, error.TaskSpanSeconds, error.OTStartSeconds, error.OTEndSeconds, (long)SQLite.NCheckDefaultEvents.CheckIn, error.TaskStartSeconds, error.Description, string.Empty);
                        // The new check-in points forward to the existing LastEventLogId row, and
                        // that row receives the back link after the insert.
                        timeLog.nextIndex = error.LastEventLogId;
                    }


                }
                else if (error.CheckOutTS == null || error.CheckOutTS == DateTime.MinValue)
                {
                    //CHECK OUT MISSING
                    if (log.OutFixOption != EventFixOption.Ignore && log.OutFixOption != EventFixOption.NotDefined)
                    {
                        DateTime addTime = log.OutFixCustomDate;
                        if (log.OutFixOption == EventFixOption.ShiftEnd)
                        {

                            var date = error.TaskStartSeconds;
                            // The shift end is the task start plus its span, the same moment used
                            // for the window test above.
                            addTime = date.AddSeconds(error.TaskSpanSeconds);
                        }
                        timeLog = CreateEventLog(customerId, addTime, string.Empty, string.Empty, string.Empty, error.UserId, -1, error.TaskId, error.MinWorkTimeSeconds, error.TaskSpanSeconds, error.OTStartSeconds, error.OTEndSeconds, (long)SQLite.NCheckDefaultEvents.CheckOut, error.TaskStartSeconds, error.Description, string.Empty);
                        // The new check-out points back to the existing FirstEventLogId row, and
                        // that row receives the forward link after the insert.
                        timeLog.previousIndex = error.FirstEventLogId;
                    }
                }

                // Stays null when the matching option is Ignore or NotDefined, or when both
                // timestamps are present, so nothing is written for that error.
                if (timeLog != null)
                {
                    //Create a new event for original
                    using (var dbContext = CreateNcheckDbContext())
                    {
                        // Each fix has its own transaction, so a failure undoes only that one
                        // error's insert and link.
                        using (DbContextTransaction dbContextTransaction = dbContext.Database.BeginTransaction())
                        {
                            bool retVal = true;
                            try
                            {
                                dbContext.EventLogSqlServers.Add(timeLog);
                                // This first save makes EF assign the identity EventLogId that the
                                // neighbouring row must point to.
                                dbContext.SaveChanges();
                                var lastInsert = timeLog.EventLogId;
                                
                                if (timeLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckIn)
                                {
                                    // First throws when the linked row is not found; the catch
                                    // then rolls back the insert as well.
                                    dbContext.EventLogSqlServers.Where(x => x.EventLogId == timeLog.nextIndex).First().previousIndex = lastInsert;
                                }
                                else if (timeLog.EventId == (long)SQLite.NCheckDefaultEvents.CheckOut)
                                {
                                    dbContext.EventLogSqlServers.Where(x => x.EventLogId == timeLog.previousIndex).First().nextIndex = lastInsert;
                                }

                                // The second save writes the link on the neighbouring row inside
                                // the same transaction as the insert.
                                dbContext.SaveChanges();
                            }
                            catch (System.Exception ex)
                            {
                                retVal = false;
                                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                            }
                            finally
                            {
                                if (retVal)
                                {
                                    dbContextTransaction.Commit();
                                }
                                else
                                {
                                    dbContextTransaction.Rollback();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets a new StartSeconds on the task whose TaskId equals shiftId, then recomputes its
        /// logs from midnight of startDate until now. Any exception, including a missing task in
        /// First, rolls back both the task change and the log changes and returns false.
        /// </summary>
        public bool ReArrangeTaskStartTime(DateTime startDate, long taskStartSeconds, long shiftId)
        {
            bool retVal = true;
            using (var dbContext = CreateNcheckDbContext())
            {
                using (DbContextTransaction dbContextTransaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        var task = dbContext.TaskSqlServers.First(t => t.TaskId == shiftId);
                        DateTime start = startDate.Date;

                        task.StartSeconds = taskStartSeconds;
                        dbContext.SaveChanges();

                        // Works on the same context and transaction, so the task change saved
                        // above commits together with the log updates.
                        ReEvaluateDayFunc(task, dbContext, start, DateTime.Now, true);


                    }
                    catch (Exception ex)
                    {
                        retVal = false;

                    }
                    finally
                    {
                        if (retVal)
                        {
                            dbContextTransaction.Commit();
                        }
                        else
                        {
                            dbContextTransaction.Rollback();
                        }

                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Loads the task's logs with TimeStamp in [start, end) and copies the task's current
        /// timing onto each one. It saves once but does not commit, so the caller's transaction
        /// decides whether the changes stay.
        /// </summary>
        private void ReEvaluateDayFunc(TaskSqlServer task, NCheckDbContextSqlServer dbContext, DateTime start, DateTime end, bool validate)
        {

            // ToList loads the matching rows before any of them are modified.
            foreach (var evl in dbContext.EventLogSqlServers.Where(t => t.TaskId == task.TaskId && t.TimeStamp >= start && t.TimeStamp < end).ToList())
            {


                try
                {
                    // TaskStart is moved to the log's own day at the task's start time;
                    // StartSeconds 30600 gives 08:30.
                    var newDate = evl.TimeStamp.Date.AddSeconds(task.StartSeconds);
                    evl.TaskStart = newDate;
                    evl.TaskSpanSeconds = task.SpanSeconds;
                    evl.WorkTimeSeconds = task.WorkTimeSeconds;
                    evl.OTSartSeconds = task.OTStartSeconds;
                    evl.OTEndSeconds = task.OTEndSeconds;
                    evl.ModifiedDate = DateTime.Now;
                }
                catch (System.Exception ex)
                {

                }
            }



            // A single save writes the updates for all logs of this task.
            dbContext.SaveChanges();


        }

        /// <summary>
        /// Recomputes timing for every task of the customer over [dayBegin, dayEnd) in one
        /// transaction, so a failure on any task rolls back all of them and returns false.
        /// </summary>
        public bool ReEvaluateDay(long customerId, DateTime dayBegin, DateTime dayEnd)
        {

            bool retVal = true;

            // The task list is read before the transaction is opened.
            var tasks = GetTasksOfCustomer(customerId);

            using (var dbContext = CreateNcheckDbContext())
            {
                using (DbContextTransaction dbContextTransaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var task in tasks)
                        {
                            ReEvaluateDayFunc(task, dbContext, dayBegin, dayEnd, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        retVal = false;

                    }
                    finally
                    {
                        if (retVal)
                        {
                            dbContextTransaction.Commit();
                        }
                        else
                        {
                            dbContextTransaction.Rollback();
                        }

                    }
                }
            }

            return retVal;
        }
    }
}
