/*
 * Holds one user's worksheet row: dates, check-in and check-out times of day as TimeSpan, and
 * worked and overtime hours.
 */
using System;
namespace NCheck.Core.Model
{
    public class ReportUserWorkSheetDetail
    {
        public string Name { get; set; }
        public long UserId { get; set; }
        public string EmployeeCode { get; set; }
        public DateTime StartDate { get; set; }
        public TimeSpan CheckInTime { get; set; }
        public TimeSpan CheckOutTime { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan WorkedHours { get; set; }
        /// <summary>
        /// Set apart from WorkedHours; nothing here keeps the TimeSpan and double forms in step.
        /// </summary>
        public double WorkedHoursDecimal { get; set; }
        public TimeSpan WorkedHoursOverTime { get; set; }
        public double WorkedHoursOverTimeDecimal { get; set; }
    }
}
