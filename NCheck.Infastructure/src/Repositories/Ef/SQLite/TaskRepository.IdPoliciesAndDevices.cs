using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// Gets the event logs with given range in one task execution instance for the specified task at the given timestamp
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="task">The task.</param>
        /// <param name="userId">The user identifier</param>
        /// <param name="timeStamp">The time stamp.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns>The list of the event logs.</returns>
        public IList<NCheck.Core.Model.EventLog> GetLogsRangeForTaskInstanceOn(long customerId, NCheck.Core.Model.Task task, long userId, DateTime timeStamp, int startIndex, int count)
        {
            IList<NCheck.Core.Model.EventLog> eventLogs = new List<NCheck.Core.Model.EventLog>();
            // The instance window is worked out from the task's start offset and the given
            // timestamp, so any timestamp inside one run selects the same window.
            var beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
            var endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds,task.SpanTimeSeconds, timeStamp);
            using (var dbContext = CreateContext())
            {
                // Rows are ordered by TimeStamp before Skip and Take, so consecutive pages stay
                // stable across calls. Both bounds are inclusive, so a log whose TaskStart equals
                // endTime is counted here. The filters must stay identical to those in
                // GetLogsRangeCountForTaskInstanceOn, or page totals and the count will disagree.
                var logs = dbContext.EventLogs.Where(log => log.CustomerId == customerId && !log.IsDeleted &&
                                                                   log.TaskId == task.TaskId && log.UserId == userId &&
                                                     log.TaskStart >= beginTime && log.TaskStart <= endTime).OrderBy(log => log.TimeStamp).Skip(startIndex).Take(count);
                // ToList runs the filtered, ordered and paged query once on the database; only the
                // returned page is mapped, so mapping never sees rows outside the requested range.
                foreach (EventLog log in logs.ToList())
                {
                   eventLogs.Add(Mapper.Map<NCheck.Core.Model.EventLog>(log));
                }
            }
            return eventLogs;
        }

        /// <summary>
        /// Gets the log range count for task for the user on the specified timestamp. 
        /// One task instance could be performed by multiple users, this method could help to determin the task result on user level.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="task">The task.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="timeStamp">The time stamp.</param>
        /// <returns>Number of event logs of the task for user at the specified timestamp</returns>
        public int GetLogsRangeCountForTaskInstanceOn(long customerId, NCheck.Core.Model.Task task, long userId, DateTime timeStamp)
        {
            var count = 0;
            var beginTime = TaskHelper.GetInstanceBeginTime(task.StartTimeSeconds, timeStamp);
            var endTime = TaskHelper.GetInstanceEndTime(task.StartTimeSeconds, task.SpanTimeSeconds, timeStamp);
            using (var dbContext = CreateContext())
            {
                // Same predicate as the paged query without ordering or paging, so the count is
                // the total number of items across all pages for this user and run.
                count = dbContext.EventLogs.Where(log => log.CustomerId == customerId && !log.IsDeleted &&
                                                                   log.TaskId == task.TaskId && log.UserId == userId &&
                                                     log.TaskStart >= beginTime && log.TaskStart <= endTime).Count();
            }
            return count;
        }

        /// <summary>
        /// Attaches to identifier policies.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="idPolicyNames">The list of the identifier policy names.</param>
        /// <returns>True if the ID policies got attached successfully.</returns>
        public bool AttachIdPolicies(long taskId, IList<string> idPolicyNames)
        {
            using (var dbContext = CreateContext())
            {
                foreach (var policyName in idPolicyNames)
                {
                    var taskToPolicy = new TaskToIdPolicy
                    {
                        TaskId = taskId,
                        IdPolicyName = policyName
                    };
                    // Links are only queued here; nothing reaches the database until SaveChanges.
                    // An empty list saves nothing and still returns true.
                    dbContext.TaskToIdPolicies.Add(taskToPolicy);
                }
                // A save failure throws rather than returning false, so the true result only ever
                // means the save succeeded.
                dbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Detaches the task from identifier policies.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="idPolicyNames">The list of the identifier policy names.</param>
        /// <returns>True if the ID policies got detached successfully.</returns>
        public bool DetachIdPolicies(long taskId, IList<string> idPolicyNames)
        {
            using (var dbContext = CreateContext())
            {
                foreach (var policyName in idPolicyNames)
                {
                    // Single throws when no link or more than one link exists for the name, so
                    // detaching a policy that is not attached fails. Nothing is saved then,
                    // because SaveChanges has not run yet.
                    TaskToIdPolicy taskToPolicy = dbContext.TaskToIdPolicies.Single(t => t.IdPolicyName == policyName && t.TaskId == taskId);
                    dbContext.TaskToIdPolicies.Remove(taskToPolicy);
                }
                // All removals are committed together in one SaveChanges call; if any lookup threw
                // earlier, none of the removals are written.
                dbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the ID policies attached to the given task.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <returns>The list of the ID policies attahced to the task.</returns>
        public IList<NCheck.Core.Model.IdPolicy> GetIdPolicies(long taskId)
        {
            using (var dbContext = CreateContext())
            {
                var idpolicies = new List<NCheck.Core.Model.IdPolicy>();
                var taskToPolicyList = dbContext.TaskToIdPolicies.Where(toPolicy => toPolicy.TaskId == taskId).ToList();
                foreach (var toPolicy in taskToPolicyList)
                {
                    // A policy is stored as several rows sharing one Name, one row for each
                    // identification type; all of them are merged into a single model policy.
                    var idPolicys = dbContext.IdPolicies.Where(p=>p.Name == toPolicy.IdPolicyName).ToList();
                    // A link whose policy name has no matching rows is skipped, so the result can
                    // hold fewer policies than there are links.
                    if (idPolicys.Count>0)
                    {
                        NCheck.Core.Model.IdPolicy policy = new NCheck.Core.Model.IdPolicy();
                        policy.Name = idPolicys.First().Name;
                        List<NCheck.Core.Model.IdentificationType> idTypes = new List<NCheck.Core.Model.IdentificationType>(idPolicys.Count);
                        foreach (var idPolicy in idPolicys)
                        {
                            // The stored type is converted through int, so the entity and model
                            // enums must keep the same numeric values.
                            idTypes.Add((NCheck.Core.Model.IdentificationType)(int)idPolicy.IdentificationType);
                        }
                        policy.IdTypes = idTypes;
                        idpolicies.Add(policy);
                    }
                }
                return idpolicies;
            }
        }

        /// <summary>
        /// Attach to devices.
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="deviceIds">The list of the device identifiers.</param>
        /// <returns>True if successfully.</returns>
        public bool AttachDevices(long taskId, IList<long> deviceIds)
        {
            using (var dbContext = CreateContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    var taskToDevice = new TaskToDevice
                    {
                        TaskId = taskId,
                        DeviceId = deviceId
                    };
                    dbContext.TaskToDevices.Add(taskToDevice);
                }
                dbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Detach the task from devices
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns>True if successfully.</returns>
        public bool DetachDevices(long taskId, IList<long> deviceIds)
        {
            using (var dbContext = CreateContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    // As with policies, detaching a device that is not attached makes Single throw
                    // before anything is saved.
                    TaskToDevice taskToDevice = dbContext.TaskToDevices.Single(t => t.DeviceId == deviceId && t.TaskId == taskId);
                    dbContext.TaskToDevices.Remove(taskToDevice);
                }
                dbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the attached devices of the task
        /// </summary>
        /// <param name="taskId">The task identifier.</param>
        /// <returns>The attached devices</returns>
        public IList<NCheck.Core.Model.Device> GetAttachedDevices(long taskId)
        {
            using (var dbContext = CreateContext())
            {
                IList<NCheck.Core.Model.Device> devices = new List<NCheck.Core.Model.Device>();
                var taskToDeviceList = dbContext.TaskToDevices.Where(toDevice => toDevice.TaskId == taskId).ToList();
                foreach (var taskToDevice in taskToDeviceList)
                {
                    // Find returns null for a link whose device row is missing; that null is
                    // passed to Mapper.Map and the result is added without any check.
                    var device = Mapper.Map<NCheck.Core.Model.Device>(dbContext.Devices.Find(taskToDevice.DeviceId));
                    devices.Add(device);
                }
                return devices;
            }
        }

        /// <summary>
        /// Gets the devices attached to the task which are modified after the modifyStartTime
        /// </summary>
        /// <param name="taskId">The task id</param>
        /// <param name="modifyStartTime">The modify startTime</param>
        public IList<NCheck.Core.Model.Device> GetModifiedDevicesAttachedToTask(long taskId, DateTime modifyStartTime)
        {
            using (var dbContext = CreateContext())
            {
                // Devices are loaded with one query per link, so the number of database round
                // trips grows with the number of attached devices.
                IList<NCheck.Core.Model.Device> devices = new List<NCheck.Core.Model.Device>();
                var taskToDeviceList = dbContext.TaskToDevices.Where(toDevice => toDevice.TaskId == taskId).ToList();
                foreach (var taskToDevice in taskToDeviceList)
                {
                    // The device id and modified-date filters are applied together, so a device
                    // that has not changed, or a link to a missing device, returns null and is
                    // left out. The comparison is strict, so a device modified exactly at
                    // modifyStartTime is not included.
                    var device = dbContext.Devices.FirstOrDefault(dev => dev.ModifiedDate > modifyStartTime && dev.DeviceId == taskToDevice.DeviceId);
                    if (device != null)
                    {
                        devices.Add(Mapper.Map<NCheck.Core.Model.Device>(device));
                    }
                }
                return devices;
            }
        }
    }
}
