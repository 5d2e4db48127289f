/*
 * Reads and writes per-customer settings rows, each found by a customer id plus a fixed settings
 * key, for two integer values and several email text values. Every method opens its own context
 * from GetNCheckContext, takes the first row matching customer and key, and disposes the context
 * before returning, so no tracked state carries over between calls. Setters follow an upsert
 * pattern: overwrite the value of an existing row or add a new one, then save. Getters fall back
 * to a default when no row exists: 48 for the enrollment value, an empty string for the text
 * values.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;

using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class SettingsRepository : ISettingsRepository
    {
        #region Far

        /// <summary>
        /// Upserts the integer under the Far key as invariant-culture text, so -5 is stored as "-5"
        /// whatever the thread culture. Returns true on every completed path; a failure in the
        /// query or in SaveChanges comes out as an exception rather than false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetFar(long customerId, string deviceCode, int far)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                // The lookup filters on customer and key only, so deviceCode does not pick the
                // row; if several rows match, only the first one returned is changed.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyFar).FirstOrDefault();
                if (s != null)
                    s.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                else
                {
                    s = new Setting();
                    s.CustomerId = customerId;
                    // deviceCode is written only when a new row is created; an existing row keeps
                    // the device code it already had.
                    s.DeviceCode = deviceCode;
                    s.SettingsKey = SettingsKeyName.SettingsKeyFar;
                    s.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                // The context is still tracking the fetched or added entity because both happened
                // inside this using block, so this single call persists either the update or the
                // insert.
                db.SaveChanges();

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetEnrollmentFar(long customerId, string deviceCode)
        {
            // Int32.MinValue marks "not found", so a missing row and a stored value equal to
            // Int32.MinValue both end up as 48.
            int val = Int32.MinValue;

            using (NCheckDbContext db = GetNCheckContext())
            {
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEnrollmentFar).FirstOrDefault();
                // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                // non-numeric text, so a row holding null yields 0, not 48.
                if (s != null)
                    val = Convert.ToInt32(s.SettingsValue);

                if (val == Int32.MinValue)
                    val = 48;
            }

            // Example: no row for the customer gives 48; a row holding "30" gives 30; a row
            // holding "-2147483648" gives 48.
            return val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEnrollmentFar(long customerId, string deviceCode, int far)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                // Same upsert as SetFar but under the EnrollmentFar key, so the two values live in
                // separate rows and changing one leaves the other unchanged.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEnrollmentFar).FirstOrDefault();
                if (s != null)
                    s.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                else
                {
                    s = new Setting();
                    s.CustomerId = customerId;
                    s.DeviceCode = deviceCode;
                    s.SettingsKey = SettingsKeyName.SettingsKeyEnrollmentFar;
                    s.SettingsValue = far.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                db.SaveChanges();

                return true;
            }
        }

        #endregion

        #region Email address

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTaskAdminEmailAddress(long customerId)
        {
            // Returns String.Empty when no row exists; a row whose stored value is null returns
            // null, so the result is not guaranteed to be non-null.
            string val = String.Empty;

            using (NCheckDbContext db = GetNCheckContext())
            {
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyTaskAdminEmailAddress).FirstOrDefault();
                if (s != null)
                    val = s.SettingsValue;

                return val;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetTaskAdminEmailAddress(long customerId, string value)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyTaskAdminEmailAddress).FirstOrDefault();
                // String.ToString(IFormatProvider) hands back the same string; on a null value it
                // throws NullReferenceException before SaveChanges runs, so nothing is written.
                if (s != null)
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                else
                {
                    // Unlike the Far setters, the email setters take no device code, so new rows
                    // leave DeviceCode at whatever the Setting constructor gives it.
                    s = new Setting();
                    s.CustomerId = customerId;
                    s.SettingsKey = SettingsKeyName.SettingsKeyTaskAdminEmailAddress;
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                db.SaveChanges();

                return true;
            }
        }

        #endregion

        #region Email notification addresses

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEmailNotificationFromAddress(long customerId)
        {
            string val = String.Empty;

            using (NCheckDbContext db = GetNCheckContext())
            {
                // Same lookup and empty-string fallback as the task admin address, keyed on the
                // notification sender key.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationFromAddress).FirstOrDefault();
                if (s != null)
                    val = s.SettingsValue;

                return val;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEmailNotificationFromAddress(long customerId, string value)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                // Upsert on the sender key; a null value throws before anything is saved, and
                // every path that completes returns true.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationFromAddress).FirstOrDefault();
                if (s != null)
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                else
                {
                    s = new Setting();
                    s.CustomerId = customerId;
                    s.SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationFromAddress;
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                db.SaveChanges();

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEmailNotificationCcAddress(long customerId)
        {
            string val = String.Empty;

            using (NCheckDbContext db = GetNCheckContext())
            {
                // Reads the CC address row for the customer, or String.Empty when there is none.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationCcAddress).FirstOrDefault();
                if (s != null)
                    val = s.SettingsValue;

                return val;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEmailNotificationCcAddress(long customerId, string value)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                // Upsert on the CC key; matching uses customer and key only, so one CC value is
                // kept per customer rather than per device.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationCcAddress).FirstOrDefault();
                if (s != null)
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                else
                {
                    s = new Setting();
                    s.CustomerId = customerId;
                    s.SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationCcAddress;
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                db.SaveChanges();

                return true;
            }
        }
        #endregion

        #region Email notification subject text

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEmailNotificationSubjectText(long customerId)
        {
            string val = String.Empty;

            using (NCheckDbContext db = GetNCheckContext())
            {
                // Reads the subject text for the customer, or String.Empty when no row exists.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationSubjectText).FirstOrDefault();
                if (s != null)
                    val = s.SettingsValue;

                return val;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEmailNotificationSubjectText(long customerId, string value)
        {
            using (NCheckDbContext db = GetNCheckContext())
            {
                // Upsert on the subject key, following the same update-or-add then save order as
                // the other text setters.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationSubjectText).FirstOrDefault();
                if (s != null)
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                else
                {
                    s = new Setting();
                    s.CustomerId = customerId;
                    s.SettingsKey = SettingsKeyName.SettingsKeyEmailNotificationSubjectText;
                    s.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                    db.Settings.Add(s);
                }
                db.SaveChanges();

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEmailNotificationBody(long customerId)
        {
            string val = String.Empty;

            using (NCheckDbContext db = GetNCheckContext())
            {
                // Same lookup and empty-string fallback as the other text getters, keyed on the
                // body key; the stored text is returned exactly as saved.
                Setting s = db.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.SettingsKeyEmailNotificationBody).FirstOrDefault();
                if (s != null)
                    val = s.SettingsValue;

                return val;
            }
        }

        #endregion
    }
}
