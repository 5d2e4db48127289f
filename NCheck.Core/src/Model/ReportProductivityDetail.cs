/*
 * Plain data holder for one user's report row over a date span: identity fields, TimeSpan totals
 * and a float Efficiency. It has no logic, so every value comes from whatever code fills it.
 */
using System;

namespace NCheck.Core.Model
{
    public class ReportProductivityDetail
    {
        public string Name { get; set; }
        public long UserId { get; set; }
        public string EmployeeCode { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan WorkedHours { get; set; }
        public TimeSpan BreakHours { get; set; }
        public TimeSpan WorkedHoursOverTime { get; set; }
        public TimeSpan LateArrivalHours { get; set; }
        public TimeSpan LateDepatureHours { get; set; }
        /// <summary>
        /// ProductiveHours and UnproductiveHours are set independently; nothing here makes them add
        /// up to WorkedHours.
        /// </summary>
        public TimeSpan UnproductiveHours { get; set; }
        public TimeSpan ProductiveHours { get; set; }
        public float Efficiency { get; set; }
        public TimeSpan EarlyArrivalHours { get; set; }
        public TimeSpan EarlyDepatureHours { get; set; }
    }
}
