/*
 * Dialog that pairs one connected input peripheral with one connected face camera for the device
 * in DeviceId. Assigning Peripherals fills both combo boxes, so DeviceId and Peripherals should be
 * set before Apply is clicked. Apply sends a FromThenTo pair from the keyboard choice to the
 * camera choice to the administrator service and raises CloseDialog on success. Failures are
 * logged and reported in a message box on the parent MetroWindow.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;

namespace NCheckBioAttendance.GUI.Forms
{
    using Module.Utility.Resources;

    /// <summary>
    /// Interaction logic for PairForm.xaml
    /// </summary>
    public partial class PairForm : CustomDialog
    {
        private ObservableCollection<NCheck.Core.Model.Peripheral> _peripherals;
        private long _deviceId;
        /// <summary>
        /// Starts with an empty handler so it can be raised with no subscribers; both places that
        /// raise it pass null as the event arguments.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog = delegate
        {
        };

        public PairForm()
        {
            this.InitializeComponent();
            this.DataContext = this; //important for binding context
        }

        public ObservableCollection<NCheck.Core.Model.Peripheral> Peripherals
        {
            set
            {
                this._peripherals = value;
                // Each assignment rebuilds both lists. Items added to the same collection later
                // are not shown until the property is assigned again.
                RefreshComboboxes();
            }
            get => _peripherals;
        }

        public long DeviceId { set => _deviceId = value; get => _deviceId; }

        private async void ButtonApply_OnClick(object sender, RoutedEventArgs e)
        {
            bool hasErrors = false;
            try
            {
                // If either list has no selection, the click does nothing and no message is shown.
                if (ComboBoxKeyboard.SelectedItem != null && ComboBoxCamera.SelectedItem != null)
                {
                    // Each Tag holds the Peripheral stored in RefreshComboboxes. A null from the
                    // as-cast would throw on PeripheralId and end in the catch, which shows the
                    // error message.
                    var device = ((ComboBoxItem)ComboBoxKeyboard.SelectedItem).Tag as NCheck.Core.Model.Peripheral;
                    var camera = ((ComboBoxItem)ComboBoxCamera.SelectedItem).Tag as NCheck.Core.Model.Peripheral;
                    var pair = new NCheck.Core.Model.PeripheralPair()
                    {
                        CreatedDate = DateTime.Now,
                        ModifiedDate = DateTime.Now,
                        DeviceId = _deviceId,
                        Direction = NCheck.Core.Model.PairDirection.FromThenTo,
                        FromDeviceId = device.PeripheralId,
                        ToDeviceId = camera.PeripheralId,
                    };
                    // The device id is sent both as a string argument and inside the pair body.
                    // Only ReturnCode.Ok closes the dialog; any other code keeps it open and shows
                    // the error.
                    var ret = NCheck.Infastructure.Util.ServiceManager.AdministratorService.PutPairedPeripheral(this._deviceId.ToString(), pair);
                    if (ret.Code == NCheck.Core.Model.ReturnCode.Ok)
                    {
                        CloseDialog(this, null);
                    }
                    else
                    {
                        hasErrors = true;
                    }
                }

            }
            catch (Exception ex)
            {
                var logger = NLogger.GetLogger(ModuleName.ControlPanel);
                logger.LogException(ex);

                hasErrors = true;
            }

            // The message is awaited here, after the try, so service failures and exceptions both
            // end in the same error dialog.
            if (hasErrors)
            {
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }


        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            
            CloseDialog(this, null);
        }

        private void RefreshComboboxes()
        {
            try
            {
                ComboBoxKeyboard.Items.Clear();
                ComboBoxCamera.Items.Clear();
                // The input side takes PinPad, Barcode or Fp peripherals that are not disabled and
                // are Connected. If _peripherals is null, Where throws after both lists were
                // cleared, and the catch leaves both lists empty.
                foreach (var item in _peripherals.Where(x =>
                    (x.Capability == NCheck.Core.Model.IdentificationType.PinPad || x.Capability == NCheck.Core.Model.IdentificationType.Barcode || x.Capability == NCheck.Core.Model.IdentificationType.Fp) && !x.Disabled  
                    && x.Status == NCheck.Core.Model.PeripheralStatus.Connected))
                {
                    var cbi = new ComboBoxItem()
                    {
                        Content = $"{item.PeripheralId} - {item.Name} [{item.ModifiedDate}]",
                        Tag = item
                    };
                    cbi.Tag = item;
                    ComboBoxKeyboard.Items.Add(cbi);
                }

                // The camera side keeps only Face peripherals, under the same enabled and
                // connected conditions.
                foreach (var item in _peripherals.Where(x =>
                    (x.Capability == NCheck.Core.Model.IdentificationType.Face || x.Capability == NCheck.Core.Model.IdentificationType.Face || x.Capability == NCheck.Core.Model.IdentificationType.Face) && !x.Disabled 
                    && x.Status == NCheck.Core.Model.PeripheralStatus.Connected))
                {
                    var cbi = new ComboBoxItem()
                    {
                        Content = $"{item.PeripheralId} - {item.Name} [{item.ModifiedDate}]",
                        Tag = item
                    };
                    cbi.Tag = item;
                    ComboBoxCamera.Items.Add(cbi);
                }

                // The first entry is preselected so Apply works without the user picking one. An
                // empty list stays unselected, and Apply then does nothing.
                if (ComboBoxKeyboard.Items.Count > 0)
                {
                    ComboBoxKeyboard.SelectedIndex = 0;
                }

                if (ComboBoxCamera.Items.Count > 0)
                {
                    ComboBoxCamera.SelectedIndex = 0;
                }
            }
            catch (Exception e)
            {
                var logger = NLogger.GetLogger(ModuleName.ControlPanel);
                logger.LogException(e);
            }
        }

        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            var settings = new MetroDialogSettings
            {
                AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                MaximumBodyHeight = 60
            };

            // Without a MetroWindow ancestor, the message is skipped without any notice.
            var parentWindow = TreeHelper.TryFindParent<MetroWindow>(this);
            if (parentWindow != null)
            {
                await DialogManager.ShowMessageAsync(parentWindow, title, message, MessageDialogStyle.Affirmative, settings);
            }

        }
    }
}
