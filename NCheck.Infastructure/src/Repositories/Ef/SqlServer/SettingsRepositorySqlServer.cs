/*
 * Reads and writes per-customer setting rows through an Entity Framework context, using AutoMapper
 * to convert between the stored SettingsSqlServer entities and the DbSetting model. Each public
 * method opens its own short-lived context from GetDbContext, builds a filtered query, and either
 * maps the matches into a new list or inserts and updates rows before one SaveChanges. The
 * connection string is held in a static field, so the most recently constructed instance decides
 * which database every instance uses. The WebUI methods store boolean flags as text under fixed
 * keys.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AutoMapper;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Util;
    using Interfaces.Repositories;

    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it and each constructor call replaces the value for all
        /// of them.
        /// </summary>
        private static string _connectionString;

        #endregion Fields

        #region Constructors and Destructors

        public SettingsRepositorySqlServer(string connectionString)
        {
            _connectionString = connectionString;
            // Runs before any method here calls Mapper.Map.
            MapperHelper.MapInit();
        }

        #region Public Methods and Operators

        /// <summary>
        /// Same filters as GetSettings but with no last-updated cutoff, so every matching row is
        /// returned regardless of age.
        /// </summary>
        public IList<DbSetting> GetSettingByKeys(long customerId, long deviceId, string deviceCode, string keyValue)
        {
            return GetSettingsByKey(customerId, deviceId, deviceCode, keyValue);
        }

        public IList<DbSetting> GetSettings(long customerId, long deviceId, string deviceCode, DateTime lastupdatedTime)
        {
            // Passing null for the key skips key filtering, so all of the customer's keys are
            // candidates.
            return GetSettings(customerId, deviceId, deviceCode, null, lastupdatedTime);
        }

        #endregion

        #endregion

        #region Methods

        private static NCheckDbContextSqlServer GetDbContext()
        {
            // A null or empty connection string falls back to the context's parameterless
            // constructor.
            return string.IsNullOrEmpty(_connectionString) ? new NCheckDbContextSqlServer() : new NCheckDbContextSqlServer(_connectionString);
        }

        /// <summary>
        /// Filters are added only when supplied: an empty key or device code, or a deviceId of -1,
        /// leaves that column unfiltered. For example, customerId 5, deviceId -1, deviceCode "A"
        /// returns rows of customer 5 with device code "A" on any ClientId, updated after the
        /// cutoff.
        /// </summary>
        private IList<DbSetting> GetSettings(long customerId, long deviceId, string deviceCode, string keyValue, DateTime lastupdatedTime)
        {
            var results = new List<DbSetting>();
            using (var dbContext = GetDbContext())
            {
                var records = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId);

                if (!string.IsNullOrEmpty(keyValue))
                {
                    records = records.Where(e => e.SettingsKey.Equals(keyValue));
                }
                if (deviceId != -1)
                {
                    records = records.Where(e => e.ClientId == deviceId);
                }
                if (!string.IsNullOrEmpty(deviceCode))
                {
                    records = records.Where(e => e.DeviceCode.Equals(deviceCode));
                }

                //get all the data since given last updated time
                records = records.Where(e => e.LastUpdatedTime > lastupdatedTime);

                // The query runs here, inside the using block; enumerating it after the context is
                // disposed would fail.
                foreach (var item in records)
                {
                    results.Add(Mapper.Map<DbSetting>(item));
                }
            }

            return results;
        }

        /// <summary>
        /// Same filters as GetSettings without the time condition; an empty key returns all of the
        /// customer's keys.
        /// </summary>
        private IList<DbSetting> GetSettingsByKey(long customerId, long deviceId, string deviceCode, string keyValue)
        {
            var results = new List<DbSetting>();
            using (var dbContext = GetDbContext())
            {
                var records = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId);

                if (!string.IsNullOrEmpty(keyValue))
                {
                    records = records.Where(e => e.SettingsKey.Equals(keyValue));
                }
                if (deviceId != -1)
                {
                    records = records.Where(e => e.ClientId == deviceId);
                }
                if (!string.IsNullOrEmpty(deviceCode))
                {
                    records = records.Where(e => e.DeviceCode.Equals(deviceCode));
                }

                foreach (var item in records)
                {
                    results.Add(Mapper.Map<DbSetting>(item));
                }
            }

            return results;
        }

        /// <summary>
        /// Upserts each setting by customer and key only; device fields are not part of the match.
        /// All changes are saved together in one SaveChanges, and the method returns true whenever
        /// no exception is raised.
        /// </summary>
        public bool SetSettings(IList<DbSetting> settings)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var dbSetting in settings)
                {
                    var check = dbContext.SettingsSqlServers.Where(e => (e.CustomerId == dbSetting.CustomerId));
                    // With an empty key, the first row of the customer is matched, whatever its
                    // key.
                    if (!string.IsNullOrEmpty(dbSetting.SettingsKey))
                    {
                        check = check.Where(e => e.SettingsKey.Equals(dbSetting.SettingsKey));
                    }
                    var entry = check.FirstOrDefault();
                    if (entry == null)
                    {
                        // Rows added here are not yet in the database, so later lookups in this
                        // loop do not find them.
                        dbContext.SettingsSqlServers.Add(Mapper.Map<SettingsSqlServer>(dbSetting));
                    }
                    else
                    {
                        // An existing row keeps its other columns; only the timestamp and value
                        // change.
                        entry.LastUpdatedTime = dbSetting.LastUpdatedDate;
                        entry.SettingsValue = dbSetting.SettingsValue;
                    }
                }

                dbContext.SaveChanges();
            }

            return true;
        }

        #endregion




        #region WebUI Option

        public bool GetPasswordConfigred(long customerId)
        {
            var ret = false;
            using (var dbContext = GetDbContext())
            {
                // FirstOrDefault yields null when the customer has no such row, which leaves the
                // result false.
                var temp = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId && e.SettingsKey == SettingsKeyName.Set_Is_Password_Configured).FirstOrDefault();
                if (temp != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case and throws
                    // FormatException on other text.
                    ret = Convert.ToBoolean(temp.SettingsValue);
                }
            }

            return ret;
        }

        /// <summary>
        /// Creates the row on first use or overwrites its value, then saves. The method returns
        /// true whenever no exception is raised.
        /// </summary>
        public bool SetPasswordConfigured(long customerId, bool isConfigured)
        {
            using (var dbContext = GetDbContext())
            {
                var temp = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId && e.SettingsKey == SettingsKeyName.Set_Is_Password_Configured).FirstOrDefault();
                if (temp != null)
                {
                    // bool.ToString gives "True" or "False", which GetPasswordConfigred parses
                    // back.
                    temp.SettingsValue = isConfigured.ToString();
                }
                else
                {
                    var o = new SettingsSqlServer()
                               {
                                   CustomerId =  customerId,
                                   SettingsKey = SettingsKeyName.Set_Is_Password_Configured,
                                   SettingsValue = isConfigured.ToString()
                               };

                    dbContext.SettingsSqlServers.Add(o);
                }
                dbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns false when the row is absent, so an unconfigured customer reads as not using a
        /// separate password.
        /// </summary>
        public bool GetUseSeperatePasswordForWebUi(long customerId)
        {
            var ret = false;
            using (var dbContext = GetDbContext())
            {
                var temp = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId && e.SettingsKey == SettingsKeyName.Set_UseSeperate_Password_for_WebUI).FirstOrDefault();
                if (temp != null)
                {
                    ret = Convert.ToBoolean(temp.SettingsValue);
                }
            }

            return ret;
        }

        /// <summary>
        /// Same insert-or-update pattern as SetPasswordConfigured, under the WebUI password key.
        /// </summary>
        public bool SetUseSeperatePasswordForWebUi(long customerId, bool value)
        {
            using (var dbContext = GetDbContext())
            {
                var temp = dbContext.SettingsSqlServers.Where(e => e.CustomerId == customerId && e.SettingsKey == SettingsKeyName.Set_UseSeperate_Password_for_WebUI).FirstOrDefault();
                if (temp != null)
                {
                    temp.SettingsValue = value.ToString();
                }
                else
                {
                    var o = new SettingsSqlServer()
                               {
                                   CustomerId = customerId,
                                   SettingsKey = SettingsKeyName.Set_UseSeperate_Password_for_WebUI,
                                   SettingsValue = value.ToString()
                               };
                    dbContext.SettingsSqlServers.Add(o);
                }
                dbContext.SaveChanges();
                return true;
            }
        }

        #endregion
    }
}
