/*
 * Keeps per-customer settings as text rows in the Settings table, each found by customer id and
 * key. Every setter opens its own context, finds the first row for that customer and key, and
 * either overwrites its value (and in most cases its timestamp) or adds a new row, then saves.
 * Every getter reads the same row and converts its text, falling back to a fixed default when no
 * row exists. Values go in as strings, so each getter's parsing has to match the format its setter
 * writes. No state is kept between calls; each context is disposed when its method returns.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.OleDb;
using System.Linq.Expressions;
using NCheck.Core.Model;
using System.Globalization;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class SettingsRepository : ISettingsRepository
    {
        #region ISettingsRepository Members
        /// <summary>
        /// Writes three settings for one customer in turn, each an update-or-insert followed by its
        /// own SaveChanges. A failure in a later save therefore leaves the earlier settings already
        /// committed. The method returns true whenever it reaches the end, so a database error
        /// reaches the caller as an exception rather than as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetErrorModaltiyDetails(long customerId, ErrorModalitiesDetails errorModalitiesDetails)
        {
            using (var db = GetNCheckContext())
            {
                // FirstOrDefault takes only the first row matching customer and key, so if
                // duplicates exist only that one is changed; the same holds for every lookup
                // below.
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.Setting_ErrorModaltiesMaxCount).FirstOrDefault();
                if (setting != null)
                {
                    // Invariant culture keeps the stored text independent of the current thread's
                    // culture, so any reader gets the same characters.
                    setting.SettingsValue = errorModalitiesDetails.MaxCount.ToString(CultureInfo.InvariantCulture);
                    // DateTime.Now stamps the row with local time, not UTC.
                    setting.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    // No row exists yet for this customer and key, so one is created; TaskId is
                    // left at whatever Setting gives it by default.
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.Setting_ErrorModaltiesMaxCount;
                    newSetting.CustomerId = customerId;
                    newSetting.SettingsValue = errorModalitiesDetails.MaxCount.ToString(CultureInfo.InvariantCulture);
                    newSetting.LastUpdatedTime = DateTime.Now;
                    db.Settings.Add(newSetting);

                }

                // Saving here commits the max count before the expiry lookup runs, so the three
                // settings are never written in one transaction.
                db.SaveChanges();

                // Same update-or-insert pattern for the expiry in days, under its own key.
                var setting1 = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.Setting_ErrorModaltiesExpireTime).FirstOrDefault();
                if (setting1 != null)
                {
                    setting1.SettingsValue = errorModalitiesDetails.ExpireTimeInDays.ToString(CultureInfo.InvariantCulture);
                    setting1.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.Setting_ErrorModaltiesExpireTime;
                    newSetting.CustomerId = customerId;
                    newSetting.SettingsValue = errorModalitiesDetails.ExpireTimeInDays.ToString(CultureInfo.InvariantCulture);
                    newSetting.LastUpdatedTime = DateTime.Now;
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                // Third and last setting, the on/off flag, stored the same way.
                var setting2 = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.Setting_SetErrorModaltiesOnOff).FirstOrDefault();
                if (setting2 != null)
                {
                    setting2.SettingsValue = errorModalitiesDetails.SaveErrorModalities.ToString(CultureInfo.InvariantCulture);
                    setting2.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.Setting_SetErrorModaltiesOnOff;
                    newSetting.CustomerId = customerId;
                    newSetting.SettingsValue = errorModalitiesDetails.SaveErrorModalities.ToString(CultureInfo.InvariantCulture);
                    newSetting.LastUpdatedTime = DateTime.Now;
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                return true;
            }
        }
        /// <summary>
        /// With no row the result stays true, so saving images is on by default. Convert.ToBoolean
        /// accepts "True" or "False" in any letter case, which matches what SetSaveEventLogImages
        /// writes; a null value gives false, and any other text throws FormatException out of this
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetSaveEventLogImages(long customerId)
        {
            bool result = true;
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.SaveEventLogImages).FirstOrDefault();
                if (setting != null)
                {
                    result = Convert.ToBoolean(setting.SettingsValue);
                }

            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetSaveEventLogImages(long customerId, bool saveEventLogImages)
        {
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.SaveEventLogImages).FirstOrDefault();
                if (setting != null)
                {
                    // bool.ToString yields "True" or "False", the form GetSaveEventLogImages reads
                    // back.
                    setting.SettingsValue = saveEventLogImages.ToString();
                    setting.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.SaveEventLogImages;
                    newSetting.CustomerId = customerId;
                    // New rows for this key get TaskId -1; an existing row keeps its TaskId when
                    // updated.
                    newSetting.TaskId = -1;
                    newSetting.LastUpdatedTime = DateTime.Now;
                    newSetting.SettingsValue = saveEventLogImages.ToString();
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                return true;
            }
        }
        /// <summary>
        /// Stores the day count as plain text with no range check, so zero or negative values are
        /// saved as given and GetEventLogImagesTimeout returns them unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEventLogImagesTimeout(long customerId, int days)
        {
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.EventLogImagesTimeout).FirstOrDefault();
                if (setting != null)
                {
                    setting.SettingsValue = days.ToString();
                    setting.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.EventLogImagesTimeout;
                    newSetting.CustomerId = customerId;
                    newSetting.TaskId = -1;
                    newSetting.LastUpdatedTime = DateTime.Now;
                    newSetting.SettingsValue = days.ToString();
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetEventLogImagesTimeout(long customerId)
        {
            // 30 is returned only when no row exists.
            int result = 30;
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.EventLogImagesTimeout).FirstOrDefault();
                if (setting != null)
                {
                    // TryParse writes 0 into result when it fails, so a stored "abc" yields 0
                    // rather than 30, while a stored "45" yields 45.
                    Int32.TryParse(setting.SettingsValue, out result);
                }

            }
            return result;
        }
        /// <summary>
        /// Saves sizeIndex as text with no range check; the insert branch sets TaskId -1 like the
        /// event log setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveProfileImageSize(long customerId, int sizeIndex)
        {
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.ProfileImageSize).FirstOrDefault();
                if (setting != null)
                {
                    setting.SettingsValue = sizeIndex.ToString();
                    setting.LastUpdatedTime = DateTime.Now;
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.SettingsKey = SettingsKeyName.ProfileImageSize;
                    newSetting.CustomerId = customerId;
                    newSetting.TaskId = -1;
                    newSetting.LastUpdatedTime = DateTime.Now;
                    newSetting.SettingsValue = sizeIndex.ToString();
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                return true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetProfileImageSize(long customerId)
        {
            // Because TryParse also writes 0 on failure, a missing row, an unparsable value and a
            // stored "0" all return 0 and cannot be told apart.
            int result = 0;
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.ProfileImageSize).FirstOrDefault();
                if (setting != null)
                {
                    Int32.TryParse(setting.SettingsValue, out result);
                }

            }
            return result;
        }

        #region Email Notification Settings

        /// <summary>
        /// Returns the stored text as it is; an empty result means either no row or a row holding
        /// an empty value, and a row whose value is null returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerAddress(long customerId)
        {
            string result = string.Empty;
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.SmtpServerAddress).FirstOrDefault();
                if (setting != null)
                {
                    result = setting.SettingsValue;
                }

            }
            return result;
        }

        /// <summary>
        /// This setter writes neither LastUpdatedTime nor TaskId, on update or on insert. value
        /// must not be null, because ToString is called on it; string.ToString with a format
        /// provider returns the same string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetSmtpServerAddress(long customerId, string value)
        {
            using (var db = GetNCheckContext())
            {
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == SettingsKeyName.SmtpServerAddress).FirstOrDefault();
                if (setting != null)
                {
                    setting.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Setting newSetting = new Setting();
                    newSetting.CustomerId = customerId;
                    newSetting.SettingsKey = SettingsKeyName.SmtpServerAddress;
                    newSetting.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(newSetting);
                }

                db.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Returns text rather than a number, so callers must parse the port themselves and treat
        /// an empty result as unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerPort(long customerId)
        {
            string result = string.Empty;
            using (var db = GetNCheckContext())
            {
                // The port is read under the key SetSmtpServerPort writes and is returned as raw text, with
                // no parsing; an empty string means no row exists.
                var setting = db.Settings.Where(p => p.CustomerId == customerId && p.SettingsKey == "SmtpServerPort").FirstOrDefault();
                if (setting != null)
                {
                    // Whatever text the row holds is passed through unchecked, including a value
                    // that is not a number.
                    result = setting.SettingsValue;
                }

            }
            return result;
        }

        #endregion Email Notification Settings
        #endregion ISettingsRepository Members
    }
}
