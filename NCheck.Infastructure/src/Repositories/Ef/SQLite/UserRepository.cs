/*
 * Stores and reads users through Entity Framework contexts that are opened fresh for each call,
 * using a connection string kept in a static field. AddUser and UpdateUser reject a login name
 * already used within the same customer, shrink the photo through ResizePhoto, and then save.
 * RemoveUser deletes the user's related rows inside one transaction and keeps the user row,
 * renamed, marked deleted and recorded in DeleteLogs. Whole users are converted to the core model
 * through AutoMapper, which the constructor sets up.
 */
using System;
using System.IO;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using AutoMapper;
using System.Data.Entity;
using Module.Utility.Util;
using NCheck.Infastructure.Util;
using Neurotec.Images;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        /// <summary>
        /// The field is static, so every UserRepository instance shares the string set by the most
        /// recently constructed one.
        /// </summary>
        private static string _connectionString;
        // a method returns NCheckDbContext regarding to if the connectionstring is null or not
        private static NCheckDbContext GetContext()
        {
            // A null or empty string falls back to the context's parameterless constructor.
            return string.IsNullOrEmpty(_connectionString) ? new NCheckDbContext() : new NCheckDbContext(_connectionString);
        }
        public UserRepository(string connectionString)
        {
            // Assigning here also changes the connection used by repositories created earlier.
            _connectionString = connectionString;
            // Mapper.Map in AddUser and GetUserBytemplateId depends on the mappings set up by this
            // call.
            MapperHelper.MapInit();

        }

        // a method returns the first user id in the collection
        public long GetFirstUserId()
        {
            using (var dbContext = GetContext())
            {
                // ToList loads every user row before First is applied, and First throws
                // InvalidOperationException when the table is empty.
                return dbContext.Users.ToList().First().UserId;
            }
        }

        public long GetLastUserId()
        {
            using (var dbContext = GetContext())
            {
                // Last is applied in memory to the list in whatever order the query returned it,
                // and it throws on an empty table.
                return dbContext.Users.ToList().Last().UserId;
            }
        }

        // a method returns the first user id of the customer
        public long GetFirstUserIdByCustomer(long customerId)
        {
            using (var dbContext = GetContext())
            {
                // Only this customer's rows are loaded, and First throws if the customer has no
                // users.
                return dbContext.Users.Where(i => i.CustomerId == customerId).ToList().First().UserId;
            }
        }

        // a method returns the last user id of the customer
        public long GetLastUserIdByCustomer(long customerId)
        {
            using (var dbContext = GetContext())
            {
                // Throws InvalidOperationException when the customer has no users.
                return dbContext.Users.Where(i => i.CustomerId == customerId).ToList().Last().UserId;
            }
        }

        // a method adds a user, returns false if LoginName or EmpID are duplicated
        public bool AddUser(NCheck.Core.Model.User user, out long inertedId, out bool duplicateLoginName, out bool duplicateEmpCode)
        {
            using (var dbContext = GetContext())
            {
                duplicateLoginName = false;
                duplicateEmpCode = false;
                // The out values are set before any early return, so a false result leaves
                // inertedId at -1.
                inertedId = -1;
                // check duplicated login name
                if (dbContext.Users.FirstOrDefault(r => r.CustomerId == user.CustomerId && r.LoginName.ToUpper() == user.LoginName.ToUpper()) != null)
                {
                    duplicateLoginName = true;
                    return false;
                }

                // check duplicated employee code
                if (!string.IsNullOrEmpty(user.StringField1))
                {
                    // An empty or null StringField1 skips this check, so several users of one
                    // customer may leave it blank. The comparison ignores case in the same way as
                    // the login name check above.
                    if (dbContext.Users.FirstOrDefault(r => r.CustomerId == user.CustomerId && r.StringField1.ToUpper() == user.StringField1.ToUpper()) != null)
                    {
                        duplicateEmpCode = true;
                        return false;
                    }
                }
                // resize the pictures
               ResizePhoto(ref user, dbContext);

                // The core user, with its photo already resized, is mapped to a new entity, so the
                // caller's object is not tracked by the context.
                var target = Mapper.Map<User>(user);
                dbContext.Users.Add(target);
                dbContext.SaveChanges();

                // UserId on the entity holds the key generated by SaveChanges, which is returned
                // through the out parameter.
                inertedId = target.UserId;

                return true;
            }
        }

        private void ResizePhoto( ref NCheck.Core.Model.User user, NCheckDbContext dbContext)
        {
            // A null or empty photo is left unchanged, so callers may pass users without a
            // picture.
            if (user.Photo == null || user.Photo.Length == 0)
                return;
            // If the SettingsLargeImageSize row is missing or its value does not parse, sizeLarge
            // stays 0, and that 0 is passed to ResizeImage as an ImageSize.
            int sizeLarge = 0;
            var settingLarge = dbContext.Settings.Where(l => l.SettingsKey == "SettingsLargeImageSize").FirstOrDefault();
            if (settingLarge != null)
            {
                int.TryParse(settingLarge.SettingsValue, out sizeLarge);
            }

            using (NImage nImage = NImage.FromMemory(user.Photo))
            {

                if (nImage != null)
                {
                    using (var tempImage = CoreHelper.ResizeImage(nImage, (ImageSize)sizeLarge, true))
                    {
                        // The resized image is re-encoded as JPEG, so the stored photo is JPEG
                        // whatever format was supplied.
                        var tempBuffer = tempImage.Save(NImageFormat.Jpeg);
                        if (tempBuffer != null)
                        {
                            // The array is sized to the buffer's length, and the MemoryStream
                            // writes into that same array, so after WriteTo the array holds the
                            // encoded bytes.
                            byte[] imageBytes = new byte[tempBuffer.LongSize];
                            MemoryStream tempStream = new MemoryStream(imageBytes);

                            tempBuffer.WriteTo(tempStream);

                            // The user is passed by ref, so the caller sees the new photo bytes.
                            user.Photo = imageBytes;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without touching the database when the first, last or login name is null
        /// or empty.
        /// </summary>
        public bool UpdateUser(NCheck.Core.Model.User user, out bool duplicateLoginName,  bool photoModified= true)
        {
            duplicateLoginName = false;
            if (string.IsNullOrEmpty(user.FirstName))
                return false;

            if (string.IsNullOrEmpty(user.LastName))
                return false;

            if (string.IsNullOrEmpty(user.LoginName))
                return false;

            using (var dbContext = GetContext())
            {
                // A row with this login name counts as a duplicate only when it belongs to a
                // different user of the same customer. A match on the user's own row is allowed.
                var item = dbContext.Users.FirstOrDefault(r => r.CustomerId == user.CustomerId && r.LoginName == user.LoginName);
                if (item != null && item.UserId != user.UserId)
                {
                    duplicateLoginName = true;
                    return false;
                }

                // The user is looked up by both CustomerId and UserId, and every field below is
                // copied onto the tracked entity.
                item = dbContext.Users.FirstOrDefault(r => r.CustomerId == user.CustomerId && r.UserId == user.UserId);
                // Resizing happens even when photoModified is false, but in that case the result
                // is not copied to the entity.
                ResizePhoto(ref user, dbContext);
                item.FirstName = user.FirstName;
                item.LastName = user.LastName;
                item.Email = user.EmailAddress;
                if(photoModified)
                item.Photo = user.Photo;
                item.LoginName = user.LoginName;
                item.Status = (long)user.Status;
                item.CreatedDate = user.CreatedDate;
                item.ModifiedDate = user.ModifiedDate;
                item.CustomerId = user.CustomerId;
                item.StringField1 = user.StringField1;
                item.StringField2 = user.StringField2;
                item.StringField3 = user.StringField3;
                item.StringField4 = user.StringField4;
                item.StringField5 = user.StringField5;
                item.LongField1 = user.LongField1;
                item.LongField2 = user.LongField2;
                item.LongField3 = user.LongField3;
                item.LongField4 = user.LongField4;
                item.LongField5 = user.LongField5;
                item.DisablePassword = user.DisablePassword;

                // Marking the entity Modified makes SaveChanges write every column, not only the
                // changed ones.
                dbContext.Entry(item).State = System.Data.Entity.EntityState.Modified;
                dbContext.SaveChanges();

                return true;
            }
        }

        public bool RemoveUser(long id)
        {
           
            // Stays false when no user has the id, so the finally block rolls back and the method
            // returns false.
            bool result = false;
            using (NCheckDbContext nContext = GetContext())
            {
                using (DbContextTransaction tx = nContext.Database.BeginTransaction())
                {
                    try
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("User id to delete is: " + id);
                        var user = nContext.Users.FirstOrDefault(u => u.UserId == id);

                        if (user != null)
                        {
                            // here we must delete the Schedule record can be deleted
                            var reportShedules = nContext.ReportShedules.Where(r => r.UserLoginName == user.LoginName);
                            // Report schedules are matched by login name, so this must run before
                            // the login name is rewritten below.
                            nContext.ReportShedules.RemoveRange(reportShedules);
                            // here we must delete the User to User Groups relationship
                            var userToGroups = nContext.UserToUserGroups.Where(r => r.UserId == id);
                            nContext.UserToUserGroups.RemoveRange(userToGroups);
                            // here we must delete the identification records of the user
                            nContext.Database.ExecuteSqlCommand(@"delete from IdentificationRecord where UserID = {0}", id);
                            // here we must delete the Images that relates to the user
                            var images = nContext.IdentificationRecords.Where(r => r.UserId == id);
                            // Any identification records the context still finds for the user are
                            // removed through the context as well.
                            nContext.IdentificationRecords.RemoveRange(images);

                            var scheduleItems = nContext.ScheduleItems.Where(r => r.UserId == id);
                            nContext.ScheduleItems.RemoveRange(scheduleItems);


                            // The original login name is kept for the DeleteLog description.
                            var loginName = user.LoginName;
                            // The row is kept and renamed by appending the year, month, day, hour,
                            // minute and second. For example, "admin" becomes "admin" followed by
                            // six underscore-separated numbers, which frees the original name for
                            // the duplicate checks in AddUser and UpdateUser.
                            user.LoginName = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", user.LoginName, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour,
                                   DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                            // Clearing StringField1 frees the employee code for the duplicate
                            // check in AddUser.
                            user.StringField1 = String.Empty;
                            user.Status = (long)UserStatus.Deleted;

                            DeleteLog dl = new DeleteLog();
                            dl.CustomerId = user.CustomerId;
                            dl.EntityId = user.UserId;
                            // The description takes the login name the user had before deletion.
                            dl.Description = loginName;
                            dl.EntityType = (int)EntityTypeEnum.User;
                            dl.DeletedDate = DateTime.Now;

                            nContext.DeleteLogs.Add(dl);

                            // One SaveChanges writes the removals, the renamed user and the log
                            // entry, all inside the open transaction.
                            nContext.SaveChanges();


                            result = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is logged with this fixed message and turns the result
                        // into false, so the caller gets false instead of an exception.
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Could not delete the user. The image attributes relates to id proof table.");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        result = false;
                    }
                    finally
                    {
                        // Commit or rollback depends only on result, so a missing user and a
                        // failure are both rolled back.
                        if (result)
                        {
                            // commit in DB.
                            tx.Commit();
                        }
                        else
                        {
                            // roll back in DB
                            tx.Rollback();
                        }
                    }


                }
            }
            return result;



        }



    
        // a method returns the user owning the identification record (template) with the given id, null if none
        public NCheck.Core.Model.User GetUserBytemplateId(int userId)
        {
            using (var dbContext = GetContext())
            {
                // The parameter holds an identification record id, not a user id. The user is
                // found through that record's UserId, and null is returned if either lookup finds
                // nothing.
                var record = dbContext.IdentificationRecords.AsNoTracking().FirstOrDefault(r => r.IdentificationRecordId == userId);
                if (record == null)
                    return null;
                var user = dbContext.Users.AsNoTracking().FirstOrDefault(u => u.UserId == record.UserId);
                return user == null ? null : Mapper.Map<NCheck.Core.Model.User>(user);
            }
        }

        // a method returns the ids of the users whose password is disabled
        public System.Collections.Generic.List<long> GetUserswithPassword()
        {
            using (var dbContext = GetContext())
            {
                // Returns the ids of users whose DisablePassword flag is true, despite the
                // method's name.
                return dbContext.Users.Where(u => u.DisablePassword == true).Select(u => u.UserId).ToList();
            }
        }

        // a method returns the ids of the identification records (templates) of the user
        public int[] GetTemplateIds(long knownUserId)
        {
            using (var dbContext = GetContext())
            {
                // ToList runs the query first, so the cast of each id to int happens in memory.
                return dbContext.IdentificationRecords.Where(r => r.UserId == knownUserId)
                    .Select(r => r.IdentificationRecordId).ToList().Select(id => (int)id).ToArray();
            }
        }
    }
}
