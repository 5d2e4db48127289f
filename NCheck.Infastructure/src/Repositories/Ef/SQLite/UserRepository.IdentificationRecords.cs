/*
 * Reads and writes identification records and user counts through the Entity Framework SQLite
 * context. Each method opens its own context from GetContext and disposes it before returning.
 * AutoMapper converts between core model records and database rows when adding records and when
 * reading one user's records. The multi-user reads build the model objects directly in the query
 * and leave Image unset. Adding records runs in a single transaction that replaces earlier face or
 * fingerprint rows, removes linked error modality rows and stamps the user's modified date.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using Module.Utility.Util;
using IdentificationRecord = NCheck.Core.Model.IdentificationRecord;
using DbIdentificationRecord = NCheck.Infastructure.Repositories.Ef.SQLite.IdentificationRecord;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        /// <summary>
        /// Counts every user row, with no customer filter.
        /// </summary>
        public int GetUserCount()
        {
            using (var db = GetContext())
            {
                return db.Users.Count();
            }
        }

        /// <summary>
        /// Counts the users whose CustomerId equals the given id, giving 0 when none match.
        /// </summary>
        public int GetUserCountByCustomerId(long customerId)
        {
            using (var db = GetContext())
            {
                return db.Users.Count(o => o.CustomerId == customerId);
            }
        }

        /// <summary>
        /// Looks up the row by record.Id and returns false without writing when no row has that id.
        /// Otherwise it overwrites the type, value, image and owner, saves, and returns true.
        /// </summary>
        public bool UpdateIdentificationRecord(Core.Model.IdentificationRecord record)
        {
            using (var db = GetContext())
            {
                var dbRecord = db.IdentificationRecords.SingleOrDefault(o => o.IdentificationRecordId == record.Id);
                if (dbRecord == null)
                {
                    return false;
                }

                // The enum is stored as its int value, the same cast the read queries use.
                dbRecord.IdentificationType = (int)record.IdType;
                dbRecord.IdentificationValue = record.IdentificationValue;
                dbRecord.Image = record.Image;
                dbRecord.UserId = record.UserId;
                db.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Inserts the records in one transaction and returns false, after a rollback, if any step
        /// throws. An empty list opens and commits the transaction with no changes and returns
        /// true.
        /// </summary>
        public bool AddIdentificationRecords(IList<Core.Model.IdentificationRecord> records)
        {
            using (var db = GetContext())
            {
                var result = true;
                using (var trans = db.Database.BeginTransaction())
                {
                    try
                    {
                        if (records.Count > 0)
                        {
                            foreach (var identificationRecord in records)
                            {
                                // For face, face-from-image and fingerprint types, existing rows
                                // with the same user and type are removed first, so the new record
                                // replaces them. Records of other types are added alongside the
                                // existing rows.
                                if (identificationRecord.IdType == IdentificationType.Face ||
                                    identificationRecord.IdType == IdentificationType.FaceFromImage ||
                                    identificationRecord.IdType == IdentificationType.Fp ||
                                    identificationRecord.IdType == IdentificationType.Fp)
                                {
                                    foreach (var dbIdRecord in (db.IdentificationRecords.Where(o => o.UserId == identificationRecord.UserId &&
                                                                                                    o.IdentificationType == (int)identificationRecord.IdType)))
                                    {
                                        db.IdentificationRecords.Remove(dbIdRecord);
                                        // Each removal is saved at once, inside the open
                                        // transaction.
                                        db.SaveChanges();
                                    }
                                }
                                db.IdentificationRecords.Add(Mapper.Map<DbIdentificationRecord>(identificationRecord));
                                // An UnidentifiedId of -1 means no error modality is linked. Any
                                // other value removes the matching ErrorModalities row, if one
                                // exists.
                                if (identificationRecord.UnidentifiedId != -1)
                                {
                                    var errorModality = db.ErrorModalities.FirstOrDefault(o => o.ErrorModalityId == identificationRecord.UnidentifiedId);
                                    if (errorModality != null)
                                        db.ErrorModalities.Remove(errorModality);
                                }
                            }

                            //must set the modified date after IdentificationRecord inserted OR it will not work
                            var firstUserId = records[0].UserId;
                            // Only the user of the first record gets a new ModifiedDate, even when
                            // the list holds records for several users.
                            var dbUser = db.Users.FirstOrDefault(o => o.UserId == firstUserId);
                            dbUser.ModifiedDate = DateTime.Now;
                            // Marking the entry Modified makes the final SaveChanges write the
                            // date.
                            db.Entry(dbUser).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the time and the exception, then sets result to false so the
                        // finally block rolls back.
                        Module.Utility.Util.NLogger.GetLogger(ModuleName.Service).LogInfoMessage($@" CrateTime：{DateTime.Now}");
                        Module.Utility.Util.NLogger.GetLogger(ModuleName.Service).LogException(e);
                        result = false;
                    }
                    finally
                    {
                        // Adds and the date change reach the database only here, through the
                        // SaveChanges before Commit. On failure, Rollback also undoes the removals
                        // already saved in the loop.
                        if (result)
                        {
                            db.SaveChanges();
                            trans.Commit();
                        }
                        else
                        {
                            trans.Rollback();
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the user's records, limited to one type unless type is NotDefined. It returns
        /// null rather than an empty list when nothing matches. With loadImages false, Image is
        /// cleared after mapping, so image data is still read from the database.
        /// </summary>
        public IList<Core.Model.IdentificationRecord> GetIdentificationRecords(long userId, bool loadImages, IdentificationType type)
        {
            using (var db = GetContext())
            {
                var dbResult = db.IdentificationRecords.Where(o => o.UserId == userId);

                if (type != IdentificationType.NotDefined)
                    dbResult = dbResult.Where(o => o.IdentificationType == (int)type);

                var identificationRecords = dbResult.ToList();

                if (identificationRecords.Count == 0)
                {
                    return null;
                }

                var records = Mapper.Map<List<Core.Model.IdentificationRecord>>(identificationRecords);

                if (!loadImages)
                {
                    foreach (var identificationRecord in records)
                    {
                        identificationRecord.Image = null;
                    }
                }

                // ToList returns a new list holding the same mapped records.
                return records.ToList();
            }
        }

        /// <summary>
        /// Loads all records of the listed users in one query, then builds one dictionary entry per
        /// requested id. A user with no records gets an empty list. Image is not projected. A
        /// repeated id in userIds makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<long, IList<Core.Model.IdentificationRecord>> GetIdentificationRecords(List<long> userIds)
        {
            var result = new Dictionary<long, IList<Core.Model.IdentificationRecord>>();

            using (var db = GetContext())
            {
                var dbResult = (from o in db.IdentificationRecords
                                where userIds.Contains(o.UserId)
                                select
                                new Core.Model.IdentificationRecord()
                                {
                                    UserId = o.UserId,
                                    Id = o.IdentificationRecordId,
                                    IdType = (IdentificationType)o.IdentificationType,
                                    IdentificationValue = o.IdentificationValue
                                }).OrderBy(o => o.UserId).ToList();

                foreach (var userId in userIds)
                {
                    // Filters the loaded list in memory, one full pass for each user id.
                    var records = dbResult.Where((o) => o.UserId == userId);
                    result.Add(userId, records.ToList());
                }
            }
            return result;
        }

        /// <summary>
        /// Loads every record with the same projection as the per-user read and groups the records
        /// by user in a single pass. Users without records get no entry.
        /// </summary>
        public Dictionary<long, IList<Core.Model.IdentificationRecord>> GetAllIdentificationRecords()
        {
            var result = new Dictionary<long, IList<Core.Model.IdentificationRecord>>();

            using (var db = GetContext())
            {
                // Turns off automatic change detection for this read-only query.
                db.Configuration.AutoDetectChangesEnabled = false;

                var dbResult = (from o in db.IdentificationRecords
                                select
                                new Core.Model.IdentificationRecord()
                                {
                                    UserId = o.UserId,
                                    Id = o.IdentificationRecordId,
                                    IdType = (IdentificationType)o.IdentificationType,
                                    IdentificationValue = o.IdentificationValue
                                }).OrderBy(o => o.UserId).ToList();


                // Grouping relies on the OrderBy on UserId, which puts each user's records next to
                // each other. A change from the previous id starts a new list. For example, user
                // ids 3, 3, 5 give {3: two records, 5: one record}.
                long LastUserId = -1;

                foreach (var identificationRecord in dbResult)
                {
                    var userId = identificationRecord.UserId;
                    if (identificationRecord.UserId == LastUserId)
                    {
                        result[userId].Add(identificationRecord);
                    }
                    else
                    {
                        result.Add(userId, new List<Core.Model.IdentificationRecord>() { identificationRecord });
                        LastUserId = userId;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes all of the user's rows in one SaveChanges and returns true, including when the
        /// user had no records.
        /// </summary>
        public bool ClearIdentificationRecords(long userId)
        {
            using (var db = GetContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                db.IdentificationRecords.RemoveRange(db.IdentificationRecords.Where(o => o.UserId == userId));
                db.SaveChanges();
                return true;
            }
        }
    }
}
