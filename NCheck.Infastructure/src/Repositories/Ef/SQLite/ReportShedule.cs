/*
 * Holds one stored report schedule: report filters such as user, group, shift and date range, the
 * sending time and format, delivery settings (email list, export path, FTP login), and links to a
 * task, user group and user. The virtual navigation properties let Entity Framework load related
 * rows, lazily through proxies when that is enabled.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    
    public class ReportShedule
    {
        public long Id { get; set; }
        public string ReportType { get; set; }
        public string UserLoginName { get; set; }
        public string UserGroupName { get; set; }
        public string ShiftName { get; set; }
        /// <summary>
        /// Nullable properties may be left null, while plain int, long and DateTime ones such as
        /// Schedule, SendTime and SendType always hold a value.
        /// </summary>
        public Nullable<int> CalcBy { get; set; }
        public Nullable<System.DateTime> FromDate { get; set; }
        public Nullable<System.DateTime> ToDate { get; set; }
        public Nullable<int> GroupBy { get; set; }
        public int Schedule { get; set; }
        public System.DateTime SendTime { get; set; }
        public int ReportFormat { get; set; }
        public Nullable<long> UserId { get; set; }
        public Nullable<long> UserGroupId { get; set; }
        public Nullable<long> ShiftId { get; set; }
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
    
        public virtual Task Task { get; set; }
        public virtual UserGroup UserGroup { get; set; }
        public virtual User User { get; set; }
    }
}
