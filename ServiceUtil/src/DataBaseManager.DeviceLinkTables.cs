/*
 * Schema migrations for a SQLite database. Each static method takes an open connection and returns
 * true on success, or false after logging the exception. Every method runs in the same order:
 * switch the journal to WAL, run its statements inside one transaction, commit, then switch the
 * journal back to DELETE. The GeoLocation, TaskToDevice and UserToDevice methods only append
 * columns. The three rebuild methods also copy every row into a newly created table with the new
 * layout, keep the old table under a Bkup name, and give the new table the original name.
 */
using Module.Utility.Util;
using System;
using System.Runtime.CompilerServices;
using System.Data.SQLite;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {

        /// <summary>
        /// NoInlining keeps this method as its own frame, so it appears by name in the stack trace
        /// that the catch block logs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateGeoLocationTableAlt(SQLiteConnection con)
        {
            // Expects an open connection. A null or unusable con throws inside this try, so the
            // failure is logged and the method returns false.
            try
            {

                using (SQLiteCommand command = con.CreateCommand())
                {
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Binds the reused command to the open transaction so that every ALTER
                        // below runs inside it.
                        command.Transaction = tran;

                        // SQLite rejects ADD COLUMN when the column already exists. That exception
                        // leaves the using block before Commit, so disposing the transaction rolls
                        // back every column added so far. For example, if StateAbbr already
                        // exists, the five ALTERs before it are undone.
                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN TriggerName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN EventId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN EventTimeStamp TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN EventInprogress TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN StateAbbr TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN StateName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationData ADD COLUMN Units TEXT;";
                        command.ExecuteNonQuery();
                    }

                    // Reached only when all eight ALTERs succeeded, so the table gains either all
                    // eight columns or none.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    // Switching back to DELETE also folds the WAL contents into the main database
                    // file.
                    command.ExecuteNonQuery();
                }

                // True means the transaction was committed and the journal mode was restored.
                return true;
            }
            catch (Exception x)
            {

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - CreateGeoLocationTableAlt Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }


        /// <summary>
        /// NoInlining keeps this method as a separate frame in the logged stack trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateGeoLocationHistoryTableAlt(SQLiteConnection con)
        {
            // Same steps as CreateGeoLocationTableAlt, applied to GeoLocationHistory. It adds six
            // columns: the same set without StateName and Units.
            try
            {

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // Runs outside any transaction, because SQLite refuses to change the journal
                    // mode inside one.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Ties the command to the transaction so that a failure in any of the six
                        // ALTERs can roll back the others.
                        command.Transaction = tran;

                        // Fails if TriggerName already exists. In that case nothing is committed
                        // and the method returns false.
                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN TriggerName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN EventId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN EventTimeStamp TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN EventInprogress TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE GeoLocationHistory ADD COLUMN StateAbbr TEXT;";
                        command.ExecuteNonQuery();
                    }

                    // Commits all six added columns together; an earlier exception skips this call
                    // and the transaction rolls back on dispose.
                    tran.Commit();
                }


                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // The return value tells the caller whether the columns were added; the exception
                // itself is only logged.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - CreateGeoLocationHistoryTableAlt Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }



        /// <summary>
        /// NoInlining keeps this method as its own frame in logged stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveDeviceToEventLog(SQLiteConnection con)
        {
            // Rebuilds DeviceToEventLog with a new column layout. If any step fails, the
            // transaction rolls back and the original table remains untouched under its own name.
            try
            {
                using (SQLiteCommand command = con.CreateCommand())
                {
                    // Set before the transaction starts, since the journal mode cannot change
                    // while one is open.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing comming in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Every statement below, including the CREATE, DROP and RENAME statements,
                        // belongs to this one transaction.
                        command.Transaction = tran;

                        // These two ALTERs fail if the columns are already present. A second run
                        // therefore aborts here, before any table is dropped or renamed.
                        command.CommandText = @"ALTER TABLE DeviceToEventLog ADD COLUMN BarCode TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE DeviceToEventLog ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        // Removes a Tmp table left behind by an earlier attempt, so that the
                        // CREATE below builds the current layout rather than keeping an older one.
                        command.CommandText = @"DROP TABLE IF EXISTS DeviceToEventLogTmp;";
                        command.ExecuteNonQuery();

                        // The new layout has its own AUTOINCREMENT RowID plus BarCode and
                        // CaseActivityId. Copied rows receive fresh RowID values because the
                        // INSERT below does not list RowID.
                        command.CommandText = @"CREATE TABLE IF NOT EXISTS DeviceToEventLogTmp (
                                                RowID integer PRIMARY KEY AUTOINCREMENT,
                                                EventLogRowId  INTEGER,
                                                DeviceId       TEXT,
                                                UserName       TEXT,
                                    			CreatedOnDateTime TEXT ,
												Type2 TEXT,
                                                AreaName STRING,
                                                BarCode STRING,
                                                CaseActivityId STRING);";

                        command.ExecuteNonQuery();

                        //delete earlier version copy, if it exists
                        try
                        {
                            // Bkup must be gone before the old table is renamed to it, because
                            // RENAME fails when the target name already exists. Errors from these
                            // two statements are caught and ignored, and the rebuild continues.
                            command.CommandText = @"DROP TABLE IF EXISTS DeviceToEventLogBkup;";
                            command.ExecuteNonQuery();

                            // The table was created empty just above, so this delete leaves it
                            // unchanged.
                            command.CommandText = @"DELETE FROM DeviceToEventLogTmp;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                        }

                        try
                        {
                            // Copies every row. The six original columns keep their values, and
                            // BarCode and CaseActivityId are set to empty strings rather than read
                            // from the old table. A row with DeviceId 'D1' arrives with BarCode
                            // ''.
                            command.CommandText = @"INSERT INTO DeviceToEventLogTmp (EventLogRowId,DeviceId,UserName,CreatedOnDateTime,Type2,AreaName,BarCode,CaseActivityId)
                                            SELECT EventLogRowId,DeviceId,UserName,CreatedOnDateTime,Type2,AreaName,'','' FROM DeviceToEventLog;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                            // Logs with the "(1)" tag to mark a failure in the copy step. The
                            // rethrow reaches the outer catch, which logs a second entry and
                            // returns false.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveDeviceToEventLog (1) Exception");
                            NLogger.GetLogger(ModuleName.Service).LogException(x);
                            throw;
                        }

                        // The old table must be renamed before Tmp can take its name. Its rows,
                        // including the two columns added above, stay available as
                        // DeviceToEventLogBkup.
                        command.CommandText = @"ALTER TABLE DeviceToEventLog RENAME TO DeviceToEventLogBkup;";
                        command.ExecuteNonQuery();

                        // After this rename, code that uses DeviceToEventLog sees the new table
                        // and its copied rows.
                        command.CommandText = @"ALTER TABLE DeviceToEventLogTmp RENAME TO DeviceToEventLog;";
                        command.ExecuteNonQuery();
                    }
                    // Makes the column additions, the copy and both renames visible together; any
                    // earlier exception leaves the database as it was.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    // Runs only after Commit, because the journal mode cannot be switched inside a
                    // transaction.
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // Any failure, including a rethrow from the copy step, ends here as false. The
                // journal mode then stays WAL.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveDeviceToEventLog Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }


        /// <summary>
        /// NoInlining keeps this method as a separate frame in the logged stack trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveEventLogData(SQLiteConnection con)
        {
            // Rebuilds EventLogData the same way DeviceToEventLog is rebuilt: add columns, copy
            // the rows into a Tmp table, rename the old table to Bkup, and rename Tmp into place.
            try
            {
                using (SQLiteCommand command = con.CreateCommand())
                {
                    // Must run outside the transaction that follows.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing comming in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Binds the command so that all statements share the transaction and roll
                        // back together.
                        command.Transaction = tran;

                        // Acts as a guard: if BarCode or AreaName already exists, this throws and
                        // nothing below runs.
                        command.CommandText = @"ALTER TABLE EventLogData ADD COLUMN BarCode TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE EventLogData ADD COLUMN AreaName TEXT;";
                        command.ExecuteNonQuery();

                        // Clears a Tmp table left over from an interrupted earlier attempt before
                        // the new layout is created.
                        command.CommandText = @"DROP TABLE IF EXISTS EventLogDataTmp;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"CREATE TABLE IF NOT EXISTS EventLogDataTmp (
                                                RowID integer PRIMARY KEY AUTOINCREMENT,
                                                EventLogId INTEGER,
                                                EventName TEXT,
                                                CreatedTimeStamp TEXT,
                                                TimeStamp TEXT,
                                                EventDataType INTEGER,
                                                EventDataValue STRING,
                                                DataType123 STRING,
                                                BarCode STRING,
                                                AreaName STRING )";

                        command.ExecuteNonQuery();

                        // Unlike the other rebuilds, a failure of this delete is not caught here
                        // and aborts the whole migration.
                        command.CommandText = @"DELETE FROM EventLogDataTmp;";
                        command.ExecuteNonQuery();

                        //delete earlier version copy, if it exists
                        try
                        {
                            // Bkup must not exist when EventLogData is renamed to it. A failing
                            // drop is caught and ignored.
                            command.CommandText = @"DROP TABLE IF EXISTS EventLogDataBkup;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                        }

                        try
                        {
                            // Seven columns are copied unchanged, and BarCode and AreaName start
                            // as empty strings for every existing row. RowID is not listed, so the
                            // new table assigns its own values.
                            command.CommandText = @"INSERT INTO EventLogDataTmp (EventLogId, EventName, CreatedTimeStamp, TimeStamp, EventDataType ,EventDataValue, DataType123, BarCode, AreaName)
                                            SELECT  EventLogId, EventName, CreatedTimeStamp, TimeStamp, EventDataType ,EventDataValue, DataType123, '', '' FROM EventLogData;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                            // Logs the copy failure and rethrows, so the rename steps never run
                            // and the transaction is rolled back when it is disposed.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveEventLogData (1) Exception");
                            NLogger.GetLogger(ModuleName.Service).LogException(x);
                            throw;
                        }

                        // Frees the name EventLogData, so the next statement can rename Tmp to it.
                        // The previous rows remain readable in EventLogDataBkup.
                        command.CommandText = @"ALTER TABLE EventLogData RENAME TO EventLogDataBkup;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE EventLogDataTmp RENAME TO EventLogData;";
                        command.ExecuteNonQuery();
                    }
                    // Commits the column additions, the data copy and both renames as one unit.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    // Runs after Commit, because the journal mode cannot change inside a
                    // transaction.
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // Any uncaught failure in the steps above is reported here, and the caller
                // receives false.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveEventLogData Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }


        /// <summary>
        /// NoInlining keeps this method as its own frame in logged stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveEventToDevice(SQLiteConnection con)
        {
            // Rebuilds EventToDevice with the Tmp, copy and rename sequence used for
            // DeviceToEventLog.
            try
            {
                using (SQLiteCommand command = con.CreateCommand())
                {
                    // The journal mode is set outside any transaction, as SQLite requires.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing comming in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Every statement runs in this transaction, so a failure anywhere leaves
                        // EventToDevice unchanged.
                        command.Transaction = tran;

                        // Throws if BarCode or CaseActivityId already exists, which stops a
                        // repeated migration before any table is dropped.
                        command.CommandText = @"ALTER TABLE EventToDevice ADD COLUMN BarCode TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE EventToDevice ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        // Removes any leftover Tmp table, so the CREATE below produces exactly
                        // this layout.
                        command.CommandText = @"DROP TABLE IF EXISTS EventToDeviceTmp;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"CREATE TABLE IF NOT EXISTS EventToDeviceTmp (
                                                RowID integer PRIMARY KEY AUTOINCREMENT,
                                                DeviceId       TEXT,
                                                CreatedOnTimeStamp      TEXT,
                                                EventId        TEXT,
                                                EventName      TEXT,
                                                Type2          TEXT,
                                                AreaName       STRING,
                                                BarCode        STRING,
                                                CaseActivityId STRING)";

                        command.ExecuteNonQuery();

                        //delete earlier version copy, if it exists
                        try
                        {
                            // The old table is renamed to EventToDeviceBkup further down, and that
                            // rename fails if the name is taken. Errors from this drop and from
                            // the delete are ignored.
                            command.CommandText = @"DROP TABLE IF EXISTS EventToDeviceBkup;";
                            command.ExecuteNonQuery();

                            command.CommandText = @"DELETE FROM EventToDeviceTmp;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                        }

                        try
                        {
                            // The SELECT supplies eight values, but only DeviceId,
                            // CreatedOnTimeStamp, EventId, EventName and Type2 come from the old
                            // rows. AreaName, BarCode and CaseActivityId are filled with '', so an
                            // old row with AreaName 'A' arrives with AreaName ''.
                            command.CommandText = @"INSERT INTO EventToDeviceTmp (DeviceId, CreatedOnTimeStamp, EventId, EventName, Type2, AreaName, BarCode, CaseActivityId)
                                            SELECT  DeviceId, CreatedOnTimeStamp, EventId, EventName,  Type2, '', '', '' FROM EventToDevice;";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception x)
                        {

                            // Logs the copy failure and rethrows. The outer catch then logs again
                            // and returns false, and both renames are skipped.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveEventToDevice (1) Exception");
                            NLogger.GetLogger(ModuleName.Service).LogException(x);
                            throw;
                        }

                        // The old table moves aside first, so that its name is free for Tmp.
                        command.CommandText = @"ALTER TABLE EventToDevice RENAME TO EventToDeviceBkup;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE EventToDeviceTmp RENAME TO EventToDevice;";
                        command.ExecuteNonQuery();
                    }
                    // Commits the whole rebuild together; without reaching this line, disposing
                    // the transaction rolls everything back.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    // Runs only after the commit, because the journal mode cannot be changed while
                    // a transaction is open.
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // The caller receives false, and the journal mode is left as WAL.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveEventToDevice Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }


        /// <summary>
        /// NoInlining keeps this method as a separate frame in the logged stack trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveTaskToDevice(SQLiteConnection con)
        {
            // Adds seven columns to TaskToDevice inside one transaction, with no table rebuild.
            try
            {

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // Must precede BeginTransaction, because SQLite will not switch the journal
                    // mode inside a transaction.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Binds each ALTER to the transaction so that a failure undoes the ones
                        // already run.
                        command.Transaction = tran;

                        // If any of the seven columns already exists, its ALTER throws, the
                        // earlier ones roll back, and the method returns false.
                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN TriggerName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN AreaName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN BarCode TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN MovePowerEnabled TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN MovePowerEvent TEXT;";
                        command.ExecuteNonQuery();

                        // The DEFAULT fills this column with 0.0 for rows that already exist and
                        // for inserts that omit it. The six TEXT columns above start as NULL.
                        command.CommandText = @"ALTER TABLE TaskToDevice ADD COLUMN SplToTrackingTime REAL DEFAULT 0.0;";
                        command.ExecuteNonQuery();
                    }

                    // Reached only when all seven ALTERs succeeded.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // Exceptions from this method are logged under the message text written here and
                // then reported to the caller as false.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - CreateGeoLocationHistoryTableAlt Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }


        /// <summary>
        /// NoInlining keeps this method as its own frame in logged stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImproveUserToDevice(SQLiteConnection con)
        {
            // Adds seven columns to UserToDevice, following the same steps as ImproveTaskToDevice.
            try
            {

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // Runs outside the transaction, because the journal mode cannot change inside
                    // one.
                    command.CommandText = @"PRAGMA journal_mode = WAL;";
                    command.ExecuteNonQuery();
                }

                // Wrap everything in a transaction... this will allow much faster performance that with each 
                //  sql executing in its own transacion
                using (SQLiteTransaction tran = con.BeginTransaction())
                {
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // Ties the ALTERs to the transaction so that they succeed or roll back
                        // together.
                        command.Transaction = tran;

                        // Throws when TriggerName already exists. That makes a repeated call
                        // return false without changing the table.
                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN TriggerName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN AreaName TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN BarCode TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN CaseActivityId TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN MovePowerEnabled TEXT;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN MovePowerEvent TEXT;";
                        command.ExecuteNonQuery();

                        // Existing rows read 0.0 here because of the DEFAULT clause; the other new
                        // columns read NULL.
                        command.CommandText = @"ALTER TABLE UserToDevice ADD COLUMN UserToTrackingTime REAL DEFAULT 0.0;";
                        command.ExecuteNonQuery();
                    }

                    // Commits all seven columns at once.
                    tran.Commit();
                }

                using (SQLiteCommand command = con.CreateCommand())
                {
                    // When we are done.. clear out the journal logs
                    command.CommandText = @"PRAGMA journal_mode = DELETE";
                    // Runs after the commit, because SQLite forbids changing the journal mode
                    // inside a transaction.
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception x)
            {

                // The caller only sees false; the exception details go to the service log.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("**********DataBaseManager - ImproveUserToDevice Exception");
                NLogger.GetLogger(ModuleName.Service).LogException(x);
            }

            return false;
        }
    }
}
