/*
 * Shows a list of users with presence and last log time, and lets the operator filter it by name
 * prefix and by in/out status and sort it by name or time. The sort choice lives in sortBy (0–3)
 * plus two direction flags. The drop-down menu and the list click handler both change it, and Sort
 * reapplies the matching comparer to the default collection view of UserListView.ItemsSource.
 * Status updates enter through UpdateUserStatus, move to the UI thread in AddUsers and are merged
 * into the view model's UserList by UserId in SetsUser. Filtering reads tabIndex and FilterText,
 * and a double-click on one selected row raises OnUserSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;
using Module.Utility.Data;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheckBioAttendance.GUI.Forms
{
    public partial class TimeSheet: UserControl
    {
        /// <summary>
        /// Registered as a dependency property so it can be bound from XAML; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty AdminModeProperty =
            DependencyProperty.Register("AdminMode", typeof (bool), typeof (TimeSheet), new PropertyMetadata(false));

        /// <summary>
        /// True means the next time sort from the menu is ascending; UserListSortbyTime flips it
        /// after each use.
        /// </summary>
        private bool _AvailabilitySortByAsc = true;

        /// <summary>
        /// Set on every data context change; it is null when the context is not a
        /// BaseWindowViewModel, and the update methods then throw inside their own try blocks and
        /// log.
        /// </summary>
        private BaseWindowViewModel _ctx;
        /// <summary>
        /// True means the next name sort from the menu is ascending; UserListSortbyName flips it
        /// after each use.
        /// </summary>
        private bool _nameSortByAsc = true;
        /// <summary>
        /// Status filter read by FilterItems: 1 shows all users, 2 only online users, 3 only
        /// offline users.
        /// </summary>
        private int tabIndex = 1;

        public delegate void OnUserSelectedDalegate(ActiveUserView info);

        /// <summary>
        /// Invoked with the double-clicked row; stays null until a caller assigns a handler.
        /// </summary>
        public OnUserSelectedDalegate OnUserSelected;
        /// <summary>
        /// Sort codes used by Sort: 0 is time descending, 1 time ascending, 2 name ascending, 3
        /// name descending. Starting at 0 puts the latest log times first.
        /// </summary>
        private int sortBy = 0;

        public TimeSheet()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            // MenuItem_Click matches on these same resource strings, so a header must stay equal
            // to its resource or its click does nothing.
            var sortList = new List<SortMenuItem>
                           {
                               new SortMenuItem
                               {
                                   Header = Module.Utility.Resources.Resources.Name,
                                   Icon = "/Module.Utility;component/Images/Sort-Descending.png"
                               },
                               
                               new SortMenuItem
                               {
                                   Header = Module.Utility.Resources.Resources.Time,
                                   Icon = "/Module.Utility;component/Images/Sort-Avalable-Descending.png"
                               }
                           };
            SortDropDownButton.ItemsSource = sortList;
        }

        public bool AdminMode
        {
            get { return (bool) GetValue(AdminModeProperty); }
            set { SetValue(AdminModeProperty, value); }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }

        /// <summary>
        /// Adds the bitmap as a frame to the given encoder and returns the encoded bytes. Each call
        /// appends a frame, so pass a new encoder every time, as SetDefaultProfileImage does.
        /// </summary>
        public byte[] GetImageBuffer(BitmapSource bitmap, BitmapEncoder encoder)
        {
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Applies the name comparer in the direction of the flag, records the matching sortBy code
        /// and flips the flag. The first call sorts ascending, sets sortBy to 2 and leaves the flag
        /// false, so the next call sorts descending.
        /// </summary>
        private void UserListSortbyName()
        {
            // CustomSort exists only on ListCollectionView, so the cast throws if the items source
            // yields another view type.
            var view = (ListCollectionView) CollectionViewSource.GetDefaultView(UserListView.ItemsSource);

            if (view != null)
            {
                if (_nameSortByAsc)
                {
                    view.CustomSort = new SortUserInfoWithImageByNameAsc();
                    sortBy = 2;
                }
                else
                {
                    view.CustomSort = new SortUserInfoWithImageByNameDsc();
                    sortBy = 3;
                }

                _nameSortByAsc = !_nameSortByAsc;
            }
        }

        /// <summary>
        /// The first call sorts ascending and sets sortBy to 1; the second sorts descending and
        /// sets it to 0.
        /// </summary>
        private void UserListSortbyTime()
        {
            var view = (ListCollectionView) CollectionViewSource.GetDefaultView(UserListView.ItemsSource);

            if (view != null)
            {
                if (_AvailabilitySortByAsc)
                {
                    view.CustomSort = new SortUserInfoWithImageByTimeAsc();
                    sortBy = 1;
                }
                else
                {
                    view.CustomSort = new SortUserInfoWithImageByTimeDsc();
                    sortBy = 0;
                }

                _AvailabilitySortByAsc = !_AvailabilitySortByAsc;
            }
        }

        /// <summary>
        /// Both branches show the direction just applied. For name, the sort runs first and the
        /// icon is read from the flipped flag: after an ascending sort the flag is false and the
        /// ascending icon shows. For time, the icon is chosen from the unflipped flag before
        /// sorting.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            var val = (string) menuItem.Header;

            if (val.Equals(Module.Utility.Resources.Resources.Name))
            {
                UserListSortbyName();
                if (_nameSortByAsc)
                {
                    menuItem.Icon = new Image
                    {
                        Source =
                            new BitmapImage(
                                new Uri("pack://application:,,,/Module.Utility;component/Images/Sort-Descending.png"))
                    };
                }
                else
                {
                    menuItem.Icon = new Image
                    {
                        Source =
                            new BitmapImage(
                                new Uri("pack://application:,,,/Module.Utility;component/Images/Sort-Ascending.png"))
                    };
                }
                
            }
            else if (val.Equals(Module.Utility.Resources.Resources.Time))
            {
                if (_AvailabilitySortByAsc)
                {
                    menuItem.Icon = new Image
                                    {
                                        Source = new BitmapImage(new Uri("pack://application:,,,/Module.Utility;component/Images/Sort-Avalable-Ascending.png"))
                    };
                }
                else
                {
                    menuItem.Icon = new Image
                    {
                        Source =
                            new BitmapImage(
                                new Uri("pack://application:,,,/Module.Utility;component/Images/Sort-Avalable-Descending.png"))
                    };
                }
                UserListSortbyTime();
            }
        }

        /// <summary>
        /// Loads the packaged neutral profile image and stores it as JPEG bytes in Photo; any
        /// failure is swallowed and Photo is left as it was.
        /// </summary>
        private void SetDefaultProfileImage(ActiveUserView activeUserView)
        {
            try
            {
                var m = new BitmapImage(new Uri("pack://application:,,,/Module.Utility;component/Images/User-Profile_Neutral.png"));
                activeUserView.Photo = GetImageBuffer(m, new JpegBitmapEncoder());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Steps through the codes 0→1→2→3→0 and reapplies the sort. The menu's direction flags and
        /// icons are not updated.
        /// </summary>
        private void UserListView_Click(object sender, RoutedEventArgs e)
        {
            sortBy ++;
            if (sortBy > 3)
            {
                sortBy = 0;
            }
            Sort();
        }
        /// <summary>
        /// The three toggle handlers keep the buttons mutually exclusive, set tabIndex and rerun
        /// the filter.
        /// </summary>
        private void TBAll_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnIn.IsChecked = false;
                tbtnOut.IsChecked = false;
                tabIndex = 1;
                FilterText_OnTextChanged(sender, e);
            }
            catch (Exception)
            {
            }
        }
        private void TBCIn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnAll.IsChecked = false;
                tbtnOut.IsChecked = false;
                tabIndex = 2;
                FilterText_OnTextChanged(sender, e);
            }
            catch (Exception)
            {
            }
        }

        private void TBOut_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnAll.IsChecked = false;
                tbtnIn.IsChecked = false;
                tabIndex = 3;
                FilterText_OnTextChanged(sender, e);
            }
            catch (Exception)
            {
            }
        }

        private void UserListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a single selection raises the event; e.Handled is set in every case.
            if (UserListView.SelectedItems.Count == 1)
            {
                var userInfo = UserListView.SelectedItem as ActiveUserView;
                if (OnUserSelected != null)
                {
                    OnUserSelected(userInfo);
                }
            }
            e.Handled = true;
        }

        private void FilterText_OnTextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var collectionView = CollectionViewSource.GetDefaultView(UserListView.ItemsSource);
                // Clearing and then setting the filter makes the view re-evaluate FilterItems over
                // every item with the current text and tabIndex.
                collectionView.Filter = null;
                collectionView.Filter = FilterItems;
            }
            catch (Exception ex)
            {
                // A null ItemsSource gives a null view, and the resulting exception ends up here.
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// A row passes when the filter text is blank, or when Name, FirstName, LastName or a
        /// non-null LoginName starts with the text (case ignored), and it also matches the status
        /// tab. For example, with "jo" and tabIndex 2, an online John is shown and an offline John
        /// is hidden. Non-ActiveUserView items are hidden. An exception also hides the row, such as
        /// a null Name when the filter is not blank.
        /// </summary>
        private bool FilterItems(object obj)
        {
            try
            {
                var row = obj as ActiveUserView;
                if (row == null) return false;
                var filter = FilterText.Text;


                // Only the blank check trims; StartsWith uses the raw text, so " jo" does not
                // match "John".
                if (filter.Trim().Length == 0 || string.IsNullOrEmpty(filter.Trim()) ||
                    (row.Name.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) ||
                     row.FirstName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) ||
                     row.LastName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) ||
                     (row.LoginName != null && row.LoginName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))))
                {
                    if (tabIndex == 2 && row.IsOnline)
                    {
                        return true;
                    }
                    if (tabIndex == 3 && !row.IsOnline)
                    {
                        return true;
                    }
                    if (tabIndex == 1)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal void RefreshTimeSheet()
        {
            Sort();
        }

        /// <summary>
        /// Any sortBy value outside 0–3 leaves the current sort in place.
        /// </summary>
        private void Sort()
        {
            var view = (ListCollectionView) CollectionViewSource.GetDefaultView(UserListView.ItemsSource);
            if (view != null)
                switch (sortBy)
                {
                    case 0:
                        view.CustomSort = new SortUserInfoWithImageByTimeDsc();
                        break;
                    case 1:
                        view.CustomSort = new SortUserInfoWithImageByTimeAsc();
                        break;
                    case 2:
                        view.CustomSort = new SortUserInfoWithImageByNameAsc();
                        break;
                    case 3:
                        view.CustomSort = new SortUserInfoWithImageByNameDsc();
                        break;
                }
        }

        public void Reset()
        {
        }

        private void AddUsers(List<ActiveUserView> userInfo)
        {
            // When called off the UI thread, the method queues itself on the dispatcher and
            // returns at once, so UserList edits and sorting happen on the UI thread.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<List<ActiveUserView>>(AddUsers), userInfo);
                return;
            }
            try
            {
                foreach (var info in userInfo)
                {
                    SetsUser(info);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Error", ex);
            }
        }

        /// <summary>
        /// Merges one record into UserList. For an existing UserId, it copies LastLogTime and
        /// IsOnline and gives a null photo the default image. Otherwise it adds the record, giving
        /// a null or empty photo the default image. Sort runs after every user, so a batch of n
        /// updates sorts n times.
        /// </summary>
        private void SetsUser(ActiveUserView userInfo)
        {
            try
            {
                var found = false;

                // FirstOrDefault updates only the first entry with a given UserId.
                var userInfo1 = _ctx.UserList.FirstOrDefault(x => x.UserId == userInfo.UserId);
                if (userInfo1 != null)
                {
                    userInfo1.LastLogTime = userInfo.LastLogTime;
                    userInfo1.IsOnline = userInfo.IsOnline;
                    if (userInfo1.Photo == null) SetDefaultProfileImage(userInfo1);
                    found = true;
                }
                if (!found)
                {
                    if (userInfo.Photo == null || userInfo.Photo.Length == 0)
                    {
                        SetDefaultProfileImage(userInfo);
                    }
                    _ctx.UserList.Add(userInfo);
                }
                Sort();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Error", ex);
            }
        }

        /// <summary>
        /// While the view model is loading users, the whole batch is dropped rather than queued.
        /// Each status becomes a record with only UserId, LastLogTime and IsOnline, so unknown
        /// users are added with no names. Those rows only show while the filter text is blank.
        /// </summary>
        public void UpdateUserStatus(IList<UserOnlineStatus> statusList)
        {
            try
            {
                if (_ctx.LoadingUsers)
                {
                    return;
                }
                var userList = new List<ActiveUserView>();
                foreach (var status in statusList)
                {
                    var userInfo = new ActiveUserView
                                   {
                                       UserId = status.UserId,
                                       LastLogTime = status.LastTimeStamp,
                                       IsOnline = status.Online
                                   };
                    userList.Add(userInfo);
                }
                AddUsers(userList);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogInfoMessage("UpdateUserStatus failed");
                NLogger.GetLogger().LogException(ex);
            }
        }
    }

    /// <summary>
    /// Item for the sort drop-down: the Header text, and Icon as a pack path string.
    /// </summary>
    public class SortMenuItem
    {
        public string Header { get; set; }

        public string Icon { get; set; }
    }

    /// <summary>
    /// string.Compare is culture-sensitive and sorts a null Name before any text. The casts throw
    /// if an item is not an ActiveUserView.
    /// </summary>
    public class SortUserInfoWithImageByNameAsc: IComparer
    {
        public int Compare(object x, object y)
        {
            var xx = (ActiveUserView) x;
            var yy = (ActiveUserView) y;

            return string.Compare(xx.Name, yy.Name);
        }
    }

    /// <summary>
    /// The swapped arguments reverse the ascending name order.
    /// </summary>
    public class SortUserInfoWithImageByNameDsc: IComparer
    {
        public int Compare(object x, object y)
        {
            var xx = (ActiveUserView) x;
            var yy = (ActiveUserView) y;
            return string.Compare(yy.Name, xx.Name);
        }
    }

    /// <summary>
    /// Earliest LastLogTime first.
    /// </summary>
    public class SortUserInfoWithImageByTimeAsc: IComparer
    {
        public int Compare(object x, object y)
        {
            var xx = (ActiveUserView) x;
            var yy = (ActiveUserView) y;

            return DateTime.Compare(xx.LastLogTime, yy.LastLogTime);
        }
    }

    /// <summary>
    /// The swapped arguments put the latest LastLogTime first.
    /// </summary>
    public class SortUserInfoWithImageByTimeDsc: IComparer
    {
        public int Compare(object x, object y)
        {
            var xx = (ActiveUserView) x;
            var yy = (ActiveUserView) y;
            return DateTime.Compare(yy.LastLogTime, xx.LastLogTime);
        }
    }
}
