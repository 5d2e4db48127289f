/*
 * Moves a schedule's roster between the database and a flat, per-person day grid, in both
 * directions. The export reads one schedule and builds one ExportableScheduleItem for each user
 * and one for each user group, keyed by a running day index. The import does the reverse inside a
 * single transaction. It creates the schedule, resolves each user, group and task name to its id,
 * and splits the day index back into a day and a cycle. Any failed lookup or exception rolls back
 * everything, including the new schedule row.
 */
using AutoMapper;
using log4net;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ExportableScheduleItem = NCheck.Core.Model.ExportableScheduleItem;
using ScheduleImportResult = NCheck.Core.Model.ScheduleImportResult;


namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class TaskRepositorySqlServer : ITaskRepository
    {
        /// <summary>
        /// Returns user rows first, then group rows, each holding the task descriptions per day
        /// index over the schedule's full repetition span.
        /// </summary>
        public IList<ExportableScheduleItem> GetExportRosterItems(long scheduleId)
        {

            var returnValue = new List<ExportableScheduleItem>();
            using (var db = CreateDBDbContext())
            {
                // First throws if no schedule has this id, so the caller must pass an existing
                // one.
                var schedule = db.ScheduleSqlServers.First(e => e.ScheduleId == scheduleId);
                // Cycles are spread across weeks with a multiplier of 7 for every schedule type,
                // so the import can split the flat day index back by 7.
                var CycleMult = 7;
                switch (schedule.ScheduleType)
                {
                    case (int)ScheduleTypesEnum.Weekly:
                        CycleMult = 7;
                        break;
                    default:
                        break;
                }

                // The projection and filter run in the database, and ToList pulls the rows so the
                // grouping by login name happens in memory. A row with DayNumber 3 in cycle 1
                // becomes day index 3 + 1*7 = 10.
                var scheduleItemUserData = db.ScheduleItemSqlServers.Where(e => e.ScheduleId == scheduleId && e.UserSqlServer != null)
                                     .Select(e => new { DayNumber = e.DayNumber + (e.CycleNumber * CycleMult), UserName = e.UserSqlServer.LoginName, TaskName = e.TaskSqlServer.Description }).ToList().GroupBy(d =>d.UserName);
                foreach (var itemUserGroup in scheduleItemUserData)
                {
                    var records = itemUserGroup.ToList();
                    var exportableItem = new ExportableScheduleItem()
                    {
                        ScheduleId = scheduleId,
                        UserName = itemUserGroup.Key,
                        DayItems = new Dictionary<int, List<string>>()
                    };
                    // Every day index from 0 to Repetition*7-1 gets a key, with an empty list when
                    // nothing is scheduled. With Repetition 2 that is keys 0 to 13. Rows whose
                    // index falls outside this range are not exported.
                    for (int i = 0; i < schedule.Repetition * 7; i++)
                    {
                        var shift = records.Where(e => e.DayNumber == i);
                        List<string> names = new List<string>();
                        if (shift != null)
                            foreach (var record in shift)
                            {
                                names.Add(record.TaskName);
                            }

                        exportableItem.DayItems.Add(i, names);
                    }

                    returnValue.Add(exportableItem);
                }
                // The same grid is built for rows assigned to a user group, grouped by group name
                // instead of login name.
                var scheduleItemUserGroupData = db.ScheduleItemSqlServers.Where(e => e.ScheduleId == scheduleId && e.UserGroupSqlServer != null)
                                   .Select(e => new { DayNumber = e.DayNumber + (e.CycleNumber * CycleMult), GroupName = e.UserGroupSqlServer.Name, TaskName = e.TaskSqlServer.Description }).ToList().GroupBy(d => d.GroupName);
                foreach (var itemUserGroup in scheduleItemUserGroupData)
                {
                    var exportableItem = new ExportableScheduleItem()
                    {
                        ScheduleId = scheduleId,
                        UserGroupName = itemUserGroup.Key,
                        DayItems = new Dictionary<int, List<string>>()
                    };
                    var records = itemUserGroup.ToList();

                    for (int i = 0; i < schedule.Repetition * 7; i++)
                    {
                        var shift = records.Where(e => e.DayNumber == i);
                        List<string> names = new List<string>();
                        if (shift != null)
                            foreach (var record in shift)
                            {
                                names.Add(record.TaskName);
                            }

                        exportableItem.DayItems.Add(i, names);
                    }

                    returnValue.Add(exportableItem);
                }
            }

            return returnValue;


        }

        /// <summary>
        /// Returns Ok only when every item resolved. Any other result leaves the database
        /// unchanged, because the finally block rolls back.
        /// </summary>
        public ScheduleImportResult ImportRosterItems(Core.Model.Schedule schedule, List<ExportableScheduleItem> scheduleItems)
        {
            var returnValue = ScheduleImportResult.Ok;
            long gid = -1;
            using (var db = CreateDBDbContext())
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        long scheduleId = -1;


                        // Schedule names must be unique per customer. A clash skips all inserts,
                        // and the result is DuplicateRosterName.
                        if (db.ScheduleSqlServers.FirstOrDefault(e => e.CustomerId == schedule.CustomerId &&  e.ScheduleName == schedule.ScheduleName) != null)
                        {
                            returnValue = ScheduleImportResult.DuplicateRosterName;
                        }
                        else
                        {
                            // Saved on its own first so the database-generated ScheduleId exists
                            // before any item row refers to it. It is still inside the
                            // transaction, so a later rollback removes it.
                            var mergedSchedule = Mapper.Map<ScheduleSqlServer>(schedule);
                            db.ScheduleSqlServers.Add(mergedSchedule);
                            db.SaveChanges();
                            scheduleId = mergedSchedule.ScheduleId;



                            foreach (var item in scheduleItems)
                            {

                                // Both ids are reset per item, and -1 means "not set". When
                                // UserName is present it wins, and UserGroupName is ignored.
                                gid = -1;
                                long gidG = -1;
                                if (!string.IsNullOrEmpty(item.UserName))
                                {
                                    // Login names are matched case-insensitively and the first
                                    // match is taken.
                                    var user = db.UserSqlServers.FirstOrDefault(e => e.LoginName.ToLower() == item.UserName.ToLower());
                                    if (user == null)
                                    {
                                        returnValue = ScheduleImportResult.UserNotFound;
                                        // The break leaves the item loop, and the SaveChanges
                                        // below still runs. Because returnValue is no longer Ok,
                                        // the finally block rolls those rows back.
                                        break;
                                    }
                                    gid = user.UserId;
                                }
                                else if (!string.IsNullOrEmpty(item.UserGroupName))
                                {
                                    var group = db.UserGroupSqlServers.FirstOrDefault(e => e.Name.ToLower() == item.UserGroupName.ToLower());
                                    if (group == null)
                                    {
                                        returnValue = ScheduleImportResult.UserGroupNotFound;
                                        break;
                                    }
                                    gidG = group.UserGroupId;
                                }
                                else
                                {
                                    // An item with neither a user nor a group name is reported as
                                    // UserNotFound.
                                    returnValue = ScheduleImportResult.UserNotFound;
                                    break;
                                }
                                var itemshiftList = item.DayItems;
                                foreach (var dayItem in itemshiftList)
                                {

                                    foreach (var itemshift in dayItem.Value)
                                    {
                                        // Empty cells and the literal text "null" are skipped, so
                                        // such days produce no rows.
                                        if (!string.IsNullOrEmpty(itemshift) && !itemshift.Equals("null"))
                                        {
                                            // Backslashes and double quotes are stripped from both
                                            // ends before the case-insensitive description lookup.
                                            var rec = itemshift.Trim(new char[] { '\\', '\"' });
                                            var task = db.TaskSqlServers.FirstOrDefault(e => e.Description.ToLower() == rec.ToLower());
                                            if (task == null)
                                            {
                                                returnValue = ScheduleImportResult.TaskNotFound;
                                                // Returning here still runs the finally block, which
                                                // rolls back because the result is not Ok.
                                                return returnValue;
                                            }
                                            var record = new ScheduleItemSqlServer();
                                            // The customer id comes from the imported item, not
                                            // from the schedule.
                                            record.CustomerId = item.CustomerId;
                                            record.ScheduleId = scheduleId;
                                            record.UserId = gid;
                                            record.UserGroupId = gidG;
                                            record.Shift = task.TaskId;
                                            // Reverses the export's day index. Key 10 gives
                                            // DayNumber 10 % 7 = 3 and CycleNumber (10 - 3) / 7 =
                                            // 1.
                                            record.DayNumber = dayItem.Key % 7;
                                            record.CycleNumber = (int)((dayItem.Key - record.DayNumber) / 7);
                                            var mergedRecord = Mapper.Map<ScheduleItemSqlServer>(record);
                                            // Navigation properties are cleared so that Add
                                            // inserts only this row with its key values, not any
                                            // related entities.
                                            mergedRecord.UserSqlServer = null;
                                            mergedRecord.UserGroupSqlServer = null;
                                            mergedRecord.ScheduleSqlServer = null;
                                            mergedRecord.TaskSqlServer = null;
                                            // The -1 markers become null, so only the user or the
                                            // group foreign key is set.
                                            if (mergedRecord.UserId == -1) mergedRecord.UserId = null;
                                            if (mergedRecord.UserGroupId == -1) mergedRecord.UserGroupId = null;

                                            db.ScheduleItemSqlServers.Add(mergedRecord);
                                        }
                                    }
                                }
                            }
                            // All item rows collected above are written in one call.
                            db.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one from SaveChanges, is logged and reported as
                        // Failed, which leads to a rollback.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        returnValue = ScheduleImportResult.Failed;
                    }
                    finally
                    {
                        // Commit happens only on Ok. Every other result undoes both the schedule
                        // row and its items.
                        if (returnValue == ScheduleImportResult.Ok)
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

            return returnValue;
        }

    }
}
