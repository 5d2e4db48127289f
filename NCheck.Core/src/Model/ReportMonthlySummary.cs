/*
 * Holds one row of summary report data as mutable properties passed straight through to private
 * fields, with the same members as ReportDailySummary. It shares no base type or interface with
 * ReportDailySummary, so an instance of one cannot be used where the other is expected. Unset
 * members keep their type defaults.
 */
using System;

namespace NCheck.Core.Model
{
    public class ReportMonthlySummary
    {
        private String _name;
        private long _userId;
        private String _employeeCode;
        private DateTime _startDate;
        private DateTime _endDate;
        private TimeSpan _hours;
        private double _hoursdecimal;
        private bool _isWorkDetails;
        private int _date;
        private string _diaplayDate;

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public long UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public String EmployeeCode
        {
            get { return _employeeCode; }
            set { _employeeCode = value; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        /// <summary>
        /// Hours and HoursDecimal are independent fields, so a TimeSpan of 2 h 15 min does not make
        /// HoursDecimal 2.25 unless that value is also set.
        /// </summary>
        public TimeSpan Hours
        {
            get { return _hours; }
            set { _hours = value; }
        }

        public double HoursDecimal
        {
            get { return _hoursdecimal; }
            set { _hoursdecimal = value; }
        }

        public bool IsWorkDetails
        {
            get { return _isWorkDetails; }
            set { _isWorkDetails = value; }
        }

        public int Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// DispalyDate holds any string as given, and nothing derives it from Date, StartDate or
        /// EndDate.
        /// </summary>
        public String DispalyDate
        {
            get { return _diaplayDate; }
            set { _diaplayDate = value; }
        }

    }
}
