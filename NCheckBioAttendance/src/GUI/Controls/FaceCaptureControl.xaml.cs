/*
 * Shows a dialog where the user picks a camera, watches a live preview, and captures one photo,
 * which is returned as bytes and as an image source. The constructor sets up a device manager for
 * capture devices with auto-plug off, fills the camera combo box, and listens for changes to the
 * device list. Changing the selection stops the current preview and starts a new one through a
 * FaceCaptureDevice placed in ClientPanel. When that device reports a finished photo, SavePhoto
 * switches to the UI thread, stores the image, sets ValueChanged and raises CloseDialog. Cancel
 * clears CapturedImageSource before raising the same event.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Converters;
using Module.Utility.Resources;
using Module.Utility.Shared;
using Module.Utility.Util;
using Neurotec.Devices;
using NCheckBioAttendance.GUI.CaptureDevices;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    ///     Interaction logic for FaceCaptureControl.xaml
    /// </summary>
    public partial class FaceCaptureControl : CustomDialog
    {
        /// <summary>
        /// Raised with null arguments by OK, by Cancel and after a photo is saved. This class does
        /// not close itself; it only raises this event.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog;
        /// <summary>
        /// Only SavePhoto sets this to true; the constructor resets it to false.
        /// </summary>
        private bool _valueChanged;

        public bool ValueChanged
        {
            get => _valueChanged;
            set => _valueChanged = value;
        }

        private byte[] _imageByte;
        public byte[] CapturedImagebyte
        {
            get => _imageByte;
            set => _imageByte = value;
        }

        private ImageSource _imageSource;
        public ImageSource CapturedImageSource
        {
            get => _imageSource;
            set => _imageSource = value;
        }

        /// <summary>
        /// Created once per dialog. Changes to its Devices collection keep the combo box in step
        /// through Devices_CollectionChanged.
        /// </summary>
        private readonly NDeviceManager _deviceManager;
        /// <summary>
        /// The active capture device, which is also the only child added to ClientPanel. It is null
        /// when no camera is selected or after its camera is removed.
        /// </summary>
        private FaceCaptureDevice _faceDevice;

        public FaceCaptureControl()
        {
            InitializeComponent();
            ValueChanged = false;
            CapturedImageSource = null;
            // --create device manager
            _deviceManager = new NDeviceManager
            {
                // -- device types we are interested in
                DeviceTypes = NDeviceType.CaptureDevice,
                // -- do not automatically add plugged/unplugged devices
                AutoPlug = false
            };

            // -- initialize the manager (enumerates the devices)
            _deviceManager.Initialize();
            // Subscribed after Initialize; the starting list is read directly by UpdateCameraList
            // below.
            _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;

            DataContext = this;

            // -- update camera list
            UpdateCameraList();

            // With no cameras the panel keeps its XAML visibility and the status label shows the
            // no-camera message.
            if (DeviceComboBox.Items.Count > 0)
            {
                this.ClientPanel.Visibility = Visibility.Visible;
            }
            else
            {
                ShowStatus(Module.Utility.Resources.Resources.NoCameraDetected);
            }

            // -- update capture button status
            UpdateButtonStatus();

        }

        /// <summary>
        /// Detaches the handler from the device collection. Failures are logged rather than thrown,
        /// since this runs during finalization.
        /// </summary>
        ~FaceCaptureControl()
        {
            try
            {
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
            }
            catch(Exception ex)
            {
              NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        
        /// <summary>
        /// The photo event may arrive on a non-UI thread. In that case the method re-runs itself
        /// through Dispatcher.Invoke and returns, so the body runs once, on the UI thread.
        /// </summary>
        private void SavePhoto(byte[] image)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<byte[]>(SavePhoto), image);
                return;
            }
            CapturedImagebyte = image;
            CapturedImageSource = ByteImageConverter.ByteToImage(image);
            ImagePhoto.Source = CapturedImageSource;
            ValueChanged = true;
            if (this.CloseDialog != null)
            {
                this.CloseDialog(this, null);
            }
        }

        /// <summary>
        /// Enabled when at least one camera is listed, whether or not a preview is running.
        /// </summary>
        private void UpdateButtonStatus()
        {
            if (DeviceComboBox.Items.Count > 0)
            {
                CaptureButton.IsEnabled = true;
            }
            else
            {
                CaptureButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears only the image source; CapturedImagebyte and ValueChanged keep whatever they held
        /// before.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CapturedImageSource = null;
            if (this.CloseDialog != null)
            {
                this.CloseDialog(this, null);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseDialog != null)
            {
                this.CloseDialog(this, null);
            }
        }

        /// <summary>
        /// Exceptions are swallowed so that unloading goes on even if stopping the preview fails.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                StopPreview();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clearing the field makes StartPreview build a fresh device even if the same camera is
        /// chosen again. Marking the event handled stops it from bubbling to parent controls.
        /// </summary>
        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StopPreview();
            _faceDevice = null;
            StartPreview();
            e.Handled = true;
        }

        /// <summary>
        /// Device events may be raised off the UI thread, so the handler re-invokes itself on the
        /// dispatcher before touching the combo box.
        /// </summary>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(Devices_CollectionChanged),
                    sender, e);
                return;
            }

            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (NDevice device in e.NewItems)
                        {
                            // Bitwise test on the device type flags; capture devices without the
                            // Camera flag are ignored.
                            if ((NDeviceType.Camera & device.DeviceType) != 0)
                            {
                                DeviceComboBox.Items.Add(device);
                            }
                        }

                        // Selects the first camera only when no device is active, so a running
                        // preview is left alone.
                        if ((DeviceComboBox.Items.Count > 0) && (_faceDevice == null))
                        {
                            DeviceComboBox.SelectedIndex = 0;
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (NDevice device in e.OldItems)
                        {
                            // Matches by Id, and breaks right after removing an item so
                            // enumeration does not continue over the changed collection.
                            foreach (NDevice item in DeviceComboBox.Items)
                            {
                                if (item.Id == device.Id)
                                {
                                    DeviceComboBox.Items.Remove(item);
                                    break;
                                }
                            }

                            // If the removed camera was the active one, its preview is stopped and
                            // its view is removed from the panel.
                            if ((_faceDevice != null) && (_faceDevice.DeviceId.Equals(device.Id)))
                            {
                                StopPreview();
                                _faceDevice = null;
                                ClientPanel.Children.Clear();
                            }
                        }

                        // Selects a remaining camera as the replacement. The selection change then
                        // starts its preview.
                        if ((DeviceComboBox.Items.Count > 0) && (_faceDevice == null))
                        {
                            DeviceComboBox.SelectedIndex = 0;
                        }
                        break;
                }

                // Runs after any action, including Reset or Replace, which have no case of their
                // own. An empty list hides the panel and shows the message.
                if (DeviceComboBox.Items.Count == 0)
                {
                    ClientPanel.Visibility = Visibility.Hidden;
                    ShowStatus(Module.Utility.Resources.Resources.NoCameraDetected);
                }

                // -- update capture button status        
                UpdateButtonStatus();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Device manager collection changed failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch and selects the first camera, if there is one.
        /// </summary>
        private void UpdateCameraList()
        {
            try
            {
                DeviceComboBox.Items.Clear();

                foreach (NDevice device in _deviceManager.Devices)
                {
                    if ((NDeviceType.Camera & device.DeviceType) != 0)
                    {
                        DeviceComboBox.Items.Add(device);
                    }
                }

                if (DeviceComboBox.Items.Count > 0)
                {
                    DeviceComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
            }
        }

        /// <summary>
        /// Does nothing when no device is active. The captured image comes back through
        /// CapturePhotoCompleted, not as a return value.
        /// </summary>
        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            _faceDevice?.StartCapture();
        }

        private void StopPreview()
        {
            _faceDevice?.StopPriview();
        }

        private void StartPreview()
        {
            try
            {
                // Items that are not NCamera instances give null, and the method returns without
                // starting anything.
                var camera = DeviceComboBox.SelectedItem as NCamera;
                if (null == camera) return;
                ShowStatus("");
                ClientPanel.Visibility = Visibility.Visible;
                // Reuses the existing device when it is bound to the same camera id. Otherwise it
                // builds a new one with the quality threshold from user settings and fixed
                // confidence and inter-ocular values.
                if (_faceDevice == null || !_faceDevice.DeviceId.Equals(camera.Id))
                {
                    _faceDevice = new FaceCaptureDevice(camera.Id, -1, CaptureMode.Photo)
                    {
                        //  Setting Quality and FaceSize from User Setting
                        QualityThreshold = Properties.Settings.Default.FaceQualityThreshold,
                        ConfidenceThreshold = 50,
                        MinimalInterOcularDistance = 70
                    };

                    _faceDevice.CapturePhotoCompleted += _faceDevice_CapturePhotoCompleted;
                    ClientPanel.Children.Clear();
                    ClientPanel.Children.Add(_faceDevice);
                }
                // Runs for both new and reused devices. Any exception is swallowed, which leaves
                // no preview showing.
                _faceDevice.StartPriview();
            }
            catch (Exception)
            {
               
            }
        }

        private void _faceDevice_CapturePhotoCompleted(object sender, NImageEventArgs e)
        {
            // Converts the captured image to bytes, passing false as the helper's flag, and hands
            // the bytes to SavePhoto.
            SavePhoto(Helper.ImageToByteArray(e.Image, false));
        }

        /// <summary>
        /// Always goes through Dispatcher.Invoke, so callers on any thread can use it. An empty
        /// message clears the text but leaves the label visible.
        /// </summary>
        private void ShowStatus(string message)
        {
            Dispatcher.Invoke(() =>
            {
                {
                    try
                    {
                        lblStatus.Visibility = Visibility.Visible;
                        lblStatus.Content = message;
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error displaying status message");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }
                }
            });
        }
    }
}
