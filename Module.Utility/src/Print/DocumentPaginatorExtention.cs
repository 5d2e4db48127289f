/*
 * Prints a PrintableListView by building every page up front. The constructor takes the margins,
 * and the header and footer heights when their templates exist, off the usable body height. It
 * then builds a fresh collection view over the list's items, copying any group descriptions, and
 * calls CreatePages. CreatePages keeps calling CreatePage while the shared cursor mvCUrrentIndex
 * still points at an item. Each render call moves that cursor past the items that fit on the page.
 * GetPage only returns stored pages, so the page count is fixed once construction ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Module.Utility.Print
{
    public class DocumentPaginatorExtention : DocumentPaginator
    {
        #region Vars
        private readonly double mvPageHeight;
        private Thickness mvMargin;
        private readonly DocumentPaginatorSource mvSource;
        private Size mvHeaderSize;
        private Size mvFooterSize;
        private readonly PrintableListView mvList;
        private readonly ListCollectionView mvListView;
        private int mvCUrrentIndex;
        private List<DocumentPage> mvPages;
        private readonly string mvReportTitle;
        private readonly bool mvIsPageCount;
        private readonly int mvPageCioutn;
        private Size mvPageSize;
        #endregion Vars

        #region Prop
        public override bool IsPageCountValid { get { return mvIsPageCount; } }

        public override int PageCount { get { return mvPageCioutn; } }

        public sealed override Size PageSize { get { return mvPageSize; } set { mvPageSize = value; } }
        #endregion Prop

        #region Constructors

        public DocumentPaginatorExtention(PrintableListView listview, Thickness margin, Size printPageArea, string reportTitle)
        {
            mvReportTitle = reportTitle;
            mvList = listview;
            mvMargin = margin;

            // Example: an area 1056 high with top and bottom margins of 48 leaves 960, and a
            // templated header of 60 and footer of 40 then leave 860 for the body.
            mvPageHeight = printPageArea.Height - mvMargin.Top - mvMargin.Bottom;
            PageSize = printPageArea;

            mvHeaderSize = listview.HeaderSize;
            mvFooterSize = listview.FooterSize;

            if (listview.PageHeaderTemplate != null)
            {
                mvPageHeight -= mvHeaderSize.Height;
            }

            if (listview.PageFooterTemplate != null)
            {
                mvPageHeight -= mvFooterSize.Height;
            }

            var cvs = new CollectionViewSource();
            // When the items source is already a ListCollectionView, its underlying collection is
            // used, so the print view does not reuse that view's sort or filter settings.
            var lc = listview.ItemsSource as ListCollectionView;

            if (lc != null)
            {
                cvs.Source = lc.SourceCollection;
            }
            else
            {
                cvs.Source = listview.ItemsSource;
            }

            if (mvList.Group != null && mvList.Group.GroupDescriptions != null)
            {
                foreach (var gd in mvList.Group.GroupDescriptions)
                {
                    cvs.GroupDescriptions.Add(gd);
                }
            }

            if (mvList.Group != null)
            {
                // Both group counters are reset before paginating, because the grouped loop in
                // CreatePages tests GroupIndex against the group count.
                mvList.Group.GroupIndex = 0;
                mvList.Group.GroupPage = 0;
            }

            // CollectionViewSource creates its view from Source here, and grouping follows the
            // descriptions copied above.
            mvListView = cvs.View as ListCollectionView;
            CreatePages();

            // Pagination has already finished at this point, so the count is final and can be
            // reported as valid.
            mvPageCioutn = mvPages.Count;
            mvIsPageCount = true;
            mvSource = new DocumentPaginatorSource(this);

            if (mvListView != null)
            {
                // Pagination leaves the view's current position elsewhere, so it is moved back to
                // the first item afterwards.
                mvListView.MoveCurrentToFirst();
            }
        }
        #endregion Constructors

        #region DocumentPaginator Overripts

        public override IDocumentPaginatorSource Source { get { return mvSource; } }

        #endregion DocumentPaginator Overripts

        #region Method

        //paginate a ListCollectionView
        protected virtual void CreatePages()
        {
            mvPages = new List<DocumentPage>();
            int pageNo = 0;
            if (mvList.Group != null && mvList.Group.GroupDescriptions != null)
            {
                if (mvListView.Groups != null)
                {
                    foreach (CollectionViewGroup group in mvListView.Groups)
                    {
                        // The loop condition depends on mvCUrrentIndex and GroupIndex, and only
                        // CreatePage's render call changes them, so each pass must advance one of
                        // them for the loop to end.
                        while (mvCUrrentIndex <= group.ItemCount - 1 && mvList.Group.GroupIndex < mvListView.Groups.Count)
                        {
                            var page = CreatePage(pageNo);
                            mvPages.Add(page);
                            pageNo++;
                        }
                    }
                }
            }

            else
            {
                // Example: with 25 items and 10 fitting per page, pages start at cursor 0, 10 and
                // 20, and the cursor then reaches 25, which is past index 24, giving three pages.
                while (mvCUrrentIndex <= mvListView.Count - 1)
                {
                    var page = CreatePage(pageNo);
                    mvPages.Add(page);
                    pageNo++;
                }
            }
        }


        public override DocumentPage GetPage(int pageNumber)
        {
            // This is only a lookup into the prebuilt list, so a number outside 0 to PageCount-1
            // throws ArgumentOutOfRangeException.
            return mvPages[pageNumber];
        }

        protected virtual DocumentPage CreatePage(int pageNumber)
        {
            var page = new Page();
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // There are three rows: a fixed header row, a body row that takes the remaining
            // height, and a fixed footer row.
            grid.RowDefinitions[0].Height = new GridLength(mvHeaderSize.Height);
            grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            grid.RowDefinitions[2].Height = new GridLength(mvFooterSize.Height);
            BindingList<object> printedItems;

            var printPageArea = new Rect(0, 0, PageSize.Width - mvMargin.Left - mvMargin.Right, mvPageHeight);

            if (mvList.Group != null && mvList.Group.GroupDescriptions != null)
            {
                // Render lays out items from the cursor onward within printPageArea, advances the
                // cursor through ref, and returns the printed items through out for the header and
                // footer context.
                var toPrint = mvList.Group.Render(mvList.DataContext, mvListView, mvList.ReportBody, 150, ref mvCUrrentIndex, printPageArea,
                    out printedItems);
                grid.Children.Add(toPrint);
                Grid.SetRow(toPrint, 1);
            }

            else
            {

                // The ungrouped path lists the raw source collection on every page, so items print
                // in source order rather than the view's order.
                var toPrint = UiUtility.CreateListView(mvListView.SourceCollection.Cast<object>().ToList(), mvList.ReportBody, 150, ref mvCUrrentIndex, printPageArea, out printedItems);
                grid.Children.Add(toPrint);
                Grid.SetRow(toPrint, 1);
            }

            var header = new ContentControl() { Height = mvHeaderSize.Height, ContentTemplate = mvList.PageHeaderTemplate };
            grid.Children.Add(header);
            Grid.SetRow(header, 0);
            var footer = new ContentControl() { Height = mvFooterSize.Height, ContentTemplate = mvList.PageFooterTemplate };
            grid.Children.Add(footer);
            Grid.SetRow(footer, 2);
            page.Content = grid;

            // The page number is shifted to start at 1, and one context object is shared by the
            // header and the footer.
            var hfdc = new HeaderFooterDataContext(mvList.DataContext, pageNumber + 1, printedItems, mvReportTitle);
            header.Content = hfdc;
            footer.Content = hfdc;

            // The page is arranged inside the margins before being wrapped, so its layout is final
            // when DocumentPage captures it as a visual.
            page.Arrange(new Rect(
                    mvMargin.Left,
                    mvMargin.Top,
                    PageSize.Width - mvMargin.Left - mvMargin.Right,
                    PageSize.Height - mvMargin.Top - mvMargin.Bottom));

            return new DocumentPage(page);
        }
        #endregion Method
    }
}
