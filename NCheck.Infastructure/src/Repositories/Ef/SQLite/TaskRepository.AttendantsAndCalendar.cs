/*
 * Reads and updates task-related records through Entity Framework, covering task attendants,
 * per-customer custom fields, user online status, event logs, tasks, task-to-group schedules and
 * schedules. Each public method opens its own context from CreateContext, disposes it before
 * returning, and maps entities to Core.Model types with AutoMapper where a model is returned.
 * GetTaskCalenderData is the exception: it loads check-in/check-out rows through
 * CheckInCheckOutQry using connectionStr. It then steps through the calendar one day window at a
 * time, building a status summary for each day. The methods share no state beyond the context
 * factory, the mapper and the connection string.
 */
using System.Collections.Generic;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Linq;
    using AutoMapper;
    using Core.Model;
    using Core.Model.Custom;
    using Interfaces.Repositories;
    using Util;
    using Task = Task;

    public partial class TaskRepository : ITaskRepository
    {


        /// <summary>
        /// Get the UserIds of all users who are delegated the task.
        /// </summary>
        /// <param name="taskId">The identifier.</param>
        /// <returns></returns>
        public IList<long> GetAttendantIdsForTask(long taskId)
        {
            // Accumulates distinct user ids in first-seen order; stays empty when the task has no
            // attendant-group links.
            var result = new List<long>();

            using (var dbContext = CreateContext())
            {
                //Query all TaskToAttendantGroup for the given Task
                foreach (var tmpGrp in dbContext.TaskToAttendantGroups.Where(a => a.TaskId == taskId))
                {//Query all UserGroup for the TaskToAttendantGroup association
                    // Resolves each attendant-group link to its user group, then to that group's
                    // memberships, issuing a query per level for every row of the level above.
                    foreach (var ugTmp in dbContext.UserGroups.Where(a => a.UserGroupId == tmpGrp.UserGroupId))
                    {//Query all UserToUserGoup to get all delegated Users
                        foreach (var user in dbContext.UserToUserGroups.Where(a => a.UserGroupId == ugTmp.UserGroupId))
                        {
                            // A user who belongs to several delegated groups is added once, e.g.
                            // user 5 in groups A and B yields [5].
                            if (!result.Contains(user.UserId))
                                result.Add(user.UserId);    
                        }
                    }
                }
            }

            return result;
        }

        public IList<Core.Model.CustomerToTaskCustom> GetCustomerToTaskCustomFields(long customerId)
        {
            using (var dbContext = CreateContext())
            {
                // ToList materializes the rows inside the using block, so mapping runs before the
                // context is disposed; no matching rows give an empty list.
                return  Mapper.Map<List<CustomerToTaskCustom>, List<NCheck.Core.Model.CustomerToTaskCustom>>(dbContext.CustomerToTaskCustoms.Where(c => c.CustomerId == customerId).ToList());
            }
           
        }

        /// <summary>
        /// The returned list always holds exactly one status entry, even when the user has no event
        /// log.
        /// </summary>
        public IList<UserOnlineStatus> GetUsersOnlineStatus(long customerId,long userId)
        {
            var result = new List<UserOnlineStatus>();

            using (var dbContext = CreateContext())
            {
                // Starts as offline; without a log row UserId and the timestamps keep their
                // default values.
                UserOnlineStatus onlineStatus = new UserOnlineStatus() { Online = false };
                // Takes the latest non-deleted log for this user, with the higher EventLogId
                // winning when two rows share a TimeStamp.
                var result1 = dbContext.EventLogs.Include("Device").Where(s => s.CustomerId == customerId && s.UserId == userId && s.IsDeleted == false).OrderByDescending(d => d.TimeStamp).ThenByDescending(i => i.EventLogId).FirstOrDefault();
                if (result1 != null)
                {
                    // Only an EventId of 1 on that latest row marks the user online; any other
                    // event leaves Online false.
                    if (result1.EventId == 1)
                    {
                        onlineStatus.Online = true;
                    }
                    // A null ModifiedDate is reported as DateTime.MinValue.
                    onlineStatus.LastModifiedDate = result1.ModifiedDate.HasValue ? (DateTime)result1.ModifiedDate : DateTime.MinValue;
                    onlineStatus.LastTimeStamp = result1.TimeStamp;
                    onlineStatus.UserId = userId;
                }
                result.Add(onlineStatus);
            }
            return result;
        }

        /// <summary>
        /// Counts every event log row for the customer and user, deleted rows included, since no
        /// IsDeleted filter is applied.
        /// </summary>
        public int GetTaskInstanceCountForUser(long customerId, long userId)
        {
            using (var dbContext = CreateContext())
            {
                // Grouping by EventLogId gives one group per event log row of the user.
                return dbContext.EventLogs.Where(c => c.CustomerId == customerId && c.UserId == userId).GroupBy(c => c.EventLogId).Select(g => g).Count();
            }
        }

        public bool UpdateEventLogData(long eventLogId,long newEventLogId)
        {
            using (var dbContext = CreateContext())
            {

                // Only the first row with the old id is re-pointed; any further rows carrying that
                // id keep it.
                var result = dbContext.EventLogDatas
                    .FirstOrDefault(a => a.EventLogId == eventLogId);

                if (result != null)
                {
                    result.EventLogId = newEventLogId;

                    dbContext.SaveChanges();
                }

                // Returns true whether or not a row was found and changed.
                return true;
            }
        }

        /// <summary>
        /// Gets the task calender data.
        /// </summary>
        /// <returns></returns>
        private IList<TaskInstanceCalenderDayView> GetTaskCalenderData(long customerId, long userId, long locationId,
            long orgNodeId, long deviceId, long taskId, DateTime calbegin, DateTime calend, DateTime daybegin,
            bool showErrorsOnly)
        {
            var dic = new Dictionary<DateTime, TaskInstanceCalenderDayView>();

            List<CheckInCheckOutHelperView> data = null;
            // In error-only mode the query is limited to a time-of-day range from daybegin's time
            // through the last second of the day, e.g. a daybegin of 06:00 gives starttime 21600.
            if (showErrorsOnly)
            {
                //Only error showing >> overnight
                long starttime = (long) daybegin.TimeOfDay.TotalSeconds;
                long endtime = TaskHelper.SECONDS_IN_DAY - 1;

                data = CheckInCheckOutQry.ExecuteGetErrorEventsForCalender(connectionStr, customerId, userId,
                    locationId,
                    orgNodeId, deviceId, taskId,
                    calbegin, calend, starttime, endtime, -1, -1);
            }
            else
            {
                data = CheckInCheckOutQry.ExecuteSelectForCalender(connectionStr, customerId, userId, locationId,
                    orgNodeId, deviceId, taskId,
                    calbegin, calend, -1, -1);
            }

            DateTime evtBegin = calbegin;
            // The window end comes from TaskHelper.GetInstanceEndTime, so one day window can
            // differ from midnight-to-midnight.
            DateTime evtEnd = TaskHelper.GetInstanceEndTime(evtBegin); //so we will have the timespan of the event

            // One iteration per day from calbegin up to, but not including, calend, so a three-day
            // range yields three day views.
            while (evtBegin < calend)
            {
                DateTime start1 = evtBegin;
                DateTime end1 = evtEnd;

                // An event belongs to a window if it lies fully inside it, its check-in falls
                // inside it, or its check-out falls strictly inside it. An event crossing midnight
                // can therefore count on two days.
                IEnumerable<CheckInCheckOutHelperView> currDayEvts = data.Where(frc =>
                    (frc.CheckInTS >= start1 && frc.CheckOutTS <= end1) ||
                    (frc.CheckInTS >= start1 && frc.CheckInTS <= end1) ||
                    (frc.CheckOutTS > start1 && frc.CheckOutTS < end1));
                TaskInstanceCalenderDayView dayView = null;
                // evtBegin advances a full day each iteration, so each key is new and every day
                // gets its own view.
                if (dic.ContainsKey(evtBegin))
                {
                    dayView = dic[evtBegin];
                }
                else
                {
                    dayView = new TaskInstanceCalenderDayView();
                    dic.Add(evtBegin, dayView);
                }
                dayView.DayBegin = evtBegin;
                dayView.TotalTaskOccurences++;
                dayView.TaskId = taskId;

                bool addedCompleted = false;
                var tmpStatus = new Dictionary<TaskInstanceStatus, TaskInstanceStatus>();
                foreach (CheckInCheckOutHelperView evt in currDayEvts)
                {
                    addedCompleted = true;
                    TaskInstanceStatus status = TaskInstanceStatus.Valid;
                    // A missing or MinValue check-in takes precedence over a missing check-out; an
                    // event with both timestamps stays Valid.
                    if (evt.CheckInTS == null || evt.CheckInTS == DateTime.MinValue)
                        status = TaskInstanceStatus.DoesNotStartFromFirst;
                    else if (evt.CheckOutTS == null || evt.CheckOutTS == DateTime.MinValue)
                        status = TaskInstanceStatus.SequenceNotFinished;
                    // tmpStatus keeps each faulty status once per day, however many events share
                    // it.
                    if (status != TaskInstanceStatus.Valid) //completed has not be added with completd
                        if (!tmpStatus.ContainsKey(status))
                            tmpStatus.Add(status, status);
                }

                // Valid is recorded only when the day had at least one event and none of them was
                // faulty; days without events keep an empty StatusList.
                if (tmpStatus.Count == 0 && addedCompleted && dayView.StatusList.Count == 0)
                {
                    dayView.StatusList.Add(TaskInstanceStatus.Valid);
                }
                foreach (var pair in tmpStatus)
                {
                    // Any faulty status removes a previously recorded Valid, so Valid never
                    // coexists with error statuses.
                    if (dayView.StatusList.Contains(TaskInstanceStatus.Valid))
                    {
                        dayView.StatusList.Clear(); //we will clear the completed since we have missing status
                    }
                    if (!dayView.StatusList.Contains(pair.Value))
                        dayView.StatusList.Add(pair.Value);
                }
                // Both bounds shift together, keeping the window length from GetInstanceEndTime.
                evtBegin = evtBegin.AddDays(1);
                evtEnd = evtEnd.AddDays(1);
            }

            return dic.Values.ToList();
        }

        /// <summary>
        /// Gets the Task By name.
        /// </summary>
        /// <param name="description">The Task.</param>
        /// <returns></returns>
        public Core.Model.Task GetTaskByName(string description)
        {
            using (var dbContext = CreateContext())
            {
                // Matches on Description and returns the first hit; null when no task has that
                // description.
                var result = dbContext.Tasks
                    .FirstOrDefault(c => c.Description == description);

                if (result != null)
                {
                    return Mapper.Map<Core.Model.Task>(result);
                }
            }
            return null;
        }

        /// <summary>
        /// Attach or update a TaskToUserGroup
        /// </summary>
        /// <param name="taskName">The task</param>
        /// <param name="userGroup">The usergroup</param>
        /// <param name="sheduleString">The schedule name</param>
        /// <returns></returns>
        public bool AttachUserGroupsByName(string taskName,string userGroup, string sheduleString)
        {
            using (var dbContext = CreateContext())
            {
                var task = dbContext.Tasks
                                    .FirstOrDefault(c => c.Description == taskName);

                if (task != null)
                {
                    var group = dbContext.UserGroups
                                        .FirstOrDefault(c => c.Name == userGroup);

                    if (group != null)
                    {
                        // An existing link only has its schedule string replaced, while a new link
                        // is created with SheduleFlag 0.
                        var tToGrp = dbContext.TaskToUserGroups.FirstOrDefault(c => c.TaskId == task.TaskId && c.UserGroupId == group.UserGroupId);
                        if (tToGrp == null)
                        {

                            dbContext.TaskToUserGroups.Add(
                                new TaskToUserGroup() { TaskId = task.TaskId, UserGroupId = group.UserGroupId, SheduleString = sheduleString, SheduleFlag = 0 });
                        }
                        else tToGrp.SheduleString = sheduleString; 

                        // Changes are saved only when both the task and the group were found.
                        dbContext.SaveChanges();
                    }
                }
                
               
            }
            // Returns true even when the task or group name matched nothing.
            return true;
        }


      
        /// <summary>
        /// Gets the Schedule.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Core.Model.Schedule GetSchedule(long id, DateTime dayBegin, int weekStart)
        {
            using (var dbContext = CreateContext())
            {
                // The schedule is read without change tracking; a missing ScheduleId yields null.
                var result = dbContext.Schedules.AsNoTracking()
                    .FirstOrDefault(c => c.ScheduleId == id);

                if (result != null)
                {
                    return Mapper.Map<NCheck.Core.Model.Schedule>(result);
                }
            }
            return null;
        }




    }
}
