/*
 * Hosts a list view whose columns are built at run time from a DataMember's binding paths and
 * headers, and offers grouping, header-click sorting, date filters (range, single day, week,
 * month) and paging controls over an ICollectionView held in Source. The constructor builds two
 * parallel column sets, fills the grouping combo box and works out the current week's start.
 * LoadData then fills Source (from the administrator service for UserGroups) and refreshes the
 * paging labels. The date buttons either filter Source in place by reading the date column through
 * reflection, or, when the control was built with callBackDateRange, pass the chosen dates to the
 * parent through the public delegate fields. Sorting reloads through LoadData before applying the
 * new sort, and the paging buttons move _currentPageIndex and call LoadData again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Module.Utility;
using Module.Utility.CommonControls;
using NCheck.Core.Model.Custom;
using NCheckBioAttendance.Util;
using NCheckBioAttendance.Shared;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using Module.Utility.Converters;
using Module.Utility.Util;
using NCheckBioAttendance.Properties;
using UtilityResources = Module.Utility.Resources.Resources;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for DataGridBase.xaml
    /// </summary>
    public partial class DataGridBase : UserControl
    {
        #region Delegates

        /// <summary>
        /// Delegate parameterized call back.
        /// </summary>
        /// <param name="startDate">date</param>
        public delegate void SetParameterDateDelegate(DateTime startDate);

        /// <summary>
        /// Delegate parameterized call back.
        /// </summary>
        /// <param name="startDate">date</param>
        public delegate void SetParameterMonthDelegate(DateTime startDate);

        /// <summary>
        /// Delegate parameterized call back.
        /// </summary>
        /// <param name="startDate">start of range</param>
        /// <param name="endDate">end of range</param>
        public delegate void SetParameterValueDelegate(DateTime startDate, DateTime endDate);


        /// <summary>
        /// Delegate parameterized call back.
        /// </summary>
        /// <param name="startDate">start of week</param>
        public delegate void SetParameterWeeklyDelegate(DateTime startDate);

        #endregion Delegates

        #region Properties
        /// <summary>
        /// Gets or sets grid data source
        /// </summary>
        public ICollectionView Source { get; set; }


        /// <summary>
        /// Write-only; stores the value in _firstDate, the same field the constructor fills from a
        /// non-null startDate.
        /// </summary>
        public DateTime FirstDate
        {
            set { _firstDate = value; }
        }

        private DateTime _fromDate;
        /// <summary>
        /// The value is stored before it is checked, so a rejected date still stays in _fromDate
        /// after the ApplicationException. The range check reads toDate, which starts at
        /// DateTime.MinValue, so setting fromDate before toDate throws for any real date; set
        /// toDate first. A date later than DateTime.Now (time of day included) is rejected, so
        /// today at midnight is accepted.
        /// </summary>
        public DateTime fromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
                if (value > DateTime.Now)
                {
                    throw new ApplicationException("Please, enter date before Now");
                }

                if (_fromDate > toDate)
                {
                    throw new ApplicationException("Please select a valid date range");
                }
            }
        }

        private DateTime _toDate;
        /// <summary>
        /// Uses the same store-then-check pattern as fromDate. While fromDate is still at its
        /// default MinValue the range check passes, which is why setting toDate and then fromDate
        /// works.
        /// </summary>
        public DateTime toDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
                if (value > DateTime.Now)
                {
                    throw new ApplicationException("Please, enter date before Now");
                }

                if (fromDate > _toDate)
                {
                    throw new ApplicationException("Please select a valid date range");
                }
            }
        }

        /// <summary>
        /// Write-only counterpart of FirstDate, storing into _endDate.
        /// </summary>
        public DateTime EndDate
        {
            set { _endDate = value; }
        }

        #endregion


        #region Private Member variables

        /// <summary>
        /// When true, the search buttons only pass the chosen dates to the parent's callbacks and
        /// never filter Source themselves.
        /// </summary>
        private readonly bool _callBackDateRange;
        /// <summary>
        /// First day of the week currently shown on ButtonWeek, truncated to midnight; handed to
        /// WeekControl and to SetWeeklyCallback.
        /// </summary>
        private DateTime _startDate;
        /// <summary>
        /// Decides how LoadData and FetchCount fetch rows; Logs and RawEventReportForAll hide
        /// paging and are the only types that react to header clicks.
        /// </summary>
        private readonly ListViewType _type;
        /// <summary>
        /// Header texts of the built columns, in column order.
        /// </summary>
        private readonly List<string> _columnList;
        private DateTime _firstDate;
        private DateTime _endDate;
        private readonly long _userId;
        /// <summary>
        /// Number of pages, rounded up from _totCount / _pageSize by LoadData.
        /// </summary>
        private int _totalPage;
        /// <summary>
        /// Zero-based page index; changed only by the paging buttons and read by DisplayPagingInfo.
        /// </summary>
        private int _currentPageIndex;
        /// <summary>
        /// Binding path of the last sorted column; it keeps its value between clicks.
        /// </summary>
        private string _header = string.Empty;
        /// <summary>
        /// Rows per page, read once from MetaData.GridRowsPerPage and used for page counts and
        /// paging labels.
        /// </summary>
        private readonly int _pageSize = Module.Utility.Util.MetaData.GridRowsPerPage;
        /// <summary>
        /// Row count from the last FetchCount call.
        /// </summary>
        private int _totCount;

        /// <summary>
        /// Delegate fields set by the parent; each is invoked only when it is non-null.
        /// </summary>
        public SetParameterValueDelegate SetDateRangeCallback;
        public SetParameterDateDelegate SetDateCallback;
        public SetParameterWeeklyDelegate SetWeeklyCallback;
        public SetParameterMonthDelegate SetMonthCallback;

        private ListSortDirection _sortDirection;
        /// <summary>
        /// Property name that the date filters read through reflection and sort on.
        /// </summary>
        private readonly string _dateColumn;
        /// <summary>
        /// Header that currently shows the sort arrow; used to toggle direction and to clear the
        /// arrow when a different header is clicked.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        #endregion
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="dataMember">generated class with runtime inheritance</param> 
        /// <param name="type">List view type</param>
        /// <param name="userId">logged user id</param>
        /// <param name="startDate">start date nullable</param>
        /// <param name="endDate">end date nullable</param>
        /// <param name="dateColumn">date range column value</param>
        /// <param name="callBackDateRange">flag to trigger datelistcall</param>
        public DataGridBase(DataMember dataMember, string dateColumn, ListViewType type, long userId, DateTime? startDate, DateTime? endDate, bool callBackDateRange = false)
        {
            #region Initialize
            // Must run first, because the named elements used below (PagingCanvas, ButtonWeek,
            // CmbGroups, BodyView and so on) exist only after the XAML is loaded.
            InitializeComponent();

            var date = DateTime.Now;
           
            // Steps back to the configured first day of the week. Adding 7 before % 7 keeps the
            // offset in 0..6: on a Wednesday (3) with Monday (1) first, (3 - 1 + 7) % 7 = 2 goes
            // back two days; on a Sunday (0) it gives (0 - 1 + 7) % 7 = 6.
            date = date.AddDays(-(((int)DateTime.Today.DayOfWeek - (int)StaticData.FirstDayOfWeek + 7) % 7));
            _startDate = date.Date;
            _userId = userId;

            // Null dates leave _firstDate and _endDate at DateTime.MinValue.
            if (startDate != null)
            {
                _firstDate = (DateTime)startDate;
            }

            if (endDate != null)
            {
                _endDate = (DateTime)endDate;
            }

            _type = type;
           
            // Paging is hidden for these two types, and LoadData also leaves its visibility alone
            // for them.
            if (_type == ListViewType.Logs || _type == ListViewType.RawEventReportForAll)
            {
                PagingCanvas.Visibility = Visibility.Hidden;
            }
            var firstDay = new DateTime(_startDate.Year, _startDate.Month, 1);
            // Week of the month is counted from day 1 in blocks of seven days, not by calendar
            // rows: days 1 to 7 give week 1, day 8 gives week 2, and day 15 gives (14 / 7) + 1 =
            // 3.
            var weekNumber = (int)Math.Truncate(_startDate.Subtract(firstDay).TotalDays / 7) + 1;
            ButtonWeek.Content = string.Format("week {0} of {1} {2}", weekNumber, _startDate.ToString("MMMM"),
                _startDate.Year);

            _callBackDateRange = callBackDateRange;
            _columnList = new List<string>();
            _dateColumn = dateColumn;
            // Shows the raw property name until the loop below finds the matching column and
            // replaces DateRangeColumnName with its header.
            DateColumnName.Content = dateColumn;
            DateRangeColumnName.Content = dateColumn;

            #endregion


            #region Build Grid stuffs

            var i = 0;
            // Headers and ValueTypes are read with the same index i as ColumnBindingAttributes, so
            // they must have at least as many entries, in the same order.
            foreach (var prop in dataMember.ColumnBindingAttributes)
            {
                // Each property gets two columns: this one goes into the HeaderView GridView held
                // in BaseListView's resources, and the second into BodyView.
                var gridColum = new GridViewColumn
                {
                    Width = Double.NaN
                };

                var gridViewColumn = new GridViewColumn
                {
                    Width = Double.NaN
                };

                // A comma-separated entry such as "A,B" becomes one MultiBinding over each path,
                // combined by NameMultiValueConverter; the same MultiBinding instance is set on
                // both columns.
                if (prop.Split(',').Length > 1)
                {
                    var multiBinding = new MultiBinding
                    {
                        Converter = new NameMultiValueConverter()
                    };

                    foreach (var p in prop.Split(','))
                    {
                        multiBinding.Bindings.Add(new Binding(p));
                    }
                    gridColum.DisplayMemberBinding = multiBinding;
                    gridViewColumn.DisplayMemberBinding = multiBinding;
                }
                else
                {
                    gridColum.DisplayMemberBinding = new Binding(prop);
                    gridViewColumn.DisplayMemberBinding = new Binding(prop);
                }

                // prop is compared whole, so a comma-separated entry matches only when dateColumn
                // is that same full string.
                if (prop.Equals(dateColumn))
                {
                    DateRangeColumnName.Content = dataMember.Headers[i];
                }
                gridColum.Header = dataMember.Headers[i];
                gridViewColumn.Header = dataMember.Headers[i];

                ((GridView)BaseListView.Resources["HeaderView"]).Columns.Add(gridColum);

                BodyView.Columns.Add(gridViewColumn);

                _columnList.Add(gridColum.Header.ToString());

                if (dataMember.ValueTypes[i] == typeof(string) ||
                    dataMember.ValueTypes[i] == typeof(Enum) ||
                    dataMember.ValueTypes[i] == typeof(long))
                {
                    var item = new ComboBoxItem();
                    item.Content = gridColum.Header.ToString();
                    item.Tag = prop;
                }

                // Every column, whatever its value type, is offered for grouping; Tag carries the
                // binding path that ButtonGroup_Click groups by.
                var cnt = new ComboBoxItem
                {
                    Content = gridColum.Header.ToString(),
                    Tag = prop
                };
                CmbGroups.Items.Add(cnt);
                i++;
            }

            // Preselects the first column so grouping has a choice at once; with no columns the
            // combo box stays empty.
            if (CmbGroups.Items.Count > 0)
                CmbGroups.SelectedIndex = 0;


            // The range filter is shown only when a date column was named.
            DateRangeFilterGroup.Visibility = !String.IsNullOrEmpty(dateColumn) ? Visibility.Visible : Visibility.Collapsed;
            #endregion

        }


        /// <summary>
        /// Event grid view header on click
        /// </summary>
        /// <param name="sender">Grid Header</param>
        /// <param name="e">Event Argument</param>
        private void ListView_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Only Logs and RawEventReportForAll respond; for other types a header click does
                // nothing.
                if (_type == ListViewType.Logs || _type == ListViewType.RawEventReportForAll)
                {

                    var headerClicked = e.OriginalSource as GridViewColumnHeader;

                    // Clicks that reach this handler without coming from a header are ignored.
                    if (headerClicked == null) return;

                    // The padding header fills the space to the right of the last column and has
                    // no column to sort.
                    if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                    {
                        ListSortDirection direction;
                        // A newly clicked header starts ascending, and clicking the same header
                        // again flips the direction: Ascending, then Descending, then Ascending.
                        if (!Equals(headerClicked, _lastHeaderClicked))
                        {
                            direction = ListSortDirection.Ascending;
                        }
                        else
                        {
                            direction = _sortDirection == ListSortDirection.Ascending
                                ? ListSortDirection.Descending
                                : ListSortDirection.Ascending;
                        }

                        if (direction == ListSortDirection.Ascending)
                        {
                            headerClicked.Column.HeaderTemplate =
                                Resources["ArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            headerClicked.Column.HeaderTemplate =
                                Resources["ArrowDown"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header 
                        if (_lastHeaderClicked != null && !Equals(_lastHeaderClicked, headerClicked))
                        {
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = headerClicked;
                        _sortDirection = direction;

                        // The sort key is the column's binding path; for a MultiBinding column the
                        // first inner binding decides, so "A,B" sorts by A.
                        if (headerClicked.Column.DisplayMemberBinding is Binding)
                        {
                            var b = headerClicked.Column.DisplayMemberBinding as Binding;
                            if (b != null) _header = b.Path.Path;
                        }
                        else
                        {
                            var binding = headerClicked.Column.DisplayMemberBinding as MultiBinding;
                            if (binding != null)
                            {
                                var bind = (Binding)binding.Bindings[0];
                                _header = bind.Path.Path;
                            }
                        }
                        // With no path found here and none left from an earlier click, nothing is
                        // reloaded or sorted.
                        if (string.IsNullOrEmpty(_header)) return;

                        // The reload runs before the sort, and the sort descriptions are cleared
                        // first so that only one sort key is active.
                        LoadData();
                        if (Source != null && Source.CanSort)
                        {
                            Source.SortDescriptions.Clear();
                            Source.SortDescriptions.Add(new SortDescription(_header, direction));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Group grid items by selected column
        /// </summary>
        /// <param name="sender">Button Group</param>
        /// <param name="e">Event argument</param>
        private void ButtonGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a selection an error box is shown and the current grouping is left
                // unchanged.
                if (CmbGroups.SelectedItem == null)
                {
                    MessageBoxHelper.Show(UtilityResources.Message, UtilityResources.PleaseSelect, MessageBoxHelperButtons.OK, MessageBoxHelperImage.Error);
                    return;
                }
                // Only one grouping level is kept, because earlier groups are cleared before the
                // new one is added. A null Source makes this throw, and the catch below logs it.
                Source.GroupDescriptions.Clear();


                var tag = ((ComboBoxItem)CmbGroups.SelectedItem).Tag.ToString();

                // The Tag is the binding path of the chosen column, so the view groups items on
                // that property.
                Source.GroupDescriptions.Add(new PropertyGroupDescription(string.Format(CultureInfo.InvariantCulture, "{0}", tag)));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Clear Goup by
        /// </summary>
        /// <param name="sender">Button ClearGroup</param>
        /// <param name="e">Event Argument</param>
        private void ButtonClearGroup_Click(object sender, RoutedEventArgs e)
        {
            // Unlike ButtonGroup_Click there is no try block here, so Source must already be set.
            Source.GroupDescriptions.Clear();
        }

        private void LvItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == null) return;

            var item = ((ListView)sender).ContainerFromElement(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Load items
        /// </summary>
        /// <param name="dt">Converts Datatable into list of objects</param>
        public ObservableCollection<object> LoadItems(DataTable dt)
        {
            // Each DataRow becomes its object[] of cell values in column order; an empty table
            // gives an empty collection.
            var items = new ObservableCollection<object>();

            foreach (DataRow row in dt.Rows)
            {
                items.Add(row.ItemArray);
            }


            return items;
        }

        private void DisplayPagingInfo()
        {
            // Shows the one-based row range of the current page. With a page size of 20, page
            // index 2 and 45 rows, this first text reads 41 to 60 of 45; because 45 < 60 the upper
            // bound is then replaced by the total, giving 41 to 45 of 45.
            var pagingInfoDisplay = $"{UtilityResources.Displaying} {_currentPageIndex * _pageSize + 1} {UtilityResources.To} {(_currentPageIndex + 1) * _pageSize} {UtilityResources.Of} {_totCount}";

            if (_totCount < (_currentPageIndex + 1) * _pageSize)
            {
                pagingInfoDisplay = $"{UtilityResources.Displaying} {_currentPageIndex * _pageSize + 1} {UtilityResources.To} {_totCount} {UtilityResources.Of} {_totCount}";
            }
            lblPagingInfo.Content = pagingInfoDisplay;
            // The page number is shown one-based.
            LblPageNumber.Content = UtilityResources.Page + @" " + (_currentPageIndex + 1);
        }

        /// <summary>
        /// Toggles loading animation
        /// </summary>
        /// <param name="visible">true/false</param>
        private void SetLoadingAnimation(bool visible)
        {
            if (visible)
            {
                LoadingControl.Visibility = Visibility.Visible;
                LoadingText.Text = UtilityResources.Loading;
                // Disabling the whole control blocks input while loading; the false branch enables
                // it again.
                IsEnabled = false;
            }
            else
            {
                LoadingControl.Visibility = Visibility.Collapsed;
                LoadingText.Text = string.Empty;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Parent uUser Control calling this method
        /// </summary>
        public void LoadData()
        {
            try
            {
             
                // For other types Source is dropped, so if the fetch below fails Source stays
                // null. Logs and RawEventReportForAll keep their current Source, which
                // ListView_Click sorts right after calling this method.
                if (_type != ListViewType.Logs && _type != ListViewType.RawEventReportForAll)
                    Source = null;
                // The count comes from its own service call, separate from the data fetch below.
                _totCount = FetchCount();
                // Rounds up: 45 rows at 20 per page gives 45 / 20 = 2, and the remainder 5 adds a
                // third page; 40 rows give exactly 2.
                _totalPage = _totCount / _pageSize;

                if (_totCount % _pageSize != 0)
                    _totalPage++;

                switch (_type)
                {
                    case ListViewType.UserGroups:
                        IList<UserGroupWithTasks> userGroupList = new List<UserGroupWithTasks>();
                        var cultureInfo = CultureInfo.InvariantCulture;
                        // Groups are fetched for the configured customer and the ClientAdmin role.
                        // On a non-Ok code the list stays empty, so the grid is bound to an empty
                        // view.
                        var data = ServiceManager.AdministratorService.GetUserGroupByRole(Settings.Default.CustomerId.ToString(cultureInfo), UserGroupRole.ClientAdmin.ToString());
                        if (data.Code == ReturnCode.Ok)
                        {
                            userGroupList = data.ReturnValue.ToList();
                        }
                        if (userGroupList != null)
                        {
                            // GetDefaultView returns the view WPF binding uses for this list.
                            // Making it the DataContext lets the XAML bind to it, and the sorting,
                            // grouping and filtering in this class all act on that view.
                            Source = CollectionViewSource.GetDefaultView(userGroupList);
                            DataContext = Source;
                        }

                        break;

                    // These types load nothing here; for Policies, Source stays null after the
                    // reset above.
                    case ListViewType.Policies:
                    case ListViewType.Logs:
                    case ListViewType.RawEventReportForAll:
                        break;
                }
               
                SetLoadingAnimation(false);

                // The paging bar is shown only when the rows exceed one page.
                if (_type != ListViewType.Logs && _type != ListViewType.RawEventReportForAll)
                    PagingCanvas.Visibility = _totCount <= _pageSize
                        ? Visibility.Collapsed
                        : Visibility.Visible;

                DisplayPagingInfo();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; if the failure happens before
                // SetLoadingAnimation, the loading state is left as it was.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private int FetchCount()
        {
            try
            {
                // Only UserGroups returns a real count. Policies and a non-Ok reply fall through
                // to 0. Every other type, Logs and RawEventReportForAll included, hits the default
                // branch, and its exception is logged before 0 is returned.
                switch (_type)
                {
                    default:
                        throw new Exception("Not implemented");

                    case ListViewType.UserGroups:
                        var cultureInfo = CultureInfo.InvariantCulture;
                        var data = ServiceManager.AdministratorService.GetUserGroupByRole(Settings.Default.CustomerId.ToString(cultureInfo), UserGroupRole.ClientAdmin.ToString());
                        if (data.Code == ReturnCode.Ok)
                        {
                            return data.ReturnValue.ToList().Count;
                        }
                        break;
                    case ListViewType.Policies:
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            return 0;
        }


        /// <summary>
        /// Determine start and end of week
        /// </summary>
        /// <param name="date">monday of that week</param>
        public void SetselectedDates(DateTime date)
        {
            var selectedDates = new List<DateTime>();
            // Offset from the configured first day: a Friday (5) with Monday (1) first gives 4, so
            // startDate is the Monday four days earlier.
            var d = (int)date.DayOfWeek - (int)StaticData.FirstDayOfWeek;
            var startDate = date.AddDays(-d);
            selectedDates.Add(startDate);
        }

        /// <summary>
        /// Back from week control
        /// </summary>
        /// <param name="startDate">selected date</param>
        private void SetWeeklyCallbackCalandar(DateTime startDate)
        {
            // Called back by WeekControl when a week is picked. The label uses the picked date as
            // given, while _startDate is moved back to the first day of that week at midnight with
            // the same modulo step as the constructor.
            var firstDay = new DateTime(startDate.Year, startDate.Month, 1);
            var weekNumber = (int)Math.Truncate(startDate.Subtract(firstDay).TotalDays / 7) + 1;
            ButtonWeek.Content = string.Format("week {0} of {1} {2}", weekNumber, startDate.ToString("MMMM"), startDate.Year);
            _startDate = startDate.AddDays(-(((int)startDate.DayOfWeek - (int)StaticData.FirstDayOfWeek + 7) % 7)).Date;
            // The callback receives the picked date itself, not the normalised _startDate.
            SetWeeklyCallback?.Invoke(startDate);

            
        }
        private void ButtonSearch_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // In callback mode both pickers must hold a date, otherwise nothing is sent; in
                // this mode Source is never filtered.
                if (_callBackDateRange)
                {
                    if (ToDatePicker.SelectedDate != null)
                    {
                        if (FromDatePicker.SelectedDate != null && SetDateRangeCallback != null)
                        {
                            SetDateRangeCallback(FromDatePicker.SelectedDate.Value, ToDatePicker.SelectedDate.Value);
                        }
                    }
                    return;
                }

                // Sorting by the date column makes the filtered rows appear in date order; Source
                // can be null when LoadData has produced no view.
                if (Source != null && Source.CanSort)
                {
                    Source.SortDescriptions.Clear();
                    Source.SortDescriptions.Add(new SortDescription(_dateColumn, ListSortDirection.Ascending));
                }

                if (Source != null)
                {
                    Source.Filter =
                        item =>
                        {
                            if (item == null) return false;
                            // Reads the date column by name through reflection on each item's
                            // runtime type. Both ends of the range are inclusive. A comparison
                            // against an empty picker is false under lifted nullable comparison,
                            // so every row is hidden while either picker is empty.
                            var propertyInfo = item.GetType().GetProperty(_dateColumn);
                            var dateTime = (DateTime)propertyInfo.GetValue(item, null);
                            return dateTime <= ToDatePicker.SelectedDate && dateTime >= FromDatePicker.SelectedDate;
                        };


                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void FromDatePicker_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The future-date check runs only when both pickers hold a date; a date after today
            // shows an error and stops before searching. Otherwise the search runs with null
            // sender and arguments, which ButtonSearch_OnClick does not read.
            if (ToDatePicker.SelectedDate != null)
            {
                if (FromDatePicker.SelectedDate != null)
                    if (FromDatePicker.SelectedDate.Value > DateTime.Today ||
                        ToDatePicker.SelectedDate.Value > DateTime.Today)
                    {
                        MessageBoxHelper.Show(UtilityResources.Message, UtilityResources.PleaseSelectPastDate,
                            MessageBoxHelperButtons.OK, MessageBoxHelperImage.Error);
                        return;
                    }
            }

            ButtonSearch_OnClick(null, null);
        }

        private void BaseListView_OnMouseUp(object sender, MouseButtonEventArgs e)
        { 
            
        }

        /// <summary>
        /// clear selection
        /// </summary>
        /// <param name="sender">listview</param>
        /// <param name="e">mouse event argument</param>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse-down here drops any selection in BaseListView.
            if (BaseListView.SelectedItems != null && BaseListView.SelectedItems.Count > 0)
                BaseListView.UnselectAll();
        }

        /// <summary>
        /// On date button click listener
        /// </summary>
        /// <param name="sender">calendar date button</param>
        /// <param name="e">window event args</param>
        private void ButtonSearchDate_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // In callback mode the chosen day is only passed on, and Source is left untouched.
                if (_callBackDateRange)
                {
                    if (FromDatePicker1.SelectedDate != null && SetDateCallback != null)
                    {
                        SetDateCallback(FromDatePicker1.SelectedDate.Value);
                    }
                    return;
                }

                if (Source != null && Source.CanSort)
                {
                    Source.SortDescriptions.Clear();
                    Source.SortDescriptions.Add(new SortDescription(_dateColumn, ListSortDirection.Ascending));
                }

                if (Source != null)
                {
                    Source.Filter = item =>
                    {
                        if (item == null) return false;
                        var propertyInfo = item.GetType().GetProperty(_dateColumn);
                        var dateTime = (DateTime) propertyInfo.GetValue(item, null);
                        // Compares only the date part of each row with the picked day; with no day
                        // picked the comparison is false and every row is hidden.
                        return dateTime.Date == FromDatePicker1.SelectedDate;
                    };
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void FromDatePicker1_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A future day shows the error box, but unlike the range pickers the search still runs
            // afterwards with that day.
            if (FromDatePicker1.SelectedDate != null)
                if (FromDatePicker1.SelectedDate.Value > DateTime.Today)
                {
                    MessageBoxHelper.Show(UtilityResources.Message, UtilityResources.PleaseSelectPastDate, MessageBoxHelperButtons.OK, MessageBoxHelperImage.Error);
                }

            ButtonSearchDate_OnClick(null, null);
        }

        private void ButtonWeekSearch_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Weekly searching exists only in callback mode; when _callBackDateRange is false
                // this button does nothing.
                if (_callBackDateRange)
                {
                    if (SetWeeklyCallback != null)
                    {
                        SetWeeklyCallback(_startDate);
                    }
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        private void ButtonWeek_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens WeekControl seeded with the current week's start and the configured first day
            // of the week.
            var weekControl = new WeekControl(StaticData.FirstDayOfWeek, _startDate)
            {
                WeeklyCalandar =
                {
                    FirstDayOfWeek = StaticData.FirstDayOfWeek
                }

            };
            // Places the window at the button's top-left corner in screen coordinates; the Manual
            // startup location is needed for Left and Top to take effect.
            var p = ButtonWeek.PointToScreen(new Point(0, 0));
            weekControl.Left = p.X;
            weekControl.Top = p.Y;
            // The picked week comes back through SetWeeklyCallbackCalandar, which updates the
            // label and _startDate; ShowDialog blocks until the window closes.
            weekControl.SetWeeklyCallback = SetWeeklyCallbackCalandar;
            weekControl.WindowStartupLocation = WindowStartupLocation.Manual;
            weekControl.ShowInTaskbar = false;
            weekControl.ShowDialog();
        }

        private void MonthCntrl_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Each change of the month value is sent to the parent at once, so the search button
            // below repeats the same call.
            if (MonthCntrl.Value != null && SetMonthCallback != null)
            {
                SetMonthCallback(MonthCntrl.Value.Value);

            }

        }
        private void ButtonMonthSearch_OnClick(object sender, RoutedEventArgs e)
        {
            if (MonthCntrl.Value != null && SetMonthCallback != null)
            {
                SetMonthCallback(MonthCntrl.Value.Value);

            }

        }

        private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            // Already on the first page, so there is no reload.
            if (_currentPageIndex == 0) return;

            _currentPageIndex = 0;
            LoadData();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // With 3 pages the index stops at 2. The first check also covers zero pages, where 0
            // >= 0 returns.
            if (_currentPageIndex >= _totalPage) return;

            if (_currentPageIndex == _totalPage - 1) return;

            _currentPageIndex++;
            LoadData();
        }

        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            // Both checks prevent a reload when already on the last page; the second covers zero
            // pages, where _totalPage - 1 would be -1.
            if (_currentPageIndex == _totalPage - 1) return;

            if (_currentPageIndex == _totalPage) return;

            _currentPageIndex = _totalPage - 1;
            LoadData();
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first page, index 0.
            if (_currentPageIndex <= 0) return;

            _currentPageIndex--;
            LoadData();
        }
    }
}
