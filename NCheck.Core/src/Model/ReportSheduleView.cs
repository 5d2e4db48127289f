/*
 * Describes one scheduled report as a data contract: which report, which user, group or shift it
 * targets by id and name, the date window, send time, format, recipients and export destination.
 * Read-only string properties turn the nullable values into display text and show missing values
 * as empty. UpdateForNextSchedule moves the send time and the date window forward together by one
 * schedule period. Members without DataMember are left out of data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ReportSheduleView")]
    public class ReportSheduleView
    {
        /// <summary>
        /// Nullable filters start unset, except FlexibleWorkHours, which starts as false rather
        /// than null, and SendType, which starts as Fixed.
        /// </summary>
        public ReportSheduleView()
        {
            CalcBy = null;
            FromDate = null;
            ToDate = null;
            GroupBy = null;
            UserId = null;
            UserGroupId = null;
            ShiftId = null;
            MaxIn = null;
            MaxOut = null;
            FlexibleWorkHours =  false;
            SendType = ReportScheduleSendType.Fixed;
        }

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string ReportType { get; set; }

        [DataMember]
        public string UserLoginName { get; set; }

        [DataMember]
        public string UserGroupName { get; set; }

        [DataMember]
        public string ShiftName { get; set; }

        [DataMember]
        public ReportRange? CalcBy { get; set; }

        [DataMember]
        public DateTime? FromDate { get; set; }

        [DataMember]
        public DateTime? ToDate { get; set; }

        [DataMember]
        public WorkingDetailsGroupBy? GroupBy { get; set; }

        [DataMember]
        public ReportExportSchedule Schedule { get; set; }

        [DataMember]
        public DateTime SendTime { get; set; }

        [DataMember]
        public ReportFormat ReportFormat { get; set; }

        [DataMember]
        public long? UserId { get; set; }

        [DataMember]
        public long? UserGroupId {get; set;}

        [DataMember]
        public long? ShiftId { get; set; }

        [DataMember]
        public string EmailList { get; set; }


        /// <summary>
        /// Without DataMember, this value is not carried by data-contract serialization.
        /// </summary>
        public bool? IsWorkOnly { get; set; }

        [DataMember]
        public int? MaxIn { get; set; }

        [DataMember]
        public int? MaxOut { get; set; }

        [DataMember]
        public bool? FlexibleWorkHours { get; set; }

        [DataMember]
        public ReportScheduleSendType SendType { get; set; }

        [DataMember]
        public ReportExportType ExportType { get; set; }

        [DataMember]
        public string ExportPath { get; set; }

        [DataMember]
        public string FtpUserName { get; set; }

        [DataMember]
        public string FtpPassword { get; set; }

        /// <summary>
        /// These two display strings are also outside the data contract and are plain settable
        /// values, not derived from other fields.
        /// </summary>
        public string ReportTypeToString { get; set; }

        public string ReportIntervalToString { get; set; }

        public string TimeToString { get => SendTime.ToString(); }
        /// <summary>
        /// A null FromDate prints as empty through Nullable ToString, and DateTime.MinValue also
        /// gives empty; any other date uses the current culture's format. ToToString follows the
        /// same rule.
        /// </summary>
        public string FromToString { get => FromDate == null || FromDate != DateTime.MinValue ? FromDate.ToString() : string.Empty; } 
        public string ToToString { get => ToDate == null || ToDate != DateTime.MinValue ? ToDate.ToString() : string.Empty; } 
        /// <summary>
        /// Null limits show as empty; a limit of 5 shows as "5".
        /// </summary>
        public string MaxInToString { get => MaxIn != null ? MaxIn.ToString() : string.Empty; }
        public string MaxOutToString { get => MaxOut != null ? MaxOut.ToString() : string.Empty; }



        /// <summary>
        /// Shifts SendTime and any set FromDate and ToDate by one day, seven days or one calendar
        /// month; any other schedule value leaves everything unchanged.
        /// </summary>
        public void UpdateForNextSchedule()
        {
            if (Schedule == ReportExportSchedule.Daily)
            {
                SendTime = SendTime.AddDays(1);
                if (FromDate != null)
                    FromDate = FromDate.Value.AddDays(1);
                if (ToDate != null)
                    ToDate = ToDate.Value.AddDays(1);
            }
            else if (Schedule == ReportExportSchedule.Weekly)
            {
                SendTime = SendTime.AddDays(7);
                if (FromDate != null)
                    FromDate = FromDate.Value.AddDays(7);
                if (ToDate != null)
                    ToDate = ToDate.Value.AddDays(7);
            }
            else if (Schedule == ReportExportSchedule.Monthly)
                 {
                    // AddMonths clamps to the month's last day, so a 31 January send time becomes
                    // 28 or 29 February, and later months then stay on that day.
                    SendTime = SendTime.AddMonths(1);
                    if (FromDate != null)
                        FromDate = FromDate.Value.AddMonths(1);
                    if (ToDate != null)
                        ToDate = ToDate.Value.AddMonths(1);
                }
            
        }
    }
}
