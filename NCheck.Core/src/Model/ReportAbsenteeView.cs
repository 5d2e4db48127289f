/*
 * A data-contract row for an absentee report. Each row names one user by id, login, employee code
 * and full name, absent on one date for one shift given by id and name.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ReportAbsenteeView")]
    public class ReportAbsenteeView
    {
        [DataMember]
        public string FullName { get; set; }
        [DataMember]
        public string LoginName { get; set; }
        [DataMember]
        public string EmployeeCode { get; set; }
        [DataMember]
        public long UserId { get; set; }
        /// <summary>
        /// A full DateTime, and nothing here strips the time part.
        /// </summary>
        [DataMember]
        public DateTime AbsentDate { get; set; }
        [DataMember]
        public long ShiftId { get; set; }
        [DataMember]
        public string ShiftName { get; set; }
    }
}
