/*
 * Reads and writes task, schedule, user-group link and event-log rows through Entity Framework,
 * and builds a per-day calendar view of a task from check-in/check-out rows. Each public method
 * opens its own context with CreateDBDbContext and disposes it before returning, so no tracked
 * entities carry over between calls. The calendar builder fetches all rows for the range in one
 * query, then walks day by day from startDate, picks the rows that fall in each day's window and
 * reduces their check-in/check-out state to a list of statuses per day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;
using AutoMapper;

using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    #region Task Repositry

    public partial class TaskRepositorySqlServer : ITaskRepository
    {

        #region  server
        /// <summary>
        /// Moves the first event-log data row with the old id to the new id; returns true even when
        /// no row matched and nothing was saved.
        /// </summary>
        public bool UpdateEventLogData(long eventLogId, long newEventLogId)
        {
            using (var db = CreateDBDbContext())
            {
                var oldItem = db.EventLogDataSqlServers.FirstOrDefault(l => l.EventLogId==eventLogId);
                if (oldItem != null)
                {
                    oldItem.EventLogId = newEventLogId;
                    db.SaveChanges();
                }
            }
            return true;

        }

        /// <summary>
        /// Returns one day view per day from startDate up to, but not including, endDate; an empty
        /// range (startDate &gt;= endDate) yields an empty list.
        /// </summary>
        private IList<TaskInstanceCalenderDayView> GetCalendarForTask(long employeeId, long locationId, long operationId, long projectId, long workPositionId, long taskId,  DateTime startDate, DateTime endDate, DateTime dayBegin, bool isErrorCaledar)
        {

            var byDayDict = new Dictionary<DateTime, TaskInstanceCalenderDayView>();

            List<CheckInCheckOutHelperView> tiCicols = null;
            if (isErrorCaledar)
            {
                // Error mode limits the query to a time-of-day window: seconds since midnight of
                // dayBegin up to the last second of the day, e.g. a dayBegin of 06:30 gives 23400
                // to 86399.
                long startTime = (long)(dayBegin.TimeOfDay.TotalSeconds);
                long endTime = 86399;                                    // 60*60*24 -1= 86399
                tiCicols = CheckInCheckOutQrySqlServer.ExecuteGetErrorEventsForCalender(_connectionString, employeeId, locationId, operationId, projectId, workPositionId, taskId, startDate, endDate, startTime, endTime, -1, -1);

            }
            else
            {
                tiCicols = CheckInCheckOutQrySqlServer.ExecuteSelectForCalender(_connectionString, employeeId, locationId, operationId, projectId, workPositionId, taskId, startDate, endDate, -1, -1);

            }


            DateTime start1 = startDate;
            // The window end comes from TaskHelper and is moved forward one day together with
            // start1 on each pass.
            DateTime end1 = TaskHelper.GetInstanceEndTime(start1);

            while (start1 < endDate)
            {

                // A row belongs to this day if its task start lies in [start1, end1]; in error
                // mode it also counts if its check-in or check-out time does. Both bounds are
                // inclusive.
                var tiCicList1 = tiCicols.Where(i => (isErrorCaledar && ((start1 <= i.TaskStartSeconds && i.TaskStartSeconds <= end1) || (i.CheckInTS != null && start1<= i.CheckInTS && i.CheckInTS <= end1) || (i.CheckOutTS != null && start1<= i.CheckOutTS && i.CheckOutTS <= end1))) || (i.TaskStartSeconds >= start1 && i.TaskStartSeconds <= end1));


                TaskInstanceCalenderDayView ti = null;
                // start1 grows by a day each pass, so each key is new here and the lookup only
                // guards against a repeated day.
                if (byDayDict.ContainsKey(start1))
                {
                    ti = byDayDict[start1];
                }
                else
                {
                    ti = new TaskInstanceCalenderDayView();
                    byDayDict.Add(start1, ti);
                }

                ti.DayBegin = start1;
                // Counted once per day walked, not once per matching row.
                ti.TotalTaskOccurences++;
                ti.TaskId = taskId;

                // Used as a set: holds each distinct error status found among this day's rows.
                var mMap = new Dictionary<TaskInstanceStatus, TaskInstanceStatus>();
                bool areAnyTaskIns = false;
                foreach (CheckInCheckOutHelperView tiCic in tiCicList1)
                {
                    areAnyTaskIns = true;
                    var currStatus = TaskInstanceStatus.NotValidated;


                    // A missing check-in (null or MinValue) wins over a missing check-out; a row
                    // with both times is NotValidated and is not recorded as an error.
                    if (tiCic.CheckInTS == null || tiCic.CheckInTS == DateTime.MinValue)
                        currStatus = TaskInstanceStatus.DoesNotStartFromFirst;
                    else if (tiCic.CheckOutTS == null || tiCic.CheckOutTS == DateTime.MinValue)
                        currStatus = TaskInstanceStatus.SequenceNotFinished;
                    else
                        currStatus = TaskInstanceStatus.NotValidated;

                    if (currStatus != TaskInstanceStatus.NotValidated)
                    {
                        if (!mMap.ContainsKey(currStatus))
                            mMap.Add(currStatus, currStatus);
                    }
                }


                // NotValidated is the placeholder only when the day has rows, none of them is an
                // error, and the list is still empty.
                if (mMap.Count == 0 && areAnyTaskIns && ti.StatusList.Count == 0)
                    ti.StatusList.Add(TaskInstanceStatus.NotValidated);

                foreach (var kv in mMap)
                {
                    // Any error status replaces the NotValidated placeholder, so a day never lists
                    // both.
                    if (ti.StatusList.Contains(TaskInstanceStatus.NotValidated))
                        ti.StatusList.Clear();

                    if (!ti.StatusList.Contains(kv.Value))
                        ti.StatusList.Add(kv.Value);

                }


                start1 = start1.AddDays(1);
                end1 = end1.AddDays(1);


            }

            return byDayDict.Values.ToList();
        }





        /// <summary>
        /// Exact match on description; the first hit is mapped with AutoMapper, and null is
        /// returned when no task matches.
        /// </summary>
        public Task GetTaskByName(string description)
        {
            using (var db = CreateDBDbContext())
            {
                var ss = db.TaskSqlServers.Where(t => t.Description == description).FirstOrDefault();
                if (ss != null)
                    return Mapper.Map<Task>(ss);

            }
            return null;
        }

        /// <summary>
        /// Upserts the link between a task and a user group found by name: a new link starts with
        /// SheduleFlag 0, an existing one only gets its schedule string replaced. Returns true even
        /// if the task or group is not found.
        /// </summary>
        public bool AttachUserGroupsByName(String taskName, string userGroup, string sheduleString)
        {
            using (var db = CreateDBDbContext())
            {
                var fil = new { task = db.TaskSqlServers.Where(t => t.Description == taskName).FirstOrDefault() };
                if (fil.task != null)
                {
                    var grp = new { grp = db.UserGroupSqlServers.Where(u => u.Name == userGroup).FirstOrDefault() };
                    if (grp.grp != null)
                    {

                        var tu = db.TaskToUserGroupSqlServers.Where(t => t.TaskId == fil.task.TaskId && t.UserGroupId == grp.grp.UserGroupId).FirstOrDefault();
                        if (tu == null)
                        {
                            db.TaskToUserGroupSqlServers.Add(new TaskToUserGroupSqlServer { TaskId = fil.task.TaskId, UserGroupId = grp.grp.UserGroupId, SheduleString = sheduleString, SheduleFlag = 0 });

                        }
                        else
                        {
                            tu.SheduleString = sheduleString;
                        }
                        db.SaveChanges();
                    }
                }
            }
            return true;
        }



        public Schedule GetSchedule(long id, DateTime dayBegin, int weekStart)
        {
            using (var db = CreateDBDbContext())
            {
                // Read-only query; the untracked entity is only mapped and never saved.
                var dd = db.ScheduleSqlServers.AsNoTracking().Where(f => f.ScheduleId == id).FirstOrDefault();
                if (dd != null)
                {

                    return Mapper.Map<Schedule>(dd);

                }
            }
            return null;
        }


        /// <summary>
        /// Names must be unique per customer; a same-name row with the same ScheduleId is the
        /// schedule itself and does not count as a duplicate.
        /// </summary>
        public bool UpdateSchedule(Schedule entity, out bool duplicateName)
        {



            using (var db = CreateDBDbContext())
            {
                duplicateName = false;

                var ss = db.ScheduleSqlServers.Where(f => f.CustomerId == entity.CustomerId && f.ScheduleName == entity.ScheduleName).FirstOrDefault();
                if (ss != null && ss.ScheduleId != entity.ScheduleId)
                {
                    duplicateName = true;
                    return false;
                }


                // Loads the row by customer and id; only name, end date, repetition and type are
                // copied from the entity.
                ss = db.ScheduleSqlServers.Where(f => f.CustomerId == entity.CustomerId && f.ScheduleId == entity.ScheduleId).FirstOrDefault();
                ss.ScheduleName = entity.ScheduleName;
                ss.EndDate = entity.EndDate;
                ss.Repetition = entity.Repeatition;
                ss.ScheduleType = (int)entity.ScheduleType;
                // Marking the entry Modified makes SaveChanges write every column of the row, not
                // just the four changed ones.
                db.Entry(ss).State = System.Data.Entity.EntityState.Modified;

                db.SaveChanges();
                return true;
            }

        }

        public Schedule GetScheduleByName(string scheduleName,DateTime dayBegin, int weekStart)
        {
            using (var db = CreateDBDbContext())
            {
                // Unlike add and update, the name lookup has no customer filter, so the first
                // schedule with this name under any customer is returned.
                var dd = db.ScheduleSqlServers.Where(f => f.ScheduleName == scheduleName).FirstOrDefault();
                if (dd != null)
                {
                    return Mapper.Map<Schedule>(dd);
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects a name the customer already uses, setting duplicateName and leaving the id at
        /// -1.
        /// </summary>
        public bool AddSchedule(Schedule entity, out long inertedId, out bool duplicateName)
        {

            using (var db = CreateDBDbContext())
            {
                duplicateName = false;
                inertedId = -1;
                var ss = db.ScheduleSqlServers.Where(f => f.CustomerId == entity.CustomerId && f.ScheduleName == entity.ScheduleName).FirstOrDefault();
                if (ss != null)
                {
                    duplicateName = true;
                    return false;
                }
                ScheduleSqlServer ssNew = Mapper.Map<ScheduleSqlServer>(entity);
                db.ScheduleSqlServers.Add(ssNew);
                db.SaveChanges();
                // The new key is read back from the entity after SaveChanges has written the row.
                inertedId = ssNew.ScheduleId;
            }
            return true;

        }
        #endregion


    }
    #endregion
}
