/*
 * Reads and writes device logs, error-modality logs, event-log images and offline id counters
 * through Entity Framework, converting between database entities and core model types with
 * AutoMapper. Each method opens its own context, usually from GetDbContext and in one case
 * directly, and disposes it before returning, so no tracked entities carry over between calls. The
 * paged readers clamp a negative start index to zero and return an empty list when the start lies
 * at or past the table's row count. The location report goes through CheckInCheckOutQry with the
 * repository's connection string instead of the context.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;


namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Returns one page of a customer's error-modality entries, newest first, and can narrow
        /// them to a single identification type.
        /// </summary>
        public IList<Core.Model.ErrorModality> GetErrorModalityLogRangeByCustomerId(long customerId, IdentificationType idType, int startIndex, int count)
        {
            List<Core.Model.ErrorModality> results = new List<Core.Model.ErrorModality>();           
            using (var context = new  NCheckDbContext())
            {
                if (startIndex < 0) startIndex = 0;
                
                // This guard counts every row in ErrorModalities, not only this customer's; with
                // 40 rows in total and startIndex 40, the method returns an empty list without
                // running the paged query.
                int totalCount = context.ErrorModalities.Count();
                if (totalCount > startIndex)
                {

                    // Ordering is applied before the filters, so Skip and Take page over a
                    // newest-first sequence.
                    IQueryable<ErrorModality> queryableErrormodalities = context.ErrorModalities.OrderByDescending(p => p.TimeStamp).Where(p => p.CustomerId == customerId); 

                    // NotDefined applies no type filter; any other value is compared as its
                    // integer value against the stored Type column.
                    if(idType != IdentificationType.NotDefined)
                        queryableErrormodalities = queryableErrormodalities.Where(p => p.Type == (long)(int)idType);

                    results = Mapper.Map<List<ErrorModality>, List<Core.Model.ErrorModality>>(queryableErrormodalities.Skip(startIndex).Take(count).ToList());                  
                    
                }            
            }
            return results;
        }        

        /// <summary>
        /// Unlike the paged variant, this method always filters on type, including for NotDefined,
        /// and it sets no ordering.
        /// </summary>
        public IList<Core.Model.ErrorModality> GetErrorModalityLogAllByCustomerId(long customerId, IdentificationType idType)
        {
            List<Core.Model.ErrorModality> results = new List<Core.Model.ErrorModality>();
            using (var context = GetDbContext())
            {

                DbSet<ErrorModality> queryableErrormodalities = context.ErrorModalities;

                results = Mapper.Map<List<ErrorModality>, List<Core.Model.ErrorModality>>(queryableErrormodalities.Where(p => p.CustomerId == customerId  && p.Type == (long)idType ).ToList());
                
            }
            return results;
        }

        public long GetFirstDeviceLogId()
        {
            using (var context = GetDbContext())
            {
                // Loads the whole table into memory and takes the first row in the order the
                // database returned it; on an empty table, First throws InvalidOperationException.
                return context.DeviceLogs.ToList().First().DeviceLogId;
            }            
        }

        public long GetLastDeviceLogId()
        {            
            using (var context = GetDbContext())
            {
                // Does the same full load as GetFirstDeviceLogId but takes the last row; Last
                // throws on an empty table.
                return context.DeviceLogs.ToList().Last().DeviceLogId;
            }           
        }

        public long GetFirstDeviceLogIdByCustomer(long customerId)
        {
            using (var context = GetDbContext())
            {
                // Loads only this customer's rows; if the customer has none, First throws.
                return context.DeviceLogs.Where(p => p.CustomerId == customerId).ToList().First().DeviceLogId;
            }
        }

        public long GetLastDeviceLogIdByCustomer(long customerId)
        {
            using (var context = GetDbContext())
            {
                // Mirrors GetFirstDeviceLogIdByCustomer with Last and throws the same way when the
                // customer has no rows.
                return context.DeviceLogs.Where(p => p.CustomerId == customerId).ToList().Last().DeviceLogId;
            }
        }

        /// <summary>
        /// Always returns true; a failed insert surfaces as an exception from SaveChanges, not as
        /// false.
        /// </summary>
        public bool AddDeviceLog(NCheck.Core.Model.DeviceLog log, out long inertedId)
        {
            using (var context = GetDbContext())
            {
                var logRepo = Mapper.Map<DeviceLog>(log);
                context.DeviceLogs.Add(logRepo);
                context.SaveChanges();
                // The id is read after SaveChanges, once EF has written any key generated on
                // insert back into the entity.
                inertedId = logRepo.DeviceLogId;
                return true;
            }
        }
        
        public bool UpdateDeviceLog(NCheck.Core.Model.DeviceLog deviceLog)
        {
            using (var context = GetDbContext())
            {
                var logRepo = Mapper.Map<DeviceLog>(deviceLog);                

                // Attaching the mapped entity and marking it Modified writes all of its columns in
                // one update without loading the stored row first, so the stored row takes
                // whatever values the mapping produced.
                context.DeviceLogs.Attach(logRepo);
                context.Entry(logRepo).State = System.Data.Entity.EntityState.Modified;
                
                context.SaveChanges();
                return true;
            }
        }

        public bool RemoveDeviceLog(long id)
        {
            using (var context = GetDbContext())
            {                
                // Find returns null for an unknown id, and that becomes a false result instead of
                // an exception.
                var log = context.DeviceLogs.Find(id);
                if (log != null)
                {                    
                    context.DeviceLogs.Remove(log);
                    context.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        public NCheck.Core.Model.DeviceLog GetDeviceLog(long id)
        {
            NCheck.Core.Model.DeviceLog entry;
            using (var context = GetDbContext())
            {                
                entry = Mapper.Map<NCheck.Core.Model.DeviceLog>(context.DeviceLogs.Find(id));
            }
            return entry;
        }

        public int GetDeviceLogCount()
        {
            using (var context = GetDbContext())
            { 
                return context.DeviceLogs.Count();                
            }
        }

        public int GetDeviceLogCountByCustomerId(long customerId)
        {
            using (var context = GetDbContext())
            {
                return context.DeviceLogs.Count(p=>p.CustomerId == customerId);                
            }
        }

        public IList<NCheck.Core.Model.DeviceLog> GetDeviceLogRangeById(int startIndex, int count)
        {
            List<NCheck.Core.Model.DeviceLog> results = new List<NCheck.Core.Model.DeviceLog>();
            using (var context = GetDbContext())
            {
                if (startIndex < 0) startIndex = 0;

                int totalCount = context.DeviceLogs.Count();
                if (totalCount > startIndex)
                {
                    // Pages by ascending DeviceLogId; with 25 rows, startIndex 20 and count 10,
                    // Take yields the last 5 rows.
                    results = Mapper.Map<List<DeviceLog>, List<NCheck.Core.Model.DeviceLog>>(context.DeviceLogs.OrderBy(p => p.DeviceLogId).Skip(startIndex).Take(count).ToList());                  
                }
            }
            return results;
        }        
        
        public IList<NCheck.Core.Model.DeviceLog> GetDeviceLogRangeByCustomerId(long customerId, int startIndex, int count)
        {
            List<NCheck.Core.Model.DeviceLog> results = new List<NCheck.Core.Model.DeviceLog>();
            using (var context = GetDbContext())
            {
                if (startIndex < 0) startIndex = 0;

                // As in the error-modality pager, the guard compares against all device logs,
                // while the page itself is drawn only from this customer's rows.
                int totalCount = context.DeviceLogs.Count();
                if (totalCount > startIndex)
                {                    
                    results = Mapper.Map<List<DeviceLog>, List<NCheck.Core.Model.DeviceLog>>(context.DeviceLogs.OrderBy(p => p.DeviceLogId).Where(p=>p.CustomerId == customerId).Skip(startIndex).Take(count).ToList());
                }
            }
            return results;
        }
        /// <summary>
        /// Clears the stored image of each event-log entry older than the retention window and
        /// keeps the entry itself.
        /// </summary>
        public void ClearLogImages()
        {
            using (var context = GetDbContext())
            {
                if (context.ErrorModalities != null)
                {          
                    // get contra deleteion day
                    int days = 30;

                    // A CONTRA_DELETION_DAYS row in Settings overrides the 30-day default;
                    // FirstOrDefault yields null when the key is absent.
                    Setting sdays = context.Settings.Where(p => p.SettingsKey == "CONTRA_DELETION_DAYS").FirstOrDefault();
                    if (sdays != null)
                    {
                        // If the stored value does not parse, the default of 30 days is kept.
                        int parsedDays;
                        if (int.TryParse(sdays.SettingsValue, out parsedDays))
                        {
                            days = parsedDays;
                        }
                       
                    }

                    // With days = 30, an entry stamped 31 days ago falls before deleteBefore and
                    // loses its image, while one stamped 29 days ago keeps it.
                    DateTime deleteBefore = DateTime.Now.AddDays(-1*days);
                                        
                    var eventDatas =  context.EventLogDatas.Where(p => p.TimeStamp < deleteBefore);

                    // The ids are collected into a list before the loop, so the raw updates run
                    // after the selecting query has finished.
                    foreach(var v in eventDatas.Select(p => p.EventLogDataId).ToList())
                    {
                        try { 
                            // Each row is updated in its own parameterized statement and any
                            // exception is swallowed, so a failing row does not stop the loop.
                            context.Database.ExecuteSqlCommand("UPDATE EventLogData set Image = NULL where EventLogDataId ={0}; ", v);
                            context.SaveChanges();
                        } catch (Exception) {}
                        
                    }                  
                    
                }
            }
        }

        /// <summary>
        /// Returns the offline id counter kept for a device and entity type, matched against the
        /// database GUID the caller supplies.
        /// </summary>
        public long GetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType)
        {
            using (var context = GetDbContext())
            {
                // The lookup matches on deviceId and entityType alone; the GUID is compared only
                // after a row is found.
                var entry = context.OfflineDataTables.Where(p => p.ClientId == deviceId && p.EntityType == (int)entityType).FirstOrDefault();

                if (entry != null)
                {
                    // A GUID mismatch resets the stored entry: the new GUID and the current time
                    // are saved and the counter restarts at 1.
                    if (entry.DbGuid.Equals(dbGuid))
                    {
                        return entry.OfflineId;
                    }
                    else
                    {
                        entry.DbGuid = dbGuid;                        
                        entry.OfflineId = 1;
                        entry.LastUpdatedTime = DateTime.Now;
                        context.SaveChanges();
                        return entry.OfflineId;
                    }
                }

                //not found, add one
                var offlineEntry = new OfflineDataTable()
                {
                    ClientId = deviceId,
                    DbGuid = dbGuid,
                    LastUpdatedTime = DateTime.Now,
                    EntityType = (int) entityType,
                    OfflineId = 1
                };

                // A first request for a device and entity type stores a new entry whose counter
                // starts at 1, and that 1 is returned.
                context.OfflineDataTables.Add(offlineEntry);
                context.SaveChanges();

                return offlineEntry.OfflineId;
            }
        }

        /// <summary>
        /// Inserts a new entry with counter 1 without looking for an existing one for the same
        /// device and entity type, then returns its counter after saving.
        /// </summary>
        public long SetOfflineId(long customerId, long deviceId, string dbGuid, EntityEnum entityType)
        {

            using (var context = GetDbContext())
            {               
                var offlineEntry = new OfflineDataTable()
                {
                    ClientId = deviceId,
                    DbGuid = dbGuid,
                    LastUpdatedTime = DateTime.Now,
                    EntityType = (int)entityType,
                    OfflineId = 1
                };

                context.OfflineDataTables.Add(offlineEntry);                
                context.SaveChanges();

                return offlineEntry.OfflineId;
            }
        }

        public IList<EventLogView> GetLogReportWithLocation(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            // Runs outside Entity Framework through CheckInCheckOutQry on the stored connection
            // string; in this call, count is passed before startIndex.
            return CheckInCheckOutQry.ExecuteGetEventLogs(_connectionString, taskId, userId, userGroupId, start, end, count, startIndex);
        }
    }
}
