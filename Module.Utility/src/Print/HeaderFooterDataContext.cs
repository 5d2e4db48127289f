using System.ComponentModel;

namespace Module.Utility.Print
{
    /// <summary>
    /// Content of a printed page's header and footer: the list's data context, the page number
    /// (from 1), the items on the page and the report title, as
    /// DocumentPaginatorExtention fills it.
    /// </summary>
    public class HeaderFooterDataContext
    {
        public HeaderFooterDataContext(object dataContext, int pageNumber, BindingList<object> printedItems, string reportTitle)
        {
            DataContext = dataContext;
            PageNumber = pageNumber;
            PrintedItems = printedItems;
            ReportTitle = reportTitle;
        }

        public object DataContext { get; private set; }

        public int PageNumber { get; private set; }

        public BindingList<object> PrintedItems { get; private set; }

        public string ReportTitle { get; private set; }
    }
}
