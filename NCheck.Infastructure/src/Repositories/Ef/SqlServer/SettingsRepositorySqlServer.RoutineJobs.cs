/*
 * Persists per-customer settings and routine jobs through the SQL Server EF context. Every method
 * opens its own context from GetDbContext, does one query or write, and disposes the context
 * before returning, so no tracked state carries over between calls. Settings are key/value rows in
 * SettingsSqlServers; setters upsert them, updating the first matching row or adding one, and
 * getters fall back to a default when no row exists. Routine jobs are mapped with AutoMapper
 * between the core RoutineJob model and the RoutineJobSqlServer rows.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using Core.Model;
    using Interfaces.Repositories;

    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
        /// <summary>
        /// Upserts the subject text for one customer. A null value throws at the ToString call
        /// before anything is saved; otherwise the method returns true.
        /// </summary>
        public bool SetEmailNotificationSubjectText(long customerId, string value)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationSubjectText).FirstOrDefault();
                if (data != null)
                {
                    // The row is tracked by this context, so changing the property is enough for
                    // SaveChanges to issue an UPDATE.
                    data.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationSubjectText,
                        SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };
                    context.SettingsSqlServers.Add(setting);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns string.Empty, not null, when the customer has no body setting.
        /// </summary>
        public string GetEmailNotificationBody(long customerId)
        {
            var answer = string.Empty;

            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var value = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationBody).FirstOrDefault();
                if (value != null)
                {
                    answer = value.SettingsValue;
                }
            }

            return answer;
        }

        /// <summary>
        /// Same upsert pattern as the subject setter, keyed on the body setting name.
        /// </summary>
        public bool SetEmailNotificationBody(long customerId, string value)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationBody).FirstOrDefault();
                if (data != null)
                {
                    data.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationBody,
                        SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };
                    context.SettingsSqlServers.Add(setting);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// The new id is read only after SaveChanges, once EF has written any store-generated key
        /// back onto the mapped entity; read before that, it would still hold the mapped value.
        /// </summary>
        public bool AddRoutineJob(RoutineJob evt, out long inertedId)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = Mapper.Map<RoutineJobSqlServer>(evt);
                context.RoutineJobSqlServers.Add(data);
                context.SaveChanges();
                inertedId = data.RoutineJobId;
                return true;
            }
        }

        /// <summary>
        /// Find looks up by primary key. It returns false without saving when no job has that id,
        /// and true after the row is deleted.
        /// </summary>
        public bool RemoveRoutineJob(long id)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = context.RoutineJobSqlServers.Find(id);
                if (data != null)
                {
                    context.RoutineJobSqlServers.Remove(data);
                    context.SaveChanges();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Matches on the work kind only, across all customers. With no ordering, which of several
        /// matching rows comes back is left to the database. Returns null when none match.
        /// </summary>
        public RoutineJob GetRoutineJob(RoutineWork id)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                // RoutineWork is stored as a long, so the enum is cast to compare it in the query.
                var data = context.RoutineJobSqlServers.Where(x => x.RoutineWork == (long) id).FirstOrDefault();
                if (data != null)
                {
                    return Mapper.Map<RoutineJob>(data);
                }
            }

            return null;
        }

        public int GetRoutineJobCountByCustomerId(long customerId)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                return context.RoutineJobSqlServers.Count(x => x.CustomerId == customerId);
            }
        }

        /// <summary>
        /// Returns one page of a customer's jobs ordered by RoutineJobId. For example, startIndex
        /// 20 and count 10 give that customer's 21st to 30th jobs by id, and count 0 gives an empty
        /// list.
        /// </summary>
        public IList<RoutineJob> GetRoutineJobRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var answer = new List<RoutineJob>();

            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                // A negative start is clamped to 0 rather than passed to Skip.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // The guard compares startIndex with the row count of the whole table. When the
                // start is at or past that count, the empty list is returned without running the
                // page query.
                var total = context.RoutineJobSqlServers.Count();
                if (total > startIndex)
                {
                    // The ordering by id comes before Skip and Take so that consecutive pages do
                    // not overlap or drop rows.
                    var data =
                        context.RoutineJobSqlServers.OrderBy(x => x.RoutineJobId)
                            .Where(x => x.CustomerId == customerId)
                            .Skip(startIndex)
                            .Take(count).ToList();
                    answer = Mapper.Map<List<RoutineJobSqlServer>, List<RoutineJob>>(data);
                }
            }

            return answer;
        }

        /// <summary>
        /// Returns every job of one customer and work kind, in id order. The result is an empty
        /// list when none match.
        /// </summary>
        public IList<RoutineJob> GetRoutineJobsByWork(long customerId, RoutineWork work)
        {
            var answer = new List<RoutineJob>();

            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data =
                    context.RoutineJobSqlServers.OrderBy(x => x.RoutineJobId)
                        .Where(x => x.CustomerId == customerId && x.RoutineWork == (long)work)
                        .ToList();
                answer = Mapper.Map<List<RoutineJobSqlServer>, List<RoutineJob>>(data);
            }

            return answer;
        }

        /// <summary>
        /// The setting is scoped by customer and task. Convert.ToBoolean parses "True" and "False"
        /// case-insensitively, and it throws FormatException on any other stored text.
        /// </summary>
        public bool GetBeginDayWithCheckIn(long customerId, long taskId)
        {
            var answer = false;

            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var value = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.TaskId == taskId && x.SettingsKey == SettingsKeyName.Setting_beginWorkDayWithCheckIn).FirstOrDefault();
                if (value != null)
                {
                    // The setter stores bool.ToString output ("True"/"False"), which this parse
                    // reads back.
                    answer = Convert.ToBoolean(value.SettingsValue);
                }
            }

            return answer;
        }

        /// <summary>
        /// Upserts the per-task flag. The new row carries TaskId so that the getter's three-part
        /// filter finds it later.
        /// </summary>
        public bool SetBeginDayWithCheckIn(long customerId, long taskId, bool value)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.TaskId == taskId && x.SettingsKey == SettingsKeyName.Setting_beginWorkDayWithCheckIn).FirstOrDefault();
                if (data != null)
                {
                    data.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = SettingsKeyName.Setting_beginWorkDayWithCheckIn,
                        TaskId = taskId,
                        SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };
                    context.SettingsSqlServers.Add(setting);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Upserts one version row. The lookup ignores CustomerId, and a new row gets no customer
        /// set.
        /// </summary>
        public bool SetApplicationVersion(string version)
        {
            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var data = context.SettingsSqlServers.Where(x => x.SettingsKey == SettingsKeyName.Setting_lastVersion).FirstOrDefault();
                if (data != null)
                {
                    data.SettingsValue = version;
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        SettingsKey = SettingsKeyName.Setting_lastVersion,
                        SettingsValue = version
                    };
                    context.SettingsSqlServers.Add(setting);
                }

                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Reads the first row with the version key regardless of customer, or string.Empty when
        /// there is none.
        /// </summary>
        public string GetApplicationVersion()
        {
            var answer = string.Empty;

            using (NCheckDbContextSqlServer context = GetDbContext())
            {
                var value = context.SettingsSqlServers.Where(x => x.SettingsKey == SettingsKeyName.Setting_lastVersion).FirstOrDefault();
                if (value != null)
                {
                    answer = value.SettingsValue;
                }
            }

            return answer;
        }
    }
}
