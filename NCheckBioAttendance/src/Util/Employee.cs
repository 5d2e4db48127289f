namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Column name of the employee id in the report tables; ReportPanel takes it by nameof.
    /// </summary>
    public class Employee
    {
        public string EmployeeId { get; set; }
    }
}
