/*
 * Works out daily repeating task instances from second offsets after midnight and checks event
 * logs against a task's expected event order. IsSameInstance places two timestamps through
 * DecideTaskStartTime and compares the resulting start dates. The two sequence checks filter out
 * deleted logs, sort the rest by timestamp and walk them in blocks as long as the task's event
 * list. Begin and end times are built from a timestamp's calendar date plus second offsets.
 * Working hours are formatted with the current culture's time separator.
 */
using NCheck.Core;
using NCheck.Core.Model;
using Neurotec.Biometrics.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EventLog = NCheck.Core.Model.EventLog;

namespace NCheck.Infastructure.Util
{
    public class TaskHelper
    {
        public const long SECONDS_IN_DAY = 86400;
        /// <summary>
        /// Static and settable, so a change is seen by every caller in the process.
        /// </summary>
        public static bool LogOffAtEndOfDay = true;
        // Decide the task instance start time using the current eventlog timestamp as reference.   
        public static DateTime DecideTaskStartTime(long taskStartSeconds, long taskSpanSeconds, DateTime logtimeStamp)
        {
            var dateTimec = new DateTime(logtimeStamp.Year, logtimeStamp.Month, logtimeStamp.Day);
            dateTimec = dateTimec.AddSeconds(taskStartSeconds);

            // A log that falls within the span of yesterday's instance belongs to it. With start
            // 79200 (22:00) and span 28800, a log at 03:00 on the 5th is compared with the 4th
            // 22:00 + 8h = 5th 06:00, so the 4th 22:00 is returned.
            var yesterday = dateTimec.AddDays(-1);
            var timeSpanYesterday = yesterday.AddSeconds(taskSpanSeconds);
            if (logtimeStamp <= timeSpanYesterday)
            {
                return yesterday;
            }

            // Otherwise today's start is returned, even when the log comes before it; a log at
            // 07:00 in the example gives 22:00 the same day.
            var today = new DateTime(logtimeStamp.Year, logtimeStamp.Month, logtimeStamp.Day);
            return today.AddSeconds(taskStartSeconds);
        }

        public static bool IsSameInstance(long taskStartSeconds, long taskSpanSeconds,
            DateTime currentLogTimeStamp, DateTime timeStamp)
        {
            var currentLogTask = DecideTaskStartTime(taskStartSeconds, taskSpanSeconds, currentLogTimeStamp);

            var newLogTask = DecideTaskStartTime(taskStartSeconds, taskSpanSeconds, timeStamp);

            // Only the date of each start is compared, so two logs either side of midnight within
            // one instance's span still count as the same instance.
            if (currentLogTask.Date.Equals(newLogTask.Date))
            {
                return true;
            }

            return false;
        }

        public static bool IsInsideOrBehindTaskInstance(DateTime taskStart, long taskSpanSeconds, DateTime timeStamp)
        {
            // Any time up to taskStart counts as true.
            if (timeStamp <= taskStart)
            {
                return true;
            }

            // Beyond taskStart the window is a fixed calendar day.
            return (taskStart <= timeStamp) && (timeStamp <= taskStart.AddDays(1));
        }

        /// <summary>
        /// At each position, i counts how many logs in a row match the task events in order. A log
        /// whose first event does not match is marked SequenceNotFollowed and the walk moves one
        /// log on; any other block moves a whole sequence length on. Any exception ends the walk
        /// and returns what was collected so far.
        /// </summary>
        public static IList<EventLogWithStatus> ValidateEventLogsFortaskInstanceCircularMustComplete(IList<Event> taskEvents, IList<EventLog> eventLogs)
        {
            var logs = eventLogs.Where(x => !x.IsDeleted).OrderBy(y => y.TimeStamp).ToList();

            var originalAssosiated = new List<EventLogWithStatus>();
						
            try
            {
                int count = taskEvents.Count;
                int index = 0;
                while (index < logs.Count)
                {
                    int i;
                    for (i = 0; i < taskEvents.Count; i++)
                    {
                        // The length test comes first, so a short tail of logs stops the match
                        // instead of indexing past the list.
                        if (i + index >= logs.Count || taskEvents[i].EventId != logs[i + index].EventId)
                        {
                            break;
                        }
                    }
                    if (i == 0) //If the 1st event does not match then skip that eventlog
                    {
                        originalAssosiated.Add(
                                                new EventLogWithStatus { Log = logs[i + index], Status = TaskInstanceStatus.SequenceNotFollowed });

                        index += 1;
                    }
                    else
                    {
                        if (i == taskEvents.Count - 1)
                        {
                            originalAssosiated.Add(
                                                new EventLogWithStatus { Log = logs[i + index - 1], Status = TaskInstanceStatus.Valid });
                            if (i + index < logs.Count)
                            {
                                originalAssosiated.Add(
                                                    new EventLogWithStatus { Log = logs[i + index], Status = TaskInstanceStatus.Valid });
                            }
                        }
                        index += taskEvents.Count;
                    }
                }
            }
            catch (Exception)
            {
            }

            return originalAssosiated;
        }

