/*
 * Upgrades an SQLite database from the schema version it records to TargetVersion. It runs an
 * ordered list of step methods on one shared connection, starting the list at a point chosen by
 * the starting version. UpgradeToDBVersion compares dbVersion with versions parsed from SqlText
 * entries, and the matching branch calls its steps in order, each only while isSuccess is still
 * true. Only when the chain ends with isSuccess true does it call SaveDatabaseVersion and log
 * success. ApplyPostUpgradeScripts is one of those steps: it runs six SQL statements in order on a
 * single command and turns any exception into a logged false.
 */
using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace ServiceUtil
{
    public static partial class DataBaseManager
    {
        /// <summary>
        /// Brings the database from the installed version dbVersion to the current schema. It runs
        /// the step chain that belongs to that version, then saves the version. It returns true
        /// only when dbVersion already equals TargetVersion, or when every step and the save succeeded.
        /// The JIT never inlines this method, so it stays its own frame in the stack traces that
        /// LogException writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool UpgradeToDBVersion(Version dbVersion, SQLiteConnection connection, out bool isUpgraded)
        {
            // An out parameter must be assigned on every path, including the early return for an
            // up-to-date database and the catch path, so it starts false here. A branch below may
            // set it true before its first step, and nothing sets it back. A caller can therefore
            // receive true in isUpgraded together with a false return when a later step fails or
            // throws.
            isUpgraded = false;
            // Every version parse, step call, log call and the save sit inside this try. An
            // exception from any of them skips the rest of the method body, including
            // SaveDatabaseVersion if it has not run yet. It lands in the catch, which logs it and
            // lets the method return false.
            try
            {
                // Version.CompareTo compares Major, Minor, Build and Revision in turn, and a
                // component left out of the string is stored as -1, so 1.2 and 1.2.0 are not
                // equal. dbVersion must match TargetVersion in every component to take this exit,
                // and the same holds for every branch test below. A null dbVersion throws a
                // NullReferenceException here, which the catch turns into a false result.
                if (dbVersion.CompareTo(TargetVersion) == 0)
                {
                    // An up-to-date database runs no step, writes no log line and is not saved
                    // again, and isUpgraded stays false.
                    return true;
                }
                // Logged once before any branch is tested, so it appears even when dbVersion then
                // matches no branch. String concatenation calls TargetVersion.ToString() to append
                // it to the SqlText message.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(SqlResources.SqlText.QpWA1VkYjW(8252) + TargetVersion);
                // Only a matching branch assigns isSuccess, so a dbVersion equal to none of the
                // versions tested below keeps it false, skips SaveDatabaseVersion and leads to the
                // final return false. For example, a version that equals none of the listed ones,
                // whatever its ordering against them, gets no step run and is reported as a
                // failure.
                bool isSuccess = false;
                // Each branch is its own if, not an else-if, so every later comparison is still
                // evaluated after a chain has run, and each comparison builds a new Version from a
                // SqlText entry. If any entry fails to parse, the constructor throws into the
                // catch, even when an earlier branch already finished. This first branch has the
                // longest chain, 37 calls, and every later branch that runs steps runs a trailing
                // part of this same list.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8318))) == 0)
                {
                    // Set before any step runs, so it stays true even if a step in this branch
                    // returns false or the chain throws.
                    isUpgraded = true;
                    // CreateReportSchema, UpdateReportSchema and CreateIndexSchema appear only in
                    // this branch; the next branch begins at ApplyTriggerScript. The opening call
                    // assigns isSuccess directly, since nothing before it in the branch can have
                    // failed.
                    isSuccess = CreateReportSchema(connection);

                    // Each following call sits in its own if (isSuccess) instead of returning
                    // early. After the first false, every remaining test is still evaluated but no
                    // further step runs, and control falls through to the save check with
                    // isSuccess false. Example: if CreateIndexSchema returns false, the 34 calls
                    // after it are all skipped.
                    if (isSuccess)
                    {
                        isSuccess = UpdateReportSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateIndexSchema(connection);
                    }
                    if (isSuccess)
                    {
                        // From this call to the end of the branch, the list is, call for call, the
                        // whole chain of the branch for SqlText entry 8338, and later branches
                        // repeat shorter tails of it. Adding, removing or moving a shared step
                        // therefore means making the same change in every branch that contains it,
                        // to keep the chains aligned.
                        isSuccess = ApplyTriggerScript(connection);
                    }
                    if (isSuccess)
                    {
                        ApplyViewScript(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySeedScript(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendDisablePassword(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendMirrorPropertyForPeripheral(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        // CreateGeoLocationTable and CreateGeoLocationHistoryTable run here, and
                        // CreateGeoLocationTableAlt and CreateGeoLocationHistoryTableAlt run again
                        // at the end of the chain. Any branch that reaches this point calls both
                        // forms of each, with the Alt forms after the plain ones.
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        // ImproveDevice ran earlier in this chain and ImproveDeviceAlt runs here,
                        // near the end. The four calls from ImproveEventLogAlt on close every
                        // branch that runs steps, so every such chain ends with these same steps
                        // in this order.
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        // The last step of the chain; its result becomes the isSuccess that the
                        // save check reads once control leaves the branch.
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8338: the first branch's list without
                // CreateReportSchema, UpdateReportSchema and CreateIndexSchema, so 34 calls
                // starting at ApplyTriggerScript. It sets isUpgraded before running anything, as
                // the first branch does.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8338))) == 0)
                {
                    isUpgraded = true;
                    isSuccess = ApplyTriggerScript(connection);

                    if (isSuccess)
                    {
                        ApplyViewScript(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySeedScript(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendDisablePassword(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendMirrorPropertyForPeripheral(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8358: 33 calls, starting at ApplyViewScript and
                // dropping ApplyTriggerScript from the previous branch's list.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8358))) == 0)
                {
                    isUpgraded = true;
                    // As the opening call, its result seeds isSuccess, so a false from
                    // ApplyViewScript skips all 32 later calls in this branch.
                    isSuccess = ApplyViewScript(connection);

                    if (isSuccess)
                    {
                        isSuccess = ApplySeedScript(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendDisablePassword(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendMirrorPropertyForPeripheral(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8378: 31 calls, starting at ImproveTaskToUserGroup;
                // ApplyViewScript and ApplySeedScript, which open the 8358 branch, do not run.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8378))) == 0)
                {
                    isUpgraded = true;
                    isSuccess = ImproveTaskToUserGroup(connection);

                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendDisablePassword(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = AppendMirrorPropertyForPeripheral(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8398: 28 calls from AppendMirrorPropertyForPeripheral;
                // ImproveTaskToUserGroup, ImproveTaskTable and AppendDisablePassword are not run.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8398))) == 0)
                {
                    isUpgraded = true;
                    isSuccess = AppendMirrorPropertyForPeripheral(connection);

                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8418: the same 28 calls in the same order as the 8398
                // branch, so both starting versions receive the same sequence of steps.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8418))) == 0)
                {
                    isSuccess = AppendMirrorPropertyForPeripheral(connection);

                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8438: 27 calls from ImproveEventLog, one fewer than the
                // two branches above because AppendMirrorPropertyForPeripheral is not run.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8438))) == 0)
                {
                    isSuccess = ImproveEventLog(connection);

                    if (isSuccess)
                    {
                        isSuccess = ImproveDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceToEventLog(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventLogData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveEventToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveTaskToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToDevice(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveUserToUserGroup(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveMediaFormat(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8458: 18 calls from CreateGeoLocationTable. The nine
                // steps ImproveEventLog through ImproveMediaFormat are not run, so of the event
                // log and device steps only the Alt forms at the end run for this version.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8458))) == 0)
                {
                    isSuccess = CreateGeoLocationTable(connection);

                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToDeviceTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateLocationToUserGroupTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyScriptsInTransaction(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8478: 13 calls from ApplyScriptsInTransaction. The five
                // table-creation steps from CreateGeoLocationTable to
                // CreateLocationToUserGroupTable are skipped, while CreateGeoLocationTableAlt and
                // CreateGeoLocationHistoryTableAlt still run at the end.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8478))) == 0)
                {
                    isSuccess = ApplyScriptsInTransaction(connection);

                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8498: the same 13 calls in the same order as the 8478
                // branch.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8498))) == 0)
                {
                    isSuccess = ApplyScriptsInTransaction(connection);

                    if (isSuccess)
                    {
                        isSuccess = CreateScheduleIndexes(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8518: 12 calls from CreateScheduleIndexes, without
                // ApplyScriptsInTransaction.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8518))) == 0)
                {
                    isSuccess = CreateScheduleIndexes(connection);

                    if (isSuccess)
                    {
                        isSuccess = ApplySchemaUpdates(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8538: 11 calls from ApplySchemaUpdates.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8538))) == 0)
                {
                    isSuccess = ApplySchemaUpdates(connection);

                    if (isSuccess)
                    {
                        isSuccess = ApplyBaseSchema(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8558: 10 calls from ApplyBaseSchema.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8558))) == 0)
                {
                    isSuccess = ApplyBaseSchema(connection);

                    if (isSuccess)
                    {
                        isSuccess = ApplyStartupScripts(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Two starting versions share this chain of 9 calls from ApplyStartupScripts. The
                // || short-circuits, so the Version for entry 8598 is parsed only when dbVersion
                // does not equal the one for entry 8578. For a dbVersion equal to the 8598 entry,
                // the first test fails, the second matches, and the same nine calls run. A parse
                // failure in either entry throws into the catch.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8578))) == 0 || dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8598))) == 0)
                {
                    isSuccess = ApplyStartupScripts(connection);

                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleTable(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8618: 8 calls from UpdateScheduleTable, which then
                // leads into UpdateScheduleData and RebuildSchedules as in every longer chain.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8618))) == 0)
                {
                    isSuccess = UpdateScheduleTable(connection);

                    if (isSuccess)
                    {
                        isSuccess = UpdateScheduleData(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8638: 7 calls from UpdateScheduleData.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8638))) == 0)
                {
                    isSuccess = UpdateScheduleData(connection);

                    if (isSuccess)
                    {
                        isSuccess = RebuildSchedules(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8658: 6 calls from RebuildSchedules. Trace: if
                // RebuildSchedules returns false, the five guarded tests that follow all see false
                // and none of the remaining steps runs. The save check is then skipped and the
                // method returns false.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8658))) == 0)
                {
                    isSuccess = RebuildSchedules(connection);

                    if (isSuccess)
                    {
                        isSuccess = ApplyPostUpgradeScripts(connection);
                    }
                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8678: 5 calls, ApplyPostUpgradeScripts and then the
                // four closing steps. ApplyPostUpgradeScripts reports false as soon as one of its
                // six statements throws. For example, a failure in its third statement leaves the
                // four closing steps unrun and the version unsaved.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8678))) == 0)
                {
                    isSuccess = ApplyPostUpgradeScripts(connection);

                    if (isSuccess)
                    {
                        ImproveEventLogAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8698: only the four closing steps, ImproveEventLogAlt,
                // ImproveDeviceAlt, CreateGeoLocationTableAlt and
                // CreateGeoLocationHistoryTableAlt, in the order every longer chain ends with.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8698))) == 0)
                {
                    // Here the opening call's result seeds isSuccess, so a false from
                    // ImproveEventLogAlt skips the other three.
                    isSuccess = ImproveEventLogAlt(connection);

                    if (isSuccess)
                    {
                        isSuccess = ImproveDeviceAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationTableAlt(connection);
                    }
                    if (isSuccess)
                    {
                        isSuccess = CreateGeoLocationHistoryTableAlt(connection);
                    }
                }

                // Branch for SqlText entry 8718: no schema step runs. Setting isSuccess true lets
                // a database at this version reach SaveDatabaseVersion and the success log.
                // Without it, the database would fall through to the final false like an unmatched
                // version.
                if (dbVersion.CompareTo(new Version(SqlResources.SqlText.QpWA1VkYjW(8718))) == 0)
                {
                    isSuccess = true;
                }

                // The save is gated on isSuccess, so after a failed step or an unmatched
                // dbVersion, SaveDatabaseVersion is not called in that run. Steps that completed
                // before the failure are not undone by this method.
                if (isSuccess)
                {
                    isSuccess = SaveDatabaseVersion(connection, dbVersion);
                }
                // Reached with isSuccess holding the save's result; a false save skips the success
                // message and falls to the final return false.
                if (isSuccess)
                {
                    // This success message is written only on this path; the early return for a
                    // database already at TargetVersion returns true without it.
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(SqlResources.SqlText.QpWA1VkYjW(8738));
                    return true;
                }
            }
            catch (Exception ex)
            {
                // LogException receives the exception after this message is written. isUpgraded
                // keeps whatever value it had when the exception was thrown.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(SqlResources.SqlText.QpWA1VkYjW(8772));
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
            }

            // Shared failure exit: reached after a false from the chain or the save, when no
            // branch matched, or after the catch has logged an exception.
            return false;
        }

        /// <summary>
        /// Runs six SQL statements taken from SqlText entries, in fixed order, through one
        /// SQLiteCommand on the caller's connection. It returns true only when every
        /// ExecuteNonQuery returns without throwing. Every branch of UpgradeToDBVersion except the
        /// last two calls it just before the four closing steps, so a false from it stops those
        /// steps and the version save.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyPostUpgradeScripts(SQLiteConnection connection)
        {
            // No transaction is begun here. Under SQLite's default autocommit, each statement that
            // completes stays applied even if a later one throws, unless the caller already has a
            // transaction open on this connection.
            try
            {
                // The using block disposes the command on both the normal path and the exception
                // path, and disposal happens before the catch below runs. An exception from
                // CreateCommand itself also reaches that catch.
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // One command is reused by replacing CommandText; this works because no
                    // parameters are attached and each statement finishes executing before the
                    // next text is assigned.
                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(8822);
                    // The affected-row count that ExecuteNonQuery returns is discarded: a
                    // statement that changes no rows still counts as success, and only an
                    // exception counts as failure. On a closed connection the call throws, which
                    // also ends in the catch.
                    command.ExecuteNonQuery();

                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(8874);
                    // Runs only if the first statement returned; the six statements execute in
                    // this order, each after the previous one has completed.
                    command.ExecuteNonQuery();

                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(9018);
                    command.ExecuteNonQuery();

                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(9132);
                    command.ExecuteNonQuery();

                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(9248);
                    command.ExecuteNonQuery();

                    command.CommandText = SqlResources.SqlText.QpWA1VkYjW(9364);
                    // The sixth and last statement; returning from it ends the using block and
                    // leads to the final return true.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The first statement that throws ends the sequence, and the statements after it
                // do not run. The message is logged first and then the exception. The step then
                // reports false, so the chain stops and the version is not saved.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage(SqlResources.SqlText.QpWA1VkYjW(9414));
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                return false;
            }

            // Only reached when all six statements ran without an exception.
            return true;
        }
    }
}
