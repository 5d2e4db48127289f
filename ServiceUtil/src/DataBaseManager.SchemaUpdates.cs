/*
 * Applies one-off schema changes to an open SQLite database through the connection each method
 * receives. The changes drop and add columns, create shift and user-group tables, and rebuild the
 * EventLog and Device tables. The small changes are single ALTER statements whose errors are
 * logged and ignored, so running them against an already changed database still returns true. Each
 * rebuild switches the journal to WAL, then in one transaction creates a new table, copies the old
 * rows, drops the old table and renames the new one into its place, then sets the journal back to
 * delete mode. Each Alt method repeats its counterpart with a different key or error handling, and
 * no method opens or closes the connection or checks which changes are already present.
 */
using Module.Utility.Util;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Drops the editVersion column from Device. Any error, such as the column being absent, is
        /// logged to the Service logger and swallowed, and the method returns true in every case,
        /// so the result cannot tell a caller whether the column was dropped. The suppression
        /// attributes silence analyzer rules about SQL text and disposal, and NoInlining keeps the
        /// method from being inlined into its caller.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplyBaseSchema(SQLiteConnection con)
        {
            try
            {
                // The command is disposed at the end of the block, while the connection stays open
                // and remains the caller's to close.
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"alter table Device DROP COLUMN editVersion";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return true;
        }
        /// <summary>
        /// Adds padding to Zone and PolicyZone, and adds UID_KID to Pesent_PersonPolicy, Request
        /// and PolicyZone. Each ALTER has its own try block, so a failure in one, such as SQLite
        /// rejecting a duplicate column name on a second run, is logged and the next statement
        /// still runs. The method returns true even if all five statements fail.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplySchemaUpdates(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    // SQLite only allows a NOT NULL column to be added when it has a non-null
                    // default, and every existing Zone row takes padding 10 from it.
                    command.CommandText =
@"
ALTER TABLE [main].Zone ADD COLUMN padding INT NOT NULL DEFAULT 10
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            // PolicyZone gets padding here and UID_KID further down, and the two additions are
            // independent, so either one can succeed without the other.
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"
ALTER TABLE [main].PolicyZone ADD COLUMN padding INT NOT NULL DEFAULT 10
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            try
            {
                using (var command = con.CreateCommand())
                {
                    // Existing rows receive an empty string for UID_KID, which is the non-null
                    // default the NOT NULL constraint needs.
                    command.CommandText =
@"
ALTER TABLE [main].Pesent_PersonPolicy ADD COLUMN [UID_KID] TEXT NOT NULL DEFAULT ''
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"
ALTER TABLE [main].Request ADD COLUMN [UID_KID] TEXT NOT NULL DEFAULT ''
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"
ALTER TABLE [main].PolicyZone ADD COLUMN [UID_KID] TEXT NOT NULL DEFAULT ''
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("DropEditVersionOnDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return true;
        }
        /// <summary>
        /// Adds the DisablePassword text column to Person and gives existing rows an empty string.
        /// Errors are logged and ignored and the result is always true, so a repeated call ends
        /// with a logged error instead of an exception.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool AppendDisablePassword(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"ALTER TABLE [main].Person ADD COLUMN [DisablePassword] TEXT NOT NULL DEFAULT ''
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("AppendPadingOnZone");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return true;
        }
        /// <summary>
        /// Adds useMirror to Peripheral as an integer with default 0, so every existing peripheral
        /// reads 0 after the change. It uses the same log-and-continue handling and always-true
        /// result as the other single-column additions.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool AppendMirrorPropertyForPeripheral(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"ALTER TABLE [main].Peripheral ADD COLUMN [useMirror] INTEGER NOT NULL DEFAULT 0
";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("AppendMirrorPropertyForPeripheral");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return true;
        }
        /// <summary>
        /// Adds UID_KID to Task and creates seven tables: UserGroup, UserGroupMembership,
        /// MCurrentShift, MNextShift, ShiftSchedule, ShiftModel and ShiftModelSequence. All
        /// statements share one try block and run with no transaction, so the first failure stops
        /// the rest. If Task already has UID_KID, none of the tables is created. If UserGroup
        /// already exists, the Task column stays added and the later tables are skipped. Returns
        /// true only when every statement succeeds, and false otherwise.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ImproveTaskToUserGroup(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"ALTER TABLE [main].Task ADD COLUMN [UID_KID] TEXT NOT NULL DEFAULT ''";
                    command.ExecuteNonQuery();
                    // One command object is reused, and only CommandText changes between
                    // executions.
                    command.CommandText =
    @"
CREATE TABLE [UserGroup](
  [UID_UserGroup] TEXT PRIMARY KEY NOT NULL, 
  [Name] TEXT NOT NULL DEFAULT '',
  [Description] TEXT NOT NULL DEFAULT '', 
  [timestamp] INTEGER NOT NULL DEFAULT 0, 
[deleted] INTEGER NOT NULL DEFAULT 0
);
  ";
                    command.ExecuteNonQuery();

                    // The composite primary key lets a person appear once per group, so SQLite
                    // rejects a second insert of the same UID_UserGroup and UID_Person pair.
                    command.CommandText =
@"
CREATE TABLE [UserGroupMembership](
  [UID_UserGroup] TEXT NOT NULL DEFAULT '', 
  [UID_Person] TEXT NOT NULL DEFAULT '', 
  [timestamp] INTEGER NOT NULL DEFAULT 0, 
  [deleted] INTEGER NOT NULL DEFAULT 0, 
  PRIMARY KEY ([UID_UserGroup],[UID_Person])
);
";

                    command.ExecuteNonQuery();
                    // MCurrentShift and MNextShift share one layout keyed by UID_KID, so each
                    // UID_KID holds at most one row in each table.
                    command.CommandText =
@"
CREATE TABLE [MCurrentShift](
  [UID_KID] TEXT PRIMARY KEY  NOT NULL, 
timestamp INTEGER NOT NULL, 
  [Shift] INTEGER NOT NULL, 
  [UID_ShiftModel] TEXT NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000'
);
";
                    command.ExecuteNonQuery();
                    command.CommandText =
@"
CREATE TABLE [MNextShift](
  [UID_KID] TEXT PRIMARY KEY  NOT NULL, 
timestamp INTEGER NOT NULL, 
  [Shift] INTEGER NOT NULL, 
  [UID_ShiftModel] TEXT NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000'
);
";
                    command.ExecuteNonQuery();

                    // StartDate and NumberOfDays are NOT NULL with no default, so inserts into
                    // ShiftSchedule must supply both.
                    command.CommandText =
@"
CREATE TABLE [ShiftSchedule](
  [UID_ShiftSchedule] TEXT PRIMARY KEY NOT NULL, 
  [StartDate] INTEGER NOT NULL, 
[NumberOfDays] INTEGER NOT NULL,
UID_KID TEXT NOT NULL DEFAULT '',
  [UID_ShiftModel] TEXT NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000'
);
";
                    command.ExecuteNonQuery();


                    command.CommandText =
@"
CREATE TABLE [ShiftModel](
  [UID_ShiftModel] TEXT PRIMARY KEY NOT NULL, 
timestamp INTEGER NOT NULL, 
  [deleted] INTEGER NOT NULL, 
  [IsSchedule] INTEGER NOT NULL
);
";
                    command.ExecuteNonQuery();

                    // EditVersion is the only nullable column among the tables this method
                    // creates.
                    command.CommandText =
@"
CREATE TABLE [ShiftModelSequence](
  [UID_ShiftModelSequence] TEXT PRIMARY KEY NOT NULL, 
  [UID_ShiftModel] TEXT NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000', 
  [Shift] INTEGER NOT NULL, 
  [EditVersion] TEXT
);

";
                    command.ExecuteNonQuery();
                }
                // Reached only after every statement above has run without an exception.
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveTaskToUserGroup");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
        /// <summary>
        /// Rebuilds EventLog with a primary key on eventLogId and the column list below. The steps
        /// run in order: create EventLog2, copy the rows, drop EventLog, create the indexes, then
        /// rename EventLog2 to EventLog, all in one transaction. An exception at any unguarded step
        /// leaves the original EventLog in place, because the transaction is disposed without a
        /// commit. Index failures are caught and do not stop the rebuild. Returns true after the
        /// commit and journal reset, and false when an exception reaches the outer catch.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ImproveEventLog(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='wal'
