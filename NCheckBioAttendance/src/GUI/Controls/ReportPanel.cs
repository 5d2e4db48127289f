using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Module.Utility.Shared;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure;
using NCheckBioAttendance.Util;
using PdfSharpCore.Pdf;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using UserControl = System.Windows.Controls.UserControl;
using Xceed.Wpf.Toolkit.Primitives;
using Size = System.Drawing.Size;
using PdfSharpCore.Pdf.IO;
using NCheckBioAttendance.Properties;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ReportPanel.xaml
    /// </summary>
    public partial class ReportPanel
    {
        #region Export to Bytes

        private byte[] getByteStreamOfReport(object selectedCBoxItem)
        {
            try
            {


                var cBoxItemProperty = (KeyValuePair<int, string>)selectedCBoxItem;
                var itemKey = cBoxItemProperty.Key;

                switch (itemKey)
                {
                    case (int)ReportProperties.CsvColInt.UserDetail:
                        return new CsvExport<ReportUserDetail>(((ReportUserDetailHandler)_reportHandeler).ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.LogDetailWithAddress:
                        return new CsvExport<ReportLogDetailWithLocation>(((ReportLogDetailWithAddressHandler)_reportHandeler).ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.WorkingDetail:
                        return new CsvExport<ReportWorkingDetail>(((ReportWorkingDetailHandler)_reportHandeler).ReportData.OrderBy(x => x.StartDate).ToList()).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.MonthlySummary:
                        return new CsvExport<ReportMonthlySummary>(((ReportMonthlySummaryDetailHandler)_reportHandeler).ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.SummaryDetailOverRange:
                        return new CsvExport<ReportDailySummary>(((ReportSummaryOverRangeHandler)_reportHandeler).ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.Productivity:
                        return new CsvExport<ReportProductivityDetail>(((ReportProductivityDetailHandler)_reportHandeler).ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.Absentee:
                        var rep = ((ReportAbsenteeHandler)_reportHandeler);
                        if (rep.GroupBy == WorkingDetailsGroupBy.User)
                            return new CsvExport<ReportAbsenteeView>(rep.ReportData.OrderBy(x => x.UserId).ToList()).ExportToBytes();
                        return new CsvExport<ReportAbsenteeView>(rep.ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.LateCheckout:
                        var rep2 = ((ReportLateCheckoutHandler)_reportHandeler);
                        if (rep2.GroupBy == WorkingDetailsGroupBy.User)
                            return new CsvExport<ReportLateCheckoutView>(rep2.ReportData.OrderBy(x => x.UserId).ToList()).ExportToBytes();
                        return new CsvExport<ReportLateCheckoutView>(rep2.ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.LateCheckin:
                        var rep3 = ((ReportLateCheckinHandler)_reportHandeler);
                        if (rep3.GroupBy == WorkingDetailsGroupBy.User)
                            return new CsvExport<ReportLateCheckinView>(rep3.ReportData.OrderBy(x => x.UserId).ToList()).ExportToBytes();
                        return new CsvExport<ReportLateCheckinView>(rep3.ReportData).ExportToBytes();
                    case (int)ReportProperties.CsvColInt.WorkSheet:
                        return new CsvExport<ReportUserWorkSheetDetail>(((ReportUserWorkSheetHandler)_reportHandeler).ReportData.OrderBy(x => x.StartDate).ToList()).ExportToBytes();
                    default:
                        return null;
                }
            }
            catch (Exception exp)
            {
                return null;
            }
        }

        #endregion Export to bytes


        #region Event

        /// <summary>
        /// Call from CheckBoxShowLatLon Checked clicked action
        /// only refresh report
        /// </summary>
        private void CheckBoxShowLatLon_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowReport();
            }
            catch (Exception exp)
            {
            }
        }

        private async void ScheduleReportExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var schedule = GetSchedule();
                var getSave = new ReportScheduleForm(schedule);
                if (getSave.ShowDialog().Value)
                {
                    schedule = getSave.ReportSchedule;
                    if (schedule != null)
                    {
                        var result = await getSave.Save(schedule);

                        if (result)
                        {
                            schedule.SendTime = schedule.SendTime.ToSystemTimeZone();

                            CustomMessageBox.Show($"{Properties.Resources.MsgSavedToSchedule} {Environment.NewLine} {Properties.Resources.RecieptEmail} {schedule.EmailList}",
                                Properties.Resources.MsgSavedSuccess,
                                MessageBoxButton.OK, MessageBoxImage.None);
                        }
                        else
                        {
                            CustomMessageBox.Show(Properties.Resources.MsgSavedFailed, Properties.Resources.MsgSavedFailed, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

            }
            catch (Exception exp)
            {

            }
        }

        private ReportSheduleView GetSchedule()
        {
            ReportSheduleView reportSchedule = new ReportSheduleView();
            var reportTemp = ((KeyValuePair<int, string>)reportTemplatesComboBox.SelectedItem);
            var user = (CboUser.SelectedItem as User) ?? new User { UserId = -1 };
            var userGroup = (CboUserGroup.SelectedItem as UserGroupWithTasks) ?? new UserGroupWithTasks(new UserGroup(-1));
            var taskWithGroup = (CboShift.SelectedItem as TaskWithGroups) ?? new TaskWithGroups(new Task() { TaskId = -1 });

            var fromDate = FromDatePicker.SelectedDate ?? DateTime.Now;
            var toDate = ToDatePicker.SelectedDate ?? DateTime.Now;

            var reportRange = ReportRange.Daily;
            if (WeeklyRadioButton.IsChecked != null && WeeklyRadioButton.IsChecked.Value)
                reportRange = ReportRange.Weekly;
            else if (MonthlyRadioButton.IsChecked != null && MonthlyRadioButton.IsChecked.Value)
                reportRange = ReportRange.Monthly;
            else if (RangeRadioButton.IsChecked != null && RangeRadioButton.IsChecked.Value)
                reportRange = ReportRange.Custom;

            reportSchedule.UserId = user.UserId;
            reportSchedule.UserLoginName = user.LoginName;
            reportSchedule.UserGroupId = userGroup.UserGroupId;
            reportSchedule.UserGroupName = userGroup.Name;
            reportSchedule.ShiftId = taskWithGroup.TaskId;
            reportSchedule.ShiftName = taskWithGroup.Description;

            switch (reportTemp.Key)
            {
                case (int)ReportProperties.CsvColInt.UserDetail:
                    reportSchedule.ReportType = ReportType.EmployeeDetail.ToString(); break;
                case (int)ReportProperties.CsvColInt.LogDetailWithAddress:
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;
                    reportSchedule.ReportType = ReportType.LogDetailsWithLocation.ToString(); break;
                case (int)ReportProperties.CsvColInt.WorkingDetail:
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;
                    reportSchedule.ReportType = ReportType.EmployeeWorkingDetails.ToString();
                    var groupedReport = GetWorkDetailsGroupBy();
                    reportSchedule.CalcBy = reportRange;
                    reportSchedule.GroupBy = groupedReport;
                    break;
                case (int)ReportProperties.CsvColInt.Productivity:
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;
                    reportSchedule.ReportType = ReportType.ProductivityDetails.ToString();
                    reportSchedule.MaxIn = MaxIn.Value.HasValue ? MaxIn.Value.Value * 60 : 0;
                    reportSchedule.MaxOut = MaxOut.Value.HasValue ? MaxOut.Value.Value * 60 : 0;
                    reportSchedule.FlexibleWorkHours = IsFlexibleHourReportCheckBox.IsChecked ?? false;
                    reportSchedule.CalcBy = reportRange;
                    break;

                case (int)ReportProperties.CsvColInt.MonthlySummary:
                    reportSchedule.ReportType = ReportType.MonthlySummary.ToString();
                    reportSchedule.CalcBy = ReportRange.Daily;
                    var monthYearSelectedSummary = ((KeyValuePair<int, int>)CboYear.SelectedItem);
                    var monthSelectedSummary = ((KeyValuePair<int, string>)CboMonth.SelectedItem);

                    var referenceDate = new DateTime(monthYearSelectedSummary.Value, monthSelectedSummary.Key, 15);
                    reportSchedule.FromDate = FirstDayOfMonth(referenceDate);
                    reportSchedule.ToDate = LastDayOfMonth(referenceDate);
                    reportSchedule.IsWorkOnly = !cbShowonlyWorkingDetails.IsChecked.Value;
                    break;
                case (int)ReportProperties.CsvColInt.SummaryDetailOverRange:
                    reportSchedule.ReportType = ReportType.DailySummaryForRange.ToString();
                    reportSchedule.CalcBy = ReportRange.Daily;
                    reportSchedule.FromDate = SummaryFromDatePicker.SelectedDate ?? DateTime.Now;
                    reportSchedule.ToDate = SummaryToDatePicker.SelectedDate ?? DateTime.Now;
                    reportSchedule.IsWorkOnly = !cbCalculateSummaryOt.IsChecked.Value;
                    break;
                case (int)ReportProperties.CsvColInt.Absentee:
                    reportSchedule.ReportType = ReportType.AbsenteeDetails.ToString();
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;

                    var groupedAbsentee = GetWorkDetailsGroupBy();
                    reportSchedule.GroupBy = groupedAbsentee;
                    break;
                case (int)ReportProperties.CsvColInt.LateCheckout:
                    reportSchedule.ReportType = ReportType.LateCheckout.ToString();
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;

                    var groupedlateCheckout = GetWorkDetailsGroupBy();
                    reportSchedule.GroupBy = groupedlateCheckout;
                    break;
                case (int)ReportProperties.CsvColInt.LateCheckin:
                    reportSchedule.ReportType = ReportType.LateCheckin.ToString();
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;

                    var latecheckinGroup = GetWorkDetailsGroupBy();
                    reportSchedule.GroupBy = latecheckinGroup;
                    break;
                case (int)ReportProperties.CsvColInt.WorkSheet:
                    reportSchedule.ReportType = ReportType.UserWorkSheet.ToString();
                    reportSchedule.FromDate = fromDate;
                    reportSchedule.ToDate = toDate;
                    break;
            }

            return reportSchedule;
        }

        private async void CloseDeviceFormDialog(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception exp)
            {
                CustomMessageBox.Show("Cannot close device dialog.", "Close Devices Dialog",
                    MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }


        #endregion event

        #region xamlGenerated
        // InitializeComponent and Connect repeat the code the markup compiler generates from ReportPanel.xaml: kept out of the build.
#if false

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NCheckBioAttendance;component/gui/controls/reportpanel.xaml", System.UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.UserWiseReportGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 2:
                    this.reportTemplatesComboBox = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 3:
                    this.SingleUserGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 4:
                    this.CboUser = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 5:
                    this.UsersGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 6:
                    this.CboUserGroup = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 7:
                    this.ShiftGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 8:
                    this.CboShift = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 9:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReloadButton_Click);
                    return;
                case 10:
                    this.CalculateByGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 11:
                    this.DailyRadioButton = ((System.Windows.Controls.RadioButton)(target));
                    return;
                case 12:
                    this.WeeklyRadioButton = ((System.Windows.Controls.RadioButton)(target));
                    return;
                case 13:
                    this.MonthlyRadioButton = ((System.Windows.Controls.RadioButton)(target));
                    return;
                case 14:
                    this.RangeRadioButton = ((System.Windows.Controls.RadioButton)(target));

                    this.RangeRadioButton.Checked += new System.Windows.RoutedEventHandler(this.RangeRadioButton_OnUnchecked);

                    this.RangeRadioButton.Unchecked += new System.Windows.RoutedEventHandler(this.RangeRadioButton_OnUnchecked);

                    return;
                case 15:
                    this.RangeGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 16:
                    this.RangePanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 17:
                    this.FromDatePicker = ((System.Windows.Controls.DatePicker)(target));
                    return;
                case 18:
                    this.ToDatePicker = ((System.Windows.Controls.DatePicker)(target));
                    return;
                case 19:
                    this.SearchButton = ((System.Windows.Controls.Button)(target));
                    this.SearchButton.Click += new System.Windows.RoutedEventHandler(this.SearchButton_OnClick);
                    return;
                case 20:
                    this.LateInEarlyOutGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 21:
                    this.IsFlexibleHourReportCheckBox = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 22:
                    this.MaxIn = ((Xceed.Wpf.Toolkit.IntegerUpDown)(target));
                    return;
                case 23:
                    this.MaxOut = ((Xceed.Wpf.Toolkit.IntegerUpDown)(target));
                    return;
                case 24:
                    this.MonthGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 25:
                    this.MonthPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 26:
                    this.CboYear = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 27:
                    this.CboMonth = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 28:
                    this.cbShowonlyWorkingDetails = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 29:
                    this.SummaryRangeGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 30:
                    this.SummaryPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 31:
                    this.SummaryFromDatePicker = ((System.Windows.Controls.DatePicker)(target));
                    return;
                case 32:
                    this.SummaryToDatePicker = ((System.Windows.Controls.DatePicker)(target));
                    return;
                case 33:
                    this.cbCalculateSummaryOt = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 34:
                    this.GroupByGroup = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 35:
                    this.CboGroupby = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 36:
                    this.RefreshButton = ((System.Windows.Controls.Button)(target));
                    this.RefreshButton.Click += new System.Windows.RoutedEventHandler(this.RefreshButton_OnClick);
                    return;
                case 37:
                    this.ScheduleReportExport = ((System.Windows.Controls.Button)(target));
                    this.ScheduleReportExport.Click += new System.Windows.RoutedEventHandler(this.ScheduleReportExport_Click);
                    return;
                case 38:
                    this.ButtonPrintPreview = ((System.Windows.Controls.Button)(target));
                    this.ButtonPrintPreview.Click += new System.Windows.RoutedEventHandler(this.ButtonPrintPreview_Click);
                    return;
                case 39:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReportExportExcel_Click);
                    return;
                case 40:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReportExportPdf_Click);
                    return;
                case 41:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReportExportCSV_Click);
                    return;
                case 42:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReportExportQB_Click);
                    return;
                case 43:
                    this.ReportViewer = ((System.Windows.Controls.DataGrid)(target));
                    this.ReportViewer.AutoGeneratingColumn += new System.EventHandler<System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs>(this.ReportViewer_AutoGeneratingColumn);
                    return;
                case 44:
                    this.MessageGrid = ((System.Windows.Controls.DockPanel)(target));
                    return;
                case 45:
                    this.ProgressMessage = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 46:
                    this.progressbar = ((MahApps.Metro.Controls.ProgressRing)(target));
                    return;
            }
            this._contentLoaded = true;
        }

#endif
        #endregion xamlGenerated
    }
}
