namespace Module.Utility.Util
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Text;

    /// <summary>
    /// ExcelExporter of record in data grid.
    /// </summary>
    public class ExcelExporter
    {
        /// <summary>
        /// Supported Export file formats.
        /// </summary>
        public enum ExportFormat
        {
            /// <summary>
            /// Excel file format
            /// </summary>
            ExcelFormat = 0, 

            /// <summary>
            /// CSV File format
            /// </summary>
            CsvFormat = 1, 
            
            /// <summary>
            /// Pdf file format.
            /// </summary>
            PdfFormat = 2
        }

        #region Private Variables

        /// <summary>
        /// The beginning of an excel format
        /// </summary>
        private static string excelFormatBegining = "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Styles><Style ss:ID=\"Default\" ss:Name=\"Normal\" /></Styles><Worksheet ss:Name=\"Sheet1\">";

        /// <summary>
        /// ws data content with reference to the Name space
        /// </summary>
        private static readonly string wsColumnNameSpace = string.Empty;

        /// <summary>
        /// The ws csv format data
        /// </summary>
        private readonly WorksheetData wsData;

        /// <summary>
        /// Current number of columns in datagrid
        /// </summary>
        private int columnCount;

        /// <summary>
        /// Current number of rows in datagrid
        /// </summary>
        private int rowCount;

        #endregion Private Variables

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExcelExporter(int rows, int cols)
        {
            this.wsData = new WorksheetData(rows, cols);
            this.rowCount = rows;
            this.columnCount = cols;
        }

        /// <summary>
        /// Method to resize the data capacity of the 
        /// Worksheet data.
        /// </summary>
        /// <param name="rows">Number of rows of data grid</param>
        /// <param name="cols">Number of colsof data grid</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(int rows, int cols)
        {
            this.rowCount = rows;
            this.columnCount = cols;
            this.wsData.Resize(rows, cols);
        }

        /// <summary>
        /// Method to set the value cell in the data grid.
        /// </summary>
        /// <param name="i">Row of the cell</param>
        /// <param name="j">Column of the cell</param>
        /// <param name="value">Value stored in the cell</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGridCell(int i, int j, string value)
        {
            this.wsData.SetCell(i, j, value);
        }

        /// <summary>
        /// Method to export the data to the file formate specified.
        /// </summary>
        /// <param name="filename">Name of the file to store</param>
        /// <param name="format">
        /// Format in which the file to store.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportData(string filename, ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.ExcelFormat:
                    this.ExportExcelFormat(filename);
                    break;
                case ExportFormat.CsvFormat:
                    this.ExportCsvFormat(filename);
                    break;
            }
        }

        /// <summary>
        /// Method to export  as CSV format.
        /// </summary>
        /// <param name="fileName">Name of the file to store</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportCsvFormat(string fileName)
        {
            StringBuilder exportDataBuilder = new StringBuilder();
            for (int i = 0; i < this.rowCount; ++i)
            {
                for (int j = 0; j < this.columnCount; ++j)
                {
                    if (j > 0)
                    {
                        exportDataBuilder.AppendFormat(",{0}", EscapeCsvValue(this.wsData.GetCell(i, j)));
                    }
                    else
                    {
                        exportDataBuilder.AppendFormat("{0}", EscapeCsvValue(this.wsData.GetCell(i, j)));
                    }
                }

                exportDataBuilder.AppendFormat("{0}", "\n");
            }

            using (StreamWriter file = new StreamWriter(fileName, false))
            {
                byte[] uft8Bom = new byte[] { 0xEF, 0xBB, 0xBF };
                file.BaseStream.Write(uft8Bom, 0, uft8Bom.Length);
                file.Write(exportDataBuilder.ToString());
                file.Close();
            }
        }

        /// <summary>
        /// Quotes a CSV field when it contains a separator, quote or line break.
        /// </summary>
        /// <param name="value">Field value</param>
        /// <returns>The field as written to CSV</returns>
        private static string EscapeCsvValue(string value)
        {
            if (value == null || value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Method to export data as an excel sheet
        /// </summary>
        /// <param name="fileName">Name of the file to store</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportExcelFormat(string fileName)
        {
            StringBuilder exportDataBuilder = new StringBuilder(excelFormatBegining);
            exportDataBuilder.Append(wsColumnNameSpace);
            exportDataBuilder.Append("<Table>");
            for (int i = 0; i < this.rowCount; ++i)
            {
                exportDataBuilder.Append("<Row>");
                for (int j = 0; j < this.columnCount; ++j)
                {
                    exportDataBuilder.AppendFormat(
                        "<Cell ss:StyleID=\"Default\" ><Data ss:Type=\"String\">", 
                        new object[0]);
                    exportDataBuilder.AppendFormat(
                        "{0}", 
                        SecurityElement.Escape(this.wsData.GetCell(i, j)));
                    exportDataBuilder.AppendFormat(
                        "</Data></Cell> ", 
                        new object[0]);
                }

                exportDataBuilder.Append("</Row>");
            }

            exportDataBuilder.Append("</Table>");
            exportDataBuilder.Append(
                "<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\"></WorksheetOptions></Worksheet></Workbook>");
            using (StreamWriter file = new StreamWriter(fileName, false))
            {
                byte[] uft8Bom = new byte[] { 0xEF, 0xBB, 0xBF };
                file.BaseStream.Write(uft8Bom, 0, uft8Bom.Length);
                file.Write(exportDataBuilder.ToString());
                file.Close();
            }
        }

        /// <summary>
        /// Method to set the column header by specifing the 
        /// index of the column and the content
        /// </summary>
        /// <param name="col">Number of the column to set the content</param>
        /// <param name="value">Content of the text</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHeaderColumn(int col, string value)
        {
            this.wsData.SetCell(0, col, value);
        }
    }
}
