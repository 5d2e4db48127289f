/*
 * Reads and deletes identification records, looks up users by login name, employee code field,
 * identification value or id, and updates a user's status and modified date through an Entity
 * Framework context. Every method opens a context from GetContext inside a using block, so tracked
 * state is never kept between calls and each write is committed by its own SaveChanges. Entities
 * become NCheck.Core.Model types through AutoMapper's static Mapper, or through a projection in
 * the query, before the context is disposed. Several read-only queries turn off automatic change
 * detection, while the update methods leave that setting alone.
 */
using AutoMapper;

using log4net;

using NCheck.Core.Model;

using NCheck.Infastructure.Interfaces.Repositories;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        /// <summary>
        /// Projects only the key column, so matching records come back as ids without their values
        /// or images being loaded; an empty list means nothing matched.
        /// </summary>
        public IList<long> GetIdentificationRecordIds(long userId, IdentificationType idType)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // This read does not need change detection, and turning it off skips EF's scan of
                // tracked entities.
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                return dbContext.IdentificationRecords.Where(ir => ir.UserId == userId && ir.IdentificationType == (long)idType).Select(ir => ir.IdentificationRecordId).ToList();
            }
        }
        public IList<NCheck.Core.Model.IdentificationRecord> GetIdentificationRecords(long userId, IdentificationType idType, bool loadImages)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                // ToList runs the query while the context is still open, then AutoMapper converts
                // the whole entity list to core model records.
                List<NCheck.Core.Model.IdentificationRecord> identificationRecords = Mapper.Map<List<IdentificationRecord>, List<NCheck.Core.Model.IdentificationRecord>>(dbContext.IdentificationRecords
                    .Where(ir => ir.UserId == userId && ir.IdentificationType == (long)idType)
                    .ToList());
                // Images are still read from the database; with loadImages false they are only
                // cleared on the returned objects, so callers see Image as null.
                if (!loadImages)
                {
                    foreach (NCheck.Core.Model.IdentificationRecord identificationRecord in identificationRecords)
                        identificationRecord.Image = null;
                }
                return identificationRecords;
            }
        }
        public bool RemoveIdentificationRecords(IList<long> identificationRecordIds)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // Each id becomes a stub entity that holds only its key, and attaching it then
                // removing it issues a DELETE without loading the row first. Ids must be distinct,
                // because attaching a second instance with the same key throws. An id with no row
                // makes SaveChanges throw a concurrency exception, because no row was affected.
                foreach (long identificationRecordId in identificationRecordIds)
                {
                    // First, create an identification record with an ID and attach it
                    var identificationRecord = new IdentificationRecord() { IdentificationRecordId = identificationRecordId };
                    dbContext.IdentificationRecords.Attach(identificationRecord);

                    // Then, remove it
                    dbContext.IdentificationRecords.Remove(identificationRecord);
                }
                // All deletes go out in one SaveChanges; an empty list saves nothing and still
                // returns true.
                dbContext.SaveChanges();
                return true;
            }
        }
        public bool RemoveIdentificationRecordsType(long userId, int idType)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // RemoveRange enumerates the query, so every matching record is loaded before each
                // one is marked deleted. The int idType is compared to the stored type directly.
                dbContext.IdentificationRecords.RemoveRange(dbContext.IdentificationRecords.Where(ir => ir.UserId == userId && ir.IdentificationType == idType));
                dbContext.SaveChanges();
                // Returns true whether or not any rows matched.
                return true;
            }
        }
        /// <summary>
        /// Remove the first stored identification record of the web identification type
        /// </summary>
        public bool RemoveWebIdentificationRecords(string customerId)
        {            
            using (NCheckDbContext dbContext = GetContext())
            {
                // The record is the first of the web identification type among the customer's
                // users. At most one record is removed per call, and true is returned even if
                // nothing matched.
                long custId = Convert.ToInt64(customerId);
                // customerId is parsed before the query, so a non-numeric string throws
                // FormatException and nothing is removed. The filter follows the User navigation
                // to reach the customer id.
                var identificationRecord = dbContext.IdentificationRecords.FirstOrDefault(ir => ir.IdentificationType == 12L && ir.User.CustomerId == custId);
                if (identificationRecord != null)
                {
                    dbContext.IdentificationRecords.Remove(identificationRecord);
                    dbContext.SaveChanges();
                }

                return true;
            }
        }
        public IList<NCheck.Core.Model.UserGroup> GetAttachedUserGroups(long userId)
        {
            IList<NCheck.Core.Model.UserGroup> userGroups = new List<NCheck.Core.Model.UserGroup>();

            using (NCheckDbContext dbContext = GetContext())
            {
                // One query reads the user's link rows, and each link then runs its own query for
                // the group, so n links cost n+1 round trips. First throws
                // InvalidOperationException if a link names a group id that has no row.
                foreach (UserToUserGroup userToUserGroup in dbContext.UserToUserGroups.Where(au => au.UserId == userId))
                {
                    NCheck.Core.Model.UserGroup userGroup = Mapper.Map<NCheck.Core.Model.UserGroup>(
                        dbContext.UserGroups.Where(ug => ug.UserGroupId == userToUserGroup.UserGroupId).First());

                    if (userGroup != null)
                        userGroups.Add(userGroup);
                }
            }

            return userGroups;
        }
        public IList<NCheck.Core.Model.CustomerToUserCustom> GetCustomerToUserCustomFields(long customerId)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // The query is filtered by customer and materialized with ToList inside the using
                // block, so mapping never touches a disposed context.
                return Mapper.Map<List<CustomerToUserCustom>, List<NCheck.Core.Model.CustomerToUserCustom>>(
                    dbContext.CustomerToUserCustoms.Where(ctu => ctu.CustomerId == customerId).ToList());
            }
        }
        public NCheck.Core.Model.User GetUserByUserName(string userName)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // ToUpper on both sides is translated into the query, which makes the login match
                // ignore case; "Admin" and "ADMIN" both compare as "ADMIN". If several names
                // differ only in case, only the first match is returned.
                return Mapper.Map<NCheck.Core.Model.User>(
                    dbContext.Users.FirstOrDefault(u => u.LoginName.ToUpper() == userName.ToUpper()));
            }
        }
        public NCheck.Core.Model.User GetUserByEmployeeCode(string empCode)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // The employee code is matched exactly against StringField1, with no case folding,
                // unlike the login name lookup.
                return Mapper.Map<NCheck.Core.Model.User>(
                    dbContext.Users.FirstOrDefault(u => u.StringField1 == empCode));
            }
        }
        public NCheck.Core.Model.User GetUserByIdentificationValue(IdentificationType idType, byte[] identificationValue)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                // Include("User") fetches the owning user in the same query. Comparing byte[] with
                // == is translated to an equality test on the stored bytes, not to reference
                // equality.
                var res = dbContext.IdentificationRecords.Include("User").FirstOrDefault(ir => ir.IdentificationType == (int)idType && ir.IdentificationValue == identificationValue);

                if (res != null)
                    return Mapper.Map<NCheck.Core.Model.User>(
                       res.User);
            }

            // Null when no record has this type and value.
            return null;
        }
        public byte[] GetUserPhoto(long userId)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                dbContext.Configuration.AutoDetectChangesEnabled = false;

                // Returns null both when the user is missing and when Photo itself is null.
                var entity = dbContext.Users.FirstOrDefault(ir => ir.UserId == userId);

                if (entity != null)
                    return entity.Photo;

                return null;
            }
        }
        public NCheck.Core.Model.IdentificationRecord GetIdentificationRecord(long identificationRecordId)
        {
            NCheck.Core.Model.IdentificationRecord rvIdentificationRecord = new NCheck.Core.Model.IdentificationRecord();

            using (NCheckDbContext dbContext = GetContext())
            {
                dbContext.Configuration.AutoDetectChangesEnabled = false;

                // The projection builds the core model record inside the query, so AutoMapper is
                // not used and only the five listed columns are read. OrderBy on UserId makes the
                // choice of first row deterministic if several rows share the id.
                var entity = dbContext.IdentificationRecords
                    .Where(ir => ir.IdentificationRecordId == identificationRecordId)
                    .Select(e => new NCheck.Core.Model.IdentificationRecord
                    {
                        UserId = e.UserId
                    ,
                        Id = e.IdentificationRecordId
                    ,
                        IdType = (IdentificationType)e.IdentificationType
                    ,
                        IdentificationValue = e.IdentificationValue
                    ,
                        Image = e.Image
                    }).OrderBy(o => o.UserId).FirstOrDefault();

                // Replaces the preallocated instance; when nothing matches, FirstOrDefault yields
                // null and null is returned.
                rvIdentificationRecord = entity;
            }

            return rvIdentificationRecord;
        }
        public bool SetStatus(long id, long status)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                var user = dbContext.Users.Find(id);

                if (user != null)
                {
                    // Only 1 is kept as given; any other value, for example 0 or 5, is stored as
                    // 2.
                    user.Status = (status == 1 ? 1L : 2L);
                    user.ModifiedDate = DateTime.Now;
                    // Marking the entry Modified flags all of its properties, so the update writes
                    // every column rather than only Status and ModifiedDate.
                    dbContext.Entry(user).State = System.Data.Entity.EntityState.Modified;

                    dbContext.SaveChanges();

                    return true;
                }
                else
                    return false;
            }
        }
        public bool SetLatestAccessDate(long id)
        {
            using (NCheckDbContext dbContext = GetContext())
            {
                var user = dbContext.Users.Find(id);

                if (user != null)
                {
                    // Only ModifiedDate is set, in local time. The entity is not marked Modified,
                    // so SaveChanges relies on change tracking to find the edit. Returns false
                    // without saving when Find returns no user.
                    user.ModifiedDate = DateTime.Now;
                    dbContext.SaveChanges();

                    return true;
                }
                else
                    return false;
            }
        }
    }
}
