/*
 * Reads and writes the SQLite Entity Framework store behind the event logging repository. The late
 * check-in report gets users through GetUsers and fetches each user's check-ins for the whole
 * range once. It then walks the range day by day and keeps, per task, the earliest check-in that
 * has a task start. Rows are returned when that check-in is at or after the start, ordered by day
 * and then by lateness. GetUserIds applies the same group and user filters but returns only ids.
 * The location methods cap and extend a geo-location history table and map a user group's
 * restricted locations to core models, each opening and disposing its own DbContext.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using User = NCheck.Infastructure.Repositories.Ef.SQLite.User;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Rows are collected user by user in the order GetUsers returns them and are only sorted
        /// once every user has been processed.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public IList<ReportLateCheckinView> GetLateCheckinReport( long customerId, long userId, long userGroupId, long taskId, DateTime start, DateTime end, int startIndex, int count )
        {
            var res = new List<ReportLateCheckinView>();

            List<User> users = GetUsers( userGroupId, userId ); //List of users for the given group

            List<Task> tasks = GetAllDayTasks(); // List of all tasks - mapping of shiftId to ShiftName can be done here

            DateTime nextDayStart;

            // Unless start equals end at a time other than midnight, end is moved to one second
            // before the day after end, so the whole last day is included, also for a single day
            // given as the same midnight date. Example: end 2015-03-10 00:00 becomes
            // 2015-03-10 23:59:59.
            if( start != end || start == start.Date )
            {
                nextDayStart = end.AddDays( 1 );
                end = nextDayStart.AddSeconds( -1 );
            }

            foreach( var user in users )
            {
                // beginDay keeps the time of day of start, so each window runs from that time to
                // the same time the next day; start 08:00 gives windows 08:00 to 08:00.
                DateTime beginDay = start;

                // One query per user covers the whole range, and the day loop below then filters
                // the resulting list in memory.
                List<NCheck.Infastructure.Util.CheckInCheckOutHelperView> CheckInsForDay = NCheck.Infastructure.Util.CheckInCheckOutQry.ExecuteSelect( _connectionString, 1, 2, user.UserId, userGroupId, customerId, taskId, start, end, -1, -1 );

                while( ( beginDay <= end ) )
                {
                    nextDayStart = beginDay.AddDays( 1 );

                    // The window is half-open, so a check-in exactly at nextDayStart is counted on
                    // the following day rather than twice.
                    var groupedItems = CheckInsForDay.Where( i => i.CheckInTS >= beginDay && i.CheckInTS < nextDayStart && i.UserId == user.UserId ).GroupBy( ci => ci.TaskId );

                    foreach( var shiftGroup in groupedItems )
                    {

                        // The ascending order picks the earliest check-in of the task that day,
                        // whatever the variable is called. Check-ins without a task start are
                        // ignored, and if none remain, no row is produced for that task and day.
                        var lastCheckin = shiftGroup.Where( s => s.TaskStartSeconds != null ).OrderBy( ci => ci.CheckInTS ).FirstOrDefault();

                        if( lastCheckin != null ) // If there are checkins for this task at that day for this user
                        {
                            // First throws if the task list holds no task with this id.
                            var currShift = tasks.First(t => t.TaskId == lastCheckin.TaskId);

                            var evt = new ReportLateCheckinView
                            {
                                InstanceDate = beginDay,
                                EmployeeCode = user.StringField1,
                                UserId = user.UserId,
                                FullName = string.Format("{0} {1}", user.FirstName, user.LastName),
                                LoginName = user.LoginName,
                                ShiftId = currShift.TaskId,
                                ShiftName = currShift.Description,
                                ShiftStartTime = lastCheckin.TaskStartSeconds,
                                CheckInTime = lastCheckin.CheckInTS
                            };

                            // A MinValue check-in time is treated as no check-in and shown as
                            // null.
                            if( evt.CheckInTime == DateTime.MinValue )
                                evt.CheckInTime = null;

                            // LateHours stays null unless a real check-in time exists, and a null
                            // LateHours compares false against zero below, so such a row is
                            // dropped.
                            evt.LateHours = null;

                            if( lastCheckin.CheckInTS != null && lastCheckin.CheckInTS != DateTime.MinValue )
                            {
                                // Example: a shift start of 08:00 and a check-in at 08:15 give
                                // 00:15:00, so the row is kept. A check-in at 07:50 gives a
                                // negative span and the row is dropped, while exactly 08:00 gives
                                // zero and the row is kept.
                                evt.LateHours = lastCheckin.CheckInTS - lastCheckin.TaskStartSeconds;

                                if( evt.LateHours >= new TimeSpan( 0, 0, 0 ) ) // take only the late checkins from the shift start. 
                                    res.Add( evt );

                            }

                        }
                    }

                    beginDay = beginDay.AddDays( 1 );
                }
            }

            // Within the same day, the largest lateness comes first.
            res = (res.OrderBy(r => r.InstanceDate).ThenByDescending(r => r.LateHours)).ToList();

            return res;

        }

        /// <summary>
        /// A group id of -1 means every group with role 4, and a user id of -1 means every user.
        /// With a group id of -1, each user appears once even when in several matching groups.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private List<User> GetUsers( long groupId, long userId )
        {

            var res = new List<User>();

            using( var db = GetDbContext() )
            {

                IQueryable<UserToUserGroup> userGroups;

                if( groupId != -1 )
                {

                    userGroups = db.UserToUserGroups.Include( i => i.User )
                                                    .Where( g => g.UserGroup.UserGroupId == groupId);
                    if (userId != -1 )
                        userGroups = userGroups.Where(g => g.UserId == userId);

                        // Building the list here runs the query while the context is still open.
                        res = new List<User>( userGroups.Select( s => s.User ) );
                }
                else
                {
                    userGroups = db.UserToUserGroups.Include( i => i.User ).Include( g => g.UserGroup )
                                                    .Where( g => g.UserGroup.UserGroupRole == 4 ); // 4 - NCheck user only

                    if( userId != -1 )
                        userGroups = userGroups.Where( g => g.UserId == userId );

                    // AsEnumerable moves the grouping into memory, and only the first row per
                    // UserId is kept.
                    res = new List<User>( userGroups.Select( s => s.User ).AsEnumerable().GroupBy( u => u.UserId ).Select( u => u.First() ) );
                }
                
            }

            return res;
        }

        /// <summary>
        /// Uses the same group and user filters as GetUsers but returns only ids. With a group id
        /// of -1 there is no grouping, so a user in several role-4 groups appears once per
        /// membership.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private List<long> GetUserIds( long groupId, long userId )
        {

            var res = new List<long>();

            using( var db = GetDbContext() )
            {

                IQueryable<UserToUserGroup> userGroups;

                if( groupId != -1 )
                {

                    userGroups = db.UserToUserGroups.Where(g => g.UserGroup.UserGroupId == groupId);
                    if( userId != -1 )
                        userGroups = userGroups.Where( g => g.UserId == userId );

                    res = new List<long>(userGroups.Select(s => s.UserId));

                }
                else
                {
                    userGroups = db.UserToUserGroups.Include( i => i.User )
                                                    .Where( g => g.UserGroup.UserGroupRole == 4 ); // 4 - NCheck user only

                    if( userId != -1 )
                        userGroups = userGroups.Where( g => g.UserId == userId );

                    res = new List<long>(userGroups.Select(s => s.UserId));
                }

            }

            return res;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public void AddLocationInToHistory( GeoLocationHistoryImpl loc )
        {
            if (loc == null)
                return;

            using (var db = GetDbContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;

                int maxNoLocations = 100;

                var maxLocations = db.Settings.Where(s => s.SettingsKey == "MaxNoLarssonLocations").FirstOrDefault();

                if(maxLocations != null)
                {
                    // A setting value that fails to parse leaves the cap at 0, because TryParse
                    // sets its out value to 0 on failure.
                    Int32.TryParse(maxLocations.SettingsValue, out maxNoLocations);
                }

                // At most one row is removed per call. The removal is saved only by the
                // SaveChanges below, which runs only when no row has the new Lat and Lon.
                if (db.GeoLocationHistories.Count() >= maxNoLocations)
                {
                    db.GeoLocationHistories.Remove(db.GeoLocationHistories.First());
                }

                // Matching uses exact equality on Lat and Lon; if a row matches, nothing is added.
                var dbLoc = db.GeoLocationHistories.Where(i => i.Lat == loc.Lat && i.Lon == loc.Lon).FirstOrDefault();
                if (dbLoc == null)
                {
                    if (loc.Alt == 0)
                        loc.Alt = -1; //Prevents S-Utiltiy from default initializing altitude to 0 (work around for NetDuino)

                    var l2 = Mapper.Map<GeoLocationHistory>(loc);
                    db.GeoLocationHistories.Add(l2);
                    db.SaveChanges();
                }
            }

            
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public List<Core.Model.GeoLocation> GetRestrictedLocationsForUserGroup(long userGroupId)
        {
            using (var db = GetDbContext())
            {
                var res = new List<Core.Model.GeoLocation>();
                    
                // ToList runs the query, with GeoLocation loaded, before mapping and inside the
                // context. A group with no rows yields an empty list.
                var rLocs = db.GeoLocationToUserGroups.Include(i => i.GeoLocation).Where(r=>r.UserGroupId == userGroupId).ToList();

                foreach (var rLoc in rLocs)
                {
                    res.Add(Mapper.Map<Core.Model.GeoLocation>(rLoc.GeoLocation));
                }

                return res;
            }
        }
    }
}
