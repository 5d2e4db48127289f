/*
 * Shows the client devices attached to the configured customer in a filterable grid, with counts
 * of all, connected and disconnected devices, and lets the user edit, block or unblock, and delete
 * them. Every load runs OnLoadDevices on a background task, which fetches devices from the
 * administrator service and then rebuilds Devices and the count texts on the UI thread. Edits,
 * status changes and deletes call the service and then request a reload through LoadDevices, which
 * only starts one when its time is later than the last stored load time. The text box and the
 * three toggle buttons narrow the grid through a collection-view filter.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Model;
using Module.Utility.Util;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ModuleName = Module.Utility.Util.ModuleName;
using DeviceForm = NCheckBioAttendance.GUI.Forms.DeviceForm;

// ReSharper disable InconsistentNaming

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ClientControl.xaml
    /// </summary>
    public partial class ClientControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Time passed to the last load that returned at least one device; LoadDevices compares
        /// against it to decide whether a new load starts.
        /// </summary>
        DateTime _lastDeviceUpdatedTime = DateTime.MinValue;
        /// <summary>
        /// Service models behind the rows now shown, already reduced to client devices; the
        /// handlers find the full model for a grid row here by matching DeviceId.
        /// </summary>
        List<NCheck.Core.Model.Device> _deviceList;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True while OnLoadDevices is running, so a second load requested meanwhile returns at
        /// once instead of rebuilding the list twice.
        /// </summary>
        private bool _loadingClients;

        /// <summary>
        /// Gets or sets a value indicating whether [loading data].
        /// </summary>
        /// <value><c>true</c> if [loading data]; otherwise, <c>false</c>.</value>
        public bool LoadingClients
        {
            get
            {
                return _loadingClients;
            }
            set
            {
                _loadingClients = value;
                RaisePropertyChanged("LoadingClients");
            }
        }

        private ObservableCollection<DeviceData> _devices;

        /// <summary>
        /// Bound as the grid's rows; each reload clears it and refills it on the UI thread.
        /// </summary>
        public ObservableCollection<DeviceData> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                RaisePropertyChanged("Devices");
            }
        }

        private DeviceData _device;

        public DeviceData CurrentDevice
        {
            get { return _device; }
            set
            {
                _device = value;
                RaisePropertyChanged("CurrentDevice");
            }
        }
        #endregion INotifyPropertyChanged


        public ClientControl()
        {
            _lastDeviceUpdatedTime = DateTime.MinValue;

            Devices = new ObservableCollection<DeviceData>();

            InitializeComponent();

            DataContext = this;

            // The first load runs off the UI thread so the control appears before the service call
            // finishes; it calls OnLoadDevices directly, since LoadDevices would drop the MinValue
            // time.
            Task.Factory.StartNew(() => OnLoadDevices(_lastDeviceUpdatedTime));
        }

        /// <summary>
        /// Reloads without the time check in LoadDevices, passing the stored time again. The try
        /// only covers scheduling the task; failures inside the load are logged by OnLoadDevices
        /// itself.
        /// </summary>
        public void RefreshOnTabCange()
        {
            try
            {
                Task.Factory.StartNew(() => OnLoadDevices(_lastDeviceUpdatedTime));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            
        }

        public void LoadDevices(DateTime lastUpdatedTime)
        {
            // Calls whose time is not later than the last stored load time are dropped.
            // DateTime.MinValue is never later than anything, so a request passing it never
            // starts a load.
            if (lastUpdatedTime <= _lastDeviceUpdatedTime)
            {
                return;
            }

            // A later time passes the check, e.g. DateTime.Now after an edit. Once a load returns
            // devices it is stored, so a repeat call with the same time is dropped.
            Task.Factory.StartNew(() => OnLoadDevices(lastUpdatedTime));
        }

        private void OnLoadDevices(DateTime lastUpdatedTime)
        {
            // The check and the set below are separate steps, so this guard only keeps out loads
            // that arrive after the flag is set.
            if (LoadingClients)
            {
                return;
            }
            LoadingClients = true;

            try
            {
                var templist = new List<NCheck.Core.Model.Device>();

                // Asks the administrator service for the devices attached to the customer id held
                // in the application settings, formatted without culture.
                var devices = NCheck.Infastructure.Util.ServiceManager.AdministratorService.GetAttachedDevicesToCustomer(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture)).ReturnValue;

                if (devices != null)
                {
                    devices.ToList().ForEach(item =>
                    {
                        templist.Add(item);
                    });

                    // The stored time becomes the time passed in, not a ModifiedDate. When the
                    // service returns nothing, the stored time stays as it was.
                    if (templist.Count > 0)
                    {
                        var maxLastUpdatedTime = templist.OrderByDescending(x => x.ModifiedDate).FirstOrDefault();
                        if (maxLastUpdatedTime != null)
                        {
                            _lastDeviceUpdatedTime = lastUpdatedTime;
                        }
                    }
                }

                // The ObservableCollection bound to the grid and the count text blocks belong to
                // the UI thread, so the rebuild is marshalled there. It runs even when the service
                // returned null, leaving an empty grid and zero counts.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        Devices.Clear();
                        // Only devices of type Client are kept; other types never reach the grid
                        // or _deviceList.
                        _deviceList = templist.Where(x => x.DeviceType == NCheck.Core.Model.DeviceType.Client || x.DeviceType == NCheck.Core.Model.DeviceType.Client).ToList();
                        int connectedCount = 0;
                        int notConnectedCount = 0;

                        foreach (var device in _deviceList)
                        {
                            Devices.Add(new DeviceData
                            {
                                DeviceId = device.DeviceId,
                                CustomerId = device.CustomerId,
                                Status = device.Status,
                                SystemId = device.SystemId,
                                CreatedDate = device.CreatedDate,
                                Active = device.Status == NCheck.Core.Model.DeviceStatus.Active,
                                Description = device.Description,
                                DeviceCode = device.DeviceCode,
                                Connected = device.IsConnected
                            });
                            if (device.IsConnected)
                            {
                                connectedCount++;
                            }
                            else
                            {
                                notConnectedCount++;
                            }
                        }
                        // Connected and disconnected together make up the total; with three client
                        // devices of which two are connected, the texts read 3, 2 and 1.
                        TxtAll.Text = (connectedCount + notConnectedCount).ToString(CultureInfo.InvariantCulture);
                        TxtConnected.Text = connectedCount.ToString(CultureInfo.InvariantCulture);
                        TxtDisconnected.Text = notConnectedCount.ToString(CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }
                });

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                // Cleared in finally so a failed load does not block later loads.
                LoadingClients = false;
            }
        }

        private async void DriverListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DriverDataGrid.SelectedItem != null)
            {
                var deviceData = DriverDataGrid.SelectedItem as DeviceData;

                // The row's DeviceId must be in _deviceList, which holds the same devices the grid
                // was filled from; First throws when none matches.
                var device = _deviceList.First(d => deviceData != null && (d.DeviceId == deviceData.DeviceId));

                var form = new DeviceForm();
                form.CloseDialog += CloseDeviceFormDialog;

                // When the form reports that it cannot load the device, a message is shown and no
                // dialog opens.
                if (!form.LoadEditMode(device))
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.LoadingDeviceFail);
                    return;
                }

                var dlg = form;

                // The form's CloseDialog event is handled by CloseDeviceFormDialog, which hides
                // it; waiting for it to unload lets the reload below see the saved changes.
                await TreeHelper.TryFindParent<MetroWindow>(this).ShowMetroDialogAsync(dlg);
                await dlg.WaitUntilUnloadedAsync();
                LoadDevices(DateTime.Now);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Hides whichever dialog raised the event inside the MetroWindow that contains this
        /// control; failures are logged rather than thrown from the async void handler.
        /// </summary>
        async void CloseDeviceFormDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = (BaseMetroDialog)sender;

                await TreeHelper.TryFindParent<MetroWindow>(this).HideMetroDialogAsync(dlg);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async Task ShowMessageBox(string title, string message)
        {
            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                MaximumBodyHeight = 60
            };

            // With no parent MetroWindow in the visual tree, no message is shown and the method
            // completes quietly.
            var parentWindow = TreeHelper.TryFindParent<MetroWindow>(this);
            if (parentWindow != null)
            {
                await DialogManager.ShowMessageAsync(parentWindow, title, message, MessageDialogStyle.Affirmative, mySettings);
            }
        }

        #region Filter and Categorize

        private void FilterClientText_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            try
            {
                // Works on the default view of the grid's items, so filtering hides rows without
                // removing them from Devices.
                var dataView = CollectionViewSource.GetDefaultView(DriverDataGrid.ItemsSource);
                if (dataView != null)
                {
                    // Clearing and then reassigning the predicate makes the view test every row
                    // again against the current text and toggle state.
                    dataView.Filter = null;
                    dataView.Filter = FilterItems;
                }
            }
            catch (Exception)
            {
                
            }
        }

        private bool FilterItems(object obj)
        {
            try
            {
                var end = true;

                var user = obj as DeviceData;

                if (user == null)
                {
                    return false;
                }

                var textSearch = FilterClientText.Text;
                // Empty or whitespace text keeps every row. Otherwise the match is a
                // case-insensitive substring of Description: "gate" matches "Main Gate", and a row
                // without a description is hidden.
                if (textSearch.Trim().Length != 0)
                {
                    end = user.Description != null && user.Description.ToLower().Contains(textSearch.ToLower());
                }

                // The toggles are checked in the order All, In, Out; when none is checked, or an
                // exception occurs, the row is hidden.
                if (end)
                {
                    if (tbtnAll.IsChecked == true) return true;
                    if (tbtnIn.IsChecked == true) return user.Connected;
                    if (tbtnOut.IsChecked == true) return !user.Connected;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion Filter and Categorize

        #region FilterToggle

        /// <summary>
        /// Each toggle handler checks its own button and unchecks the other two, so exactly one
        /// filter mode is active before the filter is applied again.
        /// </summary>
        private void toggleUsers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnAll.IsChecked = true;
                tbtnIn.IsChecked = false;
                tbtnOut.IsChecked = false;
                ApplyFilter();
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        private void togglePresent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnIn.IsChecked = true;
                tbtnAll.IsChecked = false;
                tbtnOut.IsChecked = false;
                ApplyFilter();
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        private void toggleAbsent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbtnOut.IsChecked = true;
                tbtnAll.IsChecked = false;
                tbtnIn.IsChecked = false;
                ApplyFilter();
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        #endregion FilterToggle

        /// <summary>
        /// Runs on preview mouse down, before the check box changes, so IsChecked is still the
        /// state shown before the click. A checked box turns into Blocked and an unchecked one into
        /// Active. The device held in StaticData.Device is never changed. Marking the event handled
        /// keeps the box from toggling itself; its new state comes from the reload started by
        /// UpdateDeviceStatus.
        /// </summary>
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var chk = sender as CheckBox;
                if (chk != null)
                {
                    if (chk.IsChecked != null)
                    {
                        var state = (bool) chk.IsChecked;
                        var deviceData = chk.DataContext as DeviceData;
                        var device = _deviceList.First(d => deviceData != null && (d.DeviceId == deviceData.DeviceId));
                        if (device != null)
                        {
                            if (NCheckBioAttendance.Util.StaticData.Device.DeviceId != device.DeviceId)
                            {
                                device.Status = state ? NCheck.Core.Model.DeviceStatus.Blocked : NCheck.Core.Model.DeviceStatus.Active;
                                device.ModifiedDate = DateTime.Now;
                                UpdateDeviceStatus(device);
                            }
                        }
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Sends the changed model to the service under its DeviceId and then asks for a reload
        /// with the current time so the grid shows the new status.
        /// </summary>
        private void UpdateDeviceStatus(NCheck.Core.Model.Device device)
        {
            NCheck.Infastructure.Util.ServiceManager.AdministratorService.PutDevice(device.DeviceId.ToString(CultureInfo.InvariantCulture), device);
            LoadDevices(DateTime.Now);
        }

        /// <summary>
        /// Same edit flow as the double-click handler, started from the edit button.
        /// </summary>
        async private void BtnClientEdit_Click(object sender, RoutedEventArgs e)
        {
            if (DriverDataGrid.SelectedItem != null)
            {
                var device = DriverDataGrid.SelectedItem as DeviceData;
                var deviceData = _deviceList.First(d => device != null && (d.DeviceId == device.DeviceId));

                var form = new Forms.DeviceForm();
                form.CloseDialog += CloseDeviceFormDialog;

                if (!form.LoadEditMode(deviceData))
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.LoadingDeviceFail);
                    return;
                }

                var dlg = form;
                await TreeHelper.TryFindParent<MetroWindow>(this).ShowMetroDialogAsync(dlg);
                await dlg.WaitUntilUnloadedAsync();
                LoadDevices(DateTime.Now);
            }
        }

        async private void BtnClientDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CurrentDevice is the device this deletion acts on; without one nothing is asked
                // or deleted and the attempt is only logged.
                if (CurrentDevice == null)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Trying to delete null device from control panel");
                    return;
                }

                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                    NegativeButtonText = Module.Utility.Resources.Resources.Cancel,
                    MaximumBodyHeight = 60
                };

                var result = await DialogManager.ShowMessageAsync(TreeHelper.TryFindParent<MetroWindow>(this), Module.Utility.Resources.Resources.NCheckBioAttendance, Module.Utility.Resources.Resources.DeleteDeviceMessage, MessageDialogStyle.AffirmativeAndNegative, mySettings);

                // Any result other than Negative, the Cancel button, goes ahead with the deletion.
                if (result != MessageDialogResult.Negative)
                {
                    var response = NCheck.Infastructure.Util.ServiceManager.AdministratorService.DeleteDevice(CurrentDevice.DeviceId.ToString(CultureInfo.InvariantCulture));
                    // A missing response or any code other than Ok shows a generic error; the list
                    // is reloaded either way so the grid matches the service.
                    if (response == null || response.Code != NCheck.Core.Model.ReturnCode.Ok)
                    {
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                    }
                    LoadDevices(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
