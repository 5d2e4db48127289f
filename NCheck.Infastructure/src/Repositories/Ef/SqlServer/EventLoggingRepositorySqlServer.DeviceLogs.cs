/*
 * Reads and writes device logs and error-modality logs in SQL Server through Entity Framework,
 * mapping between storage entities and core models with AutoMapper. Every method opens its own
 * context from CreateNcheckDbContext and disposes it before returning, so no entity or state is
 * shared between calls. Error-modality pages run newest first by TimeStamp, while device-log pages
 * run in ascending DeviceLogId order. ClearLogImages clears image data older than a configurable
 * number of days but leaves the log rows in place.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<ErrorModality> GetErrorModalityLogRangeById(int startIndex, int count) {
            var result = new List<ErrorModality>();
            using (var ctx = CreateNcheckDbContext()) {
                // Both sides of the condition test startIndex, so only a startIndex of -1 takes
                // the else branch, which returns every error-modality row newest first and does
                // not use count.
                if (startIndex != -1 && startIndex != -1)
                {
                    // Skip and Take run in the database after the descending sort, so startIndex
                    // 20 with count 10 returns the 21st to 30th newest rows.
                    result = Mapper.Map<List<ErrorModalitiesSqlServer>, List<ErrorModality>>(ctx.ErrorModalitiesSqlServers
                        .OrderByDescending(s => s.TimeStamp)
                        .Skip(startIndex).Take(count)
                        .ToList());

                }
                else
                {
                    result = Mapper.Map<List<ErrorModalitiesSqlServer>, List<ErrorModality>>(ctx.ErrorModalitiesSqlServers
                        .OrderByDescending(s => s.TimeStamp)
                        .ToList());
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public IList<ErrorModality> GetErrorModalityLogRangeByCustomerId(long customerId, IdentificationType idType, int startIndex,
            int count) {
            var result = new List<ErrorModality>();
            using (var ctx = CreateNcheckDbContext())
            {
                // A negative start is clamped to 0, so -3 with count 5 returns the five newest
                // matching rows.
                if (startIndex< 0)
                {
                    startIndex = 0;
                }
                // This count covers the whole table, not just this customer's rows; when
                // startIndex is at or beyond it, the empty list created above is returned.
                if (ctx.ErrorModalitiesSqlServers.Count() > startIndex)
                {
                    var error = ctx.ErrorModalitiesSqlServers.OrderByDescending(s => s.TimeStamp).Where(s => s.CustomerId == customerId);
                    // NotDefined means no filter on type; any other value is compared through its
                    // integer value widened to long.
                    if (idType != IdentificationType.NotDefined)
                    {
                        error = error.Where(s => s.Type ==  (long)( (int)idType));
                    }

                    result = Mapper.Map<List<ErrorModalitiesSqlServer>, List<ErrorModality>>(error
                    .Skip(startIndex).Take(count)
                    .ToList());
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<ErrorModality> GetErrorModalityLogAllByCustomerId(long customerId, IdentificationType idType) {
            var result = new List<ErrorModality>();
            using (var ctx = CreateNcheckDbContext())
            {
                // Unlike the paged version, idType is always compared here, NotDefined included,
                // and the rows are not sorted.
                result = Mapper.Map<List<ErrorModalitiesSqlServer>, List<ErrorModality>>(ctx.ErrorModalitiesSqlServers
                    .Where(s => s.CustomerId == customerId && s.Type == (long)idType)
                    .ToList());
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public long GetFirstDeviceLogId() {
            using (var ctx = CreateNcheckDbContext())
            {
                // The whole table is loaded into memory before First is taken, and no ordering is
                // applied, so the result depends on the order the database returns; an empty table
                // makes First throw InvalidOperationException.
                return ctx.DeviceLogSqlServers.ToList().First().DeviceLogId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public long GetLastDeviceLogId() {
            using (var ctx = CreateNcheckDbContext()) {
                // Same full-table load as above, taking the last row returned; an empty table
                // makes Last throw.
                return ctx.DeviceLogSqlServers.ToList().Last().DeviceLogId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public long GetFirstDeviceLogIdByCustomer(long customerId) {
            using (var ctx = CreateNcheckDbContext())
            {
                // Only this customer's rows are loaded; if there are none, First throws rather
                // than returning a default id.
                return ctx.DeviceLogSqlServers.Where(s => s.CustomerId == customerId).ToList().First().DeviceLogId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public long GetLastDeviceLogIdByCustomer(long customerId) {
            using (var ctx = CreateNcheckDbContext())
            {
                return ctx.DeviceLogSqlServers.Where(s=>s.CustomerId == customerId).ToList().Last().DeviceLogId;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool AddDeviceLog(DeviceLog log, out long inertedId) {
            using (var ctx = CreateNcheckDbContext())
            {
                var temp = Mapper.Map<DeviceLogSqlServer>(log);
                ctx.DeviceLogSqlServers.Add(temp);
                // The key is read after SaveChanges so that a value produced by the database is
                // already on the entity; failures surface as exceptions, so the method returns
                // true whenever it returns.
                ctx.SaveChanges();
                inertedId = temp.DeviceLogId;
                return true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool UpdateDeviceLog(DeviceLog deviceLog) {
            using (var ctx = CreateNcheckDbContext())
            {
                var temp = Mapper.Map<DeviceLogSqlServer>(deviceLog);
                // Attaching and then marking the entity Modified writes every mapped column back
                // without reading the row first; if no row has that key, SaveChanges throws a
                // concurrency exception instead of inserting.
                ctx.DeviceLogSqlServers.Attach(temp);
                ctx.Entry(temp).State = EntityState.Modified;
                ctx.SaveChanges();
                return true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool RemoveDeviceLog(long id) {
            using (var ctx = CreateNcheckDbContext())
            {
                // Find looks up by primary key; a missing id leaves the table unchanged and yields
                // false.
                var device = ctx.DeviceLogSqlServers.Find(id);
                if (device != null) {
                    ctx.DeviceLogSqlServers.Remove(device);
                    ctx.SaveChanges();
                    return true;
                }
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public DeviceLog GetDeviceLog(long id) {
            using (var ctx = CreateNcheckDbContext())
            {
                return Mapper.Map<DeviceLog>(ctx.DeviceLogSqlServers.Find(id));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public int GetDeviceLogCount() {
            using (var ctx = CreateNcheckDbContext())
            {
                return ctx.DeviceLogSqlServers.Count();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public int GetDeviceLogCountByCustomerId(long customerId) {
            using (var ctx = CreateNcheckDbContext())
            {
                return ctx.DeviceLogSqlServers.Count(s=>s.CustomerId == customerId);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public IList<DeviceLog> GetDeviceLogRangeById(int startIndex, int count) {
            var result = new List<DeviceLog>();
            using (var ctx = CreateNcheckDbContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // Same clamp and total-count guard as the error-modality paging, so with 10 rows a
                // startIndex of 10 gives an empty list.
                if (ctx.DeviceLogSqlServers.Count() > startIndex)
                {
                    result = Mapper.Map<List<DeviceLogSqlServer>, List<DeviceLog>>(ctx.DeviceLogSqlServers.OrderBy(s => s.DeviceLogId)
                    .Skip(startIndex).Take(count)
                    .ToList());
                }

            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public IList<DeviceLog> GetDeviceLogRangeByCustomerId(long customerId, int startIndex, int count) {
            var result = new List<DeviceLog>();
            using (var ctx = CreateNcheckDbContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // The guard counts every customer's rows while the query below keeps only one
                // customer's, so a start within the total but beyond this customer's rows returns
                // an empty list.
                if (ctx.DeviceLogSqlServers.Count() > startIndex)
                {
                    result = Mapper.Map<List<DeviceLogSqlServer>, List<DeviceLog>>(ctx.DeviceLogSqlServers.OrderBy(s => s.DeviceLogId)
                    .Where(s=>s.CustomerId == customerId)
                    .Skip(startIndex).Take(count)
                    .ToList());
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public void ClearLogImages() {
            using (var ctx = CreateNcheckDbContext())
            {
                if (ctx.ErrorModalitiesSqlServers != null)
                {
                    // Retention defaults to 30 days and is replaced by the LOG_DAYS setting when
                    // one exists and holds an integer.
                    int days = 30;
                    var setting = ctx.SettingsSqlServers.Where(s => s.SettingsKey == Constants.LOG_DAYS)
                        .FirstOrDefault();
                    if (setting != null)
                    {
                        // If the stored value cannot be parsed, the default retention is kept.
                        int parsedDays;
                        if (int.TryParse(setting.SettingsValue, out parsedDays))
                        {
                            days = parsedDays;
                        }
                    }
                    // With days 30 the cutoff is 30 days before the current local time; a negative
                    // stored value would move the cutoff into the future and clear every image.
                    DateTime deleteBefore = DateTime.Now.AddDays(-1* days);

                    // remove images from DB
                    var removeList = ctx.EventLogDataSqlServers.Where(s=>s.TimeStamp < deleteBefore).Select(s=>s.EventLogDataId).ToList();
                    foreach (var imageId in removeList)
                    {
                        try
                        {
                            // The raw UPDATE runs immediately and nulls only the image column,
                            // keeping the event row; each id is handled on its own, and an
                            // exception is swallowed so the remaining ids are still processed.
                            ctx.Database.ExecuteSqlCommand("UPDATE [EventLogDataSqlServers] SET [ImageData] = NULL WHERE EventLogDataId = @p0;", imageId);
                            ctx.SaveChanges();
                        }
                        catch (Exception)
                        {
                            // error remove images
                        }
                    }
                }
               
            }
        }
    }
}
