using System.Collections.Generic;
using NCheck.Core.Model;
using Task = System.Threading.Tasks.Task;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// The report schedules this client set up in the running session (ReportPanel adds each one the
    /// server has stored).
    /// </summary>
    public class ReportSchedulePublisher
    {
        public static readonly ReportSchedulePublisher Instance = new ReportSchedulePublisher();

        private readonly List<ReportSheduleView> _schedules = new List<ReportSheduleView>();

        public Task AddReportSchedule(ReportSheduleView schedule)
        {
            lock (_schedules)
            {
                _schedules.Add(schedule);
            }
            return Task.CompletedTask;
        }
    }
}
