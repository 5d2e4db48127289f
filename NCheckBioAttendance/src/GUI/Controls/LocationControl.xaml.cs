/*
 * Shows and edits the restricted geo-locations for the configured customer, user group and user in
 * a data grid. Assigning UserGroupId or UserId, or calling Refresh, loads the list from the
 * administrator service on a background task and applies the result on the UI thread. A version
 * counter lets only the most recently started load replace the list. Rows picked in the history
 * dialog and rows deleted in the grid stay in memory until SaveChanges, which attaches the history
 * rows and sends one removal call for each queued deletion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Threading.Tasks;
using Module.Utility.Util;
using Module.Utility.Resources;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Forms;
using NCheck.Core.Model;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Task = System.Threading.Tasks.Task;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class LocationControl : System.Windows.Controls.UserControl
    {
        private ObservableCollection<GeoLocation> _restrictedAddressList;
        private bool _isBusy;

        /// <summary>
        /// Both ids start at -1 and are passed unchanged to the service calls until assigned.
        /// </summary>
        private long _userGroupId = -1;
        private long _userId = -1;
        /// <summary>
        /// Incremented once per load, so a finishing load can tell whether a newer one started
        /// after it.
        /// </summary>
        private int _loadVersion;
        /// <summary>
        /// Keeps the dialog opened by AddButton_Click so CloseCustomDialog hides that same
        /// instance.
        /// </summary>
        private BaseMetroDialog _dialog;
        /// <summary>
        /// Holds only locations that were already saved on the server and then deleted here.
        /// SaveChanges sends one removal call for each entry, and the list is cleared once
        /// all of them have been sent or the locations are reloaded.
        /// </summary>
        private List<GeoLocation> _remoevdList = new List<GeoLocation>();

        public ObservableCollection<GeoLocation> RestrictedAddressList
        {
            get { return _restrictedAddressList; }
            set { _restrictedAddressList = value; }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; }
        }

        public long UserGroupId
        {
            get
            {
                return _userGroupId;
            }
            set
            {
                _userGroupId = value;
                // Each assignment starts its own background load. Setting UserGroupId and then
                // UserId starts two loads, and only the most recently started one fills the list.
                Task.Factory.StartNew(() => { LoadLocations(); });
            }
        }

        public long UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                // Like the UserGroupId setter, this starts a separate background load on every
                // assignment, even when the value is unchanged.
                Task.Factory.StartNew(() => { LoadLocations(); });
            }
        }

        public LocationControl()
        {
            InitializeComponent();

            RestrictedAddressList = new ObservableCollection<GeoLocation>();

            // Bindings in the control's markup resolve against this instance's own properties.
            this.DataContext = this;
        }

        public void Refresh()
        {
            // Runs off the UI thread, so every change to controls or the bound list inside
            // LoadLocations goes through the Dispatcher.
            Task.Factory.StartNew(() =>
            {
                LoadLocations();
            });
        }

        private void LoadLocations()
        {
            try
            {
                // Called through the Dispatcher because LoadLocations runs on a thread-pool task.
                this.Dispatcher.Invoke(new Action<bool>(SetBusyState), true);

                // The version is taken before the service call. For example, if UserGroupId and
                // then UserId are set, the loads get versions 1 and 2, and load 1's result is
                // dropped even if it arrives last.
                int version = System.Threading.Interlocked.Increment(ref _loadVersion);

                NCheckServiceReturnValue<List<GeoLocation>> result = ServiceManager.AdministratorService.LoadRestrictedLocations(Properties.Settings.Default.CustomerId, _userGroupId, _userId);

                if (result.Code == ReturnCode.Ok && result.ReturnValue != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The check runs on the UI thread when the result is applied, so it also
                        // catches a newer load that started while this callback waited in the
                        // Dispatcher queue.
                        if (version == System.Threading.Volatile.Read(ref _loadVersion))
                            LoadLocationsImpl(result.ReturnValue);
                    }));
                }
                else
                {
                    // A non-Ok code or a null list only shows the error text, and the current grid
                    // contents stay as they were.
                    this.Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLoc);
                }
            
            
            }
            catch (Exception exp)
            {
                this.Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLoc);

                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
            finally
            {
                // Runs after success, failure and exceptions, so the busy state is always set back
                // to false when this load ends.
                this.Dispatcher.Invoke(new Action<bool>(SetBusyState), false);
            }
        }

        

        private void LoadLocationsImpl(List<GeoLocation> locations)
        {
            try
            {
                // The removed list is cleared together with the grid, because queued deletions
                // refer to the old contents and are dropped on reload.
                RestrictedAddressList.Clear();
                this._remoevdList.Clear();

                foreach (var item in locations)
                {
                    RestrictedAddressList.Add(item);
                }
            }
            catch (Exception exp)
            {
                this.Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLoc);

                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        private void SetErrorText(string value)
        {
            this.ErrorLabel.Text = value;
        }
            
        private void SetBusyState(bool state)
        {
            IsBusy = state;
        }

        private void LocationsDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The delete button is enabled only while a GeoLocation row is selected, so
                // DeleteButton_Click normally receives a selection.
                if (this.LocationsDataGrid.SelectedItem is GeoLocation)
                {
                    this.DeleteButton.IsEnabled = true;
                }
                else
                {
                    this.DeleteButton.IsEnabled = false;
                }
            }
            catch (Exception exp)
            {
                this.Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLoc);

                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        /// <summary>
        /// The dialog raises CloseDialog to hide itself and ExecuteMethod to hand over the chosen
        /// locations. If no parent MetroWindow is found, nothing is shown.
        /// </summary>
        private async void AddButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this._dialog = new LocationFromHistoryForm { Title = Module.Utility.Resources.Resources.SelectLocFromHistory };

                (this._dialog as LocationFromHistoryForm).CloseDialog += CloseCustomDialog;
                (this._dialog as LocationFromHistoryForm).ExecuteMethod += TemplateForm_ExecuteMethod;

                var parentWindow = this.TryFindParent<MetroWindow>();
                if (parentWindow != null)
                {
                    await parentWindow.ShowMetroDialogAsync(this._dialog);
                    await this._dialog.WaitUntilUnloadedAsync();
                }
            }
            catch (Exception exp)
            {
                this.Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLocFromHistory);

                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        private void TemplateForm_ExecuteMethod(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    // The sender is expected to be the list of chosen locations. Any other type
                    // fails the cast, and the exception is only logged. The added rows stay in
                    // memory until SaveChanges.
                    foreach (var location in (List<GeoLocation>)sender)
                    {
                        RestrictedAddressList.Add(location);
                    }
                }
            }
            catch (Exception exp)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        private async void CloseCustomDialog(object sender, RoutedEventArgs e)
        {
            // When raised off the UI thread, the handler runs itself again through the Dispatcher
            // and returns, so the dialog is hidden from the UI thread.
            if (CheckAccess() == false)
            {
                this.Dispatcher.Invoke(new Action<object, RoutedEventArgs>(CloseCustomDialog), sender, e);
                return;
            }

            try
            {
                var parentWindow = this.TryFindParent<MetroWindow>();
                if (parentWindow != null)
                {
                    await parentWindow.HideMetroDialogAsync(this._dialog);
                }
            }
            catch (Exception exp)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        private void DeleteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var selectedLocation = this.LocationsDataGrid.SelectedItem as GeoLocation;

                if (selectedLocation != null)
                {
                    // Rows with IsFromHistory set have not yet been attached on the server, so
                    // removing them from the grid needs no service call.
                    if(!selectedLocation.IsFromHistory)
                        this._remoevdList.Add(selectedLocation);

                    this.RestrictedAddressList.Remove(selectedLocation);
                }
            }
            catch (Exception exp)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }

        /// <summary>
        /// Attaches history rows first and then removes deleted rows, one call each. Return values
        /// are ignored. An exception stops any calls that have not run yet and is only logged.
        /// Sent history rows are marked as stored and the removed list is cleared once sent.
        /// </summary>
        public void SaveChanges()
        {
            try
            {
                List<GeoLocation> newLocs = new List<GeoLocation>();

                //From History
                foreach (var locItem in this.RestrictedAddressList)
                {
                    if(locItem.IsFromHistory)
                    {
                        newLocs.Add(locItem);
                    }
                }

                // Rows are marked as stored right after the attach call returns, whatever that
                // call reports.
                if(newLocs.Count > 0)
                {
                    ServiceManager.AdministratorService.AttachLocationRestrictionsFromHistory(Properties.Settings.Default.CustomerId, UserGroupId, UserId, newLocs);

                    foreach (var attachedItem in newLocs)
                    {
                        // Clearing the flag keeps a second SaveChanges from attaching these rows
                        // again, and it makes a later delete of one of them queue a removal call.
                        attachedItem.IsFromHistory = false;
                    }
                }

                if(this._remoevdList.Count > 0)
                {
                    foreach (var removedItem in this._remoevdList)
                    {
                        // The customer id is converted to a string for this call, while the load
                        // and attach calls get it unchanged.
                        ServiceManager.AdministratorService.RemoveRestrictedLocations(Properties.Settings.Default.CustomerId.ToString(), UserGroupId, UserId, removedItem.LocationId);
                    }

                    // The list is cleared only after every removal has been sent. If one call
                    // throws, the whole list stays, and the next SaveChanges sends removals again
                    // for entries that were already sent.
                    this._remoevdList.Clear();
                }
            }
            catch (Exception exp)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
            }
        }
    }
}
