/*
 * Runs SQLite queries for attendance data: a day's roster items, event logs, paired check-ins and
 * check-outs, error days, devices, tasks, group memberships and user lists. Each query method
 * builds its own NCheckDbContext through CreateContext, takes the DbConnection beneath its
 * EntityConnection, runs the SQL and maps reader rows into view objects, turning unreadable
 * columns mostly into -1, empty strings or DateTime.MinValue. Filters are mostly written into the
 * SQL text with string.Format, an id of -1 meaning no filter. Failures are logged through NLogger
 * and end in null, 0 or the rows read so far, except where ReadRows lets them reach the caller.
 */
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Holds no fields: every call builds and disposes its own context, so calls share no
    /// connection or state. Every method except ReadRows carries MethodImplOptions.NoInlining,
    /// which stops the JIT from inlining it, so each keeps its own frame in stack traces.
    /// </summary>
    public static class CheckInCheckOutQry
    {
        /// <summary>
        /// A null or empty conString selects the parameterless NCheckDbContext constructor, and any
        /// other string goes to the string constructor unchanged, so passing string.Empty gets
        /// whatever default setup the context has. The caller owns the returned context and must
        /// dispose it; every method here does so with a using block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NCheckDbContext CreateContext(string conString)
        {
            if (string.IsNullOrEmpty(conString))
            {
                return new NCheckDbContext();
            }
            else
            {
                return new NCheckDbContext(conString);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            // Binding is by name, so a placeholder such as @day can appear many times in one query
            // and still needs only one parameter.
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Returns one row per roster item of the given user on the day of timeStamp, with its shift,
        /// each stamped with that day as selectedDate. On any failure the error is logged and the rows
        /// read so far are returned, so the caller never gets null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ShiftSelectionQryResult> ExecuteSelectInShift(string conString, long userId, DateTime timeStamp)
        {
            // Created before both try blocks so that the same list is returned whether the read
            // finishes, stops part way on an exception, or never starts because the context or
            // connection could not be used.
            List<ShiftSelectionQryResult> results = new List<ShiftSelectionQryResult>();
            try
            {
                // The context serves only to reach its store connection; no entity query runs
                // through it, and it is disposed when the block ends.
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // The user's roster items on the day of timeStamp: every roster active that day whose
                    // item for the day (DayNumber counted from the roster's StartDate, 7 a cycle, cycles
                    // repeating Repetition times) names the user or one of the user's groups, with its
                    // shift's start and end on that day.
                    string query = "SELECT S.ScheduleId, date(@day, '-' || S.CycleDay || ' days') AS InstanceStart, " +
                        "CAST(S.CycleNumber AS REAL) AS CurrentCycleNumber, CAST(S.DayNumber AS REAL) AS DayNumber, @day AS selectedDate, " +
                        "SH.TaskId AS ShiftId, SG.UserGroupId, @userId AS UserId, SH.RestrictIn, SH.ShiftStart, SH.ShiftEnd, " +
                        "SH.ShiftStart AS CheckInStart, SH.ShiftEnd AS CheckInEnd, 0.0 AS TimeDiff " +
                        "FROM (SELECT ScheduleId, n % (7 * Repetition) AS CycleDay, (n / 7) % Repetition AS CycleNumber, n % 7 AS DayNumber " +
                        "FROM (SELECT ScheduleId, Repetition, CAST(julianday(@day) - julianday(date(StartDate)) AS INTEGER) AS n FROM Schedule " +
                        "WHERE date(StartDate) <= @day AND (EndDate IS NULL OR date(EndDate) >= @day))) AS S " +
                        "JOIN ScheduleItem AS SG ON SG.ScheduleId = S.ScheduleId AND SG.CycleNumber = S.CycleNumber AND SG.DayNumber = S.DayNumber " +
                        "JOIN (SELECT TaskId, RestrictIn, datetime(@day, '+' || StartSeconds || ' seconds') AS ShiftStart, " +
                        "datetime(@day, '+' || (StartSeconds + IFNULL(SpanSeconds, 0)) || ' seconds') AS ShiftEnd FROM Task) AS SH ON SH.TaskId = SG.Shift " +
                        "WHERE SG.UserId = @userId OR SG.UserGroupId IN (SELECT UserGroupId FROM UserToUserGroup WHERE UserId = @userId)";
                    // Reaches the provider's DbConnection by viewing the context as
                    // IObjectContextAdapter, taking the ObjectContext's connection as an
                    // EntityConnection and reading its StoreConnection, so the raw SQL runs
                    // without the EF model. This cast sits outside the inner try, so an
                    // InvalidCastException here is logged by the outer catch instead.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // The state is captured before anything touches the connection; it decides
                    // both whether to open it here and whether the finally closes it, so a
                    // connection found already open is left open.
                    ConnectionState state = connection.State;
                    try
                    {
                        if (state != ConnectionState.Open)
                        {
                            connection.Open();
                        }
                        // The command, and the reader inside it, are disposed at the end of their
                        // blocks, before the finally closes the connection.
                        using (DbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = query;
                            // @day is the date alone as yyyy-MM-dd text; the time of day in
                            // timeStamp is dropped, so any moment of a day returns that day's
                            // rows. SQLite's date, datetime and julianday functions in the query
                            // read this text, and the same value comes back as selectedDate.
                            AddParameter(command, "@day", timeStamp.ToString("yyyy-MM-dd"));
                            // @userId is bound as a long and tested twice in the query: directly
                            // against ScheduleItem.UserId and through the UserToUserGroup
                            // subquery, so a user is matched personally or through any group he
                            // belongs to.
                            AddParameter(command, "@userId", userId);
                            using (DbDataReader reader = command.ExecuteReader())
                            {
                                // Ordinals are resolved once, before the loop. GetOrdinal throws
                                // for a name missing from the result, so the aliases in the SQL
                                // and these strings have to change together; such a failure is
                                // logged by the catch below and no rows are returned.
                                int scheduleIdOrdinal = reader.GetOrdinal("ScheduleId");
                                // InstanceStart is @day minus CycleDay days, the first day of the
                                // current run through the roster's repetitions. Example:
                                // Repetition 2 and @day 20 days after StartDate give n = 20 and
                                // CycleDay = 20 % 14 = 6, so InstanceStart falls 14 days after
                                // StartDate.
                                int instanceStartOrdinal = reader.GetOrdinal("InstanceStart");
                                // CurrentCycleNumber and DayNumber are cast to REAL in the SQL and
                                // read back with GetDouble; they hold whole numbers, so the cast
                                // to long below loses nothing. Example: n = 20 with Repetition 2
                                // gives CycleNumber (20 / 7) % 2 = 0 and DayNumber 20 % 7 = 6, and
                                // only the ScheduleItem with that pair is joined.
                                int cycleNumberOrdinal = reader.GetOrdinal("CurrentCycleNumber");
                                int dayNumberOrdinal = reader.GetOrdinal("DayNumber");
                                // selectedDate is the @day text echoed back by the query, read
                                // here as a DateTime at midnight of that day.
                                int selectedDateOrdinal = reader.GetOrdinal("selectedDate");
                                int shiftIdOrdinal = reader.GetOrdinal("ShiftId");
                                // UserGroupId comes from the matched ScheduleItem row; the
                                // existing catch below covers the items that name a user rather
                                // than a group.
                                int userGroupIdOrdinal = reader.GetOrdinal("UserGroupId");
                                int userIdOrdinal = reader.GetOrdinal("UserId");
                                int restrictInOrdinal = reader.GetOrdinal("RestrictIn");
                                // ShiftStart is midnight of @day plus the task's StartSeconds, and
                                // ShiftEnd adds SpanSeconds too. Example: StartSeconds 28800 with
                                // SpanSeconds 32400 gives 08:00:00 and 17:00:00 on @day. A NULL
                                // SpanSeconds counts as 0, so the shift ends when it starts, and a
                                // sum past 86400 seconds lands on the next day.
                                int shiftStartOrdinal = reader.GetOrdinal("ShiftStart");
                                int shiftEndOrdinal = reader.GetOrdinal("ShiftEnd");
                                // CheckInStart and CheckInEnd repeat ShiftStart and ShiftEnd in
                                // the SQL, and TimeDiff is the constant 0.0, so these four columns
                                // carry no data of their own.
                                int checkInStartOrdinal = reader.GetOrdinal("CheckInStart");
                                int checkInEndOrdinal = reader.GetOrdinal("CheckInEnd");
                                int timeDiffOrdinal = reader.GetOrdinal("TimeDiff");
                                // One result per joined row: a roster that names the user
                                // personally and also one of his groups on the same day yields a
                                // row for each matching item.
                                while (reader.Read())
                                {
                                    // The getters in this initializer are unguarded: a NULL in any
                                    // of these columns throws out of the loop to the catch below,
                                    // which logs it, and the list keeps only the rows added
                                    // before.
                                    ShiftSelectionQryResult result = new ShiftSelectionQryResult()
                                    {
                                        ScheduleId = reader.GetInt64(scheduleIdOrdinal),
                                        InstanceStart = reader.GetDateTime(instanceStartOrdinal),
                                        CurrentCycleNumber = (long)reader.GetDouble(cycleNumberOrdinal),
                                        DayNumber = (long)reader.GetDouble(dayNumberOrdinal),
                                        selectedDate = reader.GetDateTime(selectedDateOrdinal),
                                        ShiftId = reader.GetInt64(shiftIdOrdinal)
                                    };
                                    // A roster item that names the user has no UserGroupId: the NULL
                                    // raises InvalidCastException on the typed getter, and the catch
                                    // turns it into -1 instead of dropping the row.
                                    try
                                    {
                                        result.UserGroupId = reader.GetInt64(userGroupIdOrdinal);
                                    }
                                    catch (InvalidCastException)
                                    {
                                        result.UserGroupId = (long)-1;
                                    }
                                    try
                                    {
                                        // UserId echoes the bound @userId back, so every row
                                        // carries the userId argument; the -1 fallback mirrors the
                                        // one for UserGroupId.
                                        result.UserId = reader.GetInt64(userIdOrdinal);
                                    }
                                    catch (InvalidCastException)
                                    {
                                        result.UserId = (long)-1;
                                    }
                                    // RestrictIn and the four time columns are read without
                                    // guards, so a NULL task start or an unparsable datetime ends
                                    // the read as described for the initializer above.
                                    result.RestrictIn = reader.GetBoolean(restrictInOrdinal);
                                    result.ShiftStart = reader.GetDateTime(shiftStartOrdinal);
                                    result.ShiftEnd = reader.GetDateTime(shiftEndOrdinal);
                                    result.CheckInStart = reader.GetDateTime(checkInStartOrdinal);
                                    result.CheckInEnd = reader.GetDateTime(checkInEndOrdinal);
                                    result.TimeDiff = reader.GetDouble(timeDiffOrdinal);
                                    // A row is added only after every field has been set, so the
                                    // list never holds a half-filled result.
                                    results.Add(result);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures while opening, executing or reading are logged here and not
                        // rethrown, so the finally still runs and the method goes on to return the
                        // rows read before the failure.
                        NLogger.GetLogger(ModuleName.Service).LogException(exception);
                    }
                    finally
                    {
                        // Closes only a connection this method opened, mirroring the check before
                        // Open.
                        if (state != ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception outerException)
            {
                // Catches what the inner block cannot, such as failures building the context, the
                // cast to EntityConnection or disposal; results is then empty or holds rows
                // already read.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // Never null: an empty list means either no roster item for the user that day or a
            // failure that was logged.
            return results;
        }

        /// <summary>
        /// Reads EventLog rows of LogType 2 with CreatedDate between start and end, both inclusive,
        /// adding each user's login name, first and last name, StringField1 and the device
        /// description, ordered by UserId and then newest first. userId, taskId and userGroupId
        /// narrow the rows unless they are -1, and paging applies only when limit and offset are
        /// both set. Returns null after an outer failure and a possibly partial list after a read
        /// failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<EventLogView> ExecuteGetEventLogs(string conString, long taskId, long userId, long userGroupId, DateTime start, DateTime end, int limit = -1, int offset = -1)
        {
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so a failure before this point ends in the outer
                    // catch and returns null rather than an empty list.
                    List<EventLogView> eventLogViews = new List<EventLogView>();
                    // The columns added to EventLog.* come from correlated subqueries on User and
                    // Device, each NULL when no row matches. Slots: {0} and {1} are the
                    // CreatedDate bounds, {2} the log type, {3} to {5} the user, task and group
                    // filters, and {6} the paging clause, all inserted as plain text by
                    // string.Format. == is SQLite's other spelling of =.
                    string query = "SELECT EventLog.* ,  \r\n                               \r\n             " +
                        "                        (SELECT U.LoginName FROM [User] AS U Where U.UserId = EventLog.UserId) AS LoginName,\r\n                               \r\n " +
                        "                               (SELECT U.FirstName FROM [User] AS U Where U.UserId = EventLog.UserId) AS UserFName,\r\n    " +
                        "                           \r\n                               (SELECT U.LastName FROM [User] AS U Where U.UserId = EventLog.UserId)" +
                        " AS UserLName,\r\n                               (SELECT U.StringField1 FROM [User] AS U Where U.UserId = EventLog.UserId) AS EmpId,\r\n                " +
                        "              (SELECT D.Description FROM [Device] AS D Where D.DeviceId = EventLog.DeviceId) AS DeviceDescription\r\n                        " +
                        "       FROM [EventLog]\r\n                               WHERE EventLog.CreatedDate >= '{0}' AND EventLog.CreatedDate <= '{1}'" +
                        "\r\n                       AND EventLog.LogType == {2}  \r\n                                  {3}\r\n                         " +
                        "         {4} {5}\r\n                         ORDER BY EventLog.UserId, EventLog.CreatedDate DESC {6}";
                    string groupFilter = string.Empty;
                    string limitClause = string.Empty;
                    // Paging needs both values; with either left at -1 every matching row is
                    // returned. Example: limit 50 and offset 100 give LIMIT 50 OFFSET 100, rows
                    // 101 to 150 of the ordered result.
                    if (limit != -1 && offset != -1)
                    {
                        limitClause = string.Format("LIMIT {0} OFFSET {1}", limit, offset);
                    }
                    else
                    {
                        // Formatting an empty format string yields an empty string, so the {6}
                        // slot stays blank and the query ends after ORDER BY.
                        limitClause = string.Format("", Array.Empty<object>());
                    }
                    // Matches the event's user through UserGroupMapper with an IN subquery, so a
                    // user mapped to the group twice still yields each event once; -1 leaves the
                    // filter out.
                    if (userGroupId != (long)-1)
                    {
                        groupFilter = string.Format(" AND EventLog.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    string taskFilter = string.Empty;
                    if (taskId != (long)-1)
                    {
                        // With taskId -1 rows of every task are listed; otherwise only events
                        // logged against that TaskId.
                        taskFilter = string.Format(" AND EventLog.TaskId = {0}", taskId);
                    }
                    string userFilter = string.Empty;
                    if (userId != (long)-1)
                    {
                        // With userId -1 every user's events are listed; otherwise the rows are
                        // restricted to that UserId.
                        userFilter = string.Format(" AND EventLog.UserId = {0}", userId);
                    }
                    // logType is fixed at 2 and fills the {2} slot, so only EventLog rows of that
                    // type are ever listed by this method.
                    int logType = 2;
                    // start and end go in as quoted yyyy-MM-dd HH:mm:ss text without fractions of
                    // a second, and both comparisons include the bound. The array order must
                    // follow the placeholder numbers {0} to {6} in the query.
                    string commandText = string.Format(query, new object[] { start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"), logType, userFilter, taskFilter, groupFilter, limitClause });
                    // Same route to the store connection as in ExecuteSelectInShift; a failed cast
                    // here is caught by the outer catch and the method returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState state = connection.State;
                    try
                    {
                        // The inner try logs failures and falls through to the finally and the
                        // return, so a failure part way through the read still returns the rows
                        // gathered so far.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    // Ordinals are looked up once per reader; the names must match
                                    // EventLog's own columns, as returned by EventLog.*, and the
                                    // five aliases added in the query.
                                    int eventLogIdOrdinal = reader.GetOrdinal("EventLogId");
                                    int userIdOrdinal = reader.GetOrdinal("UserId");
                                    int eventIdOrdinal = reader.GetOrdinal("EventId");
                                    int deviceIdOrdinal = reader.GetOrdinal("DeviceId");
                                    int descriptionOrdinal = reader.GetOrdinal("Description");
                                    int createdDateOrdinal = reader.GetOrdinal("CreatedDate");
                                    int modifiedDateOrdinal = reader.GetOrdinal("ModifiedDate");
                                    int taskIdOrdinal = reader.GetOrdinal("TaskId");
                                    int timeStampOrdinal = reader.GetOrdinal("TimeStamp");
                                    int logTypeOrdinal = reader.GetOrdinal("LogType");
                                    int isDeletedOrdinal = reader.GetOrdinal("IsDeleted");
                                    int changedFromOrdinal = reader.GetOrdinal("ChangedFrom");
                                    int statusOrdinal = reader.GetOrdinal("Status");
                                    int previousEventLogIdOrdinal = reader.GetOrdinal("PreviousEventLogId");
                                    int workTimeOrdinal = reader.GetOrdinal("WorkTimeInSeconds");
                                    int taskStartOrdinal = reader.GetOrdinal("TaskStart");
                                    int taskEndOrdinal = reader.GetOrdinal("TaskEndInSeconds");
                                    int otStartOrdinal = reader.GetOrdinal("OTStartInSeconds");
                                    int otEndOrdinal = reader.GetOrdinal("OTEndInSeconds");
                                    int latOrdinal = reader.GetOrdinal("Lat");
                                    int lonOrdinal = reader.GetOrdinal("Lon");
                                    int nextEventLogIdOrdinal = reader.GetOrdinal("NextEventLogId");
                                    int addressOrdinal = reader.GetOrdinal("Address");
                                    int loginNameOrdinal = reader.GetOrdinal("LoginName");
                                    int firstNameOrdinal = reader.GetOrdinal("UserFName");
                                    int lastNameOrdinal = reader.GetOrdinal("UserLName");
                                    int employeeIdOrdinal = reader.GetOrdinal("EmpId");
                                    int deviceDescriptionOrdinal = reader.GetOrdinal("DeviceDescription");
                                    while (reader.Read())
                                    {
                                        // Each field below is read in its own try, so a NULL or an
                                        // unexpected type in one column gives that field its
                                        // fallback instead of dropping the row: -1 for ids, empty
                                        // string for text, DateTime.MinValue for dates.
                                        EventLogView eventLogView = new EventLogView();
                                        try
                                        {
                                            eventLogView.EventLogId = reader.GetInt64(eventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.EventLogId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.UserId = reader.GetInt64(userIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.UserId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.EventId = reader.GetInt64(eventIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.EventId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.DeviceId = reader.GetInt64(deviceIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.DeviceId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.Description = reader.GetString(descriptionOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.Description = string.Empty;
                                        }
                                        try
                                        {
                                            eventLogView.CreatedDate = reader.GetDateTime(createdDateOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.CreatedDate = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            eventLogView.ModifiedDate = reader.GetDateTime(modifiedDateOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.ModifiedDate = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            eventLogView.TaskId = reader.GetInt64(taskIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.TaskId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.TimeStamp = reader.GetDateTime(timeStampOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.TimeStamp = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            // The stored integer is cast straight to EventLogType
                                            // without a range check; an unreadable value falls
                                            // back to EventLogType.Self.
                                            eventLogView.LogType = (EventLogType)reader.GetInt32(logTypeOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.LogType = EventLogType.Self;
                                        }
                                        try
                                        {
                                            eventLogView.IsDeleted = reader.GetBoolean(isDeletedOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.IsDeleted = false;
                                        }
                                        try
                                        {
                                            // ChangedFrom falls back to -1 wrapped in a nullable
                                            // rather than to null, while Status below falls back
                                            // to null.
                                            eventLogView.ChangedFrom = new long?(reader.GetInt64(changedFromOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.ChangedFrom = new long?((long)-1);
                                        }
                                        try
                                        {
                                            eventLogView.Status = new int?(reader.GetInt32(statusOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.Status = null;
                                        }
                                        try
                                        {
                                            eventLogView.PreviousEventLogId = reader.GetInt64(previousEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.PreviousEventLogId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.WorkTimeInSeconds = reader.GetInt64(workTimeOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.WorkTimeInSeconds = (long)-1;
                                        }
                                        try
                                        {
                                            // TaskStart is read before TaskEndInSeconds because
                                            // the latter is built from TaskStart's time of day.
                                            eventLogView.TaskStart = reader.GetDateTime(taskStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.TaskStart = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            // TaskEndInSeconds is TaskStart's seconds since
                                            // midnight plus the stored TaskEndInSeconds value:
                                            // TaskStart at 09:00:00 (32400) with a stored 28800
                                            // gives 61200. If TaskStart fell back to
                                            // DateTime.MinValue its time of day is 0 and the
                                            // result is the stored value alone; an unreadable
                                            // stored value gives 0.
                                            int taskEndSpan = reader.GetInt32(taskEndOrdinal);
                                            eventLogView.TaskEndInSeconds = (long)eventLogView.TaskStart.TimeOfDay.TotalSeconds + (long)taskEndSpan;
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.TaskEndInSeconds = (long)0;
                                        }
                                        try
                                        {
                                            // OTStartInSeconds and OTEndInSeconds are read as
                                            // Int32 and widened to long without any adjustment; an
                                            // unreadable value becomes 0.
                                            eventLogView.OTStartInSeconds = (long)reader.GetInt32(otStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.OTStartInSeconds = (long)0;
                                        }
                                        try
                                        {
                                            eventLogView.OTEndInSeconds = (long)reader.GetInt32(otEndOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.OTEndInSeconds = (long)0;
                                        }
                                        try
                                        {
                                            // Lat and Lon are kept as strings, exactly as stored,
                                            // and become empty strings when NULL.
                                            eventLogView.Lat = reader.GetString(latOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.Lat = string.Empty;
                                        }
                                        try
                                        {
                                            eventLogView.Lon = reader.GetString(lonOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.Lon = string.Empty;
                                        }
                                        try
                                        {
                                            // NextEventLogId, like PreviousEventLogId above, uses
                                            // -1 when there is no readable id.
                                            eventLogView.NextEventLogId = reader.GetInt64(nextEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.NextEventLogId = (long)-1;
                                        }
                                        try
                                        {
                                            eventLogView.Address = reader.GetString(addressOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.Address = string.Empty;
                                        }
                                        try
                                        {
                                            // LoginName and the two names come from the User
                                            // subqueries, so an event whose UserId has no User row
                                            // gets the empty-string fallbacks.
                                            eventLogView.LoginName = reader.GetString(loginNameOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.LoginName = string.Empty;
                                        }
                                        try
                                        {
                                            // Both names are read before formatting, so if either
                                            // is NULL the whole UserName becomes empty. The result
                                            // has a space before, between and after the names:
                                            // first name A and last name B give " A B ".
                                            string firstName = reader.GetString(firstNameOrdinal);
                                            string lastName = reader.GetString(lastNameOrdinal);
                                            eventLogView.UserName = string.Format(" {0} {1} ", firstName, lastName);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.UserName = string.Empty;
                                        }
                                        try
                                        {
                                            eventLogView.EmployeeId = reader.GetString(employeeIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.EmployeeId = string.Empty;
                                        }
                                        try
                                        {
                                            // DeviceDescription is empty when the event's DeviceId
                                            // has no Device row or the description is NULL.
                                            eventLogView.DeviceDescription = reader.GetString(deviceDescriptionOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            eventLogView.DeviceDescription = string.Empty;
                                        }
                                        // An exception other than InvalidCastException from any
                                        // getter skips this Add, ends the loop and is logged
                                        // below, leaving the rows added earlier.
                                        eventLogViews.Add(eventLogView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged but not rethrown, so the method still returns the list with
                            // the rows read before the failure.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        // Closes only what this method opened, whether or not the read failed.
                        if (state != ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                    // Returned from inside the using, after the finally has closed the connection
                    // and before the context is disposed.
                    return eventLogViews;
                }
            }
            catch (Exception outerException)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null tells the caller that the context or its connection could not be used at all;
            // an empty list instead means no matching rows or a failure during the read.
            return null;
        }

        /// <summary>
        /// Maps each DeviceId to a two-item list, IMEINumber first and RandomInstallationId second.
        /// Devices with an unreadable id or an empty IMEINumber are left out, and a missing
        /// installation id becomes an empty string. Never returns null: on failure the dictionary
        /// holds what was read so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, List<string>> GetDeviceIdentifiers(string conString)
        {
            Dictionary<long, List<string>> devices = new Dictionary<long, List<string>>();
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Reads every device; all selection happens in C# below, not in the SQL.
                    string query = "SELECT \r\n                            D.DeviceId,\r\n                " +
                        "            D.IMEINumber,\r\n                            D.RandomInstallationId\r\n  " +
                        "                      FROM  [Device] AS D";
                    // The cast to EntityConnection is outside the inner try, so a failure here is
                    // logged by the outer catch and an empty dictionary is returned.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = query;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    int deviceIdOrdinal = reader.GetOrdinal("DeviceId");
                                    int imeiOrdinal = reader.GetOrdinal("IMEINumber");
                                    int installationIdOrdinal = reader.GetOrdinal("RandomInstallationId");
                                    while (reader.Read())
                                    {
                                        // -1 and empty strings mark a failed getter; the empty
                                        // catch blocks below leave these markers in place and the
                                        // check after them decides whether the row is kept.
                                        long deviceId = (long)-1;
                                        string imeiNumber = string.Empty;
                                        string installationId = string.Empty;
                                        try
                                        {
                                            deviceId = reader.GetInt64(deviceIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                        try
                                        {
                                            imeiNumber = reader.GetString(imeiOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                        try
                                        {
                                            installationId = reader.GetString(installationIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                        // Skips rows whose id stayed -1 or whose IMEINumber is
                                        // null or empty; this also skips a device whose stored id
                                        // really is -1.
                                        if (deviceId != -1 && !string.IsNullOrEmpty(imeiNumber))
                                        {
                                            // Add throws on a repeated DeviceId; that exception is
                                            // not an InvalidCastException, so it leaves the loop
                                            // for the catch below, which logs it, and the
                                            // dictionary keeps the devices added before.
                                            devices.Add(deviceId, new List<string>() { imeiNumber, installationId });
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown, so the method still returns the devices
                            // gathered up to the failure.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception outerException)
            {
                // Covers failures before the inner block, such as building the context; devices is
                // then empty.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // The same dictionary instance is returned on every path, filled or not.
            return devices;
        }

        /// <summary>
        /// Maps each user in a group to the names of the shifts (tasks) attached to his groups, joined by commas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, string> GetUserShiftMapForGroup(string conString)
        {
            // Inner joins keep only users that belong to a group with at least one task, so other
            // users are absent from the map. GROUP_CONCAT joins the Description values with
            // commas, in no fixed order, and skips NULL descriptions; when all are NULL it returns
            // NULL and row[1] as string gives null. No try here: exceptions from ReadRows reach
            // the caller.
            var map = new Dictionary<long, string>();
            foreach (var row in ReadRows(conString, "SELECT UUG.UserId, GROUP_CONCAT(T.Description) FROM [UserToUserGroup] AS UUG " +
                "INNER JOIN [TaskToUserGroup] AS TUG ON TUG.UserGroupId = UUG.UserGroupId INNER JOIN [Task] AS T ON T.TaskId = TUG.TaskId GROUP BY UUG.UserId"))
                map[Convert.ToInt64(row[0])] = row[1] as string;
            // Indexer assignment rather than Add: GROUP BY gives one row per user, and a repeated
            // key would overwrite instead of throwing.
            return map;
        }

        /// <summary>
        /// Maps each user to two items: the ids and the names of his groups, each joined by commas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, List<string>> ExecuteSelectUsersUserGroupFields(string conString)
        {
            // Users without any group are absent. The first item is the user's UserGroupId values
            // joined by commas, the second the group Name values joined the same way; the query
            // fixes no order for either list. Exceptions from ReadRows are not caught here and
            // reach the caller.
            var map = new Dictionary<long, List<string>>();
            // Convert.ToString turns a DBNull into an empty string, so unlike the shift map no
            // item is ever null. Example: a user in groups 3 and 5 gets "3,5" or "5,3" as the
            // first item.
            foreach (var row in ReadRows(conString, "SELECT UUG.UserId, GROUP_CONCAT(UG.UserGroupId), GROUP_CONCAT(UG.Name) FROM [UserToUserGroup] AS UUG " +
                "INNER JOIN [UserGroup] AS UG ON UG.UserGroupId = UUG.UserGroupId GROUP BY UUG.UserId"))
                map[Convert.ToInt64(row[0])] = new List<string> { Convert.ToString(row[1]), Convert.ToString(row[2]) };
            // GROUP BY gives one row per user, so the indexer assignment above never overwrites an
            // entry.
            return map;
        }

        /// <summary>
        /// Runs one query and returns every row as an object array in column order, with DBNull for
        /// NULL values; all rows are read into memory before the connection closes. Unlike the
        /// other methods it opens the connection without checking its state and has no catch, so
        /// every failure reaches the caller.
        /// </summary>
        private static List<object[]> ReadRows(string conString, string query)
        {
            var rows = new List<object[]>();
            using (NCheckDbContext context = CreateContext(conString))
            {
                DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                // Opened outside the try, so if Open itself throws the finally does not run, and
                // the exception leaves the method after the using disposes the context.
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = query;
                        using (DbDataReader reader = command.ExecuteReader())
                            while (reader.Read())
                            {
                                // A new array per row, since GetValues fills the array it is given
                                // and the list keeps a reference to every one.
                                var row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                rows.Add(row);
                            }
                    }
                }
                finally
                {
                    // Runs after a read failure too, before the exception continues to the caller.
                    connection.Close();
                }
            }
            return rows;
        }

        /// <summary>
        /// Maps each TaskId to its TaskTitle; tasks with an unreadable id or a null or empty title
        /// are left out. Never returns null: on failure the dictionary holds the titles read so
        /// far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<long, string> GetTaskTitles(string conString)
        {
            Dictionary<long, string> tasks = new Dictionary<long, string>();
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Reads every task; the selection of usable rows happens in C# below.
                    string query = "SELECT \r\n                            T.TaskId,\r\n                           " +
                        " T.TaskTitle\r\n                       FROM  [Task] AS T";
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = query;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    int taskIdOrdinal = reader.GetOrdinal("TaskId");
                                    int taskTitleOrdinal = reader.GetOrdinal("TaskTitle");
                                    while (reader.Read())
                                    {
                                        // -1 and an empty string mark a failed getter; the empty
                                        // catches below leave them so the check after them can
                                        // drop the row.
                                        long taskId = (long)-1;
                                        string taskTitle = string.Empty;
                                        try
                                        {
                                            taskId = reader.GetInt64(taskIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                        try
                                        {
                                            taskTitle = reader.GetString(taskTitleOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                        // A task whose title is empty is left out even if its id
                                        // is readable, so callers looking up such a task find no
                                        // key.
                                        if (taskId != -1 && !string.IsNullOrEmpty(taskTitle))
                                        {
                                            // A repeated TaskId makes Add throw; the catch below
                                            // logs it and the read stops with the titles added
                                            // before.
                                            tasks.Add(taskId, taskTitle);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown, so the method still returns what was read
                            // up to the failure.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception outerException)
            {
                // Covers failures before the inner block, such as building the context; tasks is
                // then empty.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // The same dictionary instance is returned on every path, filled or empty.
            return tasks;
        }

        /// <summary>
        /// Pairs check-ins (EventId 1) with check-outs (EventId 2) per user and per check-out day.
        /// It takes the latest check-in at or before a check-out and the earliest check-out in each
        /// pair; the shift values come from the check-in's log row. Rows are ordered by check-in
        /// time, newest first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteSelect(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, int limit = -1, int offset = -1)
        {
            // userId, userGroupId and taskId filter only when not -1, and limit and offset page
            // only when both are set. Returns null when the context cannot be used and a possibly
            // partial list when reading fails.
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<CheckInCheckOutHelperView> checkInCheckOutHelperViews = new List<CheckInCheckOutHelperView>();
                    // The AT subquery pairs each valid check-in (EventId 1, Status 1 or NULL,
                    // LogType 2) with each valid check-out (EventId 2, same conditions) of the
                    // same user and task at or after it, then groups by user and the first ten
                    // characters of the check-out's CreatedDate text. FirstEvent is the log row
                    // with the group's highest check-in EventLogId; LastEvent the row with its
                    // lowest check-out EventLogId, or the check-in row when that id is NULL.
                    string query = "SELECT\r\n                                U.FirstName,\r\n                        " +
                        "        U.LastName,\r\n                                U.StringField1 AS EmployeeId,\r\n   " +
                        "                             FirstEvent.TaskId AS TaskId,\r\n                              " +
                        "  U.UserId AS UserId,\r\n                                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n     " +
                        "                           FirstEvent.TaskStart AS TaskStartSeconds,\r\n                        " +
                        "        FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n                                FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n " +
                        "                               FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                    " +
                        "            AT.CheckInTS,\r\n                                AT.CheckOutTS,\r\n                 " +
                        "               AT.CustomerId,\r\n\r\n              " +
                        "                  FirstEvent.Description,\r\n                                FirstEvent.DeviceId,\r\n" +
                        "                                FirstEvent.Status,\r\n                               " +
                        " FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n\r\n                             " +
                        "   FirstEvent.EventId As FirstEventId,\r\n                                FirstEvent.EventLogId As FirstEventLogId,\r\n\r\n  " +
                        "                              LastEvent.CreatedDate AS LastEventCreatedDate,\r\n\r\n                               " +
                        " LastEvent.EventId As LastEventId,\r\n\r\n                                LastEvent.EventLogId As LastEventLogId,\r\n     " +
                        "                           TR.TodayTaskStart\r\n                            FROM (\r\n   " +
                        "                                SELECT\r\n                                            " +
                        "max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                                        " +
                        "    min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                                     " +
                        "       CheckIn.UserId,\r\n                                        max(CheckIn.EventLogId) As CheckInEventLogId," +
                        "\r\n                                        min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                                        CheckIn.CustomerId\r\n            " +
                        "                                FROM\r\n                                            (\r\n                       " +
                        "                         SELECT * FROM EventLog AS E\r\n                                                WHERE E.EventId = 1 AND (E.Status = 1 OR E.Status IS NULL)  AND E.LogType = 2 {1} {2} {9} \r\n                 " +
                        "                           ) AS CheckIn,\r\n                                            " +
                        "(\r\n                                                SELECT * FROM EventLog AS E\r\n                                                " +
                        "WHERE E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL)  AND E.LogType = 2  {1} \r\n                                        " +
                        "   ) AS CheckOut\r\n                                        WHERE CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate\r\n                 " +
                        "                       GROUP BY CheckIn.UserId, substr(CheckOut.CreatedDate,1,10)\r\n                                    ) AS AT\r\n" +
                        "                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n                " +
                        "                LEFT JOIN EventLog AS LastEvent ON (CASE WHEN AT.CheckOutEventLogId IS NULL THEN CAST(AT.CheckInEventLogId AS INT)" +
                        " ELSE  CAST(AT.CheckOutEventLogId AS INT) END) = LastEvent.EventLogId\r\n\r\n                           " +
                        "     INNER JOIN [User] AS U ON AT.UserId = U.UserId\r\n                                LEFT JOIN [TaskUserMapper]" +
                        " AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n                                LEFT JOIN [TaskRequirement]" +
                        " AS TR ON TR.TaskId = TUM.TaskId -- WHERE TUM.StringField1 = 'T'\r\n                            WHERE (AT.CheckOutTS IS NOT NULL " +
                        " AND AT.CheckInTS <= '{4}' AND AT.CheckOutTS >= '{3}') {6} {11} Order By AT.CheckInTS DESC {7} \r\n\r\n                          ";
                    // reservedFilter1 and reservedFilter2 stay empty here and fill the {2} and {9}
                    // slots of the check-in subquery.
                    string reservedFilter1 = string.Empty;
                    string reservedFilter2 = string.Empty;
                    // The paging text starts with a space because it follows ORDER BY directly;
                    // without paging it is a single space.
                    string limitClause = string.Empty;
                    string userFilter = string.Empty;
                    string checkInUserFilter = string.Empty;
                    string groupFilter = string.Empty;
                    string checkOutUserFilter = string.Empty;
                    // Paging needs both values; with either at -1 every matching pair is returned.
                    // Example: limit 20 and offset 40 give LIMIT 20 OFFSET 40, the third page of
                    // 20.
                    if (limit != -1 && offset != -1)
                    {
                        limitClause = string.Format(" LIMIT {0} OFFSET {1}", limit, offset);
                    }
                    else
                    {
                        limitClause = string.Format(" ", Array.Empty<object>());
                    }
                    // {1} carries the E.UserId form into both the check-in and the check-out
                    // subqueries, so pairs are built only from that user's own rows.
                    if (userId != (long)-1)
                    {
                        userFilter = string.Format(" AND E.UserId == {0}", userId);
                        checkInUserFilter = string.Format(" AND CheckIn.UserId == {0}", userId);
                        checkOutUserFilter = string.Format(" AND CheckOut.UserId == {0}", userId);
                    }
                    // The group filter works on the outer query, after pairing, against U.UserId
                    // through an IN subquery on UserGroupMapper, so a user mapped twice still
                    // yields each pair once.
                    if (userGroupId != (long)-1)
                    {
                        groupFilter = string.Format(" AND U.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    string taskFilter = string.Empty;
                    string checkOutTaskFilter = string.Empty;
                    // The task filter tests TUM.TaskId on the outer query; since TUM is LEFT
                    // JOINed, a pair whose user has no TaskUserMapper row for the check-in's task
                    // drops out once a task is chosen.
                    if (taskId != (long)-1)
                    {
                        taskFilter = string.Format(" AND TUM.TaskId = {0}", taskId);
                        checkOutTaskFilter = string.Format(" AND CheckOut.TaskId = {0}", taskId);
                    }
                    // Each argument's index is its placeholder number: 1 user filter, 2 and 9
                    // empty, 3 and 4 the range bounds as yyyy-MM-dd HH:mm:ss, 6 task, 11 group, 7
                    // paging. A pair is kept when its check-in is at or before to and its
                    // check-out at or after from, so a pair from 22:00 to 06:00 with from at the
                    // midnight between is kept.
                    string commandText = string.Format(query, new object[] { firstEventId, userFilter, reservedFilter1, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, limitClause, checkInUserFilter, reservedFilter2, checkOutTaskFilter, groupFilter, checkOutUserFilter });
                    // A failed cast here is caught by the outer catch, so the method returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides both whether to open the connection below and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        // Failures from Open, ExecuteReader or the loop are logged below, and the
                        // method still returns what was read.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    // Ordinals are resolved once per reader; every name must match
                                    // an alias in the SELECT list above, or GetOrdinal throws
                                    // before any row is read.
                                    int firstNameOrdinal = reader.GetOrdinal("FirstName");
                                    int lastNameOrdinal = reader.GetOrdinal("LastName");
                                    int employeeIdOrdinal = reader.GetOrdinal("EmployeeId");
                                    // AttendantId and UserId both resolve the "UserId" name,
                                    // which is U.UserId.
                                    int attendantIdOrdinal = reader.GetOrdinal("UserId");
                                    int checkInOrdinal = reader.GetOrdinal("CheckInTS");
                                    int checkOutOrdinal = reader.GetOrdinal("CheckOutTS");
                                    int customerIdOrdinal = reader.GetOrdinal("CustomerId");
                                    int descriptionOrdinal = reader.GetOrdinal("Description");
                                    int deviceIdOrdinal = reader.GetOrdinal("DeviceId");
                                    int firstEventCreatedOrdinal = reader.GetOrdinal("FirstEventCreatedDate");
                                    int firstEventIdOrdinal = reader.GetOrdinal("FirstEventId");
                                    int firstEventLogIdOrdinal = reader.GetOrdinal("FirstEventLogId");
                                    int lastEventCreatedOrdinal = reader.GetOrdinal("LastEventCreatedDate");
                                    int lastEventIdOrdinal = reader.GetOrdinal("LastEventId");
                                    int lastEventLogIdOrdinal = reader.GetOrdinal("LastEventLogId");
                                    int taskIdOrdinal = reader.GetOrdinal("TaskId");
                                    int userIdOrdinal = reader.GetOrdinal("UserId");
                                    int minWorkTimeOrdinal = reader.GetOrdinal("MinWorkTimeSeconds");
                                    int taskStartOrdinal = reader.GetOrdinal("TaskStartSeconds");
                                    int taskSpanOrdinal = reader.GetOrdinal("TaskSpanSeconds");
                                    int otStartOrdinal = reader.GetOrdinal("OTStartSeconds");
                                    int otEndOrdinal = reader.GetOrdinal("OTEndSeconds");
                                    while (reader.Read())
                                    {
                                        // Guarded fields fall back to -1, an empty string or
                                        // DateTime.MinValue; the nullable dates get
                                        // DateTime.MinValue wrapped in a value, never null.
                                        CheckInCheckOutHelperView checkInCheckOutHelperView = new CheckInCheckOutHelperView();
                                        try
                                        {
                                            checkInCheckOutHelperView.AttendantId = reader.GetInt64(attendantIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.AttendantId = (long)-1;
                                        }
                                        try
                                        {
                                            // CheckInTS is the group's latest check-in time,
                                            // max(CheckIn.CreatedDate), taken from the aggregate
                                            // rather than from the FirstEvent row.
                                            checkInCheckOutHelperView.CheckInTS = new DateTime?(reader.GetDateTime(checkInOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.CheckInTS = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            // CheckOutTS is the group's earliest check-out time;
                                            // the outer WHERE has already dropped groups whose
                                            // check-out is NULL.
                                            checkInCheckOutHelperView.CheckOutTS = new DateTime?(reader.GetDateTime(checkOutOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.CheckOutTS = new DateTime?(DateTime.MinValue);
                                        }
                                        // CustomerId comes from the check-in side of the pairing
                                        // and is read without a guard, so a NULL here ends the
                                        // read in the catch below with the earlier rows kept.
                                        checkInCheckOutHelperView.CustomerId = reader.GetInt64(customerIdOrdinal);
                                        try
                                        {
                                            checkInCheckOutHelperView.Description = reader.GetString(descriptionOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.Description = string.Empty;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.DeviceId = reader.GetInt64(deviceIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.DeviceId = (long)-1;
                                        }
                                        try
                                        {
                                            // Fields named First come from FirstEvent, the
                                            // EventLog row with the group's highest check-in
                                            // EventLogId.
                                            checkInCheckOutHelperView.FirstEventCreatedDate = new DateTime?(reader.GetDateTime(firstEventCreatedOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventCreatedDate = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.FirstEventId = reader.GetInt64(firstEventIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventId = (long)-1;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.FirstEventLogId = reader.GetInt64(firstEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventLogId = (long)-1;
                                        }
                                        // FirstName and LastName are read without guards; a user
                                        // whose name is NULL ends the read, and the list holds
                                        // only the rows before.
                                        checkInCheckOutHelperView.FirstName = reader.GetString(firstNameOrdinal);
                                        try
                                        {
                                            // Fields named Last come from LastEvent, the EventLog
                                            // row with the group's lowest check-out EventLogId.
                                            checkInCheckOutHelperView.LastEventCreatedDate = new DateTime?(reader.GetDateTime(lastEventCreatedOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventCreatedDate = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.LastEventId = reader.GetInt64(lastEventIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventId = (long)-1;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.LastEventLogId = reader.GetInt64(lastEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventLogId = (long)-1;
                                        }
                                        checkInCheckOutHelperView.LastName = reader.GetString(lastNameOrdinal);
                                        try
                                        {
                                            checkInCheckOutHelperView.EmployeeId = reader.GetString(employeeIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.EmployeeId = string.Empty;
                                        }
                                        // TaskId, UserId and MinWorkTimeSeconds are read without
                                        // guards, so a NULL FirstEvent.TaskId or WorkTimeInSeconds
                                        // ends the read in the catch below.
                                        checkInCheckOutHelperView.TaskId = reader.GetInt64(taskIdOrdinal);
                                        checkInCheckOutHelperView.UserId = reader.GetInt64(userIdOrdinal);
                                        checkInCheckOutHelperView.MinWorkTimeSeconds = reader.GetInt64(minWorkTimeOrdinal);
                                        try
                                        {
                                            // TaskStartSeconds is read as a DateTime from
                                            // FirstEvent.TaskStart and falls back to
                                            // DateTime.MinValue.
                                            checkInCheckOutHelperView.TaskStartSeconds = reader.GetDateTime(taskStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskStartSeconds = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            // An unreadable span falls back to 86399 seconds, one
                                            // short of a full day, whereas the OT fields below
                                            // fall back to 0.
                                            checkInCheckOutHelperView.TaskSpanSeconds = reader.GetInt64(taskSpanOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskSpanSeconds = (long)86399;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.OTStartSeconds = reader.GetInt64(otStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.OTStartSeconds = (long)0;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.OTEndSeconds = reader.GetInt64(otEndOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.OTEndSeconds = (long)0;
                                        }
                                        // A row is added only once every field is set; rows
                                        // already in the list survive a later failure.
                                        checkInCheckOutHelperViews.Add(checkInCheckOutHelperView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown, so the finally runs and the method returns
                            // the rows read so far.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally has run, from inside the using.
                    return checkInCheckOutHelperViews;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context or connection cannot be used; the method then returns
                // null.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null means the query could not run at all; an empty list means no pairs or a logged
            // read failure.
            return null;
        }

        /// <summary>
        /// Builds the check-in/check-out pairs, filters, paging and row mapping the way
        /// ExecuteSelect does; its SQL joins LastEvent straight on the lowest check-out EventLogId,
        /// without falling back to the check-in row. Returns null after an outer failure and a
        /// possibly partial list after a read failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteSelectForCalender(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, int limit = -1, int offset = -1)
        {
            // userId, userGroupId and taskId filter only when not -1; limit and offset page only
            // when both are set.
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<CheckInCheckOutHelperView> checkInCheckOutHelperViews = new List<CheckInCheckOutHelperView>();
                    // The check-out subquery ends in a SQL line comment; {{ and }} in it are
                    // string.Format escapes that come out as single braces, so the text stays
                    // inside the comment and takes no argument. The range test keeps pairs whose
                    // check-in is at or before {4} and whose check-out is at or after {3}.
                    string query = "SELECT\r\n                                U.FirstName,\r\n                        " +
                        "        U.LastName,\r\n                                U.StringField1 AS EmployeeId,\r\n   " +
                        "                             FirstEvent.TaskId AS TaskId,\r\n                              " +
                        "  U.UserId AS UserId,\r\n                                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n     " +
                        "                           FirstEvent.TaskStart AS TaskStartSeconds,\r\n                        " +
                        "        FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n                                FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n " +
                        "                               FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                    " +
                        "            AT.CheckInTS,\r\n                                AT.CheckOutTS,\r\n                 " +
                        "               AT.CustomerId,\r\n                                FirstEvent.Description,\r\n       " +
                        "                         FirstEvent.DeviceId,\r\n                                FirstEvent.Status,\r\n  " +
                        "                              FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n                        " +
                        "        FirstEvent.EventId As FirstEventId,\r\n                                FirstEvent.EventLogId As FirstEventLogId,\r\n             " +
                        "                   LastEvent.CreatedDate AS LastEventCreatedDate,\r\n                                LastEvent.EventId As LastEventId,\r\n    " +
                        "                            LastEvent.EventLogId As LastEventLogId,\r\n                                TR.TodayTaskStart\r\n   " +
                        "                         FROM (\r\n                                SELECT\r\n                                        " +
                        "    max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                                        min(CheckOut.CreatedDate) AS CheckOutTS,\r\n " +
                        "                                       CheckIn.UserId,\r\n                                        max(CheckIn.EventLogId) As CheckInEventLogId," +
                        "\r\n                                        min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                                        CheckIn.CustomerId\r\n            " +
                        "                                FROM\r\n                                            (\r\n                       " +
                        "                         SELECT * FROM EventLog AS E\r\n                                                WHERE E.EventId = 1 AND	(E.Status = 1 OR E.Status IS NULL)  AND E.LogType = 2 {1} {2} {9} \r\n                 " +
                        "                           ) AS CheckIn,\r\n                                            " +
                        "(\r\n                                                SELECT * FROM EventLog AS E\r\n                                                " +
                        "WHERE E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  {1} -- AND CONVERT(TIME, [CreatedDate]) >= " +
                        "@{{dayBeginSeconds}}\r\n                                            ) AS CheckOut\r\n                                        " +
                        "WHERE CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate\r\n           " +
                        "                             GROUP BY CheckIn.UserId, substr(CheckOut.CreatedDate,1,10)\r\n                                    " +
                        ") AS AT\r\n                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n     " +
                        "                           LEFT JOIN EventLog AS LastEvent ON AT.CheckOutEventLogId = LastEvent.EventLogId\r\n                  " +
                        "          INNER JOIN [User] AS U ON AT.UserId = U.UserId\r\n                                LEFT JOIN [TaskUserMapper] AS T" +
                        "UM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n                                LEFT JOIN [TaskRequirement] AS TR" +
                        " ON TR.TaskId = TUM.TaskId -- WHERE TUM.StringField1 = 'T'\r\n                            WHERE (AT.CheckOutTS IS NOT NULL AND AT.Ch" +
                        "eckInTS <= '{4}' AND AT.CheckOutTS >= '{3}') {6} {11} Order By AT.CheckInTS DESC {7} \r\n\r\n                          ";
                    // Both reserved filters stay empty and fill the {2} and {9} slots of the
                    // check-in subquery.
                    string reservedFilter1 = string.Empty;
                    string reservedFilter2 = string.Empty;
                    string limitClause = string.Empty;
                    string userFilter = string.Empty;
                    string checkInUserFilter = string.Empty;
                    string groupFilter = string.Empty;
                    string checkOutUserFilter = string.Empty;
                    // Without both limit and offset the clause is a single space and every
                    // matching pair is returned.
                    if (limit != -1 && offset != -1)
                    {
                        limitClause = string.Format(" LIMIT {0} OFFSET {1}", limit, offset);
                    }
                    else
                    {
                        limitClause = string.Format(" ", Array.Empty<object>());
                    }
                    // The E.UserId form enters both event subqueries through {1}, so only that
                    // user's check-ins and check-outs are paired.
                    if (userId != (long)-1)
                    {
                        userFilter = string.Format(" AND E.UserId == {0}", userId);
                        checkInUserFilter = string.Format(" AND CheckIn.UserId == {0}", userId);
                        checkOutUserFilter = string.Format(" AND CheckOut.UserId == {0}", userId);
                    }
                    // Applied after pairing, on U.UserId, through an IN subquery on
                    // UserGroupMapper.
                    if (userGroupId != (long)-1)
                    {
                        groupFilter = string.Format(" AND U.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    string taskFilter = string.Empty;
                    string checkOutTaskFilter = string.Empty;
                    // TUM.TaskId is tested on the outer query; with a task chosen, a pair whose
                    // user has no TaskUserMapper row for the check-in's task is dropped.
                    if (taskId != (long)-1)
                    {
                        taskFilter = string.Format(" AND TUM.TaskId = {0}", taskId);
                        checkOutTaskFilter = string.Format(" AND CheckOut.TaskId = {0}", taskId);
                    }
                    // The argument layout matches ExecuteSelect's index for index: 1 user filter,
                    // 3 and 4 the range, 6 task, 7 paging, 11 group.
                    string commandText = string.Format(query, new object[] { firstEventId, userFilter, reservedFilter1, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, limitClause, checkInUserFilter, reservedFilter2, checkOutTaskFilter, groupFilter, checkOutUserFilter });
                    // A failed cast here is caught by the outer catch and the method returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        // Read failures are logged below and the rows read before them are still
                        // returned.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    int firstNameOrdinal = reader.GetOrdinal("FirstName");
                                    int lastNameOrdinal = reader.GetOrdinal("LastName");
                                    int employeeIdOrdinal = reader.GetOrdinal("EmployeeId");
                                    // AttendantId therefore equals UserId in every row this method
                                    // returns.
                                    int attendantIdOrdinal = reader.GetOrdinal("UserId");
                                    int checkInOrdinal = reader.GetOrdinal("CheckInTS");
                                    int checkOutOrdinal = reader.GetOrdinal("CheckOutTS");
                                    int customerIdOrdinal = reader.GetOrdinal("CustomerId");
                                    int descriptionOrdinal = reader.GetOrdinal("Description");
                                    int deviceIdOrdinal = reader.GetOrdinal("DeviceId");
                                    int firstEventCreatedOrdinal = reader.GetOrdinal("FirstEventCreatedDate");
                                    int firstEventIdOrdinal = reader.GetOrdinal("FirstEventId");
                                    int firstEventLogIdOrdinal = reader.GetOrdinal("FirstEventLogId");
                                    int lastEventCreatedOrdinal = reader.GetOrdinal("LastEventCreatedDate");
                                    int lastEventIdOrdinal = reader.GetOrdinal("LastEventId");
                                    int lastEventLogIdOrdinal = reader.GetOrdinal("LastEventLogId");
                                    int taskIdOrdinal = reader.GetOrdinal("TaskId");
                                    int userIdOrdinal = reader.GetOrdinal("UserId");
                                    int minWorkTimeOrdinal = reader.GetOrdinal("MinWorkTimeSeconds");
                                    int taskStartOrdinal = reader.GetOrdinal("TaskStartSeconds");
                                    int taskSpanOrdinal = reader.GetOrdinal("TaskSpanSeconds");
                                    int otStartOrdinal = reader.GetOrdinal("OTStartSeconds");
                                    int otEndOrdinal = reader.GetOrdinal("OTEndSeconds");
                                    // Each row is one user and one check-out date, newest check-in
                                    // first.
                                    while (reader.Read())
                                    {
                                        // Guarded fields fall back to -1, empty strings or
                                        // DateTime.MinValue, the nullable dates never becoming
                                        // null.
                                        CheckInCheckOutHelperView checkInCheckOutHelperView = new CheckInCheckOutHelperView();
                                        try
                                        {
                                            checkInCheckOutHelperView.AttendantId = reader.GetInt64(attendantIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.AttendantId = (long)-1;
                                        }
                                        try
                                        {
                                            // The group's latest check-in time, from the
                                            // aggregate.
                                            checkInCheckOutHelperView.CheckInTS = new DateTime?(reader.GetDateTime(checkInOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.CheckInTS = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            // The group's earliest check-out time, never NULL
                                            // after the outer WHERE.
                                            checkInCheckOutHelperView.CheckOutTS = new DateTime?(reader.GetDateTime(checkOutOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.CheckOutTS = new DateTime?(DateTime.MinValue);
                                        }
                                        // Unguarded: a NULL CustomerId on the check-in ends the
                                        // read with the earlier rows kept.
                                        checkInCheckOutHelperView.CustomerId = reader.GetInt64(customerIdOrdinal);
                                        try
                                        {
                                            checkInCheckOutHelperView.Description = reader.GetString(descriptionOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.Description = string.Empty;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.DeviceId = reader.GetInt64(deviceIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.DeviceId = (long)-1;
                                        }
                                        try
                                        {
                                            // FirstEvent is the EventLog row with the group's
                                            // highest check-in EventLogId.
                                            checkInCheckOutHelperView.FirstEventCreatedDate = new DateTime?(reader.GetDateTime(firstEventCreatedOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventCreatedDate = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.FirstEventId = reader.GetInt64(firstEventIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventId = (long)-1;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.FirstEventLogId = reader.GetInt64(firstEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.FirstEventLogId = (long)-1;
                                        }
                                        // Unguarded like LastName below; a NULL name ends the
                                        // read.
                                        checkInCheckOutHelperView.FirstName = reader.GetString(firstNameOrdinal);
                                        try
                                        {
                                            // LastEvent is joined straight on the lowest check-out
                                            // EventLogId; since every kept group has a check-out,
                                            // these fields come from a check-out row.
                                            checkInCheckOutHelperView.LastEventCreatedDate = new DateTime?(reader.GetDateTime(lastEventCreatedOrdinal));
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventCreatedDate = new DateTime?(DateTime.MinValue);
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.LastEventId = reader.GetInt64(lastEventIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventId = (long)-1;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.LastEventLogId = reader.GetInt64(lastEventLogIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.LastEventLogId = (long)-1;
                                        }
                                        checkInCheckOutHelperView.LastName = reader.GetString(lastNameOrdinal);
                                        try
                                        {
                                            checkInCheckOutHelperView.EmployeeId = reader.GetString(employeeIdOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.EmployeeId = string.Empty;
                                        }
                                        // Unguarded: NULL values here end the read in the catch
                                        // below.
                                        checkInCheckOutHelperView.TaskId = reader.GetInt64(taskIdOrdinal);
                                        checkInCheckOutHelperView.UserId = reader.GetInt64(userIdOrdinal);
                                        checkInCheckOutHelperView.MinWorkTimeSeconds = reader.GetInt64(minWorkTimeOrdinal);
                                        try
                                        {
                                            // Read as a DateTime from FirstEvent.TaskStart, with
                                            // DateTime.MinValue when unreadable.
                                            checkInCheckOutHelperView.TaskStartSeconds = reader.GetDateTime(taskStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskStartSeconds = DateTime.MinValue;
                                        }
                                        try
                                        {
                                            // An unreadable span becomes 86399, unlike the OT
                                            // fields below, which become 0.
                                            checkInCheckOutHelperView.TaskSpanSeconds = reader.GetInt64(taskSpanOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskSpanSeconds = (long)86399;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.OTStartSeconds = reader.GetInt64(otStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.OTStartSeconds = (long)0;
                                        }
                                        try
                                        {
                                            checkInCheckOutHelperView.OTEndSeconds = reader.GetInt64(otEndOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.OTEndSeconds = (long)0;
                                        }
                                        // Added only after every field is set.
                                        checkInCheckOutHelperViews.Add(checkInCheckOutHelperView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; the partial list is still returned.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally, from inside the using.
                    return checkInCheckOutHelperViews;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context or connection cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null only after an outer failure; read failures still return a list.
            return null;
        }

        /// <summary>
        /// Returns error days for the calendar as the UNION of three parts: days with both check-in
        /// and check-out, days with a check-in that no check-out follows before the next check-in,
        /// and overtime days built from events with EventId 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteGetErrorEventsForCalender(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, long dayBeginSeconds, long taskSpanSeconds, int limit, int offset = -1)
        {
            // customerId is tested in every SELECT of the union without a -1 bypass, so it must
            // always name a customer; userId, taskId and userGroupId use -1 for no filter.
            // Ordering and paging are added only when limit and offset are both set.
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<CheckInCheckOutHelperView> checkInCheckOutHelperViews = new List<CheckInCheckOutHelperView>();
                    // First SELECT: pairs grouped by user and Date(CheckOut.CreatedDate) as in
                    // ExecuteSelect, for customerId, kept when they overlap the range. Second
                    // SELECT: each check-in LEFT JOINed to check-outs of the same user and task at
                    // or after it with no other valid check-in of the user in between; grouped by
                    // user and check-in date, a group is kept only if none of its check-ins found
                    // a check-out and its check-in lies in the range, and LastEvent is the
                    // check-in row itself.
                    string query = "SELECT AT.*\r\n                            FROM (\r\nSELECT\r\n                U.FirstName,\r\n" +
                        "                U.LastName,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId" +
                        ",\r\n                U.UserId AS UserId,\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n  " +
                        "              FirstEvent.TaskStart AS TaskStartSeconds,\r\n                FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n          " +
                        "      FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                AT.CheckInTS,\r\n          " +
                        "      AT.CheckOutTS,\r\n                AT.CustomerId,\r\n                FirstEvent.Description,\r\n                Fir" +
                        "stEvent.DeviceId,\r\n                FirstEvent.Status,\r\n                FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n    " +
                        "            FirstEvent.EventId As FirstEventId,\r\n                FirstEvent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate" +
                        " AS LastEventCreatedDate,\r\n                LastEvent.EventId As LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId," +
                        "\r\n                TR.TodayTaskStart\r\n                    FROM (\r\n                        SELECT\r\n       " +
                        "                     max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                            min(CheckOut.CreatedDate) AS CheckOutTS" +
                        ",\r\n                            CheckIn.UserId,\r\n                            max(CheckIn.EventLogId) As CheckInEventLogId,\r\n             " +
                        "               min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                            CheckIn.CustomerId\r\n    " +
                        "                        FROM\r\n                                (\r\n                                    Select *\r\n                            " +
                        "        FROM EventLog As E\r\n                                            WHERE E.EventId = 1 AND	(E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2 {1} {2} {8}" +
                        " -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As C" +
                        "heckIn,\r\n                                (\r\n                                    Select *\r\n                            " +
                        "        From EventLog As E\r\n                                            Where E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  {1}" +
                        " -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As CheckOut\r\n" +
                        "                                Where CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate\r\n                " +
                        "                Group BY CheckIn.UserId, Date(CheckOut.CreatedDate)\r\n                                                    ) AS" +
                        " AT\r\n                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n              " +
                        "  LEFT JOIN EventLog AS LastEvent ON AT.CheckOutEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT" +
                        ".UserId = U.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n " +
                        "               LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId WHERE AT.CustomerId = {5} {6} {11}    -- WHERE TUM.StringField1 = 'T'\r\n    " +
                        "                        ) AS AT\r\nWHERE AT.CheckOutTS IS NOT NULL AND AT.CheckInTS <= '{4}' AND AT.CheckOutTS >= '{3}'   \r\nUNION" +
                        "\r\nSELECT AT.*\r\n                            FROM (\r\nSELECT\r\n                U.FirstName,\r\n" +
                        "                U.LastName,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId" +
                        ",\r\n                U.UserId AS UserId,\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n  " +
                        "              FirstEvent.TaskStart AS TaskStartSeconds,\r\n                FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n          " +
                        "      FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                AT.CheckInTS,\r\n          " +
                        "      AT.CheckOutTS,\r\n                AT.CustomerId,\r\n                LastEvent.Description,\r\n               " +
                        " LastEvent.DeviceId,\r\n                LastEvent.Status,\r\n                FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n         " +
                        "       FirstEvent.EventId As FirstEventId,\r\n                FirstEvent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate AS L" +
                        "astEventCreatedDate,\r\n                LastEvent.EventId As LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId,\r\n   " +
                        "             TR.TodayTaskStart\r\n                    FROM (\r\n                        SELECT\r\n                " +
                        "            max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                            min(CheckOut.CreatedDate) AS CheckOutTS,\r\n   " +
                        "                         CheckIn.UserId,\r\n                            max(CheckIn.EventLogId) As CheckInEventLogId,\r\n            " +
                        "                min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                            CheckIn.CustomerId\r\n         " +
                        "               FROM\r\n                                (\r\n                                    Select *\r\n                         " +
                        "               FROM EventLog As E\r\n                                            WHERE E.EventId = 1 AND (E.Status = 1 OR E.Status IS NULL) A" +
                        "ND E.LogType = 2 {1} {2} {8} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                " +
                        "        ) As CheckIn LEFT JOIN\r\n                                (\r\n                                    Select *\r\n                           " +
                        "         From EventLog As E\r\n                                            Where E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL)" +
                        " AND E.LogType = 2  {1} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As CheckOut\r\n" +
                        "                                ON CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate AND NOT EXISTS (SELECT 1 FROM EventLog AS N WHERE N.EventId = 1 AND (N.Status = 1 OR N.Status IS NULL) AND N.LogType = 2 AND N.UserId = CheckIn.UserId AND N.CreatedDate > CheckIn.CreatedDate AND N.CreatedDate < CheckOut.CreatedDate)\r\n                " +
                        "                Group BY CheckIn.UserId, Date(CheckIn.CreatedDate)\r\n                                                    ) AS" +
                        " AT\r\n                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n              " +
                        "  LEFT JOIN EventLog AS LastEvent ON AT.CheckInEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT" +
                        ".UserId = U.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n " +
                        "               LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId WHERE AT.CustomerId = {5} {6} {11}    -- WHERE TUM.StringField1 = 'A' and TUM.StringField" +
                        "2 = 'T'\r\n                            ) AS AT\r\nWHERE AT.CheckOutTS IS NULL AND AT.CheckInTS <= '{4}' AND AT.CheckInTS >= '{3}'" +
                        "    \r\nUNION\r\nSELECT OTL.* from (SELECT\r\n                U.FirstName,\r\n                U.LastN" +
                        "ame,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId,\r\n                U.UserId AS UserId" +
                        ",\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n                FirstEvent.TaskStart AS TaskStartSeconds,\r\n          " +
                        "      FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n                FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds" +
                        ",\r\n                AT.CheckInTS,\r\n                AT.CheckOutTS,\r\n                AT.CustomerId,\r\n          " +
                        "      otEvt.Description AS Description,\r\n                otEvt.DeviceId,\r\n                FirstEvent.Status,\r\n             " +
                        "   FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n                FirstEvent.EventId As FirstEventId,\r\n                FirstEv" +
                        "ent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate AS LastEventCreatedDate,\r\n                LastEvent.EventId A" +
                        "s LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId,\r\n                TR.TodayTaskStart\r\n            FROM " +
                        "(\r\n                        SELECT\r\n                            max(E.CreatedDate) AS CheckInTS ,\r\n                            min(E.CreatedDate)" +
                        " AS CheckOutTS,\r\n                            E.UserId,\r\n                            max(E.EventLogId) As CheckInEventLogId,\r\n     " +
                        "                       min(E.EventLogId) As CheckOutEventLogId,\r\n                            E.CustomerId\r\n                   " +
                        "     FROM EventLog As E\r\n                        WHERE  E.EventId = 7 AND E.IsDeleted = 0  {1} {2} {8} -- AND CONVERT(TIME, [Creat" +
                        "edDate]) >= @{{dayBeginSeconds}}\r\n                            Group BY E.UserId,  Date(E.CreatedDate)\r\n                   " +
                        "  ) AS AT\r\n                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n                LEF" +
                        "T JOIN EventLog AS LastEvent ON AT.CheckOutEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT." +
                        "UserId = U.UserId\r\n                LEFT JOIN  EventLog otEvt ON otEvt.CreatedDate BETWEEN FirstEvent.CreatedDate AND LastEvent.CreatedDate" +
                        " AND otEvt.LogType = 3 AND otEvt.UserId = AT.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId" +
                        "\r\n                LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId  \r\n--  querry f" +
                        "or list view error days starts from here      \r\n             Inner Join (                \r\n                SELECT\r\n                        " +
                        "    min(AT.CheckInEventLogId) As FirstEventId,\r\n                            AT.CheckInTS,\r\n                            AT.Check" +
                        "OutTS,\r\n                            AT.UserId,\r\n                            AT.CustomerId  \r\n                        FROM (\r\n    " +
                        "                        SELECT\r\n                                max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                 " +
                        "               min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                                CheckIn.UserId,\r\n                      " +
                        "          max(CheckIn.EventLogId) As CheckInEventLogId,\r\n                                min(CheckOut.EventLogId) As CheckOutEventL" +
                        "ogId,\r\n                                CheckIn.CustomerId\r\n                            FROM\r\n                                  " +
                        "  ( Select *\r\n                                        FROM EventLog As E\r\n                                        WHERE  E.EventId = 1 AND (E.Status = 1 OR E.Status " +
                        "IS NULL) AND E.LogType = 2 {1} {2} {8} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                              " +
                        "      ) As CheckIn,\r\n                                    (\r\n                                        Select *\r\n                " +
                        "                        From EventLog As E\r\n                                        Where E.EventId = 2 AND (E.Status = 1 OR E" +
                        ".Status IS NULL) AND E.LogType = 2  {1} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                        " +
                        "                        ) As CheckOut\r\n                                    Where CheckIn.UserId = CheckO" +
                        "ut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate AND CheckIn.TaskStatus = \'T\'\r\n                                    Group BY Check" +
                        "In.UserId, Date( CheckIn.CreatedDate)\r\n                                                                        ) AS" +
                        " AT\r\n                                        GROUP By  AT.UserId,  Date( CheckInTS)\r\n                                    ) as" +
                        " T2 ON\r\n                                    T2.UserId = AT.UserId AND T2.CustomerId = AT.CustomerId And strftime(\'%Y-%m-%d\', AT.CheckInTS" +
                        ") = strftime(\'%Y-%m-%d\', T2.CheckInTS)\r\n                                Left JOIN EventLog  As T2FirstEvent On T2.FirstEventId =  T2FirstEvent.EventlogId  AND T2FirstEvent.EventID" +
                        " = AT.CheckInEventLogId               -- get everything for a" +
                        " single division by date\r\n             --  ) AS a on AT.UserId = A.UserId  \r\nWHERE AT.CustomerId = {5} AND AT.CheckOutTS IS NOT NULL AND AT.CheckInTS <= '{4}' AND AT.CheckOutTS >= '{3}' {6} {11}    -- SELECT" +
                        " A.* from ([extended portion]) As A -- WHERE " +
                        "user@mail.example'  \r\n    ) AS OTL {9}";
                    // In the third SELECT, EventId 7 rows with IsDeleted 0 are grouped per user
                    // and day, CheckInTS holding the day's latest time and CheckOutTS the
                    // earliest. Description and DeviceId come from LogType 3 rows of the user
                    // dated BETWEEN FirstEvent's and LastEvent's CreatedDate, NULL when none. An
                    // inner join to that day's check-in/check-out pairs whose check-in has
                    // TaskStatus 'T' drops days without such a pair.
                    string reservedFilter1 = string.Empty;
                    // Filled with the E.UserId form, which enters every EventLog subquery of all
                    // three SELECTs through {1}.
                    string userFilter = string.Empty;
                    string reservedFilter2 = string.Empty;
                    string limitClause = string.Empty;
                    string checkInUserFilter = string.Empty;
                    string groupFilter = string.Empty;
                    // With paging and no user the clause is LIMIT and OFFSET alone; with a user it
                    // also orders the whole union by UserId ascending and CheckInTS descending,
                    // and it follows the final SELECT, so it applies to the combined result.
                    // Without paging neither ORDER BY nor LIMIT is added.
                    if (limit != -1 && offset != -1)
                    {
                        if (userId == (long)-1)
                        {
                            limitClause = string.Format("LIMIT {0} OFFSET {1}", limit, offset);
                        }
                        else
                        {
                            limitClause = string.Format("ORDER BY  UserId ASC, CheckInTS DESC LIMIT {0} OFFSET {1}", limit, offset);
                        }
                    }
                    if (userId != (long)-1)
                    {
                        userFilter = string.Format(" AND E.UserId == {0}", userId);
                        checkInUserFilter = string.Format(" AND CheckIn.UserId == {0}", userId);
                    }
                    string taskFilter = string.Empty;
                    string checkOutTaskFilter = string.Empty;
                    // taskFilter fills {6}, which tests TUM.TaskId in the outer WHERE of all three
                    // SELECTs.
                    if (taskId != (long)-1)
                    {
                        taskFilter = string.Format(" AND TUM.TaskId = {0}", taskId);
                        checkOutTaskFilter = string.Format(" AND CheckOut.TaskId = {0}", taskId);
                    }
                    // groupFilter fills {11}, which tests U.UserId in the outer WHERE of all three
                    // SELECTs.
                    if (userGroupId != (long)-1)
                    {
                        groupFilter = string.Format(" AND U.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    // This layout differs from ExecuteSelect's: here index 8 is the empty
                    // reservedFilter2 used in the event subqueries, and 9 is the paging clause
                    // closing the whole union. 3 and 4 are the range bounds, 5 the customer.
                    string commandText = string.Format(query, new object[] { firstEventId, userFilter, reservedFilter1, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, checkInUserFilter, reservedFilter2, limitClause, checkOutTaskFilter, groupFilter });
                    // A failed cast here goes to the outer catch, which logs the method name and
                    // returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        // Read failures are logged below; rows read before them are still
                        // returned.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    // Dates are read as the column's ToString text and parsed with
                                    // DateTime.TryParse under the current culture; a NULL gives
                                    // DBNull's empty text, fails to parse and becomes
                                    // DateTime.MinValue. Ids read with as long? fall back to -1
                                    // when NULL, Description stays null rather than empty, and
                                    // EmployeeId becomes an empty string.
                                    while (reader.Read())
                                    {
                                        // Columns read with plain casts, such as
                                        // (long)reader["UserId"] or (string)reader["FirstName"],
                                        // throw InvalidCastException on NULL; here that ends the
                                        // read in the catch below rather than giving -1. A
                                        // third-SELECT row without a LogType 3 match has a NULL
                                        // DeviceId and does so too.
                                        CheckInCheckOutHelperView checkInCheckOutHelperView = new CheckInCheckOutHelperView()
                                        {
                                            AttendantId = (long)reader["UserId"],
                                            CheckInTS = new DateTime?(DateTime.TryParse(reader["CheckInTS"].ToString(), out DateTime dateTime) ? dateTime : DateTime.MinValue),
                                            CheckOutTS = new DateTime?(DateTime.TryParse(reader["CheckOutTS"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            CustomerId = (long)reader["CustomerId"],
                                            Description = reader["Description"] as string,
                                            DeviceId = (long)reader["DeviceId"],
                                            FirstEventCreatedDate = new DateTime?(DateTime.TryParse(reader["FirstEventCreatedDate"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            FirstEventId = reader["FirstEventId"] as long? ?? -1,
                                            FirstEventLogId = reader["FirstEventLogId"] as long? ?? -1,
                                            FirstName = (string)reader["FirstName"],
                                            LastEventCreatedDate = new DateTime?(DateTime.TryParse(reader["LastEventCreatedDate"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            LastEventId = reader["LastEventId"] as long? ?? -1,
                                            LastEventLogId = reader["LastEventLogId"] as long? ?? -1,
                                            LastName = (string)reader["LastName"],
                                            EmployeeId = reader["EmployeeId"] as string ?? string.Empty,
                                            TaskId = (long)reader["TaskId"],
                                            UserId = (long)reader["UserId"]
                                        };
                                        // Ordinals are looked up again on every row; the five
                                        // columns carry the same names in all three SELECTs of the
                                        // union.
                                        int minWorkTimeOrdinal = reader.GetOrdinal("MinWorkTimeSeconds");
                                        int taskStartOrdinal = reader.GetOrdinal("TaskStartSeconds");
                                        int taskSpanOrdinal = reader.GetOrdinal("TaskSpanSeconds");
                                        int otStartOrdinal = reader.GetOrdinal("OTStartSeconds");
                                        int otEndOrdinal = reader.GetOrdinal("OTEndSeconds");
                                        // Unguarded: a NULL WorkTimeInSeconds on the FirstEvent
                                        // row ends the read.
                                        checkInCheckOutHelperView.MinWorkTimeSeconds = reader.GetInt64(minWorkTimeOrdinal);
                                        try
                                        {
                                            // TaskStartSeconds is the only one of these five
                                            // fields with a guard here.
                                            checkInCheckOutHelperView.TaskStartSeconds = reader.GetDateTime(taskStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskStartSeconds = DateTime.MinValue;
                                        }
                                        // Span and OT values are unguarded here, so a NULL span
                                        // does not become 86399 as in ExecuteSelect but ends the
                                        // read in the catch below.
                                        checkInCheckOutHelperView.TaskSpanSeconds = reader.GetInt64(taskSpanOrdinal);
                                        checkInCheckOutHelperView.OTStartSeconds = reader.GetInt64(otStartOrdinal);
                                        checkInCheckOutHelperView.OTEndSeconds = reader.GetInt64(otEndOrdinal);
                                        // Added only after every field is set.
                                        checkInCheckOutHelperViews.Add(checkInCheckOutHelperView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; the rows read so far are returned.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally, from inside the using.
                    return checkInCheckOutHelperViews;
                }
            }
            catch (Exception outerException)
            {
                // The extra line writes the method name to the log ahead of the exception itself.
                NLogger.GetLogger(ModuleName.Service).LogError("Error At: ExecuteGetErrorEventsForCalender");
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null only after an outer failure; read failures still return a list.
            return null;
        }

        /// <summary>
        /// Counts the rows of the event-log page (ExecuteSelect): one per user and check-out day with
        /// a completed check-in/check-out in the range. Returns 0 on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ExecuteSelectCount(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to)
        {
            // Returns the number of user and check-out-day groups with a check-out in the range,
            // or 0 when anything fails.
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Stays 0 if the query fails or yields no row.
                    int rowCount = 0;
                    // Check-ins and check-outs are matched here on UserId alone with a non-NULL
                    // check-in EventLogId, without a task match or a check-in-before-check-out
                    // test, then grouped by user and the first ten characters of the check-out's
                    // CreatedDate. The range test keeps groups whose check-in is at or before {4}
                    // and whose check-out is at or after {3}; the ORDER BY inside M does not
                    // change the count.
                    string query = "SELECT  Count(M.UserId) AS TotalAttendants FROM ( SELECT AT.UserId FROM (\r" +
                        "\n                                SELECT\r\n                                    max(Check" +
                        "In.CreatedDate) AS CheckInTS , min(CheckOut.CreatedDate) AS CheckOutTS,\r\n             " +
                        "                       CheckIn.UserId,\r\n                                        max" +
                        "(CheckIn.EventLogId) As CheckInEventLogId,\r\n                                        m" +
                        "in(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                                      " +
                        "  CheckIn.CustomerId\r\n                                FROM\r\n                         " +
                        "           (\r\n                                            SELECT * FROM EventLog " +
                        "AS E\r\n                                            WHERE E.EventId = 1 AND (E.Status" +
                        " = 1 OR E.Status IS NULL) AND E.LogType = 2 {1} {6} {10} \r\n                           " +
                        "             ) AS CheckIn,\r\n                                            (\r\n         " +
                        "                                       SELECT * FROM EventLog AS E\r\n                " +
                        "                             WHERE E.EventId = 2 AND (E.Status = 1 OR E.Status IS N" +
                        "ULL) AND E.LogType = 2  {6} \r\n                                            ) AS C" +
                        "heckOut\r\n                                        WHERE CheckIn.UserId = CheckOut.Us" +
                        "erId AND CheckIn.EventLogId is not null                                 GROUP BY Check" +
                        "In.UserId, substr(CheckOut.CreatedDate,1,10)\r\n                                    ) " +
                        "AS AT\r\n                                WHERE AT.CheckOutTS IS NOT NULL AND AT.CheckInT" +
                        "S <= '{4}' AND AT.CheckOutTS >= '{3}' Order By AT.CheckInTS DESC                     " +
                        "      ) AS M";
                    // Both reserved filters stay empty.
                    string reservedFilter1 = string.Empty;
                    string reservedFilter2 = string.Empty;
                    string userFilter = string.Empty;
                    string checkInUserFilter = string.Empty;
                    string groupFilter = string.Empty;
                    string checkOutUserFilter = string.Empty;
                    // The E.UserId form enters only the check-in subquery, through {1}; matching
                    // on UserId then limits the check-outs to the same user.
                    if (userId != (long)-1)
                    {
                        userFilter = string.Format(" AND E.UserId == {0}", userId);
                        checkInUserFilter = string.Format(" AND CheckIn.UserId == {0}", userId);
                        checkOutUserFilter = string.Format(" AND CheckOut.UserId == {0}", userId);
                    }
                    string taskFilter = string.Empty;
                    string checkOutTaskFilter = string.Empty;
                    if (taskId != (long)-1)
                    {
                        // The task filter tests E.TaskId inside both event subqueries through {6},
                        // since this query joins no TaskUserMapper.
                        taskFilter = string.Format(" AND E.TaskId = {0}", taskId);
                        checkOutTaskFilter = string.Format(" AND CheckOut.TaskId = {0}", taskId);
                    }
                    if (userGroupId != (long)-1)
                    {
                        // The group filter sits in the check-in subquery as {10}, on E.UserId,
                        // since User is not joined here.
                        groupFilter = string.Format(" AND E.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    // Layout: index 1 user filter, 3 and 4 the range bounds as yyyy-MM-dd
                    // HH:mm:ss, 6 task, 10 group.
                    string commandText = string.Format(query, new object[] { firstEventId, userFilter, reservedFilter1, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, checkInUserFilter, reservedFilter2, checkOutTaskFilter, groupFilter, checkOutUserFilter });
                    // A failed cast here goes to the outer catch and the method returns 0.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    // The outer query is a single COUNT of the page's rows.
                                    while (reader.Read())
                                    {
                                        // GetInt32 reads the COUNT from the first column; the loop
                                        // keeps the last value read, and the query yields one row.
                                        rowCount = reader.GetInt32(0);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; rowCount keeps whatever it held, 0 if
                            // nothing was read.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned from inside the using after the finally has run.
                    return rowCount;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context or connection cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // 0 doubles as the failure value, so callers cannot tell a failure from an empty
            // range.
            return 0;
        }

        /// <summary>
        /// Counts UserGroupMapper rows for one group, so a user mapped to the group twice counts
        /// twice. The id goes into the SQL text unquoted. Returns 0 on any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ExecuteSelectCountAll(string conString, long userGroupId)
        {
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Stays 0 if the query fails or yields no row.
                    long totalUsers = (long)0;
                    // No -1 bypass here: userGroupId is always written into the WHERE clause.
                    string query = string.Format("SELECT COUNT(ugm.UserId) as TotalUsers FROM [UserGroupMapper] AS ugm WHERE UserGroupId = {0}", userGroupId);
                    // A failed cast here goes to the outer catch and the method returns 0.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = query;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // The cast unboxes the COUNT value and succeeds only if
                                        // the reader returns it as a boxed Int64; any other boxed
                                        // type throws InvalidCastException, which is logged below
                                        // and leaves the count at 0.
                                        totalUsers = (long)reader[0];
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; totalUsers keeps what it held.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Narrowed from long to int for the return type.
                    return (int)totalUsers;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context or connection cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // 0 is also the failure value.
            return 0;
        }

        /// <summary>
        /// Counts users of a group whose own CreatedDate lies between from and to, both ends
        /// included by BETWEEN; a user mapped twice to the group counts twice. Returns 0 on
        /// failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long ExecuteSelectCountIn(string conString, long groupId, DateTime from, DateTime to)
        {
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Stays 0 if the query fails or yields no row.
                    long attendantCount = (long)0;
                    // groupId is written unquoted and both bounds as quoted yyyy-MM-dd HH:mm:ss
                    // text; the range applies to the user record's CreatedDate, not to any event.
                    string query = string.Format("SELECT COUNT(U.UserId) AS TOTALATTENDANTCOUNT FROM [User] As U INNER JOIN UserGroupMapper AS UGM ON U.UserId =" +
                        " UGM.UserId WHERE UGM.UserGroupId = {0} AND U.CreatedDate BETWEEN '{1}' AND '{2}';", groupId, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"));
                    // A failed cast here goes to the outer catch and the method returns 0.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = query;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Unboxes the COUNT, which must arrive as a boxed Int64;
                                        // any other type throws and is logged below.
                                        attendantCount = (long)reader[0];
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; attendantCount keeps what it held.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned from inside the using after the finally has run.
                    return attendantCount;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context or connection cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // 0 is also the failure value.
            return (long)0;
        }

        /// <summary>
        /// Builds the same three-SELECT union, argument layout and row mapping as
        /// ExecuteGetErrorEventsForCalender; its outer catch writes this method's own name to the
        /// log. customerId is always applied, while userId, taskId and userGroupId use -1 for no
        /// filter. Returns null after an outer failure and a possibly partial list after a read
        /// failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CheckInCheckOutHelperView> ExecuteGetErrorEvents(string conString, long firstEventId, long lastEventId, long userId, long userGroupId, long customerId, long taskId, DateTime from, DateTime to, long dayBeginSeconds, long taskSpanSeconds, int limit, int offset = -1)
        {
            // Ordering and paging are added only when limit and offset are both set.
            try
            {
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<CheckInCheckOutHelperView> checkInCheckOutHelperViews = new List<CheckInCheckOutHelperView>();
                    // In the second SELECT, NOT EXISTS rejects a check-out when any other valid
                    // check-in of the user, of any task, lies strictly between the check-in and
                    // that check-out. Example: check-ins at 08:00 and 13:00 and a check-out at
                    // 17:00 pair the check-out with 13:00 only; that day's group then has a
                    // check-out and is not listed by the second SELECT, while the first SELECT
                    // lists it.
                    string query = "SELECT AT.*\r\n                            FROM (\r\nSELECT\r\n                U.FirstName,\r\n" +
                        "                U.LastName,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId" +
                        ",\r\n                U.UserId AS UserId,\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n  " +
                        "              FirstEvent.TaskStart AS TaskStartSeconds,\r\n                FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n          " +
                        "      FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                AT.CheckInTS,\r\n          " +
                        "      AT.CheckOutTS,\r\n                AT.CustomerId,\r\n                FirstEvent.Description,\r\n                Fir" +
                        "stEvent.DeviceId,\r\n                FirstEvent.Status,\r\n                FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n    " +
                        "            FirstEvent.EventId As FirstEventId,\r\n                FirstEvent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate" +
                        " AS LastEventCreatedDate,\r\n                LastEvent.EventId As LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId," +
                        "\r\n                TR.TodayTaskStart\r\n                    FROM (\r\n                        SELECT\r\n       " +
                        "                     max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                            min(CheckOut.CreatedDate) AS CheckOutTS" +
                        ",\r\n                            CheckIn.UserId,\r\n                            max(CheckIn.EventLogId) As CheckInEventLogId,\r\n             " +
                        "               min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                            CheckIn.CustomerId\r\n    " +
                        "                        FROM\r\n                                (\r\n                                    Select *\r\n                            " +
                        "        FROM EventLog As E\r\n                                            WHERE E.EventId = 1 AND	(E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2 {1} {2} {8}" +
                        " -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As C" +
                        "heckIn,\r\n                                (\r\n                                    Select *\r\n                            " +
                        "        From EventLog As E\r\n                                            Where E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  {1}" +
                        " -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As CheckOut\r\n" +
                        "                                Where CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate\r\n                " +
                        "                Group BY CheckIn.UserId, Date(CheckOut.CreatedDate)\r\n                                                    ) AS" +
                        " AT\r\n                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n              " +
                        "  LEFT JOIN EventLog AS LastEvent ON AT.CheckOutEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT" +
                        ".UserId = U.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n " +
                        "               LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId WHERE AT.CustomerId = {5} {6} {11}    -- WHERE TUM.StringField1 = 'T'\r\n    " +
                        "                        ) AS AT\r\nWHERE AT.CheckOutTS IS NOT NULL AND AT.CheckInTS <= '{4}' AND AT.CheckOutTS >= '{3}'   \r\nUNION" +
                        "\r\nSELECT AT.*\r\n                            FROM (\r\nSELECT\r\n                U.FirstName,\r\n" +
                        "                U.LastName,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId" +
                        ",\r\n                U.UserId AS UserId,\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n  " +
                        "              FirstEvent.TaskStart AS TaskStartSeconds,\r\n                FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n          " +
                        "      FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds,\r\n                AT.CheckInTS,\r\n          " +
                        "      AT.CheckOutTS,\r\n                AT.CustomerId,\r\n                LastEvent.Description,\r\n               " +
                        " LastEvent.DeviceId,\r\n                LastEvent.Status,\r\n                FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n         " +
                        "       FirstEvent.EventId As FirstEventId,\r\n                FirstEvent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate AS L" +
                        "astEventCreatedDate,\r\n                LastEvent.EventId As LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId,\r\n   " +
                        "             TR.TodayTaskStart\r\n                    FROM (\r\n                        SELECT\r\n                " +
                        "            max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                            min(CheckOut.CreatedDate) AS CheckOutTS,\r\n   " +
                        "                         CheckIn.UserId,\r\n                            max(CheckIn.EventLogId) As CheckInEventLogId,\r\n            " +
                        "                min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                            CheckIn.CustomerId\r\n         " +
                        "               FROM\r\n                                (\r\n                                    Select *\r\n                         " +
                        "               FROM EventLog As E\r\n                                            WHERE E.EventId = 1 AND (E.Status = 1 OR E.Status IS NULL) A" +
                        "ND E.LogType = 2 {1} {2} {8} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                " +
                        "        ) As CheckIn LEFT JOIN\r\n                                (\r\n                                    Select *\r\n                           " +
                        "         From EventLog As E\r\n                                            Where E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL)" +
                        " AND E.LogType = 2  {1} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                                        ) As CheckOut\r\n" +
                        "                                ON CheckIn.UserId = CheckOut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate AND NOT EXISTS (SELECT 1 FROM EventLog AS N WHERE N.EventId = 1 AND (N.Status = 1 OR N.Status IS NULL) AND N.LogType = 2 AND N.UserId = CheckIn.UserId AND N.CreatedDate > CheckIn.CreatedDate AND N.CreatedDate < CheckOut.CreatedDate)\r\n                " +
                        "                Group BY CheckIn.UserId, Date(CheckIn.CreatedDate)\r\n                                                    ) AS" +
                        " AT\r\n                                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n              " +
                        "  LEFT JOIN EventLog AS LastEvent ON AT.CheckInEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT" +
                        ".UserId = U.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId\r\n " +
                        "               LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId WHERE AT.CustomerId = {5} {6} {11}    -- WHERE TUM.StringField1 = 'A' and TUM.StringField" +
                        "2 = 'T'\r\n                            ) AS AT\r\nWHERE AT.CheckOutTS IS NULL AND AT.CheckInTS <= '{4}' AND AT.CheckInTS >= '{3}'" +
                        "    \r\nUNION\r\nSELECT OTL.* from (SELECT\r\n                U.FirstName,\r\n                U.LastN" +
                        "ame,\r\n                U.StringField1 AS EmployeeId,\r\n                FirstEvent.TaskId AS TaskId,\r\n                U.UserId AS UserId" +
                        ",\r\n                FirstEvent.WorkTimeInSeconds AS MinWorkTimeSeconds,\r\n                FirstEvent.TaskStart AS TaskStartSeconds,\r\n          " +
                        "      FirstEvent.TaskEndInSeconds AS TaskSpanSeconds,\r\n                FirstEvent.OTStartInSeconds AS OTStartSeconds,\r\n                FirstEvent.OTEndInSeconds AS OTEndSeconds" +
                        ",\r\n                AT.CheckInTS,\r\n                AT.CheckOutTS,\r\n                AT.CustomerId,\r\n          " +
                        "      otEvt.Description AS Description,\r\n                otEvt.DeviceId,\r\n                FirstEvent.Status,\r\n             " +
                        "   FirstEvent.CreatedDate AS FirstEventCreatedDate,\r\n                FirstEvent.EventId As FirstEventId,\r\n                FirstEv" +
                        "ent.EventLogId As FirstEventLogId,\r\n                LastEvent.CreatedDate AS LastEventCreatedDate,\r\n                LastEvent.EventId A" +
                        "s LastEventId,\r\n                LastEvent.EventLogId As LastEventLogId,\r\n                TR.TodayTaskStart\r\n            FROM " +
                        "(\r\n                        SELECT\r\n                            max(E.CreatedDate) AS CheckInTS ,\r\n                            min(E.CreatedDate)" +
                        " AS CheckOutTS,\r\n                            E.UserId,\r\n                            max(E.EventLogId) As CheckInEventLogId,\r\n     " +
                        "                       min(E.EventLogId) As CheckOutEventLogId,\r\n                            E.CustomerId\r\n                   " +
                        "     FROM EventLog As E\r\n                        WHERE  E.EventId = 7 AND E.IsDeleted = 0  {1} {2} {8} -- AND CONVERT(TIME, [Creat" +
                        "edDate]) >= @{{dayBeginSeconds}}\r\n                            Group BY E.UserId,  Date(E.CreatedDate)\r\n                   " +
                        "  ) AS AT\r\n                LEFT JOIN EventLog AS FirstEvent ON AT.CheckInEventLogId = FirstEvent.EventLogId\r\n                LEF" +
                        "T JOIN EventLog AS LastEvent ON AT.CheckOutEventLogId = LastEvent.EventLogId\r\n                INNER JOIN [User] AS U ON AT." +
                        "UserId = U.UserId\r\n                LEFT JOIN  EventLog otEvt ON otEvt.CreatedDate BETWEEN FirstEvent.CreatedDate AND LastEvent.CreatedDate" +
                        " AND otEvt.LogType = 3 AND otEvt.UserId = AT.UserId\r\n                LEFT JOIN [TaskUserMapper] AS TUM ON TUM.UserId = AT.UserId AND TUM.TaskId = FirstEvent.TaskId" +
                        "\r\n                LEFT JOIN [TaskRequirement] AS TR ON TR.TaskId = TUM.TaskId  \r\n--  querry f" +
                        "or list view error days starts from here      \r\n             Inner Join (                \r\n                SELECT\r\n                        " +
                        "    min(AT.CheckInEventLogId) As FirstEventId,\r\n                            AT.CheckInTS,\r\n                            AT.Check" +
                        "OutTS,\r\n                            AT.UserId,\r\n                            AT.CustomerId  \r\n                        FROM (\r\n    " +
                        "                        SELECT\r\n                                max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                 " +
                        "               min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                                CheckIn.UserId,\r\n                      " +
                        "          max(CheckIn.EventLogId) As CheckInEventLogId,\r\n                                min(CheckOut.EventLogId) As CheckOutEventL" +
                        "ogId,\r\n                                CheckIn.CustomerId\r\n                            FROM\r\n                                  " +
                        "  ( Select *\r\n                                        FROM EventLog As E\r\n                                        WHERE  E.EventId = 1 AND (E.Status = 1 OR E.Status " +
                        "IS NULL) AND E.LogType = 2 {1} {2} {8} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                              " +
                        "      ) As CheckIn,\r\n                                    (\r\n                                        Select *\r\n                " +
                        "                        From EventLog As E\r\n                                        Where E.EventId = 2 AND (E.Status = 1 OR E" +
                        ".Status IS NULL) AND E.LogType = 2  {1} -- AND CONVERT(TIME, [CreatedDate]) >= @{{dayBeginSeconds}}\r\n                        " +
                        "                        ) As CheckOut\r\n                                    Where CheckIn.UserId = CheckO" +
                        "ut.UserId AND CheckIn.TaskId = CheckOut.TaskId AND CheckIn.CreatedDate <= CheckOut.CreatedDate AND CheckIn.TaskStatus = \'T\'\r\n                                    Group BY Check" +
                        "In.UserId, Date( CheckIn.CreatedDate)\r\n                                                                        ) AS" +
                        " AT\r\n                                        GROUP By  AT.UserId,  Date( CheckInTS)\r\n                                    ) as" +
                        " T2 ON\r\n                                    T2.UserId = AT.UserId AND T2.CustomerId = AT.CustomerId And strftime(\'%Y-%m-%d\', AT.CheckInTS" +
                        ") = strftime(\'%Y-%m-%d\', T2.CheckInTS)\r\n                                Left JOIN EventLog  As T2FirstEvent On T2.FirstEventId =  T2FirstEvent.EventlogId  AND T2FirstEvent.EventID" +
                        " = AT.CheckInEventLogId               -- get everything for a" +
                        " single division by date\r\n             --  ) AS a on AT.UserId = A.UserId  \r\nWHERE AT.CustomerId = {5} AND AT.CheckOutTS IS NOT NULL AND AT.CheckInTS <= '{4}' AND AT.CheckOutTS >= '{3}' {6} {11}    -- SELECT" +
                        " A.* from ([extended portion]) As A -- WHERE " +
                        "user@mail.example'  \r\n    ) AS OTL {9}";
                    // Third-SELECT grouping example: EventId 7 rows at 18:00 and 20:00 for one
                    // user and day give CheckInTS 20:00 and CheckOutTS 18:00, the reverse of the
                    // pairing SELECTs, and the outer WHERE requires CheckInTS at or before to and
                    // CheckOutTS at or after from.
                    string reservedFilter1 = string.Empty;
                    string userFilter = string.Empty;
                    string reservedFilter2 = string.Empty;
                    string limitClause = string.Empty;
                    string checkInUserFilter = string.Empty;
                    string groupFilter = string.Empty;
                    // With paging and no user only LIMIT and OFFSET are added; with a user the
                    // union is also ordered by UserId ascending and CheckInTS descending. The
                    // clause follows the final SELECT, so it applies to the combined rows.
                    if (limit != -1 && offset != -1)
                    {
                        if (userId == (long)-1)
                        {
                            limitClause = string.Format("LIMIT {0} OFFSET {1}", limit, offset);
                        }
                        else
                        {
                            limitClause = string.Format("ORDER BY  UserId ASC, CheckInTS DESC LIMIT {0} OFFSET {1}", limit, offset);
                        }
                    }
                    // The E.UserId form enters every EventLog subquery of the three SELECTs
                    // through {1}.
                    if (userId != (long)-1)
                    {
                        userFilter = string.Format(" AND E.UserId == {0}", userId);
                        checkInUserFilter = string.Format(" AND CheckIn.UserId == {0}", userId);
                    }
                    string taskFilter = string.Empty;
                    string checkOutTaskFilter = string.Empty;
                    // taskFilter fills {6}, testing TUM.TaskId in each SELECT's outer WHERE, so
                    // rows whose user has no TaskUserMapper row for the task drop out.
                    if (taskId != (long)-1)
                    {
                        taskFilter = string.Format(" AND TUM.TaskId = {0}", taskId);
                        checkOutTaskFilter = string.Format(" AND CheckOut.TaskId = {0}", taskId);
                    }
                    // groupFilter fills {11}, testing U.UserId in each SELECT's outer WHERE
                    // through UserGroupMapper.
                    if (userGroupId != (long)-1)
                    {
                        groupFilter = string.Format(" AND U.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId = {0})", userGroupId);
                    }
                    // Layout: 1 user filter, 2 and 8 empty, 3 and 4 the range bounds, 5 customer,
                    // 6 task, 9 paging, 11 group.
                    string commandText = string.Format(query, new object[] { firstEventId, userFilter, reservedFilter1, from.ToString("yyyy-MM-dd HH:mm:ss"), to.ToString("yyyy-MM-dd HH:mm:ss"), customerId, taskFilter, checkInUserFilter, reservedFilter2, limitClause, checkOutTaskFilter, groupFilter });
                    // A failed cast here goes to the outer catch, which logs the method name and
                    // returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    // UNION drops only rows identical in every column, so the same
                                    // user and day can still appear twice when two SELECTs give it
                                    // different values.
                                    while (reader.Read())
                                    {
                                        // Required columns use plain casts: a NULL UserId,
                                        // CustomerId, DeviceId, TaskId, FirstName or LastName
                                        // throws InvalidCastException and ends the read in the
                                        // catch below. Dates that fail TryParse, NULL included,
                                        // become DateTime.MinValue, and NULL ids read with as
                                        // long? become -1.
                                        CheckInCheckOutHelperView checkInCheckOutHelperView = new CheckInCheckOutHelperView()
                                        {
                                            AttendantId = (long)reader["UserId"],
                                            CheckInTS = new DateTime?(DateTime.TryParse(reader["CheckInTS"].ToString(), out DateTime dateTime) ? dateTime : DateTime.MinValue),
                                            CheckOutTS = new DateTime?(DateTime.TryParse(reader["CheckOutTS"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            CustomerId = (long)reader["CustomerId"],
                                            Description = reader["Description"] as string,
                                            DeviceId = (long)reader["DeviceId"],
                                            FirstEventCreatedDate = new DateTime?(DateTime.TryParse(reader["FirstEventCreatedDate"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            FirstEventId = reader["FirstEventId"] as long? ?? -1,
                                            FirstEventLogId = reader["FirstEventLogId"] as long? ?? -1,
                                            FirstName = (string)reader["FirstName"],
                                            LastEventCreatedDate = new DateTime?(DateTime.TryParse(reader["LastEventCreatedDate"].ToString(), out dateTime) ? dateTime : DateTime.MinValue),
                                            LastEventId = reader["LastEventId"] as long? ?? -1,
                                            LastEventLogId = reader["LastEventLogId"] as long? ?? -1,
                                            LastName = (string)reader["LastName"],
                                            EmployeeId = reader["EmployeeId"] as string ?? string.Empty,
                                            TaskId = (long)reader["TaskId"],
                                            UserId = (long)reader["UserId"]
                                        };
                                        // Ordinals are looked up again on every row by name.
                                        int minWorkTimeOrdinal = reader.GetOrdinal("MinWorkTimeSeconds");
                                        int taskStartOrdinal = reader.GetOrdinal("TaskStartSeconds");
                                        int taskSpanOrdinal = reader.GetOrdinal("TaskSpanSeconds");
                                        int otStartOrdinal = reader.GetOrdinal("OTStartSeconds");
                                        int otEndOrdinal = reader.GetOrdinal("OTEndSeconds");
                                        // Unguarded: a NULL WorkTimeInSeconds ends the read.
                                        checkInCheckOutHelperView.MinWorkTimeSeconds = reader.GetInt64(minWorkTimeOrdinal);
                                        try
                                        {
                                            // The only guarded field of these five; it falls back
                                            // to DateTime.MinValue.
                                            checkInCheckOutHelperView.TaskStartSeconds = reader.GetDateTime(taskStartOrdinal);
                                        }
                                        catch (InvalidCastException)
                                        {
                                            checkInCheckOutHelperView.TaskStartSeconds = DateTime.MinValue;
                                        }
                                        // Unguarded here: a NULL span ends the read instead of
                                        // becoming 86399.
                                        checkInCheckOutHelperView.TaskSpanSeconds = reader.GetInt64(taskSpanOrdinal);
                                        checkInCheckOutHelperView.OTStartSeconds = reader.GetInt64(otStartOrdinal);
                                        checkInCheckOutHelperView.OTEndSeconds = reader.GetInt64(otEndOrdinal);
                                        // Added only after every field is set.
                                        checkInCheckOutHelperViews.Add(checkInCheckOutHelperView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; the rows read so far are returned.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally, from inside the using.
                    return checkInCheckOutHelperViews;
                }
            }
            catch (Exception outerException)
            {
                // Writes this method's name ahead of the exception in the log.
                NLogger.GetLogger(ModuleName.Service).LogError("Error At: ExecuteGetErrorEvents");
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null only after an outer failure; read failures still return a list.
            return null;
        }

        /// <summary>
        /// Lists users of the given groups with their latest check-in data, last log time and
        /// identification record counts, optionally setting IsOnline. The first SELECT takes every
        /// group user modified at or after modifiedAfter; the second adds users with a check-in and
        /// a check-out whose latest check-in is not in the future. The union is sorted by the
        /// mapped orderBy and paged when limit and offset are both set; null is returned after an
        /// outer failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ActiveUserView> ExecuteSelectUsersWithStatusForGroup(string conString, List<long> userIdGroupIds, DateTime modifiedAfter, string orderBy, bool loadImage, bool loadBlockedUsers = true, int limit = -1, int offset = -1, bool calculateStatus = false, bool isAutoCheckOutEnabled = false, bool isDescending = false)
        {
            try
            {
                // orderBy is written into the SQL text, so it is first mapped onto a fixed set of
                // column names: listed names pass unchanged, Name becomes FirstName, LastEventId
                // becomes EventId, and anything else, null included, becomes ModifiedDate.
                switch (orderBy)
                {
                    case "EventId":
                    case "UserId":
                    case "SystemId":
                    case "LoginName":
                    case "FirstName":
                    case "LastName":
                    case "EmailAddress":
                    case "Photo":
                    case "Status":
                    case "CreatedDate":
                    case "LastLogTime":
                    case "ModifiedDate":
                    case "StringField1":
                    case "StringField2":
                    case "StringField3":
                    case "StringField4":
                    case "StringField5":
                    case "LongField1":
                    case "LongField2":
                    case "LongField3":
                    case "LongField4":
                    case "LongField5":
                        break;
                    case "Name":
                        orderBy = "FirstName";
                        break;
                    case "LastEventId":
                        orderBy = "EventId";
                        break;
                    default:
                        orderBy = "ModifiedDate";
                        break;
                }
                // DESC is appended after the mapping. Example: "Name" with isDescending gives
                // "FirstName DESC", while passing "FirstName DESC" itself falls to the default
                // ModifiedDate.
                if (isDescending)
                {
                    orderBy = string.Concat(orderBy, " DESC");
                }
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<ActiveUserView> activeUserViews = new List<ActiveUserView>();
                    // First SELECT: users in the groups with ModifiedDate at or after {2}, LEFT
                    // JOINed to M, each user's check-in aggregate over check-ins LEFT JOINed to
                    // any check-out of that user; M has no row for a user whose latest check-in is
                    // after now, local time. LastEventId is max(EventId) over rows that all have
                    // EventId 1, so it is 1 for a user with check-ins and NULL otherwise. EL gives
                    // each user's highest EventLogId and latest TimeStamp, each maxed separately.
                    string query = "SELECT * FROM (\r\nSELECT M.LastEventId, M.TaskId, M.CheckInTS, U.UserId,\r\n     " +
                        "          U.CustomerId , U.Platform, U.SystemId, U.LoginName, U.FirstName, U.LastName, U.EmailAddress, U.Photo,\r\n         " +
                        "       U.Status, U.CreatedDate, U.ModifiedDate, EL.TimeStamp as LastLogTime, EL.EventLogId as LastLogId, U.StringField1, U.StringField2, \r\n       " +
                        "        U.StringField3, U.StringField4, U.StringField5, U.LongField1, U.LongField2, U.LongField3, U.LongField4, U.LongField5, U.DisablePassword, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 1) AS FingerCount, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 2) AS FaceCount, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 3) AS IrisCount \r\n" +
                        "                        FROM [User] AS U LEFT JOIN (SELECT AT.LastEventId, AT.TaskId, AT.CheckInTS, " +
                        "AT.UserId FROM (\r\n                                                SELECT\r\n      " +
                        "                                              max(CheckIn.CreatedDate) AS CheckInTS,\r\n     " +
                        "                                               min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                                 " +
                        "                       CheckIn.UserId,\r\n                                               max(CheckIn." +
                        "EventLogId) As CheckInEventLogId, min(CheckOut.EventLogId) As CheckOutEventLogId, CheckIn.CustomerId,\r\n                    " +
                        "                            max(CheckIn.EventId) as LastEventId, max(CheckIn.TaskId) as TaskId \r\n                            " +
                        "                FROM\r\n                                                    (\r\n                                 " +
                        "                       SELECT * FROM EventLog AS E \r\n                                                    Where E.EventId = 1 AND (E.S" +
                        "tatus = 1 OR E.Status IS NULL) AND E.LogType = 2  \r\n                                                ) As CheckIn LEFT JOIN\r\n  " +
                        "                                              (SELECT * FROM EventLog AS E \r\n                                         " +
                        "                   WHERE E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.Lo" +
                        "gType = 2  \r\n                                                    ) As CheckOut\r\n                                 " +
                        "               ON CheckIn.UserId = CheckOut.UserId AND CheckOut.CreatedDate IS NOT NULL \r\n                                 " +
                        "               GROUP BY CheckIn.UserId) as AT\r\n                                WHERE AT.CheckInTS <= datetime('now', 'localtime'" +
                        ") AND (AT.CheckOutTS IS NULL) IS NOT NULL) As M ON M.UserId = U.UserId" +
                        "  \r\n                        LEFT JOIN (SELECT MAX(EventLogId) as EventLogId, MAX(TimeStamp) as TimeStamp, UserId FROM EventLog WHERE TimeStamp IS NOT NULL GROUP By UserId ) AS EL ON EL.UserId = U.UserId WHERE U.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId IN ({0})) AND U.ModifiedDate >= '{2}' {5}" +
                        "\r\n UNION\r\n                         SELECT M.LastEventId, M.TaskId, M.CheckInTS,\r\n                               " +
                        " M.UserId,\r\n                                U.CustomerId , U.Platform, U.SystemId, U.LoginName, U.FirstName, U.LastName, U.EmailAddress, U.Photo,\r\n     " +
                        "                           U.Status, U.CreatedDate, U.ModifiedDate, EL.TimeStamp as LastLogTime, EL.EventLogId as LastLogId, U.StringField1, U.Str" +
                        "ingField2, U.StringField3, U.StringField4, U.StringField5, U.LongField1, U.LongField2, U.LongField3, U.LongField4, U.LongField5, U.DisablePassword, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 1) AS FingerCount, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 2) AS FaceCount, (SELECT COUNT(*) FROM IdentificationRecord AS IR WHERE IR.UserId = U.UserId AND IR.IdentificationType = 3) AS IrisCount " +
                        "\r\n                                FROM  \r\n                                   (SELECT AT.LastEventId, AT.TaskId, AT.CheckInTS" +
                        ", AT.UserId FROM (\r\n                                                SELECT\r\n                                                " +
                        "                                max(CheckIn.CreatedDate) AS CheckInTS ,\r\n                                        " +
                        "                        min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                                                " +
                        "                        CheckIn.UserId,\r\n                                                    max(CheckIn.EventLogId) As CheckInEventLogId,\r\n   " +
                        "                                                 min(CheckOut.EventLogId) As CheckOutEventLogId,\r\n                    " +
                        "                                CheckIn.CustomerId,\r\n                                                    max(CheckIn.EventId) as LastEventId" +
                        ", max(CheckIn.TaskId) as TaskId \r\n                                                FROM\r\n                              " +
                        "                     (\r\n                                                        SELECT * FROM EventLog AS E \r\n                 " +
                        "                                                           Where E.EventId = 1 AND (E.Status = 1 OR E.Status IS NULL) AND" +
                        " E.LogType = 2  \r\n                                                        AND E.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId IN ({0}))) As CheckIn,\r\n                     " +
                        "                               (SELECT * FROM EventLog AS E\r\n                                                    WHERE E.Event" +
                        "Id = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  \r\n                                                        ) As CheckOut\r\n  " +
                        "                                              WHERE CheckIn.UserId = CheckOut.UserId \r\n                                     " +
                        "                       GROUP BY CheckIn.UserId) as AT\r\n                        WHERE AT.CheckInTS <= datetime('now', 'localtime')) As M \r\n              " +
                        "          INNER JOIN [User] AS U ON M.UserId = U.UserId  \r\n                        Left JOIN (SELECT MAX(EventLogId) as EventL" +
                        "ogId, MAX(TimeStamp) as TimeStamp, UserId FROM EventLog WHERE TimeStamp IS NOT NULL GROUP By UserId) AS EL ON EL.UserId = U.UserId  WHERE (M.CheckInTS IS N" +
                        "OT NULL) AND U.ModifiedDate >= '{2}' {5}\r\n             ) Order By {3} {1}";
                    // The query's second SELECT takes users whose check-ins in the groups match
                    // some check-out on UserId alone and whose latest check-in is at or before
                    // now, with the same ModifiedDate and status tests. UNION drops rows identical
                    // to first-SELECT rows, and Order By {3} with the paging text {1} then applies
                    // to the combined result.
                    string limitClause = string.Empty;
                    string statusFilter = string.Empty;
                    // Blocked users (Status 1) are excluded only when loadBlockedUsers is false.
                    if (!loadBlockedUsers)
                    {
                        // Written into the {5} slot, so it applies to both SELECTs of the union.
                        statusFilter = "AND U.Status != 1";
                    }
                    else
                    {
                        statusFilter = string.Empty;
                    }
                    // Paging is added only when both are set; otherwise every matching user is
                    // returned.
                    if (limit != -1 && offset != -1)
                    {
                        limitClause = string.Format("LIMIT {0} OFFSET {1}", limit, offset);
                    }
                    // Group ids are joined with ", " into both IN lists ({0}); an empty list gives
                    // an empty string and so IN (), and a null list makes string.Join throw, which
                    // the outer catch logs before returning null.
                    string groupIds = string.Join(", ", userIdGroupIds);
                    string photoColumn = string.Empty;
                    // U.Photo is already in both SELECT lists, so the Photo column is always
                    // returned; loadImage only decides below whether its bytes are copied into the
                    // view.
                    if (loadImage)
                    {
                        photoColumn = ", U.Photo";
                    }
                    // Layout: 0 group ids, 1 paging, 2 modifiedAfter as yyyy-MM-dd HH:mm:ss, 3 the
                    // order column, 5 the status filter.
                    string commandText = string.Format(query, new object[] { groupIds, limitClause, modifiedAfter.ToString("yyyy-MM-dd HH:mm:ss"), orderBy, photoColumn, statusFilter });
                    // A failed cast here goes to the outer catch and the method returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        // Read failures are logged below, and the users read before them are still
                        // returned.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // checkInTime and lastLogId start at sentinels and change
                                        // only when calculateStatus is set and the row has a
                                        // CheckInTS; the IsOnline test below requires both to have
                                        // moved off them.
                                        DateTime checkInTime = DateTime.MinValue;
                                        long lastLogId = long.MinValue;
                                        ActiveUserView activeUserView = new ActiveUserView();
                                        // reader["LastEventId"] as long? is null for DBNull, so a
                                        // user without check-ins gets -1 here, and 1 otherwise,
                                        // since every check-in row has EventId 1.
                                        if (!(reader["LastEventId"] as long?).HasValue)
                                        {
                                            activeUserView.LastEventId = (long)-1;
                                        }
                                        else
                                        {
                                            activeUserView.LastEventId = reader.GetInt64(reader.GetOrdinal("LastEventId"));
                                        }
                                        // TaskId is max(CheckIn.TaskId), the highest task id among
                                        // the user's check-ins, or -1 without check-ins.
                                        if (!(reader["TaskId"] as long?).HasValue)
                                        {
                                            activeUserView.TaskId = (long)-1;
                                        }
                                        else
                                        {
                                            activeUserView.TaskId = reader.GetInt64(reader.GetOrdinal("TaskId"));
                                        }
                                        // Only with calculateStatus are the check-in time and the
                                        // latest log id read; without it IsOnline stays false.
                                        if (calculateStatus && reader["CheckInTS"] != DBNull.Value)
                                        {
                                            checkInTime = reader.GetDateTime(reader.GetOrdinal("CheckInTS"));
                                            if ((reader["LastLogId"] as long?).HasValue)
                                            {
                                                lastLogId = reader.GetInt64(reader.GetOrdinal("LastLogId"));
                                            }
                                        }
                                        // CustomerId, UserId and LoginName are read without NULL
                                        // checks; a NULL throws, and the catch below logs it and
                                        // returns the users read so far.
                                        activeUserView.CustomerId = reader.GetInt64(reader.GetOrdinal("CustomerId"));
                                        activeUserView.UserId = reader.GetInt64(reader.GetOrdinal("UserId"));
                                        // SystemId, names and email become empty strings when
                                        // NULL, so callers never see null for these four.
                                        if (reader["SystemId"] == DBNull.Value)
                                        {
                                            activeUserView.SystemId = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.SystemId = reader.GetString(reader.GetOrdinal("SystemId"));
                                        }
                                        activeUserView.LoginName = reader.GetString(reader.GetOrdinal("LoginName"));
                                        if (reader["FirstName"] == DBNull.Value)
                                        {
                                            activeUserView.FirstName = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.FirstName = reader.GetString(reader.GetOrdinal("FirstName"));
                                        }
                                        if (reader["LastName"] == DBNull.Value)
                                        {
                                            activeUserView.LastName = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.LastName = reader.GetString(reader.GetOrdinal("LastName"));
                                        }
                                        if (reader["EmailAddress"] == DBNull.Value)
                                        {
                                            activeUserView.EmailAddress = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.EmailAddress = reader.GetString(reader.GetOrdinal("EmailAddress"));
                                        }
                                        // Photo bytes are copied only when loadImage is set;
                                        // otherwise Photo keeps ActiveUserView's default even
                                        // though the column was read.
                                        if (loadImage)
                                        {
                                            object value = reader["Photo"];
                                            if (value == DBNull.Value)
                                            {
                                                activeUserView.Photo = null;
                                            }
                                            else
                                            {
                                                activeUserView.Photo = (byte[])value;
                                            }
                                        }
                                        // Status is unboxed as long, narrowed to int and cast to
                                        // UserStatus; a NULL or a value not boxed as Int64 throws
                                        // and ends the read.
                                        activeUserView.Status = (UserStatus)(int)(long)reader["Status"];
                                        // Dates default to DateTime.MinValue when NULL; IsOnline
                                        // below treats a MinValue LastLogTime as no log.
                                        if (reader["CreatedDate"] == DBNull.Value)
                                        {
                                            activeUserView.CreatedDate = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.CreatedDate = reader.GetDateTime(reader.GetOrdinal("CreatedDate"));
                                        }
                                        if (reader["ModifiedDate"] == DBNull.Value)
                                        {
                                            activeUserView.ModifiedDate = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.ModifiedDate = reader.GetDateTime(reader.GetOrdinal("ModifiedDate"));
                                        }
                                        if (reader["LastLogTime"] == DBNull.Value)
                                        {
                                            activeUserView.LastLogTime = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.LastLogTime = reader.GetDateTime(reader.GetOrdinal("LastLogTime"));
                                        }
                                        // The optional string and long fields are assigned only
                                        // when not NULL, so a NULL leaves the property at
                                        // ActiveUserView's default value.
                                        if (reader["StringField1"] != DBNull.Value)
                                        {
                                            activeUserView.StringField1 = reader.GetString(reader.GetOrdinal("StringField1"));
                                        }
                                        if (reader["StringField2"] != DBNull.Value)
                                        {
                                            activeUserView.StringField2 = reader.GetString(reader.GetOrdinal("StringField2"));
                                        }
                                        if (reader["StringField3"] != DBNull.Value)
                                        {
                                            activeUserView.StringField3 = reader.GetString(reader.GetOrdinal("StringField3"));
                                        }
                                        if (reader["StringField4"] != DBNull.Value)
                                        {
                                            activeUserView.StringField4 = reader.GetString(reader.GetOrdinal("StringField4"));
                                        }
                                        if (reader["StringField5"] != DBNull.Value)
                                        {
                                            activeUserView.StringField5 = reader.GetString(reader.GetOrdinal("StringField5"));
                                        }
                                        if (reader["LongField1"] != DBNull.Value)
                                        {
                                            activeUserView.LongField1 = reader.GetInt64(reader.GetOrdinal("LongField1"));
                                        }
                                        if (reader["LongField2"] != DBNull.Value)
                                        {
                                            activeUserView.LongField2 = reader.GetInt64(reader.GetOrdinal("LongField2"));
                                        }
                                        if (reader["LongField3"] != DBNull.Value)
                                        {
                                            activeUserView.LongField3 = reader.GetInt64(reader.GetOrdinal("LongField3"));
                                        }
                                        if (reader["LongField4"] != DBNull.Value)
                                        {
                                            activeUserView.LongField4 = reader.GetInt64(reader.GetOrdinal("LongField4"));
                                        }
                                        if (reader["LongField5"] != DBNull.Value)
                                        {
                                            activeUserView.LongField5 = reader.GetInt64(reader.GetOrdinal("LongField5"));
                                        }
                                        // A NULL DisablePassword counts as false.
                                        if (reader["DisablePassword"] == DBNull.Value)
                                        {
                                            activeUserView.DisablePassword = false;
                                        }
                                        else
                                        {
                                            activeUserView.DisablePassword = reader.GetBoolean(reader.GetOrdinal("DisablePassword"));
                                        }
                                        // The three counts come from COUNT(*) subqueries on
                                        // IdentificationRecord with IdentificationType 1, 2 and 3,
                                        // which give 0 for a user without records.
                                        if (reader["FingerCount"] == DBNull.Value)
                                        {
                                            activeUserView.FingerCount = (long)0;
                                        }
                                        else
                                        {
                                            activeUserView.FingerCount = reader.GetInt64(reader.GetOrdinal("FingerCount"));
                                        }
                                        if (reader["FaceCount"] == DBNull.Value)
                                        {
                                            activeUserView.FaceCount = (long)0;
                                        }
                                        else
                                        {
                                            activeUserView.FaceCount = reader.GetInt64(reader.GetOrdinal("FaceCount"));
                                        }
                                        if (reader["IrisCount"] == DBNull.Value)
                                        {
                                            activeUserView.IrisCount = (long)0;
                                        }
                                        else
                                        {
                                            activeUserView.IrisCount = reader.GetInt64(reader.GetOrdinal("IrisCount"));
                                        }
                                        // IsOnline starts false for every user and turns true only
                                        // through the test below.
                                        activeUserView.IsOnline = false;
                                        // IsOnline needs calculateStatus, a last log time,
                                        // LastEventId 1 with a CheckInTS, and a LastLogId; then
                                        // the last log time must be no earlier than 48 hours
                                        // before today's midnight. Example: on day D at any hour
                                        // the threshold is the midnight starting day D-2, so a log
                                        // at noon on D-2 counts and one at 23:00 on D-3 does not.
                                        if (calculateStatus && activeUserView.LastLogTime != DateTime.MinValue && activeUserView.LastEventId == (long)1 && checkInTime != DateTime.MinValue && lastLogId != long.MinValue)
                                        {
                                            // Local time, as is datetime('now', 'localtime') in
                                            // the query.
                                            DateTime today = DateTime.Now;
                                            today = today.Date;
                                            DateTime onlineThreshold = today.AddHours(-48);
                                            if (activeUserView.LastLogTime >= onlineThreshold)
                                            {
                                                activeUserView.IsOnline = true;
                                            }
                                        }
                                        // Added only after every field, IsOnline included, is set.
                                        activeUserViews.Add(activeUserView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; the users read so far are returned.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally, from inside the using.
                    return activeUserViews;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context, connection or group id list cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null only after an outer failure; read failures still return a list.
            return null;
        }

        /// <summary>
        /// Lists group users that have check-in and check-out rows and changed after
        /// eventLogModifiedAfter: either their ModifiedDate or their latest check-in time is
        /// strictly later. It reads the same user columns as ExecuteSelectUsersWithStatusForGroup,
        /// without identification counts, status filter or the limit on future check-ins. Returns
        /// null after an outer failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ActiveUserView> ExecuteSelectUsersWithUpdatedEventLogForGroup(string conString, List<long> userIdGroupIds, DateTime eventLogModifiedAfter, string orderBy, bool loadImage, int limit = -1, int offset = -1, bool calculateStatus = false, bool isAutoCheckOutEnabled = false, bool isDescending = false)
        {
            try
            {
                // orderBy is mapped onto fixed column names before it enters the SQL text: Name to
                // FirstName, LastEventId to EventId, and anything unknown or null to ModifiedDate.
                switch (orderBy)
                {
                    case "EventId":
                    case "UserId":
                    case "SystemId":
                    case "LoginName":
                    case "FirstName":
                    case "LastName":
                    case "EmailAddress":
                    case "Photo":
                    case "Status":
                    case "CreatedDate":
                    case "LastLogTime":
                    case "ModifiedDate":
                    case "StringField1":
                    case "StringField2":
                    case "StringField3":
                    case "StringField4":
                    case "StringField5":
                    case "LongField1":
                    case "LongField2":
                    case "LongField3":
                    case "LongField4":
                    case "LongField5":
                        break;
                    case "Name":
                        orderBy = "FirstName";
                        break;
                    case "LastEventId":
                        orderBy = "EventId";
                        break;
                    default:
                        orderBy = "ModifiedDate";
                        break;
                }
                // DESC is appended only after mapping, so a direction inside orderBy itself falls
                // to the default.
                if (isDescending)
                {
                    orderBy = string.Concat(orderBy, " DESC");
                }
                using (NCheckDbContext context = CreateContext(conString))
                {
                    // Created inside the using, so only the outer catch path returns null.
                    List<ActiveUserView> activeUserViews = new List<ActiveUserView>();
                    // Both SELECTs use the same M: check-ins of group users inner joined on UserId
                    // to every check-out, so a user with check-ins but no check-out row never
                    // appears. The first keeps users whose ModifiedDate is after {2}, the second
                    // those whose latest check-in is after {2}; UNION merges a user matching both
                    // when the two rows are identical. Order By {3} and the paging text {1} apply
                    // to the union.
                    string query = "SELECT * FROM (\r\nSELECT M.LastEventId, M.TaskId, M.CheckInTS, M.UserId,\r\n                   " +
                        "         U.CustomerId , U.Platform, U.SystemId, U.LoginName, U.FirstName, U.LastName, U.EmailAddress, U.Photo,\r\n           " +
                        "             U.Status, U.CreatedDate, U.ModifiedDate, EL.TimeStamp as LastLogTime, EL.EventLogId as LastLogId, U.StringField1, U.StringField2, \r\n      " +
                        "                  U.StringField3, U.StringField4, U.StringField5, U.LongField1, U.LongField2, U.LongField3, U.LongField4, U.LongField5, U.DisablePassword " +
                        "\r\n                        FROM (SELECT AT.LastEventId, AT.TaskId, AT.CheckInTS, AT.UserId FROM (\r\n         " +
                        "                                       SELECT\r\n                                         " +
                        "               max(CheckIn.CreatedDate) AS CheckInTS , min(CheckOut.CreatedDate) AS CheckOutTS,\r\n                        " +
                        "                       CheckIn.UserId, max(CheckIn.EventLogId) As CheckInEventLogId, min(CheckOut.EventLogId) As CheckOutEventLogId, Ch" +
                        "eckIn.CustomerId,\r\n                                                    max(CheckIn.EventId) as LastEventId, max(CheckIn.Task" +
                        "Id) as TaskId \r\n                                                FROM\r\n                                               " +
                        "     (\r\n                                                        SELECT * FROM EventLog AS E \r\n                             " +
                        "                           Where E.EventId = 1 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  \r\n             " +
                        "                                           AND E.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId IN ({0}))) As CheckIn,\r\n                                                    (SELE" +
                        "CT * FROM EventLog AS E                                                     WHERE E.EventId = 2 AND (E.Status = 1 OR E.S" +
                        "tatus IS NULL) AND E.LogType = 2  \r\n                                                        ) As CheckOut\r\n      " +
                        "                                              WHERE CheckIn.UserId = CheckOut.UserId GROUP BY CheckIn.UserId -- \r\n " +
                        "                       ) as AT) As M \r\n                        INNER JOIN [User] AS U ON M.UserId = U.UserId  \r\n " +
                        "                       LEFT JOIN (SELECT MAX(EventLogId) as EventLogId, MAX(TimeStamp) as TimeStamp, UserId FROM EventLog WHERE TimeStamp IS NOT NULL  GROUP By UserId) " +
                        "AS EL ON EL.UserId = U.UserId\r\n                        WHERE U.ModifiedDate > '{2}'  \r\n                   UNION" +
                        "\r\n                        SELECT M.LastEventId, M.TaskId, M.CheckInTS, M.UserId,\r\n           " +
                        "                     U.CustomerId , U.Platform, U.SystemId, U.LoginName, U.FirstName, U.LastName, U.EmailAddress, U.Photo," +
                        "\r\n                                U.Status, U.CreatedDate, U.ModifiedDate, EL.TimeStamp as LastLogTime, EL.EventLogId as LastLogId, U.StringField1, U" +
                        ".StringField2, U.StringField3, U.StringField4, U.StringField5, U.LongField1, U.LongField2, U.LongField3, U.LongField4, U.LongField5, U.DisablePassword " +
                        "\r\n                                FROM  \r\n                                   (SELECT AT.LastEventId, AT.TaskId, A" +
                        "T.CheckInTS, AT.UserId FROM (\r\n                                                SELECT\r\n                 " +
                        "                                               max(CheckIn.CreatedDate) AS CheckInTS , min(CheckOut.CreatedDate) AS Chec" +
                        "kOutTS,\r\n                                                           CheckIn.UserId, max(CheckIn.EventLogId) As CheckInEven" +
                        "tLogId, min(CheckOut.EventLogId) As CheckOutEventLogId, CheckIn.CustomerId,\r\n                                              " +
                        "      max(CheckIn.EventId) as LastEventId, max(CheckIn.TaskId) as TaskId \r\n                            " +
                        "                    FROM\r\n                                                    (\r\n                                 " +
                        "                       SELECT * FROM EventLog AS E \r\n                                                        Where E.EventId = 1 AND (E.S" +
                        "tatus = 1 OR E.Status IS NULL) AND E.LogType = 2  \r\n                                                        AND E.UserId IN (SELECT UserId FROM UserGroupMapper WHERE UserGroupId IN ({0}))) As CheckIn" +
                        ",\r\n                                                    (SELECT * FROM EventLog AS E\r\n                             " +
                        "                       WHERE E.EventId = 2 AND (E.Status = 1 OR E.Status IS NULL) AND E.LogType = 2  \r\n                      " +
                        "                  ) As CheckOut\r\n                                                WHERE CheckIn.UserId = CheckOut.Us" +
                        "erId \r\n                                                GROUP BY CheckIn.UserId) as AT\r\n                        WHERE AT.CheckInTS > '{2}') As M" +
                        " \r\n                        INNER JOIN [User] AS U ON M.UserId = U.UserId  \r\n              " +
                        "          Left JOIN (SELECT MAX(EventLogId) as EventLogId, MAX(TimeStamp) as TimeStamp, UserId FROM EventLog WHERE TimeStamp IS NOT NULL GROUP By UserId) AS EL ON EL.Us" +
                        "erId = U.UserId  WHERE (M.CheckInTS IS NOT NULL)\r\n             ) Order By {3} {1}";
                    // Paging is added only when both limit and offset are set.
                    string limitClause = string.Empty;
                    if (limit != -1 && offset != -1)
                    {
                        limitClause = string.Format("LIMIT {0} OFFSET {1}", limit, offset);
                    }
                    // Joined with ", " into both IN lists; a null list makes string.Join throw and
                    // the method return null.
                    string groupIds = string.Join(", ", userIdGroupIds);
                    string photoColumn = string.Empty;
                    // U.Photo is in both SELECT lists already; loadImage decides below whether its
                    // bytes are copied.
                    if (loadImage)
                    {
                        photoColumn = ", U.Photo";
                    }
                    // Layout: 0 group ids, 1 paging, 2 the cutoff as yyyy-MM-dd HH:mm:ss, 3 the
                    // order column.
                    string commandText = string.Format(query, new object[] { groupIds, limitClause, eventLogModifiedAfter.ToString("yyyy-MM-dd HH:mm:ss"), orderBy, photoColumn });
                    // A failed cast here goes to the outer catch and the method returns null.
                    DbConnection connection = ((EntityConnection)((IObjectContextAdapter)context).ObjectContext.Connection).StoreConnection;
                    // Decides whether this method opens the connection and whether the finally
                    // closes it.
                    ConnectionState state = connection.State;
                    try
                    {
                        // Read failures are logged below, and the users read before them are still
                        // returned.
                        try
                        {
                            if (state != ConnectionState.Open)
                            {
                                connection.Open();
                            }
                            using (DbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = commandText;
                                using (DbDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Sentinels that move only when calculateStatus is set and
                                        // the row has a CheckInTS.
                                        DateTime checkInTime = DateTime.MinValue;
                                        long lastLogId = long.MinValue;
                                        ActiveUserView activeUserView = new ActiveUserView();
                                        // Every row here comes through M, so LastEventId is 1 and
                                        // TaskId the highest task id of the user's check-ins; the
                                        // -1 branches cover NULL values all the same.
                                        if (!(reader["LastEventId"] as long?).HasValue)
                                        {
                                            activeUserView.LastEventId = (long)-1;
                                        }
                                        else
                                        {
                                            activeUserView.LastEventId = reader.GetInt64(reader.GetOrdinal("LastEventId"));
                                        }
                                        if (!(reader["TaskId"] as long?).HasValue)
                                        {
                                            activeUserView.TaskId = (long)-1;
                                        }
                                        else
                                        {
                                            activeUserView.TaskId = reader.GetInt64(reader.GetOrdinal("TaskId"));
                                        }
                                        // The check-in time and latest log id are read only for
                                        // the IsOnline test.
                                        if (calculateStatus && reader["CheckInTS"] != DBNull.Value)
                                        {
                                            checkInTime = reader.GetDateTime(reader.GetOrdinal("CheckInTS"));
                                            if ((reader["LastLogId"] as long?).HasValue)
                                            {
                                                lastLogId = reader.GetInt64(reader.GetOrdinal("LastLogId"));
                                            }
                                        }
                                        // Unguarded like LoginName below: a NULL ends the read
                                        // with the users added so far.
                                        activeUserView.CustomerId = reader.GetInt64(reader.GetOrdinal("CustomerId"));
                                        activeUserView.UserId = reader.GetInt64(reader.GetOrdinal("UserId"));
                                        // Text fields become empty strings when NULL.
                                        if (reader["SystemId"] == DBNull.Value)
                                        {
                                            activeUserView.SystemId = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.SystemId = reader.GetString(reader.GetOrdinal("SystemId"));
                                        }
                                        activeUserView.LoginName = reader.GetString(reader.GetOrdinal("LoginName"));
                                        if (reader["FirstName"] == DBNull.Value)
                                        {
                                            activeUserView.FirstName = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.FirstName = reader.GetString(reader.GetOrdinal("FirstName"));
                                        }
                                        if (reader["LastName"] == DBNull.Value)
                                        {
                                            activeUserView.LastName = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.LastName = reader.GetString(reader.GetOrdinal("LastName"));
                                        }
                                        if (reader["EmailAddress"] == DBNull.Value)
                                        {
                                            activeUserView.EmailAddress = string.Empty;
                                        }
                                        else
                                        {
                                            activeUserView.EmailAddress = reader.GetString(reader.GetOrdinal("EmailAddress"));
                                        }
                                        // Bytes are copied only when loadImage is set.
                                        if (loadImage)
                                        {
                                            object value = reader["Photo"];
                                            if (value == DBNull.Value)
                                            {
                                                activeUserView.Photo = null;
                                            }
                                            else
                                            {
                                                activeUserView.Photo = (byte[])value;
                                            }
                                        }
                                        // Unboxed as long and narrowed to int before the cast to
                                        // UserStatus; a NULL ends the read.
                                        activeUserView.Status = (UserStatus)(int)(long)reader["Status"];
                                        if (reader["CreatedDate"] == DBNull.Value)
                                        {
                                            activeUserView.CreatedDate = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.CreatedDate = reader.GetDateTime(reader.GetOrdinal("CreatedDate"));
                                        }
                                        if (reader["ModifiedDate"] == DBNull.Value)
                                        {
                                            activeUserView.ModifiedDate = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.ModifiedDate = reader.GetDateTime(reader.GetOrdinal("ModifiedDate"));
                                        }
                                        // A NULL LastLogTime becomes DateTime.MinValue, which
                                        // keeps IsOnline false below.
                                        if (reader["LastLogTime"] == DBNull.Value)
                                        {
                                            activeUserView.LastLogTime = DateTime.MinValue;
                                        }
                                        else
                                        {
                                            activeUserView.LastLogTime = reader.GetDateTime(reader.GetOrdinal("LastLogTime"));
                                        }
                                        // Optional fields are assigned only when not NULL and
                                        // otherwise keep ActiveUserView's defaults.
                                        if (reader["StringField1"] != DBNull.Value)
                                        {
                                            activeUserView.StringField1 = reader.GetString(reader.GetOrdinal("StringField1"));
                                        }
                                        if (reader["StringField2"] != DBNull.Value)
                                        {
                                            activeUserView.StringField2 = reader.GetString(reader.GetOrdinal("StringField2"));
                                        }
                                        if (reader["StringField3"] != DBNull.Value)
                                        {
                                            activeUserView.StringField3 = reader.GetString(reader.GetOrdinal("StringField3"));
                                        }
                                        if (reader["StringField4"] != DBNull.Value)
                                        {
                                            activeUserView.StringField4 = reader.GetString(reader.GetOrdinal("StringField4"));
                                        }
                                        if (reader["StringField5"] != DBNull.Value)
                                        {
                                            activeUserView.StringField5 = reader.GetString(reader.GetOrdinal("StringField5"));
                                        }
                                        if (reader["LongField1"] != DBNull.Value)
                                        {
                                            activeUserView.LongField1 = reader.GetInt64(reader.GetOrdinal("LongField1"));
                                        }
                                        if (reader["LongField2"] != DBNull.Value)
                                        {
                                            activeUserView.LongField2 = reader.GetInt64(reader.GetOrdinal("LongField2"));
                                        }
                                        if (reader["LongField3"] != DBNull.Value)
                                        {
                                            activeUserView.LongField3 = reader.GetInt64(reader.GetOrdinal("LongField3"));
                                        }
                                        if (reader["LongField4"] != DBNull.Value)
                                        {
                                            activeUserView.LongField4 = reader.GetInt64(reader.GetOrdinal("LongField4"));
                                        }
                                        if (reader["LongField5"] != DBNull.Value)
                                        {
                                            activeUserView.LongField5 = reader.GetInt64(reader.GetOrdinal("LongField5"));
                                        }
                                        // A NULL DisablePassword counts as false.
                                        if (reader["DisablePassword"] == DBNull.Value)
                                        {
                                            activeUserView.DisablePassword = false;
                                        }
                                        else
                                        {
                                            activeUserView.DisablePassword = reader.GetBoolean(reader.GetOrdinal("DisablePassword"));
                                        }
                                        // Starts false and turns true only through the test below.
                                        activeUserView.IsOnline = false;
                                        // Same online rule as the status list: all four readings
                                        // must be present and LastLogTime no earlier than 48 hours
                                        // before today's local midnight.
                                        if (calculateStatus && activeUserView.LastLogTime != DateTime.MinValue && activeUserView.LastEventId == (long)1 && checkInTime != DateTime.MinValue && lastLogId != long.MinValue)
                                        {
                                            DateTime today = DateTime.Now;
                                            today = today.Date;
                                            DateTime onlineThreshold = today.AddHours(-48);
                                            if (activeUserView.LastLogTime >= onlineThreshold)
                                            {
                                                activeUserView.IsOnline = true;
                                            }
                                        }
                                        // Added only after IsOnline is settled.
                                        activeUserViews.Add(activeUserView);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Logged and not rethrown; the users read so far are returned.
                            NLogger.GetLogger(ModuleName.Service).LogException(exception);
                        }
                    }
                    finally
                    {
                        if (state != ConnectionState.Open)
                        {
                            // Closes only a connection this method opened.
                            connection.Close();
                        }
                    }
                    // Returned after the finally, from inside the using.
                    return activeUserViews;
                }
            }
            catch (Exception outerException)
            {
                // Reached when the context, connection or group id list cannot be used.
                NLogger.GetLogger(ModuleName.Service).LogException(outerException);
            }
            // null only after an outer failure; read failures still return a list.
            return null;
        }
    }
}
