using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Module.Utility.Print
{
    /// <summary>
    /// Builds the list drawn on one printed page for DocumentPaginatorExtention.
    /// </summary>
    public static class UiUtility
    {
        /// <summary>
        /// Puts the items from <paramref name="currentIndex"/> on a list, one at a time, while the list
        /// still fits the height of <paramref name="printPageArea"/> and holds at most
        /// <paramref name="maxItems"/> items; at least one item goes on each page. Advances
        /// <paramref name="currentIndex"/> past the items placed, which <paramref name="printedItems"/> holds.
        /// </summary>
        public static FrameworkElement CreateListView(IList<object> items, DataTemplate body, int maxItems, ref int currentIndex, Rect printPageArea, out BindingList<object> printedItems)
        {
            printedItems = new BindingList<object>();
            var list = new ItemsControl { ItemTemplate = body, ItemsSource = printedItems, Width = printPageArea.Width };
            var available = new Size(printPageArea.Width, double.PositiveInfinity);

            while (currentIndex < items.Count && printedItems.Count < maxItems)
            {
                printedItems.Add(items[currentIndex]);
                list.Measure(available);
                list.UpdateLayout();
                if (printedItems.Count > 1 && list.DesiredSize.Height > printPageArea.Height)
                {
                    printedItems.RemoveAt(printedItems.Count - 1);
                    break;
                }

                currentIndex++;
            }

            list.Measure(available);
            list.Arrange(new Rect(0, 0, printPageArea.Width, printPageArea.Height));
            return list;
        }
    }
}
