/*
 * Validates WCF user name and password credentials against either a SQL Server or a SQLite store,
 * choosing the store on every call from whether the "NCheckDbConnection" connection string is
 * present and non-empty. Names other than "operator" and "superuser" are checked against the
 * user's password-type identification record, and "operator" and "superuser" are checked against
 * records of user id 1 unless the "Pin.Override" setting for customer 1 is true. A match returns
 * normally. Any rejection or error leaves through the outer catch, where it is logged and rethrown
 * as a SecurityTokenException.
 */
namespace NCheck.Infastructure.Util
{
    using Core.Model;
    using Module.Utility.Util;
    using System;
    using System.Configuration;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Linq;

    /// <summary>
    /// Represents a <b>user name</b>-<b>password</b> custom validator.
    /// </summary>
    public class CustomUserNameValidator : UserNamePasswordValidator
    {
        /// <summary>
        /// Indicates whether the Sql server database is selected or not. Returns the result accordingly.
        /// </summary>
        /// <returns>Returns true, if the Sql server database is selected otherwise false.</returns>
        private bool IsDatabaseServerSqlServer()
        {
            // Stays false when the lookup below throws, for example when the connection string
            // entry is absent and the indexer returns null, so that ToString fails.
            bool isSqlServerDB = false;
            try
            {
                // ToString on ConnectionStringSettings yields the connection string itself, so an
                // entry with an empty value also selects SQLite.
                if (!string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings["NCheckDbConnection"].ToString()))
                {
                    isSqlServerDB = true;
                }
            }
            catch (Exception ex)
            {
                //Do Nothing
            }

            return isSqlServerDB;
        }

        /// <summary>
        /// The Validate method is overridden to validate the credentials. <b>OperationContext.ClaimsPrinciple </b> property is 
        /// set based on the result.
        /// </summary>
        /// <param name="userName">The username sent from the client.</param>
        /// <param name="password">The password sent from the client.</param>
        public override void Validate(string userName, string password)
        {
            //Validate the user    
            try
            {
                // Both branches below hold the same rules and differ only in the EF context and
                // entity sets they read.
                if (IsDatabaseServerSqlServer())
                {
                    // The ordinary-user path is taken for any name other than the two admin names,
                    // and also for an admin name sent with a null password.
                    if (userName == null || password == null || !(userName.Equals("operator") || userName.Equals("superuser")))
                    {
                        // The anonymous wrapper holds the enum so the query can compare its long
                        // value with the stored IdentificationType column.
                        var idType = new { idType = IdentificationType.Password };
                        using (var context = new Repositories.Ef.SqlServer.NCheckDbContextSqlServer())
                        {
                            // The comparison is case-insensitive through ToUpper on both sides,
                            // and the first matching login is used.
                            var user = context.UserSqlServers.FirstOrDefault(u => u.LoginName.ToUpper().Equals(userName.ToUpper()));
                            if (user != null)
                            {
                                // Only the user's Password-type record counts here. Without one,
                                // the unnumbered branch below accepts an empty or null password
                                // when DisablePassword is false, and otherwise the user falls
                                // through to rejection.
                                var identificationRecord = context.IdentificationRecordSqlServers.FirstOrDefault(ir => ir.UserId == user.UserId && ir.IdentificationType == (long)idType.idType);
                                if (identificationRecord != null)
                                {
                                    // The password is passed through Helper.GetEncodedPassword,
                                    // and the result's UTF-8 bytes are compared with the stored
                                    // IdentificationValue bytes.
                                    var encryptedPassword = System.Text.Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(password));
                                    // The record is non-null here, so only the byte-for-byte
                                    // SequenceEqual decides the outcome, and it requires equal
                                    // lengths and equal bytes.
                                    if ((identificationRecord == null && (password == null || password.Length == 0)) || (identificationRecord != null && encryptedPassword.SequenceEqual(identificationRecord.IdentificationValue)))
                                    {
                                        //user authenticated
                                        return;
                                    }
                                }
                                else if (user.DisablePassword.Value == false && string.IsNullOrEmpty(password))
                                {
                                    //user authenticated
                                    return;
                                }
                            }
                        }

                        //Credentials does not match
                        throw new SecurityTokenException("Unknown Username or Password");
                    }

                    //Validate admin user
                    if (userName.Equals("operator") || userName.Equals("superuser"))
                    {
                        // Starts false, so any admin name without a matching record or an override
                        // is rejected at the check after the using block.
                        bool isPinMatch = false;
                        bool pinOverride = false;

                        using (var context = new Repositories.Ef.SqlServer.NCheckDbContextSqlServer())
                        {
                            // The override is read only for customer 1, and the first matching row
                            // wins. With no row the override stays off.
                            var appSetting = context.SettingsSqlServers.Where(x => x.CustomerId == 1 && x.SettingsKey == "Pin.Override").FirstOrDefault();
                            if (appSetting != null)
                            {
                                // If Convert.ToBoolean cannot read the stored value, it throws,
                                // and the outer catch turns that into a failed authentication.
                                pinOverride = Convert.ToBoolean(appSetting.SettingsValue);
                            }

                            if (!pinOverride)
                            {
                                //check tc
                                var id = new { idType = IdentificationType.Password };
                                // "operator" is checked against a Password record and "superuser"
                                // against a PinPad record.
                                if (userName.Equals("superuser"))
                                    id = new { idType = IdentificationType.PinPad };
                                // Both admin names are checked against records of user id 1, not a
                                // looked-up user.
                                var identificationRecord = context.IdentificationRecordSqlServers.FirstOrDefault(ir => ir.UserId == 1 && ir.IdentificationType == (long)id.idType);
                                if (identificationRecord != null)
                                {
                                    var encryptedPassword = System.Text.Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(password));
                                    // The stored value is accepted in either of two forms: the
                                    // encoded UTF-8 bytes, as for ordinary users, or the raw ASCII
                                    // bytes of the password as typed. Under ASCII, a typed PIN
                                    // "1234" becomes bytes 49,50,51,52.
                                    if ((identificationRecord == null && (password == null || password.Length == 0)) || (identificationRecord != null && (encryptedPassword.SequenceEqual(identificationRecord.IdentificationValue) || System.Text.Encoding.ASCII.GetBytes(password).SequenceEqual(identificationRecord.IdentificationValue))))
                                    {
                                        //user authenticated
                                        isPinMatch = true;
                                    }
                                }
                            }
                            else
                            {
                                // With the override on, any password is accepted for either admin
                                // name without a database lookup.
                                isPinMatch = true;
                            }
                        }

                        // This throw is inside the try, so it too reaches the outer catch and is
                        // rethrown there with the generic error message.
                        if (!isPinMatch)
                            throw new SecurityTokenException("Unknown Username or Password");
                    }
                }
                else
                {
                    // The SQLite branch mirrors the SQL Server branch line for line, reading
                    // NCheckDbContext and its Users, IdentificationRecords and Settings sets.
                    if (userName == null || password == null || !(userName.Equals("operator") || userName.Equals("superuser")))
                    {
                        var idType = new { idType = IdentificationType.Password };
                        using (var context = new Repositories.Ef.SQLite.NCheckDbContext())
                        {
                            // This is the same case-insensitive first-match login lookup as in the
                            // SQL Server branch.
                            var user = context.Users.FirstOrDefault(u => u.LoginName.ToUpper().Equals(userName.ToUpper()));
                            if (user != null)
                            {
                                var identificationRecord = context.IdentificationRecords.FirstOrDefault(ir => ir.UserId == user.UserId && ir.IdentificationType == (long)idType.idType);
                                if (identificationRecord != null)
                                {
                                    // The encoded password's UTF-8 bytes are compared exactly with
                                    // the stored bytes.
                                    var encryptedPassword = System.Text.Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(password));
                                    if ((identificationRecord == null && (password == null || password.Length == 0)) || (identificationRecord != null && encryptedPassword.SequenceEqual(identificationRecord.IdentificationValue)))
                                    {
                                        //user authenticated
                                        return;
                                    }
                                }
                                else if (user.DisablePassword.Value == false && string.IsNullOrEmpty(password))
                                {
                                    //user authenticated
                                    return;
                                }
                            }
                        }

                        //Credentials does not match
                        throw new SecurityTokenException("Unknown Username or Password");
                    }

