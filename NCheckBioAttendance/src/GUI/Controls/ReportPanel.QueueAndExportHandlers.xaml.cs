/*
 * Event handlers for the report panel. The date and month handlers check the chosen period against
 * today's date, revert an invalid pick, and otherwise redraw the report through ShowReport. The
 * queue button opens a schedule dialog filled from GetSchedule, and the dialog's CloseDialog event
 * hides it again. The export handlers start BackgroundWorker jobs for Excel, PDF or QuickBooks
 * output. They share _reportHandeler, whose report type and first/end dates are set by DateChanged
 * and read to build every export file name with _reportDateFormat.
 */
namespace NCheckBioAttendance.GUI.Controls
{
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheckBioAttendance.GUI.Forms;
    using NCheckBioAttendance.Properties;
    using NCheckBioAttendance.Util;
    using PdfSharpCore.Drawing;
    using PdfSharpCore.Pdf;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;

    /// <summary>
    /// Interaction logic for ReportPanel.xaml
    /// </summary>
    public partial class ReportPanel
    {
        #region Event Handlers

        /// <summary>
        /// CboYear items hold the year in Value and CboMonth items hold the month number in Key. If
        /// the current year is selected together with a later month, for example month 5 while
        /// today is in month 3, the message is awaited first and then the previous month is
        /// restored. ShowReport runs in both cases, after the dialog is dismissed.
        /// </summary>
        private async void UserComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((KeyValuePair<int, int>) CboYear.SelectedItem).Value == DateTime.Today.Year
                && ((KeyValuePair<int, string>) CboMonth.SelectedItem).Key > DateTime.Today.Month)
            {
                var setting = new MetroDialogSettings
                {
                    AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                    MaximumBodyHeight = 60
                };

                await this.TryFindParent<MetroWindow>()
                    .ShowMessageAsync(
                        Module.Utility.Resources.Resources.NCheckBioAttendance,
                        Module.Utility.Resources.Resources.PleaseSelectPastDate,
                        MessageDialogStyle.Affirmative,
                        setting);

                CboMonth.SelectedItem = e.RemovedItems[0];
            }

