/*
 * Maintains the links between tasks and devices, events and user groups by reading and writing
 * join-table rows through an Entity Framework context. Each method opens its own context from
 * CreateDBDbContext and disposes it before returning, so calls share no state. The read methods
 * walk the link rows for a task or device and map the linked entities to domain models with
 * AutoMapper. The write methods add or remove link rows and save once at the end. The user-group
 * methods also stamp the modified date of every user in each affected group, inside an explicit
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        /// <summary>
        /// Looks up and removes each task–device link. Single throws when a pair has no link or
        /// more than one, and this happens before SaveChanges, so nothing is deleted and the
        /// exception reaches the caller. The method returns true whenever it completes.
        /// </summary>
        public bool DetachDevices(long taskId, IList<long> deviceIds)
        {
            using (var context = CreateDBDbContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    var relDevice = context.TaskToDeviceSqlServers.Single(f => f.DeviceId == deviceId && f.TaskId == taskId);

                    context.TaskToDeviceSqlServers.Remove(relDevice);
                }
                context.SaveChanges();
                return true;
            }
        }

        public IList<Device> GetAttachedDevices(long taskId)
        {
            using (var context = CreateDBDbContext())
            {
                IList<Device> devices = new List<Device>();
                // For each link row, Find loads the device by its key, which means one lookup per
                // linked device.
                foreach (var relDevice in context.TaskToDeviceSqlServers.Where(f=>f.TaskId==taskId))
                {
                    var device = Mapper.Map<Device>(context.DeviceSqlServers.Find(relDevice.DeviceId));
                    devices.Add(device);
                }

                return devices;
            }
        }

        public IList<Device> GetModifiedDevicesAttachedToTask(long taskId, DateTime modifyStartTime)
        {
            using (var context = CreateDBDbContext())
            {
                IList<Device> devices = new List<Device>();
                foreach (var taskToDevice in context.TaskToDeviceSqlServers.Where(f => f.TaskId == taskId))
                {
                    // A device is added only when its ModifiedDate is strictly later than
                    // modifyStartTime, so a device whose ModifiedDate equals that time is left
                    // out. A link whose device row does not exist is also skipped.
                    var device = context.DeviceSqlServers.FirstOrDefault(d => d.ModifiedDate > modifyStartTime && d.DeviceId == taskToDevice.DeviceId);
                    if(device!=null)
                        devices.Add(Mapper.Map<Device>(device));
                }
                return devices;
            }
        }

        public IList<Task> GetTasksForDevices(long deviceId)
        {
            IList<Task> tasks = new List<Task>();

            using (var context = CreateDBDbContext())
            {
                // Include loads each link's task together with that task's own device links while
                // the context is still open, so the mapper can reach them.
                var taskToDevices = context.TaskToDeviceSqlServers.Include(f=>f.TaskSqlServer.TaskToDeviceSqlServers).Where(d => d.DeviceId == deviceId);
                foreach (var taskToDevice in taskToDevices)
                {
                    tasks.Add(Mapper.Map<Task>(taskToDevice.TaskSqlServer));
                }
                return tasks;
            }
        }

        /// <summary>
        /// Adds one link per id without checking for existing links, unlike AttachUserGroups.
        /// </summary>
        public bool AttachEvents(long taskId, IList<long> eventIds)
        {
            using (var context = CreateDBDbContext())
            {
                foreach (var eventId in eventIds)
                {
                     var relEvent = new TaskToEventSqlServer(){TaskId = taskId,EventId = eventId};

                    context.TaskToEventSqlServers.Add(relEvent);
                }
                context.SaveChanges();
                return true;
            }
        }

        public bool DetachEvents(long taskId, IList<long> eventIds)
        {
            using (var context = CreateDBDbContext())
            {
                foreach (var eventId in eventIds)
                {
                    // Single throws for a missing or duplicated link before anything is saved, so
                    // the whole call fails and no link is removed.
                    var relEvent = context.TaskToEventSqlServers.Single(f=>f.EventId == eventId && f.TaskId == taskId);

                    context.TaskToEventSqlServers.Remove(relEvent);
                }
                context.SaveChanges();
                return true;
            }
        }

        public IList<Event> GetAttachedEvents(long taskId)
        {
            using (var context = CreateDBDbContext())
            {
                IList<Event> events = new List<Event>();
                foreach (var relEvent in context.TaskToEventSqlServers.Where(f => f.TaskId == taskId))
                {
                    // Find yields null for an event id with no matching row, and that null is
                    // passed to the mapper.
                    var evntSql = context.EventSqlServers.Find(relEvent.EventId);

                    var evnt = Mapper.Map<Event>(evntSql);

                    events.Add(evnt);
                }

                return events;
            }
        }

        public IList<Event> GetAttachedFirstAndLastEvents(long taskId)
        {
            using (var context = CreateDBDbContext())
            {
                IList<Event> events = new List<Event>();

                // No ordering is applied here, so First and Last below follow whatever order the
                // database returns the rows in.
                var taskToEvents = context.TaskToEventSqlServers.Where(f => f.TaskId == taskId).ToList();

                // With zero or one link the result is empty. With two or more it holds exactly two
                // events: links to events 5, 8 and 9, returned in that order, give events 5 and 9.
                if (taskToEvents.Count > 1)
                {

                    var evnt = Mapper.Map<Event>(context.EventSqlServers.Find(taskToEvents.First().EventId));
                    events.Add(evnt);
                    evnt = Mapper.Map<Event>(context.EventSqlServers.Find(taskToEvents.Last().EventId));
                    events.Add(evnt);
                }
                return events;
            }
        }

        public bool AttachUserGroups(long taskId, IList<long> userGroupIds)
        {
            using (var context = CreateDBDbContext())
            {
              using(var tnx=context.Database.BeginTransaction())
              {
                  try
                  {
                      foreach (var ugId in userGroupIds)
                      {
                          // A link that already exists in the database is not added again, but the
                          // group's users are still touched below.
                          if (
                              context.TaskToUserGroupSqlServers.FirstOrDefault(
                                  f => f.TaskId == taskId && f.UserGroupId == ugId) == null)
                          {
                              context.TaskToUserGroupSqlServers.Add(new TaskToUserGroupSqlServer()
                              {
                                  TaskId = taskId,
                                  UserGroupId = ugId
                              });
                          }
                          long ugid = ugId;//To avoide closure usage warning
                          var userToUserGroups = context.UserToUserGroupSqlServers.Include(t => t.UserSqlServer.UserToDeviceSqlServers)
                              .Where(t => t.UserGroupId == ugid);
                          foreach (var ugr in userToUserGroups)
                          {
                              // Every user in the group gets ModifiedDate set to the current local
                              // time. The Include above also loads each user's device links.
                              ugr.UserSqlServer.ModifiedDate = DateTime.Now;
                          }
                      }
                      context.SaveChanges();
                      tnx.Commit();
                      return true;
                  }
                  catch (Exception)
                  {
                      // Any failure, including the failure of SaveChanges, rolls back the
                      // transaction, and the method then returns false instead of throwing.
                      tnx.Rollback();
                      return false;
                  }
              }
            }
        }

        public bool DetachUserGroups(long taskId, IList<long> userGroupIds)
        {
            using (var context = CreateDBDbContext())
            {
                using (var tnx = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var userGroupId in userGroupIds)
                        {
                            // Single throws when the link is missing. The catch below turns that
                            // into a rollback and a false result, so no link is removed.
                            var ugr = context.TaskToUserGroupSqlServers.Single(f => f.UserGroupId == userGroupId && f.TaskId == taskId);
                            context.TaskToUserGroupSqlServers.Remove(ugr);
                            
                            var ll = userGroupId;
                            var userToUserGroupSqlServers = context.UserToUserGroupSqlServers.Include(t=>t.UserSqlServer.UserToDeviceSqlServers).Where(f=>f.UserGroupId==ll);
                            foreach (var ugum in userToUserGroupSqlServers)
	                        {
                                // Users in a detached group are stamped just as on attach, so
                                // their ModifiedDate reflects the change in group links.
                                ugum.UserSqlServer.ModifiedDate = DateTime.Now;
	                        }
                            
                        }
                        context.SaveChanges();
                        tnx.Commit();
                        return true;
                    }
                    catch (Exception)
                    {
                        tnx.Rollback();
                        return false;
                    }
                }
            }
        }
    }
}
