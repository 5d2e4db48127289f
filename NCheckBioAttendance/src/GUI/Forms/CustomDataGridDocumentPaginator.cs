using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using NCheck.Core.Model;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// The pages PrintPreview writes into its XPS preview: the title, subtitle and extra title lines, then the rows of
    /// the report grid (a DataGrid, or a ListView with a GridView) as a table, its column headers on every page when
    /// repeatTableHeader is set. A column without a binding (the report's formatted time and date columns) prints
    /// through its cell template, as the grid shows it.
    /// </summary>
    public class CustomDataGridDocumentPaginator : DocumentPaginator
    {
        /// <summary>
        /// Every line on a page (title line, header or item row) is budgeted at this fixed height.
        /// Paging counts rows against it and never measures them, so content taller than a row is
        /// not moved to the next page.
        /// </summary>
        private const double RowHeight = 20;

        private readonly List<string> _headers = new List<string>();
        private readonly List<BindingBase> _bindings = new List<BindingBase>();
        private readonly List<DataTemplate> _templates = new List<DataTemplate>();
        private readonly List<object> _items;
        private readonly string _title;
        private readonly string _subTitle;
        private readonly List<string> _additionalTitleData;
        private readonly Thickness _margin;
        private readonly bool _repeatTableHeader;
        private readonly ResourceDictionary _resources;
        private Size _pageSize;
        private int _rowsPerPage;

        public CustomDataGridDocumentPaginator(DataGrid source, string title, string subTitle, List<string> additionalTitleData, Size pageSize, Thickness margin, bool repeatTableHeader, ResourceDictionary resources, ReportType reportType)
            : this(source.Items, title, subTitle, additionalTitleData, pageSize, margin, repeatTableHeader, resources, reportType)
        {
            // Only visible columns are taken, in display order, so the printout follows the
            // on-screen column layout rather than declaration order.
            foreach (var column in source.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex))
            {
                _headers.Add(Convert.ToString(column.Header));
                var boundColumn = column as DataGridBoundColumn;
                // The three lists get one entry per column and stay aligned by index. A column
                // that is not bound holds null in _bindings, and one that is not a template column
                // holds null in _templates.
                _bindings.Add(boundColumn != null ? boundColumn.Binding : null);
                _templates.Add((column as DataGridTemplateColumn)?.CellTemplate);
            }
        }

        public CustomDataGridDocumentPaginator(ListView source, string title, string subTitle, List<string> additionalTitleData, Size pageSize, Thickness margin, bool repeatTableHeader, ResourceDictionary resources, ReportType reportType)
            : this(source.Items, title, subTitle, additionalTitleData, pageSize, margin, repeatTableHeader, resources, reportType)
        {
            var gridView = source.View as GridView;
            if (gridView != null)
            {
                // GridView columns are taken in collection order and none is skipped. If View is
                // not a GridView, no columns are added and rows print with no cells.
                foreach (var column in gridView.Columns)
                {
                    _headers.Add(Convert.ToString(column.Header));
                    _bindings.Add(column.DisplayMemberBinding);
                    _templates.Add(column.CellTemplate);
                }
            }
        }

        private CustomDataGridDocumentPaginator(IEnumerable items, string title, string subTitle, List<string> additionalTitleData, Size pageSize, Thickness margin, bool repeatTableHeader, ResourceDictionary resources, ReportType reportType)
        {
            // The items are copied once, so pages are cut from this snapshot. Later changes to the
            // grid's items do not reach the printout.
            _items = items.Cast<object>().ToList();
            _title = title;
            _subTitle = subTitle;
            _additionalTitleData = additionalTitleData ?? new List<string>();
            _margin = margin;
            _repeatTableHeader = repeatTableHeader;
            _resources = resources;
            // This goes through the property so rows per page are computed. It must follow the
            // _additionalTitleData and _margin assignments, because the setter reads both.
            PageSize = pageSize;
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            // There is always at least one page, even with no items. For example, 45 items at 20
            // rows per page give 3 pages.
            get { return Math.Max(1, (int)Math.Ceiling(_items.Count / (double)_rowsPerPage)); }
        }

        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                // Three lines cover the title, the subtitle and the blank spacer, plus one per
                // extra title line. The RowHeight subtracted below is the column header row.
                // Example: height 1056, margins 48 and 48, two extra lines give a title of 100 and
                // a table of 1056 - 96 - 100 - 20 = 840, so 42 rows.
                double titleHeight = (3 + _additionalTitleData.Count) * RowHeight;
                double tableHeight = _pageSize.Height - _margin.Top - _margin.Bottom - titleHeight - RowHeight;
                // The floor of 1 keeps PageCount from dividing by zero when the title block fills
                // the page.
                _rowsPerPage = Math.Max(1, (int)(tableHeight / RowHeight));
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            var page = new StackPanel
            {
                Width = _pageSize.Width - _margin.Left - _margin.Right,
                Margin = _margin
            };
            if (_resources != null)
            {
                page.Resources = _resources;
            }
            // On later pages without repeatTableHeader the title is left out, but the row budget
            // still reserves its space.
            if (pageNumber == 0 || _repeatTableHeader)
            {
                page.Children.Add(new TextBlock { Text = _title, FontSize = 16, FontWeight = FontWeights.Bold });
                page.Children.Add(new TextBlock { Text = _subTitle });
                foreach (var line in _additionalTitleData)
                {
                    page.Children.Add(new TextBlock { Text = line });
                }
                page.Children.Add(new TextBlock());
            }

            var table = new Grid();
            foreach (var header in _headers)
            {
                // Default columns are star-sized, so all columns share the printable width
                // equally.
                table.ColumnDefinitions.Add(new ColumnDefinition());
            }
            if (pageNumber == 0 || _repeatTableHeader)
            {
                AddRow(table, _headers.Select(h => (UIElement)new TextBlock { Text = h, FontWeight = FontWeights.Bold }).ToList());
            }
            foreach (var item in _items.Skip(pageNumber * _rowsPerPage).Take(_rowsPerPage))
            {
                var cells = new List<UIElement>();
                for (int i = 0; i < _bindings.Count; i++)
                {
                    // The template is used only when the column has no binding. A column with
                    // neither still gets an empty cell, so later columns keep their places.
                    if (_bindings[i] == null && _templates[i] != null)
                    {
                        cells.Add(new ContentPresenter { Content = item, ContentTemplate = _templates[i] });
                        continue;
                    }
                    var cell = new TextBlock { DataContext = item, TextTrimming = TextTrimming.CharacterEllipsis };
                    if (_bindings[i] != null)
                    {
                        cell.SetBinding(TextBlock.TextProperty, _bindings[i]);
                    }
                    cells.Add(cell);
                }
                AddRow(table, cells);
            }
            page.Children.Add(table);

            // The panel is in no window, so layout is run by hand here. Without Measure and
            // Arrange the page has no size to print.
            page.Measure(_pageSize);
            page.Arrange(new Rect(new Point(0, 0), _pageSize));
            page.UpdateLayout();
            return new DocumentPage(page, _pageSize, new Rect(_pageSize), new Rect(new Point(_margin.Left, _margin.Top), page.RenderSize));
        }

        private static void AddRow(Grid table, IList<UIElement> cells)
        {
            table.RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowHeight) });
            for (int i = 0; i < cells.Count; i++)
            {
                Grid.SetRow(cells[i], table.RowDefinitions.Count - 1);
                Grid.SetColumn(cells[i], i);
                table.Children.Add(cells[i]);
            }
        }
    }
}
