/*
 * Deletes and reads identification records, and looks up user groups, customer custom-field rows
 * and users, all through the SQL Server Entity Framework context. Entity rows are turned into core
 * model types with the static AutoMapper Mapper. Each method opens its own
 * NCheckDbContextSqlServer in a using block, so calls share no context or tracked entities and
 * need no particular order. Each delete is committed with one SaveChanges per call.
 */
#region Using

using System.Linq.Expressions;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        public bool ClearIdentificationRecords(long userId)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The matching rows are loaded and marked deleted, and SaveChanges deletes them.
                // The method returns true whether any rows matched or not.
                ctx.IdentificationRecordSqlServers.RemoveRange(ctx.IdentificationRecordSqlServers.Where(
                    x => x.UserId == userId));

                ctx.SaveChanges();
                return true;
            }
        }

        public IList<long> GetIdentificationRecordIds(long userId, IdentificationType idType)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Only the key column is projected, so the image and value data are not read for
                // this lookup.
                return
                    ctx.IdentificationRecordSqlServers.Where(x => x.UserId == userId && x.IdentificationType == (long) idType)
                        .Select(x => x.IdentificationRecordId)
                        .ToList();
            }
        }

        public IList<IdentificationRecord> GetIdentificationRecords(long userId, IdentificationType idType, bool loadImages)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var ret =
                    Mapper.Map<List<IdentificationRecordSqlServer>, List<IdentificationRecord>>(
                        ctx.IdentificationRecordSqlServers.Where(
                            x => x.UserId == userId && x.IdentificationType == (long) idType).ToList());

                // Images are still loaded from the database and mapped. They are only nulled in
                // the returned list, so setting loadImages to false trims what callers hold, not
                // what the query reads.
                if (!loadImages)
                {
                    foreach (var item in ret)
                        item.Image = null;
                }

                return ret;
            }
        }

        public bool RemoveIdentificationRecords(IList<long> identificationRecordIds)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Stub entities carrying only the key are attached and then marked deleted, so
                // rows are deleted without first being read. An id with no row makes SaveChanges
                // fail because the delete affects zero rows. A repeated id makes the second Attach
                // fail, since the context already tracks that key.
                foreach (var id in identificationRecordIds)
                {
                    var item = new IdentificationRecordSqlServer() { IdentificationRecordId = id };
                    ctx.IdentificationRecordSqlServers.Attach(item);
                    ctx.IdentificationRecordSqlServers.Remove(item);
                }

                ctx.SaveChanges();
                return true;
            }
        }

        public bool RemoveIdentificationRecordsType(long userId, int idType)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Unlike ClearIdentificationRecords, this filters on type as well as user, so
                // records of other types for the same user remain.
                ctx.IdentificationRecordSqlServers.RemoveRange(ctx.IdentificationRecordSqlServers.Where(
                    x => x.UserId == userId && x.IdentificationType == idType));

                ctx.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Only the first record with type 12 among the customer's users is removed, and the call
        /// returns true whether or not one was found.
        /// </summary>
        public bool RemoveWebIdentificationRecords(string customerId)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // A non-numeric customerId throws FormatException. A null customerId converts to
                // 0.
                long custId = System.Convert.ToInt64(customerId);
                var webRecord = ctx.IdentificationRecordSqlServers.FirstOrDefault(
                    x => x.IdentificationType == 12 && x.UserSqlServer.CustomerId == custId);
                if (webRecord != null)
                {
                    ctx.IdentificationRecordSqlServers.Remove(webRecord);
                    ctx.SaveChanges();
                }

                return true;
            }
        }

        public IList<UserGroup> GetAttachedUserGroups(long userId)
        {
            IList<UserGroup> ret = new List<UserGroup>();

            using (var ctx = new NCheckDbContextSqlServer())
            {
                // The link rows are streamed while another query runs for each one, so a user in
                // three groups costs four round trips.
                var attachedUserGroups = ctx.UserToUserGroupSqlServers.Where(x => x.UserId == userId);
                foreach (var userToUserGroup in attachedUserGroups)
                {
                    // First throws InvalidOperationException if a link row points at a group id
                    // with no UserGroup row.
                    var item =
                            Mapper.Map<UserGroup>(ctx.UserGroupSqlServers.First(x => x.UserGroupId == userToUserGroup.UserGroupId));
                    if (item != null)
                    {
                        ret.Add(item);
                    }
                }
            }

            return ret;
        }

        public IList<CustomerToUserCustom> GetCustomerToUserCustomFields(long customerId)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                var temp = ctx.CustomerToUserCustomSqlServers.Where(x => x.CustomerId == customerId).ToList();
                return Mapper.Map<List<CustomerToUserCustomSqlServer>, List<CustomerToUserCustom>>(temp);
            }
        }

        public User GetUserByUserName(string userName)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Both sides are upper-cased, so "Admin" and "ADMIN" match the same login. The
                // first match is returned, or null when none is found.
                return
                  Mapper.Map<User>(ctx.UserSqlServers.FirstOrDefault(
                      x => x.LoginName.ToUpper() == userName.ToUpper()));
            }
        }

        public User GetUserByEmployeeCode(string empCode)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // The employee code is matched exactly against StringField1, with no case folding.
                return
                    Mapper.Map<User>(
                        ctx.UserSqlServers.FirstOrDefault(x => x.StringField1 == empCode));
            }
        }

        public User GetUserByIdentificationValue(IdentificationType idType, byte[] identificationValue)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Include loads the user and its group in the same query, so the mapping below has
                // both before the context is disposed. The byte array is compared by value in SQL,
                // and the first record of that type with equal bytes wins.
                var idRec =
                    ctx.IdentificationRecordSqlServers.Include("UserSqlServer.UserGroupSqlServer").FirstOrDefault(x => x.IdentificationType == (long)idType && x.IdentificationValue == identificationValue);
                if (idRec != null)
                {
                    return Mapper.Map<User>(idRec.UserSqlServer);
                }
            }

            return null;
        }

        public byte[] GetUserPhoto(long userId)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // A null return means either that no user has this id or that the user has no
                // photo. Callers cannot tell these cases apart.
                var temp = ctx.UserSqlServers.FirstOrDefault(x => x.UserId == userId);
                if (temp != null)
                {
                    return temp.Photo;
                }

                return null;
            }
        }
    }
}
