/*
 * Implements the SQLite-backed task and schedule data access. Each public method opens its own
 * SqlLiteContext, runs its queries or writes, and disposes the context before returning, so no
 * tracked state carries over between calls. Tasks are tied to devices, attendant groups, events,
 * customers and policies through link tables, which AddTaskAttendant fills and DeleteTask partly
 * clears. Methods that return KeyValuePair lists first project to anonymous types and materialize
 * with ToList, because LINQ to Entities cannot call the KeyValuePair constructor inside a query.
 * The schedule methods manage Schedule rows, the ScheduleItem rows that point to them through
 * ScheduleId, and ExportScheduleItem rows for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Enum;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System.Data.Entity;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// Looks up the first task whose UserGroupId equals the argument. If there is none, it
        /// returns the UserGroup with that id as a one-item list. Otherwise it returns every group
        /// linked to that task through TaskToAttendantGroup. An empty list comes back when neither
        /// a task nor a group matches.
        /// </summary>
        public IList<UserGroup> GetUserGroups(long userGroupId)
        {
            using (var context = new SqlLiteContext())
            {
                var task = context.Task.FirstOrDefault(x => x.UserGroupId == userGroupId);
                if (task == null)
                {
                    var ugTmp = context.UserGroup.FirstOrDefault(x => x.userGroupId == userGroupId);
                    if (ugTmp != null)
                        return new List<UserGroup> { ugTmp };
                }
                else
                {
                    // Selecting the UserGroup navigation makes EF join the group table, so each
                    // link row yields its group entity.
                    var ugTmp = context.TaskToAttendantGroup.Where(x => x.TaskId == task.TaskId).Select(x => x.UserGroup).ToList();
                    if (ugTmp != null)
                        return ugTmp;
                }
                return new List<UserGroup>();
            }
        }

        /// <summary>
        /// Returns true only when three checks pass: a task linked to the customer has a
        /// TaskActivity, some Attendant row has userId, and that task has a TaskToAttendantGroup
        /// link to userGroupId. Only the first task id the query finds is tested. A group linked to
        /// another of the customer's tasks therefore gives false. The attendant check is not tied
        /// to the task or the group.
        /// </summary>
        public bool IsUserGroupAttendant(long customerId, long userId, long userGroupId)
        {
            using (var context = new SqlLiteContext())
            {
                // Selects the TaskId, which is then matched against TaskToAttendantGroup.TaskId
                // below.
                var task = (from a in context.TaskActivity
                            from c in context.CustomerToTask
                            where a.TaskId == c.TaskId && c.CustomerId == customerId
                            select a.TaskId).FirstOrDefault();
                if (task != null)
                {
                    var att = context.Attendant.FirstOrDefault(x => x.UserId == userId);
                    if (att != null)
                    {
                        var tmpGrp = context.TaskToAttendantGroup.FirstOrDefault(x => x.UserGroupId == userGroupId && x.TaskId == task);
                        if (tmpGrp != null)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the CustomerId of every CustomerToTask row whose TaskId equals the argument, one
        /// entry per row.
        /// </summary>
        public IList<long> GetTaskByCustomerId(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.CustomerToTask.Where(x => x.TaskId == taskId).Select(x => x.CustomerId).ToList();
            }
        }

        /// <summary>
        /// Returns the TaskId of every CustomerToTask row whose CustomerId equals the argument, one
        /// entry per row.
        /// </summary>
        public IList<long> GetCustomerByTaskId(long customerId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.CustomerToTask.Where(x => x.CustomerId == customerId).Select(x => x.TaskId).ToList();
            }
        }

        /// <summary>
        /// Adds the task attendants.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="devId">The dev identifier.</param>
        /// <param name="xml">The XML.</param>
        public void AddTaskAttendant(long taskId, long devId, string xml)
        {
            using (var context = new SqlLiteContext())
            {
                // XDocument.Parse throws on malformed XML before anything is added, so unparseable
                // input writes no rows. The same parsed document is then mapped into four
                // contracts.
                var xm = XDocument.Parse(xml);
                var counterDevToTasks =
                    XmlDoc2ObjectDocExtension<NCheck.Core.Model.CounterDeviceToTaskContract>.ConvertFrom(xm);
                var siteDevToTasks =
                    XmlDoc2ObjectDocExtension<NCheck.Core.Model.SiteDeviceToTaskContract>.ConvertFrom(xm);
                var userGroupContract =
                    XmlDoc2ObjectDocExtension<NCheck.Core.Model.UserGroupContract>.ConvertFrom(xm);
                var eventContract =
                    XmlDoc2ObjectDocExtension<EventContract>.ConvertFrom(xm);

                // The device passed as devId is linked first and saved on its own. Each
                // SaveChanges below commits separately, so an exception in a later step leaves the
                // rows of earlier steps in the database.
                context.TaskToDevice.Add(new TaskToDevice
                {
                    TaskId = taskId,
                    DeviceId = devId
                });
                context.SaveChanges();

                // Adds one TaskToAttendantGroup link per user group in the XML and saves them
                // together after the loop.
                foreach (var att in userGroupContract.UserGroup)
                {
                    context.TaskToAttendantGroup.Add(new TaskToAttendantGroup
                    {
                        TaskId = taskId,
                        UserGroupId = att.UserGroupId
                    });
                }
                context.SaveChanges();

                // The event list is optional. A missing contract or a null list skips this step.
                if (eventContract != null && eventContract.Event != null)
                {
                    foreach (var evt in eventContract.Event)
                    {
                        context.TaskToEvent.Add(new TaskToEvent { TaskId = taskId, EventId = evt.EventId });
                    }
                    context.SaveChanges();
                }

                // Counter devices are linked one at a time, with a save after each row.
                foreach (var att in counterDevToTasks.Devices)
                {
                    context.TaskToDevice.Add(new TaskToDevice
                    {
                        DeviceId = att.DeviceId,
                        TaskId = taskId
                    });
                    context.SaveChanges();
                }

                // Both indexes start at 1. rIndex counts site devices, and aIndex restarts at 1
                // for each device. For example, two devices with two and three attendants give
                // (1,1), (1,2), (2,1), (2,2), (2,3).
                int rIndex = 1;
                foreach (var att in siteDevToTasks.Devices)
                {
                    int aIndex = 1;
                    foreach (var dev in att.Attandants)
                    {
                        // A missing CustomerId is stored as 0. All activity rows are saved by the
                        // single SaveChanges after both loops.
                        context.TaskActivity.Add(new Core.Model.TaskActivity
                        {
                            DeviceId = att.DeviceId,
                            TaskId = taskId,
                            AttendantId = dev.AttendantId,
                            CustomerId = dev.CustomerId.HasValue ? dev.CustomerId.Value : 0,
                            EnrollmentIndex = dev.EnrollmentIndex,
                            ScenarioIndex = dev.ScenarioIndex,
                            RecordRowIndex = rIndex,
                            ReceordAttandantIndex = aIndex
                        });
                        aIndex++;
                    }
                    rIndex++;
                }
                context.SaveChanges();
            }

        }

        /// <summary>
        /// Joins the task's TaskToDevice rows to Device and to every TaskActivity on the same
        /// device, giving one pair per matching activity. The key is the activity's TaskId and the
        /// value is the device's DefaultUserGroupId. Activities are matched by device only, so keys
        /// can be ids of other tasks and pairs can repeat.
        /// </summary>
        public IList<KeyValuePair<long, long>> GetTaskAttendant(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                return (
                    from taskToDevice in context.TaskToDevice
                    from device in context.Device
                    from taskActivity in context.TaskActivity
                    where taskToDevice.TaskId == taskId && device.DeviceId == taskToDevice.DeviceId &&
                          taskActivity.DeviceId == device.DeviceId
                    select
                        new
                        {
                            Task = taskActivity.TaskId,
                            UserGroup = device.DefaultUserGroupId
                        }).ToList().Select(x => new KeyValuePair<long, long>(x.Task, x.UserGroup)).ToList();
            }
        }

        /// <summary>
        /// Returns the EventId of each TaskToEvent link whose task has the given id.
        /// </summary>
        public IList<long> GetEventsByTaskId(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.TaskToEvent.Where(x => x.Task.TaskId == taskId).Select(x => x.EventId).ToList();
            }
        }

        /// <summary>
        /// Returns the TaskId of each TaskToEvent link whose event has the given id.
        /// </summary>
        public IList<long> GetTaskByEventId(long eventId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.TaskToEvent.Where(x => x.Event.EventId == eventId).Select(x => x.TaskId).ToList();
            }
        }

        /// <summary>
        /// Adds a link row with only TaskToEventId set. TaskId and EventId keep the long default of
        /// 0.
        /// </summary>
        public void AddTaskToEvent(long taskToEventId)
        {
            using (var context = new SqlLiteContext())
            {
                context.TaskToEvent.Add(new TaskToEvent { TaskToEventId = taskToEventId });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns ids of tasks whose IdPolicy equals the ImageCompatibility enum value compared as
        /// an int. Tasks with a null IdPolicy never match.
        /// </summary>
        public IList<long> GetSimilarityDegreeTasks()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Task.Where(x => x.IdPolicy == (int)TaskIdPolicy.ImageCompatibility).Select(x=>x.TaskId).ToList();
            }
        }

        /// <summary>
        /// Same filter as above, using the ScheduledIdentification value.
        /// </summary>
        public IList<long> GetScheduleTasks()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Task.Where(x => x.IdPolicy == (int)TaskIdPolicy.ScheduledIdentification).Select(x => x.TaskId).ToList();
            }
        }

        /// <summary>
        /// Creates an ExtendedData row for the ExtendedDataName whose NameId is 3, then points the
        /// task's ExtendedDataId at it. First throws InvalidOperationException when no task has
        /// taskId. When no such name exists, nothing is written.
        /// </summary>
        public void UpdateExtendedData(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                var em = context.Task.First(x => x.TaskId == taskId);

                var name = context.ExtendedDataName.FirstOrDefault(x => x.NameId == 3);
                if (name != null)
                {
                    var data = new ExtendedData { ExtendedDataNameId = name.ExtendedDataNameId };
                    context.ExtendedData.Add(data);
                    // The new row is saved first so its generated key is available here.
                    context.SaveChanges();
                    em.ExtendedDataId = data.ExtendedDataId;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Inserts the task and returns the TaskId read from the entity after SaveChanges, which is
        /// where EF writes the store-generated key back.
        /// </summary>
        public long AddTask(Task task)
        {
            using (var context = new SqlLiteContext())
            {
                context.Task.Add(task);
                context.SaveChanges();
                return task.TaskId;
            }
        }

        /// <summary>
        /// A null taskId is stored as 0. TaskToIdPolicyId is taken from the caller, not generated
        /// here.
        /// </summary>
        public void AddTaskIdPolicy(long? taskId, string idPolicyName, long taskIdPolicyId)
        {
            using (var context = new SqlLiteContext())
            {
                context.TaskToIdPolicy.Add(new TaskToIdPolicy { IdPolicyName = idPolicyName, TaskId = taskId ?? 0, TaskToIdPolicyId = taskIdPolicyId });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Removes the task's TaskToDevice links, then its TaskToEvent links, each group in its own
        /// save, and finally the task itself. Other rows naming the task, such as
        /// TaskToAttendantGroup, TaskActivity or CustomerToTask rows, are not removed by this
        /// method. An unknown taskId does nothing.
        /// </summary>
        public void DeleteTask(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                var task = context.Task.Where(x => x.TaskId == taskId).FirstOrDefault();
                if (task != null)
                {
                    var taskToDevices = context.TaskToDevice.Where(x => x.TaskId == task.TaskId).ToList();
                    if (taskToDevices != null)
                    {
                        foreach (var taskToDevice in taskToDevices)
                        {
                            context.TaskToDevice.Remove(taskToDevice);
                        }
                        context.SaveChanges();
                    }

                    var evnt = context.TaskToEvent.Where(x => x.TaskId == task.TaskId).ToList();
                    if (evnt != null)
                    {
                        foreach (var g in evnt)
                        {
                            context.TaskToEvent.Remove(g);
                        }
                        context.SaveChanges();
                    }

                    // The task is removed last, after its device and event links are already saved
                    // as deleted.
                    context.Task.Remove(task);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns one (TaskId, UserGroupId) pair per TaskToAttendantGroup link of the task, so
        /// every key equals taskId.
        /// </summary>
        public IList<KeyValuePair<long, long>> GetGroups(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.TaskToAttendantGroup.Where(x => x.TaskId == taskId).Select(x => new { Task = x.TaskId, UserGroup = x.UserGroupId }).ToList().Select(x => new KeyValuePair<long, long>(x.Task, x.UserGroup)).ToList();
            }
        }

        /// <summary>
        /// Lists every task's name with its Active flag.
        /// </summary>
        public IList<KeyValuePair<string, bool>> GetTaskNames()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Task.Select(x => new { x.TaskName, x.Active }).ToList().Select(x => new KeyValuePair<string, bool>(x.TaskName, x.Active)).ToList();
            }
        }

        /// <summary>
        /// Changes only the first task found with the given name. An unknown name does nothing.
        /// </summary>
        public void SetTaskState(string taskName, bool isActive)
        {
            using (var context = new SqlLiteContext())
            {
                var task = context.Task.Where(x => x.TaskName == taskName).FirstOrDefault();
                if (task != null)
                {
                    task.Active = isActive;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Copies the editable fields onto the stored task matched by TaskId. An unknown id does
        /// nothing. Fields not assigned here, such as TaskName, Active, DecisionThreshold or
        /// ExtendedDataId, keep their stored values.
        /// </summary>
        public void UpdateTask(Task task)
        {
            using (var context = new SqlLiteContext())
            {
                var tsk = context.Task.FirstOrDefault(x => x.TaskId == task.TaskId);
                if (tsk != null)
                {
                    tsk.ActivityThreshold = task.ActivityThreshold;
                    tsk.Description = task.Description;
                    tsk.IdPolicy = task.IdPolicy;
                    tsk.LatenceTime = task.LatenceTime;
                    tsk.Retry = task.Retry;
                    tsk.Telegram = task.Telegram;

                    // UserGroupId is copied only when it is set and above zero. For example, null
                    // or 0 keeps the stored group, while 7 replaces it.
                    if (task.UserGroupId != null && (decimal)task.UserGroupId > 0)
                        tsk.UserGroupId = task.UserGroupId;


                    tsk.ExtendedDataFromDevice = task.ExtendedDataFromDevice;

                    context.SaveChanges();
                }
            }
        }

        public IList<KeyValuePair<string, string>> GetDescriptions()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Task.Select(x => new { x.TaskName, x.Description }).ToList().Select(x => new KeyValuePair<string, string>(x.TaskName, x.Description)).ToList();
            }
        }

        /// <summary>
        /// Builds one row per distinct task id found in TaskToDevice, so tasks without a device
        /// link are not listed. It then filters by active state and sorts. Each row costs several
        /// queries: the attendance and matching counts, the task itself, and each linked device.
        /// </summary>
        public IList<CounterDeviceInfoContract> GetTasks(Sort? sort = null, Direction? direction = null, int? pageIndex = null, int pageSize = 20, ViewFilter viewFilter = ViewFilter.None)
        {
            using (var context = new SqlLiteContext())
            {
                var taskId = context.TaskToDevice.Select(x => x.TaskId).Distinct().ToList();
                var lstCDeviceInfo = new List<CounterDeviceInfoContract>();
                foreach (var taskAc in taskId)
                {
                    var access = context.AttendanceLog.Where(x => x.TaskId == taskAc).Select(x => x.AttendanceLogId).Count();
                    var matches = context.MatchingLog.Count(x => x.TaskId == taskAc);
                    var task = context.Task.Where(x => x.TaskId == taskAc).FirstOrDefault();

                    if (task != null)
                    {
                        var fetures = new List<string>();
                        var taskToDevices = context.TaskToDevice.Where(x => x.TaskId == taskAc).ToList();
                        if (taskToDevices != null)
                        {
                            foreach (var taskToDevice in taskToDevices)
                            {
                                var devices = context.Device.FirstOrDefault(x => x.DeviceId == taskToDevice.DeviceId);
                                if (devices != null)
                                {
                                    // DeviceFilter is a bit mask, and each flag set on a device
                                    // adds that flag's numeric value as a string. For example, a
                                    // device with Extract and Record set adds both. A flag set on
                                    // two linked devices appears twice.
                                    if ((devices.DeviceFilter & (int)DeviceFilter.Extract) == (int)DeviceFilter.Extract)
                                        fetures.Add(((int)DeviceFilter.Extract).ToString());
                                    if ((devices.DeviceFilter & (int)DeviceFilter.Fetch) == (int)DeviceFilter.Fetch)
                                        fetures.Add(((int)DeviceFilter.Fetch).ToString());
                                    if ((devices.DeviceFilter & (int)DeviceFilter.Record) == (int)DeviceFilter.Record)
                                        fetures.Add(((int)DeviceFilter.Record).ToString());
                                    if ((devices.DeviceFilter & (int)DeviceFilter.Update) == (int)DeviceFilter.Update)
                                        fetures.Add(((int)DeviceFilter.Update).ToString());
                                }
                            }
                        }
                        // Recall repeats the matching count. A null IdPolicy shows as
                        // "Identification", a null Telegram as an empty string, and a null
                        // DecisionThreshold as 48. pageCount is the count of all tasks, not of the
                        // rows listed.
                        lstCDeviceInfo.Add(new CounterDeviceInfoContract
                        {
                            Name = task.TaskName,
                            TaskId = taskAc,
                            AccessCount = access,
                            MatchingCount = matches,
                            Recall = matches,
                            IdPolicy = task.IdPolicy != null ? ((TaskIdPolicy)task.IdPolicy).ToString() : "Identification",
                            Functionality = task.Telegram != null ? ((TelegramType)task.Telegram).ToString() : "",
                            FeaturesType = fetures.ToArray(),
                            DecisionThreshold = task.DecisionThreshold ?? 48,
                            IsActive = task.Active,
                            pageCount = context.Task.Count(),
                        });
                    }
                }

                // The filter runs for any value other than None.
                if (viewFilter != ViewFilter.None)
                {
                    // With ShowAllTask set, every row is kept. Any other non-None filter keeps
                    // only active tasks.
                    if (viewFilter.HasFlag(ViewFilter.ShowAllTask))
                        lstCDeviceInfo = lstCDeviceInfo.Where(x => x.IsActive == true || x.IsActive == false).ToList();
                    else
                        lstCDeviceInfo = lstCDeviceInfo.Where(x => x.IsActive).ToList();
                }

                // Sorts by the property whose name equals the Sort value's name, read by
                // reflection. Each Sort member used must therefore name a
                // CounterDeviceInfoContract property, or GetValue is called on null and throws.
                // Only DESC sorts descending; a null direction sorts ascending.
                if (sort != null)
                    lstCDeviceInfo = direction == Direction.DESC
                        ? lstCDeviceInfo.OrderByDescending(x => x.GetType().GetProperty((sort ?? 0).ToString()).GetValue(x, null)).ToList()
                        : lstCDeviceInfo.OrderBy(x => x.GetType().GetProperty((sort ?? 0).ToString()).GetValue(x, null))
                            .ToList();

                return lstCDeviceInfo;
            }
        }

        /// <summary>
        /// Returns the task's Description, or null when no task has taskId.
        /// </summary>
        public string GetTaskStatus(long taskId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.Task.Where(x => x.TaskId == taskId).Select(x => x.Description).FirstOrDefault();
            }
        }


        public void AddScheduleCategory(Core.Model.Schedule entity)
        {
            using (var context = new SqlLiteContext())
            {
                context.Schedule.Add(entity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the schedule's name, or null when no schedule has the id.
        /// </summary>
        public string GetSchedulerCategory(long id)
        {
            using (var context = new SqlLiteContext())
            {
                return context.Schedule.Where(x => x.ScheduleId == id).Select(x => x.ScheduleName).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns true only if a schedule was found and removed. Its ScheduleItem rows are not
        /// touched here.
        /// </summary>
        public bool DeleteSchedulerCategory(long id)
        {
            using (var context = new SqlLiteContext())
            {
                var schedule = context.Schedule.Where(x => x.ScheduleId == id).FirstOrDefault();
                if (schedule != null)
                {
                    context.Schedule.Remove(schedule);
                    context.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Copies name and description onto the stored schedule matched by entity.ScheduleId. An
        /// unknown id does nothing.
        /// </summary>
        public void UpdateScheduleCategory(Core.Model.Schedule entity)
        {
            using (var context = new SqlLiteContext())
            {
                var schedule = context.Schedule.Where(x => x.ScheduleId == entity.ScheduleId).FirstOrDefault();
                if (schedule != null)
                {
                    schedule.ScheduleName = entity.ScheduleName;
                    schedule.Description = entity.Description;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Adds one item per name with cycle 1 and DayNumber equal to index plus one, all in one
        /// save. For example, names {"a", "b"} give days 1 and 2. An empty array adds nothing.
        /// </summary>
        public void AddScheduleCategoryTimes(long scheduleId, string[] names)
        {
            using (var context = new SqlLiteContext())
            {
                for (int i = 0; i < names.Length; i++) 
                    context.ScheduleItem.Add(new ScheduleItem { ScheduleId = scheduleId, CycleNumber = 1, DayNumber = i+1, Description = names[i] });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Stores the item with user, group and shift. CycleNumber is written as 1 whatever
        /// cycleNumber holds.
        /// </summary>
        public void AddScheduleCategoryTimes(long scheduleId, int cycleNumber, int dayNumber, string description, long userId, long userGrpId, long shiftId)
        {
            using (var context = new SqlLiteContext())
            {
                context.ScheduleItem.Add(new ScheduleItem { UserId = userId, UserGroupId = userGrpId, ShiftId = shiftId, ScheduleId = scheduleId, CycleNumber = 1, DayNumber = dayNumber, Description = description });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Creates a schedule when scheduleId is not found and stores the item under the key
        /// generated for the new schedule. The cycle is always 1.
        /// </summary>
        public void IsExistCreate(long scheduleId, int cycleNumber, int dayNumber, string description, long userId, long userGrpId, long shiftId)
        {

            using (var context = new SqlLiteContext())
            {
                // A missing schedule is created and saved first, so its generated ScheduleId
                // exists before the item refers to it. The passed scheduleId then appears only
                // inside the new schedule's name.
                var shdule = context.Schedule.FirstOrDefault(x => x.ScheduleId == scheduleId);
                if (shdule == null)
                {
                    // For example, dayNumber 2 and scheduleId 5 give the description "3 nolu
                    // hafta" and the name "5Vardiya".
                    var created = new Core.Model.Schedule { Description = (dayNumber + 1) + " nolu hafta", ScheduleName = scheduleId + "Vardiya" };
                    context.Schedule.Add(created);
                    context.SaveChanges();
                    context.ScheduleItem.Add(new ScheduleItem { UserId = userId, UserGroupId = userGrpId, ShiftId = shiftId, ScheduleId = created.ScheduleId, CycleNumber = 1, DayNumber = dayNumber, Description = description });
                    context.SaveChanges();
                }
                else
                {
                    context.ScheduleItem.Add(new ScheduleItem { UserId = userId, UserGroupId = userGrpId, ShiftId = shiftId, ScheduleId = scheduleId, CycleNumber = 1, DayNumber = dayNumber, Description = description });
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Groups the schedule's items by DayNumber and keeps the first item of each group, giving
        /// one (DayNumber, Description) pair per distinct day.
        /// </summary>
        public IList<KeyValuePair<long, string>> GetScheduleTimesNames(long scheduleId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.ScheduleItem.Where(x => x.ScheduleId == scheduleId).GroupBy(x => x.DayNumber).Select(x => x.FirstOrDefault()).Select(x => new { DayNumber = x.DayNumber, Description = x.Description }).ToList().Select(x => new KeyValuePair<long, string>(x.DayNumber, x.Description)).ToList();
            }
        }

        /// <summary>
        /// Returns one pair per item of the schedule. Every key is the same scheduleId, so the
        /// pairs differ only by description.
        /// </summary>
        public IList<KeyValuePair<long, string>> GetScheduleTimes(long scheduleId)
        {
            using (var context = new SqlLiteContext())
            {
                return context.ScheduleItem.Where(x => x.ScheduleId == scheduleId).Select(x => new { ScheduleId = x.ScheduleId, Description = x.Description }).ToList().Select(x => new KeyValuePair<long, string>(x.ScheduleId, x.Description)).ToList();
            }
        }

        /// <summary>
        /// Returns every ScheduleItem of every schedule.
        /// </summary>
        public IList<ScheduleItem> GetScheduleTimes()
        {
            using (var context = new SqlLiteContext())
            {
                return context.ScheduleItem.ToList();
            }
        }

        /// <summary>
        /// Pairs each schedule's id with the whole Schedule entity; the anonymous member named
        /// ScheduleName holds the entity, not its name.
        /// </summary>
        public IList<KeyValuePair<long, NCheck.Core.Model.Schedule>> GetSchedules()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Schedule.Select(x => new { x.ScheduleId, ScheduleName = x }).ToList().Select(x => new KeyValuePair<long, NCheck.Core.Model.Schedule>(x.ScheduleId, x.ScheduleName)).ToList();
            }
        }

        public void CreateSchedule(Schedule entity)
        {
            using (var context = new SqlLiteContext())
            {
                context.Schedule.Add(entity);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Pairs each schedule's id with its ScheduleName.
        /// </summary>
        public IList<KeyValuePair<long, string>> GetScheduleCategories()
        {
            using (var context = new SqlLiteContext())
            {
                return context.Schedule.Select(x => new { scheduleId = x.ScheduleId, scheduleName = x.ScheduleName }).ToList().Select(x => new KeyValuePair<long, string>(x.scheduleId, x.scheduleName)).ToList();
            }
        }

        /// <summary>
        /// Matches on the scheduleId argument rather than entity.ScheduleId, then copies
        /// description and name. An unknown id does nothing.
        /// </summary>
        public void UpdateScheduleCategory(long scheduleId, Schedule entity)
        {
            using (var context = new SqlLiteContext())
            {
                var schedule = context.Schedule.FirstOrDefault(x => x.ScheduleId == scheduleId);
                if (schedule != null)
                {
                    schedule.Description = entity.Description;
                    schedule.ScheduleName = entity.ScheduleName;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the schedule's ScheduleItem rows one by one, saving after each. The Schedule row
        /// itself stays. An unknown id does nothing.
        /// </summary>
        public void DeleteSchedule(long scheduleId)
        {
            using (var context = new SqlLiteContext())
            {
                var schedule = context.Schedule.Where(x => x.ScheduleId == scheduleId).FirstOrDefault();
                if (schedule != null)
                {
                    var list = context.ScheduleItem.Where(x => x.ScheduleId == schedule.ScheduleId).ToList();
                    foreach (var item in list)
                    {
                        context.ScheduleItem.Remove(item);
                        context.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the item with the given cycle and day, without user, group or shift.
        /// </summary>
        public void AddScheduleCategoryTimes(long scheduleId, int cycleNumber, int dayNumber, string description, long userGrpId)
        {
            using (var context = new SqlLiteContext())
            {
                context.ScheduleItem.Add(new ScheduleItem { ScheduleId = scheduleId, CycleNumber = cycleNumber, DayNumber = dayNumber, Description = description });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Stores user and group with the given cycle and day; no shift is set.
        /// </summary>
        public void AddScheduleCategoryTimes(long scheduleId, int cycleNumber, int dayNumber, string description, long userId, long userGrpId)
        {
            using (var context = new SqlLiteContext())
            {
                context.ScheduleItem.Add(new ScheduleItem { UserId = userId, UserGroupId = userGrpId, ScheduleId = scheduleId, CycleNumber = cycleNumber, DayNumber = dayNumber, Description = description });
                context.SaveChanges();
            }
        }

        public void UpdateScheduleCategoryTimes(long scheduleId, int cycleNumber, int dayNumber, string description, long userId, long userGrpId)
        {
            using (var context = new SqlLiteContext())
            {
            }
        }

        /// <summary>
        /// Removes only the first item matching schedule, cycle and day. If none matches, nothing
        /// happens.
        /// </summary>
        public void DeleteScheduleCategoryTimes(long scheduleId, int cycleNumber, int dayNumber)
        {
            using (var context = new SqlLiteContext())
            {

                var schedule = context.ScheduleItem.FirstOrDefault(x => x.ScheduleId == scheduleId && x.CycleNumber == cycleNumber && x.DayNumber == dayNumber);
                if (schedule != null)
                {
                    context.ScheduleItem.Remove(schedule);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the Schedule row only; its items are not deleted by this method.
        /// </summary>
        public void DeleteScheduleCategory(long scheduleId)
        {
            using (var context = new SqlLiteContext())
            {
                var scheduleCategory = context.Schedule.Where(x => x.ScheduleId == scheduleId).FirstOrDefault();
                if (scheduleCategory != null)
                {
                    context.Schedule.Remove(scheduleCategory);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Maps an exportable item into an ExportScheduleItem. CycleId goes to cycleNumber, the
        /// operator's ToString text to description and rec to name, and the schedule is attached
        /// through the Schedule navigation.
        /// </summary>
        public void AddExportSource(Core.Model.Schedule schedule, ExportableScheduleItem item, Operator opr, string rec)
        {
            using (var context = new SqlLiteContext())
            {
                context.ExportScheduleItem.Add((new ExportScheduleItem
                {
                    UserId = item.UserId,
                    UserGroupId = item.UserGroupId,
                    ShiftId = item.ShiftId,
                    cycleNumber = item.CycleId,
                    dayNumber = item.DayNumber,
                    Schedule = schedule,
                    description=opr.ToString(),
                    name=rec
                }));
                context.SaveChanges();
            }
        }

        public IList<KeyValuePair<string, string>> ExportScheduleCategoryTable()
        {
            using (var context = new SqlLiteContext())
            {
                // Returns (item name, schedule name) pairs for every export item. Names can
                // repeat, so keys are not unique.
                var categories = context.ExportScheduleItem.Include(x => x.Schedule).Select(x=>new {Category = x.Schedule.ScheduleName,Name=x.name}).ToList().Select(x => new KeyValuePair<string, string>(x.Name, x.Category)).ToList();
                return categories;
            }
        }
    }
}
