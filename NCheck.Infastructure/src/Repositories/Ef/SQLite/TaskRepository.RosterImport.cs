/*
 * Imports a roster by creating one schedule and its items inside a single database transaction.
 * The schedule name must not already exist for the customer. Each exported row is then resolved to
 * a user, or failing that a user group, by case-insensitive name, and each day entry is resolved
 * to a task by description, giving one schedule item per entry. Any failed lookup or exception
 * leaves a non-Ok result, and the finally block then rolls back everything, including the schedule
 * row already saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using System.Data.Entity;
using AutoMapper;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        #region ITaskRepository Members
        /// <summary>
        /// Returns Ok only when the schedule and every item were stored and committed; any other
        /// value means nothing was kept.
        /// </summary>
        public ScheduleImportResult ImportRosterItems(NCheck.Core.Model.Schedule schedule, List<ExportableScheduleItem> scheduleItems)
        {
            ScheduleImportResult result = ScheduleImportResult.Ok;
            using (NCheckDbContext context = CreateContext())
            {
                // The transaction spans both SaveChanges calls, so the early save that yields the
                // schedule key can still be undone if a later row fails.
                using (DbContextTransaction transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        long scheduleId = -1;
                        scheduleId = -1;
                        
                        // Duplicates are judged per customer by exact schedule name; another
                        // customer may reuse the same name.
                        Schedule dbschedule=context.Schedules.FirstOrDefault(s => s.CustomerId == schedule.CustomerId &&
                            s.ScheduleName == schedule.ScheduleName);
                        if ( dbschedule != null)
                        {
                            result = ScheduleImportResult.DuplicateRosterName;
                        }
                        else
                        {
                            Schedule newSchedule = Mapper.Map<Schedule>(schedule);
                            context.Schedules.Add(newSchedule);
                            // Saving here makes the database assign ScheduleId, which every item
                            // below needs.
                            context.SaveChanges();
                            scheduleId = newSchedule.ScheduleId;

                            foreach (ExportableScheduleItem item in scheduleItems)
                            {
                                // A row links to a user or to a group, never both; the unused id
                                // keeps -1.
                                long userId = -1, userGroupId = -1;
                                if (!string.IsNullOrEmpty(item.UserName))
                                {
                                    User dbUser=context.Users.FirstOrDefault(u => u.LoginName.ToLower() == item.UserName.ToLower());
                                    if (dbUser == null)
                                    {
                                        result = ScheduleImportResult.UserNotFound;
                                        // break leaves the row loop, so the SaveChanges below
                                        // still runs, but the non-Ok result makes the finally
                                        // block roll it back.
                                        break;
                                    }
                                    userId = dbUser.UserId;
                                }
                                else if (!string.IsNullOrEmpty(item.UserGroupName))
                                {
                                    UserGroup dbUserGroup=context.UserGroups.FirstOrDefault(ug => ug.Name.ToLower() == item.UserGroupName.ToLower());

                                    if (dbUserGroup == null) 
                                    {
                                       result = ScheduleImportResult.UserGroupNotFound;
                                       break;
                                    }
                                    userGroupId = dbUserGroup.UserGroupId;
                                }
                                else
                                {
                                    result = ScheduleImportResult.InvalidElements;
                                    break;
                                }

                                // Each key is an absolute day index across cycles, and each value
                                // lists the task names for that day.
                                foreach (KeyValuePair<int, List<string>> kvp in item.DayItems)
                                {         
                                    foreach (string tmp in kvp.Value)
                                    {
                                        // Empty entries and "0" mean no task for that slot and are
                                        // skipped, not treated as errors.
                                        if (string.IsNullOrEmpty(tmp) || tmp.Equals("0"))
                                        {
                                            continue;
                                        }
                                        // Backslashes and double quotes are trimmed from both
                                        // ends, so "\"Night\"" matches the task Night.
                                        string t = tmp.Trim(new char[] { '\\', '"' });
                                        Task task = context.Tasks.FirstOrDefault(ta => ta.Description.ToLower() == t.ToLower());
                                        if (task == null)
                                        {
                                            result = ScheduleImportResult.TaskNotFound;
                                            // Returning inside the try still runs the finally
                                            // block, which rolls back because the result is not
                                            // Ok.
                                            return result;
                                        }
                                        // A week has seven days: for example, key 9 gives
                                        // dayNumber 2 and cycleNumber (9 - 2) / 7 = 1.
                                        int dayNumber = kvp.Key % 7;
                                        int cycleNumber = (kvp.Key - dayNumber) / 7;
                                        // insert schedule items.
                                        ScheduleItem tmpItem = new ScheduleItem();
                                        tmpItem.CustomerId = item.CustomerId;
                                        tmpItem.ScheduleId = scheduleId;
                                        tmpItem.UserId = userId;
                                        tmpItem.UserGroupId = userGroupId;
                                        tmpItem.Shift = task.TaskId;

                                        tmpItem.DayNumber = dayNumber;
                                        tmpItem.CycleNumber = cycleNumber;
                                         
                                        ScheduleItem dbItem = Mapper.Map<ScheduleItem>(tmpItem);
                                        // With the navigation properties cleared, Add inserts only
                                        // this row, and the foreign key ids alone link it to
                                        // existing records.
                                        dbItem.User = null;
                                        dbItem.UserGroup = null;
                                        dbItem.Schedule = null;
                                        dbItem.Task = null;
                                        context.ScheduleItems.Add(dbItem);
                                    }                                                        
                                }
                            }
                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        // The exception is logged, not rethrown; callers see only Failed.
                        result = ScheduleImportResult.Failed;
                    }
                    finally
                    {
                        // Commit and rollback both depend only on the final result, whether that
                        // came from the normal path, an early return or the catch block.
                        if (result == ScheduleImportResult.Ok)
                        {
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                }
            }
            return result;
        }

  

        #endregion
    }
}
