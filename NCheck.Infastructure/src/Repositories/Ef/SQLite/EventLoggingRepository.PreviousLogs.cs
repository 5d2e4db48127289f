/*
 * Queries behind the event logging repository: they look up a user's tasks and the groups that
 * link a task to a user, fill daily, weekly and monthly worked hours into a task enroll result,
 * and fetch either a user's latest non-deleted log at or before a time or a single log by id. Each
 * method opens its own context from GetDbContext and disposes it before returning, so the entities
 * it returns are detached. The public methods map these entities to the core EventLog through
 * AutoMapper. GenDailyMonthlyWeeklyWorkingHours reads the customer's settings first, then builds
 * one day range and passes it to this class's three attendance report methods.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using EventLog = NCheck.Core.Model.EventLog;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        /// <summary>
        /// Returns the task links of every group the user belongs to, with Task loaded. A link
        /// counts when it is not time restricted, or when applicableTime lies between its start and
        /// end times, both ends inclusive.
        /// </summary>
        private IList<TaskToUserGroup> GetTaskList(long userId, DateTime applicableTime)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                // Change tracking is turned off because the results are only read.
                context.Configuration.AutoDetectChangesEnabled = false;
                // This query is not run on its own; Contains in the next query composes it into a
                // single SQL statement.
                var queryUserGroup = from userUserGroups in context.UserToUserGroups where userUserGroups.UserId == userId select userUserGroups.UserGroupId;
                var query = from taskUserGroups in context.TaskToUserGroups.Include(i => i.Task) where queryUserGroup.Contains(taskUserGroups.UserGroupId) && ((taskUserGroups.timeRestricted == false) || (taskUserGroups.startTime <= applicableTime && taskUserGroups.endTime >= applicableTime)) select taskUserGroups;
                return query.ToList();
            }
        }

        /// <summary>
        /// Returns the names of groups that both hold the task and contain the user. An empty list
        /// means they share no group, while null means the query threw and the exception was
        /// logged.
        /// </summary>
        private IList<string> GetTask(long taskId, long userId)
        {
            try
            {
                using (NCheckDbContext context = GetDbContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var queryUserGroup = from taskUserGroups in context.TaskToUserGroups where taskUserGroups.TaskId == taskId select taskUserGroups.UserGroupId;
                    var query = from userUserGroups in context.UserToUserGroups.Include(i => i.UserGroup) where queryUserGroup.Contains(userUserGroups.UserGroupId) && userUserGroups.UserId == userId select userUserGroups;
                    return query.Select(i => i.UserGroup.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the task with that id, or null when none exists.
        /// </summary>
        private Task GetTask(long taskId)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                var query = from tasks in context.Tasks where tasks.TaskId == taskId select tasks;
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Sets DailyWork, WeeklyWork and MonthlyWork on returnValue.ReturnValue from the first row
        /// of each report. A report that returns null or no rows leaves its field unchanged, and
        /// any exception is logged rather than rethrown.
        /// </summary>
        private void GenDailyMonthlyWeeklyWorkingHours(Int64 customerId, DateTime applicableDate, Task task, Int64 userid, NCheckServiceReturnValue<TaskEnrollEventData> returnValue)
        {
            try
            {
                // Today's midnight is the start of day used when the STARTTIMEOFDAY setting is
                // absent or has a null value; a value that fails to parse leaves startDate as
                // DateTime.MinValue.
                DateTime startDate = DateTime.Now.Date;
                using (NCheckDbContext context = GetDbContext())
                {
                    String settingsKey = SettingsEnum.CALCULATEWORKEDHOURS.ToString();
                    // Calculation is on when the setting is missing, but a value that is not a
                    // valid boolean turns it off, because TryParse writes false on failure.
                    bool enabled = true;
                    var dailySettingsEnabled = context.Settings.FirstOrDefault(i => i.CustomerId == customerId && i.SettingsKey.Equals(settingsKey));
                    if (dailySettingsEnabled != null)
                    {
                        bool.TryParse(dailySettingsEnabled.SettingsValue, out enabled);
                    }

                    // Returning here leaves every worked hours field of returnValue untouched.
                    if (!enabled)
                        return;

                    String startDayString = SettingsEnum.STARTTIMEOFDAY.ToString();
                    var minDateSetting = context.Settings.FirstOrDefault(i => i.CustomerId == customerId && i.SettingsKey == startDayString);
                    if (minDateSetting != null && minDateSetting.SettingsValue != null)
                        DateTime.TryParse(minDateSetting.SettingsValue, out startDate);
                }
                DateTime endTime = default(DateTime);
                DateTime startTime = default(DateTime);

                // Turns applicableDate into a range aligned to the configured start of day; all
                // three reports use this same range.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(applicableDate, applicableDate, startDate, out startTime, out endTime);

                // As in the weekly and monthly calls, -1 is passed for every other filter
                // argument.
                var dailyResult = this.GetDailyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userid, -1, startTime, endTime, -1, -1);

                if (dailyResult != null && dailyResult.Count > 0)
                    returnValue.ReturnValue.DailyWork = dailyResult[0].WorkingHours;

                var weeklyResult = this.GetWeeklyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userid, -1, startTime, endTime, -1, -1);

                if (weeklyResult != null && weeklyResult.Count > 0)
                    returnValue.ReturnValue.WeeklyWork = weeklyResult[0].WorkingHours;

                var monthlyResult = this.GetMonthlyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userid, -1, startTime, endTime, -1, -1);

                if (monthlyResult != null && monthlyResult.Count > 0)
                    returnValue.ReturnValue.MonthlyWork = monthlyResult[0].WorkingHours;

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Failed to generate working hours information for Task Event");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Returns the mapped latest log, or null when the user has none at or before timeStamp.
        /// </summary>
        public Core.Model.EventLog GetPreviousLogForUser(Int64 customerId, Int64 userId, DateTime timeStamp)
        {
            Core.Model.EventLog eventLogResult = null;
            var query = GetPreviousLogForEmpl(customerId, userId, timeStamp);
            if (query != null)
            {
                eventLogResult = Mapper.Map<Core.Model.EventLog>(query);
            }
            return eventLogResult;
        }

        private EventLog GetPreviousLogForEmpl(long customerId, long userId, DateTime timeStamp)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                // Deleted logs are skipped, and logs with equal TimeStamp are ordered by the
                // higher EventLogId first.
                var query = from logs in context.EventLogs where logs.CustomerId == customerId && logs.UserId == userId && logs.TimeStamp <= timeStamp && logs.IsDeleted == false orderby logs.TimeStamp descending, logs.EventLogId descending select logs;
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Unlike GetPreviousLogForEmpl, this lookup does not filter out deleted logs; it returns
        /// null when no log matches both the customer and the id.
        /// </summary>
        public Core.Model.EventLog GetEventLog(long customerId, long logId)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                var query = from logs in context.EventLogs where logs.CustomerId == customerId && logs.EventLogId == logId select logs;
                var log = query.FirstOrDefault<EventLog>();
                if (log != null)
                {
                    return Mapper.Map<Core.Model.EventLog>(log);
                }
            }
            return null;
        }

    }
}
