using System;
using System.Windows;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using Task = System.Threading.Tasks.Task;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Asks when and to whom the report set up in ReportPanel is sent, and stores the schedule on the
    /// server (PutReportSchedule), which sends the scheduled reports.
    /// </summary>
    public partial class ReportScheduleForm : Window
    {
        public ReportScheduleForm(ReportSheduleView schedule)
        {
            InitializeComponent();
            ReportSchedule = schedule;
            ScheduleComboBox.ItemsSource = Enum.GetValues(typeof(ReportExportSchedule));
            ScheduleComboBox.SelectedItem = schedule.Schedule;
            ReportFormatComboBox.ItemsSource = Enum.GetValues(typeof(ReportFormat));
            ReportFormatComboBox.SelectedItem = schedule.ReportFormat;
            SendTimeUpDown.Value = DateTime.Now;
            EmailListTextBox.Text = schedule.EmailList;
        }

        public ReportSheduleView ReportSchedule { get; private set; }

        /// <summary>
        /// Stores the schedule (a new one, Id 0, under the id "-1" that asks the server for a new
        /// row, as every Put call does); true when the server stored it (it returns the stored
        /// schedule, and none when nothing was stored).
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Save(ReportSheduleView schedule)
        {
            var result = await Task.Run(() => ServiceManager.AdministratorService.PutReportSchedule(schedule.Id == 0 ? "-1" : schedule.Id.ToString(), schedule));
            if (result.Code != ReturnCode.Ok || result.ReturnValue == null)
            {
                return false;
            }
            schedule.Id = result.ReturnValue.Id;
            return true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ReportSchedule.EmailList = EmailListTextBox.Text.Trim();
            ReportSchedule.Schedule = (ReportExportSchedule)ScheduleComboBox.SelectedItem;
            ReportSchedule.ReportFormat = (ReportFormat)ReportFormatComboBox.SelectedItem;
            ReportSchedule.SendTime = SendTimeUpDown.Value ?? DateTime.Now;
            DialogResult = true;
        }
    }
}
