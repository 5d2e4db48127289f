using System;
using System.Collections.Generic;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using Xunit;

namespace NCheck.Tests
{
    // The month, week and shift rules that the reports and rosters rest on (002 DateTimeUtil).
    public class CoreDateTimeUtilTests
    {
        [Fact]
        public void MonthAndWeekStartsAreFoundFromAnyDay()
        {
            // With months starting on the 25th, 13 December lies in the month that began on 25
            // November.
            Assert.Equal(new DateTime(2026, 11, 25), DateTimeUtil.MoveToMonthBegin(25, new DateTime(2026, 12, 13)));
            // From 13 December to the next start, 25 December, is 12 days. On 25 December itself
            // the next start is 25 January, 31 days on.
            Assert.Equal(12, DateTimeUtil.GetDaysForNextStartOfMonth(25, new DateTime(2026, 12, 13)));
            Assert.Equal(31, DateTimeUtil.GetDaysForNextStartOfMonth(25, new DateTime(2026, 12, 25)));
            // 2026-12-13 is a Sunday: the next Monday is one day on, the next Sunday a whole week.
            Assert.Equal(1, DateTimeUtil.GetDaysForNextStartOfWeek((int)DayOfWeek.Monday, new DateTime(2026, 12, 13)));
            Assert.Equal(7, DateTimeUtil.GetDaysForNextStartOfWeek((int)DayOfWeek.Sunday, new DateTime(2026, 12, 13)));
        }

        [Fact]
        public void ShiftsOverlapOnlyWhenTheirHoursMeet()
        {
            var morning = Shift(8, 8);
            var evening = Shift(16, 8);
            var midday = Shift(12, 2);
            // 08–16 and 16–24 touch at 16:00 without overlapping.
            Assert.False(DateTimeUtil.AreOverlapping(morning, evening));
            Assert.True(DateTimeUtil.AreOverlapping(morning, midday));
            // Against a list, one overlap is enough: 16–24 meets 20–21.
            Assert.True(DateTimeUtil.AreOverlapping(evening, new List<TaskWithGroups> { morning, Shift(20, 1) }));
            // 20:00 and 04:00 give 8 hours, the span across midnight.
            Assert.Equal(8 * 3600, DateTimeUtil.GetSpanBreakByDay(20 * 3600, 4 * 3600));
        }

        [Fact]
        public void AnEndedRosterShowsTheWeekItsLastDayFallsIn()
        {
            // A one-week roster from Monday 2025-03-03 that ended on Sunday 2025-03-09.
            var roster = new Schedule { StartDate = new DateTime(2025, 3, 3), Repeatition = 1, RepeatedRoster = false, EndDate = new DateTime(2025, 3, 9) };
            // Once the roster has ended, the shown instance is the week that holds EndDate.
            Assert.Equal(new DateTime(2025, 3, 3), roster.InstanceStart);
            Assert.Equal(new DateTime(2025, 3, 9), roster.InstanceEnd);
        }

        private static TaskWithGroups Shift(int startHour, int hours)
        {
            return new TaskWithGroups(new Task { StartTimeSeconds = startHour * 3600, SpanTimeSeconds = hours * 3600 });
        }
    }
}
