/*
 * Holds the dashboard's bindable state, from the user list and counts to status flags, text and
 * the customer logo. Each setter stores its value and then announces the change through the shared
 * RaisePropertyChanged, so bound views refresh. Reset returns the list and the three counts to
 * their starting state while keeping the same list instance.
 */
namespace Module.Utility.Data
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using NCheck.Core.Model;

    /// <summary>
    /// Client data for dashboard
    /// </summary>
    public class ClientDataContext : INotifyPropertyChanged
    {
        private int checkedInCount;
        private int checkedOutCount;
        private string connectionInfoString = string.Empty;
        private string copyrightVersion = string.Empty;
        private string copyrightYear = string.Empty;
        private byte[] customerLogo;
        private bool isBusy;
        private bool loadingDevices;
        private bool loadingUsers;
        private int total;
        /// <summary>
        /// Created in the constructor, so UserList is not null unless a caller assigns null to it.
        /// </summary>
        private ObservableCollection<UserInfoWithImage> userList;

        public ClientDataContext()
        {
            // An empty collection is created up front so Reset and bindings to UserList work
            // before any users load.
            this.userList = new ObservableCollection<UserInfoWithImage>();
        }

        /// <summary>
        /// Event that is raised when ever a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool LoadingDevices
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.loadingDevices;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // There is no equality check, so assigning the same value still raises
                // PropertyChanged, as in every setter here.
                this.loadingDevices = value;
                RaisePropertyChanged("LoadingDevices");
            }
        }


        public ObservableCollection<UserInfoWithImage> UserList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.userList;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replacing the collection raises PropertyChanged so bindings move to the new
                // instance. Adding or removing items in the existing collection is instead
                // reported by its own CollectionChanged events.
                this.userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        public bool LoadingUsers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.loadingUsers;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.loadingUsers = value;
                RaisePropertyChanged("LoadingUsers");
            }
        }

        public int Total
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.total;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Total is set on its own; nothing here keeps it equal to CheckedInCount plus
                // CheckedOutCount.
                this.total = value;
                RaisePropertyChanged("Total");
            }
        }

        /// <summary>
        /// Number of check in users in dashboard
        /// </summary>
        public int CheckedInCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.checkedInCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.checkedInCount = value;
                RaisePropertyChanged("CheckedInCount");
            }
        }

        /// <summary>
        /// Number of check out users in dashboard
        /// </summary>
        public int CheckedOutCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.checkedOutCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.checkedOutCount = value;
                RaisePropertyChanged("CheckedOutCount");
            }
        }

        /// <summary>
        /// An byte array container to hold the customer's logo
        /// </summary>
        public byte[] CustomerLogo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.customerLogo;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The array reference is stored as given, so later edits to its bytes raise no
                // notification. A byte array is also the input BinaryImageConverter decodes into
                // an image.
                this.customerLogo = value;
                RaisePropertyChanged("CustomerLogo");
            }
        }

        /// <summary>
        /// Signal to the window whether it is in Busy state or not.
        /// </summary>
        public bool IsBusy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isBusy;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// The string that indicate current connection status
        /// </summary>
        public string ConnectionInfoString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.connectionInfoString;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.connectionInfoString = value;
                RaisePropertyChanged("ConnectionInfoString");
            }
        }

        /// <summary>
        /// The customer's copyright year
        /// </summary>
        public string CopyrightYear
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.copyrightYear;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.copyrightYear = value;
                RaisePropertyChanged("CopyrightYear");
            }
        }

        /// <summary>
        /// The copyright version string.
        /// </summary>
        public string CopyrightVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.copyrightVersion;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.copyrightVersion = value;
                RaisePropertyChanged("CopyrightVersion");
            }
        }

        /// <summary>
        /// Raise change event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and the call is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Rests dashboard's data to default state
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            // Clear empties the existing collection in place, so bound views get a collection
            // Reset notification but no PropertyChanged for UserList. It throws if UserList was
            // set to null.
            this.UserList.Clear();
            this.Total = 0;
            this.CheckedInCount = 0;
            this.CheckedOutCount = 0;
        }
    }
}
