/*
 * Reads and writes per-customer settings stored as text key/value rows in SettingsSqlServers, each
 * row matched by CustomerId plus a fixed SettingsKey string. Getters open a context, take the
 * first matching row and convert its text value, falling back to a hard-coded default when no row
 * exists. Setters follow one upsert pattern: update the value and LastUpdatedTime of the found
 * row, or add a new row, then call SaveChanges. A getter and its setter must use exactly the same
 * key string, or the getter keeps returning its default.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
        /// <summary>
        /// Returns 10 when the customer has no ErrorModalitiesMaxCount row. A stored value goes
        /// through Convert.ToInt32, so a null value yields 0 and non-numeric text such as "ten"
        /// throws FormatException rather than falling back to 10.
        /// </summary>
        public int GetErrorModaltiesMaxCount(long customerId)
        {
            int maxCount = 10;

            using (var context = GetDbContext())
            {
                // FirstOrDefault means that if several rows share this customer and key, only one
                // of them is read, with no ordering applied.
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "ErrorModalitiesMaxCount");

                if (objSetting != null)
                {
                    maxCount = Convert.ToInt32(objSetting.SettingsValue);
                }
            }

            return maxCount;
        }

        public int GetErrorModaltiesExpireTime(long customerId)
        {
            int expireTimeInDays = 1;

            using (var context = GetDbContext())
            {
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "ErrorModalitiesExpireTimeInDays");

                if (objSetting != null)
                {
                    // The default is 1 day, but int.TryParse overwrites the out variable even when
                    // parsing fails, so a stored value like "abc" returns 0, not 1.
                    int.TryParse(objSetting.SettingsValue, out expireTimeInDays);
                }
            }

            return expireTimeInDays;
        }

        public bool GetErrorModaltiesSetKey(long customerId)
        {
            bool setKey = true;

            using (var context = GetDbContext())
            {
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "SetErrorModalitiesKey");

                if (objSetting != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any letter case, which is
                    // what SetErrorModaltiyDetails writes. Other text throws FormatException, and
                    // a null value gives false.
                    setKey = Convert.ToBoolean(objSetting.SettingsValue);
                }
            }

            return setKey;
        }

        /// <summary>
        /// Upserts the three error-modality settings in a fixed order: max count, expire time, then
        /// the save key. Each block ends with its own SaveChanges, so each write commits
        /// separately. If a later save throws, the earlier values stay stored and the exception
        /// propagates instead of the method returning false. The method returns true whenever it
        /// completes.
        /// </summary>
        public bool SetErrorModaltiyDetails(long customerId, ErrorModalitiesDetails errorModalitiesDetails)
        {
            using (var context = GetDbContext())
            {
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "ErrorModalitiesMaxCount");

                if (objSetting != null)
                {
                    // Invariant culture keeps the number in plain digits, e.g. a MaxCount of 25 is
                    // stored as "25", which GetErrorModaltiesMaxCount parses back to 25.
                    objSetting.SettingsValue = errorModalitiesDetails.MaxCount.ToString(CultureInfo.InvariantCulture);
                    objSetting.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    // New rows created here leave TaskId at its default value, whereas the setters
                    // further down set it to -1.
                    SettingsSqlServer objRecord = new SettingsSqlServer();
                    objRecord.SettingsKey = "ErrorModalitiesMaxCount";
                    objRecord.CustomerId = customerId;
                    objRecord.SettingsValue = errorModalitiesDetails.MaxCount.ToString(CultureInfo.InvariantCulture);
                    objRecord.LastUpdatedTime = DateTime.Now;

                    context.SettingsSqlServers.Add(objRecord);
                }

                // This commit must happen before the next lookup only in the sense that each
                // setting is saved on its own; the three keys are independent rows.
                context.SaveChanges();

                // Expire time in days
                var objSettingExpireTime = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "ErrorModalitiesExpireTimeInDays");

                if (objSettingExpireTime != null)
                {
                    objSettingExpireTime.SettingsValue = errorModalitiesDetails.ExpireTimeInDays.ToString(CultureInfo.InvariantCulture);
                    objSettingExpireTime.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    SettingsSqlServer objRecord = new SettingsSqlServer();
                    objRecord.SettingsKey = "ErrorModalitiesExpireTimeInDays";
                    objRecord.CustomerId = customerId;
                    objRecord.SettingsValue = errorModalitiesDetails.ExpireTimeInDays.ToString(CultureInfo.InvariantCulture);
                    objRecord.LastUpdatedTime = DateTime.Now;
                    context.SettingsSqlServers.Add(objRecord);
                }

                context.SaveChanges();

                // Save key
                var objSettingSetKey = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "SetErrorModalitiesKey");

                if (objSettingSetKey != null)
                {
                    // A bool formats as "True" or "False", which GetErrorModaltiesSetKey reads
                    // back with Convert.ToBoolean.
                    objSettingSetKey.SettingsValue = errorModalitiesDetails.SaveErrorModalities.ToString(CultureInfo.InvariantCulture);
                    objSettingSetKey.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    SettingsSqlServer objRecord = new SettingsSqlServer();
                    objRecord.SettingsKey = "SetErrorModalitiesKey";
                    objRecord.CustomerId = customerId;
                    objRecord.SettingsValue = errorModalitiesDetails.SaveErrorModalities.ToString(CultureInfo.InvariantCulture);
                    objRecord.LastUpdatedTime = DateTime.Now;
                    context.SettingsSqlServers.Add(objRecord);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Get save event log images.
        /// </summary>
        public bool GetSaveEventLogImages(long customerId)
        {
            // Defaults to true when no SaveEventLogImages row exists. A stored value follows the
            // same Convert.ToBoolean rules as the error-modality key, so unrecognised text throws.
            bool saveEventLogImage = true;

            using (var context = GetDbContext())
            {
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "SaveEventLogImages");

                if (objSetting != null)
                {
                    saveEventLogImage = Convert.ToBoolean(objSetting.SettingsValue);
                }
            }

            return saveEventLogImage;
        }

        /// <summary>
        /// Set save event log images.
        /// </summary>
        public bool SetSaveEventLogImages(long customerId, bool saveEventLogImages)
        {
            using (var context = GetDbContext())
            {
                // Row exits, just update this
                var settingsRow = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "SaveEventLogImages");

                if (settingsRow != null)
                {
                    // bool.ToString() produces "True" or "False", matching what
                    // GetSaveEventLogImages accepts.
                    settingsRow.SettingsValue = saveEventLogImages.ToString();
                    settingsRow.LastUpdatedTime = DateTime.Now;
                }
                else //create a new record
                {
                    SettingsSqlServer row = new SettingsSqlServer();
                    row.SettingsKey = "SaveEventLogImages";
                    row.CustomerId = customerId;
                    // Rows created by this setter and the two setters below get TaskId -1.
                    row.TaskId = -1;
                    row.LastUpdatedTime = DateTime.Now;
                    row.SettingsValue = saveEventLogImages.ToString();

                    context.SettingsSqlServers.Add(row);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Set event log timeout in days.
        /// </summary>
        public bool SetEventLogImagesTimeout(long customerId, int days)
        {
            using (var context = GetDbContext())
            {
                // Row exits, just update this
                var settingsRow = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "EventLogImagesTimeoutInDays");

                if (settingsRow != null)
                {
                    // The value is written with current-culture int formatting and read back by
                    // GetEventLogImagesTimeout through int.TryParse. Values of zero or below are
                    // stored unchanged.
                    settingsRow.SettingsValue = days.ToString();
                    settingsRow.LastUpdatedTime = DateTime.Now;
                }
                else //create a new record
                {
                    SettingsSqlServer row = new SettingsSqlServer();
                    row.SettingsKey = "EventLogImagesTimeoutInDays";
                    row.CustomerId = customerId;
                    row.TaskId = -1;
                    row.LastUpdatedTime = DateTime.Now;
                    row.SettingsValue = days.ToString();

                    context.SettingsSqlServers.Add(row);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Get event log image timeout.
        /// Number os days after which to purge images in event log.
        /// Default 30
        /// </summary>
        public int GetEventLogImagesTimeout(long customerId)
        {
            // The default of 30 applies only when no row exists. Because TryParse resets its out
            // value on failure, stored text such as "x" returns 0 rather than 30.
            int days = 30;

            using (var context = GetDbContext())
            {
                var objSetting = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "EventLogImagesTimeoutInDays");

                if (objSetting != null)
                {
                    int.TryParse(objSetting.SettingsValue, out days);
                }
            }

            return days;
        }

        /// <summary>
        /// Save the profile image thumnail size.
        /// </summary>
        public bool SaveProfileImageSize(long customerId, int sizeIndex)
        {
            // Stores the index exactly as given, with no range check; e.g. a sizeIndex of 2 is
            // saved as the text "2" under ProfileImageSizeIndex.
            using (var context = GetDbContext())
            {
                // Row exits, just update this
                var settingsRow = context.SettingsSqlServers.FirstOrDefault(x => x.CustomerId == customerId && x.SettingsKey == "ProfileImageSizeIndex");

                if (settingsRow != null)
                {
                    settingsRow.SettingsValue = sizeIndex.ToString();
                    settingsRow.LastUpdatedTime = DateTime.Now;
                }
                else //create a new record
                {
                    SettingsSqlServer row = new SettingsSqlServer();
                    row.SettingsKey = "ProfileImageSizeIndex";
                    row.CustomerId = customerId;
                    row.TaskId = -1;
                    row.LastUpdatedTime = DateTime.Now;
                    row.SettingsValue = sizeIndex.ToString();

                    context.SettingsSqlServers.Add(row);
                }

                // A single SaveChanges commits either the update to the existing row or the insert
                // of the new row, and the method returns true only after it succeeds.
                context.SaveChanges();

                return true;
            }
        }
    }
}
