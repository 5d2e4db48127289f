using System.Windows;
using System.Windows.Controls;

namespace Module.Utility.Print
{
    /// <summary>
    /// A ListView that can be printed page by page through <see cref="DocumentPaginatorExtention"/>:
    /// it carries the page header and footer templates and their sizes, the template each printed
    /// row is drawn with, and the grouping to print by. On screen it is a plain ListView.
    /// NCheckBioAttendance's DataGridBase.xaml uses it.
    /// </summary>
    public class PrintableListView : ListView
    {
        public static readonly DependencyProperty HeaderSizeProperty =
            DependencyProperty.Register("HeaderSize", typeof(Size), typeof(PrintableListView), new PropertyMetadata(new Size(0, 50)));

        public static readonly DependencyProperty FooterSizeProperty =
            DependencyProperty.Register("FooterSize", typeof(Size), typeof(PrintableListView), new PropertyMetadata(new Size(0, 30)));

        public static readonly DependencyProperty PageHeaderTemplateProperty =
            DependencyProperty.Register("PageHeaderTemplate", typeof(DataTemplate), typeof(PrintableListView));

        public static readonly DependencyProperty PageFooterTemplateProperty =
            DependencyProperty.Register("PageFooterTemplate", typeof(DataTemplate), typeof(PrintableListView));

        public static readonly DependencyProperty ReportBodyProperty =
            DependencyProperty.Register("ReportBody", typeof(DataTemplate), typeof(PrintableListView));

        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.Register("Group", typeof(PrintGroup), typeof(PrintableListView));

        /// <summary>
        /// Size of the page header row.
        /// </summary>
        public Size HeaderSize
        {
            get { return (Size)GetValue(HeaderSizeProperty); }
            set { SetValue(HeaderSizeProperty, value); }
        }

        /// <summary>
        /// Size of the page footer row.
        /// </summary>
        public Size FooterSize
        {
            get { return (Size)GetValue(FooterSizeProperty); }
            set { SetValue(FooterSizeProperty, value); }
        }

        /// <summary>
        /// Template of the page header; its content is a <see cref="HeaderFooterDataContext"/>.
        /// </summary>
        public DataTemplate PageHeaderTemplate
        {
            get { return (DataTemplate)GetValue(PageHeaderTemplateProperty); }
            set { SetValue(PageHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Template of the page footer; its content is a <see cref="HeaderFooterDataContext"/>.
        /// </summary>
        public DataTemplate PageFooterTemplate
        {
            get { return (DataTemplate)GetValue(PageFooterTemplateProperty); }
            set { SetValue(PageFooterTemplateProperty, value); }
        }

        /// <summary>
        /// Template each printed row is drawn with.
        /// </summary>
        public DataTemplate ReportBody
        {
            get { return (DataTemplate)GetValue(ReportBodyProperty); }
            set { SetValue(ReportBodyProperty, value); }
        }

        /// <summary>
        /// Grouping to print by; null prints the items as one list.
        /// </summary>
        public PrintGroup Group
        {
            get { return (PrintGroup)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }
    }
}
