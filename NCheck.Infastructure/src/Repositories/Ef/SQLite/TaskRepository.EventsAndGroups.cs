/*
 * Manages the link rows that tie tasks to devices, events, user groups and attendant groups, and
 * each method opens its own context from CreateContext and disposes it before returning. Read
 * methods load the link rows for a task, device or customer, fetch each linked entity and map it
 * with AutoMapper's static Mapper into Core model objects, so callers get no database entities.
 * Attach and detach methods add or remove link rows and persist them with one SaveChanges per
 * call. The user-group variants also stamp ModifiedDate on every member user of each touched
 * group, wrap the work in a transaction, and return false instead of throwing when any step fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;
using AutoMapper;
using System.Data.Entity;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        public IList<NCheck.Core.Model.Task> GetTasksForDevices(long deviceId)
        {
            IList<NCheck.Core.Model.Task> result = new List<NCheck.Core.Model.Task>();

            using (NCheckDbContext db = CreateContext())
            {
                // Include eager-loads each link's Task in the same query, so the mapping below
                // still has the task once the context is disposed.
                IList<TaskToDevice> tds = db.TaskToDevices.Include("Task").Where(x => x.DeviceId.Equals(deviceId)).ToList();

                foreach (TaskToDevice td in tds)
                {
                    result.Add(AutoMapper.Mapper.Map<NCheck.Core.Model.Task>(td.Task));
                }
            }
            return result;
        }

        public bool AttachEvents(long taskId, IList<long> eventIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                // No check is made for an existing link, so attaching an event that is already
                // linked adds another link row.
                foreach (long id in eventIds)
                    db.TaskToEvents.Add(new TaskToEvent { TaskId = taskId, EventId = id });

                // All added links are written in one SaveChanges call, so they are stored together
                // or not at all.
                db.SaveChanges();

                return true;
            }
        }
        public bool DetachEvents(long taskId, IList<long> eventIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                foreach (long id in eventIds)
                {
                    // Single throws when the link is missing or duplicated; nothing catches it
                    // here, so SaveChanges is never reached and none of the removals in the list
                    // are stored.
                    var record = db.TaskToEvents.Where(x => x.EventId.Equals(id) && x.TaskId.Equals(taskId)).Single();
                    db.TaskToEvents.Remove(record);
                }

                db.SaveChanges();

                return true;
            }
        }
        public IList<NCheck.Core.Model.Event> GetAttachedEvents(long taskId)
        {
            IList<NCheck.Core.Model.Event> result = new List<NCheck.Core.Model.Event>();

            using (NCheckDbContext db = CreateContext())
            {
                // Links are read into a list first, and each event is then fetched by key with
                // Find, which costs one lookup per link.
                IList<TaskToEvent> tes = db.TaskToEvents.Where(x => x.TaskId.Equals(taskId)).ToList();
                foreach (TaskToEvent te in tes)
                {
                    NCheck.Core.Model.Event result_event = AutoMapper.Mapper.Map<NCheck.Core.Model.Event>(db.Events.Find(te.EventId));
                    result.Add(result_event);
                }
                return result;
            }
        }
        public IList<NCheck.Core.Model.Event> GetAttachedFirstAndLastEvents(long taskId)
        {
            IList<NCheck.Core.Model.Event> result = new List<NCheck.Core.Model.Event>();
            using (NCheckDbContext db = CreateContext())
            {
                // No ordering is applied, so "first" and "last" follow the order in which the
                // database returns the link rows.
                List<TaskToEvent> tes = db.TaskToEvents.Where(x => x.TaskId.Equals(taskId)).ToList();
                // With zero or one linked event the list stays empty; with two or more it holds
                // exactly two events, first then last.
                if (tes.Count > 1)
                {
                    NCheck.Core.Model.Event result_firstEvent = AutoMapper.Mapper.Map<NCheck.Core.Model.Event>(db.Events.Find(tes.First().EventId));
                    result.Add(result_firstEvent);

                    NCheck.Core.Model.Event result_lastEvent = AutoMapper.Mapper.Map<NCheck.Core.Model.Event>(db.Events.Find(tes.Last().EventId));
                    result.Add(result_lastEvent);
                }
            }
            return result;
        }

        public bool AttachUserGroups(long taskId, IList<long> userGroupIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                // The transaction covers the link inserts and the user timestamp updates, so a
                // failure leaves neither in place.
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (long id in userGroupIds)
                        {
                            // This lookup queries the database, so links that already exist are
                            // skipped; links added earlier in this loop are not yet saved and are
                            // not seen here.
                            if (db.TaskToUserGroups.FirstOrDefault(x => x.TaskId.Equals(taskId) && x.UserGroupId.Equals(id)) == null)
                            {
                                db.TaskToUserGroups.Add(new TaskToUserGroup { TaskId = taskId, UserGroupId = id });
                            }

                            long ugId = id;

                            //user's modifieddate shvist. tu userGroup chanska
                            var userList = db.UserToUserGroups.Include("User").Where(x => x.UserGroupId.Equals(ugId));
                            // Enumerating the query runs it while the current group id is in
                            // scope; the users it returns are tracked, so the timestamp change
                            // below is saved by SaveChanges.
                            foreach (var item in userList)
                            {
                                // Every member of the group gets the same kind of local-time
                                // stamp, whether or not its link was new.
                                item.User.ModifiedDate = DateTime.Now;
                            }
                        }

                        db.SaveChanges();
                        transaction.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a database error, rolls back all pending work, and
                        // the method reports it by returning false rather than throwing.
                        transaction.Rollback();

                        return false;
                    }
                }
            }
        }

        public bool DetachUserGroups(long taskId, IList<long> userGroupIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (long userGroupId in userGroupIds)
                        {
                            // If the link is missing, Single throws, and the catch rolls back
                            // every removal in the list and returns false.
                            var record = db.TaskToUserGroups.Where(x => x.UserGroupId.Equals(userGroupId) && x.TaskId.Equals(taskId)).Single();
                            db.TaskToUserGroups.Remove(record);

                            long id = userGroupId;

                            //user's modifieddate shvist. tu userGroup chanska
                            var userList = db.UserToUserGroups.Include("User").Where(x => x.UserGroupId.Equals(id));
                            foreach (var item in userList)
                            {
                                item.User.ModifiedDate = DateTime.Now;
                            }
                        }

                        db.SaveChanges();
                        transaction.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();

                        return false;
                    }
                }
            }
        }

        public IList<NCheck.Core.Model.UserGroup> GetAttachedUserGroups(long taskId)
        {
            IList<NCheck.Core.Model.UserGroup> result = new List<NCheck.Core.Model.UserGroup>();

            using (NCheckDbContext db = CreateContext())
            {
                // Each linked group is fetched by key with Find, one lookup per link, in link-row
                // order.
                IList<TaskToUserGroup> tugs = db.TaskToUserGroups.Where(x => x.TaskId.Equals(taskId)).ToList();
                foreach (TaskToUserGroup tug in tugs)
                {
                    NCheck.Core.Model.UserGroup result_event = AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(db.UserGroups.Find(tug.UserGroupId));
                    result.Add(result_event);
                }
                return result;
            }
        }

        public IList<NCheck.Core.Model.UserGroup> GetAllAttachedNonAdminUserGroups(long customerId)
        {
            IList<NCheck.Core.Model.UserGroup> result = new List<NCheck.Core.Model.UserGroup>();

            using (NCheckDbContext db = CreateContext())
            {
                // For each task of the customer, the inner query picks that task's group links
                // whose group has role value 0.
                foreach (CustomerToTask customerToTask in db.CustomerToTasks.Where(x => x.CustomerId.Equals(customerId)))
                {
                    // The long Include path loads the group's users and those users' other groups
                    // before the context is disposed, so the mapper can read them.
                    foreach (TaskToUserGroup tug in db.TaskToUserGroups.Include("UserGroup.UserToUserGroups.User.UserToUserGroups.UserGroup").Where(x => x.TaskId.Equals(customerToTask.TaskId) && x.UserGroup.UserGroupRole.Equals(0)))
                    {
                        if (tug != null)
                        {
                            NCheck.Core.Model.UserGroup result_usergropu = AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(tug.UserGroup);
                            // A group linked to several of the customer's tasks is added once for
                            // each task, so the result can hold repeats.
                            result.Add(result_usergropu);
                        }
                    }
                    
                }
            }
            return result;
        }

        public bool AttachAttendantGroups(long taskId, IList<long> userGroupIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                // As with events, no check is made for existing links, so a repeated id adds a
                // repeated row.
                foreach (long id in userGroupIds)
                    db.TaskToAttendantGroups.Add(new TaskToAttendantGroup { TaskId = taskId, UserGroupId = id });

                db.SaveChanges();

                return true;
            }
        }
        public bool DetachAttendantGroups(long taskId, IList<long> userGroupIds)
        {
            using (NCheckDbContext db = CreateContext())
            {
                foreach (long userGroupId in userGroupIds)
                {
                    // Single throws on a missing or duplicated link; since there is no transaction
                    // or catch here, the exception leaves the method before SaveChanges and no
                    // removal is stored.
                    var record = db.TaskToAttendantGroups.Where(x => x.UserGroupId.Equals(userGroupId) && x.TaskId.Equals(taskId)).Single();
                    db.TaskToAttendantGroups.Remove(record);
                }

                db.SaveChanges();

                return true;
            }
        }
        public IList<NCheck.Core.Model.UserGroup> GetAttachedAttendantGroups(long taskId)
        {
            IList<NCheck.Core.Model.UserGroup> result = new List<NCheck.Core.Model.UserGroup>();
            using (NCheckDbContext db = CreateContext())
            {
                IList<TaskToAttendantGroup> tasks = db.TaskToAttendantGroups.Where(x => x.TaskId.Equals(taskId)).ToList();
                foreach (TaskToAttendantGroup task in tasks)
                {
                    // Attendant groups are read from the same UserGroups set as ordinary groups,
                    // and only the link table is different.
                    NCheck.Core.Model.UserGroup resultEvent = AutoMapper.Mapper.Map<NCheck.Core.Model.UserGroup>(db.UserGroups.Find(task.UserGroupId));
                    result.Add(resultEvent);
                }
                return result;
            }
        }


    }
}
