/*
 * Reads and edits the geographic location restrictions attached to users and user groups, and
 * reads the location history, through Entity Framework against SQL Server. Each method opens its
 * own context from CreateNcheckDbContext and disposes it before returning, so no tracked entities
 * carry over between calls. The read methods turn stored rows into core model objects with
 * AutoMapper. The attach methods insert new location rows plus link rows inside one transaction.
 * The detach methods delete only link rows and log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        public List<GeoLocation> GetRestrictedLocationsForUserGroup(long userGroupId)
        {
            using (var context = CreateNcheckDbContext())
            {
                var geoLocations = new List<GeoLocation>();
                // Include loads each link row's location in the same query, so the
                // GeoLocationSqlServer navigation is filled before the context is disposed.
                var geoLocGroupQuery = context.GeoLocationToUserGroupSqlServers.Include(t => t.GeoLocationSqlServer);

                // ToList runs the query before mapping begins; a group with no links yields an
                // empty list, not null.
                foreach (var geoLoc in geoLocGroupQuery.Where(t => t.UserGroupId == userGroupId).ToList())
                {
                    geoLocations.Add(Mapper.Map<GeoLocation>(geoLoc.GeoLocationSqlServer));
                }

                return geoLocations;
            }
        }

        public List<GeoLocation> GetRestrictedLocationsForUser(long userId)
        {
            using (var context = CreateNcheckDbContext())
            {
                var geoLocations = new List<GeoLocation>();
                // Same pattern as the group lookup, but against the per-user link table.
                var geoLocUserQuery = context.GeoLocationToUserSqlServers.Include(t => t.GeoLocationSqlServer);

                foreach (var geoLoc in geoLocUserQuery.Where(t => t.UserId == userId).ToList())
                {
                    geoLocations.Add(Mapper.Map<GeoLocation>(geoLoc.GeoLocationSqlServer));
                }

                return geoLocations;
            }
        }

        /// <summary>
        /// Returns every history row in a single list, with no paging or filter.
        /// </summary>
        public List<GeoLocationHistoryImpl> GetLocationHistory()
        {
            using (var context = CreateNcheckDbContext())
            {
                var geoLocationHistory = new List<GeoLocationHistoryImpl>();

                var query = context.GeoLocationHistorySqlServers;
                // Sorting by Id descending puts the highest Id first, and each row is mapped while
                // the context is still open.
                foreach (var geoLoc in query.OrderByDescending(t => t.Id))
                {
                    geoLocationHistory.Add(Mapper.Map<GeoLocationHistoryImpl>(geoLoc));
                }

                return geoLocationHistory;
            }
        }

        /// <summary>
        /// Every location passed in becomes a new location row; existing locations are never
        /// reused, so attaching the same location twice stores two copies.
        /// </summary>
        public void AttachLocationRestrictionForUserGroup(long userGroupId, IList<GeoLocation> locations)
        {
            using (var context = CreateNcheckDbContext())
            {
                var success = true;

                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var geoLoc in locations)
                        {
                            var newLocation = Mapper.Map<GeoLocationSqlServer>(geoLoc);

                            context.GeoLocationSqlServers.Add(newLocation);
                            // Saving here makes the database insert the location now, so
                            // newLocation.LocationId is known when the link row on the next line
                            // is built.
                            context.SaveChanges();
                            // The link row is only queued here; it is written by the SaveChanges
                            // in the finally block, or by the next loop pass.
                            context.GeoLocationToUserGroupSqlServers.Add(new GeoLocationToUserGroupSqlServer { UserGroupId = userGroupId, GeoLocId = newLocation.LocationId });
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure marks the attempt as failed so the finally block rolls back,
                        // and the exception is passed on to the caller.
                        success = false;
                        throw;
                    }
                    finally
                    {
                        // On success the remaining queued link is saved and everything is
                        // committed together. On failure the rollback also removes the location
                        // rows already saved inside the loop. An empty list commits an empty
                        // transaction.
                        if (success)
                        {
                            context.SaveChanges();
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

        /// <summary>
        /// Works the same as the group version but links each new location to a single user.
        /// </summary>
        public void AttachLocationRestrictionForUser(long userId, IList<GeoLocation> locations)
        {
            using (var context = CreateNcheckDbContext())
            {
                var success = true;

                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (var geoLoc in locations)
                        {
                            var newLocation = Mapper.Map<GeoLocationSqlServer>(geoLoc);
                            context.GeoLocationSqlServers.Add(newLocation);
                            // Saved immediately so the generated LocationId is available to the
                            // user link row.
                            context.SaveChanges();
                            context.GeoLocationToUserSqlServers.Add(new GeoLocationToUserSqlServer { UserId = userId, GeoLocId = newLocation.LocationId });
                        }
                    }
                    catch (Exception)
                    {
                        success = false;
                        throw;
                    }
                    finally
                    {
                        if (success)
                        {
                            // The last link row is saved only here, just before commit.
                            context.SaveChanges();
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

        public void DetachLocationRestrictionForUserGroup(long userGroupId, long locationId)
        {
            using (var context = CreateNcheckDbContext())
            {
                try
                {
                    // A locationId of -1 removes every link for the group; any other value removes
                    // only the link to that one location. The location rows themselves stay in
                    // place.
                    if (locationId == -1)
                    {
                        context.GeoLocationToUserGroupSqlServers.RemoveRange(context.GeoLocationToUserGroupSqlServers.Where(t => t.UserGroupId == userGroupId));
                    }
                    else
                    {
                        context.GeoLocationToUserGroupSqlServers.RemoveRange(context.GeoLocationToUserGroupSqlServers.Where(t => t.GeoLocId == locationId && t.UserGroupId == userGroupId));
                    }

                    context.SaveChanges();
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown, so a caller cannot tell whether anything
                    // was removed.
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                }
            }
        }

        public void DetachLocationRestrictionForUser(long userId, long locationId)
        {
            using (var context = CreateNcheckDbContext())
            {
                try
                {
                    // As in the group version, -1 clears all of the user's links and any other
                    // value targets one location.
                    if (locationId == -1)
                    {
                        context.GeoLocationToUserSqlServers.RemoveRange(context.GeoLocationToUserSqlServers.Where(t => t.UserId == userId));
                    }
                    else
                    {
                        context.GeoLocationToUserSqlServers.RemoveRange(context.GeoLocationToUserSqlServers.Where(t => t.GeoLocId == locationId && t.UserId == userId));
                    }

                    context.SaveChanges();
                }
                catch (Exception e)
                {
                    // The failure is only logged, so the caller continues as though the removal
                    // worked.
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                }
            }
        }
    }
}