            ShowReport();
        }

        /// <summary>
        /// Validation runs in a fixed order: a future date first, then a reversed range, and only a
        /// valid pair is copied into _reportHandeler. If either picker has no date, the first test
        /// is false and the .Value access in the second test throws. The empty catch then ends the
        /// handler without a refresh.
        /// </summary>
        private async void DateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var setting = new MetroDialogSettings
                {
                    AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                    MaximumBodyHeight = 60
                };

                if (ToDatePicker.SelectedDate != null && FromDatePicker.SelectedDate != null
                    && (FromDatePicker.SelectedDate.Value > DateTime.Today || ToDatePicker.SelectedDate.Value > DateTime.Today))
                {
                    await this.TryFindParent<MetroWindow>()
                        .ShowMessageAsync(
                            Module.Utility.Resources.Resources.NCheckBioAttendance,
                            Module.Utility.Resources.Resources.PleaseSelectPastDate,
                            MessageDialogStyle.Affirmative, setting);


                    ((DatePicker) sender).SelectedDate = (DateTime) e.RemovedItems[0];
                }
                else if (FromDatePicker.SelectedDate.Value > ToDatePicker.SelectedDate.Value)
                {
                    await this.TryFindParent<MetroWindow>().ShowMessageAsync(
                        Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.PleaseSelectPastDate,
                        MessageDialogStyle.Affirmative, setting);

                    ((DatePicker) sender).SelectedDate = (DateTime) e.RemovedItems[0];
                }
                else
                {
                    _reportHandeler.FirstDate = FromDatePicker.SelectedDate.Value;
                    _reportHandeler.EndDate = ToDatePicker.SelectedDate.Value;
                    var key = (KeyValuePair<int, string>) reportTemplatesComboBox.SelectedItem;

                    ShowReport();
                }
            }
            catch (Exception)
            {
            }
        }

        private void AddToQueue(object sender, RoutedEventArgs e)
        {
            QueueDialog();
        }

        /// <summary>
        /// The form's NewSchedule is filled from GetSchedule before display. Awaiting
        /// WaitUntilUnloadedAsync keeps this method pending until the dialog has been hidden.
        /// Failures are logged under the ControlPanel module, not shown to the user.
        /// </summary>
        private async void QueueDialog()
        {
            try
            {
                var mNewDialog = new ReportSheduleForm
                {
                    NewSchedule = GetSchedule()
                };
                // Without this subscription the form could raise CloseDialog, but nothing would
                // hide it from the parent MetroWindow.
                mNewDialog.CloseDialog += CloseDeviceFormDialog;
                var dialog = mNewDialog;

                await this.TryFindParent<MetroWindow>().ShowMetroDialogAsync(dialog);
                await dialog.WaitUntilUnloadedAsync();
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async void CloseDeviceFormDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender must be the dialog itself. Any other sender makes the cast throw,
                // which is logged below.
                await this.TryFindParent<MetroWindow>().HideMetroDialogAsync((BaseMetroDialog) sender);
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }


        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            try
            {
                // The template and file name are read here on the UI thread, because the DoWork
                // lambda runs on a thread-pool thread.
                var selectedItem = (KeyValuePair<int, string>) reportTemplatesComboBox.SelectedItem;
                // For report type "Late" the name becomes "Late Report (first - end)", with both
                // dates formatted by _reportDateFormat.
                var fileName = $"{_reportHandeler.ReportType} Report ({_reportHandeler.FirstDate.ToString(_reportDateFormat)} - {_reportHandeler.EndDate.ToString(_reportDateFormat)})";
                var worker = new BackgroundWorker();
                // fileName and selectedItem are locals captured now. _currentDataTable is a field,
                // so it is read only when the worker runs.
                worker.DoWork += (obj, ex) => WorkerDoWork(ExcelExporter.ExportFormat.ExcelFormat, fileName,
                    _currentDataTable, selectedItem);

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }

        private void ExportToPdf(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = (KeyValuePair<int, string>) reportTemplatesComboBox.SelectedItem;
                var fileName = $"{_reportHandeler.ReportType} Report ({_reportHandeler.FirstDate.ToString(_reportDateFormat)} - {_reportHandeler.EndDate.ToString(_reportDateFormat)})";

                // Report types not listed in a case start no worker, so the click produces no
                // file.
                switch (_reportHandeler.ReportType)
                {
                    case "Summary":
                    case "Absentee":
                    case "Late":
                        // These three types go through the shared WorkerDoWork path with PdfFormat
                        // and a null table. This differs from Excel export, which passes
                        // _currentDataTable.
                        var worker = new BackgroundWorker();
                        worker.DoWork +=
                            (obj, ex) =>
                                WorkerDoWork(
                                    ExcelExporter.ExportFormat.PdfFormat,
                                    fileName,
                                    null,
                                    selectedItem);
                        worker.RunWorkerAsync();
                        break;
                    // The worksheet report builds its own header and column layout and calls
                    // ExportPdf directly.
                    case "User Work Sheet Details":
                        // Period plus the name of the user chosen in userWorksheetComboBox. The
                        // combo's selected item must be a ComboBoxItemListWrapper of
                        // UserWorkSheetDetailsViewDataWrapper, or the cast throws into the catch.
                        var subHeaderTxt =
                            $"Period: {_reportHandeler.FirstDate.ToString(_reportDateFormat)} to  {_reportHandeler.EndDate.ToString(_reportDateFormat)} \t Name : {((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem).ListObject.Name}";

                        var reportHeaderRows = new List<string>();

                        reportHeaderRows.Add(
                            $"Period: {_reportHandeler.FirstDate.ToString(_reportDateFormat)} to  {_reportHandeler.EndDate.ToString(_reportDateFormat)}");
                        reportHeaderRows.Add(
                            $"\t\t\t\t\t\t\t\t Employee Name {((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem).ListObject.Name}");

                        // A zero EmployeeId is taken as absent, so the employee number row is left
                        // out.
                        if (
                            ((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem).ListObject
                            .EmployeeId != 0)
                        {
                            reportHeaderRows.Add("Employee No : " +
                                                 ((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem)
                                                 .ListObject.EmployeeId);
                        }

                        // EnrollNumber is printed under the "Fixed In/Fixed Out Group" label, and
                        // only when it is non-zero.
                        if (
                            ((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem).ListObject
                            .EnrollNumber != 0)
                        {
                            reportHeaderRows.Add(
                                $"Fixed In/Fixed Out Group : {((ComboBoxItemListWrapper<UserWorkSheetDetailsViewDataWrapper>) userWorksheetComboBox.SelectedItem).ListObject.EnrollNumber}");
                        }

                        // Every column gets the same width, 2.5. The 21 entries match the 21
                        // headers by index, so adding or removing a header needs a matching width
                        // entry.
                        const double x = 2.5;

                        var colWidths = new List<double>
                        {
                            x,x,x,x,x,// 5
                            x,x,x,x,x,// 10
                            x,x,x,x,x,// 15
                            x,x,x,x,x,//20
                            x//21
                        };

                        var colHeaders = new List<string>
                        {
                            "Date",
                            "Time In",
                            "Time Out",
                            "Normal",
                            "OR",
                            "Before",
                            "Break",
                            "After",
                            "Total Hours",
                            "Remarks",
                            "Late",
                            "Break",
                            "Early",
                            "OT50",
                            "OT100",
                            "OT150",
                            "Site OTHR",
                            "Site EDOT",
                            "Site OT150%",
                            "Site OT200",
                            "Shift"
                        };

                        // The items and their default view are captured on the UI thread and
                        // handed to the worker. The view reflects the grid's current sorting and
                        // filtering.
                        var viewerItemsCollection = reportViewer.Items;
                        var soruce = CollectionViewSource.GetDefaultView(reportViewer.ItemsSource);

                        var worker2 = new BackgroundWorker();
                        worker2.DoWork +=
                            (obj, ex) =>
                                ExportPdf(fileName,
                                    subHeaderTxt,
                                    reportHeaderRows,
                                    colWidths,
                                    colHeaders,
                                    viewerItemsCollection,
                                    soruce,
                                    selectedItem.Key);
                        // The template Key is passed on to ExportPdf, not the whole pair.
                        worker2.RunWorkerAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }


        private void ExportToQuickBooks(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same naming pattern as the other exports. The QuickBooks job receives only this
                // name.
                var fileName =
                    $"{_reportHandeler.ReportType} Report ({_reportHandeler.FirstDate.ToString(_reportDateFormat)} - {_reportHandeler.EndDate.ToString(_reportDateFormat)})";
                var worker = new BackgroundWorker();
                worker.DoWork += (obj, ex) => WorkerDoWorkQuickBooks(fileName);

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
    }
}
