/*
 * Runs hand-written SQL Server queries on the database connection beneath an Entity Framework
 * context and turns the rows into attendance, event log, shift, work group and user views. Each
 * Execute method splices caller values and optional filter fragments into a SQL template with
 * string.Format; where a method takes optional filters, -1 in an id, limit or offset argument
 * leaves the matching fragment empty. The method then opens the connection only if it found it
 * closed and reads the rows by position or by name. For the NULL columns it guards, it puts in -1,
 * DateTime.MinValue or an empty string, and it closes the connection only if it opened it. Errors
 * are logged, not thrown: a read error keeps the rows gathered so far, and an error outside the
 * read gives null, an empty collection or 0, depending on the method. LoadShifts and
 * LoadUserGroupIdsAndName go through ReadRows instead, which lets exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using NCheck.Infastructure.Repositories.Ef;
using NCheck.Infastructure.Util;
using Module.Utility.Util;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Holds no fields. Each query call gets a fresh context through GetContextObject, so nothing
    /// carries over from one call to the next and the methods can be called in any order or from
    /// separate threads without sharing a connection.
    /// </summary>
    public static class CheckInCheckOutQrySqlServer
    {
        /// <summary>
        /// Picks the context constructor from conString. The parameterless constructor serves the
        /// default case, and any other text is passed to the constructor as the connection string.
        /// The caller owns the returned context and disposes it with a using block, which is what
        /// every caller in this class does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NCheckDbContextSqlServer GetContextObject(string conString)
        {
            // string.IsNullOrEmpty treats null and "" alike, so callers may pass either to get the
            // parameterless constructor. A string of only spaces is not empty, so it goes to the
            // other constructor unchanged.
            if (string.IsNullOrEmpty(conString))
            {
                return new NCheckDbContextSqlServer();
            }
            return new NCheckDbContextSqlServer(conString);
        }

        /// <summary>
        /// For user userId, lists the schedule-day and shift rows that apply on three calendar days
        /// derived from timeStamp, one ShiftSelectionQryResult per row. The list is filled as the
        /// reader advances, so a failure partway through returns the rows read before it. The
        /// method never returns null, because the list is created before any try and returned at
        /// the end on every path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ShiftSelectionQryResult> ExecuteSelectInShift(string conString, long userId, System.DateTime timeStamp)
        {
            // Created before both try blocks, so the single return at the end always has a list. A
            // failure while building the context or the query leaves it empty, and a failure while
            // reading leaves the rows completed up to that point.
            List<ShiftSelectionQryResult> results = new List<ShiftSelectionQryResult>();
            try
            {
                // The store connection used below is reached through this context, so all reading
                // happens inside this block before the context is disposed.
                using (var context = GetContextObject(conString))
                {

                    // #DateCount holds 0, 1 and 2, and ndates adds each to midnight of the day 72
                    // hours before {1}. For 10:00 on day D, DATEADD gives 10:00 on D-3, and the
                    // DATEDIFF/DATEADD pair truncates that to midnight, so the dates are D-3, D-2
                    // and D-1. CTE pairs each date with every non-deleted ScheduleDescription
                    // whose StartTime is NULL or at or before it and whose EndTime is NULL or
                    // after it. DayNumber is the day distance modulo CycleLength, so 10 days with
                    // a cycle of 7 gives 3.
                    string query = @"                        
                        CREATE TABLE #DateCount
                          (
                                 num  INT
                          );
                        INSERT INTO #DateCount
                        SELECT 0
                        UNION ALL
                        SELECT 1
                        UNION ALL
                        SELECT 2;
                        WITH ndates
                        AS (SELECT DATEADD(day,num,DATEADD(day,DATEDIFF(day, 0,DATEADD(hour,-72,'{1}')),0)) AS NDate FROM #DateCount),
CTE
                          AS (SELECT sd.[ScheduleId] AS ScheduleId, sd.[StartTime] AS StartTime, sd.[CycleCount] AS CurrentCycleNumber ,
	                                          DATEDIFF(day, sd.[StartTime], nd.[NDate]) % sh.[CycleLength] AS DayNumber  , nd.[NDate] as selectedDate
                          FROM ndates AS nd CROSS APPLY (select * from [ScheduleDescription] as sd where sd.[IsDeleted] = 0 and ((sd.[StartTime] <=nd.[NDate] 
		                        and (sd.[EndTime] is NULL or sd.[EndTime]>nd.[NDate]))
		                          OR (sd.[StartTime] is NULL and (sd.[EndTime] is NULL or sd.[EndTime]>nd.[NDate]) )
		                          or (sd.[EndTime] IS null and sd.[StartTime]<= nd.[NDate])))  sd
                                 LEFT OUTER JOIN [Schedule] AS sh ON sd.[ScheduleId] = sh.[ScheduleId] ),

                        expnd AS ( SELECT DISTINCT  c.[ScheduleId] AS ScheduleId , c.[StartTime] AS StartTime, c.[CurrentCycleNumber] AS CurrentCycleNumber, 
		                                                                 c.[DayNumber] AS DayNumber, c.[selectedDate] as selectedDate  , c.[ShiftId] AS ShiftId, c.[UserId] AS UserId, 
                                                                          c.[UserGroupId] AS UserGroupId, s.[RestrictIn] AS RestrictIn, 
                                                                         s.[ShiftStart] AS ShiftStart, s.[ShiftEnd] AS ShiftEnd, s.[CheckInStart] AS CheckInStart, s.[CheckInEnd] AS CheckInEnd, s.[TimeDiff] AS TimeDiff
		                                                                    FROM CTE as c join [swr_Shift] as s on c.ShiftId = s.Shift_Id  
                                                                            WHERE c.[ScheduleId] IN (
	                                                                            SELECT ScheduleId
	                                                                            FROM [ScheduleDescription] AS sd
	                                                                            WHERE sd.UserId = {0} AND sd.[IsDeleted] = 0
	                                                                            ) AND s.[IsDeleted] = 0
		                                                                    )
	                                                                         SELECT ScheduleId, StartTime, CurrentCycleNumber,DayNumber, selectedDate, ShiftId, UserId, 
                                                                          UserGroupId, RestrictIn, 
                                                                         ShiftStart, ShiftEnd, CheckInStart, CheckInEnd, TimeDiff
	                                                                        FROM expnd";

                    // {0} becomes the numeric userId and {1} the timestamp text. The yyyy-MM-dd
                    // HH:mm:ss format uses a 24-hour clock and drops fractions of a second, so the
                    // quoted literal SQL Server converts carries whole seconds only.
                    query = string.Format(query, userId, timeStamp.ToString("yyyy-MM-dd HH:mm:ss"));


                    // Walks from the context to a plain database connection that can run raw SQL
                    // text. IObjectContextAdapter exposes the ObjectContext, its Connection is
                    // cast to EntityConnection, and StoreConnection is the provider connection
                    // under it. If the cast fails, the exception is raised outside the inner try,
                    // so the outer catch logs it.
                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // The state is saved before anything changes so that finally can restore it. A
                    // connection that arrived open stays open for the context's own use, and one
                    // that arrived closed is closed again.
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        // No parameters are added to the command. Every value the query needs is
                        // already inside the formatted string, so changing a value means changing
                        // the string.Format call above.
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start = DateTime.Now;
                            cmd.CommandText = query;
                            // The reader is disposed at the end of this block, before the command
                            // and before finally closes the connection. That order lets the close
                            // run on a connection with no open reader.
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // Each ordinal is found once per result set and reused for every
                                // row. GetOrdinal throws IndexOutOfRangeException when a key
                                // constant matches no selected column name. The inner catch logs
                                // that exception, and the list is returned empty.
                                int scheduleIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.ScheduleId);
                                int startPos = reader.GetOrdinal(UtilHelperQueries.Keys.StartTime);
                                int cyclePos = reader.GetOrdinal(UtilHelperQueries.Keys.CurrentCycleNumber);

                                int dayPos = reader.GetOrdinal(UtilHelperQueries.Keys.DayNumber);
                                int sDPos = reader.GetOrdinal(UtilHelperQueries.Keys.selectedDate);
                                int shiftIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.ShiftId);
                                int userGroupIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.UserGroupId);
                                int userIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.UserId);

                                int restrictPos = reader.GetOrdinal(UtilHelperQueries.Keys.RestrictIn);
                                int sShiftPos = reader.GetOrdinal(UtilHelperQueries.Keys.ShiftStart);
                                int eShiftPos = reader.GetOrdinal(UtilHelperQueries.Keys.ShiftEnd);
                                int sCheckinPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckInStart);
                                int eCheckinPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckInEnd);
                                int tDiffPos = reader.GetOrdinal(UtilHelperQueries.Keys.TimeDiff);

                                // Each Read moves to the next row and returns false when the set
                                // is exhausted, so a query that matches nothing returns an empty
                                // list, not null.
                                while (reader.Read())
                                {
                                    // A fresh object per row keeps the list entries independent.
                                    // Reusing one instance would leave every entry pointing at the
                                    // last row's values.
                                    ShiftSelectionQryResult result = new ShiftSelectionQryResult();
                                    List<string> columns = new List<string>();
                                    List<string> columnTypes = new List<string>();
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        columns.Add(reader.GetName(i));
                                        columnTypes.Add(reader.GetFieldType(i).ToString());
                                    }

                                    // These typed getters have no NULL guard. A NULL raises
                                    // SqlNullValueException, and a column of another SQL type
                                    // raises InvalidCastException: GetInt64 needs bigint, GetInt32
                                    // needs int and GetDateTime needs a date/time type. Either
                                    // exception leaves the loop for the inner catch, so the list
                                    // keeps only the rows before the failing one.
                                    result.ScheduleId = reader.GetInt64(scheduleIdPos);
                                    result.InstanceStart = reader.GetDateTime(startPos);
                                    result.CurrentCycleNumber = reader.GetInt32(cyclePos);
                                    result.DayNumber = reader.GetInt64(dayPos);
                                    result.selectedDate = reader.GetDateTime(sDPos);
                                    result.ShiftId = reader.GetInt64(shiftIdPos);
                                    // UserGroupId and UserId are the only guarded reads in this
                                    // method. A NULL in either becomes -1, the same number the
                                    // other methods take as "no filter" for their id arguments.
                                    try
                                    {
                                        result.UserGroupId = reader.GetInt64(userGroupIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.UserGroupId = -1;
                                    }
                                    try
                                    {
                                        result.UserId = reader.GetInt64(userIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.UserId = -1;
                                    }

                                    // The shift columns come from swr_Shift through the inner join
                                    // in expnd, so a row exists only where a non-deleted shift
                                    // matched. Their values are still read without NULL guards.
                                    result.RestrictIn = reader.GetBoolean(restrictPos);
                                    result.ShiftStart = reader.GetDateTime(sShiftPos);
                                    result.ShiftEnd = reader.GetDateTime(eShiftPos);
                                    result.CheckInStart = reader.GetDateTime(sCheckinPos);
                                    result.CheckInEnd = reader.GetDateTime(eCheckinPos);
                                    result.TimeDiff = reader.GetInt32(tDiffPos);
                                    // The row is added only after every field is set, so a throw
                                    // in the middle of a row discards that half-filled object.
                                    results.Add(result);


                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches anything from opening, executing or reading, logs it, and lets
                        // the method continue to its return with the rows gathered so far. The
                        // caller gets no exception.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        // Runs after success or after a logged failure alike, so a connection
                        // opened above is closed even when ExecuteReader or a getter threw.
                        if (initialState != ConnectionState.Open) conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the inner try, such as constructing the
                // context, formatting the query, the connection cast or disposal. The exception is
                // logged and the list, still empty or partly filled, is returned below.
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return results;
        }

        /// <summary>
        /// Returns non-deleted EventLog rows whose TimeStamp lies between start and end, joined to
        /// their User and, where one exists, their Device, with the newest CreatedDate first.
        /// userId, taskId and userGroupId narrow the set unless they are -1, and limit with offset
        /// pages it only when both are set. The result is null after an outer failure; otherwise it
        /// is the rows read before any read error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<EventLogView> ExecuteGetEventLogs(string conString, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int limit = -1, int offset = -1)
        {


            try
            {

                using (var context = GetContextObject(conString))
                {
                    // The list is created inside the using block and returned from there. The null
                    // at the end of the method is reached only through the outer catch.
                    List<EventLogView> results = new List<EventLogView>();
                    // BETWEEN includes both bounds, so an event stamped exactly at start or at end
                    // is kept. User is inner-joined, which drops events whose UserId has no User
                    // row. Device is left-joined, so a missing device gives a NULL
                    // DeviceDescription. {6} receives the ORDER BY text, which is why it is the
                    // last slot in the template.
                    string query = @"select el.EventLogId, el.UserId, el.EventId, el.DeviceId, el.Description, 
                                        el.CreatedDate, el.ModifiedDate, el.TaskId, el.TimeStamp, el.LogType, 
                                        el.IsDeleted, el.ChangedFrom, el.Status, el.PreviousEventLogId, 
                                        el.[WorkTimeInSeconds], el.[TaskStart], el.[TaskEnd], el.[OTStart], el.[OTEnd], el.Lat, el.Lon, el.NextEventLogId, 
                                        el.Address, u.[LoginName], u.[FirstName], u.[LastName], u.[EmployeeId], d.[Description] as [DeviceDescription]
                                        from [EventLog] as el join [User] as u on el.UserId = u.UserId left outer join [Device] as d on el.DeviceId = d.DeviceId
                                        where el.[IsDeleted] = 0 and (el.[TimeStamp] BETWEEN '{0}' AND '{1}') {3} {4} {5} {6}";

                    // Each optional filter starts empty. When its id is not -1 it becomes an AND
                    // clause after the time window: userId 42 gives "and (el.UserId = 42)", while
                    // -1 adds nothing and lets all users through.
                    string userFilter = string.Empty;
                    if (userId != -1)
                    {
                        userFilter = string.Format("and (el.UserId = {0})", userId);
                    }

                    string taskFilter = string.Empty;
                    // taskId tests the EventLog row's own TaskId and is independent of the user
                    // filter, so both can apply at once.
                    if (taskId != -1)
                    {
                        taskFilter = string.Format("and (el.TaskId = {0})", taskId);
                    }

                    string groupFilter = string.Empty;
                    // The group test reads UserGroupId from the joined User row, so it depends on
                    // the inner join to User, not on a column of EventLog.
                    if (userGroupId != -1)
                    {
                        groupFilter = string.Format("and (u.UserGroupId = {0})", userGroupId);
                    }

                    //filters
                    string offSetLimitFilter = string.Empty;
                    //add filters in the sql.
                    if (limit != -1 && offset != -1)
                    {
                        // Paging needs both values. With offset 40 and limit 20, SQL Server skips
                        // the first 40 rows in CreatedDate-descending order and returns the next
                        // 20. OFFSET/FETCH requires an ORDER BY, which is why the ordering travels
                        // in the same fragment.
                        offSetLimitFilter = string.Format("ORDER BY el.CreatedDate desc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                    }
                    else
                    {
                        // With either value at -1, all matching rows come back, still newest
                        // first. string.Format with no arguments returns the text unchanged.
                        offSetLimitFilter = string.Format("ORDER BY el.CreatedDate desc");
                    }

                    long EventType = 2;

                    // start and end fill the quoted literals {0} and {1} in yyyy-MM-dd HH:mm:ss
                    // form, and the user, task, group and paging fragments fill {3} through {6} in
                    // that order. An empty fragment leaves only a space in the text.
                    query = string.Format(query, start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"), EventType, userFilter, taskFilter, groupFilter, offSetLimitFilter);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Same connection handling as the other Execute methods: only a connection
                    // found closed is opened, and only that one is closed in finally.
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start2 = DateTime.Now;
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // All 28 positions are found before the first Read. One key
                                // constant that matches no selected column aborts the query into
                                // the inner catch, and the returned list is empty rather than
                                // null.
                                int eventLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.EventLogId);
                                int userIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.UserId);
                                int eventIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.EventId);
                                int deviceIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.DeviceId);
                                int descriptionPos = reader.GetOrdinal(UtilHelperQueries.Keys.Description);
                                int createdDatePos = reader.GetOrdinal(UtilHelperQueries.Keys.CreatedDate);
                                int modifiedDatePos = reader.GetOrdinal(UtilHelperQueries.Keys.ModifiedDate);
                                int taskIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskId);
                                int timeStampPos = reader.GetOrdinal(UtilHelperQueries.Keys.TimeStamp);
                                int logTypePos = reader.GetOrdinal(UtilHelperQueries.Keys.LogType);
                                int isDeletedPos = reader.GetOrdinal(UtilHelperQueries.Keys.IsDeleted);
                                int changeFormPos = reader.GetOrdinal(UtilHelperQueries.Keys.ChangedFrom);
                                int statusPos = reader.GetOrdinal(UtilHelperQueries.Keys.Status);
                                int prevEvtLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.PrevEvtLogId);
                                int workTimepos = reader.GetOrdinal(UtilHelperQueries.Keys.MinimumWorkTimeSeconds);
                                int taskStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart);
                                int taskEndsPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds);
                                int oTStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTStart);
                                int oTEndPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTEnd);
                                int latPos = reader.GetOrdinal(UtilHelperQueries.Keys.Lat);
                                int lonPos = reader.GetOrdinal(UtilHelperQueries.Keys.Lon);
                                int nextEvtLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.NextEvtLogId);
                                int addressPos = reader.GetOrdinal(UtilHelperQueries.Keys.Address);
                                int loginNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.LoginName);
                                int firstNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstName);
                                int lastNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.LastName);
                                int employeeIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.EmployeeId);
                                int deviceDescriptPos = reader.GetOrdinal(UtilHelperQueries.Keys.DeviceDescription);



                                // Each row builds one EventLogView. The NULL handling below is per
                                // field, so one NULL column never discards the whole row.
                                while (reader.Read())
                                {
                                    List<string> columns = new List<string>();
                                    List<string> columnTypes = new List<string>();
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        columns.Add(reader.GetName(i));
                                        columnTypes.Add(reader.GetFieldType(i).ToString());
                                    }

                                    EventLogView result = new EventLogView();


                                    // Each field from here on has its own try, so a NULL replaces
                                    // only that field. Ids mostly get -1, text gets an empty
                                    // string and dates get DateTime.MinValue. Only
                                    // SqlNullValueException is caught, so a type mismatch still
                                    // ends the read.
                                    try
                                    {
                                        result.EventLogId = reader.GetInt64(eventLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.EventLogId = -1;
                                    }

                                    try
                                    {
                                        result.UserId = reader.GetInt64(userIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.UserId = -1;
                                    }

                                    try
                                    {

                                        result.EventId = reader.GetInt64(eventIdPos);

                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.EventId = -1;
                                    }

                                    try
                                    {

                                        // DeviceId comes from EventLog itself, not from the
                                        // left-joined Device, so a row can have a device id and an
                                        // empty DeviceDescription at the same time.
                                        result.DeviceId = reader.GetInt64(deviceIdPos);

                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.DeviceId = -1;
                                    }

                                    try
                                    {
                                        result.Description = reader.GetString(descriptionPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.Description = string.Empty;
                                    }

                                    try
                                    {
                                        // A NULL CreatedDate becomes DateTime.MinValue. The ORDER
                                        // BY on CreatedDate has already run in SQL, so this
                                        // substitution does not change the row order.
                                        result.CreatedDate = reader.GetDateTime(createdDatePos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.CreatedDate = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        result.ModifiedDate = reader.GetDateTime(modifiedDatePos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.ModifiedDate = DateTime.MinValue;
                                    }

                                    try
                                    {

                                        result.TaskId = reader.GetInt64(taskIdPos);

                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.TaskId = -1;
                                    }

                                    try
                                    {
                                        result.TimeStamp = reader.GetDateTime(timeStampPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.TimeStamp = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        // LogType is read as a 64-bit integer and cast to
                                        // EventLogType with no range check. A stored number that
                                        // matches no member still becomes an EventLogType value,
                                        // and NULL maps to NotDefined.
                                        result.LogType = (EventLogType)reader.GetInt64(logTypePos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.LogType = EventLogType.NotDefined;
                                    }

                                    try
                                    {
                                        // The WHERE clause keeps only rows with IsDeleted = 0, so
                                        // a non-NULL value here reads as false, the same as the
                                        // NULL default.
                                        result.IsDeleted = reader.GetBoolean(isDeletedPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.IsDeleted = false;
                                    }

                                    try
                                    {
                                        result.ChangedFrom = reader.GetInt64(changeFormPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.ChangedFrom = -1;
                                    }

                                    try
                                    {
                                        // Status is the one field whose NULL becomes null instead
                                        // of a numeric sentinel. GetInt32 requires the column to
                                        // be int, not bigint.
                                        result.Status = reader.GetInt32(statusPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.Status = null;
                                    }

                                    try
                                    {
                                        result.PreviousEventLogId = reader.GetInt64(prevEvtLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.PreviousEventLogId = -1;
                                    }

                                    try
                                    {
                                        result.WorkTimeInSeconds = reader.GetInt64(workTimepos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.WorkTimeInSeconds = -1;
                                    }

                                    try
                                    {
                                        // TaskStart must be set before the next block, which reads
                                        // TaskStart's time of day to build TaskEndInSeconds.
                                        result.TaskStart = reader.GetDateTime(taskStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.TaskStart = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        // TaskEnd is an offset in seconds, added to TaskStart's
                                        // time of day. A TaskStart at 08:30 gives 30600 seconds,
                                        // and with a TaskEnd of 3600 TaskEndInSeconds becomes
                                        // 34200. A NULL TaskStart leaves DateTime.MinValue, whose
                                        // time of day is 0, so only the TaskEnd value remains. A
                                        // NULL TaskEnd makes the result 0.
                                        var min = reader.GetInt64(taskEndsPos);
                                        result.TaskEndInSeconds = (long)result.TaskStart.TimeOfDay.TotalSeconds + min;
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.TaskEndInSeconds = 0;
                                    }

                                    try
                                    {
                                        // Both overtime values are copied as read. A NULL gives 0,
                                        // not the -1 used for ids.
                                        result.OTStartInSeconds = reader.GetInt64(oTStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.OTStartInSeconds = 0;
                                    }

                                    try
                                    {
                                        result.OTEndInSeconds = reader.GetInt64(oTEndPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.OTEndInSeconds = 0;
                                    }

                                    try
                                    {
                                        // Lat and Lon are read as strings, so the columns must be
                                        // character types. No numeric parsing happens here, and
                                        // NULL gives an empty string.
                                        result.Lat = reader.GetString(latPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.Lat = string.Empty;
                                    }

                                    try
                                    {
                                        result.Lon = reader.GetString(lonPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.Lon = string.Empty;
                                    }

                                    try
                                    {
                                        result.NextEventLogId = reader.GetInt64(nextEvtLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.NextEventLogId = -1;
                                    }

                                    try
                                    {
                                        // The Address text is copied as stored, with an empty
                                        // string for NULL.
                                        result.Address = reader.GetString(addressPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.Address = string.Empty;
                                    }

                                    try
                                    {
                                        result.LoginName = reader.GetString(loginNamePos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.LoginName = string.Empty;
                                    }

                                    try
                                    {
                                        // Both name parts are read in one try, so a NULL in either
                                        // makes UserName empty instead of half a name. First name
                                        // X and last name Y give "X Y". X with NULL gives "".
                                        string firstName = reader.GetString(firstNamePos);
                                        string lastName = reader.GetString(lastNamePos);
                                        result.UserName = string.Format("{0} {1}", firstName, lastName);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.UserName = string.Empty;
                                    }

                                    try
                                    {
                                        result.EmployeeId = reader.GetString(employeeIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.EmployeeId = string.Empty;
                                    }

                                    try
                                    {
                                        // DeviceDescription comes from the left-joined Device, so
                                        // events with no matching device end up here with an empty
                                        // string.
                                        result.DeviceDescription = reader.GetString(deviceDescriptPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        result.DeviceDescription = string.Empty;
                                    }




                                    results.Add(result);



                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the error and falls through to return the list with the rows read
                        // so far. The null return at the end of the method is never reached from
                        // this handler.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }


                    return results;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }


            // Reached only after the outer catch, for example when creating the context or the
            // connection cast fails. The caller gets null, unlike after a read error, which still
            // yields a list.
            return null;
        }

        /// <summary>
        /// Builds a map from EventId to two strings: the work group ids and the descriptions of
        /// that event's non-deleted work mappings, each joined with UtilHelperQueries.Values.Bar.
        /// The map is returned on every path, empty if the query fails before the first row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, List<string>> ExecuteGetGroupWorks(string conString)
        {
            // Created outside both try blocks so the final return always has a map. Entries added
            // before a failure stay in it.
            Dictionary<long, List<string>> dic = new Dictionary<long, List<string>>();
            try
            {
                using (var context = GetContextObject(conString))
                {
                    // The inner join to EventType drops mappings whose event has no EventType row,
                    // and both DELETED on the mapping and IsDeleted on the type must be 0 for a
                    // row to appear.
                    string query = @"select et.EventId, et.WorkGroupId, et.Description from EventGroupWorkmapping as et join EventType as ets on ets.EventId = et.EventId where et.DELETED = 0 and ets.IsDeleted = 0 order by et.EventId";


                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start = DateTime.Now;
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // The ordinals are looked up by the EventId, WorkGroupId and
                                // Description column names of this query. If a name is missing,
                                // GetOrdinal throws and the map stays empty.
                                int eventIdPos = reader.GetOrdinal("EventId");
                                int workIdPos = reader.GetOrdinal("WorkGroupId");
                                int workPos = reader.GetOrdinal("Description");
                                // sEventId is the EventId of the run being built, and it stays -1
                                // until the first row with a non-NULL EventId is processed.
                                // workIds and works hold that run's two growing strings.
                                long sEventId = -1;
                                long eventId = -1;
                                string works = string.Empty;
                                string workIds = string.Empty;

                                // Rows are merged while the same EventId continues on
                                // consecutive rows; the query orders by EventId, so each EventId
                                // forms one run and is added once.
                                while (reader.Read())
                                {
                                    // workGId and work are reset for each row, so a NULL in this
                                    // row never repeats the value from the previous row.
                                    long? workGId = null;
                                    string work = string.Empty;

                                    try
                                    {
                                        eventId = reader.GetInt64(eventIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {

                                    }

                                    // A row is processed only when eventId is not -1, which is the
                                    // case from the first non-NULL EventId onward.
                                    if (eventId != -1)
                                    {
                                        try
                                        {
                                            // A NULL WorkGroupId leaves workGId null and a NULL
                                            // Description leaves work empty. Such rows still take
                                            // part in the run.
                                            workGId = reader.GetInt64(workIdPos);
                                        }
                                        catch (SqlNullValueException ex)
                                        {

                                        }

                                        try
                                        {
                                            work = reader.GetString(workPos);
                                        }
                                        catch (SqlNullValueException ex)
                                        {

                                        }

                                        if (sEventId == eventId)
                                        {

                                            // Same EventId as the current run, so both strings
                                            // grow by the separator plus the new value. Rows (5,
                                            // 10, A) then (5, 11, B) give 10 Bar 11 and A Bar B. A
                                            // null workGId adds nothing after the separator,
                                            // because concatenating a null long? adds an empty
                                            // string.
                                            workIds = workIds + UtilHelperQueries.Values.Bar +  workGId;
                                            works = works + UtilHelperQueries.Values.Bar + work;
                                        }
                                        else
                                        {
                                            // A new EventId closes the previous run, which is
                                            // stored unless this is the first run (sEventId -1).
                                            // Dictionary.Add throws on a key already present; the
                                            // inner catch logs that and keeps the entries added
                                            // before it.
                                            if (sEventId != -1)
                                            {
                                                dic.Add(sEventId, new List<string>() { workIds, works });
                                            }

                                            // The new run starts with this row. A NULL first
                                            // WorkGroupId makes workIds null, and a later append
                                            // then begins with the separator: null followed by 11
                                            // gives Bar then 11.
                                            workIds = workGId.HasValue ? workGId.Value.ToString() : null;
                                            works = work;

                                            sEventId = eventId;
                                        }

                                    }
                                }

                                // Inside the loop a run is stored only when the next EventId
                                // differs, so the last run is stored here. With rows (5, 10, A),
                                // (5, 11, B), (7, 12, C), key 5 is added in the loop and key 7
                                // here. If no row was processed, sEventId is still -1 and nothing
                                // is added.
                                if (sEventId != -1)
                                {
                                    dic.Add(sEventId, new List<string>() { workIds, works });
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed. The map comes back with the runs completed before
                        // the failure but without the run that was in progress.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return dic;
        }


        /// <summary>
        /// Maps the WorkGroupId of each non-deleted WorkGroupWorkMapping row to its Description.
        /// Rows with a NULL id or a NULL or empty description are skipped. The map is returned on
        /// every path, possibly empty or only partly filled after a logged failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, string> ExecuteGetGroups(string conString)
        {
            Dictionary<long, string> dic = new Dictionary<long, string>();
            try
            {
                using (var context = GetContextObject(conString))
                {
                    // No ORDER BY is used because each row is added on its own. Row order matters
                    // only when two rows share a WorkGroupId, and then which one throws depends on
                    // that order.
                    string query = @"select WorkGroupId, Description from WorkGroupWorkMapping where DELETED = 0";


                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start = DateTime.Now;
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // The id column is located by its WorkGroupId name in this
                                // query.
                                int workGIdPos = reader.GetOrdinal("WorkGroupId");
                                // The description column is found through the shared Description
                                // key constant, whose text must match the selected Description
                                // column.
                                int descPos = reader.GetOrdinal(UtilHelperQueries.Keys.Description);

                                while (reader.Read())
                                {
                                    // -1 and the empty string mark "not read". A NULL leaves them
                                    // in place, and the check below then skips the row.
                                    long workGId = -1;
                                    string workGourp = string.Empty;

                                    List<string> columns = new List<string>();
                                    List<string> columnTypes = new List<string>();


                                    try
                                    {
                                        workGId = reader.GetInt64(workGIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {

                                    }

                                    try
                                    {
                                        workGourp = reader.GetString(descPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {

                                    }

                                    // A WorkGroupId of -1 actually stored in the table cannot be
                                    // told apart from NULL here, so it is skipped too.
                                    if (workGId != -1 && !string.IsNullOrEmpty(workGourp))
                                    {

                                        // Add is used, not the indexer, so a second row with the
                                        // same WorkGroupId throws ArgumentException. The inner
                                        // catch logs it, and the rows after it are not read.
                                        dic.Add(workGId, workGourp);


                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // After logging, the map returns with the pairs added before the failure.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return dic;
        }

        /// <summary>
        /// Returns check-in/check-out pairs for the time window, one CheckInCheckOutHelperView per
        /// row, with user, task and work-time fields from the joined tables. firstEventId sets a
        /// lower bound on EventId, userId, taskId and userGroupId feed the filter fragments, and
        /// limit with offset pages the rows when both are set. A read failure returns the rows read
        /// so far, and a failure outside the read returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteSelect(string conString, long firstEventId, long lastEventId, long userId
            , long userGroupId, long customerId, long taskId, DateTime from, DateTime to, int limit = -1, int offset = -1)
        {

            try
            {
                using (var context = GetContextObject(conString))
                {
                    List<CheckInCheckOutHelperView> result = new List<CheckInCheckOutHelperView>();
                    // The SQL pairs each EventLog row with the row that names it as
                    // PreviousEventLogId. The window applies to the later row's TimeStamp: after
                    // from, up to and including to. events chooses the end time: for Status 1 with
                    // LastEventId -1 a constant DATETIME2 literal, for other statuses with -1 the
                    // newest TimeStamp in EventLog, and otherwise the later event's TimeStamp.
                    // taskinfo resolves tasks through Association's Parent. The final select adds
                    // attendant names and Task work-time columns.
                    string query = @"With eventpair as (
                                                                            insert into @pair
                                                                            select loge.EventId, logcheck.EventId as LastEventId from EventLog as loge
                                                                            join EventLog as logcheck on loge.EventLogId = logcheck.PreviousEventLogId
                                                                            where loge.IsDeleted = 0 and logcheck.IsDeleted = 0 and loge.EventId >= {0} {1}
                                                                            and logcheck.TimeStamp > '{3}' and logcheck.TimeStamp <= '{4}'  {6},
                                                                            events as (select first.* ,(CASE WHEN e.Status = 1
                                                                                            THEN (case when e.LastEventId = -1 then CONVERT(DATETIME2, '2038-10-10')
                                                                                            else (select TimeStamp from EventLog where EventId = e.LastEventId) end)
	                                                                                            ELSE (case when e.LastEventId = -1 THEN (SELECT max(TimeStamp) FROM EventLog)
	                                                                                            else (select TimeStamp from EventLog where EventId = e.LastEventId) end) END) 
	                                                                                            as LastCreatedDate
                                                                                        , e.LastEventId, e.TaskID, e.TaskEnd,
                                                                                        e.status from EventLog as first join @pair as e on first.EventId = e.StartEventId 
                                                                                        where first.IsDeleted = 0 and first.LogType = 3
                                                                                        ), 
                                                                            complete_events as (select first.*, e.EventId as LastEventLogId, e.TimeStamp as LastEventCreationTime from EventLog as first 
                                                                            join events as e 
                                                                            on first.EventId = e.StartEventId and first.TimeStamp = e.LastCreatedDate
                                                                            ),
                                                                            taskinfo as (select DISTINCT case when cata.TaskId is NULL then ce.TaskId
                                                                            else cata.TaskId end as TaskId, cata.UserId 
                                                                            from EventLog as original join @pair as pair on original.EventId = pair.StartEventId
                                                                            left outer join Association as ata on original.TaskId = ata.TaskId
                                                                            left outer join Association  as cata on ata.Parent = cata.TaskId
                                                                            left outer join complete_events as ce on ce.EventId = pair.LastEventId
                                                                            ),
                                                                            complete_events_with_user_info as (
                                                                            select
                                                                             case when ce.TaskID is  null then ci.TaskId
                                                                            else ce.TaskId end as FinalTaskId, ce.*,  swrA.Name, swrA.LoginName, swrA.FirstName, swrA.LastName, swrA.EmployeeId, swrA.UserGroupId, t.MinimumWorkTimeSeconds, t.TaskStart, t.TaskEnd as TaskSpan
                                                                            ,t.OTStart,  t.OTEnd
                                                                            from complete_events as ce
                                                                            left outer join taskinfo as ci
                                                                            on ce.EventId = ci.TaskId
                                                                            join swr_Attendants as swrA
                                                                            on ci.UserId = swrA.UserId Left outer join Task as t on swrA.UserId = t.UserId and ce.TaskID = t.TaskId
                                                                            )

                                                                            select CheckIn.EventLogId as FirstEventLogId, Checkin.TimeStamp as CheckInTS, ComEvt.LastEventLogId as LastEventLogId,
                                                                            ComEvt.LastEventCreationTime as CheckOutTS, ComEvt.Name as [Description], CheckIn.DeviceId, ComEvt.EventId as FirstEventId,
                                                                            CheckIn.ChangedFrom, CheckIn.CreatedDate as FirstEventCreatedDate, ComEvt.LastCreatedDate as LastEventCreatedDate,
                                                                            ComEvt.LastEventId as LastEventId, ComEvt.Status, CheckIn.PreviousEventLogId, CheckIn.EmployeeId, CheckIn.LoginName, CheckIn.FirstName,
                                                                            CheckIn.LastName, CheckIn.EmployeeId, CheckIn.UserGroupId, CheckIn.UserId, ComEvt.FinalTaskId as TaskId, CASE WHEN ComEvt.MinimumWorkTimeSeconds = NULL THEN Null ELSE ComEvt.MinimumWorkTimeSeconds END as MinimumWorkTimeSeconds,    
                                                                            ComEvt.TaskStart as TaskStartSeconds,
                                                                            CASE WHEN ComEvt.TaskSpan = NULL THEN CAST(86399 as bigint) ELSE ComEvt.TaskSpan END as TaskSpanSeconds,
                                                                            CASE WHEN ComEvt.OTStart = NULL THEN CAST(0 as bigint) ELSE ComEvt.OTStart END as OTStartSeconds,
                                                                            CASE WHEN ComEvt.OTEnd = NULL THEN CAST(0 as bigint) ELSE ComEvt.OTEnd END as OTEndSeconds
                                                                            from [complete_events_with_user_info] as ComEvt
                                                                            join EventLog as CheckIn on ComEvt.EventId = CheckIn.EventId
                                                                            left outer join Device as d on CheckIn.DeviceId = d.DeviceId
                                                                            where  CheckIn.IsDeleted = 0 and EventType_EventId != 2 and CheckIn.LogType = 3 {7} {8} {9} {12}
                                                                            {10}";

                    // Fragments that stay empty still fill their placeholders. string.Format
                    // matches arguments by position, so these keep every later argument on its
                    // intended index.
                    string eventIdFilter = string.Empty;
                    string offSetLimitFilter = string.Empty;
                    string tableLogFilter = string.Empty;
                    string userFilter = string.Empty;
                    string userFilter2 = string.Empty;
                    string userFilter3 = string.Empty;
                    string userGroupFilter = string.Empty;

                    //filters
                    //add filters in the sql.
                    if (limit != -1 && offset != -1)
                    {
                        // Paged results are ordered by FirstEventLogId ascending, so offset 0 with
                        // limit 50 returns the 50 lowest ids. Unpaged results use descending
                        // order, so the two modes list rows in opposite directions.
                        offSetLimitFilter = string.Format("ORDER BY FirstEventLogId asc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                    }
                    else
                    {
                        offSetLimitFilter = string.Format("ORDER BY FirstEventLogId desc");
                    }

                    // A real userId produces the same condition for three table aliases, CheckIn,
                    // crt and m. -1 leaves all three empty.
                    if (userId != -1)
                    {
                        userFilter = string.Format("and (CheckIn.UserId = {0})", userId);
                        userFilter2 = string.Format("and (crt.UserId = {0})", userId);
                        userFilter3 = string.Format("and m.UserId = {0}", userId);
                    }

                    string taskFilter = string.Empty;
                    string taskFilter2 = string.Empty;
                    if (taskId != -1)
                    {
                        // taskFilter begins with "and" while taskFilter2 is a bare condition with
                        // no connective, so each fits only a template slot that matches its form.
                        taskFilter = string.Format("and (ct.TaskId = {0})", taskId);
                        taskFilter2 = string.Format("crt.TaskId = {0}", taskId);
                    }

                    if (userGroupId != -1)
                    {
                        // The group condition tests CheckIn.UserGroupId in the final WHERE and
                        // starts with "and" so it can follow the fixed conditions there.
                        userGroupFilter = string.Format("and (CheckIn.UserGroupId = {0})", userGroupId);
                    }

                    // Argument positions: firstEventId {0}, userFilter {1}, from {3}, to {4},
                    // taskFilter {6}, offSetLimitFilter {7}, userFilter2 {8}, tableLogFilter {9},
                    // taskFilter2 {10}, userGroupFilter {11} and userFilter3 {12}. Inserting an
                    // argument shifts every index after it.
                    query = string.Format(query, firstEventId, userFilter, eventIdFilter, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, offSetLimitFilter, userFilter2, tableLogFilter, taskFilter2, userGroupFilter, userFilter3);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start = DateTime.Now;
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // All 22 positions are found before the first Read. Each key
                                // constant must match a selected column name, otherwise GetOrdinal
                                // throws and the method returns an empty list.
                                int taskStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart);
                                int taskEndsPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds);
                                int oTStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTStart);
                                int oTEndPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTEnd);

                                int attendantIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.AttendantId);
                                int checkinPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckInTS);
                                int checkOutPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckOutTS);
                                int customerIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.CustomerId);
                                int descriptionPos = reader.GetOrdinal(UtilHelperQueries.Keys.Description);
                                int deviceIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.DeviceId);
                                int fisrtEventCreatedPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventCreatedDate);
                                int firstEventIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventId);
                                int firstEventLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventLogId);
                                int firstNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstName);
                                int lastEventCreatedPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventCreatedDate);
                                int lastEventIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventId);
                                int lastEventLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventLogId);
                                int lastNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.LastName);
                                int employeeIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.EmployeeId);
                                int taskIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskId);
                                int userIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.UserId);
                                
                                int minWorkPos = reader.GetOrdinal(UtilHelperQueries.Keys.MinimumWorkTimeSeconds);
                               

                                while (reader.Read())
                                {
                                    // One view per row. Field reads below either substitute a
                                    // sentinel for NULL or end the read.
                                    CheckInCheckOutHelperView er = new CheckInCheckOutHelperView();

                                    try
                                    {
                                        // The guarded reads use the usual scheme: -1 for ids,
                                        // DateTime.MinValue for dates and an empty string for
                                        // text.
                                        er.AttendantId = reader.GetInt64(attendantIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.AttendantId = -1;
                                    }
                                    try
                                    {
                                        er.CheckInTS = reader.GetDateTime(checkinPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.CheckInTS = DateTime.MinValue;
                                    }


                                    try
                                    {
                                        er.CheckOutTS = reader.GetDateTime(checkOutPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.CheckOutTS = DateTime.MinValue;
                                    }
                                    // CustomerId has no guard, so a NULL ends the read with the
                                    // rows gathered so far. FirstName, LastName, TaskId, UserId
                                    // and the minimum work time below behave the same way.
                                    er.CustomerId = reader.GetInt64(customerIdPos);

                                    try
                                    {
                                        er.Description = reader.GetString(descriptionPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.Description = string.Empty;
                                    }


                                    try
                                    {
                                        er.DeviceId = reader.GetInt64(deviceIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.DeviceId = -1;
                                    }

                                    try
                                    {
                                        // A NULL task span becomes 24 * 60 * 60 - 1 = 86399
                                        // seconds, the same number the SQL CASE casts to bigint
                                        // for TaskSpanSeconds.
                                        er.TaskSpanSeconds = reader.GetInt64(taskEndsPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskSpanSeconds = 24 * 60 * 60 - 1;
                                    }

                                    try
                                    {
                                        er.FirstEventCreatedDate = reader.GetDateTime(fisrtEventCreatedPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventCreatedDate = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        er.FirstEventId = reader.GetInt64(firstEventIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventId = -1;
                                    }

                                    try
                                    {
                                        er.FirstEventLogId = reader.GetInt64(firstEventLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventLogId = -1;
                                    }
                                    er.FirstName = reader.GetString(firstNamePos);



                                    try
                                    {
                                        er.LastEventCreatedDate = reader.GetDateTime(lastEventCreatedPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventCreatedDate = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        er.LastEventId = reader.GetInt64(lastEventIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventId = -1;
                                    }

                                    try
                                    {
                                        er.LastEventLogId = reader.GetInt64(lastEventLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventLogId = -1;
                                    }



                                    er.LastName = reader.GetString(lastNamePos);


                                    try
                                    {
                                        er.EmployeeId = reader.GetString(employeeIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.EmployeeId = string.Empty;
                                    }

                                    // The selected TaskId column is ComEvt.FinalTaskId. That CASE
                                    // takes the event's own TaskID when present and otherwise the
                                    // TaskId found by taskinfo.
                                    er.TaskId = reader.GetInt64(taskIdPos);
                                    er.UserId = reader.GetInt64(userIdPos);



                                    er.MinWorkTimeSeconds = reader.GetInt64(minWorkPos);

                                    try
                                    {
                                        // The TaskStart column is read as a date/time value, not
                                        // as a number of seconds. NULL becomes DateTime.MinValue.
                                        er.TaskStartSeconds = reader.GetDateTime(taskStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskStartSeconds = DateTime.MinValue;
                                    }

                                    
                                    try
                                    {
                                        // Overtime bounds default to 0, matching the CAST(0 as
                                        // bigint) branches in the SQL CASE expressions.
                                        er.OTStartSeconds = reader.GetInt64(oTStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.OTStartSeconds = 0;
                                    }

                                    try
                                    {
                                        er.OTEndSeconds = reader.GetInt64(oTEndPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.OTEndSeconds = 0;
                                    }

                                    result.Add(er);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while executing or reading is logged, and the list with its
                        // completed rows is returned below.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            // Reached only after the outer catch logged a failure from outside the read.
            return null;

        }


        /// <summary>
        /// Counterpart of ExecuteSelect with the same parameters, filter fragments, paging and row
        /// mapping. The SQL finds the later event through StartEventId and applies the time window
        /// to the first event's TimeStamp instead of the later one's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteSelectForCalender(string conString, long firstEventId, long lastEventId, long userId,
            long userGroupId, long customerId, long taskId, DateTime from, DateTime to, int limit = -1, int offset = -1)
        {


            try
            {
                using (var context = GetContextObject(conString))
                {
                    List<CheckInCheckOutHelperView> result = new List<CheckInCheckOutHelperView>();
                    // events joins each first EventLog row with EventType_EventId 3 to the rows
                    // whose StartEventId equals its EventId, and fetches Code from EventType.
                    // complete_events picks LastCreatedDate with the same Status rules, but from
                    // the joined LastEventCreatedDate instead of a subquery. taskinfo looks up
                    // tasks through Task rather than Association, for originals with
                    // EventType_EventId 1. The final CheckOutTS is LastEventCreatedDate itself.
                    string query = @"With events as(select first.*, e.EventId as LastEventLogId, e.TimeStamp as LastEventCreatedDate, e.Status,( select ET.Code from EventType as ET where et.EventId = first.EventId) as Code from EventLog 
                                            as first 
                                            join EventLog as e on first.EventId = e.StartEventId 
                                            where first.IsDeleted = 0 and e.IsDeleted = 0 and first.EventType_EventId = 3 and first.EventId >={0} {1}
                                            and first.TimeStamp > '{3}' and first.TimeStamp <= '{4}' {6}),
                                         complete_events as(select e.* ,(CASE WHEN Status = 1
                                                                                THEN (case when LastEventLogId = -1 then CONVERT(DATETIME2, '2038-10-10')
                                                                                else LastEventCreatedDate end)
                                                                                ELSE (case when LastEventLogId = -1 THEN (SELECT max(TimeStamp) FROM EventLog)
                                                                                else LastEventCreatedDate end) END) 
                                                                                as LastCreatedDate
                                         , LastEventLogId, LastEventCreatedDate, status from events as e),
                                        taskinfo as (select DISTINCT case when ata.TaskId is NULL then t.TaskId
                                            else ata.TaskId end as TaskId, ata.UserId from EventLog as original 
                                            join complete_events as ce on original.EventId = ce.EventId
                                            left outer join Task as ata on original.TaskId = ata.TaskId
                                            left outer join Task  as cata on ata.Parent = cata.TaskId
                                            left outer join events as e on e.EventId = ce.LastEventLogId
                                            where original.EventType_EventId = 1),

                                         complete_events_with_user_info as (
                                        select
                                         case when ce.TaskID is  null then ci.TaskId
                                        else ce.TaskId end as FinalTaskId, ce.*,  
                                            swrA.Name, swrA.LoginName, swrA.FirstName, swrA.LastName, swrA.EmployeeId, swrA.UserGroupId, t.MinimumWorkTimeSeconds, t.TaskStart, t.TaskEnd as TaskSpan
                                        ,t.OTStart,  t.OTEnd
                                        from complete_events as ce
                                        left outer join taskinfo as ci
                                        on ce.EventId = ci.TaskId
                                        join swr_Attendants as swrA
                                        on ci.UserId = swrA.UserId Left outer join Task as t on swrA.UserId = t.UserId and ce.TaskID = t.TaskId
                                        )

                                        select CheckIn.EventLogId as FirstEventLogId, Checkin.TimeStamp as CheckInTS, ComEvt.LastEventLogId as LastEventLogId,
                                        ComEvt.LastEventCreatedDate as CheckOutTS, ComEvt.[Description] as [Description], CheckIn.DeviceId, ComEvt.EventId as FirstEventId,
                                        CheckIn.ChangedFrom, CheckIn.CreatedDate as FirstEventCreatedDate,ComEvt.LastEventCreatedDate as LastEventCreatedDate,
                                        ComEvt.LastEventLogId as LastEventId, CheckIn.Status, CheckIn.EmployeeId, CheckIn.LoginName, CheckIn.FirstName,
                                        CheckIn.LastName, CheckIn.EmployeeId, CheckIn.UserGroupId, CheckIn.UserId, ComEvt.FinalTaskId as TaskId,
                                        CASE WHEN ComEvt.MinimumWorkTimeSeconds = NULL THEN Null ELSE ComEvt.MinimumWorkTimeSeconds END as MinimumWorkTimeSeconds,    
                                        ComEvt.TaskStart as TaskStartSeconds,
                                        CASE WHEN ComEvt.TaskSpan = NULL THEN CAST(86399 as bigint) ELSE ComEvt.TaskSpan END as TaskSpanSeconds,
                                        CASE WHEN ComEvt.OTStart = NULL THEN CAST(0 as bigint) ELSE ComEvt.OTStart END as OTStartSeconds,
                                        CASE WHEN ComEvt.OTEnd = NULL THEN CAST(0 as bigint) ELSE ComEvt.OTEnd END as OTEndSeconds
                                        from [complete_events_with_user_info] as ComEvt
                                        join EventLog as CheckIn on ComEvt.EventId = CheckIn.EventId
                                        left outer join Device as d on CheckIn.DeviceId = d.DeviceId

                                        where CheckIn.IsDeleted = 0 and (CheckIn.EventType_EventId != 2 and CheckIn.LogType = 3) {7} 
                                        {8} {9} {12}
                                        {10}";

                    string eventIdFilter = string.Empty;
                    string offSetLimitFilter = string.Empty;
                    string tableLogFilter = string.Empty;
                    string userFilter = string.Empty;
                    string userFilter2 = string.Empty;
                    string userFilter3 = string.Empty;
                    string userGroupFilter = string.Empty;

                    //filters
                    //add filters in the sql.
                    if (limit != -1 && offset != -1)
                    {
                        // As in ExecuteSelect, paging sorts ascending and the unpaged result sorts
                        // descending by FirstEventLogId.
                        offSetLimitFilter = string.Format("ORDER BY FirstEventLogId asc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                    }
                    else
                    {
                        offSetLimitFilter = string.Format("ORDER BY FirstEventLogId desc");
                    }

                    if (userId != -1)
                    {
                        userFilter = string.Format("and (CheckIn.UserId = {0})", userId);
                        userFilter2 = string.Format("and (crt.UserId = {0})", userId);
                        userFilter3 = string.Format("and m.UserId = {0}", userId);
                    }

                    string taskFilter = string.Empty;
                    string taskFilter2 = string.Empty;
                    if (taskId != -1)
                    {
                        taskFilter = string.Format("and (ct.TaskId = {0})", taskId);
                        taskFilter2 = string.Format("crt.TaskId = {0}", taskId);
                    }

                    if (userGroupId != -1)
                    {
                        userGroupFilter = string.Format("and (CheckIn.UserGroupId = {0})", userGroupId);
                    }

                    // The argument list matches ExecuteSelect's, so each placeholder receives the
                    // same value as in that method.
                    query = string.Format(query, firstEventId, userFilter, eventIdFilter, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, offSetLimitFilter, userFilter2, tableLogFilter, taskFilter2, userGroupFilter, userFilter3);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            DateTime start = DateTime.Now;
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // Same 22 key lookups as ExecuteSelect, done once before the loop.
                                int taskStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart);
                                int taskEndsPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds);
                                int oTStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTStart);
                                int oTEndPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTEnd);

                                int attendantIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.AttendantId);
                                int checkinPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckInTS);
                                int checkOutPos = reader.GetOrdinal(UtilHelperQueries.Keys.CheckOutTS);
                                int customerIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.CustomerId);
                                int descriptionPos = reader.GetOrdinal(UtilHelperQueries.Keys.Description);
                                int deviceIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.DeviceId);
                                int fisrtEventCreatedPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventCreatedDate);
                                int firstEventIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventId);
                                int firstEventLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstEventLogId);
                                int firstNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.FirstName);
                                int lastEventCreatedPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventCreatedDate);
                                int lastEventIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventId);
                                int lastEventLogIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.LastEventLogId);
                                int lastNamePos = reader.GetOrdinal(UtilHelperQueries.Keys.LastName);
                                int employeeIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.EmployeeId);
                                int taskIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskId);
                                int userIdPos = reader.GetOrdinal(UtilHelperQueries.Keys.UserId);
                                
                                int minWorkPos = reader.GetOrdinal(UtilHelperQueries.Keys.MinimumWorkTimeSeconds);
                                

                                while (reader.Read())
                                {
                                    CheckInCheckOutHelperView er = new CheckInCheckOutHelperView();

                                    try
                                    {
                                        er.AttendantId = reader.GetInt64(attendantIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.AttendantId = -1;
                                    }
                                    try
                                    {
                                        er.CheckInTS = reader.GetDateTime(checkinPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.CheckInTS = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        er.CheckOutTS = reader.GetDateTime(checkOutPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.CheckOutTS = DateTime.MinValue;
                                    }
                                    // Unguarded, as in ExecuteSelect: a NULL CustomerId ends the
                                    // read.
                                    er.CustomerId = reader.GetInt64(customerIdPos);

                                    try
                                    {
                                        er.Description = reader.GetString(descriptionPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.Description = string.Empty;
                                    }

                                    try
                                    {
                                        er.DeviceId = reader.GetInt64(deviceIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.DeviceId = -1;
                                    }

                                    try
                                    {
                                        er.FirstEventCreatedDate = reader.GetDateTime(fisrtEventCreatedPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventCreatedDate = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        er.FirstEventId = reader.GetInt64(firstEventIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventId = -1;
                                    }

                                    try
                                    {
                                        er.FirstEventLogId = reader.GetInt64(firstEventLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.FirstEventLogId = -1;
                                    }
                                    er.FirstName = reader.GetString(firstNamePos);


                                    try
                                    {
                                        er.LastEventCreatedDate = reader.GetDateTime(lastEventCreatedPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventCreatedDate = DateTime.MinValue;
                                    }

                                    try
                                    {
                                        er.LastEventId = reader.GetInt64(lastEventIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventId = -1;
                                    }

                                    try
                                    {
                                        er.LastEventLogId = reader.GetInt64(lastEventLogIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.LastEventLogId = -1;
                                    }

                                    er.LastName = reader.GetString(lastNamePos);


                                    try
                                    {
                                        er.EmployeeId = reader.GetString(employeeIdPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.EmployeeId = string.Empty;
                                    }

                                    er.TaskId = reader.GetInt64(taskIdPos);
                                    er.UserId = reader.GetInt64(userIdPos);

                                    
                                    er.MinWorkTimeSeconds = reader.GetInt64(minWorkPos);

                                    try
                                    {
                                        er.TaskStartSeconds = reader.GetDateTime(taskStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskStartSeconds = DateTime.MinValue;
                                    }
                                    try
                                    {
                                        // Here the task span is read after TaskStartSeconds. Each
                                        // read is independent, so the order only decides which
                                        // exception ends a failing row first. NULL again gives
                                        // 86399.
                                        er.TaskSpanSeconds = reader.GetInt64(taskEndsPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskSpanSeconds = 24 * 60 * 60 - 1;
                                    }
                                    try
                                    {
                                        er.OTStartSeconds = reader.GetInt64(oTStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.OTStartSeconds = 0;
                                    }

                                    try
                                    {
                                        er.OTEndSeconds = reader.GetInt64(oTEndPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.OTEndSeconds = 0;
                                    }

                                    result.Add(er);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged, and the list with its completed rows is returned below.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return null;

        }

        /// <summary>
        /// Reads stored rows from ErrorEvent for one customer and check-in window into
        /// CheckInCheckOutHelperView, reading columns by name with casts instead of typed getters.
        /// limit has no default here, and paging applies only when offset is also given. Returns
        /// null after an outer failure and the rows read so far otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteGetErrorEventsForCalender(string conString, long firstEventId, long lastEventId,
            long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, long dayBeginSeconds, long taskSpanSeconds,
            int limit, int offset = -1)
        {
            try
            {
                using (var context = GetContextObject(conString))
                {
                    List<CheckInCheckOutHelperView> result = new List<CheckInCheckOutHelperView>();
                    // Keeps rows whose FirstEventId is at least {0}, whose CheckInTS is after {3}
                    // and at most {4}, whose LastEventCreatedDate is at most {4}, and whose
                    // CustomerId equals {5}. The left join to EventType on Description = Code adds
                    // no selected column, but an ErrorEvent row appears once for each EventType
                    // row sharing that Code.
                    string query = @"SELECT [AttendantId]
      ,[CheckInTS]
      ,[CheckOutTS]
      ,[CustomerId]
      ,[Description]
      ,[DeviceId]
      ,[FirstEventCreatedDate]
      ,[FirstEventId]
      ,[FirstEventLogId]
      ,[FirstName]
      ,[LastEventCreatedDate]
      ,[LastEventId]
      ,[LastEventLogId]
      ,[LastName]
    ,e.[EmployeeId]
      ,[TaskId]
      ,[UserId]
      ,[MinimumWorkTimeSeconds]
      ,[TaskStartSeconds]
      ,[TaskSpanSeconds]
      ,[OTStartSeconds]
      ,[OTEndSeconds]
  FROM [ErrorEvent] as e left outer join  EventType  as eT on e.Description = ET.Code
   WHERE [FirstEventId] >= {0} and (([CheckInTS] > '{3}' and [CheckInTS] <= '{4}') and [LastEventCreatedDate] <= '{4}') and e.[CustomerId] = {5}
   {10} {6} {7} {8} {11} {9}";

                    string userFilter = string.Empty;
                    string taskFilter = string.Empty;
                    string taskFilter2 = string.Empty;
                    string offSetLimitFilter = string.Empty;

                    // Without both limit and offset no ORDER BY is added, and rows come back in
                    // whatever order SQL Server produces. With both, rows sort by AttendantId then
                    // LastEventId when no user is chosen, and by LastEventId alone for a single
                    // user, all ascending.
                    if (limit != -1 && offset != -1)
                    {
                        if (userId == -1)
                        {
                            offSetLimitFilter = string.Format("ORDER BY [AttendantId] asc, LastEventId asc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                        }
                        else
                        {
                            offSetLimitFilter = string.Format("ORDER BY LastEventId asc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                        }

                    }

                    // The user condition reaches the query through taskFilter2 at {7}. A chosen
                    // task is tested by both taskFilter4 at {10} and taskFilter at {6}, with the
                    // same result.
                    if (userId != -1)
                    {
                        userFilter = string.Format("and (UserId = {0})", userId);
                        taskFilter2 = string.Format("and (UserId = {0})", userId);
                    }

                    string taskFilter3 = string.Empty;
                    string taskFilter4 = string.Empty;
                    if (taskId != -1)
                    {
                        taskFilter = string.Format("and (TaskId = {0})", taskId);
                        taskFilter4 = string.Format("and (TaskId = {0})", taskId);
                    }

                    string userGroupFilter = string.Empty;
                    if (userGroupId != -1)
                    {
                        userGroupFilter = string.Format("and (UserGroupId = {0})", userGroupId);
                    }


                    // Positions: firstEventId {0}, from {3}, to {4}, customerId {5}, taskFilter
                    // {6}, taskFilter2 {7}, taskFilter3 {8}, offSetLimitFilter {9}, taskFilter4
                    // {10} and userGroupFilter {11}. The template puts {9} last, because ORDER BY
                    // with OFFSET must close the statement.
                    query = string.Format(query, firstEventId, userFilter, taskFilter3, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, taskFilter2, taskFilter3, offSetLimitFilter, taskFilter4, userGroupFilter);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    CheckInCheckOutHelperView er = new CheckInCheckOutHelperView();

                                    // The name indexer returns object. A (long) unbox needs a
                                    // bigint column, and DBNull there throws InvalidCastException,
                                    // which ends the read. AttendantId, CustomerId, DeviceId,
                                    // TaskId and UserId use this unguarded form.
                                    er.AttendantId = (long)reader["AttendantId"];
                                    DateTime d1;
                                    // Dates round-trip through text: ToString, then TryParse with
                                    // the current culture. DBNull gives an empty string, TryParse
                                    // fails, and d1 keeps default(DateTime), which equals
                                    // DateTime.MinValue, the same sentinel the typed reads use.
                                    // The default text format also drops fractions of a second.
                                    DateTime.TryParse((reader["CheckInTS"]).ToString(), out d1);
                                    er.CheckInTS = d1;
                                    DateTime d2;
                                    DateTime.TryParse((reader["CheckOutTS"]).ToString(), out d2);
                                    er.CheckOutTS = d2;
                                    er.CustomerId = (long)reader["CustomerId"];
                                    // The as string cast yields null, not an empty string, when
                                    // Description is DBNull or not text.
                                    er.Description = reader["Description"] as string;
                                    er.DeviceId = (long)reader["DeviceId"];
                                    DateTime d3;
                                    DateTime.TryParse((reader["FirstEventCreatedDate"]).ToString(), out d3);
                                    er.FirstEventCreatedDate = d3;
                                    // as long? gives null for DBNull and also for a value of any
                                    // other type, such as int, so both become -1. Only a boxed
                                    // long passes the test and is then unboxed.
                                    if ((reader["FirstEventId"]) as long? == null)
                                    {
                                        er.FirstEventId = -1;
                                    }
                                    else
                                    {
                                        er.FirstEventId = (long)reader["FirstEventId"];
                                    }
                                    if ((reader["FirstEventLogId"]) as long? == null)
                                    {
                                        er.FirstEventLogId = -1;
                                    }
                                    else
                                    {
                                        er.FirstEventLogId = (long)reader["FirstEventLogId"];
                                    }
                                    // A (string) cast on DBNull throws InvalidCastException.
                                    // FirstName and LastName have no guard, so a NULL name ends
                                    // the read.
                                    er.FirstName = (string)reader["FirstName"];

                                    DateTime d4;
                                    DateTime.TryParse((reader["LastEventCreatedDate"]).ToString(), out d4);
                                    er.LastEventCreatedDate = d4;
                                    if ((reader["LastEventId"]) as long? == null)
                                    {
                                        er.LastEventId = -1;
                                    }
                                    else
                                    {
                                        er.LastEventId = (long)reader["LastEventId"];
                                    }
                                    if ((reader["LastEventLogId"]) as long? == null)
                                    {
                                        er.LastEventLogId = -1;
                                    }
                                    else
                                    {
                                        er.LastEventLogId = (long)reader["LastEventLogId"];
                                    }
                                    er.LastName = (string)reader["LastName"];
                                    // EmployeeId is the one text column that tolerates DBNull
                                    // here. The (string) cast throws InvalidCastException, and
                                    // this handler turns that into an empty string.
                                    try
                                    {
                                        er.EmployeeId = (string)reader["EmployeeId"];
                                    }
                                    catch (InvalidCastException ex)
                                    {
                                        er.EmployeeId = string.Empty;
                                    }
                                    er.TaskId = (long)reader["TaskId"];
                                    er.UserId = (long)reader["UserId"];

                                    // These five positions are looked up again on every row.
                                    // Column positions do not change between rows of one result,
                                    // so each lookup returns the same numbers.
                                    int minWorkPos = reader.GetOrdinal(UtilHelperQueries.Keys.MinimumWorkTimeSeconds);
                                    int taskStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart);
                                    int taskEndsPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds);
                                    int oTStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTStart);
                                    int oTEndPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTEnd);
                                    // The minimum work time, task span and both overtime values
                                    // use typed getters without guards, so a NULL in any of them
                                    // ends the read. Unlike ExecuteSelect, there is no 86399 or 0
                                    // fallback here.
                                    er.MinWorkTimeSeconds = reader.GetInt64(minWorkPos);                                    

                                    try
                                    {
                                        er.TaskStartSeconds = reader.GetDateTime(taskStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskStartSeconds = DateTime.MinValue;
                                    }
                                    er.TaskSpanSeconds = reader.GetInt64(taskEndsPos);


                                    er.OTStartSeconds = reader.GetInt64(oTStartPos);
                                    er.OTEndSeconds = reader.GetInt64(oTEndPos);

                                    result.Add(er);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                // Logs a fixed marker naming the method before the exception itself, then null is
                // returned below.
                NLogger.GetLogger(ModuleName.Service).LogError("Error from ExecuteGetErrorEventsForCalender");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return null;

        }

        /// <summary>
        /// Counts the rows of a check-in query for the window by stepping through them, so the
        /// number equals how many rows ExecuteReader returns. There is no paging. A read failure
        /// returns the count reached so far, and a failure outside the read returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ExecuteSelectCount(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to)
        {
            try
            {
                using (var context = GetContextObject(conString))
                {
                    int count = 0;
                    // eventpair joins each first EventLog row to the rows whose StartEventId names
                    // it, with first.TimeStamp after {3} and up to {4}. complete_events computes
                    // CheckOutTS with the same Status and LastEventId rules as ExecuteSelect, and
                    // the outer select keeps only rows with ComEvt.UserStatus = 1.
                    string query = @"    
                            with eventpair as (select first.EventId, e.EventId as LastEventId, e.Status from EventLog as first 
                            join EventLog as e on first.EventId = e.StartEventId where first.IsDeleted = 0 and e.IsDeleted = 0 and first.EventId >={0} {1}
                            and first.TimeStamp > '{3}' and first.TimeStamp <= '{4}' {6}),
                                         complete_events as(select first.Name, first.UserId, first.TimeStamp  , e.DeviceId , e.CreatedDate ,first.ChangedFrom, first.EventId as EventId,
                                         first.PreviousEventLogId, 
                                         (CASE WHEN e.Status = 1
                                         THEN (case when e.LastEventId = -1 then CONVERT(DATETIME2, '2038-10-10')
                                         else (select TimeStamp from EventLog where EventId = e.LastEventId) end)
	                                         ELSE (case when e.LastEventId = -1 THEN (SELECT max(TimeStamp) FROM EventLog)
                                         else (select TimeStamp from EventLog where EventId = e.LastEventId) end) END) 
	                                         as CheckOutTS
                                         , e.LastEventId AS LastEventLogId
	                                        from EventLog as first join eventpair as e on first.EventId = e.EventId
                                                  where first.IsDeleted = 0 and first.LogType = 3
	                                        ), taskinfo as (select DISTINCT case when cata.TaskId is NULL then ce.TaskId
                                                                            else cata.TaskId end as TaskId, cata.UserId 
                                                                            from EventLog as original join eventpair as pair on original.EventId = pair.EventId
                                                                            left outer join Association as ata on original.TaskId = ata.TaskId
                                                                            left outer join Association  as cata on ata.Parent = cata.TaskId
                                                                            left outer join complete_events as ce on ce.EventId = pair.EventId
                                         ),
                                         complete_events_with_user_info as (
                                         select
                                         case when ce.TaskID is  null then ci.TaskId
                                        else ce.TaskId end as FinalTaskId, ce.*, swrA.Name as UserName, swrA.LoginName, swrA.FirstName, swrA.LastName, swrA.EmployeeId, swrA.UserGroupId
                                        from complete_events as ce
                                        left outer join taskinfo as ci
                                        on ce.EventId = ci.TaskId
                                        join swr_Attendants as swrA
                                        on ci.UserId = swrA.UserId
                                        Left outer join Task as t on swrA.UserId = t.UserId and ce.TaskID = t.TaskId
                                        )

                                        select  Name as [Description],ComEvt.LastEventLogId as LastEventLogId, ComEvt.TimeStamp as CheckInTS,
                                        ComEvt.CheckOutTS as CheckOutTS,ComEvt.DeviceId as DeviceId, ComEvt.CreatedDate as FirstEventCreatedDate,
                                         ComEvt.EventId as FirstEventId, ComEvt.ChangedFrom as ChangedFrom, ComEvt.LastEventLogId as LastEventId
                                        , ComEvt.PreviousEventLogId as PreviousEventLogId, ComEvt.EmployeeId as EmployeeId, ComEvt.LoginName as LoginName,
                                        ComEvt.FirstName as FirstName, ComEvt.LastName as LastName,  ComEvt.UserGroupId as UserGroupId, ComEvt.UserId as UserId, ComEvt.FinalTaskId as TaskId from [complete_events_with_user_info] as ComEvt
                                        left outer join Device as d on ComEvt.DeviceId = d.DeviceId
                                        where ComEvt.UserStatus = 1 {7} {8} {9} {11}
                                        {10}";

                    string eventIdFilter = string.Empty;
                    string offSetLimitFilter = string.Empty;
                    string tableLogFilter = string.Empty;
                    string userFilter = string.Empty;
                    string userFilter2 = string.Empty;
                    string userFilter3 = string.Empty;
                    string userGroupFilter = string.Empty;

                    // The user condition is built for the aliases el, tt and m. -1 leaves all
                    // three empty.
                    if (userId != -1)
                    {
                        userFilter = string.Format("and (el.UserId = {0})", userId);
                        userFilter2 = string.Format("and (tt.UserId = {0})", userId);
                        userFilter3 = string.Format("and m.UserId =  {0}", userId);
                    }

                    string taskFilter = string.Empty;
                    string taskFilter2 = string.Empty;
                    if (taskId != -1)
                    {
                        // With a real taskId, both t and tt forms are built. -1 leaves them empty.
                        taskFilter = string.Format("and (t.TaskId = {0})", taskId);
                        taskFilter2 = string.Format("and (tt.TaskId = {0})", taskId);
                    }

                    if (userGroupId != -1)
                    {
                        userGroupFilter = string.Format("and (swrA.UserGroupId = {0})", userGroupId);
                    }

                    // Positions: firstEventId {0}, userFilter {1}, from {3}, to {4}, taskFilter
                    // {6}, userFilter2 {7}, tableLogFilter {8}, taskFilter2 {9}, userGroupFilter
                    // {10} and userFilter3 {11}.
                    query = string.Format(query, firstEventId, userFilter, eventIdFilter, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, userFilter2, tableLogFilter, taskFilter2, userGroupFilter, userFilter3);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                // Only the row count matters. No column is read, so NULLs and
                                // column types cannot raise errors inside this loop.
                                while (reader.Read())
                                {
                                    count++;

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    // Returned from inside the using, after finally has put the connection back in
                    // its prior state.
                    return count;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return 0;

        }

        /// <summary>
        /// Returns one aggregate for a user group: the COUNT of UserId over the group's attendants
        /// joined to their tasks, computed in SQL and read from the single result column. The
        /// result is 0 when the query fails outside the read or yields no row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ExecuteSelectCountAll(string conString, long userGroupId)
        {
            try
            {
                using (var context = GetContextObject(conString))
                {
                    long count = 0;
                    // The users CTE keeps at most 300 attendant-task rows, ordered by Name with
                    // OFFSET 0 ROWS FETCH NEXT 300 ROWS ONLY, so the count covers only those rows.
                    // The later joins can still multiply or drop them. {0} appears twice and both
                    // times receives userGroupId.
                    string query = string.Format(@"with users as(SELECT distinct swra.*, ta.TaskId from swr_Attendants as swra left outer join swr_Users as u on (swra.LoginName = u.LoginName and u.PermanentState = 0 and u.TransientState >= 0) 
                                            join Association as ta on swra.UserId = ta.UserId
                                                                                where ta.UserType = 0 and swra.UserGroupId = {0} order by Name asc OFFSET 0 ROWS FETCH NEXT 300 ROWS ONLY)
		                                                                                
                                                        select count(u.UserId) AS EventLogCount from users as u join Task as t on u.TaskId = t.TaskId and (u.UserId = t.UserId AND t.ParentType = 900)
		                                                                                left outer join Association as ta on t.TaskId = ta.TaskId and ta.UserType = 0
		                                                                                left outer join swr_Attendants as tas on ta.UserId = tas.UserId and tas.UserGroupId = {0}
		                                                                                left outer join MinimumWorkTimeMapping as m on m.TaskId = t.TaskId and u.UserId = m.UserId
		                                                                                where t.ParentType = 900", userGroupId);



                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // COUNT returns one row, so this loop runs once.
                                    // Convert.ToInt64 accepts the int value COUNT produces.
                                    count = Convert.ToInt64(reader[0]);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return (int)count;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return 0;

        }

        /// <summary>
        /// Counts Association rows for group groupId's attendants with UserStatus 1 whose task runs
        /// under a shift with RestrictIn = 1 and whose Start or End lies in the window. Returns a
        /// long. The result is 0 after an outer failure or when no row comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long ExecuteSelectCountIn(string conString, long groupId, DateTime from, DateTime to)
        {
            try
            {
                using (var context = GetContextObject(conString))
                {
                    long count = 0;
                    // BETWEEN is inclusive, so a task starting exactly at from or ending exactly
                    // at to is counted. A task whose Start is before from and whose End is after
                    // to matches neither BETWEEN and is not counted. Rows with TaskType 700 are
                    // excluded.
                    string query = string.Format(@"with users as (SELECT distinct swra.*, ta.TaskId from swr_Attendants as swra left outer join swr_Users as u on (swra.LoginName = u.LoginName and u.PermanentState = 0 and u.TransientState >= 0) 
                                            join Association as ta on swra.UserId = ta.UserId
                                                                                where ta.UserType = 0 and swra.UserStatus = 1  and swra.UserGroupId = {0})         
		                                                        select count(ta.TaskType) from users as u join Association  as ta on u.UserId = ta.UserId and ta.UserType =0 
		                                                        join Task as t on ta.TaskId = t.TaskId join Schedule as s on t.ScheduleId = s.ScheduleId 
		                                                        join [swr_Shift] as shift on s.ShiftId = shift.Shift_Id
		                                                        where ta.TaskType != 700 and shift.RestrictIn = 1 and shift.RestrictIn = 1 and (t.Start between '{1}' and '{2}' or t.[End] 
		                                                        between '{1}' and '{2}')", groupId, from.ToString("yyyy-MM-dd HH:mm:ss"),
                                                        to.ToString("yyyy-MM-dd HH:mm:ss"));



                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // The single COUNT row sets count once. If no row arrives,
                                    // count stays 0.
                                    count = Convert.ToInt64(reader[0]);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return count;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return 0;

        }

        /// <summary>
        /// Same ErrorEvent conditions and name-based mapping as ExecuteGetErrorEventsForCalender.
        /// It differs in having no EventType join, in the order of the template slots, and in
        /// paging descending instead of ascending.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteGetErrorEvents(string conString, long firstEventId, long lastEventId,
            long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, long dayBeginSeconds, long taskSpanSeconds,
            int limit, int offset = -1)
        {
            try
            {
                using (var context = GetContextObject(conString))
                {
                    List<CheckInCheckOutHelperView> result = new List<CheckInCheckOutHelperView>();
                    // Without the EventType join, each matching ErrorEvent row appears once.
                    // EmployeeId comes straight from ErrorEvent.
                    string query = @"SELECT [AttendantId]
      ,[CheckInTS]
      ,[CheckOutTS]
      ,[CustomerId]
      ,[Description]
      ,[DeviceId]
      ,[FirstEventCreatedDate]
      ,[FirstEventId]
      ,[FirstEventLogId]
      ,[FirstName]
      ,[LastEventCreatedDate]
      ,[LastEventId]
      ,[LastEventLogId]
      ,[LastName]
      ,[TaskId]
      ,[UserId]
    ,[EmployeeId]
      ,[MinimumWorkTimeSeconds]
      ,[TaskStartSeconds]
      ,[TaskSpanSeconds]
      ,[OTStartSeconds]
      ,[OTEndSeconds]
  FROM [ErrorEvent] WHERE [FirstEventId] >= {0} and (([CheckInTS] > '{3}' and [CheckInTS] <= '{4}') and [LastEventCreatedDate] <= '{4}') and [CustomerId] = {5}
   {9} {10} {6} {7} {8} {11}";

                    string userFilter = string.Empty;
                    string taskFilter = string.Empty;
                    string taskFilter2 = string.Empty;
                    string taskFilter3 = string.Empty;
                    string taskFilter4 = string.Empty;
                    string offSetLimitFilter = string.Empty;
                    string userFilter2 = string.Empty;

                    if (limit != -1 && offset != -1)
                    {
                        if (userId == -1)
                        {
                            // Paging sorts descending here: AttendantId then LastEventId when no
                            // user is chosen, LastEventId alone for one user. Without both limit
                            // and offset there is no ORDER BY.
                            offSetLimitFilter = string.Format("ORDER BY [AttendantId] desc, LastEventId desc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                        }
                        else
                        {
                            offSetLimitFilter = string.Format("ORDER BY LastEventId desc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                        }
                    }

                    if (userId != -1)
                    {
                        userFilter = string.Format("and (UserId = {0})", userId);
                        userFilter2 = string.Format("and (tt.UserId = {0})", userId);
                    }

                    if (taskId != -1)
                    {
                        taskFilter = string.Format("and (TaskId = {0})", taskId);
                        taskFilter2 = string.Format("and (tt.TaskId = {0})", taskId);
                    }

                    string userGroupFilter = string.Empty;
                    if (userGroupId != -1)
                    {
                        userGroupFilter = string.Format("and (UserGroupId = {0})", userGroupId);
                    }


                    // Positions: firstEventId {0}, from {3}, to {4}, customerId {5}, taskFilter
                    // {6}, userFilter2 {7}, taskFilter4 {8}, offSetLimitFilter {9}, taskFilter2
                    // {10} and userGroupFilter {11}.
                    query = string.Format(query, firstEventId, userFilter, taskFilter3, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, userFilter2, taskFilter4, offSetLimitFilter, taskFilter2, userGroupFilter);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    CheckInCheckOutHelperView er = new CheckInCheckOutHelperView();

                                    // The mapping follows ExecuteGetErrorEventsForCalender line by
                                    // line: unbox casts for ids, text round trips for dates, and
                                    // -1 for an event id that is not a boxed long.
                                    er.AttendantId = (long)reader["AttendantId"];
                                    DateTime d1;
                                    DateTime.TryParse((reader["CheckInTS"]).ToString(), out d1);
                                    er.CheckInTS = d1;
                                    DateTime d2;
                                    DateTime.TryParse((reader["CheckOutTS"]).ToString(), out d2);
                                    er.CheckOutTS = d2;
                                    er.CustomerId = (long)reader["CustomerId"];
                                    er.Description = reader["Description"] as string;
                                    er.DeviceId = (long)reader["DeviceId"];
                                    DateTime d3;
                                    DateTime.TryParse((reader["FirstEventCreatedDate"]).ToString(), out d3);
                                    er.FirstEventCreatedDate = d3;
                                    if ((reader["FirstEventId"]) as long? == null)
                                    {
                                        er.FirstEventId = -1;
                                    }
                                    else
                                    {
                                        er.FirstEventId = (long)reader["FirstEventId"];
                                    }
                                    if ((reader["FirstEventLogId"]) as long? == null)
                                    {
                                        er.FirstEventLogId = -1;
                                    }
                                    else
                                    {
                                        er.FirstEventLogId = (long)reader["FirstEventLogId"];
                                    }
                                    er.FirstName = (string)reader["FirstName"];

                                    DateTime d4;
                                    DateTime.TryParse((reader["LastEventCreatedDate"]).ToString(), out d4);
                                    er.LastEventCreatedDate = d4;
                                    if ((reader["LastEventId"]) as long? == null)
                                    {
                                        er.LastEventId = -1;
                                    }
                                    else
                                    {
                                        er.LastEventId = (long)reader["LastEventId"];
                                    }
                                    if ((reader["LastEventLogId"]) as long? == null)
                                    {
                                        er.LastEventLogId = -1;
                                    }
                                    else
                                    {
                                        er.LastEventLogId = (long)reader["LastEventLogId"];
                                    }
                                    er.LastName = (string)reader["LastName"];
                                    try
                                    {
                                        er.EmployeeId = (string)reader["EmployeeId"];
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.EmployeeId = string.Empty;
                                    }
                                    er.TaskId = (long)reader["TaskId"];
                                    er.UserId = (long)reader["UserId"];

                                    int minWorkPos = reader.GetOrdinal(UtilHelperQueries.Keys.MinimumWorkTimeSeconds);
                                    int taskStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart);
                                    int taskEndsPos = reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds);
                                    int oTStartPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTStart);
                                    int oTEndPos = reader.GetOrdinal(UtilHelperQueries.Keys.OTEnd);
                                    // As in the other ErrorEvent reader, these numeric reads have
                                    // no guard, and only TaskStart falls back to
                                    // DateTime.MinValue.
                                    er.MinWorkTimeSeconds = reader.GetInt64(minWorkPos);

                                    try
                                    {
                                        er.TaskStartSeconds = reader.GetDateTime(taskStartPos);
                                    }
                                    catch (SqlNullValueException ex)
                                    {
                                        er.TaskStartSeconds = DateTime.MinValue;
                                    }
                                    er.TaskSpanSeconds = reader.GetInt64(taskEndsPos);


                                    er.OTStartSeconds = reader.GetInt64(oTStartPos);
                                    er.OTEndSeconds = reader.GetInt64(oTEndPos);

                                    result.Add(er);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error from ExecuteGetErrorEvents");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return null;

        }


        /// <param name="orderBy">Use column name in the select block to orderby, not the actual table column name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ActiveUserView> ExecuteSelectUsersWithStatusForGroup(string conString, List<long> userIdGroupIds
            , DateTime modifiedAfter, string orderBy, bool loadImage, bool loadBlockedUsers = true, int limit = -1, int offset = -1, bool calculateStatus = false
            , bool isAutoCheckOutEnabled = false, bool isDescending = false)
        {
            // Lists the attendants of the given groups with their task row, last log time and
            // finger, face and iris map counts as ActiveUserView entries. Only tasks modified
            // after modifiedAfter, or whose parent is deleted, are kept. orderBy is first reduced
            // to a known column name and then optionally made descending, and IsOnline is derived
            // only when calculateStatus is set. Returns null after an outer failure.
            try
            {
                // orderBy is pasted into ORDER BY as raw text, and the switch limits it to the
                // listed key names. case labels must be compile-time constants, so these Keys
                // members are const strings.
                switch (orderBy)
                {
                    case UtilHelperQueries.Keys.EventId:
                    case UtilHelperQueries.Keys.UserId:
                    case UtilHelperQueries.Keys.SystemId:
                    case UtilHelperQueries.Keys.LoginName:
                    case UtilHelperQueries.Keys.FirstName:
                    case UtilHelperQueries.Keys.LastName:
                    case UtilHelperQueries.Keys.EmailAddress:
                    case UtilHelperQueries.Keys.ProfilePicture:
                    case UtilHelperQueries.Keys.Status:
                    case UtilHelperQueries.Keys.CreatedDate:
                    case UtilHelperQueries.Keys.TimeStamp:
                    case UtilHelperQueries.Keys.ModifiedDate:
                    case UtilHelperQueries.Keys.EmployeeId:
                    case UtilHelperQueries.Keys.StringField2:
                    case UtilHelperQueries.Keys.StringField3:
                    case UtilHelperQueries.Keys.StringField4:
                    case UtilHelperQueries.Keys.StringField5:
                    case UtilHelperQueries.Keys.LongField1:
                    case UtilHelperQueries.Keys.LongField2:
                    case UtilHelperQueries.Keys.LongField3:
                    case UtilHelperQueries.Keys.LongField4:
                    case UtilHelperQueries.Keys.LongField5:
                        break;
                    // Name becomes FirstName and LastEventId becomes EventId.
                    case UtilHelperQueries.Keys.Name:
                        orderBy = UtilHelperQueries.Keys.FirstName;
                        break;
                    case UtilHelperQueries.Keys.LastEventId:
                        orderBy = UtilHelperQueries.Keys.EventId;
                        break;
                    // Any other value, including null, becomes ModifiedDate, because a switch on a
                    // null string takes the default branch.
                    default:
                        orderBy = UtilHelperQueries.Keys.ModifiedDate;
                        break;

                }

                // The suffix is added after the switch, so it is never checked against the list: a
                // key text X becomes "X desc", and that whole text is what {3} receives.
                if (isDescending)
                {
                    orderBy = orderBy + " desc";
                }

                using (var context = GetContextObject(conString))
                {
                    // Created inside the using block. The null at the end of the method is
                    // returned only when the outer catch ran.
                    List<ActiveUserView> result = new List<ActiveUserView>();
                    // {0} is the comma-joined id list and is used in every IN clause. {1} receives
                    // the paging text after the ordering. {2} receives the modifiedAfter text, and {3} receives the
                    // checked orderBy. The three enrolment subqueries are left-joined, so a user
                    // without enrolments still appears, with NULL counts.
                    string query = @"With users as (SELECT DISTINCT swra.*, ta.TaskId from swr_Attendants as swra left outer join swr_Users as u on (swra.LoginName = u.LoginName and u.PermanentState = 0 and u.TransientState >= 0) 
                                            join Association as ta on swra.UserId = ta.UserId
                                                                                where ta.UserType = 0 and swra.UserGroupId in ({0})  order by {3} OFFSET 0 ROWS)
		                                                                                select u.*, v.LastLogTime, t.MinimumWorkTimeSeconds, FingerCount, FaceCount, IrisCount from users as u join Task as t on u.TaskId = t.TaskId and (u.UserId = t.UserId AND t.ParentType = 900)
		                                                                                left outer join (select eventid as EventId, MAX(TimeStamp) as LastLogTime from EventLog where UserId in({0}) group by EventId)
		                                                                                as v on u.LastEventId = v.EventId
		                                                                                left outer join (select UserId, COUNT(UserId) as FingerCount from FingerPrintMap where UserId in ( {0}) group by UserId ) as tf on u.UserId = tf.UserId
		                                                                                left outer join (select UserId, COUNT(UserId) as FaceCount from FaceMap where UserId in ( {0}) group by UserId) as tff on u.UserId = tff.UserId
		                                                                                left outer join (select UserId, COUNT(UserId) as IrisCount from IrisMap where UserId in ( {0}) group by UserId) as tfff on u.UserId = tfff.UserId
		                                                                                where t.ParentType = 900  and (t.ModifiedDate > CONVERT(DATETIME2, '{2}') or t.ParentDeleted = 1) order by {3} {1}";

                    // The users CTE ends with order by {3} OFFSET 0 ROWS because SQL Server
                    // accepts ORDER BY inside a CTE only together with TOP, OFFSET or FOR XML.
                    // That inner order does not fix the output order, which is why the outer
                    // select repeats order by {3}.
                    string offSetLimitFilter = string.Empty;
                    string loadBlockedUsersFilter = string.Empty;

                    //add filters in the sql.
                    if (!loadBlockedUsers)
                    {
                        loadBlockedUsersFilter = "and DisablePassword = 0 ";
                    }
                    else
                    {
                        loadBlockedUsersFilter = "and DisablePassword = 1";
                    }

                    if (limit != -1 && offset != -1)
                    {
                        // The paging text starts with a comma because it follows order by {3},
                        // adding AttendantId desc as a second sort key before OFFSET/FETCH. With
                        // orderBy X, offset 20 and limit 10, the tail reads "order by X ,
                        // AttendantId desc OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY;". Without
                        // paging, only "order by X" remains.
                        offSetLimitFilter = string.Format(", AttendantId desc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                    }

                    // Ids 3, 8 and 12 give "3,8,12". An empty list gives IN (), which SQL Server
                    // rejects; the inner catch logs that error and an empty list is returned.
                    string resultUserGroupIdString = string.Join(",", userIdGroupIds);
                    string profileImage = loadImage ? ",u.Photo" : string.Empty;

                    query = string.Format(query, resultUserGroupIdString, offSetLimitFilter,
                         modifiedAfter.ToString("yyyy-MM-dd HH:mm:ss"), orderBy, profileImage, loadBlockedUsersFilter);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // These stay at DateTime.MinValue and Int64.MinValue unless
                                    // calculateStatus is set and the task columns hold values. The
                                    // IsOnline test below requires both to have changed.
                                    DateTime lastEventLogCreatedDateTime = DateTime.MinValue;
                                    long lastEventLogTaskId = Int64.MinValue;
                                    ActiveUserView temp = new ActiveUserView();

                                    // reader[name] as long? is null for DBNull and for any
                                    // non-bigint value, and either case gives -1. Otherwise the
                                    // value is read again through its ordinal.
                                    if (!(reader[UtilHelperQueries.Keys.EventId] as long?).HasValue)
                                    {
                                        temp.LastEventId = -1;
                                    }
                                    else
                                    {
                                        temp.LastEventId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.EventId));
                                    }

                                    if (!(reader[UtilHelperQueries.Keys.TaskId] as long?).HasValue)
                                    {
                                        temp.TaskId = -1;
                                    }
                                    else
                                    {
                                        temp.TaskId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.TaskId));
                                    }

                                    // Because && short-circuits, the TaskStart and TaskEnds
                                    // columns are touched only when calculateStatus is true. A
                                    // result without them still works when it is false.
                                    if (calculateStatus
                                       && reader[UtilHelperQueries.Keys.TaskStart] != System.DBNull.Value)
                                    {
                                        lastEventLogCreatedDateTime = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart));


                                        if ((reader[UtilHelperQueries.Keys.TaskEnds] as long?).HasValue)
                                        {
                                            lastEventLogTaskId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds));
                                        }

                                    }

                                    // CustomerId, UserId and LoginName have no DBNull check, so a
                                    // NULL there throws SqlNullValueException and ends the read.
                                    temp.CustomerId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.CustomerId));
                                    temp.UserId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.UserId));
                                    // Nullable text columns follow one pattern: a DBNull test
                                    // through the indexer, then GetString at the looked-up
                                    // ordinal, with an empty string for NULL.
                                    if (reader[UtilHelperQueries.Keys.SystemId] == System.DBNull.Value)
                                    {
                                        temp.SystemId = string.Empty;
                                    }
                                    else
                                    {
                                        temp.SystemId = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.SystemId));
                                    }

                                    temp.LoginName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.LoginName));

                                    if (reader[UtilHelperQueries.Keys.FirstName] == System.DBNull.Value)
                                    {
                                        temp.FirstName = string.Empty;
                                    }
                                    else
                                    {
                                        temp.FirstName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.FirstName));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LastName] == System.DBNull.Value)
                                    {
                                        temp.LastName = string.Empty;
                                    }
                                    else
                                    {
                                        temp.LastName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.LastName));
                                    }
                                    if (reader[UtilHelperQueries.Keys.EmailAddress] == System.DBNull.Value)
                                    {
                                        temp.EmailAddress = string.Empty;
                                    }
                                    else
                                    {
                                        temp.EmailAddress = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.EmailAddress));
                                    }
                                    // The photo column is read only when loadImage is true. DBNull
                                    // gives a null Photo; any other value is cast to byte[], which
                                    // requires a binary column.
                                    if (loadImage)
                                    {
                                        object photo = reader[UtilHelperQueries.Keys.ProfilePicture];

                                        if (photo == DBNull.Value)
                                        {
                                            temp.Photo = null;
                                        }
                                        else
                                        {
                                            temp.Photo = (byte[])photo;
                                        }
                                    }


                                    // Status is unboxed to long and cast to UserStatus, so the
                                    // column must be bigint. DBNull or another type throws
                                    // InvalidCastException and ends the read.
                                    temp.Status = (UserStatus)(long)reader[UtilHelperQueries.Keys.Status];

                                    if (reader[UtilHelperQueries.Keys.CreatedDate] == System.DBNull.Value)
                                    {
                                        temp.CreatedDate = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.CreatedDate = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.CreatedDate));
                                    }

                                    if (reader[UtilHelperQueries.Keys.ModifiedDate] == System.DBNull.Value)
                                    {
                                        temp.ModifiedDate = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.ModifiedDate = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.ModifiedDate));
                                    }

                                    if (reader[UtilHelperQueries.Keys.TimeStamp] == System.DBNull.Value)
                                    {
                                        temp.LastLogTime = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.LastLogTime = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.TimeStamp));
                                    }

                                    // The EmployeeId column goes into StringField1. The extra
                                    // string and long fields are set only for non-NULL values and
                                    // otherwise keep what a new ActiveUserView holds.
                                    if (reader[UtilHelperQueries.Keys.EmployeeId] != System.DBNull.Value)
                                    {
                                        temp.StringField1 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.EmployeeId));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField2] != System.DBNull.Value)
                                    {
                                        temp.StringField2 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField2));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField3] != System.DBNull.Value)
                                    {
                                        temp.StringField3 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField3));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField4] != System.DBNull.Value)
                                    {
                                        temp.StringField4 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField4));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField5] != System.DBNull.Value)
                                    {
                                        temp.StringField5 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField5));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField1] != System.DBNull.Value)
                                    {
                                        temp.LongField1 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField1));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField2] != System.DBNull.Value)
                                    {
                                        temp.LongField2 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField2));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField3] != System.DBNull.Value)
                                    {
                                        temp.LongField3 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField3));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField4] != System.DBNull.Value)
                                    {
                                        temp.LongField4 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField4));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField5] != System.DBNull.Value)
                                    {
                                        temp.LongField5 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField5));
                                    }
                                    // A NULL DisablePassword reads as false.
                                    if (reader[UtilHelperQueries.Keys.DisablePassword] != System.DBNull.Value)
                                    {
                                        temp.DisablePassword = reader.GetBoolean(reader.GetOrdinal(UtilHelperQueries.Keys.DisablePassword));
                                    }
                                    else
                                    {
                                        temp.DisablePassword = false;
                                    }

                                    // COUNT in the map subqueries yields int, hence GetInt32
                                    // followed by a widening cast. A user missing from a map table
                                    // gets NULL from the left join and a count of 0.
                                    if (reader[UtilHelperQueries.Keys.FingerCount] == System.DBNull.Value)
                                    {
                                        temp.FingerCount = 0;
                                    }
                                    else
                                    {
                                        temp.FingerCount = (long)reader.GetInt32(reader.GetOrdinal(UtilHelperQueries.Keys.FingerCount));
                                    }

                                    if (reader[UtilHelperQueries.Keys.FaceCount] == System.DBNull.Value)
                                    {
                                        temp.FaceCount = 0;
                                    }
                                    else
                                    {
                                        temp.FaceCount = (long)reader.GetInt32(reader.GetOrdinal(UtilHelperQueries.Keys.FaceCount));
                                    }

                                    if (reader[UtilHelperQueries.Keys.IrisCount] == System.DBNull.Value)
                                    {
                                        temp.IrisCount = 0;
                                    }
                                    else
                                    {
                                        temp.IrisCount = (long)reader.GetInt32(reader.GetOrdinal(UtilHelperQueries.Keys.IrisCount));


                                    }

                                    // Defaults to false, so every path that fails a condition
                                    // below leaves the user offline.
                                    temp.IsOnline = false;

                                    // All five conditions must hold: calculateStatus, a
                                    // LastLogTime, LastEventId equal to 1, and both task values
                                    // read above. LastLogTime must also be no earlier than
                                    // midnight today minus 48 hours. At 15:00 on day D the
                                    // threshold is 00:00 on D-2, so a log at 09:00 on D-2
                                    // qualifies and one at 23:00 on D-3 does not.
                                    if (calculateStatus
                                        && temp.LastLogTime != DateTime.MinValue
                                        && temp.LastEventId == 1
                                        && lastEventLogCreatedDateTime != DateTime.MinValue
                                        && lastEventLogTaskId != Int64.MinValue)
                                    {
                                        DateTime threshholdTime = DateTime.Now.Date.AddHours(-48);

                                        if (temp.LastLogTime >= threshholdTime)
                                        {
                                            temp.IsOnline = true;


                                        }
                                    }

                                    result.Add(temp);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged, and the list with its completed rows is returned below.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return null;
        }

        /// <param name="orderBy">Use column name in the select block to orderby, not the actual table column name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ActiveUserView> ExecuteSelectUsersWithUpdatedEventLogForGroup(string conString, List<long> userIdGroupIds
            , DateTime eventLogModifiedAfter, string orderBy, bool loadImage, int limit = -1, int offset = -1, bool calculateStatus = false
            , bool isAutoCheckOutEnabled = false, bool isDescending = false)
        {
            // Counterpart of ExecuteSelectUsersWithStatusForGroup that keeps attendants whose last
            // log time is after eventLogModifiedAfter, instead of filtering on task modification.
            // orderBy goes through the same switch and descending suffix, and the row mapping
            // repeats that method field by field. Returns null after an outer failure.
            try
            {
                // Same mapping as the group-status method: listed keys pass, Name becomes
                // FirstName, LastEventId becomes EventId, and anything else becomes ModifiedDate.
                switch (orderBy)
                {
                    case UtilHelperQueries.Keys.EventId:
                    case UtilHelperQueries.Keys.UserId:
                    case UtilHelperQueries.Keys.SystemId:
                    case UtilHelperQueries.Keys.LoginName:
                    case UtilHelperQueries.Keys.FirstName:
                    case UtilHelperQueries.Keys.LastName:
                    case UtilHelperQueries.Keys.EmailAddress:
                    case UtilHelperQueries.Keys.ProfilePicture:
                    case UtilHelperQueries.Keys.Status:
                    case UtilHelperQueries.Keys.CreatedDate:
                    case UtilHelperQueries.Keys.TimeStamp:
                    case UtilHelperQueries.Keys.ModifiedDate:
                    case UtilHelperQueries.Keys.EmployeeId:
                    case UtilHelperQueries.Keys.StringField2:
                    case UtilHelperQueries.Keys.StringField3:
                    case UtilHelperQueries.Keys.StringField4:
                    case UtilHelperQueries.Keys.StringField5:
                    case UtilHelperQueries.Keys.LongField1:
                    case UtilHelperQueries.Keys.LongField2:
                    case UtilHelperQueries.Keys.LongField3:
                    case UtilHelperQueries.Keys.LongField4:
                    case UtilHelperQueries.Keys.LongField5:
                        break;
                    case UtilHelperQueries.Keys.Name:
                        orderBy = UtilHelperQueries.Keys.FirstName;
                        break;
                    case UtilHelperQueries.Keys.LastEventId:
                        orderBy = UtilHelperQueries.Keys.EventId;
                        break;
                    default:
                        orderBy = UtilHelperQueries.Keys.ModifiedDate;
                        break;

                }

                if (isDescending)
                {
                    orderBy = orderBy + " desc";
                }


                using (var context = GetContextObject(conString))
                {
                    List<ActiveUserView> result = new List<ActiveUserView>();
                    // v holds, per EventId, the latest TimeStamp among EventLog rows whose UserId
                    // is in the id list, and it joins on the attendant's LastEventId. The WHERE
                    // compares v.LastLogTime, so an attendant with no matching EventLog row has
                    // NULL there, the comparison is not true, and the row is dropped. The users
                    // CTE has no ORDER BY, so it needs no OFFSET.
                    string query = @"

                                    With users as (select Distinct swra.*, ta.TaskId from swr_Attendants as swra 
                                    left outer join swr_Users as u on (swra.LoginName = u.LoginName and u.PermanentState = 0 and u.TransientState >= 0) 
                                            join Association as ta on (swra.UserId = ta.UserId)                                            
                                            where ta.UserType = 0 and swra.UserGroupId in ({0})                                            
                                                )
                                                select u.*, v.LastLogTime, t.MinimumWorkTimeSeconds, FingerCount, FaceCount, IrisCount 
                                            from users as u join Task as t on u.TaskId = t.TaskId and (u.UserId = t.UserId AND t.ParentType = 900)
		                                    left outer join (select eventid as EventId, MAX(TimeStamp) as LastLogTime from EventLog where UserId in({0}) group by EventId)
		                                    as v on u.LastEventId = v.EventId
                                            left outer join (select UserId, COUNT(UserId) as FingerCount from FingerPrintMap where UserId in ( {0}) group by UserId ) as tf on u.UserId = tf.UserId
                                                    left outer join (select UserId, COUNT(UserId) as FaceCount from FaceMap where UserId in ( {0}) group by UserId) as tff on u.UserId = tff.UserId
                                                    left outer join (select UserId, COUNT(UserId) as IrisCount from IrisMap where UserId in ( {0}) group by UserId) as tfff on u.UserId = tfff.UserId
                                                    where t.ParentType = 900 and v.LastLogTime > CONVERT(DATETIME2, '{2}') 										
										order by {3} {4}";

                    string offSetLimitFilter = string.Empty;

                    if (limit != -1 && offset != -1)
                    {
                        offSetLimitFilter = string.Format("ORDER BY AttendantId desc OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY;", offset, limit);
                    }

                    string resultUserGroupIdString = string.Join(",", userIdGroupIds);
                    string profileImage = loadImage ? ",u.Photo" : string.Empty;

                    // Positions: id list {0}, paging text {1}, eventLogModifiedAfter {2}, orderBy
                    // {3} and photo column text {4}. The template's final clause is order by {3}
                    // {4}.
                    query = string.Format(query, resultUserGroupIdString, offSetLimitFilter,
                         eventLogModifiedAfter.ToString("yyyy-MM-dd HH:mm:ss"), orderBy, profileImage);

                    DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState initialState = conn.State;
                    try
                    {
                        if (initialState != ConnectionState.Open)
                            conn.Open();  // open connection if not already open
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = query;
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    DateTime lastEventLogCreatedDateTime = DateTime.MinValue;
                                    long lastEventLogTaskId = Int64.MinValue;
                                    ActiveUserView temp = new ActiveUserView();

                                    // A missing or non-bigint EventId gives LastEventId -1, which
                                    // also keeps IsOnline false below.
                                    if (!(reader[UtilHelperQueries.Keys.EventId] as long?).HasValue)
                                    {
                                        temp.LastEventId = -1;
                                    }
                                    else
                                    {
                                        temp.LastEventId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.EventId));
                                    }

                                    if (!(reader[UtilHelperQueries.Keys.TaskId] as long?).HasValue)
                                    {
                                        temp.TaskId = -1;
                                    }
                                    else
                                    {
                                        temp.TaskId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.TaskId));
                                    }

                                    // The task columns are read only when calculateStatus is true,
                                    // as in the group-status method.
                                    if (calculateStatus
                                        && reader[UtilHelperQueries.Keys.TaskStart] != System.DBNull.Value)
                                    {
                                        lastEventLogCreatedDateTime = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.TaskStart));


                                        if ((reader[UtilHelperQueries.Keys.TaskEnds] as long?).HasValue)
                                        {
                                            lastEventLogTaskId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.TaskEnds));
                                        }

                                    }

                                    temp.CustomerId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.CustomerId));
                                    temp.UserId = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.UserId));
                                    if (reader[UtilHelperQueries.Keys.SystemId] == System.DBNull.Value)
                                    {
                                        temp.SystemId = string.Empty;
                                    }
                                    else
                                    {
                                        temp.SystemId = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.SystemId));
                                    }

                                    temp.LoginName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.LoginName));

                                    if (reader[UtilHelperQueries.Keys.FirstName] == System.DBNull.Value)
                                    {
                                        temp.FirstName = string.Empty;
                                    }
                                    else
                                    {
                                        temp.FirstName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.FirstName));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LastName] == System.DBNull.Value)
                                    {
                                        temp.LastName = string.Empty;
                                    }
                                    else
                                    {
                                        temp.LastName = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.LastName));
                                    }
                                    if (reader[UtilHelperQueries.Keys.EmailAddress] == System.DBNull.Value)
                                    {
                                        temp.EmailAddress = string.Empty;
                                    }
                                    else
                                    {
                                        temp.EmailAddress = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.EmailAddress));
                                    }
                                    if (loadImage)
                                    {
                                        object photo = reader[UtilHelperQueries.Keys.ProfilePicture];

                                        if (photo == DBNull.Value)
                                        {
                                            temp.Photo = null;
                                        }
                                        else
                                        {
                                            temp.Photo = (byte[])photo;
                                        }
                                    }
                                    

                                    // Unguarded unbox, so the Status column must be a non-NULL
                                    // bigint for the row to be read.
                                    temp.Status = (UserStatus)(long)reader[UtilHelperQueries.Keys.Status];

                                    if (reader[UtilHelperQueries.Keys.CreatedDate] == System.DBNull.Value)
                                    {
                                        temp.CreatedDate = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.CreatedDate = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.CreatedDate));
                                    }

                                    if (reader[UtilHelperQueries.Keys.ModifiedDate] == System.DBNull.Value)
                                    {
                                        temp.ModifiedDate = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.ModifiedDate = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.ModifiedDate));
                                    }

                                    if (reader[UtilHelperQueries.Keys.TimeStamp] == System.DBNull.Value)
                                    {
                                        temp.LastLogTime = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        temp.LastLogTime = reader.GetDateTime(reader.GetOrdinal(UtilHelperQueries.Keys.TimeStamp));
                                    }

                                    if (reader[UtilHelperQueries.Keys.EmployeeId] != System.DBNull.Value)
                                    {
                                        temp.StringField1 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.EmployeeId));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField2] != System.DBNull.Value)
                                    {
                                        temp.StringField2 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField2));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField3] != System.DBNull.Value)
                                    {
                                        temp.StringField3 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField3));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField4] != System.DBNull.Value)
                                    {
                                        temp.StringField4 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField4));
                                    }
                                    if (reader[UtilHelperQueries.Keys.StringField5] != System.DBNull.Value)
                                    {
                                        temp.StringField5 = reader.GetString(reader.GetOrdinal(UtilHelperQueries.Keys.StringField5));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField1] != System.DBNull.Value)
                                    {
                                        temp.LongField1 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField1));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField2] != System.DBNull.Value)
                                    {
                                        temp.LongField2 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField2));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField3] != System.DBNull.Value)
                                    {
                                        temp.LongField3 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField3));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField4] != System.DBNull.Value)
                                    {
                                        temp.LongField4 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField4));
                                    }
                                    if (reader[UtilHelperQueries.Keys.LongField5] != System.DBNull.Value)
                                    {
                                        temp.LongField5 = reader.GetInt64(reader.GetOrdinal(UtilHelperQueries.Keys.LongField5));
                                    }
                                    if (reader[UtilHelperQueries.Keys.DisablePassword] != System.DBNull.Value)
                                    {
                                        temp.DisablePassword = reader.GetBoolean(reader.GetOrdinal(UtilHelperQueries.Keys.DisablePassword));
                                    }
                                    else
                                    {
                                        temp.DisablePassword = false;
                                    }

                                    temp.IsOnline = false;

                                    // Same IsOnline rule as the group-status method:
                                    // calculateStatus, LastEventId 1, all three values read, and a
                                    // LastLogTime no earlier than 48 hours before today's
                                    // midnight.
                                    if (calculateStatus
                                        && temp.LastLogTime != DateTime.MinValue
                                        && temp.LastEventId == 1
                                        && lastEventLogCreatedDateTime != DateTime.MinValue
                                        && lastEventLogTaskId != Int64.MinValue)
                                    {
                                        DateTime threshholdTime = DateTime.Now.Date.AddHours(-48);

                                        if (temp.LastLogTime >= threshholdTime)
                                        {
                                            temp.IsOnline = true;
                                            

                                        }
                                    }

                                    result.Add(temp);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged, and the list with its completed rows is returned below.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                    finally
                    {
                        if (initialState != ConnectionState.Open) conn.Close();
                    }

                    return result;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return null;

        }
            /// <summary>
        /// Maps each user id to the comma-separated descriptions of the shifts (tasks) of the user's
        /// groups (the twin of the SQLite CheckInCheckOutQry.GetUserShiftMapForGroup).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, string> LoadShifts(string conString)
        {
            // Assigning through the indexer overwrites on a repeated key, although GROUP BY
            // already yields one row per UserId. A NULL aggregate becomes a null value through the
            // as string cast.
            var map = new Dictionary<long, string>();
            // STRING_AGG joins with commas the Description of every task linked to any of the
            // user's groups. A task reached through two of the user's groups appears twice, since
            // nothing removes duplicates. A user with no task link produces no row and no entry.
            foreach (var row in ReadRows(conString, "SELECT UUG.[UserId], STRING_AGG(T.[Description], ',') FROM [UserToUserGroup] AS UUG " +
                "INNER JOIN [TaskToUserGroup] AS TUG ON TUG.[UserGroupId] = UUG.[UserGroupId] INNER JOIN [Task] AS T ON T.[TaskId] = TUG.[TaskId] GROUP BY UUG.[UserId]"))
                map[Convert.ToInt64(row[0])] = row[1] as string;
            return map;
        }

        /// <summary>
        /// Maps each user id to its groups: element 0 the comma-separated group ids, element 1 the
        /// matching names (the twin of the SQLite CheckInCheckOutQry.ExecuteSelectUsersUserGroupFields).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, List<string>> LoadUserGroupIdsAndName(string conString)
        {
            // Element 0 holds the ids and element 1 the names. Convert.ToString turns DBNull into
            // an empty string, so neither element is null.
            var map = new Dictionary<long, List<string>>();
            // Ids are cast to nvarchar(20), wide enough for any bigint: the longest,
            // -9223372036854775808, has 20 characters. A user in groups 3 and 8 gets the text 3,8
            // in element 0.
            foreach (var row in ReadRows(conString, "SELECT UUG.[UserId], STRING_AGG(CAST(UG.[UserGroupId] AS nvarchar(20)), ','), STRING_AGG(UG.[Name], ',') FROM [UserToUserGroup] AS UUG " +
                "INNER JOIN [UserGroup] AS UG ON UG.[UserGroupId] = UUG.[UserGroupId] GROUP BY UUG.[UserId]"))
                map[Convert.ToInt64(row[0])] = new List<string> { Convert.ToString(row[1]), Convert.ToString(row[2]) };
            return map;
        }

        /// <summary>
        /// Runs query on a new context and returns every row as an object array of its column
        /// values. Unlike the Execute methods it has no catch, so errors reach its caller instead
        /// of being logged here.
        /// </summary>
        private static List<object[]> ReadRows(string conString, string query)
        {
            var rows = new List<object[]>();
            using (var context = GetContextObject(conString))
            {
                DbConnection conn = ((System.Data.Entity.Core.EntityClient.EntityConnection)((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                // Opened without checking the state, because the context was created just above
                // and its connection has not been used. finally closes it whether the read
                // succeeds or throws.
                conn.Open();
                try
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = query;
                        using (DbDataReader reader = cmd.ExecuteReader())
                            while (reader.Read())
                            {
                                // A new array per row, sized to FieldCount, so the list entries
                                // share no storage. GetValues copies the row's values in column
                                // order, with DBNull.Value for NULLs.
                                var row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                rows.Add(row);
                            }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            // The list is complete before the context is disposed, so callers work only with the
            // copied values.
            return rows;
        }
    }
}
