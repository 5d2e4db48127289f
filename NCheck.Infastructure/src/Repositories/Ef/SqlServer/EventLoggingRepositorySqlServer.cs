/*
 * Stores and reads error task logs and error modality logs in SQL Server through Entity Framework,
 * converting between core model objects and database entities with AutoMapper. Every public method
 * opens its own short-lived context through CreateNcheckDbContext and disposes it before
 * returning, so no tracked entities carry over between calls. The only state shared between calls
 * is the connection string, which is static and so shared by every instance. The constructor must
 * run first, because it stores that string and runs the mapper setup that the Map calls depend on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using Module.Utility;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Static, so constructing a second repository with a different string changes the database
        /// used by all existing instances.
        /// </summary>
        private static string _connectionString;
        private ConcurrentQueue<EventLogImageData> _logQueue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NCheckDbContextSqlServer CreateNcheckDbContext()
        {
            // A null or empty string selects the context's parameterless constructor; any other
            // value is passed on as the connection string.
            return string.IsNullOrEmpty(_connectionString) ? new NCheckDbContextSqlServer() : new NCheckDbContextSqlServer(_connectionString);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventLoggingRepositorySqlServer(string connectionString)
        {
            _logQueue = new ConcurrentQueue<EventLogImageData>();
            // Assigned on every construction, so the most recently constructed instance decides
            // the shared value.
            _connectionString = connectionString;
            // Runs before any method of this instance calls the static Mapper.
            MapperHelper.MapInit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorTaskLogId()
        {
            using (var context = CreateNcheckDbContext())
            {
                // Loads every row and then takes the first in whatever order the database returned
                // them, since no OrderBy is applied; First throws InvalidOperationException when
                // the table is empty.
                return context.ErrorTaskLogSqlServers.ToList().First().ErrorTaskLogId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorTaskLogId()
        {
            using (var context = CreateNcheckDbContext())
            {
                // Loads every row and takes the last one in the returned order; Last throws on an
                // empty table.
                return context.ErrorTaskLogSqlServers.ToList().Last().ErrorTaskLogId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorTaskLogIdByCustomer(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                // The customer filter runs in SQL; First throws if the customer has no rows.
                return context.ErrorTaskLogSqlServers.Where(x => x.CustomerId == customerId).ToList().First().ErrorTaskLogId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorTaskLogIdByCustomer(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorTaskLogSqlServers.Where(x => x.CustomerId == customerId).ToList().Last().ErrorTaskLogId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddErrorTaskLog(ErrorTaskLog log, out long inertedId)
        {
            using (var context = CreateNcheckDbContext())
            {
                // A new entity is mapped from the model, so the caller's object is not the one
                // tracked by the context.
                var sqlLog = Mapper.Map<ErrorTaskLogSqlServer>(log);
                context.ErrorTaskLogSqlServers.Add(sqlLog);
                context.SaveChanges();
                // Read after SaveChanges, because Entity Framework writes the database-generated
                // key back into the tracked entity during the insert.
                inertedId = sqlLog.ErrorTaskLogId;
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateErrorTaskLog(ErrorTaskLog taskLog)
        {
            using (var context = CreateNcheckDbContext())
            {
                var sqlLog = Mapper.Map<ErrorTaskLogSqlServer>(taskLog);
                // Attach plus the Modified state makes SaveChanges write every mapped column
                // without loading the row first. The key in the model must therefore match an
                // existing row, or the update affects no rows and Entity Framework raises a
                // concurrency exception.
                context.ErrorTaskLogSqlServers.Attach(sqlLog);
                context.Entry(sqlLog).State = System.Data.Entity.EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveErrorTaskLog(long id)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Find checks the context's tracked entities before querying, but with a fresh
                // context that always means a database query.
                var errorTask = context.ErrorTaskLogSqlServers.Find(id);
                if (errorTask != null)
                {
                    context.ErrorTaskLogSqlServers.Remove(errorTask);
                    context.SaveChanges();
                    return true;
                }
                // An id that matches no row returns false instead of throwing.
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorTaskLog GetErrorTaskLog(long id)
        {
            using (var context = CreateNcheckDbContext())
            {
                return Mapper.Map<ErrorTaskLog>(context.ErrorTaskLogSqlServers.Find(id));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorTaskLogCount()
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorTaskLogSqlServers.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorTaskLogCountByCustomerId(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorTaskLogSqlServers.Count(x => x.CustomerId == customerId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<ErrorTaskLog> GetErrorTaskLogRangeById(int startIndex, int count)
        {
            var retVal = new List<ErrorTaskLog>();
            using (var context = CreateNcheckDbContext())
            {
                // Negative starts are clamped, so startIndex -3 with count 10 behaves like 0 and
                // 10.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // If the start is at or past the row count, the empty list is returned. For
                // example, startIndex 30 on a 25-row table skips the query.
                if (context.ErrorTaskLogSqlServers.Count() > startIndex)
                {
                    // Ordering by id gives Skip and Take a stable page. With 25 rows, startIndex
                    // 20 and count 10 return the last 5 rows.
                    retVal = Mapper.Map<List<ErrorTaskLogSqlServer>, List<ErrorTaskLog>>(context.ErrorTaskLogSqlServers.OrderBy(x => x.ErrorTaskLogId).Skip(startIndex).Take(count).ToList());
                }
            }
            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<ErrorTaskLog> GetErrorTaskLogRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var retVal = new List<ErrorTaskLog>();
            using (var context = CreateNcheckDbContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                if (context.ErrorTaskLogSqlServers.Count() > startIndex) 
                {
                    // The customer filter follows the ordering, so Skip and Take page through only
                    // this customer's rows, sorted by id.
                    retVal = Mapper.Map<List<ErrorTaskLogSqlServer>, List<ErrorTaskLog>>(context.ErrorTaskLogSqlServers.OrderBy(x => x.ErrorTaskLogId).Where(x => x.CustomerId == customerId).Skip(startIndex).Take(count).ToList());
                }
            }
            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorModalitiesLogId()
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorModalitiesSqlServers.ToList().First().ErrorModalityId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorModalitiesLogId()
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorModalitiesSqlServers.ToList().Last().ErrorModalityId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstErrorModalitiesLogIdByCustomer(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorModalitiesSqlServers.Where(x => x.CustomerId == customerId).ToList().First().ErrorModalityId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastErrorModalitiesLogIdByCustomer(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                return context.ErrorModalitiesSqlServers.Where(x => x.CustomerId == customerId).ToList().Last().ErrorModalityId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddErrorModalitiesLog(ErrorModality log, out long inertedId)
        {
            using (var context = CreateNcheckDbContext())
            {
                // In Entity Framework 6 this value is in seconds, so the insert command gets 25
                // seconds; it applies only to this context.
                context.Database.CommandTimeout = 25;
                var sqlLog = Mapper.Map<ErrorModalitiesSqlServer>(log);
                context.ErrorModalitiesSqlServers.Add(sqlLog);
                context.SaveChanges();
                // The generated id is available only after SaveChanges, as in AddErrorTaskLog.
                inertedId = sqlLog.ErrorModalityId;
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateErrorModalitiesLog(ErrorModality modalityLog)
        {
            using (var context = CreateNcheckDbContext())
            {
                var sqlLog = Mapper.Map<ErrorModalitiesSqlServer>(modalityLog);
                context.ErrorModalitiesSqlServers.Attach(sqlLog);
                context.Entry(sqlLog).State = System.Data.Entity.EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveErrorModalitiesLog(IList<long> idList)
        {
            using (var context = CreateNcheckDbContext())
            {
                // SaveChanges runs once per id, so each deletion is committed on its own. If a
                // later id fails, the earlier ones stay deleted. Ids with no row are skipped.
                foreach (long id in idList)
                {
                    var modalitieLog = context.ErrorModalitiesSqlServers.Find(id);
                    if (modalitieLog != null)
                    {
                        context.ErrorModalitiesSqlServers.Remove(modalitieLog);
                        context.SaveChanges();
                    }
                }
            }
            // Returns true whether or not any row was found.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveAllErrorModalitiesLogs()
        {
            using (var context = CreateNcheckDbContext())
            {
                // False is returned only when the context exposes no set for this table.
                if (context.ErrorModalitiesSqlServers != null)
                {
                    // Get the config param
                    int numDays = 1;
                    {
                        // Reads the retention period from the settings table. If the key is
                        // absent, numDays stays at 1.
                        SettingsSqlServer setting = context.SettingsSqlServers.Where(x => x.SettingsKey == "ITEM_OLD_DEFINITION_DAYS").FirstOrDefault();
                        if (setting != null)
                        {
                            // If the stored value does not parse, numDays keeps the default of 1.
                            int parsedDays;
                            if (int.TryParse(setting.SettingsValue, out parsedDays))
                            {
                                numDays = parsedDays;
                            }
                        }
                    }
                    // Delete if they are older than the configured number of days
                    var deleteBefore = DateTime.Now.AddDays((-1 * numDays));
                    // Only rows older than the cutoff are removed. With a setting of "7", rows
                    // stamped before the current local time minus seven days are deleted, and
                    // newer ones stay. The Where is passed to RemoveRange, which loads the
                    // matching rows and marks each one deleted.
                    context.ErrorModalitiesSqlServers.RemoveRange(context.ErrorModalitiesSqlServers.Where(x => x.TimeStamp < deleteBefore));
                    context.SaveChanges();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Clear the modalities and reset the IDENTITY column
        /// </summary>
        /// <returns>Always true.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ClearModalitiesLog()
        {
            using (var context = CreateNcheckDbContext())
            {
                // Raw SQL bypasses change tracking and depends on the table having exactly this
                // name. TRUNCATE removes every row, whatever its customer or age.
                context.Database.ExecuteSqlCommand("truncate table ErrorModalitiesSqlServers");
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorModality GetErrorModalitiesLog(long id)
        {
            using (var context = CreateNcheckDbContext())
            {
                // Find returns null for an unknown id, and that null is what gets mapped.
                return Mapper.Map<ErrorModality>(context.ErrorModalitiesSqlServers.Find(id));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorModalityCount()
        {
            using (var context = CreateNcheckDbContext())
            {
                // Count is translated into a SQL COUNT, so no rows are loaded.
                return context.ErrorModalitiesSqlServers.Count();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetErrorModalityCountByCustomerId(long customerId)
        {
            using (var context = CreateNcheckDbContext())
            {
                // The predicate becomes a WHERE clause inside the COUNT query, so a customer with
                // no rows gives 0 rather than an exception.
                return context.ErrorModalitiesSqlServers.Count(x => x.CustomerId == customerId);
            }
        }
    }
}