"
                    ;
                    command.ExecuteNonQuery();
                }

                using (var trans = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        // Binding the command to trans makes every statement below commit or roll
                        // back together.
                        command.Transaction = trans;

                        // SQLite accepts bracketed type names such as [nvarchar](256), derives a
                        // type affinity from them and does not enforce the length. The key names
                        // EventLogID, and because SQLite matches column names case-insensitively
                        // it refers to eventLogId. A duplicate eventLogId in the old table
                        // therefore makes the copy fail and aborts the whole rebuild.
                        command.CommandText =
                        @"
  CREATE TABLE [main].[EventLog2](
  [eventLogId] [uniqueidentifier] NOT NULL,
  [ogType] [int] NOT NULL,
  [ogTable] [nvarchar](256) NOT NULL,
  [ogTimeStamp] [datetime] NOT NULL,
  [ogTimeZone] [nvarchar](8) NOT NULL,
  [ogDataKey] [nvarchar](256) NOT NULL DEFAULT '',
  [ogOldData] [nvarchar](4000) NULL,
  [ogNewData] [nvarchar](4000) NULL,
  [ogChangedData] [nvarchar](4000) NULL,
  [ogErrorData] [nvarchar](4000) NULL,
  [ogStatus] [int] NOT NULL DEFAULT 0,
  [ogUserType] [int] NOT NULL DEFAULT 0,
  [ogUID] [nvarchar](40) NULL,
  [ogDisplayedActor] [nvarchar](256) NULL,
  [ogAdditionalInfo] [nvarchar](256) NULL,
  [ogErrDescription] [nvarchar](512) NULL,
  [ogProcess] [nvarchar](256) NULL,
  [ogInformation] [nvarchar](256) NULL,
  [ogClient] [nvarchar](60) NULL,
  [ogMachine] [nvarchar](256) NULL,
  [oguser] [nvarchar](256) NULL,
  [ogCluster] [nvarchar](15) NULL,
  [ogSNCUID] [nvarchar](40) NULL,
  [ogSNCRaw] [nvarchar](1000) NULL,
  [ogSNCData] [nvarchar](1000) NULL,
  [displayMessage] [nvarchar](512) NULL,
  [assembly] [nvarchar](256) NULL,
  [class] [nvarchar](256) NULL,
  [method] [nvarchar](256) NULL,
  [UID_KID] TEXT NOT NULL DEFAULT '',
  [NELoginUID_KID] TEXT NOT NULL DEFAULT '',
  [datatype] [tinyint] NOT NULL DEFAULT 0,
  [iLogId] [int] NULL,
  CONSTRAINT [PK__EventLog3213E83F5663183C] PRIMARY KEY ([EventLogID] ASC))
;";
                        command.ExecuteNonQuery();

                        // The column lists pair up by position, and displayMessage is filled with
                        // null for every copied row, so old displayMessage values are not carried
                        // across. The old table must have every other listed column, including
                        // UID_KID, NELoginUID_KID, datatype and iLogId, or the statement throws
                        // and nothing is changed.
                        command.CommandText =
                        @"
  INSERT INTO [main].[EventLog2](
  [eventLogId],
  [ogType],
  [ogTable],
  [ogTimeStamp],
  [ogTimeZone],
  [ogDataKey],
  [ogOldData],
  [ogNewData],
  [ogChangedData],
  [ogErrorData],
  [ogStatus],
  [ogUserType],
  [ogUID],
  [ogDisplayedActor],
  [ogAdditionalInfo],
  [ogErrDescription],
  [ogProcess],
  [ogInformation],
  [ogClient],
  [ogMachine],
  [oguser],
  [ogCluster],
  [ogSNCUID],
  [ogSNCRaw],
  [ogSNCData],
  [displayMessage],
  [assembly],
  [class],
  [method],
  [UID_KID],
  [NELoginUID_KID],
  [datatype],
  [iLogId])
  SELECT
  [eventLogId],
  [ogType],
  [ogTable],
  [ogTimeStamp],
  [ogTimeZone],
  [ogDataKey],
  [ogOldData],
  [ogNewData],
  [ogChangedData],
  [ogErrorData],
  [ogStatus],
  [ogUserType],
  [ogUID],
  [ogDisplayedActor],
  [ogAdditionalInfo],
  [ogErrDescription],
  [ogProcess],
  [ogInformation],
  [ogClient],
  [ogMachine],
  [oguser],
  [ogCluster],
  [ogSNCUID],
  [ogSNCRaw],
  [ogSNCData],
  null,
  [assembly],
  [class],
  [method],
  [UID_KID],
  [NELoginUID_KID],
  [datatype],
  [ilogId]
  FROM [EventLog];
  ";
                        command.ExecuteNonQuery();

                        // The old table is dropped inside the transaction so the later rename can
                        // take the name EventLog, and if anything after this throws, the drop is
                        // undone with the rest.
                        command.CommandText =
                        @"
  Drop Table EventLog;
  ";
                        command.ExecuteNonQuery();
                        // The two index pairs are guarded separately. A failure in this pair is
                        // swallowed without logging, a failure on tem13 means tem20 is never
                        // attempted, and the rebuild continues without those indexes.
                        try
                        {

                            command.CommandText =
                            @"
      CREATE INDEX [main].tem13 ON [EventLog2] (
   ogTimeStamp ASC
  );
  ";
                            command.ExecuteNonQuery();
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem20 ON [EventLog2] (
   [ogType]  ASC,
  [ogTimeStamp]  ASC
  );
  ";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception) { }
                        // A failure in this pair is logged, and the rebuild still goes on to the
                        // rename and the commit.
                        try
                        {
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem12 ON [EventLog2] (
   iLogId ASC
  );
  ";
                            command.ExecuteNonQuery();
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem19 ON [EventLog2] (
 [ogUID] ASC,
  [ogTimeStamp]  ASC,
  [ogTable]  ASC,
  [ogType] ASC
  );
  ";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveEventLog CREATE INDEX [main].tem12");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }

                        // Indexes created on EventLog2 stay attached to the table under its new
                        // name.
                        command.CommandText =
                        @"
ALTER TABLE [main].EventLog2 RENAME TO [EventLog];
      ";
                        command.ExecuteNonQuery();
                    }
                    // The commit makes the create, copy, drop and rename durable together.
                    trans.Commit();
                }
                // Runs after the commit and outside any transaction, returning the database to
                // rollback-journal mode.
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='delete' 
"
                    ;
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveEventLog");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
        /// <summary>
        /// Performs the same rebuild as ImproveEventLog with two differences. EventLog2 gets no
        /// primary key, so rows with a repeated eventLogId are all copied instead of aborting the
        /// rebuild. A failure creating tem12 or tem19 rolls the transaction back and returns false,
        /// which leaves EventLog as it was. A failure on tem13 or tem20 is logged and the rebuild
        /// continues.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ImproveEventLogAlt(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='wal'
