/*
 * Rebuilds schedule data in a local SQLite database from a second file, db.sqlite, attached under
 * the alias "source", and also resets or recreates the UserSetting table. RebuildSchedules
 * attaches the source and resets the Schedule and ScheduleMember autoincrement counters through
 * CreateScheduleTables. It then reads task-to-group rows with LoadTaskSchedules and turns each
 * distinct date range into one Schedule row via GetOrCreateScheduleId and FindScheduleId.
 * InsertWeekdaySchedule then adds one ScheduleMember row per checked weekday. The attached alias
 * is shared connection state, so any query naming "source." needs a prior ATTACH and a matching
 * DETACH. Most failures are logged and swallowed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using Schedule = NCheck.Core.Model.Schedule;
using UserGroup = NCheck.Core.Model.UserGroup;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Returns false when the attach, the counter reset or another outer step throws, or when
        /// CreateScheduleTables reports failure. Returns true once the task loop has run, even if
        /// that loop stopped early on an exception. Rows written before such a stop are kept,
        /// because no transaction wraps the inserts. The finally block detaches "source" on every
        /// exit path, including the true return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool RebuildSchedules(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                // The path is relative, so which file gets attached depends on the process working
                // directory. LoadTaskSchedules reads through this alias, so the attach must come
                // before that call.
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE 'db.sqlite' AS source;";
                    cmd.ExecuteNonQuery();
                }

                // A failed counter reset ends the method before any task is read. The finally
                // block still detaches the source.
                if (!CreateScheduleTables(db))
                {
                    return false;
                }

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"trying attach 'db.sqlite' (no entry)");

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"получение списка назначений типа рассписания");

                // LoadTaskSchedules returns an empty or partial list instead of throwing. With no
                // rows the loop below does nothing and the method still returns true.
                var list = LoadTaskSchedules(db);

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"done GetTasks, total {list.Count}");

                // Holds the schedules created during this call only, matched by start and end
                // date. Tasks that share a range then reuse one Schedule row instead of creating
                // one each.
                var schedules = new List<Schedule>();

                try
                {
                    // Tasks are handled in query order, so the first task of each date range
                    // decides that range's schedule id and generated name.
                    foreach (var task in list)
                    {
                        Schedule schedule = null;
                        if (task.TimeRestricted)
                        {
                            // Matching is exact on both dates. Two restricted tasks with equal
                            // Start and equal End share a schedule, while a third whose End
                            // differs by one day gets its own.
                            schedule = schedules.FirstOrDefault(s => s.StartDate == task.Start && s.EndDate == task.End);
                        }
                        else
                        {
                            // Tasks without a time restriction ignore their own dates in this
                            // lookup and match only a cached schedule whose start and end are both
                            // null.
                            schedule = schedules.FirstOrDefault(s => s.StartDate == null && s.EndDate == null);
                        }

                        if (schedule == null)
                        {
                            // nameSuffixCounter is a static member of this static class, so its
                            // value carries over between calls. With the counter at 3 the name
                            // ends in "_3" and the counter becomes 4. The increment happens even
                            // when the schedule insert later fails.
                            string name = Resources.Import + "_" + nameSuffixCounter++;
                            bool alreadyExists = false;
                            // An empty dbType selects the generic SQL path in
                            // GetOrCreateScheduleId. If a schedule with this name already exists
                            // in the table, its id is reused. The alreadyExists flag is not read
                            // here.
                            var schedid = GetOrCreateScheduleId(db, task, name, string.Empty, out alreadyExists);

                            // -1 means the lookup and insert yielded no id. The task then gets no
                            // ScheduleMember rows, and the next task with the same range tries
                            // again under a new name.
                            if (schedid != -1)
                            {
                                schedule = new NCheck.Core.Model.Schedule
                                {
                                    ScheduleId = schedid,
                                    StartDate = task.Start,
                                    EndDate = task.End,
                                };

                                schedules.Add(schedule);
                            }
                            else
                            {
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"createSchedule unsuccessful");
                            }
                        }

                        if (schedule != null)
                        {
                            // Weekdays are numbered 0 for Monday through 6 for Sunday. A task
                            // checked for Monday and Friday produces two rows, with weekday 0 and
                            // weekday 4.
                            if (task.IsMondayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 0, string.Empty);
                            }

                            if (task.IsTuesdayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 1, string.Empty);
                            }

                            if (task.IsWednesdayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 2, string.Empty);
                            }

                            if (task.IsThursdayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 3, string.Empty);
                            }

                            if (task.IsFridayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 4, string.Empty);
                            }

                            if (task.IsSaturdayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 5, string.Empty);
                            }

                            if (task.IsSundayChecked)
                            {
                                InsertWeekdaySchedule(db, task, schedule.ScheduleId, 6, string.Empty);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the loop is covered here. An exception skips the remaining tasks, keeps
                    // rows already inserted, and still lets the method return true.
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err createShedule 'try {nameof(RebuildSchedules)}'");
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                }

                return true;
            }
            catch (Exception e)
            {
                // Reached when the attach, the counter reset or the task load throws outside the
                // inner handler. The method then falls through to return false after the finally
                // block runs.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err createShedule '{nameof(RebuildSchedules)}'");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            finally
            {
                // Runs after both the true and the false return. It keeps the "source" alias from
                // staying attached, since a later ATTACH under the same alias would fail.
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "DETACH DATABASE source;";
                    cmd.ExecuteNonQuery();
                }
            }

            return false;
        }

        /// <summary>
        /// Writes one ScheduleMember row from positional VALUES, so the table's column order must
        /// be id, schedule id, task id, user group id, weekday. For the plain path the first value
        /// is NULL, which lets an autoincrement key be assigned. For the MSSQL type it draws from
        /// the named sequence. Any error is logged and swallowed, so the caller cannot tell whether
        /// the row was written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InsertWeekdaySchedule(System.Data.Common.DbConnection db, NCheck.Core.Model.Custom.TaskToUserGroupShedule task, long scheduleId, int weekday, string dbType)
        {
            try
            {
                string dMsSql = "NULL";

                if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.MSSqlServerDatabaseType))
                {
                    dMsSql = "NEXT VALUE FOR ScheduleMemberIdSeq";
                }

                if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.DevexpressDatabaseType))
                {
                    dMsSql = "NULL";
                }

                using (var cmd = db.CreateCommand())
                {
                    // A missing user group is written as SQL NULL. A null task.Task throws here,
                    // and that is caught and logged like any other insert failure.
                    var userGroupId = task.UserGroup == null ? "NULL" : task.UserGroup.UserGroupId.ToString();

                    // The trailing SQL comment only labels the statement and has no effect on the
                    // insert.
                    cmd.CommandText = $"INSERT INTO ScheduleMember VALUES ({dMsSql}," +
                                      $"{scheduleId},{task.Task.TaskId},{userGroupId},{weekday}); -- {nameof(InsertWeekdaySchedule)} ins with weekday ";

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Returns -1 at once for the MSSQL and Devexpress types. Otherwise it looks the name up,
        /// inserts a new Schedule row if none is found, and looks the name up again to get the
        /// stored id. alreadyExists is true only when the first lookup found an id of 1 or more. On
        /// an exception it logs and returns whatever id it held, which may be -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long GetOrCreateScheduleId(System.Data.Common.DbConnection db, NCheck.Core.Model.Custom.TaskToUserGroupShedule task, string name,
            string dbType, out bool alreadyExists)
        {
            var result = -1L;

            alreadyExists = false;

            if (dbType == Common.Const.MSSqlServerDatabaseType)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {Common.Const.MSSqlServerDatabaseType} ScheduleMemberIdSeq doesn't supported");
                return result;
            }
            else if (dbType == Common.Const.DevexpressDatabaseType)
            {
                return result;
            }

            try
            {
                result = FindScheduleId(db, name, dbType);

                // An id of 0 counts as not found, the same as -1, so a row with ScheduleId 0 would
                // cause a second insert under the same name.
                if (result < 1)
                {
                    using (var cmd = db.CreateCommand())
                    {
                        // The start date is always written as yyyy-MM-dd text, even for tasks
                        // without a time restriction. The end stays SQL NULL unless the task is
                        // time-restricted. For the MSSQL type the end is moved forward one day
                        // with DATEADD.
                        var start = task.Start.ToString("yyyy-MM-dd");
                        var end = "NULL";
                        var dMsSql = "";

                        if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.MSSqlServerDatabaseType))
                        {
                            dMsSql = "NEXT VALUE FOR SchedulesIdSeq";
                        }

                        if (task.TimeRestricted)
                        {
                            if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.MSSqlServerDatabaseType))
                            {
                                end = string.Format(" DATEADD(day, 1, '{0}')", task.End.ToString("yyyy-MM-dd"));
                            }
                            else
                            {
                                end = string.Format("'{0}'", task.End.ToString("yyyy-MM-dd"));
                            }
                        }

                        // The branch follows the runtime connection type, not dbType. A
                        // SqlConnection gets a positional insert of all four columns. Other
                        // connections name the three columns so the key is left to the database.
                        if (db.GetType() == typeof(SqlConnection))
                        {
                            cmd.CommandText = $"INSERT INTO {dMsSql}Schedule VALUES ({dMsSql},@name,'{start}',{end});" +
                                              $"/* {nameof(GetOrCreateScheduleId)} if(null == task.UserGroup.UserGroupId) ms sql*/";
                        }
                        else
                        {
                            cmd.CommandText = $"INSERT INTO {dMsSql}Schedule(Name,StartDate,EndDate) VALUES (@name,'{start}',{end});" +
                                              $"/* {nameof(GetOrCreateScheduleId)}  if(null == task.UserGroup.UserGroupId) firebird */";
                        }

                        // The name goes in as a parameter, while the dates are embedded as text in
                        // the statement.
                        var nameParameter = cmd.CreateParameter();
                        nameParameter.ParameterName = "@name";
                        nameParameter.Value = name;
                        cmd.Parameters.Add(nameParameter);

                        cmd.ExecuteNonQuery();
                    }

                    // The id is read back by name rather than taken from the insert. If several
                    // rows share the name, FindScheduleId returns whichever one the database
                    // yields first.
                    result = FindScheduleId(db, name, dbType);
                }
                else
                {
                    alreadyExists = true;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Returns the ScheduleId of the first row whose Name equals the given name, or -1 when
        /// none matches. TOP is added only for the MSSQL and Devexpress types. On the plain path
        /// every matching row is selected, but only the first is read. There is no ORDER BY, so
        /// "first" is whatever order the database returns. Exceptions are not caught here and
        /// propagate to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long FindScheduleId(System.Data.Common.DbConnection db, string name, string dbType)
        {
            var result = -1L;

            var top = "";

            if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.MSSqlServerDatabaseType))
            {
                top = " TOP(1) ";
            }

            if (!string.IsNullOrEmpty(dbType) && dbType.Equals(Common.Const.DevexpressDatabaseType))
            {
                top = " TOP 1 ";
            }

            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = $"SELECT {top} * " +
                                  $"FROM Schedule WHERE Name=@name; /* {nameof(FindScheduleId)} */";

                var nameParameter = cmd.CreateParameter();
                nameParameter.ParameterName = "@name";
                nameParameter.Value = name;
                cmd.Parameters.Add(nameParameter);

                using (var reader = cmd.ExecuteReader())
                {
                    // Throws if the result has no ScheduleId column, even when no row matches.
                    var identOrdinal = reader.GetOrdinal("ScheduleId");

                    while (reader.Read())
                    {
                        result = reader.GetInt64(identOrdinal);
                        break;
                    }

                    reader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Requires "source" to be attached. It returns one item per joined task and user-group
        /// row, so a task linked to three groups yields three items. Items are added as they are
        /// read, so an error midway returns the rows read so far, after logging.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<NCheck.Core.Model.Custom.TaskToUserGroupShedule> LoadTaskSchedules(System.Data.SQLite.SQLiteConnection db)
        {
            var result = new List<NCheck.Core.Model.Custom.TaskToUserGroupShedule>();
            
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = $"SELECT ST.ScheduleTaskId, STUG.ScheduleTaskUserGroupId, UserId, SheduleString, " +
                                      $"ST.TimeRestricted, ST.START, ST.END " +
                                      $"FROM source.ScheduleTask as ST " +
                                      $"INNER JOIN source.ScheduleTaskUserGroup as STUG ON ST.ScheduleTaskId = STUG.ScheduleTaskId; /* {nameof(LoadTaskSchedules)} import 6 */";

                    using (var reader = cmd.ExecuteReader())
                    {
                        var taskIdOrdinal = reader.GetOrdinal("ScheduleTaskId");
                        // The source's UserId column supplies the value stored as the user group
                        // id below.
                        var userGroupIdOrdinal = reader.GetOrdinal("UserId");

                        reader.GetOrdinal("UserId");

                        var scheduleOrdinal = reader.GetOrdinal("SheduleString");

                        var timeRestrictedOrdinal = reader.GetOrdinal("TimeRestricted");

                        var startOrdinal = reader.GetOrdinal("Start");
                        var endOrdinal = reader.GetOrdinal("End");

                        while (reader.Read())
                        {
                            // <debug>
                            var names = new List<string>();
                            var sqllitetypes = new List<string>();

                            for (var i = 0; i < reader.FieldCount; i++)
                            {
                                names.Add(reader.GetName(i));
                                sqllitetypes.Add(reader.GetFieldType(i).ToString());
                            }

                            // </debug>
                            var userTask = new NCheck.Core.Model.Custom.TaskToUserGroupShedule();

                            userTask.Task = new NCheck.Core.Model.Task();
                            // The user group is always created here, so rows from this loader
                            // never reach the NULL user-group branch in InsertWeekdaySchedule.
                            userTask.UserGroup = new UserGroup();

                            // Unlike the fields below, the two ids have no per-field fallback. A
                            // failure reading them ends the whole read through the outer catch,
                            // and earlier rows are kept.
                            userTask.Task.TaskId = reader.GetInt64(taskIdOrdinal);
                            userTask.UserGroup.UserGroupId = reader.GetInt64(userGroupIdOrdinal);

                            // Each optional column falls back to a default when its typed read
                            // throws InvalidCastException: an empty string, false, or
                            // DateTime.MinValue. Other exception types still end the read.
                            try
                            {
                                userTask.SheduleString = reader.GetString(scheduleOrdinal);
                            }
                            catch (InvalidCastException)
                            {
                                userTask.SheduleString = string.Empty;
                            }

                            try
                            {
                                userTask.TimeRestricted = reader.GetBoolean(timeRestrictedOrdinal);
                            }
                            catch (InvalidCastException)
                            {
                                userTask.TimeRestricted = false;
                            }

                            try
                            {
                                userTask.Start = reader.GetDateTime(startOrdinal);
                            }
                            catch (InvalidCastException)
                            {
                                // With DateTime.MinValue as the start, every time-restricted task
                                // whose start could not be read falls into the same date-range
                                // group in RebuildSchedules, provided the ends also match.
                                userTask.Start = DateTime.MinValue;
                            }

                            try
                            {
                                userTask.End = reader.GetDateTime(endOrdinal);
                            }
                            catch (InvalidCastException)
                            {
                                userTask.End = DateTime.MinValue;
                            }

                            result.Add(userTask);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError($"#err {nameof(LoadTaskSchedules)} ");

                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Inside a transaction, replaces the sqlite_sequence entries for Schedule and
        /// ScheduleMember. It returns false after rolling back on any error, which makes
        /// RebuildSchedules stop before loading tasks, and returns true after commit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool CreateScheduleTables(System.Data.SQLite.SQLiteConnection db)
        {
            using (var tran = db.BeginTransaction())
            {
                try
                {
                    using (var cmd = db.CreateCommand())
                    {
                        // Errors from these two statements are ignored, so the counter reset
                        // continues whether or not they succeed.
                        try
                        {
                            cmd.CommandText = "DROP SEQUENCE SchedulesIdSeq";
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = "DROP SEQUENCE ScheduleMemberIdSeq";
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        cmd.Transaction = tran;
                        // sqlite_sequence has no unique constraint on name, so the old entry is
                        // deleted first. Without that step the insert below would add a second row
                        // for the same table.
                        cmd.CommandText = "DELETE FROM sqlite_sequence WHERE name = 'Schedule'";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM sqlite_sequence WHERE name = 'ScheduleMember'";
                        cmd.ExecuteNonQuery();

                        // Sets each table's AUTOINCREMENT counter past the highest existing id.
                        // For example, with MAX(ScheduleId) 41 the counter is set to 42. An empty
                        // table sets it to 0.
                        cmd.CommandText = "INSERT INTO sqlite_sequence (name, seq) SELECT 'Schedule', ifnull((SELECT MAX(ScheduleId) + 1 FROM Schedule), 0);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "INSERT INTO sqlite_sequence (name, seq) SELECT 'ScheduleMember', ifnull((SELECT MAX(Id) + 1 FROM ScheduleMember), 0);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();

                        cmd.Transaction = tran;
                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "";
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err createShedule '{nameof(RebuildSchedules)}'");
                    NLogger.GetLogger(ModuleName.Service).LogException(e);
                    // The rollback discards the deleted and re-inserted counter rows, leaving the
                    // earlier sqlite_sequence state in place.
                    tran.Rollback();
                    return false;
                }

                tran.Commit();
            }

            return true;
        }
        
        /// <summary>
        /// Replaces the local UserSetting table with a copy of source.UserSetting. CREATE TABLE AS
        /// copies rows, column names and affinities, but no keys or constraints. DETACH is the last
        /// step in the same try, so it runs only if every earlier statement succeeded. DROP TABLE
        /// throws if the table is missing, which skips the copy. The method returns true in every
        /// case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool RestoreUserBase(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE 'db.sqlite' AS source;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TABLE UserSetting;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "CREATE TABLE UserSetting AS SELECT * FROM source.UserSetting;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DETACH DATABASE source;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(RestoreUserBase)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return true;
        }

        /// <summary>
        /// Drops UserSetting and recreates it empty with three columns, then drops
        /// BioReferenceType. Any failing statement, such as dropping a missing table, skips the
        /// rest, including the DETACH. The method returns true in every case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool RestoreUserBase1(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE 'db.sqlite' AS source;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TABLE UserSetting;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "CREATE TABLE UserSetting (Id INTEGER NOT NULL, OneClickAnswer INTEGER, LanguageId INTEGER NOT NULL);";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DROP TABLE BioReferenceType;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DETACH DATABASE source;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(RestoreUserBase1)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return true;
        }

        /// <summary>
        /// Creates an empty UserSetting table between an attach and a detach. If the table already
        /// exists the CREATE throws, so the DETACH is skipped, the error is logged, and the method
        /// still returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplyStartupScripts(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"{nameof(ApplyStartupScripts)}");

                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE 'db.sqlite' AS source;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "CREATE TABLE UserSetting (Id INTEGER NOT NULL, OneClickAnswer INTEGER, LanguageId INTEGER NOT NULL);";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "DETACH DATABASE source;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(ApplyStartupScripts)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return true;
        }

        /// <summary>
        /// Copies source.ScheduleMember into a connection-local temporary table and clears its Id
        /// values, committing both steps together. Returns true only when the attach, the copy and
        /// the detach all succeed. An exception logs and returns false, and the source may then
        /// remain attached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplyScriptsInTransaction(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "ATTACH DATABASE 'db.sqlite' AS source;";
                    cmd.ExecuteNonQuery();
                }

                using (var tran = db.BeginTransaction())
                {
                    using (var cmd2 = db.CreateCommand())
                    {
                        try
                        {
                            // This drop runs before the command is bound to the transaction, and
                            // its error is ignored when no earlier temporary table exists.
                            cmd2.CommandText = "DROP TABLE ScheduleMemberTemp;";
                            cmd2.ExecuteNonQuery();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        cmd2.Transaction = tran;

                        // A TEMPORARY table lives only on this connection and disappears when the
                        // connection closes.
                        cmd2.CommandText = "CREATE TEMPORARY TABLE ScheduleMemberTemp AS SELECT * FROM source.ScheduleMember;";
                        cmd2.ExecuteNonQuery();

                        // If these rows are later inserted into a table whose Id is an INTEGER
                        // PRIMARY KEY, the NULL Id lets SQLite assign a fresh key instead of
                        // reusing the source's.
                        cmd2.CommandText = "UPDATE ScheduleMemberTemp SET Id = NULL;";
                        cmd2.ExecuteNonQuery();
                    }

                    tran.Commit();
                }

                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "DETACH DATABASE source;";
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(ApplyScriptsInTransaction)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Runs its statements in order on one command, stops at the first failure, logs it, and
        /// returns true in every case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool CreateScheduleIndexes(System.Data.SQLite.SQLiteConnection db)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage($"#err {nameof(CreateScheduleIndexes)}");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return true;
        }
    }
}
