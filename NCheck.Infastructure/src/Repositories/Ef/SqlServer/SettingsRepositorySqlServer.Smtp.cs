/*
 * Reads and writes per-customer key/value settings rows through a database context from
 * GetDbContext. The values are the SMTP server address, port, login name and password, an SSL
 * flag, a size stored under "pi_maxsize", and API last-sync times. Each method opens its own
 * context in a using block, takes the first row that matches a fixed key (and, for most methods,
 * the customer id), and disposes the context before returning. Getters fall back to a default when
 * no row exists. Setters either change the found row or add a new one, then call SaveChanges.
 * Every value is stored as text, so booleans and times are written out as strings and parsed back.
 */
using System;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
#region Public Methods

        /// <summary>
        /// Returns the integer stored under "pi_maxsize" for the customer. A missing row and an
        /// unparseable value both give 0. For example, "2048" gives 2048, while "abc" makes
        /// int.TryParse fail and set result to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetProfileImageSize(long customerId)
        {
            int result = 0;
            using (var dataDbContext = GetDbContext())
            {
                // The query has no ordering. If several rows share this customer and key, the row
                // picked is whichever one the database returns first.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "pi_maxsize").FirstOrDefault();

                if (settings != null)
                    int.TryParse(settings.SettingsValue, out result);
            }

            return result;
        }

        /// <summary>
        /// Returns SmtpServerAddress
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerAddress(long customerId)
        {
            // Returned when the customer has no "smtpServerAddress" row. Callers cannot tell this
            // apart from a stored empty value.
            string result = string.Empty;
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "smtpServerAddress").FirstOrDefault();

                if (settings != null)
                    result = settings.SettingsValue;
            }

            return result;
        }

        /// <summary>
        /// Set SmtpServerAddress with specified value
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetSmtpServerAddress(long customerId, string value)
        {
            using (var dataDbContext = GetDbContext())
            {
                // If a row is found, the tracked entity is changed in place and EF writes an
                // UPDATE on SaveChanges. Otherwise a new row is inserted.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "smtpServerAddress").FirstOrDefault();

                if (settings != null)
                    settings.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var smtpServerAddress = new SettingsSqlServer();
                    smtpServerAddress.CustomerId = customerId;
                    smtpServerAddress.SettingsKey = "smtpServerAddress";
                    smtpServerAddress.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    dataDbContext.SettingsSqlServers.Add(smtpServerAddress);
                }

                // One SaveChanges commits either the update or the insert. Failures surface as
                // exceptions, so the true below is only reached on success and false is never
                // returned.
                dataDbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns SmtpServerPort
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerPort(long customerId)
        {
            // The port is kept as raw text with no numeric check. Any parsing is left to callers,
            // and a missing row gives an empty string.
            string result = string.Empty;
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "smtpServerPort").FirstOrDefault();

                if (settings != null)
                    result = settings.SettingsValue;
            }

            return result;
        }

        /// <summary>
        /// Set SmtpServerPort with specified value
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetSmtpServerPort(long customerId, string value)
        {
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "smtpServerPort").FirstOrDefault();

                // Same update-or-insert pattern as SetSmtpServerAddress, but under the
                // "smtpServerPort" key. A null value throws before saving.
                if (settings != null)
                    settings.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var smtpServerPort = new SettingsSqlServer();
                    smtpServerPort.CustomerId = customerId;
                    smtpServerPort.SettingsKey = "smtpServerPort";
                    smtpServerPort.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    dataDbContext.SettingsSqlServers.Add(smtpServerPort);
                }

                dataDbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns Enable/Disable EnableSslMail
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetEnableSslMail(long customerId)
        {
            // bool.TryParse accepts "True" or "false" in any letter case, with surrounding
            // whitespace. A missing row, or text such as "yes" or "1", leaves result false.
            bool result = false;
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "EnableSslMail").FirstOrDefault();

                if (settings != null)
                    bool.TryParse(settings.SettingsValue, out result);
            }

            return result;
        }

        /// <summary>
        /// Set EnableSslMail with specified value
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEnableSslMail(long customerId, bool value)
        {
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "EnableSslMail").FirstOrDefault();

                if (settings != null)
                    settings.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var smtpServerPort = new SettingsSqlServer();
                    smtpServerPort.CustomerId = customerId;
                    smtpServerPort.SettingsKey = "EnableSslMail";
                    smtpServerPort.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    dataDbContext.SettingsSqlServers.Add(smtpServerPort);
                }

                dataDbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns value
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetApiLastSyncTime(string name)
        {
            // Default when no row exists: today's local date at midnight, not the current time.
            DateTime lastSyncTime = DateTime.Now.Date;
            using (var dataDbContext = GetDbContext())
            {
                // Matches on the key only, with no customer filter. So one row per name serves all
                // customers, and the first match wins if there are duplicates.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.SettingsKey == name).FirstOrDefault();

                if (settings != null)
                    lastSyncTime = new DateTime(Convert.ToInt64(settings.SettingsValue));
            }

            return lastSyncTime;
        }

        /// <summary>
        /// Set value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dateTime"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApiLastSyncTime(string name, DateTime dateTime)
        {
            using (var dataDbContext = GetDbContext())
            {
                // The lookup is by key alone, the same as in GetApiLastSyncTime, so a row inserted
                // below is found again no matter which CustomerId it holds.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.SettingsKey == name).FirstOrDefault();

                if (settings != null)
                    settings.SettingsValue = dateTime.Ticks.ToString();
                else
                {
                    var api = new SettingsSqlServer();
                    // New sync-time rows are always given CustomerId 1. Reads ignore the customer
                    // id, so this value does not affect lookups.
                    api.CustomerId = 1;
                    api.SettingsKey = name;
                    api.SettingsValue = dateTime.Ticks.ToString();
                    dataDbContext.SettingsSqlServers.Add(api);
                }

                // Unlike the other setters this returns nothing. Errors reach the caller only as
                // exceptions from SaveChanges.
                dataDbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns SmtpServerLoginName
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerLoginName(long customerId)
        {
            string result = string.Empty;
            using (var dataDbContext = GetDbContext())
            {
                // Looks up the "SmtpServerLoginName" key for this customer. A missing row returns
                // an empty string.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "SmtpServerLoginName").FirstOrDefault();

                if (settings != null)
                    result = settings.SettingsValue;
            }

            return result;
        }

        /// <summary>
        /// Set SmtpServerLoginName with specified value
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetSmtpServerLoginName(long customerId, string value)
        {
            using (var dataDbContext = GetDbContext())
            {
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "SmtpServerLoginName").FirstOrDefault();

                // Update-or-insert as in the other SMTP setters. The key text here must stay
                // identical to the one GetSmtpServerLoginName queries, or written values will not
                // be read back.
                if (settings != null)
                    settings.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var smtpServerUserName = new SettingsSqlServer();
                    smtpServerUserName.CustomerId = customerId;
                    smtpServerUserName.SettingsKey = "SmtpServerLoginName";
                    smtpServerUserName.SettingsValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    dataDbContext.SettingsSqlServers.Add(smtpServerUserName);
                }

                dataDbContext.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns SmtpServerPassword
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmtpServerPassword(long customerId)
        {
            string result = string.Empty;
            using (var dataDbContext = GetDbContext())
            {
                // Returns the "SmtpServerPassword" text exactly as stored, with no transformation
                // in this code. A missing row gives an empty string.
                var settings = dataDbContext.SettingsSqlServers.Where(s => s.CustomerId == customerId && s.SettingsKey == "SmtpServerPassword").FirstOrDefault();

                if (settings != null)
                    result = settings.SettingsValue;
            }

            return result;
        }

#endregion // Public Methods
    }
}