"
                    ;
                    command.ExecuteNonQuery();
                }

                using (var trans = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = trans;

                        // Defaults written as (0) are evaluated by SQLite the same as 0.
                        command.CommandText =
                        @"
CREATE TABLE [main].[EventLog2] (
  [eventLogId] [uniqueidentifier] NOT NULL,
  [ogType] [int] NOT NULL,
  [ogTable] [nvarchar](256) NOT NULL,
  [ogTimeStamp] [datetime] NOT NULL,
  [ogTimeZone] [nvarchar](8) NOT NULL,
  [ogDataKey] [nvarchar](256) NOT NULL DEFAULT '',
  [ogOldData] [nvarchar](4000) NULL,
  [ogNewData] [nvarchar](4000) NULL,
  [ogChangedData] [nvarchar](4000) NULL,
  [ogErrorData] [nvarchar](4000) NULL,
  [ogStatus] [int] NOT NULL DEFAULT (0),
  [ogUserType] [int] NOT NULL DEFAULT (0),
  [ogUID] [nvarchar](40) NULL,
  [ogDisplayedActor] [nvarchar](256) NULL,
  [ogAdditionalInfo] [nvarchar](256) NULL,
  [ogErrDescription] [nvarchar](512) NULL,
  [ogProcess] [nvarchar](256) NULL,
  [ogInformation] [nvarchar](256) NULL,
  [ogClient] [nvarchar](60) NULL,
  [ogMachine] [nvarchar](256) NULL,
  [oguser] [nvarchar](256) NULL,
  [ogCluster] [nvarchar](15) NULL,
  [ogSNCUID] [nvarchar](40) NULL,
  [ogSNCRaw] [nvarchar](1000) NULL,
  [ogSNCData] [nvarchar](1000) NULL,
  [displayMessage] [nvarchar](512) NULL,
  [assembly] [nvarchar](256) NULL,
  [class] [nvarchar](256) NULL,
  [method] [nvarchar](256) NULL,
  [UID_KID] TEXT NOT NULL DEFAULT '',
  [NELoginUID_KID] TEXT NOT NULL DEFAULT '',
  [datatype] [tinyint] NOT NULL DEFAULT (0),
  [iLogId] [int] NULL
);";
                        command.ExecuteNonQuery();

                        // As in ImproveEventLog, null goes into displayMessage for every copied
                        // row, and the old table must have all the other listed columns.
                        command.CommandText =
                        @"  INSERT INTO [main].[EventLog2](
  [eventLogId],
  [ogType],
  [ogTable],
  [ogTimeStamp],
  [ogTimeZone],
  [ogDataKey],
  [ogOldData],
  [ogNewData],
  [ogChangedData],
  [ogErrorData],
  [ogStatus],
  [ogUserType],
  [ogUID],
  [ogDisplayedActor],
  [ogAdditionalInfo],
  [ogErrDescription],
  [ogProcess],
  [ogInformation],
  [ogClient],
  [ogMachine],
  [oguser],
  [ogCluster],
  [ogSNCUID],
  [ogSNCRaw],
  [ogSNCData],
  [displayMessage],
  [assembly],
  [class],
  [method],
  [UID_KID],
  [NELoginUID_KID],
  [datatype],
  [iLogId])
  SELECT
  [eventLogId],
  [ogType],
  [ogTable],
  [ogTimeStamp],
  [ogTimeZone],
  [ogDataKey],
  [ogOldData],
  [ogNewData],
  [ogChangedData],
  [ogErrorData],
  [ogStatus],
  [ogUserType],
  [ogUID],
  [ogDisplayedActor],
  [ogAdditionalInfo],
  [ogErrDescription],
  [ogProcess],
  [ogInformation],
  [ogClient],
  [ogMachine],
  [oguser],
  [ogCluster],
  [ogSNCUID],
  [ogSNCRaw],
  [ogSNCData],
  null,
  [assembly],
  [class],
  [method],
  [UID_KID],
  [NELoginUID_KID],
  [datatype],
  [iLogId]
  FROM [EventLog];
  ";
                        command.ExecuteNonQuery();

                        command.CommandText =
                        @"
  Drop Table EventLog;
  ";
                        command.ExecuteNonQuery();
                        // Unlike the unlogged catch in ImproveEventLog, a failure on tem13 or
                        // tem20 here is logged before the rebuild continues.
                        try
                        {

                            command.CommandText =
                            @"
      CREATE INDEX [main].tem13 ON [EventLog2] (
   ogTimeStamp ASC
  );
  ";
                            command.ExecuteNonQuery();
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem20 ON [EventLog2] (
   [ogType]  ASC,
  [ogTimeStamp]  ASC
  );
  ";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveEventLog CREATE INDEX [main].tem13");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                        }
                        try
                        {
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem12 ON [EventLog2] (
   iLogId ASC
  )
  ;
  ";
                            command.ExecuteNonQuery();
                            command.CommandText =
                            @"
      CREATE INDEX [main].tem19 ON [EventLog2] (
 [ogUID] ASC,
  [ogTimeStamp]  ASC,
  [ogTable]  ASC,
  [ogType] ASC
  );
  ";
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveEventLog CREATE INDEX [main].tem12");
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                            // The rollback undoes the create, copy and drop, so the original
                            // EventLog and its rows remain. The method then returns at once
                            // without reaching the rename or the commit, and the using block still
                            // disposes trans.
                            trans.Rollback();
                            return false;
                        }

                        command.CommandText =
                        @"
