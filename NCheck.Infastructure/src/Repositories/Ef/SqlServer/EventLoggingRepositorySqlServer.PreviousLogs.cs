/*
 * Fills worked-hours figures for a task-enroll event and reads a user's event logs from SQL
 * Server. FillTaskEnrollEvenData first checks the customer's worked-hours setting. If it is
 * enabled, it reads the customer's start-of-day setting and turns the event timestamp into a
 * calculation range with DateTimeUtil. That range is passed to the daily, weekly and monthly
 * attendance reports. GetPreviousLogForUser and GetEventLog look up single log rows and map them
 * to EventLog with AutoMapper. Each method opens and disposes its own database context.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {        

        #region Helpers

        /// <summary>
        /// Writes into output.ReturnValue rather than returning a value, so callers read DailyWork,
        /// WeeklyWork and MonthlyWork after the call.
        /// </summary>
        void FillTaskEnrollEvenData(long customerId, DateTime timeStamp, TaskSqlServer currentTaskData, long userId, NCheckServiceReturnValue<TaskEnrollEventData> output)
        {
            DateTime startCalcDate = default(DateTime);
            DateTime endCalcDate = default(DateTime);

            try
            {
                // Fallback day-start anchor is today at midnight, used only when the customer has
                // no usable start-time setting.
                var settingsDate = DateTime.Now.Date;      

                //check if settings feature attendance is enabled.              
                using (var entity = CreateNcheckDbContext())
                {
                    // Starts as true, so a customer with no worked-hours setting row is treated as
                    // enabled.
                    var isAttenanceEnabled = true;
                    SettingsSqlServer isAttendanceEnabledSet
                        = entity.SettingsSqlServers.FirstOrDefault(
                            element =>
                                element.CustomerId == customerId &&
                                element.SettingsKey.Equals(SettingsEnum.CALCULATEWORKEDHOURS.ToString()));

                    if (isAttendanceEnabledSet != null)
                    {
                        // On a value that does not parse as a boolean, bool.TryParse writes false,
                        // which disables the calculation.
                        bool.TryParse(isAttendanceEnabledSet.SettingsValue, out isAttenanceEnabled);
                    }
                                           
                    if (!isAttenanceEnabled)
                    {
                        //settings feature disabled.
                        output.ReturnValue.DailyWork = null;
                        // Returning inside the using block still disposes the context, and the
                        // attendance reports are never queried.
                        output.ReturnValue.WeeklyWork = null;
                        output.ReturnValue.MonthlyWork = null;

                        return;
                    }

                    //get attendance setting.
                    SettingsSqlServer startDay 
                        = entity.SettingsSqlServers.FirstOrDefault(
                            element =>
                                element.CustomerId == customerId &&
                                element.SettingsKey == SettingsEnum.STARTTIMEOFDAY.ToString());


                    //parse attendance setting.
                    if (startDay != null && startDay.SettingsValue != null)
                    {
                        // On a failed parse, DateTime.TryParse writes DateTime.MinValue into
                        // settingsDate, replacing the today's-date fallback.
                        DateTime.TryParse(startDay.SettingsValue, out settingsDate);
                    }
                }

                //logic for calculation attendance                     
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(timeStamp, timeStamp, settingsDate, out startCalcDate, out endCalcDate);


                //get daily attendance report for current user's day
                var result = GetDailyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userId, -1, startCalcDate, endCalcDate,
                                                       -1, -1);

                // Only the first report row's WorkingHours is used. With no rows, DailyWork keeps
                // whatever value it already had.
                if (result != null && result.Count > 0)
                {
                    output.ReturnValue.DailyWork = result[0].WorkingHours;
                }

                //get weekly report for current user
                var resultWeekly = GetWeeklyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userId, -1, startCalcDate, endCalcDate,
                                                       -1, -1);
                // The same start and end dates are passed to the weekly report, and only its first
                // row is read.
                if (resultWeekly != null && resultWeekly.Count > 0)
                {
                    output.ReturnValue.WeeklyWork = resultWeekly[0].WorkingHours;
                }

                //get monthly report for current user
                var resultMonthly = GetMonthlyAttendanceReportForUser(Convert.ToInt64(customerId), -1, userId, -1, startCalcDate, endCalcDate,
                                                       -1, -1);
                // The monthly figure follows the same rule: first row only, and the field is left
                // untouched when the result is empty.
                if (resultMonthly != null && resultMonthly.Count > 0)
                {
                    output.ReturnValue.MonthlyWork = resultMonthly[0].WorkingHours;
                }

            }
            catch (Exception e)
            {

                // Any exception is logged and swallowed. Fields set before the failure stay set,
                // so output can be partly filled, for example daily hours present but weekly hours
                // missing.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("EventLoggingRepositorySqlServer.FillTaskEnrollEvenData");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }


        #endregion

        /// <summary>
        /// Returns null when the user has no non-deleted log at or before timeStamp.
        /// </summary>
        public EventLog GetPreviousLogForUser(long customerId, long userId, DateTime timeStamp)
        {
            EventLog outputValue = null;
            EventLogSqlServer retVal = GetPreviousLogForUserSqlServer(customerId,userId,timeStamp);

            if(retVal!=null)
            {
                // Mapping happens here, outside the helper's context, on the already materialised
                // row.
                outputValue = Mapper.Map<EventLog>(retVal);
            }

            return outputValue;
        }

        private EventLogSqlServer GetPreviousLogForUserSqlServer(long customerId, long userId, DateTime timeStamp)
        {
            using (var entity = CreateNcheckDbContext())
            {                
                // The <= comparison means a log stamped exactly at timeStamp counts as previous.
                // Ties on TimeStamp go to the highest EventLogId.
                return entity.EventLogSqlServers
                             .Where(
                                 element =>
                                     ((element.CustomerId == customerId) && (element.UserId == userId) &&
                                      (element.TimeStamp <= timeStamp)) && (element.IsDeleted == false))
                             .OrderByDescending(element => element.TimeStamp)
                             .ThenByDescending(element => element.EventLogId)
                             .FirstOrDefault();
            }
        }

        public EventLog GetEventLog(long customerId, long logId)
        {

            using (var entity = CreateNcheckDbContext())
            {

                // Matches on both customer and id, so an id belonging to another customer yields
                // null. IsDeleted is not checked here.
                EventLogSqlServer eventLogSqlServer =
                    entity.EventLogSqlServers.FirstOrDefault(
                        element =>
                        element.CustomerId == customerId && element.EventLogId==logId);

                if(eventLogSqlServer!=null)
                {
                    // Mapping runs before the context is disposed at the end of the using block.
                    return Mapper.Map<EventLog>(eventLogSqlServer);
                }

            }

            return null;
        }
    }
}
