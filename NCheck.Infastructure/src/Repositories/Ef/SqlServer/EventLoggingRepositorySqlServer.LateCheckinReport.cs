using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
// ReSharper disable ConvertPropertyToExpressionBody

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// Returns rows from sharding table displaying user checkin that occurred after shift start for shift by date
        /// </summary>
        /// <param name="customerId">Customer filter</param>
        /// <param name="userId">User filter, if -1 then all users retrieved</param>
        /// <param name="userGroupId">User group filter,if -1 then all groups retrieved</param>
        /// <param name="taskId">Task filter, if -1 then all shifts retrieved</param>
        /// <param name="start">Cursor start time</param>
        /// <param name="end">Cursor end time</param>
        /// <param name="startIndex">start index</param>
        /// <param name="count">count</param>
        /// <returns>List of the IVLogging rows representing the ShardingReports</returns>
        public IList<ReportLateCheckinView> GetLateCheckinReport(long customerId, long userId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            var lateList = new List<ReportLateCheckinView>();
            var users = GetUsers(userGroupId, userId);
            var tasks = getAllTasks();

            // End date only holds the day, so move it to the last second of that day
            if (start != end || start == start.Date)
            {
                // Turns a date-only end into the last second of that day, e.g. 2024-03-05 00:00
                // becomes 2024-03-05 23:59:59. When start equals end at a time other than midnight
                // this is skipped, so the range covers only that instant and the day loop runs once.
                var copyEndTime = end.AddDays(1).AddSeconds(-1);
                end = copyEndTime;
            }

            // Grab all check ins and checkouts over the selected time period
            foreach (var user in users)
            {

                // Runs one query per user over the whole range. The per-day split is then done in
                // memory.
                var queryResults = CheckInCheckOutQrySqlServer.ExecuteSelect
                    (
                        _connectionString, 
                        1, 
                        2, 
                        user.UserId,
                        userGroupId,
                        customerId,
                        taskId,
                        start,
                        end,
                        -1,
                        -1
                    );

                // For each day determine the check in time for the shift, then subtract the shift
                //  start time to get time late
                // Add the difference to the Checkin object
                for (var beginDay = start; beginDay <= end; beginDay = beginDay.AddDays(1))
                {
                    var nextDayStart = beginDay.AddDays(1);

                    // A row belongs to the day whose midnight-to-midnight window holds its
                    // TaskStartSeconds (the instance start). Grouping by TaskId gives one report row per task per
                    // day.
                    var groupedChekinCheckout = queryResults.Where(x => x.TaskStartSeconds >= beginDay                                                             
                                                          && x.TaskStartSeconds < nextDayStart)
                                               .GroupBy(c => c.TaskId);

                    foreach (var logEntriesForTask in groupedChekinCheckout)
                    {
                        // Picks the earliest non-null check-in of the day for this task. Groups
                        // with no check-in at all are skipped.
                        var last = logEntriesForTask.Where(x => x.CheckInTS.HasValue).
                                OrderBy(x => x.CheckInTS).FirstOrDefault();

                        if (last == null)
                        {
                            continue;
                        }
                        
                        var lastCheck = last;
                        // First throws if the task id is not among the loaded tasks. Every
                        // TaskId returned must therefore exist in getAllTasks.
                        var task = tasks.First(t => t.TaskId == lastCheck.TaskId);
                            
                        var report = new ReportLateCheckinView()
                        {
                            InstanceDate = beginDay,
                            EmployeeCode = user.StringField1,
                            UserId = user.UserId,
                            FullName = user.FirstName + " " + user.LastName,
                            LoginName = user.LoginName,
                            ShiftId = task.TaskId,
                            ShiftName = task.Description,
                            ShiftStartTime = last.TaskStartSeconds,
                            CheckInTime = last.CheckInTS,
                        };

                        // DateTime.MinValue is treated as "no check-in" and is shown as null.
                        if (report.CheckInTime == DateTime.MinValue)
                        {
                            report.CheckInTime = null;
                        }

                        report.LateHours = null;
                        if (last.CheckInTS != null && last.CheckInTS != DateTime.MinValue)
                        {
                            // Determine the number of hours late to display
                            report.LateHours = last.CheckInTS - last.TaskStartSeconds;

                            // Only zero or positive lateness is kept, so a check-in exactly at
                            // shift start counts as late with 00:00:00. Early check-ins are
                            // dropped.
                            if (report.LateHours >= new TimeSpan(0, 0, 0))
                            {
                                lateList.Add(report);
                            }
                        }
                    }
                }
            }

            // Report order is by day ascending, and within a day the latest arrivals come first.
            lateList = lateList.OrderBy(x => x.InstanceDate).ThenByDescending(x => x.LateHours).ToList();

            return lateList;
        }

        private List<UserSqlServer> GetUsers(long groupId, long userId)
        {
            List<UserSqlServer> userList = new List<UserSqlServer>();

            // Filtered by User and Group
            using (NCheckDbContextSqlServer dbContext = CreateNcheckDbContext())
            {
                // With a group filter, only members of that group are returned. Otherwise all
                // members of groups whose UserGroupRole is 4 are returned, each user once even when
                // in several of them. In both cases userId -1 means every user.
                if (groupId != -1)
                {
                    userList = new List<UserSqlServer>(
                        dbContext.UserToUserGroupSqlServers
                            .Include(t => t.UserSqlServer)
                            .Where(ug => ug.UserGroupSqlServer.UserGroupId == groupId)
                            .Where(u => userId == -1 || u.UserId == userId)
                            .Select(x => x.UserSqlServer));
                }
                // Filtered by User
                else
                {
                    userList = new List<UserSqlServer>(
                    dbContext.UserToUserGroupSqlServers
                        .Include(t => t.UserGroupSqlServer)
                        .Include(t => t.UserSqlServer)
                        .Where(t => t.UserGroupSqlServer.UserGroupRole == 4)
                        .Where(u => userId == -1 || u.UserId == userId)
                        .Select(x => x.UserSqlServer).AsEnumerable().GroupBy(u => u.UserId).Select(u => u.First()));
                }

                return userList;
            }
        }

        private List<long> GetUserIds(long groupId, long userId)
        {
            List<long> userList = new List<long>();

            // Filtered by User and Group
            using (NCheckDbContextSqlServer dbContext = CreateNcheckDbContext())
            {
                if (groupId != -1)
                {
                    userList = new List<long>(
                        dbContext.UserToUserGroupSqlServers
                            .Where(ug => ug.UserGroupSqlServer.UserGroupId == groupId)
                            .Where(u => userId == -1 || u.UserId == userId)
                            .Select(x => x.UserId));
                }
                // Filtered by User
                else
                {
                    userList = new List<long>(
                    dbContext.UserToUserGroupSqlServers.Include(t => t.UserGroupSqlServer)
                        .Where(t => t.UserGroupSqlServer.UserGroupRole == 4)
                        .Where(u => userId == -1 || u.UserId == userId)
                        .Select(x => x.UserId));
                }

                return userList;
            }
        }

        public void AddLocationInToHistory(GeoLocationHistoryImpl loc)
        {
            // Locations with a NaN latitude or longitude are ignored (NaN never equals itself).
            if (loc == null || !(loc.Lat == loc.Lat) || !(loc.Lon == loc.Lon))
            {
                return;
            }
            using (var dbContext = CreateNcheckDbContext())
            {
                // Change tracking is off, so Add and Remove alone mark entries. Nothing else
                // relies on change detection before SaveChanges.
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                // select Settings from Settings where SettingsKey='GeoLocationHistoryLimit'
                var maxCountLocationsInBealtime = 100;

                // The limit defaults to 100 when the setting is absent. If the value is present
                // but unparsable, TryParse sets the limit to 0.
                var historyLimitSettings = dbContext.SettingsSqlServers.FirstOrDefault(settings => settings.SettingsKey == "GeoLocationHistoryLimit");
                if (historyLimitSettings != null)
                {
                    int.TryParse(historyLimitSettings.SettingsValue, out maxCountLocationsInBealtime);
                }

                // At most one entry is removed per call, so a history already over the limit
                // shrinks by only one each time.
                if (dbContext.GeoLocationHistorySqlServers.Count() >= maxCountLocationsInBealtime)
                {
                    // The removal is only persisted by the SaveChanges below. If the location is a
                    // duplicate, nothing is saved and the removal is discarded.
                    dbContext.GeoLocationHistorySqlServers.Remove(dbContext.GeoLocationHistorySqlServers.First());
                }

                // A duplicate means an exact match on both Lat and Lon. Altitude is not compared.
                var geoLocationHistorySqlServer = dbContext.GeoLocationHistorySqlServers.FirstOrDefault(historyLoc => historyLoc.Lat == loc.Lat && historyLoc.Lon == loc.Lon);
                if (geoLocationHistorySqlServer == null)
                {
                    // An altitude of 0 is stored as -1, and the caller's object is changed as
                    // well.
                    if (loc.Alt == 0)
                    {
                        loc.Alt = -1;
                    }
                    var geoLocation = AutoMapper.Mapper.Map<GeoLocationHistorySqlServer>(loc);
                    dbContext.GeoLocationHistorySqlServers.Add(geoLocation);
                    dbContext.SaveChanges();
                }
            }
        }
    }
}
