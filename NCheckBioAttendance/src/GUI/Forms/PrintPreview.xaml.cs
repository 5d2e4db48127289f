/*
 * Shows a print preview of a DataGrid or ListView report and prints it.
 * CustomDataGridDocumentPaginator lays the data out into an XPS file in the temporary folder. That
 * file's fixed document sequence is shown in the PreviewD viewer and later sent to the printer.
 * Page size and orientation choices change the print dialog's ticket and rebuild the document,
 * while zoom only changes the viewer. One print dialog supplies both the preview's page size and
 * the printing, so both use the same ticket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using Module.Utility.Util;
using NCheck.Core.Model;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : Window
    {
        /// <summary>
        /// Last document built by Refresh; printing uses its paginator rather than building the
        /// document again.
        /// </summary>
        private FixedDocumentSequence _document;
        /// <summary>
        /// Fixed for the window's life, so every Refresh overwrites this one file.
        /// </summary>
        private readonly string _previewPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");
        private PrintDialog printDialog;
        private DataGrid documentSourceDataGrid;
        private ListView documentSourceListView;
        private string documentTitle;
        private string documentSubTitle;
        private List<string> additionalTitleData;
        /// <summary>
        /// Left at its default value by the ListView constructor, which does not set it.
        /// </summary>
        private ReportType reportType;
        
        public PrintPreview(DataGrid documentSource, string documentTitle, string documentSubTitle, List<string> additionalTitleData, ReportType reportType)
        {
            printDialog = new PrintDialog();
            InitializeComponent();
            this.documentSourceDataGrid = documentSource;
            this.documentSourceListView = null;
            this.documentTitle = documentTitle;
            this.documentSubTitle = documentSubTitle;
            this.additionalTitleData = additionalTitleData;
            this.reportType = reportType;

            // Page sizes are loaded before the first Refresh so the first layout already uses the
            // first listed size.
            LoadPageSizes();

            Refresh();

            // Handlers are attached only after LoadPageSizes selects index 0, so that selection
            // does not trigger a second Refresh.
            ZoomCombobox.SelectionChanged += ZoomCombobox_SelectionChanged;
            OrientationCombobox.SelectionChanged += OrientationCombobox_SelectionChanged;
            PageSizeCombobox.SelectionChanged += PageSizeCombobox_SelectionChanged;
        }

        public PrintPreview(ListView documentSource, string documentTitle, string documentSubTitle, List<string> additionalTitleData)
        {
            printDialog = new PrintDialog();
            InitializeComponent();
            this.documentSourceDataGrid = null;
            this.documentSourceListView = documentSource;
            this.documentTitle = documentTitle;
            this.documentSubTitle = documentSubTitle;
            this.additionalTitleData = additionalTitleData;

            LoadPageSizes();

            Refresh();

            ZoomCombobox.SelectionChanged += ZoomCombobox_SelectionChanged;
            OrientationCombobox.SelectionChanged += OrientationCombobox_SelectionChanged;
            PageSizeCombobox.SelectionChanged += PageSizeCombobox_SelectionChanged;
        }

        private void PageSizeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A failure here is swallowed, leaving the previous ticket and preview in place.
            try 
	        {
			    ComboBoxItem item = PageSizeCombobox.SelectedItem as ComboBoxItem;
                if (item != null)
	            {
                    PageMediaSize pageMediaSize = item.Tag as PageMediaSize;
		            printDialog.PrintTicket.PageMediaSize = pageMediaSize;
                    Refresh();
   	            }
            }
            catch (Exception)
            {
            }
        }

        private void LoadPageSizes()
        {
            try
            {
                // Sizes come from the dialog's print queue capabilities; with no sizes the list
                // stays empty and the ticket keeps its current size.
                foreach (PageMediaSize size in printDialog.PrintQueue.GetPrintCapabilities().PageMediaSizeCapability)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = size;
                    item.Content = size.PageMediaSizeName;
                    PageSizeCombobox.Items.Add(item);
                }
                if (PageSizeCombobox.Items.Count > 0)
                {
                    PageSizeCombobox.SelectedIndex = 0;
                    PageMediaSize pageMediaSize = (PageSizeCombobox.Items[0] as ComboBoxItem).Tag as PageMediaSize;
                    printDialog.PrintTicket.PageMediaSize = pageMediaSize;
                }
            }
            catch (Exception)
            {
            }
        }

        void OrientationCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = OrientationCombobox.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                // A Tag of 0 gives Landscape; any other integer, such as 1, gives Portrait.
                PageOrientation pageOrientation = ((int.Parse(item.Tag.ToString())) == 0 ? PageOrientation.Landscape : PageOrientation.Portrait);
                printDialog.PrintTicket.PageOrientation = pageOrientation;                
                Refresh();
            }

        }

        void ZoomCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = ZoomCombobox.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                // Only the viewer's zoom changes, so no rebuild is needed; a Tag of "150" sets
                // Zoom to 150.
                PreviewD.Zoom = double.Parse(item.Tag.ToString());
            }
        }

        private void Refresh()
        {
            // Read on each call, after any ticket change made by the caller.
            Size printSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            try
            {
                // A per-window path in the temporary folder, so no two preview windows share it.
                if (File.Exists(_previewPath))
                    File.Delete(_previewPath);

                using (XpsDocument xpsDoc = new XpsDocument(_previewPath, FileAccess.ReadWrite))

                {
                    XpsDocumentWriter xpsdw = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc);
                    // Both branches pass the same margins, 30 left and right and 20 top and
                    // bottom; only the source control differs.
                    if(documentSourceDataGrid != null)
                       xpsdw.Write(new CustomDataGridDocumentPaginator(documentSourceDataGrid, documentTitle, documentSubTitle, additionalTitleData, printSize, new Thickness(30, 20, 30, 20), true, Application.Current.Resources, reportType));
                    else
                        xpsdw.Write(new CustomDataGridDocumentPaginator(documentSourceListView, documentTitle, documentSubTitle, additionalTitleData, printSize, new Thickness(30, 20, 30, 20), true, Application.Current.Resources, reportType));
                    // Taken before Close and kept in _document, so the viewer and
                    // PrintButton_Click can still use it after the package is closed.
                    _document = xpsDoc.GetFixedDocumentSequence();
                    xpsDoc.Close();
                }
                GC.Collect();
                // If any step above throws, the catch skips this line and the viewer keeps the
                // previous document.
                PreviewD.Document = _document;
            }            
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prints the previewed document once the print dialog is confirmed.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            if (printDialog.ShowDialog() == true)
                printDialog.PrintDocument(_document.DocumentPaginator, documentTitle);
        }
    }
}
