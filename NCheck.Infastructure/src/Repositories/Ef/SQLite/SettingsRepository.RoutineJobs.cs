namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using AutoMapper;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Interfaces.Repositories;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

	/// <summary>
	/// The settings repository.
	/// </summary>
	public partial class SettingsRepository : ISettingsRepository
    {
        /// <summary>
        /// The set email notification body.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SetEmailNotificationBody(long customerId, string value)
        {
            using (var context = GetNCheckContext())
            {
                // The row is matched per customer, and one row per customer is kept for this key.
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationBody);
                if (setting != null)
                {
                    setting.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Setting newTask = new Setting();
                    newTask.CustomerId = customerId;
                    newTask.SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationBody;
                    newTask.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    context.Settings.Add(newTask);
                }

                // SaveChanges covers both the update of an existing row and the insert of a new
                // one.
                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// The add routine job.
        /// </summary>
        /// <param name="evt">
        /// The event.
        /// </param>
        /// <param name="inertedId">
        /// The inerted id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool AddRoutineJob(Core.Model.RoutineJob evt, out long inertedId)
        {
            using (var context = GetNCheckContext())
            {
                // The domain object is mapped to a new entity, so the caller's instance does not
                // receive the generated id. That id comes back only through the out parameter.
                var newJob = Mapper.Map<RoutineJob>(evt);

                context.RoutineJobs.Add(newJob);

                context.SaveChanges();

                // The key is read after SaveChanges, because Entity Framework fills in the
                // generated RoutineJobId on the entity only when the insert runs.
                inertedId = newJob.RoutineJobId;
                return true;
            }
        }

        /// <summary>
        /// The remove routine job.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool RemoveRoutineJob(long id)
        {
            using (var context = GetNCheckContext())
            {
                // Find checks entities already tracked by this context before it queries the
                // store. Here the context is new, so it always queries.
                var job = context.RoutineJobs.Find(id);

                if (job != null)
                {
                    context.RoutineJobs.Remove(job);
                    context.SaveChanges();
                    return true;
                }
            }

            // False means no job had this id, and nothing was changed.
            return false;
        }

        /// <summary>
        /// The get routine job.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="RoutineJob"/>.
        /// </returns>
        public Core.Model.RoutineJob GetRoutineJob(RoutineWork id)
        {
            using (var context = GetNCheckContext())
            {
                // The match is on the work type, not on RoutineJobId, and there is no customer
                // filter or ordering. When several jobs share a work type, the one returned is
                // whichever the store yields first.
                var job = context.RoutineJobs.FirstOrDefault(x => x.RoutineWork == (long)id);

                return job != null ? Mapper.Map<Core.Model.RoutineJob>(job) : null;
            }
        }

        /// <summary>
        /// The get routine job count by customer id.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int GetRoutineJobCountByCustomerId(long customerId)
        {
            using (var context = GetNCheckContext())
            {
                // The count covers only this customer's jobs, which is what paging callers expect
                // as the total.
                var count = context.RoutineJobs.Count(x => x.CustomerId == customerId);
                return count;
            }
        }

        /// <summary>
        /// The get routine job range by customer id.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="startIndex">
        /// The start index.
        /// </param>
        /// <param name="count">
        /// The count.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Core.Model.RoutineJob> GetRoutineJobRangeByCustomerId(long customerId, int startIndex, int count)
        {
            // An empty list is returned, never null, when nothing is in range.
            List<Core.Model.RoutineJob> result = new List<Core.Model.RoutineJob>();

            using (var context = GetNCheckContext())
            {
                // A negative start is clamped to 0, because Skip with a negative count would
                // behave like 0 anyway and the count check below compares against it.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                if (context.RoutineJobs.Count() > startIndex)
                {
                    // Ordering by RoutineJobId before Skip and Take keeps pages stable between
                    // calls. For example, startIndex 20 with count 10 returns the customer's 21st
                    // to 30th jobs by id.
                    var jobs = context.RoutineJobs.OrderBy(y => y.RoutineJobId).Where(x => x.CustomerId == customerId).Skip(startIndex).Take(count).ToList();

                    result = Mapper.Map<List<RoutineJob>, List<Core.Model.RoutineJob>>(jobs);
                }
            }

            return result;
        }

        /// <summary>
        /// The get routine jobs by work.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="work">
        /// The work.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Core.Model.RoutineJob> GetRoutineJobsByWork(long customerId, RoutineWork work)
        {
            List<Core.Model.RoutineJob> result = new List<Core.Model.RoutineJob>();

            using (var context = GetNCheckContext())
            {
                // Results come in id order, which matches the order used by the paged query.
                var jobs = context.RoutineJobs.OrderBy(y => y.RoutineJobId).Where(x => x.CustomerId == customerId && x.RoutineWork == (long) work).ToList();

                result = Mapper.Map<List<RoutineJob>, List<Core.Model.RoutineJob>>(jobs);
            }

            return result;
        }

        /// <summary>
        /// The beginDay with checkIn.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="taskId">
        /// The task id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool GetBeginDayWithCheckIn(long customerId, long taskId)
        {
            var result = false;
            using (var context = GetNCheckContext())
            {
                // The lookup needs customer, task and key to all match. A row saved for another
                // task of the same customer is not found, and the method returns false.
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.TaskId == taskId && x.SettingsKey == SettingsKeyName.Setting_beginWorkDayWithCheckIn);

                if (setting != null)
                {
                    // Convert.ToBoolean accepts only "True" or "False", ignoring case and
                    // surrounding spaces. A null value gives false, and any other text throws a
                    // FormatException.
                    result = Convert.ToBoolean(setting.SettingsValue);
                }
            }

            return result;
        }

        /// <summary>
        /// The set beginDay with check in.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="taskId">
        /// The task id.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SetBeginDayWithCheckIn(long customerId, long taskId, bool value)
        {
            using (var context = GetNCheckContext())
            {
                // This uses the same three-part match as the getter, so each customer and task
                // pair keeps at most one row for this key.
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.TaskId == taskId && x.SettingsKey == SettingsKeyName.Setting_beginWorkDayWithCheckIn);
                if (setting != null)
                {
                    // Writing with the invariant culture stores "True" or "False", which
                    // Convert.ToBoolean reads back in any culture.
                    setting.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Setting newTask = new Setting();
                    newTask.CustomerId = customerId;
                    newTask.SettingsKey = SettingsKeyName.Setting_beginWorkDayWithCheckIn;
                    newTask.TaskId = taskId;
                    newTask.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    context.Settings.Add(newTask);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// The set application version.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SetApplicationVersion(string version)
        {
            using (var context = GetNCheckContext())
            {
                // The version row is matched on the key alone, with no customer filter, so the
                // first row with this key is the one updated.
                var setting = context.Settings.FirstOrDefault(x => x.SettingsKey == SettingsKeyName.Setting_lastVersion);
                if (setting != null)
                {
                    setting.SettingsValue = version;
                }
                else
                {
                    Setting newTask = new Setting();
                    // CustomerId is left at its default, so this row is shared across customers.
                    newTask.SettingsKey = SettingsKeyName.Setting_lastVersion;
                    newTask.SettingsValue = version;
                    context.Settings.Add(newTask);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// The get application version.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetApplicationVersion()
        {
            // An empty string means no version has been stored yet.
            var result = string.Empty;
            using (var context = GetNCheckContext())
            {
                var setting = context.Settings.FirstOrDefault(x => x.SettingsKey == SettingsKeyName.Setting_lastVersion);
                if (setting != null)
                {
                    result = setting.SettingsValue;
                }
            }

            return result;
        }

        /// <summary>
        /// The GetErrorModaltiesMaxCount.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int GetErrorModaltiesMaxCount(long customerId)
        {
            // This is the limit returned when the customer has no row for this key.
            var result = 10;
            using (var context = GetNCheckContext())
            {
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.Setting_ErrorModaltiesMaxCount);

                if (setting != null)
                {
                    // A null stored value converts to 0. Non-numeric text throws a FormatException
                    // here instead of falling back to 10.
                    result =  Convert.ToInt32(setting.SettingsValue);
                }
            }

            return result;
        }

        /// <summary>
        /// The GetErrorModaltiesExpireTime.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int GetErrorModaltiesExpireTime(long customerId)
        {
            var result = 1;
            using (var context = GetNCheckContext())
            {
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.Setting_ErrorModaltiesExpireTime);

                if (setting != null)
                {
                    // When the stored text does not parse, TryParse leaves result at 0 rather than
                    // the default of 1. Only a missing row yields 1.
                    int.TryParse(setting.SettingsValue, out result);
                }
            }

            return result;
        }

        /// <summary>
        /// The GetErrorModaltiesSetKey.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool GetErrorModaltiesSetKey(long customerId)
        {
            // With no row for the customer, the feature counts as switched on.
            var result = true;
            using (var context = GetNCheckContext())
            {
                var setting = context.Settings.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.Setting_SetErrorModaltiesOnOff);

                if (setting != null)
                {
                    // A null stored value gives false, so the default of true applies only when no
                    // row exists. Unrecognised text throws a FormatException.
                    result = Convert.ToBoolean(setting.SettingsValue);
                }
            }

            return result;
        }
    }
}