                    //Validate admin user
                    if (userName.Equals("operator") || userName.Equals("superuser"))
                    {
                        bool isPinMatch = false;
                        bool pinOverride = false;

                        using (var context = new Repositories.Ef.SQLite.NCheckDbContext())
                        {
                            // The "Pin.Override" setting for customer 1 is read from the SQLite
                            // Settings set.
                            var appSetting = context.Settings.Where(x => x.CustomerId == 1 && x.SettingsKey == "Pin.Override").FirstOrDefault();
                            if (appSetting != null)
                            {
                                pinOverride = Convert.ToBoolean(appSetting.SettingsValue);
                            }

                            if (!pinOverride)
                            {
                                //check tc
                                var id = new { idType = IdentificationType.Password };
                                if (userName.Equals("superuser"))
                                    id = new { idType = IdentificationType.PinPad };
                                // As above, user id 1 holds both admin records, selected by type.
                                var identificationRecord = context.IdentificationRecords.FirstOrDefault(ir => ir.UserId == 1 && ir.IdentificationType == (long)id.idType);
                                if (identificationRecord != null)
                                {
                                    var encryptedPassword = System.Text.Encoding.UTF8.GetBytes(Module.Utility.Shared.Helper.GetEncodedPassword(password));
                                    // A match on either the encoded UTF-8 bytes or the raw ASCII
                                    // bytes sets isPinMatch.
                                    if ((identificationRecord == null && (password == null || password.Length == 0)) || (identificationRecord != null && (encryptedPassword.SequenceEqual(identificationRecord.IdentificationValue) || System.Text.Encoding.ASCII.GetBytes(password).SequenceEqual(identificationRecord.IdentificationValue))))
                                    {
                                        //user authenticated
                                        isPinMatch = true;
                                    }
                                }
                            }
                            else
                            {
                                isPinMatch = true;
                            }
                        }

                        // A failed admin check throws here and is then rewrapped by the catch
                        // below.
                        if (!isPinMatch)
                            throw new SecurityTokenException("Unknown Username or Password");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged under the Service module, including the intended
                // "Unknown Username or Password" rejections.
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // Callers therefore always see this one message, whether the password was wrong or
                // a database or configuration error occurred.
                throw new SecurityTokenException("Error occured while authenticating");
            }
        }

    }
}
