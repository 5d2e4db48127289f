/*
 * Handles the report panel's filter and toolbar events, re-running ShowReport when a period radio
 * button, Refresh or Search is used, and writing the displayed report to Excel, CSV, PDF or a
 * QuickBooks IIF file. Each export asks for a path with GetExportFileName, which also shows the
 * "exporting" message, then does the writing on a BackgroundWorker. WorkerRunWorkerCompleted hides
 * that message on the UI thread once the worker ends. The writers read shared panel state:
 * _reportHandeler decides the report type and formatting, ReportViewer supplies columns, rows and
 * grouping, and _currentDataTable supplies the Excel column layout. PDF export builds a
 * MigraDocCore document, with one section per employee for the user work sheet report, and renders
 * it with PdfSharpCore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using Microsoft.Win32;
using Module.Utility.Converters;
using Module.Utility.Resources;
using Module.Utility.Util;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using NCheck.Core.Model;
using NCheckBioAttendance.Util;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic for ReportPanel.xaml
    /// </summary>
    public partial class ReportPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Function call when the op daily radio button checked action triggered and refresh the report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DailyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Any exception, including one from ShowReport, is swallowed here, so a failed refresh
            // leaves the grid as it was.
            try
            {
                
                // The selected template is unboxed before the refresh. With nothing selected,
                // unboxing null to a KeyValuePair throws, so ShowReport is skipped and the catch
                // hides the error.
                var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                ShowReport();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Function call when the op weekly radio button checked action triggered and refresh the report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void WeeklyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Works like the daily handler: a null selection throws on this cast and stops the
                // refresh.
                var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                ShowReport();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Function call when the op monthly radio button checked action triggered and refresh the report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void MonthlyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // As with the other period handlers, the cast acts as the guard: no selected
                // template means no ShowReport call.
                var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                ShowReport();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Function call when the op custom radio button checked action triggered and refresh the report
        /// </summary>        
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CustomRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // This handler has no try/catch, so a failure in ShowReport propagates from the
            // Checked event. With no template selected it returns before the cast.
            if (this.reportTemplatesComboBox.SelectedItem == null) return;
            var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
            ShowReport();

        }

        /// <summary>
        /// Function call when the refresh button trigger and refresh the report with the selected filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowReport rebuilds the report from the current filter controls. Errors are
                // swallowed, so a failed refresh shows nothing to the user.
                ShowReport();
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Function call when the search button trigger and refresh the report with the selected filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Search and Refresh both rebuild the report through ShowReport. The filter values
                // it reads come from the panel's controls, not from this handler.
                ShowReport();
            }
            catch (Exception ex)
            {
                }
        }

        /// <summary>
        /// To export report data to excel format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportExportExcel_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                // Captured here on the UI thread so the worker gets the template as it was at
                // click time. A missing selection throws, and the catch ends the export before any
                // dialog opens.
                var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                // An empty result means the dialog was cancelled or failed, and nothing is
                // exported.
                var fileName = GetExportFileName("Excel files (*.xls)|*.xls");

                if (!String.IsNullOrEmpty(fileName))
                {
                    // FileMode.Create creates the chosen file, or truncates an existing one, on
                    // the UI thread. The stream is closed once the worker has been started.
                    FileStream stream = new FileStream(fileName, FileMode.Create);
                    BackgroundWorker worker = new BackgroundWorker();
                    // The delegate reads _currentDataTable when the worker runs, not when the
                    // button is clicked. ExportDataExcel uses that table for the header row and
                    // the grid size.
                    worker.DoWork += delegate { WorkerDoWork(ExcelExporter.ExportFormat.ExcelFormat, fileName, _currentDataTable, selectedItem); };
                    // The completion handler hides the message that GetExportFileName made
                    // visible.
                    worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
                    worker.RunWorkerAsync();
                    stream.Close();
                }

            }
            catch (Exception ex)
            {
                }
        }

        /// <summary>
        /// To export report data to pdf format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportExportPdf_Click(object sender, RoutedEventArgs e)
        {
                // This handler has no try/catch. If the dialog is cancelled the name is empty, and
                // the worker still runs, but ExportPdf returns without writing anything.
                var fileName = GetExportFileName("PDF files (*.pdf)|*.pdf");
                var keyValue = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                string subHeaderTxt = keyValue.Value;
                string reportParams = GetGroupBy();
                // Builds the text lines for the PDF header from the report type and the current
                // grouping choice.
                List<string> reportHeaderRows = GetReportParameters(_reportHandeler.ReportType, reportParams);// To be added header data from UI
                List<double> colWidths = new List<double>();
                List<string> colHeaders = new List<string>();
            if (_reportHandeler.ReportType == ReportType.LogDetailsWithLocation)
            {
                // The log view leaves out its first two grid columns (hidden in the grid). Widths and headers both
                // start at index 2 so the two lists stay the same length.
                for (int iIndex = 2; iIndex < ReportViewer.Columns.Count; iIndex++)
                {
                    colWidths.Add(ReportViewer.Columns[iIndex].ActualWidth);
                }
                for (int iIndex = 2; iIndex < ReportViewer.Columns.Count; iIndex++)
                {
                    colHeaders.Add(ReportViewer.Columns[iIndex].Header.ToString());
                }
            }
           else {
                // For every other report type all grid columns are exported, so the widths and
                // headers line up one to one.
                foreach (var col in ReportViewer.Columns) 
                {
                    colWidths.Add(col.ActualWidth);
                }
                for (int iIndex = 0; iIndex < ReportViewer.Columns.Count; iIndex++       )
                {
                    colHeaders.Add(ReportViewer.Columns[iIndex].Header.ToString());
                }
            }

                // The item collection and its default view are collected here and passed to the
                // worker. CreatePage and the work sheet path read rows and groups from them.
                var viewerItemsCollection = ReportViewer.Items;
                var soruce = CollectionViewSource.GetDefaultView(ReportViewer.ItemsSource);
                // Pairs with StopProgress in WorkerRunWorkerCompleted, which runs when the worker
                // ends, even if ExportPdf failed.
                StartProgress();
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork +=
                    delegate
                    {
                        // The report type goes in as an int and is compared again to ReportType
                        // values inside ExportPdf.
                        ExportPdf(fileName, subHeaderTxt, reportHeaderRows, colWidths, colHeaders, viewerItemsCollection, soruce, (int) _reportHandeler.ReportType);
                    };
                worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
                worker.RunWorkerAsync();

        }

        /// <summary>
        /// To export report data to pdf format
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="subHeaderTxt"></param>
        /// <param name="colWidths"></param>
        /// <param name="viewerItemsCollection"></param>
        /// <param name="source"></param>
        /// <param name="reportType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportPdf(string fileName, string subHeaderTxt, List<string> reportHeaderRows, List<double> colWidths, List<string> colHeaders, ItemCollection viewerItemsCollection, ICollectionView source, int reportType)
        {
            try
            {
                // With an empty name no document is built. The worker still completes normally, so
                // the progress UI is cleared.
                if (!String.IsNullOrEmpty(fileName))
                {
                    double pageWidth = 0;
                    double pageHeight = 0;

                    Document pDoc = new Document();
                    PdfDocument doc = new PdfDocument();

                    DefineStyles(pDoc);

                    // The user work sheet report is grouped by employee. Each top-level group
                    // becomes its own section with its own header and totals, while other reports
                    // go onto one page layout through CreatePage.
                    if (reportType == (int) ReportType.UserWorkSheet)
                    {
                        foreach (var grp in source.Groups)
                        {
                            var userGrp = grp as CollectionViewGroup;
                            // The group name is cast to string and used as the employee name both
                            // in the header and in the lookup for totals.
                            var userReportHeaderRows = GetUserWorkSheetReportParameters((string) userGrp.Name);
                            CreatePageForUserWorkSheet(pDoc, subHeaderTxt, userReportHeaderRows, colWidths, colHeaders, viewerItemsCollection, userGrp, out pageWidth, out pageHeight);
                        }
                    }
                    else
                    {
                        CreatePage(pDoc, subHeaderTxt, reportHeaderRows, colWidths, colHeaders, viewerItemsCollection, source, out pageWidth, out pageHeight);
                    }

                    // Must be set before rendering, because the renderer reads the document's
                    // colour mode as it draws.
                    pDoc.UseCmykColor = true;
                    // The true argument asks the renderer for Unicode text encoding, so names
                    // outside the basic Latin range keep their glyphs.
                    PdfDocumentRenderer docRenderer = new PdfDocumentRenderer(true) {Document = pDoc};

                    docRenderer.RenderDocument();
                    // Save overwrites the file at fileName. Any failure from rendering through
                    // saving is logged by the catch below, and no file is guaranteed.
                    docRenderer.PdfDocument.Save(fileName);


                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not shown. The completion handler still clears the progress
                // UI, so the user gets no failure notice.
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("ExportPdf failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Function will provide the header report parameters to print when pdf export of user work sheet view
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetUserWorkSheetReportParameters(string name)
        {
            // Builds exactly four rows. Rows 0 and 1 go into the page header and rows 2 and 3 go
            // under the table, so CreatePageForUserWorkSheet depends on this count.
            List<string> headerRows = new List<string>()
            {
                string.Format("Employee: {0}", name),
                "Period: " + GetDateRange(false),
            };

            // If the handler is not a work sheet handler, both totals stay empty and the rows read
            // "Total Work Hours: " and "OT Hours: ".
            var userWorkSheetHeaderHandler = _reportHandeler as ReportUserWorkSheetHandler;
            string totalWorkedHours = string.Empty;
            string totalOT = string.Empty;
            if (userWorkSheetHeaderHandler != null)
            {
                // Matches the row whose Name equals the group name. Names are compared exactly, so
                // the totals are those of the first employee with that name.
                var data =
                    userWorkSheetHeaderHandler.UserWorkSheetDetailsViewDataList.Where(
                        u => u.Name == name).FirstOrDefault();
                // Hours come from TotalHours truncated to int, so durations over a day are not
                // wrapped. For example, 1 day 2 h 5 min 3 s gives 26:05:03.
                totalWorkedHours = string.Format("{0}:{1:d2}:{2:d2}", (int)data.TotalWorkedHours.TotalHours, data.TotalWorkedHours.Minutes, data.TotalWorkedHours.Seconds);
                totalOT = string.Format("{0}:{1:d2}:{2:d2}", (int)data.TotalOverTimeWorkedHours.TotalHours, data.TotalOverTimeWorkedHours.Minutes, data.TotalOverTimeWorkedHours.Seconds);
            }
            headerRows.Add("Total Work Hours: " + totalWorkedHours);
            headerRows.Add("OT Hours: " + totalOT);
           
            return headerRows;
        }

        /// <summary>
        /// Adds one section for a single employee. The page header holds a banner, the title, the
        /// report name and the employee and period lines. The table follows with a repeating
        /// heading row and one row per data item, then the two totals lines. It also sets the top
        /// margin and the document's page width from the grid column widths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreatePageForUserWorkSheet(Document doc, string subHeaderTxt, List<string> reportHeaderRows, List<double> columnWidths, List<string> columnHeaders, ItemCollection viewerItemsCollection, CollectionViewGroup grpCollection, out double pageWidth, out double pageHeight)
        {
            // A new section per call keeps each employee's header and footer separate from the
            // previous one.
            Section section = doc.AddSection();

            #region Tables and Headers

            try
            {
                // The banner is read from CustomerBanner.png in the application folder.
                var path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CustomerBanner.png");
                // MigraDocCore reads image files through an image source set once per process.
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl ??= new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
                // A missing or unreadable banner throws into the empty catch below, and the page
                // is built without an image.
                var image = section.Headers.Primary.AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(path));
                image.Height = "2cm";
                image.LockAspectRatio = true;
                image.Top = ShapePosition.Top;
                image.Left = ShapePosition.Left;
                // WrapStyle.Through lets the header paragraphs flow over the image area instead of
                // being pushed below it.
                image.WrapFormat.Style = WrapStyle.Through;
            }

            catch (Exception e) { }

            Paragraph p1 = section.Headers.Primary.AddParagraph();
            p1.AddText(Module.Utility.Resources.Resources.NCheckBioAttendance);
            p1.Format.Font.Size = 14;
            p1.Format.Font.Bold = true;
            p1.Format.Alignment = ParagraphAlignment.Center;
            p1.Format.SpaceAfter = "5mm";

            Paragraph subHeaderText = section.Headers.Primary.AddParagraph();
            subHeaderText.AddText(subHeaderTxt);
            subHeaderText.Format.Font.Size = 12;
            subHeaderText.Format.Font.Bold = true;
            subHeaderText.Format.Alignment = ParagraphAlignment.Left;
            // The 1.5 cm gap before the sub-header leaves room for the 2 cm banner above it.
            subHeaderText.Format.SpaceBefore = "1.5cm";

            // Tracks the page top margin in centimetres so the body starts below the header. It
            // starts at 3.8 and grows by 0.4 for each header line.
            float topMargin = 3.8f;
            Paragraph p0 = section.Headers.Primary.AddParagraph();
            p0.Format.Font.Size = 9;
            p0.Format.Font.Bold = false;
            p0.Format.Alignment = ParagraphAlignment.Left;
            p0.Format.SpaceAfter = "1cm";

            // ElementAt throws if fewer than two rows are supplied.
            // GetUserWorkSheetReportParameters always supplies four.
            p0.AddText(reportHeaderRows.ElementAt(0));
            p0.AddLineBreak();
            topMargin += 0.4f;
            p0.AddText(reportHeaderRows.ElementAt(1));
            p0.AddLineBreak();
            topMargin += 0.4f;

            #endregion

            #region Footers

            // The footer prints "Page n Of N" through MigraDoc page fields, which are filled in at
            // render time. The "of" word comes from resources.
            Paragraph paragraph = section.Footers.Primary.AddParagraph();

            paragraph.AddText("Page ");
            paragraph.AddPageField();
            paragraph.AddText(String.Format(" {0} ", Module.Utility.Resources.Resources.Of));
            paragraph.AddNumPagesField();
            paragraph.Format.Font.Size = 9;
            paragraph.Format.Alignment = ParagraphAlignment.Center;

            #endregion

            section.AddParagraph();

            // The table's column count comes from the grid's column widths. Header cells and data
            // items fill columns by index within that count.
            Table table = section.AddTable();
            table.Borders.Color = TableBorder;
            pageWidth = 0;
            pageHeight = 0;

            // Grid widths are WPF device-independent units of 1/96 inch. Multiplying by this gives
            // inches, so a 96-unit column becomes 1 inch.
            double val = 1.0 / 96.0;
            foreach (var c in columnWidths)
            {
                table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromInch(c * val)).Format.Alignment = ParagraphAlignment.Center;
                pageWidth += c;
            }

            // After two header lines this is 3.8 + 0.4 + 0.4 = 4.6, written as "4.6cm". The
            // invariant culture keeps a dot as the decimal separator on every locale.
            doc.LastSection.PageSetup.TopMargin = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}cm", topMargin);
            string setup = doc.LastSection.PageSetup.RightMargin.ToString();
            setup = doc.LastSection.PageSetup.LeftMargin.ToString();


            // Worked example: columns of 100, 200 and 180 units total 480, which is 5 inches.
            // Adding 1.5 below gives a 6.5 inch page.
            pageWidth = (pageWidth * val);

            pageWidth += 1.5; /*for all other cells horizontal padding*/


            // Sets the width on the document's default page setup, so every section that uses the
            // defaults gets this width, including sections added for earlier employees.
            doc.DefaultPageSetup.PageWidth = MigraDocCore.DocumentObjectModel.Unit.FromInch(pageWidth);
            pageHeight = doc.DefaultPageSetup.PageHeight.Inch;

            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table runs
            // onto.
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = TableBlue;


            // One header cell per captured column header. The count must not exceed the columns
            // added above, or the cell index is out of range.
            for (int iIndex = 0; iIndex < columnHeaders.Count; iIndex++)
            {
                row.Cells[iIndex].AddParagraph(columnHeaders[iIndex]);
                row.Cells[iIndex].Format.Font.Bold = false;
                row.Cells[iIndex].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[iIndex].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            }

            table.SetEdge(0, 0, ReportViewer.Columns.Count - 2, 1, Edge.Box, BorderStyle.Single, 0.75);

            // A work sheet group holds inner groups whose items are the data rows, so rows are
            // reached two levels down. With no group, every item of the viewer's source collection
            // is added.
            if (grpCollection != null)
            {
                foreach (var grp in grpCollection.Items)
                {
                    var childProperties = grp as CollectionViewGroup;
                    foreach (var childItem in childProperties.Items)
                    {
                        AddDataItem(table, childItem);
                    }
                }
            }
            else
            {
                var items = viewerItemsCollection.SourceCollection.GetEnumerator();
                while (items.MoveNext())
                {
                    AddDataItem(table, items.Current);
                }
            }

            // An empty paragraph puts space between the table and the totals lines.
            section.AddParagraph();

            Paragraph footerSep = section.AddParagraph();
            footerSep.Format.Font.Size = 9;
            footerSep.Format.Font.Bold = false;
            footerSep.Format.Alignment = ParagraphAlignment.Left;
            footerSep.Format.SpaceAfter = "1cm";
            // Rows 2 and 3 are the total work hours and overtime lines, printed after the table in
            // the body rather than in the page header.
            footerSep.AddText(reportHeaderRows.ElementAt(2));
            footerSep.AddLineBreak();
            topMargin += 0.4f;
            footerSep.AddText(reportHeaderRows.ElementAt(3));
            footerSep.AddLineBreak();
            topMargin += 0.4f;
        }

        /// <summary>
        /// To export report data to csv format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportExportCSV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As with Excel, a null template selection throws here and the catch logs it
                // before the dialog opens.
                var selectedItem = (KeyValuePair<int, string>) this.reportTemplatesComboBox.SelectedItem;
                var fileName = GetExportFileName("CSV files (*.csv)|*.csv");

                if (!String.IsNullOrEmpty(fileName))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    // CSV export passes no table. WorkerDoWork builds the bytes from the selected
                    // template through getByteStreamOfReport.
                    worker.DoWork += delegate { WorkerDoWork(ExcelExporter.ExportFormat.CsvFormat, fileName, null, selectedItem); };
                    worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
                    worker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("ReportExportCSV_Click failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// To export report data to qb format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportExportQB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // QuickBooks export needs no template selection. WorkerDoWorkQuickBooks takes its
                // rows from the working detail handler.
                var fileName = GetExportFileName("iif files (*.iif)|*.iif");

                if (!String.IsNullOrEmpty(fileName))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += delegate { WorkerDoWorkQuickBooks(fileName); };
                    worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
                    worker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("ReportExportCSV_Click failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        
        /// <summary>
        /// To export report data to quickbooks format
        /// </summary>
        /// <param name="fileName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WorkerDoWorkQuickBooks(string fileName)
        {
            try
            {
                
                // Only the working detail report has data to write. For any other report, or when
                // there is no data, the method returns before the file is opened, so no file is
                // created.
                var reportWorkingDetailHanlder =
                    _reportHandeler as ReportWorkingDetailHandler;
                if (reportWorkingDetailHanlder == null || reportWorkingDetailHanlder.ReportData == null)
                {
                    return;
                }
                var reportDataItems = reportWorkingDetailHanlder.ReportData;
                // The file is written as IIF text. Lines starting with "!" declare the column
                // names for the record lines of the same type that follow them.
                using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(fileName))
                {
                    string headerFormat1 = "!TIMERHDR\tVER\tREL\tCOMPANYNAME\tIMPORTEDBEFORE\tFROMTIMER\tCOMPANYCREATETIME\t\t\t";
                    outfile.WriteLine(headerFormat1);
                    string headerFormat2 = "TIMERHDR\t8\t0\tYOUR COMPANY\tN\tY\t1208544781\t\t\t";
                    outfile.WriteLine(headerFormat2);
                    string headerFormat3 = "!HDR\tPROD\tVER\tREL\tIIFVER\tDATE\tTIME\tACCNTNT\tACCNTNTSPLITTIME\t";
                    outfile.WriteLine(headerFormat3);
                    string headerFormat4 = "HDR\tNCHECK BIO ATTENDANCE\tRelease 4\t1\t6/1/2017\t1208545205\tN\t0\t";
                    outfile.WriteLine(headerFormat4);
                    string headerFormat5 = "!TIMEACT\tDATE\tJOB\tEMP\tITEM\tPITEM\tDURATION\tPROJ\tNOTE\tBILLINGSTATUS";
                    outfile.WriteLine(headerFormat5);
                    // Writes one TIMEACT line per report row, with the date as MM/dd/yy, the job
                    // "Customer", the employee name, the "Work" item and the duration. The
                    // duration is built from the Hours and Minutes parts, so 8 h 30 min gives
                    // 8:30.
                    foreach (var dataItem in reportDataItems)
                    {
                        string dataToWrite = string.Format("TIMEACT\t{0}\t{1}\t{2}\t{3}\t\t{4}\t\t\t\t0", dataItem.StartDate.ToString("MM/dd/yy"), "Customer", dataItem.Name, Module.Utility.Resources.Resources.Work, string.Format("{0}:{1}", dataItem.WorkedHours.Hours, dataItem.WorkedHours.Minutes));
                        outfile.WriteLine(dataToWrite);
                        // Flushing after each row puts every completed line on disk before the
                        // next row is formatted.
                        outfile.Flush();
                    }
                    outfile.Close();
                }


            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(("Export quickbooks thread failed"));
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        
        /// <summary>
        /// To prompt file export save dialog
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>selected file full path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetExportFileName(string filter)
        {
            try
            {
                // The dialog proposes the report's own file name, and RestoreDirectory puts the
                // process's current directory back after the dialog closes.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = filter;
                saveFileDialog.FilterIndex = 2;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.FileName = GetReportFileName();
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The exporting message is shown only when a path is chosen. Each caller must
                    // then start a worker, because WorkerRunWorkerCompleted is what hides the
                    // message again.
                    MessageGrid.Visibility = Visibility.Visible;
                    ProgressMessage.Text = Module.Utility.Resources.Resources.Exporting;
                    return saveFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            // Returned both on cancel and on failure, and the callers treat either case as "do not
            // export".
            return String.Empty;
        }
        
        /// <summary>
        /// A background worker thread function to create report file in selected format for selected date and filter
        /// </summary>
        /// <param name="format"></param>
        /// <param name="fileName"></param>
        /// <param name="reportTable"></param>
        /// <param name="selectedCBoxItem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WorkerDoWork(ExcelExporter.ExportFormat format, string fileName, DataTable reportTable, object selectedCBoxItem)
        {
            try
            {
               

                // Excel rows come from the grid view through ExportDataExcel. CSV content comes
                // from getByteStreamOfReport, and reportTable is not used for it.
                if (format == ExcelExporter.ExportFormat.ExcelFormat)
                {
                    ExportDataExcel(format, fileName, reportTable);
                }
                else if (format == ExcelExporter.ExportFormat.CsvFormat)
                {
                    var fileBytes = getByteStreamOfReport(selectedCBoxItem);

                    // A null byte array writes no file at all, not even an empty one.
                    if (fileBytes != null)
                    {
                        StreamWriter stream = new StreamWriter(fileName, false, Encoding.UTF8);
                        // These three bytes are the UTF-8 byte order mark, so spreadsheet programs
                        // read the file as UTF-8.
                        byte[] signature = new byte[] { 0xEF, 0xBB, 0xBF };
                        stream.BaseStream.Write(signature, 0, signature.Length);
                        // Both writes go straight to the base stream, so the StreamWriter's own
                        // encoding is never applied to the content.
                        stream.BaseStream.Write(fileBytes, 0, fileBytes.Length);
                        stream.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Export CSV thread failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }


        }

        /// <summary>
        /// Background worker thread completed action to remove the export in progress message to users
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker can finish off the dispatcher thread. In that case the handler posts
            // itself to the UI thread with the same arguments and returns, because the controls
            // below may only be touched there.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<Object, RunWorkerCompletedEventArgs>(WorkerRunWorkerCompleted), sender, e);
                return;
            }

            // Clears the message shown by GetExportFileName and stops the progress started by the
            // PDF path. This runs after every export, whether it succeeded or not.
            MessageGrid.Visibility = Visibility.Collapsed;
            ProgressMessage.Text = string.Empty;
            StopProgress();
        }

        /// <summary>
        /// To convert all our report data to excel format
        /// </summary>
        /// <param name="format"></param>
        /// <param name="filename"></param>
        /// <param name="reportTable"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportDataExcel(ExcelExporter.ExportFormat format, string filename, DataTable reportTable)
        {
            try {
                // The grid size is computed before the exporter is created. With grouping, each
                // group adds one label row plus its items, one more row holds the headers, and one
                // more column holds the group labels.
                var groupingExists = false;
                var itemCollection = ReportViewer.Items;
                int colCount = 0;
                int rowCount = 0;
                if (reportTable != null)
                {
                    colCount = reportTable.Columns.Count;
                    if (itemCollection.Groups != null && itemCollection.Groups.Count > 0)
                    {
                        groupingExists = true;

                        foreach (CollectionViewGroup grp in itemCollection.Groups)
                        {
                            // Worked example: groups of 3 and 2 items give 4 + 3 rows, plus 1
                            // header row, for 8 rows. A 5-column table becomes 6 columns.
                            rowCount += grp.ItemCount + 1;
                        }
                        rowCount++;
                        colCount++;
                    }
                    else
                    {
                        // Without grouping, there is one row per table row plus the header row.
                        rowCount = reportTable.Rows.Count + 1;
                    }
                }

                ExcelExporter excelExporter = new ExcelExporter(rowCount, colCount);
                if (groupingExists)
                {
                    // When grouped, column 0 has no header because it holds the group names, so
                    // the table's columns shift right by one.
                    excelExporter.SetHeaderColumn(0, string.Empty);
                    for (int i = 1; i < reportTable.Columns.Count + 1; i++)
                    {
                        excelExporter.SetHeaderColumn(i, reportTable.Columns[i - 1].ToString());
                    }

                }
                else
                {
                    for (int i = 0; i < reportTable.Columns.Count; i++)
                    {
                        excelExporter.SetHeaderColumn(i, reportTable.Columns[i].ToString());
                    }
                }
                // Row 0 holds the headers, so data starts at row 1.
                int iRow = 1;
                if (itemCollection.Groups != null && itemCollection.Groups.Count > 0)
                {
                    foreach (var grp in itemCollection.Groups)
                    {
                        
                        var grpCollection = grp as CollectionViewGroup;
                        if (grpCollection != null)
                        {
                            string val = GetFormattedVal(grpCollection.Name);

                            // The group label takes its own row in column 0, and the group's items
                            // follow on the next rows.
                            excelExporter.SetGridCell(iRow++, 0, val);
                            if (_reportHandeler.ReportType ==
                                NCheck.Core.Model.ReportType.LogDetailsWithLocation)
                            {
                                // The log view nests groups two levels deep (name, then code). Only the inner
                                // groups contain DataRowView items.
                                foreach (var itemA in grpCollection.Items)
                                {
                                    foreach (var itemB in (itemA as CollectionViewGroup).Items)
                                    {
                                        var dataRowView = itemB as DataRowView;
                                        if (dataRowView.Row != null && dataRowView.Row.ItemArray != null)
                                        {
                                            excelExporter.SetGridCell(iRow, 0, string.Empty);
                                            for (int i = 0; i < dataRowView.Row.ItemArray.Length; i++)
                                            {
                                                string value = GetFormattedVal(dataRowView.Row[i]);
                                                excelExporter.SetGridCell(iRow, i + 1, value);
                                            }
                                        }
                                        // The row index advances even when a row has no data, so
                                        // the rows written match the size counted above.
                                        iRow++;
                                    }
                                }
                            }
                            else
                            {
                                foreach (var item in grpCollection.Items)
                                {
                                    var dataRowView = item as DataRowView;
                                    if (dataRowView.Row != null && dataRowView.Row.ItemArray != null)
                                    {
                                        // Item rows leave column 0 blank under the group label,
                                        // and each row value i goes into column i + 1.
                                        excelExporter.SetGridCell(iRow, 0, string.Empty);
                                        for (int i = 0; i < dataRowView.Row.ItemArray.Length; i++)
                                        {
                                            string value = GetFormattedVal(dataRowView.Row[i]);
                                            excelExporter.SetGridCell(iRow, i + 1, value);
                                        }
                                    }
                                    iRow++;
                                }
                            }

                        }
                    }
                }
                else
                {
                    // The ungrouped path reads the view's underlying source collection, not the
                    // view itself, and writes values into columns starting at 0.
                    var items = itemCollection.SourceCollection.GetEnumerator();
                    while (items.MoveNext())
                    {
                        var dataRowView = items.Current as DataRowView;
                        if (dataRowView.Row != null && dataRowView.Row.ItemArray != null)
                        {
                            for (int i = 0; i < dataRowView.Row.ItemArray.Length; i++)
                            {
                                string value = GetFormattedVal(dataRowView.Row[i]);
                                excelExporter.SetGridCell(iRow, i, value);
                            }
                        }
                        iRow++;
                    }
                }
                // The exporter writes the finished grid to the file in the requested format.
                excelExporter.ExportData(filename, format);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Exception while export data");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// To get formattted report cell based on the report type
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFormattedVal(object val)
        {
            // Null or missing cells become empty strings.
            if (val == null)
            {
                return string.Empty;
            }

            // The two summary reports format only TimeSpan values. Everything else is written using
            // ToString.
            if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.MonthlySummary)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }

                // The monthly summary formats only TimeSpan cells specially. Dates and numbers are
                // written with their default ToString.
                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.DailySummaryForRange)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }

                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.EmployeeDetail)
            {
                // The employee detail, absentee and log reports format no value type specially.
                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.AbsenteeDetails)
            {
                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.UserWorkSheet)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }
                else if (val is DateTime)
                {
                    // The work sheet, productivity and working details reports format both
                    // durations and dates.
                    return FormatDateTimeColumn(val);
                }
                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.LogDetailsWithLocation)
            {
                return val.ToString();
            }
            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.LateCheckout)
            {
                // The late check-in and check-out reports use their own DateTime formatters, not
                // FormatDateTimeColumn.
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }
                else if (val is DateTime)
                {
                    // For example, a DateTime in the late checkout report goes through
                    // SupportCheckOutColumn, while the same value in the working details report
                    // would go through FormatDateTimeColumn.
                    return SupportCheckOutColumn(val);
                }
                return val.ToString();
            }

            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.LateCheckin)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);

                }
                else if (val is DateTime)
                {
                    return SupportCheckInColumn(val);
                }
                return val.ToString();
            }

            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.ProductivityDetails)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }
                else if (val is DateTime)
                {
                    return FormatDateTimeColumn(val);
                }
                else if (val is float)
                {
                    // Only the productivity report treats float values, as efficiency figures,
                    // through the efficiency converter.
                    return FormatEfficiencyColumn(val);
                }
                return val.ToString();
            }

            else if (_reportHandeler.ReportType == NCheck.Core.Model.ReportType.EmployeeWorkingDetails)
            {
                if (val is TimeSpan)
                {
                    return FormatTimespanColumn(val);
                }
                else if (val is DateTime)
                {
                    return FormatDateTimeColumn(val);
                }

                return val.ToString();
            }

            // A report type not listed above gets an empty string for every cell, so its export
            // would have the headers but blank values.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatEfficiencyColumn(object val)
        {
            // The converter is asked for a string in the current culture. Its result is turned
            // into text with ToString, and a null result becomes an empty cell.
            var empEfficiency = efficiencyConverter.Convert(val, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);

            if (empEfficiency != null)
            {
                return empEfficiency.ToString();
            }
            return string.Empty;
        }
    }
}
