/*
 * Computes time-of-day spans, month and week boundaries, date ranges for scheduled tasks and
 * overlaps between tasks, working in seconds since midnight. For the overlap checks, task times
 * are placed on a fixed reference day so that only their time of day and span matter.
 */
using System;
using System.Collections.Generic;
using NCheck.Core.Model.Custom;

namespace NCheck.Core.Util
{
    /// <summary>
    /// Date time utility
    /// </summary>
    public static class DateTimeUtil
    {
        public static long GetSpanBreakByDay(long startInSeconds, long endInSeconds)
        {
            // Wraps across midnight: a start of 79200 (22:00) and an end of 7200 (02:00) give
            // -72000, and adding 86400 gives 14400, which is four hours. Equal start and end count
            // as a full day of 86400.
            long span = endInSeconds - startInSeconds;
            if (span <= 0) span = (3600*24) + span;
            return span;
        }


        public static TimeSpan GetEndHour(long startSeconds, long endSeconds)
        {
            // endSeconds is added as a duration: 79200 + 14400 = 93600, and subtracting 86400
            // gives 7200, which is 02:00. Only one day is removed, so a sum of two days or more
            // stays above 24 hours.
            long total = startSeconds + endSeconds;
            if (total >= 3600 * 24) total -= 3600 * 24;

            return TimeSpan.FromSeconds(total);
        }

        public static DateTime MoveToMonthBegin(int monthStart, DateTime startTime)
        {
            // Steps back one day at a time, keeping the time of day, and returns startTime itself
            // if its day already matches. monthStart must be 1 to 31, or the walk runs until
            // AddDays throws at DateTime.MinValue.
            DateTime moved = startTime;
            while (moved.Day != monthStart) moved = moved.AddDays(-1);

            return moved;
        }

        public static int GetDaysForNextStartOfMonth(int monthStart, DateTime startTime)
        {
            DateTime moved = startTime;
            // On the start day itself the answer is a whole month. AddMonths clamps to the last
            // day of the month, so a start on the 31st lands on the 28th to 30th of the next month
            // and counts fewer days.
            if (startTime.Day == monthStart)
            {
                moved = startTime.AddMonths(1);
                return (int) (moved - startTime).TotalDays; 
            }

            // Otherwise counts days forward: with monthStart 1, starting from the 30th of a 31-day
            // month gives 2.
            int days = 0;
            while (moved.Day != monthStart)
            {
                moved = moved.AddDays(1);
                days++;
            }

            return days;
        }

        public static int GetDaysForNextStartOfWeek(int weekStart, DateTime startTime)
        {
            DateTime moved = startTime;

            // weekStart uses DayOfWeek numbering, 0 for Sunday through 6 for Saturday. Values
            // outside 0 to 6 never match, and the loop runs until AddDays throws. From a Wednesday
            // with weekStart 1 the result is 5.
            DayOfWeek desired = (DayOfWeek) weekStart;
            // Being on the start day already means a full week ahead, not zero.
            if (moved.DayOfWeek == desired) return 7;

            int days = 0;
            while (moved.DayOfWeek != desired)
            {
                moved = moved.AddDays(1);
                days++;
            }

            return days;
        }

        public static void GetAjustedDatesRangeForTask(DateTime startDate, DateTime endDate, int taskStartTimeSeconds, int taskSpan, out DateTime ajustedStartDate, out DateTime adjustedEndDate)
        {
            try
            {
                // Both dates are cut to midnight and shifted by the task's start second, and the
                // end also adds taskSpan. A 22:00 start (79200) with a four-hour span (14400)
                // therefore ends at 02:00 on the day after endDate.
                DateTime tempDateTime = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                ajustedStartDate = tempDateTime.AddSeconds(taskStartTimeSeconds);

                tempDateTime = new DateTime(endDate.Year, endDate.Month, endDate.Day);
                tempDateTime = tempDateTime.AddSeconds(taskStartTimeSeconds);

                adjustedEndDate = tempDateTime.AddSeconds(taskSpan);
            }
            catch (Exception)
            {
                // Results out of range make AddSeconds throw, and the inputs are then returned
                // unchanged.
                ajustedStartDate = startDate;
                adjustedEndDate = endDate;
            }
        }

        public static void GetAjustedDatesRangeOnDayBegin(DateTime startDate, DateTime endDate, DateTime taskStartTime, out DateTime ajustedStartDate, out DateTime adjustedEndDate)
        {
            try
            {
                var tempDateTime = startDate.Date;
                // The range starts on startDate's day at taskStartTime's clock time and ends 86399
                // seconds after that clock time on endDate's day; for 08:00 that is 07:59:59 on
                // the day after endDate.
                ajustedStartDate = tempDateTime.AddSeconds(taskStartTime.TimeOfDay.TotalSeconds);

                tempDateTime = endDate.Date + ajustedStartDate.TimeOfDay;
                adjustedEndDate = tempDateTime.AddSeconds(60 * 60 * 24 - 1);
            }
            catch (Exception)
            {
                ajustedStartDate = startDate;
                adjustedEndDate = endDate;
            }
        }

        public static bool AreOverlapping(TaskWithGroups a, TaskWithGroups b)
        {
            // Both tasks sit on the same reference day, so only StartTimeSeconds and
            // SpanTimeSeconds affect the result.
            DateTime basis = new DateTime(2000, 1, 1);
            DateTime tempDateTime = new DateTime(basis.Year, basis.Month, basis.Day);
            DateTime bStart = tempDateTime.AddSeconds(b.StartTimeSeconds);
            DateTime bEnd = bStart.AddSeconds(b.SpanTimeSeconds);

            tempDateTime = new DateTime(basis.Year, basis.Month, basis.Day);
            DateTime aStart = tempDateTime.AddSeconds(a.StartTimeSeconds);
            DateTime aEnd = aStart.AddSeconds(a.SpanTimeSeconds);


            // Intervals are half-open, so a task that ends exactly when the other starts does not
            // overlap it. A task at 01:00 lasting 3600 s overlaps one at 01:30; a task at 01:00
            // lasting 1800 s does not.
            return aStart < bEnd && bStart < aEnd;
        }

        public static bool AreOverlapping(TaskWithGroups first, List<TaskWithGroups> second)
        {
            DateTime basis = new DateTime(2000, 1, 1);
            DateTime tempDateTime = new DateTime(basis.Year, basis.Month, basis.Day);

            DateTime fTaskStart = tempDateTime.AddSeconds(first.StartTimeSeconds);
            DateTime fTaskEnd = fTaskStart.AddSeconds(first.SpanTimeSeconds);

            // Returns true at the first overlapping task; an empty list gives false.
            foreach (var item in second)
            {
                tempDateTime = new DateTime(basis.Year, basis.Month, basis.Day);

                DateTime sTaskStart = tempDateTime.AddSeconds(item.StartTimeSeconds);
                DateTime sTaskEnd = sTaskStart.AddSeconds(item.SpanTimeSeconds);


                if (fTaskStart < sTaskEnd && sTaskStart < fTaskEnd)
                    return true;
            }

            return false;
        }

    }
}
