namespace Module.Utility.Util
{
    /// <summary>
    /// One row of <see cref="Module.Utility.Util.WorksheetData"/>: a fixed number of cell values.
    /// </summary>
    internal class WorksheetRow
    {
        private readonly string[] cells;

        public WorksheetRow(int columns)
        {
            this.cells = new string[columns];
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        public void SetCell(int column, string value)
        {
            this.cells[column] = value;
        }

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        public string GetCell(int column)
        {
            return this.cells[column];
        }
    }
}
