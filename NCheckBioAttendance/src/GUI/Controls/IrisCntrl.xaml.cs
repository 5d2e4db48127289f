/*
 * A WPF control that lists the iris scanners known to a shared Neurotec device manager, keeps that
 * list in step with devices being plugged in or removed, and hosts an IrisCaptureDevice for the
 * selected scanner. The constructor subscribes to the manager's device collection and fills the
 * combo box. A selection change tears down the current capture device and starts one for the new
 * scanner. Each completed capture turns every iris template into an IdentificationRecord raised
 * through ExecuteMethod, then reports Success or Error back to the device. Unloading stops the
 * device and detaches from the manager, and loading attaches again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheckBioAttendance.GUI.CaptureDevices;
using NCheckBioAttendance.Properties;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Module.Utility.Shared;
using Module.Utility.Util;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic for IrisControl.xaml
    /// </summary>
    public partial class IrisCntrl
    {
        #region Fields
        /// <summary>
        /// Raised once per captured template, with the IdentificationRecord passed as the sender
        /// and EventArgs.Empty as the arguments.
        /// </summary>
        public event EventHandler ExecuteMethod;

        /// <summary>
        ///     The _device manager
        /// </summary>
        private NDeviceManager _deviceManager;

        /// <summary>
        ///     The _iris device
        /// </summary>
        private IrisCaptureDevice _irisDevice;

        /// <summary>
        /// Static, so every instance shares one counter. It is incremented before each use, so the
        /// first record gets -9999 and the next gets -9998.
        /// </summary>
        private static int _unidentifiedId = -10000;
        #endregion

        #region Methods
        #region events 

        /// <summary>
        ///     Handles the OnUnloaded event of the IrisCntrl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>

        private void IrisCntrl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // StopPreview must run before StopCapture, because StopCapture sets _irisDevice to
            // null and StopPreview would then do nothing.
            StopPreview();
            StopCapture();
            if (_deviceManager != null)
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
        }

        private void IrisCntrl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_deviceManager == null)
                return;
            // The constructor has already subscribed, and Loaded can fire again after an unload.
            // Removing first keeps exactly one subscription, so each device change is handled
            // once.
            _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
            _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
        }

        /// <summary>
        ///     Handles the SelectionChanged event of the DeviceComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>

        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StopPreview();
            StopCapture();
            _irisDevice = null;
            // StopCapture has cleared _irisDevice, so StartCapture builds a new capture device for
            // whatever scanner is now selected.
            StartCapture();
        }
        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="IrisCntrl" /> class.
        /// </summary>
        public IrisCntrl()
        {
            try
            {
                InitializeComponent();
                ClientPanel.Children.Clear();
                DataContext = this;
                // If the shared manager is null, the next line throws. The catch logs it and
                // leaves the control without a device list.
                _deviceManager = BaseWindow.BaseDeviceManager;
                _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
                Loaded += IrisCntrl_OnLoaded;
                UpdateScannerList();
                if (DeviceComboBox.Items.Count > 0)
                {
                    ClientPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    ShowStatus("No iris scanner detected");
                }
            }
            catch (Exception ex)
            {
                // Logs the inner exception when there is one, otherwise the exception itself.
                NLogger.GetLogger().LogException(ex.InnerException ?? ex);
            }
        }

        /// <summary>
        ///     Finalizes an instance of the <see cref="IrisCntrl" /> class.
        /// </summary>
        ~IrisCntrl()
        {
            try
            {
                // Runs on the finalizer thread. A null _deviceManager throws here, and the
                // exception is caught and logged.
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                _deviceManager = null;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        ///     Updates the scanner list.
        /// </summary>
        private void UpdateScannerList()
        {
            try
            {
                DeviceComboBox.Items.Clear();
                // DeviceType is a flag set. A device is listed when its IrisScanner bit is set,
                // even if it also carries other type bits.
                foreach (var device in _deviceManager.Devices)
                    if ((device.DeviceType & NDeviceType.IrisScanner) == NDeviceType.IrisScanner)
                        DeviceComboBox.Items.Add(device);
                // Selecting the first scanner changes the selection, which is what leads to
                // capture starting.
                if (DeviceComboBox.Items.Count > 0)
                    DeviceComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        ///     Handles changes of the device manager's device collection.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Device events can arrive off the UI thread. The call re-runs this handler
            // synchronously on the dispatcher with the same arguments and then returns, so the
            // body below only ever touches the controls on the UI thread.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(Devices_CollectionChanged),
                    new[] { sender, e });
                return;
            }
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Added devices are listed only if they carry the iris scanner flag, using
                        // the same test as UpdateScannerList.
                        foreach (var item in e.NewItems)
                            if ((((NDevice)item).DeviceType & NDeviceType.IrisScanner) == NDeviceType.IrisScanner)
                                DeviceComboBox.Items.Add((NDevice)item);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Removed devices are matched to list entries by Id, not by reference.
                        foreach (NDevice item in e.OldItems)
                            if ((item.DeviceType & NDeviceType.IrisScanner) == NDeviceType.IrisScanner)
                                foreach (NDevice iItem in DeviceComboBox.Items)
                                    if (iItem.Id == item.Id)
                                    {
                                        // If the removed scanner is the one being captured from,
                                        // its device is stopped and removed from the panel before
                                        // the list entry goes.
                                        if ((_irisDevice != null) && (_irisDevice.DeviceId.Equals(item.Id)))
                                        {
                                            StopPreview();
                                            StopCapture();
                                            _irisDevice = null;
                                            ClientPanel.Children.Clear();
                                        }
                                        DeviceComboBox.Items.Remove(iItem);
                                        // Leaving the loop right after Remove is required:
                                        // changing Items while enumerating it would throw.
                                        break;
                                    }
                        break;
                    default:
                        break;

                }

                // When scanners remain but none is active (the first one just arrived, or the
                // active one was removed), the status is cleared and the first scanner is
                // selected. When none remain, the panel is hidden.
                if ((DeviceComboBox.Items.Count > 0) && (_irisDevice == null))
                {
                    ClientPanel.Visibility = Visibility.Visible;
                    ShowStatus("");
                    DeviceComboBox.SelectedIndex = 0;
                }
                else if (DeviceComboBox.Items.Count == 0)
                {
                    ClientPanel.Visibility = Visibility.Hidden;
                    ShowStatus("No iris scanner detected");
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger().LogException(ex);
            }

        }

        /// <summary>
        ///     Starts the capture.
        /// </summary>
        private void StartCapture()
        {
            try
            {
                // The as cast yields null for a selected device that is not an NIrisScanner.
                var selectedScanner = DeviceComboBox.SelectedItem as NIrisScanner;
                if (selectedScanner != null)
                    if ((_irisDevice == null) || (!_irisDevice.DeviceId.Equals(selectedScanner.Id)))
                    {
                        // The capture quality threshold comes from application settings.
                        _irisDevice = new IrisCaptureDevice(selectedScanner.Id, -1, Settings.Default.IrisQualityThreshold);
                        _irisDevice.CapturingMessage = "Bring iris closer to scanner";
                        _irisDevice.CaptureCompleted += irisDevice_CaptureCompleted;
                        ClientPanel.Children.Clear();
                        // The panel holds only the current capture device, so old content is
                        // cleared first.
                        ClientPanel.Children.Add(_irisDevice);
                    }
                _irisDevice.StartCapture();
            }
            catch (Exception)
            {
                ShowStatus("iris - Start capture failed");
            }
        }

        /// <summary>
        ///     Handles the completed capture of the iris device.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>

        private void irisDevice_CaptureCompleted(object sender, EventArgs e)
        {
            var device = sender as IrisCaptureDevice;
            var irisSubject = e as NSubjectEventArgs;
            try
            {
                // Every part is checked, because a missing sender, wrong argument type, or empty
                // iris list cannot produce a template.
                if ((device != null) && (irisSubject != null) && (irisSubject.Subject.Irises != null) &&
                    irisSubject.Subject.Irises.Count > 0)
                {
                    try
                    {
                        foreach (var iris in irisSubject.Subject.Irises)
                        {
                            // Every detected object in every iris yields at most one template, so
                            // one capture can raise several records.
                            foreach (var iris1 in iris.Objects)
                            {
                                var template = iris1.GetTemplate(true);
                                if (template != null)
                                {
                                    // The position is forced to Unknown before the template is
                                    // serialised into the record.
                                    template.Position = NEPosition.Unknown;
                                    byte[] imgBytes = null;
                                    if (iris.Image != null)
                                        imgBytes = Helper.GetImgBytes(iris.Image.ResizeImage(ImageSize.Small, true));
                                    var idenRecord = new IdentificationRecord
                                            (-1, IdentificationType.Iris, imgBytes,
                                                template.Save().ToArray(), _unidentifiedId = _unidentifiedId + 1);
                                    // Subscribers run synchronously, before the next template is
                                    // processed.
                                    OnExecuteMethod(idenRecord);
                                }
                            }
                        }
                        // Success is reported only after every template has been raised. The
                        // return skips the Error report at the end.
                        device.SetResults(new TaskEnrollEventData
                        {
                            Status = TaskEnrollmentStatusCode.Success
                        });
                        return;
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger().LogInfoMessage("irisDevice_CaptureCompleted failed");
                        NLogger.GetLogger().LogException(ex);
                    }
                }
                else
                {
                    // These lines only log which guard failed. A null device with a valid subject
                    // logs nothing here.
                    if (irisSubject == null)
                    {
                        NLogger.GetLogger().LogInfoMessage("irisSubject is null");
                    }
                    else if (irisSubject.Subject.Irises.Count == 0)
                    {
                        NLogger.GetLogger().LogInfoMessage("irisSubject.Subject.Irises.Count is zero");
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogInfoMessage("irisDevice_CaptureCompleted failed");
                NLogger.GetLogger().LogException(ex);
            }
            // Reached on every path except the success return. That includes an exception part way
            // through the loop, so records already raised can still be followed by an Error
            // result.
            if (device != null)
                device.SetResults(new TaskEnrollEventData
                {
                    Status = TaskEnrollmentStatusCode.Error
                });
        }

        private void OnExecuteMethod(IdentificationRecord template)
        {
            // With no subscribers, the record is silently dropped.
            if (ExecuteMethod != null)
            {
                ExecuteMethod(template, EventArgs.Empty);
            }
        }


        /// <summary>
        ///     Stops the preview.
        /// </summary>
        private void StopPreview()
        {
            if (_irisDevice != null)
                _irisDevice.StopPriview();
        }

        /// <summary>
        ///     Stops the capture.
        /// </summary>

        private void StopCapture()
        {
            if (_irisDevice != null)
            {
                // Setting the field to null makes the next StartCapture build a fresh device.
                _irisDevice.CancelCapture();
                _irisDevice = null;
            }
        }

        /// <summary>
        ///     Shows the status.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ShowStatus(string message)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread from any caller. A
            // failure to set the label is logged rather than thrown.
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
        #endregion
    }
}