ALTER TABLE [main].EventLog2 RENAME TO [EventLog];
      ";
                        command.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='delete' 
"
                    ;
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveEventLog");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
        /// <summary>
        /// Rebuilds Device with the columns below, adding isReady and keying the table on
        /// UID_ReaderDevice with ON CONFLICT REPLACE. It follows the same WAL, transaction, copy,
        /// drop, rename and journal-reset sequence as the EventLog rebuild, without creating
        /// indexes. A failure discards the uncommitted transaction when it is disposed, is logged,
        /// and returns false, while success returns true.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ImproveDevice(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='wal'
"
                    ;
                    command.ExecuteNonQuery();
                }

                using (var trans = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = trans;
                        // Because of ON CONFLICT REPLACE, a duplicate key deletes the earlier row.
                        // If the old Device table holds two rows with the same UID_ReaderDevice,
                        // only the one copied last survives. AutoAlias is NOT NULL with no
                        // default, so an old row with a NULL AutoAlias makes the copy fail and
                        // aborts the rebuild.
                        command.CommandText =
                        @"
                        CREATE TABLE [main].Device2(
  [UID_ReaderDevice] [nvarchar](40) NOT NULL,
  [ReaderName] [nvarchar](256) NULL,
  [Code] [nvarchar](12) NULL,
  [Designation] [nvarchar](512) NULL,
  [DataProvider] [nvarchar](34) NULL,
  [DLLName] [nvarchar](64) NULL,
  [ConnectionString] [nvarchar](1024) NULL,
  [ProgramID] [nvarchar](256) NULL,
  [DiscoveryTimeOut] [int] NULL DEFAULT ((0)),
  [IPAddress] [nvarchar](32) NULL,
  [Category] [nvarchar](3) NULL,
  [Type] [nvarchar](1) NULL,
  [AutoAlias] [int] NOT NULL,
  [CreationAlias] [nvarchar](256) NULL,
  [Branch] [nvarchar](40) NULL,
  [isReady] [int] NOT NULL DEFAULT 0,
  PRIMARY KEY ([UID_ReaderDevice] ASC) ON CONFLICT REPLACE);

  ";
                        command.ExecuteNonQuery();
                        // isReady is left out of the column list, so every copied device gets
                        // isReady 0, and any old Device column not named here is not carried over.
                        command.CommandText =
                        @"
                        INSERT INTO [main].Device2(
  [UID_ReaderDevice],
  [ReaderName],
  [Code],
  [Designation],
  [DataProvider],
  [DLLName],
  [ConnectionString],
  [ProgramID],
  [DiscoveryTimeOut],
  [IPAddress],
  [Category],
  [Type],
  [AutoAlias],
  [CreationAlias],
  [Branch]
  )
                        SELECT  
  [UID_ReaderDevice],
  [ReaderName],
  [Code],
  [Designation],
  [DataProvider],
  [DLLName],
  [ConnectionString],
  [ProgramID],
  [DiscoveryTimeOut],
  [IPAddress],
  [Category],
  [Type],
  [AutoAlias],
  [CreationAlias],
  [Branch]
from main.Device
  ";
                        command.ExecuteNonQuery();
                        // The old table is dropped before the rename so the name Device is free,
                        // and a rollback restores it if a later step throws.
                        command.CommandText =
                        @"
DROP TABLE main.Device
  ";
                        command.ExecuteNonQuery();
                        command.CommandText =
                        @"
ALTER TABLE [main].Device2 RENAME TO Device
  ";
                        command.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='delete' 
"
                    ;
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveNEDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
        /// <summary>
        /// Works like ImproveDevice, except that Device2 has no primary key. Every row with a
        /// repeated UID_ReaderDevice is copied, and later inserts with a repeated key are accepted
        /// instead of replacing the earlier row. Failure handling and the logged message are the
        /// same.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:SQL쿼리에 대한 보안 검토", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:'SqlParameter' 개체를 두 번 이상 처분할 수 없는지 확인", Justification = "<보류 중>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Data.Database", "IDB1003:SQL statement concatenated with non-literal values", Justification = "<보류 중>")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ImproveDeviceAlt(SQLiteConnection con)
        {
            try
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='wal'
"
                    ;
                    command.ExecuteNonQuery();
                }

                using (var trans = con.BeginTransaction())
                {
                    using (var command = con.CreateCommand())
                    {
                        command.Transaction = trans;
                        // With no key constraint, nothing in this table stops repeated
                        // UID_ReaderDevice values, and isReady again defaults to 0 for copied
                        // rows.
                        command.CommandText =
                        @"
                        CREATE TABLE [main].Device2(
  [UID_ReaderDevice] [nvarchar](40) NOT NULL,
  [ReaderName] [nvarchar](256) NULL,
  [Code] [nvarchar](12) NULL,
  [Designation] [nvarchar](512) NULL,
  [DataProvider] [nvarchar](34) NULL,
  [DLLName] [nvarchar](64) NULL,
  [ConnectionString] [nvarchar](1024) NULL,
  [ProgramID] [nvarchar](256) NULL,
  [DiscoveryTimeOut] [int] NULL DEFAULT ((0)),
  [IPAddress] [nvarchar](32) NULL,
  [Category] [nvarchar](3) NULL,
  [Type] [nvarchar](1) NULL,
  [AutoAlias] [int] NOT NULL,
  [CreationAlias] [nvarchar](256) NULL,
  [Branch] [nvarchar](40) NULL,
  [isReady] [int] NOT NULL DEFAULT 0) ;
   ";
                        command.ExecuteNonQuery();
                        command.CommandText =
                        @"
                        INSERT INTO [main].Device2(
  [UID_ReaderDevice],
  [ReaderName],
  [Code],
  [Designation],
  [DataProvider],
  [DLLName],
  [ConnectionString],
  [ProgramID],
  [DiscoveryTimeOut],
  [IPAddress],
  [Category],
  [Type],
  [AutoAlias],
  [CreationAlias],
  [Branch]
  )
                        SELECT  
  [UID_ReaderDevice],
  [ReaderName],
  [Code],
  [Designation],
  [DataProvider],
  [DLLName],
  [ConnectionString],
  [ProgramID],
  [DiscoveryTimeOut],
  [IPAddress],
  [Category],
  [Type],
  [AutoAlias],
  [CreationAlias],
  [Branch]
from main.Device
  ";
                        command.ExecuteNonQuery();
                        command.CommandText =
                        @"
DROP TABLE main.Device
  ";
                        command.ExecuteNonQuery();
                        command.CommandText =
                        @"
ALTER TABLE [main].Device2 RENAME TO Device
  ";
                        command.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                using (var command = con.CreateCommand())
                {
                    command.CommandText =
@"PRAGMA journal_mode='delete' 
"
                    ;
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("ImproveNEDevice");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
    }
}
