namespace g42caelsSunCVrXC2r
{
    /// <summary>
    /// One row of <see cref="Module.Utility.Util.WorksheetData"/>: a fixed number of cell values.
    /// Written from its uses in WorksheetData (the member names are those the file calls).
    /// </summary>
    internal class Paq1uyJ8vGA5yDkGK2
    {
        private readonly string[] cells;

        public Paq1uyJ8vGA5yDkGK2(int columns)
        {
            this.cells = new string[columns];
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        public void gIKl48xPPr(int column, string value)
        {
            this.cells[column] = value;
        }

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        public string RCUlWb13lD(int column)
        {
            return this.cells[column];
        }
    }
}
