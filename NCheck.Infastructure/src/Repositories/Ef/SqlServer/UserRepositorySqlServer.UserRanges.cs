/*
 * Reads users from SQL Server through a new context per call and turns the rows into User objects,
 * either one user by id or a page of users. GetUser either maps the whole row with Mapper or
 * projects a fixed set of columns, replacing nulls with fixed defaults. Both range methods clamp a
 * negative start to zero and page by ascending UserId. When the table has no more rows than the
 * start index, they return an empty list without querying for rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using AutoMapper;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public User GetUser(long id, bool loadImage)
        {
            // Each call opens its own context, and the using block disposes it on every exit,
            // including both early returns.
            using (var context = NewContext())
            {
                if (loadImage)
                {
                    // With the photo, FirstOrDefault yields null when no row has this
                    // id, and null is returned as in the other branch.
                    return Mapper.Map<User>(context.UserSqlServers.FirstOrDefault(u => u.UserId == id));
                }
                else
                {
                    // The projection reads only the listed columns and swaps nulls for defaults:
                    // ModifiedDate becomes DateTime.MinValue, Status becomes NotDefined, each
                    // LongField becomes -1 and DisablePassword becomes false.
                    var p = context.UserSqlServers.Where(u => u.UserId == id).Select(u =>
                        new User()
                        {
                            UserId = u.UserId,
                            FirstName = u.FirstName,
                            LastName = u.LastName,
                            LoginName = u.LoginName,
                            EmailAddress = u.Email,
                            CreatedDate = u.CreatedDate,
                            CustomerId = u.CustomerId,
                            ModifiedDate = u.ModifiedDate ?? DateTime.MinValue,
                            Status = u.Status == null ? UserStatus.NotDefined : (UserStatus)u.Status,
                            SystemId = u.SystemId,
                            StringField1 = u.StringField1,
                            StringField2 = u.StringField2,
                            StringField3 = u.StringField3,
                            StringField4 = u.StringField4,
                            StringField5 = u.StringField5,
                            LongField1 = u.LongField1 ?? -1,
                            LongField2 = u.LongField2 ?? -1,
                            LongField3 = u.LongField3 ?? -1,
                            LongField4 = u.LongField4 ?? -1,
                            LongField5 = u.LongField5 ?? -1,
                            DisablePassword = u.DisablePassword ?? false,
                        }
                    ).FirstOrDefault();
                    // FirstOrDefault gives null when no row has this id, and the method then falls
                    // through to the final null.
                    if (p != null)
                    {
                        // Copies each projected value into a fresh User, so any User property not
                        // listed here keeps its default value.
                        var newU = new User()
                        {
                            UserId = p.UserId,
                            FirstName = p.FirstName,
                            LastName = p.LastName,
                            LoginName = p.LoginName,
                            EmailAddress = p.EmailAddress,
                            CreatedDate = p.CreatedDate,
                            CustomerId = p.CustomerId,
                            ModifiedDate = p.ModifiedDate,
                            Status = p.Status,
                            SystemId = p.SystemId,
                            StringField1 = p.StringField1,
                            StringField2 = p.StringField2,
                            StringField3 = p.StringField3,
                            StringField4 = p.StringField4,
                            StringField5 = p.StringField5,
                            LongField1 = p.LongField1,
                            LongField2 = p.LongField2,
                            LongField3 = p.LongField3,
                            LongField4 = p.LongField4,
                            LongField5 = p.LongField5,
                            DisablePassword = p.DisablePassword
                        };
                        return newU;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The Obsolete attribute makes the compiler warn each caller and point it to
        /// GetRangeWithParams.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use GetRangeWithParams")]
        public IList<User> GetRangeById(int startIndex, int count)
        {
            List<User> list = new List<User>();
            using (var context = NewContext())
            {

                // A negative start, such as -3, is treated as 0, so paging begins at the lowest
                // UserId.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // With 10 rows, a startIndex of 9 passes and returns at most one user, while 10
                // fails and leaves the list empty.
                if (context.UserSqlServers.Count() > startIndex)
                {
                    list = Mapper.Map<List<UserSqlServer>, List<User>>(context.UserSqlServers.OrderBy(u => u.UserId).Skip(startIndex).Take(count).ToList());
                }

            }

            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use GetRangeWithParams")]
        public IList<User> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            List<User> list = new List<User>();
            using (var context = NewContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // The count covers every customer's rows, not just this customer's. So with 100
                // rows overall, a start of 5 and 3 rows for this customer, the query still runs
                // and Skip returns nothing.
                if (context.UserSqlServers.Count() > startIndex)
                {
                    // Rows are ordered by UserId and then filtered to this customer, so Skip and
                    // Take page only through that customer's users.
                    list = Mapper.Map<List<UserSqlServer>, List<User>>(context.UserSqlServers.OrderBy(u => u.UserId).Where(u => u.CustomerId == customerId).Skip(startIndex).Take(count).ToList());
                }
            }

            return list;
        }

    }
}
