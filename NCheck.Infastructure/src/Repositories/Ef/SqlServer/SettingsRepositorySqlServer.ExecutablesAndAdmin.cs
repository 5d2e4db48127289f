/*
 * Stores and reads customer-scoped settings rows, external executable rows and identification
 * records through Entity Framework. Each method opens its own context with GetDbContext and
 * disposes it before returning, so no tracked entities are shared between calls. Setters upsert:
 * they look up the row by customer id and settings key, overwrite its value or add a new row, then
 * save. Getters return a default when no row exists. SetUseEmptyAdminPassword is the only method
 * that groups its changes in an explicit transaction.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Shared;

#endregion

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
        #region Impelmentation of ISettingsRepository

        /// <summary>
        /// Upserts the SMTP password row for the customer and returns true once SaveChanges
        /// completes; save errors propagate as exceptions. A null value throws
        /// NullReferenceException at ToString before anything is added or saved.
        /// </summary>
        public bool SetSmtpServerPassword(long customerId, string value)
        {
            using (var context = GetDbContext())
            {
                var currentSetting =
                    context.SettingsSqlServers.FirstOrDefault(
                        settings =>
                            settings.CustomerId.Equals(customerId) && settings.SettingsKey.Equals(Constants.PasswordSmtpServerKey));
                if (currentSetting != null)
                {
                    currentSetting.SettingsValue = value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    var settings = new SettingsSqlServer
                    {
                        CustomerId = customerId,
                        SettingsKey = Constants.PasswordSmtpServerKey,
                        SettingsValue = value.ToString(CultureInfo.InvariantCulture),
                    };
                    context.SettingsSqlServers.Add(settings);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// When entity.Id is above zero, the existing row is deleted and a mapped copy is inserted
        /// as a new row, so the caller gets the key back through id. id stays -1 when that delete
        /// finds no row and false is returned.
        /// </summary>
        public bool AddExternalExecutable(ExternalExecutable entity, out long id)
        {
            id = -1;
            using (var context = GetDbContext())
            {
                if (entity.Id > 0)
                {
                    // DeleteExternalExecutable opens and saves its own context, so the delete is
                    // committed separately, before the insert below runs.
                    if (!this.DeleteExternalExecutable(entity.Id))
                    {
                        return false;
                    }
                }
                var executable = Mapper.Map<ExternalExecutableSqlServer>(entity);
                context.ExternalExecutableSqlServers.Add(executable);
                context.SaveChanges();
                // Read after SaveChanges so the key value produced by the save is returned.
                id = executable.ExternalExecutableId;
                return true;
            }
        }

        /// <summary>
        /// Looks the row up by primary key with Find. Returns false when no row has that key, true
        /// after it is removed and saved.
        /// </summary>
        public bool DeleteExternalExecutable(long exeId)
        {
            using (var context = GetDbContext())
            {
                var findResult = context.ExternalExecutableSqlServers.Find(exeId);
                if (findResult != null)
                {
                    context.ExternalExecutableSqlServers.Remove(findResult);
                    context.SaveChanges();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets LastUpdatedTime on every row with the given clientCode in one save. Returns true
        /// even when no row matches.
        /// </summary>
        public bool UpdateExternalExecutables(string clientCode, DateTime lastUpdatedTime)
        {
            using (var context = GetDbContext())
            {
                var result = context.ExternalExecutableSqlServers.Where(c => c.ClientCode.Equals(clientCode));
                foreach (var executable in result)
                {
                    executable.LastUpdatedTime = lastUpdatedTime;
                }
                context.SaveChanges();
            }
            return true;
        }

        /// <summary>
        /// Returns executables of one clientCode ordered by ExternalExecutableId. Example:
        /// startIndex 5 and count 10 give the 6th to 15th matching rows. An empty list is returned
        /// when nothing qualifies.
        /// </summary>
        public IList<ExternalExecutable> GetExecutableRangeById(string clientCode, int startIndex, int count)
        {
            var rangeRes = (new List<ExternalExecutable>());
            using (var context = GetDbContext())
            {
                // A negative startIndex is treated as 0.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                // The count covers all rows in the table, of every client code. When startIndex is
                // equal to or above it, the empty list is returned without querying.
                var nresult = context.ExternalExecutableSqlServers.Count();
                if (nresult > startIndex)
                {
                    // count -1 returns every matching row and does not apply startIndex.
                    if (count != -1)
                    {
                        var executables =
                            context.ExternalExecutableSqlServers.Where(c => c.ClientCode.Equals(clientCode))
                                .OrderBy(c => c.ExternalExecutableId)
                                .Skip(startIndex)
                                .Take(count)
                                .ToList();
                        rangeRes = Mapper.Map<List<ExternalExecutableSqlServer>, List<ExternalExecutable>>(executables);
                    }
                    else
                    {
                        var executables =
                            context.ExternalExecutableSqlServers.Where(c => c.ClientCode.Equals(clientCode))
                                .OrderBy(c => c.ExternalExecutableId)
                                .ToList();
                        rangeRes = Mapper.Map<List<ExternalExecutableSqlServer>, List<ExternalExecutable>>(executables);
                    }

                }
            }
            return rangeRes;
        }

        /// <summary>
        /// Returns false when the customer has no row. Values are written with bool.ToString as
        /// "True" or "False", which Convert.ToBoolean parses case-insensitively; any other text
        /// throws FormatException.
        /// </summary>
        public bool GetUseEmptyAdminPassword(long customerId)
        {
            var ret = false;
            using (var context = GetDbContext())
            {
                var currentSetting =
                    context.SettingsSqlServers
                        .FirstOrDefault(
                            settings =>
                                settings.CustomerId.Equals(customerId) &&
                                settings.SettingsKey.Equals(SettingsKeyName.UseEmptyAdminPaswordKey));
                if (currentSetting != null)
                {
                    ret = Convert.ToBoolean(currentSetting.SettingsValue);
                }
            }
            return ret;
        }

        /// <summary>
        /// Upserts the flag and, in the same transaction, changes identification records: true
        /// resets one record to an encoded empty password, false replaces the records of
        /// newPasswordRecord's user and type. newPasswordRecord is only read when value is false.
        /// Exceptions inside the try are logged, the transaction is rolled back and false is
        /// returned.
        /// </summary>
        public bool SetUseEmptyAdminPassword(long customerId, bool value, IdentificationRecord newPasswordRecord)
        {
            bool result = true;
            using (var context = GetDbContext())
            {
                using (var trans = context.Database.BeginTransaction())
                {
                    try
                    {
                        // first update our settings
                        var currentSetting = context.SettingsSqlServers.FirstOrDefault(
                                settings =>
                                    settings.CustomerId.Equals(customerId) &&
                                    settings.SettingsKey.Equals(SettingsKeyName.UseEmptyAdminPaswordKey));
                        if (currentSetting != null)
                        {
                            currentSetting.SettingsValue = value.ToString();
                        }
                        else
                        {
                            var newSetting = new SettingsSqlServer()
                            {

                                SettingsKey = SettingsKeyName.UseEmptyAdminPaswordKey,
                                CustomerId = customerId,
                                SettingsValue = value.ToString()
                            };
                            context.SettingsSqlServers.Add(newSetting);
                        }

                        // now update our passwords
                        // first admin
                        if (value == true)
                        {
                            // Only the record with IdentificationType 5 and UserId 1 is reset. If
                            // none exists, only the settings row changes.
                            var adminRecord =
                                context.IdentificationRecordSqlServers.FirstOrDefault(
                                    idr => idr.IdentificationType == 5 && idr.UserId == 1);
                            if (adminRecord != null)
                            {
                                // The encoded empty password is turned into bytes with
                                // Encoding.Default, the system's default code page.
                                adminRecord.IdentificationValue = System.Text.Encoding.Default.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(String.Empty));
                            }
                        }
                        else
                        {
                            // Every existing record for that user and type is removed before the
                            // mapped new record is added, so after saving the new record is the
                            // only one of that pair.
                            var passwordRecordToRemove =
                                context.IdentificationRecordSqlServers.Where(
                                    idr => idr.UserId == newPasswordRecord.UserId && idr.IdentificationType == (int)newPasswordRecord.IdType);
                            foreach (var passwordRecord in passwordRecordToRemove)
                            {
                                context.IdentificationRecordSqlServers.Remove(passwordRecord);
                            }
                            context.IdentificationRecordSqlServers.Add(Mapper.Map<IdentificationRecordSqlServer>(newPasswordRecord));
                        }
                    }
                    catch (Exception ex)
                    {
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                            .LogError($"Updating settings in the database failed");
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service)
                            .LogException(ex);
                        result = false;
                    }
                    finally
                    {
                        // Saving happens here, after the try has succeeded, and before Commit so
                        // the changes belong to the transaction. An exception from SaveChanges or
                        // Commit is not caught and leaves the method without a rollback call.
                        if (result)
                        {
                            context.SaveChanges();
                            trans.Commit();
                        }
                        else
                        {
                            trans.Rollback();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false when the customer has no row; a stored value other than "True" or "False"
        /// (in any letter case) throws FormatException from Convert.ToBoolean.
        /// </summary>
        public bool GetAutomaticallyAcceptClients(long customerId)
        {
            var ret = false;
            using (var context = GetDbContext())
            {
                var currentSetting =
                    context.SettingsSqlServers
                        .FirstOrDefault(
                            settings =>
                                settings.CustomerId.Equals(customerId) &&
                                settings.SettingsKey.Equals(SettingsKeyName.AutomaticallyAcceptClientsKey));
                if (currentSetting != null)
                {
                    ret = Convert.ToBoolean(currentSetting.SettingsValue);
                }
                else
                {
                    return false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Upserts the auto-accept flag, storing it as "True" or "False", and returns true once
        /// SaveChanges completes.
        /// </summary>
        public bool SetAutomaticallyAcceptClients(long customerId, bool value)
        {
            using (var context = GetDbContext())
            {
                var currentSetting =
                    context.SettingsSqlServers
                        .FirstOrDefault(
                            settings => 
                                settings.CustomerId.Equals(customerId) && 
                                settings.SettingsKey.Equals(SettingsKeyName.AutomaticallyAcceptClientsKey));
                if (currentSetting != null)
                {
                    currentSetting.SettingsValue = value.ToString();
                }
                else
                {
                    var setting = new SettingsSqlServer()
                    {
                        SettingsKey = SettingsKeyName.AutomaticallyAcceptClientsKey,
                        CustomerId = customerId,
                        SettingsValue = value.ToString()
                    };
                    context.SettingsSqlServers.Add(setting);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Starts from Ignore so a missing row yields Ignore. Enum.TryParse accepts member names
        /// (case-sensitive) or numeric text, even numbers that match no member. On a parse failure
        /// it writes the enum value 0, not necessarily Ignore.
        /// </summary>
        public MissingWorkedEndTimeCalculationMehtod GetMissingWorkEndCalculationMethod(long customerId)
        {
            var ret = MissingWorkedEndTimeCalculationMehtod.Ignore;
            using (var context = GetDbContext())
            {
                var currentSetting =
                    context.SettingsSqlServers
                        .FirstOrDefault(
                            settings =>
                                settings.CustomerId.Equals(customerId) &&
                                settings.SettingsKey.Equals(SettingsKeyName.MissingWorkEndCalculationMethodKey));
                if (currentSetting != null)
                {
                    Enum.TryParse(currentSetting.SettingsValue, out ret);
                }
            }
            return ret;
        }

        #endregion
    }
}
