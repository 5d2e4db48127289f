/*
 * Lets the user choose a fingerprint scanner and turns each capture on it into an identification
 * record, which it hands to listeners of ExecuteMethod. The combo box lists two kinds of items:
 * local Neurotec devices whose type has the FScanner flag, and third-party scanner peripherals
 * that the administrator service reports as attached to this device. Changing the selection tears
 * down the current FingerCaptureDevice and starts a new one inside ClientPanel. The device
 * manager's collection events keep the list in step with scanners being plugged in or removed. The
 * shared _fingerDevice field is the one active capture device, and null means nothing is
 * capturing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Device.Location;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Module.Utility.Resources;
using Module.Utility.Shared;
using Module.Utility.Util;
using Neurotec.Biometrics;
using Neurotec.Devices;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.GUI.CaptureDevices;
using NCheckBioAttendance.Util;
using Settings = NCheckBioAttendance.Properties.Settings;
using UtilityResources = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for FingerPrintCntrl.xaml
    /// </summary>
    public partial class FingerPrintCntrl
    {
        public event EventHandler ExecuteMethod;
        private NDeviceManager _deviceManager;
        private FingerCaptureDevice _fingerDevice;
        public FingerPrintCntrl()
        {
            try
            {
                InitializeComponent();
                ClientPanel.Children.Clear();
                DataContext = this;
                _deviceManager = BaseWindow.BaseDeviceManager;
                _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
                // The handler is removed before it is added again, so repeated Loaded events,
                // including one after Unloaded has unsubscribed, leave exactly one subscription.
                Loaded += (s, a) =>
                {
                    _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                    _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
                };

                UpdateScannerList();
                if (DeviceComboBox.Items.Count > 0)
                {
                    ClientPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    ShowStatus(UtilityResources.NoFpScanner);
                }


            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex.InnerException);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Neurotec.Devices.NDeviceType.op_BitwiseAnd(Neurotec.Devices.NDeviceType,Neurotec.Devices.NDeviceType)")]
        ~FingerPrintCntrl()
        {
            try
            {
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                _deviceManager = null;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }
        /// <summary>
        /// Rebuilds the list from scratch, local scanners first and then the attached third-party
        /// peripherals, so the first local scanner is preferred when index 0 is selected.
        /// </summary>
        private void UpdateScannerList()
        {
            try
            {
                DeviceComboBox.Items.Clear();

                foreach (NDevice device in _deviceManager.Devices)
                {
                    // A bitwise test is used because a device type can combine several flags; any
                    // type that contains FScanner qualifies.
                    if ((device.DeviceType & NDeviceType.FScanner) != 0)
                    {
                        _ = DeviceComboBox.Items.Add(device);
                    }
                }

                // Asks the administrator service for the peripherals of the device identified by
                // StaticData.Device. Only a non-null response with ReturnCode.Ok and a non-null
                // value adds items; any other response leaves just the local scanners.
                var peripheral =
                    ServiceManager.AdministratorService.GetAttachedPeripheralToDevice(StaticData.Device.DeviceId.ToString());
                if (peripheral != null && peripheral.Code == ReturnCode.Ok && peripheral.ReturnValue != null)
                {
                    foreach (Peripheral device in peripheral.ReturnValue)
                    {
                        if (device.Capability == IdentificationType.ThirdPartyFpScanner)
                        {
                            _ = DeviceComboBox.Items.Add(device);
                        }
                    }
                }

                // Selecting the first item raises SelectionChanged when the index actually
                // changes. An empty list leaves the index at -1.
                if (DeviceComboBox.Items.Count > 0)
                {
                    DeviceComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Neurotec.Devices.NDeviceType.op_BitwiseAnd(Neurotec.Devices.NDeviceType,Neurotec.Devices.NDeviceType)")]
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Device manager events may arrive off the UI thread. The call is replayed
            // synchronously through the Dispatcher, because combo box items may only be touched on
            // the UI thread.
            if (!CheckAccess())
            {
                _ = Dispatcher.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(Devices_CollectionChanged), sender, e);
                return;
            }
            try
            {
                // Only Add and Remove are handled. Reset, Replace and Move leave the list as it
                // is, though the visibility check after the switch still runs.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var device in e.NewItems)
                        {
                            // The same bitwise test as in UpdateScannerList, so a device whose
                            // type combines FScanner with other flags is added here too.
                            if ((((NDevice)device).DeviceType & NDeviceType.FScanner) != 0)
                            {
                                _ = DeviceComboBox.Items.Add(((NDevice)device));
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var device in e.OldItems)
                        {
                            if ((((NDevice)device).DeviceType & NDeviceType.FScanner) != 0)
                            {
                                foreach (var curDevice in DeviceComboBox.Items)
                                {
                                    // Every local scanner in the list is examined; a match is
                                    // removed and ends the search.
                                    var curScanner = curDevice as NDevice;
                                    if (curScanner != null && curScanner.Id == ((NDevice)device).Id)
                                    {
                                        DeviceComboBox.Items.Remove(curDevice);
                                        break;
                                    }
                                }
                                // If the removed scanner is the one capturing, the capture is
                                // cancelled and its view is cleared, so the next block can pick a
                                // new scanner.
                                if (_fingerDevice != null && _fingerDevice.DeviceId.Equals(((NDevice)device).Id))
                                {
                                    StopPreview();
                                    StopCapture();
                                    _fingerDevice = null;
                                    ClientPanel.Children.Clear();
                                }
                            }
                        }
                        break;
                }
                // With scanners left and none capturing, the panel is shown again and the first
                // entry is selected. The list collapses and the no-scanner message appears only
                // when it is empty.
                if (DeviceComboBox.Items.Count > 0 && _fingerDevice == null)
                {
                    ClientPanel.Visibility = Visibility.Visible;
                    ShowStatus("");
                    DeviceComboBox.SelectedIndex = 0;
                }
                else if (DeviceComboBox.Items.Count == 0)
                {
                    ClientPanel.Visibility = Visibility.Collapsed;
                    ShowStatus(UtilityResources.NoFpScanner);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// Reuses the current capture device when its DeviceId already matches the selection.
        /// Otherwise it builds a new one: local scanners are keyed by their Id, and peripherals by
        /// HardwareId, with their Name and Code and the fourth argument set to true.
        /// </summary>
        private void StartCapture()
        {
            try
            {
                var device = DeviceComboBox.SelectedItem as NFScanner;
                var newDevice = false;
                if (device != null)
                {
                    if (_fingerDevice == null || !_fingerDevice.DeviceId.Equals(device.Id))
                    {
                        _fingerDevice = new FingerCaptureDevice(device.Id, -1, Settings.Default.FingerQualityThreshold, false, string.Empty, device.Id);
                        newDevice = true;
                    }
                }
                else
                {
                    var cctvDevice = DeviceComboBox.SelectedItem as Peripheral;
                    if (cctvDevice != null && (_fingerDevice == null || !_fingerDevice.DeviceId.Equals(cctvDevice.HardwareId)))
                    {
                        _fingerDevice = new FingerCaptureDevice(cctvDevice.HardwareId, -1, Settings.Default.FingerQualityThreshold, true, cctvDevice.Name, cctvDevice.Code);
                        newDevice = true;
                    }
                }

                // Only a newly built device gets the prompt text and the completion handler and
                // replaces the panel content, so a reused device is never subscribed twice.
                if (newDevice)
                {
                    _fingerDevice.CapturingMessage = UtilityResources.PlaceFingerOnScanner;
                    _fingerDevice.CaptureCompleted += fingerDevice_CaptureCompleted;

                    ClientPanel.Children.Clear();
                    _ = ClientPanel.Children.Add(_fingerDevice);
                }
                _fingerDevice.StartCapture();

            }
            catch (Exception)
            {
                // Any failure here, including the case where the selection matches neither branch
                // and _fingerDevice is still null, ends up as this status text.
                ShowStatus("Start capture failed");
            }
        }
        /// <summary>
        /// Static counter shared by every instance of the control and pre-incremented on each
        /// record. Starting at -10000, the first capture gets -9999 and the second -9998.
        /// </summary>
        private static int _unidentifiedId = -10000;

        /// <summary>
        /// Reports Success to the reader only after the record has been raised through
        /// ExecuteMethod. A missing template, an empty finger or object list, or any exception
        /// falls through to the EnrollmentFailed result at the end.
        /// </summary>
        private void fingerDevice_CaptureCompleted(object sender, EventArgs e)
        {
            var reader = sender as FingerCaptureDevice;
            var args = e as NSubjectEventArgs;
            try
            {
                // Only the first finger and its first object are read. Indexing into empty
                // collections throws, and the outer catch turns that into a failure result.
                if (reader != null && args != null && args.Subject.Fingers[0].Objects[0].Template != null)
                {
                    var finger = args.Subject.Fingers[0];
                    try
                    {
                        // The template is serialised to a byte array, and the finger image is
                        // resized to the medium size before it is converted to bytes. Both go into
                        // a record with id -1 and type Fp.
                        using (var enrollData = finger.Objects[0].Template.Save())
                        {
                            var enrolledBtyes = enrollData.ToArray();

                            using (var img = finger.GetImage(false).ResizeImage(ImageSize.Medium, true))
                            {
                                var template = new IdentificationRecord(-1, IdentificationType.Fp,
                                    Helper.GetImgBytes(img), enrolledBtyes, ++_unidentifiedId);

                                OnExecuteMethod(template);
                            }
                            reader.SetResults(new TaskEnrollEventData()
                            {
                                Status = TaskEnrollmentStatusCode.Success
                            });
                            // Returning here skips the failure result below, so the reader
                            // receives exactly one SetResults call per completion.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger().LogInfoMessage("fingerDevice_CaptureCompleted failed");
                        NLogger.GetLogger().LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogInfoMessage("faceDevice_CaptureCompleted failed");
                NLogger.GetLogger().LogException(ex);
            }
            if (reader != null)
            {
                reader.SetResults(new TaskEnrollEventData()
                {
                    Status = TaskEnrollmentStatusCode.EnrollmentFailed
                });

            }
        }

        /// <summary>
        /// The record is passed as the event sender with empty args, so subscribers must cast
        /// sender to IdentificationRecord.
        /// </summary>
        private void OnExecuteMethod(IdentificationRecord template)
        {
            ExecuteMethod?.Invoke(template, EventArgs.Empty);
        }

        /// <summary>
        /// Unsubscribing here stops device events reaching a control that is off screen. The Loaded
        /// handler restores the subscription.
        /// </summary>
        private void FingerPrintCntrl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
            StopPreview();
            StopCapture();
        }


        private void StopPreview()
        {
            _fingerDevice?.StopPriview();
        }

        /// <summary>
        /// Cancels capture on the device and forgets it, so the next StartCapture builds a fresh
        /// one.
        /// </summary>
        private void StopCapture()
        {
            if (_fingerDevice != null)
            {
                _fingerDevice.CancelCapture();
                _fingerDevice = null;
            }
        }

        /// <summary>
        /// Every selection change stops and drops the current device first, so StartCapture always
        /// creates a new FingerCaptureDevice for the newly selected item.
        /// </summary>
        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StopPreview();
            StopCapture();
            _fingerDevice = null;
            StartCapture();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the label is updated before this returns. The
        /// method can be called from any thread.
        /// </summary>
        private void ShowStatus(string message)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {

                    lblStatus.Content = message;
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger().LogError("Error displaying status message");
                    NLogger.GetLogger().LogException(ex);
                }

            }));

            
        }
    }
}
