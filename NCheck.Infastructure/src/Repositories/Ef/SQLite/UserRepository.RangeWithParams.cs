/*
 * Reads one page of a customer's users from the Entity Framework context, ordered by first name,
 * and returns them as core model objects. Optional filters drop blocked or deleted users. The
 * result then takes one of two paths: full entities converted by AutoMapper, or a column
 * projection built inside the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.Entity;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        #region User...
        /// <summary>
        /// Returns users of customerId, excluding UserId 1, sorted by FirstName. A count of -1
        /// returns every matching user instead of a page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<NCheck.Core.Model.User> GetRangeWithParams(long customerId, int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted)
        {
            // Starts empty, so callers get an empty list rather than null when the start index is
            // past the table size.
            List<NCheck.Core.Model.User> users = new List<NCheck.Core.Model.User>();
            // Every query is materialized with ToList before the context is disposed at the end of
            // this block, so no deferred query outlives it.
            using (NCheckDbContext dbContext = GetContext())
            {
                // Nothing here is saved, so automatic change detection is switched off for this
                // read-only work.
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                // Negative start indexes are clamped to 0, so for example -5 behaves like 0.
                if (startIndex < 0) startIndex = 0;
                // This counts all users in the table, not only this customer's. With 50 rows in
                // total, a startIndex of 50 skips the query and returns the empty list.
                if (dbContext.Users.Count() > startIndex)
                {
                    // LINQ to Entities needs an ordering before Skip, and sorting by FirstName
                    // also keeps pages stable between calls.
                    var usersInCustomer = dbContext.Users.OrderBy(u => u.FirstName)
                                .Where(u => u.CustomerId == customerId && u.UserId != 1); ;


                    // The filters extend the deferred query, so each one becomes part of a single
                    // SQL statement.
                    if (!loadBlocked)
                        usersInCustomer = usersInCustomer.Where(u => u.Status != (long)UserStatus.Blocked);
                    if (!loadDeleted)
                        usersInCustomer = usersInCustomer.Where(u => u.Status != (long)UserStatus.Deleted);


                    // With loadImage, whole entity rows are loaded and mapped. Otherwise only the
                    // listed columns are projected.
                    if (loadImage)
                    {
                        #region KullanıcıResmiOlsa
                        // With startIndex 20 and count 10, the database returns rows 21 to 30 of
                        // the sorted set.
                        if (startIndex != -1 && count != -1)
                        {
                            // Skip and Take run in the database; ToList loads the entities, and
                            // AutoMapper then converts them to core users.
                            users = Mapper.Map<List<User>, List<NCheck.Core.Model.User>>(usersInCustomer.Skip(startIndex).Take(count).ToList());
                        }
                        else
                        {
                            // A count of -1 maps every matching entity without paging.
                            users = Mapper.Map<List<User>, List<NCheck.Core.Model.User>>(usersInCustomer.ToList());
                        }
                        #endregion
                    }
                    else
                    {
                        if (startIndex != -1 && count != -1)
                        {
                            // The projection fills null columns with fixed values: Status becomes
                            // 0, ModifiedDate becomes the current time, and each LongField becomes
                            // -1.
                            users = usersInCustomer.Skip(startIndex).Take(count)
                                .Select(user => new NCheck.Core.Model.User
                                {
                                    CustomerId = user.CustomerId,
                                    UserId = user.UserId,
                                    SystemId = user.SystemId,
                                    LoginName = user.LoginName,
                                    FirstName = user.FirstName,
                                    LastName = user.LastName,
                                    EmailAddress = user.Email,
                                    Status = (UserStatus)(user.Status ?? 0),
                                    CreatedDate = user.CreatedDate,
                                    ModifiedDate = user.ModifiedDate ?? DateTime.Now,
                                    StringField1 = user.StringField1,
                                    StringField2 = user.StringField2,
                                    StringField3 = user.StringField3,
                                    StringField4 = user.StringField4,
                                    StringField5 = user.StringField5,
                                    LongField1 = user.LongField1 ?? -1,
                                    LongField2 = user.LongField2 ?? -1,
                                    LongField3 = user.LongField3 ?? -1,
                                    LongField4 = user.LongField4 ?? -1,
                                    LongField5 = user.LongField5 ?? -1,
                                    DisablePassword = (Boolean)user.DisablePassword
                                })
                                .ToList();
                        }
                        else
                        {
                            // This is the same projection with no Skip or Take, used when count is
                            // -1.
                            users = usersInCustomer
                                .Select(user => new NCheck.Core.Model.User
                                {
                                    CustomerId = user.CustomerId,
                                    UserId = user.UserId,
                                    SystemId = user.SystemId,
                                    LoginName = user.LoginName,
                                    FirstName = user.FirstName,
                                    LastName = user.LastName,
                                    EmailAddress = user.Email,
                                    Status = (UserStatus)(user.Status ?? 0),
                                    CreatedDate = user.CreatedDate,
                                    ModifiedDate = user.ModifiedDate ?? DateTime.Now,
                                    StringField1 = user.StringField1,
                                    StringField2 = user.StringField2,
                                    StringField3 = user.StringField3,
                                    StringField4 = user.StringField4,
                                    StringField5 = user.StringField5,
                                    LongField1 = user.LongField1 ?? -1,
                                    LongField2 = user.LongField2 ?? -1,
                                    LongField3 = user.LongField3 ?? -1,
                                    LongField4 = user.LongField4 ?? -1,
                                    LongField5 = user.LongField5 ?? -1,
                                    DisablePassword = (Boolean)user.DisablePassword

                                })
                                .ToList();
                        }
                    }
                }
            }
            // Contains the requested page, or is empty when the start index was past the table's
            // total row count.
            return users;
        }
        #endregion
    }
}
