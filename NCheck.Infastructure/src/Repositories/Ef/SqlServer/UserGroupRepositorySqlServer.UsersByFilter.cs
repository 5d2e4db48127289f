/*
 * Loads the users attached to a list of user groups from SQL Server and narrows them by one field
 * chosen by name. The method opens its own context and gets the member ids from
 * GetUserGroupUserIds. It then runs one projected query per id and maps each row to a User,
 * turning nullable columns into fixed defaults. Finally it filters the list in memory with a
 * switch on the lower-case filter key, where each branch converts the string value to the field's
 * type. Every query runs inside the one using block, so nothing is read from the database after
 * the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserGroupRepositorySqlServer : IUserGroupRepository
    {

        /// <summary>
        /// The JIT is told never to inline this method, so it always keeps its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<User> GetAttachedUsersToUserGroupByFilter(List<long> userGroupIds, string filterField, string value)
        {
            IList<User> users = new List<User>();
            using (var dbContext = new NCheckDbContextSqlServer())
            {
                // The ids are materialised with ToList before the loop, so the id reader is closed
                // before the per-id queries below run on the same context.
                IList<long> userIds = GetUserGroupUserIds(dbContext, userGroupIds, DateTime.MinValue).ToList();
                // Each id costs one round trip to the database, so 50 ids mean 50 queries. If the
                // id list holds the same value twice, that user is added twice.
                foreach (var id in userIds)
                {
                    User user = null;

                    // The anonymous projection loads only the listed columns, not the whole user
                    // entity.
                    var query = dbContext.UserSqlServers.Where(u => u.UserId == id).Select(x =>
                        new
                        {
                            x.CreatedDate,
                            x.CustomerId,
                            x.Email,
                            x.FirstName,
                            x.LastName,
                            x.UserId,
                            x.LoginName,
                            x.ModifiedDate,
                            x.Status,
                            x.SystemId,
                            x.StringField1,
                            x.StringField2,
                            x.StringField3,
                            x.StringField4,
                            x.StringField5,
                            x.LongField1,
                            x.LongField2,
                            x.LongField3,
                            x.LongField4,
                            x.LongField5,
                            x.DisablePassword
                        });

                    // FirstOrDefault returns null when no row has this id, and such ids are
                    // skipped without any error.
                    var xxx = query.FirstOrDefault();
                    if (xxx != null)
                    {
                        // Nullable columns get fixed defaults here. A null ModifiedDate becomes
                        // DateTime.MinValue, a null Status becomes (UserStatus)0, a null
                        // LongFieldN becomes -1 and a null DisablePassword becomes false. The
                        // filters below see these defaults, so a row with a NULL LongField2
                        // matches filter key "longfiled2" with value "-1".
                        user = new User
                        {
                            CreatedDate = xxx.CreatedDate,
                            CustomerId = xxx.CustomerId,
                            EmailAddress = xxx.Email,
                            FirstName = xxx.FirstName,
                            LastName = xxx.LastName,
                            UserId = xxx.UserId,
                            LoginName = xxx.LoginName,
                            ModifiedDate = xxx.ModifiedDate ?? DateTime.MinValue,
                            Status = (UserStatus) (xxx.Status ?? 0),
                            SystemId = xxx.SystemId,
                            StringField1 = xxx.StringField1,
                            StringField2 = xxx.StringField2,
                            StringField3 = xxx.StringField3,
                            StringField4 = xxx.StringField4,
                            StringField5 = xxx.StringField5,
                            LongField1 = xxx.LongField1 ?? -1,
                            LongField2 = xxx.LongField2 ?? -1,
                            LongField3 = xxx.LongField3 ?? -1,
                            LongField4 = xxx.LongField4 ?? -1,
                            LongField5 = xxx.LongField5 ?? -1,
                            DisablePassword = xxx.DisablePassword ?? false
                        };
                        users.Add(user);
                    }
                }
                // filterList starts as a copy of every loaded user. It is returned unchanged when
                // filterField is null, empty or not one of the exact lower-case keys below, so
                // "Email" returns all users.
                IList<User> filterList = users.ToList();
                if (!string.IsNullOrEmpty(filterField))
                {
                    switch (filterField)
                    {
                        case "createddate":
                            {
                                DateTime date = new DateTime();
                                // If the value cannot be parsed, date stays at new DateTime(),
                                // which is DateTime.MinValue. The comparison is exact, time
                                // included, so "2020-01-01" matches only a CreatedDate at midnight
                                // of that day.
                                try { date = Convert.ToDateTime(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.CreatedDate == date).ToList();
                                break;
                            }
                        case "customerid":
                            {
                                long custId = 0;
                                // A null value converts to 0 and an unparsable one leaves 0, so
                                // both match only users whose CustomerId is 0.
                                try { custId = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.CustomerId == custId).ToList();
                                break;
                            }
                        case "email":
                            // String.Contains is an ordinal, case-sensitive substring test, so
                            // "Smith" does not match "smith". Users with a null email never match.
                            filterList = users.Where(x => x.EmailAddress != null && x.EmailAddress.Contains(value)).ToList();
                            break;
                        case "firstname":
                            filterList = users.Where(x => x.FirstName != null && x.FirstName.Contains(value)).ToList();
                            break;
                        case "lastname":
                            filterList = users.Where(x => x.LastName != null && x.LastName.Contains(value)).ToList();
                            break;
                        case "userid":
                            {
                                long userId = 0;
                                try { userId = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.UserId == userId).ToList();
                                break;
                            }
                        case "loginname":
                            filterList = users.Where(x => x.LoginName != null && x.LoginName.Contains(value)).ToList();
                            break;
                        case "modifieddate":
                            {
                                DateTime date = new DateTime();
                                // ModifiedDate was mapped from null to DateTime.MinValue, so a
                                // value that fails to parse matches every user whose ModifiedDate
                                // column was null.
                                try { date = Convert.ToDateTime(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.ModifiedDate == date).ToList();
                                break;
                            }
                        case "status":
                            {
                                UserStatus status = default(UserStatus);
                                // Enum.Parse takes a member name (case-sensitive) or a numeric
                                // string. If it fails, status stays at the default 0, the same
                                // value given to users whose Status column was null.
                                try { status = (UserStatus)Enum.Parse(typeof(UserStatus), value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.Status == status).ToList();
                                break;
                            }
                        // The filter keys must be passed spelled exactly as they are written in
                        // these case labels.
                        case "stringfiled1":
                            // A null value is replaced with the empty string, so every user whose
                            // field is not null matches.
                            filterList = users.Where(x => x.StringField1 != null && x.StringField1.Contains(value ?? string.Empty)).ToList();
                            break;
                        case "stringfiled2":
                            filterList = users.Where(x => x.StringField2 != null && x.StringField2.Contains(value ?? string.Empty)).ToList();
                            break;
                        case "stringfiled3":
                            filterList = users.Where(x => x.StringField3 != null && x.StringField3.Contains(value ?? string.Empty)).ToList();
                            break;
                        case "stringfiled4":
                            filterList = users.Where(x => x.StringField4 != null && x.StringField4.Contains(value ?? string.Empty)).ToList();
                            break;
                        case "stringfiled5":
                            filterList = users.Where(x => x.StringField5 != null && x.StringField5.Contains(value ?? string.Empty)).ToList();
                            break;
                        case "longfiled1":
                            {
                                long long1 = 0;
                                // If the value fails to convert, long1 stays at 0. Null columns
                                // were mapped to -1, so that 0 does not match them.
                                try { long1 = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.LongField1 == long1).ToList();
                                break;
                            }
                        case "longfiled2":
                            {
                                long long2 = 0;
                                // Same conversion as for LongField1, applied to LongField2.
                                try { long2 = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.LongField2 == long2).ToList();
                                break;
                            }
                        case "longfiled3":
                            {
                                long long3 = 0;
                                // Same conversion as for LongField1, applied to LongField3.
                                try { long3 = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.LongField3 == long3).ToList();
                                break;
                            }
                        case "longfiled4":
                            {
                                long long4 = 0;
                                // Same conversion as for LongField1, applied to LongField4.
                                try { long4 = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.LongField4 == long4).ToList();
                                break;
                            }
                        case "longfiled5":
                            {
                                long long5 = 0;
                                // Same conversion as for LongField1, applied to LongField5.
                                try { long5 = Convert.ToInt64(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.LongField5 == long5).ToList();
                                break;
                            }
                        case "disablepass":
                            {
                                var disablePass = false;
                                // Boolean.Parse accepts "true" or "false" in any case. Any other
                                // value leaves false, which also matches users whose
                                // DisablePassword column was null.
                                try { disablePass = Boolean.Parse(value); }
                                catch (Exception) { }
                                filterList = users.Where(x => x.DisablePassword == disablePass).ToList();
                                break;
                            }
                    }
                }

                // The result is always a new list, even when no filter was applied.
                return filterList;
            }
        }
    }
}
