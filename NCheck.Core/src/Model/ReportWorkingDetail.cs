/*
 * Holds one user's worked and overtime totals between StartDate and EndDate, each in TimeSpan and
 * double form.
 */
using System;

namespace NCheck.Core.Model
{
    public class ReportWorkingDetail
    {
        public string Name { get; set; }
        public long UserId { get; set; }
        public string EmployeeCode { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan WorkedHours { get; set; }
        /// <summary>
        /// Independent of WorkedHours; no code here converts one into the other.
        /// </summary>
        public double WorkedHoursDecimal { get; set; }
        public TimeSpan WorkedHoursOverTime { get; set; }
        public double WorkedHoursOverTimeDecimal { get; set; }
    }
}
