/*
 * Builds the printable form of the report grid as a MigraDocCore document, together with the text
 * that labels it. The print-preview button gathers header lines from GetReportParameters, which
 * reads the current user, group, shift, date and option selections through the small Get*Name
 * helpers, and passes them with the grid and the chosen template to the preview window.
 * DefineStyles registers named styles on a document. CreatePage adds a section with banner, title,
 * header lines and page-number footer, sizes the page from the column widths, and fills table rows
 * through AddDataItem. GetReportFileName composes an export file name from the selected template
 * key and the same selections.
 */
namespace NCheckBioAttendance.GUI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.DocumentObjectModel.Shapes;
    using MigraDocCore.Rendering;
    using Module.Utility.Converters;
    using Module.Utility.Resources;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using NCheckBioAttendance.Util;
    using PdfSharpCore;
    using Xceed.Wpf.Toolkit;
    using Xceed.Wpf.Toolkit.Primitives;
    using GUI.Forms;
    using MigraDocCore.DocumentObjectModel.Shapes.Charts;
    using Color = MigraDocCore.DocumentObjectModel.Color;
    using Task = NCheck.Core.Model.Task;
    using NCheck.Infastructure;
    using Neurotec.Biometrics.Client;
    using NCheck.Core.Model.Custom;
    using NCheck.Core.Model;

    public partial class ReportPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Formats a check-in cell value through the inConverter field, using the current culture.
        /// A null result from the converter becomes an empty string, so callers always get a
        /// non-null string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SupportCheckInColumn(object val)
        {
            object converted = this.inConverter.Convert(val, typeof(string), null, CultureInfo.CurrentCulture);
            if (converted != null)
            {
                return converted.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same pattern as SupportCheckInColumn, but through outConverter: the converter's result
        /// as text, or an empty string when it returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SupportCheckOutColumn(object val)
        {
            object converted = this.outConverter.Convert(val, typeof(string), null, CultureInfo.CurrentCulture);
            if (converted != null)
            {
                return converted.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns a date/time cell value into text through shortDateTimeConverter under the current
        /// culture. A null converter result maps to an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatDateTimeColumn(object val)
        {
            object converted = this.shortDateTimeConverter.Convert(val, typeof(string), null, CultureInfo.CurrentCulture);
            if (converted != null)
            {
                return converted.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Precondition: val must be a boxed TimeSpan. The unboxing cast throws
        /// InvalidCastException for any other type and NullReferenceException for null, before the
        /// converter is reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatTimespanColumn(object val)
        {
            TimeSpan time = (TimeSpan)val;
            object converted = this.timeSpanConverter.Convert(time, typeof(string), null, CultureInfo.CurrentCulture);
            if (converted != null)
            {
                return converted.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens the modal print preview for the current grid. The header lines are built here at
        /// click time, so they reflect the selections and item count at that moment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            string grpBy = this.GetGroupBy();
            List<string> reportParameters = this.GetReportParameters(this._reportHandeler.ReportType, grpBy);
            // The cast requires a selected template. With nothing selected, SelectedItem is null
            // and unboxing it to KeyValuePair throws. The Value part is the template file passed
            // to the preview; the Key is not used here.
            KeyValuePair<int, string> selectedItem = (KeyValuePair<int, string>)this.reportTemplatesComboBox.SelectedItem;
            string templateFile = selectedItem.Value;
            new NCheckBioAttendance.GUI.Forms.PrintPreview(this.ReportViewer, Module.Utility.Resources.Resources.NCheckBioAttendance, templateFile, reportParameters, this._reportHandeler.ReportType).ShowDialog();
        }

        /// <summary>
        /// Registers the named styles on a new document. Each AddStyle call creates a style derived
        /// from "Normal", so later changes to Normal's font carry into Table, ReprotDetails and
        /// Reference unless they override them. The header tab stop is right-aligned at 16 cm and
        /// the footer tab stop is centred at 8 cm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DefineStyles(Document doc)
        {
            doc.Styles["Normal"].Font.Name = "Verdana";
            doc.Styles["Header"].ParagraphFormat.AddTabStop(Unit.FromCentimeter(16.0), TabAlignment.Right);
            doc.Styles["Footer"].ParagraphFormat.AddTabStop(Unit.FromCentimeter(8.0), TabAlignment.Center);
            MigraDocCore.DocumentObjectModel.Style tableStyle = doc.Styles.AddStyle("Table", "Normal");
            tableStyle.Font.Name = "Verdana";
            tableStyle.Font.Name = "Times New Roman";
            tableStyle.Font.Size = Unit.FromPoint(9.0);
            // The style name is written "ReprotDetails". Any code that looks this style up must
            // use exactly that spelling.
            MigraDocCore.DocumentObjectModel.Style detailsStyle = doc.Styles.AddStyle("ReprotDetails", "Normal");
            detailsStyle.Font.Name = "Verdana";
            detailsStyle.Font.Name = "Times New Roman";
            detailsStyle.Font.Size = Unit.FromPoint(9.0);
            MigraDocCore.DocumentObjectModel.Style referenceStyle = doc.Styles.AddStyle("Reference", "Normal");
            referenceStyle.ParagraphFormat.SpaceBefore = Unit.FromCentimeter(0.5);
            referenceStyle.ParagraphFormat.SpaceAfter = Unit.FromCentimeter(0.5);
            referenceStyle.ParagraphFormat.TabStops.AddTabStop(Unit.FromCentimeter(16.0), TabAlignment.Right);
        }

        /// <summary>
        /// Adds one section holding the whole report. Its header has a banner image, a title, a
        /// sub-header and one line per entry of reportHeaderRows, and its footer has page
        /// numbering. The data goes into a single table. Precondition: columnWidths must give at
        /// least as many columns as the grid has, because header and data rows address cells by
        /// grid column index. pageWidth and pageHeight are returned in inches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreatePage(Document doc, string subHeaderTxt, List<string> reportHeaderRows, List<double> columnWidths, List<string> columnHeaders, ItemCollection viewerItemsCollection, ICollectionView source, out double pageWidth, out double pageHeight)
        {
            Section section = doc.AddSection();
            // Starting top margin in centimetres. Each header row adds 0.4 below, so the table
            // body starts below the header paragraphs, which repeat on every page.
            float topMargin = 3.8f;
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"CustomerBanner.png");
                // MigraDocCore reads image files through an image source set once per process.
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl ??= new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
                // Needs CustomerBanner.png beside the executable. If the file is missing or
                // unreadable, the exception is swallowed and the page is built without a banner.
                MigraDocCore.DocumentObjectModel.Shapes.Image image = section.Headers.Primary.AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(path));
                image.Height = Unit.FromCentimeter(2.0);
                image.LockAspectRatio = true;
                image.Top = ShapePosition.Top;
                image.Left = ShapePosition.Left;
                // With WrapStyle.Through the image does not push the title paragraph down, so the
                // title shares the top of the header with the banner.
                image.WrapFormat.Style = WrapStyle.Through;
            }
            catch (Exception)
            {
            }
            Paragraph titleParagraph = section.Headers.Primary.AddParagraph();
            titleParagraph.AddText(Module.Utility.Resources.Resources.NCheckBioAttendance);
            titleParagraph.Format.Font.Size = Unit.FromPoint(14.0);
            titleParagraph.Format.Font.Bold = true;
            titleParagraph.Format.Alignment = ParagraphAlignment.Center;
            titleParagraph.Format.SpaceAfter = Unit.FromCentimeter(0.5);
            Paragraph subHeaderParagraph = section.Headers.Primary.AddParagraph();
            subHeaderParagraph.AddText(subHeaderTxt);
            subHeaderParagraph.Format.Font.Size = Unit.FromPoint(12.0);
            subHeaderParagraph.Format.Font.Bold = true;
            subHeaderParagraph.Format.Alignment = ParagraphAlignment.Left;
            subHeaderParagraph.Format.SpaceBefore = Unit.FromCentimeter(1.5);
            Paragraph detailsParagraph = section.Headers.Primary.AddParagraph();
            detailsParagraph.Format.Font.Size = Unit.FromPoint(9.0);
            detailsParagraph.Format.Font.Bold = false;
            detailsParagraph.Format.Alignment = ParagraphAlignment.Left;
            detailsParagraph.Format.SpaceAfter = Unit.FromCentimeter(1.0);
            // Example: seven header rows give a top margin of 3.8 + 7 × 0.4, about 6.6 cm. The
            // float sum may carry a tiny rounding remainder into the margin string.
            foreach (string str in reportHeaderRows)
            {
                detailsParagraph.AddText(str);
                detailsParagraph.AddLineBreak();
                topMargin += 0.4f;
            }
            // Footer text reads "Page n <Of> m". The page and page-count fields are filled in by
            // MigraDoc at render time.
            Paragraph footerParagraph = section.Footers.Primary.AddParagraph();
            footerParagraph.AddText("Page ");
            footerParagraph.AddPageField();
            footerParagraph.AddText($" {Module.Utility.Resources.Resources.Of} ");
            footerParagraph.AddNumPagesField();
            footerParagraph.Format.Font.Size = Unit.FromPoint(9.0);
            footerParagraph.Format.Alignment = ParagraphAlignment.Center;
            MigraDocCore.DocumentObjectModel.Tables.Table table = section.AddTable();
            table.Borders.Color = TableBorder;
            pageWidth = 0.0;
            pageHeight = 0.0;
            // Equals 1/96, so widths given in WPF device-independent pixels (96 per inch) become
            // inches. Example: a 192-pixel column becomes 2 inches.
            double pixelToInch = 0.010416666666666666;
            foreach (double columnWidth in columnWidths)
            {
                table.AddColumn(Unit.FromInch(columnWidth * pixelToInch)).Format.Alignment = ParagraphAlignment.Center;
                // pageWidth first gathers the raw pixel sum, and it is converted to inches only
                // after the loop.
                pageWidth += columnWidth;
            }
            // The margin is written as a string such as "6.6cm". The number is formatted with the
            // invariant culture, so the decimal separator is always a point.
            doc.LastSection.PageSetup.TopMargin = $"{topMargin.ToString(CultureInfo.InvariantCulture)}cm";
            doc.LastSection.PageSetup.RightMargin.ToString();
            doc.LastSection.PageSetup.LeftMargin.ToString();
            // Example: columns of 96, 192 and 288 pixels sum to 576 px, which is 6 in; adding 1.5
            // in gives a 7.5 in page width, so the page grows with the table instead of wrapping
            // it.
            pageWidth *= pixelToInch;
            pageWidth += 1.5;
            doc.DefaultPageSetup.PageWidth = Unit.FromInch(pageWidth);
            // The height is left at the default page height and only reported back to the caller.
            pageHeight = doc.DefaultPageSetup.PageHeight.Inch;
            Row row = table.AddRow();
            // HeadingFormat marks this row as a table heading, which MigraDoc repeats at the top
            // of each page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = TableBlue;
            for (int i = 0; i < columnHeaders.Count; i++)
            {
                row.Cells[i].AddParagraph(columnHeaders[i]);
                row.Cells[i].Format.Font.Bold = false;
                row.Cells[i].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[i].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            }
            // Draws a single 0.75-point box around the heading row only (row 0, one row high),
            // spanning as many columns as the grid has.
            table.SetEdge(0, 0, this.ReportViewer.Columns.Count, 1, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            // When source is null, only the heading row is produced.
            if (source != null)
            {
                // A grouped view emits, for each group, one merged group-name row followed by that
                // group's items. Items of nested subgroups arrive as CollectionViewGroup objects
                // and so are rendered as group rows too.
                if ((source.Groups != null) && (source.Groups.Count > 0))
                {
                    foreach (object groupObj in source.Groups)
                    {
                        CollectionViewGroup group = groupObj as CollectionViewGroup;
                        if (group != null)
                        {
                            this.AddDataItem(table, group);
                            foreach (object groupItem in group.Items)
                            {
                                this.AddDataItem(table, groupItem);
                            }
                        }
                    }
                }
                else
                {
                    // An ungrouped view reads SourceCollection, the underlying collection, so rows
                    // follow the source order rather than any sorting or filtering applied to the
                    // view.
                    foreach (object sourceItem in viewerItemsCollection.SourceCollection)
                    {
                        this.AddDataItem(table, sourceItem);
                    }
                }
            }
        }

        /// <summary>
        /// Appends exactly one row per call, even when the item is neither a DataRowView nor a
        /// named group; such an item produces an empty row. Data rows fill every grid column with
        /// gray, left-aligned, vertically centred text. Text comes from GetFormattedVal, and a null
        /// field leaves an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDataItem(MigraDocCore.DocumentObjectModel.Tables.Table table, object item)
        {
            ReportType reportType = this._reportHandeler.ReportType;
            Row row = table.AddRow();
            // Row padding and the indent below are plain doubles, which MigraDoc's Unit treats as
            // points.
            row.TopPadding = 1.5;
            DataRowView rowView = item as DataRowView;
            if ((rowView != null) && (rowView.Row != null))
            {
                // This report type leaves out the first two data columns (hidden in the grid). Table
                // cell j shows row value j + 2, and Columns.Count - 2 cells are filled.
                if (reportType == ReportType.LogDetailsWithLocation)
                {
                    // Example: a grid with 6 columns fills cells 0 to 3 with row values 2 to 5.
                    // The DataRow must therefore hold at least Columns.Count fields.
                    for (int j = 0; j < (this.ReportViewer.Columns.Count - 2); j++)
                    {
                        string cellText = string.Empty;
                        if (rowView.Row[j] != null)
                        {
                            cellText = this.GetFormattedVal(rowView.Row[j + 2]);
                        }
                        row.Cells[j].Shading.Color = TableGray;
                        row.Cells[j].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row.Cells[j].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[j].Format.FirstLineIndent = 1.0;
                        row.Cells[j].AddParagraph(cellText);
                    }
                }
                else
                {
                    for (int i = 0; i < this.ReportViewer.Columns.Count; i++)
                    {
                        string text = string.Empty;
                        if (rowView.Row[i] != null)
                        {
                            text = this.GetFormattedVal(rowView.Row[i]);
                        }
                        row.Cells[i].Shading.Color = TableGray;
                        row.Cells[i].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row.Cells[i].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[i].Format.FirstLineIndent = 1.0;
                        row.Cells[i].AddParagraph(text);
                    }
                }
            }
            else
            {
                // A group row writes its name into cell 0 and merges it right across the rest of
                // the table. Example: with 5 table columns, MergeRight is 4, so one cell spans the
                // full width.
                CollectionViewGroup group = item as CollectionViewGroup;
                if ((group != null) && (group.Name != null))
                {
                    row.Cells[0].Shading.Color = TableGray;
                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[0].Format.FirstLineIndent = 1.0;
                    row.Cells[0].AddParagraph(this.GetFormattedVal(group.Name));
                    row.Cells[0].MergeRight = table.Columns.Count - 1;
                }
            }
        }

        /// <summary>
        /// Adds the bitmap as a frame on the given encoder and returns the encoded bytes, such as
        /// PNG for a PngBitmapEncoder. Frames accumulate on the encoder, so callers should pass a
        /// fresh encoder for each image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetImageBuffer(BitmapSource bitmap, BitmapEncoder encoder)
        {
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Builds a pseudo file name that carries the image bytes inline as Base64 after a
        /// "base64:" prefix, so an image can be supplied without writing a file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string MigraDocFilenameFromByteArray(byte[] image)
        {
            return ("base64:" + Convert.ToBase64String(image));
        }

        /// <summary>
        /// Produces the header lines shown under the report title, in display order; CreatePage
        /// adds 0.4 cm of top margin per line. An exception in the switch is swallowed, keeping the
        /// lines added before it. The total-records and time lines are always appended. Example:
        /// UserWorkSheet yields three lines (group, total, time). A report type without a case gets
        /// only the last two.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetReportParameters(ReportType rptType, string grpBy)
        {
            List<string> list = new List<string>();
            try
            {
                switch (rptType)
                {
                    case ReportType.UserWorkSheet:
                    {
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        break;
                    }
                    case ReportType.DailySummaryForRange:
                    {
                        list.Add(this.GetDateRange(false));
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        break;
                    }
                    case ReportType.EmployeeWorkingDetails:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(this.GetCurrentWorkingDetailsReportName());
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        string clcByName = this.GetCalcByName();
                        list.Add(Module.Utility.Resources.Resources.Calculateby + " - " + clcByName);
                        // grpBy arrives already formatted by GetGroupBy as "<GroupBy> - <choice>".
                        list.Add(grpBy);
                        break;
                    }
                    case ReportType.AbsenteeDetails:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(this.GetAbsenteeReportName());
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        list.Add(grpBy);
                        break;
                    }
                    case ReportType.LateCheckout:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(this.GetLateCheckoutReportName());
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        list.Add(grpBy);
                        break;
                    }
                    case ReportType.LateCheckin:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(this.GetLateCheckinReportName());
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        list.Add(grpBy);
                        break;
                    }
                    case ReportType.MonthlySummary:
                    {
                        // Only MonthlySummary passes true to GetDateRange; every other case passes
                        // false.
                        list.Add(this.GetDateRange(true));
                        list.Add(Module.Utility.Resources.Resources.MonthlySummary);
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        break;
                    }
                    case ReportType.EmployeeDetail:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(Module.Utility.Resources.Resources.SummaryReport);
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        break;
                    }
                    case ReportType.LogDetailsWithLocation:
                    {
                        list.Add(this.GetDateRange(false));
                        list.Add(this.GetCurrentWorkingDetailsReportName());
                        string userName = this.GetUserName();
                        list.Add(Module.Utility.Resources.Resources.User + " - " + userName);
                        string userGroupName = this.GetUserGroupName();
                        list.Add(Module.Utility.Resources.Resources.UserGroup + " - " + userGroupName);
                        string taskName = this.GetTaskName();
                        list.Add(Module.Utility.Resources.Resources.Shift + " - " + taskName);
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Counts ReportViewer.Items, the view's items, which can differ from the number of
            // table rows when grouping adds group rows.
            list.Add(Module.Utility.Resources.Resources.TotalRecords + " - " + this.ReportViewer.Items.Count);
            list.Add(Module.Utility.Resources.Resources.Time + " - " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
            return list;
        }

        /// <summary>
        /// Composes an export file name by appending "_"-separated selection parts to the template
        /// name, chosen by the template's integer key. A key without a case, such as 2, returns an
        /// empty string. If an exception occurs, whatever has been built so far is returned, or an
        /// empty string when the cast of the selected template fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetReportFileName()
        {
            string fileName = string.Empty;
            try
            {
                KeyValuePair<int, string> selectedItem = (KeyValuePair<int, string>)this.reportTemplatesComboBox.SelectedItem;
                fileName = selectedItem.Value;
                string userName = this.GetUserName();
                string userGroupName = this.GetUserGroupName();
                string taskName = this.GetTaskName();
                int key = selectedItem.Key;
                switch (key)
                {
                    case 1:
                        fileName = fileName + "_" + userGroupName;
                        break;

                    case 3:
                    {
                        string locationSuffix = string.Empty;
                        // includeLocation is fixed at 1, so key 3 always appends the Lat/Lon
                        // suffix.
                        int includeLocation = 1;
                        if (includeLocation != 0)
                        {
                            locationSuffix = $"_{Module.Utility.Resources.Resources.Lat}{Module.Utility.Resources.Resources.Lon}";
                        }
                        // Dates use the "dd_MM_yy" format: two-digit day, month and year joined by
                        // underscores, with the localized "To" word between the first and end
                        // dates.
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + locationSuffix + "_" + $"{this._firstDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {this._endDate.ToString("dd_MM_yy")}";
                        break;
                    }
                    case 4:
                    {
                        string calcByName = this.GetCalcByName();
                        string groupBy = this.GetGroupBy();
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + "_" + calcByName + "_" + groupBy + "_" + $"{this._firstDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {this._endDate.ToString("dd_MM_yy")}";
                        break;
                    }
                    case 5:
                    {
                        // Key 5 requires selected items in both CboYear and CboMonth; otherwise
                        // the unboxing cast throws and the partial name is returned.
                        KeyValuePair<int, int> year = (KeyValuePair<int, int>)this.CboYear.SelectedItem;
                        KeyValuePair<int, string> month = (KeyValuePair<int, string>)this.CboMonth.SelectedItem;
                        bool? isChecked = this.cbShowonlyWorkingDetails.IsChecked;
                        // An indeterminate (null) checkbox counts as unchecked here, so the OT
                        // suffix is then added.
                        bool showOnlyWorkingDetails = isChecked.HasValue ? isChecked.GetValueOrDefault() : false;
                        string otSuffix = string.Empty;
                        if (!showOnlyWorkingDetails)
                        {
                            otSuffix = otSuffix + "_" + Module.Utility.Resources.Resources.Ot;
                        }
                        fileName = string.Concat(new object[] { fileName, "_", userName, "_", userGroupName, "_", taskName, otSuffix, "_", year.Value, "_", month.Value });
                        break;
                    }
                    case 6:
                    {
                        DateTime fromDate;
                        DateTime toDate;
                        string otSuffix = string.Empty;
                        // Key 6 uses the summary date pickers rather than the _firstDate and
                        // _endDate fields. An empty picker falls back to the current date and
                        // time.
                        DateTime? selectedDate = this.SummaryFromDatePicker.SelectedDate;
                        if (selectedDate.HasValue)
                        {
                            fromDate = selectedDate.GetValueOrDefault();
                        }
                        else
                        {
                            fromDate = DateTime.Now;
                        }
                        selectedDate = this.SummaryToDatePicker.SelectedDate;
                        if (selectedDate.HasValue)
                        {
                            toDate = selectedDate.GetValueOrDefault();
                        }
                        else
                        {
                            toDate = DateTime.Now;
                        }
                        // Here OT is added only when the checkbox is explicitly checked. This is
                        // the opposite sense to key 5, where an unchecked box adds it.
                        bool? isChecked = this.cbCalculateSummaryOt.IsChecked;
                        if (isChecked.HasValue)
                        {
                            isChecked = this.cbCalculateSummaryOt.IsChecked;
                            if (isChecked.Value)
                            {
                                otSuffix = otSuffix + "_" + Module.Utility.Resources.Resources.Ot;
                            }
                        }
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + otSuffix + "_" + $"{fromDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {toDate.ToString("dd_MM_yy")}";
                        break;
                    }
                    case 7:
                        // MaxIn.Value and MaxOut.Value are interpolated as they are; a null value
                        // leaves the number empty after the label text.
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + "_" + $"Max early arrival {this.MaxIn.Value}" + "_" + $"Max late departure {this.MaxOut.Value}" + "_" + $"{this._firstDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {this._endDate.ToString("dd_MM_yy")}";
                        break;

                    case 8:
                    case 9:
                    case 10:
                    {
                        string groupBy = this.GetGroupBy();
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + "_" + groupBy + "_" + $"{this._firstDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {this._endDate.ToString("dd_MM_yy")}";
                        break;
                    }
                    case 11:
                        fileName = fileName + "_" + userName + "_" + userGroupName + "_" + taskName + "_" + $"{this._firstDate.ToString("dd_MM_yy")} {Module.Utility.Resources.Resources.To} {this._endDate.ToString("dd_MM_yy")}";
                        break;

                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
            }
            return fileName;
        }

        /// <summary>
        /// Returns "&lt;GroupBy&gt; - " plus the selected option's display text. With no selection,
        /// the enum's zero value is appended as text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGroupBy()
        {
            string groupBy = Module.Utility.Resources.Resources.GroupBy + " - ";
            if (this.CboGroupby.SelectedItem != null)
            {
                KeyValuePair<WorkingDetailsGroupBy, string> selectedItem = (KeyValuePair<WorkingDetailsGroupBy, string>)this.CboGroupby.SelectedItem;
                groupBy = groupBy + selectedItem.Value;
                return groupBy;
            }
            groupBy = groupBy + default(WorkingDetailsGroupBy);
            return groupBy;
        }

        /// <summary>
        /// Returns the content of the first checked radio button among Daily, Weekly and Monthly,
        /// checked in that order. If none is checked, it falls back to the Range button's content,
        /// whether or not Range is checked. An indeterminate (null) state counts as unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCalcByName()
        {
            bool? isChecked = this.DailyRadioButton.IsChecked;
            if ((isChecked.GetValueOrDefault() == true) && isChecked.HasValue)
            {
                return this.DailyRadioButton.Content.ToString();
            }
            isChecked = this.WeeklyRadioButton.IsChecked;
            if ((isChecked.GetValueOrDefault() == true) && isChecked.HasValue)
            {
                return this.WeeklyRadioButton.Content.ToString();
            }
            isChecked = this.MonthlyRadioButton.IsChecked;
            if ((isChecked.GetValueOrDefault() == true) && isChecked.HasValue)
            {
                return this.MonthlyRadioButton.Content.ToString();
            }
            return this.RangeRadioButton.Content.ToString();
        }

        /// <summary>
        /// A task id of -1 stands for the "all shifts" choice and yields a localized "All Shift"
        /// phrase. With no task selected, the result is an empty string, leaving an empty segment
        /// in headers and file names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTaskName()
        {
            if (this._task != null)
            {
                if (this._task.TaskId == -1L)
                {
                    return string.Format("{0} {1}", Module.Utility.Resources.Resources.All, Module.Utility.Resources.Resources.Shift);
                }
                return this._task.Description;
            }
            return string.Empty;
        }

        /// <summary>
        /// A user id of -1 yields the localized "all users" text. Otherwise the result is first and
        /// last name joined by a space, and an empty string when no user is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUserName()
        {
            if (this._user != null)
            {
                if (this._user.UserId == -1L)
                {
                    return Module.Utility.Resources.Resources.Allusers;
                }
                return (this._user.FirstName + " " + this._user.LastName);
            }
            return string.Empty;
        }

        /// <summary>
        /// A group id of -1 yields the localized "all groups" text. Otherwise the result is the
        /// group's Name, and an empty string when no group is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUserGroupName()
        {
            if (this._userGroup != null)
            {
                if (this._userGroup.UserGroupId == -1L)
                {
                    return Module.Utility.Resources.Resources.AllGroups;
                }
                return this._userGroup.Name;
            }
            return string.Empty;
        }
    }
}
