/*
 * Configures the report grid and the panel's report options. Report type selection sets which
 * filter groups are visible and reruns the report; later filter changes rerun it unless
 * `filtersLoading` is set. When a result table arrives, `ReportLoadedCallback` moves to the UI
 * thread, shows or hides the empty-table message, groups the rows with `AddGroupDescriptions`,
 * binds them to `ReportViewer` and hides the progress bar. `GetColumnName` turns model member
 * names into the localized header text that grouping uses as column names. `GetDateRange` builds
 * the period caption from `_firstDate`, `_endDate` and the task start time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NCheck.Core.Model;
using NCheckBioAttendance.Util;
using Xceed.Wpf.Toolkit;
using Module.Utility.Converters;
using Module.Utility.Util;
using AppResources = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic for ReportPanel.xaml
    /// </summary>
    public partial class ReportPanel
    {
        /// <summary>
        /// Handles column auto-generation on the grid. A `DateTime` column is swapped for a
        /// template column whose cell is a `Label` showing the value through
        /// `CheckOutTimeToStringConverter`. Columns of any other type keep their generated form. An
        /// exception while building the column is logged, and the generated column is kept.
        /// </summary>
        private void SupportCheckOutColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try {

                // The test is an exact type match, so a `DateTime?` property does not match and
                // keeps its generated column.
                if (e.PropertyType == typeof(DateTime)) {
                    // replace the default column with our templated column
                    var column = new DataGridTemplateColumn();
                    // shares the same header
                    column.Header = e.Column.Header;
                    // Copying `SortMemberPath` keeps header-click sorting on the raw date value
                    // rather than on the converted text.
                    column.SortMemberPath = e.Column.SortMemberPath;
                    // create a label showing the value through the check-out time converter

                    var factory = new FrameworkElementFactory(typeof(Label));

                    // `e.PropertyName` is the name the grid generated the column for. For rows of
                    // a `DataTable` this is the column name.
                    var b1 = new Binding(e.PropertyName);
                    b1.Converter = new CheckOutTimeToStringConverter();
                    b1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    b1.Mode = BindingMode.TwoWay;

                    factory.SetValue(ContentProperty, b1);
                    var template = new DataTemplate();

                    // The factory becomes the template's visual tree, so each cell gets its own
                    // `Label` built from it.
                    template.VisualTree = factory;
                    column.CellTemplate = template;

                    // replace the old column
                    e.Column = column;
                }
            }
            catch (Exception exp) {
                NLogger.GetLogger().LogException(exp);
            }
        }

        /// <summary>
        /// Formats a duration as hours, minutes and seconds, letting hours run past 24. A null span
        /// gives the localized not-applicable text. If formatting throws, the error is logged and
        /// "00:00:00" is returned.
        /// </summary>
        private string TimeSpanToString(TimeSpan? span)
        {
            try {
                if (span.HasValue) {
                    var value = span.Value;
                    // Days are folded into the hour count. For example, 1 day 3 h 5 min 9 s gives
                    // 1*24+3 = 27, so the result is "27:05:09".
                    var TotalHrs = (value.Days * 24) + value.Hours;

                    // "00" pads to at least two digits but never cuts digits, so 123 hours prints
                    // as "123".
                    return $"{TotalHrs.ToString("00")}:{value.Minutes.ToString("00")}:{value.Seconds.ToString("00")}";
                }

                return AppResources.NotApplicable;
            }
            catch (Exception exp) {
                NLogger.GetLogger().LogException(exp);
            }

            return "00:00:00";
        }


        /// <summary>
        /// Receives the loaded report table, possibly on a worker thread. `_isLoadingReport` is
        /// cleared and the table is shown for the current `_reportHandeler.ReportType`. The
        /// `finally` block hides the progress bar on every path that reaches the try, including
        /// failures.
        /// </summary>
        private void ReportLoadedCallback(DataTable data)
        {
            // When called off the UI thread, the same method is queued on the dispatcher with the
            // same table, and this call returns at once. The grid is only touched on the UI
            // thread.
            if (!CheckAccess()) {
                Dispatcher.BeginInvoke(new Action<DataTable>(ReportLoadedCallback), data);
                return;
            }

            try {
                _isLoadingReport = false;
                // `_currentDataTable` is cleared first. It stays null unless the table is bound
                // without an exception further down.
                _currentDataTable = null;

                var type = _reportHandeler.ReportType;
                switch (type) {
                    // C# does not care where `default` sits. `LogDetailsWithLocation` always goes
                    // to its own case, and every other type falls here.
                    default:
                        // Types outside the `EmployeeDetail` to `UserWorkSheet` range leave the
                        // grid and the message untouched. Only the progress bar is stopped.
                        if (type < ReportType.EmployeeDetail || type > ReportType.UserWorkSheet) {
                            break;
                        }

                        // An empty or null table shows the message overlay. With a null table,
                        // reading `DefaultView` below then throws; the catch logs it and the grid
                        // keeps its previous source.
                        if (data == null || data.Rows.Count == 0) {
                            MessageGrid.Visibility = Visibility.Visible;
                            ProgressMessage.Text = AppResources.sEmptyTable;
                        }
                        else {
                            MessageGrid.Visibility = Visibility.Collapsed;
                            ProgressMessage.Text = string.Empty;
                        }

                        var view = data.DefaultView;
                        // Grouping is applied to the view's default collection view before it
                        // becomes `ItemsSource`. The grid then shows it already grouped.
                        AddGroupDescriptions(type, view);
                        ReportViewer.ItemsSource = view;
                        _currentDataTable = data;
                        break;
                    // This case repeats the default path and then hides the first two columns.
                    case ReportType.LogDetailsWithLocation:
                        if (data == null || data.Rows.Count == 0) {
                            MessageGrid.Visibility = Visibility.Visible;
                            ProgressMessage.Text = AppResources.sEmptyTable;
                        }
                        else {
                            MessageGrid.Visibility = Visibility.Collapsed;
                            ProgressMessage.Text = string.Empty;
                        }

                        var view2 = data.DefaultView;
                        AddGroupDescriptions(type, view2);
                        ReportViewer.ItemsSource = view2;
                        // `Collapsed` removes column 0 from the layout, while `Hidden` on column 1
                        // keeps its width as empty space. Fewer than two columns throws, and the
                        // exception is logged after `ItemsSource` is already set.
                        ReportViewer.Columns[0].Visibility = Visibility.Collapsed;
                        ReportViewer.Columns[1].Visibility = Visibility.Hidden;
                        _currentDataTable = data;
                        break;
                }
            }
            catch (Exception exp) {
                NLogger.GetLogger().LogException(exp);
            }
            finally {
                StopProgress();
            }
        }

        /// <summary>
        /// Sets the grouping on the shared default view of `view`. Work details are grouped by name
        /// or by start date, following the current group-by choice. Location logs are grouped by
        /// name and then by employee code. All other report types get no grouping.
        /// </summary>
        private void AddGroupDescriptions(ReportType rptType, DataView view)
        {
            try {
                switch (rptType) {
                    case ReportType.EmployeeWorkingDetails:
                        var groupby = GetWorkDetailsGroupBy();
                        switch (groupby) {
                            case WorkingDetailsGroupBy.User: {
                                // `CollectionViewSource.GetDefaultView` returns the same view
                                // object for the same source, so the grid bound to `view` shows
                                // this grouping.
                                var defaultView2 = CollectionViewSource.GetDefaultView(view);
                                if (defaultView2 != null) {
                                    if (defaultView2.CanGroup) {
                                        // Clearing first keeps a reused view from collecting
                                        // duplicate group levels.
                                        defaultView2.GroupDescriptions.Clear();
                                        defaultView2.GroupDescriptions.Add(
                                            new PropertyGroupDescription(GetColumnName(
                                                nameof(WorkDetails.Name))));
                                    }
                                }

                                break;
                            }
                            case WorkingDetailsGroupBy.Date: {
                                var defaultView2 = CollectionViewSource.GetDefaultView(view);
                                if (defaultView2 != null) {
                                    if (defaultView2.CanGroup) {
                                        defaultView2.GroupDescriptions.Clear();
                                        defaultView2.GroupDescriptions.Add(
                                            new PropertyGroupDescription(
                                                GetColumnName(nameof(WorkDetails.StartDate))));
                                    }
                                }

                                break;
                            }
                        }
                        break;
                    case ReportType.LogDetailsWithLocation:
                        var defaultView3 = CollectionViewSource.GetDefaultView(view);
                        if (defaultView3 != null) {
                            if (defaultView3.CanGroup) {
                                // Two descriptions make nested groups: the first is the outer
                                // level (name) and the second the inner level (employee code).
                                defaultView3.GroupDescriptions.Clear();
                                defaultView3.GroupDescriptions.Add(
                                    new PropertyGroupDescription(GetColumnName(nameof(LogsData.Name))));
                                defaultView3.GroupDescriptions.Add(
                                    new PropertyGroupDescription(
                                        GetColumnName(nameof(LogsData.EmployeeCode))));
                            }
                        }
                        break;
                    case ReportType.EmployeeDetail:
                        break;
                    case ReportType.MonthlySummary:
                        break;
                }
            }
            catch (Exception exp) {
                // Failures are logged twice: a general message with the report type, then the
                // exception itself under the control panel module's logger.
                NLogger.GetLogger().LogError("Missing report type:" + rptType.ToString());
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        /// <summary>
        /// Maps a model member name to its localized column header. The first matching test wins,
        /// and a name with no match is returned unchanged. Comparison is ordinal and
        /// case-sensitive, and a null name throws at the first `Equals`.
        /// </summary>
        private string GetColumnName(string name)
        {
            var colName = name;
            // `nameof` yields only the member's simple name. So `nameof(WorkDetails.Name)` in
            // `AddGroupDescriptions` is "Name" and is caught by this test.
            if (colName.Equals(nameof(LogsData.Name))) {
                colName = AppResources.Name;
            }
            else if (colName.Equals(nameof(LogsData.LoginName))) {
                colName = AppResources.LoginName;
            }
            else if (colName.Equals(nameof(LogsData.EmployeeCode))) {
                colName = AppResources.EmployeeCode;
            }
            else if (colName.Equals(nameof(Employee.EmployeeId))) {
                colName = AppResources.EmployeeCode;
            }
            else if (colName.Equals(nameof(LogsData.Status))) {
                colName = AppResources.Status;
            }
            else if (colName.Equals(nameof(LogsData.Email))) {
                colName = AppResources.Email;
            }
            else if (colName.Equals(nameof(LogsData.Date))) {
                colName = AppResources.Date;
            }
            else if (colName.Equals(nameof(LogsData.CreatedDate))) {
                colName = AppResources.CreatedDate;
            }
            else if (colName.Equals(nameof(LogsData.InOutDirection))) {
                colName = AppResources.Direction;
            }
            else if (colName.Equals(nameof(LogsData.TimeStamp))) {
                colName = AppResources.Time;
            }
            else if (colName.Equals(nameof(LogsData.Lat))) {
                colName = AppResources.Lat;
            }
            else if (colName.Equals(nameof(LogsData.Lon))) {
                colName = AppResources.Lon;
            }
            else if (colName.Equals(nameof(LogsData.Address))) {
                colName = AppResources.Address;
            }
            else if (colName.Equals(nameof(WorkDetails.StartDate))) {
                colName = AppResources.StartDate;
            }
            else if (colName.Equals(nameof(WorkDetails.EndDate))) {
                colName = AppResources.EndDate;
            }
            else if (colName.Equals(nameof(WorkDetails.WorkedHours))) {
                colName = AppResources.WorkedHours;
            }
            else if (colName.Equals(nameof(WorkDetails.WorkedHoursDecimal))) {
                colName = AppResources.WorkedHoursDInShort;
            }
            else if (colName.Equals(nameof(WorkDetails.WorkedHoursOverTime))) {
                colName = AppResources.OvertimeHours;
            }
            else if (colName.Equals(nameof(WorkDetails.WorkedHoursOverTimeDecimal))) {
                colName = AppResources.OvertimeHoursDInShort;
            }
            else if (colName.Equals("Shift")) {
                colName = AppResources.Shift;
            }
            else if (colName.Equals("Shift End")) {
                colName = AppResources.ShiftEnd;
            }
            else if (colName.Equals(nameof(WorkDetails.CheckoutTime))) {
                colName = AppResources.CheckOutTime;
            }
            else if (colName.Equals(nameof(WorkDetails.CheckinTime))) {
                colName = AppResources.InTime;
            }
            else if (colName.Equals(nameof(WorkDetails.LateHours))) {
                colName = AppResources.LateHours;
            }
            else if (colName.Equals("BreakHours")) {
                colName = AppResources.BreakHrs;
            }
            else if (colName.Equals(nameof(WorkDetails.LateArrival))) {
                colName = AppResources.LateArrival;
            }
            else if (colName.Equals(nameof(WorkDetails.LateDepature))) {
                colName = AppResources.LateDeptarture;
            }
            else if (colName.Equals(nameof(WorkDetails.EarlyArrival))) {
                colName = AppResources.EarlyArrival;
            }
            else if (colName.Equals(nameof(WorkDetails.EarlyDepature))) {
                colName = AppResources.EarlyDeparture;
            }
            else if (colName.Equals(nameof(WorkDetails.Unproductive))) {
                colName = AppResources.Unproductive;
            }
            else if (colName.Equals(nameof(WorkDetails.Productive))) {
                colName = AppResources.Productive;
            }
            else if (colName.Equals(nameof(WorkDetails.Efficiency))) {
                colName = AppResources.Efficiency;
            }
            else if (colName.Equals("Shift Start")) {
                colName = AppResources.ShiftStart;
            }
            else if (colName.Equals(nameof(WorkDetails.Description))) {
                colName = AppResources.Description;
            }
            else if (colName.Equals("Device")) {
                colName = AppResources.Device;
            }

            return colName;
        }

        /// <summary>
        /// Appends a plain text column with the given header and binding. `MinWidth` is 88
        /// device-independent units. Columns are added at the end, after any already in
        /// `ReportViewer`.
        /// </summary>
        private void AddColumn(ReportColumnType stringType, string name, Binding binding)
        {
            var column = new DataGridTextColumn();
            column.Header = name;
            column.Binding = binding;
            column.MinWidth = 88;
            ReportViewer.Columns.Add(column);
        }

        private Style GetCellStyle()
        {
            // Builds a new style on each call. It sets right-aligned text on `DataGridCell`, for
            // cells holding numbers.
            return new Style(typeof(DataGridCell)) {Setters = {new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right)}};
        }

        /// <summary>
        /// Builds the caption "start To end" for the report period. Both ends use the task start
        /// time from `StaticData`. The end is one second before the next period's start, so a day
        /// or month runs from task start time to task start time.
        /// </summary>
        private string GetDateRange(bool monthlySummary = false)
        {
            // In monthly mode the day comes from `StaticData.MonthStartDate` instead of
            // `_firstDate`. A day the month lacks, such as 31 in April, makes the constructor
            // throw.
            var fromDate = new DateTime(_firstDate.Year, _firstDate.Month,
                monthlySummary ? StaticData.MonthStartDate : _firstDate.Day,
                StaticData.TaskStartTime.Hour, StaticData.TaskStartTime.Minute, StaticData.TaskStartTime.Second);
            DateTime toDate;
            if (monthlySummary) {
                // `AddMonths` clamps to the last valid day. For example, Jan 31 plus one month
                // becomes Feb 28, or Feb 29 in a leap year.
                toDate = fromDate.AddMonths(1);
                // Example: a midnight start of Mar 1 00:00:00 goes to Apr 1 00:00:00 and then to
                // Mar 31 23:59:59.
                if (toDate.Hour == 0 && toDate.Minute == 0 && toDate.Second == 0) {
                    toDate = toDate.AddSeconds(-1);
                }
                else {
                    // With any other start time, one second is taken off. For example,
                    // Mar 1 06:00:00 goes to Apr 1 06:00:00, which becomes Apr 1
                    // 05:59:59.
                    toDate = toDate.AddSeconds(-1);
                }
            }
            else {
                toDate = new DateTime(_endDate.Year, _endDate.Month, _endDate.Day,
                    StaticData.TaskStartTime.Hour, StaticData.TaskStartTime.Minute, StaticData.TaskStartTime.Second);
                // Example: `_endDate` Mar 7 with a 06:00:00 task start gives Mar 7 06:00:00.
                // Adding a day and taking off a second gives Mar 8 05:59:59.
                toDate = toDate.AddDays(1).AddSeconds(-1);
            }

            // Both dates use the current culture's general date-and-time pattern, so the caption
            // follows the user's regional settings.
            var txtdate = string.Format("{0} {1} {2}", fromDate.ToString(CultureInfo.CurrentCulture), AppResources.To,
                toDate.ToString(CultureInfo.CurrentCulture));
            return txtdate;
        }

        /// <summary>
        /// Builds the work-details title, with the checked period button's caption appended after a
        /// hyphen. Daily is tested first, then weekly, then monthly. With none checked, only the
        /// base title is returned.
        /// </summary>
        private string GetCurrentWorkingDetailsReportName()
        {
            var reportName = AppResources.WorkDetails;
            // `IsChecked` is `bool?`, and comparing with `true` treats null (indeterminate) as
            // unchecked.
            if (DailyRadioButton.IsChecked == true) {
                reportName = reportName + "-" + DailyRadioButton.Content;
            }
            else if (WeeklyRadioButton.IsChecked == true) {
                reportName = reportName + "-" + WeeklyRadioButton.Content;
            }
            else if (MonthlyRadioButton.IsChecked == true) {
                reportName = reportName + "-" + MonthlyRadioButton.Content;
            }

            return reportName;
        }

        private string GetAbsenteeReportName()
        {
            return AppResources.AbsenteeReport;
        }


        private string GetLateCheckoutReportName()
        {
            return AppResources.LateCheckOutReport;
        }

        private string GetLateCheckinReportName()
        {
            return AppResources.LateCheckInReport;
        }

        /// <summary>
        /// Fills the report type combo with key/name pairs. The integer keys are what `UpdateUI`
        /// switches on. The keys run 1 and 3 to 11, with 2 absent, so each key added here needs a
        /// matching case there.
        /// </summary>
        private void SetReportTypes()
        {
            // `Clear` leaves the selection null, which `ReportTemplatesComboBox_SelectionChanged`
            // ignores.
            reportTemplatesComboBox.Items.Clear();
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(1, AppResources.EmployeeDetails));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(3, AppResources.LogDetails));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(4, AppResources.EmployeeWorkingDetails));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(5, AppResources.MonthlySummary));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(6, AppResources.DailySummaryForRange));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(7, AppResources.ProductivityRpt));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(8, AppResources.AbsenteeReport));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(9, AppResources.LateCheckOutReport));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(10, AppResources.LateCheckInReport));
            reportTemplatesComboBox.Items.Add(new KeyValuePair<int, string>(11, "User Worksheet"));

            // Index 1 selects the second entry (key 3, log details), not the first.
            reportTemplatesComboBox.SelectedIndex = 1;
        }

        /// <summary>
        /// Fills the group-by combo with enum/label pairs. `Value` is shown as text and `Key` is
        /// the selected value, so `SelectedValue` yields a `WorkingDetailsGroupBy`.
        /// </summary>
        private void SetSortByTypes()
        {
            CboGroupby.Items.Clear();
            CboGroupby.Items.Add(new KeyValuePair<WorkingDetailsGroupBy, string>(WorkingDetailsGroupBy.User,
                AppResources.User));
            CboGroupby.Items.Add(new KeyValuePair<WorkingDetailsGroupBy, string>(WorkingDetailsGroupBy.Date,
                AppResources.Date));
            CboGroupby.DisplayMemberPath = "Value";
            CboGroupby.SelectedValuePath = "Key";

            // Index 1 makes grouping by date the initial choice.
            CboGroupby.SelectedIndex = 1;
        }

        /// <summary>
        /// Shows only the option groups that apply to the selected report type, dispatching on the
        /// key stored by `SetReportTypes`. A key with no case changes nothing.
        /// </summary>
        private void UpdateUI()
        {
            try {
                // Unboxing a null `SelectedItem` throws. The empty catch swallows that and any
                // error from the loaders, leaving the visibility as it was.
                var selected = (KeyValuePair<int, string>) reportTemplatesComboBox.SelectedItem;

                switch (selected.Key) {
                    case 1:
                        LoadUserDetailsReportUIComponent();
                        break;
                    case 3:
                        LoadLogDetailsWithAddressReportUIComponent();
                        break;
                    case 4:
                        LoadWorkingDetailsReportUIComponent();
                        break;
                    case 5:
                        LoadMonthlySummaryUIComponent();
                        break;
                    case 6:
                        LoadSuumaryRangeUIComponent();
                        break;
                    case 7:
                        LoadProductivityDetailsReportUIComponent();
                        break;
                    case 8:
                        LoadAbsenteeDetailsReportUIComponents();
                        break;
                    case 9:
                        LoadLateCheckoutReportUIComponents();
                        break;
                    case 10:
                        LoadLateCheckinReportUIComponents();
                        break;
                    case 11:
                        LoadUserWorkSheetReportUIComponents();
                        break;
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Each loader below sets every option group's visibility for one report type, so the
        /// result does not depend on the previous type. For user worksheet: date range, single user
        /// and shift are shown; calculate-by, group-by, month, summary range and late-in/early-out
        /// are collapsed; print preview is shown.
        /// </summary>
        private void LoadUserWorkSheetReportUIComponents()
        {
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            SingleUserGroup.Visibility = Visibility.Visible;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Summary for a range uses the summary range group instead of the date range, and print
        /// preview is collapsed.
        /// </summary>
        private void LoadSuumaryRangeUIComponent()
        {
            RangeGroup.Visibility = Visibility.Collapsed;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            SingleUserGroup.Visibility = Visibility.Visible;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Visible;
            ButtonPrintPreview.Visibility = Visibility.Collapsed;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Monthly summary picks its period through the month group, and print preview is
        /// collapsed.
        /// </summary>
        private void LoadMonthlySummaryUIComponent()
        {
            RangeGroup.Visibility = Visibility.Collapsed;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            SingleUserGroup.Visibility = Visibility.Visible;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Visible;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Collapsed;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Employee details uses no filters at all; only print preview stays visible.
        /// </summary>
        private void LoadUserDetailsReportUIComponent()
        {
            SingleUserGroup.Visibility = Visibility.Collapsed;
            RangeGroup.Visibility = Visibility.Collapsed;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            ShiftGroup.Visibility = Visibility.Collapsed;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        private void LoadLogDetailsWithAddressReportUIComponent()
        {
            SingleUserGroup.Visibility = Visibility.Visible;
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Working details is the only type that shows the group-by selector, together with the
        /// calculate-by options.
        /// </summary>
        private void LoadWorkingDetailsReportUIComponent()
        {
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Visible;
            SingleUserGroup.Visibility = Visibility.Visible;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Visible;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Productivity is the only type that shows the late-in/early-out group.
        /// </summary>
        private void LoadProductivityDetailsReportUIComponent()
        {
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Visible;
            SingleUserGroup.Visibility = Visibility.Visible;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Visible;
        }

        private void LoadAbsenteeDetailsReportUIComponents()
        {
            SingleUserGroup.Visibility = Visibility.Visible;
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            ShiftGroup.Visibility = Visibility.Visible;
            GroupByGroup.Visibility = Visibility.Collapsed;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike the other loaders, this one and the late check-in loader leave `GroupByGroup` as
        /// it was.
        /// </summary>
        private void LoadLateCheckoutReportUIComponents()
        {
            SingleUserGroup.Visibility = Visibility.Visible;
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            ShiftGroup.Visibility = Visibility.Visible;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        private void LoadLateCheckinReportUIComponents()
        {
            SingleUserGroup.Visibility = Visibility.Visible;
            RangeGroup.Visibility = Visibility.Visible;
            CalculateByGroup.Visibility = Visibility.Collapsed;
            ShiftGroup.Visibility = Visibility.Visible;
            MonthGroup.Visibility = Visibility.Collapsed;
            SummaryRangeGroup.Visibility = Visibility.Collapsed;
            ButtonPrintPreview.Visibility = Visibility.Visible;
            LateInEarlyOutGroup.Visibility = Visibility.Collapsed;
        }

        #region Progress

        private void StartProgress()
        {
            progressbar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// `Hidden` keeps the progress bar's layout space, so the panel does not shift when it
        /// hides.
        /// </summary>
        private void StopProgress()
        {
            progressbar.Visibility = Visibility.Hidden;
        }

        #endregion

        private void RangeRadioButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs for every report type change, even while `filtersLoading` is set. `UpdateUI` goes
        /// first so the visible filters match the new type before `ShowReport` runs.
        /// </summary>
        private void ReportTemplatesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (reportTemplatesComboBox.SelectedItem != null) {
                UpdateUI();

                ShowReport();
            }
        }

        private void CboUserGroupOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // `filtersLoading` keeps selection changes raised while the filter lists are being
            // filled from starting a report for each change.
            if (!filtersLoading) {
                ShowReport();
            }
        }

        private void EmployeeNameComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!filtersLoading) {
                ShowReport();
            }
        }

        private void CmbLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!filtersLoading) {
                ShowReport();
            }
        }

        private void CboShift_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!filtersLoading) {
                ShowReport();
            }
        }

        /// <summary>
        /// Reruns the report when a date changes, unless the stored end date is before the stored
        /// start date.
        /// </summary>
        private async void DatePicker_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // With an inverted range, no report is run. A cleared picker is filled from the other
            // stored bound: the "to" picker gets `_firstDate` and the "from" picker gets
            // `_endDate`.
            if (_endDate < _firstDate) {
                if (ToDatePicker.SelectedDate == null) {
                    ToDatePicker.SelectedDate = _firstDate;
                }

                if (FromDatePicker.SelectedDate == null) {
                    FromDatePicker.SelectedDate = _endDate;
                }
                return;
            }

            ShowReport();
        }
    }
}
