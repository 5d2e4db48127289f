/*
 * Stores, reads and deletes Task records in SQL Server through Entity Framework, using AutoMapper
 * to convert between the core Task model and the TaskSqlServer entity. Each method opens and
 * disposes its own context from CreateDBDbContext, which reads the static connection string that
 * the constructor sets. So the constructor must run first, and its MapperHelper.MapInit call must
 * happen before any mapping. Updating a task also moves the send times of its linked report
 * schedules. Removing a task clears its link rows, updates the modified dates of the affected user
 * groups and their users, and writes a delete log entry, all in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Task = NCheck.Core.Model.Task;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        private long docIndex;
        private long reportNumberLastTask;
        private bool autoRepotNumberIndex;
        /// <summary>
        /// Static, so every instance shares it and the most recently constructed instance sets the
        /// value. A null or empty value makes CreateDBDbContext use the context's parameterless
        /// constructor instead.
        /// </summary>
        private static string _connectionString;
        EventLogSqlServer eventLogSqlServer;

        private static NCheckDbContextSqlServer CreateDBDbContext()
        {
            if (String.IsNullOrEmpty(_connectionString))
                return new NCheckDbContextSqlServer();
            return new NCheckDbContextSqlServer(_connectionString);
        }

        public TaskRepositorySqlServer(string connectionString)
        {
            reportNumberLastTask = -1;
            autoRepotNumberIndex = true;
            _connectionString = connectionString;
            // Must run before any Mapper.Map call in this class, because those calls depend on the
            // mappings it sets up.
            MapperHelper.MapInit();
        }
        public long GetFirstTaskId()
        {
            // Loads every task into memory and takes the first one without an OrderBy, so the
            // result follows the order the query returns. First throws InvalidOperationException
            // when the table is empty.
            using(var db = CreateDBDbContext())
                return db.TaskSqlServers.AsNoTracking().ToList().First().TaskId;
        }
        public long GetLastTaskId()
        {
            using (var db = CreateDBDbContext())
                return db.TaskSqlServers.AsNoTracking().ToList().Last().TaskId;
        }
        public bool AddTask(Task task, out long inertedId)
        {
            using (var db = CreateDBDbContext())
            {
                var runTask = Mapper.Map<TaskSqlServer>(task);
                db.TaskSqlServers.Add(runTask);
                db.SaveChanges();
                // SaveChanges writes the database-generated key back into runTask, so the new id
                // can be read after the save. The method returns true or throws; it never returns
                // false.
                inertedId = runTask.TaskId;
            }
            return true;
        }
        public bool UpdateTask(Task task)
        {
            using (var db = CreateDBDbContext())
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        var runTask = Mapper.Map<TaskSqlServer>(task);
                        // Read with AsNoTracking so that it keeps the stored StartSeconds and
                        // SpanSeconds and does not clash with runTask, which is attached next
                        // under the same key.
                        var oldTask = db.TaskSqlServers.AsNoTracking().FirstOrDefault(t => t.TaskId == task.TaskId);
                        db.TaskSqlServers.Attach(runTask);
                        // Marking the entity Modified makes SaveChanges write every mapped column,
                        // not only the ones that changed.
                        db.Entry(runTask).State = System.Data.Entity.EntityState.Modified;

                        // These schedule entities are tracked, so the SendTime changes in the loop
                        // are saved by the same SaveChanges call.
                        var shedules = db.ReportSheduleSqlServers.Where(rs => (rs.ShiftId == task.TaskId) && ((rs.SendType == 1) || (rs.SendType == 2)));
                        foreach (var reportShedule in shedules)
                        {
                            // The offset of the stored time of day from the old shift is kept and re-applied
                            // on top of the shift's new start, so only the shift part of the send
                            // time moves.
                            var base_ = reportShedule.SendTime.Date;
                            var offset = reportShedule.SendTime.TimeOfDay.TotalSeconds - oldTask.StartSeconds;
                            // The time is measured from the end of the shift. For example, an old
                            // shift with start 28800 and span 28800 ends at 16:00, and a send time
                            // of 17:00 gives offset 32400, which is one hour after the old end. A
                            // new shift with start 32400 and the same span then moves the send
                            // time to 18:00.
                            if (reportShedule.SendType == 2)
                                reportShedule.SendTime = base_.AddSeconds(runTask.StartSeconds + runTask.SpanSeconds.Value).AddSeconds(offset - oldTask.SpanSeconds.Value);
                            // The time is measured from the start of the shift. For example, an
                            // old start of 28800 and a send time of 09:30 give offset 5400. A new
                            // start of 32400 then moves the send time to 10:30.
                            if (reportShedule.SendType == 1)
                                reportShedule.SendTime = base_.AddSeconds(runTask.StartSeconds).AddSeconds(offset);
                        }

                        db.SaveChanges();
                        transaction.Commit();
                    } 
                    catch (System.Exception e)
                    {
                        transaction.Rollback();
                        // Any failure rolls back the task update and the schedule changes together
                        // and is reported as false instead of being thrown.
                        return false;
                    }
                }
            }
            return true;
        }
        public bool RemoveTask(long customerId, long id)
        {
            using (var db = CreateDBDbContext())
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        var delTask = db.TaskSqlServers.Find(new object[] {id});
                        // Returning here skips Commit, so disposing the transaction discards it
                        // and nothing is changed.
                        if (delTask == null)
                            return false;

                        var eventLog = db.EventLogSqlServers.FirstOrDefault(el => el.TaskId == id);
                        // A task that has any event log row is not deleted, and the method returns
                        // false.
                        if (eventLog != null)
                            return false;

                        db.TaskSqlServers.Remove(delTask);
                        db.CustomerToTaskSqlServers.RemoveRange(db.CustomerToTaskSqlServers.Where(cs => (cs.CustomerId == customerId) && (cs.TaskId == id)));
                        db.ScheduleItemSqlServers.RemoveRange(db.ScheduleItemSqlServers.Where(si => si.Shift == id));
                        
                        db.TaskToEventSqlServers.RemoveRange(db.TaskToEventSqlServers.Where(tts => tts.TaskId == id));
                        db.TaskToIdPolicySqlServers.RemoveRange(db.TaskToIdPolicySqlServers.Where(ttip => ttip.TaskId == id));
                        // RemoveRange returns the removed link rows, so the loop below can still
                        // read their UserGroupId values before the save.
                        var tasksToUserGroup = db.TaskToUserGroupSqlServers.RemoveRange(db.TaskToUserGroupSqlServers.Where(ttip => ttip.TaskId == id));
                        foreach (var taskToUserGroup in tasksToUserGroup)
                        {
                            var userGroup = db.UserGroupSqlServers.FirstOrDefault(ug => ug.UserGroupId == taskToUserGroup.UserGroupId);
                            if (userGroup != null)
                            {
                                userGroup.ModifiedDate = DateTime.Now;
                                var gid = userGroup.UserGroupId;
                                // Loads each user along with its link row so that the user's
                                // ModifiedDate can be updated in the same save.
                                foreach (var user in db.UserToUserGroupSqlServers.Include(uug => uug.UserSqlServer).Where(ug => ug.UserGroupId == gid))
                                {
                                    user.UserSqlServer.ModifiedDate = DateTime.Now;
                                }
                            }
                        }

                        #region Add delete log for web site

                        var deleteLog = new DeleteLogSqlServer
                                    {
                                        CustomerId = customerId,
                                        EntityId = delTask.TaskId,
                                        EntityType = (int) EntityTypeEnum.Task,
                                        DeletedDate = DateTime.Now
                                    };
                        db.DeleteLogSqlServers.Add(deleteLog);
                        #endregion

                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch (System.Exception e)
                    {
                        transaction.Rollback();
                        // Unlike UpdateTask, this method rethrows after rolling back, so callers
                        // see false only for a missing task or one that has event log rows.
                        throw;
                    }
                }
            }
            return true;
        }
        public Task GetTask(long id)
        {
            using (var db = CreateDBDbContext())
            {
                var runTask = db.TaskSqlServers.AsNoTracking().AsNoTracking().FirstOrDefault(t => t.TaskId == id);
                if (runTask == null)
                    return null;
                // Returns null when no task has this id.
                return Mapper.Map<Task>(runTask);
            }
        }
        public IList<Task> GetRangeById(int startIndex, int count)
        {
            var result = new List<Task>();
            using (var db = CreateDBDbContext())
            {
                // A negative start is treated as 0, and a negative count means all remaining rows.
                if (startIndex < 0)
                    startIndex = 0;
                if (count < 0)
                    count = Int32.MaxValue;

                // When startIndex is at or beyond the row count, the empty list is returned. For
                // example, with 10 tasks and startIndex 10, nothing is returned.
                if (db.TaskSqlServers.AsNoTracking().Count() > startIndex)
                {
                    var tasks = db.TaskSqlServers.AsNoTracking().OrderBy(bl => bl.TaskId).Skip(startIndex).Take(count);
                    result = Mapper.Map<List<TaskSqlServer>, List<Task>>(tasks.ToList());
                }
                return result;
            }
        }
        public int GetTaskCount()
        {
            using (var db = CreateDBDbContext())
                return db.TaskSqlServers.AsNoTracking().Count();
        }
        public IList<Task> GetTasksForUserGroups(IList<long> userGroupIds)
        {
            var result = new List<Task>();
            using (var db = CreateDBDbContext())
            {
                foreach (var gId in userGroupIds)
                {
                    var taskToUserGroups = db.TaskToUserGroupSqlServers.Include(t => t.TaskSqlServer).Where(t => t.UserGroupId == gId);
                    foreach (var taskToUserGroup in taskToUserGroups)
                    {
                        var task = Mapper.Map<Task>(taskToUserGroup.TaskSqlServer);
                        // Removes duplicates by TaskId, so a task linked to several of the given
                        // groups appears once, at its first position. Contains scans the whole
                        // list each time, so the cost grows with the square of the result size.
                        if (!result.Contains(task, new TaskEqualityComparerByTaskId()))
                        {
                            result.Add(task);
                        }
                    }
                }
            }
            return result;
        }
    }
}
