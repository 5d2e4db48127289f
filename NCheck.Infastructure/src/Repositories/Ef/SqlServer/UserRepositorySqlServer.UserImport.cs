/*
 * Imports users from comma-separated text and manages their identification records, status and
 * group links in the SQL Server store. ImportUsers drives the flow: it looks up a group and a task
 * first, then for each line calls AddUser, the private group-linking helpers and SetWebPassword in
 * that order, since linking and the password record both need the new user id. Each helper opens
 * and disposes its own context, so no tracked entities are shared between calls. The other public
 * methods are single-query reads or updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using System.Data.Entity;
using IEnumerable = System.Collections.IEnumerable;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IdentificationRecord GetIdentificationRecord(long identificationRecordId)
        {
            // The initial instance is always replaced: FirstOrDefault yields null when no row has
            // this id.
            IdentificationRecord result = new IdentificationRecord();
            using (var cx = NewContext())
            {
                // The query only reads, so change detection is turned off.
                cx.Configuration.AutoDetectChangesEnabled = false;

                result = (from x in cx.IdentificationRecordSqlServers
                    where
                        x.IdentificationRecordId == identificationRecordId
                    select new IdentificationRecord
                    {
                        UserId = x.UserId,
                        Id = x.IdentificationRecordId,
                        IdType = (IdentificationType) x.IdentificationType,
                        IdentificationValue = x.IdentificationValue,
                        Image = x.Image
                    }).OrderBy(x => x.UserId).FirstOrDefault();
                return result;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetStatus(long id, long status)
        {
            using (var cx = NewContext())
            {
                UserSqlServer user = cx.UserSqlServers.Find(id);
                if (user != null)
                {
                    // Only 1 activates; any other value, 0 or 2 alike, blocks the user.
                    user.Status = status == 1 ? (long) UserStatus.Active : (long) UserStatus.Blocked;
                    user.ModifiedDate = DateTime.Now;
                    // Marking the whole entry Modified makes SaveChanges write every column, not
                    // just the two set above.
                    cx.Entry(user).State = System.Data.Entity.EntityState.Modified;
                    cx.SaveChanges();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Only ModifiedDate is stamped; change tracking on the found entity picks up the edit at
        /// SaveChanges.
        /// </summary>
        public bool SetLatestAccessDate(long id)
        {
            using (var cx = NewContext())
            {
                UserSqlServer user = cx.UserSqlServers.Find(id);
                if (user != null)
                {
                    user.ModifiedDate = DateTime.Now;
                    cx.SaveChanges();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns counts even on failure: an exception stops reading, is logged, and the users
        /// added before it stay added and counted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImportUserStats ImportUsers(long customerId, Stream input)
        {
            ImportUserStats result = new ImportUserStats();
            int addedUsers = 0;
            int skipped = 0;
            try
            {
                // Both lookups run once before reading; a null result only fails at first use
                // inside the loop, which lands in the catch below.
                var group = GetAdminGroup(UserGroupRole.Common);
                var task = GetTask(customerId);
                using (var sr = new StreamReader(input))
                {
                    // The first line is treated as a header and discarded.
                    if (!sr.EndOfStream)
                        sr.ReadLine();
                    while (!sr.EndOfStream)
                    {
                        string[] splittedLine = sr.ReadLine().Split(',');
                        // A line with fewer fields than the WebPassword column's index ends the
                        // whole import, not just that line; later lines are never read. Fields are
                        // split on every comma with no quoting.
                        if (splittedLine.Length < (int)UserImportColumns.WebPassword)
                            break;
                        // Imported users start Blocked, stamped with the current local time.
                        User user = new User()
                        {
                            CustomerId = customerId,
                            Status = UserStatus.Blocked,
                            ModifiedDate = DateTime.Now,
                            CreatedDate = DateTime.Now,
                            FirstName = splittedLine[(int)UserImportColumns.FirstName],
                            LastName = splittedLine[(int)UserImportColumns.LastName],
                            LoginName = splittedLine[(int)UserImportColumns.LoginName],
                            StringField1 = splittedLine[(int)UserImportColumns.SubscriberId],
                            EmailAddress = splittedLine[(int)UserImportColumns.Email]
                        };
                        string webPassword = string.Empty;
                        // Only a line with more fields than the WebPassword index carries a
                        // password, so that column is optional.
                        if (splittedLine.Length > (int)UserImportColumns.WebPassword)
                            webPassword = splittedLine[(int)UserImportColumns.WebPassword];
                        // No password in the file: an unguessable one, until one is set for the user.
                        if (string.IsNullOrEmpty(webPassword))
                            webPassword = Guid.NewGuid().ToString("N");
                        // First name, last name and login name are required; any empty one counts
                        // the line as skipped without touching the store.
                        if (!string.IsNullOrEmpty(user.FirstName) && !string.IsNullOrEmpty(user.LastName) && !string.IsNullOrEmpty(user.LoginName))
                        {
                            long newId;
                            bool setUserGroupSuccess;
                            bool setUserTaskSuccess;
                            if (AddUser(user, out newId, out setUserGroupSuccess, out setUserTaskSuccess))
                            {
                                // The enrollment group is joined only when adding the user to the
                                // first group succeeded; the password is set either way.
                                if (SetUserToUserGroup(group.UserGroupId, new List<long>()
                                {
                                    newId
                                }))
                                {
                                    var userGrpToCustomerEnroll = GetFirstNonAdminUserGroup(customerId, task.TaskId);
                                    if (userGrpToCustomerEnroll != null)
                                        SetUserToUserGroup(userGrpToCustomerEnroll.UserGroupId, new List<long>()
                                        {
                                            newId
                                        });
                                }
                                // SetWebPassword reads UserId, so it must be assigned before the
                                // call.
                                user.UserId = newId;
                                SetWebPassword(user, webPassword);
                                // The count rises even if the password record fails, since
                                // SetWebPassword's result is not checked.
                                addedUsers++;
                            }
                            else
                            {
                                skipped++;
                            }
                        }
                        else
                        {
                            skipped++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            result.AddedUsers = addedUsers;
            result.SkippedUsers = skipped;
            return result;
        }
        /// <summary>
        /// Stores one Password identification record whose value is the UTF-8 bytes of the MD5 text
        /// below; failures are logged and reported as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SetWebPassword(User user, string webPassword)
        {
            try
            {
                List<IdentificationRecord> records = new List<IdentificationRecord>();
                records.Add(new IdentificationRecord()
                {
                    Id = user.UserId,
                    UserId = user.UserId,
                    IdType = IdentificationType.Password,
                    IdentificationValue = Encoding.UTF8.GetBytes(MD5(webPassword))
                });
                return AddIdentificationRecords(records.ToList());
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input and turns the 16-byte digest back into text with the
        /// ASCII encoding, so the result is 16 characters rather than hex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string MD5(string str)
        {
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            byte[] bs = Encoding.ASCII.GetBytes(str);
            bs = x.ComputeHash(bs);
            return Encoding.ASCII.GetString(bs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserGroupSqlServer GetFirstNonAdminUserGroup(long customerId, long taskId)
        {
            using (var cx = NewContext())
            {
                // Picks the first Common-role group linked to the task, with the group eagerly
                // loaded so it is usable after the context is disposed; null when none exists.
                var itm = cx.TaskToUserGroupSqlServers.Include(x => x.UserGroupSqlServer).FirstOrDefault(x => x.TaskId == taskId && x.UserGroupSqlServer.UserGroupRole == (long)UserGroupRole.Common);
                if (itm != null)
                    return itm.UserGroupSqlServer;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TaskSqlServer GetTask(long customerId)
        {
            using (var cx = NewContext())
            {
                // The customer's task with the lowest TaskId is chosen; AsNoTracking keeps the
                // returned entity detached.
                var customerTask = cx.CustomerToTaskSqlServers.Include(x => x.TaskSqlServer).AsNoTracking()
                    .Where(x => x.CustomerId == customerId).OrderBy(x=>x.TaskId).FirstOrDefault();
                if (customerTask != null)
                    return customerTask.TaskSqlServer;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private UserGroupSqlServer GetAdminGroup(UserGroupRole role)
        {
            using (var cx = NewContext())
            {
                // With no ordering, whichever matching group the database returns first is used;
                // null if none has this role.
                return cx.UserGroupSqlServers
                    .FirstOrDefault(x => x.UserGroupRole == (long)role);
            }
        }

        /// <summary>
        /// Returns true only when the group exists and at least one new link was added; ids already
        /// linked are skipped, so repeating a call returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SetUserToUserGroup(long userGroupId, IList<long> userIds)
        {
            bool result = false;
            using (var cx = NewContext())
            {
                if (cx.UserGroupSqlServers.FirstOrDefault(x => x.UserGroupId == userGroupId) != null)
                {
                    foreach (long userId in userIds)
                    {
                        // The check queries the database, so links added earlier in this loop but
                        // not yet saved are not seen.
                        if (cx.UserToUserGroupSqlServers.FirstOrDefault(x => x.UserId == userId && x.UserGroupId == userGroupId) == null)
                        {
                            cx.UserToUserGroupSqlServers.Add(new UserToUserGroupSqlServer()
                            {
                                UserGroupId = userGroupId,
                                UserId = userId
                            });
                            result = true;
                        }
                    }
                    if (result)
                    {
                        // A single SaveChanges writes all new links together.
                        cx.SaveChanges();
                        return true;
                    }
                    return false;
                }

                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasWebUiPasswrodForAdmin(long custId)
        {
            using (var cx = NewContext())
            {
                // True when any user of this customer holds a WebUiAdminPassword record.
                if (cx.IdentificationRecordSqlServers.FirstOrDefault(x => x.IdentificationType == (long)IdentificationType.WebUiAdminPassword && x.UserSqlServer.CustomerId == custId) != null)
                    return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IdentificationRecord> GetAdminIdentificationRecords()
        {
            using (var cx = NewContext())
            {
                bool UseSeperatePasswordForEnroll = false;
                // The setting is read from customer 1 only; when absent, the plain Password
                // records are used.
                var s = cx.SettingsSqlServers.Where(x => x.CustomerId == 1 && x.SettingsKey == "UseSeperatePasswordForEnroll")
                    .FirstOrDefault();
                if (s != null)
                    UseSeperatePasswordForEnroll = Convert.ToBoolean(s.SettingsValue);

                if (UseSeperatePasswordForEnroll == true)
                {
                    // Both branches return the records of user 1, differing only in identification
                    // type.
                    var webUiAdminIdRecords = (from x in cx.IdentificationRecordSqlServers
                        where x.UserId == 1 && x.IdentificationType == (long)IdentificationType.WebUiAdminPassword
                        select x).ToList();
                    return Mapper.Map<List<IdentificationRecordSqlServer>, List<IdentificationRecord>>(webUiAdminIdRecords);
                }
                else
                {
                    var adminIdRecords = (from x in cx.IdentificationRecordSqlServers
                        where x.UserId == 1 && x.IdentificationType == (long)IdentificationType.Password
                        select x).ToList();
                    return Mapper.Map<List<IdentificationRecordSqlServer>, List<IdentificationRecord>>(adminIdRecords);
                }
            }
        }
    }
}
