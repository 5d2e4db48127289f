/*
 * Counts users and reads and writes identification records through a SQL Server Entity Framework
 * context, opening a new context in each method so the methods share no state. Domain
 * IdentificationRecord objects are turned into IdentificationRecordSqlServer rows, and back, by
 * the static AutoMapper Mapper. The bulk readers instead project selected columns straight into
 * IdentificationRecord. AddIdentificationRecords replaces older rows of the same user and type,
 * drops the linked error-modality rows and stamps the user's modified date, all in one
 * transaction.
 */
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class UserRepositorySqlServer : IUserRepository
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUserCount()
        {
            // The context is disposed when the method returns, so the count is read in a single
            // short-lived connection.
            using (var ctx = new NCheckDbContextSqlServer())
            {
                int count = ctx.UserSqlServers.Count();

                return count;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUserCountByCustomerId(long customerId)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Returns zero when no user has this customer id.
                int count = ctx.UserSqlServers.Count(x => x.CustomerId == customerId);

                return count;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateIdentificationRecord(IdentificationRecord record)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // SingleOrDefault throws if more than one row shares the id; a missing row gives
                // null and the method returns false without saving anything.
                var recordDB = ctx.IdentificationRecordSqlServers.SingleOrDefault(x => x.IdentificationRecordId == record.Id);
                if (recordDB == null)
                {
                    return false;
                }
                // The enum is stored as its integer value, matching the (long) casts used in the
                // queries below.
                recordDB.IdentificationType = (int)record.IdType;
                recordDB.IdentificationValue = record.IdentificationValue;
                recordDB.Image = record.Image;
                recordDB.UserId = record.UserId;

                // Only the four copied columns were changed on the tracked entity, so only they
                // are written.
                ctx.SaveChanges();

                return true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddIdentificationRecords(IList<IdentificationRecord> records)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {
                bool ok = true;
                // The transaction lets the deletes saved inside the loop be undone together with
                // the later adds if anything fails.
                using (var trans = ctx.Database.BeginTransaction())
                {
                    try
                    {
                        // An empty list skips all work, and the finally block still commits and
                        // the method returns true.
                        if (records.Count > 0)
                        {
                            foreach (var identificationRecord in records)
                            {

                                // For the Face, Iris, Sound and Fp types, any existing rows of the
                                // same user and type are removed first, so the user keeps only the
                                // new record of that type. Other types are added alongside
                                // existing rows.
                                if (identificationRecord.IdType == IdentificationType.Face ||
                                    identificationRecord.IdType == IdentificationType.Iris ||
                                    identificationRecord.IdType == IdentificationType.Sound ||
                                    identificationRecord.IdType == IdentificationType.Fp)
                                {
                                    foreach (
                                        var recordDb in ctx.IdentificationRecordSqlServers.Where(
                                            x =>
                                                x.UserId == identificationRecord.UserId &&
                                                x.IdentificationType == (long)identificationRecord.IdType))
                                    {
                                        ctx.IdentificationRecordSqlServers.Remove(recordDb);
                                        // Each removal is saved at once inside the open
                                        // transaction, while the new rows added below wait for the
                                        // save in the finally block.
                                        ctx.SaveChanges();
                                    }
                                }

                                ctx.IdentificationRecordSqlServers.Add(Mapper.Map<IdentificationRecordSqlServer>(identificationRecord));

                                // An UnidentifiedId of -1 skips the lookup. Any other value
                                // removes the error-modality row with that id, if one exists.
                                if (identificationRecord.UnidentifiedId != -1)
                                {
                                    var errorMod = ctx.ErrorModalitiesSqlServers.FirstOrDefault(x => x.ErrorModalityId == identificationRecord.UnidentifiedId);
                                    if (errorMod != null)
                                        ctx.ErrorModalitiesSqlServers.Remove(errorMod);
                                }

                            }

                            // Only the first record's user is stamped. If that user is missing,
                            // user is null, the next line throws, and the catch block turns this
                            // into a rollback and a false result.
                            var userId = records[0].UserId;
                            var user = ctx.UserSqlServers.FirstOrDefault(x => x.UserId == userId);

                            user.ModifiedDate = DateTime.Now;
                            ctx.Entry(user).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged rather than rethrown, and callers see only the
                        // false result.
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage(String.Format("Error occured on {0}", DateTime.Now));
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        ok = false;
                    }
                    finally
                    {
                        // The pending adds, removals and user update are saved and committed only
                        // when no exception was caught. Otherwise Rollback also discards the
                        // deletes already saved in the loop.
                        if (ok)
                        {
                            ctx.SaveChanges();
                            trans.Commit();
                        }
                        else
                        {
                            trans.Rollback();
                        }
                    }
                }
                return ok;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IdentificationRecord> GetIdentificationRecords(long userId, bool loadImages, IdentificationType type)
        {
            using (var ctx = new NCheckDbContextSqlServer())
            {

                // The query is composed lazily. NotDefined acts as "all types", so the type filter
                // is added only for a concrete type.
                var list = ctx.IdentificationRecordSqlServers.Where(x => x.UserId == userId);
                if (type != IdentificationType.NotDefined)
                {
                    list = list.Where(x => x.IdentificationType == (long)type);
                }

                var recordsDb = list.ToList();
                if (recordsDb.Count == 0)
                {
                    // Callers get null, not an empty list, when the user has no matching records.
                    return null;
                }

                var identificationRecords = Mapper.Map<List<NCheck.Infastructure.Repositories.Ef.SqlServer.IdentificationRecordSqlServer>, List<IdentificationRecord>>
                    (recordsDb);

                // Images are still read from the database. Only the returned objects have them
                // cleared when loadImages is false.
                if (!loadImages)
                {
                    foreach (var record in identificationRecords)
                    {
                        record.Image = null;
                    }
                }

                return identificationRecords.ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<long, IList<IdentificationRecord>> GetIdentificationRecords(List<long> userIds)
        {
            var result = new Dictionary<long, IList<IdentificationRecord>>();
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Contains becomes an SQL IN over the given ids. The projection leaves out the
                // Image column, so images are never loaded here.
                var allIdentRecords = ctx.IdentificationRecordSqlServers
                                            .Where(x => userIds.Contains(x.UserId))
                                            .Select(x => new IdentificationRecord()
                                                      {
                                                          UserId = x.UserId,
                                                          Id = x.IdentificationRecordId,
                                                          IdType = (IdentificationType)x.IdentificationType,
                                                          IdentificationValue = x.IdentificationValue
                                                      }).OrderBy(x => x.UserId).ToList();

                // Every requested id gets an entry, with an empty list when it has no records. A
                // duplicate id in userIds makes Dictionary.Add throw.
                foreach (var userId in userIds)
                {
                    var identRecords = allIdentRecords.Where(x => x.UserId == userId);
                    result.Add(userId, identRecords.ToList());
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<long, IList<IdentificationRecord>> GetAllIdentificationRecords()
        {
            var result = new Dictionary<long, IList<IdentificationRecord>>();
            using (var ctx = new NCheckDbContextSqlServer())
            {
                // Change detection is switched off because this context only reads a projection
                // that is not tracked.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var allIdentRecords = ctx.IdentificationRecordSqlServers
                                            .Select(x => new IdentificationRecord()
                                            {
                                                UserId = x.UserId,
                                                Id = x.IdentificationRecordId,
                                                IdType = (IdentificationType)x.IdentificationType,
                                                IdentificationValue = x.IdentificationValue
                                            }).OrderBy(x => x.UserId).ToList();

                // The grouping relies on the OrderBy above, which keeps each user's rows together.
                // For example, ordered rows for users 5, 5, 7 create a list for 5, append the
                // second row to it, then create a list for 7. Unlike the list-based overload,
                // users with no records get no entry.
                long previousId = -1;

                foreach (var user in allIdentRecords)
                {
                    var userId = user.UserId;

                    if (user.UserId == previousId)
                    {
                        result[userId].Add(user);
                        continue;
                    }

                    // A new user id is seen here, so a fresh list starts and previousId moves on
                    // to it.
                    result.Add(userId, new List<IdentificationRecord>() { user });
                    previousId = userId;
                }
            }

            return result;
        }
    }
}
