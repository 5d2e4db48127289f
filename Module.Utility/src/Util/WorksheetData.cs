/*
 * Holds a grid of string cells as a list of WorksheetRow objects, one per row, each built with the
 * current column count. Reads and writes at or beyond the row or column count are ignored instead
 * of reaching the rows.
 */
namespace Module.Utility.Util
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class WorksheetData
    {
        private readonly List<WorksheetRow> rowData;
        private int columnCount;
        private int rowCount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorksheetData(int rows, int cols)
        {
            // Capacity is preset, then one row is inserted per index, so rowData.Count equals
            // rowCount.
            this.rowData = new List<WorksheetRow>(rows);
            this.rowCount = rows;
            this.columnCount = cols;
            for (int row = 0; row < this.rowCount; row++)
            {
                WorksheetRow rowCells = new WorksheetRow(this.columnCount);
                this.rowData.Insert(row, rowCells);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(int rows, int cols)
        {
            this.rowCount = rows;
            this.columnCount = cols;
            // Resizing discards every cell: the rows are cleared and rebuilt empty. For example,
            // Resize(3, 2) after filling a 2x2 grid leaves three fresh rows with no earlier
            // values.
            this.rowData.Clear();
            this.rowData.Capacity = rows;
            for (int row = 0; row < this.rowCount; row++)
            {
                WorksheetRow rowCells = new WorksheetRow(this.columnCount);
                this.rowData.Insert(row, rowCells);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetCell(int row, int col, string value)
        {
            // Only the upper bounds are checked. In a 5-row grid, row 5 returns false and nothing
            // is written.
            if (row >= this.rowCount || col >= this.columnCount)
            {
                return false;
            }

            this.rowData[row].SetCell(col, value);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCell(int row, int col)
        {
            // A row or column at or beyond the grid size returns null rather than throwing.
            if (row >= this.rowCount || col >= this.columnCount)
            {
                return null;
            }

            return this.rowData[row].GetCell(col);
        }
    }
}
