using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using Module.Utility.Util;

namespace ServiceUtil
{
    /// <summary>
    /// Three upgrade steps of UpgradeToDBVersion: they create what ApplyViewScript reads, the
    /// Schedule and ScheduleMember tables RebuildSchedules writes to, and the ScheduleMemberTemp
    /// rows ApplyScriptsInTransaction prepares with cleared ids.
    /// </summary>
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Returns false only when making the command or creating ProgramUpdateLog throws. A failed
        /// column add is logged and passed over, so both parts can run again on a database that
        /// already has them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool UpdateReportSchema(SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    try
                    {
                        // SQLite has no IF NOT EXISTS form for ADD COLUMN. On a database that
                        // already has UpdGuid this throws, and the catch below lets the step go on
                        // to the table.
                        cmd.CommandText = "ALTER TABLE ExecutableProgram ADD UpdGuid uniqueidentifier";
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"{nameof(UpdateReportSchema)}: ExecutableProgram.UpdGuid exists");
                    }

                    // IF NOT EXISTS lets this run again without error. With AUTOINCREMENT, SQLite
                    // never reuses a ProgramUpdateLogId, even after rows are deleted.
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS ProgramUpdateLog (ProgramUpdateLogId INTEGER PRIMARY KEY AUTOINCREMENT, " +
                                      "UpdGuid uniqueidentifier NOT NULL, ProcessClsCd int NULL, ProcessDatetime datetime NULL)";
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(UpdateReportSchema)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool UpdateScheduleTable(SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    // Column order as GetOrCreateScheduleId and InsertWeekdaySchedule insert them.
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS Schedule (ScheduleId INTEGER PRIMARY KEY AUTOINCREMENT, " +
                                      "Name TEXT NOT NULL, StartDate DATETIME, EndDate DATETIME)";
                    cmd.ExecuteNonQuery();

                    // UpdateScheduleData copies rows into this table, so this step has to run
                    // before that one in the chain.
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS ScheduleMember (Id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                                      "ScheduleId INTEGER NOT NULL, TaskId INTEGER NOT NULL, UserGroupId INTEGER, Weekday INTEGER NOT NULL)";
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(UpdateScheduleTable)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool UpdateScheduleData(SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    // SELECT * matches columns by position, not by name. ScheduleMemberTemp must
                    // therefore hold five columns in the order Id, ScheduleId, TaskId,
                    // UserGroupId, Weekday. A temp row whose Id is already in ScheduleMember
                    // breaks the primary key and throws.
                    cmd.CommandText = "INSERT INTO ScheduleMember SELECT * FROM ScheduleMemberTemp;";
                    cmd.ExecuteNonQuery();

                    // This is reached only when the copy succeeded. If the copy throws,
                    // ScheduleMemberTemp and its rows stay in place.
                    cmd.CommandText = "DROP TABLE ScheduleMemberTemp;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(UpdateScheduleData)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return true;
        }
    }
}
