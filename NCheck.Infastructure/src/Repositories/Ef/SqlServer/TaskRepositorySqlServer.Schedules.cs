/*
 * Reads and writes schedules and schedule items in SQL Server through Entity Framework, converting
 * between the persistence entities and the core model with AutoMapper. Each method opens and
 * disposes its own NCheckDbContextSqlServer, so no tracked state is shared between calls. The two
 * remove methods wrap their work in an explicit transaction that is committed only when a row was
 * found and deleted. The two paging methods clamp their arguments the same way and return an empty
 * list when the start index lies beyond the table's row count.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;


namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        #region Schedules

        #region Remove Schedule
        /// <summary>
        /// Deletes a schedule together with its items. Returns false, after rolling back, when no
        /// schedule has this id or when an exception is caught and logged.
        /// </summary>
        public bool RemoveSchedule(long id)
        {
            var result = false;

            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                using (DbContextTransaction dbTrans = context.Database.BeginTransaction())
                {
                    try
                    {

                        var scheduleSqlNs = context.ScheduleSqlServers.FirstOrDefault(x => x.ScheduleId == id);
                        if (scheduleSqlNs != null)
                        {
                            // The schedule's items are marked for deletion in the same context as
                            // the schedule, so the single SaveChanges removes them in one unit of
                            // work.
                            context.ScheduleItemSqlServers.RemoveRange(context.ScheduleItemSqlServers.Where(x => x.ScheduleId == scheduleSqlNs.ScheduleId));
                            context.ScheduleSqlServers.Remove(scheduleSqlNs);
                            context.SaveChanges();
                            result = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Remove Schedule SQL Error");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        result = false;
                    }
                    finally
                    {
                        // The outcome is decided here rather than inside the try. A missing id
                        // leaves result false, so even that path ends in a rollback, although
                        // nothing was changed.
                        if (result)
                            dbTrans.Commit();
                        else
                            dbTrans.Rollback();
                    }
                }

                return result;
            }
        }
        #endregion

        #region GetScheduleRangeById
        /// <summary>
        /// Returns one page of schedules ordered by ScheduleId. A negative startIndex becomes 0 and
        /// a count of -1 becomes Int32.MaxValue, so (-5, -1) reads every row. loadExpired chooses
        /// between plain LINQ paging over all schedules and the raw SQL query below.
        /// </summary>
        public IList<Schedule> GetScheduleRangeById(int startIndex, int count, DateTime dayBegin, int weekStart, bool loadExpired = true)
        {
            IList<Schedule> list = new List<Schedule>();
            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                if (count == -1)
                {
                    count = Int32.MaxValue;
                }
                // The guard compares against the total number of schedules, not the filtered
                // number. With 10 schedules and startIndex 10, no query runs and the empty list is
                // returned.
                if (context.ScheduleSqlServers.Count() > startIndex)
                {
                    if (false == loadExpired)
                    {
                        // Joins Schedule, ScheduleItem and Task and keeps rows whose task EndTime
                        // is later than @dayBegin. It orders by ScheduleId and pages with
                        // OFFSET/FETCH. The outer SELECT names only schedule columns so that
                        // SqlQuery can materialize ScheduleSqlServer entities from the result.
                        string query = "SELECT tmp.ScheduleId ,tmp.Title ,tmp.TaskId ,tmp.CycleLegth ,tmp.CustomerId ,tmp.Timestamp FROM (SELECT schedules.ScheduleId ,schedules.Title ,schedules.TaskId ,schedules.CycleLegth ,schedules.CustomerId ,schedules.Timestamp ,DATEADD(DAY, tmp2.tmpFrm % tmp2.CycleLength, cast(CONVERT(varchar(10), @weekStart) + '-12-25' as datetime))"+
                            "as ccD,item.CycleNumber ,item.DayNumber,MAX(CONVERT(bigint, item.DayNumber) + ((item.CycleNumber) * schedules.CycleLegth)) AS totaldaynum ,task.TaskId AS TaskTaskId ,task.EndTime ,task.ShiftStartTime ,task.ShiftHours ,task.Timestamp AS TaskTimestamp FROM Schedule AS schedules INNER JOIN ScheduleItem AS item ON schedules.ScheduleId = item.ScheduleId INNER JOIN Task AS task ON schedules.TaskId = task.TaskId INNER JOIN (SELECT DATEDIFF(DAY, CONVERT(datetime, CONVERT(varchar(10), @weekStart) + '-12-25'), GETDATE()) as tmpFrm,max(cycleLegth) AS cycleLength FROM Schedule AS schedules) as tmp2 GROUP BY schedules.ScheduleId, schedules.Title, schedules.TaskId, schedules.CycleLegth, schedules.CustomerId,schedules.Timestamp, item.CycleNumber, item.DayNumber, task.TaskId,task.EndTime,task.ShiftStartTime,task.ShiftHours,task.Timestamp,tmp2.tmpFrm%tmp2.CycleLength"+
                            " HAVING DATEADD(DAY, tmp2.tmpFrm%tmp2.CycleLength, cast(CONVERT(varchar(10), @weekStart) + '-12-25' as datetime)) < ALL (SELECT DISTINCT TOP (SELECT MAX(cycleLegth) AS cycleLength FROM Schedule) DATEADD(DAY,day(item.cycleNumber - item.cycleNumber) + day(tmp2.tmpFrm%tmp2.CycleLength+DATEDIFF(dd,0,GETDATE()))-1,0) FROM Schedule AS schedules INNER JOIN ScheduleItem AS item ON schedules.ScheduleId = item.ScheduleId ORDER BY DATEADD(DAY,day(item.cycleNumber-item.cycleNumber)+day(tmp2.tmpFrm%tmp2.CycleLength+DATEDIFF(dd,0,GETDATE()))-1,0))) AS tmp WHERE(tmp.EndTime > @dayBegin) ORDER BY ScheduleId OFFSET @startIndex ROWS FETCH NEXT @count ROWS ONLY";
                        // All inputs are passed as SqlParameter values instead of being
                        // concatenated into the query text.
                        list = Mapper.Map<List<ScheduleSqlServer>, List<Schedule>>(context.ScheduleSqlServers.SqlQuery(query,
                            new SqlParameter("@weekStart", weekStart),
                            new SqlParameter("@dayBegin", dayBegin),
                            new SqlParameter("@startIndex", startIndex),
                            new SqlParameter("@count", count)).ToList());

                    }
                    else
                    {
                        // This path applies no date filter. The OrderBy is required because LINQ
                        // to Entities only accepts Skip on an ordered query.
                        list = Mapper.Map<List<ScheduleSqlServer>, List<Schedule>>(
                            context.ScheduleSqlServers.OrderBy(x => x.ScheduleId).Skip(startIndex).Take(count).ToList());
                    }
                }

            }
        return list;
        }

        #endregion

        #endregion

        #region ScheduleItems

        #region GetRange
        /// <summary>
        /// Loads one schedule item with its user, task and user group eagerly included, so the
        /// mapper can fill them before the context is disposed. AsNoTracking skips change tracking
        /// because the entity is only read. Returns null when the id is not found.
        /// </summary>
        public ScheduleItem GetScheduleItem(long id)
        {
            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                var schedule = context.ScheduleItemSqlServers.AsNoTracking()
                    .Include(x=>x.UserSqlServer)
                    .Include(x => x.TaskSqlServer)
                    .Include(x => x.UserGroupSqlServer)
                    .FirstOrDefault(x => x.ScheduleItemId == id);
                if (schedule != null)
                {
                    return Mapper.Map<ScheduleItem>(schedule);
                }
                return null;
            }
        }

        #endregion

        #region Add Schedule Item
        public bool AddScheduleItem(ScheduleItem entity,out long inertedId)
        {
            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                inertedId = -1;
                // The navigation properties are cleared after mapping so that Add inserts only
                // this row, linked through its foreign-key values, and does not also add or attach
                // the related entities.
                var temp = Mapper.Map<ScheduleItemSqlServer>(entity);
                temp.UserSqlServer = null;
                temp.UserGroupSqlServer = null;
                temp.ScheduleSqlServer = null;
                temp.TaskSqlServer = null;
                context.ScheduleItemSqlServers.Add(temp);
                context.SaveChanges();
                // The generated key is available only after SaveChanges. An exception from
                // SaveChanges propagates to the caller instead of returning false.
                inertedId = temp.ScheduleItemId;
                return true;
            }
        }
        #endregion

        #region Update Schedule
        /// <summary>
        /// Copies foreign keys and cycle/day numbers from the model onto the stored item. The item
        /// must match both CustomerId and ScheduleItemId, otherwise false is returned.
        /// </summary>
        public bool UpdateScheduleItem(ScheduleItem entity)
        {

            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                ScheduleItemSqlServer scheduleItem;
                scheduleItem = context.ScheduleItemSqlServers
                    .FirstOrDefault
                    (
                    x =>
                    (x.CustomerId ==entity.CustomerId) && (x.ScheduleItemId == entity.ScheduleItemId)
                    );
                if (scheduleItem == null)
                {
                    return false;
                }
                // entity.Schedule is dereferenced without a null check, so the caller must always
                // supply it. Shift, UserGroup and User may be null, and a null clears the matching
                // column.
                scheduleItem.ScheduleId = entity.Schedule.ScheduleId;
                // The Shift column stores the TaskId of the model's Shift.
                scheduleItem.Shift = entity.Shift?.TaskId;
                scheduleItem.UserGroupId = entity.UserGroup?.UserGroupId;
                scheduleItem.UserId = entity.User?.UserId;
                scheduleItem.CycleNumber = entity.CycleNumber;
                scheduleItem.DayNumber = entity.DayNumber;
                // The item is already tracked by this context. Setting Modified makes SaveChanges
                // write every column, not only the properties changed above.
                context.Entry(scheduleItem).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        #endregion

        #region Remove Schedule Item
        /// <summary>
        /// Same transactional pattern as RemoveSchedule: the item is deleted and committed, or the
        /// transaction is rolled back and false is returned when the id is missing or deletion
        /// throws.
        /// </summary>
        public bool RemoveScheduleItem(long id)
        {
            var result = false;

            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                using (DbContextTransaction dbTrans = context.Database.BeginTransaction())
                {
                    try
                    {

                        var scheduleItemSqlNs = context.ScheduleItemSqlServers.FirstOrDefault(x => x.ScheduleItemId == id);
                        if (scheduleItemSqlNs != null)
                        {
                            // Filtering on the primary key matches exactly the one row found
                            // above.
                            context.ScheduleItemSqlServers.RemoveRange(context.ScheduleItemSqlServers.Where(x => x.ScheduleItemId == scheduleItemSqlNs.ScheduleItemId));
                            context.SaveChanges();
                            result = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Remove scheduleItem SQL Error");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        result = false;
                    }
                    finally
                    {
                        if (result)
                            dbTrans.Commit();
                        else
                            dbTrans.Rollback();
                    }
                }

                return result;
            }
        }
        #endregion

        #region GetScheduleItemsRangeById
        /// <summary>
        /// Returns one page of items for one schedule, cycle number and day number, with user, task
        /// and user group included. startIndex and count are normalized as in GetScheduleRangeById.
        /// </summary>
        public IList<ScheduleItem> GetScheduleItemsRangeById(int startIndex, int count, long scheduleId, int cycleNumber, int dayNumber, long userId, long userGrpId, long shiftId)
        {
            IList<ScheduleItem> list = new List<ScheduleItem>();
            using (NCheckDbContextSqlServer context = new NCheckDbContextSqlServer())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                if (count == -1)
                {
                    count = Int32.MaxValue;
                }
                // As in GetScheduleRangeById, this compares against every item in the table. The
                // filtered page can therefore still be empty when this check passes.
                if (context.ScheduleItemSqlServers.Count() > startIndex)
                {

                    var query =
                        context.ScheduleItemSqlServers
                            .Include(x => x.UserSqlServer)
                            .Include(x => x.TaskSqlServer)
                            .Include(x => x.UserGroupSqlServer)
                        .Where(x =>
                            x.ScheduleId == scheduleId
                            && x.CycleNumber == cycleNumber
                            && x.DayNumber == dayNumber
                        );

                    // A value of -1 disables that filter. For example, userId 5 with userGrpId and
                    // shiftId at -1 keeps only items whose UserId is 5.
                    if (userId != -1)
                        query = query.Where(x => x.UserId == userId);
                    if (userGrpId != -1)
                        query = query.Where(x => x.UserGroupId == userGrpId);
                    if (shiftId != -1)
                        query = query.Where(x => x.Shift == shiftId);

                    // The mapped result keeps ScheduleItemId order. Skip and Take are translated
                    // into the SQL, so only the requested page is read from the database.
                    list = Mapper.Map<List<ScheduleItemSqlServer>, List<ScheduleItem>>(query.OrderBy(x => x.ScheduleItemId).Skip(startIndex).Take(count).ToList());
                }
            }
            return list;
        }
        #endregion

        #endregion
    }
}
