namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Column names of the working-details and worksheet report tables; ReportPanel takes them by
    /// nameof to name, group and style the columns.
    /// </summary>
    public class WorkDetails
    {
        public string Name { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string CheckinTime { get; set; }
        public string CheckoutTime { get; set; }
        public string Description { get; set; }
        public string EarlyArrival { get; set; }
        public string EarlyDepature { get; set; }
        public string LateArrival { get; set; }
        public string LateDepature { get; set; }
        public string LateHours { get; set; }
        public string Efficiency { get; set; }
        public string Productive { get; set; }
        public string Unproductive { get; set; }
        public string WorkedHours { get; set; }
        public string WorkedHoursDecimal { get; set; }
        public string WorkedHoursOverTime { get; set; }
        public string WorkedHoursOverTimeDecimal { get; set; }
    }
}
