namespace NCheckBioAttendance.Util
{
    public static class ReportProperties
    {
        /// <summary>
        /// Keys of the report templates combo box (ReportPanel.SetReportTypes); there is no key 2.
        /// </summary>
        public enum CsvColInt
        {
            UserDetail = 1,
            LogDetailWithAddress = 3,
            WorkingDetail = 4,
            MonthlySummary = 5,
            SummaryDetailOverRange = 6,
            Productivity = 7,
            Absentee = 8,
            LateCheckout = 9,
            LateCheckin = 10,
            WorkSheet = 11
        }
    }
}
