/*
 * Reads and changes the links between geolocations and users or user groups, and reads location
 * history and event log images. Each method opens its own context from GetDbContext and disposes
 * it before returning, so every list it returns is fully read and mapped with AutoMapper from
 * entity types into core model types. The attach methods insert new location rows and link rows
 * inside one transaction. The detach and image methods log any exception and return normally
 * instead of rethrowing. A value of -1 drops a filter or paging argument: userId, shiftId,
 * locationId, startIndex or count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using System.Runtime.CompilerServices;
using System.Data.Entity;
using System.Collections;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<NCheck.Core.Model.GeoLocation> GetRestrictedLocationsForUser(long userId)
        {
            // Include loads each link's GeoLocation in the same query, and ToList reads every
            // matching link before the context is disposed, so the mapping works on entities that
            // are already loaded.
            using (var dbContext = GetDbContext())
            {
                List<NCheck.Core.Model.GeoLocation> result = new List<NCheck.Core.Model.GeoLocation>();
                var temp = dbContext.GeoLocationToUsers.Include("GeoLocation").Where(c => c.UserId == userId);
                foreach (GeoLocationToUser geoloc in temp.ToList())
                {
                    result.Add(Mapper.Map<NCheck.Core.Model.GeoLocation>(geoloc.GeoLocation));
                }
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<GeoLocationHistoryImpl> GetLocationHistory()
        {
            using (var dbContext = GetDbContext())
            {
                List<GeoLocationHistoryImpl> result = new List<GeoLocationHistoryImpl>();
                // Rows are enumerated straight from the query, newest first by descending Id. The
                // whole table is read and mapped while the context is still open.
                foreach (var geolocHistory in dbContext.GeoLocationHistories.OrderByDescending(c => c.Id))
                {
                    result.Add(Mapper.Map<GeoLocationHistoryImpl>(geolocHistory));
                }
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AttachLocationRestrictionForUserGroup(long userGroupId, IList<NCheck.Core.Model.GeoLocation> locations)
        {
            using (var dbContext = GetDbContext())
            {
                bool toComplete = true;
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        // Each location is saved on its own so that the database assigns its
                        // LocationId, which the link row then uses. The link rows are saved only
                        // by the SaveChanges in finally, which still runs inside the transaction.
                        // An empty list commits nothing new.
                        foreach (var item in locations)
                        {
                            GeoLocation geoloc = Mapper.Map<GeoLocation>(item);
                            dbContext.GeoLocations.Add(geoloc);
                            dbContext.SaveChanges();
                            dbContext.GeoLocationToUserGroups.Add(new GeoLocationToUserGroup
                            {
                                UserGroupId = userGroupId,
                                GeoLocId = geoloc.LocationId
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception turns into a rollback of every location and link added in
                        // this call, and the exception is rethrown to the caller.
                        toComplete = false;
                        throw;
                    }
                    finally
                    {
                        if (toComplete)
                        {
                            // Reached only when the loop finished without an exception. It saves
                            // the pending link rows, and the commit then makes the location rows
                            // and link rows permanent together.
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }

                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AttachLocationRestrictionForUser(long userId, IList<NCheck.Core.Model.GeoLocation> locations)
        {
            using (var dbContext = GetDbContext())
            {
                bool toComplete = true;
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    try
                    {
                        // Follows the same steps as the group variant: save each location to get
                        // its generated LocationId, queue a GeoLocationToUser link, and save all
                        // links at the end.
                        foreach (var item in locations)
                        {
                            GeoLocation geoloc = Mapper.Map<GeoLocation>(item);
                            dbContext.GeoLocations.Add(geoloc);
                            dbContext.SaveChanges();
                            dbContext.GeoLocationToUsers.Add(new GeoLocationToUser
                            {
                                UserId = userId,
                                GeoLocId = geoloc.LocationId
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // The whole batch is rolled back on any failure and the exception is
                        // rethrown.
                        toComplete = false;
                        throw;
                    }
                    finally
                    {
                        if (toComplete)
                        {
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }

                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DetachLocationRestrictionForUserGroup(long userGroupId, long locationId)
        {
            using (var dbContext = GetDbContext())
            {
                try
                {
                    // With -1, only the first link found for the group is removed, not every link.
                    // When no row matches, First throws, and the catch below logs it so the caller
                    // sees no error.
                    if (locationId == -1)
                    {
                        dbContext.GeoLocationToUserGroups.Remove(dbContext.GeoLocationToUserGroups.First(c => c.UserGroupId == userGroupId));
                    }
                    else
                    {
                        dbContext.GeoLocationToUserGroups.Remove(dbContext.GeoLocationToUserGroups.First(c => c.GeoLocId == locationId && c.UserGroupId == userGroupId));
                    }
                    dbContext.SaveChanges();
                }
                catch (Exception e)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DetachLocationRestrictionForUser(long userId, long locationId)
        {
            using (var dbContext = GetDbContext())
            {
                try
                {
                    // The same rule applies to users: -1 removes only the first link found for the
                    // user, and a missing link is logged rather than thrown.
                    if (locationId == -1)
                    {
                        dbContext.GeoLocationToUsers.Remove(dbContext.GeoLocationToUsers.First(c => c.UserId == userId));
                    }
                    else
                    {
                        dbContext.GeoLocationToUsers.Remove(dbContext.GeoLocationToUsers.First(c => c.GeoLocId == locationId && c.UserId == userId));
                    }
                    dbContext.SaveChanges();
                }
                catch (Exception e)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<EventLogImage> GetEventLogImages(long userId, long shiftId, DateTime from, DateTime to, int startIndex, int count)
        {
            List<EventLogImage> result = new List<EventLogImage>();
            using (var dbContext = GetDbContext())
            {
                try
                {
                    // When the range spans different calendar days, to is moved one day forward
                    // less one second. A to at midnight of day D becomes 23:59:59 of D, so that
                    // whole day is included. A range within one day is left as given.
                    if (from.Date != to.Date)
                    {
                        to = to.AddDays(1).AddSeconds(-1);
                    }
                    // -1 for startIndex or count asks for every row, unpaged.
                    if (startIndex == -1 || count == -1)
                    {
                        startIndex = 0;
                        // Skip(0) with Take(int.MaxValue) returns all matching rows through the
                        // same query shape that paged calls use.
                        count = int.MaxValue;
                    }
                    List<EventLogData> logs = null;
                    // Picks one of four query shapes: user and shift, user only, shift only, or
                    // neither. Each shape orders by TimeStamp ascending before Skip and Take, so
                    // pages follow time order.
                    if (userId != -1)
                    {
                        if (shiftId != -1)
                        {
                            logs = dbContext.EventLogDatas.Include("EventLog").Where(x => x.EventLog.UserId == userId && x.EventLog.TaskId == shiftId && x.TimeStamp >= from && x.TimeStamp <= to).OrderBy(x => x.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }
                        else
                        {
                            logs = dbContext.EventLogDatas.Include("EventLog").Where(x => x.EventLog.UserId == userId && x.TimeStamp >= from && x.TimeStamp <= to).OrderBy(x => x.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }
                    }
                    else
                    {
                        if (shiftId != -1)
                        {
                            logs = dbContext.EventLogDatas.Include("EventLog").Include("EventLog.User").Where(x => x.TimeStamp >= from && x.EventLog.TaskId == shiftId && x.TimeStamp <= to).OrderBy(x => x.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }
                        else
                        {
                            logs = dbContext.EventLogDatas.Include("EventLog").Include("EventLog.User").Where(x => x.TimeStamp >= from && x.TimeStamp <= to).OrderBy(x => x.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }
                    }
                    // Every branch above assigns logs, so this check matters only if no branch
                    // ran.
                    if (logs != null)
                    {
                        foreach (var log in logs)
                        {
                            EventLogImage image = new EventLogImage();
                            // The employee code comes from the user's StringField1, while UserId
                            // is read from the event log row itself.
                            image.EmployeeCode = log.EventLog.User.StringField1;
                            image.ImageBytes = log.Image;
                            image.LoginName = log.EventLog.User.LoginName;
                            image.TimeStamp = log.TimeStamp;
                            image.UserId = log.EventLog.UserId;
                            result.Add(image);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged, and the list built so far is returned. It is empty if
                    // the query itself failed.
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
                return result;
            }
        }
    }
}
