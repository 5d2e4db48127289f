/*
 * Reads one page of a customer's users from SQL Server through an Entity Framework context and
 * returns them as core User objects. The query is built in steps: it filters and orders the rows,
 * drops blocked or deleted users unless asked for, and then pages with Skip/Take. The rows become
 * User objects in one of two ways. If loadImage is true, whole entity rows are loaded and passed
 * to AutoMapper; otherwise the query selects only the listed columns straight into User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Runtime.CompilerServices;
using Module.Utility;
using System.Data.Entity;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<User> GetRangeWithParams(long customerId, int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted)
        {
            // This list starts empty and is returned unchanged when startIndex is at or past the
            // row count.
            IList<User> listUsers = new List<User>();

            // Every query below ends in ToList inside this block, so the results are loaded before
            // the context is disposed. Running the query after the block would fail.
            using (var ctx = NewContext())
            {
                // The entities here are only read, so the context does not need to run automatic
                // change detection.
                ctx.Configuration.AutoDetectChangesEnabled = false;

                // A negative start is treated as the first row: startIndex -5 becomes 0.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // This counts the whole UserSqlServers set, not just this customer's rows or the
                // rows left after the status filters. Passing the check can still give an empty
                // page. Example: 100 rows in total with startIndex 100 skips the query and returns
                // the empty list.
                if (ctx.UserSqlServers.Count() > startIndex)
                {
                    // Ordering by FirstName comes before Skip/Take so pages are cut from a sorted
                    // sequence; Entity Framework requires an ordered query before Skip. Users
                    // sharing a first name are then ordered by UserId, so their order across pages
                    // is fixed.
                    var userSqlServerResult = (from item in ctx.UserSqlServers.OrderBy(x => x.FirstName).ThenBy(x => x.UserId)
                                         where item.CustomerId == customerId
                                         && item.UserId != 1 //super user
                                         select item);

                    #region load by status --if you want load by status
                    // Each Where is added to the same IQueryable, so all the filters run as one
                    // SQL query when ToList is called.
                    if (!loadBlocked)
                    {
                        userSqlServerResult = userSqlServerResult.Where(x => x.Status != (int?)UserStatus.Blocked);
                    }
                    if (!loadDeleted)
                    {
                        userSqlServerResult = userSqlServerResult.Where(x => x.Status != (int?)UserStatus.Deleted);
                    }

                    #endregion

                    #region loadImage
                    // When true, whole rows go to AutoMapper. When false, only the columns in the
                    // projection below are selected.
                    if (loadImage)
                    {
                        if (startIndex != -1 && count != -1)
                        {
                            // Skip and Take run after the customer and status filters, so the page
                            // is cut from the matching rows only. Example: startIndex 40 with
                            // count 20 gives the 41st to 60th matching users.
                            listUsers = Mapper.Map<List<UserSqlServer>, List<User>>((userSqlServerResult.Skip(startIndex).Take(count)).ToList());
                        }
                        else
                        {
                            // A count of -1 reaches this branch and returns every matching row,
                            // with no Skip.
                            listUsers = Mapper.Map<List<UserSqlServer>, List<User>>(userSqlServerResult.ToList());
                        }
                    }
                    else
                    {
                        if (startIndex != -1 && count != -1)
                        {
                            // The projection runs inside the query, so only these columns are
                            // read. Null values get defaults: Status becomes Active, ModifiedDate
                            // the current time, each LongField -1, and DisablePassword false.
                            listUsers =
                                               (from item in userSqlServerResult.Skip(startIndex).Take(count)
                                                select new User()
                                                {
                                                    CustomerId = item.CustomerId,
                                                    UserId = item.UserId,
                                                    SystemId = item.SystemId,
                                                    LoginName = item.LoginName,
                                                    FirstName = item.FirstName,
                                                    LastName = item.LastName,
                                                    EmailAddress = item.Email,

                                                    Status = (UserStatus)(item.Status ?? (int)UserStatus.Active),
                                                    CreatedDate = item.CreatedDate,
                                                    ModifiedDate = item.ModifiedDate ?? DateTime.Now,
                                                    StringField1 = item.StringField1,
                                                    StringField2 = item.StringField2,
                                                    StringField3 = item.StringField3,
                                                    StringField4 = item.StringField4,
                                                    StringField5 = item.StringField5,
                                                    LongField1 = (item.LongField1 ?? -1), //numeric
                                                    LongField2 = (item.LongField2 ?? -1), //numeric
                                                    LongField3 = (item.LongField3 ?? -1), //numeric
                                                    LongField4 = (item.LongField4 ?? -1), //numeric
                                                    LongField5 = (item.LongField5 ?? -1), //numeric
                                                    DisablePassword = item.DisablePassword ?? false
                                                }).ToList<User>();
                        }
                        else
                        {
                            // The same projection without paging. It is used when count is -1.
                            listUsers =
                            (from item in userSqlServerResult
                             select new User()
                             {
                                 CustomerId = item.CustomerId,
                                 UserId = item.UserId,
                                 SystemId = item.SystemId,
                                 LoginName = item.LoginName,
                                 FirstName = item.FirstName,
                                 LastName = item.LastName,
                                 EmailAddress = item.Email,

                                 Status = (UserStatus)(item.Status ?? (int)UserStatus.Active),
                                 CreatedDate = item.CreatedDate,
                                 ModifiedDate = item.ModifiedDate ?? DateTime.Now,
                                 StringField1 = item.StringField1,
                                 StringField2 = item.StringField2,
                                 StringField3 = item.StringField3,
                                 StringField4 = item.StringField4,
                                 StringField5 = item.StringField5,
                                 LongField1 = (item.LongField1 ?? -1), //numeric
                                 LongField2 = (item.LongField2 ?? -1), //numeric
                                 LongField3 = (item.LongField3 ?? -1), //numeric
                                 LongField4 = (item.LongField4 ?? -1), //numeric
                                 LongField5 = (item.LongField5 ?? -1), //numeric
                                 DisablePassword = item.DisablePassword ?? false
                             }).ToList<User>();
                        }
                    }
                    #endregion
                }
            }

            // The list holds mapped User objects in FirstName, then UserId order. It is empty when
            // the start check fails.
            return listUsers;
        }
    }
}
