namespace NCheckBioAttendance.GUI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using ControlzEx;
    using MahApps.Metro.Controls.Dialogs;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Util;
    using RawInputProcessor;

    using NCheckBioAttendance.Util;
    using RawKeyboardDevice = RawInputProcessor.RawKeyboardDevice;
    using AppResources = Module.Utility.Resources.Resources;

    /// <summary>
    ///     Interaction logic for HidDeviceDetector.xaml
    /// </summary>
    public partial class HidDeviceDetector : CustomDialog, INotifyPropertyChanged
    {
        #region PropertyChanged

        private EventHandler<RoutedEventArgs> closeEvent;

        #endregion

        #region Fields

        private HidAndSerialDevices _hidAndSerialdevices;
        #endregion

        #region Fields

        /// <summary>
        ///     The data
        /// </summary>
        private Dictionary<string, string> data = new Dictionary<string, string>();

        private RawInputProcessor.RawPresentationInput _rawInput;
        /// <summary>
        ///     The _scanning
        /// </summary>
        private bool _scanning;

        /// <summary>
        ///     The _capture finished
        /// </summary>
        private bool _captureFinished;

        /// <summary>
        ///     The _save success
        /// </summary>
        private bool _saveSuccess;

        /// <summary>
        ///     The _existing device
        /// </summary>
        private bool _existingDevice;

        /// <summary>
        ///     The _new device
        /// </summary>
        private bool _newDevice;

        /// <summary>
        ///     The _current device
        /// </summary>
        private Peripheral _currentDevice;

        /// <summary>
        ///     The _current device description
        /// </summary>
        private string _currentDeviceDescription = string.Empty;

        /// <summary>
        ///     The _error message
        /// </summary>
        private string _errorMessage = string.Empty;

        /// <summary>
        ///     The _has error
        /// </summary>
        private bool _hasError;

        /// <summary>
        ///     The _serial mode
        /// </summary>
        private bool _serialMode;

        /// <summary>
        ///     The _detected device
        /// </summary>
        private RawKeyboardDevice _detectedDevice;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="HidDeviceDetector" /> class.
        /// </summary>
        public HidDeviceDetector()
        {
            InitializeComponent();

            // The bindings in the XAML point at this class's own properties, so it is its own data
            // context.
            this.DataContext = this;

            //Create device list for user select
            DeviceTypes = new ObservableCollection<string>();
            // The position of each entry matters: OkButton_Click maps index 0 to CARD and index 1
            // to BAR_CODE.
            DeviceTypes.Add(AppResources.RfidScanner);
            DeviceTypes.Add("Barcode scanner");

            //Create comPort list for user select
            FillComPorts();

            //Create baudrate list for user select
            BaudRate = new ObservableCollection<int>();
            BaudRate.Add(4800);
            BaudRate.Add(9600);
            BaudRate.Add(19200);
            BaudRate.Add(38400);
            BaudRate.Add(57600);
            BaudRate.Add(115200);
            BaudRate.Add(230400);

            _hidAndSerialdevices = new HidAndSerialDevices();
            // Loads the known peripherals once; OnDeviceCaptureComplete checks captured readers
            // only against this snapshot.
            _hidAndSerialdevices.InitializeFromServer();

            // The dialog starts waiting for a scan, so the spinner shows and OnKeyPressed accepts
            // input.
            Scanning = true;
        }

        #endregion
        public event EventHandler<RoutedEventArgs> CloseDialog
        {
            // Custom accessors keep the handler in a private delegate, so only this class can
            // raise it.
            add { this.closeEvent += value; }
            remove { this.closeEvent -= value; }
        }
        #region Public Properties

        /// <summary>
        ///     Gets or sets the device types.
        /// </summary>
        /// <value>
        ///     The device types.
        /// </value>
        public ObservableCollection<string> DeviceTypes { get; set; }

        /// <summary>
        ///     Gets or sets the COM ports.
        /// </summary>
        /// <value>
        ///     The COM ports.
        /// </value>
        public ObservableCollection<string> ComPorts { get; set; }

        /// <summary>
        ///     Gets or sets the baud rate.
        /// </summary>
        /// <value>
        ///     The baud rate.
        /// </value>
        public ObservableCollection<int> BaudRate { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="HidDeviceDetector" /> is scanning.
        /// </summary>
        /// <value>
        ///     <c>true</c> if scanning; otherwise, <c>false</c>.
        /// </value>
        public bool Scanning
        {
            get
            {
                return this._scanning;
            }

            set
            {
                this._scanning = value;
                this.RaisePropertyChanged("Scanning");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [capture finished].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [capture finished]; otherwise, <c>false</c>.
        /// </value>
        public bool CaptureFinished
        {
            get
            {
                return this._captureFinished;
            }

            set
            {
                this._captureFinished = value;
                this.RaisePropertyChanged("CaptureFinished");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [save success].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [save success]; otherwise, <c>false</c>.
        /// </value>
        public bool SaveSuccess
        {
            get
            {
                return this._saveSuccess;
            }

            set
            {
                this._saveSuccess = value;
                this.RaisePropertyChanged("SaveSuccess");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [existing device].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [existing device]; otherwise, <c>false</c>.
        /// </value>
        public bool ExistingDevice
        {
            get
            {
                return this._existingDevice;
            }

            set
            {
                this._existingDevice = value;
                this.RaisePropertyChanged("ExistingDevice");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [new device].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [new device]; otherwise, <c>false</c>.
        /// </value>
        public bool NewDevice
        {
            get
            {
                return this._newDevice;
            }

            set
            {
                this._newDevice = value;
                this.RaisePropertyChanged("NewDevice");
            }
        }

        /// <summary>
        ///     Gets or sets the current device.
        /// </summary>
        /// <value>
        ///     The current device.
        /// </value>
        public Peripheral CurrentPeripheral
        {
            get
            {
                return this._currentDevice;
            }

            set
            {
                this._currentDevice = value;
                this.RaisePropertyChanged("CurrentDevice");
            }
        }

        /// <summary>
        ///     Gets or sets the current device description.
        /// </summary>
        /// <value>
        ///     The current device description.
        /// </value>
        public string CurrentDeviceDescription
        {
            get
            {
                return this._currentDeviceDescription;
            }

            set
            {
                this._currentDeviceDescription = value;
                this.RaisePropertyChanged("CurrentDeviceDescription");
            }
        }

        /// <summary>
        ///     Gets or sets the error message.
        /// </summary>
        /// <value>
        ///     The error message.
        /// </value>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }

            set
            {
                this._errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            get
            {
                return this._hasError;
            }

            set
            {
                this._hasError = value;
                this.RaisePropertyChanged("HasError");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [serial mode].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [serial mode]; otherwise, <c>false</c>.
        /// </value>
        public bool SerialMode
        {
            get
            {
                return this._serialMode;
            }

            set
            {
                this._serialMode = value;
                RaisePropertyChanged("SerialMode");

                // Turning serial mode on stops raw-input scanning and shows the form straight
                // away; turning it off does not restart scanning, which happens only through
                // Retry.
                if (SerialMode)
                {
                    this.Scanning = false;
                    this.NewDevice = true;
                }
            }
        }

        #endregion

        #region Implemented Interfaces

        #region INotifyPropertyChanged

        /// <summary>
        ///     Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Methods

        /// <summary>
        ///     Fills the com ports.
        /// </summary>
        private void FillComPorts()
        {
            this.ComPorts = new ObservableCollection<string>();

            try
            {
                string[] availablePorts = SerialPort.GetPortNames();
                // Ordinal-like invariant sorting puts "COM10" before "COM2".
                Array.Sort(availablePorts, StringComparer.InvariantCulture);

                // Add each port name to the list.
                foreach (string port in availablePorts)
                {
                    this.ComPorts.Add(port);
                }
            }
            catch (Exception error)
            {
                //Ncheck log error
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
            finally
            {
                // Runs on both an empty result and a failure, so the combo box is never empty;
                // these fallback names contain a space, which GetComPortIndex tolerates.
                if (this.ComPorts.Count == 0)
                {
                    this.ComPorts.Add("COM 1");
                    this.ComPorts.Add("COM 2");
                    this.ComPorts.Add("COM 3");
                    this.ComPorts.Add("COM 4");
                }
            }
        }

        /// <summary>
        ///     Handles the Loaded event of the CustomDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set FormView for combobox
                this.stopBitsCombobox.ItemsSource = Enum.GetValues(typeof(StopBits));
                // Enum.GetValues returns values in numeric order, so index 1 is StopBits.One and
                // index 0 of Parity is Parity.None.
                this.stopBitsCombobox.SelectedIndex = 1;

                this.parityCombobox.ItemsSource = Enum.GetValues(typeof(Parity));
                this.parityCombobox.SelectedIndex = 0;

                // When scanning is off there is no capture to wait for, so the form gets focus at
                // once.
                if (!this.Scanning)
                {
                    KeyboardNavigationEx.Focus(this.deviceTypeCombobox);
                }
            }
            catch (Exception error)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            StartWndProcHandler();
        }

        private void StartWndProcHandler()
        {
            //Get main window
            Window parentWindow = Application.Current.MainWindow;

            // Foreground capture mode delivers raw keyboard input only while the main window has
            // focus. The hook is attached to the main window, not to this dialog, so scans are
            // seen wherever the focus sits inside the application.
            _rawInput = new RawInputProcessor.RawPresentationInput(parentWindow, RawInputProcessor.RawInputCaptureMode.Foreground);
            // Subscribed on Initialized and removed on Unloaded. Only the handler is removed; the
            // RawPresentationInput object is left as it is.
            _rawInput.KeyPressed += (OnKeyPressed);
        }

        /// <summary>
        ///     Handles the Unloaded event of the CustomDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CustomDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unregister device
                _rawInput.KeyPressed -= (OnKeyPressed);
            }
            catch (Exception error)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
        }

        /// <summary>
        ///     Ons the key pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RawInputProcessor.RawInputEventArgs" /> instance containing the event data.</param>
        private void OnKeyPressed(object sender, RawInputProcessor.RawInputEventArgs e)
        {
            // Start capture ID when press Enter
            if (e != null && e.Device != null && this.Scanning)
            {
                if (e.KeyPressState == KeyPressState.Up)
                {
                    // A capture completes on the key-up of Return or LeftShift, the keys a
                    // keyboard-style reader sends at the end or start of a scan. The device that
                    // sent that key is the one taken, and Scanning is cleared first so the rest of
                    // the burst is ignored.
                    if (e.Key == Key.Return || e.Key == Key.LeftShift)
                    {
                        this.Scanning = false;
                        this.OnDeviceCaptureComplete(e.Device);
                    }
                }
                // While scanning, every key event from any device is marked handled, so the
                // characters a scanner types never land in the name box or other focused controls.
                // Once Scanning is false, keys pass through normally again.
                e.Handled = true;
            }
        }

        /// <summary>
        ///     Called when [create device complete].
        /// </summary>
        /// <param name="device">The device.</param>
        private void OnDeviceCaptureComplete(RawKeyboardDevice device)
        {
            try
            {
                this._detectedDevice = device;

                // check device is exist ?
                string deviceHardwareId = DeviceHelper.GetBase64EncodedDeviceId(device.Name);

                //Get Peripheral by device and hardware id
                CurrentPeripheral = this._hidAndSerialdevices.GetPeripheralByHardwareId(deviceHardwareId);
                // Unknown reader: shows the registration form. Known reader: shows its description
                // and offers Retry instead.
                if (CurrentPeripheral == null)
                {
                    this.NewDevice = true;
                }
                else
                {
                    this.ExistingDevice = true;

                    CurrentDeviceDescription = 
                        (CurrentPeripheral.Capability == IdentificationType.RfidTag ? AppResources.txtRfidScanner
                        : CurrentPeripheral.Capability == IdentificationType.Barcode ? AppResources.BarcodeScanner : string.Empty)
                        + CurrentPeripheral.Name;

                    this.CaptureFinished = true;
                    KeyboardNavigationEx.Focus(this.RetryButton);
                }

                KeyboardNavigationEx.Focus(this.deviceTypeCombobox);
            }
            catch (Exception error)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
        }

        /// <summary>
        ///     Determines whether this instance has invalid device information.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance has invalid device information; otherwise, <c>false</c>.
        /// </returns>
        private bool HasInvalidDeviceInformation()
        {
            // Get information
            if (this.deviceTypeCombobox.SelectedItem == null)
            {
                this.ErrorMessage = AppResources.SelectDeviceType;
                KeyboardNavigationEx.Focus(this.deviceTypeCombobox);

                this.HasError = true;
            }
            else if (string.IsNullOrEmpty(this.NameTextBox.Text))
            {
                this.ErrorMessage = AppResources.SelectDeviceName;
                KeyboardNavigationEx.Focus(this.NameTextBox);

                this.HasError = true;
            }
            else if (this.SerialMode && this.comPortCombobox.SelectedItem == null)
            {
                this.ErrorMessage = AppResources.SelectComPort;
                KeyboardNavigationEx.Focus(this.comPortCombobox);

                this.HasError = true;
            }
            else
            {
                this.ErrorMessage = string.Empty;

                this.HasError = false;
            }

            // True means the form must not be saved.
            return this.HasError;
        }

        /// <summary>
        ///     Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.HasInvalidDeviceInformation())
                {
                    if (this.SerialMode)
                    {
                        // In serial mode no device was captured, so the typed name stands in as
                        // the device name. The hardware id below is then derived from that name,
                        // so two serial devices given the same name map to the same id and the
                        // second is reported as already registered.
                        _detectedDevice = new RawKeyboardDevice(this.NameTextBox.Text, RawDeviceType.Serial, IntPtr.Zero, string.Empty);
                        //If new device, check in duplicate in serial
                        var result = ServiceManager.AdministratorService.GetDeviceBySerialPort(StaticData.Device.DeviceId.ToString(), this.GetComPortIndex().ToString());
                        if (result == null || result.Code != ReturnCode.Ok)
                        {
                            this.ErrorMessage = AppResources.OperationFailed;
                            this.HasError = true;
                            return;
                        }
                        // A non-null value means some peripheral already uses this port on this
                        // terminal.
                        if (result.ReturnValue != null)
                        {
                            this.ErrorMessage = AppResources.ComInUse;
                            this.HasError = true;
                            return;
                        }
                    }

                    string deviceHardwareId = DeviceHelper.GetBase64EncodedDeviceId(_detectedDevice.Name);
                    // Get device
                    var nCheckPeripheralResult = ServiceManager.AdministratorService.GetPeripheralByDeviceAndHardwareId(StaticData.Device.DeviceId.ToString(), deviceHardwareId);

                    if (nCheckPeripheralResult == null || nCheckPeripheralResult.Code != ReturnCode.Ok)
                    {
                        this.ErrorMessage = AppResources.OperationFailed;
                        this.HasError = true;
                        return;
                    }

                    // Already registered on the server: the form is hidden and Retry is shown, so
                    // the operator can scan again.
                    if (nCheckPeripheralResult.ReturnValue != null)
                    {
                        this.ErrorMessage = AppResources.DeviceAlreadyIn;
                        this.HasError = true;
                        this.NewDevice = false;
                        this.CaptureFinished = true;
                        return;
                    }

                    var device = new Peripheral();

                    device.Name = this.NameTextBox.Text;

                    // Get type
                    device.Capability = IdentificationType.RfidTag;

                    // The indexes follow the order of DeviceTypes built in the constructor (RFID
                    // first, barcode second); reordering that list changes what gets saved. Any
                    // other index keeps the CARD default set above.
                    switch (this.deviceTypeCombobox.SelectedIndex)
                    {
                        case 0:
                            device.Capability = IdentificationType.RfidTag;

                            break;

                        case 1:
                            device.Capability = IdentificationType.Barcode;

                            break;
                    }

                    device.HardwareId = deviceHardwareId;
                    device.Code = _detectedDevice.Name;

                    // Update serial port capture
                    if (this.SerialMode)
                    {
                        // The selected items here must not be null. The combo boxes get their
                        // defaults in Loaded, but baud rate has no default and is not checked by
                        // HasInvalidDeviceInformation.
                        device.BaudRate = Convert.ToInt64(
                            this.baudRateCombobox.SelectedItem.ToString());

                        device.Parity =
                            (Parity)
                            Enum.Parse(typeof(Parity), this.parityCombobox.SelectedItem.ToString());

                        // A cleared up-down yields null; 8 data bits is used then, matching the
                        // default in the XAML.
                        device.DataBits = this.dataBitsUpDown.Value ?? 8;

                        device.StopBits =
                            (StopBits)
                            Enum.Parse(typeof(StopBits), this.stopBitsCombobox.SelectedItem.ToString());
                    }

                    device.RegisteredDate = DateTime.Now.ToLocalTime();
                    device.ModifiedDate = DateTime.Now;
                    device.Status = PeripheralStatus.Connected;
                    device.CommInterface =
                        SerialMode ? CommunicationType.Serial : CommunicationType.Usb;
                    // In serial mode this field holds the COM number parsed from the port name;
                    // HID devices get -1.
                    device.CurrentMediaFormatId = SerialMode ? this.GetComPortIndex() : -1;

                    var putPeriResult = ServiceManager.AdministratorService.PutPeripheral("-1", StaticData.Device.DeviceId.ToString(), device);
                    if (putPeriResult != null && putPeriResult.Code == ReturnCode.Ok)
                    {
                        // The value returned by PutPeripheral is used as the new peripheral's id
                        // when attaching it to this terminal.
                        var attachResult = ServiceManager.AdministratorService.AttachPeripheralToDevice(StaticData.Device.DeviceId.ToString(), putPeriResult.ReturnValue.ToString());
                        if(attachResult != null && attachResult.Code == ReturnCode.Ok)
                        {
                            this.NewDevice = false;

                            this.CaptureFinished = true;
                            this.SaveSuccess = true;
                            KeyboardNavigationEx.Focus(this.RetryButton);
                            return;
                        }
                    }

                    // Reached when the put or the attach did not succeed. The error is shown only
                    // if no earlier step already finished the capture.
                    if (!this.CaptureFinished)
                    {
                        this.CaptureFinished = true;
                        this.ErrorMessage = AppResources.OperationFailed;
                        this.HasError = true;
                    }

                }
            }
            catch (Exception error)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
        }

        /// <summary>
        ///     Gets the index of the COM port.
        /// </summary>
        /// <returns>
        ///     The index of the COM port.
        /// </returns>
        private int GetComPortIndex()
        {
            var comPortIndex = -1;
            // TryParse accepts leading white space, so both "COM3" and the fallback entry "COM 3"
            // give 3. SelectedValue must be set, which HasInvalidDeviceInformation ensures in
            // serial mode.
            int.TryParse(this.comPortCombobox.SelectedValue.ToString().Replace("COM", string.Empty), out comPortIndex);

            return comPortIndex;
        }

        /// <summary>
        ///     Handles the Click event of the CloseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Handle closing of dialog.
            this.closeEvent(this, null);
        }

        /// <summary>
        ///     Handles the Click event of the RetryButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Serial mode goes straight back to the form; HID mode waits for a new scan with
                // the form hidden.
                if (SerialMode)
                {
                    // Register to capture serial data
                    this.Scanning = false;
                    this.NewDevice = true;
                }
                else
                {
                    // Register to capture device from RawInputProcessor API
                    this.Scanning = true;
                    this.NewDevice = false;
                }

                this.ResetUi();
                this.SaveSuccess = false;
                this.CaptureFinished = false;
                this.ExistingDevice = false;
                // Written to the field directly, so no change notification is raised for the
                // cleared peripheral.
                this._currentDevice = null;
                this.CurrentDeviceDescription = string.Empty;
                this.ErrorMessage = string.Empty;
                this.HasError = false;
            }
            catch (Exception error)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(error);
            }
        }

        /// <summary>
        ///     Resets the ui.
        /// </summary>
        private void ResetUi()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Re-runs itself on the UI thread, since the text box can only be touched there.
                this.Dispatcher.Invoke(this.ResetUi);
            }
            else
            {
                this.NameTextBox.Text = string.Empty;

                if (SerialMode)
                {
                    KeyboardNavigationEx.Focus(this.deviceTypeCombobox);
                }
            }
        }
        #endregion
        /// <summary>
        ///     Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Reading the event into a check and then invoking it is fine on the UI thread, where
            // all setters here are called.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
