using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Module.Utility.Print
{
    /// <summary>
    /// Grouping of a <see cref="PrintableListView"/> when printed: the group descriptions, and the
    /// group and page within it that the next printed page starts at, as
    /// DocumentPaginatorExtention uses them.
    /// </summary>
    public class PrintGroup
    {
        public PrintGroup()
        {
            GroupDescriptions = new ObservableCollection<GroupDescription>();
        }

        public ObservableCollection<GroupDescription> GroupDescriptions { get; private set; }

        /// <summary>
        /// Index of the group the next page starts in.
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// Number of pages already printed for the group at <see cref="GroupIndex"/>.
        /// </summary>
        public int GroupPage { get; set; }

        /// <summary>
        /// Draws the next page of the group at <see cref="GroupIndex"/>: the group name and the items
        /// from <paramref name="currentIndex"/> that fit <paramref name="printPageArea"/>. When the
        /// group is done, moves on to the next group and starts its items at zero.
        /// </summary>
        public FrameworkElement Render(object dataContext, ListCollectionView listView, DataTemplate body, int maxItems, ref int currentIndex, Rect printPageArea, out BindingList<object> printedItems)
        {
            var group = (CollectionViewGroup)listView.Groups[GroupIndex];
            var panel = new DockPanel { DataContext = dataContext };
            var title = new TextBlock { Text = group.Name == null ? string.Empty : group.Name.ToString(), FontWeight = FontWeights.Bold };
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            title.Measure(new Size(printPageArea.Width, double.PositiveInfinity));

            var area = new Rect(printPageArea.X, printPageArea.Y, printPageArea.Width, System.Math.Max(0, printPageArea.Height - title.DesiredSize.Height));
            var list = UiUtility.CreateListView(group.Items.Cast<object>().ToList(), body, maxItems, ref currentIndex, area, out printedItems);
            panel.Children.Add(list);

            if (currentIndex >= group.ItemCount)
            {
                GroupIndex++;
                GroupPage = 0;
                currentIndex = 0;
            }
            else
            {
                GroupPage++;
            }

            return panel;
        }
    }
}
