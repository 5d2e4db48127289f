namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Column names of the log-details report table; ReportPanel takes them by nameof to name,
    /// group and style the columns.
    /// </summary>
    public class LogsData
    {
        public string Name { get; set; }
        public string LoginName { get; set; }
        public string EmployeeCode { get; set; }
        public string Email { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public string TimeStamp { get; set; }
        public string CreatedDate { get; set; }
        public string InOutDirection { get; set; }
        public string Address { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
    }
}
