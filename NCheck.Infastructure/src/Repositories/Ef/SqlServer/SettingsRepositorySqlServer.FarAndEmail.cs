using System;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class SettingsRepositorySqlServer: ISettingsRepository
    {
        #region Public Methods

        /// <summary>
        /// Gets the FAR for a customer identity
        /// </summary>
        /// <param name="customerId">The customer Id</param>
        /// <param name="deviceCode">The device code</param>
        /// <returns>The FAR for the customer</returns>
        public int GetFar(long customerId, string deviceCode)
        {
            // Starts as the sentinel so the default below applies when no row exists.
            int retNumber = int.MinValue;
            using (var ctx = GetDbContext())
            {
                // Rows are matched on customer and key only, so the device code plays no part in
                // the lookup. If several rows share the key, FirstOrDefault has no ordering, so
                // which row wins is not fixed.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "FarValue");
                if (settings != null)
                {
                    // Convert.ToInt32 returns 0 for a null value and throws FormatException for
                    // non-numeric text. It parses with the current culture, while the setter
                    // writes with the invariant culture.
                    retNumber = Convert.ToInt32(settings.SettingsValue);
                }

                // int.MinValue marks "nothing found". A stored value of exactly int.MinValue is
                // therefore indistinguishable from a missing row and also falls back to the
                // default.
                if (retNumber == int.MinValue)
                {
                    //Default value.
                    retNumber = 60;
                }
            }
            // The result is never int.MinValue. It is either the stored value or 60.
            return retNumber;
        }

        /// <summary>
        /// Set the FAR for a customer.
        /// </summary>
        /// <param name="customerId">the customer Id</param>
        /// <param name="deviceCode">The device code</param>
        /// <param name="far">The FAR to be stored</param>
        /// <returns>flag if the value was set succussfully</returns>
        public bool SetFar(long customerId, string deviceCode, int far)
        {
            using (var ctx = GetDbContext())
            {
                // This must use the same key and match as GetFar, or a later read will not see the
                // value written here.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "FarValue");
                if (settings != null)
                {
                    // The invariant culture keeps the stored text free of culture-specific
                    // formatting, so any culture can read it back. For example, -5 is always
                    // stored as "-5".
                    settings.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // The device code is recorded only when a row is first created. Updates leave
                    // the existing row's device code unchanged.
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        DeviceCode = deviceCode,
                        SettingsKey = "FarValue",
                        SettingsValue = far.ToString(CultureInfo.InvariantCulture)
                    };
                    ctx.SettingsSqlServers.Add(setting);
                }
                // Updates and inserts are committed together in one call. Any failure surfaces as
                // an exception from SaveChanges, not as a false return.
                ctx.SaveChanges();
                // This always returns true when it is reached.
                return true;
            }
        }

        /// <summary>
        /// Gets the FAR for a customer enrollment.
        /// </summary>
        /// <param name="customerId">The customer Id</param>
        /// <param name="deviceCode">The device code</param>
        /// <returns>The FAR for the customer enrollment</returns>
        public int GetEnrollmentFar(long customerId, string deviceCode)
        {
            // The same sentinel pattern as GetFar is used here, but with the enrollment key and
            // its own default.
            int retNumber = int.MinValue;
            using (var ctx = GetDbContext())
            {
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EnrollmentFarValue");
                if (settings != null)
                {
                    retNumber = Convert.ToInt32(settings.SettingsValue);
                }

                // If there is no row, or the stored value equals int.MinValue, the result falls
                // back to 48.
                if (retNumber == int.MinValue)
                {
                    //Default value.
                    retNumber = 48;
                }
            }
            // The result is never int.MinValue.
            return retNumber;
        }
        /// <summary>
        /// Set the FAR for a customer enrollment.
        /// </summary>
        /// <param name="customerId">the customer Id</param>
        /// <param name="deviceCode">The device code</param>
        /// <param name="far">The FAR to be stored</param>
        /// <returns>flag if the value was set succussfully</returns>
        public bool SetEnrollmentFar(long customerId, string deviceCode, int far)
        {
            using (var ctx = GetDbContext())
            {
                // The key must stay identical to the one in GetEnrollmentFar.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EnrollmentFarValue");
                if (settings != null)
                {
                    settings.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer()
                    {
                        CustomerId = customerId,
                        DeviceCode = deviceCode,
                        SettingsKey = "EnrollmentFarValue",
                        SettingsValue = far.ToString(CultureInfo.InvariantCulture)
                    };
                    ctx.SettingsSqlServers.Add(setting);
                }
                // A failure surfaces as an exception, so the true below only means the save
                // completed.
                ctx.SaveChanges();
                return true;
            }
        }
        /// <summary>
        /// Gets the address (email) that the task administrator is reading.
        /// </summary>
        /// <param name="customerId">The customer Id</param>
        /// <returns>The email address of the person reading administrator e-mail.</returns>
        public string GetTaskAdminEmailAddress(long customerId)
        {
            // With no stored row, the caller gets an empty string rather than null.
            string retVal = string.Empty;
            using (var ctx = GetDbContext())
            {
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "TaskAdminEmailAddress");
                if (settings != null)
                {
                    // A row whose value is null is returned as null, not as an empty string.
                    retVal = settings.SettingsValue;
                }
                return retVal;
            }
        }
        /// <summary>
        /// Saves an email address for the task administrator.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="value">The email address</param>
        /// <returns>bool flag indicating overall rusult</returns>
        public bool SetTaskAdminEmailAddress(long customerId, string value)
        {
            using (var ctx = GetDbContext())
            {
                // Only the customer and key identify the row. No device code is stored for address
                // settings.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "TaskAdminEmailAddress");
                if (settings != null)
                {
                    // A null value throws here before anything is saved.
                    settings.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = "TaskAdminEmailAddress",
                        SettingsValue = value.ToString(CultureInfo.InvariantCulture)
                    };
                    ctx.SettingsSqlServers.Add(setting);
                }
                // This commits either the update or the insert. The return value is always true
                // once this call succeeds.
                ctx.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the sender address used for e-mail notifications.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>The sender address, or an empty string if none is stored</returns>
        public string GetEmailNotificationFromAddress(long customerId)
        {
            // The result is empty rather than null when no row exists.
            string retVal = string.Empty;
            using (var ctx = GetDbContext())
            {
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EmailNotificationFromAddress");
                if (settings != null)
                {
                    // A stored null passes through unchanged.
                    retVal = settings.SettingsValue;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Saves the sender address used for e-mail notifications.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="value">The sender address</param>
        /// <returns>bool flag indicating overall result</returns>
        public bool SetEmailNotificationFromAddress(long customerId, string value)
        {
            using (var ctx = GetDbContext())
            {
                // The key must match the one used in GetEmailNotificationFromAddress.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EmailNotificationFromAddress");
                if (settings != null)
                {
                    // A null value throws here, and nothing is written.
                    settings.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = "EmailNotificationFromAddress",
                        SettingsValue = value.ToString(CultureInfo.InvariantCulture)
                    };
                    ctx.SettingsSqlServers.Add(setting);
                }
                // Failures propagate as exceptions, so the return value is always true.
                ctx.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the copy (CC) address used for e-mail notifications.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>The copy address, or an empty string if none is stored</returns>
        public string GetEmailNotificationCcAddress(long customerId)
        {
            // The result is empty rather than null when no copy address is stored.
            string retVal = string.Empty;
            using (var ctx = GetDbContext())
            {
                // The key uses "CC" in capitals. Lookups compare against this exact text, so the
                // getter and setter must spell it the same way.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EmailNotificationCCAddress");
                if (settings != null)
                {
                    retVal = settings.SettingsValue;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Saves the copy (CC) address used for e-mail notifications.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="value">The copy address</param>
        /// <returns>bool flag indicating overall result</returns>
        public bool SetEmailNotificationCcAddress(long customerId, string value)
        {
            using (var ctx = GetDbContext())
            {
                // The key must stay identical to the one in GetEmailNotificationCcAddress,
                // including its casing.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EmailNotificationCCAddress");
                if (settings != null)
                {
                    // A null value throws here before the save.
                    settings.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    var setting = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = "EmailNotificationCCAddress",
                        SettingsValue = value.ToString(CultureInfo.InvariantCulture)
                    };
                    ctx.SettingsSqlServers.Add(setting);
                }
                // The return value is always true once this call succeeds.
                ctx.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the subject text used for e-mail notifications.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>The subject text, or an empty string if none is stored</returns>
        public string GetEmailNotificationSubjectText(long customerId)
        {
            // The result is empty rather than null when no subject is stored.
            string retVal = string.Empty;
            using (var ctx = GetDbContext())
            {
                // Only the first matching row for the customer is read.
                var settings = ctx.SettingsSqlServers.FirstOrDefault(t => t.CustomerId == customerId && t.SettingsKey == "EmailNotificationSubjectText");
                if (settings != null)
                {
                    retVal = settings.SettingsValue;
                }
                return retVal;
            }
        }
        #endregion

    }
}
