/*
 * Stores and reads users and their linked records for a SQL Server database through Entity
 * Framework. Every public method opens its own short-lived context from NewContext, which uses the
 * connection string shared by all instances. Incoming users are converted to entities with
 * AutoMapper, whose setup the constructor triggers. Add and update reject login names already used
 * within the same customer. Photos are re-encoded as JPEG before saving. Removal keeps the user
 * row as a soft delete: it deletes child records, renames the login and writes a delete log, all
 * inside one transaction.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Neurotec.Images;
using AutoMapper;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it; the most recently constructed repository decides
        /// which database all instances connect to.
        /// </summary>
        private static string _connectionString;
             
        #endregion //Fields

        #region Constructor

        public UserRepositorySqlServer(string connectionString)
        {
            _connectionString = connectionString;
            // Runs on every construction so that the Mapper.Map calls in AddUser and
            // GetUserBytemplateId come after mapper setup.
            MapperHelper.MapInit();
        }
        #endregion //Constructor

        private static NCheckDbContextSqlServer NewContext()
        {
            // A null or empty connection string falls back to the context's parameterless
            // constructor rather than failing.
            if (string.IsNullOrEmpty(_connectionString))
            {
                return new NCheckDbContextSqlServer();
            }

            return new NCheckDbContextSqlServer(_connectionString);
        }

        public long GetFirstUserId()
        {
            using (var context = NewContext())
            {
                // Loads every user into memory before taking the first one. No OrderBy is applied,
                // so "first" is whatever order the database returns. An empty table throws
                // InvalidOperationException from First.
                return context.UserSqlServers.ToList().First().UserId;
            }
        }

        public long GetLastUserId()
        {
            using (var context = NewContext())
            {
                // Same as GetFirstUserId but takes the last row of the unordered, fully loaded
                // list; it throws when there are no users.
                return context.UserSqlServers.ToList().Last().UserId;
            }
        }

        public long GetFirstUserIdByCustomer(long customerId)
        {
            using (var context = NewContext())
            {
                // Only that customer's users are loaded; a customer with no users makes First
                // throw.
                return context.UserSqlServers.Where(t=>t.CustomerId==customerId).ToList().First().UserId;
            }
        }

        public long GetLastUserIdByCustomer(long customerId)
        {
            using (var context = NewContext())
            {
                return context.UserSqlServers.Where(t=>t.CustomerId==customerId).ToList().Last().UserId;
            }
        }

        #region AddUser

        public bool AddUser(User user, out long inertedId, out bool duplicateLoginName, out bool duplicateEmpCode)
        {
            using (var context = NewContext())
            {
                // The out parameters are set before any early return, so callers can always read
                // them.
                duplicateLoginName = false;
                duplicateEmpCode = false;
                inertedId = -1;

                //Check for duplicate loginName
                    if (context.UserSqlServers.FirstOrDefault(t => t.CustomerId == user.CustomerId && t.LoginName.ToUpper() == user.LoginName.ToUpper()) !=null)
                    {
                        // LoginName is compared with ToUpper on both sides, so "Admin" and "admin"
                        // collide, but only within the same CustomerId.
                        duplicateLoginName = true;
                        return false;
                    }

                    // The StringField1 uniqueness check is skipped when the value is null or
                    // empty, so many users may share a blank value.
                    if (!string.IsNullOrEmpty(user.StringField1))
                    {
                        //Check for duplicate empcode in same customer
                        if (context.UserSqlServers.FirstOrDefault(t => t.CustomerId == user.CustomerId && t.StringField1.ToUpper() == user.StringField1.ToUpper()) !=null)
                        {
                            duplicateEmpCode = true;
                            return false;
                        }
                    }

                    // Runs before mapping so the stored entity gets the resized JPEG bytes instead
                    // of the caller's original image.
                    ModifyPhoto(ref user,context);

                    var us = Mapper.Map<UserSqlServer>(user);
                    context.UserSqlServers.Add(us);
                    context.SaveChanges();
                    // UserId is read only after SaveChanges, because that call fills in the key
                    // the database generates.
                    inertedId = us.UserId;
                    return true;
            }
        }

        private void ModifyPhoto(ref User user, NCheckDbContextSqlServer context)
        {
            // A missing or empty photo is left untouched, and no settings query runs.
            if (user.Photo == null || user.Photo.Length == 0)
            {
                return;
            }

            // Stays 0 when the DefaultPhotoImageSize setting is absent or its value isn't an
            // integer, and that 0 is what gets cast to ImageSize.
            var size = 0;
            var defaultSetting = context.SettingsSqlServers.Where(t => t.SettingsKey == "DefaultPhotoImageSize").FirstOrDefault();
            if (defaultSetting != null)
            {
                int.TryParse(defaultSetting.SettingsValue, out size);
            }

            using (var nImg = NImage.FromMemory(user.Photo))
            {
                if (nImg != null)
                {
                    using(var newImage = CoreHelper.ResizeImage(nImg, (ImageSize)size, true))
                    {
                        var buffer = newImage.Save(NImageFormat.Jpeg);
                        if (buffer != null)
                        {
                            // The array is sized to the encoded buffer's LongSize. The
                            // MemoryStream wraps that fixed array, so WriteTo fills it exactly and
                            // user.Photo becomes the JPEG bytes.
                            var data = new byte[buffer.LongSize];
                            var stream = new MemoryStream(data);
                            buffer.WriteTo(stream);
                            user.Photo = data;
                        }
                    }
                }
            }
        }

        #endregion //AddUser

        #region UpdateUser

        public bool UpdateUser(User user, out bool duplicateLoginName, bool photoModified=true)
        {
            duplicateLoginName = false;

            // FirstName, LastName and LoginName are required; a missing one returns false with
            // duplicateLoginName still false, so callers can tell the two failures apart.
            if (string.IsNullOrEmpty(user.FirstName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(user.LastName))
            {
                return false;
            }

            if(string.IsNullOrEmpty(user.LoginName))
            {
                return false;
            }

            using (var context = NewContext())
            {
                //Check for duplicate loginName modification
                var duplicate = context.UserSqlServers.FirstOrDefault(t => t.CustomerId == user.CustomerId && t.LoginName == user.LoginName);
                // Finding the same login name on this very user is allowed, so saving a user
                // without renaming it passes. This query compares LoginName without the ToUpper
                // used in AddUser.
                if (duplicate!=null && duplicate.UserId != user.UserId)
                {
                    duplicateLoginName = true;
                    return false;
                }

                // Matching on CustomerId as well means a user is only updated through its own
                // customer; a mismatch returns false.
                var usr =
                     context.UserSqlServers.FirstOrDefault(t => t.CustomerId == user.CustomerId && t.UserId == user.UserId);

                if (usr == null)
                {
                    return false;
                }

                // The photo is re-encoded even when photoModified is false, but in that case the
                // result is never copied to the entity.
                ModifyPhoto(ref user,context);

                usr.FirstName = user.FirstName;
                usr.LastName = user.LastName;
                usr.Email = user.EmailAddress;

                // When photoModified is false the stored photo is kept, so callers can update
                // other fields without sending the image.
                if (photoModified)
                {
                    usr.Photo = user.Photo;
                }

                usr.LoginName = user.LoginName;
                usr.Status = (int)user.Status;
                usr.CreatedDate = user.CreatedDate;
                usr.ModifiedDate = user.ModifiedDate;
                usr.CustomerId = user.CustomerId;
                usr.StringField1 = user.StringField1;
                usr.StringField2 = user.StringField2;
                usr.StringField3 = user.StringField3;
                usr.StringField4 = user.StringField4;
                usr.StringField5 = user.StringField5;
                usr.LongField1 = user.LongField1;
                usr.LongField2 = user.LongField2;
                usr.LongField3 = user.LongField3;
                usr.LongField4 = user.LongField4;
                usr.LongField5 = user.LongField5;
                usr.DisablePassword = user.DisablePassword;

                // Marks the whole row as modified, so every mapped column is written, not just the
                // ones that changed.
                context.Entry(usr).State = EntityState.Modified;

                context.SaveChanges();
                return true;
            }
        }

        #endregion //UpdateUser

        #region RemoveUser

        public bool RemoveUser(long id)
        {
             // Drives the finally block: the transaction commits only when this is true, so an
             // unknown id or any exception rolls everything back.
             bool saveSts = false;

            using (var context = NewContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var usr = context.UserSqlServers.FirstOrDefault(t => t.UserId == id);

                        if (usr != null)
                        {
                            #region Delete Child Records

                            //Delete schedule reports
                            context.ReportSheduleSqlServers.RemoveRange(context.ReportSheduleSqlServers.Where(t => t.UserLoginName == usr.LoginName));

                            //Delete User Group Mapping
                            context.UserToUserGroupSqlServers.RemoveRange(context.UserToUserGroupSqlServers.Where(t => t.UserId == id));

                            //Delete identification records
                            context.IdentificationRecordSqlServers.RemoveRange(context.IdentificationRecordSqlServers.Where(t => t.UserId == id));

                            //Delete schedules
                            context.ScheduleItemSqlServers.RemoveRange(context.ScheduleItemSqlServers.Where(t => t.UserId == id));

                            #endregion //Delete Child Records
                            // Raw SQL runs immediately, inside the open transaction, unlike the
                            // RemoveRange calls, which wait for SaveChanges.
                            context.Database.ExecuteSqlCommand("Delete from Users_Finger Where UserId = @p0", id);

                            // The login gets "~" plus year, month, day, hour, minute, second and
                            // millisecond, with no zero padding. This frees the original name, so
                            // AddUser's duplicate check no longer finds the soft-deleted row.
                            usr.LoginName = string.Format("{0}~{1}-{2}-{3}-{4}-{5}-{6}-{7}", usr.LoginName, DateTime.Now.Year,
                                DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute,
                                DateTime.Now.Second, DateTime.Now.Millisecond);

                            // Clearing StringField1 frees that value for reuse, since AddUser only
                            // checks non-empty values for duplicates.
                            usr.StringField1 = string.Empty;
                            usr.Status = (int)UserStatus.Deleted;

                            var delLog = new DeleteLogSqlServer
                            {
                                CustomerId = usr.CustomerId,
                                EntityId = usr.UserId,
                                Description = usr.LoginName,
                                EntityType = 0,
                                DeletedDate = DateTime.Now
                            };

                            context.DeleteLogSqlServers.Add(delLog);

                            // One SaveChanges writes the child deletions, the user's soft-delete
                            // changes and the log entry together in the open transaction.
                            context.SaveChanges();
                            saveSts = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Exceptions are logged and swallowed; the caller sees only a false
                        // result.
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("Log Section: UserRepositorySqlServer.cs - RemoveUser(long id)");
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                        saveSts = false;
                    }
                    finally
                    {
                        if (saveSts)
                            transaction.Commit();
                        else
                            transaction.Rollback();
                    }
                }
            }

            return saveSts;
        }
        #endregion //RemoveUser

        // a method returns the user owning the identification record (template) with the given id, null if none
        public NCheck.Core.Model.User GetUserBytemplateId(int userId)
        {
            using (var context = NewContext())
            {
                // Two no-tracking lookups: the identification record by its own id, then the user
                // it points to. A missing record or a missing user gives null.
                var record = context.IdentificationRecordSqlServers.AsNoTracking().FirstOrDefault(r => r.IdentificationRecordId == userId);
                if (record == null)
                    return null;
                var user = context.UserSqlServers.AsNoTracking().FirstOrDefault(u => u.UserId == record.UserId);
                return user == null ? null : Mapper.Map<NCheck.Core.Model.User>(user);
            }
        }

        // a method returns the ids of the users whose password is disabled
        public System.Collections.Generic.List<long> GetUserswithPassword()
        {
            using (var context = NewContext())
            {
                // Only the ids are selected, so whole user rows are never loaded.
                return context.UserSqlServers.Where(u => u.DisablePassword == true).Select(u => u.UserId).ToList();
            }
        }

        // a method returns the ids of the identification records (templates) of the user
        public int[] GetTemplateIds(long knownUserId)
        {
            using (var context = NewContext())
            {
                // Record ids are fetched first and cast to int in memory after ToList, so the cast
                // is not part of the SQL query. A user without records gives an empty array.
                return context.IdentificationRecordSqlServers.Where(r => r.UserId == knownUserId)
                    .Select(r => r.IdentificationRecordId).ToList().Select(id => (int)id).ToArray();
            }
        }
    }
}
