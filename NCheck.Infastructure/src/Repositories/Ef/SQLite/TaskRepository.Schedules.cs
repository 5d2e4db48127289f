/*
 * Stores and reads schedules and their schedule items through an Entity Framework context, using
 * AutoMapper to convert between core model objects and stored entities. Each method creates its
 * own context with CreateContext and disposes it before returning, so no tracked entities carry
 * over between calls. Add and update check that a schedule name is unique within its customer and
 * report a clash through duplicateName instead of throwing. Both remove methods run in an explicit
 * transaction that commits only when a row was found and deleted, and they log and swallow any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class TaskRepository : ITaskRepository
    {
        /// <summary>
        /// A same-named schedule under the same customer counts as a duplicate only when its id
        /// differs, so saving a schedule under its own current name passes the check.
        /// </summary>
        public bool UpdateSchedule(Core.Model.Schedule entity, out bool duplicateName)
        {
            duplicateName = false;
            using (var context = CreateContext())
            {
                var item = context.Schedules
                    .FirstOrDefault(x => x.CustomerId == entity.CustomerId && x.ScheduleName == entity.ScheduleName);

                if (item != null && item.ScheduleId != entity.ScheduleId)
                {
                    duplicateName = true;
                    return false;
                }

                // The schedule is read again by id within the same customer, because the name
                // lookup above may have found nothing or found this schedule.
                item = context.Schedules
                    .FirstOrDefault(x => x.CustomerId == entity.CustomerId && x.ScheduleId == entity.ScheduleId);

                item.ScheduleName = entity.ScheduleName;
                item.EndDate = entity.EndDate;
                // The model's Repeatition value is copied to the stored Repetition column, and the
                // ScheduleType enum is stored as its integer value.
                item.Repetition = entity.Repeatition;
                item.ScheduleType = (int) entity.ScheduleType;

                // Marking the entry Modified makes the update write every column, not only the
                // ones changed above.
                context.Entry(item).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        public Core.Model.Schedule GetScheduleByName(string scheduleName, DateTime dayBegin, int weekStart)
        {
            using (var context = CreateContext())
            {
                // Matches on name alone, with no customer filter, and returns whichever matching
                // row the store gives first.
                var item = context.Schedules
                    .Where(s => s.ScheduleName == scheduleName)
                    .FirstOrDefault();

                if (item != null)
                {
                    var schedule = Mapper.Map<Core.Model.Schedule>(item);

                    return schedule;
                }
            }

            return null;
        }

        public bool AddSchedule(Core.Model.Schedule entity, out long inertedId, out bool duplicateName)
        {
            using (var context = CreateContext())
            {
                duplicateName = false;
                // On a duplicate name the method returns with inertedId still at -1 and adds
                // nothing.
                inertedId = -1;

                if (context.Schedules
                        .FirstOrDefault(x => x.CustomerId == entity.CustomerId
                                             && x.ScheduleName == entity.ScheduleName) != null)
                {
                    duplicateName = true;
                    return false;
                }

                var item = Mapper.Map<Schedule>(entity);
                context.Schedules.Add(item);

                context.SaveChanges();
                // SaveChanges writes the store-generated key back into item.ScheduleId, so the new
                // id can be read only after the save.
                inertedId = item.ScheduleId;
                return true;
            }
        }

        public bool RemoveSchedule(long id)
        {
            var result = false;
            using (var context = CreateContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var schedule = context.Schedules.FirstOrDefault(x => x.ScheduleId == id);

                        if (schedule != null)
                        {
                            // The schedule's items are queued for deletion together with the
                            // schedule and saved in one SaveChanges, so no item is left pointing
                            // at a removed schedule.
                            context.ScheduleItems.RemoveRange(
                                context.ScheduleItems.Where(x => x.ScheduleId == schedule.ScheduleId));

                            context.Schedules.Remove(schedule);
                            context.SaveChanges();

                            result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("TaskRepository.RemoveSchedule");
                        NLogger.GetLogger(ModuleName.Service).LogException(e);

                        result = false;
                    }
                    finally
                    {
                        // An unknown id and a thrown exception both leave result false, so both
                        // roll back and the method returns false.
                        if (result)
                            transaction.Commit();
                        else
                            transaction.Rollback();
                    }
                }
                return result;
            }
        }

        public IList<Core.Model.Schedule> GetScheduleRangeById(int startIndex, int count, DateTime dayBegin, int weekStart, bool loadExpired)
        {
            var list = new List<Core.Model.Schedule>();

            using (var context = CreateContext())
            {

                // A negative start index is treated as 0, and a count of -1 means no limit.
                if(startIndex < 0)
                    startIndex = 0;
                if(count == -1)
                    // ReSharper disable once BuiltInTypeReferenceStyle
                    count = Int32.MaxValue;

                // When the total number of schedules is not greater than startIndex, the method
                // skips the query and returns an empty list.
                if (context.Schedules.Count() > startIndex)
                {
                    if (!loadExpired)
                    {
                        // Paging on this path happens in memory, after the query has returned
                        // all its rows: the rosters whose end date is not before the current day.
                        var sqlQuery = "SELECT *, [Name] AS [ScheduleName] FROM [Schedule] WHERE [EndDate] IS NULL OR [EndDate] >= @p0";

                        // The cutoff is the current business day: the current time minus
                        // dayBegin's time of day, truncated to a date. For example, with dayBegin
                        // at 06:00 and the time now 03:00 on day 10, subtracting six hours gives
                        // 21:00 on day 9, so the cutoff is day 9.
                        list = Mapper.Map<List<Schedule>, List<Core.Model.Schedule>>(context.Schedules.SqlQuery(sqlQuery, DateTime.Now.Subtract(dayBegin.TimeOfDay).Date).AsEnumerable().Skip(startIndex).Take(count).ToList());
                    }
                    else
                    {
                        // Ordering by ScheduleId gives Skip and Take a stable order, and here the
                        // paging runs in the database.
                        var tmpList = context.Schedules.OrderBy(o => o.ScheduleId).Skip(startIndex).Take(count).ToList();

                        list = Mapper.Map<List<Schedule>, List<Core.Model.Schedule>>(tmpList);
                    }
                }
            }
            return list;
        }

        public Core.Model.ScheduleItem GetScheduleItem(long id)
        {
            using (var context = CreateContext())
            {
                // The Include calls load the schedule, user and user group in the same query, so
                // the mapped item carries them. AsNoTracking keeps this read-only item out of the
                // change tracker.
                var item = context.ScheduleItems.AsNoTracking().Include(x => x.Schedule).Include(x => x.User)
                    .Include(x => x.UserGroup)
                    .FirstOrDefault(x => x.ScheduleItemId == id);
                if (item != null)
                {
                    return Mapper.Map<Core.Model.ScheduleItem>(item);
                }
                return null;
            }
        }

        public bool AddScheduleItem(Core.Model.ScheduleItem entity, out long inertedId)
        {
            using (var context = CreateContext())
            {
                inertedId = -1;
                var item = Mapper.Map<ScheduleItem>(entity);

                // Navigation properties are cleared so that Add does not also insert the mapped
                // related objects as new rows. The links are kept through the item's foreign key
                // ids.
                item.User = null;
                item.UserGroup = null;
                item.Schedule = null;
                item.Task = null;

                context.ScheduleItems.Add(item);

                context.SaveChanges();
                inertedId = item.ScheduleItemId;
                // The method returns true whenever the save succeeds, and any failure is raised as
                // an exception.
                return true;
            }
        }

        public bool UpdateScheduleItem(Core.Model.ScheduleItem entity)
        {
            using (var context = CreateContext())
            {
                var item = context.ScheduleItems.FirstOrDefault(x => x.CustomerId == entity.CustomerId
                                                                     && x.ScheduleItemId == entity.ScheduleItemId);
                if (item == null)
                {
                    return false;
                }

                // entity.Schedule must be set. A null Shift, UserGroup or User clears the matching
                // foreign key, and Shift stores the task's TaskId.
                item.ScheduleId = entity.Schedule.ScheduleId;
                item.Shift = entity.Shift?.TaskId;
                item.UserGroupId = entity.UserGroup?.UserGroupId;
                item.UserId = entity.User?.UserId;
                item.CycleNumber = entity.CycleNumber;
                item.DayNumber = entity.DayNumber;

                context.Entry(item).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        public bool RemoveScheduleItem(long id)
        {
            var result = false;
            using (var context = CreateContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var scheduleItem = context.ScheduleItems.FirstOrDefault(x => x.ScheduleItemId == id);

                        if (scheduleItem != null)
                        {
                            // The query matches the same single id that was just found, so only
                            // that one item is removed.
                            context.ScheduleItems.RemoveRange(
                                context.ScheduleItems.Where(x => x.ScheduleItemId == scheduleItem.ScheduleItemId));

                            context.SaveChanges();

                            result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        NLogger.GetLogger(ModuleName.Service)
                            .LogInfoMessage("TaskRepository.RemoveScheduleItem");

                        NLogger.GetLogger(ModuleName.Service).LogException(e);

                        result = false;
                    }
                    finally
                    {
                        // The item is committed only when it was found and saved. A missing id or
                        // an exception rolls back and returns false.
                        if (result)
                            transaction.Commit();
                        else
                            transaction.Rollback();
                    }
                }
                return result;
            }
        }
    }
}
