/*
 * Reads users from the SQLite data context, either a single user by id or pages of users ordered
 * by UserId. GetUser opens a context for each call. With loadImage set, it loads the whole entity
 * and maps it through AutoMapper. Otherwise it queries only a fixed set of columns and builds the
 * core model by hand, filling in defaults for nulls. Both range methods clamp a negative start
 * index and check the total user count. They then skip and take in UserId order and map the
 * resulting list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Module.Utility;
using NCheck.Infastructure.Interfaces.Repositories;

// ReSharper disable once CheckNamespace
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using AutoMapper;
    using NCheck.Core.Model;

    public partial class UserRepository : IUserRepository
    {
        #region Interface methods
        public Core.Model.User GetUser(long id, bool loadImage)
        {
            Core.Model.User user;

            // All querying and mapping happen inside this using block, so every value is read
            // before the context is disposed.
            using (var db = GetContext())
            {
                if (loadImage)
                {
                    // First throws when no user has this id, while the projection branch below
                    // yields null in that case.
                    var userUi = db.Users.First(u => u.UserId == id);

                    user = Mapper.Map<Core.Model.User>(userUi);
                }
                else
                {
                    // Only the listed columns are selected, so the full entity is not
                    // materialized. FirstOrDefault gives null when no row matches.
                    var userUi = db.Users.Where(u => u.UserId == id).Select(u => new
                    {
                        u.UserId,
                        u.FirstName,
                        u.LastName,
                        u.LoginName,
                        u.Email,
                        u.CreatedDate,
                        u.CustomerId,
                        u.ModifiedDate,
                        u.SystemId,
                        u.Status,
                        u.StringField1,
                        u.StringField2,
                        u.StringField3,
                        u.StringField4,
                        u.StringField5,
                        u.LongField1,
                        u.LongField2,
                        u.LongField3,
                        u.LongField4,
                        u.LongField5,
                        u.DisablePassword,
                    }).FirstOrDefault();

                    if (userUi != null)
                    {
                        // Null columns get fallback values: ModifiedDate becomes
                        // DateTime.MinValue, Status becomes Blocked, each LongField becomes -1 and
                        // DisablePassword becomes false. For example, a row with LongField2 null
                        // and Status null yields LongField2 = -1 and Status = Blocked.
                        user = new Core.Model.User
                        {
                            UserId = userUi.UserId,
                            FirstName = userUi.FirstName,
                            LastName = userUi.LastName,
                            LoginName = userUi.LoginName,
                            EmailAddress = userUi.Email,
                            CreatedDate = userUi.CreatedDate,
                            CustomerId = userUi.CustomerId,
                            ModifiedDate = userUi.ModifiedDate == null ? DateTime.MinValue : userUi.ModifiedDate.Value,
                            Status = userUi.Status == default(long?) ? UserStatus.Blocked : (UserStatus)userUi.Status,
                            SystemId = userUi.SystemId,
                            StringField1 = userUi.StringField1,
                            StringField2 = userUi.StringField2,
                            StringField3 = userUi.StringField3,
                            StringField4 = userUi.StringField4,
                            StringField5 = userUi.StringField5,
                            LongField1 = userUi.LongField1 ?? -1,
                            LongField2 = userUi.LongField2 ?? -1,
                            LongField3 = userUi.LongField3 ?? -1,
                            LongField4 = userUi.LongField4 ?? -1,
                            LongField5 = userUi.LongField5 ?? -1,
                            DisablePassword = userUi.DisablePassword ?? false
                        };
                    }
                    else
                    {
                        // A missing user gives the type's default instead of an exception.
                        user = default(Core.Model.User);
                    }

                }
            }

            return user;
        }

        /// <summary>
        /// Use GetRangeWithParams
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [Obsolete("Use GetRangeWithParams")]
        public System.Collections.Generic.IList<Core.Model.User> GetRangeById(int startIndex, int count)
        {
            var users = new List<Core.Model.User>();

            using (var db = GetContext())
            {
                // A negative start is treated as 0, so Skip always receives a non-negative offset.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // The count covers every user. With 10 users and startIndex 10, the page query is
                // skipped and the empty list is returned.
                if (db.Users.Count() > startIndex)
                {
                    // Ordering by UserId before Skip keeps pages consistent. For example,
                    // startIndex 20 and count 10 return the 21st to 30th users by id.
                    users = Mapper.Map<List<User>,List<Core.Model.User>>(
                        db.Users.OrderBy(u => u.UserId)
                            .Skip(startIndex)
                            .Take(count)
                            .ToList());
                }
            }

            return users;
        }

        /// <summary>
        /// Use GetRangeWithParams
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [Obsolete("Use GetRangeWithParams")]
        public System.Collections.Generic.IList<Core.Model.User> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var users = new List<Core.Model.User>();

            using (var db = GetContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // This guard compares against all users, not only this customer's. A start beyond
                // the customer's own rows still runs the query and gets an empty page.
                if (db.Users.Count() > startIndex)
                {
                    // The customer filter is applied before Skip and Take, so the offset counts
                    // only this customer's users in UserId order.
                    users = Mapper.Map<List<User>, List<Core.Model.User>>(
                        db.Users.OrderBy(u => u.UserId)
                            .Where(u => u.CustomerId == customerId)
                            .Skip(startIndex)
                            .Take(count)
                            .ToList());
                }
            }

            return users;
        }
        #endregion
    }
}
