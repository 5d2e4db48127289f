/*
 * Runs a series of scheduled jobs at most once per clock minute. First it sends each payroll
 * integration API the Self event logs fetched from that API's stored last sync time, and it moves
 * that time forward only after a successful push. It then fires each customer's CustomeDaily
 * NotificationEmail jobs at their configured minute, runs automatic checkout for customers who
 * enabled it at the end of their working day, and sends report schedules due in the current minute
 * through one shared SmtpClient. Each stage has its own catch, so a failure in one stage still
 * lets the later stages run. The checkRunning, lastCheckHour, lastCheckMinute, notifiedCustomerIds
 * and forceAutoCheckout fields carry state between calls, and the finally block resets the two
 * flags.
 */
namespace NCheck.Infastructure.Service
{
    #region Using Derictives
    using AutoMapper;
    using Module.Utility.Util;
    using Neurotec.Biometrics;
    using Neurotec.Biometrics.Client;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Core.Services;
    using NCheck.Infastructure.Interfaces.Repositories;
    using ServiceUtil;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mail;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using DbSetting = NCheck.Core.Model.DbSetting;
    using Task = System.Threading.Tasks.Task;
    #endregion

    public partial class ServerStatusService : IServerStatusService
    {
        /// <summary>
        /// The object parameter is never read. Because the method is async void, nothing waits for
        /// it to finish, so an awaited API synchronization can still be running when the next call
        /// arrives; checkRunning is what keeps such calls from overlapping.
        /// </summary>
        private async void CheckServerStatus(object state)
        {
            // The time is captured once, so the stages are matched against the minute the call
            // started in, even when earlier stages take long enough to cross into the next minute.
            DateTime now = DateTime.Now;
            // Skips the tick while a run is still in progress, and skips a second tick in the
            // same hour and minute, so each stage runs at most once per clock minute. The skip
            // returns before the try, so its finally does not clear the running run's flags.
            if (checkRunning || lastCheckHour == now.Hour && lastCheckMinute == now.Minute)
                return;
            try
            {
                // These values are set before any work starts, so a call that arrives while this
                // one is still busy, or later in the same minute, returns at the guard above.
                checkRunning = true;
                lastCheckHour = now.Hour;
                lastCheckMinute = now.Minute;

                foreach (INCheckPayrollIntegrationAPI api in ApiServices)
                {
                    if (api == null)
                        continue;
                    try
                    {
                        // The last sync time is stored per API name and is the starting point for
                        // the event log query.
                        DateTime lastSyncTime = settingsRepository.GetApiLastSyncTime(api.Name);
                        IList<EventLogView> eventLogs = eventLoggingRepository.GetEventLogsByLogType(lastSyncTime, EventLogType.Self);
                        if (eventLogs != null && eventLogs.Count > 0)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Start Payroll Integration Event log synchronization.");
                            IList<List<KeyValuePair<string, string>>> eventLogsToSync = ConvertEventCollectionToKeyValuePair(eventLogs);
                            // On failure the stored time is left as it was, so the same logs are
                            // fetched and sent again on a later run.
                            if (!await api.SynchronizeEventData(eventLogsToSync))
                                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Payroll Integration Event log synchronization failed.");
                            else
                            {
                                // Calling First cannot throw here because the Count > 0 check has
                                // already passed; ordering by ModifiedDate picks the newest log in
                                // the batch.
                                EventLogView lastSync = eventLogs.OrderByDescending(x => x.ModifiedDate).First();
                                // The stored time only ever moves forward; for example, a stored
                                // 10:00 and a newest log at 10:05 store 10:05, while a newest log
                                // at 09:50 leaves 10:00. The DateTime(long) constructor keeps the
                                // ticks but gives an Unspecified Kind.
                                if (lastSyncTime < lastSync.ModifiedDate)
                                    settingsRepository.SetApiLastSyncTime(api.Name, new DateTime(lastSync.ModifiedDate.Ticks));
                            }
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Stop Payroll Integration Event log synchronization.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch sits inside the loop, so one failing API does not stop the
                        // remaining APIs from syncing.
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }

                try
                {
                    foreach (Customer customer in customerRepository.GetRangeById(0, customerRepository.GetCustomerCount()))
                    {
                        // The job count is read first and then used as the size of the range
                        // request, so every job of the customer is fetched in one call.
                        int jobCount = settingsRepository.GetRoutineJobCountByCustomerId(customer.CustomerId);
                        foreach (RoutineJob job in settingsRepository.GetRoutineJobRangeByCustomerId(
                            customer.CustomerId, 0, jobCount))
                        {
                            if (job.Occurrence == RoutineOccurrence.CustomeDaily && job.Work == RoutineWork.NotificationEmail)
                            {
                                if (job.CustomTime.Hour == now.Hour && job.CustomTime.Minute == now.Minute)
                                {
                                    // notifiedCustomerIds holds the customers already handled for the
                                    // current matching minute; an entry is removed once the minute
                                    // no longer matches, so the job can fire again the next day.
                                    if (notifiedCustomerIds.Contains(customer.CustomerId))
                                        continue;
                                    // The id is added before CheckEventLogs runs, so another
                                    // matching job for the same customer in this minute is
                                    // skipped.
                                    notifiedCustomerIds.Add(customer.CustomerId);
                                    CheckEventLogs(customer.CustomerId);
                                }
                                else
                                {
                                    notifiedCustomerIds.Remove(customer.CustomerId);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }

                try
                {
                    foreach (Customer customer in customerRepository.GetRangeById(0, customerRepository.GetCustomerCount()))
                    {
                        // Only the first returned setting is used, and its value must parse as a
                        // bool.
                        IList<DbSetting> settings = settingsRepository.GetSettingByKeys(customer.CustomerId, -1,
                                string.Empty, SettingsEnum.AUTOCHECKOUTUSERS.ToString());
                        bool enabled;

                        // A missing or empty setting, or a value that is not a bool, counts as
                        // disabled.
                        if (settings == null || settings.Count <= 0 || !bool.TryParse(settings[0].SettingsValue, out enabled))
                            continue;

                        if (!enabled)
                            continue;

                        // GetDayStartsAt takes the customer id as a string. Adding 86399 seconds
                        // gives the last second of that working day; for example, a 06:00:00 start
                        // gives 05:59:59, so the scheduled minute is 05:59.
                        var completeTime = GetDayStartsAt(customer.CustomerId.ToString());
                        DateTime dayEnd = completeTime.AddSeconds(86399);//Minus 1 second to fit the end time of the day.
                        DateTime current = DateTime.Now;
                        // Only the hour, minute and second of dayEnd are kept; the date comes from
                        // the current clock.
                        DateTime scheduledTime = new DateTime(current.Year, now.Month, now.Day,
                            dayEnd.Hour, dayEnd.Minute, dayEnd.Second);
                        // Runs only in the scheduled minute, unless the forceAutoCheckout flag forces a
                        // run.
                        if (!(forceAutoCheckout || scheduledTime.Hour == now.Hour && scheduledTime.Minute == now.Minute))
                            continue;

                        // When forced, now becomes the scheduled time shifted back one day; for
                        // example, 23:59:59 today becomes 23:59:59 yesterday, and that value is
                        // the time passed to CreateAuromaticCheckOut.
                        if (forceAutoCheckout)
                            now = scheduledTime.AddDays(-1);
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Schedule conversion time Event. : " + settings[0].SettingsValue);
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Run Auto Shedule Work BeginWork.");
                        CreateAuromaticCheckOut(customer.CustomerId, forceAutoCheckout ? now : scheduledTime);
                        NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Run Auto Shedule Work EndWork.");
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }

                try
                {
                    // Both -1 arguments are passed through as given, and every returned schedule
                    // is checked against the current minute.
                    IList<ReportSheduleView> schedules = settingsRepository.GetReportSchedules(-1, -1);
                    // The client is created on the first matching schedule and then reused for the
                    // others in this call; when nothing is due, no client is made.
                    SmtpClient smtpClient = null;

                    foreach (ReportSheduleView schedule in schedules)
                    {
                        // All five date parts must match; for example, a SendTime of 08:30 on
                        // today's date matches only during the 08:30 call.
                        if (schedule.SendTime.Year == DateTime.Now.Year && schedule.SendTime.Day == now.Day &&
                            schedule.SendTime.Month == now.Month && schedule.SendTime.Hour == now.Hour &&
                            schedule.SendTime.Minute == now.Minute)
                        {
                            DateTime startTime = DateTime.Now;
                            if (smtpClient == null)
                            {
                                smtpClient = GetSmtpClient(1);
                            }

                            // A ReportType that does not parse, or is not listed in the switch,
                            // sends nothing, but the schedule is still passed to CheckReportSchedules.
                            ReportType result = ReportType.None;
                            if (Enum.TryParse<ReportType>(schedule.ReportType, out result))
                            {
                                switch (result)
                                {
                                    case ReportType.EmployeeDetail:
                                        SendReportUserDetail(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.EmployeeWorkingDetails:
                                        RunWorkDetailsReportShedule(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.MonthlySummary:
                                        RunDailyAttendanceReportShedule(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.LogDetailsWithLocation:
                                        RunLocationReportShedule(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.ProductivityDetails:
                                        executeProuductivityReport(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.AbsenteeDetails:
                                        SendAbsenteeReport(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.LateCheckout:
                                        SendLateCheckoutReport(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.LateCheckin:
                                        SendLateCheckinReport(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.DailySummaryForRange:
                                        SendReportSummaryEmail(schedule, smtpClient, schedule.ExportType);
                                        break;
                                    case ReportType.UserWorkSheet:
                                        ProcessDailyReport(schedule, smtpClient, schedule.ExportType);
                                        break;
                                }
                            }
                            // This runs after every matching schedule, whether or not a report was
                            // sent.
                            CheckReportSchedules(schedule);
                            DateTime endTime = DateTime.Now;
                            // The elapsed time covers both the report and CheckReportSchedules.
                            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("End To Send Report. Elapsed Time : " + (endTime - startTime).TotalMilliseconds + "(ms)");
                        }
                        else
                        {
                            // A schedule whose send time has already passed without matching this
                            // minute is still passed to CheckReportSchedules, so missed sends are not
                            // retried here.
                            if (schedule.SendTime < DateTime.Now)
                                CheckReportSchedules(schedule);
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
            }
            catch (Exception ex)
            {
                // This outer catch only handles failures outside the stage-level catches, since
                // each stage traps its own exceptions.
                NLogger.GetLogger(ModuleName.Service).LogError("Server status check failure");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            finally
            {
                // These are cleared only after a call that passed the guard; resetting
                // forceAutoCheckout here makes a forced checkout apply to a single run.
                checkRunning = false;
                forceAutoCheckout = false;
            }
        }
    }
}
