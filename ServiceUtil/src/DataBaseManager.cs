/*
 * Creates, checks, backs up and versions the application's database, where dbType selects SQL
 * Server, SQL Server Express or, for any other value, a SQLite file. CreateNewDatabase produces
 * the store and then calls SeedDefaultData to write default task and user-group text and a default
 * all-week schedule; for a SQLite file it may first set a password through TryChangePassword.
 * ConnectSqliteDb sends a connection check to CheckSqlServerStatus or CheckSqliteStatus, which
 * read the stored schema version, compare it with the shared TargetVersion field and return a
 * DatabaseConnectionStatus; the SQLite check can also verify an administrator password.
 * LocalBackup copies a SQLite database with SQLite's online backup, and SaveDatabaseVersion writes
 * version values through a connection the caller has already opened.
 */
using Module.Utility.Resources;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Module.Utility.Util;
using Module.Utility.Shared;
using System.Runtime.CompilerServices;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Backing store for DatabaseLocation; the methods below take their paths as arguments
        /// rather than reading this field.
        /// </summary>
        private static string databaseFilePath;
        private static OleDbConnection connection;
        private static string connectionString;
        /// <summary>
        /// Upper bound on the schema versions the connection checks accept, and the schema version
        /// value that SaveDatabaseVersion writes.
        /// </summary>
        private static Version TargetVersion;
        private static int nameSuffixCounter;

        /// <summary>
        /// Plain get and set over databaseFilePath with no checks, so a null, empty or relative
        /// path is stored exactly as given.
        /// </summary>
        public static string DatabaseLocation
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return databaseFilePath; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { databaseFilePath = value; }
        }

        /// <summary>
        /// Copies every page of the source SQLite database into the destination file through one
        /// backup call. sourceFilepath goes to SQLiteConnection unchanged, so it must already be a
        /// complete connection string. The destination string, by contrast, is built here from a
        /// bare path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static void LocalBackup(string sourceFilepath, string destinationFilepath, string password)
        {
            SQLiteConnection sqliteConnection = new SQLiteConnection(sourceFilepath);

            sqliteConnection.Open();

            // The password fragment is appended only for a non-empty password, so a null or empty
            // one opens the destination without a password; the cache-size and pooling suffix
            // always comes last.
            String backupDbConnStr = string.Format(StringConstants.DefaultConnectionString, destinationFilepath);

            if (!string.IsNullOrEmpty(password))
            {
                backupDbConnStr = backupDbConnStr + string.Format(StringConstants.DbNewPassword, password);
            }

            backupDbConnStr = backupDbConnStr + StringConstants.DefaultCacheSizeAndPoolingConnectionString;

            using (SQLiteConnection backupDb = new SQLiteConnection(backupDbConnStr))
            {
                backupDb.Open();

                // A page count of -1 copies all pages in a single step, and a null callback with a
                // 0 retry delay means no progress reports and no waiting between steps. Failures
                // from Open or the backup are not caught here and reach the caller.
                sqliteConnection.BackupDatabase(backupDb, StringConstants.DefaultNameInSqliteMaster, StringConstants.DefaultNameInSqliteMaster, -1, null, 0);

                sqliteConnection.Close();
                backupDb.Close();
            }
        }

        /// <summary>
        /// For both SQL Server types, path is passed on as a connection string and the result is
        /// true whatever seeding does, because SeedDefaultData logs its errors instead of throwing.
        /// For SQL Server Express, SeedDefaultData takes neither of its branches, so nothing is
        /// written. Any other dbType treats path as a SQLite file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool CreateNewDatabase(string path, string password, string dbType)
        {
            if (dbType == StringConstants.SQLSERVER)
            {
                SeedDefaultData(path, password, dbType);
                return true;
            }

            if (dbType == StringConstants.SQLSERVER_EXPRESS)
            {
                SeedDefaultData(path, password, dbType);
                return true;
            }

            // An existing file is never overwritten; its presence alone gives false before
            // anything is created.
            if (File.Exists(path)) return false;
            // Everything after this depends on CopyDataBase reporting success; if it does not, the
            // result is false and no seeding runs.
            if (CopyDataBase(path))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    // The new file is opened with an empty old password and then re-keyed to the
                    // requested one. If that fails, the result is false, seeding is skipped and
                    // the created file stays on disk.
                    if (TryChangePassword(path, string.Empty, password))
                    {
                        SeedDefaultData(path, password);
                        return true;
                    }
                    return false;
                }

                // true is returned even when seeding fails, since SeedDefaultData only logs its
                // exceptions.
                SeedDefaultData(path, password);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The default empty dbType selects the SQLite branch, and so does any value other than the
        /// two SQL Server constants. SQLSERVER uses path as a SqlConnection string, while
        /// SQLSERVER_EXPRESS matches neither branch and returns without work. Each branch runs four
        /// UPDATE commands and then stores a default schedule with its per-day rows. Every
        /// exception is logged and swallowed, so callers cannot tell whether seeding worked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static void SeedDefaultData(string path, string password, string dbType = "")
        {
            try
            {
                string connectionText;
                TaskToUserGroupShedule schedule;
                bool alreadyExists;
                long scheduleId;
                if (dbType == StringConstants.SQLSERVER)
                {
                    using (SqlConnection cnn = new SqlConnection(path))
                    {
                        try
                        {
                            cnn.Open();
                            using (SqlCommand cmd = cnn.CreateCommand())
                            {
                                // The four updates run as separate commands with no transaction. A
                                // failure in a later one leaves the earlier ones applied and jumps
                                // to the catch, so the schedule is then not created either.
                                cmd.CommandText = StringConstants.UpdateTaskByIdSqlServer;
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamDescription, Resources.Default));
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamId, StringConstants.DefaultTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SqlCommand cmd = cnn.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateTaskDescriptionByIdSqlServer;
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamTaskDescription, Resources.CheckIn));
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamId, StringConstants.CheckInTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SqlCommand cmd = cnn.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateTaskDescriptionByIdSqlServer;
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamTaskDescription, Resources.CheckOut));
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamId, StringConstants.CheckOutTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SqlCommand cmd = cnn.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateUserGroupByIdSqlServer;
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamDescription, Resources.Default));
                                cmd.Parameters.Add(new SqlParameter(StringConstants.ParamId, StringConstants.CheckInTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            //by default shedule for read all activity in 7 days a week
                            schedule = new TaskToUserGroupShedule();
                            // Moves Start back to the Monday of the current week, since DayOfWeek
                            // counts Sunday as 0. On a Wednesday (3), this adds -2 days; on a
                            // Sunday (0), -6.
                            schedule.Start = DateTime.Now.Date; schedule.Start = schedule.Start.Date.AddDays(-(((int)schedule.Start.DayOfWeek + 6) % 7));

                            // With TimeRestricted false and End at DateTime.MinValue, the schedule
                            // is given no time window and no end date.
                            schedule.TimeRestricted = false;

                            schedule.End = DateTime.MinValue;

                            schedule.SheduleString = StringConstants.ShedulesDb;
                            schedule.Task = new Task(); schedule.UserGroup = new UserGroup();
                            // The default schedule links the default task to user group 4; the
                            // group id is fixed here, not taken from a constant.
                            schedule.Task.TaskId = StringConstants.DefaultTaskId; schedule.UserGroup.UserGroupId = 4;

                            alreadyExists = false;

                            // GetOrCreateScheduleId reports through alreadyExists whether the
                            // schedule was already stored. Day rows are written only for a newly
                            // created schedule, so seeding the same database twice does not
                            // duplicate them. An id of -1 is treated as failure and only logged.
                            scheduleId = GetOrCreateScheduleId(cnn, schedule, Resources.Default, dbType, out alreadyExists);
                            if (scheduleId != -1 && !alreadyExists)
                            {
                                // The day index passed to InsertWeekdaySchedule follows the order
                                // of these checks: 0 for Monday through 6 for Sunday.
                                if (schedule.IsMondayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 0, dbType);
                                }
                                if (schedule.IsTuesdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 1, dbType);
                                }
                                if (schedule.IsWednesdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 2, dbType);
                                }
                                if (schedule.IsThursdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 3, dbType);
                                }
                                if (schedule.IsFridayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 4, dbType);
                                }
                                if (schedule.IsSaturdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 5, dbType);
                                }
                                if (schedule.IsSundayChecked)
                                {
                                    InsertWeekdaySchedule(cnn, schedule, scheduleId, 6, dbType);
                                }
                            }
                            else
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Default task to user group is 0 or already exist");
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception while creating sqlserver default tasks to user groups");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        finally
                        {
                            // Closes the connection if it is open, disposes it (the using block
                            // disposes it again) and forces a garbage collection after each
                            // seeding run, whether it succeeded or not.
                            if (cnn.State == ConnectionState.Open)
                            {
                                cnn.Close();
                            }
                            cnn.Dispose();
                            GC.Collect();
                        }
                    }
                }
                else if (dbType != StringConstants.SQLSERVER_EXPRESS)
                {
                    // The SQLite connection string is "Data Source=" followed by the trimmed path.
                    // A null path throws here, before the inner try, and is caught and logged by
                    // the outer handler.
                    connectionText = "Data Source=" + path.Trim();
                    if (!string.IsNullOrEmpty(password)) connectionText += string.Format(StringConstants.DbNewPassword, password);
                    using (SQLiteConnection cnn2 = new SQLiteConnection(connectionText))
                    {
                        try
                        {
                            cnn2.Open();

                            using (SQLiteCommand cmd = cnn2.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateTaskById;
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamDescription, Resources.Default));
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamId, StringConstants.DefaultTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SQLiteCommand cmd = cnn2.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateTaskDescriptionById;
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamTaskDescription, Resources.CheckIn));
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamId, StringConstants.CheckInTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SQLiteCommand cmd = cnn2.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateTaskDescriptionById;
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamTaskDescription, Resources.CheckOut));
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamId, StringConstants.CheckOutTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            using (SQLiteCommand cmd = cnn2.CreateCommand())
                            {
                                cmd.CommandText = StringConstants.UpdateUserGroupById;
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamDescription, Resources.Default));
                                cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamId, StringConstants.CheckInTaskId));
                                cmd.ExecuteNonQuery();
                            }

                            //by default shedule for read all activity in 7 days a week
                            schedule = new TaskToUserGroupShedule();
                            // Same Monday-of-week start as the SQL Server branch; on a Saturday
                            // (6), (6 + 6) % 7 = 5, so Start moves back five days.
                            schedule.Start = DateTime.Now.Date; schedule.Start = schedule.Start.Date.AddDays(-(((int)schedule.Start.DayOfWeek + 6) % 7));

                            schedule.TimeRestricted = false;

                            schedule.End = DateTime.MinValue;

                            schedule.SheduleString = StringConstants.ShedulesDb;
                            schedule.Task = new Task(); schedule.UserGroup = new UserGroup();
                            schedule.Task.TaskId = StringConstants.DefaultTaskId; schedule.UserGroup.UserGroupId = 4;

                            alreadyExists = false;

                            // string.Empty is passed as dbType here, matching the value that
                            // selected this branch, so the helpers get the same type as the
                            // seeding call.
                            scheduleId = GetOrCreateScheduleId(cnn2, schedule, Resources.Default, string.Empty, out alreadyExists);
                            if (scheduleId != -1 && !alreadyExists)
                            {
                                if (schedule.IsMondayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 0, string.Empty);
                                }
                                if (schedule.IsTuesdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 1, string.Empty);
                                }
                                if (schedule.IsWednesdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 2, string.Empty);
                                }
                                if (schedule.IsThursdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 3, string.Empty);
                                }
                                if (schedule.IsFridayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 4, string.Empty);
                                }
                                if (schedule.IsSaturdayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 5, string.Empty);
                                }
                                if (schedule.IsSundayChecked)
                                {
                                    InsertWeekdaySchedule(cnn2, schedule, scheduleId, 6, string.Empty);
                                }
                            }
                            else
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Default task to user group is 0 or already exist");
                            }
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception while creating sqllite default tasks to user groups");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        finally
                        {
                            // Same cleanup as the SQL Server branch: close if open, dispose, then
                            // force a collection.
                            if (cnn2.State == ConnectionState.Open)
                            {
                                cnn2.Close();
                            }
                            cnn2.Dispose();
                            GC.Collect();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the inner try blocks, such as a null path or a
                // connection that cannot be constructed.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception while creating Database");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Opens the SQLite file with the old password when one is given, then calls ChangePassword
        /// to re-key it to newPassword. Returns true only when both the open and the re-key
        /// succeed. Any exception, such as a wrong old password, is logged and gives false.
        /// CreateNewDatabase passes an empty old password, so its connection string is just the
        /// data source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static bool TryChangePassword(string path, string dbPassword, string newPassword)
        {
            bool _flag = false;
            try
            {
                string _connectionString = "Data Source=" + path.Trim();

                //if old password is enable
                if (!string.IsNullOrEmpty(dbPassword)) _connectionString += string.Format(StringConstants.DbNewPassword, dbPassword);

                using (SQLiteConnection _connection = new SQLiteConnection(_connectionString))
                {
                    _connection.Open();
                    _connection.ChangePassword(newPassword);
                    _connection.Close();
                    _flag = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception while changing Database Password");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return _flag;
        }

        /// <summary>
        /// Returns Error for SQL Server Express, because neither branch runs for that type. Any
        /// other dbType value, including empty, is treated as a SQLite file path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static DatabaseConnectionStatus ConnectSqliteDb(string path, string pass, bool validateAdminPassword, string adminPassword, string dbType)
        {
            // Error stays the result for SQL Server Express, where neither check runs, and for any
            // exception caught below.
            var _connectionStatus = DatabaseConnectionStatus.Error;
            try
            {
                if (dbType == StringConstants.SQLSERVER)
                {
                    _connectionStatus = CheckSqlServerStatus(path, pass, validateAdminPassword, adminPassword, dbType);
                }
                else if (dbType != StringConstants.SQLSERVER_EXPRESS) _connectionStatus = CheckSqliteStatus(path, pass, validateAdminPassword, adminPassword, dbType);
            }

            catch (Exception ex)
            {
                // Catches whatever the two checks let through, for example a version string that
                // cannot be parsed or a SQL Server connection failure; the status then stays
                // Error.
                NLogger.GetLogger(ModuleName.Service).LogError("Error during connecting the database", ex);
            }

            return _connectionStatus;
        }

        /// <summary>
        /// path is the complete SqlConnection connection string. The result depends only on the
        /// stored schema version compared with TargetVersion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static DatabaseConnectionStatus CheckSqlServerStatus(string path, string pass, bool validateAdminPassword, string adminPassword, string dbType)
        {
            DatabaseConnectionStatus _status = DatabaseConnectionStatus.Error;

            using (SqlConnection cnn = new SqlConnection(path))
            {
                try
                {
                    string _version = String.Empty;
                    cnn.Open();
                    // Only the first row of tblSchemaVersion is read, and the column must be text
                    // for GetString to succeed. With no rows, _version stays empty and the parse
                    // below throws.
                    using (var command = new SqlCommand("Select version from tblSchemaVersion", cnn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read()) _version = reader.GetString(0);
                            command.Dispose();
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                    var vesionNo = _version.Split('.');
                    var currentDbVersion = new Version(int.Parse(vesionNo[0]), int.Parse(vesionNo[1]), int.Parse(vesionNo[2]), int.Parse(vesionNo[3]));

                    // A database at or below TargetVersion is accepted; a newer one gives
                    // IncompatibleDb. TargetVersion is parsed from a hidden text in the static
                    // constructor; while it is null, CompareTo returns 1, which makes every
                    // readable database IncompatibleDb.
                    if (currentDbVersion.CompareTo(TargetVersion) <= 0)
                    {
                        _status = DatabaseConnectionStatus.CanConnect;
                    }
                    else
                    {
                        _status = DatabaseConnectionStatus.IncompatibleDb;
                    }
                }

                catch (SQLiteException sqex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Error during connecting the database", sqex);
                    if (sqex.ResultCode == SQLiteErrorCode.NotADb)
                    {
                        _status = DatabaseConnectionStatus.InvalidDatabasePassword;
                    }
                    else
                    {
                        _status = DatabaseConnectionStatus.Error;
                    }
                }

                finally
                {
                    // Closes the connection if it is open, disposes it and forces a collection, on
                    // success and on failure alike.
                    if (cnn.State == ConnectionState.Open)
                    {
                        cnn.Close();
                    }
                    cnn.Dispose();
                    GC.Collect();
                }
            }
            return _status;
        }

        /// <summary>
        /// path is a SQLite file path, not a connection string, and pass is appended as a password
        /// only when it is non-empty. The version check runs first. When validateAdminPassword is
        /// set and the version is accepted, the administrator password is checked against the
        /// stored user data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static DatabaseConnectionStatus CheckSqliteStatus(string path, string pass, bool validateAdminPassword, string adminPassword, string dbType)
        {
            DatabaseConnectionStatus _databaseConnectStatus = DatabaseConnectionStatus.Error;

            //connection String for default database
            string _connectionString = "Data Source=" + path.Trim();

            //if database has password
            if (!string.IsNullOrEmpty(pass)) _connectionString += string.Format(StringConstants.DbNewPassword, pass);

            using (SQLiteConnection cnn = new SQLiteConnection(_connectionString))
            {
                try
                {
                    string _version = String.Empty;
                    // With a wrong or missing password for an encrypted file, SQLite reports that
                    // the file is not a database, either here or on the first query. The catch
                    // below maps that error to InvalidDatabasePassword.
                    cnn.Open();
                    using (var command = new SQLiteCommand(cnn))
                    {
                        command.CommandText = "Select version from tblSchemaVersion";
                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first row is read; the stored value must be text in the
                            // form major.minor.build.revision for the parse below to succeed.
                            if (reader.Read()) _version = reader.GetString(0);
                            command.Dispose();
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                    var vesionNo = _version.Split('.');
                    // Same four-part parse as the SQL Server path. An empty or short version
                    // string throws IndexOutOfRangeException and a non-numeric part throws
                    // FormatException; neither is a SQLiteException, so both escape to
                    // ConnectSqliteDb, which logs them and returns Error.
                    var currentDbVersion = new Version(int.Parse(vesionNo[0]), int.Parse(vesionNo[1]), int.Parse(vesionNo[2]), int.Parse(vesionNo[3]));

                    // Same rule as the SQL Server check: only a schema version less than or equal
                    // to TargetVersion yields CanConnect, and the admin password is checked only
                    // after this passes.
                    if (currentDbVersion.CompareTo(TargetVersion) <= 0)
                    {
                        _databaseConnectStatus = DatabaseConnectionStatus.CanConnect;
                    }
                    else
                    {
                        _databaseConnectStatus = DatabaseConnectionStatus.IncompatibleDb;
                    }

                    // The admin password is checked only when the version check passed and the
                    // caller asked for it. If tblMaster says an administrator is registered, the
                    // check is skipped and the result is CanConnect.
                    if (_databaseConnectStatus == DatabaseConnectionStatus.CanConnect && validateAdminPassword)
                    {
                        bool _adminRegistered = false;

                        // Reads isAdministratorRegistered from the first tblMaster row as text.
                        // bool.TryParse accepts "True" or "false" in any case, so a stored "1", an
                        // empty value or a missing row all leave _adminRegistered false, and the
                        // user table is then checked.
                        using (var command = new SQLiteCommand(cnn))
                        {
                            command.CommandText = "Select isAdministratorRegistered from tblMaster";
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    bool.TryParse(reader.GetString(0), out _adminRegistered);
                                }
                                command.Dispose();
                                reader.Close();
                                reader.Dispose();
                            }
                        }

                        if (!_adminRegistered)
                        {
                            using (var command = new SQLiteCommand(cnn))
                            {
                                // Ids come back in ascending order, so the first row read is the
                                // lowest id.
                                command.CommandText = string.Format("Select id from {0} order by id", StringConstants.DbTableUser);

                                using (var reader = command.ExecuteReader())
                                {
                                    // Only the lowest id in the user table is considered. An empty
                                    // table gives UserNotFound.
                                    if (reader.Read())
                                    {
                                        long id = reader.GetInt64(0);

                                        using (var cmd = new SQLiteCommand(cnn))
                                        {
                                            // The lowest-id user matches only if it is in user
                                            // group 5. If it is not, or its passphrase is NULL,
                                            // the result is null and the status stays CanConnect from
                                            // the version check.
                                            cmd.CommandText = string.Format("SELECT passphrase FROM user WHERE id = {0} AND userGroupId = {1}", id, 5);

                                            // adminPassword is passed through
                                            // Helper.GetEncodedPassword, turned into UTF-8 bytes
                                            // and compared byte by byte with the stored blob. Any
                                            // difference in length or content gives
                                            // InvalidDatabasePassword. The id placed into the SQL
                                            // text is a long read from the table itself.
                                            var result = (byte[])cmd.ExecuteScalar();

                                            if (result != null)
                                            {
                                                if (System.Text.Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(adminPassword)).SequenceEqual(result))
                                                    _databaseConnectStatus = DatabaseConnectionStatus.CanConnect;
                                                else
                                                    _databaseConnectStatus = DatabaseConnectionStatus.InvalidDatabasePassword;

                                            }
                                            cmd.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        _databaseConnectStatus = DatabaseConnectionStatus.UserNotFound;
                                    }
                                    command.Dispose();
                                    reader.Close();
                                    reader.Dispose();
                                }
                            }
                        }
                        else
                        {
                            _databaseConnectStatus = DatabaseConnectionStatus.CanConnect;
                        }
                    }
                }

                catch (SQLiteException sqex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Error during connecting the database", sqex);
                    // NotADb is how SQLite reports a key that does not match the file, so it is
                    // treated as a password problem. Every other SQLite error gives Error.
                    if (sqex.ResultCode == SQLiteErrorCode.NotADb)
                    {
                        _databaseConnectStatus = DatabaseConnectionStatus.InvalidDatabasePassword;
                    }
                    else
                    {
                        _databaseConnectStatus = DatabaseConnectionStatus.Error;
                    }
                }

                finally
                {
                    // Closes the connection if it is open, disposes it and forces a collection
                    // before the status is returned.
                    if (cnn.State == ConnectionState.Open)
                    {
                        cnn.Close();
                    }
                    cnn.Dispose();
                    GC.Collect();
                }
            }

            return _databaseConnectStatus;
        }

        /// <summary>
        /// Works on a connection the caller has opened and still owns; this method neither opens
        /// nor closes it. It binds TargetVersion as the schema version, the ProductVersion constant
        /// as the id and currentVersion as the value. A null TargetVersion or currentVersion throws
        /// on ToString, which is caught, logged and returned as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static bool SaveDatabaseVersion(SQLiteConnection cnn, Version currentVersion)
        {
            bool flag;
            try
            {
                using (SQLiteCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = StringConstants.UpdateSchemaVersion;
                    cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamSchemaVersionId, TargetVersion.ToString()));
                    cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamId, StringConstants.ProductVersion));
                    cmd.Parameters.Add(new SQLiteParameter(StringConstants.ParamValue, currentVersion.ToString()));
                    cmd.ExecuteNonQuery();
                }
                // Reached only if the update ran without an exception. The number of affected rows
                // is not checked, so an update that matched no row still logs success and returns
                // true.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(StringConstants.DatabaseUpdatedLog + TargetVersion);
                flag = true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Exception while updating schema version");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                flag = false;
            }

            return flag;
        }
    }
}
