using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Model;
using NCheck;
using NCheck.Core;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Repository for interacting with app settings
    /// </summary>
    public partial class SettingsRepository : ISettingsRepository
    {
        #region SMTP Settings
        /// <summary>
        /// Saves the SMTP server port #.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if successful</returns>
        public bool SetSmtpServerPort(long customerId, string value)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "SmtpServerPort")).FirstOrDefault();

                if (setting != null)
                {
                    // Calling ToString on a null value throws, so a null port is never stored. The
                    // same holds for the login name and password setters.
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    setting = new Setting();
                    setting.CustomerId = customerId;
                    setting.SettingsKey = "SmtpServerPort";
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    context.Settings.Add(setting);
                }

                // An existing row is updated in place and a new row is inserted, so each customer
                // keeps at most one row per key through this method.
                context.SaveChanges();

                // The method returns true whenever SaveChanges did not throw. Failures surface as
                // exceptions, not as false.
                return true;
            }
        }

        /// <summary>
        /// Gets the enable SSL on mail.
        /// </summary>
        /// <returns>True if is enabled</returns>
        public bool GetEnableSslMail(long customerId)
        {
            bool value = false;
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "EnableSslMail")).FirstOrDefault();

                if (setting != null)
                {
                    // A missing row or a value that does not parse as a boolean leaves the result
                    // false.
                    bool.TryParse(setting.SettingsValue, out value);
                }

            }

            return value;
        }

        /// <summary>
        /// Saves the SMTP server enable SSL.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if successful</returns>
        public bool SetEnableSslMail(long customerId, bool value)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "EnableSslMail")).FirstOrDefault();

                if (setting != null)
                {
                    // Invariant culture keeps the stored text as "True" or "False", which
                    // bool.TryParse reads back.
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    setting = new Setting();
                    setting.CustomerId = customerId;
                    setting.SettingsKey = "EnableSslMail";
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    context.Settings.Add(setting);
                }

                context.SaveChanges();

                return true;
            }
        }
        #endregion

        #region External API

        /// <summary>
        /// Gets the API last sync time.
        /// </summary>
        /// <returns>The last sync time</returns>
        public DateTime GetApiLastSyncTime(string name)
        {
            // If no row exists for this name, the result is midnight of the current local date. A
            // first sync therefore starts from today, not from DateTime.MinValue.
            DateTime value = DateTime.Now.Date;

            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => s.SettingsKey == name).FirstOrDefault();

                if (setting != null)
                {
                    // The stored value is DateTime ticks as a decimal string, matching what
                    // SetApiLastSyncTime writes. The Kind is not kept, so the result comes back
                    // Unspecified. For example, "636000000000000000" becomes a DateTime whose
                    // Ticks equal that number. A value that is not numeric makes Convert.ToInt64
                    // throw.
                    value = new DateTime(Convert.ToInt64(setting.SettingsValue));
                }
            }

            return value;
        }

        /// <summary>
        /// Sets the API last sync time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public void SetApiLastSyncTime(string name, DateTime dateTime)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => s.SettingsKey == name).FirstOrDefault();

                if (setting != null)
                {
                    // Stored as a ticks string so GetApiLastSyncTime can rebuild the exact
                    // DateTime with Convert.ToInt64.
                    setting.SettingsValue = dateTime.Ticks.ToString();
                }
                else
                {
                    setting = new Setting();
                    // New sync-time rows are always stored under customer 1. Lookups ignore
                    // CustomerId, so only the key identifies them.
                    setting.CustomerId = 1;
                    setting.SettingsKey = name;
                    setting.SettingsValue = dateTime.Ticks.ToString();
                    context.Settings.Add(setting);
                }

                context.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        /// Gets the Smtp server login name
        /// </summary>
        /// <returns>The login name</returns>
        public string GetSmtpServerLoginName(long customerId)
        {
            string value = string.Empty;
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "SmtpServerLoginName")).FirstOrDefault();

                if (setting != null)
                {
                    // A missing row gives an empty string, not null. A stored null is passed
                    // through unchanged.
                    value = setting.SettingsValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Saves the SMTP server login name.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="value">The value.</param>
        /// <returns>True if successful</returns>
        public bool SetSmtpServerLoginName(long customerId, string value)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "SmtpServerLoginName")).FirstOrDefault();

                if (setting != null)
                {
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    setting = new Setting();
                    setting.CustomerId = customerId;
                    setting.SettingsKey = "SmtpServerLoginName";
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    context.Settings.Add(setting);
                }

                context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Gets the SMTP server password.
        /// </summary>
        /// <returns>The SMTP server password.</returns>
        public string GetSmtpServerPassword(long customerId)
        {
            string value = string.Empty;
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "SmtpServerPassword")).FirstOrDefault();

                if (setting != null)
                {
                    // The password is returned exactly as stored in the settings table, and a
                    // missing row gives an empty string.
                    value = setting.SettingsValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Saves the SMTP server password.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if successful</returns>
        public bool SetSmtpServerPassword(long customerId, string value)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                //try to find the setting from the database
                Setting setting = context.Settings.Where(s => (s.CustomerId == customerId && s.SettingsKey == "SmtpServerPassword")).FirstOrDefault();

                if (setting != null)
                {
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    setting = new Setting();
                    setting.CustomerId = customerId;
                    setting.SettingsKey = "SmtpServerPassword";
                    // The password is written as the given text, with no transformation in this
                    // method.
                    setting.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    context.Settings.Add(setting);
                }

                context.SaveChanges();

                return true;
            }
        }

        #region Association External Checker
        /// <summary>
        /// Convert data and add external executable.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public bool AddExternalExecutable(NCheck.Core.Model.ExternalExecutable entity, out long id)
        {
            id = -1;
            using (NCheckDbContext context = GetNCheckContext())
            {
                // A positive Id means replace. The old row is deleted in its own context and saved
                // first, then a new row is inserted. The entry therefore gets a new id, returned
                // through the out parameter. If the delete finds nothing, nothing is added and id
                // stays -1.
                if (entity.Id > 0)
                {
                    if (!DeleteExternalExecutable(entity.Id))
                    {
                        return false;
                    }
                }
                // The mapped item's id is assigned by the database on SaveChanges and is read back
                // afterwards.
                var item = Mapper.Map<ExternalExecutable>(entity);
                context.ExternalExecutables.Add(item);
                context.SaveChanges();
                id = item.ExternalExecutableId;
                return true;
            }
        }

        /// <summary>
        /// Deletes the executable.
        /// </summary>
        /// <param name="exeId">The identifier.</param>
        /// <returns></returns>
        public bool DeleteExternalExecutable(long exeId)
        {
            using (NCheckDbContext context = GetNCheckContext())
            {
                // Find returns null for an unknown id. In that case nothing is removed and the
                // method returns false.
                var item = context.ExternalExecutables.Find(exeId);
                if (item != null)
                {
                    context.ExternalExecutables.Remove(item);
                    context.SaveChanges();
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Updates the external executables.
        /// </summary>
        /// <param name="clientCode">The client code.</param>
        /// <param name="lastUpdatedTime">The last updated time.</param>
        /// <returns></returns>
        public bool UpdateExternalExecutables(string clientCode, DateTime lastUpdatedTime)
        {
            using (NCheckDbContext ctx = GetNCheckContext())
            {
                // Every entry of the client gets the same timestamp, and all changes are written
                // by one SaveChanges. If the client has no entries, nothing changes and the method
                // still returns true.
                foreach (ExternalExecutable exe in ctx.ExternalExecutables.Where(r => r.ClientCode.Equals(clientCode)))
                {
                    exe.LastUpdatedTime = lastUpdatedTime;
                }
                ctx.SaveChanges();
            }
            return true;
        }


        /// <summary>
        /// Gets a range of the external executables of a client, ordered by id.
        /// </summary>
        /// <returns></returns>
        public IList<NCheck.Core.Model.ExternalExecutable> GetExecutableRangeById(string clientCode, int startIndex, int count)
        {
            // The list starts empty, so an out-of-range start yields an empty list rather than
            // null.
            List<NCheck.Core.Model.ExternalExecutable> items = new List<NCheck.Core.Model.ExternalExecutable>();
            using (NCheckDbContext ent = GetNCheckContext())
            {
                // A negative start is clamped to 0, so paging starts from the first entry.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // This count covers all entries, not only this client's. If startIndex is not
                // below it, an empty list is returned.
                if (ent.ExternalExecutables.Count() > startIndex)
                {
                    // A count of -1 returns every entry for the client in id order, and startIndex
                    // is not applied.
                    if (count == -1)
                    {
                        items = Mapper.Map<List<ExternalExecutable>, List<NCheck.Core.Model.ExternalExecutable>>(ent.ExternalExecutables.Where(ide => ide.ClientCode.Equals(clientCode)).OrderBy(id => id.ExternalExecutableId).ToList());
                    }
                    else
                    {
                        // Skip and Take need the OrderBy before them for a stable page. For
                        // example, startIndex 20 and count 10 return the 21st through 30th entries
                        // by ExternalExecutableId.
                        items = Mapper.Map<List<ExternalExecutable>, List<NCheck.Core.Model.ExternalExecutable>>(ent.ExternalExecutables.Where(ide => ide.ClientCode.Equals(clientCode)).OrderBy(id => id.ExternalExecutableId).Skip(startIndex).Take(count).ToList());
                    }
                }
            }
            return items;
        }
        #endregion

    }
}
