/*
 * A WPF control for creating or editing one peripheral of a device. It fills its fields from a
 * Peripheral in edit mode, collects the user's changes, saves the record through the administrator
 * service and updates which customer events the peripheral is attached to. The constructor sets
 * defaults and binds the control to itself. LoadEditMode, if called afterwards, switches Save from
 * creating a record under the device to updating the loaded one. Selection and checkbox handlers
 * keep the parsed status, type and event flags in fields that SaveData reads. On success Save
 * raises CloseDialog; failures show a Metro message dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.Controls;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for PeripheralForm.xaml
    /// </summary>
    public partial class PeripheralForm : UserControl
    {
        /// <summary>
        /// Parsed from the StatusComboBox text on every selection change; SaveData copies it onto
        /// the peripheral.
        /// </summary>
        private PeripheralStatus _status;
        private IdentificationType _type;
        /// <summary>
        /// Edit handlers set this, and LoadEditMode clears it again at the end because its own
        /// programmatic selections fire those handlers too.
        /// </summary>
        private bool _valueChanged;
        /// <summary>
        /// True only when the loaded peripheral was already Connected, so SaveData keeps its
        /// existing ConnectedDate.
        /// </summary>
        private bool _connectedBefore;
        /// <summary>
        /// Set by LoadEditMode; chooses update over create in SaveData, and ModifiedDate over
        /// RegisteredDate.
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// Stays 0 in create mode; it is written to the peripheral and used as the peripheral id
        /// when attaching or detaching events.
        /// </summary>
        private long _peripheralId;
        /// <summary>
        /// SaveData mutates this same instance, which in edit mode is the object passed to
        /// LoadEditMode.
        /// </summary>
        private Peripheral _peripheral;
        /// <summary>
        /// Its DeviceId is sent with every PutPeripheral call.
        /// </summary>
        private Device _device;
        /// <summary>
        /// Filled only by LoadEditMode, and only for fingerprint peripherals.
        /// </summary>
        ObservableCollection<MediaFormat> mediaFormats;

        public ObservableCollection<MediaFormat> MediaFormats
        {
            get { return mediaFormats; }
            set { mediaFormats = value; }
        }

        /// <summary>
        /// One EventModel per customer event; Active marks whether the peripheral should be
        /// attached to it.
        /// </summary>
        ObservableCollection<EventModel> events;

        public ObservableCollection<EventModel> Events
        {
            get { return events; }
            set { events = value; }
        }
        /// <summary>
        /// The peripheral's attached events as loaded, the baseline that SaveAttachedEvents
        /// compares against.
        /// </summary>
        List<Event> _defaultEvents;



        public event EventHandler<RoutedEventArgs> CloseDialog;


        public PeripheralForm(Device device)
        {
            _peripheral = new Peripheral();
            try
            {
                InitializeComponent();
                StatusComboBox.IsEnabled = false;
                // Selected items are parsed case-insensitively, so each combo box item's text must
                // match an enum member name.
                _status = (PeripheralStatus)Enum.Parse(typeof(PeripheralStatus), StatusComboBox.SelectedItem.ToString(), true);
                _type = (IdentificationType)Enum.Parse(typeof(IdentificationType), TypeComboBox.SelectedItem.ToString(), true);
                MediaFormats = new ObservableCollection<MediaFormat>();
                Events = new ObservableCollection<EventModel>();
                _valueChanged = false;
                // Binding to the control itself exposes MediaFormats and Events to the XAML.
                this.DataContext = this;
                _device = device;
            }
            catch (Exception e)
            {
                // Errors are only logged, so the control can be left partly initialised.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
            }
        }

        /// <summary>
        /// Loads an existing peripheral: fills the controls, loads media formats for fingerprint
        /// devices, builds the event list with attached events marked active, then locks the date
        /// and type controls. Being async void, callers cannot await it; errors are logged and
        /// shown in a dialog.
        /// </summary>
        public async void LoadEditMode(Peripheral peripheral)
        {
            try
            {
                _peripheral = peripheral;
                _peripheralId = peripheral.PeripheralId;
                PeripheralCodeTextBox.Text = peripheral.Code;
                DescriptionTextBox.Text = peripheral.Name;
                EnableCheckBox.IsChecked = !peripheral.Disabled;
                StatusComboBox.SelectedItem = peripheral.Status.ToString();
                TypeComboBox.SelectedItem = peripheral.Capability.ToString();
                if (peripheral.Capability == IdentificationType.Fp)
                {
                    var mediaFormats = ServiceManager.AdministratorService.GetMediaFormats(peripheral.PeripheralId.ToString(CultureInfo.InvariantCulture)).ReturnValue;
                    foreach (var mediaFormat in mediaFormats)
                    {
                        MediaFormats.Add(mediaFormat);
                    }
                    // The format is matched by MediaFormatIndex; if none matches, nothing is
                    // selected and SaveData keeps the stored id.
                    if (MediaFormats.Any(x => x.MediaFormatIndex == peripheral.CurrentMediaFormatId))
                    {
                        SettingComboBox.SelectedItem = MediaFormats.First(x => x.MediaFormatIndex == peripheral.CurrentMediaFormatId);
                    }
                    MirroredCheckBox.IsChecked = peripheral.IsMirrored;
                }
                else
                {
                    // Settings controls are collapsed for non-fingerprint types, while the
                    // mirrored box is only hidden and keeps its layout space.
                    LabelSettings.Visibility = Visibility.Collapsed;
                    SettingComboBox.Visibility = Visibility.Collapsed;
                    MirroredCheckBox.Visibility = Visibility.Hidden;
                }

                _defaultEvents = new List<Event>();
                var allEvents = new List<Event>();
                // The customer id comes from application settings. If this call fails, Events
                // stays empty and _defaultEvents stays an empty list.
                var serviceReturnValue = ServiceManager.AdministratorService.GetAttachedEventsFromCustomer(Properties.Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture));
                if (serviceReturnValue.Code == ReturnCode.Ok)
                {
                    var cloneEvents = serviceReturnValue.ReturnValue.ToList();
                    if (cloneEvents.Count > 0)
                    {
                        allEvents.AddRange(cloneEvents);
                    }
                    foreach (var attachedEvent in allEvents)
                    {
                        var eventModel = new EventModel();
                        eventModel.InitInhertedProperties(attachedEvent);
                        eventModel.Active = false;
                        Events.Add(eventModel);
                    }

                    // Marks as active the customer events this peripheral is already attached to.
                    var attachedEventsServiceReturnValue = ServiceManager.AdministratorService.GetAttachedEventsForPeripheral(_peripheralId.ToString(CultureInfo.InvariantCulture));
                    if (attachedEventsServiceReturnValue.Code == ReturnCode.Ok)
                    {
                        var cloneAttachedEvents = attachedEventsServiceReturnValue.ReturnValue.ToList();
                        if (cloneAttachedEvents.Count > 0)
                        {
                            foreach (var attachedEvent in cloneAttachedEvents)
                            {
                                if (Events.Any(x => x.EventId == attachedEvent.EventId))
                                {
                                    Events.First(x => x.EventId == attachedEvent.EventId).Active = true;
                                }
                            }
                        }
                        // The baseline keeps every attached event, even those missing from the
                        // customer list. For example, with customer events {1,2,3} and attached
                        // events {2,5}, only 2 shows as active, but 5 is absent from the active
                        // list, so saving detaches it.
                        _defaultEvents = new List<Event>(cloneAttachedEvents);
                    }
                }
                // DateTime.MinValue is treated as unset and displayed as the current time.
                RegistereDatePicker.SelectedDate = peripheral.RegisteredDate == DateTime.MinValue ? DateTime.Now.ToLocalTime() : peripheral.RegisteredDate;
                ConnecteDatePicker.SelectedDate = peripheral.ConnectedDate == DateTime.MinValue ? DateTime.Now.ToLocalTime() : peripheral.ConnectedDate;
                RegistereDatePicker.IsEnabled = false;
                ConnecteDatePicker.IsEnabled = false;
                TypeComboBox.IsEnabled = false;
                if (peripheral.Status == PeripheralStatus.Connected)
                {
                    _connectedBefore = true;
                }
                _editMode = true;
                _valueChanged = false;
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(e);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }
        /// <summary>
        /// SaveData catches and reports its own errors, so this catch only covers failures that
        /// escape it.
        /// </summary>
        private async void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveData();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }

        }
        private async void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseDialog(this, null);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }

        private void TypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Type changes are parsed the same way as in the constructor.
                _type = (IdentificationType)Enum.Parse(typeof(IdentificationType), TypeComboBox.SelectedItem.ToString(), true);
                _valueChanged = true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }

        }

        private void StatusComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                _status = (PeripheralStatus)Enum.Parse(typeof(PeripheralStatus), StatusComboBox.SelectedItem.ToString(), true);
                _valueChanged = true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        private void EnableCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            _valueChanged = true;
        }

        private void DescriptionTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _valueChanged = true;
        }

        private void SettingComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _valueChanged = true;
        }

        /// <summary>
        /// Copies the form values onto _peripheral, stamps dates, sends it with PutPeripheral, then
        /// syncs events and closes on success.
        /// </summary>
        private async void SaveData()
        {
            try
            {
                var peripheral = _peripheral;
                peripheral.PeripheralId = _peripheralId;
                peripheral.Code = PeripheralCodeTextBox.Text.Trim();
                peripheral.Name = DescriptionTextBox.Text.Trim();
                // A null IsChecked counts as not enabled, so the peripheral is saved as disabled.
                peripheral.Disabled = !(EnableCheckBox.IsChecked == true);
                // For fingerprint peripherals the selected format's MediaFormatIndex is saved, the
                // same id LoadEditMode selects by. With nothing selected the stored id is kept.
                peripheral.CurrentMediaFormatId = peripheral.Capability == IdentificationType.Fp && SettingComboBox.SelectedItem is MediaFormat mediaFormat ? mediaFormat.MediaFormatIndex : peripheral.CurrentMediaFormatId;
                // A null check state is saved as not mirrored.
                peripheral.IsMirrored = MirroredCheckBox.IsChecked ?? false;
                peripheral.Status = _status;
                peripheral.Capability = _type;
                // In create mode _connectedBefore is false, so a new peripheral saved as Connected
                // gets the current time.
                if (peripheral.Status == PeripheralStatus.Connected && !_connectedBefore)
                {
                    peripheral.ConnectedDate = DateTime.Now.ToLocalTime();
                }
                if (_editMode)
                {
                    peripheral.ModifiedDate = DateTime.Now.ToLocalTime();
                }
                else
                {
                    peripheral.RegisteredDate = DateTime.Now.ToLocalTime();
                }
                // Create mode sends "-1" as the peripheral id, while edit mode sends the loaded
                // id; both include the device id. Only ReturnCode.Ok counts as success.
                var flag = (!_editMode) ?
                    ServiceManager.AdministratorService.PutPeripheral("-1", _device.DeviceId.ToString(), peripheral).Code ==
                              ReturnCode.Ok
                              :
                              ServiceManager.AdministratorService
                                            .PutPeripheral(_peripheralId.ToString(CultureInfo.InvariantCulture),
                                                        _device.DeviceId.ToString(),
                                                        peripheral)
                                            .Code == ReturnCode.Ok;
                // Events are synced only after the peripheral itself saved successfully, and the
                // dialog closes after that.
                if (flag)
                {
                    SaveAttachedEvents();
                    CloseDialog(this, null);
                }
                else
                {
                    await ShowMessageBox(Module.Utility.Resources.Resources.Exception, Module.Utility.Resources.Resources.ErrorOccurred);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Compares the active events with the loaded baseline. For example, with baseline {2,5}
        /// and active {1,2}, event 5 is detached and 1 is attached, while 2 is left alone. Each
        /// service call handles one event and a single-peripheral list.
        /// </summary>
        private void SaveAttachedEvents()
        {
            try
            {
                // Snapshot of the events the user left checked.
                var enabledList = Events.Where(eventModel => eventModel.Active == true).ToList();
                foreach (var detachEventId in _defaultEvents.Select(detachEvent => new
                {
                    detachEvent,
                    result = enabledList.Where(record => record.EventId == detachEvent.EventId).ToList()
                }).Where(d => d.result.Count == 0).Select(d => d.detachEvent.EventId).ToList())
                {
                    ServiceManager.AdministratorService.DetachPeripheralFromEvent(detachEventId.ToString(CultureInfo.InvariantCulture), new List<long> { _peripheralId });

                }

                // Attaches each active event that was not in the baseline.
                foreach (var attachEventId in enabledList.Select(eventModel => new
                {
                    eventModel,
                    result = _defaultEvents.Where(record => record.EventId == eventModel.EventId).ToList()
                }).Where(d => d.result.Count == 0).Select(d => d.eventModel.EventId).ToList())
                {
                    ServiceManager.AdministratorService.AttachPeripheralToEvent(attachEventId.ToString(CultureInfo.InvariantCulture), new List<long> { _peripheralId });
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each row checkbox's DataContext is its EventModel. The Active check skips rows already
        /// in the target state, so syncing a row does not mark the form as changed.
        /// </summary>
        private void Status_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as CheckBox;
                var item = cb.DataContext as EventModel;
                if (item != null && item.Active == false)
                {
                    _valueChanged = true;
                    item.Active = true;
                    // Writes the flag to the first Events entry with the same EventId.
                    Events.Where(x => x.EventId == item.EventId).FirstOrDefault().Active = item.Active;
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Mirror of Status_OnChecked for clearing a row.
        /// </summary>
        private void Status_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as CheckBox;
                var item = cb.DataContext as EventModel;
                if (item != null && item.Active == true)
                {
                    _valueChanged = true;
                    item.Active = false;
                    Events.Where(x => x.EventId == item.EventId).FirstOrDefault().Active = item.Active;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Shows a single-button dialog on the enclosing MetroWindow; if the control has no such
        /// parent, nothing is shown and the task completes.
        /// </summary>
        private async System.Threading.Tasks.Task ShowMessageBox(String title, String message)
        {
            // A single OK button, with the message body height capped at 60.
            var settings = new MetroDialogSettings
                               {
                                   AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                                   MaximumBodyHeight = 60
                               };
            var parent = TreeHelper.TryFindParent<MetroWindow>(this);
            if (parent != null)
            {
                await DialogManager.ShowMessageAsync(parent, title, message, MessageDialogStyle.Affirmative, settings);

            }
        }
    }
}
