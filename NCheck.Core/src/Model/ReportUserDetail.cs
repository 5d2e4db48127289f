/*
 * Plain holder for one user's row in a report, keeping user id and employee code as text alongside
 * name, status, email and creation date.
 */
using System;

namespace NCheck.Core.Model
{
    public class ReportUserDetail
    {

        public string Name { get; set; }
        public string UserId { get; set; }
        public string EmployeeCode { get; set; }
        public string Status { get; set; }
        public string Email { get; set; }
        public DateTime CreatedDate { get; set; }

        public ReportUserDetail()
        {
        }
    }
}
