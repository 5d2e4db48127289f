/*
 * Carries one employee's worked hours for a single day, keyed by a Date string.
 */
using System;

namespace NCheck.Core.Model
{
    public class ReportWorkedHoursByDailyDetails
    {
        public string Name { get; set; }
        public string EmployeeCode { get; set; }
        /// <summary>
        /// Stored as text, so no date format is enforced.
        /// </summary>
        public string Date { get; set; }
        public TimeSpan WorkedHours { get; set; }
        public double WorkedHoursDecimal { get; set; }
    }
}
