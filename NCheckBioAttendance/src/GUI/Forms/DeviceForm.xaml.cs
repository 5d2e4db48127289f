/*
 * Edits the settings of one device inside a MahApps Metro dialog. LoadEditMode must run first: it
 * stores the Device, fills the text fields and loads the device's peripherals, external
 * executables, paired peripherals, user groups and events from ServiceManager.AdministratorService
 * into the observable collections the view binds to. Executables and pairs are edited in child
 * Metro dialogs tracked by _dialog, while a peripheral is edited in a PeripheralForm placed inside
 * SecondPageGrid. Edits set the _valueChanged flag, which makes Cancel ask about saving. SaveData
 * writes the device, compares the active events with the snapshot taken at load time to attach or
 * detach events, updates the user group link and then raises CloseDialog.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ControlzEx;
using Module.Utility;
using Module.Utility.Model;
using Module.Utility.Resources;
using Translation = Module.Utility.Resources.Resources;
using Module.Utility.Util;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using Event = NCheck.Core.Model.Event;

#endregion

namespace NCheckBioAttendance.GUI.Forms {
    /// <summary>
    /// add / edit device page
    /// </summary>
    public partial class DeviceForm : CustomDialog, INotifyPropertyChanged {

        /// <summary>
        /// Raised by SaveData when it finishes, and by Cancel when the user declines to save, to
        /// tell the owner that this form is done.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog;

        /// <summary>
        /// Holds the child dialog opened last, either an ExternalExecutablesForm or a PairForm.
        /// CloseCustomDialog hides whatever instance is stored here.
        /// </summary>
        private BaseMetroDialog _dialog;

        /// <summary>
        /// show message box
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            var mySettings = new MetroDialogSettings() { AffirmativeButtonText = Translation.OK, MaximumBodyHeight = 60 };
            // If the form is not hosted inside a MetroWindow, no message is shown and the task
            // completes at once.
            var window = this.TryFindParent<MetroWindow>();
            if (window != null)
                await DialogManager.ShowMessageAsync(window, title, message, MessageDialogStyle.Affirmative, mySettings);
        }

        public DeviceForm()
        {
            try
            {
                InitializeComponent();
                // The form is its own binding source, so XAML bindings resolve against the
                // collections and properties declared below.
                DataContext = this;

                // The collections are created empty so the Load methods can clear and refill them.
                // Events and NewsList stay null until LoadEditMode creates them.
                Peripherals = new ObservableCollection<Peripheral>();
                ExternalExecutablesList = new ObservableCollection<ExternalExecutable>();
                PairedPeripheralList = new ObservableCollection<PeripheralPair>();
                UserGroups = new ObservableCollection<UserGroup>();
                SelectedUserGroup = null;
                // Starts clean, so Cancel closes without a prompt until the user changes
                // something.
                _valueChanged = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// Go to back from setting page
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the embedded peripheral page without reloading Peripherals.
            // peripheralForm_CloseDialog also reloads from the server.
            SecondPageGrid.Children.Clear();
            SettingsStackPanel.Visibility = Visibility.Visible;
            btnBack.Visibility = Visibility.Collapsed;
            TitleTextBlock.Text = Translation.ClientConfiguration;
        }

        /// <summary>
        /// اضافه کردن برنامه جانبی
        /// </summary>
        private async void MenuExecutableAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // Add mode: no executable is passed in. The child form gets the device code and
                // the same Peripherals collection instance that this form uses.
                ExternalExecutablesForm externalExecutablesForm = new ExternalExecutablesForm();
                externalExecutablesForm.ClientCode = _device.DeviceCode;
                externalExecutablesForm.Peripherals = this.Peripherals;               
                // The child's close request goes to CloseCustomDialog, which hides _dialog and
                // reloads the executable list.
                externalExecutablesForm.CloseDialog += CloseCustomDialog;
                _dialog = externalExecutablesForm;
                var window = this.TryFindParent<MetroWindow>();
                if (window != null)
                {
                    await DialogManager.ShowMetroDialogAsync(window, _dialog);
                    // Keeps this handler suspended until the child dialog is unloaded, so a dialog
                    // opened here is closed before the handler ends.
                    await _dialog.WaitUntilUnloadedAsync();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// ویرایش برنامه جانبی
        /// </summary>
        private async void ExecutableEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing when no row is selected or when the selected row is not an
                // ExternalExecutable.
                ExternalExecutable externalExecutable = ExecutablesDataGrid.SelectedItem as ExternalExecutable;
                if (externalExecutable != null)
                {
                    ExternalExecutablesForm externalExecutablesForm = new ExternalExecutablesForm();
                    externalExecutablesForm.ClientCode = _device.DeviceCode;
                    externalExecutablesForm.Peripherals = this.Peripherals;
                    externalExecutablesForm.SetEditExecutable(externalExecutable);
                    externalExecutablesForm.CloseDialog += CloseCustomDialog;
                    _dialog = externalExecutablesForm;
                    var window = this.TryFindParent<MetroWindow>();
                    if (window != null)
                    {
                        await DialogManager.ShowMetroDialogAsync(window, _dialog);
                        await _dialog.WaitUntilUnloadedAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// زمان دابل کلیک روی برنامه جانبی
        /// </summary>
        private void ExecutablesDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click reuses the edit handler. MouseButtonEventArgs is a RoutedEventArgs, so
            // it can be passed straight through.
            ExecutableEdit_Click(sender, e);
        }

        /// <summary>
        /// حذف برنامه جانبی
        /// </summary>
        private async void MenuExecutableDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation is asked before the selection is checked, so it appears even
                // when no row is selected. Choosing No returns without any change.
                var mySettings = new MetroDialogSettings() { AffirmativeButtonText = Translation.Yes, NegativeButtonText = Translation.No, MaximumBodyHeight = 60 };
                var result = await DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), Translation.NCheckBioAttendance, Translation.DeleteConfrim, MessageDialogStyle.AffirmativeAndNegative, mySettings);
                if (result == MessageDialogResult.Negative)
                    return;

                if (ExecutablesDataGrid == null || ExecutablesDataGrid.SelectedItems.Count <= 0)
                    return;
                // The selection is copied once, before the loop starts. Items are then read by index
                // from that copy while matching entries are removed from the bound list.
                var selectedExecutables = ExecutablesDataGrid.SelectedItems.Cast<object>().ToList();
                var totalItems = selectedExecutables.Count;
                bool isChanged = false;
                for (var i = 0; i < totalItems; i++)
                {
                    ExternalExecutable externalExecutable = selectedExecutables[i] as ExternalExecutable;
                    // Each executable is deleted on the server one by one. Only those the server
                    // reports as Ok are removed from the bound list; the others stay visible.
                    if (ServiceManager.AdministratorService.DeleteExternalExecutable(externalExecutable.Id.ToString(CultureInfo.InvariantCulture)).Code == ReturnCode.Ok)
                    {
                        isChanged = true;
                        ExternalExecutablesList.Remove(externalExecutable);
                    }
                }
                // The device's executable timestamp is updated once per batch, and only when at
                // least one deletion succeeded.
                if(isChanged)
                    ServiceManager.AdministratorService.UpdateExternalExecutable(_device.DeviceCode.ToString(CultureInfo.InvariantCulture), DateTime.Now);
             
                // Both lists are rebuilt from the server afterwards, whatever the outcome of the
                // deletions.
                LoadExecutables(_device.DeviceCode.ToString(CultureInfo.InvariantCulture));
                LoadPairs(_device.DeviceId.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }            
        }

        /// <summary>
        /// اضافه کردن دستگاه جفت شده
        /// </summary>
        private async void MenuPairedDevicesAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The PairForm gets the shared Peripherals collection and this device's id. Its
                // close goes through CloseCustomDialog, and the pair list is reloaded here once it
                // has unloaded.
                PairForm pairForm = new PairForm();
                pairForm.Peripherals = this.Peripherals;
                pairForm.DeviceId = this._device.DeviceId;
                pairForm.CloseDialog += CloseCustomDialog;
                _dialog = pairForm;
                var window = this.TryFindParent<MetroWindow>();
                if (window != null)
                {
                    await DialogManager.ShowMetroDialogAsync(window, _dialog);
                    await _dialog.WaitUntilUnloadedAsync();                    
                    LoadPairs(_device.DeviceId.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// حذف دستگاه جفت شده
        /// </summary>
        private async void MenuPairedDevicesDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike deleting executables, no confirmation is asked. The handler returns when
                // nothing is selected.
                if (PairedDevicesDataGrid == null || PairedDevicesDataGrid.SelectedItems.Count <= 0)
                    return;
                var selectedPairs = PairedDevicesDataGrid.SelectedItems.Cast<object>().ToList();
                var totalItems = selectedPairs.Count;
                bool isChanged = false;
                for (var i = 0; i < totalItems; i++)
                {
                    PeripheralPair pair = selectedPairs[i] as PeripheralPair;
                    // Pairs are removed one by one on the server. The local list is rebuilt only
                    // if at least one removal returned Ok.
                    if (ServiceManager.AdministratorService.RemovePairedPeripheral(pair.PeripheralPairId.ToString(CultureInfo.InvariantCulture)).Code == ReturnCode.Ok)
                    {
                        isChanged = true;
                        PairedPeripheralList.Remove(pair);
                    }
                }
                if (isChanged)
                    LoadPairs(_device.DeviceId.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// بستن فرم ویرایش برنامه جانبی
        /// </summary>
        private async void CloseCustomDialog(object sender, RoutedEventArgs e)
        {
            try
            {                
                // Serves as the shared close handler for both child forms. It always reloads
                // executables, even when the dialog being closed is a PairForm.
                var window = this.TryFindParent<MetroWindow>();
                if (window != null)
                {
                    await DialogManager.HideMetroDialogAsync(window, _dialog);
                }
                LoadExecutables(_device.DeviceCode.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// زمان دابل کلیک روی دستگاه در فهرست
        /// </summary>
        private async void PeripheralListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Runs only when exactly one item is selected. It hides the settings panel and
                // shows a PeripheralForm in SecondPageGrid, and btnBack or the form's CloseDialog
                // brings the panel back.
                if (PeripheralListView != null && PeripheralListView.SelectedItems.Count == 1)
                {
                    SettingsStackPanel.Visibility = Visibility.Collapsed;
                    btnBack.Visibility = Visibility.Visible;
                    TitleTextBlock.Text = Translation.DeviceConfiguration;

                    var peripheral = (Peripheral)PeripheralListView.SelectedItem;
                    // Uses _device, so LoadEditMode must have run before a peripheral can be
                    // opened.
                    var form = new PeripheralForm(_device);
                    form.CloseDialog += peripheralForm_CloseDialog;
                    form.LoadEditMode(peripheral);
                    SecondPageGrid.Children.Add(form);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        #region array Properties

        /// <summary>
        /// Passed by reference to child forms, so they see the same collection that LoadPeripherals
        /// refills.
        /// </summary>
        public ObservableCollection<Peripheral> Peripherals { get; set; }

        public ObservableCollection<EventModel> Events { get; set; }

        public ObservableCollection<News> NewsList { get; set; }

        public ObservableCollection<ExternalExecutable> ExternalExecutablesList { get; set; }

        public ObservableCollection<PeripheralPair> PairedPeripheralList { get; set; }

        public ObservableCollection<UserGroup> UserGroups { get; set; }

        private UserGroup _selectedUserGroup;
        /// <summary>
        /// The setter skips equal values, so bindings are notified only on a real change.
        /// </summary>
        public UserGroup SelectedUserGroup
        {
            get { return _selectedUserGroup; }
            set
            {
                if (value == _selectedUserGroup)
                {
                    return;
                }
                _selectedUserGroup = value;
                OnPropertyChanged("SelectedUserGroup");
            }
        }

        private bool _assignedToUserGroup;
        /// <summary>
        /// When true, SaveData attaches the device to SelectedUserGroup. When false and a group is
        /// selected, SaveData detaches the device from that group instead.
        /// </summary>
        public bool AssignedToUserGroup
        {
            get { return _assignedToUserGroup; }
            set
            {
                if (value == _assignedToUserGroup)
                {
                    return;
                }
                _assignedToUserGroup = value;
                OnPropertyChanged("AssignedToUserGroup");
            }
        }

        private bool _hasError;
        /// <summary>
        /// Set by Validate, and cleared at the start of every SaveData call together with
        /// ErrorText.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (value == _hasError) return;
                _hasError = value;
                OnPropertyChanged("HasError");
            }
        }

        private string _errorText;
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                if (value == _errorText) return;
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        private bool _isPopupManageGroupsOpen;
        public bool IsPopupManageGroupsOpen
        {
            get { return _isPopupManageGroupsOpen; }
            set
            {
                if (value == _isPopupManageGroupsOpen)
                {
                    return;
                }
                _isPopupManageGroupsOpen = value;
                OnPropertyChanged("IsPopupManageGroupsOpen");
            }
        }

        #endregion

        #region Field

        /// <summary>
        /// Dirty flag. Set by the edit handlers, reset at the end of LoadEditMode, and read by
        /// ButtonCancel_OnClick.
        /// </summary>
        private bool _valueChanged;
        /// <summary>
        /// Set only by LoadEditMode. SaveData uses it to choose between updating the device and
        /// inserting it with id "-1".
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// Device id used by SaveData and by peripheral detaching. It is taken from the loaded
        /// device, and after an insert from the id the server returns.
        /// </summary>
        private Int64 _deviceId;
        /// <summary>
        /// Snapshot of the events attached to the device at load time. SaveData compares the active
        /// events against it to decide what to attach and what to detach.
        /// </summary>
        private List<Event> _defaultEvents;
        private Device _device;

        #endregion

        #region Device event handle

        /// <summary>
        /// Returns false as soon as a load step reports an error or throws. Steps that already ran
        /// keep their data, so the form can be left partly filled.
        /// </summary>
        public Boolean LoadEditMode(Device device) {
            try {
                _editMode = true;

                _device = device;

                TxtCode.Text = device.DeviceCode;
                DescriptionText.Text = device.Description;

                NewsList = new ObservableCollection<News>();
                Events = new ObservableCollection<EventModel>();

                // Load order: peripherals, executables, pairs, user groups, then events. Any of
                // the first three failing stops the rest.
                if (!LoadPeripherals(device.DeviceId.ToString(CultureInfo.InvariantCulture))) {
                    return false;
                }

                if (!LoadExecutables(device.DeviceCode.ToString(CultureInfo.InvariantCulture))) {
                    return false;
                }

                if (!LoadPairs(device.DeviceId.ToString(CultureInfo.InvariantCulture)))
                {
                    return false;
                }

                //Load UserGroup
                var userGroupsServiceReturnValue = ServiceManager.AdministratorService.GetUserGroupRangeWithRole(
                    Settings.Default.CustomerId.ToString(), -1, -1, UserGroupRole.ClientAdmin.ToString());
                // Only groups with the ClientAdmin role for the configured customer are loaded,
                // with -1 for both range arguments. UserGroups is not cleared first, so each call
                // appends to it.
                if (userGroupsServiceReturnValue.Code != ReturnCode.Ok)
                {
                    return false;
                }
                userGroupsServiceReturnValue.ReturnValue.ToList().ForEach(item => UserGroups.Add(item));

                var assignedGroupsReturnValue = ServiceManager.AdministratorService.GetAttachedUserGroupsToDevice(device.DeviceId.ToString(CultureInfo.InvariantCulture));
                // Only an Error code aborts here. This check is looser than the group query above,
                // which stops on any code other than Ok.
                if (assignedGroupsReturnValue.Code == ReturnCode.Error)
                {
                    return false;
                }

                var assignedDeviceGrpList = assignedGroupsReturnValue.ReturnValue.ToList();
                // With no attached group, the checkbox starts unchecked but the newest group by
                // CreatedDate is preselected. For example, if group B was created after group A, B
                // is selected.
                if (assignedDeviceGrpList.Count == 0)
                {
                    AssignedToUserGroup = false;

                    if (UserGroups != null && UserGroups.Count > 0)
                    {
                        this.SelectedUserGroup = UserGroups.OrderByDescending(x => x.CreatedDate).FirstOrDefault();
                    }
                }
                else
                {
                    // Selects the loaded group that matches the first attached group. If that
                    // group is not among the ClientAdmin groups, SelectedUserGroup becomes null
                    // while AssignedToUserGroup is true, so Validate blocks saving until a group
                    // is chosen.
                    this.SelectedUserGroup = UserGroups.FirstOrDefault(x => x.UserGroupId == assignedDeviceGrpList.First().UserGroupId);
                    AssignedToUserGroup = true;
                }

                // Every event attached to the customer becomes an EventModel that starts inactive.
                // The device's own events are switched on below.
                var eventList = new List<Event>();
                var eventsReturnValue = ServiceManager.AdministratorService.GetAttachedEventsFromCustomer(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (eventsReturnValue.Code == ReturnCode.Error)
                {
                    return false;
                }

                var resultList = eventsReturnValue.ReturnValue.ToList();
                if (resultList.Count > 0) {
                    eventList.AddRange(resultList);
                }

                foreach (var item in eventList) {
                    var newItem = new EventModel();
                    newItem.InitInhertedProperties(item);
                    newItem.Active = false;
                    Events.Add(newItem);
                }

                // Load attached event
                var attachedEventsReturnValue = ServiceManager.AdministratorService.GetAttachedEventsForDevice(device.DeviceId.ToString(CultureInfo.InvariantCulture));
                if (attachedEventsReturnValue.Code == ReturnCode.Error)
                {
                    return false;
                }

                var attachedEventList = attachedEventsReturnValue.ReturnValue.ToList();
                // Marks as active each customer event that is also attached to the device. An
                // attached event missing from the customer list is not shown, but it is still kept
                // in _defaultEvents.
                if (attachedEventList.Count > 0) {
                    foreach (var attachedEvent in attachedEventList) {
                        if (Events.Any(x => x.EventId == attachedEvent.EventId)) {
                            Events.First(x => x.EventId == attachedEvent.EventId).Active = true;
                        }
                    }
                }
                // A new list, so the baseline is separate from the service's returned collection.
                _defaultEvents = new List<Event>(attachedEventList);

                _deviceId = device.DeviceId;
                // Reset last, after the fields and lists are filled, so the Cancel prompt reflects
                // only edits made after loading.
                _valueChanged = false;

                // Status
                StatusCheckBox.IsChecked = device.Status == DeviceStatus.Active;
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// load attached peripheral / دستگاه جلست شده را بارگرد
        /// </summary>
        private Boolean LoadPeripherals(string deviceId) {
            var result = ServiceManager.AdministratorService.GetAttachedPeripheralToDevice(deviceId);
            // A null or Error result returns false and leaves the current list untouched.
            // Otherwise the list is replaced with the server's contents.
            if (result == null || result.Code == ReturnCode.Error) {
                return false;
            }
            Peripherals.Clear();
            if (result.ReturnValue.Count > 0) {
                result.ReturnValue.ToList().ForEach(item => Peripherals.Add(item));
            }
            // The edit command is available only when the device has at least one peripheral.
            PeripheralEdit.IsEnabled = Peripherals.Count > 0;
            return true;
        }

        /// <summary>
        /// load attached executables / برنامه جانبی جلست شده را بارگرد
        /// </summary>
        private Boolean LoadExecutables(string deviceCode) {
            // Executables are looked up by device code, with -1 for both range arguments.
            var result = ServiceManager.AdministratorService.GetExternalExecutables(deviceCode, -1, -1);
            if (result == null || result.Code == ReturnCode.Error) {
                return false;
            }
            ExternalExecutablesList.Clear();
            if (result.ReturnValue.Count > 0) {
                result.ReturnValue.ToList().ForEach(item => ExternalExecutablesList.Add(item));
            }
            return true;
        }

        /// <summary>
        /// load paired peripheral / دستگاه جفت شده را بارگرد
        /// </summary>
        private Boolean LoadPairs(string deviceCode) {
            // Callers pass the device id string here, not the device code.
            var result = ServiceManager.AdministratorService.GetPairedPeripherals(deviceCode);
            if (result == null || result.Code == ReturnCode.Error) {
                return false;
            }
            PairedPeripheralList.Clear();
            if (result.ReturnValue.Count > 0) {
                result.ReturnValue.ToList().ForEach(item => PairedPeripheralList.Add(item));
            }
            return true;
        }

        /// <summary>
        /// زمان تغییر مقدار لیست ویو
        /// </summary>
        private void ListView_OnSourceUpdated(object sender, DataTransferEventArgs e) {
            // Any value pushed back through a list view binding marks the form as changed.
            _valueChanged = true;
        }

        /// <summary>
        /// edit peripheral / دستگاه جلست شده را ویرایش کن
        /// </summary>
        private async void  MenuPheriperalEdit_Click(object sender, RoutedEventArgs e) {
            try {
                // Same flow as the double-click handler: it needs exactly one selected peripheral
                // and the loaded _device.
                if (PeripheralListView != null && PeripheralListView.SelectedItems.Count == 1) {
                    SettingsStackPanel.Visibility = Visibility.Collapsed;
                    btnBack.Visibility = Visibility.Visible;
                    TitleTextBlock.Text = Translation.DeviceConfiguration;

                    var peripheral = (Peripheral)PeripheralListView.SelectedItem;
                    var form = new PeripheralForm(_device);
                    form.CloseDialog += peripheralForm_CloseDialog;
                    form.LoadEditMode(peripheral);
                    SecondPageGrid.Children.Add(form);
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// زمان بستن فرم افزودن دستگاه
        /// </summary>
        private void peripheralForm_CloseDialog(object sender, RoutedEventArgs e) {
            // Restores the settings page and then rebuilds the peripheral list from the server, so
            // changes made in the embedded form show up.
            SecondPageGrid.Children.Clear();
            SettingsStackPanel.Visibility = Visibility.Visible;
            btnBack.Visibility = Visibility.Collapsed;
            TitleTextBlock.Text = Translation.ClientConfiguration;

            Peripherals.Clear();
            LoadPeripherals(_device.DeviceId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Delete peripheral /حذف دستگاه جلست شده
        /// </summary>
        private async void MenuPheriperalDelete_Click(object sender, RoutedEventArgs e) {
            try {
                // No confirmation is asked. Each peripheral is removed locally first and then
                // detached on the server, and the detach result is not checked. The reload
                // afterwards brings back any peripheral the server still lists.
                if (PeripheralListView != null && PeripheralListView.SelectedItems.Count > 0) {
                    var selectedPeripherals = PeripheralListView.SelectedItems.Cast<object>().ToList();
                    var totalItems = selectedPeripherals.Count;

                    for (var i = 0; i < totalItems; i++) {
                        var peripheral = (Peripheral)selectedPeripherals[i];
                        Peripherals.Remove(peripheral);

                        ServiceManager.AdministratorService.DetachPeripheralFromDevice(_deviceId.ToString(CultureInfo.InvariantCulture),
                                                                                   peripheral.PeripheralId.ToString(
                                                                                       CultureInfo.InvariantCulture));
                    }
                    Peripherals.Clear();
                    LoadPeripherals(_device.DeviceId.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// Refresh peripheral / بارگرد مجدد لیست دستگاه
        /// </summary>
        private async void MenuPheriperalRefresh_Click(object sender, RoutedEventArgs e) {
            try {
                // Reloads only while at least one peripheral is selected. With no selection, the
                // click does nothing.
                if (PeripheralListView != null && PeripheralListView.SelectedItems.Count > 0) {
                    LoadPeripherals(this._device.DeviceId.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// check box enable / poweroff device is enable / poweroff
        /// زمان فعال کردن چک باکس وضعیت دستگاه
        /// </summary>
        private void DeviceEnable_click(object sender, RoutedEventArgs e)
        {
            // Toggling the status checkbox marks the form as changed.
            _valueChanged = true;
        }

        /// <summary>
        /// زمان تغییر متن تکس باکس
        /// </summary>
        private void Textbox_OnTextChanged(object sender, TextChangedEventArgs e) {
            // Any text change marks the form as changed.
            _valueChanged = true;
        }

        /// <summary>
        /// save data into database / ذخیره بر روی دیتابیس
        /// </summary>
        private async void ButtonSave_OnClick(object sender, RoutedEventArgs e) {
            try
            {
                // SaveData is async void and is not awaited. Its own try/catch logs failures that
                // occur after it starts.
                SaveData();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger().LogException(exception);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// cancel / انصراف
        /// </summary>
        private async void ButtonCancel_OnClick(object sender, RoutedEventArgs e) {
            try {
                if (_valueChanged) {
                    var mySettings = new MetroDialogSettings { AffirmativeButtonText = Translation.Yes, NegativeButtonText = Translation.No, MaximumBodyHeight = 60 };
                    // Any answer other than No counts as Yes, and the form is saved before
                    // closing.
                    if (await DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), Translation.NCheckBioAttendance, Translation.DoYouWantTo + " " + Translation.SaveChanges + " ?", MessageDialogStyle.AffirmativeAndNegative, mySettings) != MessageDialogResult.Negative) {
                        // yes
                        SaveData();
                        return;
                    }
                }
                // CloseDialog is raised without a null check. When saving was chosen, SaveData
                // raises it itself after its result message.
                CloseDialog(this, null);
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
                await ShowMessageBox(Translation.Error, Translation.ErrorOccurred);
            }
        }

        /// <summary>
        /// زمان دابل کلیک روی آیتم
        /// </summary>
        private void PeripheralListViewItem_OnDoubleClick(object sender, MouseButtonEventArgs e) {
            // Passes null for both arguments, which is allowed because the edit handler reads only
            // PeripheralListView.
            MenuPheriperalEdit_Click(null, null);
        }

        /// <summary>
        /// زمان فعال سازی رویداد
        /// </summary>
        private void Status_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {               
                EventModel eventItem = null;
                // The EventModel comes from the checkbox's DataContext. The handler acts only
                // while that model is still inactive, so a repeated Checked event does not mark
                // the form dirty.
                if (sender is CheckBox)
                {
                    eventItem = (sender as CheckBox).DataContext as EventModel;
                }

                if (eventItem != null && !eventItem.Active) {
                    _valueChanged = true;
                    // Change state old item.
                    eventItem.Active = true;

                    // Change new state item
                    Events.Where(item => item.EventId == eventItem.EventId).FirstOrDefault().Active = eventItem.Active;                    
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// زمان غیر فعال سازی رویداد
        /// </summary>
        private void Status_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                EventModel eventItem = null;
                if (sender is CheckBox)
                {
                    // Mirrors the Checked handler. It acts only while the event is active, and
                    // then marks the form as changed.
                    eventItem = (sender as CheckBox).DataContext as EventModel;
                }

                if (eventItem != null && eventItem.Active) {
                    _valueChanged = true;
                    // Change state old item.
                    eventItem.Active = false;

                    // Change new state item
                    Events.Where(item => item.EventId == eventItem.EventId).FirstOrDefault().Active = eventItem.Active;                    
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region NewsEvents

        private void NewsAddMenu_OnClick(object sender, RoutedEventArgs e) {
            try {
                // Adds an empty News row to the bound list. Only the local collection is changed.
                NewsList.Add(new News());
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
            }
        }

        private void NewsRemoveMenu_OnClick(object sender, RoutedEventArgs e) {
            try {
                if (NewsGrid == null || NewsGrid.SelectedItems.Count <= 0) return;
                // The selection is copied before removal, because removing items from NewsList
                // changes the grid's SelectedItems.
                var selectedNews = NewsGrid.SelectedItems.Cast<object>().ToList();
                var totalItems = selectedNews.Count;
                for (var i = 0; i < totalItems; i++) {
                    var item = (News)selectedNews[i];
                    NewsList.Remove(item);
                }
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
            }
        }

        private void ButtonShowNews_OnClick(object sender, RoutedEventArgs e) {
            _valueChanged = true;
            // A null IsChecked counts as unchecked, so the news area is enabled only when the box
            // is definitely checked.
            NewsCanvas.IsEnabled = ShownewsCheckBox.IsChecked != null && ShownewsCheckBox.IsChecked.Value;
        }
        #endregion

        #region Save Data

        /// <summary>
        /// save data
        /// </summary>
        private async void SaveData() {
            try {
                // Clears the previous error before validation, so an error that has been fixed no
                // longer shows.
                HasError = false;
                ErrorText = string.Empty;
                                
                // A failed validation returns without raising CloseDialog, so the form stays open
                // with its error shown.
                if (!Validate())
                    return;

                var newDevice = this._device;
                newDevice.DeviceId = _deviceId;
                newDevice.Description = DescriptionText.Text.Trim();
                newDevice.DeviceCode = TxtCode.Text.Trim();
                // Checked maps to Active and any other state, including null, maps to Blocked.
                newDevice.Status = StatusCheckBox.IsChecked == true ? DeviceStatus.Active : DeviceStatus.Blocked;
                newDevice.CustomerId = Settings.Default.CustomerId;
                var success = true;

                // Active events at save time. Compared with _defaultEvents, they give the events
                // to detach and the events to attach.
                var enabledList = Events.Where(x => x.Active).ToList();
                // A failed step only clears success. The remaining steps still run, and one
                // combined message is shown at the end.
                if (_editMode) {

                    // Update device
                    newDevice.ModifiedDate = DateTime.Now;
                    var result = ServiceManager.AdministratorService.PutDevice(newDevice.DeviceId.ToString(CultureInfo.InvariantCulture), newDevice);
                    if (result.Code != ReturnCode.Ok)
                    {
                        success = false;
                    }

                    // Update Attached Events

                    // Get  events Deleted
                    var eventDeleted =
                                     _defaultEvents.Select(
                                       detachEvent =>
                                       new
                                       {
                                           detachEvent,
                                           result = enabledList.Where(record => record.EventId == detachEvent.EventId).ToList()
                                       })
                                       .Where(@t => @t.result.Count == 0)
                                       .Select(@t => @t.detachEvent.EventId).ToList();

                    // Detaches events that were in the baseline but are no longer active. Example:
                    // baseline {1,2} and active {2,3} leads to detaching event 1.
                    foreach (var eventId in eventDeleted) {
                        var result1 = ServiceManager.AdministratorService.DetachDevicesFromEvent(eventId.ToString(CultureInfo.InvariantCulture), new List<Int64> { newDevice.DeviceId });
                        if (result1.Code != ReturnCode.Ok)
                            success = false;
                    }
                }
                else {
                    // Insert device
                    newDevice.CreatedDate = DateTime.Now;
                    var result = ServiceManager.AdministratorService.PutDevice("-1", newDevice);
                    if (result.Code != ReturnCode.Ok)
                    {
                        success = false;
                    }
                    // The id returned by the insert is stored in _deviceId, so the event
                    // attachments below refer to the new device.
                    newDevice.DeviceId = result.ReturnValue.DeviceId;
                    _deviceId = newDevice.DeviceId;
                }

                // Get new event
                var eventAdded =
                    enabledList.Select(
                        eventModel =>
                        new {
                            eventModel,
                            result = _defaultEvents.Where(record => record.EventId == eventModel.EventId).ToList()
                        })
                        .Where(@t => @t.result.Count == 0)
                        .Select(@t => @t.eventModel.EventId);

                // Attaches events that are active but were not in the baseline. Continuing the
                // example, baseline {1,2} and active {2,3} leads to attaching event 3.
                foreach (var eventId in eventAdded) {
                    var result1 = ServiceManager.AdministratorService.AttachDevicesToEvent(eventId.ToString(CultureInfo.InvariantCulture), new List<Int64> { _deviceId });
                    if (result1.Code != ReturnCode.Ok)
                        success = false;
                }

                // Add device to user group
                if (this.AssignedToUserGroup)
                {
                    // Attaches using _device.DeviceId, the same object as newDevice, to the group
                    // chosen in the box.
                    if (ServiceManager.AdministratorService.AttachDevicesToUserGroup(Settings.Default.CustomerId.ToString(), this.SelectedUserGroup.UserGroupId.ToString(), new List<Int64> { this._device.DeviceId }).Code != ReturnCode.Ok)
                    {
                        success = false;
                    }
                }
                else if (this.SelectedUserGroup != null)
                {
                    // When the checkbox is cleared but a group is still selected (for example, the
                    // newest group preselected at load), the device is detached from that group.
                    if (ServiceManager.AdministratorService.DettachDevicesFromUserGroup(this.SelectedUserGroup.UserGroupId.ToString(), new List<Int64> { this._device.DeviceId }).Code != ReturnCode.Ok)
                    {
                        success = false;
                    }
                }

                // One generic error message covers every failed step, and the form then closes
                // anyway.
                if (!success) {
                    var mySettings = new MetroDialogSettings() { AffirmativeButtonText = Translation.OK, MaximumBodyHeight = 60 };
                    await DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), Translation.Message, Translation.ErrorOccurred, MessageDialogStyle.Affirmative, mySettings);
                }

                // Reached after every save attempt that passed validation, whether or not it
                // succeeded.
                CloseDialog(this, null);
            }
            catch (Exception ex) {
                NLogger.GetLogger().LogException(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// این متد برای اعتبارسنجی ورودی ها استفاده می شود
        /// </summary>
        /// <returns>
        /// true یا false
        /// </returns>
        private bool Validate()
        {
            // The only rule checked: a group is required when AssignedToUserGroup is on. On
            // failure it sets the error text and moves focus to the group box.
            if (this.AssignedToUserGroup && this.SelectedUserGroup == null)
            {
                this.HasError = true;
                this.ErrorText = Translation.UserGrpRequired;
                KeyboardNavigationEx.Focus(SelectedDeviceGroupTextBox);
                return false;
            }

            return true;
        }

        #endregion

        #region Datagrids Events

        private void PairedDevicesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Enabled only when the change added at least one row. A change that only
                // deselects rows disables the button.
                if (e != null && e.AddedItems.Count > 0)
                {
                    PairedDevicesRemove.IsEnabled = true;
                }
                else
                {
                    PairedDevicesRemove.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ExecutablesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same rule for the executables grid: the remove button is enabled only when rows
                // were added to the selection.
                if (e != null && e.AddedItems.Count > 0)
                {
                    ExecutableRemove.IsEnabled = true;
                }
                else
                {
                    ExecutableRemove.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void PeripheralListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same rule for the peripheral list: the remove button is enabled only when items
                // were added to the selection.
                if (e != null && e.AddedItems.Count > 0)
                {
                    PeripheralRemove.IsEnabled = true;
                }
                else
                {
                    PeripheralRemove.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion               

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// متدی که در این ناحیه وجود دارد در زمان تغییر یک مشخصه استفاده می شود
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The setters pass property names explicitly. CallerMemberName fills in the caller's
            // name only when the argument is left out.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void SelectedDeviceGroupTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // When the box loads with a preselected group, its text is set to the group's Name so
            // the selection is visible.
            if ((sender as AutoCompleteBox).SelectedItem != null)
            {
                (sender as AutoCompleteBox).Text = ((sender as AutoCompleteBox).SelectedItem as UserGroup).Name;
            }
        }

        private void DeviceGrpCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the assign box with no group chosen moves focus to the group box, which is
            // the same field Validate would point to.
            if (this.SelectedUserGroup == null)
            {
                KeyboardNavigationEx.Focus(SelectedDeviceGroupTextBox);
            }
        }
    }
}
