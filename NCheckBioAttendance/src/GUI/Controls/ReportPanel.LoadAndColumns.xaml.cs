/*
 * Builds the data behind the report grid. LoadReport asks the report handler for the current
 * report's records, flattens them into a DataTable whose columns depend on the report type, and
 * passes the table to ReportLoadedCallback. When the grid then auto-generates its columns from
 * that table, ReportViewer_AutoGeneratingColumn checks the same report type and hands each column
 * to the Support* helpers. Those helpers replace TimeSpan, DateTime, double and float columns with
 * template columns that show the value as text through a converter. Both halves read
 * _reportHandeler, so its ReportType must stay the same between loading the data and generating
 * the columns. Errors in either half are logged, not rethrown.
 */
using System;
using Module.Utility.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;
using Module.Utility.Converters;
using Module.Utility.Resources;
using NCheckBioAttendance.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class ReportPanel
    {
        /// <summary>
        /// This file only sets it to false, in the finally block of LoadReport, so it is cleared
        /// after every load attempt whether or not a table was delivered.
        /// </summary>
        bool _isLoadingReport;
        /// <summary>
        /// Supplies both the records and the ReportType. LoadReport casts the GetReportData result
        /// to the list type that matches ReportType, and the column handler reads ReportType again
        /// to choose formatting.
        /// </summary>
        ReportHandler _reportHandeler;

        /// <summary>
        /// Turns the handler's records into a DataTable in one pass. Columns are added only while
        /// the first record or user group is handled, and every later row is expected to fit that
        /// schema by position. Any exception is logged, and ReportLoadedCallback is then not
        /// reached; causes include a cast that does not match, a duplicate column name, or a row
        /// with more values than columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadReport()
        {
            // True only until the first DataTable row is written; it gates every Columns.Add so
            // that the schema comes from the first record or user group alone.
            bool bRoutine = true;
            // Starts with no columns; which columns it gets, and in what order, depends entirely
            // on the branch chosen below.
            DataTable datatable = new DataTable();
            // Reused buffer for one row's values, in the same order as the columns were added; it
            // is emptied after each row is written to the table.
            List<object> row = new List<object>();
            try
            {
                // The concrete list type of this object depends on ReportType. Each branch casts
                // it, and a mismatch throws InvalidCastException into the catch below.
                var result = _reportHandeler.GetReportData();

                // Pivot layout: one row per user, then one TimeSpan column for each dated entry,
                // split into work and overtime entries.
                if (_reportHandeler.ReportType == ReportType.MonthlySummary)
                {
                    // Per-date columns come only from the first user's entries. For example, if
                    // the first user has work and Ot entries for dates A and B, the columns are
                    // Name, EmployeeCode, then four TimeSpan columns with headers such as A(work
                    // label). A later user with more entries makes Rows.Add throw, and one with
                    // fewer leaves the trailing cells empty.
                    foreach (var items in ((List<ReportMonthlySummary>)result).GroupBy(c => c.UserId))
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));
                        // Name and EmployeeCode come from the user's first entry; GroupBy never
                        // yields an empty group, so First cannot fail here.
                        row.Add(items.First().Name);
                        row.Add(items.First().EmployeeCode);
                        // Dates are sorted ascending, so each user's values line up with the first
                        // user's columns only when every user has the same dates and the same
                        // number of entries per date.
                        foreach (var grp in items.GroupBy(d => d.Date).OrderBy(grp => grp.Key))
                        {
                            foreach (ReportMonthlySummary data in grp)
                            {
                                if (bRoutine)
                                {
                                    // The header is the display date followed by the localized
                                    // Work or Ot label in parentheses. Two entries with the same
                                    // display date and the same flag would give the same header,
                                    // and Columns.Add would then throw DuplicateNameException.
                                    if (data.IsWorkDetails)
                                        datatable.Columns.Add(
                                            string.Format("{0}({1})", data.DispalyDate, Module.Utility.Resources.Resources.Work),
                                        typeof(TimeSpan));
                                    else
                                        datatable.Columns.Add(
                                           string.Format("{0}({1})", data.DispalyDate, Module.Utility.Resources.Resources.Ot),
                                        typeof(TimeSpan));
                                }
                                // Runs for every entry, including those of the first user, so each
                                // row holds Name, EmployeeCode, then one value per entry in date
                                // order.
                                row.Add(data.Hours);
                            }
                        }
                        // ToArray copies the buffer, so clearing it next does not affect the row
                        // just added.
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        // From here on no more columns are added; each later user group only
                        // supplies values.
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.DailySummaryForRange)
                {
                    // Same pivot as the monthly summary, over ReportDailySummary records: one row
                    // per user, with headers taken from the first user's sorted dates.
                    foreach (var items in ((List<ReportDailySummary>)result).GroupBy(c => c.UserId))
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));
                        // As in the monthly branch, the user's identity columns come from the
                        // first entry of the group.
                        row.Add(items.First().Name);
                        row.Add(items.First().EmployeeCode);
                        foreach (var grp in items.GroupBy(d => d.Date).OrderBy(grp => grp.Key))
                        {
                            foreach (var data in grp)
                            {
                                if (bRoutine)
                                {
                                    if (data.IsWorkDetails)
                                        datatable.Columns.Add(
                                            string.Format("{0}({1})", data.DispalyDate, Module.Utility.Resources.Resources.Work),
                                        typeof(TimeSpan));
                                    else
                                        datatable.Columns.Add(
                                           string.Format("{0}({1})", data.DispalyDate, Module.Utility.Resources.Resources.Ot),
                                        typeof(TimeSpan));
                                }

                                row.Add(data.Hours);
                            }
                        }
                        // The first user's value count also sets the column count; later users
                        // must match it or Rows.Add fails.
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.EmployeeDetail)
                {
                    // Flat layout: one row per record and five columns. The row.Add calls below
                    // must follow the same order as the Columns.Add calls, because values are
                    // matched to columns by position.
                    foreach (ReportUserDetail data in (List<ReportUserDetail>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Status"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Email"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("CreatedDate"), typeof(DateTime));

                        row.Add(data.Name);
                        row.Add(data.EmployeeCode);
                        row.Add(data.Status);
                        row.Add(data.Email);
                        row.Add(data.CreatedDate);
                        // Status and Email are string columns and CreatedDate is DateTime; the
                        // column handler has no branch for this report, so the grid keeps its
                        // default columns.
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.LogDetailsWithLocation)
                {
                    // One row per log entry, with ten columns. The Columns.Add list and the
                    // row.Add list must stay in step, since a value lands in whichever column has
                    // its index.
                    foreach (ReportLogDetailWithLocation data in (List<ReportLogDetailWithLocation>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("InOutDirection"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("TimeStamp"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift Start"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Lat"), typeof(double));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Lon"), typeof(double));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Address"), typeof(string));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Description"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Device"), typeof(string));

                        row.Add(data.Name);
                        row.Add(data.EmployeeCode);
                        row.Add(data.InOutDirection);
                        row.Add(data.TimeStamp);
                        // Formatted with the "c" constant format specifier, so the string-typed
                        // Shift Start column receives text such as 08:30:00 instead of a raw
                        // value.
                        row.Add(data.TaskStartTime.ToString("c"));
                        // Lat and Lon fill the two double columns; this report has no
                        // column-handler branch, so they display with the grid's default
                        // formatting.
                        row.Add(data.Lat);
                        row.Add(data.Lon);
                        row.Add(data.Address);
                        row.Add(data.Description);
                        row.Add(data.DeviceDescription);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.EmployeeWorkingDetails)
                {
                    // One row per working-detail record. The two double columns hold decimal
                    // hours, which SupportDecimalWorkedHourColumn later renders, and the TimeSpan
                    // columns go to SupportTimespanColumn.
                    foreach (ReportWorkingDetail data in (List<ReportWorkingDetail>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("StartDate"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EndDate"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHours"), typeof(TimeSpan));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHoursDecimal"), typeof(double));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHoursOverTime"), typeof(TimeSpan));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHoursOverTimeDecimal"), typeof(double));

                        // Eight values in the same order as the eight columns above: text, two
                        // dates, then pairs of TimeSpan and decimal-hour values.
                        row.Add(data.Name);
                        row.Add(data.EmployeeCode);
                        row.Add(data.StartDate);
                        row.Add(data.EndDate);
                        row.Add(data.WorkedHours);
                        row.Add(data.WorkedHoursDecimal);
                        row.Add(data.WorkedHoursOverTime);
                        row.Add(data.WorkedHoursOverTimeDecimal);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.AbsenteeDetails)
                {
                    // One row per absence. The column handler has no branch for this report, so
                    // its Date column is shown as the grid generates it.
                    foreach (ReportAbsenteeView data in (List<ReportAbsenteeView>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("LoginName"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Date"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift"), typeof(string));

                        // The Name column is filled from FullName, and LoginName sits between Name
                        // and EmployeeCode.
                        row.Add(data.FullName);
                        row.Add(data.LoginName);
                        row.Add(data.EmployeeCode);
                        row.Add(data.AbsentDate);
                        row.Add(data.ShiftName);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.LateCheckout)
                {
                    // One row per late checkout: three DateTime columns, one TimeSpan column for
                    // the late duration, and two text columns.
                    foreach (ReportLateCheckoutView data in (List<ReportLateCheckoutView>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Date"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift End"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("CheckoutTime"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("LateHours"), typeof(TimeSpan));

                        // Values follow the column order: name, code, date, shift name, shift end,
                        // checkout time, then late hours.
                        row.Add(data.FullName);
                        row.Add(data.EmployeeCode);
                        row.Add(data.InstanceDate);
                        row.Add(data.ShiftName);
                        row.Add(data.ShiftEndTime);
                        row.Add(data.CheckOutTime);
                        row.Add(data.LateHours);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.LateCheckin)
                {
                    // Same shape as the late-checkout branch but with check-in fields; the column
                    // handler sends every DateTime column of this report to SupportCheckInColumn.
                    foreach (ReportLateCheckinView data in (List<ReportLateCheckinView>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Date"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Shift Start"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("CheckinTime"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("LateHours"), typeof(TimeSpan));

                        // InstanceDate, ShiftStartTime and CheckInTime fill the three DateTime
                        // columns in order, and LateHours fills the TimeSpan column.
                        row.Add(data.FullName);
                        row.Add(data.EmployeeCode);
                        row.Add(data.InstanceDate);
                        row.Add(data.ShiftName);
                        row.Add(data.ShiftStartTime);
                        row.Add(data.CheckInTime);
                        row.Add(data.LateHours);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.ProductivityDetails)
                {
                    // Fourteen columns per productivity record. Efficiency is the only float
                    // column, which is how SupportEfficiencyColumn finds it.
                    foreach (ReportProductivityDetail data in (List<ReportProductivityDetail>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("StartDate"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EndDate"), typeof(DateTime));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("BreakHours"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHours"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("LateArrival"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("LateDepature"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EarlyArrival"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EarlyDepature"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHoursOverTime"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Productive"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Unproductive"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Efficiency"), typeof(float));

                        // Each of the nine TimeSpan values is formatted by SupportTimespanColumn,
                        // and the two dates by SupportShortDateTime.
                        row.Add(data.Name);
                        row.Add(data.EmployeeCode);
                        row.Add(data.StartDate);
                        row.Add(data.EndDate);
                        row.Add(data.BreakHours);
                        row.Add(data.WorkedHours);
                        row.Add(data.LateArrivalHours);
                        row.Add(data.LateDepatureHours);
                        row.Add(data.EarlyArrivalHours);
                        row.Add(data.EarlyDepatureHours);
                        row.Add(data.WorkedHoursOverTime);
                        row.Add(data.ProductiveHours);
                        row.Add(data.UnproductiveHours);
                        row.Add(data.Efficiency);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }
                else if (_reportHandeler.ReportType == ReportType.UserWorkSheet)
                {
                    // Check-in and check-out times are TimeSpan columns while the dates are
                    // DateTime, so the column handler formats them with different converters.
                    foreach (ReportUserWorkSheetDetail data in (List<ReportUserWorkSheetDetail>)result)
                    {
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("Name"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EmployeeCode"), typeof(string));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("StartDate"), typeof(DateTime));

                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("CheckinTime"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("EndDate"), typeof(DateTime));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("CheckoutTime"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHours"), typeof(TimeSpan));
                        if (bRoutine)
                            datatable.Columns.Add(GetColumnName("WorkedHoursOverTime"), typeof(TimeSpan));

                        // The order alternates date, time, date, time, which matches the column
                        // order above.
                        row.Add(data.Name);
                        row.Add(data.EmployeeCode);
                        row.Add(data.StartDate);
                        row.Add(data.CheckInTime);
                        row.Add(data.EndDate);
                        row.Add(data.CheckOutTime);
                        row.Add(data.WorkedHours);
                        row.Add(data.WorkedHoursOverTime);
                        datatable.Rows.Add(row.ToArray());
                        row.Clear();
                        bRoutine = false;
                    }
                }

                foreach (object data in row)
                {
                    datatable.Rows.Add(data);
                }
                // Also reached when the result list is empty; the callback then receives a table
                // with no columns and no rows.
                ReportLoadedCallback(datatable);
            }
            catch (Exception ex)
            {
                // Any failure in the branches above ends here, so the caller gets neither a table
                // nor an exception for that load.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                // Runs on success and on failure, so an exception cannot leave the panel marked as
                // still loading.
                _isLoadingReport = false;
            }
        }
        /// <summary>
        /// Runs once for each generated column and picks converters by the same ReportType that
        /// LoadReport used. Several helpers may run for one column. Each tests e.PropertyType,
        /// which stays the type of the generated column, and within a branch the helpers defined
        /// here test different types, so at most one of them replaces a given column. Reports
        /// without a branch keep the grid's default columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReportViewer_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Apart from two string columns, the pivot tables hold only TimeSpan date columns, so
            // the TimeSpan helper covers them.
            if (_reportHandeler.ReportType == ReportType.MonthlySummary)
            {
                SupportTimespanColumn(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.DailySummaryForRange)
            {
                SupportTimespanColumn(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.EmployeeWorkingDetails)
            {
                // Dates get the short format, TimeSpans the time-range converter, and the two
                // double columns the decimal-hours converter.
                SupportTimespanColumn(sender, e);
                SupportShortDateTime(sender, e);
                SupportDecimalWorkedHourColumn(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.LateCheckout)
            {
                // The late duration is the only TimeSpan column of this report.
                SupportTimespanColumn(sender, e);
                SupportCheckOutColumn(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.LateCheckin)
            {
                // TimeSpan late hours go to the range converter; the three DateTime columns go to
                // SupportCheckInColumn.
                SupportTimespanColumn(sender, e);
                SupportCheckInColumn(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.ProductivityDetails)
            {
                // SupportShortDateTime affects only the StartDate and EndDate columns, the only
                // DateTime columns in this report.
                SupportTimespanColumn(sender, e);
                SupportEfficiencyColumn(sender, e);
                SupportShortDateTime(sender, e);
            }
            else if (_reportHandeler.ReportType == ReportType.UserWorkSheet)
            {
                // This table has no double column, so the decimal-hours helper finds nothing to
                // replace here.
                SupportTimespanColumn(sender, e);
                SupportShortDateTime(sender, e);
                SupportDecimalWorkedHourColumn(sender, e);
            }
        }

        /// <summary>
        /// Replaces a double column with a right-aligned Label whose content passes through
        /// DecimalHoursToStringConverter, and leaves other columns as they are. Header and
        /// SortMemberPath are copied from the generated column, so the title stays the same and
        /// sorting still uses the stored number, not the formatted text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SupportDecimalWorkedHourColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyType == typeof(double))
                {
                    DataGridTemplateColumn col = new DataGridTemplateColumn();
                    col.Header = e.Column.Header;
                    col.SortMemberPath = e.Column.SortMemberPath;
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
                    // Bound by column name as a plain path on the row.
                    Binding binding = new Binding(e.PropertyName);
                    binding.Converter = new DecimalHoursToStringConverter();
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;
                    factory.SetValue(ContentProperty, binding);
                    factory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    DataTemplate cellTemplate = new DataTemplate();
                    // The factory becomes the template's visual tree, so the grid builds a new
                    // Label for each cell.
                    cellTemplate.VisualTree = factory;
                    col.CellTemplate = cellTemplate;
                    // Assigning e.Column makes the grid use this template column instead of the
                    // one it generated.
                    e.Column = col;

                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and leaves the generated column in place.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Same template pattern for TimeSpan columns, using TimespanToToTimeRangeConverter. It
        /// serves the per-date columns of the pivot reports and every hours column of the other
        /// reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SupportTimespanColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyType == typeof(TimeSpan))
                {
                    DataGridTemplateColumn col = new DataGridTemplateColumn();
                    col.Header = e.Column.Header;
                    col.SortMemberPath = e.Column.SortMemberPath;
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
                    // The indexer form reads the cell from the row by column name, so pivot
                    // headers such as date(work label), which contain parentheses, are used as a
                    // plain key and not parsed as path syntax.
                    Binding binding = new Binding("[" + e.PropertyName + "]");
                    binding.Converter = new TimespanToToTimeRangeConverter();
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;
                    factory.SetValue(ContentProperty, binding);
                    factory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    DataTemplate cellTemplate = new DataTemplate();
                    cellTemplate.VisualTree = factory;
                    col.CellTemplate = cellTemplate;
                    e.Column = col;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Renders DateTime columns through DateTimeToShortStringConverter at a fixed width of 100,
        /// with no alignment set, unlike the right-aligned numeric helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SupportShortDateTime(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyType == typeof(DateTime))
                {
                    DataGridTemplateColumn col = new DataGridTemplateColumn();
                    col.Header = e.Column.Header;
                    col.SortMemberPath = e.Column.SortMemberPath;
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
                    Binding binding = new Binding(e.PropertyName);
                    binding.Converter = new DateTimeToShortStringConverter();
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;
                    factory.SetValue(ContentProperty, binding);
                    DataTemplate cellTemplate = new DataTemplate();
                    cellTemplate.VisualTree = factory;
                    col.CellTemplate = cellTemplate;
                    // The fixed width applies to every DateTime column this helper replaces, in
                    // each report that calls it.
                    col.Width = 100;
                    e.Column = col;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Matches only float columns, which in the tables built here means Efficiency, and shows
        /// them right-aligned through EfficiencyToStringConverter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SupportEfficiencyColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyType == typeof(float))
                {
                    DataGridTemplateColumn col = new DataGridTemplateColumn();
                    col.Header = e.Column.Header;
                    col.SortMemberPath = e.Column.SortMemberPath;
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
                    Binding binding = new Binding(e.PropertyName);
                    binding.Converter = new EfficiencyToStringConverter();
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;
                    factory.SetValue(ContentProperty, binding);
                    factory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    DataTemplate cellTemplate = new DataTemplate();
                    cellTemplate.VisualTree = factory;
                    col.CellTemplate = cellTemplate;
                    e.Column = col;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Used only for the late check-in report. It matches every DateTime column there, so the
        /// date, shift start and check-in time all go through CheckInTimeToStringConverter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SupportCheckInColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyType == typeof(DateTime))
                {
                    DataGridTemplateColumn col = new DataGridTemplateColumn();
                    col.Header = e.Column.Header;
                    col.SortMemberPath = e.Column.SortMemberPath;
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
                    Binding binding = new Binding(e.PropertyName);
                    binding.Converter = new CheckInTimeToStringConverter();
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding.Mode = BindingMode.TwoWay;
                    factory.SetValue(ContentProperty, binding);
                    DataTemplate cellTemplate = new DataTemplate();
                    cellTemplate.VisualTree = factory;
                    col.CellTemplate = cellTemplate;
                    // Without this assignment the template column would be discarded and the
                    // generated DateTime column kept.
                    e.Column = col;

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the column keeps its generated form.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
