/*
 * Imports users from a comma-separated text stream and provides a set of repository queries and
 * bulk deletes for users, groups, identification records and locations. ImportUsers reads rows one
 * at a time and creates each user through AddUser. It then links the user to the group with the
 * Common role, and to the role-0 group of the customer's lowest-numbered task, before storing a
 * PIN record through AddPin and MD5Hash. Every helper opens its own context from GetContext and
 * disposes it before returning. No state is shared between calls, so entities are eagerly loaded
 * with Include wherever they are read after the context is gone.
 */
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using AutoMapper;
using Module.Utility.Util;
using System.Data.Entity;
using NCheck.Infastructure.Interfaces;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        #region Public Methods and Operators

         /// <summary>
         /// Returns counts of added and skipped rows. Any exception stops the import and is logged,
         /// and the counts reached so far are still returned. Example: a header followed by three
         /// rows, one of which has an empty last name, gives 2 added and 1 skipped, provided
         /// AddUser succeeds for the other two.
         /// </summary>
         public ImportUserStats ImportUsers(long customerId, Stream input)
        {

            var retVal = new ImportUserStats();
            int addedUserCount = 0;
            int skippedUserCount = 0;

            try
            {
                // Both lookups run once, before the loop, and their results are reused for every
                // row.
                UserGroup userGroup = GetGroupByRole(UserGroupRole.Common);
                Task defaultTask = GetFirstTask(customerId);

                using (var reader = new StreamReader(input))
                {
                    // The first line is read and discarded as a header. An empty stream skips the
                    // loop and returns zero for both counts.
                    if (!reader.EndOfStream)
                    {
                        reader.ReadLine();
                    }
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        var values = line.Split(',');

                        // Fields are taken by position: first name, last name, login,
                        // StringField1, email, then an optional PIN. Anything after the sixth
                        // field is ignored, and a line with fewer than five fields ends the loop.
                        if (values.Length >= 5) // Skipping Site Id (has no value)
                        {
                            var user = new NCheck.Core.Model.User()
                            {
                                CustomerId = customerId,
                                Status = UserStatus.Active,
                                ModifiedDate = DateTime.Now,
                                CreatedDate = DateTime.Now,
                                FirstName = values[0],
                                LastName = values[1],
                                LoginName = values[2],
                                StringField1 = values[3],
                                EmailAddress = values[4],
                            };

                            var pin = string.Empty;

                            // A sixth field, when present, is used as the PIN.
                            if (values.Length > 5)
                            {
                                pin = values[5];
                            }

                            // No PIN in the file: an unguessable one, until one is set for the user.
                            if (string.IsNullOrEmpty(pin))
                            {
                                // Format "N" gives 32 hexadecimal digits with no hyphens.
                                pin = Guid.NewGuid().ToString("N");
                            }

                            // Only the names and the login must be non-empty. Email and
                            // StringField1 may be blank. A row that fails this check is counted as
                            // skipped without any store call.
                            if (!string.IsNullOrEmpty(user.FirstName) 
                                && !string.IsNullOrEmpty(user.LastName) 
                                && !string.IsNullOrEmpty(user.LoginName))
                            {
                                long userId;
                                bool hadFingerprintProblems;
                                bool hadFaceProblems;
                                // Only the success flag and userId are used here. The fingerprint
                                // and face flags are not read.
                                bool success = AddUser(user, out userId, out hadFingerprintProblems, out hadFaceProblems);

                                if (success)
                                {
                                    // The task group is added only when the Common-group link was
                                    // newly saved and the customer has a task.
                                    if (AddUsersToGroup(userGroup.UserGroupId, new[] { userId }) && defaultTask != null)
                                    {
                                        UserGroup defaltGroupOfTask = GetFirstNonAdminUserGroup(customerId, defaultTask.TaskId);

                                        if (defaltGroupOfTask != null)
                                        {
                                            AddUsersToGroup(defaltGroupOfTask.UserGroupId, new[] { userId });
                                        }
                                    }

                                    // AddPin builds its record from user.UserId, so the id must be
                                    // assigned first. AddPin's result is not checked, so the row
                                    // counts as added even if the PIN is not stored.
                                    user.UserId = userId;         
                                    AddPin(user, pin);
                                    addedUserCount++;
                                }
                                else
                                {
                                    skippedUserCount++;
                                }
                            }
                            else
                            {
                                skippedUserCount++;
                            }

                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            retVal.AddedUsers = addedUserCount;
            retVal.SkippedUsers = skippedUserCount;
            return retVal;
        }

        /// <summary>
        /// Builds a single PinPad record whose Id and UserId both equal the user's id. The stored
        /// value is the UTF-8 bytes of the string returned by MD5Hash. Returns the result of
        /// AddIdentificationRecords, or false after logging any exception.
        /// </summary>
        private bool AddPin(NCheck.Core.Model.User user, string pin)
        {
            try
            {
                var recordsToAdd = new List<NCheck.Core.Model.IdentificationRecord>();
                recordsToAdd.Add(new NCheck.Core.Model.IdentificationRecord()
                {
                    Id = user.UserId,
                    UserId = user.UserId,
                    IdType = IdentificationType.PinPad,
                    IdentificationValue = Encoding.UTF8.GetBytes(MD5Hash(pin))
                });

                return this.AddIdentificationRecords(recordsToAdd.ToList());
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input into 16 bytes, then turns each byte back into one
        /// ASCII character, so the result is always 16 characters long.
        /// </summary>
        private static string MD5Hash(string input)
        {
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            byte[] bs = Encoding.ASCII.GetBytes(input);
            bs = x.ComputeHash(bs);
            return Encoding.ASCII.GetString(bs);
        }

        /// <summary>
        /// Returns the group of the first task link whose group has role 0, or null when none
        /// exists. Include loads the group so it can be used after the context is disposed.
        /// </summary>
        public UserGroup GetFirstNonAdminUserGroup(long customerId, long taskId)
        {
            using (var context = GetContext())
            {
                var task = context.TaskToUserGroups
                    .Include(x => x.UserGroup)
                    .FirstOrDefault(x => x.TaskId == taskId && x.UserGroup.UserGroupRole == 0);

                if (task != null)
                {
                    return task.UserGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Orders the customer's task links by TaskId, so the lowest id wins. Returns null for a
        /// customer with no tasks. AsNoTracking is used because the result is only read.
        /// </summary>
        private Task GetFirstTask(long customerId)
        {
            using (var context = GetContext())
            {

                var customerToTask = context.CustomerToTasks
                    .Include(x => x.Task).AsNoTracking()
                    .Where(x => x.CustomerId == customerId)
                    .OrderBy(x => x.TaskId)
                    .FirstOrDefault();

                if (customerToTask != null)
                {
                    return customerToTask.Task;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first group with the given role, with its task links loaded, or null if
        /// there is none.
        /// </summary>
        private UserGroup GetGroupByRole(UserGroupRole role)
        {
            using (var context = GetContext())
            {
                var group = context.UserGroups
                    .Include(x => x.TaskToUserGroups)
                    .FirstOrDefault(x => x.UserGroupRole == (long)role);

                return group;
            }
        }

        /// <summary>
        /// Returns false when the group does not exist, or when every listed user is already linked
        /// and nothing is saved. Returns true only when at least one new link was saved.
        /// </summary>
        private bool AddUsersToGroup(long userGroupId, IList<long> userIds)
        {

            using (NCheckDbContext context = GetContext())
            {
                if(context.UserGroups.FirstOrDefault(x=>x.UserGroupId == userGroupId) == null)
                {
                    return false;
                }

                bool modified = false;
                foreach (var userId in userIds)
                {
                    if (context.UserToUserGroups.FirstOrDefault(x => x.UserId == userId && x.UserGroupId == userGroupId) == null)
                    {
                        context.UserToUserGroups.Add(new UserToUserGroup()
                        {
                            UserGroupId = userGroupId,
                            UserId = userId
                        });
                        modified = true;
                    }
                }
                if (modified)
                {
                    context.SaveChanges();
                    return true;
                }

                return false;
            }      
        }

        /// <summary>
        /// True when any WebUiAdminPassword record belongs to a user of the given customer.
        /// </summary>
        public bool HasWebUiPasswrodForAdmin(long custId)
        {
            using (var context = GetContext())
            {
                var setting = context.IdentificationRecords.FirstOrDefault(x => x.IdentificationType==(long)IdentificationType.WebUiAdminPassword && x.User.CustomerId == custId);

                if (setting != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The setting is read for customer 1, and a missing setting counts as false. When true,
        /// the records of user 1 of type WebUiAdminPassword are returned, otherwise that user's
        /// PinPad records. Either list is mapped to the core model with AutoMapper.
        /// </summary>
        public IList<NCheck.Core.Model.IdentificationRecord> GetAdminIdentificationRecords()
        {
            using (var context = GetContext())
            {
                bool useAdminPinAsLogin = false;
                var setting = context.Settings.Where(x => x.CustomerId == 1 && x.SettingsKey == SettingsKeyName.CONFIG_KEY_USE_ADMIN_PIN_AS_LOGIN_ON_EKIOSK).FirstOrDefault();
                if (setting != null)
                {
                    useAdminPinAsLogin = Convert.ToBoolean(setting.SettingsValue);
                }


                if (useAdminPinAsLogin)
                {
                    return Mapper.Map<List<IdentificationRecord>, List<NCheck.Core.Model.IdentificationRecord>>(context.IdentificationRecords.Where(x => x.UserId == 1 && x.IdentificationType == (long)IdentificationType.WebUiAdminPassword).ToList());
                }
                else
                {
                    return Mapper.Map<List<IdentificationRecord>, List<NCheck.Core.Model.IdentificationRecord>>(context.IdentificationRecords.Where(x => x.UserId == 1 && x.IdentificationType == (long)IdentificationType.PinPad).ToList());
                }
            }
        }

        /// <summary>
        /// Link rows that reference users are deleted before the users themselves, so foreign keys
        /// do not block the user delete. Each command runs separately. The method always returns
        /// true, and SQL errors propagate to the caller.
        /// </summary>
        public bool RemoveAll()
        {
            using (var context = GetContext())
            {
                // Release FK for users groups and devices
                context.Database.ExecuteSqlCommand("DELETE FROM `UserToUserGroup` WHERE `UserId` != 1; DELETE FROM `UserToDevice` WHERE `UserId` != 1;");
                // Remove all non-admin users
                context.Database.ExecuteSqlCommand("DELETE FROM `User` WHERE `UserId` != 1;");
                // Remove all non-admin user groups
                context.Database.ExecuteSqlCommand("DELETE FROM `UserToUserGroup` WHERE `UserGroupId` != 1;");
                // Remove all non-admin user devices
                context.Database.ExecuteSqlCommand("DELETE FROM `UserToDevice` WHERE `DeviceId` != 1;");
            }

            return true;
        }

        /// <summary>
        /// Deletes every record with UserId above 1 and returns true whatever number of rows was
        /// removed.
        /// </summary>
        public bool RemoveAllIdentificationRecords()
        {
            using (var context = GetContext())
            {
                // Remove all identification records excluding admin records
                context.Database.ExecuteSqlCommand("DELETE FROM `IdentificationRecord` WHERE `UserId` > 1;");
            }

            return true;
        }

        /// <summary>
        /// Collects locations from every group the user belongs to, then adds locations linked
        /// directly to the user. Duplicates are not removed: a location reachable through two
        /// groups, or through a group and a direct link, appears more than once. Change detection
        /// is turned off because the data is only read.
        /// </summary>
        public IList<NCheck.Core.Model.GeoLocation> GetAllLocationRestrictions(long userId)
        {
            var restrictions = new List<NCheck.Core.Model.GeoLocation>();
            using (var context = GetContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                var restrictedGroups = context.UserToUserGroups.Include(x => x.UserGroup).Include(x => x.UserGroup.GeoLocationToUserGroups).Include(x => x.UserGroup.GeoLocationToUserGroups.Select(y => y.GeoLocation)).Where(x => x.UserId == userId).ToList();
                foreach (var restrictedGroup in restrictedGroups)
                {
                    foreach (var group in restrictedGroup.UserGroup.GeoLocationToUserGroups)
                    {
                        restrictions.Add(Mapper.Map<NCheck.Core.Model.GeoLocation>(group.GeoLocation));
                    }
                }

                var restrictedUsers = context.GeoLocationToUsers.Include(gu => gu.GeoLocation).Where(u => u.UserId == userId).ToList();
                foreach (var restrictedUser in restrictedUsers)
                {
                    restrictions.Add(Mapper.Map<NCheck.Core.Model.GeoLocation>(restrictedUser.GeoLocation));
                }
            }
            return restrictions;
        }


        /// <summary>
        /// Returns the mapped user only when a link exists for both the given user id and device
        /// id. Otherwise returns null.
        /// </summary>
        public NCheck.Core.Model.User GetUserByDeviceId(long userId, long deviceId)
        {
            using (var context = GetContext())
            {
                var userDevice = context.UserToDevices
                    .Include(x => x.User).FirstOrDefault(x => x.DeviceId == deviceId && x.UserId == userId);

                if (userDevice != null) {
                    return Mapper.Map<NCheck.Core.Model.User>(userDevice.User);
                }
            }
            return null;
        }

        #endregion
    }

}
