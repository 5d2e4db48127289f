/*
 * Reads and clears user-related SQL Server data for the user repository, mapping stored entities
 * to core model types with AutoMapper's static Mapper. Each method opens its own context from
 * NewContext and disposes it before returning, so calls share no state beyond the database. Bulk
 * removal uses raw SQL, while location and device lookups go through LINQ queries with eager
 * Include paths.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        /// <summary>
        /// Each statement runs as its own command with no enclosing transaction, so a failure part
        /// way leaves earlier tables already emptied. Returns true whenever no exception is thrown.
        /// </summary>
        public bool RemoveAll()
        {

            using (var db = NewContext())
            {
                // Link tables are emptied before UserSqlServers because their rows reference
                // users by foreign key; SQL Server refuses TRUNCATE on a referenced table, so
                // users are removed with DELETE, which keeps the built-in user 1 as the SQLite
                // repository does; moving that line first would throw.
                db.Database.ExecuteSqlCommand(@"TRUNCATE TABLE UserToDeviceSqlServers");
                db.Database.ExecuteSqlCommand(@"TRUNCATE TABLE UserToUserGroupSqlServers");
                db.Database.ExecuteSqlCommand(@"TRUNCATE TABLE GeoLocationToUserSqlServers");
                db.Database.ExecuteSqlCommand(@"DELETE FROM UserSqlServers WHERE UserId != 1");
            }
            return true;
        }

        /// <summary>
        /// TRUNCATE empties the table in one statement without per-row deletes. It returns true
        /// unless the command throws.
        /// </summary>
        public bool RemoveAllIdentificationRecords()
        {
            using (var db = NewContext())
            {
                db.Database.ExecuteSqlCommand(@"TRUNCATE TABLE IdentificationRecordSqlServers");
            }
            return true;
        }

        /// <summary>
        /// Unions restrictions reached through every group the user belongs to with those linked to
        /// the user directly, without removing duplicates. Example: groups A (locations 1, 2) and B
        /// (location 2) plus a direct link to 3 give [1, 2, 2, 3]. It returns an empty list when
        /// nothing matches.
        /// </summary>
        public IList<GeoLocation> GetAllLocationRestrictions(long userId)
        {
            var result = new List<GeoLocation>();


            using (var db = NewContext())
            {
                // Entities here are only read and mapped, so change detection is not needed.
                db.Configuration.AutoDetectChangesEnabled = false;
                // The Include chain loads each group, its location links and the linked locations
                // in the same query, so the loops below read navigation properties that are
                // already filled.
                var userToUserGroupServer= db.UserToUserGroupSqlServers
                                            .Include(x => x.UserGroupSqlServer)
                                            .Include(x => x.UserGroupSqlServer.GeoLocationToUserGroupSqlServers)
                                            .Include(x => x.UserGroupSqlServer.GeoLocationToUserGroupSqlServers.Select(y => y.GeoLocationSqlServer))
                                            .Where(x => x.UserId == userId)
                                            .ToList();

                foreach (var userToUserGroup in userToUserGroupServer)
                {
                    foreach (var geouser in userToUserGroup.UserGroupSqlServer.GeoLocationToUserGroupSqlServers)
                    {
                        result.Add(Mapper.Map<GeoLocation>(geouser.GeoLocationSqlServer));
                    }

                }
                // Direct user-to-location links are a separate table and are appended after the
                // group-derived entries.
                var geoLocationUserServer = db.GeoLocationToUserSqlServers.Include(x => x.GeoLocationSqlServer)
                    .Where(x => x.UserId == userId)
                    .ToList();

                foreach (var geoloc in geoLocationUserServer)
                {
                    result.Add(Mapper.Map<GeoLocation>(geoloc.GeoLocationSqlServer));
                }
            }

            return result;
        }

        /// <summary>
        /// Both ids must match the same link row, so a device linked only to other users yields
        /// null. Mapping happens inside the using block, while the included user is still attached
        /// to a live context.
        /// </summary>
        public User GetUserByDeviceId(long userId, long deviceId)
        {
            using (var db = NewContext())
            {


                var item = db.UserToDeviceSqlServers.Include(x => x.UserSqlServer)
                    .FirstOrDefault(x => x.DeviceId == deviceId
                                    && x.UserId == userId);

                if (item != null)
                {
                    return Mapper.Map<User>(item.UserSqlServer);
                }


            }

            return null;
        }

        public User GetUserByDeviceId(string userName, long deviceId)
        {
            using (var db = NewContext())
            {


                // Login names are compared case-insensitively by upper-casing both sides. If
                // several links match, FirstOrDefault with no ordering returns whichever row the
                // database yields first.
                var item = db.UserToDeviceSqlServers.Include(x => x.UserSqlServer)
                    .FirstOrDefault(x => x.DeviceId == deviceId
                                    && x.UserSqlServer.LoginName.ToUpper() == userName.ToUpper());

                if (item != null)
                {
                    return Mapper.Map<User>(item.UserSqlServer);
                }


            }

            return null;
        }
    }
}
