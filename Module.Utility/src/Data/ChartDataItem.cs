/*
 * Holds one named, counted slice of chart data and notifies bindings whenever any of its three
 * properties is assigned.
 */
namespace Module.Utility.Data
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The Data class for Doughnut Chart
    /// </summary>
    public class ChartDataItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Names start as empty strings rather than null, and the count starts at zero, so a new
        /// item binds without null values.
        /// </summary>
        private string itemName = string.Empty;
        private string emptyItemName = string.Empty;
        private int itemCount;

        public string ItemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get // Here we wrap the actual value in another property, for data binding
            {
                return itemName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Every setter raises PropertyChanged even when the new value equals the old one,
                // so bound charts refresh on each assignment.
                itemName = value;
                this.OnPropertyChanged("ItemName");
            }
        }

        public string EmptyItemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get // Here we wrap the actual value in another property, for data binding
            {
                return emptyItemName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                emptyItemName = value;
                this.OnPropertyChanged("EmptyItemName");
            }
        }

        public int ItemCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return itemCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                itemCount = value;
                this.OnPropertyChanged("ItemCount");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the name passed by each setter to the PropertyChanged subscribers. With no
        /// subscribers the event field is null and nothing is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
