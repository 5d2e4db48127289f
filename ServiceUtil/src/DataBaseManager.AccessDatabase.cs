/*
 * Opens and queries an OLE DB database file through one static connection that every reader in
 * this class shares. Connect builds the connection string, stores it in the shared field, opens
 * the connection and runs a schema-only probe. Each reader then calls Reconnect, so it works on an
 * open connection or, if reopening failed, fails inside its own try block. The user and log
 * readers build their column lists by reflection, keeping only the public properties that
 * TableHasColumn finds in the table. Reader columns are then mapped back by position. Errors are
 * logged or swallowed, so callers get empty, partial or default results rather than exceptions.
 */
namespace ServiceUtil
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Module.Utility.Util;
    using SqlResources;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;

    public static partial class DataBaseManager
    {
        /// <summary>
        /// Sets the shared connection string that Reconnect and TableHasColumn use until Connect
        /// replaces it. If the version text does not parse, Version.TryParse leaves TargetVersion
        /// null.
        /// </summary>
        static DataBaseManager()
        {
            connectionString = SqlText.QpWA1VkYjW(56302);
            Version.TryParse(SqlText.QpWA1VkYjW(8718), out TargetVersion);
            nameSuffixCounter = 0;
        }

        /// <summary>
        /// When the password is null or empty, the result comes from the first template with only
        /// the file name. Otherwise a second template that takes both values replaces it entirely,
        /// rather than extending it.
        /// </summary>
        public static string CreateConnectionString(string fileName, string password)
        {
            string connectionString = string.Format(SqlText.QpWA1VkYjW(53134), fileName);

            if (!string.IsNullOrEmpty(password))
            {
                connectionString = string.Format(SqlText.QpWA1VkYjW(53236), fileName, password);
            }

            return connectionString;
        }

        /// <summary>
        /// Every branch assigns the result, so the empty initial value is never returned. Only the
        /// last branch uses the password. The templates are trimmed before formatting, so stray
        /// whitespace in them does not reach the provider.
        /// </summary>
        public static string GetConnectionString(string dbPath, string password, string dbType)
        {
            string connectionString = string.Empty;

            if (dbType == SqlText.QpWA1VkYjW(136))
            {
                connectionString = string.Format(SqlText.QpWA1VkYjW(53402).Trim(), dbPath);
            }
            else if (dbType == SqlText.QpWA1VkYjW(158))
            {
                connectionString = string.Format(SqlText.QpWA1VkYjW(53982).Trim(), dbPath);
            }
            else
            {
                if (!string.IsNullOrEmpty(password))
                {
                    // The password text is appended to dbPath itself, so it lands wherever the
                    // final template places its single argument.
                    dbPath += string.Format(SqlText.QpWA1VkYjW(58), password);
                }

                connectionString = string.Format(SqlText.QpWA1VkYjW(54440).Trim(), dbPath);
            }

            return connectionString;
        }

        public static string AccessConnectionString { get => connectionString; set => connectionString = value; }

        /// <summary>
        /// The first argument goes into CreateConnectionString as the file name, not as a finished
        /// connection string. The string that is built is also stored in the shared field, so later
        /// Reconnect and TableHasColumn calls reuse the same file and password.
        /// </summary>
        public static DatabaseConnectionStatus Connect(string connectionString, string password)
        {
            try
            {
                // Closes any earlier connection first, so the shared field never holds two live
                // connections.
                Disconnect();
                DataBaseManager.connectionString = CreateConnectionString(connectionString, password);
                connection = new OleDbConnection(DataBaseManager.connectionString);

                // A newly constructed OleDbConnection starts out Closed, so this branch always
                // runs for the connection created just above.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();

                    string sqlStr = string.Format(SqlText.QpWA1VkYjW(55056));
                    using (var oledbCmd = new OleDbCommand(sqlStr))
                    {
                        oledbCmd.Connection = connection;
                        // SchemaOnly runs the probe query without fetching rows. An open that
                        // succeeds but cannot read the file still throws here, inside the try.
                        using (OleDbDataReader oledbReader = oledbCmd.ExecuteReader(
                            CommandBehavior.SchemaOnly))
                        {
                        }
                    }
                }

                return DatabaseConnectionStatus.CanConnect;
            }
            catch (Exception e)
            {
                // Wrong password occurs this error code.
                var oleDbException = e as OleDbException;
                // Any exception other than this OLE DB code falls through to Error.
                if (oleDbException != null && oleDbException.ErrorCode == -2147217843)
                {
                    return DatabaseConnectionStatus.InvalidDatabasePassword;
                }
            }

            return DatabaseConnectionStatus.Error;
        }

        public static void Disconnect()
        {
            try
            {
                // Nulling the field makes IsConnected report false, which lets the next Reconnect
                // open a fresh connection.
                if (connection != null)
                {
                    connection.Close();
                    connection = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reconnect opens a new connection from the stored connection string as it is.
        /// </summary>
        public static void Reconnect()
        {
            if (!IsConnected)
            {
                // Failures are ignored here. When the open fails, connection may stay null
                // or closed, and the caller's next use of connection throws inside its own try
                // block.
                try
                {
                    Disconnect();
                    connection = new OleDbConnection(connectionString);
                    connection.Open();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only null, Closed and Broken count as disconnected. Open, Connecting, Executing and
        /// Fetching all return true, so Reconnect leaves such a connection alone.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                if (connection == null)
                {
                    return false;
                }

                if (connection.State == ConnectionState.Closed)
                {
                    return false;
                }

                if (connection.State == ConnectionState.Broken)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Each call opens its own short-lived connection from the stored string and reads a whole
        /// schema collection. It then filters that collection with a DataTable.Select expression
        /// built by joining the table and column names between fixed fragments. The readers call it
        /// once per public property, so a type with eight properties opens eight extra connections
        /// per query. Exceptions are rethrown to the caller's try block.
        /// </summary>
        private static bool TableHasColumn(string columnName, string tableName)
        {
            try
            {
                using (OleDbConnection schemaConnection = new OleDbConnection(connectionString))
                {
                    schemaConnection.Open();
                    DataTable table = schemaConnection.GetSchema(SqlText.QpWA1VkYjW(55098));

                    string qStr = SqlText.QpWA1VkYjW(55116) + tableName + SqlText.QpWA1VkYjW(55148) + columnName + SqlText.QpWA1VkYjW(55194);
                    DataRow[] rows = table.Select(qStr);
                    if (rows.Length > 0)
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one OldNCheckUser per row. Property types other than string, int, short, byte[]
        /// and bool keep their defaults. A DBNull column leaves its property at its default. Rows
        /// read before an exception stay in the returned list, because the catch only logs.
        /// </summary>
        public static List<OldNCheckUser> GetUsersData()
        {
            var retValue = new List<OldNCheckUser>();
            try
            {
                Reconnect();
                var tableName = SqlText.QpWA1VkYjW(55200);
                var oldNCheckUser = new OldNCheckUser();

                // The Where runs lazily but ToList forces it here, inside the try, so a schema
                // failure is logged and the method returns an empty list.
                var propertyNames = oldNCheckUser.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(propertyInfo => DataBaseManager.TableHasColumn(propertyInfo.Name, tableName)).Select((propertyInfo) => propertyInfo.Name).ToList();

                // Keeps a full copy of the names, because propertyNames loses its first entry
                // below. Item i of columnNames matches reader column i.
                var columnNames = new List<string>(propertyNames);
                var builder = new StringBuilder();
                // The first column gets a different leading fragment from the rest, which carry a
                // separator. For properties A, B and C, the builder gets the first fragment with
                // A, then the separator fragment with B and again with C, in that order.
                if (propertyNames.Count > 0)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55214) + propertyNames[0] + SqlText.QpWA1VkYjW(55220));
                    propertyNames.RemoveAt(0);
                }

                foreach (string propertyName in propertyNames)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55226) + propertyName + SqlText.QpWA1VkYjW(55220));
                }

                using (OleDbCommand oledbCmd = connection.CreateCommand())
                {
                    string sqlstr = SqlText.QpWA1VkYjW(55234) + builder + SqlText.QpWA1VkYjW(55252) + tableName;
                    // string.Format fills the placeholders in the assembled SQL with one more
                    // SqlText value, so any brace in the joined fragments is read as a format
                    // item.
                    oledbCmd.CommandText = string.Format(sqlstr, SqlText.QpWA1VkYjW(9724));

                    using (OleDbDataReader oledbReader = oledbCmd.ExecuteReader())
                    {
                        if (oledbReader != null)
                        {
                            while (oledbReader.Read())
                            {
                                var rowData = new OldNCheckUser();
                                for (int i = 0; i < columnNames.Count; i++)
                                {
                                    // GetProperty always finds the name here, because every name
                                    // in columnNames came from this same type's public properties.
                                    PropertyInfo propertyInfo = rowData.GetType().GetProperty(columnNames[i]);

                                    if (propertyInfo.PropertyType == typeof(string))
                                    {
                                        if (oledbReader.GetValue(i) != DBNull.Value)
                                        {
                                            propertyInfo.SetValue(rowData, Convert.ChangeType(oledbReader.GetString(i), propertyInfo.PropertyType), null);
                                        }
                                    }
                                    else if (propertyInfo.PropertyType == typeof(int))
                                    {
                                        if (oledbReader.GetValue(i) != DBNull.Value)
                                        {
                                            propertyInfo.SetValue(rowData, oledbReader.GetInt32(i), null);
                                        }
                                    }
                                    else if (propertyInfo.PropertyType == typeof(short))
                                    {
                                        if (oledbReader.GetValue(i) != DBNull.Value)
                                        {
                                            propertyInfo.SetValue(rowData, oledbReader.GetInt16(i), null);
                                        }
                                    }
                                    else if (propertyInfo.PropertyType == typeof(byte[]))
                                    {
                                        if (oledbReader.GetValue(i) != DBNull.Value)
                                        {
                                            propertyInfo.SetValue(rowData, ReadBytes(oledbReader, i), null);
                                        }
                                    }
                                    else if (propertyInfo.PropertyType == typeof(bool))
                                    {
                                        if (oledbReader.GetValue(i) != DBNull.Value)
                                        {
                                            propertyInfo.SetValue(rowData, oledbReader.GetBoolean(i), null);
                                        }
                                    }
                                }

                                retValue.Add(rowData);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SqlText.QpWA1VkYjW(55268), ex);
            }

            return retValue;
        }

        /// <summary>
        /// Reads columns 0, 1 and 2 by position. A template column holding DBNull yields a null
        /// byte array through ReadBytes. Any failure is swallowed, and whatever was read before it
        /// is returned.
        /// </summary>
        public static OldNCheckBioTemplate[] GetTemplates(int userId)
        {
            var oldNCheckBioTemplates = new List<OldNCheckBioTemplate>();
            try
            {
                Reconnect();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = SqlText.QpWA1VkYjW(55346);
                    // The parameter is bound before the loop below reuses userId, so overwriting
                    // the variable does not change the query.
                    AddIntegerParameter(command, SqlText.QpWA1VkYjW(55496), userId);

                    using (var dataReader = command.ExecuteReader())
                    {
                        if (dataReader != null)
                        {
                            while (dataReader.Read())
                            {
                                int bizID = dataReader.GetInt32(0);
                                // Each template is built with the user id read from the row, not
                                // the one passed in.
                                userId = dataReader.GetInt32(1);
                                var bioTemplate = ReadBytes(dataReader, 2);
                                var oldNCheckBioTemplate = new OldNCheckBioTemplate(bizID, userId, bioTemplate, null);
                                oldNCheckBioTemplates.Add(oldNCheckBioTemplate);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return oldNCheckBioTemplates.ToArray();
        }

        /// <summary>
        /// The OLE DB provider binds text-command parameters by their position in the collection,
        /// not by name. The order of these Add calls must therefore match the order of the
        /// placeholders in the SQL. The name is only used to look the parameter up again on the
        /// next line.
        /// </summary>
        private static void AddIntegerParameter(OleDbCommand cmdParam, string colName, int value)
        {
            cmdParam.Parameters.Add(colName, OleDbType.Integer);
            cmdParam.Parameters[colName].Value = value;
        }

        /// <summary>
        /// The flag is sent as a character parameter holding one of two SqlText values, not as an
        /// OLE DB Boolean.
        /// </summary>
        private static void AddBooleanParameter(OleDbCommand command, string param, bool flag)
        {
            AddCharParameter(command, param, flag ? SqlText.QpWA1VkYjW(488) : SqlText.QpWA1VkYjW(55514));
        }

        /// <summary>
        /// Returns null for DBNull. Otherwise it calls GetBytes with a null buffer, which returns
        /// the field's total length, here named offset. It then copies chunks until that many bytes
        /// are in the array. For a 10000-byte field, a first copy that returns 10000 sets
        /// readOffset to 10000 and ends the loop. A first copy that returns 4000 makes the next
        /// call start at 4000 and ask for 6000 bytes.
        /// </summary>
        private static byte[] ReadBytes(OleDbDataReader dataReader, int i)
        {
            if (dataReader.IsDBNull(i))
            {
                return null;
            }

            long offset = dataReader.GetBytes(i, 0, null, 0, 0);
            byte[] data = new byte[offset];
            long readOffset = 0;
            while (readOffset < offset)
            {
                readOffset += dataReader.GetBytes(i, readOffset, data, (int)readOffset, (int)(offset - readOffset));
            }

            return data;
        }

        /// <summary>
        /// Reads only the first matching row. An ID of -1 tells the caller that no row matched or
        /// that the query failed before ID was set. Unlike GetUsersData, there is no DBNull check
        /// here, so a null column makes its typed getter throw. The catch then logs, and the
        /// properties not yet set keep their defaults. DateTime properties are filled here too.
        /// </summary>
        public static OldNcheckLog GetUsersFirstLogData(int userId)
        {
            OldNcheckLog retValue = new OldNcheckLog();
            retValue.ID = -1;
            try
            {
                Reconnect();
                var tableName = SqlText.QpWA1VkYjW(55520);
                var oldNCheckUser = new OldNcheckLog();

                var propertyNames = oldNCheckUser.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(propertyInfo => DataBaseManager.TableHasColumn(propertyInfo.Name, tableName)).Select((propertyInfo) => propertyInfo.Name).ToList();

                var columnNames = new List<string>(propertyNames);
                var builder = new StringBuilder();
                if (propertyNames.Count > 0)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55214) + propertyNames[0] + SqlText.QpWA1VkYjW(55220));
                    propertyNames.RemoveAt(0);
                }

                foreach (string propertyName in propertyNames)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55226) + propertyName + SqlText.QpWA1VkYjW(55220));
                }

                using (OleDbCommand oledbCmd = connection.CreateCommand())
                {
                    // No string.Format is applied here, so the SQL text goes to the provider
                    // exactly as it was assembled.
                    var sqlstr = SqlText.QpWA1VkYjW(55234) + builder + SqlText.QpWA1VkYjW(55252) + tableName + SqlText.QpWA1VkYjW(55530);
                    // The single user-id parameter fills the one placeholder that the appended SQL
                    // fragment adds.
                    AddIntegerParameter(oledbCmd, SqlText.QpWA1VkYjW(55496), userId);
                    oledbCmd.CommandText = sqlstr;
                    using (OleDbDataReader oledbReader = oledbCmd.ExecuteReader())
                    {
                        if (oledbReader != null && oledbReader.Read())
                        {
                            for (int i = 0; i < columnNames.Count; i++)
                            {
                                PropertyInfo propertyInfo = retValue.GetType().GetProperty(columnNames[i]);

                                if (propertyInfo.PropertyType == typeof(string))
                                {
                                    propertyInfo.SetValue(retValue, Convert.ChangeType(oledbReader.GetString(i), propertyInfo.PropertyType), null);
                                }
                                else if (propertyInfo.PropertyType == typeof(int))
                                {
                                    propertyInfo.SetValue(retValue, oledbReader.GetInt32(i), null);
                                }
                                else if (propertyInfo.PropertyType == typeof(short))
                                {
                                    propertyInfo.SetValue(retValue, oledbReader.GetInt16(i), null);
                                }
                                else if (propertyInfo.PropertyType == typeof(byte[]))
                                {
                                    propertyInfo.SetValue(retValue, ReadBytes(oledbReader, i), null);
                                }
                                else if (propertyInfo.PropertyType == typeof(bool))
                                {
                                    propertyInfo.SetValue(retValue, oledbReader.GetBoolean(i), null);
                                }
                                else if (propertyInfo.PropertyType == typeof(DateTime))
                                {
                                    propertyInfo.SetValue(retValue, oledbReader.GetDateTime(i), null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SqlText.QpWA1VkYjW(55736), ex);
            }

            return retValue;
        }

        /// <summary>
        /// Returns one OldNcheckLog per row for the user and date range. As in
        /// GetUsersFirstLogData, no DBNull check is made, so a null column throws and the catch
        /// logs it. Rows already added are still returned.
        /// </summary>
        public static List<OldNcheckLog> GetlogDataRange(DateTime startdate, DateTime endDate, int userId)
        {
            var retValue = new List<OldNcheckLog>();
            try
            {
                Reconnect();
                var tableName = SqlText.QpWA1VkYjW(55520);
                var oldNCheckUser = new OldNcheckLog();

                var propertyNames = oldNCheckUser.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(propertyInfo => DataBaseManager.TableHasColumn(propertyInfo.Name, tableName)).Select((propertyInfo) => propertyInfo.Name).ToList();

                var columnNames = new List<string>(propertyNames);
                var builder = new StringBuilder();
                if (propertyNames.Count > 0)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55214) + propertyNames[0] + SqlText.QpWA1VkYjW(55220));
                    propertyNames.RemoveAt(0);
                }

                foreach (string propertyName in propertyNames)
                {
                    builder.Append(SqlText.QpWA1VkYjW(55226) + propertyName + SqlText.QpWA1VkYjW(55220));
                }

                using (OleDbCommand oledbCmd = connection.CreateCommand())
                {
                    var sqlstr = SqlText.QpWA1VkYjW(55234) + builder + SqlText.QpWA1VkYjW(55252) + tableName + SqlText.QpWA1VkYjW(55812);
                    // Positional binding means these four Add calls must stay in this order: user
                    // id, flag, start date, end date. That order must match the placeholders in
                    // the fragment appended to sqlstr. Reordering them silently swaps the values.
                    AddIntegerParameter(oledbCmd, SqlText.QpWA1VkYjW(55496), userId);
                    AddBooleanParameter(oledbCmd, SqlText.QpWA1VkYjW(56038), false);
                    AddDateParameter(oledbCmd, SqlText.QpWA1VkYjW(56062), startdate);
                    AddDateParameter(oledbCmd, SqlText.QpWA1VkYjW(56078), endDate);
                    oledbCmd.CommandText = string.Format(sqlstr, SqlText.QpWA1VkYjW(9724));

                    using (OleDbDataReader oledbReader = oledbCmd.ExecuteReader())
                    {
                        if (oledbReader != null)
                        {
                            while (oledbReader.Read())
                            {
                                var rowData = new OldNcheckLog();
                                for (int i = 0; i < columnNames.Count; i++)
                                {
                                    PropertyInfo propertyInfo = rowData.GetType().GetProperty(columnNames[i]);

                                    if (propertyInfo.PropertyType == typeof(string))
                                    {
                                        propertyInfo.SetValue(rowData, Convert.ChangeType(oledbReader.GetString(i), propertyInfo.PropertyType), null);
                                    }
                                    else if (propertyInfo.PropertyType == typeof(int))
                                    {
                                        propertyInfo.SetValue(rowData, oledbReader.GetInt32(i), null);
                                    }
                                    else if (propertyInfo.PropertyType == typeof(short))
                                    {
                                        propertyInfo.SetValue(rowData, oledbReader.GetInt16(i), null);
                                    }
                                    else if (propertyInfo.PropertyType == typeof(byte[]))
                                    {
                                        propertyInfo.SetValue(rowData, ReadBytes(oledbReader, i), null);
                                    }
                                    else if (propertyInfo.PropertyType == typeof(bool))
                                    {
                                        propertyInfo.SetValue(rowData, oledbReader.GetBoolean(i), null);
                                    }
                                    else if (propertyInfo.PropertyType == typeof(DateTime))
                                    {
                                        propertyInfo.SetValue(rowData, oledbReader.GetDateTime(i), null);
                                    }
                                }

                                retValue.Add(rowData);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SqlText.QpWA1VkYjW(55268), ex);
            }

            return retValue;
        }

        /// <summary>
        /// Falls back to midnight of the current local day when the stored text is missing,
        /// unreadable, or not parseable. DateTime.TryParse returns false on null. A time-only value
        /// such as 06:00 parses to today's date at 06:00.
        /// </summary>
        public static DateTime GetDayBeginTime()
        {
            var retValue = DateTime.Today;
            DateTime parsedValue;
            if (DateTime.TryParse(QueryDayBeginTime(SqlText.QpWA1VkYjW(56090)), out parsedValue))
            {
                retValue = parsedValue;
            }

            return retValue;
        }

        /// <summary>
        /// The value is bound as OleDbType.Date and passed through unchanged, so any time of day in
        /// startdate or endDate takes part in the comparison.
        /// </summary>
        private static void AddDateParameter(OleDbCommand command, string param, DateTime dateTime)
        {
            command.Parameters.Add(param, OleDbType.Date);
            command.Parameters[param].Value = dateTime;
        }

        /// <summary>
        /// Returns the first column of the first row for the given key. It returns null when no row
        /// matches, when that value is DBNull, or on any exception. A non-string column also ends
        /// as null, because GetString throws and the catch swallows it.
        /// </summary>
        private static string QueryDayBeginTime(string param)
        {
            string config = null;
            try
            {
                Reconnect();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = SqlText.QpWA1VkYjW(56118);
                    AddCharParameter(command, SqlText.QpWA1VkYjW(56270), param);

                    using (var dataReader = command.ExecuteReader())
                    {
                        if (dataReader != null && dataReader.Read())
                        {
                            if (!dataReader.IsDBNull(0))
                            {
                                config = dataReader.GetString(0);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return config;
        }

        /// <summary>
        /// Binds the value as OleDbType.Char. The size is left to the provider, since none is set
        /// on the parameter.
        /// </summary>
        private static void AddCharParameter(OleDbCommand cmdParam, string colName, string value)
        {
            cmdParam.Parameters.Add(colName, OleDbType.Char);
            cmdParam.Parameters[colName].Value = value;
        }
    }
}
