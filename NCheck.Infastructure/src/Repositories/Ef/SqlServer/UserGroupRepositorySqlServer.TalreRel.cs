using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// The members of IUserGroupRepository that come from the TalreRel edition, written against
    /// this class's context factory and identification types.
    /// </summary>
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {
        /// <summary>
        /// Gets the users for the username.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <param name="loadImage">if set to <c>true</c> [load image].</param>
        /// <returns>
        /// Return a list of users
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<User> GetUsersByUserName(string userName, IList<long> userGroupIds, bool loadImage = false)
        {
            // The result holds at most one user, the first login-name match, and is empty when
            // none matches; userName is the only filter applied.
            IList<User> users = new List<User>();
            using (var db = Context())
            {
                // Configure the context
                db.Configuration.AutoDetectChangesEnabled = false;
                User user;
                if (loadImage)
                {
                    // Only the loadImage path materialises the whole UserSqlServer entity; the
                    // else path projects a fixed column list so that unlisted columns, such as
                    // image data, are not read.
                    UserSqlServer userSqlServer = db.UserSqlServers
                                        .Where(f => f.LoginName.ToUpper() == userName.ToUpper())
                                        .FirstOrDefault();

                    // The login name is compared again in memory with invariant-culture
                    // case-insensitive rules, so a row returned by the database comparison is kept
                    // only when it also passes this check.
                    if (userSqlServer != null && userSqlServer.LoginName.Equals(userName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        user = Mapper.Map<User>(userSqlServer);
                    }
                    else
                    {
                        user = null;
                    }
                }
                else
                {
                    // The projection must stay in step with the UserSqlServer initializer below; a
                    // column added to one and not the other reaches the mapped User as its default
                    // value.
                    var usersNw = db.UserSqlServers.Where(f => f.LoginName.ToUpper() == userName.ToUpper())
                                                 .Select(f => new
                                                 {
                                                     f.CreatedDate,
                                                     f.CustomerId,
                                                     f.Email,
                                                     f.FirstName,
                                                     f.LastName,
                                                     f.UserId,
                                                     f.LoginName,
                                                     f.ModifiedDate,
                                                     f.Status,
                                                     f.SystemId,
                                                     f.StringField1,
                                                     f.StringField2,
                                                     f.StringField3,
                                                     f.StringField4,
                                                     f.StringField5,
                                                     f.LongField1,
                                                     f.LongField2,
                                                     f.LongField3,
                                                     f.LongField4,
                                                     f.LongField5
                                                 }).FirstOrDefault();
                    if (usersNw != null)
                    {
                        // A UserSqlServer is rebuilt from the projected fields so the existing
                        // UserSqlServer-to-User mapping can be reused for both paths.
                        user = Mapper.Map<User>(
                            new UserSqlServer()
                            {
                                CreatedDate = usersNw.CreatedDate,
                                CustomerId = usersNw.CustomerId,
                                Email = usersNw.Email,
                                FirstName = usersNw.FirstName,
                                LastName = usersNw.LastName,
                                UserId = usersNw.UserId,
                                LoginName = usersNw.LoginName,
                                ModifiedDate = usersNw.ModifiedDate,
                                Status = usersNw.Status,
                                SystemId = usersNw.SystemId,
                                StringField1 = usersNw.StringField1,
                                StringField2 = usersNw.StringField2,
                                StringField3 = usersNw.StringField3,
                                StringField4 = usersNw.StringField4,
                                StringField5 = usersNw.StringField5,
                                LongField1 = usersNw.LongField1,
                                LongField2 = usersNw.LongField2,
                                LongField3 = usersNw.LongField3,
                                LongField4 = usersNw.LongField4,
                                LongField5 = usersNw.LongField5,
                            });
                    }
                    else
                    {
                        user = null;
                    }
                }
                if (user != null)
                {
                    users.Add(user);
                }
                return users;
            }
        }

        /// <summary>
        /// Determines whether [is unique user name] [the specified user name].
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns>
        ///   <c>true</c> if [is unique user name] [the specified user name]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUniqueUserName(long customerId, string userName)
        {
            using (var db = Context())
            {
                // Both names are upper-cased and then compared ignoring case, and only login names
                // within customerId are checked.
                UserSqlServer user = (from f in db.UserSqlServers
                                      where f.CustomerId == customerId && f.LoginName.ToUpper() == userName.ToUpper()
                                      select f).FirstOrDefault();
                // True when no login name in this customer matches.
                return (user == null);
            }
        }

        /// <summary>
        /// Determines whether [is unique string value] [the specified string value].
        /// </summary>
        /// <param name="stringValue">The string value.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <returns>
        ///   <c>true</c> if [is unique string value] [the specified string value]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUniqueStringField1Value(string stringValue, IList<long> userGroupIds)
        {
            using (var db = Context())
            {
                var userIds = GetUserGroupUserIds(db, userGroupIds, DateTime.MinValue);
                // Each id costs a separate Find call; the loop stops at the first user whose
                // StringField1 equals stringValue ignoring case.
                foreach (long item in userIds)
                {
                    UserSqlServer user = db.UserSqlServers.Find(item);
                    // Users with a null StringField1 never count as a clash, and an id with no
                    // user row is skipped.
                    if (user != null && user.StringField1 != null && user.StringField1.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            // With no groups or no users in them there is nothing to clash with, so the value
            // counts as unique.
            return true;
        }

        /// <summary>
        /// Get User Group Users
        /// </summary>
        /// <param name="userGroupIds">List of user group id</param>
        /// <returns>The user ids</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<long> GetUserGroupUserIds(List<long> userGroupIds)
        {
            using (var db = Context())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query while the context is still open, before the using block
                // disposes it.
                return GetUserGroupUserIds(db, userGroupIds, DateTime.MinValue).ToList();
            }
        }

        /// <summary>
        /// Determines whether [is unique RFID] [the specified customer id].
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <returns>
        ///   <c>true</c> if [is unique RFID] [the specified customer id]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUniqueRfid(long customerId, long userId, byte[] password)
        {
            using (var db = Context())
            {
                // Configure the context
                db.Configuration.AutoDetectChangesEnabled = false;

                // The match is on type and the exact card bytes only; customerId is not part of
                // the filter, so a card held in any customer clashes.
                var data = db.IdentificationRecordSqlServers.Where(f => f.IdentificationType == (long)IdentificationType.RfidTag && f.IdentificationValue == password);
                var identificationRecord = data.FirstOrDefault();
                if (identificationRecord == null)
                    return (true);
                // A card already held by the same user counts as unique, so re-saving a user's own
                // card passes.
                return (identificationRecord.UserId == userId);
            }
        }

        /// <summary>
        /// Determines whether [is unique barcode] [the specified customer id].
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <returns>
        ///   <c>true</c> if [is unique barcode] [the specified customer id]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsUniqueBarcode(long customerId, long userId, byte[] password)
        {
            using (var db = Context())
            {
                // Configure the context
                db.Configuration.AutoDetectChangesEnabled = false;

                // As with RFID, only the barcode type and the exact bytes are matched and
                // customerId is not used.
                var data = db.IdentificationRecordSqlServers.Where(f => f.IdentificationType == (long)IdentificationType.Barcode && f.IdentificationValue == password);
                var identificationRecord = data.FirstOrDefault();
                if (identificationRecord == null)
                    return (true);
                // A barcode already held by the same user counts as unique.
                return (identificationRecord.UserId == userId);
            }
        }

        /// <summary>
        /// Gets the customer to user group custom fields.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>Return a list of custom fields</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<CustomerToUserGroupCustom> GetCustomerToUserGroupCustomFields(long customerId)
        {
            using (var db = Context())
            {
                // ToList runs the query before the context is disposed and before mapping; an
                // unknown customer gives an empty list.
                var custom = db.CustomerToUserGroupCustomSqlServers.Where(s => s.CustomerId == customerId).ToList();
                return Mapper.Map<List<CustomerToUserGroupCustomSqlServer>, List<CustomerToUserGroupCustom>>(custom);
            }
        }

        /// <summary>
        /// Gets the user count by user group ids.
        /// </summary>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <param name="loadImage">if set to <c>true</c> [load image].</param>
        /// <returns>Return the number of distinct attached users</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetAttachedUsersCount(IList<long> userGroupIds, bool loadImage = false)
        {
            List<long> userIds = new List<long>();
            using (var db = Context())
            {
                // Each group id runs its own query, so a list of n groups costs n round trips, and
                // an empty list returns 0 without querying.
                foreach (long item in userGroupIds)
                {
                    long id = item;
                    // The captured copy id is used in the query instead of the loop variable item.
                    foreach (var data in db.UserToUserGroupSqlServers.Where(f => f.UserGroupId == id))
                    {
                        // A user that belongs to several of the groups is counted once;
                        // List.Contains makes this quadratic in the number of links read.
                        if (!userIds.Contains(data.UserId))
                        {
                            userIds.Add(data.UserId);
                        }
                    }
                }
            }
            return userIds.Count;
        }

        /// <summary>
        /// The ids of the members of the listed groups, each once (the twin of the SQLite
        /// UserGroupRepository helper); DateTime.MinValue means no modified-date filter.
        /// </summary>
        private IEnumerable<long> GetUserGroupUserIds(NCheckDbContextSqlServer context, IEnumerable<long> userGroupIds, DateTime updatedAfter)
        {
            List<long> retunedUserGroupUserIds = new List<long>();
            foreach (long id in userGroupIds)
            {
                var userGroupUsers = context.UserToUserGroupSqlServers.Where(u => u.UserGroupId == id);
                if (updatedAfter != DateTime.MinValue)
                {
                    userGroupUsers = userGroupUsers.Where(u => u.UserSqlServer.ModifiedDate >= updatedAfter);
                }
                foreach (var user in userGroupUsers)
                {
                    if (!retunedUserGroupUserIds.Contains(user.UserId))
                    {
                        retunedUserGroupUserIds.Add(user.UserId);
                    }
                }
            }
            return retunedUserGroupUserIds;
        }
    }
}
