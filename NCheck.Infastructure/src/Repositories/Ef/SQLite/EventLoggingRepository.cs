/*
 * Stores and reads error task logs and error modality logs in an SQLite database through Entity
 * Framework, using AutoMapper to convert between the Core.Model types and the database entities.
 * Each data method opens its own short-lived context from GetDbContext, does its work and disposes
 * it, so no tracked entities carry over between calls. The connection string sits in a static
 * field, so every instance uses whichever string the most recent constructor received. The
 * constructor also sets up the mappings that each Mapper.Map call here relies on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using EventLog = NCheck.Infastructure.Repositories.Ef.SQLite.EventLog;
using Setting = NCheck.Infastructure.Repositories.Ef.SQLite.Setting;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Static, so all instances share it; each constructor call overwrites it, and GetDbContext
        /// reads it every time a context is opened.
        /// </summary>
        private static string _connectionString;

        /// <summary>
        /// Half an hour, the tolerance around a shift's start and end in the productivity report.
        /// </summary>
        private const long _HalfHourSeconds = 1800;

        /// <summary>
        /// Identification images of new event logs, waiting for SaveImageOnThread; created per instance.
        /// </summary>
        private ConcurrentQueue<EventLogImageProperty> _addEventLogQueue;

        /// <summary>
        /// One queued image and the event log it belongs to.
        /// </summary>
        private class EventLogImageProperty
        {
            public long EventLogId { get; set; }
            public byte[] Image { get; set; }
        }

        /// <summary>
        /// A null or empty connection string makes this use the context's parameterless
        /// constructor, which takes the default connection configuration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NCheckDbContext GetDbContext()
        {
            if (string.IsNullOrEmpty(_connectionString))
            {
                return new NCheckDbContext();
            }
            return new NCheckDbContext(_connectionString);
        }

        /// <summary>
        /// MapInit runs on every construction, and the static Mapper.Map calls below rely on the
        /// mappings it registers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventLoggingRepository(string connectionString)
        {
            _addEventLogQueue = new ConcurrentQueue<EventLogImageProperty>();
            _connectionString = connectionString;
            MapperHelper.MapInit();
        }



        #region Core.Model.ErrorTaskLog
        /// <summary>
        /// Loads the whole table into memory and returns the id of the first row in the order the
        /// query yields them; First throws InvalidOperationException when the table is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorTaskLogId()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorTaskLogs.ToList().First().ErrorTaskLogId;
            }
        }
        /// <summary>
        /// Uses the same full load as above but takes the last row, and also throws on an empty
        /// table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorTaskLogId()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorTaskLogs.ToList().Last().ErrorTaskLogId;
            }
        }
        /// <summary>
        /// The customer filter runs in memory after every row is loaded; First throws
        /// InvalidOperationException when the customer has no rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorTaskLogIdByCustomer(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {

                return ncheckDb.ErrorTaskLogs.ToList().Where(x => x.CustomerId == customerId).First().ErrorTaskLogId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorTaskLogIdByCustomer(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorTaskLogs.ToList().Where(x => x.CustomerId == customerId).Last().ErrorTaskLogId;
            }
        }

        /// <summary>
        /// Returns true whenever it completes, and failures surface as exceptions from SaveChanges.
        /// The out id is read from the entity after SaveChanges, which fills in the store-generated
        /// key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddErrorTaskLog(Core.Model.ErrorTaskLog log, out long inertedId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = Mapper.Map<ErrorTaskLog>(log);
                ncheckDb.ErrorTaskLogs.Add(target);
                ncheckDb.SaveChanges();
                inertedId = target.ErrorTaskLogId;
            }
            return true;
        }

        /// <summary>
        /// The mapped copy is attached and marked Modified, so SaveChanges writes every column for
        /// the row with that key without loading it first. If no row has that key, SaveChanges
        /// throws DbUpdateConcurrencyException rather than the method returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateErrorTaskLog(Core.Model.ErrorTaskLog taskLog)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = Mapper.Map<ErrorTaskLog>(taskLog);
                ncheckDb.ErrorTaskLogs.Attach(target);
                ncheckDb.Entry(target).State = System.Data.Entity.EntityState.Modified;
                ncheckDb.SaveChanges();
            }
            return true;
        }

        /// <summary>
        /// When Find gets no row for the id, this returns false without writing anything to the
        /// database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveErrorTaskLog(long id)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = ncheckDb.ErrorTaskLogs.Find(id);
                if (target != null)
                {
                    ncheckDb.ErrorTaskLogs.Remove(target);
                    ncheckDb.SaveChanges();
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// When no row has the id, Find returns null, and the result is then whatever AutoMapper
        /// produces for a null source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Core.Model.ErrorTaskLog GetErrorTaskLog(long id)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = ncheckDb.ErrorTaskLogs.Find(id);
                Core.Model.ErrorTaskLog result = Mapper.Map<Core.Model.ErrorTaskLog>(target);
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorTaskLogCount()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorTaskLogs.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorTaskLogCountByCustomerId(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorTaskLogs.Count(x=>x.CustomerId==customerId);
            }
        }


        /// <summary>
        /// Pages in ascending id order. A negative startIndex is treated as 0, and a startIndex at
        /// or past the row count returns an empty list without fetching rows. For example, with 25
        /// rows, startIndex 20 and count 10 give the 5 rows after the first 20.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Core.Model.ErrorTaskLog> GetErrorTaskLogRangeById(int startIndex, int count)
        {
            var result = new List<Core.Model.ErrorTaskLog>();
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                if (ncheckDb.ErrorTaskLogs.Count() > startIndex)
                {
                    result =
                        Mapper.Map<List<ErrorTaskLog>, List<Core.Model.ErrorTaskLog>>(
                            ncheckDb.ErrorTaskLogs.OrderBy(x => x.ErrorTaskLogId)
                                .Skip(startIndex)
                                .Take(count)
                                .ToList());
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Core.Model.ErrorTaskLog> GetErrorTaskLogRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var result = new List<Core.Model.ErrorTaskLog>();
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // The guard compares startIndex with the count of all rows in the table. The
                // customer filter applies only in the paged query, so a startIndex beyond the
                // customer's own rows produces an empty list from that query.
                if (ncheckDb.ErrorTaskLogs.Count() > startIndex)
                {
                    result =
                        Mapper.Map<List<ErrorTaskLog>, List<Core.Model.ErrorTaskLog>>(
                            ncheckDb.ErrorTaskLogs.OrderBy(x => x.ErrorTaskLogId)
                                .Where(x=>x.CustomerId==customerId)
                                .Skip(startIndex)
                                .Take(count)
                                .ToList());
                }
            }
            return result;
        }

        #endregion

        #region ModalitiesLogs
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorModalitiesLogId()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                // Follows the same pattern as the error task log lookups: it loads the whole table
                // and throws InvalidOperationException when the table is empty.
                return ncheckDb.ErrorModalities.ToList().First().ErrorModalityId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorModalitiesLogId()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorModalities.ToList().Last().ErrorModalityId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorModalitiesLogIdByCustomer(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {

                return ncheckDb.ErrorModalities.ToList().Where(x => x.CustomerId == customerId).First().ErrorModalityId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorModalitiesLogIdByCustomer(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorModalities.ToList().Where(x => x.CustomerId == customerId).Last().ErrorModalityId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddErrorModalitiesLog(Core.Model.ErrorModality log, out long inertedId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                // Sets a 25-second limit on commands sent through this context, which covers the
                // insert below.
                ncheckDb.Database.CommandTimeout = 25;
                var target = Mapper.Map<ErrorModality>(log);
                ncheckDb.ErrorModalities.Add(target);
                ncheckDb.SaveChanges();
                inertedId = target.ErrorModalityId;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateErrorModalitiesLog(Core.Model.ErrorModality modalityLog)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = Mapper.Map<ErrorModality>(modalityLog);
                ncheckDb.ErrorModalities.Attach(target);
                ncheckDb.Entry(target).State = System.Data.Entity.EntityState.Modified;
                ncheckDb.SaveChanges();
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveErrorModalitiesLog(IList<long> idList)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                // Each found id is removed and saved on its own, so earlier deletions stay
                // committed if a later one fails. Ids with no row are skipped, and the result is
                // true either way.
                foreach (var id in idList)
                {
                    var target = ncheckDb.ErrorModalities.Find(id);
                    if (target != null)
                    {
                        ncheckDb.ErrorModalities.Remove(target);
                        ncheckDb.SaveChanges();
                    }
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveAllErrorModalitiesLogs()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                if (ncheckDb.ErrorModalities != null)
                {
                    // The retention period in days defaults to 1.
                    var days = 1;
                    var setting =
                        ncheckDb.Settings.Where(
                            x => x.SettingsKey == SettingsKeyName.LogsHistoryTimeInDaysRepositoryCleanup)
                            .FirstOrDefault();
                    if (setting != null)
                    {
                        // When the setting is missing or its value does not parse, days stays 1.
                        int parsedDays;
                        if (int.TryParse(setting.SettingsValue, out parsedDays))
                        {
                            days = parsedDays;
                        }
                    }
                    // For example, a setting of "7" puts the cutoff seven days before the current
                    // local time, and rows stamped earlier than that are deleted. A negative value
                    // such as "-3" moves the cutoff three days into the future.
                    var deleteBefore = DateTime.Now.AddDays(-1*days);

                    var targets = ncheckDb.ErrorModalities.Where(x => x.TimeStamp < deleteBefore);

                    // RemoveRange enumerates the query, which loads the matching rows as tracked
                    // entities, and SaveChanges then deletes them together.
                    ncheckDb.ErrorModalities.RemoveRange(targets);
                    ncheckDb.SaveChanges();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ClearModalitiesLog()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                // Raw SQL removes every row of the ErrorModality table in one statement, without
                // loading any entities and with no retention cutoff.
                ncheckDb.Database.ExecuteSqlCommand("delete from ErrorModality");
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Core.Model.ErrorModality GetErrorModalitiesLog(long id)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                var target = ncheckDb.ErrorModalities.Find(id);
                Core.Model.ErrorModality result = Mapper.Map<Core.Model.ErrorModality>(target);
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorModalityCount()
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorModalities.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorModalityCountByCustomerId(long customerId)
        {
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                return ncheckDb.ErrorModalities.Count(x=>x.CustomerId==customerId);
            }
        }

        /// <summary>
        /// Orders newest first by TimeStamp. A startIndex of -1 returns every row and ignores
        /// count; any other value pages with Skip and Take, so startIndex 0 with count 50 gives the
        /// 50 latest entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Core.Model.ErrorModality> GetErrorModalityLogRangeById(int startIndex, int count)
        {
            var result = new List<Core.Model.ErrorModality>();
            using (NCheckDbContext ncheckDb = GetDbContext())
            {
                if (startIndex != -1 && startIndex != -1)
                {
                    result =
                        Mapper.Map<List<ErrorModality>, List<Core.Model.ErrorModality>>(
                            ncheckDb.ErrorModalities.OrderByDescending(x => x.TimeStamp)
                                .Skip(startIndex)
                                .Take(count)
                                .ToList());
                }
                else
                {

                    result =
                        Mapper.Map<List<ErrorModality>, List<Core.Model.ErrorModality>>(
                            ncheckDb.ErrorModalities.OrderByDescending(x => x.TimeStamp)
                                .ToList());
                }
            }
            return result;
                
            
        }


        #endregion
    }
}
