using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using Core = NCheck.Core.Model;
using System.Collections.Generic;
using DbModels = NCheck.Infastructure.Repositories.Ef.SQLite;
using System.Data.Entity;
using System.Runtime.CompilerServices;
using System;
using System.Linq;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Implements ITaskRepository interface. Handles queries towards the  background database
    /// </summary>
    public partial class TaskRepository : ITaskRepository
    {


        #region ITaskRepository interface



        /// <summary>
        /// Returns range of ScheduleItems of schedule with paging. Filtered by given day, cycle.
        /// If User, UserGroup or Shift is given (not -1), the items are additionally filtered by it.
        /// </summary>
        /// <param name="startIndex">Index to select from</param>
        /// <param name="count">Count to select</param>
        /// <param name="scheduleId">Id of schedule</param>
        /// <param name="cycleNumber">Cycle number</param>
        /// <param name="dayNumber">Day number</param>
        /// <param name="shiftId">Shift id</param>
        /// <param name="userId">User id.</param>
        /// <param name="userGrpId">UserGpr id.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Core.Model.ScheduleItem> GetScheduleItemsRangeById(int startIndex, int count, long scheduleId, int cycleNumber,int dayNumber, long userId, long userGrpId, long shiftId)
        {
            var coreScheduleItems = new List<Core.Model.ScheduleItem>();
            using (var context = CreateContext())
            {
                // Negative start indexes are clamped to 0 so Skip never gets a negative value.
                if (startIndex < 0)
                {
                    startIndex = 0; //Protect from MINUS
                }

                // -1 means no limit, so Take gets int.MaxValue. Other negative counts are passed
                // through unchanged.
                if (count == -1)
                    count = int.MaxValue;

                // This counts every ScheduleItem in the table, not just the filtered ones. A
                // startIndex past the filtered count but below the table count still queries and
                // yields an empty list.
                if (context.ScheduleItems.Count() > startIndex)
                {
                    var scheduleItems = context.ScheduleItems
                        .Include(item => item.Schedule)
                        .Include(item=> item.User)
                        .Include(item=> item.UserGroup)
                        .Where(item => item.ScheduleId == scheduleId 
                                && item.CycleNumber == cycleNumber 
                                && item.DayNumber == dayNumber);


                    //Specific
                    if (userId != -1)//user id speciffic
                        scheduleItems = scheduleItems.Where(item => item.UserId == userId);
                    if(userGrpId != -1)
                        scheduleItems = scheduleItems.Where(item => item.UserGroupId == userGrpId); //user group specific
                    if (shiftId != -1)
                        scheduleItems = scheduleItems.Where(item => item.Shift == shiftId); //shift id speciffic

                     // A stable order by ScheduleItemId is needed before Skip/Take, or the pages
                     // could overlap or miss items between calls.
                     scheduleItems = scheduleItems
                        .OrderBy(item => item.ScheduleItemId)
                        .Skip(startIndex).Take(count);

                    // Mapping happens after ToList, while the context is still open, so the
                    // included Schedule, User and UserGroup are already loaded.
                    var coreScheduleItemas = Mapper.Map<List<ScheduleItem>, List<Core.Model.ScheduleItem>>((scheduleItems.ToList()));
                    coreScheduleItems = coreScheduleItemas;
                }

                return coreScheduleItems;
            }
        }


        /// <summary>
        /// Gets the single schedule items.
        /// </summary>
        /// <param name="scheduleId">The schedule identifier.</param>
        /// <returns>Returns schedule item union of all periods</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Core.Model.ExportableScheduleItem> GetExportRosterItems(long scheduleId)
        {
            var schedulesExportInfo = new List<Core.Model.ExportableScheduleItem>();
            using (var context = CreateContext())
            {
                // First throws if no schedule has this id. No empty export is produced in that
                // case.
                var schedule = context.Schedules
                     .First(item => item.ScheduleId == scheduleId);
                //For weekly schedule each cycle is 7 days
                var multiplier = 7;
                // Cycles are spread across weeks with a multiplier of 7 for every schedule type,
                // so the import can split the flat day index back by 7.
                switch (schedule.ScheduleType)
                {
                    case (int)ScheduleTypesEnum.Weekly:
                        multiplier = 7; //If weekly period then each cycle is week
                        break;
                }

                //Get users grouping
                var userStuff = context.ScheduleItems.Where(item => item.ScheduleId == scheduleId && item.User != null)
                            .Select(item => new { DayNumber = (item.DayNumber + (item.CycleNumber * multiplier)), UserName = item.User.LoginName, TaskName = item.Task.Description })
                                           .ToList()
                            .GroupBy(item => item.UserName);

                foreach (var g in userStuff)
                {
                    var userStaff = g.ToList();
                    // User rows set only UserName and group rows set only UserGroupName. Both
                    // kinds go into the same result list, users first.
                    var exportableRoster = new ExportableScheduleItem() { ScheduleId = scheduleId, UserName = g.Key };
                    exportableRoster.DayItems = new Dictionary<int, List<string>>();
                    // Export days run from 0 to Repetition*7 - 1. E.g. Repetition 2 gives keys
                    // 0..13, and every key gets a list even when it has no tasks.
                    for (int i = 0; i < schedule.Repetition * 7; i++)
                    {
                        var items = userStaff.Where(o => o.DayNumber == i);
                        List<string> tasks = new List<string>();
                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                tasks.Add(item.TaskName);
                            }
                        }
                        // Each key i is added once per row, so Add cannot hit a duplicate key.
                        exportableRoster.DayItems.Add(i, tasks);
                    }
                    schedulesExportInfo.Add(exportableRoster);
                }
        
                //Get user group grouping
                var userGrpStuff = context.ScheduleItems.Where(item => item.ScheduleId == scheduleId && item.UserGroup != null)
                        .Select(item => new { DayNumber = (item.DayNumber + (item.CycleNumber * multiplier)), GroupName = item.UserGroup.Name, TaskName = item.Task.Description })

                        .ToList()
                        .GroupBy(item => item.GroupName);
                foreach (var g in userGrpStuff)
                {
                    var userGrpStaff = new ExportableScheduleItem();
                    userGrpStaff.ScheduleId = scheduleId;
                    userGrpStaff.UserGroupName = g.Key;
                    userGrpStaff.DayItems = new Dictionary<int, List<string>>();
                    var groupItems = g.ToList();
                    
                    for (int i = 0; i < schedule.Repetition * 7; i++)
                    {
                        var items = groupItems.Where(o => o.DayNumber == i);
                        List<string> tasks = new List<string>();
                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                tasks.Add(item.TaskName);
                            }
                        }
                        userGrpStaff.DayItems.Add(i, tasks);
                    }
                    schedulesExportInfo.Add(userGrpStaff);
                }
                return schedulesExportInfo;
            }
        }



        #endregion //ITaskRepository
    }//eoc TaskRepository
}//eon NCheck.Infastructure.Repositories.Ef.SQLite
