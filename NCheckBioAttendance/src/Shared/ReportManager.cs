/*
 * Keeps the selected report as static state. ProcessReport stores the report number and, for
 * numbers 1, 2, 4, 5 and 6, a column description, a sort field and a date field. SetDateRange
 * stores the chosen period. GetDataMember turns the stored state into column definitions through
 * GridColumnsSetting. Because the state is static and shared, ProcessReport has to run before
 * GetDataMember, and the latest call applies to every caller.
 */
using System;
using System.Runtime.CompilerServices;
using NCheckBioAttendance.Models;

namespace NCheckBioAttendance.Shared
{
    public static class ReportManager
    {
        private static string _columns;
        private static string _dateColumn;
        private static string _sortColumn;
        private static int _reportId;
        private static DateTime _startDate;
        private static DateTime _endDate;



        public static void ProcessReport(int index)
        {
            _reportId = index;
            // Numbers without a case here, including 3, change only _reportId. The strings from
            // any earlier call stay in place.
            switch (index)
            {
                case 1:
                    // Each entry is {bound field-caption-type}, and captions may not contain '-'
                    // because the parser splits on it. The trailing space is removed by the
                    // parser's Trim.
                    _columns = @"{Name-Name-String},{StringField1-Employee Code-String},{Status-Status-String},{EmailAddress-EmailAddress-String},{CreatedDate-Created Date-DateTime} ";
                    _sortColumn = "FirstName";
                    _dateColumn = "";
                    break;
                case 2:
                    _columns = @"{Name-Name-String},{StringField1-Employee Code-String},{CheckinTime-CheckIn-DateTime},{CheckOutTime-CheckOut-DateTime} ";
                    _sortColumn = "FirstName";
                    _dateColumn = "Date";
                    break;
                case 4:
                    _columns = @"{Name-Name-String},{StringField1-Employee Code-String},{WorkingHours-Worked Hours-TimeSpan},{WorkingHoursDecimal-Worked Hours(Decimal)-double} ";
                    _sortColumn = "FirstName";
                    _dateColumn = "WorkingDate";
                    break;
                case 5:
                    _columns = @"{Name-Name-String},{StringField1-Employee Code-String},{StartDate-Start Date-DateTime},{EndDate-End Date-DateTime},{FormattedWorkingHours-Worked Hours-String},{WorkingHoursDecimal-Worked Hours(Decimal)-double}  ";
                    _sortColumn = "FirstName";
                    _dateColumn = "StartDate";
                    break;
                case 6:
                    _columns = @"{Name-Name-String},{StringField1-Employee Code-String},{FormattedWorkingHours-Worked Hours-String},{WorkingHoursDecimal-Worked Hours(Decimal)-double} ";
                    _sortColumn = "FirstName";
                    _dateColumn = "StartDate";
                    break;

            }
        }

        /// <summary>
        /// Stores the range in the static fields and returns the same two values unchanged through
        /// the out parameters.
        /// </summary>
        public static void SetDateRange(DateTime startDate, DateTime endDate, out DateTime start, out DateTime end)
        {
            _startDate = startDate;
            _endDate = endDate;
            start = _startDate;
            end = _endDate;
        }


        public static DataMember GetDataMember()
        {
            // Report 3 gets the fixed error-log layout. Numbers 1, 2, 4, 5 and 6 parse the strings
            // stored by ProcessReport. Any other value, including 0 before ProcessReport has ever
            // run, gets an empty DataMember.
            switch (_reportId)
            {
                case 1:
                    return GridColumnsSetting.GetCustomReportCoulmns(_columns, _sortColumn, _dateColumn);
                case 2:
                    return GridColumnsSetting.GetCustomReportCoulmns(_columns, _sortColumn, _dateColumn);
                case 3:
                    return GridColumnsSetting.GetErrorLogColumns();

                case 4:
                    return GridColumnsSetting.GetCustomReportCoulmns(_columns, _sortColumn, _dateColumn);

                case 5:
                    return GridColumnsSetting.GetCustomReportCoulmns(_columns, _sortColumn, _dateColumn);

                case 6:
                    return GridColumnsSetting.GetCustomReportCoulmns(_columns, _sortColumn, _dateColumn);

                default:
                    return new DataMember();
            }


        }
    }
}
