/*
 * Shows the locations stored in history for the configured customer, lets the user pick one or
 * more, and hands the picks to the host through events. The constructor starts a background task
 * that calls the administrator service, and every UI update from that task is marshalled back
 * through Dispatcher.Invoke. The results become GeoLocation rows in RestrictedAddressList, which
 * the grid binds to because the form is its own DataContext. Save raises ExecuteMethod and then
 * CloseDialog, while Cancel raises only CloseDialog. The host must subscribe to both events before
 * the buttons are used, since they are invoked without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for LocationFromHistoryForm.xaml
    /// </summary>
    public partial class LocationFromHistoryForm : CustomDialog
    {
        #region Variables & Properties

        public event EventHandler<RoutedEventArgs> CloseDialog;
        public event EventHandler ExecuteMethod; 
        public ObservableCollection<GeoLocation> RestrictedAddressList { get; set; } 
        public bool IsBusy { get; set; }
        
        /// <summary>
        /// Counts validation errors that are currently active in bound controls. Save is enabled
        /// only while this is zero, but selection changes also set the button state, so whichever
        /// handler runs last wins.
        /// </summary>
        private int errorCount = 0;
        #endregion

        #region Constructor
        public LocationFromHistoryForm()
        {
            InitializeComponent();
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnErrorEvent));
            RestrictedAddressList = new ObservableCollection<GeoLocation>();
            DataContext = this;
            // Runs on a thread-pool thread so the constructor returns without waiting for the
            // service call.
            System.Threading.Tasks.Task.Factory.StartNew(LoadLocationsFromHistory);
        } 
        #endregion

        #region Validation

        /// <summary>
        /// error event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnErrorEvent(object sender, RoutedEventArgs e)
        {
            // Validation.ErrorEvent always carries ValidationErrorEventArgs, so any other type is
            // treated as a programming error.
            ValidationErrorEventArgs args = e as ValidationErrorEventArgs;

            if (args == null)
            {
                throw new Exception("Unexpected event args");
            }

            switch (args.Action)
            {
                case ValidationErrorEventAction.Added:
                    errorCount++;
                    break;

                case ValidationErrorEventAction.Removed:
                    errorCount--;
                    break;

                default:
                    throw new Exception("Unknown action");
            }

            SaveButton.IsEnabled = errorCount == 0;
        }
        #endregion

        #region Method

        private void LoadLocationsFromHistory()
        {
            try
            {
                Dispatcher.Invoke(new Action<bool>(SetBusyState), true);
                // The customer id from settings is sent as a string.
                NCheckServiceReturnValue<List<GeoLocationHistoryImpl>> serverResponse = ServiceManager.AdministratorService.LoadLocationsFromHistory(Settings.Default.CustomerId.ToString());
                // Rows are filled only when the code is Ok and a list came back. Any other code,
                // or a null list, shows the loading error instead.
                if (serverResponse.Code == ReturnCode.Ok && serverResponse.ReturnValue != null)
                {
                    // LoadLocations must run on the UI thread because it changes the
                    // ObservableCollection the grid is bound to.
                    Dispatcher.Invoke(new Action<List<GeoLocationHistoryImpl>>(LoadLocations), serverResponse.ReturnValue);
                }
                else
                {
                    Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLocFromHistory);
                }
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLocFromHistory);
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void LoadLocations(List<GeoLocationHistoryImpl> locations)
        {
            try
            {
                // Clearing first means a second load replaces the rows rather than appending
                // duplicates.
                RestrictedAddressList.Clear();
                foreach (var location in locations)
                {
                    // Each history entry is given a fixed restricted radius of 20, has bypass
                    // allowed and is flagged as coming from history.
                    var geoLoc = new GeoLocation()
                    {
                        LocationId  = location.Id,
                        Address = location.Address,
                        Lat = location.Lat,
                        Lon = location.Lon,
                        RestrictedRadius = 20,
                        AllowBypass = true,
                        IsFromHistory = true 
                    };
                    
                    RestrictedAddressList.Add(geoLoc);
                }
            }
            catch (Exception ex)
            {
                // This already runs on the UI thread, so Invoke executes SetErrorText directly.
                Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.ErrLoadingLocFromHistory);
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            
        }

        private void SetErrorText(string value)
        {
            ErrorLabel.Text = value;
        }

        private void SetBusyState(bool state)
        {
            IsBusy = state;
        }
        #endregion

        #region UI events

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetBusyState(true);
                List<GeoLocation> selectedLocations = new List<GeoLocation>();
             
                // Only the rows highlighted in the grid are passed on, and an empty selection
                // yields an empty list.
                foreach (var item in LocationsDataGrid.SelectedItems)
                {
                    selectedLocations.Add(item as GeoLocation);
                }
                // The selected list travels as the event sender with null event args, so a handler
                // must cast sender to read it.
                ExecuteMethod(selectedLocations,null);
                // Reached only if the ExecuteMethod handler did not throw. On failure the dialog
                // stays open and shows OperationFailed.
                CloseDialog(this, null);
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(new Action<string>(SetErrorText), Module.Utility.Resources.Resources.OperationFailed);
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog(this, null);
        }

        private void LocationsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Save is enabled only while at least one row is selected.
            if (LocationsDataGrid.SelectedItems.Count > 0)
            {
                SaveButton.IsEnabled = true;
            }
            else
            {
                SaveButton.IsEnabled = false;
            }
           
        }

        
        /// <summary>
        /// Deselects the selected row when the left button is pressed while exactly one row is
        /// selected. This deselection raises SelectionChanged, which disables Save.
        /// </summary>
        private void LocationsDataGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    // ContainerFromItem returns null for a row that has no generated container,
                    // and in that case nothing changes.
                    DataGridRow row = grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
                    if (row != null && row.IsSelected)
                    {
                        row.IsSelected = false;
                    }
                }
            }
        }
        #endregion
    }
}
