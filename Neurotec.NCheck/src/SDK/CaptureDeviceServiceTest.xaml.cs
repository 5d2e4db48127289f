/*
 * Window for exercising a capture module by hand. Each button makes one ExternalCaptureDevice call
 * and shows any exception in a message box. The window registers itself as the listener, and each
 * callback moves its work onto the UI thread through the Dispatcher, because the module may call
 * back from another thread. The device type and resolution lists are filled only when the Info
 * reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Neurotec.NCheck.Device;

namespace Neurotec.NCheck.SDK
{
    /// <summary>
    /// Interaction logic for CaptureDeviceServiceTest.xaml
    /// </summary>
    public partial class CaptureDeviceServiceTest : Window, ICaptureDeviceListener
    {
        private ExternalCaptureDevice mExternalDevice;

        /// <summary>
        /// Used when the module path is fixed: the path field is locked, and the browse and
        /// configure buttons are hidden.
        /// </summary>
        public CaptureDeviceServiceTest(String moduleFile)
        {
            InitializeComponent();

            IdTextBox.Text = moduleFile;
            IdTextBox.IsEnabled = false;
            IdLabel.IsEnabled = false;
            BrowseModuleButton.Visibility = Visibility.Hidden;
            ConfigureButton.Visibility = Visibility.Hidden;
        }

        public CaptureDeviceServiceTest()
        {
            InitializeComponent();
        }

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Configure runs on a new service instance, not the connected one. The base
                // version throws NotSupportedException, and a file without a matching class yields
                // null, so both cases end in the error box.
                ExternalCaptureDevice.GetDeviceInstance(IdTextBox.Text).Configure();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error:" + exc.Message);
            }
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // A second Connect is ignored while a device object exists; if connecting fails the
            // object is dropped, so the next click retries.
            if (mExternalDevice == null)
            {
                try
                {
                    // No device reference is given, so the service receives null through
                    // SetDeviceRef.
                    mExternalDevice = new ExternalCaptureDevice(IdTextBox.Text);
                    // The listener must be set before Connect, because Connect is where it is
                    // handed to the service.
                    mExternalDevice.SetCaptureDeviceListener(this);
                    mExternalDevice.Connect();
                }
                catch (Exception exc)
                {
                    mExternalDevice = null;
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.Disconnect();
                    // Cleared only after Disconnect returns; if Disconnect throws, the object and
                    // labels are kept, so another click retries.
                    mExternalDevice = null;

                    DeviceStatusLabel.Content = "Status: ";
                    DeviceNameLabel.Content = "Device Name: ";

                    // Emptying the lists stops a later Connect from offering the previous module's
                    // types and sizes before its own Info reply arrives.
                    DeviceTypeComboBox.ItemsSource = null;
                    ResolutionComboBox.ItemsSource = null;
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                // Defaults used when nothing is selected, which covers every capture made before
                // an Info reply fills the lists: DEFAULT and a (0, 0) resolution.
                CaptureDataType dataType = CaptureDataType.DEFAULT;
                Point resolution = new Point(0, 0);

                if (DeviceTypeComboBox.SelectedItem != null)
                {
                    // The casts hold because onDeviceInfoReceived binds the combo boxes to a
                    // List<CaptureDataType> and a List<Point>.
                    dataType = (CaptureDataType) DeviceTypeComboBox.SelectedItem;
                }

                if (ResolutionComboBox.SelectedItem != null)
                {
                    resolution = (Point) ResolutionComboBox.SelectedItem;
                }

                try
                {
                    mExternalDevice.Capture(dataType, resolution);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.CancelCapture(CaptureDataType.FINGERPRINT);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.GetStatus();
                }

                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }


        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.GetInfo();
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.ShowMessage(DisplayMessageType.INFO, "NCheck Bio Attendance");
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.ShowResults("NCheck Bio Attendance", 1, "08:30:00", "16:30:00");
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error:" + exc.Message);
                }
            }
        }


        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            // Invoke blocks the module's calling thread until the label has been updated.
            Dispatcher.Invoke(() => { DeviceStatusLabel.Content = "Status: " + status.ToString(); });
        }

        public void onCaptureDataReceived(CaptureDataType dataType, ImageSource imageData, String strData,
            Byte[] templateData)
        {
            // Captures without an image, such as string or template data, leave the displayed
            // image unchanged.
            if (imageData == null)
            {
                return;
            }

            // Freezing lets the UI thread use an image that may have been created on another
            // thread. An image that cannot be frozen throws here, on the caller's thread.
            imageData.Freeze();
            // BeginInvoke queues the update and returns at once, unlike the status and info
            // callbacks.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.CapturedImage.Source = imageData;
            }));
        }

        public void onDeviceInfoReceived(String name, List<CaptureDataType> dataTypes, List<Point> resolutions)
        {
            Dispatcher.Invoke(() =>
            {
                DeviceNameLabel.Content = name;
                DeviceTypeComboBox.ItemsSource = dataTypes;
                ResolutionComboBox.ItemsSource = resolutions;
            });
        }

        private void BrowseModuleButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".dll";
            dlg.Filter = "Capture device module (.dll)|*.dll";

            // ShowDialog returns null or false when the dialog is cancelled, and the path text is
            // then left unchanged.
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                IdTextBox.Text = filename;
            }
        }
    }
}
