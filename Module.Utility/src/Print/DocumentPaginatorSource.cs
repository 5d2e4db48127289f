using System.Windows.Documents;

namespace Module.Utility.Print
{
    /// <summary>
    ///     DocumentPaginatorSource Source - provide an abstraction for a class that provides a paginator,
    ///     implements interface IDocumentPaginatorSource.
    /// </summary>
    public class DocumentPaginatorSource : IDocumentPaginatorSource
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DocumentPaginatorSource" /> class.
        /// </summary>
        /// <param name="documentPaginator">The document paginator.</param>
        public DocumentPaginatorSource(DocumentPaginatorExtention documentPaginator)
        {
            // Holds the paginator that created this source, so the paginator and its source point
            // at each other and DocumentPaginator.Source returns this object.
            DocumentPaginator = documentPaginator;
        }

        /// <summary>
        ///     Gets the document paginator.
        /// </summary>
        /// <value>The document paginator.</value>
        public DocumentPaginator DocumentPaginator { get; private set; }
    }
}
