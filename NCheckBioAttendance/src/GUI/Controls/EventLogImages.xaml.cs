/*
 * A WPF user control that lists event-log images for a chosen date range, user and shift, and is
 * bound to itself as its data context. Picking either date or pressing refresh calls
 * RefreshImages, which checks both pickers, sets a busy flag and starts LoadEventLogImages on a
 * background task. That method calls the administrator service and passes the response, or null
 * after a logged failure, to OnLoadImagesFinished. OnLoadImagesFinished moves back to the UI
 * thread and refills the observable list. HasRecords, LoadingImages and ErrorText raise
 * PropertyChanged so bindings can show the load state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Module.Utility.Util;
using NCheck.Infastructure.Util;
using NCheck.Core.Model;
using NCheckBioAttendance.GUI.Forms;
using Module.Utility.Resources;
using Task = System.Threading.Tasks.Task;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for EventLogImages.xaml
    /// </summary>
    public partial class EventLogImages : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled, so bindings
        /// keep the same instance; the setter raises no change notification.
        /// </summary>
        public ObservableCollection<EventLogImage> EventLogImageList
        {
            get;
            set;
        }
        /// <summary>
        /// Raised by the close button with this control as its argument, so a handler must be
        /// attached before that button is clicked.
        /// </summary>
        public event Action<EventLogImages> OnClose;
        /// <summary>
        /// Like the other filter properties, the setter raises PropertyChanged only when the value
        /// actually differs.
        /// </summary>
        public DateTime From
        {
            get { return _from; }
            set
            {
                if (value != _from)
                {
                    _from = value;
                    RaisePropertyChanged("From");
                }
            }
        }
        public DateTime To
        {
            get { return _to; }
            set
            {
                if (value != _to)
                {
                    _to = value;
                    RaisePropertyChanged("To");
                }
            }
        }
        /// <summary>
        /// Defaults to -1 in the constructor and is sent to the service as text, so the default
        /// becomes "-1".
        /// </summary>
        public long UserId
        {
            get { return _userId; }
            set
            {
                if (value != _userId)
                {
                    _userId = value;
                    RaisePropertyChanged("UserId");
                }
            }
        }
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value != _userName)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }
        public string ShiftName
        {
            get { return _shiftName; }
            set
            {
                if (value != _shiftName)
                {
                    _shiftName = value;
                    RaisePropertyChanged("ShiftName");
                }
            }
        }
        public long ShiftId
        {
            get { return _shiftId; }
            set
            {
                if (value != _shiftId)
                {
                    _shiftId = value;
                    RaisePropertyChanged("ShiftId");
                }
            }
        }
        private DateTime _from;
        private DateTime _to;
        private long _userId;
        private string _userName;
        private string _shiftName;
        private long _shiftId;
        /// <summary>
        /// Set before the background load starts and cleared in its finally block, so a refresh
        /// requested while a load is running returns early.
        /// </summary>
        bool _isRefreshing;

        /// <summary>
        /// Defaults are written straight to the fields, so no PropertyChanged is raised for them.
        /// </summary>
        public EventLogImages()
        {
            _userId = -1;
            _userName = String.Empty;
            _shiftName = String.Empty;
            _shiftId = -1;
            _errorText = String.Empty;

            this.InitializeComponent();
            this.DataContext = this;
            this.EventLogImageList = new ObservableCollection<EventLogImage>();
            this.From = DateTime.MinValue;
            this.To = DateTime.MinValue;

            // The handlers are attached at the end of construction, so date changes made earlier
            // during construction start no load.
            this.FromTimestampPicker.SelectedDateChanged += FromTimestampPicker_SelectedDateChanged;
            this.ToTimestampPicker.SelectedDateChanged += ToTimestampPicker_SelectedDateChanged;
        }

        void ToTimestampPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshImages();
        }

        void FromTimestampPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshImages();
        }

        /// <summary>
        /// Shared entry point for both date pickers and the refresh button.
        /// </summary>
        void RefreshImages()
        {
            try
            {
                // These are reset before any early return, so even a skipped refresh clears the
                // previous error and the records flag.
                HasRecords = false;
                ErrorText = String.Empty;
                if (_isRefreshing)
                    return;

                // If either picker is empty or holds DateTime.MinValue, nothing loads and no error
                // is shown.
                if (this.FromTimestampPicker.SelectedDate.HasValue == false || this.FromTimestampPicker.SelectedDate.Value == DateTime.MinValue || this.ToTimestampPicker.SelectedDate.HasValue == false || this.ToTimestampPicker.SelectedDate.Value == DateTime.MinValue)
                    return;

                // For example, From on the 10th and To on the 5th shows the ordering error and
                // starts no load.
                if (this.FromTimestampPicker.SelectedDate.Value > this.ToTimestampPicker.SelectedDate.Value)
                {
                    ErrorText = Module.Utility.Resources.Resources.FromMustSmallerThanTo;
                    return;
                }
                
                LoadingImages = true;
                _isRefreshing = true;
                // From and To are read on the UI thread when the lambda runs its call; the service
                // request itself runs on a thread-pool thread.
                Task.Factory.StartNew(() => LoadEventLogImages(From, To));
            }
            catch (Exception ex)
            {
                ErrorText = Module.Utility.Resources.Resources.ErrLoadingImages;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                _isRefreshing = false;
                LoadingImages = false;
            }
        }

        /// <summary>
        /// Runs on the background thread, so it must not touch UI elements directly.
        /// </summary>
        void LoadEventLogImages(DateTime from, DateTime to)
        {
            NCheckServiceReturnValue<IList<EventLogImage>> response = null;
            try
            {
                // The invariant culture keeps the customer id's text form independent of the
                // machine's regional settings.
                string customerId = Properties.Settings.Default.CustomerId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                response = ServiceManager.AdministratorService.GetEventLogImages(customerId, UserId.ToString(), ShiftId.ToString(), from, to, -1, -1);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                // The finally block clears the busy flag and updates the UI even when the service
                // call throws; response is then still null, which shows as an empty result.
                _isRefreshing = false;
                OnLoadImagesFinished(response);
            }
        }

        /// <summary>
        /// Loads images
        /// </summary>
        void OnLoadImagesFinished(NCheckServiceReturnValue<IList<EventLogImage>> response)
        {
            // When called from the worker thread, Dispatcher.Invoke runs this same method
            // synchronously on the UI thread with the same response.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<NCheckServiceReturnValue<IList<EventLogImage>>>(OnLoadImagesFinished), response);
                return;
            }
            LoadingImages = false;
            // Clearing first makes each load replace the previous results instead of adding to
            // them.
            EventLogImageList.Clear();

            // A null response, a null ReturnValue or an empty list all lead to the empty-table
            // message.
            if (response != null && response.ReturnValue != null && response.ReturnValue.Count > 0)
            {
                ProgressMessage.Text = String.Empty;
                HasRecords = true;

                foreach (var item in response.ReturnValue)
                {
                    EventLogImageList.Add(item);
                }                
            }
            else
            {
                HasRecords = false;
                ProgressMessage.Text = Module.Utility.Resources.Resources.sEmptyTable;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            OnClose(this);
        }

        /// <summary>
        /// Unlike the filter properties, this setter raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool HasRecords
        {
            get { return _hasRecords; }
            set
            {
                _hasRecords = value;
                RaisePropertyChanged("HasRecords");
            }
        }

        public bool LoadingImages
        {
            get { return _loadingImages; }
            set
            {
                _loadingImages = value;
                RaisePropertyChanged("LoadingImages");
            }
        }
        private bool _hasRecords;
        bool _loadingImages;

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                if (value != _errorText)
                {
                    _errorText = value;
                    RaisePropertyChanged("ErrorText");
                }
            }
        }
        private string _errorText;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected void RaisePropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshImages();
        }

        /// <summary>
        /// Any exception while building or showing the preview is logged and reported through
        /// ErrorText.
        /// </summary>
        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<String> listReportParameters = GetReportParameters();

                PrintPreview printPreview = new Forms.PrintPreview(dataListView, Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.EvtLogImages, listReportParameters);
                printPreview.ShowDialog();

            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
                ErrorText = "Error generating print preview";
            }
        }

        /// <summary>
        /// From and To lines are always included; the name and shift lines appear only when those
        /// values are non-empty, so with both empty the list has two entries.
        /// </summary>
        private List<String> GetReportParameters()
        {
            List<String> retVal = new List<string>();
            retVal.Add(Module.Utility.Resources.Resources.From + " " + From.ToString());
            retVal.Add(Module.Utility.Resources.Resources.To + " " + To.ToString());
            if (!string.IsNullOrEmpty(UserName))
            {
                retVal.Add(Module.Utility.Resources.Resources.Name + " " + UserName);
            }
            if (!string.IsNullOrEmpty(ShiftName))
            {
                retVal.Add(Module.Utility.Resources.Resources.ShiftName + " " + ShiftName);
            }

            return retVal;
        }
    }
}
