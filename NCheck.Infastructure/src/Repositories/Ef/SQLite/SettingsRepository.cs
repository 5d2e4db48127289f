/*
 * Reads and writes per-customer key/value setting rows through an Entity Framework context,
 * mapping between the stored Setting entity and the DbSetting model with AutoMapper. Each public
 * method opens its own short-lived context through GetNCheckContext, queries or changes the
 * Settings set, and disposes it before returning. The constructor stores the connection string in
 * a static field, so every instance uses the connection string passed to the most recently
 * constructed repository. Flag values are stored as text and parsed back with Convert, and writes
 * update an existing row matched by customer and key, or add a new one, before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class SettingsRepository : ISettingsRepository
    {
        /// <summary>
        /// Static, so constructing another repository with a different string changes the target
        /// database for all existing instances too.
        /// </summary>
        private static string _connectionString;

        /// <summary>
        /// A null or empty connection string falls back to the context's parameterless constructor.
        /// </summary>
        private static NCheckDbContext GetNCheckContext()
        {
            return string.IsNullOrEmpty(_connectionString) ? new NCheckDbContext()
                       : new NCheckDbContext(_connectionString);
        }

        public SettingsRepository(string connectionString)
        {
            _connectionString = connectionString;
            // Runs before any Mapper.Map call in this class can be reached through the new
            // instance.
            MapperHelper.MapInit();
        }

        /// <summary>
        /// Same filters as GetSettings but with no time bound, so it returns every matching row
        /// regardless of when it was last updated.
        /// </summary>
        public IList<DbSetting> GetSettingByKeys(Int64 customerId, Int64 deviceId, string deviceCode, string keyValue)
        {
            return GetSettingsByKey(customerId, deviceId, deviceCode, keyValue);
        }

         public IList<DbSetting> GetSettings(Int64 customerId, Int64 deviceId, string deviceCode, DateTime lastupdatedTime)
        {
            // Passing a null key makes the private overload skip the key filter.
            return GetSettings(customerId, deviceId, deviceCode, null, lastupdatedTime);
        }
        private IList<DbSetting> GetSettings(Int64 customerId, Int64 deviceId, string deviceCode, string keyValue, DateTime lastupdatedTime)
        {
            var customerId1 = customerId;
            var keyValue1 = keyValue;
            var deviceId1 = deviceId;
            var deviceCode1 = deviceCode;
            var lastupdatedTime1 = lastupdatedTime;
            var dbSettings = new List<DbSetting>();
            using (var context = GetNCheckContext())
            {

                // Filters compose onto the query and run as one database query. A deviceId of -1
                // or an empty key or device code disables that filter. For example, customer 5,
                // device -1, code "" and key "A" returns every row of customer 5 with key "A" on
                // any device.
                var settings = context.Settings.Where(a => a.CustomerId == customerId1);
                if (!string.IsNullOrEmpty(keyValue1))
                {
                    settings = settings.Where(a => a.SettingsKey.Equals(keyValue1));
                }
                if (deviceId1 != -1)
                {
                    settings = settings.Where(a => a.ClientId == deviceId1);
                }
                if (!string.IsNullOrEmpty(deviceCode1))
                {
                    settings = settings.Where(a => a.DeviceCode.Equals(deviceCode1));
                }
                // Strictly greater than, so a row whose LastUpdatedTime equals the given time is
                // excluded. Callers polling for changes should pass the last time they already
                // hold.
                settings = settings.Where(a => a.LastUpdatedTime > lastupdatedTime1);

                // Enumerating runs the query inside the using block, before the context is
                // disposed. Only mapped DbSetting copies are returned, never the context's
                // entities.
                foreach (var setting in settings)
                {
                    dbSettings.Add(Mapper.Map<DbSetting>(setting));
                }
            }
            return dbSettings;
        }

        private IList<DbSetting> GetSettingsByKey(Int64 customerId, Int64 deviceId, string deviceCode, string keyValue)
        {
            var customerId1 = customerId;
            var keyValue1 = keyValue;
            var deviceId1 = deviceId;
            var deviceCode1 = deviceCode;
            var dbSettings = new List<DbSetting>();
            using (var context = GetNCheckContext())
            {

                var settings = context.Settings.Where(a => a.CustomerId == customerId1);
                if (!string.IsNullOrEmpty(keyValue1))
                {
                    settings = settings.Where(a => a.SettingsKey.Equals(keyValue1));
                }
                if (deviceId1 != -1)
                {
                    settings = settings.Where(a => a.ClientId == deviceId1);
                }
                if (!string.IsNullOrEmpty(deviceCode1))
                {
                    settings = settings.Where(a => a.DeviceCode.Equals(deviceCode1));
                }

                foreach (var setting in settings)
                {
                    dbSettings.Add(Mapper.Map<DbSetting>(setting));
                }
            }
            return dbSettings;
        }
        
        /// <summary>
        /// Upserts each setting in the list, with all changes committed by one SaveChanges after
        /// the loop. A row is matched by customer and key only, not by device, and an empty key
        /// matches any row of that customer. It returns true whenever no exception is thrown.
        /// </summary>
        public bool SetSettings(IList<DbSetting> settings)
        {
            using (var context = GetNCheckContext())
            {
                foreach (var dbSetting in settings)
                {
                    var setting = context.Settings.Where(a => a.CustomerId == dbSetting.CustomerId);
                    if (!string.IsNullOrEmpty(dbSetting.SettingsKey))
                    {
                        setting = setting.Where(a => a.SettingsKey.Equals(dbSetting.SettingsKey));
                    }
                    // If several rows match, for example the same key on two devices, only the
                    // first row returned is updated.
                    var setting1 = setting.FirstOrDefault();
                    if (setting1 == null)
                    {
                        context.Settings.Add(Mapper.Map<Setting>(dbSetting));
                    }
                    else 
                    {
                        // Only the timestamp and value change. The model's LastUpdatedDate feeds
                        // the entity's LastUpdatedTime.
                        setting1.LastUpdatedTime = dbSetting.LastUpdatedDate;
                        setting1.SettingsValue = dbSetting.SettingsValue;
                    }
                }

                context.SaveChanges();
            }
            return true;
        }


        /// <summary>
        /// Returns false when the customer has no such row. A stored "True" or "false" parses;
        /// other text makes Convert.ToBoolean throw.
        /// </summary>
        public bool GetPasswordConfigred(long customerId)
        {
            bool isConfigured = false;
            using (var context = GetNCheckContext())
            {

                var setting =
                    context.Settings.Where(
                        a => a.CustomerId == customerId && a.SettingsKey == SettingsKeyName.Set_Is_Password_Configured).FirstOrDefault();
                if (setting != null)
                    isConfigured = Convert.ToBoolean(setting.SettingsValue);
            }
            return isConfigured;
        }

        /// <summary>
        /// bool.ToString writes "True" or "False", which GetPasswordConfigred reads back. The
        /// method either updates the existing row or inserts one, and returns true after saving.
        /// </summary>
        public bool SetPasswordConfigured(long customerId, bool isConfigured)
        {
            using (var context = GetNCheckContext())
            {
                var setting =
                    context.Settings.Where(
                        a => a.CustomerId == customerId && a.SettingsKey == SettingsKeyName.Set_Is_Password_Configured).FirstOrDefault();
                if (setting != null)
                    setting.SettingsValue = isConfigured.ToString();
                else
                {
                    Setting dbSetting=new Setting()
                                          {
                                              CustomerId=customerId,
                                              SettingsKey=SettingsKeyName.Set_Is_Password_Configured,
                                              SettingsValue=isConfigured.ToString()
                                          };
                    context.Settings.Add(dbSetting);

                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Same read pattern as GetPasswordConfigred, with a different key. A missing row means
        /// false.
        /// </summary>
        public bool GetUseSeperatePasswordForWebUi(long customerId)
        {
            bool isConfigured = false;
            using (var context = GetNCheckContext())
            {

                var setting =
                    context.Settings.FirstOrDefault(
                        a =>
                        a.CustomerId == customerId && a.SettingsKey == SettingsKeyName.Set_UseSeperate_Password_for_WebUI);
                if (setting != null)
                    isConfigured = Convert.ToBoolean(setting.SettingsValue);
            }
            return isConfigured;
        }

        /// <summary>
        /// Mirrors SetPasswordConfigured for the web UI key.
        /// </summary>
        public bool SetUseSeperatePasswordForWebUi(long customerId, bool value)
        {
            using (var context = GetNCheckContext())
            {
                var setting =
                       context.Settings.FirstOrDefault(
                           a =>
                           a.CustomerId == customerId && a.SettingsKey == SettingsKeyName.Set_UseSeperate_Password_for_WebUI);
                if (setting != null)
                    setting.SettingsValue = value.ToString();
                else
                {
                    Setting dbSettings = new Setting
                                            {
                                                CustomerId = customerId,
                                                SettingsKey = SettingsKeyName.Set_UseSeperate_Password_for_WebUI,
                                                SettingsValue = value.ToString()
                                            };
                    context.Settings.Add(dbSettings);
                }

                context.SaveChanges();
                return true;
            }
        }
        /// <summary>
        /// Returns the customer's stored FAR setting as an integer, or 48 by default. Stored text
        /// that is not a valid integer makes Convert.ToInt32 throw.
        /// </summary>
        public Int32 GetFar(Int64 customerId, string deviceCode)
        {
            Int32 retValue = Int32.MinValue;
            using (var context = GetNCheckContext())
            {

                var setting =
                    context.Settings.Where(
                        a => a.CustomerId == customerId && a.SettingsKey == SettingsKeyName.Set_FAR).FirstOrDefault();
                if (setting != null)
                    retValue = Convert.ToInt32(setting.SettingsValue);
                // Int32.MinValue marks "no value". A missing row becomes 48, and so does a stored
                // value equal to Int32.MinValue. A stored "60" returns 60.
                if (retValue == Int32.MinValue)
                    retValue = 48;
            }
            return retValue;
        }
    }
}
