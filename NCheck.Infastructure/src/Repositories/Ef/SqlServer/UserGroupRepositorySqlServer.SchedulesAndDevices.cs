/*
 * Manages two kinds of user-group links over an Entity Framework SQL Server context: per-task
 * schedule settings stored on task-to-group rows, and which devices are linked to a group. Every
 * public method opens its own context through Context() and disposes it before returning, so no
 * tracked entities outlive a call. The writing methods make all their changes inside one database
 * transaction, call SaveChanges once, then commit; any exception rolls the transaction back and
 * the method returns false instead of throwing. Entities are converted to core model objects with
 * the static AutoMapper Mapper while the context is still open.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using log4net;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {
        #region GLIP

        /// <summary>
        /// Rows are selected by task id alone, giving one schedule per group linked to task tid, or
        /// an empty list when the task has no group links.
        /// </summary>
        public IList<TaskToUserGroupShedule> GetUserGroupToTaskShedule(long id, long tid)
        {
            var mappingedGroups = new List<TaskToUserGroupShedule>();
            
            using (var ctx = Context())
            {

                // Include loads the group and task rows in the same query, so the mapper has them
                // ready for each link.
                var entityGroups = ctx.TaskToUserGroupSqlServers.Include(ugtt => ugtt.UserGroupSqlServer).Include(t => t.TaskSqlServer).Where(t => t.TaskId == tid);
                foreach (var eGroup in entityGroups)
                {
                    // A missing flag becomes 0, and a missing start or end becomes the current
                    // local time at read time, so two reads of an unset window give different
                    // values.
                    var g = new TaskToUserGroupShedule()
                    {
                        Task = Mapper.Map<NCheck.Core.Model.Task>(eGroup.TaskSqlServer),
                        UserGroup = Mapper.Map<NCheck.Core.Model.UserGroup>(eGroup.UserGroupSqlServer),
                        SheduleFlag = eGroup.SheduleFlag ?? 0,
                        SheduleString = eGroup.SheduleString,
                        TimeRestricted = eGroup.timeRestricted,
                        Start = eGroup.startTime ?? DateTime.Now,
                        End = eGroup.endTime ?? DateTime.Now
                    };
                    mappingedGroups.Add(g);                    
                }
            }
            return mappingedGroups;
        }

        /// <summary>
        /// Only links that already exist are updated; schedule entries with no matching task-group
        /// row are skipped and never inserted. A null UserGroup or Task throws inside the try, so
        /// nothing is saved and the result is false.
        /// </summary>
        public bool SetUserGroupToTaskShedule(IList<TaskToUserGroupShedule> shedule)
        {
            var success = true;
            using (var ctx = Context())
            {
                using (var transaction = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var taskShedule in shedule)
                        {
                            
                            // find it
                            var shed = ctx.TaskToUserGroupSqlServers.FirstOrDefault(x => x.UserGroupId == taskShedule.UserGroup.UserGroupId && x.TaskId == taskShedule.Task.TaskId);
                            if (shed != null)
                            {
                                shed.SheduleFlag = taskShedule.SheduleFlag;
                                shed.SheduleString = taskShedule.SheduleString;
                                shed.timeRestricted = taskShedule.TimeRestricted;
                                // When the entry is not time restricted, the stored start and end
                                // times are left as they were rather than cleared.
                                if (taskShedule.TimeRestricted)
                                {
                                    shed.startTime = taskShedule.Start;
                                    shed.endTime = taskShedule.End;   
                                }
                            }
                        }

                        // One SaveChanges for all entries means either every matched row is
                        // updated or, on failure, none is.
                        ctx.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Each value in users is compared with UserGroupId, so the method returns the distinct
        /// user ids that belong to any of those groups, in order of first appearance.
        /// DateTime.MinValue turns off the date filter; any other value keeps only users whose
        /// ModifiedDate is on or after it.
        /// </summary>
        IEnumerable<long> FilterUsers(NCheckDbContextSqlServer ctx, IEnumerable<long> users, DateTime updatedAfter)
        {
            var result = new List<long>();

            foreach (var u in users)
            {
                // One membership query is run per id in the input.
                var initialQuery = ctx.UserToUserGroupSqlServers.Where(x => x.UserGroupId == u);
                if (updatedAfter != DateTime.MinValue)
                {
                    initialQuery = initialQuery.Where(x => x.UserSqlServer.ModifiedDate >= updatedAfter);
                }
            
                foreach (var userToUserGroup in initialQuery)
                {
                    // The list check drops users that are members of several listed groups,
                    // keeping only their first occurrence.
                    if(!result.Contains(userToUserGroup.UserId))
                        result.Add(userToUserGroup.UserId);
                }
            }

            return result;
        }
        #endregion
        public List<Device> GetEnabledDevices(long userGroupId)
        {
            
            var devices = new List<Device>();
                
            using (var ctx = Context())
            {
                // ToList runs the query before mapping; a group with no linked devices gives an
                // empty list.
                var attachedDevices = ctx.DeviceToUserGroupSqlServers.Include(d => d.DeviceSqlServer).Where(x => x.UserGroupId == userGroupId).ToList();
                foreach (var device in attachedDevices)
                {
                    devices.Add(Mapper.Map<Device>(device.DeviceSqlServer));
                }
            }
            return devices;
        }
        
        /// <summary>
        /// For each device id, every existing link of that device to any group is removed before a
        /// link to userGroupId is added, which moves the device to this group rather than adding a
        /// second membership.
        /// </summary>
        public bool AttachDevicesToUserGroup(long userGroupId, IList<long> deviceGroupIds)
        {
            using (var ctx = Context())
            {
                using (var transaction = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var devId in deviceGroupIds)
                        {
                            ctx.DeviceToUserGroupSqlServers.RemoveRange(ctx.DeviceToUserGroupSqlServers.Where(x => x.DeviceId == devId));
                            ctx.DeviceToUserGroupSqlServers.Add(new DeviceToUserGroupSqlServer() {UserGroupId = userGroupId, DeviceId = devId});
                        }

                        ctx.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
            }

            
        }

        /// <summary>
        /// Only links between this group and the listed devices are removed; ids with no such link
        /// are ignored, and an empty list still returns true.
        /// </summary>
        public bool DettachDevicesFromUserGroup(long userGroupId, IList<long> deviceGroupIds)
        {
            using (var ctx = Context())
            {
                using (var transaction = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var devId in deviceGroupIds)
                        {
                            var device =
                                ctx.DeviceToUserGroupSqlServers.FirstOrDefault(
                                    x => x.UserGroupId == userGroupId && x.DeviceId == devId);
                            
                            if (device != null)
                            {
                                ctx.DeviceToUserGroupSqlServers.Remove(device);
                            }
                        }

                        ctx.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }
    }
}