        /// <summary>
        /// Uses the same matching as the method above but returns at the first decisive block. It
        /// yields NotValidated when there are no non-deleted logs or no block decides.
        /// </summary>
        internal static TaskInstanceStatus GetTaskInstanceStatus(List<NCheck.Infastructure.Repositories.Ef.SQLite.Event> taskEvents, List<NCheck.Infastructure.Repositories.Ef.SQLite.EventLog> eventLogs)
        {
            List<NCheck.Infastructure.Repositories.Ef.SQLite.EventLog> logs = eventLogs.Where(x => !x.IsDeleted).OrderBy(y => y.TimeStamp).ToList();
            TaskInstanceStatus status = TaskInstanceStatus.NotValidated;
            try
            {
                int count = taskEvents.Count;
                int i = 0;
                while (i < logs.Count)
                {
                    int j;
                    for (j = 0; j < taskEvents.Count; j++)
                    {
                        if (j + i >= logs.Count || taskEvents[j].EventId != logs[j + i].EventId)
                        {
                            break;
                        }
                    }
                    if (j == 0)
                    {
                        return TaskInstanceStatus.SequenceNotFollowed;
                    }
                    else
                    {
                        // The position advances before the match length is tested; returning makes
                        // that advance irrelevant.
                        i += taskEvents.Count;
                        if (j == taskEvents.Count - 1)
                        {
                            return TaskInstanceStatus.Valid;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return status;
        }


        /// <summary>
        /// Only the time-of-day part of the offset is used, so 90000 seconds (25 hours) gives 01:00
        /// on timeStamp's date.
        /// </summary>
        public static DateTime GetInstanceBeginTime(long taskStartTimeSeconds, DateTime timeStamp)
        {
            var startTimeSeconds = TimeSpan.FromSeconds(taskStartTimeSeconds);
            return new DateTime(timeStamp.Year, timeStamp.Month, timeStamp.Day, startTimeSeconds.Hours, startTimeSeconds.Minutes, startTimeSeconds.Seconds, startTimeSeconds.Milliseconds);
        }

        public static DateTime GetInstanceEndTime(long taskStartTimeSeconds, long taskEndTimeSeconds, DateTime timeStamp)
        {
            var beginTime = GetInstanceBeginTime(taskStartTimeSeconds, timeStamp);
            // The second argument is added as an offset after the begin time; begin 28800 (08:00)
            // plus 32400 gives 17:00.
            beginTime = beginTime.AddSeconds(taskEndTimeSeconds);
            return beginTime;
        }

        public static DateTime GetInstanceEndTime(DateTime taskStartTime)
        {
            // 86399 is one second short of a day, so an 08:00 start ends at 07:59:59 the next day.
            return taskStartTime.AddSeconds(86399);
        }
        public static string GetFormattedWorkingHours(TimeSpan workingHours)
        {
            // Hours come from TotalSeconds, so spans over a day keep every hour; 26h30m formats as
            // 26:30:0, with minutes and seconds not zero-padded.
            int totalHours = (int)(workingHours.TotalSeconds / 3600);

            DateTimeFormatInfo dateFormatInfo =
                          DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture);
            string separator = ":";
            // Falls back to a colon when no format info is returned.
            if (dateFormatInfo != null)
            {
                separator = dateFormatInfo.TimeSeparator;
            }
            return string.Format("{0}{1}{2}{1}{3}", totalHours, separator, workingHours.Minutes, workingHours.Seconds);
        }
    }
}
