/*
 * Collects one RFID or barcode tag for enrollment from three kinds of reader at once and shows the
 * last one read. Mobotix readers listed by DeviceUtil.ParseMobotixIni and serial peripherals
 * reported by HidAndSerialDevices push tags through events. Keyboard-style scanners are read
 * through raw input on the main window and assembled per device until Return or LeftShift. Every
 * source ends in OnTagScanned, which moves to the UI thread, fills scannedTagLabel and enables OK,
 * and RfidTag reads that label back. OK, Cancel and unloading each call StopAllDevices, and the
 * two buttons then raise CloseDialog.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using ControlzEx;
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheckBioAttendance.GUI.CaptureDevices;
using NCheckBioAttendance.Util;
using RawInputProcessor;


namespace NCheckBioAttendance.GUI.Controls
{
    //#############################################################################################################################
    // This code is for Attendance RFID Scanner & Bar code Scanner.
    //##############################################################################################################################
    public partial class RfidAndBarcodeEnrollmentCaptureControl
    {
        /// <summary>
        /// With map type 2 this converts a virtual-key code to its unshifted character, letters
        /// coming back upper-case, and OnKeyPressed casts the result to char.
        /// </summary>
        [DllImport("user32.dll")] private static extern int MapVirtualKey(int uCode, uint uMapType); 
        /// <summary>
        /// Raised with null event args by both the OK and Cancel handlers, each time after
        /// StopAllDevices has run.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog;

        private bool _isCapturing;
        private HidAndSerialDevices _hidAndSerialdevices;
        private RawPresentationInput _rawInput;
        /// <summary>
        /// Keyed by peripheral HardwareId, so a repeated initialization restarts an existing reader
        /// instead of adding a duplicate.
        /// </summary>
        private readonly Dictionary<string, SerialPortReader> _serialReaders = new Dictionary<string, SerialPortReader>();
        private readonly List<MobotixRfidCaptureDevice> _mobotixDevices = new List<MobotixRfidCaptureDevice>();
        /// <summary>
        /// One keystroke buffer per raw-input device name, so characters from two scanners typing
        /// at once never mix; an entry lives from its first printable key until Return or LeftShift
        /// removes it.
        /// </summary>
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();
        public string RfidTag => scannedTagLabel.Text.ToString();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RfidAndBarcodeEnrollmentCaptureControl()
        {
            InitializeComponent();
            // Mobotix and serial readers start here in the constructor, while raw keyboard input
            // waits for the Initialized event.
            RefreshScannerList(); scannedTagLabel.Text = string.Empty;
            // OK stays disabled until OnTagScanned receives a non-empty tag.
            OkButton.IsEnabled = false;
        }

        private void CustomDialog_Initialized(object sender, EventArgs e)
        {
            StartWndProcHandler();
        }

        private void StartWndProcHandler()
        {
            var parent = Application.Current.MainWindow;
            // StopAllDevices later unsubscribes from and disposes this object.
            _rawInput = new RawPresentationInput(parent, RawInputCaptureMode.ForegroundAndBackground);
            _rawInput.KeyPressed += OnKeyPressed;
        }

        /// <summary>
        /// Loading all the RFID/Barcode Scanners and added in dropdown list
        /// </summary>
        private void RefreshScannerList()
        {
            // Parsed outside the try, so a failure here propagates out of the constructor instead
            // of being logged.
            List<NdmMobitixDeviceData> mobitixDevices = DeviceUtil.ParseMobotixIni();
            try
            {
                //Mobitix
                foreach (NdmMobitixDeviceData ndmMobitixDeviceData in mobitixDevices)
                {
                    MobotixRfidCaptureDevice mobotixRfidDevice = new MobotixRfidCaptureDevice(ndmMobitixDeviceData.Id, -1,
                        ndmMobitixDeviceData.Ip, ndmMobitixDeviceData.Port, "-1", false);
                    _mobotixDevices.Add(mobotixRfidDevice);
                    // The handler is attached before StartCapture so reads arriving as soon as
                    // capture begins reach OnTagScanned.
                    mobotixRfidDevice.RfidChanged += mobotixRfidDevice_IdChanged;
                    mobotixRfidDevice.StartCapture();// Start Reading mobotix rfid reader
                }

                _hidAndSerialdevices = new HidAndSerialDevices();
                _hidAndSerialdevices.OnInitialized += _hidAndSerialdevices_OnInitialized;
                // Serial readers start later, from the OnInitialized callback; if anything here
                // throws, it is logged and Mobotix devices already started keep running.
                _hidAndSerialdevices.InitializeFromServer();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void mobotixRfidDevice_IdChanged(object sender, EventArgs e)
        {
            var mobotixRfidDevice = sender as MobotixRfidCaptureDevice;
            var rfidEventArgs = e as NRfidEventArgs;
            // Events from any other sender are ignored; if e is not NRfidEventArgs, the
            // dereference below throws and the catch only logs it.
            if (mobotixRfidDevice == null) return;
            try
            {
                var tagId = rfidEventArgs.RfidLogin.Id;
                OnTagScanned(tagId);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Initializing the other rfid/badge scanners of type `NEDAP`
        /// </summary>
        private void _hidAndSerialdevices_OnInitialized()
        {
            try
            {
                //Nedap
                foreach (Peripheral peripheral in _hidAndSerialdevices.GetAll())
                {
                    // Only serial peripherals get a SerialPortReader; any other CommunicationType
                    // is skipped in this loop.
                    if (peripheral.CommInterface == CommunicationType.Serial)
                    {
                        if (_serialReaders.ContainsKey(peripheral.HardwareId))
                        {
                            _serialReaders[peripheral.HardwareId].StartDevice();
                        }
                        else
                        {
                            SerialPortReader reader = new SerialPortReader();
                            reader.OnScanCompleted += Reader_OnScanCompleted;
                            reader.AttachedPeripheral = peripheral;
                            // The reader is stored before StartDevice so StopAllDevices can reach
                            // it once it is running.
                            _serialReaders.Add(peripheral.HardwareId, reader);
                            reader.StartDevice();// Start Reading rfid reader
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// The peripheral argument is unused; every serial reader feeds the same label.
        /// </summary>
        private void Reader_OnScanCompleted(Peripheral peripheral, string tag)
        {
            try
            {
                OnTagScanned(tag);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// KeyPress event for RFID and Badge Scanners.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            try
            {
                // Only key-down events count, so each key press adds at most one character.
                if (e.KeyPressState == KeyPressState.Down)
                {
                    string data1;
                    // Either key ends the current scan for that device; with no buffer for the
                    // device, nothing happens.
                    if (e.Key == Key.Return || e.Key == Key.LeftShift)
                    {
                        if (data.TryGetValue(e.Device.Name, out data1))
                        {
                            // The buffer is removed before use so the next scan from this device
                            // starts empty.
                            data.Remove(e.Device.Name);
                            if (e.Key == Key.LeftShift)
                            {
                                // LeftShift also drops the last buffered character: buffer "1234A"
                                // yields tag "1234", and a one-character buffer becomes empty and
                                // is ignored below.
                                data1 = data1.Remove(data1.Length - 1, 1);
                            }

                            if (!string.IsNullOrEmpty(data1))
                            {
                                OnTagScanned(data1);
                                // Handled is set only when a tag was actually delivered.
                                e.Handled = true;
                            }
                        }
                    }

                    else if (e.VirtualKey >= 32 && e.VirtualKey < 127)
                    {
                        // Only virtual-key codes 32 to 126 get here; apart from the two
                        // terminators, every other key is dropped.
                        if (data.TryGetValue(e.Device.Name, out data1))
                        {
                            // A buffer already longer than 150 characters restarts with the new
                            // character, so input with no terminator cannot grow without limit: at
                            // 151 characters, the next key leaves a one-character buffer.
                            if (data[e.Device.Name].Length > 150)
                                data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, 2)).ToString();
                            else
                                data[e.Device.Name] += ((char)MapVirtualKey(e.VirtualKey, 2)).ToString();

                        }
                        else
                        {
                            // The first printable key from a device opens its buffer.
                            data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, 2)).ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Checking the Access of Variable in Code and update textBox with scanned tag
        /// </summary>
        /// <param name="id"></param>
        private void OnTagScanned(string id)
        {
            // When called off the UI thread, Invoke re-enters this method synchronously on the
            // dispatcher thread before any control is touched.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<string>(OnTagScanned), id);
                return;
            }
            // Null or empty tags leave the label and OK button unchanged; a new tag overwrites the
            // previous one.
            if (!string.IsNullOrEmpty(id))
            {
                OkButton.IsEnabled = true;
                scannedTagLabel.Text = id; 
            }
        }
        
        /// <summary>
        /// closing the opened rfid/badge scanner for avoiding single use
        /// </summary>
        private void StopAllDevices()
        {
            // All exceptions are swallowed, so if one device throws while stopping, the remaining
            // steps, including the raw input teardown, are skipped silently.
            try
            {
                // Stopping the mobotix RFID device
                foreach (MobotixRfidCaptureDevice mobotixDevice in _mobotixDevices)
                {
                    if (mobotixDevice != null)
                        mobotixDevice.StopPriview();
                }
                // The lists are cleared after stopping, so a later call from Unloaded after OK or
                // Cancel finds no readers left to stop.
                _mobotixDevices.Clear();
                
                // Stopping the serial port RFID device
                foreach (SerialPortReader serialPortReader in _serialReaders.Values)
                {
                    serialPortReader.StopDevice();
                }
                _serialReaders.Clear();

                if (_rawInput != null)
                {
                    _rawInput.KeyPressed -= OnKeyPressed;
                    _rawInput.Dispose();
                }
            }
            catch (Exception) { }

        }

        #region UI Events
        /// <summary>
        /// OK button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            StopAllDevices();
            CloseDialog?.Invoke(this, null);
        }

        /// <summary>
        /// Cancel button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            StopAllDevices();
            // Clearing the label before CloseDialog makes RfidTag return an empty string for a
            // cancelled dialog.
            scannedTagLabel.Text = string.Empty;
            CloseDialog?.Invoke(this, null);

        }

        /// <summary>
        /// Unloaded event for Dialog window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomDialog_Unloaded(object sender, RoutedEventArgs e)
        {
           StopAllDevices();
        }

        /// <summary>
        /// Focus the control whenever dialog window is opened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            KeyboardNavigationEx.Focus(scannedTagLabel);
        }

        private void scannedTagLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true; // Return Key capture through Raw input.
            }
        }

        #endregion
        
    }
}
