/*
 * Reads and writes settings rows that are keyed by customer id and a settings key and hold their
 * values as text. It also handles database-wide version and guid rows and clears the delete log.
 * Each method opens its own context from GetNCheckContext and disposes it before returning, so no
 * state is shared between calls. Getters read the first matching row and fall back to a default
 * when there is none; setters update that row or add one, then save. Only the empty-admin-password
 * setter uses a transaction, so its flag and password records change together.
 */
using System;
using System.Linq;
using AutoMapper;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class SettingsRepository : ISettingsRepository
    {
        #region UseEmptyAdminPassword
        //Get
        public bool GetUseEmptyAdminPassword(long customerId)
        {
            var resultValue = false;
            using (var context = GetNCheckContext())
            {
                // Only the first matching row is read; when none exists the result stays false.
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.UseEmptyAdminPaswordKey);
                if (checkEntity != null)
                {
                    // Values are stored as bool.ToString text such as True or False, which
                    // Convert.ToBoolean reads back case-insensitively; any other text makes it
                    // throw.
                    resultValue = Convert.ToBoolean(checkEntity.SettingsValue);
                }
            }
            return resultValue;
        }

        //Set
        public bool SetUseEmptyAdminPassword(long customerId, bool value, NCheck.Core.Model.IdentificationRecord newPasswordRecord)
        {
            // result serves as the success flag that the finally block uses to choose between save
            // plus commit and rollback.
            var result = true;
            using (var context = GetNCheckContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        //1. Set Flag
                        var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.UseEmptyAdminPaswordKey);
                        // Upsert: the existing flag row is updated, or a new one is added for this
                        // customer.
                        if (checkEntity != null)
                        {
                            checkEntity.SettingsValue = value.ToString();
                        }
                        else
                        {
                            var addEntity = new Setting
                            {
                                SettingsKey = SettingsKeyName.UseEmptyAdminPaswordKey,
                                CustomerId = customerId,
                                SettingsValue = value.ToString()
                            };
                            context.Settings.Add(addEntity);
                        }

                        // True resets the stored password to the encoded empty string; false
                        // replaces the records matching newPasswordRecord, which is only read in
                        // that branch.
                        if (value)
                        {
                            //2A. Reset Password (Empty)
                            var passwordRecord = context.IdentificationRecords.FirstOrDefault(i => i.IdentificationType == 5 && i.UserId == 1);
                            // Only the record with type 5 and user 1 is touched; if it is absent
                            // the flag still changes and no password is written.
                            if (passwordRecord != null)
                            {
                                // The encoded empty password becomes bytes through the platform
                                // default encoding, so any comparison against it needs the same
                                // helper and encoding.
                                passwordRecord.IdentificationValue = System.Text.Encoding.Default.GetBytes(Helper.GetEncodedPassword(string.Empty));
                            }
                        }

                        else
                        {
                            //2B. Set New Password
                            //Remove Empty Password
                            foreach (var r in context.IdentificationRecords.Where(i => (i.UserId == newPasswordRecord.UserId) && (i.IdentificationType == (long)newPasswordRecord.IdType)).ToList())
                            {
                                // The query was materialized with ToList, so removing entries does
                                // not disturb the enumeration; every matching record, none or
                                // several, is removed before the single new one is added.
                                context.IdentificationRecords.Remove(r);
                            }
                            //Save New Password
                            context.IdentificationRecords.Add(Mapper.Map<IdentificationRecord>(newPasswordRecord));
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogError("SetUseEmptyAdminPassword failed.");
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        // Any exception from the steps above is logged and makes the result false,
                        // including one from a null newPasswordRecord when value is false.
                        result = false;
                    }
                    finally
                    {
                        if (result)
                        {
                            // The pending flag and password changes go out in one SaveChanges
                            // inside the transaction and are committed together.
                            context.SaveChanges();
                            transaction.Commit();
                        }
                        else
                        {
                            // Nothing has been saved at this point, so the rollback leaves the
                            // stored rows unchanged and the method returns false.
                            transaction.Rollback();
                        }
                    }
                }
            }
            return result;
        }
        #endregion //UseEmptyAdminPassword

        #region AutomaticallyAcceptClients
        //Get
        public bool GetAutomaticallyAcceptClients(long customerId)
        {
            var resultValue = true;
            using (var context = GetNCheckContext())
            {
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.AutomaticallyAcceptClientsKey);
                if (checkEntity != null)
                {
                    resultValue = Convert.ToBoolean(checkEntity.SettingsValue);
                    return resultValue; //Return
                }
                // With no stored row the method returns false.
                return false; //Default
            }
        }

        //Set
        public bool SetAutomaticallyAcceptClients(long customerId, bool value)
        {
            // This is the same upsert as the admin-password flag but without a transaction; it
            // saves at once and returns true, and exceptions from the query or the save reach the
            // caller.
            using (var context = GetNCheckContext())
            {
                //1. Set Flag
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.AutomaticallyAcceptClientsKey);
                if (checkEntity != null)
                {
                    checkEntity.SettingsValue = value.ToString();
                }
                else
                {
                    var addEntity = new Setting
                    {
                        SettingsKey = SettingsKeyName.AutomaticallyAcceptClientsKey,
                        CustomerId = customerId,
                        SettingsValue = value.ToString()
                    };
                    context.Settings.Add(addEntity);
                }

                context.SaveChanges();
                return true;
            }
        }
        #endregion

        #region MissingWorkEndCalculationMethod
        //Get
        public MissingWorkedEndTimeCalculationMehtod GetMissingWorkEndCalculationMethod(long customerId)
        {
            var resultValue = MissingWorkedEndTimeCalculationMehtod.MarkAsMidnight; //Default
            using (var context = GetNCheckContext())
            {
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.MissingWorkEndCalculationMethodKey);
                if (checkEntity != null)
                {
                    MissingWorkedEndTimeCalculationMehtod value = MissingWorkedEndTimeCalculationMehtod.MarkAsMidnight;
                    // Enum.TryParse matches names case-sensitively and also accepts numeric text;
                    // on failure it writes the enum's zero value into value, and that value is
                    // returned.
                    Enum.TryParse(checkEntity.SettingsValue, out value);
                    resultValue = value;
                    return resultValue; //Return
                }
                return resultValue; //Default
            }
        }

        //Set
        public bool SetMissingWorkEndCalculationMethod(long customerId, MissingWorkedEndTimeCalculationMehtod value)
        {
            using (var context = GetNCheckContext())
            {
                //1. Set Flag
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.MissingWorkEndCalculationMethodKey);
                if (checkEntity != null)
                {
                    // The enum is stored by name through ToString, and the getter's TryParse reads
                    // that name back; a value with no named member is stored as its number.
                    checkEntity.SettingsValue = value.ToString();
                }
                else
                {
                    var addEntity = new Setting
                    {
                        SettingsKey = SettingsKeyName.MissingWorkEndCalculationMethodKey,
                        CustomerId = customerId,
                        SettingsValue = value.ToString()
                    };
                    context.Settings.Add(addEntity);
                }
                

                context.SaveChanges();
                return true;
            }
        }
        #endregion

        #region PermittedMinTimeDistanceForInOut
        //Get
        public int GetPermittedMinTimeDistanceForInOut(long customerId)
        {
            // 3 is returned only when no row exists.
            var resultValue = 3; //Default
            using (var context = GetNCheckContext())
            {
                var checkEntity = context.Settings.FirstOrDefault(s => s.CustomerId == customerId && s.SettingsKey == SettingsKeyName.PermittedMinTimeDistanceForInOutKey);
                if (checkEntity != null)
                {
                    int value = 3;
                    // int.TryParse sets value to 0 when the text does not parse, so stored text
                    // abc yields 0 while 5 yields 5.
                    int.TryParse(checkEntity.SettingsValue, out value);
                    resultValue = value;
                    return resultValue; //Return
                }
                return resultValue; //Default
            }
        }
        #endregion

        //Get Database Version
        public string GetDatabaseVersion()
        {
            using (var context = GetNCheckContext())
            {
                // The version row is looked up by key alone, across all customers; without one an
                // empty string is returned.
                var versionSetting = context.Settings.FirstOrDefault(s => s.SettingsKey == SettingsKeyName.DBVersionSettingKey);
                if (versionSetting != null)
                {
                    return versionSetting.SettingsValue;
                }
            }

            return string.Empty;
        }

        //Get Database Guid
        public string GetDatabaseGuid()
        {
            using (var context = GetNCheckContext())
            {
                // As with the version, the guid row is found by key alone, whichever customer owns
                // it.
                var guidSetting = context.Settings.FirstOrDefault(s => s.SettingsKey == SettingsKeyName.DBGuidSettingKey);
                if (guidSetting != null)
                {
                    return guidSetting.SettingsValue;
                }
            }

            return string.Empty;
        }

        //Set Database Guid
        public void SetDatabaseGuid(string value)
        {
            using (var context = GetNCheckContext())
            {
                var guidSetting = context.Settings.FirstOrDefault(s => s.SettingsKey == SettingsKeyName.DBGuidSettingKey);
                if (guidSetting != null)
                {
                    guidSetting.SettingsValue = value.ToString();
                }
                else
                {
                    // A new guid row is attached to customer 1; because lookups ignore the
                    // customer, GetDatabaseGuid returns the first row with this key.
                    var addEntity = new Setting
                    {
                        SettingsKey = SettingsKeyName.DBGuidSettingKey,
                        CustomerId = 1,
                        SettingsValue = value.ToString()
                    };
                    context.Settings.Add(addEntity);
                }
                context.SaveChanges();
            }
        }

        //Delete Deleted Records Logs All
        public void ClearDeleteLogs()
        {
            using (var context = GetNCheckContext())
            {
                // The raw SQL runs at once against the database, outside change tracking and
                // without SaveChanges, and removes every row of DeleteLog.
                context.Database.ExecuteSqlCommand("DELETE FROM DeleteLog");
            }
        }
    }
}
