/*
 * Holds one report-schedule record as plain settable properties with no logic of its own. It
 * covers the report type, the user, user group and shift it targets (each stored as both an id and
 * a name), a date range, delivery timing and format, recipients, and export and FTP destination
 * details.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;

    public class ReportSheduleSqlServer
    {
        public long Id { get; set; }

        public string ReportType { get; set; }

        /// <summary>
        /// This id, like the other Nullable members, can be left null, which is distinct from a
        /// stored zero.
        /// </summary>
        public Nullable<long> UserId { get; set; }

        public string UserLoginName { get; set; }

        public Nullable<long> UserGroupId { get; set; }

        public string UserGroupName { get; set; }

        public Nullable<long> ShiftId { get; set; }

        public string ShiftName { get; set; }

        public Nullable<int> CalcBy { get; set; }

        public Nullable<System.DateTime> FromDate { get; set; }

        public Nullable<System.DateTime> ToDate { get; set; }

        public Nullable<int> GroupBy { get; set; }

        /// <summary>
        /// These value-type members are not nullable, so unless set they hold 0, or
        /// DateTime.MinValue for SendTime.
        /// </summary>
        public int ScheduleSqlServer { get; set; }

        public System.DateTime SendTime { get; set; }

        public int ReportFormat { get; set; }

        public string EmailList { get; set; }

        public Nullable<bool> IsWorkOnly { get; set; }

        public Nullable<int> maxOut { get; set; }

        public Nullable<int> maxIn { get; set; }

        public Nullable<bool> flexibleWorkHours { get; set; }

        public long SendType { get; set; }

        public Nullable<int> ReportExportType { get; set; }

        public string ExportPath { get; set; }

        public string FtpUserName { get; set; }

        public string FtpPassword { get; set; }
    }
}
