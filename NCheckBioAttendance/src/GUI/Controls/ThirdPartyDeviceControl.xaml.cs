/*
 * Registers a third-party capture device module, a .dll the user picks, as a peripheral of the
 * current device. Browsing for a DLL fills the name, code and id. OK validates these and asks the
 * administrator service whether that hardware id is already registered for this device. If it is
 * not, OK creates the peripheral and attaches it. On success the form is cleared and OK is swapped
 * for Retry, which restores the starting state; every failure is reported through the HasError and
 * ErrorMessage properties.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using ControlzEx;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Util;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class ThirdPartyDeviceControl : CustomDialog, INotifyPropertyChanged
    {
        public event EventHandler<RoutedEventArgs> CloseDialog;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reading the event into a local makes the null check and the call use the same delegate
        /// list.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var propertyHandler = PropertyChanged;
            propertyHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region binding properties

        private bool _hasError;
        /// <summary>
        /// HasError and ErrorMessage are set together on every failure path, and each action clears
        /// both first so an old message does not survive a new attempt.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                RaisePropertyChanged("HasError");
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        private string _selectedDeviceType;
        public string SelectedDeviceType
        {
            get => _selectedDeviceType;
            set
            {
                _selectedDeviceType = value;
                RaisePropertyChanged("SelectedDeviceType");
            }
        }

        private string _name;

        /// <summary>
        /// Holds only the file name of the chosen DLL; OK treats an empty value as no DLL chosen
        /// and moves focus to Browse.
        /// </summary>
        public string DeviceName
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        private string _deviceCode;
        /// <summary>
        /// Holds the full path of the chosen DLL, which OK stores as the new peripheral's Code.
        /// </summary>
        public string DeviceCode
        {
            get => _deviceCode;
            set
            {
                _deviceCode = value;
                RaisePropertyChanged("DeviceCode");
            }
        }

        private string _id;
        /// <summary>
        /// Starts as the DLL file name but can be edited in IdTextBox; OK uses it as both Name and
        /// HardwareId and as the key of the duplicate check.
        /// </summary>
        public string DeviceId
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged("DeviceId");
            }
        }

        private bool _requireDeviceName;
        /// <summary>
        /// Set true after a DLL is picked, and false when the file picker is cancelled or throws.
        /// </summary>
        public bool RequireDeviceCode
        {
            get => _requireDeviceName;
            set
            {
                _requireDeviceName = value;
                RaisePropertyChanged("RequireDeviceCode");
            }
        }

        public ObservableCollection<string> DeviceTypes { get; set; }

        #endregion

        public ThirdPartyDeviceControl()
        {
            InitializeComponent();
            // Bindings resolve against this control's own properties, which raise PropertyChanged
            // when set.
            DataContext = this;
            DeviceTypes = new ObservableCollection<string>();
            DeviceTypes.Add(Module.Utility.Resources.Resources.FingerPrint);
            // Fingerprint is the sole entry in DeviceTypes, so the initial selection matches the
            // only choice offered.
            SelectedDeviceType = Module.Utility.Resources.Resources.FingerPrint;
        }

        #region Buttons

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes null as the event args; closing is left to whoever subscribes to CloseDialog.
            CloseDialog(this, null);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {

            ErrorMessage = string.Empty;
            HasError = false;

            // The name is checked before the id, so a missing DLL is reported first.
            if (string.IsNullOrEmpty(DeviceName))
            {
                HasError = true;
                ErrorMessage = Module.Utility.Resources.Resources.BrowseAndSelectDeviceDll;
                KeyboardNavigationEx.Focus(BrowseButton);
                return;
            }
            else if (string.IsNullOrEmpty(DeviceId))
            {
                HasError = true;
                ErrorMessage = Module.Utility.Resources.Resources.InvalidDeviceId;
                KeyboardNavigationEx.Focus(IdTextBox);
                return;
            }

            // Looks up the entered hardware id under this device's id. A null result or a non-Ok
            // code gives the generic failure, while a non-null ReturnValue means the id is already
            // registered, so its text is selected for editing.
            var isDeviceIdIn = ServiceManager.AdministratorService.GetPeripheralByDeviceAndHardwareId(StaticData.Device.DeviceId.ToString(), DeviceId);
            if (isDeviceIdIn == null || isDeviceIdIn.Code != ReturnCode.Ok)
            {
                ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
                HasError = true;
                return;
            }
            else if (isDeviceIdIn.ReturnValue != null)
            {
                ErrorMessage = Module.Utility.Resources.Resources.DeviceAlreadyIn;
                KeyboardNavigationEx.Focus(IdTextBox);
                IdTextBox.SelectAll();
                HasError = true;
                return;
            }

            // Name and HardwareId both take the entered id, and the record is created as connected
            // over USB.
            var newPeripheral = new Peripheral
            {
                Name = DeviceId,
                HardwareId = DeviceId,
                Code = DeviceCode,
                RegisteredDate = DateTime.Now.ToLocalTime(),
                ModifiedDate = DateTime.Now,
                Status = PeripheralStatus.Connected,
                CommInterface = CommunicationType.Usb,
                CurrentMediaFormatId = -1
            };

            // Only the fingerprint type maps to a capability; any other value stops and is logged
            // before anything is saved.
            if (SelectedDeviceType.Equals(Module.Utility.Resources.Resources.FingerPrint))
            {
                newPeripheral.Capability = IdentificationType.ThirdPartyFpScanner;
            }
            else
            {
                ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
                HasError = true;
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Registering unknwon third party device type");
                return;
            }

            // Saving and attaching are two separate service calls. The ReturnValue of the put is
            // passed as text to the attach, and a null or non-Ok result from either call ends with
            // the generic failure message.
            var tmp = ServiceManager.AdministratorService.PutPeripheral("-1", StaticData.Device.DeviceId.ToString(), newPeripheral);
            if (tmp != null && tmp.Code == ReturnCode.Ok)
            {
                var attachDeviceTmp = ServiceManager.AdministratorService.AttachPeripheralToDevice(StaticData.Device.DeviceId.ToString(), tmp.ReturnValue.ToString());
                if (attachDeviceTmp != null && attachDeviceTmp.Code == ReturnCode.Ok)
                {
                    // On success the fields are cleared, OK is hidden and Browse is disabled, so
                    // the form cannot be submitted again until Retry resets it.
                    DeviceName = string.Empty;
                    DeviceId = string.Empty;
                    DeviceCode = string.Empty;

                    OkButton.Visibility = System.Windows.Visibility.Collapsed;
                    RetryButton.Visibility = System.Windows.Visibility.Visible;
                    BrowseButton.IsEnabled = false;

                    KeyboardNavigationEx.Focus(RetryButton);
                }
                else
                {
                    ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
                    HasError = true;
                }
            }
            else
            {
                ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
                HasError = true;
            }
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorMessage = string.Empty;
            HasError = false;
            // Restores the state set up by the constructor and the Loaded handler.
            SelectedDeviceType = Module.Utility.Resources.Resources.FingerPrint;
            DeviceName = string.Empty;
            DeviceId = string.Empty;
            DeviceCode = string.Empty;

            OkButton.Visibility = System.Windows.Visibility.Visible;
            RetryButton.Visibility = System.Windows.Visibility.Collapsed;
            BrowseButton.IsEnabled = true;

            KeyboardNavigationEx.Focus(BrowseButton);
        }

        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Browse gets the first focus because choosing a DLL is the first required step.
            KeyboardNavigationEx.Focus(BrowseButton);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ErrorMessage = string.Empty;
                HasError = false;
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.DefaultExt = ".dll";
                // The filter string takes the form description|pattern, so the picker lists only
                // .dll files.
                ofd.Filter = "Capture device module (.dll)|*.dll";

                bool? result = ofd.ShowDialog();

                if (result == true)
                {
                    // Picking C:\Drivers\scanner.dll gives DeviceName "scanner.dll", DeviceCode
                    // "C:\Drivers\scanner.dll" and DeviceId "scanner.dll", and the id is selected
                    // so it can be overtyped.
                    DeviceName = Path.GetFileName(ofd.FileName);
                    DeviceCode = ofd.FileName;
                    DeviceId = DeviceName;
                    KeyboardNavigationEx.Focus(IdTextBox);
                    IdTextBox.SelectAll();
                    RequireDeviceCode = true;
                }
                else
                {
                    // Cancelling leaves any earlier name, code and id in place.
                    RequireDeviceCode = false;
                }
            }
            catch (Exception exp)
            {
                // Any exception while showing the picker or reading its result is logged and shown
                // as the generic failure.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exp);
                ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
                HasError = true;
                RequireDeviceCode = false;
            }
        }
        #endregion
    }
}
