namespace Module.Utility.Model
{
    /// <summary>
    /// Plain holder for one news text; it raises no change notification, so bound screens do not
    /// see later assignments.
    /// </summary>
    public class News
    {
        private string _value;
        /// <summary>
        /// Get and Set the news
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
