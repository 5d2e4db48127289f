/*
 * Schedules, schedule items, tasks and event logs are managed here by thin service methods over
 * repositories, and every method catches any exception, logs it through NLogger and returns it as
 * a result object rather than throwing. Put methods use an id of -1 to mean "create" and any other
 * id to mean "update an existing record", and each outcome maps to a ReturnCode. Schedule lookups
 * first read a day roll time and a week start day through GetDayStartTime and GetWeekStartTime;
 * read paths pass "-1" as the customer id. Creating a task also attaches every event returned by
 * the events repository, every id policy name and the owning customer, in that order. The
 * event-log methods turn a day into a time window before handing it to the event logging
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region Public Methods

        #region Schedules

        /// <summary>
        /// Creates a new schedule if Id equals -1.
        /// UpdateSchedule otherwise.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueLong PutSchedule(string customerId, string scheduleId, Schedule entity)
        {
            // On paths that assign no code, such as a non -1 id whose schedule is not found, Code
            // stays as the return value's constructor left it.
            NCheckServiceReturnValueLong retVal = new NCheckServiceReturnValueLong();
            try
            {
                // These customer-specific day and week boundaries are passed to both lookups
                // below, so existence and name checks use the same calendar the repository loads
                // schedules with.
                DateTime dayRollTime = GetDayStartTime(customerId);
                int weekStartDataTimeDayOfWeek = GetWeekStartTime(customerId);
                // A non-numeric scheduleId makes Convert.ToInt64 throw a FormatException, which
                // the catch turns into ReturnValue -1 with Code Error; a null string converts to 0
                // and takes the update branch.
                long id = Convert.ToInt64(scheduleId);
                long custID = Convert.ToInt64(customerId);
                // The customer id from the argument is stamped onto the entity before both the
                // update and the add, replacing whatever CustomerId the caller sent.
                entity.CustomerId = custID;

                // -1 is the create sentinel; every other id is treated as an update of an existing
                // schedule.
                if (id != -1)
                {
                    // The update runs only when the schedule exists; when it does not, no code is
                    // set and ReturnValue echoes the requested id.
                    if (_taskRepository.GetSchedule(id, dayRollTime, weekStartDataTimeDayOfWeek) != null)
                    {
                        bool dataUpdated = false;
                        // The update has three outcomes: a true result gives Ok, a false result
                        // with dataUpdated set gives InUse, and a false result without it gives
                        // Error.
                        if (_taskRepository.UpdateSchedule(entity, out dataUpdated))
                        {
                            retVal.Code = ReturnCode.Ok;
                        }
                        else if (dataUpdated)
                        {
                            retVal.Code = ReturnCode.InUse;
                        }
                        else
                        {
                            retVal.Code = ReturnCode.Error;
                        }
                    }
                }
                else
                {
                    //nessun conflitto
                    if (_taskRepository.GetScheduleByName(entity.ScheduleName, dayRollTime, weekStartDataTimeDayOfWeek) == null)
                    {
                        // This branch runs only when no schedule with the same ScheduleName
                        // exists; on a name clash the else below reports InUse and ReturnValue
                        // stays -1.
                        bool dataUpdated = false;
                        // AddSchedule writes the new id into id. A true result with dataUpdated
                        // set is still reported as InUse. On a false result Code is not assigned
                        // and id holds whatever the repository wrote.
                        if (_taskRepository.AddSchedule(entity, out id, out dataUpdated))
                        {
                            if (dataUpdated)
                            {
                                retVal.Code = ReturnCode.InUse;
                            }
                            else
                            {
                                retVal.Code = ReturnCode.Ok;
                            }
                        }
                    }
                    else
                    {
                        retVal.Code = ReturnCode.InUse;
                    }
                }
                
                // ReturnValue is the new id after a create, the requested id after an update, and
                // -1 after a name clash because id was never replaced.
                retVal.ReturnValue = id;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in PutSchedule");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // -1 is returned on any exception, the same value a name clash leaves in
                // ReturnValue, so callers must also check Code.
                retVal.ReturnValue = -1;
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// The schedule is removed by id alone. Code becomes Ok only when RemoveSchedule reports
        /// true; otherwise it keeps its constructed value.
        /// </summary>
        public NCheckServiceReturnValue DeleteSchedule(string customerId, string scheduleId)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();
            try
            {
                long id = Convert.ToInt64(scheduleId);
                if (_taskRepository.RemoveSchedule(id))
                {
                    retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in DeleteSchedule");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// "-1" is passed in place of a customer id when reading the day and week settings. A
        /// schedule that is not found, which PutSchedule checks for as null, still returns Code Ok.
        /// </summary>
        public NCheckServiceReturnValue<Schedule> GetSchedule(string scheduleId)
        {
            NCheckServiceReturnValue<Schedule> retVal = new NCheckServiceReturnValue<Schedule>();
            try
            {
                long id = Convert.ToInt64(scheduleId);
                DateTime dayRollTime = GetDayStartTime("-1");
                int weekStartDataTimeDayOfWeek = GetWeekStartTime("-1");

                retVal.ReturnValue = _taskRepository.GetSchedule(id, dayRollTime, weekStartDataTimeDayOfWeek);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetSchedule");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// startIndex, count and loadExpired go straight to the repository together with the "-1"
        /// day and week settings.
        /// </summary>
        public NCheckServiceReturnValue<IList<Schedule>> GetScheduleRange(int startIndex, int count, bool loadExpired)
        {
            NCheckServiceReturnValue<IList<Schedule>> retVal = new NCheckServiceReturnValue<IList<Schedule>>();
            try
            {
                DateTime dayRollTime = GetDayStartTime("-1");
                int weekStartDataTimeDayOfWeek = GetWeekStartTime("-1");

                retVal.ReturnValue = _taskRepository.GetScheduleRangeById(startIndex, count, dayRollTime, weekStartDataTimeDayOfWeek, loadExpired);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetScheduleRange");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        #endregion

        #region Schedule Items

        /// <summary>
        /// Schedule items use the same -1 create rule as schedules, but with no name conflict check
        /// and no customer stamping; Code becomes Ok only when the repository call returns true.
        /// </summary>
        public NCheckServiceReturnValueLong PutScheduleItem(string customerId, string scheduleItemId, ScheduleItem entity)
        {
            NCheckServiceReturnValueLong retVal = new NCheckServiceReturnValueLong();
            try
            {
                long id = Convert.ToInt64(scheduleItemId);
                if (id != -1)
                {
                    // When the item is not found, nothing is updated, no code is set and
                    // ReturnValue echoes the requested id.
                    if (_taskRepository.GetScheduleItem(id) != null)
                    {
                        if (_taskRepository.UpdateScheduleItem(entity))
                        {
                            retVal.Code = ReturnCode.Ok;
                        }
                    }
                }
                else
                {
                    // AddScheduleItem writes the new id into id, and that id is returned in
                    // ReturnValue below.
                    if (_taskRepository.AddScheduleItem(entity, out id))
                    {
                        retVal.Code = ReturnCode.Ok;
                    }
                }
                retVal.ReturnValue = id;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in PutScheduleItem");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.ReturnValue = -1;
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// The item is removed by id alone. Code becomes Ok only when RemoveScheduleItem returns
        /// true.
        /// </summary>
        public NCheckServiceReturnValue DeleteScheduleItem(string customerId, string scheduleItemId)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();
            try
            {
                long id = Convert.ToInt64(scheduleItemId);
                if (_taskRepository.RemoveScheduleItem(id))
                {
                    retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in DeleteScheduleItem");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        public NCheckServiceReturnValue<ScheduleItem> GetScheduleItem(string scheduleItemId)
        {
            NCheckServiceReturnValue<ScheduleItem> retVal = new NCheckServiceReturnValue<ScheduleItem>();
            try
            {
                // A non-numeric id throws here, and the catch returns Code Error with no item.
                long id = Convert.ToInt64(scheduleItemId);
                retVal.ReturnValue = _taskRepository.GetScheduleItem(id);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetSchedule");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// All filter values go unchanged to GetScheduleItemsRangeById, which fetches one page of
        /// items.
        /// </summary>
        public NCheckServiceReturnValue<IList<ScheduleItem>> GetScheduleItemsRange(int startIndex, int count, long scheduleId,
                                                                       int cycleNumber, int dayNumber, long userId,
                                                                       long userGrpId, long shiftId)
        {
            NCheckServiceReturnValue<IList<ScheduleItem>> retVal = new NCheckServiceReturnValue<IList<ScheduleItem>>();
            try
            {
                DateTime dayRollTime = GetDayStartTime("-1");
                int weekStartDataTimeDayOfWeek = GetWeekStartTime("-1");

                retVal.ReturnValue = _taskRepository.GetScheduleItemsRangeById(startIndex, count, scheduleId, cycleNumber, dayNumber,
                                                                              userId, userGrpId, shiftId);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetScheduleRange");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// The schedule id is already numeric and goes directly to the repository, which produces
        /// the exportable items.
        /// </summary>
        public NCheckServiceReturnValue<IList<ExportableScheduleItem>> GetExportRosterItems(long scheduleId)
        {
            NCheckServiceReturnValue<IList<ExportableScheduleItem>> retVal = new NCheckServiceReturnValue<IList<ExportableScheduleItem>>();
            try
            {
                DateTime dayRollTime = GetDayStartTime("-1");
                int weekStartDataTimeDayOfWeek = GetWeekStartTime("-1");

                retVal.ReturnValue = _taskRepository.GetExportRosterItems(scheduleId);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetExportRosterItems");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// The schedule and its items go to the repository, and its result is cast to int for the
        /// int return value.
        /// </summary>
        public NCheckServiceReturnValueInt ImportRosterItems(string scheduleName, Schedule schedule, List<ExportableScheduleItem> scheduleItems)
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();
            try
            {
                DateTime dayRollTime = GetDayStartTime("-1");
                int weekStartDataTimeDayOfWeek = GetWeekStartTime("-1");

                retVal.ReturnValue = (int)_taskRepository.ImportRosterItems(schedule, scheduleItems);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in ImportRosterItems");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Tasks follow the -1 create rule. Both branches treat Description as a unique name and
        /// report InUse when another task already uses it.
        /// </summary>
        public NCheckServiceReturnValueLong PutTask(string customerId, string taskId, Task entity)
        {
            NCheckServiceReturnValueLong retVal = new NCheckServiceReturnValueLong();
            try
            {
                long id = Convert.ToInt64(taskId);
                if (id != -1)
                {
                    // An update goes ahead only for an existing task; when none is found, no code
                    // is set and the requested id is echoed.
                    Task task = _taskRepository.GetTask(id);
                    if (task != null)
                    {
                        //se trovo un altro task con la stessa descrizione...
                        Task duplicatedName = _taskRepository.GetTaskByName(entity.Description); 
                        // For example, updating task 5 with a description already held by task 7
                        // gives InUse with no write, while a match on task 5 itself lets the
                        // update run.
                        if (duplicatedName != null && duplicatedName.TaskId != task.TaskId)
                        {
                            retVal.Code = ReturnCode.InUse;
                        }
                        else if (_taskRepository.UpdateTask(entity))
                        {
                            retVal.Code = ReturnCode.Ok;
                        }
                    }
                }
                else
                {
                    //se non ho trovato nessun task con la stessa descrizione creo un nuovo task
                    if (_taskRepository.GetTaskByName(entity.Description) != null)
                    {
                        // -2 separates a create that clashed on name from the -1 that an exception
                        // returns.
                        id = -2;
                        retVal.Code = ReturnCode.InUse;
                    }
                    else if (_taskRepository.AddTask(entity, out id))
                    {
                        //when added, attach all events
                        IList<Event> tmpEvents = _eventsRepository.GetRangeById(-1, -1);
                        // GetRangeById(-1, -1) supplies the events, and each returned EventId is
                        // collected so that all of them are attached to the new task.
                        List<long> evIds = new List<long>();
                        foreach (var v in tmpEvents)
                        {
                            evIds.Add(v.EventId);
                        }
                        // Event attachment, id policy attachment and customer linking run in
                        // sequence, and Ok is set only when all three return true. When a step
                        // fails, the task already exists and its id is still returned, but Code is
                        // not set to Ok and this method does not undo earlier steps.
                        if (_taskRepository.AttachEvents(id, evIds))
                        {

                            // Distinct keeps each policy name once.
                            List<string> IdTypes = _idRepository.GetIdPolicies().Select(x => x.Name).Distinct().ToList();

                            // Policy names, not numeric ids, are attached to the task.
                            if (_taskRepository.AttachIdPolicies(id, IdTypes))
                            {
                                // customerId is parsed only at this point, so a non-numeric value
                                // throws after the task has been added and attached, which ends in
                                // the catch with ReturnValue -1.
                                if (_customerRepository.AttachTasks(Convert.ToInt64(customerId), new[] { id }))
                                {
                                    retVal.Code = ReturnCode.Ok;
                                }
                            }
                        }
                    }
                }
                // On a create, ReturnValue is the new id, or -2 on a name clash. On an update, it
                // is the requested id.
                retVal.ReturnValue = id;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in PutTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.ReturnValue = -1;
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }


        /// <summary>
        /// Removal is scoped by both customer id and task id, and Code becomes Ok only when
        /// RemoveTask reports true.
        /// </summary>
        public NCheckServiceReturnValue DeleteTask(string customerId, string taskId)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();
            try
            {
                long id = Convert.ToInt64(taskId);
                long custID = Convert.ToInt64(customerId);
                if (_taskRepository.RemoveTask(custID, id))
                {
                    retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in DeleteTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        public NCheckServiceReturnValue<Task> GetTask(string taskId)
        {
            NCheckServiceReturnValue<Task> retVal = new NCheckServiceReturnValue<Task>();
            try
            {
                long id = Convert.ToInt64(taskId);
                // Code Ok is set even when the repository finds no task for the id.
                retVal.ReturnValue = _taskRepository.GetTask(id);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        public NCheckServiceReturnValue<Task> GetTaskByName(string name)
        {
            NCheckServiceReturnValue<Task> retVal = new NCheckServiceReturnValue<Task>();
            try
            {
                // The name is matched against the Description used for the uniqueness checks in
                // PutTask.
                retVal.ReturnValue = _taskRepository.GetTaskByName(name);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        public NCheckServiceReturnValue<IList<Task>> GetTaskRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<Task>> retVal = new NCheckServiceReturnValue<IList<Task>>();
            try
            {
                // startIndex and count go directly to the task repository's paged lookup.
                retVal.ReturnValue = _taskRepository.GetRangeById(startIndex, count);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        public NCheckServiceReturnValueInt TaskCount()
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();
            try
            {
                // The task count comes straight from the repository.
                retVal.ReturnValue = _taskRepository.GetTaskCount();
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in GetTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }
        #endregion
        #region EventLogging
        /// <summary>
        /// In the catch, ReturnValue is set to false and Code is not assigned, so callers learn of
        /// the exception through ReturnValue.
        /// </summary>
        public NCheckServiceReturnValueBool ReArrangeTaskStartTime(DateTime startTime, long taskStartSeconds, string taskId)
        {
            NCheckServiceReturnValueBool retVal = new NCheckServiceReturnValueBool();
            try
            {
                // taskId is converted inside the call, so a non-numeric id throws and ends with
                // ReturnValue false.
                retVal.ReturnValue = _eventLoggingRepository.ReArrangeTaskStartTime(startTime, taskStartSeconds, Convert.ToInt64(taskId));
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in ReEvaluateTask");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.ReturnValue = false;
            }
            return retVal;
        }


        /// <summary>
        /// The customer's day roll time and the given day are turned into a start and end time, and
        /// the repository re-evaluates that customer's events within that window.
        /// </summary>
        public NCheckServiceReturnValueBool ReEvaluateDay(string customerId, DateTime day)
        {
            NCheckServiceReturnValueBool retVal = new NCheckServiceReturnValueBool();
            try
            {
                DateTime startTime, endTime;
                DateTime dayRollTime = GetDayStartTime(customerId);
                // day is passed as both the begin and the end of the range, and DateTimeUtil fills
                // startTime and endTime from it and from dayRollTime.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(day, day, dayRollTime, out startTime, out endTime);
                retVal.ReturnValue = _eventLoggingRepository.ReEvaluateDay(Convert.ToInt64(customerId), startTime, endTime);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in ReEvaluateDay");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.ReturnValue = false;
            }
            return retVal;
        }

        /// <summary>
        /// The window is built the same way as in ReEvaluateDay, but the repository call is scoped
        /// to one user as well as the customer.
        /// </summary>
        public NCheckServiceReturnValueBool ReArrangeDay(string customerId, string userId, DateTime day)
        {
            NCheckServiceReturnValueBool retVal = new NCheckServiceReturnValueBool();
            try
            {
                DateTime startTime, endTime;
                DateTime dayRollTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(day, day, dayRollTime, out startTime, out endTime);
                // Both customerId and userId are parsed inside the call, so a non-numeric value
                // throws and the catch returns false.
                retVal.ReturnValue = _eventLoggingRepository.ReArrangeDay(Convert.ToInt64(customerId), Convert.ToInt64(userId), startTime, endTime);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in ReEvaluateDay");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.ReturnValue = false;
            }
            return retVal;
        }
        #endregion


        /// <summary>
        /// ReturnValue is created before the try, so callers always get a TaskEnrollEventData
        /// object, even after an exception.
        /// </summary>
        public NCheckServiceReturnValue<TaskEnrollEventData> UpdateEventLog(EventLog log, bool validate, bool filterDuplicates)
        {
            NCheckServiceReturnValue<TaskEnrollEventData> retVal = new NCheckServiceReturnValue<TaskEnrollEventData>();
            retVal.ReturnValue = new TaskEnrollEventData();
            try
            {
                long id;
                bool taskStarted = false;
                bool isDuplicated = false;
                // The second argument is null. The out parameters report whether the log was
                // inserted, its new id and whether it was found to be a duplicate, while validate
                // and filterDuplicates are passed straight through.
                bool inserted = _eventLoggingRepository.PutEventLog(log
                                                , null
                                                , out taskStarted
                                                , out id
                                                , out isDuplicated
                                                , validate
                                                , filterDuplicates);
                // A duplicate is not inserted, so the DuplicatedEvent status set here is left
                // alone by the branches below.
                if (isDuplicated)
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.DuplicateRecord;
                    retVal.Code = ReturnCode.Ok;
                }

                // When the repository reports both inserted and duplicated, this branch runs after
                // the duplicate branch and its Success status replaces DuplicateRecord.
                if (inserted)
                {
                    retVal.ReturnValue.InsertedId = id;
                    retVal.ReturnValue.UserId = log.UserId;
                    retVal.ReturnValue.UserName = string.Empty; //DEPRECATED FIELD!
                    // Success carries the new id and the user id taken from the incoming log, and
                    // UserName is always left empty.
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                    retVal.Code = ReturnCode.Ok;
                }
                else if (!isDuplicated)
                {
                    // Every other failed insert, whatever the reason, is reported as UnknownUser with
                    // ids -1 and Code NoError. The service call itself is treated as successful.
                    retVal.ReturnValue.InsertedId = -1;
                    retVal.ReturnValue.UserId = -1;
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserNotFound;
                    // This info message is logged for every event that is neither inserted nor a
                    // duplicate, whatever the repository's reason was.
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Evento non inserito - Standby mode && EventPolicy == Auto");
                    retVal.Code = ReturnCode.Ok;
                }
            }
            catch (Exception exc)
            {
                // On an exception, Code is not assigned and ReturnValue stays the empty
                // TaskEnrollEventData created before the try.
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured in UpdateEventLog");
                NLogger.GetLogger(ModuleName.Service).LogException(exc);
            }
            return retVal;
        }
        #endregion
    }
}
